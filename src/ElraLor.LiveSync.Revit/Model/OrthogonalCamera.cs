/*
 * Camera for orthogonal projection with an optional view size.
 */
using System.Numerics;

#pragma warning disable IDE0130 // Namespace does not match folder structure
namespace ElraLor.LiveSync.Revit.Model;

public record OrthogonalCamera : Camera
{
    /// <summary>
    /// Null when no size is supplied.
    /// </summary>
    public Vector2? OrthogonalSize { get; init; }
}
