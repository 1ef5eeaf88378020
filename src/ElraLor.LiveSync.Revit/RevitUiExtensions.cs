/*
 * Changes a ribbon item's enabled state and asks WPF to re-query command availability.
 */
using Autodesk.Revit.UI;
using System.Windows.Input;

namespace ElraLor.LiveSync.Revit;

public static class RevitUiExtensions
{
    public static void SetEnabled(this RibbonItem item, bool isEnabled)
    {
        // Skipping unchanged values avoids a needless global command requery.
        if (item.Enabled != isEnabled)
        {
            item.Enabled = isEnabled;

            // Explicitly raise the CanExecuteChanged event.
            CommandManager.InvalidateRequerySuggested();
        }
    }
}
