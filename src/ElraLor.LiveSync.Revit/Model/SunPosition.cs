/*
 * Abstract base for sun positions, which only subclasses can construct.
 */
using System.Numerics;

namespace ElraLor.LiveSync.Revit.Model;

public abstract class SunPosition
{
    protected SunPosition()
    {
    }
}
