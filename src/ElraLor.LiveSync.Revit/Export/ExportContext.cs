/*
 * Walks the host's export callbacks into a scene: OnElementBegin opens a node per element,
 * OnMaterial sets the material for the polymeshes that follow, OnPolymesh and OnLight fill the
 * open node, and OnElementEnd files it under the root and into the mesh cache. The mesh and
 * material caches are passed in, so a later export reuses nodes of elements found there and skips
 * walking their geometry.
 */
using System.Numerics;
using Autodesk.Revit.DB;
using ElraLor.LiveSync.Revit.Export.Materials;
using ElraLor.LiveSync.Revit.LiveSync;
using ElraLor.LiveSync.Revit.Model;
using Microsoft.Extensions.Logging;

namespace ElraLor.LiveSync.Revit.Export;

/// <summary>
/// Collects what the host's exporter walks into a scene: one child node per element, holding its
/// meshes and light, and the materials that they use.
/// </summary>
public class ExportContext : IExportContext
{
    /// <summary>
    /// Names are matched exactly against the element's category name.
    /// </summary>
    private static readonly HashSet<string> InteriorCategories = ["Furniture", "Furniture Systems", "Casework", "Plumbing Fixtures", "Specialty Equipment"];

    private readonly ILogger<ExportContext> logger;
    private readonly Document document;
    private readonly MaterialExporter materialExporter;
    private readonly LightExporter lightExporter;
    /// <summary>
    /// Keyed by element id and kept between exports; a node stored here is reused unchanged.
    /// </summary>
    private readonly Dictionary<SceneId, SceneNode> cachedMeshes;
    private readonly SceneNode root;
    private SceneNode? current;
    /// <summary>
    /// Geometry before the first OnMaterial gets the default material.
    /// </summary>
    private SceneMaterialId currentMaterial = MaterialExporter.DefaultMaterialId;

    public ExportContext(ILogger<ExportContext> logger, Document document, MaterialExporter materialExporter, LightExporter lightExporter,
        Dictionary<SceneId, SceneNode> cachedMeshes, Dictionary<SceneMaterialId, MaterialData> cachedMaterials, DocumentCoordinateSystem coordinateSystem)
    {
        this.logger = logger;
        this.document = document;
        this.materialExporter = materialExporter;
        this.lightExporter = lightExporter;
        this.cachedMeshes = cachedMeshes;
        CachedMaterials = cachedMaterials;
        // The root is named after the coordinate system and carries its whole transform; element
        // nodes keep the identity.
        root = new SceneNode { Id = new SpecialSceneId { Name = coordinateSystem.ToString() }, Transform = document.GetTransform(coordinateSystem) };
    }

    public Dictionary<SceneMaterialId, MaterialData> CachedMaterials { get; }

    public SceneNode GetScene() => root;

    public bool Start() => true;

    public void Finish() => logger.LogDebug("exported {Count} elements", root.Children.Count);

    public bool IsCanceled() => false;

    public RenderNodeAction OnElementBegin(ElementId elementId)
    {
        var id = new ElementSceneId { Id = elementId.Value() };
        // A cached element is put in the scene as it is, and Skip keeps the exporter from walking
        // its geometry again.
        if (cachedMeshes.TryGetValue(id, out var cached))
        {
            // A material that left the cache after an edit is exported again for the cached meshes.
            foreach (var material in cached.Content.Select(c => c.Material).Where(m => !CachedMaterials.ContainsKey(m)).ToList())
                ExportMaterial(new ElementId(material.Id));
            // The indexer replaces a node already under that id instead of throwing.
            root.Children[id] = cached;
            return RenderNodeAction.Skip;
        }

        // A null element or category leaves the node without a category.
        var element = document.GetElement(elementId);
        current = new SceneNode
        {
            Id = id,
            Transform = Matrix4x4.Identity,
            Category = element?.Category?.Name is { } name && InteriorCategories.Contains(name) ? RelevantCategory.InteriorDetail : null,
        };
        return RenderNodeAction.Proceed;
    }

    public void OnElementEnd(ElementId elementId)
    {
        // Null after a skipped element, so nothing is filed for it.
        if (current == null) return;
        root.Children[current.Id] = current;
        cachedMeshes[current.Id] = current;
        current = null;
    }

    /// <summary>
    /// The material applies to every polymesh until the next OnMaterial.
    /// </summary>
    public void OnMaterial(MaterialNode node) => currentMaterial = ExportMaterial(node.MaterialId);

    private SceneMaterialId ExportMaterial(ElementId materialId)
    {
        var (id, data) = materialExporter.Export(document, materialId);
        // TryAdd keeps the first data stored for an id.
        CachedMaterials.TryAdd(id, data);
        return id;
    }

    public void OnPolymesh(PolymeshTopology node)
    {
        // Each facet adds its three corner indices, so a mesh of two facets has six indices.
        current?.Content.Add(new SceneContent
        {
            Material = currentMaterial,
            Positions = node.GetPoints().Select(p => p.ToVector()).ToList(),
            Indices = node.GetFacets().SelectMany(f => new[] { f.V1, f.V2, f.V3 }).ToList(),
            UVs = node.GetUVs().Select(uv => new Vector2((float)uv.U, (float)uv.V)).ToList(),
        });
    }

    public void OnLight(LightNode node)
    {
        if (current != null)
            current.Light = lightExporter.ExportLight(document, node);
    }
}
