/*
 * Perspective camera whose clipping distances and field of view are each optional.
 */
#pragma warning disable IDE0130 // Namespace does not match folder structure
namespace ElraLor.LiveSync.Revit.Model;

public record PerspectiveCamera : Camera
{
    public double? NearClippingDistance { get; init; }
    public double? FarClippingDistance { get; init; }
    /// <summary>
    /// Field of view in degrees, measured vertically; null when unset.
    /// </summary>
    public double? VerticalFieldOfViewDeg { get; init; }
}
