using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework.Input;
using Power;

namespace Solar2
{
    /// <summary>
    /// Key, button and joystick bindings, named as in Controls. Each name is registered by Init,
    /// then filled from lines made of the name followed by its value: a comma separated list of
    /// Keys for "Keys_" names, of Buttons for "GamePad_" names, and a stick name ("LeftJoystick"
    /// or "RightJoystick") for "Joystick_" names. Reads fall back to a second ControlMap that holds
    /// the defaults.
    /// </summary>
    public class ControlMap
    {
        /// <summary>
        /// Null until Init runs.
        /// </summary>
        private ControlMap defaults = null;
        private class ControlItem
        {
            public string name;
            /// <summary>
            /// 0 is keys, 1 is gamepad buttons and 2 is joystick, taken from the name's prefix.
            /// </summary>
            public int type;
            /// <summary>
            /// False means the item has no own value, so lookups go to the defaults.
            /// </summary>
            public bool hasValue;
            public Keys[] valKeys;
            public Buttons[] valButtons;
            public string valJoystick;
        }
        private readonly Dictionary<string, ControlItem> items = new Dictionary<string, ControlItem>();

        /// <summary>
        /// Registers every name, then builds the defaults with the same names and parses the
        /// default string into them.
        /// </summary>
        public void Init(string[] names, string defaultControlsString)
        {
            foreach (string name in names)
            {
                InitAdd(name);
            }
            defaults = new ControlMap();
            foreach (var pair in items)
            {
                defaults.InitAdd(pair.Key);
            }
            defaults.LoadFromString(defaultControlsString);
        }

        /// <summary>
        /// Registering a name twice keeps the first entry.
        /// </summary>
        private void InitAdd(string name)
        {
            if (!items.ContainsKey(name))
            {
                ControlItem item = new ControlItem
                {
                    name     = name,
                    type     = name.StartsWith("GamePad_") ? 1 : (name.StartsWith("Joystick_") ? 2 : 0),
                    hasValue = false
                };
                items.Add(name, item);
            }
        }

        /// <summary>
        /// Throws when neither an own value nor a default exists.
        /// </summary>
        public Keys[] GetKeys(string name)
        {
            ControlItem item = Find(name, 0);
            return item.valKeys;
        }

        public Buttons[] GetButtons(string name)
        {
            ControlItem item = Find(name, 1);
            return item.valButtons;
        }

        public string GetJoystick(string name)
        {
            ControlItem item = Find(name, 2);
            return item.valJoystick;
        }

        private ControlItem Find(string name, int type)
        {
            ControlItem item;
            if (items.TryGetValue(name, out item) && item.type == type)
            {
                if (item.hasValue)
                {
                    return item;
                }
                if (defaults != null)
                {
                    return defaults.Find(name, type);
                }
            }
            throw new Exception("Control not found: " + name);
        }

        /// <summary>
        /// True when any keyboard binding holds the key, so global shortcuts can give way to it.
        /// </summary>
        public bool IsKeyUsed(Keys key)
        {
            foreach (var pair in items)
            {
                if (pair.Value.type == 0 && Array.IndexOf(GetKeys(pair.Key), key) >= 0)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Fills the format's placeholders with the keys bound to the named controls, in order.
        /// Each control lists at most maxPerControl of its keys and takes placesPerControl
        /// placeholders: with one, its keys are joined into that placeholder; with more, each key
        /// gets its own placeholder and the unused ones are empty.
        /// </summary>
        public string FormatKeyString(string format, int maxPerControl, int placesPerControl, params string[] controls)
        {
            return Format(format, maxPerControl, placesPerControl, controls, name => Array.ConvertAll(GetKeys(name), InputState.KeyToString));
        }

        /// <summary>
        /// As FormatKeyString, with the gamepad buttons bound to the named controls.
        /// </summary>
        public string FormatGamepadString(string format, int maxPerControl, int placesPerControl, params string[] controls)
        {
            return Format(format, maxPerControl, placesPerControl, controls, name => Array.ConvertAll(GetButtons(name), InputState.ButtonToString));
        }

        /// <summary>
        /// As FormatKeyString, with the stick bound to each named control.
        /// </summary>
        public string FormatJoystickString(string format, int placesPerControl, params string[] controls)
        {
            return Format(format, 1, placesPerControl, controls, name => new string[] { GetJoystick(name) });
        }

        private static string Format(string format, int maxPerControl, int placesPerControl, string[] controls, Func<string, string[]> names)
        {
            object[] args = new object[controls.Length * placesPerControl];
            for (int i = 0; i < controls.Length; i++)
            {
                string[] bound = names(controls[i]);
                int count = Math.Min(bound.Length, maxPerControl);
                if (placesPerControl == 1)
                {
                    args[i] = String.Join(" / ", bound, 0, count);
                }
                else
                {
                    for (int j = 0; j < placesPerControl; j++)
                    {
                        args[i * placesPerControl + j] = (j < count) ? bound[j] : String.Empty;
                    }
                }
            }
            return String.Format(format, args);
        }

        /// <summary>
        /// Returns false if the directory or file is missing or reading throws. Loaded values
        /// override current ones, and items absent from the file keep theirs.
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
                    using (StreamReader reader = new StreamReader(fullPath))
                    {
                        Read(reader);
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
        /// Creates the directory if needed and overwrites the file with the given text, such as
        /// the default controls string. Any exception gives false.
        /// </summary>
        public bool TrySaveToPath(string directory, string fileName, string data)
        {
            try
            {
                if (!Directory.Exists(directory))
                    Directory.CreateDirectory(directory);
                string fullPath = Path.Combine(directory, fileName);
                using (StreamWriter writer = new StreamWriter(fullPath, false))
                {
                    writer.Write(data);
                }
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        public void LoadFromString(string data)
        {
            using (var reader = new StringReader(data))
            {
                Read(reader);
            }
        }

        /// <summary>
        /// Lines starting with // are skipped. A line whose value does not parse changes nothing;
        /// an empty key or button list leaves the control unbound.
        /// </summary>
        private void Read(TextReader reader)
        {
            string currentLine;
            while ((currentLine = reader.ReadLine()) != null)
            {
                if (currentLine.StartsWith("//"))
                {
                    continue;
                }
                foreach (var pair in items)
                {
                    if (!currentLine.StartsWith(pair.Key, StringComparison.OrdinalIgnoreCase))
                    {
                        continue;
                    }
                    string val = currentLine.Substring(pair.Key.Length).Trim();
                    switch (pair.Value.type)
                    {
                    case 0:
                        Keys[] keys;
                        if (TryParseList(val, out keys))
                        {
                            pair.Value.valKeys  = keys;
                            pair.Value.hasValue = true;
                        }
                        break;
                    case 1:
                        Buttons[] buttons;
                        if (TryParseList(val, out buttons))
                        {
                            pair.Value.valButtons = buttons;
                            pair.Value.hasValue   = true;
                        }
                        break;
                    case 2:
                        if (val.Length > 0)
                        {
                            pair.Value.valJoystick = val;
                            pair.Value.hasValue    = true;
                        }
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Parses "Space, Q" into its enum values, ignoring case; fails if any entry fails.
        /// </summary>
        private static bool TryParseList<T>(string val, out T[] data) where T : struct
        {
            List<T> list = new List<T>();
            foreach (string entry in val.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
            {
                T parsed;
                if (!Enum.TryParse<T>(entry.Trim(), true, out parsed))
                {
                    data = null;
                    return false;
                }
                list.Add(parsed);
            }
            data = list.ToArray();
            return true;
        }
    }
}
