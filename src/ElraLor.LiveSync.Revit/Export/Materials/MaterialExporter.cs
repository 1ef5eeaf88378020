/*
 * Converts a host material into name, diffuse color, opacity and texture file for the scene; an id
 * that doesn't resolve to a material gets the shared default, and any other gets its element id as
 * scene id.
 */
using System.Numerics;
using Autodesk.Revit.DB;
using ElraLor.LiveSync.Revit.Model;
using Microsoft.Extensions.Logging;

namespace ElraLor.LiveSync.Revit.Export.Materials;

public class MaterialData
{
    public required string Name { get; init; }
    /// <summary>Diffuse color, channels 0-1.</summary>
    public required Vector3 Color { get; init; }
    public float Opacity { get; init; } = 1;
    /// <summary>The diffuse bitmap's file, where the material has one and it is found.</summary>
    public string? TexturePath { get; init; }
}

/// <summary>
/// Turns the host's materials into MaterialData; geometry without a material gets the default.
/// </summary>
public class MaterialExporter
{
    /// <summary>
    /// The scene id used for geometry with no material; -1 is outside the ids taken from materials.
    /// </summary>
    public static readonly SceneMaterialId DefaultMaterialId = new(-1);
    public static readonly MaterialData DefaultMaterial = new() { Name = "Default", Color = new Vector3(0.8f) };

    private readonly ILogger<MaterialExporter> logger;
    private readonly TextureFileFinder textureFileFinder;

    public MaterialExporter(ILogger<MaterialExporter> logger, TextureFileFinder textureFileFinder)
    {
        this.logger = logger;
        this.textureFileFinder = textureFileFinder;
    }

    public (SceneMaterialId, MaterialData) Export(Document document, ElementId materialId)
    {
        // Any element that isn't a material, or none, gives the default.
        if (document.GetElement(materialId) is not Material material)
            return (DefaultMaterialId, DefaultMaterial);

        logger.LogTrace("material {Name}", material.Name);
        // Opacity is one minus the transparency read as a percentage: a transparency of 25 gives
        // 0.75.
        return (new SceneMaterialId(materialId.Value()), new MaterialData
        {
            Name = material.Name,
            Color = material.Color.ToVector(),
            Opacity = 1 - material.Transparency / 100f,
            TexturePath = textureFileFinder.FindDiffuseTexture(material),
        });
    }
}
