/*
 * Holds statistic keys as 's_'-prefixed string constants. The general stats use the field name as
 * the value, while the challenge stats drop the 'c_' and the suffix; for example, c_atom_time is
 * s_atom.
 */
namespace Solar2
{
    public static class Stat
    {
        public const string time = "s_time";
        public const string travelDistance = "s_travelDistance";
        public const string asteroidsDestroyed = "s_asteroidsDestroyed";
        public const string planetsDestroyed = "s_planetsDestroyed";
        public const string starsDestroyed = "s_starsDestroyed";
        public const string shipsDestroyedByYourLife = "s_shipsDestroyedByYourLife";
        public const string mostAsteroidsAroundPlanet = "s_mostAsteroidsAroundPlanet";
        public const string fastestSpeedCycle = "s_fastestSpeedCycle";
        public const string largestMultiStarSystem = "s_largestMultiStarSystem";

        /// <summary>
        /// The suffix in each challenge field name (_hits, _time, _count, _points) appears only in
        /// the name and not in the stored string, so it cannot be recovered from the key text.
        /// </summary>
        public const string c_concertEncore_hits = "s_concertEncore";
        public const string c_planetSurvival_time = "s_planetSurvival";
        public const string c_stayYoung_time = "s_stayYoung";
        public const string c_planetStealer_count = "s_planetStealer";
        public const string c_getawayAgain_hits = "s_getawayAgain";
        public const string c_darkDodger_time = "s_darkDodger";
        public const string c_atom_time = "s_atom";
        public const string c_slingshot_time = "s_slingshot";
        public const string c_starDuel_time = "s_starDuel";
        public const string c_geometry_time = "s_geometry";
        public const string c_snowfight_points = "s_snowFight";
    }
}
