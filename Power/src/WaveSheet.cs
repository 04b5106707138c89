/*
 * Holds one audio sheet's item list, built from WaveSheetContent that is loaded either through the
 * content pipeline or from XML. Each item's Type string chooses its kind. Songs and sound effects
 * are loaded at construction when a ContentManager is given, while "unloaded" sound effects keep
 * only their link. Callers read items back by index through plain accessors whose range is the
 * array's own.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Media;
using PowerRuntime;

namespace Power
{
	public class WaveSheet
	{
		/// <summary>
		/// type codes: 0 is a sound effect, 1 a song, and 2 an unloaded sound effect; the Is
		/// methods below test these values.
		/// </summary>
		class WaveSheetThing
		{
			public SoundEffect soundEffect;
			public Song song;

			public int instances;
			public string name;
			public string link;
			//sound type. 0: sound effect, 1: song, 2: unloaded sound effect
			public int type;

			public int priority;
		}

		/// <summary>
		/// These strings are compared against each item's Type; any string other than Song or
		/// SoundEffectUnloaded, including an unknown one, is treated as a sound effect.
		/// </summary>
		public const string SoundEffect = "SoundEffect";
		public const string Song = "Song";

		public const string SoundEffectUnloaded = "SoundEffectUnloaded";


		public string Name;
		WaveSheetThing[] things;

		public static WaveSheet Load(string link, ContentManager content)
		{
			return new WaveSheet(content.Load<WaveSheetContent>(link), content);
		}

		public static WaveSheet LoadXML(string contentDirectoy, string link, ContentManager content)
		{
			return new WaveSheet(WaveSheetContent.LoadFromXML(contentDirectoy, link), content);
		}

		private WaveSheet(WaveSheetContent audioContent, ContentManager content)
		{
			Name = audioContent.SheetName;

			things = new WaveSheetThing[audioContent.AudioItems.Length];

			for (int x = 0; x < audioContent.AudioItems.Length; x++)
			{
				WaveSheetThing newThing = new WaveSheetThing();

				if (audioContent.AudioItems[x].Type == Song)
				{
					newThing.type = 1;
					// With a null ContentManager the kind is still recorded but no asset is
					// loaded, so GetSong returns null.
					if (content != null)
					{
						newThing.song = content.Load<Song>(audioContent.AudioItems[x].Link);
					}
				}
				else if (audioContent.AudioItems[x].Type == SoundEffectUnloaded)
				{
					// Nothing is loaded for this kind; only the link, name, instance count and
					// priority are kept.
					newThing.type = 2;
				}
				else
				{
					newThing.type = 0;
					if (content != null)
					{
						newThing.soundEffect = content.Load<SoundEffect>(audioContent.AudioItems[x].Link);
					}
				}

				// The link is stored for every kind, including ones already loaded.
				newThing.link = audioContent.AudioItems[x].Link;
				newThing.instances = audioContent.AudioItems[x].NumInstances;
				newThing.name = audioContent.AudioItems[x].Name;
				newThing.priority = audioContent.AudioItems[x].Priority;

				things[x] = newThing;
			}
		}

		public int TotalSounds
		{
			get { return things.Length; }
		}

		/// <summary>
		/// Returns null for songs, unloaded items, and items created without a ContentManager.
		/// </summary>
		public SoundEffect GetSound(int index)
		{
			return things[index].soundEffect;
		}

		public int GetInstances(int index)
		{
			return things[index].instances;
		}

		public string GetName(int index)
		{
			return things[index].name;
		}

		public Song GetSong(int index)
		{
			return things[index].song;
		}

		public bool IsSoundEffect(int index)
		{
			return things[index].type == 0;
		}

		public bool IsSong(int index)
		{
			return things[index].type == 1;
		}

		public bool IsSoundEffectUnloaded(int index)
		{
			return things[index].type == 2;
		}

		public string GetLink(int index)
		{
			return things[index].link;
		}

		public int GetPriority(int index)
		{
			return things[index].priority;
		}
	}
}
