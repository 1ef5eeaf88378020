/*
 * Stand-in for the native LiveSync layer (see README): the COLLADA exporter. It writes the meshes,
 * materials (with their textures), lights and cameras of a document as a COLLADA 1.4 .dae (XML) file,
 * with the scene's node hierarchy where ExportNodes is set.
 */
using System.Globalization;
using System.Xml.Linq;

namespace LiveSync.Collada
{
	public sealed class Settings
	{
		public string OutputFileName = "";
		public bool CollectTextures, EmbedTextures, ExportNodes = true, ExportLights = true, StrictMode, CreateFakeAlbedo;
		public string PluginName = "";
		public byte[] Thumbnail;
		public readonly Dictionary<string, string> Extras = new();
	}

	public static class Exporter
	{
		private static readonly XNamespace ns = "http://www.collada.org/2005/11/COLLADASchema";
		private static string Join(IEnumerable<double> values) => string.Join(" ", values.Select(v => v.ToString("R", CultureInfo.InvariantCulture)));
		private static double[] Get(ElementData e, string key, params double[] fallback) => e.Values.TryGetValue(key, out var v) ? v : fallback;

		private static XElement Source(string id, double[] values, params string[] names) =>
			new(ns + "source", new XAttribute("id", id),
				new XElement(ns + "float_array", new XAttribute("id", id + "-array"), new XAttribute("count", values.Length), Join(values)),
				new XElement(ns + "technique_common", new XElement(ns + "accessor", new XAttribute("source", $"#{id}-array"), new XAttribute("count", values.Length / names.Length), new XAttribute("stride", names.Length),
					names.Select(name => new XElement(ns + "param", new XAttribute("name", name), new XAttribute("type", "float"))))));

		/// <summary>
		/// Embedded textures go into the file as base64 data; collected ones are copied beside it and
		/// named by file name; others are named where they are.
		/// </summary>
		private static string ImageUri(Settings settings, string texture)
		{
			if (settings.EmbedTextures)
				return "data:image/" + Path.GetExtension(texture).TrimStart('.').ToLowerInvariant() + ";base64," + Convert.ToBase64String(File.ReadAllBytes(texture));
			if (!settings.CollectTextures)
				return new Uri(Path.GetFullPath(texture)).AbsoluteUri;
			var folder = Path.GetDirectoryName(Path.GetFullPath(settings.OutputFileName));
			Directory.CreateDirectory(folder);
			var copy = Path.Combine(folder, Path.GetFileName(texture));
			if (copy != Path.GetFullPath(texture))
				File.Copy(texture, copy, true);
			return Uri.EscapeDataString(Path.GetFileName(texture));
		}

		public static bool Save(Settings settings, DocumentData document)
		{
			if (string.IsNullOrEmpty(settings.OutputFileName) || document == null) return false;
			var elements = document.Elements.Values.OrderBy(e => e.Id).ToList();
			var meshes = elements.Where(e => e.Type == LiveSyncNative.ElementTypeMesh).ToList();
			var materials = elements.Where(e => e.Type == LiveSyncNative.ElementTypeMaterial).ToList();
			var lights = settings.ExportLights ? elements.Where(e => e.Type == LiveSyncNative.ElementTypeLight).ToList() : new();
			var cameras = elements.Where(e => e.Type == LiveSyncNative.ElementTypeCamera).ToList();

			var effects = new XElement(ns + "library_effects");
			var libMaterials = new XElement(ns + "library_materials");
			var images = new XElement(ns + "library_images");
			foreach (var m in materials)
			{
				var profile = new XElement(ns + "profile_COMMON");
				var diffuse = new XElement(ns + "diffuse", new XElement(ns + "color", Join(Get(m, "color", 0.8, 0.8, 0.8, 1))));
				if (m.Texts.TryGetValue("texture", out var texture) && File.Exists(texture))
				{
					images.Add(new XElement(ns + "image", new XAttribute("id", $"image{m.Id}"), new XElement(ns + "init_from", ImageUri(settings, texture))));
					profile.Add(new XElement(ns + "newparam", new XAttribute("sid", "surface"), new XElement(ns + "surface", new XAttribute("type", "2D"), new XElement(ns + "init_from", $"image{m.Id}"))),
						new XElement(ns + "newparam", new XAttribute("sid", "sampler"), new XElement(ns + "sampler2D", new XElement(ns + "source", "surface"))));
					diffuse = new XElement(ns + "diffuse", new XElement(ns + "texture", new XAttribute("texture", "sampler"), new XAttribute("texcoord", "UV")));
				}
				profile.Add(new XElement(ns + "technique", new XAttribute("sid", "common"), new XElement(ns + "lambert", diffuse)));
				effects.Add(new XElement(ns + "effect", new XAttribute("id", $"effect{m.Id}"), profile));
				libMaterials.Add(new XElement(ns + "material", new XAttribute("id", $"material{m.Id}"), new XAttribute("name", m.Name),
					new XElement(ns + "instance_effect", new XAttribute("url", $"#effect{m.Id}"))));
			}

			var geometries = new XElement(ns + "library_geometries");
			var scene = new XElement(ns + "visual_scene", new XAttribute("id", "scene"));
			// With ExportNodes, the scene's nodes: one per node path ("root/element"), under its parent path's node.
			var nodes = new Dictionary<string, XElement>();
			XElement Node(string path)
			{
				if (!nodes.TryGetValue(path, out var node))
				{
					nodes[path] = node = new XElement(ns + "node", new XAttribute("id", $"path{nodes.Count}"), new XAttribute("name", path));
					(path.Contains('/') ? Node(path[..path.LastIndexOf('/')]) : scene).Add(node);
				}
				return node;
			}
			foreach (var mesh in meshes)
			{
				var positions = Get(mesh, "positions");
				var indices = Get(mesh, "indices");
				var uvs = Get(mesh, "uvs");
				string id = $"mesh{mesh.Id}";
				var triangles = new XElement(ns + "triangles", new XAttribute("count", indices.Length / 3), new XAttribute("material", "m"),
					new XElement(ns + "input", new XAttribute("semantic", "VERTEX"), new XAttribute("source", $"#{id}-vertices"), new XAttribute("offset", 0)));
				var geometry = new XElement(ns + "mesh", Source(id + "-positions", positions, "X", "Y", "Z"));
				if (uvs.Length > 0)
				{
					geometry.Add(Source(id + "-uvs", uvs, "S", "T"));
					triangles.Add(new XElement(ns + "input", new XAttribute("semantic", "TEXCOORD"), new XAttribute("source", $"#{id}-uvs"), new XAttribute("offset", 0), new XAttribute("set", 0)));
				}
				triangles.Add(new XElement(ns + "p", Join(indices)));
				geometry.Add(new XElement(ns + "vertices", new XAttribute("id", id + "-vertices"),
						new XElement(ns + "input", new XAttribute("semantic", "POSITION"), new XAttribute("source", $"#{id}-positions"))),
					triangles);
				geometries.Add(new XElement(ns + "geometry", new XAttribute("id", id), new XAttribute("name", mesh.Name), geometry));
				var instance = new XElement(ns + "instance_geometry", new XAttribute("url", "#" + id));
				if (mesh.Texts.TryGetValue("material", out var material) && materials.Any(m => m.Id.ToString() == material))
					instance.Add(new XElement(ns + "bind_material", new XElement(ns + "technique_common",
						new XElement(ns + "instance_material", new XAttribute("symbol", "m"), new XAttribute("target", $"#material{material}"),
						new XElement(ns + "bind_vertex_input", new XAttribute("semantic", "UV"), new XAttribute("input_semantic", "TEXCOORD"), new XAttribute("input_set", 0))))));
				if (settings.ExportNodes)
					Node(mesh.Name).Add(instance);
				else
					scene.Add(new XElement(ns + "node", new XAttribute("id", $"node{mesh.Id}"), new XAttribute("name", mesh.Name), instance));
			}

			var libLights = new XElement(ns + "library_lights");
			foreach (var light in lights)
			{
				libLights.Add(new XElement(ns + "light", new XAttribute("id", $"light{light.Id}"), new XAttribute("name", light.Name),
					new XElement(ns + "technique_common", new XElement(ns + "point", new XElement(ns + "color", Join(Get(light, "color", 1, 1, 1).Take(3)))))));
				(settings.ExportNodes ? Node(light.Name) : scene).Add(new XElement(ns + "node", new XAttribute("id", $"node{light.Id}"),
					new XElement(ns + "translate", Join(Get(light, "position", 0, 0, 0))),
					new XElement(ns + "instance_light", new XAttribute("url", $"#light{light.Id}"))));
			}

			var libCameras = new XElement(ns + "library_cameras");
			foreach (var camera in cameras)
			{
				libCameras.Add(new XElement(ns + "camera", new XAttribute("id", $"camera{camera.Id}"), new XAttribute("name", camera.Name),
					new XElement(ns + "optics", new XElement(ns + "technique_common", new XElement(ns + "perspective",
						new XElement(ns + "xfov", Join(Get(camera, "fov", 50))))))));
				scene.Add(new XElement(ns + "node", new XAttribute("id", $"node{camera.Id}"),
					new XElement(ns + "lookat", Join(Get(camera, "eye", 0, 0, 0).Concat(Get(camera, "target", 0, 0, -1)).Concat(Get(camera, "up", 0, 0, 1)))),
					new XElement(ns + "instance_camera", new XAttribute("url", $"#camera{camera.Id}"))));
			}

			var asset = new XElement(ns + "asset",
				new XElement(ns + "contributor", new XElement(ns + "authoring_tool", settings.PluginName)),
				new XElement(ns + "created", DateTime.UtcNow.ToString("s")),
				new XElement(ns + "up_axis", "Z_UP"));
			var root = new XElement(ns + "COLLADA", new XAttribute("version", "1.4.1"), asset, libCameras, libLights, images, effects, libMaterials, geometries,
				new XElement(ns + "library_visual_scenes", scene),
				new XElement(ns + "scene", new XElement(ns + "instance_visual_scene", new XAttribute("url", "#scene"))));
			if (settings.Extras.Count > 0)
				root.Add(new XElement(ns + "extra", new XElement(ns + "technique", new XAttribute("profile", "LiveSync"),
					settings.Extras.Select(x => new XElement(ns + "param", new XAttribute("name", x.Key), x.Value)))));
			Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(settings.OutputFileName)));
			root.Save(settings.OutputFileName);
			if (settings.Thumbnail != null)
				File.WriteAllBytes(Path.ChangeExtension(settings.OutputFileName, ".png"), settings.Thumbnail);
			return true;
		}
	}
}

public static unsafe partial class LiveSyncNative
{
	public static LiveSync.Collada.ColladaSettings* NewColladaSettings() => LiveSync.Handles.New<LiveSync.Collada.ColladaSettings>(new LiveSync.Collada.Settings());

	public static bool SaveAsCollada(LiveSync.Collada.ColladaSettings* settings, LiveSync.DocumentReader* reader) =>
		settings != null && reader != null && LiveSync.Collada.Exporter.Save(settings->Data, reader->Data);

	/// <summary>The native save dialog is not rebuilt: the user takes the offered name in the offered folder.</summary>
	public static string DialogSaveAsCollada(string model_file_name, string initial_folder, IntPtr parent) =>
		Path.Combine(initial_folder ?? "", Path.ChangeExtension(Path.GetFileName(model_file_name), ".dae"));
}
