using System.Collections.Generic;
using System.Numerics;

namespace ElraLor.LiveSync.Revit.Model;

/// <summary>
/// Identifies a node among its siblings; a node's full identity is its ScenePath.
/// </summary>
public abstract record SceneId;

/// <summary>
/// Categories that the sync treats apart: interior details are skipped on request.
/// </summary>
public enum RelevantCategory
{
    InteriorDetail,
}

public record SceneMaterialId(int Id);

/// <summary>
/// A triangle mesh in the node's coordinates, drawn with one material.
/// </summary>
public class SceneContent
{
    public required SceneMaterialId Material { get; init; }
    public required IReadOnlyList<Vector3> Positions { get; init; }
    public required IReadOnlyList<int> Indices { get; init; }
    /// <summary>One per position, or none.</summary>
    public IReadOnlyList<Vector2> UVs { get; init; } = [];
}

/// <summary>
/// A point light in the node's coordinates; its color is in the 0-1 range.
/// </summary>
public class SceneLight
{
    public required Vector3 Position { get; init; }
    public required Vector3 Color { get; init; }
}
