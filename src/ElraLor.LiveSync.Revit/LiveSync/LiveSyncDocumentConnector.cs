/*
 * Turns an exported scene tree into LiveSync document elements and keeps the document in step from
 * one send to the next. Send writes the materials first, then walks the node tree depth-first,
 * multiplying transforms down the tree, then writes the camera and the sun. Each write records its
 * hashed id in a set. Ids from the previous send that this set lacks are deleted before a single
 * push that waits. SendCamera writes into the remembered set and pushes on its own, so it needs
 * Document to be set, like Send does. The small Monitor class blocks until the allowed background
 * tasks finish.
 */
using System.Numerics;
using ElraLor.Abstractions.Files;
using ElraLor.LiveSync.Revit.Export.Materials;
using ElraLor.LiveSync.Revit.Model;
using LiveSyncNET;
using Microsoft.Extensions.Logging;

namespace ElraLor.LiveSync.Revit.LiveSync
{
	/// <summary>
	/// Writes a scene into a LiveSync document: one element per material, per mesh and per light
	/// (positions in world coordinates), for the camera and for the sun. Ids come from names and
	/// scene paths, so a later Send rewrites the same elements and deletes those the scene no longer
	/// holds.
	/// </summary>
	public class LiveSyncDocumentConnector : IDisposable
	{
		private readonly ILogger<LiveSyncDocumentConnector> logger;
		/// <summary>
		/// Holds the ids written by the last Send, plus the camera id once SendCamera has run. The
		/// next Send compares its own set against this one to find what to delete, then replaces it
		/// rather than merging.
		/// </summary>
		private HashSet<ulong> sentIds = new();

		public LiveSyncDocumentConnector(ILogger<LiveSyncDocumentConnector> logger, IFileProvider fileProvider, IActApp actApp)
		{
			this.logger = logger;
		}

		/// <summary>
		/// Has to be supplied at construction time; every write, delete and push goes through this
		/// writer.
		/// </summary>
		public DocumentWriter Document { get; init; } = null!;
		public bool ExportEdges { get; init; }
		/// <summary>
		/// When set, WriteNode returns early at an interior-detail node, so that node's whole
		/// subtree is left out, children included.
		/// </summary>
		public bool SkipInteriorDetails { get; init; }
		/// <summary>Meshes of one element that share a material are sent as one mesh.</summary>
		public bool EnableMaterialGrouping { get; init; }

		/// <summary>
		/// Example: the last send wrote {A, B, C} and this one writes {A, C, D}. B is deleted, and
		/// sentIds becomes {A, C, D}.
		/// </summary>
		public void Send(SceneNode scene, Dictionary<SceneMaterialId, MaterialData> materials, SunPosition? sun, Camera? camera = null)
		{
			var written = new HashSet<ulong>();
			foreach (var (id, material) in materials)
			{
				// The colour goes out as four values: red, green and blue from Color, with opacity
				// fourth.
				var element = Write(written, MaterialElementId(id), Element.TypeMaterial, material.Name);
				element.SetValues("color", material.Color.X, material.Color.Y, material.Color.Z, material.Opacity);
				if (material.TexturePath != null)
					element.SetText("texture", material.TexturePath);
			}

			// The root's path has no parent and starts from the identity matrix, so its own
			// Transform is the whole of its world transform.
			WriteNode(written, scene, new ScenePath(scene.Id, null), Matrix4x4.Identity);

			if (camera != null)
				WriteCamera(written, camera);
			// Only a DateTimeSunPosition is written. A null sun or any other kind writes nothing,
			// so a sun element from an earlier send gets deleted below.
			if (sun is DateTimeSunPosition dateTimeSun)
			{
				var element = Write(written, LiveSyncUtils.HashString("sun"), Element.TypeEnvironment, "sun");
				element.SetValues("location", dateTimeSun.Latitude, dateTimeSun.Longitude, dateTimeSun.NorthAngle);
				// The "o" format is the ISO 8601 round-trip form, so the time keeps its full
				// precision and offset.
				element.SetText("time", dateTimeSun.Time.ToString("o"));
			}

			// This has to run before sentIds is replaced, because it compares the old set with the
			// new one.
			foreach (var id in sentIds.Except(written))
				Document.DeleteElement(id);
			sentIds = written;
			// The true argument makes the push wait, so the elements have been sent by the time
			// Send returns.
			Document.Push(true);
			logger.LogDebug("sent {Count} elements to {Name}", written.Count, Document.Name);
		}

		public void SendCamera(Camera camera)
		{
			// The camera id goes into sentIds, so a later Send without a camera will delete it. No
			// other element is touched or deleted here.
			WriteCamera(sentIds, camera);
			Document.Push(true);
		}

		private void WriteCamera(HashSet<ulong> written, Camera camera)
		{
			var element = Write(written, LiveSyncUtils.HashString("camera"), Element.TypeCamera, "camera");
			// The target is one direction step ahead of the eye. With eye (0, 0, 1.7) and
			// direction (1, 0, 0), the target is (1, 0, 1.7).
			var target = camera.Position + camera.Direction;
			element.SetValues("eye", camera.Position.X, camera.Position.Y, camera.Position.Z);
			element.SetValues("target", target.X, target.Y, target.Z);
			element.SetValues("up", camera.Up.X, camera.Up.Y, camera.Up.Z);
			// A field of view is written only for a perspective camera that actually carries a
			// value.
			if (camera is PerspectiveCamera { VerticalFieldOfViewDeg: { } fov })
				element.SetValues("fov", fov);
		}

		private void WriteNode(HashSet<ulong> written, SceneNode node, ScenePath path, Matrix4x4 parentTransform)
		{
			if (SkipInteriorDetails && node.Category == RelevantCategory.InteriorDetail)
				return;

			// System.Numerics uses row vectors, so the node's own transform applies first and the
			// parent's accumulated transform after it, giving world coordinates.
			var transform = node.Transform * parentTransform;
			// With grouping, a node sends one mesh per material. Mesh ids depend on the list
			// index, so switching grouping on or off changes the ids and deletes the old meshes.
			var contents = EnableMaterialGrouping
				? node.Content.GroupBy(c => c.Material).Select(Merge).ToList()
				: node.Content;
			var name = PathName(path);
			for (int i = 0; i < contents.Count; i++)
			{
				var content = contents[i];
				// The id hashes the path name plus the index, for example "5/decal2/0". Every mesh
				// of a node shares the same display name.
				var element = Write(written, LiveSyncUtils.HashString($"{name}/{i}"), Element.TypeMesh, name);
				// Each position is transformed to world space and flattened to x, y, z triples.
				element.SetValues("positions", content.Positions.Select(p => Vector3.Transform(p, transform)).SelectMany(p => new double[] { p.X, p.Y, p.Z }).ToArray());
				element.SetValues("indices", content.Indices.Select(x => (double)x).ToArray());
				if (content.UVs.Count > 0)
					element.SetValues("uvs", content.UVs.SelectMany(uv => new double[] { uv.X, uv.Y }).ToArray());
				// The mesh refers to its material by the material element's id, written as a
				// decimal string.
				element.SetText("material", MaterialElementId(content.Material).ToString());
			}
			if (node.Light is { } light)
			{
				// The "/light" suffix keeps the light's id apart from the node's numbered mesh
				// ids.
				var element = Write(written, LiveSyncUtils.HashString($"{name}/light"), Element.TypeLight, name);
				var position = Vector3.Transform(light.Position, transform);
				element.SetValues("color", light.Color.X, light.Color.Y, light.Color.Z);
				element.SetValues("position", position.X, position.Y, position.Z);
			}

			foreach (var (id, child) in node.Children)
				WriteNode(written, child, new ScenePath(id, path), transform);
		}

		private ElementWriter Write(HashSet<ulong> written, ulong id, uint type, string name)
		{
			// Adding the id to the set is what saves the element from deletion at the end of Send.
			// Adding an id twice has no effect.
			written.Add(id);
			return Document.WriteElement(id, type, name);
		}

		/// <summary>
		/// Puts every mesh of one material into a single vertex and index list. Example: if the
		/// first mesh has 3 positions with indices 0, 1, 2, the second mesh's index 0 becomes 3.
		/// </summary>
		private static SceneContent Merge(IGrouping<SceneMaterialId, SceneContent> group)
		{
			var positions = new List<Vector3>();
			var indices = new List<int>();
			foreach (var content in group)
			{
				// Indices are added before that mesh's positions, so the offset equals the number
				// of positions from the earlier meshes.
				indices.AddRange(content.Indices.Select(x => x + positions.Count));
				positions.AddRange(content.Positions);
			}
			// UVs stay only where every merged mesh has them.
			var uvs = group.All(c => c.UVs.Count == c.Positions.Count) ? group.SelectMany(c => c.UVs).ToList() : [];
			return new SceneContent { Material = group.Key, Positions = positions, Indices = indices, UVs = uvs };
		}

		/// <summary>
		/// A given material id always hashes to the same element id, and meshes point at that id.
		/// </summary>
		private static ulong MaterialElementId(SceneMaterialId id) => LiveSyncUtils.HashString($"material/{id.Id}");

		/// <summary>
		/// Joins the ids from the root down with "/". Example: a root element 5 with a child decal
		/// 2 gives "5/decal2".
		/// </summary>
		private static string PathName(ScenePath path) => (path.Parent == null ? "" : PathName(path.Parent) + "/") + path.Id switch
		{
			ElementSceneId element => element.Id.ToString(),
			DecalSceneId decal => "decal" + decal.Id,
			SpecialSceneId special => special.Name,
			_ => path.Id.ToString(),
		};

		public void Dispose()
		{
		}
	}
}

namespace ElraLor.LiveSync.Revit.Export
{
	/// <summary>
	/// The live document's writes are pushed before they return, so an export waits only for the
	/// background tasks that were allowed to be awaited.
	/// </summary>
	internal static class Monitor
	{
		/// <summary>
		/// Blocks the calling thread until the background tasks have completed.
		/// </summary>
		public static void WaitForMonitor() => Threading.TaskExtensions.WaitForBackgroundTasksAsync().GetAwaiter().GetResult();
	}
}
