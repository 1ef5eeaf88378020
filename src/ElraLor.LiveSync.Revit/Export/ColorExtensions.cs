/*
 * Scales a Revit color's 0–255 channels into a 0–1 float vector, so 255 becomes 1.0.
 */
using System.Numerics;
using Autodesk.Revit.DB;
using ElraLor.LiveSync.Revit.Model;

namespace ElraLor.LiveSync.Revit.Export
{
    internal static class ColorExtensions
    {
        public static Vector3 ToVector(this Color color)
        {
            return new Vector3((float)color.Red / 255, (float)color.Green / 255, (float)color.Blue / 255);
        }
    }
}
