/*
 * Turns a WaveSheetContent description into loaded sounds. The private constructor loads each
 * item's SoundEffect through the ContentManager and copies its instance count and name into three
 * parallel arrays that share one index. Sheets come from Load, which reads compiled content, or
 * from LoadXML, which reads an XML description. AudioManager.LoadSoundEffects then walks indices 0
 * to TotalSounds − 1 through the getters.
 */
using System;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using PowerRuntime;

namespace Power
{
    /// <summary>
    /// Handles loading of WaveSheetContent objects and generating their
    /// effects.
    /// </summary>
    public class WaveSheet
    {
        public String Name;
        private SoundEffect[] soundEffects;
        private int[] instances;
        private String[] names;

        private WaveSheet(WaveSheetContent audioContent, ContentManager content)
        {
            Name = audioContent.SheetName;
            soundEffects = new SoundEffect[audioContent.AudioItems.Length];
            instances = new int[audioContent.AudioItems.Length];
            names = new String[audioContent.AudioItems.Length];

            for (int i = 0; i < audioContent.AudioItems.Length; i++)
            {
                // Each item's Link is the asset name passed to ContentManager.Load, and an asset
                // that cannot be loaded throws before the sheet is built.
                soundEffects[i] = content.Load<SoundEffect>(audioContent.AudioItems[i].Link);
                instances[i] = audioContent.AudioItems[i].NumInstances;
                names[i] = audioContent.AudioItems[i].Name;
            }
        }

        public int TotalSounds
        {
            get { return soundEffects.Length; }
        }


        /// <summary>
        /// Load a WaveSheetContent object as created by the content pipeline.
        /// </summary>
        public static WaveSheet Load(String link, ContentManager content)
        {
            return new WaveSheet(content.Load<WaveSheetContent>(link), content);
        }


        /// <summary>
        /// Load a XML file containing the information for a WaveSheetContent.
        /// </summary>
        public static WaveSheet LoadXML(String link, ContentManager content)
        {
            return new WaveSheet(WaveSheetContent.LoadFromXML(link), content);
        }

        /// <summary>
        /// The getters index the parallel arrays directly, so an index outside 0 to TotalSounds − 1
        /// throws IndexOutOfRangeException.
        /// </summary>
        public SoundEffect GetSound(int index)
        {
            return soundEffects[index];
        }

        public int GetInstances(int index)
        {
            return instances[index];
        }

        public String GetName(int index)
        {
            return names[index];
        }
    }
}
