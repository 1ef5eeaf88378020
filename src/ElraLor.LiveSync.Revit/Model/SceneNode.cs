/*
 * A scene tree node that holds children keyed by SceneId, its content and an optional light.
 * WithDecalsRemoved returns a pruned copy, and it uses a lazily cached set of the decal ids found
 * below the node to skip subtrees without matches.
 */
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Numerics;

namespace ElraLor.LiveSync.Revit.Model;

public class SceneNode
{
    public required SceneId Id { get; init; }
    public required Matrix4x4 Transform { get; init; }
    public RelevantCategory? Category { get; init; }
    public Dictionary<SceneId, SceneNode> Children { get; } = new();
    public List<SceneContent> Content { get; } = new();
    public SceneLight? Light { get; set; }

    /// <summary>
    /// Filled on the first GetDecalIds call and reused afterwards without being recomputed.
    /// </summary>
    private ImmutableHashSet<int>? decalIds;
    private ImmutableHashSet<int> GetDecalIds()
    {
        if (decalIds is { } existingIds)
            return existingIds;

        var newIds = ImmutableHashSet<int>.Empty;
        foreach (var entry in Children)
        {
            // A decal child contributes its own id, and the search does not go into that child's
            // subtree.
            if (entry.Key is DecalSceneId { Id: var decalId })
            {
                newIds = newIds.Add(decalId);
                continue;
            }

            // Recurses into non-decal children, so each subtree caches its own set.
            var descendantIds = entry.Value.GetDecalIds();
            if (! descendantIds.IsEmpty)
                newIds = descendantIds.Union(newIds);
        }

        decalIds = newIds;
        return newIds;
    }

    public SceneNode WithDecalsRemoved(HashSet<int> decalIdsToRemove)
    {
        // Returns the same instance when nothing matches, so untouched subtrees are shared.
        // Example: children Decal 5 and A (holding Decal 7), removing {7}: the root is copied,
        // Decal 5 is kept as is, and A is copied without Decal 7.
        if (! GetDecalIds().Overlaps(decalIdsToRemove))
            return this;

        var copy = new SceneNode
        {
            Id = Id,
            Transform = Transform,
            Category = Category,
            Light = Light,
        };

        // Content items and Light are shared with the original.
        copy.Content.AddRange(Content);
        foreach (var entry in Children)
        {
            if (entry.Key is DecalSceneId { Id: var decalId } && decalIdsToRemove.Contains(decalId))
                continue;

            copy.Children[entry.Key] = entry.Value.WithDecalsRemoved(decalIdsToRemove);
        }

        return copy;
    }
}
