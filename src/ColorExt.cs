using System;
using System.Globalization;
using UnityEngine;

public static class ColorExt
{
    /// <summary>
    /// "RRGGBB" or "RRGGBBAA", with or without a leading '#'; without alpha the colour is opaque.
    /// </summary>
    public static Color HexToColor(string hex)
    {
        string digits = hex == null ? string.Empty : hex.Trim().TrimStart('#');
        if (digits.Length != 6 && digits.Length != 8)
        {
            throw new FormatException("Not a hex colour: " + hex);
        }

        float[] channels = { 1f, 1f, 1f, 1f };
        for (int i = 0; i < digits.Length / 2; i++)
        {
            channels[i] = byte.Parse(digits.Substring(i * 2, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture) / 255f;
        }
        return new Color(channels[0], channels[1], channels[2], channels[3]);
    }
}
