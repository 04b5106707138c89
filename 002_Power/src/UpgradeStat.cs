using System;

namespace Power
{
	/// <summary>
	/// A level derived from experience against thresholds; level 0 is below the first entry and
	/// level equals the entry count at the top.
	/// </summary>
	public class UpgradeStat
	{
		private float xp = 0;
		private int currentLevel = 0;
		private float[] levels;
		private bool relativeExperience;
		private float maxXP;
		
		public int Level { get { return currentLevel; } }
		public int MaxLevel { get { return levels.Length; } }
		public float Experience { get { return xp; } }
		public float MaxExperience { get { return maxXP; } }

		public bool AtMaxLevel { get { return currentLevel >= levels.Length; } }

		///<param name="relativeExperience">Is the experience number given relative, meaning does 300 XP take the total experience to level 3 (thats 'relative') or is it the full amount given merely to get to, and possibly beyond, level three ('absolute').</param>
		///<exception cref="System.Exception">Cannot have zero levels.</exception>
		public UpgradeStat(bool relativeExperience, params float[] levels)
		{
			this.levels = levels;
			this.relativeExperience = relativeExperience;
			
			if (levels.Length == 0)
			{
				throw new System.Exception("Cannot have zero levels");
			}
			
			// Relative thresholds are step sizes, so the maximum is their sum, e.g. 100, 200, 300
			// gives 600; absolute ones end at the last entry.
			if (relativeExperience)
			{
				maxXP = TotalExperienceInRelative(levels);
			}
			else
			{
				maxXP = levels[levels.Length - 1];
			}
		}
		
		public void AddExperience(float amount)
		{
			// Experience is not clamped, so it can go below zero or past the maximum; the level is
			// recomputed each time.
			xp += amount;
			UpdateLevel();
		}
		
		public void SubtractExperience(float amount)
		{
			xp -= amount;
			UpdateLevel();
		}
		
		public void SetExperience(float amount)
		{
			xp = amount;
			UpdateLevel();
		}

		///<exception cref="System.Exception">This should not be possible to reach.</exception>
		//Updates current level to the correct level based on xp.
		public void UpdateLevel()
		{
			if (xp < levels[0])
			{
				currentLevel = 0;
				return;
			}
			
			// Absolute mode: reaching the last threshold gives the top level, e.g. with 100, 300,
			// 600, 600 XP is level 3.
			if (!relativeExperience && xp >= levels[levels.Length - 1])
			{
				currentLevel = levels.Length;
				return;
			}
			
			float totalXP = levels[0];
			for(int i = 1; i < levels.Length; i++)
			{
				if (relativeExperience)
				{
					// Relative mode keeps a running sum, e.g. steps 100, 200, 300 make 250 XP
					// level 2 since it falls between 300 and 600? no, between 100 and 300, so
					// level 1 ends at 300.
					if (xp >= totalXP && xp < (totalXP + levels[i]))
					{
						currentLevel = i;
						return;
					}
					totalXP += levels[i];
				}
				else if (xp >= levels[i - 1] && xp < levels[i])
				{
					currentLevel = i;
					return;
				}
			}
			
			// Reached only in relative mode once experience meets the full sum.
			if (relativeExperience && xp >= totalXP)
			{
				currentLevel = levels.Length;
				return;
			}
			
			throw new System.Exception("This should not be possible to reach: " + levels + "  " + xp);
		}

		///<param name="relativeArray">An array of relative values, with each one representing the amount of xp needed to hit the next level, <i>from the previous experience needed.</i></param>
		//Given an array of relative values, return the amount of total experience in the array.
		public static float TotalExperienceInRelative(float[] relativeArray)
		{
			float total = 0f;
			for(int i = 0; i < relativeArray.Length; i++)
			{
				total += relativeArray[i];
			}
			return total;
		}

		///<param name="relativeArray">Relative array, each value a representing the amount of XP needed to reach from the level before.</param>
		///<param name="level">Level to get experience to.</param>
		//Given an array of relative values, return the required experience to hit a given level.
		public static float ExperienceToLevelInRelative(float[] relativeArray, int level)
		{
			float total = 0f;
			// Levels past the array length are capped, so asking beyond the end returns the total.
			if (level > relativeArray.Length) { level = relativeArray.Length; }
			for(int i = 0; i < level; i++)
			{
				total += relativeArray[i];
			}
			return total;
		}
	}
}
