/*
 * Central tuning table for the game. Fixed constants cover gravity, life, shields, turrets and
 * each ship kind, while user-adjustable factors are held as AdjustableFloat objects, each built
 * from a starting value and a range. The helper methods treat the seven adjustable factors as a
 * group. IsDefaultGod tests that all of them and two World settings are untouched, DefaultPhysics
 * resets them, and SetDefaultOverridePhysics passes each its own default along with an override
 * flag. TotalShips picks a ship cap from the extra-ships factor.
 */
using Microsoft.Xna.Framework;
using Power;
using Microsoft.Xna.Framework.Graphics;

namespace Solar2
{
	public static class GameStats
	{
		/// <summary>
		/// Four XP thresholds; each of the two slot tables below holds five entries, so their
		/// lengths differ by one.
		/// </summary>
		public static readonly float[] Life_XPLevels = new float[] { 2, 4, 6, 8 };
		public static readonly int[] Life_ShipSlotsOnLevel = new int[] { 2, 3, 4, 5, 6 };
		public static readonly int[] Life_TurretSlotsOnLevel = new int[] { 2, 2, 3, 3, 4 };
		/// <summary>
		/// The extra-ships and extra-turrets factors start at 0 while the multiplier factors start
		/// at 1. Each range bounds how far that factor can be adjusted, for example gravity from
		/// -10 to 10.
		/// </summary>
		public static readonly AdjustableFloat Adjust_Grav_Factor = new AdjustableFloat(1f, -10, 10);
		public static readonly AdjustableFloat Adjust_PlayerSpeed_Factor = new AdjustableFloat(1f, 0.5f, 4.5f);
		public static readonly AdjustableFloat Adjust_LifeCreationTime_Factor = new AdjustableFloat(1f, 0f, 2f);
		public static readonly AdjustableFloat Adjust_CollisionDamage_Factor = new AdjustableFloat(1f, 0f, 10f);
		public static readonly AdjustableFloat Adjust_ExtraShips_Factor = new AdjustableFloat(0, 0, 20);
		public static readonly AdjustableFloat Adjust_ExtraTurrets_Factor = new AdjustableFloat(0, 0, 10);
		public static readonly AdjustableFloat Adjust_ShipSpeed_Factor = new AdjustableFloat(1f, 0.5f, 3f);

		/// <summary>
		/// Folded at compile time to 9,000,000.
		/// </summary>
		public const float Grav_Dist = 9000f * 1000f;
		public const float Grav_Constant = 80f;

		public static readonly SpecialAsteroidContainer Ship_NomadComposition = new SpecialAsteroidContainer();
		public static readonly Color Ship_NomadColor = Color.White;
		public static readonly Color Ship_FriendlyColor = Color.Green;
		public static readonly Color Ship_EnemyColor = Color.Red;
		public const float Life_TendencyReaction = 0.8f;
		public const float Life_Striker_BuildTime = 3f;
		public const float Life_Capital_BuildTime = 5f;
		public const float Life_Heavy_BuildTime = 5f;
		public const float Life_Aura_BuildTime = 5f;
		public const float Life_Turret_BuildTime = 4f;
		public const float Life_MaxEvolutionDownTime = 4f;
		public const float Life_TotalEvolutionTime = 25f;
		public const float Life_XPPerShipDestroyed = 1f;
		public const float Life_XPPerPlanetDamage = 0.05f;
		public const int Life_MaxShips = 6;
		public const int Life_MaxTurrets = 4;
		public const float Shield_MaxDownPercent = 0.15f;
		public const float Shield_RecoverPercentPerSecond = 0.02f;
		public const float Shield_PerLevel = 15;
		public const float Shield_Base = 20;
		public const float Shield_StarPerPhase = 20f;
		public const float Shield_StarMinPhase = 6;
		public const float Shield_MultiplierFactor = 1f;
		/// <summary>
		/// Turrets and every ship kind use paired Base and Factor values; several attack-speed
		/// factors are negative, so a rising level term lowers that stat.
		/// </summary>
		public const float Turret_AttackPerSecond_Base = 1.4f;
		public const float Turret_AttackPerSecond_Factor = 3f;
		public const float Turret_AttackSpeed_Base = 0.3f;
		public const float Turret_AttackSpeed_Factor = -0.3f;
		public const float Turret_SightRange_Base = 300f;
		public const float Turret_SightRange_Factor = 100f;

		public const float Striker_AttackPerSecond_Base = 1.7f;
		public const float Striker_AttackPerSecond_Factor = 1f;

		public const float Striker_AttackSpeed_Base = 1f;
		public const float Striker_AttackSpeed_Factor = -0.4f;

		public const float Striker_Thrust_Base = 260f;
		public const float Striker_Thrust_Factor = 80f;

		public const float Striker_RotationEase = 16f;
		public const float Striker_AvoidEase = 6f;

		public const float Striker_Health_Base = 8f;
		public const float Striker_Health_Factor = 6f;

		public const float Striker_AttackRange = 200f;

		public const float Striker_SightRange = 600f;

		public const float Capital_AttackPerSecond_Base = 0.9f,
			Capital_AttackPerSecond_Factor = 0.7f,
			Capital_AttackSpeed_Base = 4f,
			Capital_AttackSpeed_Factor = 0f,

			Capital_Thrust_Base = 220f,
			Capital_Thrust_Factor = 80f,

			Capital_RotationEase = 18f,
			Capital_AvoidEase = 8f,

			Capital_Health_Base = 12f,
			Capital_Health_Factor = 8f,

			Capital_AttackRange = 350f,

			Capital_SightRange = 600f,

			Capital_AvoidBodyRange = 80f,
			Capital_MoveProxRange = 120f;

		public const float Heavy_AttackPerSecond_Base = 7f,
			Heavy_AttackPerSecond_Factor = 2f,
			Heavy_AttackSpeed_Base = 0.3f,
			Heavy_AttackSpeed_Factor = -0.1f,

			Heavy_Thrust_Base = 180f,
			Heavy_Thrust_Factor = 80f,

			Heavy_RotationEase = 20f,
			Heavy_AvoidEase = 10f,

			Heavy_Health_Base = 20f,
			Heavy_Health_Factor = 10f,

			Heavy_AttackRange = 200f,

			Heavy_SightRange = 600f,

			Heavy_AvoidBodyRange = 80f,
			Heavy_MoveProxRange = 120f;

		public const float Aura_AttackPerSecond_Base = 2f,
			Aura_AttackPerSecond_Factor = 1f,
			Aura_AttackSpeed_Base = 1f,
			Aura_AttackSpeed_Factor = 0.5f,

			Aura_Thrust_Base = 200f,
			Aura_Thrust_Factor = 80f,

			Aura_RotationEase = 16f,
			Aura_AvoidEase = 8f,

			Aura_Health_Base = 10f,
			Aura_Health_Factor = 6f,

			Aura_AttackRange = 250f,

			Aura_SightRange = 600f,

			Ship_AvoidBodyRange = 60f;

		public const float Ship_MaxRange = 1800f, Ship_MoveProxRange = 100f;

		/// <summary>
		/// 13,322,500 is exactly 3650 squared, so against squared distances this is a cutoff of
		/// 3650 units.
		/// </summary>
		public const float Physics_ShipToShipMaxDistSquared = 13322500f;

		/// <summary>
		/// The cap jumps rather than scaling: any non-default extra-ships value, whether 1 or 20,
		/// gives 4000, and the default gives 220.
		/// </summary>
		public static int TotalShips
		{
			get
			{
				if (Adjust_ExtraShips_Factor != null && !Adjust_ExtraShips_Factor.IsDefault())
					return 4000;
				else
					return 220;
			}
		}

		/// <summary>
		/// True only when all seven factors are at their defaults, World.FireOnAction is off and
		/// World.SpawnMode is Off; any single change makes it false.
		/// </summary>
		public static bool IsDefaultGod()
		{
			return Adjust_Grav_Factor.IsDefault() && Adjust_PlayerSpeed_Factor.IsDefault() &&
				Adjust_LifeCreationTime_Factor.IsDefault() && Adjust_CollisionDamage_Factor.IsDefault() &&
				Adjust_ExtraShips_Factor.IsDefault() && Adjust_ExtraTurrets_Factor.IsDefault() &&
				Adjust_ShipSpeed_Factor.IsDefault() && !World.FireOnAction && World.SpawnMode == SpawnMode.Off;
		}

		/// <summary>
		/// Restores all seven factors but leaves World.FireOnAction and World.SpawnMode alone, so
		/// IsDefaultGod can still be false afterwards.
		/// </summary>
		public static void DefaultPhysics()
		{
			GameStats.Adjust_Grav_Factor.SetDefault();
			GameStats.Adjust_PlayerSpeed_Factor.SetDefault();
			GameStats.Adjust_LifeCreationTime_Factor.SetDefault();
			GameStats.Adjust_CollisionDamage_Factor.SetDefault();
			GameStats.Adjust_ShipSpeed_Factor.SetDefault();
			GameStats.Adjust_ExtraShips_Factor.SetDefault();
			GameStats.Adjust_ExtraTurrets_Factor.SetDefault();
		}

		public static void DefaultGod()
		{

		}

		/// <summary>
		/// Passes every factor its own DefaultValue together with the flag, covering the same seven
		/// factors that DefaultPhysics resets.
		/// </summary>
		public static void SetDefaultOverridePhysics(bool overrideOn)
		{
			GameStats.Adjust_Grav_Factor.SetOverride(overrideOn, Adjust_Grav_Factor.DefaultValue);
			GameStats.Adjust_PlayerSpeed_Factor.SetOverride(overrideOn, Adjust_PlayerSpeed_Factor.DefaultValue);
			GameStats.Adjust_LifeCreationTime_Factor.SetOverride(overrideOn, Adjust_LifeCreationTime_Factor.DefaultValue);
			GameStats.Adjust_CollisionDamage_Factor.SetOverride(overrideOn, Adjust_CollisionDamage_Factor.DefaultValue);
			GameStats.Adjust_ShipSpeed_Factor.SetOverride(overrideOn, Adjust_ShipSpeed_Factor.DefaultValue);
			GameStats.Adjust_ExtraShips_Factor.SetOverride(overrideOn, Adjust_ExtraShips_Factor.DefaultValue);
			GameStats.Adjust_ExtraTurrets_Factor.SetOverride(overrideOn, Adjust_ExtraTurrets_Factor.DefaultValue);
		}



	}
}
