/*
 * Holds the keyboard bindings, each starting at a fixed default, and can override them from a text
 * file of "Name=KeyName" lines. Each line is tried against every binding prefix in turn. A line
 * that names an unknown binding, or a key that does not parse, is skipped and leaves that binding
 * at its current value.
 */
using System;
using System.IO;
using Microsoft.Xna.Framework.Input;

namespace Solar2
{
    public class CustomControls
    {
        public Keys Left = Keys.A;
        public Keys Right = Keys.D;
        public Keys Up = Keys.W;
        public Keys Down = Keys.S;

        public Keys SmallestAbsorb = Keys.K;
        public Keys AllAsteroidAbsorb = Keys.L;
        public Keys SelectedAbsorb = Keys.J;
        public Keys ToggleInterface = Keys.I;

        public Keys InterfaceUp = Keys.U;
        public Keys InterfaceDown = Keys.Y;

        public Keys MissionContinue = Keys.Enter;
        public Keys MissionAbort = Keys.Back;

        public Keys Spawn1 = Keys.Z;
        public Keys Spawn2 = Keys.X;
        public Keys Spawn3 = Keys.C;
        public Keys Spawn4 = Keys.V;
        public Keys Spawn5 = Keys.B;

        /// <summary>
        /// Opening the file throws if it cannot be read; there is no fallback to the defaults here.
        /// </summary>
        public static CustomControls ReadCustomControls(string filePath)
        {
            CustomControls cc = new CustomControls();

            using (StreamReader reader = new StreamReader(filePath))
            {
                string currentLine;
                while ((currentLine = reader.ReadLine()) != null)
                {
                    // Only lines that begin with "//" in the first column count as comments; an
                    // indented comment is run through the matching below and then ignored because
                    // it matches no prefix.
                    if (currentLine.StartsWith("//"))
                    {
                        continue;
                    }

                    // Prefix matching is exact and case-sensitive. "InterfaceUp=" does not begin
                    // with "Up=", so the shorter names cannot take over the longer ones.
                    if (ReadKey(currentLine, "Left=", ref cc.Left)) { continue; }
                    if (ReadKey(currentLine, "Right=", ref cc.Right)) { continue; }
                    if (ReadKey(currentLine, "Up=", ref cc.Up)) { continue; }
                    if (ReadKey(currentLine, "Down=", ref cc.Down)) { continue; }

                    if (ReadKey(currentLine, "SmallestAbsorb=", ref cc.SmallestAbsorb)) { continue; }
                    if (ReadKey(currentLine, "AllAsteroidAbsorb=", ref cc.AllAsteroidAbsorb)) { continue; }
                    if (ReadKey(currentLine, "SelectedAbsorb=", ref cc.SelectedAbsorb)) { continue; }
                    if (ReadKey(currentLine, "ToggleInterface=", ref cc.ToggleInterface)) { continue; }

                    if (ReadKey(currentLine, "InterfaceUp=", ref cc.InterfaceUp)) { continue; }
                    if (ReadKey(currentLine, "InterfaceDown=", ref cc.InterfaceDown)) { continue; }

                    if (ReadKey(currentLine, "MissionContinue=", ref cc.MissionContinue)) { continue; }
                    if (ReadKey(currentLine, "MissionAbort=", ref cc.MissionAbort)) { continue; }

                    if (ReadKey(currentLine, "Spawn1=", ref cc.Spawn1)) { continue; }
                    if (ReadKey(currentLine, "Spawn2=", ref cc.Spawn2)) { continue; }
                    if (ReadKey(currentLine, "Spawn3=", ref cc.Spawn3)) { continue; }
                    if (ReadKey(currentLine, "Spawn4=", ref cc.Spawn4)) { continue; }
                    if (ReadKey(currentLine, "Spawn5=", ref cc.Spawn5)) { continue; }

                }
            }

            return cc;
        }

        /// <summary>
        /// Returns true only when the line starts with the given prefix and the rest parses as a
        /// Keys value, for example "Spawn1= Q" sets Spawn1 to Keys.Q.
        /// </summary>
        private static bool ReadKey(string currentLine, string name, ref Keys data)
        {
            if (currentLine.StartsWith(name))
            {
                currentLine = currentLine.Replace(name, string.Empty);
                currentLine = currentLine.Trim();
                var backup = data;
                // TryParse overwrites the out value with default on failure, so the saved value is
                // restored and a bad key name such as "Left=Foo" keeps the current binding.
                if (!Enum.TryParse<Keys>(currentLine, out data))
                {
                    data = backup;
                    return false;
                }
                return true;
            }

            return false;
        }
    }
}
