
/*
 * Holds setting keys as string constants, each a setting name ending in '=', so in a line that
 * starts with one of these keys the value is the text after that '='.
 */
namespace Solar2
{
    public static class Configs
    {
        /// <summary>
        /// Being const, each value is compiled into the code that uses it, so other assemblies that
        /// read these keys must be rebuilt after a value changes.
        /// </summary>
        public const string automatic_resolution = "AutomaticResolution=";
        public const string width = "Width=";
        public const string height = "Height=";
        public const string fullscreen = "Fullscreen=";
        public const string borderless_window = "BorderlessWindow=";
        public const string music_volume = "MusicVolume=";
        public const string sound_volume = "SoundVolume=";
        public const string language = "Language=";
        public const string rumble_factor = "RumbleFactor=";
        public const string orientation_mode = "OrientationMode=";
        public const string virtual_gamepad = "VirtualGamepad=";
        public const string particle_cpu = "UseParticleCPU=";
        public const string framerate = "FrameRate=";
        public const string vsync = "VSync=";
        public const string threaded_loading = "ThreadedLoading=";
        public const string steam_timeout = "SteamTimeout=";
        public const string interface_scaling = "InterfaceScaling=";
        public const string available_languages = "AvailableLanguages=";
    }
}
