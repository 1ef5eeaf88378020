using System;
using System.Diagnostics;
using System.Reflection;

using Windows.Win32;
using Windows.Win32.System.Console;

namespace ElraLor.LiveSync.Revit.Logging;

public static class ConsoleWindow
{
    public static void OpenConsole()
    {
        // The live sync always override stdout so we need to allocate console when debugging or when in Revit.
        // When in Lordero, we need to create console only when launched from Revit command.
        if (! System.IO.Path.GetFileName(Process.GetCurrentProcess().MainModule.FileName).Equals("revit.exe",
            StringComparison.OrdinalIgnoreCase))
        {
            return;
        }

        PInvoke.AllocConsole();

        // Make sure Console picks up the new output streams.
        typeof(Console).GetField("_out", BindingFlags.Static | BindingFlags.NonPublic)?.SetValue(null, null);
        typeof(Console).GetField("_error", BindingFlags.Static | BindingFlags.NonPublic)?.SetValue(null, null);
    }

    public static void EnableColors()
    {
        // Adapted from: https://docs.microsoft.com/en-us/windows/console/setconsolemode#example
        using var consoleHandle = PInvoke.GetStdHandle_SafeHandle(STD_HANDLE.STD_OUTPUT_HANDLE);
        // The mode is left unchanged when there is no console or output is redirected.
        if (PInvoke.GetConsoleMode(consoleHandle, out var consoleMode))
            PInvoke.SetConsoleMode(consoleHandle, consoleMode | CONSOLE_MODE.ENABLE_VIRTUAL_TERMINAL_PROCESSING);
    }

    public static bool HasColorsEnabled()
    {
        // Adapted from: https://learn.microsoft.com/en-us/windows/console/console-virtual-terminal-sequences#example-of-enabling-virtual-terminal-processing
        using var consoleHandle = PInvoke.GetStdHandle_SafeHandle(STD_HANDLE.STD_OUTPUT_HANDLE);
        // Returns false when GetConsoleMode fails, for example with no attached console.
        if (! PInvoke.GetConsoleMode(consoleHandle, out var consoleMode))
        {
            return false;
        }

        return (consoleMode & CONSOLE_MODE.ENABLE_VIRTUAL_TERMINAL_PROCESSING) != 0;
    }
}
