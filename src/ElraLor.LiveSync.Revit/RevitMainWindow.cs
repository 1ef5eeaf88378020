/*
 * Holds the host's main window handle, read once from the UI application in Create, for later
 * Win32 calls such as status bar lookup.
 */
using Autodesk.Revit.UI;

namespace ElraLor.LiveSync.Revit
{
    public class RevitMainWindow
    {
        public required nint MainWindowHandle { get; init; }

        public static RevitMainWindow Create(UIControlledApplication revitApp)
        {
            return new RevitMainWindow
            {
                MainWindowHandle = revitApp.MainWindowHandle
            };
        }
    }
}
