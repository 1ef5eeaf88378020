/*
 * Gathers the state and settings enums of a live link, an app register filtered to Lordero
 * entries, the starter for the viewer app, and the UI contract with its state record. NativeActApp
 * and LorderoViewManager both pick the newest entry by version through the same helper.
 * RevitLiveDocument builds DynamicRevitUiState from its connection type and paused flag.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using ElraLor.Abstractions.Processes;
using ElraLor.LiveSync.Revit.LiveSync;
using LiveSyncNET;

namespace ElraLor.LiveSync.Revit.LiveSync
{
	/// <summary>
	/// RevitLiveDocument.GetUiState maps a LorderoView connection to the two View states, and any
	/// other connection to Play or Pause.
	/// </summary>
	public enum LiveSyncState { Stop, Play, Pause, PlayLorderoView, PauseLorderoView }

	/// <summary>Where the live document's origin lies in the model.</summary>
	public enum DocumentCoordinateSystem { BasePoint, SurveyPoint, Origin, OriginWithNorthAngle }

	public interface IActApp
	{
		bool RegisterApp(ActAppType type, ActAppVariant variant, ActAppRole role, Version version);
		ActAppInfo GetNewestActiveLordero();
		ActAppInfo GetNewestInstalledLordero();
	}

	/// <summary>
	/// The LiveSync layer's register of apps. With no Lordero found, the answer is an empty info
	/// whose version is 0.0.
	/// </summary>
	public class NativeActApp : IActApp
	{
		public bool RegisterApp(ActAppType type, ActAppVariant variant, ActAppRole role, Version version) =>
			ActApp.RegisterApp(type, variant, role, version);

		public ActAppInfo GetNewestActiveLordero() => Newest(ActApp.GetActiveApps(IsLordero));

		public ActAppInfo GetNewestInstalledLordero() => Newest(ActApp.GetInstalledApps(IsLordero));

		/// <summary>
		/// Takes its argument by ref to match the register's predicate delegate. It keeps only
		/// Lordero entries.
		/// </summary>
		private static bool IsLordero(ref ActAppInfo info) => info.Type == ActAppType.LORDERO;

		/// <summary>
		/// Sorts by descending version. An empty list gives a new, empty info rather than null.
		/// </summary>
		internal static ActAppInfo Newest(List<ActAppInfo> apps) => apps.OrderByDescending(x => x.Version).FirstOrDefault() ?? new ActAppInfo();
	}

	/// <summary>
	/// Starts the Lordero View app when none runs and tells it of new documents.
	/// </summary>
	public class LorderoViewManager
	{
		private readonly IProcessProvider processProvider;

		public LorderoViewManager(IProcessProvider processProvider)
		{
			this.processProvider = processProvider;
		}

		public bool Open()
		{
			// If a viewer is already active, nothing is started. Otherwise the newest installed
			// viewer is picked, and an empty executable path means none is installed.
			if (ActApp.GetActiveApps(IsView).Count > 0)
				return true;
			var installed = NativeActApp.Newest(ActApp.GetInstalledApps(IsView));
			if (string.IsNullOrEmpty(installed.Executable))
				return false;
			// Starts the viewer with no arguments. Open returns true once the start call has been
			// made.
			processProvider.Start(installed.Executable, "");
			return true;
		}

		/// <summary>
		/// Tells every app about a new document, with 0 as the data value.
		/// </summary>
		public void NotifyDocumentCreated() => ActApp.BroadcastAppNotify(Notification.DocumentCreated, 0);

		private static bool IsView(ref ActAppInfo info) => info.Type == ActAppType.LORDERO_VIEW;
	}
}

namespace ElraLor.LiveSync.Revit
{
	public record DynamicRevitUiState
	{
		/// <summary>
		/// Shared starting state: stopped, with camera sync both unavailable and off.
		/// </summary>
		public static readonly DynamicRevitUiState Default = new();
		public LiveSyncState State { get; init; } = LiveSyncState.Stop;
		public bool CameraSyncAvailable { get; init; }
		public bool CameraSyncEnabled { get; init; }
	}

	public interface ISpinnerWindow : IDisposable
	{
		void SetMessage(string message);
	}

	public interface IRevitLiveUi
	{
		void OnShutdown(UIControlledApplication revitApp);
		void Update(DynamicRevitUiState state);
		void ShowConnectionExist(string fileName);
		void ShowSaveFirst();
		void ShowSelectView();
		void ShowSelectViewExport();
		void ShowHosts();
		bool ShowLorderoNeedNewerVersion();
		bool ShowLorderoStart();
		void ShowLorderoRestart();
		void ShowViewStartFailed();
		void ShowInitialExportFailed(Document doc, Exception ex);
		OptionsExporter ShowOptionsExporter(bool advanced, string fileName, string lastDir);
		ISpinnerWindow ShowSpinnerWindow();
	}
}
