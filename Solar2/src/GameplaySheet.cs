/*
 * Enumerates gameplay sheet entries with implicit values counted from 0 at ai_aura, so inserting a
 * member anywhere shifts the value of every member after it.
 */
namespace Solar2
{
    public enum GameplaySheet
    {
		ai_aura,
		ai_bullet,
		ai_capital,
		ai_heavy,
		ai_minerbase,
		ai_missile,
		ai_shield,
		ai_shield_flash,
		ai_ship,
		ai_turretbarrel,
		ai_turretbase,
		asteroid1,
		asteroid2,
		asteroid3,
		asteroid4,
		asteroid5,
		asteroid6,
		asteroid7,
		blackhole,
		blackhole_particle,
		concert_laser,
		concert_light,
		dynamic_base,
		dynamic_light,
		dynamic_overlay1,
		dynamic_overlay2,
		dynamic_overlay3,
		dynamic_overlay4,
		dynamic_overlay5,
		dynamic_overlay6,
		dynamic_texture1,
		/// <summary>
		/// dynamic_texture10 to 13 sit between dynamic_texture1 and dynamic_texture2, so the values
		/// do not follow the digits in the names: dynamic_texture1 is 30, dynamic_texture10 is 31
		/// and dynamic_texture2 is 35.
		/// </summary>
		dynamic_texture10,
		dynamic_texture11,
		dynamic_texture12,
		dynamic_texture13,
		dynamic_texture2,
		dynamic_texture3,
		dynamic_texture4,
		dynamic_texture5,
		dynamic_texture6,
		dynamic_texture7,
		dynamic_texture8,
		dynamic_texture9,
		orbit,
		planet_glow,
		robotics_bar_aura,
		robotics_bar_capital,
		robotics_bar_heavy,
		robotics_bar_striker,
		robotics_bar_turret,
		robotics_bar0,
		robotics_bar1,
		robotics_bar2,
		robotics_bar3,
		robotics_bar4,
		robotics_bar5,
		robotics_bar6,
		robotics_bar7,
		robotics_bar8,
		robotics_basic1,
		robotics_basic2,
		robotics_basic3,
		robotics_phase0,
		robotics_phase1,
		robotics_phase2,
		robotics_phase3,
		robotics_phase4,
		special_alienartifact_glow,
		special_plasma_particle,
		star_particle,
		sun_glow,
		troll,
		zap,
		zap_animated
	}
}
