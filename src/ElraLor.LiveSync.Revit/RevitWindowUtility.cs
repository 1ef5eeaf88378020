/*
 * Writes text into the host's status bar by looking up a child status bar window under the stored
 * main window handle.
 */
using Windows.Win32;
using Windows.Win32.Foundation;

namespace ElraLor.LiveSync.Revit;

public class RevitWindowUtility
{
    private RevitMainWindow _revitMainWindow;

    public RevitWindowUtility(RevitMainWindow revitMainWindow)
    {
        _revitMainWindow = revitMainWindow;
    }

    public void SetStatusText(string text)
    {
        HWND hwnd = new HWND(_revitMainWindow.MainWindowHandle);
        // Takes the first child of the status bar window class, searching from the start.
        var hwndStatus = PInvoke.FindWindowEx(hwnd, HWND.Null, "msctls_statusbar32", "");

        // When no status bar is found the text is dropped silently.
        if (!hwndStatus.IsNull)
        {
            PInvoke.SetWindowText(hwndStatus, text);
        }
    }
}
