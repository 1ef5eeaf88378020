/*
 * Extension methods that give code one call shape over host API members, so callers never touch
 * IntegerValue, symbol geometry ids or the Idling event directly.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
using System.Diagnostics.CodeAnalysis;

namespace ElraLor.LiveSync.Revit;

[SuppressMessage("ReSharper", "InconsistentNaming")]
public static class RevitPolyfills
{
    /// <summary>
    /// Just to easy porting between Revit 2024 and 2023
    /// </summary>
    public static int Value(this ElementId id)
    {
        return id.IntegerValue;
    }

    /// <summary>
    /// An instance node reaches its symbol id through its symbol geometry id, while a link node
    /// exposes SymbolId directly.
    /// </summary>
    public static ElementId SymbolId(this InstanceNode node)
    {
        return node.GetSymbolGeometryId().SymbolId;
    }

    public static ElementId SymbolId(this LinkNode node)
    {
        return node.SymbolId;
    }

    /// <summary>
    /// Attaches the handler to the Idling event; remove_ThemeChanged detaches the same handler, so
    /// both calls must pass the same delegate.
    /// </summary>
    public static void add_ThemeChanged(this UIControlledApplication application,
        EventHandler<IdlingEventArgs> eventHandler)
    {
        application.Idling += eventHandler;
    }

    public static void remove_ThemeChanged(this UIControlledApplication application,
        EventHandler<IdlingEventArgs> eventHandler)
    {
        application.Idling -= eventHandler;
    }
}
