/*
 * Enumerates menu sheet entries in alphabetical order with implicit values, from entity_angry at 0
 * through indicator_arrow at 10 to solar_title at 60, so adding a member in its alphabetical place
 * shifts every value after it.
 */
namespace Solar2
{
    public enum MenuSheet
    {
		entity_angry,
		entity_happy,
		entity_intrigued,
		entity_lightglare,
		entity_normal,
		entity_notimpressed,
		entity_sad,
		entity_surprised,
		entity_veryhappy,
		entity_wink,
		indicator_arrow,
		indicator_ball,
		indicator_blackhole,
		indicator_missionicon_arrow,
		indicator_missionicon_asteroid,
		indicator_missionicon_blackhole,
		indicator_missionicon_demon,
		indicator_missionicon_dodge,
		indicator_missionicon_location,
		indicator_missionicon_missile,
		indicator_missionicon_orbit,
		indicator_missionicon_planet,
		indicator_missionicon_random,
		indicator_missionicon_ship,
		indicator_missionicon_star,
		indicator_simple,
		interface_bar_lower,
		interface_bar_upper,
		interface_targeter,
		large_entity,
		menu_bar_lower,
		menu_bar_upper,
		menu_mousecursor,
		/// <summary>
		/// Each objective_ name matches an Obj key's text after 'o_' in lower case, for example
		/// objective_speedcycle and o_speedCycle; Obj.snowFight has no matching member here, and no
		/// code here links the two lists.
		/// </summary>
		objective_asteroidnursery,
		objective_betrayal,
		objective_bigcrunch,
		objective_challengenovice,
		objective_challengepro,
		objective_darkchampion,
		objective_elite,
		objective_entity,
		objective_flyingblind,
		objective_gentle,
		objective_grindstar,
		objective_hobostar,
		objective_idontsuck,
		objective_igotthis,
		objective_imlate,
		objective_kitties,
		objective_lost,
		objective_masterthief,
		objective_ninja,
		objective_overcrowding,
		objective_phantom,
		objective_speedcycle,
		objective_superclock,
		objective_supremacy,
		popupicon_error,
		popupicon_target,
		popupicon_timer,
		solar_title
	}
}
