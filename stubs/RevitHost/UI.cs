/*
 * Stand-in for the CAD host's UI API (see README): the controlled application with its ribbon
 * tabs, panels and buttons, external events run when the host idles, external commands run when
 * a button is pressed, and the UI events.
 */
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Events;

namespace Autodesk.Revit.UI.Events
{
	public class IdlingEventArgs : EventArgs { }
	public class ApplicationClosingEventArgs : EventArgs { }
	public class ViewActivatingEventArgs : EventArgs
	{
		public View? CurrentActiveView { get; init; }
		public View? NewActiveView { get; init; }
	}
	public class ViewActivatedEventArgs : EventArgs
	{
		public View? PreviousActiveView { get; init; }
		public View CurrentActiveView { get; init; } = null!;
		public Document Document => CurrentActiveView.Document;
	}
}

namespace Autodesk.Revit.UI
{
	public enum Result { Cancelled = 1, Succeeded = 0, Failed = -1 }

	public interface IExternalApplication
	{
		Result OnStartup(UIControlledApplication application);
		Result OnShutdown(UIControlledApplication application);
	}

	public class ExternalApplicationArray : List<IExternalApplication> { }

	public interface IExternalEventHandler
	{
		void Execute(UIApplication app);
		string GetName();
	}

	public enum ExternalEventRequest { Accepted, Pending, Denied, TimedOut }

	/// <summary>Raised events wait until the host idles; then each handler runs once per raise.</summary>
	public class ExternalEvent
	{
		private static readonly List<ExternalEvent> pending = new();
		private readonly IExternalEventHandler handler;
		private ExternalEvent(IExternalEventHandler handler) { this.handler = handler; }
		public static ExternalEvent Create(IExternalEventHandler handler) => new(handler);

		public ExternalEventRequest Raise()
		{
			lock (pending)
			{
				if (pending.Contains(this)) return ExternalEventRequest.Pending;
				pending.Add(this);
				return ExternalEventRequest.Accepted;
			}
		}

		internal static void RunPending(UIApplication app)
		{
			while (true)
			{
				ExternalEvent next;
				lock (pending)
				{
					if (pending.Count == 0) return;
					next = pending[0];
					pending.RemoveAt(0);
				}
				next.handler.Execute(app);
			}
		}
	}

	public class ElementSet : List<Element> { }
	public class CategorySet : List<Category> { }

	public class ExternalCommandData
	{
		public UIApplication Application { get; init; } = null!;
	}

	public interface IExternalCommand
	{
		Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements);
	}

	public interface IExternalCommandAvailability
	{
		bool IsCommandAvailable(UIApplication applicationData, CategorySet selectedCategories);
	}

	public class AddInId
	{
		private readonly Guid id;
		public AddInId(Guid id) { this.id = id; }
		public Guid GetGUID() => id;
	}

	public enum UITheme { Light, Dark }
	public static class UIThemeManager { public static UITheme CurrentTheme { get; set; } = UITheme.Light; }

	public enum ContextualHelpType { Url, ChmFile, Help }
	public class ContextualHelp
	{
		public ContextualHelp(ContextualHelpType type, string path) { HelpType = type; HelpPath = path; }
		public ContextualHelpType HelpType { get; }
		public string HelpPath { get; }
	}

	public class PushButtonData
	{
		public PushButtonData(string name, string text, string assemblyName, string className) { Name = name; Text = text; AssemblyName = assemblyName; ClassName = className; }
		public string Name { get; }
		public string Text { get; }
		public string AssemblyName { get; }
		public string ClassName { get; }
		public string AvailabilityClassName { get; set; } = "";
	}

	public class RibbonItem
	{
		private readonly Autodesk.Windows.RibbonItem item;
		internal RibbonItem(Autodesk.Windows.RibbonItem item, string name) { this.item = item; Name = name; }
		public string Name { get; }
		public bool Enabled { get; set; } = true;
		public string ItemText { get => item.Text; set => item.Text = value; }
		public string ToolTip { get; set; } = "";
		public ContextualHelp? ContextualHelp { get; private set; }
		public void SetContextualHelp(ContextualHelp help) => ContextualHelp = help;
		private Autodesk.Windows.RibbonItem getRibbonItem() => item;
	}

	public class RibbonButton : RibbonItem
	{
		internal RibbonButton(Autodesk.Windows.RibbonItem item, string name) : base(item, name) { }
		public System.Windows.Media.ImageSource? Image { get; set; }
		public System.Windows.Media.ImageSource? LargeImage { get; set; }
	}

	/// <summary>A button press: the host makes the command class named by the button data and runs it.</summary>
	public class PushButton : RibbonButton
	{
		internal PushButton(PushButtonData data, Autodesk.Windows.RibbonItem item) : base(item, data.Name) { Data = data; }
		public PushButtonData Data { get; }

		public Result Press(UIApplication app)
		{
			if (!Enabled) return Result.Cancelled;
			var assembly = System.Reflection.Assembly.LoadFrom(Data.AssemblyName);
			if (Data.AvailabilityClassName != "" && !((IExternalCommandAvailability)assembly.CreateInstance(Data.AvailabilityClassName)!).IsCommandAvailable(app, new CategorySet()))
				return Result.Cancelled;
			var command = (IExternalCommand)assembly.CreateInstance(Data.ClassName)!;
			string message = "";
			// The message and element set filled in by the command are dropped, whereas the host
			// shows the message when the command fails. The availability check above is likewise
			// given an empty category set rather than the categories of the selection.
			return command.Execute(new ExternalCommandData { Application = app }, ref message, new ElementSet());
		}
	}

	public class RibbonPanel
	{
		private readonly Autodesk.Windows.RibbonPanel source;
		internal RibbonPanel(string name, Autodesk.Windows.RibbonPanel source) { Name = name; this.source = source; }
		public string Name { get; }
		public List<RibbonItem> Items { get; } = new();

		public RibbonItem AddItem(PushButtonData data)
		{
			var native = new Autodesk.Windows.RibbonButton { Id = data.Name, Text = data.Text };
			source.Source.Items.Add(native);
			var button = new PushButton(data, native);
			Items.Add(button);
			return button;
		}

		/// <summary>
		/// This adds nothing, unlike the host, which puts a separator between the panel's items.
		/// </summary>
		public void AddSeparator() { }
	}

	public class UIControlledApplication
	{
		private readonly global::Windows.Win32.Foundation.HWND statusBar;

		/// <summary>Opens the main window with its status bar.</summary>
		public UIControlledApplication(ControlledApplication application)
		{
			ControlledApplication = application;
			var mainWindow = global::Windows.Win32.PInvoke.CreateWindowEx("Revit", "Revit", default);
			MainWindowHandle = mainWindow.Value;
			statusBar = global::Windows.Win32.PInvoke.CreateWindowEx("msctls_statusbar32", "", mainWindow);
		}

		public ControlledApplication ControlledApplication { get; }
		public nint MainWindowHandle { get; }
		/// <summary>What the main window's status bar shows.</summary>
		public string StatusText => global::Windows.Win32.PInvoke.GetWindowText(statusBar);
		public AddInId? ActiveAddInId { get; set; }
		public Dictionary<string, List<RibbonPanel>> Tabs { get; } = new();

		public event EventHandler<IdlingEventArgs>? Idling;
		public event EventHandler<ViewActivatedEventArgs>? ViewActivated;
		public event EventHandler<ViewActivatingEventArgs>? ViewActivating;
		public event EventHandler<ApplicationClosingEventArgs>? ApplicationClosing;

		public void CreateRibbonTab(string tabName)
		{
			Tabs.Add(tabName, new List<RibbonPanel>());
			Autodesk.Windows.ComponentManager.Ribbon.Tabs.Add(new Autodesk.Windows.RibbonTab { Id = tabName });
		}

		public RibbonPanel CreateRibbonPanel(string tabName, string panelName)
		{
			var source = new Autodesk.Windows.RibbonPanel();
			Autodesk.Windows.ComponentManager.Ribbon.FindTab(tabName).Panels.Add(source);
			var panel = new RibbonPanel(panelName, source);
			Tabs[tabName].Add(panel);
			return panel;
		}

		/// <summary>Runs the raised external events, then the idling handlers.</summary>
		public void Idle(UIApplication app)
		{
			ExternalEvent.RunPending(app);
			Idling?.Invoke(this, new IdlingEventArgs());
		}

		internal void OnViewActivated(ViewActivatedEventArgs e)
		{
			// Both events fire only after the document's active view has already changed, whereas
			// the host raises ViewActivating before the switch.
			ViewActivating?.Invoke(this, new ViewActivatingEventArgs { CurrentActiveView = e.PreviousActiveView, NewActiveView = e.CurrentActiveView });
			ViewActivated?.Invoke(this, e);
		}

		public void Close() => ApplicationClosing?.Invoke(this, new ApplicationClosingEventArgs());
	}

	public class UIApplication
	{
		public UIApplication(UIControlledApplication controlled) { Controlled = controlled; }
		internal UIControlledApplication Controlled { get; }
		public Application Application => Controlled.ControlledApplication;
		public UIDocument? ActiveUIDocument { get; private set; }
		public ExternalApplicationArray LoadedApplications { get; } = new();

		/// <summary>
		/// This takes a document already in memory and raises no document events, whereas the
		/// host's method takes a model path, opens that file and raises the opening and opened
		/// events.
		/// </summary>
		public UIDocument OpenAndActivateDocument(Document document)
		{
			ActiveUIDocument = new UIDocument(this, document);
			return ActiveUIDocument;
		}
	}

	public class UIDocument
	{
		private readonly UIApplication app;
		internal UIDocument(UIApplication app, Document document) { this.app = app; Document = document; }
		public Document Document { get; }

		public View? ActiveView
		{
			get => Document.ActiveView;
			set
			{
				var previous = Document.ActiveView;
				Document.ActiveView = value;
				if (value != null && !Equals(previous, value))
					app.Controlled.OnViewActivated(new ViewActivatedEventArgs { PreviousActiveView = previous, CurrentActiveView = value });
			}
		}
	}
}
