/*
 * Manages at most one live sync link at a time between an open Revit document and either Lordero
 * Pro or Lordero View. OnStartup subscribes the event handlers and OnShutdown stops the link
 * before unsubscribing them. StartPauseResume either pauses or resumes the existing link, or runs
 * the host, application and view checks before Start builds the exporters and a RevitLiveDocument.
 * That document is stored in currentLiveDocument, which every handler and stop method reads and
 * clears. Handlers forward only events for the linked document, refresh the UI, and log exceptions
 * instead of rethrowing them.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections.Immutable;

using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;

using Microsoft.Extensions.Logging;

using ElraLor.Abstractions.Files;
using ElraLor.Abstractions.Processes;
using ElraLor.Abstractions.Registry;

using ElraLor.LiveSync.Revit.Export;
using LiveSyncNET;

namespace ElraLor.LiveSync.Revit.LiveSync
{
	public class LiveSyncManager
	{
		private readonly IRevitLiveUi _revitLiveUi;
		private readonly LorderoViewManager _lorderoViewManager;

		private readonly ILogger<LiveSyncManager> _logger;
		private readonly ILoggerFactory _loggerFactory;

		private readonly IFileProvider _fileProvider;
		private readonly IProcessProvider _processProvider;
		private readonly IRegistryProvider _registryProvider;

		private readonly AdditionalRenderAppearancePaths _additionalRenderAppearancePaths;
		private readonly RevitVersionInformation _revitVersion;
		private readonly LorderoVersionInformation _lorderoVersion;
		private readonly EndPoints _endPoints;
		private readonly IActApp _actApp;

		public const string MinimumSupportedLorderoProVersion = "2023.0";
		/// <summary>
		/// A Lordero found below this version counts as unusable, and CheckLorderoVersion then asks
		/// for a newer install.
		/// </summary>
		public static readonly Version MinimumRequiredLorderoProVersion = new Version("9.0");
		/// <summary>
		/// Newest Lordero at or above this version gets an enhanced document; from the required
		/// minimum up to it, a legacy one.
		/// </summary>
		public static readonly Version MinimumLorderoProVersionSupportingLiveSync = new Version("26.0");

		/// <summary>
		/// Only stores dependencies; no Revit events are hooked until OnStartup runs.
		/// </summary>
		public LiveSyncManager(IRevitLiveUi revitLiveUi, LorderoViewManager lorderoViewManager,
			ILogger<LiveSyncManager> logger,
			ILoggerFactory loggerFactory,
			IFileProvider fileProvider, IProcessProvider processProvider, IRegistryProvider registryProvider,
			AdditionalRenderAppearancePaths additionalRenderAppearancePaths, RevitVersionInformation revitVersion, LorderoVersionInformation lorderoVersion, EndPoints endPoints,
			IActApp actApp)
		{
			_revitLiveUi = revitLiveUi;
			_lorderoViewManager = lorderoViewManager;
			_logger = logger;
			_loggerFactory = loggerFactory;
			_fileProvider = fileProvider;
			_processProvider = processProvider;
			_registryProvider = registryProvider;
			_additionalRenderAppearancePaths = additionalRenderAppearancePaths;
			_revitVersion = revitVersion;
			_lorderoVersion = lorderoVersion;
			_endPoints = endPoints;
			_actApp = actApp;
		}

		public void OnStartup(UIControlledApplication revitApp)
		{
			revitApp.ViewActivated += OnViewActivated;
			revitApp.Idling += OnIdling;

			revitApp.ControlledApplication.DocumentChanged += OnDocumentChanged;
			revitApp.ControlledApplication.DocumentClosing += OnDocumentClosing;
			revitApp.ControlledApplication.DocumentSavedAs += OnDocumentSavedAs;
			revitApp.ControlledApplication.DocumentReloadedLatest += OnDocumentReloadedLatest;
			// Sync with central shares the reload handler, so it is treated the same as reloading
			// the latest version.
			revitApp.ControlledApplication.DocumentSynchronizedWithCentral += OnDocumentReloadedLatest;
		}

		public void OnShutdown(UIControlledApplication revitApp)
		{
			// The link is stopped while the handlers are still attached; updateUi false skips the
			// UI refresh during shutdown.
			StopAllConnections(updateUi: false);

			revitApp.ViewActivated -= OnViewActivated;
			revitApp.Idling -= OnIdling;

			revitApp.ControlledApplication.DocumentChanged -= OnDocumentChanged;
			revitApp.ControlledApplication.DocumentClosing -= OnDocumentClosing;
			revitApp.ControlledApplication.DocumentSavedAs -= OnDocumentSavedAs;
			revitApp.ControlledApplication.DocumentReloadedLatest -= OnDocumentReloadedLatest;
			revitApp.ControlledApplication.DocumentSynchronizedWithCentral -= OnDocumentReloadedLatest;
		}

		/// <summary>
		/// The single active link, or null when there is none; StartPauseResume throws if asked to
		/// start a different link while this is set.
		/// </summary>
		private RevitLiveDocument? currentLiveDocument;

		public bool CameraSync
		{
			get
			{
				// Reads false when no link exists, and setting the value with no link does
				// nothing.
				return currentLiveDocument?.CameraSyncEnabled ?? false;
			}
			set
			{
				if (currentLiveDocument != null)
				{
					currentLiveDocument.CameraSyncEnabled = value;
					_revitLiveUi.Update(currentLiveDocument.GetUiState());
				}
			}
		}

		/// <summary>
		/// The same document and connection type toggles pause on the running link. Otherwise the
		/// hosts file, application and 3D view checks run in that order, and any failure shows a
		/// message and returns with no link.
		/// </summary>
		public void StartPauseResume(UIDocument uiDoc, LiveSyncConnectionType connType)
		{
			Document doc = uiDoc.Document;
			if (currentLiveDocument != null)
			{
				if (Equals(currentLiveDocument.Document, doc) && currentLiveDocument.ConnectionType == connType)
				{
					currentLiveDocument.PauseResume();
					_revitLiveUi.Update(currentLiveDocument.GetUiState());
					return;
				}

				// A link to another document, or of the other type, must be stopped before a new
				// one can start.
				throw new InvalidOperationException("Can't start two live sync connections at the same time");
			}
			// False here means a line of the hosts file contains one of the names CheckHosts looks
			// for.
			if (!CheckHosts())
			{
				_revitLiveUi.ShowHosts();
				return;
			}

			LiveSyncNET.DocumentType documentType;
			if (connType == LiveSyncConnectionType.LorderoPro)
			{
				// A Lordero Pro link names its document after the file name, so an unsaved model
				// has no usable name.
				if (string.IsNullOrEmpty(doc.PathName))
				{
					_revitLiveUi.ShowSaveFirst();
					return;
				}

				if (!CheckLorderoVersion(out documentType)) return;
			}
			else if (connType == LiveSyncConnectionType.LorderoView)
			{
				if (!_lorderoViewManager.Open())
				{
					_logger.LogWarning("Lordero View was not started successfully");
					_revitLiveUi.ShowViewStartFailed();
					return;
				}
				// Lordero View always uses the enhanced document type, with no version check.
				documentType = DocumentType.DOCUMENT_TYPE_ENHANCED;
			}
			else
			{
				throw new ArgumentOutOfRangeException(nameof(connType), connType, "invalid connection type");
			}

			// Uses the active 3D view, or else the first non-template 3D view by name; null means
			// the model has no usable 3D view.
			var view = GetViewForExport(uiDoc);
			if (view == null)
			{
				_revitLiveUi.ShowSelectView();
				return;
			}

			try
			{
				// Activating the view inside the try means a failure here is also reported as a
				// failed initial export.
				uiDoc.ActiveView = view;
				Start(uiDoc, view, connType, documentType);
			}
			catch (Exception ex)
			{
				// Start assigns the link only after Initialize succeeds, so after any throw the
				// manager is left without a link.
				currentLiveDocument = null;
				_logger.LogError(ex, "LiveSyncManager.Start failed");
				_revitLiveUi.ShowInitialExportFailed(doc, ex);
			}
		}

		/// <summary>
		/// The spinner is shown only for Lordero View; for Lordero Pro it stays null and each
		/// SetMessage call is skipped.
		/// </summary>
		private void Start(UIDocument uiDocument, View3D view, LiveSyncConnectionType connType, LiveSyncNET.DocumentType documentType)
		{
			using ISpinnerWindow? spinner = connType == LiveSyncConnectionType.LorderoView
				? _revitLiveUi.ShowSpinnerWindow()
				: null;
			if (spinner != null)
				spinner.SetMessage("LiveSync: Initializing...");

			var doc = uiDocument.Document;
			// When no LiveSync document can be created, Start returns with no link; for Lordero
			// Pro the user has already been told.
			if (!TryOpenLiveSync(doc, connType, documentType, out var liveSyncDocument))
				return;
			// The catch below deletes the LiveSync document by id, disposes it and rethrows, so
			// StartPauseResume reports the error with nothing left open.
			try
			{
				// Options are read from the registry on every start, then adjusted for the
				// connection type, so registry changes apply to the next link.
				var optionsLive = GetOptions(connType);
				var textureFileFinder = new TextureFileFinder(doc, _loggerFactory.CreateLogger<TextureFileFinder>(), _registryProvider, _fileProvider, _additionalRenderAppearancePaths);
				var materialExporter = new ElraLor.LiveSync.Revit.Export.Materials.MaterialExporter(_loggerFactory.CreateLogger<ElraLor.LiveSync.Revit.Export.Materials.MaterialExporter>(), textureFileFinder);
				var lightExporter = new LightExporter();
				var cameraExporter = new CameraExporter();
				var sunPositionExporter = new SunPositionExporter();
				// Material grouping is turned on only for Lordero Pro links.
				var liveSyncConnector = new LiveSyncDocumentConnector(_loggerFactory.CreateLogger<LiveSyncDocumentConnector>(), _fileProvider, _actApp)
				{
					Document = liveSyncDocument,
					ExportEdges = optionsLive.ExportEdges,
					SkipInteriorDetails = optionsLive.SkipInteriorDetails,
					EnableMaterialGrouping = connType == LiveSyncConnectionType.LorderoPro
				};

				DocumentCoordinateSystem coordinateSystem;

				// InsertionPoint 0 and 1 map to different coordinate systems per connection type,
				// e.g. 1 is SurveyPoint for Lordero Pro but OriginWithNorthAngle for Lordero View;
				// any other value throws and reaches the cleanup below.
				switch (connType)
				{
					case LiveSyncConnectionType.LorderoPro:
						switch (optionsLive.InsertionPoint)
						{
							case 0: coordinateSystem = DocumentCoordinateSystem.BasePoint; break;
							case 1: coordinateSystem = DocumentCoordinateSystem.SurveyPoint; break;
							default: throw new ArgumentException($"invalid connection type ({connType}) or insertion point ({optionsLive.InsertionPoint})");
						}
						break;
					case LiveSyncConnectionType.LorderoView:
						switch (optionsLive.InsertionPoint)
						{
							case 0: coordinateSystem = DocumentCoordinateSystem.Origin; break;
							case 1: coordinateSystem = DocumentCoordinateSystem.OriginWithNorthAngle; break;
							default: throw new ArgumentException($"invalid connection type ({connType}) or insertion point ({optionsLive.InsertionPoint})");
						}
						break;
					default: throw new ArgumentException($"invalid connection type ({connType}) or insertion point ({optionsLive.InsertionPoint})");
				};

				var liveDoc = new RevitLiveDocument(_loggerFactory, _loggerFactory.CreateLogger<RevitLiveDocument>(), _revitVersion, _lorderoVersion)
				{
					UiDocument = uiDocument,
					Name = liveSyncDocument.Name,
					MaterialExporter = materialExporter,
					LightExporter = lightExporter,
					CameraExporter = cameraExporter,
					SunPositionExporter = sunPositionExporter,
					LiveSyncConnector = liveSyncConnector,
					ConnectionType = connType,
					CoordinateSystem = coordinateSystem,
					CameraSyncEnabled = optionsLive.CameraSyncOnStart,
					View = view
				};

				if (spinner != null)
					spinner.SetMessage("LiveSync: Exporting...");

				// Initialize receives the file-based model name even for Lordero View, whose Name
				// is the GUID created in TryOpenLiveSync.
				liveDoc.Initialize(GetModelName(doc));

				_revitLiveUi.Update(liveDoc.GetUiState());
				// Assigned last so that a throw from Initialize or the UI update leaves no link
				// behind.
				currentLiveDocument = liveDoc;
			}
			catch
			{
				LiveSyncNET.DocumentCreator.DeleteDocument(liveSyncDocument.DocumentId);
				liveSyncDocument.Dispose();
				throw;
			}
		}

		/// <summary>
		/// Creates the LiveSync document that Start takes ownership of; false means none was
		/// created and Start must return.
		/// </summary>
		private bool TryOpenLiveSync(Document doc,
			LiveSyncConnectionType connType,
			LiveSyncNET.DocumentType documentType,
			[System.Diagnostics.CodeAnalysis.MaybeNullWhen(false)] out LiveSyncNET.DocumentWriter liveSyncDocument)
		{
			if (connType == LiveSyncConnectionType.LorderoView)
			{
				// Lordero View documents get a fresh GUID name, so creation never collides with an
				// existing name.
				string docName = Guid.NewGuid().ToString();
				liveSyncDocument = DocumentCreator.CreateDocument(docName, documentType, ActAppType.LORDERO_VIEW);
				_lorderoViewManager.NotifyDocumentCreated();
				// A null result returns false here without any message to the user.
				return liveSyncDocument != null;
			}
			else if (connType == LiveSyncConnectionType.LorderoPro)
			{
				// An exception from CreateDocument is swallowed and treated like a null result;
				// both lead to the connection-exists message.
				try
				{
					string docName = GetModelName(doc);
					liveSyncDocument = DocumentCreator.CreateDocument(docName, documentType, ActAppType.LORDERO);
				}
				catch (Exception)
				{
					liveSyncDocument = null;
				}
				if (liveSyncDocument != null)
					return true;

				string filename = System.IO.Path.GetFileName(doc.PathName);
				_revitLiveUi.ShowConnectionExist(filename);
				return false;
			}
			else
			{
				throw new ArgumentOutOfRangeException(nameof(connType), connType, "invalid connection type");
			}
		}

		/// <summary>
		/// For example, C:\p\House.rvt gives House.dae. An unsaved model with an empty PathName
		/// gives just .dae, which is why StartPauseResume requires a saved file for Lordero Pro.
		/// </summary>
		private static string GetModelName(Document doc)
		{
			var docName = Path.GetFileNameWithoutExtension(doc.PathName);
			return docName + ".dae";
		}

		private OptionsLive GetOptions(LiveSyncConnectionType connType)
		{
			var options = new OptionsLive();
			options.LoadFromRegistry(_registryProvider);
			options.ApplyCustomRunProperties(connType);
			return options;
		}

		private View3D? GetViewForExport(UIDocument uiDocument)
		{
			var activeView = uiDocument.ActiveView as View3D;
			if (activeView != null)
				return activeView;

			// Ordering by Name makes the fallback choice repeatable, and templates are skipped
			// because they are not real views.
			return new FilteredElementCollector(uiDocument.Document)
				.OfClass(typeof(View3D))
				.Cast<View3D>()
				.Where(x => x != null && !x.IsTemplate)
				.OrderBy(x => x.Name)
				.FirstOrDefault();
		}

		/// <summary>
		/// Does nothing unless the active link belongs to this document.
		/// </summary>
		public void StopConnection(Document document)
		{
			if (currentLiveDocument != null && Equals(currentLiveDocument.Document, document))
			{
				currentLiveDocument.Stop();
				currentLiveDocument = null;
				_revitLiveUi.Update(DynamicRevitUiState.Default);
			}
		}

		/// <summary>
		/// Stops whichever link exists, regardless of its document.
		/// </summary>
		public void StopAllConnections(bool updateUi = true)
		{
			if (currentLiveDocument != null)
			{
				currentLiveDocument.Stop();
				currentLiveDocument = null;
				if (updateUi)
				{
					_revitLiveUi.Update(DynamicRevitUiState.Default);
				}
			}
		}

		/// <summary>
		/// This handler and the ones below forward only when the event's document is the linked
		/// one, and they log any exception instead of letting it escape.
		/// </summary>
		protected void OnViewActivated(object? sender, ViewActivatedEventArgs e)
		{
			try
			{
				if (currentLiveDocument != null && Equals(currentLiveDocument.Document, e.CurrentActiveView.Document))
				{
					currentLiveDocument.OnViewActivated(sender, e);
					_revitLiveUi.Update(currentLiveDocument.GetUiState());
				}
			}
			catch (Exception ex)
			{
				_logger.LogError(ex, $"EventHandler {nameof(OnViewActivated)} failed");
			}
		}

		protected void OnIdling(object? sender, IdlingEventArgs e)
		{
			try
			{
				if (currentLiveDocument is null)
					return;
				
				// A close request from the link is carried out here at idle time through
				// StopAllConnections, which also resets the UI.
				if (currentLiveDocument.IsCloseRequested)
				{
					StopAllConnections();
					return;
				}
				
				// Idling events are forwarded without a document check and without a UI update.
				currentLiveDocument.OnIdling(sender, e);
			}
			catch (Exception ex)
			{
				_logger.LogError(ex, $"EventHandler {nameof(OnIdling)} failed");
			}
		}

		protected void OnDocumentChanged(object? sender, DocumentChangedEventArgs e)
		{
			try
			{
				var d = e.GetDocument();
				if (currentLiveDocument != null && Equals(currentLiveDocument.Document, d))
				{
					currentLiveDocument.OnDocumentChanged(sender, e);
					_revitLiveUi.Update(currentLiveDocument.GetUiState());
				}
			}
			catch (Exception ex)
			{
				_logger.LogError(ex, $"EventHandler {nameof(OnDocumentChanged)} failed");
			}
		}

		protected void OnDocumentClosing(object? sender, DocumentClosingEventArgs e)
		{
			try
			{
				// Every document close reaches StopConnection, which ignores any document other
				// than the linked one.
				StopConnection(e.Document);
			}
			catch (Exception ex)
			{
				_logger.LogError(ex, $"EventHandler {nameof(OnDocumentClosing)} failed");
			}
		}

		protected void OnDocumentSavedAs(object? sender, DocumentSavedAsEventArgs e)
		{
			try
			{
				// Any status other than Succeeded leaves the link unchanged.
				if (e.Status != RevitAPIEventStatus.Succeeded)
					return;

				if (currentLiveDocument != null && Equals(currentLiveDocument.Document, e.Document) && currentLiveDocument.ConnectionType == LiveSyncConnectionType.LorderoPro)
				{
					// For example, saving House.rvt as House2.rvt gives House2.dae, which differs
					// from House.dae and stops the link, while saving to another folder under the
					// same file name keeps it.
					var newName = GetModelName(e.Document);
					// Only a change of file name stops the link, because the Lordero Pro document
					// is named after the file; Lordero View links are never stopped here.
					if (currentLiveDocument.Name != newName)
					{
						StopConnection(e.Document);
					}
				}
			}
			catch (Exception ex)
			{
				_logger.LogError(ex, $"EventHandler {nameof(OnDocumentSavedAs)} failed");
			}
		}

		/// <summary>
		/// Also handles DocumentSynchronizedWithCentral, whose event args share this type; an
		/// unsuccessful status is ignored.
		/// </summary>
		private void OnDocumentReloadedLatest(object? sender, RevitAPIPostDocEventArgs e)
		{
			try
			{
				if (e.Status != RevitAPIEventStatus.Succeeded)
					return;

				var d = e.Document;
				if (currentLiveDocument != null && Equals(currentLiveDocument.Document, d))
				{
					currentLiveDocument.OnReloadedLatest();
					_revitLiveUi.Update(currentLiveDocument.GetUiState());
				}
			}
			catch (Exception ex)
			{
				_logger.LogError(ex, $"EventHandler {nameof(OnDocumentReloadedLatest)} failed");
			}
		}

		/// <summary>
		/// Returns false when a line of the hosts file in the system drivers\etc folder contains
		/// any of the three listed substrings, ignoring case. A missing file or any read error
		/// gives true.
		/// </summary>
		private bool CheckHosts()
		{
			try
			{
				var file = _fileProvider.GetFileInfo(Path.Combine(Environment.SystemDirectory, "drivers", "etc", "hosts"));
				if (!file.Exists)
					return true;

				var lines = file.ReadAllLines();
				foreach (var line in lines)
				{
					if (line.Contains("lordero.", System.StringComparison.OrdinalIgnoreCase) ||
						line.Contains("lumiontech.", System.StringComparison.OrdinalIgnoreCase) ||
						line.Contains("lordero3d.", System.StringComparison.OrdinalIgnoreCase))
					{
						return false;
					}
				}
			}
			catch (Exception)
			{
				// ignore
			}
			return true;
		}

		/// <summary>
		/// Chooses the document type and may start Lordero itself; false with the default type
		/// means the user must act first, and a message has already been shown.
		/// </summary>
		private bool CheckLorderoVersion(out LiveSyncNET.DocumentType documentType)
		{
			var lorderoNewestActive = _actApp.GetNewestActiveLordero();

			// Prefers an already running Lordero that meets the minimum; its version alone chooses
			// the document type.
			if (lorderoNewestActive.Version >= MinimumRequiredLorderoProVersion)
			{
				documentType = lorderoNewestActive.Version >= MinimumLorderoProVersionSupportingLiveSync
					? DocumentType.DOCUMENT_TYPE_ENHANCED
					: DocumentType.DOCUMENT_TYPE_LEGACY;
				return true;
			}

			// No running instance meets the minimum, so the newest installed one is checked next.
			var lorderoNewestInstalled = _actApp.GetNewestInstalledLordero();
			// A version that is too old, an empty executable path or a path missing on disk all
			// lead to the newer-version prompt. A true answer from it opens the UrlLorderoWww
			// address.
			if (lorderoNewestInstalled.Version < MinimumRequiredLorderoProVersion || string.IsNullOrEmpty(lorderoNewestInstalled.Executable) || !_fileProvider.GetFileInfo(lorderoNewestInstalled.Executable).Exists)
			{
				bool redirect = _revitLiveUi.ShowLorderoNeedNewerVersion();
				if (redirect)
				{
					_processProvider.OpenUrl(_endPoints.UrlLorderoWww);
				}
				documentType = default;
				return false;
			}

			// A nonzero window handle means an older Lordero is running; it must be closed before
			// the newer one can be started.
			if (lorderoNewestActive.Hwnd != 0)
			{
				_revitLiveUi.ShowLorderoRestart();
				documentType = default;
				return false;
			}

			// If the user declines starting Lordero, the method returns false without launching
			// it.
			if (!_revitLiveUi.ShowLorderoStart())
			{
				documentType = default;
				return false;
			}

			var executable = lorderoNewestInstalled.Executable;
			// The started version picks the document type; for example, 25.x gives legacy and 26.0
			// or later gives enhanced.
			_processProvider.Start(executable, "/ref:[LiveSync] /ss:[0]");
			documentType = lorderoNewestInstalled.Version >= MinimumLorderoProVersionSupportingLiveSync
				? DocumentType.DOCUMENT_TYPE_ENHANCED
				: DocumentType.DOCUMENT_TYPE_LEGACY;
			return true;
		}
	}
}
