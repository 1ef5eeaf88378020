/*
 * Builds and drives the Revit ribbon tab for the add-in. The constructor records the current UI
 * theme and creates three panels of push buttons, each routed through CommandBase<THandler>. It
 * then hides button text and lays buttons out horizontally through the underlying AdWindows
 * ribbon. Callers push a DynamicRevitUiState through Update, which refreshes the enabling,
 * captions, icons and tooltips of the state-dependent buttons; a theme change seen in CheckTheme
 * repaints those plus the fixed-icon buttons. Icons come from resource bitmaps chosen per theme,
 * rich tooltips are reached by reflection, and the remaining public methods show message boxes,
 * the exporter dialog and a spinner window.
 */
using System;
using System.Diagnostics;
using System.Numerics;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using ElraLor.Abstractions.Registry;
using ElraLor.LiveSync.Revit.Commands;
using ElraLor.LiveSync.Revit.Dialogs;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
using Autodesk.Windows;
using LiveSyncNET;
using ElraLor.LiveSync.Revit.Properties;
using Windows.Win32;
using Windows.Win32.Graphics.Gdi;
using Point = System.Drawing.Point;
using Rectangle = System.Drawing.Rectangle;
using RibbonPanel = Autodesk.Revit.UI.RibbonPanel;
using RibbonItem = Autodesk.Revit.UI.RibbonItem;
using RibbonButton = Autodesk.Revit.UI.RibbonButton;

namespace ElraLor.LiveSync.Revit;

public class RevitLiveUi : IRevitLiveUi
{
	/// <summary>
	/// Keys for the icon lookups; every value except None maps to a light bitmap in
	/// GetIconForLightMode, while only some map to dark variants or small icons.
	/// </summary>
	private enum IconType
	{
		None,
		StopLiveSync,
		StopView,
		PlayLiveSync,
		PlayView,
		Pause,
		Settings,
		StatusActive,
		StatusPaused,
		StatusInactive,
		CameraSync,
		CameraIdle,
		CameraStop,
		AboutLiveSync,
		AboutView,
		Export
	}

	/// <summary>
	/// Adapts SpinnerWindow to ISpinnerWindow so callers of ShowSpinnerWindow can change the
	/// message and dispose the window without seeing the concrete type.
	/// </summary>
	private class SpinnerWindowImpl : ISpinnerWindow, IDisposable
	{
		private readonly SpinnerWindow window;

		public SpinnerWindowImpl(SpinnerWindow window)
		{
			this.window = window;
		}

		public void Dispose()
		{
			window.Dispose();
		}

		public void SetMessage(string message)
		{
			window.Message = message;
		}
	}

	private readonly IRegistryProvider registryProvider;
	private readonly LorderoVersionInformation lorderoVersion;
	private readonly EndPoints endPoints;
	private readonly RevitMainWindow revitMainWindow;

	/// <summary>
	/// Buttons whose enabled flag, caption, icon or tooltip change after creation; the constructor
	/// assigns all of them before the first UpdateDynamicButtons call, which touches every one.
	/// </summary>
	private readonly PushButton buttonStart;
	private readonly PushButton buttonStartLive;
	private readonly PushButton buttonStop;
	private readonly PushButton buttonStopLive;
	private readonly PushButton buttonSettings;
	private readonly PushButton buttonCameraSync;
	private readonly PushButton buttonStatus;
	private readonly PushButton buttonExport;

	/// <summary>
	/// Theme the icons were last drawn for; GetIconFor reads it to pick bitmaps and CheckTheme
	/// compares against it to detect a change.
	/// </summary>
	private UITheme currentTheme;
	/// <summary>
	/// Last state passed to Update; it starts at DynamicRevitUiState.Default so the constructor's
	/// first refresh has a state to draw.
	/// </summary>
	private DynamicRevitUiState state = DynamicRevitUiState.Default;

	public RevitLiveUi(UIControlledApplication revitApp, IRegistryProvider registryProvider, LorderoVersionInformation lorderoVersion, EndPoints endPoints, RevitMainWindow revitMainWindow)
	{
		this.registryProvider = registryProvider;
		this.lorderoVersion = lorderoVersion;
		this.endPoints = endPoints;
		this.revitMainWindow = revitMainWindow;

		// Must run before any button is added, because ButtonSetImage chooses bitmaps through
		// currentTheme, which ApplyTheme sets.
		ApplyTheme(revitApp);

		revitApp.CreateRibbonTab("Lordero®");

		var panelMain = revitApp.CreateRibbonPanel("Lordero®", "LiveSync");

		AddButtonAboutLiveSync(panelMain);
		AddSeparator(panelMain);
		// Start, camera sync and status get no icon or tooltip here; UpdateDynamicButtons supplies
		// them from the initial state.
		buttonStart = AddButtonLiveSyncStart(panelMain);
		buttonStop = AddButtonLiveSyncStop(panelMain);
		buttonCameraSync = AddButtonCameraSync(panelMain);
		buttonStatus = AddButtonStatus(panelMain);
		buttonSettings = AddButtonSettings(panelMain);

		var panelView = revitApp.CreateRibbonPanel("Lordero®", "Lordero View");

		AddButtonAboutLorderoView(panelView);
		AddSeparator(panelView);
		buttonStartLive = AddButtonLorderoViewStart(panelView);
		buttonStopLive = AddButtonLorderoViewStop(panelView);

		var panelExport = revitApp.CreateRibbonPanel("Lordero®", "Export");
		buttonExport = AddButtonExport(panelExport);

		// Needs every button field assigned first, since the state setters and UpdateCameraButton
		// use all of them.
		UpdateDynamicButtons();

		// The tab is looked up in the AdWindows ribbon only after all panels exist, so every item
		// created above gets its text hidden and, for buttons, a horizontal orientation.
		var ribbon = ComponentManager.Ribbon;
		var tabs = ribbon.FindTab("Lordero®");

		foreach (var ribbonPanel in tabs.Panels)
		{
			foreach (var item in ribbonPanel.Source.Items)
			{
				item.ShowText = false;

				if (item is Autodesk.Windows.RibbonButton ribbonButton)
					ribbonButton.Orientation = System.Windows.Controls.Orientation.Horizontal;
			}
		}
	}

	public void OnShutdown(UIControlledApplication revitApp)
	{
		// Removes the same handler ApplyTheme registered, so CheckTheme stops running after
		// shutdown.
		RevitPolyfills.remove_ThemeChanged(revitApp, CheckTheme);
	}

	/// <summary>
	/// The Conditional attribute removes every call to this method from builds without the DEBUG
	/// symbol.
	/// </summary>
	[Conditional("DEBUG")]
	private void AddDebugPanel(UIControlledApplication revitApp)
	{
		var panelDebug = revitApp.CreateRibbonPanel("Lordero®", "Debug");

		AddButton<CommandGenerateAssetPropertyNameConstants>(panelDebug, "AssetPropertyNames", "Generate AssetPropertyNameConstants.cs", IconType.Export);
	}

	private PushButton AddButton<THandler>(RibbonPanel panel, string name, string text, IconType iconType = IconType.None, string tooltipTitle = null, string tooltipContent = null,
		string tooltipContentExtra = null)
		where THandler : IExternalCommandHandler
	{
		// Every button points at the closed generic CommandBase<THandler> in the assembly holding
		// CommandBase<>; Revit creates the command from that file path and full type name, so
		// THandler alone selects the behavior, and CommandAvailabilityAll governs when the button
		// is available.
		var commandType = typeof(CommandBase<>);
		var commandAssembly = commandType.Assembly.Location;
		var commandClassName = typeof(CommandBase<THandler>).FullName;

		var button = (PushButton)
			panel.AddItem(
				new PushButtonData(
						name,
						text,
						commandAssembly,
						commandClassName
					)
					{ AvailabilityClassName = typeof(CommandAvailabilityAll).FullName }
			);

		ButtonSetImage(button, iconType);

		// Buttons created without a title have no tooltip until a state update sets one.
		if (!string.IsNullOrEmpty(tooltipTitle))
			ButtonSetToolTip(button, tooltipTitle, tooltipContent, tooltipContentExtra);

		return button;
	}

	private void AddButtonAboutLiveSync(RibbonPanel panel)
	{
		AddButton<CommandAbout>(panel, "About", "LiveSync", IconType.AboutLiveSync,
			$"About Lordero LiveSync for Autodesk® Revit® v{lorderoVersion.AssemblyBuildVersion}",
			Resources.TTContentAbout,
			Resources.TTContentAboutEx);
	}

	private void AddButtonAboutLorderoView(RibbonPanel panel)
	{
		AddButton<CommandAboutLorderoView>(panel, "AboutView", "Lordero View", IconType.AboutView,
			$"About Lordero View for Autodesk® Revit® v{lorderoVersion.AssemblyBuildVersion}",
			Resources.TTContentAboutLorderoView,
			Resources.TTContentAboutLorderoViewEx);
	}

	private PushButton AddButtonLiveSyncStart(RibbonPanel panel)
	{
		return AddButton<CommandStart>(panel, "Start", "Start");
	}

	private PushButton AddButtonLorderoViewStart(RibbonPanel panel)
	{
		return AddButton<CommandStartLorderoView>(panel, "Start", "Start");
	}

	private PushButton AddButtonLiveSyncStop(RibbonPanel panel)
	{
		return AddButton<CommandStop>(panel, "Stop", "Stop", IconType.StopLiveSync, "Stop LiveSync", Resources.TTContentStop, Resources.TTContentStopEx);
	}

	private PushButton AddButtonLorderoViewStop(RibbonPanel panel)
	{
		// Reuses CommandStop, the same handler as the LiveSync stop button; only the name, icon
		// and tooltip differ.
		return AddButton<CommandStop>(panel, "StopView", "Stop", IconType.StopView, "Stop Lordero View", Resources.TTContentStopLorderoView, Resources.TTContentStopEx);
	}


	private PushButton AddButtonCameraSync(RibbonPanel panel)
	{
		return AddButton<CommandCameraSync>(panel, "Camera Sync", "Camera Sync");
	}

	private PushButton AddButtonStatus(RibbonPanel panel)
	{
		// CommandEmpty backs the status button, which acts as an indicator whose icon and tooltip
		// follow the state.
		return AddButton<CommandEmpty>(panel, "Status", "Status");
	}

	private PushButton AddButtonSettings(RibbonPanel panel)
	{
		return AddButton<CommandSettings>(panel, "Settings", "Settings", IconType.Settings, "LiveSync Settings", Resources.TTContentSettings, Resources.TTContentSettingsEx);
	}

	private PushButton AddButtonExport(RibbonPanel panel)
	{
		return AddButton<CommandExport>(panel, "Export", "Save File", IconType.Export, "Export as COLLADA file", Resources.TTContentExport, Resources.TTContentExportEx);
	}

	private void ButtonSetImage(RibbonButton button, IconType iconType)
	{
		// A null bitmap, as for IconType.None, leaves the button's existing LargeImage unchanged.
		var largeIconBitmap = GetIconFor(iconType);
		if (largeIconBitmap != null)
		{
			// GetHbitmap creates a new GDI bitmap on each call; the image copies its pixels, so
			// the bitmap is deleted right after and an icon refresh keeps no GDI handle.
			var largeIconHandle = largeIconBitmap.GetHbitmap();
			button.LargeImage = Imaging.CreateBitmapSourceFromHBitmap(
				largeIconHandle,
				IntPtr.Zero,
				System.Windows.Int32Rect.Empty,
				BitmapSizeOptions.FromEmptyOptions());
			PInvoke.DeleteObject(new HGDIOBJ(largeIconHandle));
		}

		// Only the two About types have small icons; for the others Image keeps its current value.
		var smallIconBitmap = GetSmallIconFor(iconType);
		if (smallIconBitmap != null)
		{
			var smallIconHandle = smallIconBitmap.GetHbitmap();
			button.Image = Imaging.CreateBitmapSourceFromHBitmap(
				smallIconHandle,
				IntPtr.Zero,
				System.Windows.Int32Rect.Empty,
				BitmapSizeOptions.FromEmptyOptions());
			PInvoke.DeleteObject(new HGDIOBJ(smallIconHandle));
		}
	}

	private void ButtonSetToolTip(RibbonItem item, string title, string content, string contentEx)
	{
		// The rich RibbonToolTip needs the AdWindows item behind the Revit wrapper; when it cannot
		// be reached, only the title is set as a plain tooltip.
		var ribbonItem = ConvertRibbonItem(item);
		if (ribbonItem != null)
		{
			ribbonItem.ToolTip = new RibbonToolTip
			{
				Title = title,
				Content = content == "" ? null : content,
				ExpandedContent = contentEx == "" ? null : contentEx
			};
		}
		else
		{
			item.ToolTip = title;
		}

		// Set on both paths, so the contextual help of every button given a tooltip opens the
		// plugin support URL.
		item.SetContextualHelp(new ContextualHelp(ContextualHelpType.Url, endPoints.UrlPluginSupport));
	}

	private static Autodesk.Windows.RibbonItem ConvertRibbonItem(RibbonItem item)
	{
		try
		{
			// Calls the non-public getRibbonItem method by reflection; a missing method, a
			// throwing call or a result of another type all yield null, which sends the caller to
			// the plain tooltip.
			var internalHandle = item.GetType().GetMethod("getRibbonItem", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
			return internalHandle?.Invoke(item, null) as Autodesk.Windows.RibbonItem;
		}
		catch (Exception)
		{
			return default;
		}
	}

	private static void AddSeparator(RibbonPanel panel)
	{
		panel.AddSeparator();
	}

	private void ApplyTheme(UIControlledApplication revitApp)
	{
		// The theme is recorded before subscribing, so CheckTheme only repaints after a real
		// difference.
		currentTheme = UIThemeManager.CurrentTheme;
		RevitPolyfills.add_ThemeChanged(revitApp, CheckTheme);
	}

	/// <summary>
	/// Runs whenever the polyfill raises it and repaints only when the theme differs from
	/// currentTheme; for example, a switch from Light to Dark repaints once, and later calls find
	/// no difference and do nothing.
	/// </summary>
	private void CheckTheme(object sender, IdlingEventArgs args)
	{
		var theme = UIThemeManager.CurrentTheme;
		if (theme != currentTheme)
		{
			currentTheme = theme;
			// Dynamic buttons are redrawn from the stored state; UpdateStaticButtons covers the
			// icons that do not depend on state.
			UpdateDynamicButtons();
			UpdateStaticButtons();
		}
	}

	public void ShowConnectionExist(string fileName)
	{
		var header = "Cannot start the LiveSync connection." + "\n\n";
		var description = "File \"" + fileName + "\" is being used by another instance of Revit." + "\n\n";
		var footer = "Save the file with a different name or stop other connections.";

		var text = header + description + footer;

		System.Windows.Forms.MessageBox.Show(text, "Lordero LiveSync - File already open", System.Windows.Forms.MessageBoxButtons.OK,
			System.Windows.Forms.MessageBoxIcon.Hand
		);
	}

	public void ShowSaveFirst()
	{
		var text = "Please save your project before starting Lordero LiveSync.";

		System.Windows.Forms.MessageBox.Show(text, "Lordero LiveSync - Save project first", System.Windows.Forms.MessageBoxButtons.OK,
			System.Windows.Forms.MessageBoxIcon.Information
		);
	}

	public void ShowSelectView()
	{
		var text = "Please select a 3D view before starting Lordero LiveSync.";

		System.Windows.Forms.MessageBox.Show(text, "Lordero LiveSync - Select 3D view", System.Windows.Forms.MessageBoxButtons.OK,
			System.Windows.Forms.MessageBoxIcon.Information
		);
	}

	public void ShowSelectViewExport()
	{
		var text = "Please select a 3D view to export.";

		System.Windows.Forms.MessageBox.Show(text, "Lordero LiveSync - Select 3D view", System.Windows.Forms.MessageBoxButtons.OK,
			System.Windows.Forms.MessageBoxIcon.Information
		);
	}

	public void ShowHosts()
	{
		var header = "LiveSync will not work on your computer." + "\n";

		System.Windows.Forms.MessageBox.Show(header, "Lordero LiveSync - Host file hacked", System.Windows.Forms.MessageBoxButtons.OK,
			System.Windows.Forms.MessageBoxIcon.Hand
		);
	}

	public bool ShowLorderoNeedNewerVersion()
	{
		// Returns true only when Yes is chosen.
		const string text = "You need to have Lordero 2023.0 or newer to start LiveSync.\nAre you interested in learning more about the current version of Lordero?";

		var dialogResult = System.Windows.Forms.MessageBox.Show(text, "Lordero LiveSync - Newer Lordero version required", System.Windows.Forms.MessageBoxButtons.YesNo,
			System.Windows.Forms.MessageBoxIcon.Question
		);

		return dialogResult == System.Windows.Forms.DialogResult.Yes;
	}

	public bool ShowLorderoStart()
	{
		const string text = "Lordero 2023.0 or newer is not running.\nWould you like to start Lordero now?";
		var dialogResult = System.Windows.Forms.MessageBox.Show(text, "Lordero LiveSync - Lordero is not running", System.Windows.Forms.MessageBoxButtons.OKCancel, System.Windows.Forms.MessageBoxIcon.Question);

		// True only for OK; Cancel or closing the box gives false.
		return dialogResult == System.Windows.Forms.DialogResult.OK;
	}

	public void ShowLorderoRestart()
	{
		const string text = "Lordero 2023.0 or newer is not running.\nPlease close your current version and start Lordero 2023.0 or newer.";

		System.Windows.Forms.MessageBox.Show(text, "Lordero LiveSync - Lordero is not running", System.Windows.Forms.MessageBoxButtons.OK,
			System.Windows.Forms.MessageBoxIcon.Information
		);
	}

	public void ShowViewStartFailed()
	{
		const string text = "Lordero View was not started successfully";

		System.Windows.Forms.MessageBox.Show(text, null, System.Windows.Forms.MessageBoxButtons.OK);
	}

	public void ShowInitialExportFailed(Autodesk.Revit.DB.Document doc, Exception ex)
	{
		// Puts the document title and the exception message on separate lines.
		var text = $"Error initializing document \"{doc.Title}\"" + "\r\n" + $"Description: {ex.Message}";

		System.Windows.Forms.MessageBox.Show(text, "Lordero LiveSync®", System.Windows.Forms.MessageBoxButtons.OK,
			System.Windows.Forms.MessageBoxIcon.Exclamation
		);
	}

	public void Update(DynamicRevitUiState state)
	{
		// Stored before refreshing because UpdateCameraButton and every state setter read
		// this.state.
		this.state = state;
		UpdateDynamicButtons();
	}

	public OptionsExporter ShowOptionsExporter(bool advanced, string fileName, string lastDir)
	{
		// advanced selects DialogExporterEx over DialogExporter; both receive the registry
		// provider, and the method returns whatever InitializeAndShow yields.
		if (advanced)
		{
			var dialog = new DialogExporterEx(registryProvider);
			return dialog.InitializeAndShow(fileName, lastDir);
		}
		else
		{
			var dialog = new DialogExporter(registryProvider);
			return dialog.InitializeAndShow(fileName, lastDir);
		}
	}

	public ISpinnerWindow ShowSpinnerWindow()
	{
		// The main window handle passes through long to UInt64, the owner type SpinnerWindow
		// takes; the window is shown before wrapping, and the caller owns the wrapper and must
		// Dispose it to dispose the window.
		var window = new SpinnerWindow((UInt64)(long)revitMainWindow.MainWindowHandle);
		window.Show();
		return new SpinnerWindowImpl(window);
	}

	/// <summary>
	/// Repaints buttons whose icon is fixed but has a dark variant; the About icons fall back to
	/// light bitmaps in both themes and small icons ignore the theme, so those buttons need no
	/// repaint.
	/// </summary>
	private void UpdateStaticButtons()
	{
		ButtonSetImage(buttonStop, IconType.StopLiveSync);
		ButtonSetImage(buttonStopLive, IconType.StopView);
		ButtonSetImage(buttonSettings, IconType.Settings);
		ButtonSetImage(buttonExport, IconType.Export);
	}

	private void UpdateCameraButton()
	{
		// Camera sync is enabled only while a play state runs and the state reports sync as
		// available.
		var isActive = state.State is LiveSync.LiveSyncState.Play or LiveSync.LiveSyncState.PlayLorderoView;
		buttonCameraSync.SetEnabled(isActive && state.CameraSyncAvailable);

		if (state.CameraSyncAvailable)
		{
			// Reads Enabled as just set, so a paused or stopped session shows the start icon even
			// with sync switched on; for example, Pause with CameraSyncEnabled true gives Enabled
			// false, hence the CameraSync icon and start tooltip.
			if (state.CameraSyncEnabled && buttonCameraSync.Enabled)
			{
				ButtonSetImage(buttonCameraSync, IconType.CameraStop);
				ButtonSetToolTip(buttonCameraSync, "Stop camera synchronization", Resources.TTContentCameraStop, Resources.TTContentCameraStopEx);
			}
			else
			{
				ButtonSetImage(buttonCameraSync, IconType.CameraSync);
				ButtonSetToolTip(buttonCameraSync, "Start camera synchronization", Resources.TTContentCameraStart, Resources.TTContentCameraStartEx);
			}
		}
		else
		{
			// Unavailable sync always shows the idle icon; the tooltip explains the
			// non-perspective limit only during play and otherwise offers the start text.
			ButtonSetImage(buttonCameraSync, IconType.CameraIdle);

			if (state.State is LiveSync.LiveSyncState.Play or LiveSync.LiveSyncState.PlayLorderoView)
				ButtonSetToolTip(buttonCameraSync, "Camera cannot be synchronized in a non-perspective view", Resources.TTContentCameraIddle, Resources.TTContentCameraIddleEx);
			else
				ButtonSetToolTip(buttonCameraSync, "Start camera synchronization", Resources.TTContentCameraStart, Resources.TTContentCameraStartEx);
		}
	}

	private void UpdateDynamicButtons()
	{
		// Runs first because its icon choice reads buttonCameraSync.Enabled; each state setter
		// below sets that flag again, to the same value UpdateCameraButton computed for its state.
		UpdateCameraButton();

		switch (state.State)
		{
			case LiveSync.LiveSyncState.Play:
				SetButtonStatePlay();
				break;
			case LiveSync.LiveSyncState.Pause:
				SetButtonStatePause();
				break;
			case LiveSync.LiveSyncState.PlayLorderoView:
				SetButtonStatePlayLive();
				break;
			case LiveSync.LiveSyncState.PauseLorderoView:
				SetButtonStatePauseLive();
				break;
			case LiveSync.LiveSyncState.Stop:
			// Any state not listed above is drawn as stopped.
			default:
				SetButtonStateStop();
				break;
		}
	}

	/// <summary>
	/// While playing, buttonStart acts as the Pause control, and the second mode's start and stop
	/// buttons as well as Settings are disabled.
	/// </summary>
	private void SetButtonStatePlay()
	{
		buttonStop.SetEnabled(true);
		buttonStopLive.SetEnabled(false);
		buttonSettings.SetEnabled(false);
		buttonStartLive.SetEnabled(false);
		buttonCameraSync.SetEnabled(state.CameraSyncAvailable);

		buttonStart.ItemText = "Pause";
		ButtonSetImage(buttonStart, IconType.Pause);
		ButtonSetToolTip(buttonStart, "Pause LiveSync", Resources.TTContentPause, Resources.TTContentPauseEx);

		ButtonSetImage(buttonStatus, IconType.StatusActive);
		ButtonSetToolTip(buttonStatus, "Status: LiveSync running", Resources.TTContentStatus, Resources.TTContentStatusEx);
	}

	/// <summary>
	/// Same locks as play, but camera sync is off and buttonStart shows Resume with the play icon.
	/// </summary>
	private void SetButtonStatePause()
	{
		buttonStop.SetEnabled(true);
		buttonStopLive.SetEnabled(false);
		buttonSettings.SetEnabled(false);
		buttonStartLive.SetEnabled(false);
		buttonCameraSync.SetEnabled(false);

		buttonStart.ItemText = "Resume";
		ButtonSetImage(buttonStart, IconType.PlayLiveSync);
		ButtonSetToolTip(buttonStart, "Resume LiveSync", Resources.TTContentResume, Resources.TTContentResumeEx);

		ButtonSetImage(buttonStatus, IconType.StatusPaused);
		ButtonSetToolTip(buttonStatus, "Status: LiveSync paused", Resources.TTContentStatus, Resources.TTContentStatusEx);
	}

	/// <summary>
	/// Counterpart of SetButtonStatePlay for the second mode: buttonStartLive becomes the Pause
	/// control and buttonStopLive takes the place of buttonStop.
	/// </summary>
	private void SetButtonStatePlayLive()
	{
		buttonStop.SetEnabled(false);
		buttonStopLive.SetEnabled(true);
		buttonSettings.SetEnabled(false);
		// During Lordero View the LiveSync start button is disabled, and the other way round, so
		// only one mode can run at a time.
		buttonStart.SetEnabled(false);
		buttonCameraSync.SetEnabled(state.CameraSyncAvailable);

		buttonStartLive.ItemText = "Pause";
		ButtonSetImage(buttonStartLive, IconType.Pause);
		ButtonSetToolTip(buttonStartLive, "Pause Lordero View", Resources.TTContentPauseLorderoView, Resources.TTContentPauseEx);

		ButtonSetImage(buttonStatus, IconType.StatusActive);
		ButtonSetToolTip(buttonStatus, "Status: LiveSync Live running", Resources.TTContentStatus, Resources.TTContentStatusEx);
	}

	/// <summary>
	/// Paused counterpart of SetButtonStatePlayLive: camera sync is off and buttonStartLive shows
	/// Resume with the view play icon.
	/// </summary>
	private void SetButtonStatePauseLive()
	{
		buttonStop.SetEnabled(false);
		buttonStopLive.SetEnabled(true);
		buttonSettings.SetEnabled(false);
		buttonStart.SetEnabled(false);
		buttonCameraSync.SetEnabled(false);

		buttonStartLive.ItemText = "Resume";
		ButtonSetImage(buttonStartLive, IconType.PlayView);
		ButtonSetToolTip(buttonStartLive, "Resume Lordero View", Resources.TTContentResumeLorderoView, Resources.TTContentResumeEx);

		ButtonSetImage(buttonStatus, IconType.StatusPaused);
		ButtonSetToolTip(buttonStatus, "Status: LiveSync paused", Resources.TTContentStatus, Resources.TTContentStatusEx);
	}

	/// <summary>
	/// The only state that enables Settings and both start buttons; it also restores their
	/// captions, icons and tooltips after any earlier state.
	/// </summary>
	private void SetButtonStateStop()
	{
		buttonStop.SetEnabled(false);
		buttonStopLive.SetEnabled(false);
		buttonSettings.SetEnabled(true);
		buttonStart.SetEnabled(true);
		buttonStartLive.SetEnabled(true);
		buttonCameraSync.SetEnabled(false);

		buttonStart.ItemText = "Play";
		ButtonSetImage(buttonStart, IconType.PlayLiveSync);
		ButtonSetToolTip(buttonStart, "Start LiveSync", Resources.TTContentStart, Resources.TTContentStartEx);

		buttonStartLive.ItemText = "Play Live";
		ButtonSetImage(buttonStartLive, IconType.PlayView);
		ButtonSetToolTip(buttonStartLive, "Start Lordero View", Resources.TTContentStartLorderoView, Resources.TTContentStartEx);

		ButtonSetImage(buttonStatus, IconType.StatusInactive);
		ButtonSetToolTip(buttonStatus, "Status: LiveSync stopped", Resources.TTContentStatus, Resources.TTContentStatusEx);
	}

	private System.Drawing.Bitmap GetIconFor(IconType iconType)
	{
		// Any theme value other than Light uses the dark set.
		var isDarkMode = currentTheme != UITheme.Light;

		return isDarkMode ? GetIconForDarkMode(iconType) : GetIconForLightMode(iconType);
	}

	private static System.Drawing.Bitmap GetSmallIconFor(IconType iconType)
	{
		// Small icons exist only for the About types; null makes ButtonSetImage leave Image alone.
		return iconType switch
		{
			IconType.AboutLiveSync => Resources.AboutLiveSync_Small,
			IconType.AboutView => Resources.AboutLorderoView_Small,
			_ => null
		};
	}

	private static System.Drawing.Bitmap GetIconForLightMode(IconType iconType)
	{
		// None yields null so ButtonSetImage skips the large image; a value outside the enum
		// throws ArgumentOutOfRangeException.
		return iconType switch
		{
			IconType.None => null,
			IconType.StopLiveSync => Resources.StopLiveSync,
			IconType.StopView => Resources.StopLorderoView,
			IconType.PlayLiveSync => Resources.PlayLiveSync,
			IconType.PlayView => Resources.PlayLorderoView,
			IconType.Pause => Resources.Pause,
			IconType.Settings => Resources.Settings,
			IconType.StatusActive => Resources.StatusActive,
			IconType.StatusPaused => Resources.StatusPaused,
			IconType.StatusInactive => Resources.StatusInactive,
			IconType.CameraSync => Resources.CameraSync,
			IconType.CameraIdle => Resources.CameraIdle,
			IconType.CameraStop => Resources.CameraStop,
			IconType.AboutLiveSync => Resources.AboutLiveSync,
			IconType.AboutView => Resources.AboutLorderoView,
			IconType.Export => Resources.Export,
			_ => throw new ArgumentOutOfRangeException(nameof(iconType), iconType, null)
		};
	}

	private static System.Drawing.Bitmap GetIconForDarkMode(IconType iconType)
	{
		// Types without a dark bitmap, such as the status and About icons or None, fall back to
		// the light lookup, so None still gives null.
		return iconType switch
		{
			IconType.StopLiveSync => Resources.StopLiveSync_DarkMode,
			IconType.StopView => Resources.StopLorderoView_DarkMode,
			IconType.PlayLiveSync => Resources.PlayLiveSync_DarkMode,
			IconType.PlayView => Resources.PlayLorderoView_DarkMode,
			IconType.Pause => Resources.Pause_DarkMode,
			IconType.Settings => Resources.Settings_DarkMode,
			IconType.CameraSync => Resources.CameraSync_DarkMode,
			IconType.CameraIdle => Resources.CameraIdle_DarkMode,
			IconType.CameraStop => Resources.CameraStop_DarkMode,
			IconType.Export => Resources.Export_DarkMode,
			_ => GetIconForLightMode(iconType)
		};
	}
}
