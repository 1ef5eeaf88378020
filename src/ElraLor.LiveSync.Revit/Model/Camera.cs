/*
 * Immutable camera pose shared by the camera records: position, view direction and up vector as
 * required init-only Vector3 values.
 */
using System.Numerics;

#pragma warning disable IDE0130 // Namespace does not match folder structure
namespace ElraLor.LiveSync.Revit.Model;

public abstract record Camera
{
    public required Vector3 Position { get; init; }

    public required Vector3 Direction { get; init; }

    public required Vector3 Up { get; init; }
}
