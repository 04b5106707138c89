using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace Power
{
    /// <summary>
    /// Static class for managing language, automatically sets your text to the required language depending on whether or not
    /// you have a language file
    /// </summary>
    public static class Strung
    {
        /// <summary>
        /// Culture to get when Get(string name) is used, by default is set to CultureInfo.CurrentCulture. Change this at runtime to change what language your
        /// game will use.
        /// </summary>
        public static CultureInfo Culture = CultureInfo.CurrentCulture;

        /// <summary>
        /// Fallback culture for Get and GetAll. It is the neutral "en", so a file named for "en-US"
        /// is a separate key and is never used as the fallback.
        /// </summary>
        private static CultureInfo defaultCulture = CultureInfo.GetCultureInfo("en");
        //key is the culture, the value is a dictionary mapping string names to the localized text
        private static Dictionary<CultureInfo, Dictionary<string, string>> languageLibrary = new Dictionary<CultureInfo, Dictionary<string, string>>();

        /// <summary>
        /// True if there is any language file added
        /// </summary>
        public static bool HasALanguageFile { get { if (languageLibrary.Count == 0) return false; else { foreach (var d in languageLibrary) { if (d.Value.Count > 0) return true; } return false; } } }
        /// <summary>
        /// True if it has the language file with a certain culture
        /// </summary>
        /// <param name="culture"></param>
        /// <returns></returns>
        public static bool HasLanguageFile(CultureInfo culture)
        {
            // A culture can be registered with an empty dictionary when its file failed to open,
            // so an existing key alone does not mean a usable file.
            return languageLibrary.ContainsKey(culture) && languageLibrary[culture].Count > 0;
        }

        /// <summary>
        /// True if it has the language file with a culture name
        /// </summary>
        /// <param name="culture"></param>
        /// <returns></returns>
        public static bool HasLanguageFile(string culture)
        {
            // GetCultureInfo throws for an unrecognized name, and it is not caught here.
            CultureInfo cult = CultureInfo.GetCultureInfo(culture);

            return languageLibrary.ContainsKey(cult) && languageLibrary[cult].Count > 0;
        }

        /// <summary>
        /// Get a local specific string from the language file using the name of the string
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public static string Get(string name)
        {
            return Get(name, Culture);
        }

        /// <summary>
        /// Get a local specific string from the language file using the name of the string and the language to get, if the string or language file doesn't
        /// exist it will return the default text for that code
        /// </summary>
        public static string Get(string name, CultureInfo culture)
        {
            // If any culture is registered, even an empty one, this early return is skipped, but
            // lookups still end at the name.
            if (languageLibrary.Count == 0)
            {//no language file exists
                return name;
            }
            else if (languageLibrary.ContainsKey(culture))
            {//language file does exist
                // Lookup order is the requested culture, then the default culture, then the name
                // itself. Cultures match exactly, so "de-DE" does not fall back to "de".
                if (languageLibrary[culture].ContainsKey(name))//normal condition, returns the localized string
                    return languageLibrary[culture][name];
                else if (languageLibrary.ContainsKey(defaultCulture) && languageLibrary[defaultCulture].ContainsKey(name))//tries to set the default language here
                    return languageLibrary[defaultCulture][name];
                else
                    return name;//language exists but name doesn't, return the passed in variable
            }
            else if (languageLibrary.ContainsKey(defaultCulture))
            {//default language exists, the one we want does not
                if (languageLibrary[defaultCulture].ContainsKey(name))
                    return languageLibrary[defaultCulture][name];
                else
                    return name;//neither are right, return the default text
            }
            else//no languages exists, return the default code
                return name;
        }

        /// <summary>
        /// Gets all the text of the default language, if available
        /// </summary>
        /// <returns></returns>
        public static Dictionary<string, string> GetAll()
        {
            // This is a copy, so callers can change it without altering the loaded text.
            Dictionary<string, string> all = new Dictionary<string, string>();

            //return dictionary of default culture, ignore all other language files
            if(languageLibrary.ContainsKey(defaultCulture))
            {
                foreach (var d in languageLibrary[defaultCulture])
                {
                    all.Add(d.Key, d.Value);
                }
            }

            return all;
        }

        /// <summary>
        /// Gets all the default language texts whose names start with the given prefix, sorted by width, widest first
        /// </summary>
        /// <param name="font"></param>
        /// <param name="startsWith"></param>
        /// <returns></returns>
        public static List<string> GetAllByWidth(SpriteFont font, string startsWith)
        {
            Dictionary<string, string> all = GetAll();
            // The TextBox is only used to measure widths.
            TextBox textBox = new TextBox(font);
            List<string> values = new List<string>();
            
            foreach(KeyValuePair<string, string> d in all)
            {
                // A null prefix takes every entry. Note that the string overload of StartsWith
                // compares using the current culture.
                if(startsWith == null || d.Key.StartsWith(startsWith))
                    values.Add(d.Value);
            }

            // Negating CompareTo sorts widest first. Both strings are re-measured on every
            // comparison, and List.Sort is unstable, so strings of equal width end up in no fixed
            // order.
            values.Sort((a, b) => { textBox.SetText(a); float aVal = textBox.TextSize().X; textBox.SetText(b); float bVal = textBox.TextSize().X; return -aVal.CompareTo(bVal); });
            return values;
        }

        /// <summary>
        /// Adds a .language.txt file from the TitleContainer directory, such as in the Xbox 360 or on MonoGame Android, cross plat friendly, culture level: de
        /// </summary>
        public static void AddTitleLanguageFile(string contentDirectory, string fileName)
        {
            if (contentDirectory != null)
            {
                fileName = Path.Combine(contentDirectory, fileName);
            }

            // The file name must have exactly three dot-separated parts, the middle being the
            // culture. For example "menu.de.txt" gives "de", and "menu.de.lang.txt" is ignored.
            string[] split = Path.GetFileName(fileName).Split('.');
            if (split.Length != 3) return;

            //culture
            CultureInfo cultureInfo = null;
            try
            {
                // An unknown culture name throws, and the file is skipped.
                cultureInfo = CultureInfo.GetCultureInfo(split[1]);
            }
            catch (Exception)
            {
                return;
            }

            //make library if there isn't one
            if (!languageLibrary.ContainsKey(cultureInfo))
            {
                // The culture is registered before the file is read, so a read failure leaves it
                // registered but empty.
                languageLibrary.Add(cultureInfo, new Dictionary<string, string>());
            }
            

            // Open and read errors are swallowed. Entries read before a failure are kept.
            try
            {
                //read file
                using (StreamReader read = new StreamReader(TitleContainer.OpenStream(fileName)))
                {
                    ReadFile(read, cultureInfo);
                }
            }
            catch { }
        }

        /// <summary>
        /// Adds a language file from a given directory, if the file exists
        /// </summary>
        /// <param name="directory">directory of the language file, can be null</param>
        /// <param name="fileName">filename of the language file</param>
        public static void AddLanguageFile(string directory, string fileName)
        {
            if (directory != null)
            {
                fileName = Path.Combine(directory, fileName);
            }
            // This checks the ordinary file system, unlike AddTitleLanguageFile, which reads
            // through TitleContainer.
            if (!File.Exists(fileName)) return;

            //the culture name is the middle part of the file name
            string[] split = Path.GetFileName(fileName).Split('.');
            if (split.Length != 3) return;

            //culture
            CultureInfo cultureInfo = null;
            try
            {
                cultureInfo = CultureInfo.GetCultureInfo(split[1]);
            }
            catch (Exception)
            {
                return;
            }

            //make library if there isn't one
            if (!languageLibrary.ContainsKey(cultureInfo))
            {
                languageLibrary.Add(cultureInfo, new Dictionary<string, string>());
            }


            try
            {
                //read file
                using (StreamReader read = new StreamReader(fileName))
                {
                    ReadFile(read, cultureInfo);
                }
            }
            catch { }
        }

        /// <summary>
        /// The format is one "name: text" per line. A line is skipped if it starts with "//" at
        /// column zero or has no colon. The first occurrence of a name wins, including across
        /// several files of the same culture.
        /// </summary>
        private static void ReadFile(StreamReader reader, CultureInfo cultureInfo)
        {

            //get string and file readline
            string file;
            while ((file = reader.ReadLine()) != null)
            {
                //ignore line
                if (file.StartsWith("//")) continue;

                //split line off
                string[] textSplit = file.Split(':');
                // Checking for the key first skips duplicates instead of letting Add throw.
                if (textSplit.Length < 2 || languageLibrary[cultureInfo].ContainsKey(textSplit[0].Trim())) continue;

                //text with no colon
                if (textSplit.Length == 2)
                {
                    languageLibrary[cultureInfo].Add(textSplit[0].Trim(), ParseEscapeCharacters(textSplit[1].Trim()));
                }
                else if (textSplit.Length > 2)
                {//text with more than one colon
                    // Everything after the first colon is kept. For example "time: 10:30" gives
                    // the key "time" and the text "10:30".
                    string textWithColonInside = file.Substring(file.IndexOf(':') + 1);
                    languageLibrary[cultureInfo].Add(textSplit[0].Trim(), ParseEscapeCharacters(textWithColonInside.Trim()));
                }

            }
        }

        /// <summary>
        /// The order follows dictionary enumeration. Cultures registered from failed files are
        /// included.
        /// </summary>
        public static List<CultureInfo> GetAllCultures()
        {
            List<CultureInfo> cultures = new List<CultureInfo>(languageLibrary.Count);
            foreach (KeyValuePair<CultureInfo, Dictionary<string, string>> pair in languageLibrary)
            {
                cultures.Add(pair.Key);
            }
            return cultures;
        }

        /// <summary>
        /// Sets the language to the default one
        /// </summary>
        public static void Default()
        {
            Culture = defaultCulture;
        }

        /// <summary>
        /// Attempts to set the culture to a culture that matches the two letter language
        /// code if it has been added, if not it reverts to default
        /// </summary>
        /// <param name="twoLetterISOName"></param>
        public static void TrySetLanguageFromTwoLetterName(string twoLetterISOName)
        {
            // The comparison is case-sensitive, so "DE" does not match "de". If several cultures
            // share a code, such as de-DE and de-AT, the first one enumerated wins.
            foreach (KeyValuePair<CultureInfo, Dictionary<string, string>> d in languageLibrary)
            {
                if (d.Key.TwoLetterISOLanguageName == twoLetterISOName)
                {
                    Culture = d.Key; return;
                }
            }

            // This switches to the default even if no default file was added. Get then returns the
            // names unchanged.
            Default();
        }

        /// <summary>
        /// Parses for escape characters like \n in strings
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        static string ParseEscapeCharacters(string str)
        {
            string fullString = str;
            // Only \n is converted. Any other backslash sequence stays as literal text.
            fullString = fullString.Replace(@"\n", "\n");
            return fullString;
        }

    }

    /// <summary>
    /// Alignment for entities. The low two bits place horizontally (0 left, 1 center, 2 right) and
    /// the next two vertically (0 top, 4 middle, 12 bottom), so a horizontal name ORed with a
    /// vertical one gives the combined place, e.g. Left | Bottom is BottomLeft. Top is 0, so a
    /// bare horizontal name (left, center, right, LeftCK, RightCK) sits at the top.
    /// </summary>
    public enum Align
    {
        TopLeft = 0, TopCenter = 1, TopRight = 2, Left = 4, Center = 5, Right = 6, BottomLeft = 12, BottomCenter = 13, BottomRight = 14,
        left = TopLeft, LeftCK = TopLeft, center = TopCenter, right = TopRight, RightCK = TopRight, TopRightLeft = TopRight,
        Top = TopLeft, middle = Left, CenteredY = Left, Bottom = BottomLeft,
        CenterLeft = Left, CENTER = Center, CenterRight = Right
    }
}
