/*
 * Holds the game's tuning numbers in one static class: experience thresholds and slot counts per
 * life level, build times, shield and turret values, per-ship-class stats, and gravity and range
 * limits. Most are compile-time constants. The seven AdjustableFloat fields are the ones that
 * change at runtime. IsDefaultGod, DefaultPhysics and SetDefaultOverridePhysics each name all
 * seven by hand, so a new adjustable has to be added to all three.
 */
using Power;
using Microsoft.Xna.Framework;

namespace Solar2
{
    public static class GameStats
    {
        /// <summary>
        /// Four thresholds separate five levels, and the two slot arrays below hold five entries
        /// each, one per level; adding a level means adding a threshold here and an entry to both
        /// arrays.
        /// </summary>
        public static readonly float[] Life_XPLevels = new float[] { 2, 4, 6, 8}; //5th level is max
        /// <summary>
        /// The last entry, 6, equals Life_MaxShips below, and the turret array's last entry, 4,
        /// likewise equals Life_MaxTurrets.
        /// </summary>
        public static readonly int[] Life_ShipSlotsOnLevel = new int[] { 2, 3, 4, 5, 6 };
        public static readonly int[] Life_TurretSlotsOnLevel = new int[] { 2, 2, 3, 3, 4 };

        /// <summary>
        /// The field is readonly but the container it points to is not, so its contents can still
        /// change through this shared reference.
        /// </summary>
        public static readonly SpecialAsteroidContainer Ship_NomadComposition = new SpecialAsteroidContainer();
        public static readonly Color Ship_NomadColor = Color.White;
        public static readonly Color Ship_FriendlyColor = Color.Green;
        public static readonly Color Ship_EnemyColor = Color.Red;

        public const float Grav_Dist = 9000000;
        public const float Grav_Constant = 80;

        #region singles
        /// <summary>
        /// Everything in this region is const, so each value is copied into every use site at
        /// compile time; changing one needs a rebuild of any assembly that reads it, unlike the
        /// static readonly fields.
        /// </summary>
        public const float Life_TendencyReaction = .8f;
        public const float Life_Striker_BuildTime = 3;
        public const float Life_Capital_BuildTime = 5;
        public const float Life_Heavy_BuildTime = 5;
        public const float Life_Aura_BuildTime = 5;
        public const float Life_Turret_BuildTime = 4;
        public const float Life_MaxEvolutionDownTime = 4;
        public const float Life_TotalEvolutionTime = 25;
        public const float Life_XPPerShipDestroyed = 1f;
        public const float Life_XPPerPlanetDamage = .05f;
        public const int Life_MaxShips = 6;
        public const int Life_MaxTurrets = 4;

        /// <summary>
        /// Computed on every read rather than stored, so it tracks the current ExtraShips setting:
        /// while that reports its default the total is 300, and whenever IsDefault is false it is
        /// 4000, with no scaling in between.
        /// </summary>
        public static int TotalShips
        {
            get
            {
                //if the map allows extra ships, return higher total initial ships
                if (Adjust_ExtraShips_Factor != null && !Adjust_ExtraShips_Factor.IsDefault()) return 4000;
                return 300;
            }
        }

        public const float Shield_MaxDownPercent = .15f;
        public const float Shield_RecoverPercentPerSecond = .02f;
        public const float Shield_PerLevel = 15;
        public const float Shield_Base = 20;
        public const float Shield_StarPerPhase = 20;
        public const float Shield_StarMinPhase = 6;
        public const float Shield_MultiplierFactor = 1;

        public const float Turret_AttackPerSecond_Base = 1.4f;
        public const float Turret_AttackPerSecond_Factor = 3.0f;

        public const float Turret_AttackSpeed_Base = .3f;
        public const float Turret_AttackSpeed_Factor = -.3f;

        public const float Turret_SightRange_Base = 300;
        public const float Turret_SightRange_Factor = 100;

        public const float Striker_AttackPerSecond_Base = 1.7f;
        public const float Striker_AttackPerSecond_Factor = 1;

        public const float Striker_AttackSpeed_Base = 1;
        public const float Striker_AttackSpeed_Factor = -.4f;

        public const float Striker_Thrust_Base = 260;
        public const float Striker_Thrust_Factor = 80;

        public const float Striker_RotationEase = 16;
        public const float Striker_AvoidEase = 6;

        public const float Striker_Health_Base = 8;
        public const float Striker_Health_Factor = 6;

        public const float Striker_AttackRange = 200;
        public const float Striker_SightRange = 600;

        public const float Capital_AttackPerSecond_Base = .9f;
        public const float Capital_AttackPerSecond_Factor = .7f;

        public const float Capital_AttackSpeed_Base = 4;
        public const float Capital_AttackSpeed_Factor = 0;

        public const float Capital_Thrust_Base = 220;
        public const float Capital_Thrust_Factor = 80;

        public const float Capital_RotationEase = 18;
        public const float Capital_AvoidEase = 8;

        public const float Capital_Health_Base = 12;
        public const float Capital_Health_Factor = 8;

        public const float Capital_AttackRange = 350;
        public const float Capital_SightRange = 600;

        public const float Capital_AvoidBodyRange = 80;
        public const float Capital_MoveProxRange = 120;

        public const float Heavy_AttackPerSecond_Base = 7f;
        public const float Heavy_AttackPerSecond_Factor = 2f;

        public const float Heavy_AttackSpeed_Base = .3f;
        public const float Heavy_AttackSpeed_Factor = -.1f;

        public const float Heavy_Thrust_Base = 180;
        public const float Heavy_Thrust_Factor = 80;

        public const float Heavy_RotationEase = 20;
        public const float Heavy_AvoidEase = 10;

        public const float Heavy_Health_Base = 20;
        public const float Heavy_Health_Factor = 10;

        public const float Heavy_AttackRange = 200;
        public const float Heavy_SightRange = 600;

        public const float Heavy_AvoidBodyRange = 80;
        public const float Heavy_MoveProxRange = 120;

        public const float Aura_AttackPerSecond_Base = 2;
        public const float Aura_AttackPerSecond_Factor = 1;

        public const float Aura_AttackSpeed_Base = 1;
        public const float Aura_AttackSpeed_Factor = .5f;

        public const float Aura_Thrust_Base = 200;
        public const float Aura_Thrust_Factor = 80;

        public const float Aura_RotationEase = 16;
        public const float Aura_AvoidEase = 8;

        public const float Aura_Health_Base = 10;
        public const float Aura_Health_Factor = 6;

        public const float Aura_AttackRange = 250;
        public const float Aura_SightRange = 600;

        public const float Ship_AvoidBodyRange = 60;
        public const float Ship_MaxRange = 1800;
        public const float Ship_MoveProxRange = 100;

        /// <summary>
        /// 3650 * 3650 is folded as an int constant, 13,322,500, which fits in int, and is then
        /// converted to float; keep the squared form when changing the distance.
        /// </summary>
        public const float Physics_ShipToShipMaxDistSquared = 3650 * 3650;
        #endregion

        #region adjustable modifications
        /// <summary>
        /// The references are readonly but each AdjustableFloat is mutable; the methods below
        /// change these seven shared objects in place, and every reader sees the same instances.
        /// </summary>
        public static readonly AdjustableFloat Adjust_Grav_Factor = new AdjustableFloat(1, -10, 10);
        public static readonly AdjustableFloat Adjust_PlayerSpeed_Factor = new AdjustableFloat(1, .5f, 4.5f);
        public static readonly AdjustableFloat Adjust_LifeCreationTime_Factor = new AdjustableFloat(1, 0, 2);
        public static readonly AdjustableFloat Adjust_CollisionDamage_Factor = new AdjustableFloat(1, 0, 10);
        public static readonly AdjustableFloat Adjust_ExtraShips_Factor = new AdjustableFloat(0, 0, 20);
        public static readonly AdjustableFloat Adjust_ExtraTurrets_Factor = new AdjustableFloat(0, 0, 10);
        public static readonly AdjustableFloat Adjust_ShipSpeed_Factor = new AdjustableFloat(1, .5f, 3);
        #endregion

        /// <summary>
        /// True only when all seven adjustables report their defaults and both World.FireOnAction
        /// and World.ShowSpawnMenu are off; the &amp;&amp; chain stops at the first check that
        /// fails.
        /// </summary>
        public static bool IsDefaultGod()
        {
            return Adjust_Grav_Factor.IsDefault() && Adjust_PlayerSpeed_Factor.IsDefault() && Adjust_LifeCreationTime_Factor.IsDefault() && Adjust_CollisionDamage_Factor.IsDefault() && Adjust_ExtraShips_Factor.IsDefault() && Adjust_ExtraTurrets_Factor.IsDefault() && Adjust_ShipSpeed_Factor.IsDefault() && !World.FireOnAction && !World.ShowSpawnMenu;
        }

        /// <summary>
        /// Resets the seven adjustables but leaves the two World flags alone, so IsDefaultGod can
        /// still return false afterwards if either flag is on.
        /// </summary>
        public static void DefaultPhysics()
        {
            Adjust_Grav_Factor.SetDefault();
            Adjust_PlayerSpeed_Factor.SetDefault();
            Adjust_LifeCreationTime_Factor.SetDefault();
            Adjust_CollisionDamage_Factor.SetDefault();
            Adjust_ShipSpeed_Factor.SetDefault();
            Adjust_ExtraShips_Factor.SetDefault();
            Adjust_ExtraTurrets_Factor.SetDefault();
        }

        public static void DefaultGod()
        {

        }

        /// <summary>
        /// Each call passes the field's own DefaultValue as the override value, so all seven are
        /// switched together to their defaults under the one flag.
        /// </summary>
        public static void SetDefaultOverridePhysics(bool overrideOn)
        {
            Adjust_Grav_Factor.SetOverride(overrideOn, Adjust_Grav_Factor.DefaultValue);
            Adjust_PlayerSpeed_Factor.SetOverride(overrideOn, Adjust_PlayerSpeed_Factor.DefaultValue);
            Adjust_LifeCreationTime_Factor.SetOverride(overrideOn, Adjust_LifeCreationTime_Factor.DefaultValue);
            Adjust_CollisionDamage_Factor.SetOverride(overrideOn, Adjust_CollisionDamage_Factor.DefaultValue);
            Adjust_ShipSpeed_Factor.SetOverride(overrideOn, Adjust_ShipSpeed_Factor.DefaultValue);
            Adjust_ExtraShips_Factor.SetOverride(overrideOn, Adjust_ExtraShips_Factor.DefaultValue);
            Adjust_ExtraTurrets_Factor.SetOverride(overrideOn, Adjust_ExtraTurrets_Factor.DefaultValue);
        }
    }
}
