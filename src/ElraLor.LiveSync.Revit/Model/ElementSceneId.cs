/*
 * Record scene id holding an integer Id; compares by type and value.
 */
#pragma warning disable IDE0130 // Namespace does not match folder structure
namespace ElraLor.LiveSync.Revit.Model;

public record ElementSceneId : SceneId
{
    public int Id { get; init; }
}
