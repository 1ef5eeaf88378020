/*
 * Builds host version strings from the controlled application's version number and build.
 */
using Autodesk.Revit.ApplicationServices;
using System.Diagnostics.CodeAnalysis;

namespace ElraLor.LiveSync.Revit;

[SuppressMessage("ReSharper", "InconsistentNaming")]
public class RevitVersionInformation
{
    public required string RevitVersion { get; init; }

    public required string RevitNumber { get; init; }

    public static RevitVersionInformation Create(ControlledApplication revitApp)
    {
        // For number N and build B, RevitNumber is "N (B)" and RevitVersion is "Revit N (B)".
        return new RevitVersionInformation
        {
            RevitVersion = $"Revit {revitApp.VersionNumber} ({revitApp.VersionBuild})",
            RevitNumber = $"{revitApp.VersionNumber} ({revitApp.VersionBuild})"
        };
    }
}
