/*
 * Enumerates graphics quality from Fastest to Highest, notice styles, and two water quality
 * levels; declaration order sets each ordinal value.
 */
namespace Foundation
{
    public enum GraphicsQuality
    {
        Fastest,
        Fast,
        Simple,
        Good,
        High,
        Highest
    }

    public enum NoticeStyle
    {
        None,
        System,
        Warning,
        Error,
        Success
    }

    public enum WaterQuality
    {
        Low,
        High
    }
}
