/*
 * Keeps one volume per audio layer in static state and answers VolumeOf lookups by layer. Every
 * volume is reset to 1 when the static constructor runs, and again each time FrameworkState raises
 * Cleared. Setters call FrameworkState.Check before storing a value, while getters and VolumeOf
 * never do.
 */
using Mvvm.Components;

namespace Mvvm
{
    /// <summary>
    /// The volume of each audio layer, 0 to 1; full until AudioRegulatorConfig sets them.
    /// </summary>
    public static class AudioRegulator
    {
        private static float _sfxVolume;
        private static float _musicVolume;
        private static float _uiSfxVolume;

        /// <summary>
        /// Runs Reset before first use so every layer starts at 1, then hooks Cleared so that a
        /// framework clear restores the same starting state.
        /// </summary>
        static AudioRegulator()
        {
            Reset();
            FrameworkState.Cleared += Reset;
        }

        public static float SfxVolume
        {
            get { return _sfxVolume; }
            set
            {
                FrameworkState.Check();
                _sfxVolume = value;
            }
        }

        public static float MusicVolume
        {
            get { return _musicVolume; }
            set
            {
                FrameworkState.Check();
                _musicVolume = value;
            }
        }

        public static float UISfxVolume
        {
            get { return _uiSfxVolume; }
            set
            {
                FrameworkState.Check();
                _uiSfxVolume = value;
            }
        }

        internal static float VolumeOf(AudioLayer layer)
        {
            switch (layer)
            {
                case AudioLayer.Sfx:
                    return SfxVolume;
                case AudioLayer.Music:
                    return MusicVolume;
                case AudioLayer.UISfx:
                    return UISfxVolume;
                default:
                    // Any layer value outside the three cases plays at full volume.
                    return 1;
            }
        }

        private static void Reset()
        {
            _sfxVolume = 1;
            _musicVolume = 1;
            _uiSfxVolume = 1;
        }
    }
}
