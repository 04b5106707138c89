using System;

namespace Power
{
    /// <summary>
    /// Level counts how many thresholds the experience has reached, from 0 to levels.Length. In
    /// relative mode each entry is the cost of that level alone, otherwise it is a cumulative
    /// threshold; {10,20,30} relative and {10,30,60} absolute both need 10, 30 and 60.
    /// </summary>
    public class UpgradeStat
    {
        public int Level
        {
            get
            {
                return currentLevel;
            }
        }

        public int MaxLevel
        {
            get
            {
                return levels.Length;
            }
        }

        public float Experience
        {
            get
            {
                return xp;
            }
        }

        public float MaxExperience
        {
            get
            {
                return maxXP;
            }
        }

        public bool AtMaxLevel
        {
            get
            {
                return currentLevel >= levels.Length;
            }
        }

        private float[] levels;
        private float xp = 0;
        private int currentLevel = 0;
        private float maxXP = 0;

        private bool relativeExperience;

        //relativeExpierence is whether or not each level requires the total sum of experience of all previous levels, or if it the total amount collected
        public UpgradeStat(bool relativeExperience, params float[] levels)
        {
            // The array is kept by reference, so later changes by the caller alter the thresholds.
            this.levels = levels;
            this.relativeExperience = relativeExperience;

            // Checked before levels[levels.Length - 1] is read below.
            if (levels.Length == 0)
            {
                throw new Exception("Cannot have zero levels");
            }

            if (relativeExperience)
            {
                maxXP = TotalExperienceInRelative(levels);
            }
            else
            {
                maxXP = levels[levels.Length - 1];
            }
        }

        /// <summary>
        /// Amounts are not checked; experience can go below zero or past MaxExperience, and the
        /// level then stays at 0 or at the maximum.
        /// </summary>
        public void AddExperience(float amount)
        {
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

        public void UpdateLevel()
        {
            // Anything under the first threshold, negative included, is level 0.
            if (xp < levels[0])
            {
                currentLevel = 0;
                return;
            }
            //If the levels are based relative to the previous, compare directly since we can't know what the final sum is without checking it all
            if (!relativeExperience && xp >= levels[levels.Length - 1])
            {
                currentLevel = levels.Length;
                return;
            }

            // prevSum is the cumulative threshold for level i; with relative {10,20,30}, 25
            // experience lies in [10,30) and gives level 1.
            float prevSum = levels[0];
            for (int i = 1; i < levels.Length; i++)
            {
                if (relativeExperience)
                {
                    if (xp >= prevSum && xp < prevSum + levels[i])
                    {
                        currentLevel = i;
                        return;
                    }
                    prevSum += levels[i];
                }
                else
                {
                    if (xp >= levels[i - 1] && xp < levels[i])
                    {
                        currentLevel = i;
                        return;
                    }
                }
            }

            //if it hasn't found a level yet, we should be at the max
            if (relativeExperience && xp >= prevSum)
            {
                currentLevel = levels.Length;
            }
            else throw new Exception("This should not be possible to reach: " + levels + "  " + xp);
        }

        //This signifies the total a player would get EVEN IF the upgrades were set as relative experiences
        public static float TotalExperienceInRelative(float[] relativeArray)
        {
            float total = 0;

            for (int i = 0; i < relativeArray.Length; i++) total += relativeArray[i];

            return total;
        }

        //This tells how much you need to upgrade from your current level, not from scratch
        public static float ExperienceToLevelInRelative(float[] relativeArray, int level)
        {
            float total = 0;

            if (level > relativeArray.Length) level = relativeArray.Length;
            for (int i = 0; i < level; i++)
            {
                total += relativeArray[i];
            }

            return total;
        }
    }
}
