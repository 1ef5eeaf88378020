/*
 * Stand-in for the host's ribbon control library (see README): tabs, panels and items that the
 * host's UI panels fill.
 */
namespace Autodesk.Windows
{
	public class RibbonItem
	{
		public string Id { get; set; } = "";
		public string Text { get; set; } = "";
		public bool ShowText { get; set; } = true;
		public object? ToolTip { get; set; }
	}

	public class RibbonButton : RibbonItem
	{
		public System.Windows.Controls.Orientation Orientation { get; set; } = System.Windows.Controls.Orientation.Vertical;
	}

	public class RibbonToolTip
	{
		public string Title { get; set; } = "";
		public object? Content { get; set; }
		public object? ExpandedContent { get; set; }
	}

	public class RibbonPanelSource { public List<RibbonItem> Items { get; } = new(); }
	public class RibbonPanel { public RibbonPanelSource Source { get; } = new(); }

	public class RibbonTab
	{
		public string Id { get; set; } = "";
		public List<RibbonPanel> Panels { get; } = new();
	}

	public class RibbonControl
	{
		public List<RibbonTab> Tabs { get; } = new();
		public RibbonTab FindTab(string id) => Tabs.FirstOrDefault(t => t.Id == id)!;
	}

	/// <summary>
	/// Always set here, whereas in AdWindows ComponentManager.Ribbon stays null until the ribbon
	/// has been created.
	/// </summary>
	public static class ComponentManager { public static RibbonControl Ribbon { get; } = new(); }
}
