/*
 * Keeps a registry of named, typed settings (string, int, float or bool) and reads and writes them
 * as text lines made of a name followed by its value. A second instance holds defaults, built from
 * default text. Each setting must be registered with an InitAdd method first: the setters throw
 * for unknown names, and Read only looks for registered names. InitDefault should run after all
 * registrations, because it copies them into the defaults instance. GetX, and Write through
 * TryGetX with tryDefault true, use that instance whenever a value is missing. Parsed and assigned
 * values both go through the SetX methods, so numbers are clamped to their bounds on every path.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace Power
{
    public class ConfigFile
    {
        /// <summary>
        /// Fallback instance, created by InitDefault. Its own defaults stays null, which is why
        /// every lookup into it passes tryDefault as false.
        /// </summary>
        private ConfigFile defaults = null;
        /// <summary>
        /// One setting. type picks which val field and which pair of bounds apply: 0 string, 1 int,
        /// 2 float, 3 bool. When hasValue is false, lookups fall through to the defaults.
        /// </summary>
        private class ConfigItem
        {
            public string name;
            public int type;
            public bool hasValue;
            public string valString;
            public int valInt;
            public float valFloat;
            public bool valBool;
            public int lowerBoundInt;
            public int upperBoundInt;
            public float lowerBoundFloat;
            public float upperBoundFloat;
        }
        /// <summary>
        /// Keys compare case-sensitively here, while Read matches names at the start of a line
        /// ignoring case.
        /// </summary>
        private readonly Dictionary<string, ConfigItem> items = new Dictionary<string, ConfigItem>();

        /// <summary>
        /// Registering a name that already exists does nothing, so its first type and bounds stay.
        /// The other three InitAdd methods behave the same way.
        /// </summary>
        public void InitAddString(string name)
        {
            if (!items.ContainsKey(name))
            {
                ConfigItem item = new ConfigItem
                {
                    name = name,
                    type = 0,
                    hasValue = false
                };
                items.Add(name, item);
            }
        }

        /// <summary>
        /// Bounds are stored as given. SetInt clamps to the lower bound and then to the upper one,
        /// so with lower 10 and upper 5 a value of 7 becomes 10 and then 5.
        /// </summary>
        public void InitAddInt(string name, int lowerBound, int upperBound)
        {
            if (!items.ContainsKey(name))
            {
                ConfigItem item = new ConfigItem
                {
                    name            = name,
                    type            = 1,
                    hasValue        = false,
                    lowerBoundInt   = lowerBound,
                    upperBoundInt   = upperBound
                };
                items.Add(name, item);
            }
        }

        public void InitAddFloat(string name, float lowerBound, float upperBound)
        {
            if (!items.ContainsKey(name))
            {
                ConfigItem item = new ConfigItem
                {
                    name            = name,
                    type            = 2,
                    hasValue        = false,
                    lowerBoundFloat = lowerBound,
                    upperBoundFloat = upperBound
                };
                items.Add(name, item);
            }
        }

        public void InitAddBool(string name)
        {
            if (!items.ContainsKey(name))
            {
                ConfigItem item = new ConfigItem
                {
                    name = name,
                    type = 3,
                    hasValue = false
                };
                items.Add(name, item);
            }
        }

        /// <summary>
        /// Builds a fresh instance with the same names, types and bounds, then parses the default
        /// text into it, so defaults are clamped like any other value. Names registered after this
        /// call have no default entry, and calling it again replaces the earlier defaults.
        /// </summary>
        public void InitDefault(string defaultConfigString)
        {
            defaults = new ConfigFile();
            foreach (var pair in items)
            {
                switch(pair.Value.type)
                {
                case 0:
                    defaults.InitAddString(pair.Key);
                    break;
                case 1:
                    defaults.InitAddInt(pair.Key, pair.Value.lowerBoundInt, pair.Value.upperBoundInt);
                    break;
                case 2:
                    defaults.InitAddFloat(pair.Key, pair.Value.lowerBoundFloat, pair.Value.upperBoundFloat);
                    break;
                case 3:
                    defaults.InitAddBool(pair.Key);
                    break;
                }
            }
            defaults.LoadFromString(defaultConfigString);
        }

        /// <summary>
        /// Looks in this instance and then in the defaults, and throws only when neither has a
        /// value. Because SetString never stores an empty string, the result is never null or
        /// empty.
        /// </summary>
        public string GetString(string name)
        {
            string data;
            if (!TryGetString(name, true, out data))
            {
                throw new Exception("Config not found: " + name);
            }
            return data;
        }

        public int GetInt(string name)
        {
            int data;
            if (!TryGetInt(name, true, out data))
            {
                throw new Exception("Config not found: " + name);
            }
            return data;
        }

        public float GetFloat(string name)
        {
            float data;
            if (!TryGetFloat(name, true, out data))
            {
                throw new Exception("Config not found: " + name);
            }
            return data;
        }

        public bool GetBool(string name)
        {
            bool data;
            if (!TryGetBool(name, true, out data))
            {
                throw new Exception("Config not found: " + name);
            }
            return data;
        }

        /// <summary>
        /// Both the name and the type must match the registration, or this throws.
        /// </summary>
        public void SetString(string name, string data)
        {
            if (!items.ContainsKey(name))
                throw new Exception("Trying to set config: " + name + " that has not been init");
            if (items[name].type != 0)
                throw new Exception("Trying to set wrong value type for: " + name + " actual: " + items[name].type);

            // A null or empty string clears the value instead of storing it, so reads fall back to
            // the default. A file line holding only the name therefore clears that setting.
            if (String.IsNullOrEmpty(data))
            {
                items[name].hasValue = false;
            }
            else
            { 
                items[name].valString = data;
                items[name].hasValue  = true;
            }
        }

        public void SetInt(string name, int data)
        {
            if (!items.ContainsKey(name))
                throw new Exception("Trying to set config: " + name + " that has not been init");
            if (items[name].type != 1)
                throw new Exception("Trying to set wrong value type for: " + name + " actual: " + items[name].type);

            // Example with bounds 0 to 100: 150 is stored as 100 and -5 as 0. Out-of-range values
            // are never rejected, only clamped.
            if (data < items[name].lowerBoundInt) data = items[name].lowerBoundInt;
            if (data > items[name].upperBoundInt) data = items[name].upperBoundInt;

            items[name].valInt     = data;
            items[name].hasValue   = true;
        }

        public void SetFloat(string name, float data)
        {
            if (!items.ContainsKey(name))
                throw new Exception("Trying to set config: " + name + " that has not been init");
            if (items[name].type != 2)
                throw new Exception("Trying to set wrong value type for: " + name + " actual: " + items[name].type);

            // NaN and the infinities clear the value rather than being clamped, so the default
            // shows through. Single.TryParse accepts "NaN" and "Infinity" text, so such a file
            // line clears the setting.
            if (Single.IsNaN(data) || Single.IsInfinity(data))
            {
                items[name].hasValue = false;
            }
            else
            {
                if (data < items[name].lowerBoundFloat) data = items[name].lowerBoundFloat;
                if (data > items[name].upperBoundFloat) data = items[name].upperBoundFloat;

                items[name].valFloat = data;
                items[name].hasValue = true;
            }
        }

        public void SetBool(string name, bool data)
        {
            if (!items.ContainsKey(name))
                throw new Exception("Trying to set config: " + name + " that has not been init");
            if (items[name].type != 3)
                throw new Exception("Trying to set wrong value type for: " + name + " actual: " + items[name].type);

            items[name].valBool    = data;
            items[name].hasValue   = true;
        }

        /// <summary>
        /// A missing registration and a missing value are treated the same. With tryDefault true,
        /// the call goes to the defaults instance with false, so the search stops after one level.
        /// On failure data is null.
        /// </summary>
        public bool TryGetString(string name, bool tryDefault, out string data)
        {
            if (!items.ContainsKey(name) || !items[name].hasValue)
            {
                if (tryDefault)
                {
                    return defaults.TryGetString(name, false, out data);
                }
                else
                {
                    data = null;
                    return false;
                }
            }
            else
            {
                data = items[name].valString;
                return true;
            }
        }

        /// <summary>
        /// Same lookup as TryGetString. On failure data is 0.
        /// </summary>
        public bool TryGetInt(string name, bool tryDefault, out int data)
        {
            if (!items.ContainsKey(name) || !items[name].hasValue)
            {
                if (tryDefault)
                {
                    return defaults.TryGetInt(name, false, out data);
                }
                else
                {
                    data = 0;
                    return false;
                }
            }
            else
            {
                data = items[name].valInt;
                return true;
            }
        }

        /// <summary>
        /// Same lookup as TryGetString. On failure data is 0.0f.
        /// </summary>
        public bool TryGetFloat(string name, bool tryDefault, out float data)
        {
            if (!items.ContainsKey(name) || !items[name].hasValue)
            {
                if (tryDefault)
                {
                    return defaults.TryGetFloat(name, false, out data);
                }
                else
                {
                    data = 0.0f;
                    return false;
                }
            }
            else
            {
                data = items[name].valFloat;
                return true;
            }
        }

        /// <summary>
        /// Same lookup as TryGetString. On failure data is false.
        /// </summary>
        public bool TryGetBool(string name, bool tryDefault, out bool data)
        {
            if (!items.ContainsKey(name) || !items[name].hasValue)
            {
                if (tryDefault)
                {
                    return defaults.TryGetBool(name, false, out data);
                }
                else
                {
                    data = false;
                    return false;
                }
            }
            else
            {
                data = items[name].valBool;
                return true;
            }
        }

        /// <summary>
        /// Returns false if the directory or file does not exist, or if anything throws while
        /// opening or reading. Settings parsed before an exception stay set. True only means the
        /// file was read, not that any line matched.
        /// </summary>
        public bool TryLoadFromPath(string directory, string fileName)
        {
            try
            {
                if (!Directory.Exists(directory))
                {
                    return false;
                }
                string fullPath = Path.Combine(directory, fileName);
                if (File.Exists(fullPath))
                {
                    using (StreamReader writer = new StreamReader(fullPath))
                    {
                        Read(writer);
                    }
                }
                else
                {
                    return false;
                }
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Creates the directory if needed and overwrites any existing file. Any exception gives
        /// false, and a file that was partly written may remain.
        /// </summary>
        public bool TrySaveToPath(string directory, string fileName)
        {
            try
            {
                if (!Directory.Exists(directory))
                    Directory.CreateDirectory(directory);
                string fullPath = Path.Combine(directory, fileName);
                // The false argument truncates the file rather than appending to it.
                using (StreamWriter writer = new StreamWriter(fullPath, false))
                {
                    Write(writer);
                }
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Parses the text exactly as a file would be parsed. A null argument makes the
        /// StringReader constructor throw.
        /// </summary>
        public void LoadFromString(string data)
        {
            using (var reader = new StringReader(data))
            {
                Read(reader);
            }
        }

        /// <summary>
        /// Each line is offered to the longest registered name that starts it, so a later line
        /// for the same name wins.
        /// Lines that do not start with a name, or that fail to parse, change nothing. Parsed
        /// values still go through the setters, so bounds apply.
        /// </summary>
        private bool Read(TextReader reader)
        {
            string currentLine;
            while ((currentLine = reader.ReadLine()) != null)
            {
                // Only lines whose first two characters are slashes count as comments. A line with
                // leading spaces before the slashes is still checked against the names.
                if (currentLine.StartsWith("//"))
                {
                    continue;
                }
                foreach (var pair in items)
                {
                    // Example with the names "Volume" and "VolumeMusic": for the line "VolumeMusic
                    // 3", the pair "Volume" is skipped because the longer name also starts the
                    // line. Only "VolumeMusic" reads it. Without this check, a string setting
                    // named "Volume" would take "Music 3" as its value.
                    if (items.Keys.Any(name => name.Length > pair.Key.Length && currentLine.StartsWith(name, StringComparison.OrdinalIgnoreCase)))
                    {
                        continue;
                    }
                    // No separator is needed after the name. "Volume5" feeds the value "5" to
                    // "Volume", while "VolumeX 3" gives "X 3", which fails as a number and leaves
                    // the setting unchanged.
                    switch(pair.Value.type)
                    {
                    case 0:
                        string valString = String.Empty;
                        if (ReadString(currentLine, pair.Key, ref valString))
                        {
                            SetString(pair.Key, valString);
                        }
                        break;
                    case 1:
                        int valInt = 0;
                        if (ReadInt(currentLine, pair.Key, ref valInt))
                        {
                            SetInt(pair.Key, valInt);
                        }
                        break;
                    case 2:
                        float valFloat = 0.0f;
                        if (ReadFloat(currentLine, pair.Key, ref valFloat))
                        {
                            SetFloat(pair.Key, valFloat);
                        }
                        break;
                    case 3:
                        bool valBool = false;
                        if (ReadBool(currentLine, pair.Key, ref valBool))
                        {
                            SetBool(pair.Key, valBool);
                        }
                        break;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Emits one line per setting that has a value here or in the defaults, in dictionary
        /// enumeration order. Settings with neither are left out, and values taken from defaults
        /// are written out explicitly. The writer's return value is always true.
        /// </summary>
        private bool Write(TextWriter writer)
        {
            foreach (var pair in items)
            {
                switch(pair.Value.type)
                {
                case 0:
                    string valString = String.Empty;
                    if (TryGetString(pair.Key, true, out valString))
                    {
                        writer.WriteLine(WriteString(pair.Key, valString));
                    }
                    break;
                case 1:
                    int valInt = 0;
                    if (TryGetInt(pair.Key, true, out valInt))
                    {
                        writer.WriteLine(WriteInt(pair.Key, valInt));
                    }
                    break;
                case 2:
                    float valFloat = 0.0f;
                    if (TryGetFloat(pair.Key, true, out valFloat))
                    {
                        writer.WriteLine(WriteFloat(pair.Key, valFloat));
                    }
                    break;
                case 3:
                    bool valBool = false;
                    if (TryGetBool(pair.Key, true, out valBool))
                    {
                        writer.WriteLine(WriteBool(pair.Key, valBool));
                    }
                    break;
                }
            }

            return true;
        }

        /// <summary>
        /// Matching ignores case, so "VOLUME abc" feeds "Volume". The name is cut off by its
        /// length, and the rest is trimmed at both ends, so whitespace around a string value is
        /// lost.
        /// </summary>
        private static bool ReadString(string currentLine, string name, ref string data)
        {
            if (currentLine.StartsWith(name, StringComparison.OrdinalIgnoreCase))
            {
                string val = String.Copy(currentLine);

                val  = val.Substring(name.Length);
                val  = val.Trim();
                data = val;
                return true;
            }
            return false;
        }

        /// <summary>
        /// The name and value are joined with no separator, for example "Title" and "Main" give
        /// "TitleMain". Reading it back works because ReadString strips the name by its length.
        /// </summary>
        private static string WriteString(string name, string data)
        {
            return name + data.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Boolean.TryParse accepts "true" or "false" in any case, trimmed, which covers the "True"
        /// and "False" that WriteBool emits. Anything else, such as "1", fails and changes nothing.
        /// </summary>
        private static bool ReadBool(string currentLine, string name, ref bool data)
        {
            if (currentLine.StartsWith(name, StringComparison.OrdinalIgnoreCase))
            {
                string val = String.Copy(currentLine);

                val   = val.Substring(name.Length);
                val   = val.Trim();
                return Boolean.TryParse(val, out data);
            }
            return false;
        }

        private static string WriteBool(string name, bool data)
        {
            return name + data.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// NumberStyles.Float with invariant info needs '.' as the decimal point, allows an
        /// exponent and no thousands separators. "0.5" and "5e-1" parse, while "0,5" fails and
        /// leaves the setting unchanged.
        /// </summary>
        private static bool ReadFloat(string currentLine, string name, ref float data)
        {
            if (currentLine.StartsWith(name, StringComparison.OrdinalIgnoreCase))
            {
                string val = String.Copy(currentLine);
                val  = val.Substring(name.Length);
                val  = val.Trim();
                return Single.TryParse(val, NumberStyles.Float, NumberFormatInfo.InvariantInfo, out data);
            }
            return false;
        }

        /// <summary>
        /// Invariant formatting always writes '.' as the decimal point, so the text reads back
        /// through ReadFloat whatever the machine's culture.
        /// </summary>
        private static string WriteFloat(string name, float data)
        {
            return name + data.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// NumberStyles.Integer allows surrounding white space and a leading sign only. "3.0" and
        /// "1e3" fail, and a number beyond the Int32 range fails instead of being clamped, so the
        /// old value stays.
        /// </summary>
        private static bool ReadInt(string currentLine, string name, ref int data)
        {
            if (currentLine.StartsWith(name, StringComparison.OrdinalIgnoreCase))
            {
                string val = String.Copy(currentLine);

                val   = val.Substring(name.Length);
                val   = val.Trim();
                return Int32.TryParse(val, NumberStyles.Integer, NumberFormatInfo.InvariantInfo, out data);
            }
            return false;
        }

        /// <summary>
        /// Invariant formatting keeps a plain '-' sign with no group separators, which is what
        /// ReadInt accepts.
        /// </summary>
        private static string WriteInt(string name, int data)
        {
            return name + data.ToString(CultureInfo.InvariantCulture);
        }
    }
}
