/*
 * Cue-name constants for all music, plus the four cues used for random gameplay picks; music_pause
 * is the same string as music_solfood.
 */
namespace Solar2
{
	public static class Solar2Music
	{
		public static readonly string[] allGameplayMusic = new string[] {
			music_solar2v3, music_discoveries, music_suspense, music_constel};

		#region "Audio Cues"

		public const string
			music_solar2v3 = "music_solar2v3",
			music_discoveries = "music_discoveries",
			music_suspense = "music_suspense",
			music_constel = "music_constel",
			music_mom = "music_mom",
			music_geom = "music_geom",
			music_solfood = "music_solfood",
			music_boss = "music_boss",
			music_finalcutscene = "music_finalcutscene",
			music_bigbang = "music_bigbang",
			music_bigcrunch = "music_bigcrunch",
			music_pause = music_solfood;

		#endregion

	}
}
