namespace ElraLor.LiveSync.Revit;

public static class TempPath
{
    /// <summary>
    /// Returns null when the user-level TEMP variable is unset.
    /// </summary>
    public static string GetRealTempPath()
    {
        // since Revit 2024 it returns a path for the version specific cache folder
        // so we need to get the real temp path
        return Environment.GetEnvironmentVariable("TEMP", EnvironmentVariableTarget.User) ?? System.IO.Path.GetTempPath();
    }
}
