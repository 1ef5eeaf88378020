/*
 * Converts a Kelvin color temperature to a normalized RGB vector and computes luminance from such
 * a vector.
 */
using System;
using System.Numerics;

namespace ElraLor.LiveSync.Revit.Export;
public static class ColorTools
{
    /// <summary>
    /// Works in hundreds of Kelvin and clamps each channel to 0–255 before scaling. For example,
    /// 6500 K gives temp 65, so red is 255, green is 99.47·ln 65 − 161.12 ≈ 254.1 and blue is
    /// 138.52·ln 55 − 305.04 ≈ 250.0, roughly (1.0, 0.996, 0.981).
    /// </summary>
    public static Vector3 ConvertColorTemperatureToRgb(double kelvin)
    {
        static double Clamp(double x) => x < 0 ? 0 : x > 255 ? 255 : x;
        double temp = kelvin / 100;
        double red;
        double green;
        double blue;

        // Calculate Red
        if (temp <= 66)
        {
            red = 255;
        }
        else
        {
            red = temp - 60;
            red = 329.698727446 * Math.Pow(red, -0.1332047592);
            red = Clamp(red);
        }

        // Calculate Green
        if (temp <= 66)
        {
            green = temp;
            green = 99.4708025861 * Math.Log(green) - 161.1195681661;
            green = Clamp(green);
        }
        else
        {
            green = temp - 60;
            green = 288.1221695283 * Math.Pow(green, -0.0755148492);
            green = Clamp(green);
        }

        // Calculate Blue
        if (temp >= 66)
        {
            blue = 255;
        }
        else if (temp <= 19)
        {
            blue = 0;
        }
        else
        {
            blue = temp - 10;
            blue = 138.5177312231 * Math.Log(blue) - 305.0447927307;
            blue = Clamp(blue);
        }

        // Convert from 0-255 to 0-1.0 scale
        return new Vector3((float)(red / 255), (float)(green / 255), (float)(blue / 255));
    }

    /// <summary>
    /// The weights sum to 1, so white (1, 1, 1) gives 1.0 and black gives 0.
    /// </summary>
    public static double GetColorLuminance(Vector3 rgb)
    {
        // RGB to linear luminance per ITU-R BT.709
        return rgb.X * 0.2126 + rgb.Y * 0.7152 + rgb.Z * 0.0722;
    }
}
