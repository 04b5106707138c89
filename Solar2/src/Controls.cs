/*
 * Names every control binding as a constant string ending in "=". Keyboard actions use a Keys_
 * prefix, gamepad buttons use GamePad_, and the single stick entry uses Joystick_. All the
 * constants are gathered in the All array. Because they are const, their values are fixed at
 * compile time, while All is a static array built from them when the class is initialised. A new
 * binding therefore needs both a constant and an entry in All.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Power;


namespace Solar2
{
    public static class Controls
    {

        /// <summary>
        /// These are the four keyboard movement directions; the gamepad set has no per-direction
        /// entries, only GamePadJoystick.
        /// </summary>
        public const string Up = "Keys_Up=";

        public const string Left = "Keys_Left=";

        public const string Down = "Keys_Down=";

        public const string Right = "Keys_Right=";

        /// <summary>
        /// Three absorb actions, each with a gamepad counterpart further down.
        /// </summary>
        public const string SmallestAbsorb = "Keys_SmallestAbsorb=";

        public const string AllAsteroidAbsorb = "Keys_AllAsteroidAbsorb=";

        public const string SelectedAbsorb = "Keys_SelectedAbsorb=";

        /// <summary>
        /// Interface toggle and scrolling; the two Planets variants exist only for the keyboard.
        /// </summary>
        public const string ToggleInterface = "Keys_ToggleInterface=";

        public const string InterfaceUp = "Keys_InterfaceUp=";

        public const string InterfaceDown = "Keys_InterfaceDown=";

        public const string InterfaceUpPlanets = "Keys_InterfaceUpPlanets=";

        public const string InterfaceDownPlanets = "Keys_InterfaceDownPlanets=";

        /// <summary>
        /// Mission continue and abort, mirrored by GamePadMissionContinue and GamePadMissionAbort.
        /// </summary>
        public const string MissionContinue = "Keys_MissionContinue=";

        public const string MissionAbort = "Keys_MissionAbort=";

        /// <summary>
        /// Spawn mode plus five numbered spawn slots, mirrored on the gamepad by the same names
        /// with a GamePad_ prefix.
        /// </summary>
        public const string SpawnMode = "Keys_SpawnMode=";

        public const string Spawn1 = "Keys_Spawn1=";

        public const string Spawn2 = "Keys_Spawn2=";

        public const string Spawn3 = "Keys_Spawn3=";

        public const string Spawn4 = "Keys_Spawn4=";

        public const string Spawn5 = "Keys_Spawn5=";

        /// <summary>
        /// The only entry whose prefix is Joystick_ rather than GamePad_.
        /// </summary>
        public const string GamePadJoystick = "Joystick_Joystick=";

        public const string GamePadSmallestAbsorb = "GamePad_SmallestAbsorb=";

        public const string GamePadAllAsteroidAbsorb = "GamePad_AllAsteroidAbsorb=";

        public const string GamePadSelectedAbsorb = "GamePad_SelectedAbsorb=";

        /// <summary>
        /// Gamepad interface controls cover only toggle, up and down.
        /// </summary>
        public const string GamePadToggleInterface = "GamePad_ToggleInterface=";

        public const string GamePadInterfaceUp = "GamePad_InterfaceUp=";

        public const string GamePadInterfaceDown = "GamePad_InterfaceDown=";

        public const string GamePadMissionContinue = "GamePad_MissionContinue=";

        public const string GamePadMissionAbort = "GamePad_MissionAbort=";

        public const string GamePadSpawnMode = "GamePad_SpawnMode=";

        public const string GamePadSpawn1 = "GamePad_Spawn1=";

        public const string GamePadSpawn2 = "GamePad_Spawn2=";

        public const string GamePadSpawn3 = "GamePad_Spawn3=";

        public const string GamePadSpawn4 = "GamePad_Spawn4=";

        public const string GamePadSpawn5 = "GamePad_Spawn5=";



        /// <summary>
        /// Lists all 35 constants in declaration order: 20 keyboard entries, then 15 joystick and
        /// gamepad entries. A binding left out of this array is skipped by any code that walks it.
        /// </summary>
        public static string[] All = {
                                         Up,
                                         Left,
                                         Down,
                                         Right,
                                         SmallestAbsorb,
                                         AllAsteroidAbsorb,
                                         SelectedAbsorb,
                                         ToggleInterface,
                                         InterfaceUp,
                                         InterfaceDown,
                                        InterfaceUpPlanets,
                                         InterfaceDownPlanets,
                                         MissionContinue,
                                         MissionAbort,
                                         SpawnMode,
                                         Spawn1,
                                         Spawn2,
                                         Spawn3,
                                         Spawn4,
                                         Spawn5,
                                         GamePadJoystick,
                                         GamePadSmallestAbsorb,
                                         GamePadAllAsteroidAbsorb,
                                         GamePadSelectedAbsorb,
                                         GamePadToggleInterface,
                                         GamePadInterfaceUp,
                                         GamePadInterfaceDown,
                                         GamePadMissionContinue,
                                         GamePadMissionAbort,
                                         GamePadSpawnMode,
                                         GamePadSpawn1,
                                         GamePadSpawn2,
                                         GamePadSpawn3,
                                         GamePadSpawn4,
                                         GamePadSpawn5
                                     };



    }
}
