/*
 * Stand-in for the CAD host's database API (see README): a document that holds elements, views and
 * materials in memory, and a custom exporter that walks a view's elements for an export context.
 */
namespace Autodesk.Revit.DB
{
	public class ElementId : IEquatable<ElementId>
	{
		public static readonly ElementId InvalidElementId = new(-1);
		public ElementId(int id) { IntegerValue = id; }
		public int IntegerValue { get; }
		public bool Equals(ElementId? other) => other is not null && other.IntegerValue == IntegerValue;
		public override bool Equals(object? obj) => Equals(obj as ElementId);
		public override int GetHashCode() => IntegerValue;
		public override string ToString() => IntegerValue.ToString();
	}

	public class Category
	{
		public ElementId Id { get; init; } = ElementId.InvalidElementId;
		public string Name { get; init; } = "";
	}

	public class XYZ
	{
		public static readonly XYZ Zero = new(0, 0, 0);
		public XYZ(double x, double y, double z) { X = x; Y = y; Z = z; }
		public double X { get; }
		public double Y { get; }
		public double Z { get; }
	}

	public class UV
	{
		public UV(double u, double v) { U = u; V = v; }
		public double U { get; }
		public double V { get; }
	}

	public struct Color
	{
		public Color(byte red, byte green, byte blue) { Red = red; Green = green; Blue = blue; }
		public byte Red { get; }
		public byte Green { get; }
		public byte Blue { get; }
	}

	public class Element
	{
		public ElementId Id { get; internal set; } = ElementId.InvalidElementId;
		public string Name { get; set; } = "";
		public Document Document { get; internal set; } = null!;
		public Category? Category { get; set; }
		public ElementId TypeId { get; set; } = ElementId.InvalidElementId;
		public ElementId GetTypeId() => TypeId;
		/// <summary>Triangles of the element's geometry: points and, per facet, three point indices.</summary>
		public List<XYZ> Points { get; } = new();
		public List<int[]> Facets { get; } = new();
		/// <summary>Texture coordinates, one per point, where the geometry has them.</summary>
		public List<UV> UVs { get; } = new();
		public ElementId MaterialId { get; set; } = ElementId.InvalidElementId;
		/// <summary>Where a light fixture sends its light from; its type element holds the LightType.</summary>
		public XYZ? LightOrigin { get; set; }
		public LightType? LightType { get; set; }
	}

	public class InitialColor
	{
		public InitialColor(double temperature) { Temperature = temperature; }
		public double Temperature { get; }
	}

	public class LightType
	{
		public InitialColor InitialColor { get; init; } = new(6500);
		public Color ColorFilter { get; init; } = new(255, 255, 255);
		public InitialColor GetInitialColor() => InitialColor;
		public Color GetColorFilter() => ColorFilter;
		public static LightType? GetLightType(Document document, ElementId typeId) => document.GetElement(typeId)?.LightType;
	}

	public class Material : Element
	{
		public Color Color { get; set; } = new(128, 128, 128);
		public int Transparency { get; set; }
		public ElementId AppearanceAssetId { get; set; } = ElementId.InvalidElementId;
	}

	/// <summary>A named property of a render appearance; it may lead on to one connected asset (a bitmap, say).</summary>
	public class AssetProperty
	{
		public string Name { get; init; } = "";
		public Asset? ConnectedAsset { get; init; }
		public Asset? GetSingleConnectedAsset() => ConnectedAsset;
	}

	public class AssetPropertyString : AssetProperty
	{
		public string Value { get; init; } = "";
	}

	public class Asset : AssetProperty
	{
		public List<AssetProperty> Properties { get; } = new();
		public int Size => Properties.Count;
		public AssetProperty this[int index] => Properties[index];
		public AssetProperty? FindByName(string name) => Properties.FirstOrDefault(p => p.Name == name);
	}

	public class AppearanceAssetElement : Element
	{
		public Asset RenderingAsset { get; init; } = new();
		public Asset GetRenderingAsset() => RenderingAsset;
	}

	public class View : Element
	{
		public bool IsTemplate { get; set; }
		public SunAndShadowSettings SunAndShadowSettings { get; } = new();
	}

	public class ViewOrientation3D
	{
		public ViewOrientation3D(XYZ eye, XYZ up, XYZ forward) { EyePosition = eye; UpDirection = up; ForwardDirection = forward; }
		public XYZ EyePosition { get; }
		public XYZ UpDirection { get; }
		public XYZ ForwardDirection { get; }
	}

	public class View3D : View
	{
		public bool IsPerspective { get; set; } = true;
		public ViewOrientation3D Orientation { get; set; } = new(new XYZ(0, -10, 2), new XYZ(0, 0, 1), new XYZ(0, 1, 0));
		public ViewOrientation3D GetOrientation() => Orientation;
	}

	public class SunAndShadowSettings : Element
	{
		public DateTime StartDateAndTime { get; set; } = new(2026, 6, 21, 12, 0, 0, DateTimeKind.Utc);
	}

	public class SiteLocation : Element
	{
		public double Latitude { get; set; }
		public double Longitude { get; set; }
		public string PlaceName { get; set; } = "";
	}

	/// <summary>The project base point or the survey point, in the model's coordinates.</summary>
	public class BasePoint
	{
		public XYZ Position { get; set; } = XYZ.Zero;
		public static BasePoint GetProjectBasePoint(Document document) => document.ProjectBasePoint;
		public static BasePoint GetSurveyPoint(Document document) => document.SurveyPoint;
	}

	public class ProjectPosition
	{
		public double Angle { get; init; }
	}

	public class ProjectLocation
	{
		/// <summary>The project's angle to true north, in radians.</summary>
		public double AngleToTrueNorth { get; set; }
		/// <summary>
		/// The point is ignored and only Angle is filled, whereas the host's ProjectPosition for a
		/// point also gives its east-west, north-south and elevation offsets.
		/// </summary>
		public ProjectPosition GetProjectPosition(XYZ point) => new() { Angle = AngleToTrueNorth };
	}

	public class Document
	{
		internal readonly BasePoint ProjectBasePoint = new(), SurveyPoint = new();
		public ProjectLocation ActiveProjectLocation { get; } = new();
		private readonly Dictionary<ElementId, Element> elements = new();
		private int nextId = 1;
		public string Title { get; set; } = "";
		public string PathName { get; set; } = "";
		public View? ActiveView { get; set; }
		public SiteLocation SiteLocation { get; } = new();
		public IEnumerable<Element> Elements => elements.Values;

		public T Add<T>(T element) where T : Element
		{
			element.Id = new ElementId(nextId++);
			element.Document = this;
			elements[element.Id] = element;
			return element;
		}

		public bool Remove(ElementId id) => elements.Remove(id);
		public Element? GetElement(ElementId id) => id != null && elements.TryGetValue(id, out var e) ? e : null;

		/// <summary>No renderer: writes no image.</summary>
		public void ExportImage(ImageExportOptions options) { }
	}

	public class FilteredElementCollector : IEnumerable<Element>
	{
		private IEnumerable<Element> items;
		/// <summary>
		/// Iterating yields every element of the document when no filter has been applied, whereas
		/// the host's collector throws an InvalidOperationException until a filter such as OfClass
		/// has been applied.
		/// </summary>
		public FilteredElementCollector(Document document) { items = document.Elements; }
		public FilteredElementCollector OfClass(Type type) { items = items.Where(type.IsInstanceOfType); return this; }
		public IEnumerator<Element> GetEnumerator() => items.GetEnumerator();
		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
	}

	public enum ZoomFitType { FitToPage, Zoom }
	public enum ImageResolution { DPI_72, DPI_150, DPI_300, DPI_600 }
	public enum FitDirectionType { Horizontal, Vertical }
	public enum ExportRange { VisibleRegionOfCurrentView, CurrentView, SetOfViews }
	public enum ImageFileType { BMP, JPEGLossless, PNG }

	public class ImageExportOptions
	{
		public ZoomFitType ZoomType { get; set; }
		public int PixelSize { get; set; }
		public ImageResolution ImageResolution { get; set; }
		public FitDirectionType FitDirection { get; set; }
		public ExportRange ExportRange { get; set; }
		public ImageFileType HLRandWFViewsFileType { get; set; }
		public ImageFileType ShadowViewsFileType { get; set; }
		public string FilePath { get; set; } = "";
		public IList<ElementId> Views { get; private set; } = new List<ElementId>();
		public void SetViewsAndSheets(IList<ElementId> views) => Views = views;
		public static string GetFileName(Document document, ElementId id) => "-" + (document.GetElement(id)?.Name ?? id.ToString());
	}

	public class SymbolGeometryId
	{
		public ElementId SymbolId { get; init; } = ElementId.InvalidElementId;
	}

	public class InstanceNode
	{
		public SymbolGeometryId SymbolGeometryId { get; init; } = new();
		public SymbolGeometryId GetSymbolGeometryId() => SymbolGeometryId;
	}

	public class LinkNode
	{
		public ElementId SymbolId { get; init; } = ElementId.InvalidElementId;
	}

	public class Transform
	{
		public XYZ Origin { get; init; } = new(0, 0, 0);
	}

	public class LightNode
	{
		public ElementId SymbolId { get; init; } = ElementId.InvalidElementId;
		public Transform Transform { get; init; } = new();
		public Transform GetTransform() => Transform;
	}

	public class MaterialNode
	{
		public ElementId MaterialId { get; init; } = ElementId.InvalidElementId;
	}

	public class PolymeshFacet
	{
		public PolymeshFacet(int v1, int v2, int v3) { V1 = v1; V2 = v2; V3 = v3; }
		public int V1 { get; }
		public int V2 { get; }
		public int V3 { get; }
	}

	public class PolymeshTopology
	{
		private readonly IList<XYZ> points;
		private readonly IList<PolymeshFacet> facets;
		private readonly IList<UV> uvs;
		public PolymeshTopology(IList<XYZ> points, IList<PolymeshFacet> facets, IList<UV> uvs) { this.points = points; this.facets = facets; this.uvs = uvs; }
		public int NumberOfUVs => uvs.Count;
		public IList<UV> GetUVs() => uvs;
		public IList<XYZ> GetPoints() => points;
		public IList<PolymeshFacet> GetFacets() => facets;
	}

	public enum RenderNodeAction { Proceed, Skip }

	public interface IExportContext
	{
		bool Start();
		void Finish();
		bool IsCanceled();
		RenderNodeAction OnElementBegin(ElementId elementId);
		void OnElementEnd(ElementId elementId);
		void OnMaterial(MaterialNode node);
		void OnPolymesh(PolymeshTopology node);
		void OnLight(LightNode node);
	}

	/// <summary>Walks the non-view, non-material elements of the document that have geometry or send light.</summary>
	public class CustomExporter
	{
		private readonly Document document;
		private readonly IExportContext context;
		public CustomExporter(Document document, IExportContext context) { this.document = document; this.context = context; }
		public bool IncludeGeometricObjects { get; set; }
		public bool ShouldStopOnError { get; set; }
		public bool Export2DIncludingAnnotationObjects { get; set; }
		public bool Export2DGeometricObjectsIncludingPatternLines { get; set; }

		/// <summary>
		/// The view is ignored: every element of the document with facets or a light origin is
		/// sent. The host instead exports what the given view shows and also reports view and
		/// instance begin and end. The four option properties above have no effect here.
		/// </summary>
		public void Export(View3D view)
		{
			if (!context.Start()) return;
			foreach (var element in document.Elements.Where(e => e.Facets.Count > 0 || e.LightOrigin != null).ToList())
			{
				if (context.IsCanceled()) break;
				if (context.OnElementBegin(element.Id) == RenderNodeAction.Skip) continue;
				if (element.Facets.Count > 0)
				{
					context.OnMaterial(new MaterialNode { MaterialId = element.MaterialId });
					context.OnPolymesh(new PolymeshTopology(element.Points, element.Facets.Select(f => new PolymeshFacet(f[0], f[1], f[2])).ToList(), element.UVs));
				}
				if (element.LightOrigin is { } origin)
					context.OnLight(new LightNode { SymbolId = element.TypeId, Transform = new Transform { Origin = origin } });
				context.OnElementEnd(element.Id);
			}
			context.Finish();
		}
	}
}
