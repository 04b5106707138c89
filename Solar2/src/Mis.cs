/*
 * Holds mission identifiers as string constants. The story missions carry an 'm_' prefix in the
 * value only, so each field name is its value without that prefix. The challenges carry 'c_' in
 * both the field name and the value. Being const, the values are compiled into any code that uses
 * them, so renaming a value changes the key that code sees.
 */
namespace Solar2
{
    public static class Mis
    {
        public const string introCutscene = "m_introCutscene";
        public const string trialMission = "m_trialMission";
        public const string introduction = "m_introduction";
        public const string introPlanet = "m_introPlanet";
        public const string introLife = "m_introLife";
        public const string introStar = "m_introStar";
        public const string introRespawn = "m_introRespawn";
        public const string introBlackHole = "m_introBlackHole";
        public const string introSaved = "m_introSaved";
        public const string assassin1 = "m_assassin1";
        public const string assassin2 = "m_assassin2";
        public const string assassin3 = "m_assassin3";
        public const string missileAvoider1 = "m_missileAvoider1";
        public const string missileAvoider2 = "m_missileAvoider2";
        public const string kamikaze1 = "m_kamikaze1";
        public const string kamikaze2 = "m_kamikaze2";
        public const string starDodger = "m_starDodger";
        public const string bestFriend = "m_bestFriend";
        public const string xenosPlanet1 = "m_xenosPlanet1";
        public const string xenosPlanet2 = "m_xenosPlanet2";
        public const string xenosPlanet3 = "m_xenosPlanet3";
        public const string duelPlanet1 = "m_duelPlanet1";
        public const string duelPlanet2 = "m_duelPlanet2";
        public const string pruning1 = "m_pruning1";
        public const string pruning2 = "m_pruning2";
        public const string planetDodger = "m_planetDodger";
        public const string untouchablePlanet = "m_untouchablePlanet";
        public const string orbitFixer = "m_orbitFixer";
        public const string xenosStar1 = "m_xenosStar1";
        public const string xenosStar2 = "m_xenosStar2";
        public const string xenosStar3 = "m_xenosStar3";
        public const string duelStar2 = "m_duelStar2";
        public const string duelStar3 = "m_duelStar3";
        public const string duelStar4 = "m_duelStar4";
        public const string stripperStar = "m_stripperStar";
        public const string untouchableStar = "m_untouchableStar";
        public const string lifeProtector1 = "m_lifeProtector1";
        public const string lifeProtector2 = "m_lifeProtector2";
        public const string planetStealer1 = "m_planetStealer1";
        public const string planetStealer2 = "m_planetStealer2";
        public const string getaway = "m_getaway";
        public const string finalBossMessage = "m_finalBossMessage";
        public const string finalBoss = "m_finalBoss";

        /// <summary>
        /// Each of the 11 c_ values has a Stat constant whose value swaps 'c_' for 's_'; for
        /// example, c_atom pairs with s_atom and c_snowFight with s_snowFight.
        /// </summary>
        public const string c_concertEncore = "c_concertEncore";
        public const string c_planetSurvival = "c_planetSurvival";
        public const string c_stayYoung = "c_stayYoung";
        public const string c_planetStealer = "c_planetStealer";
        public const string c_getawayAgain = "c_getawayAgain";
        public const string c_darkDodger = "c_darkDodger";
        public const string c_atom = "c_atom";
        public const string c_slingshot = "c_slingshot";
        public const string c_starDuel = "c_starDuel";
        public const string c_geometry = "c_geometry";
        /// <summary>
        /// c_snowFight is the only challenge here that also has an objective key in Obj,
        /// o_snowFight; each of the three is a separate string.
        /// </summary>
        public const string c_snowFight = "c_snowFight";
    }
}
