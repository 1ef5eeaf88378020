/*
 * Keeps one live link in step with the model through Revit events. OnDocumentChanged drops changed
 * elements from the mesh and material caches and sets a flag. OnViewActivated swaps the view and
 * flags the camera. OnIdling then runs a full export or sends only the camera. The caches survive
 * across exports and are handed to every ExportContext, so only uncached elements need their
 * geometry built again. Initialize runs the first export and registers the close listener, and
 * Stop releases the listener, the connector and the document.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
using ElraLor.LiveSync.Revit.Export;
using ElraLor.LiveSync.Revit.Export.Materials;
using ElraLor.LiveSync.Revit.Model;
using Microsoft.Extensions.Logging;

namespace ElraLor.LiveSync.Revit.LiveSync
{
	/// <summary>
	/// One running live link: exports the view's scene into the live document at start, again on
	/// idle after the model changed, and the camera when the view moved and camera sync is on. Changes
	/// made while paused are sent on resume.
	/// </summary>
	public class RevitLiveDocument
	{
		private readonly ILoggerFactory loggerFactory;
		private readonly ILogger<RevitLiveDocument> logger;
		/// <summary>
		/// Keyed by scene id; an element's entry is removed when that element changes or is
		/// deleted.
		/// </summary>
		private readonly Dictionary<SceneId, SceneNode> cachedMeshes = new();
		/// <summary>Kept with the meshes: a cached mesh's material is not exported again.</summary>
		private readonly Dictionary<SceneMaterialId, MaterialData> cachedMaterials = new() { { MaterialExporter.DefaultMaterialId, MaterialExporter.DefaultMaterial } };
		private bool paused;
		private bool modelChanged;
		private bool cameraChanged;
		/// <summary>
		/// The last camera that was sent. The idle handler compares each new camera with it to skip
		/// sending an unchanged one.
		/// </summary>
		private Camera? sentCamera;

		public RevitLiveDocument(ILoggerFactory loggerFactory, ILogger<RevitLiveDocument> logger, RevitVersionInformation revitVersion, LorderoVersionInformation lorderoVersion)
		{
			this.loggerFactory = loggerFactory;
			this.logger = logger;
		}

		public required UIDocument UiDocument { get; init; }
		public Document Document => UiDocument.Document;
		public required string Name { get; init; }
		public required MaterialExporter MaterialExporter { get; init; }
		public required LightExporter LightExporter { get; init; }
		public required CameraExporter CameraExporter { get; init; }
		public required SunPositionExporter SunPositionExporter { get; init; }
		public required LiveSyncDocumentConnector LiveSyncConnector { get; init; }
		public required LiveSyncConnectionType ConnectionType { get; init; }
		public required DocumentCoordinateSystem CoordinateSystem { get; init; }
		/// <summary>Turning it on sends the camera on the next idle.</summary>
		public bool CameraSyncEnabled
		{
			get => cameraSyncEnabled;
			// The value is OR-ed into cameraChanged, so turning sync off never clears a camera
			// change that is still pending.
			set { cameraSyncEnabled = value; cameraChanged |= value; }
		}
		private bool cameraSyncEnabled;
		public required View3D View { get; set; }
		/// <summary>Set when the viewer asks to close the link; the manager stops it on idle.</summary>
		public bool IsCloseRequested { get; set; }
		private LiveSyncNET.NotificationListenerCallback? closeListener;

		public void Initialize(string modelName)
		{
			logger.LogInformation("LiveSync {Name} of {Model}, view {View}", Name, modelName, View.Name);
			Export();
			// The listener is created after the first export. A CloseRequested notification sets
			// the flag, and OR-ing keeps it set when later notifications arrive.
			closeListener = new((id, data, text) =>
			{
				IsCloseRequested |= id == LiveSyncNET.Notification.CloseRequested;
				return 0;
			});
		}

		private void Export()
		{
			var context = new ExportContext(loggerFactory.CreateLogger<ExportContext>(), Document, MaterialExporter, LightExporter, cachedMeshes, cachedMaterials, CoordinateSystem);
			new CustomExporter(Document, context) { IncludeGeometricObjects = true }.Export(View);
			// The camera is exported only while sync is on. Otherwise Send gets null and removes
			// any camera element sent earlier.
			var camera = CameraSyncEnabled ? CameraExporter.ExportCamera(View, CoordinateSystem) : null;
			LiveSyncConnector.Send(context.GetScene(), context.CachedMaterials, SunPositionExporter.ExportSun(View, CoordinateSystem), camera);
			// Without a new camera, the last one sent is kept for comparison.
			sentCamera = camera ?? sentCamera;
			// Both flags are cleared, because a full export already carried the camera whenever
			// sync was on.
			modelChanged = cameraChanged = false;
		}

		public void PauseResume()
		{
			paused = !paused;
			// Only model changes are sent on resume. A camera change waits for the next idle.
			if (!paused && modelChanged)
				Export();
		}

		public void Stop()
		{
			// The listener is disposed first, so no close request arrives while the document is
			// being torn down.
			closeListener?.Dispose();
			LiveSyncConnector.Dispose();
			// The document is deleted by id while the writer is still open, and only then is the
			// writer released.
			LiveSyncNET.DocumentCreator.DeleteDocument(LiveSyncConnector.Document.DocumentId);
			LiveSyncConnector.Document.Dispose();
		}

		public DynamicRevitUiState GetUiState() => new()
		{
			State = (ConnectionType, paused) switch
			{
				(LiveSyncConnectionType.LorderoView, false) => LiveSyncState.PlayLorderoView,
				(LiveSyncConnectionType.LorderoView, true) => LiveSyncState.PauseLorderoView,
				(_, false) => LiveSyncState.Play,
				_ => LiveSyncState.Pause,
			},
			CameraSyncAvailable = View.IsPerspective,
			CameraSyncEnabled = CameraSyncEnabled,
		};

		public void OnViewActivated(object? sender, ViewActivatedEventArgs e)
		{
			// Only non-template 3D views are taken; any other view leaves the current one in
			// place.
			if (e.CurrentActiveView is View3D view && !view.IsTemplate)
			{
				View = view;
				// Only the camera flag is set, so the next idle sends the new view's camera when
				// sync is on. The scene itself is exported again only after a model change.
				cameraChanged = true;
			}
		}

		public void OnDocumentChanged(object? sender, DocumentChangedEventArgs e)
		{
			foreach (var id in e.GetModifiedElementIds().Concat(e.GetDeletedElementIds()))
			{
				// The element id serves both as the mesh cache key and as a material id. Added
				// elements are not looked at here, but modelChanged still forces an export.
				cachedMeshes.Remove(new ElementSceneId { Id = id.Value() });
				cachedMaterials.Remove(new SceneMaterialId(id.Value()));
			}
			modelChanged = true;
		}

		public void OnReloadedLatest()
		{
			// Only the meshes are cleared; cachedMaterials keeps its entries.
			cachedMeshes.Clear();
			modelChanged = true;
		}

		public void OnIdling(object? sender, IdlingEventArgs e)
		{
			// While paused, the flags keep building up so that PauseResume can act on them.
			if (paused)
				return;
			if (modelChanged)
				Export();
			else if (CameraSyncEnabled && CameraExporter.ExportCamera(View, CoordinateSystem) is var camera && (cameraChanged || camera != sentCamera))
			{
				// The camera is sent when it differs from the last one sent or a change was
				// flagged, and it is then recorded as sent.
				LiveSyncConnector.SendCamera(sentCamera = camera);
				cameraChanged = false;
			}
		}
	}
}
