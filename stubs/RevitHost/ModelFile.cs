/*
 * Stand-in for the CAD host (see README): opens a model described in a small JSON file, since no
 * real model file can be read here. Example:
 * { "title": "Tower", "path": "Tower.rvt",
 *   "materials": [ { "name": "Red", "color": [255, 0, 0] }, { "name": "Brick", "color": [150, 80, 60], "texture": "brick.png" } ],
 *   "elements": [ { "name": "Wall", "category": "Walls", "material": "Red", "points": [[0,0,0],[1,0,0],[0,0,1]], "facets": [[0,1,2]], "uvs": [[0,0],[1,0],[0,1]] },
 *                 { "name": "Lamp", "category": "Lighting Fixtures", "light": { "origin": [0,0,2], "temperature": 3000, "filter": [255,255,255] } } ],
 *   "views": [ { "name": "{3D}", "perspective": true, "eye": [0,-10,2], "forward": [0,1,0], "up": [0,0,1] } ],
 *   "basePoint": [10,5,0], "surveyPoint": [0,0,0], "angleToTrueNorth": 0.5 }
 * The path is taken relative to the JSON file; an empty path is an unsaved model. The first view
 * is the active one. A material's texture becomes the diffuse bitmap of its render appearance.
 * The base point and survey point lie at the origin, and the angle to true north (radians) is 0,
 * where their keys are absent.
 */
using System.IO;
using System.Text.Json;

namespace Autodesk.Revit.DB
{
	public static class ModelFile
	{
		public static Document Open(string jsonFile)
		{
			using var json = JsonDocument.Parse(File.ReadAllText(jsonFile));
			var root = json.RootElement;
			string Text(JsonElement e, string name) => e.TryGetProperty(name, out var v) ? v.GetString() ?? "" : "";
			XYZ Point(JsonElement e) => new(e[0].GetDouble(), e[1].GetDouble(), e[2].GetDouble());
			Color Rgb(JsonElement e) => new(e[0].GetByte(), e[1].GetByte(), e[2].GetByte());
			IEnumerable<JsonElement> List(string name) => root.TryGetProperty(name, out var v) ? v.EnumerateArray() : Enumerable.Empty<JsonElement>();

			var path = Text(root, "path");
			var document = new Document
			{
				Title = Text(root, "title"),
				PathName = path == "" ? "" : Path.GetFullPath(Path.Combine(Path.GetDirectoryName(Path.GetFullPath(jsonFile))!, path)),
			};
			if (root.TryGetProperty("basePoint", out var basePoint)) BasePoint.GetProjectBasePoint(document).Position = Point(basePoint);
			if (root.TryGetProperty("surveyPoint", out var surveyPoint)) BasePoint.GetSurveyPoint(document).Position = Point(surveyPoint);
			if (root.TryGetProperty("angleToTrueNorth", out var angle)) document.ActiveProjectLocation.AngleToTrueNorth = angle.GetDouble();
			var materials = new Dictionary<string, Material>();
			foreach (var m in List("materials"))
			{
				var material = materials[Text(m, "name")] = document.Add(new Material { Name = Text(m, "name"), Color = Rgb(m.GetProperty("color")) });
				if (m.TryGetProperty("texture", out var texture))
				{
					var bitmap = new Asset { Properties = { new AssetPropertyString { Name = "unifiedbitmap_Bitmap", Value = texture.GetString() ?? "" } } };
					var appearance = new AppearanceAssetElement { Name = material.Name, RenderingAsset = { Properties = { new AssetProperty { Name = "generic_diffuse", ConnectedAsset = bitmap } } } };
					material.AppearanceAssetId = document.Add(appearance).Id;
				}
			}
			foreach (var e in List("elements"))
			{
				var element = document.Add(new Element { Name = Text(e, "name"), Category = new Category { Name = Text(e, "category") } });
				if (materials.TryGetValue(Text(e, "material"), out var material)) element.MaterialId = material.Id;
				if (e.TryGetProperty("points", out var points))
				{
					element.Points.AddRange(points.EnumerateArray().Select(Point));
					element.Facets.AddRange(e.GetProperty("facets").EnumerateArray().Select(f => f.EnumerateArray().Select(i => i.GetInt32()).ToArray()));
					if (e.TryGetProperty("uvs", out var uvs))
						element.UVs.AddRange(uvs.EnumerateArray().Select(uv => new UV(uv[0].GetDouble(), uv[1].GetDouble())));
				}
				if (e.TryGetProperty("light", out var l))
				{
					var lightType = new LightType { InitialColor = new InitialColor(l.GetProperty("temperature").GetDouble()), ColorFilter = Rgb(l.GetProperty("filter")) };
					element.TypeId = document.Add(new Element { Name = element.Name + " Type", LightType = lightType }).Id;
					element.LightOrigin = Point(l.GetProperty("origin"));
				}
			}
			foreach (var v in List("views"))
			{
				var view = document.Add(new View3D
				{
					Name = Text(v, "name"),
					IsPerspective = !v.TryGetProperty("perspective", out var p) || p.GetBoolean(),
					Orientation = new ViewOrientation3D(Point(v.GetProperty("eye")), Point(v.GetProperty("up")), Point(v.GetProperty("forward"))),
				});
				document.ActiveView ??= view;
			}
			return document;
		}
	}
}
