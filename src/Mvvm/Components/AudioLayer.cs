/*
 * Enumerates audio layers: sound effects, music, UI sound effects, or none.
 */
namespace Mvvm.Components
{
    public enum AudioLayer
    {
        Sfx,
        Music,
        UISfx,
        None
    }
}
