using System;
using System.Reflection;
using System.Diagnostics;

namespace ElraLor.LiveSync.Revit;

/// <summary>
/// Version strings read from the file version of the executing assembly.
/// </summary>
public class LorderoVersionInformation
{
  public LorderoVersionInformation()
  {
    var pathToExe = Assembly.GetExecutingAssembly().Location;
    // Uses the file version rather than the assembly identity version; throws later if the file
    // has none.
    AssemblyVersion = FileVersionInfo.GetVersionInfo(pathToExe).FileVersion!;

    if (Version.TryParse(AssemblyVersion, out var parsedVersion) == true)
    {
      AssemblyShortVersion = $"{parsedVersion.Major}.{parsedVersion.Minor}.{parsedVersion.Build}";
      AssemblyBuildVersion = $"{parsedVersion.Major}.{parsedVersion.Minor}.{parsedVersion.Build}.{parsedVersion.Revision}";
      AssemblyBuildName = $"{parsedVersion.Revision}";
    }
    else
    {
      // When parsing fails AssemblyBuildName stays null.
      AssemblyShortVersion = AssemblyVersion;
      AssemblyBuildVersion = AssemblyVersion;
    }
  }

  /// <summary>
  /// the full assembly version
  /// </summary>
  public string AssemblyVersion { get; }
  /// <summary>
  /// only the Major.Minor.Build components
  /// </summary>
  public string AssemblyShortVersion { get; }
  /// <summary>
  /// version shown in the UI
  /// </summary>
  public string AssemblyBuildVersion { get; }
  /// <summary>
  /// version contained in the One-Click installer file name
  /// </summary>
  public string AssemblyBuildName { get; }
}
