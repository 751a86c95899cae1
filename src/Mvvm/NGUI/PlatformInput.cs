/*
 * Enumerates which platforms an input applies to: all, mobile only, or desktop only.
 */
namespace Mvvm.NGUI
{
    public enum PlatformInput
    {
        All,
        MobileOnly,
        DesktopOnly
    }
}
