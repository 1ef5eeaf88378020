/*
 * A SceneId record variant that also carries a required string name.
 */
using System.Runtime.CompilerServices;

namespace ElraLor.LiveSync.Revit.Model;

#nullable enable
public record SpecialSceneId : SceneId
{
    public required string Name { get; init; }
}
#nullable disable
