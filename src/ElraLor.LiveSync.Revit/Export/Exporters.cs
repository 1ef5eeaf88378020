using System.IO;
using System.Numerics;
using Autodesk.Revit.DB;
using ElraLor.Abstractions.Files;
using ElraLor.Abstractions.Registry;
using ElraLor.LiveSync.Revit.LiveSync;
using ElraLor.LiveSync.Revit.Model;
using Microsoft.Extensions.Logging;

namespace ElraLor.LiveSync.Revit.Export;

/// <summary>
/// OptionsExporter.InsertionPoint values.
/// </summary>
public static class InsertionPointSelection
{
    public const int BasePoint = 0;
    public const int Survey = 1;
}

/// <summary>
/// Folders besides the model's own where render appearances keep their textures.
/// </summary>
public class AdditionalRenderAppearancePaths
{
}

/// <summary>
/// Finds the texture files that the document's materials name.
/// </summary>
public class TextureFileFinder
{
    private readonly Document document;
    private readonly ILogger<TextureFileFinder> logger;
    private readonly IFileProvider fileProvider;

    public TextureFileFinder(Document document, ILogger<TextureFileFinder> logger, IRegistryProvider registryProvider, IFileProvider fileProvider, AdditionalRenderAppearancePaths additionalPaths)
    {
        this.document = document;
        this.logger = logger;
        this.fileProvider = fileProvider;
    }

    /// <summary>
    /// The file of the bitmap that the material's render appearance connects to its diffuse color:
    /// the path as named, else that path or its file name in the model's folder; null where the
    /// appearance names none or no file is found.
    /// </summary>
    public string? FindDiffuseTexture(Material material)
    {
        if (document.GetElement(material.AppearanceAssetId) is not AppearanceAssetElement appearance
            || appearance.GetRenderingAsset().FindByName("generic_diffuse")?.GetSingleConnectedAsset()?.FindByName("unifiedbitmap_Bitmap") is not AssetPropertyString { Value: { Length: > 0 } path })
            return null;

        var folder = Path.GetDirectoryName(document.PathName) ?? "";
        var found = new[] { path, Path.Combine(folder, path), Path.Combine(folder, Path.GetFileName(path)) }
            .FirstOrDefault(candidate => fileProvider.GetFileInfo(candidate).Exists);
        if (found == null)
            logger.LogWarning("texture {Path} of material {Material} not found", path, material.Name);
        return found == null ? null : Path.GetFullPath(found);
    }
}

internal static class XyzExtensions
{
    public static Vector3 ToVector(this XYZ xyz) => new((float)xyz.X, (float)xyz.Y, (float)xyz.Z);
}

internal static class CoordinateSystemExtensions
{
    /// <summary>SurveyPoint and OriginWithNorthAngle turn the scene to true north.</summary>
    public static bool IsTurnedToTrueNorth(this DocumentCoordinateSystem coordinateSystem) =>
        coordinateSystem is DocumentCoordinateSystem.SurveyPoint or DocumentCoordinateSystem.OriginWithNorthAngle;

    /// <summary>The project's angle to true north, in radians.</summary>
    public static double GetAngleToTrueNorth(this Document document) => document.ActiveProjectLocation.GetProjectPosition(XYZ.Zero).Angle;

    /// <summary>
    /// Moves the project base point (BasePoint) or the survey point (SurveyPoint) to the origin,
    /// then turns the scene by the angle to true north where the coordinate system says so.
    /// </summary>
    public static Matrix4x4 GetTransform(this Document document, DocumentCoordinateSystem coordinateSystem)
    {
        var origin = coordinateSystem switch
        {
            DocumentCoordinateSystem.BasePoint => BasePoint.GetProjectBasePoint(document).Position.ToVector(),
            DocumentCoordinateSystem.SurveyPoint => BasePoint.GetSurveyPoint(document).Position.ToVector(),
            _ => Vector3.Zero,
        };
        var turn = coordinateSystem.IsTurnedToTrueNorth() ? Matrix4x4.CreateRotationZ(-(float)document.GetAngleToTrueNorth()) : Matrix4x4.Identity;
        return Matrix4x4.CreateTranslation(-origin) * turn;
    }
}

public class LightExporter
{
    /// <summary>
    /// A point light at the node's origin, in the color of its type's initial color temperature
    /// tinted by its color filter; null where the node's type holds no light.
    /// </summary>
    public SceneLight? ExportLight(Document document, LightNode node)
    {
        if (LightType.GetLightType(document, node.SymbolId) is not { } lightType)
            return null;
        return new SceneLight
        {
            Position = node.GetTransform().Origin.ToVector(),
            Color = ColorTools.ConvertColorTemperatureToRgb(lightType.GetInitialColor().Temperature) * lightType.GetColorFilter().ToVector(),
        };
    }
}

public class CameraExporter
{
    /// <summary>
    /// The view's eye and direction, placed as the scene is; a view that isn't perspective gives an
    /// orthogonal camera.
    /// </summary>
    public Camera ExportCamera(View3D view, DocumentCoordinateSystem coordinateSystem)
    {
        var orientation = view.GetOrientation();
        var transform = view.Document.GetTransform(coordinateSystem);
        var position = Vector3.Transform(orientation.EyePosition.ToVector(), transform);
        var direction = Vector3.TransformNormal(orientation.ForwardDirection.ToVector(), transform);
        var up = Vector3.TransformNormal(orientation.UpDirection.ToVector(), transform);
        return view.IsPerspective
            ? new PerspectiveCamera { Position = position, Direction = direction, Up = up, VerticalFieldOfViewDeg = 50 }
            : new OrthogonalCamera { Position = position, Direction = direction, Up = up };
    }
}

public class SunPositionExporter
{
    /// <summary>
    /// The sun of the view's shadow settings at the document's site; the north angle is the
    /// project's angle to true north where the scene isn't turned to true north.
    /// </summary>
    public SunPosition ExportSun(View3D view, DocumentCoordinateSystem coordinateSystem)
    {
        var site = view.Document.SiteLocation;
        return new DateTimeSunPosition
        {
            LocationName = site.PlaceName,
            Latitude = site.Latitude,
            Longitude = site.Longitude,
            NorthAngle = coordinateSystem.IsTurnedToTrueNorth() ? 0 : view.Document.GetAngleToTrueNorth(),
            Time = view.SunAndShadowSettings.StartDateAndTime,
        };
    }
}
