/*
 * Holds objective keys as 'o_'-prefixed string constants, each value being the field name with
 * that prefix, except overcrowding, whose value capitalises the C as o_overCrowding.
 */
namespace Solar2
{
    public static class Obj
    {
        public const string supremacy = "o_supremacy";
        public const string asteroidNursery = "o_asteroidNursery";
        public const string bigCrunch = "o_bigCrunch";
        public const string betrayal = "o_betrayal";
        public const string entity = "o_entity";
        public const string superClock = "o_superClock";
        public const string overcrowding = "o_overCrowding";
        public const string elite = "o_elite";
        public const string speedCycle = "o_speedCycle";
        public const string flyingBlind = "o_flyingBlind";
        public const string gentle = "o_gentle";
        public const string ninja = "o_ninja";
        public const string iGotThis = "o_iGotThis";
        public const string hoboStar = "o_hoboStar";
        public const string imLate = "o_imLate";
        public const string phantom = "o_phantom";
        public const string kitties = "o_kitties";
        public const string lost = "o_lost";
        public const string grindStar = "o_grindStar";
        public const string iDontSuck = "o_iDontSuck";
        public const string darkChampion = "o_darkChampion";
        public const string masterThief = "o_masterThief";

        /// <summary>
        /// o_snowFight shares its base name with c_snowFight in Mis and s_snowFight in Stat, but
        /// each is a distinct string, so one cannot stand in for another.
        /// </summary>
        public const string challengeNovice = "o_challengeNovice";
        public const string challengePro = "o_challengePro";
        public const string snowFight = "o_snowFight";
    }
}
