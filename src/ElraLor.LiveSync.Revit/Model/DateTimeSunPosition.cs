/*
 * Sun position given by latitude, longitude and a time with offset; the location name is optional
 * and NorthAngle defaults to 0.
 */
#pragma warning disable IDE0130 // Namespace does not match folder structure
namespace ElraLor.LiveSync.Revit.Model;

public class DateTimeSunPosition : SunPosition
{
    public string? LocationName { get; init; }

    public required double Latitude { get; init; }

    public required double Longitude { get; init; }

    public double NorthAngle { get; init; }

    public required DateTimeOffset Time { get; init; }
}
