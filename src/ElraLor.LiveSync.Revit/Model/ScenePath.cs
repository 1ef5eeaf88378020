/*
 * An immutable chain from a scene id up through its parents. Two paths are equal only when their
 * ids match at every level up to a null parent.
 */
using System;

namespace ElraLor.LiveSync.Revit.Model;

public class ScenePath
{
    public ScenePath(SceneId id, ScenePath? parent)
    {
        Id = id;
        Parent = parent;
    }

    public SceneId Id { get; }

    public ScenePath? Parent { get; }

    protected bool Equals(ScenePath other)
    {
        // Parent == Parent goes through the operator to the virtual Equals, so the comparison
        // walks both chains; two null parents are equal.
        return Id == other.Id && Parent == other.Parent;
    }

    public override bool Equals(object? obj)
    {
        if (obj is null) return false;
        if (ReferenceEquals(this, obj)) return true;
        // Exact type match, so a subclass never equals a base ScenePath.
        return obj.GetType() == this.GetType() && Equals((ScenePath)obj);
    }

    public override int GetHashCode()
    {
        // The parent's hash recurses up the whole chain.
        return HashCode.Combine(Parent, Id);
    }

    public static bool operator ==(ScenePath? left, ScenePath? right) => Equals(left, right);
    public static bool operator !=(ScenePath? left, ScenePath? right) => !Equals(left, right);
}
