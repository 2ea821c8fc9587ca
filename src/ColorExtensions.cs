/*
 * Extension helpers that return a copy of a Color with only its alpha, or only its RGB, replaced.
 */
using UnityEngine;

public static class ColorExtensions
{
    /// <summary>
    /// Shared scratch value; Color is a struct, so a returned copy does not change when a later
    /// call reuses this field.
    /// </summary>
    private static Color temp;

    public static Color SetAlpha(this Color color, float alpha)
    {
        temp = color;
        temp.a = alpha;
        return temp;
    }

    public static Color SetColorRGB(this Color color, Color newRGBValue)
    {
        // color is passed by value, so these writes change only the returned copy, and the
        // original's alpha is kept.
        color.r = newRGBValue.r;
        color.g = newRGBValue.g;
        color.b = newRGBValue.b;
        return color;
    }
}
