using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using ElraLor.Abstractions.Processes;
using ElraLor.Abstractions.Registry;

namespace ElraLor.LiveSync.Revit.Dialogs;

/// <summary>
/// Edits the named options: the insertion point as a list, each bool as a check box. The options
/// are loaded from the registry before the dialog shows and saved when it closes with OK.
/// </summary>
public abstract class OptionsDialog<TOptions> : Form where TOptions : OptionsBase, new()
{
    private readonly FlowLayoutPanel panel = new() { FlowDirection = FlowDirection.TopDown, AutoSize = true, Dock = DockStyle.Fill, Padding = new Padding(8) };
    private readonly ComboBox insertionPoint = new() { DropDownStyle = ComboBoxStyle.DropDownList, Width = 200 };
    private readonly Dictionary<CheckBox, PropertyInfo> checkBoxes = new();
    protected readonly IRegistryProvider registryProvider;

    protected OptionsDialog(string title, IRegistryProvider registryProvider, params string[] boolProperties)
    {
        this.registryProvider = registryProvider;
        Text = title;
        AutoSize = true;
        AutoSizeMode = AutoSizeMode.GrowAndShrink;
        FormBorderStyle = FormBorderStyle.FixedDialog;
        StartPosition = FormStartPosition.CenterScreen;
        MaximizeBox = MinimizeBox = false;
        Controls.Add(panel);
        panel.Controls.Add(new Label { Text = "Insertion point", AutoSize = true });
        insertionPoint.Items.AddRange(["Project base point", "Survey point"]);
        panel.Controls.Add(insertionPoint);
        foreach (var name in boolProperties)
        {
            var box = new CheckBox { Text = name, AutoSize = true };
            checkBoxes.Add(box, typeof(TOptions).GetProperty(name)!);
            panel.Controls.Add(box);
        }
    }

    protected void AddControl(Control control) => panel.Controls.Add(control);

    /// <summary>Null when the user cancels.</summary>
    protected TOptions? ShowOptions()
    {
        var options = new TOptions();
        options.LoadFromRegistry(registryProvider);
        insertionPoint.SelectedIndex = Math.Clamp(options.InsertionPoint, 0, 1);
        foreach (var (box, property) in checkBoxes)
            box.Checked = (bool)property.GetValue(options)!;

        var ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
        var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
        var buttons = new FlowLayoutPanel { AutoSize = true };
        buttons.Controls.AddRange([ok, cancel]);
        panel.Controls.Add(buttons);
        AcceptButton = ok;
        CancelButton = cancel;
        if (ShowDialog() != DialogResult.OK)
            return null;

        options.InsertionPoint = insertionPoint.SelectedIndex;
        foreach (var (box, property) in checkBoxes)
            property.SetValue(options, box.Checked);
        return options;
    }
}

public class DialogOptionsLive : OptionsDialog<OptionsLive>
{
    public DialogOptionsLive(IRegistryProvider registryProvider) : this(registryProvider, nameof(OptionsLive.CameraSyncOnStart)) { }

    protected DialogOptionsLive(IRegistryProvider registryProvider, params string[] boolProperties)
        : base("Lordero LiveSync - Settings", registryProvider, boolProperties) { }

    /// <summary>True when the user saved the settings.</summary>
    public bool InitializeAndShow()
    {
        var options = ShowOptions();
        options?.SaveToRegistry(registryProvider);
        return options != null;
    }
}

public class DialogOptionsLiveEx : DialogOptionsLive
{
    public DialogOptionsLiveEx(IRegistryProvider registryProvider)
        : base(registryProvider, nameof(OptionsLive.CameraSyncOnStart), nameof(OptionsLive.ExportNodes), nameof(OptionsLive.ExportLights),
            nameof(OptionsLive.ExportFaces), nameof(OptionsLive.ExportEdges)) { }
}

public class DialogExporter : OptionsDialog<OptionsExporter>
{
    private readonly TextBox filePath = new() { Width = 400 };

    public DialogExporter(IRegistryProvider registryProvider) : this(registryProvider, nameof(OptionsExporter.SkipInteriorDetails), nameof(OptionsExporter.CollectTextures)) { }

    protected DialogExporter(IRegistryProvider registryProvider, params string[] boolProperties)
        : base("Lordero LiveSync - Export as COLLADA", registryProvider, boolProperties)
    {
        AddControl(new Label { Text = "File", AutoSize = true });
        AddControl(filePath);
    }

    /// <summary>The options to export with, saved to the registry; null when the user cancels.</summary>
    public OptionsExporter? InitializeAndShow(string fileName, string? lastDir)
    {
        filePath.Text = System.IO.Path.Combine(lastDir ?? "", fileName);
        var options = ShowOptions();
        if (options == null)
            return null;
        options.FilePath = filePath.Text;
        options.SaveToRegistry(registryProvider);
        return options;
    }
}

public class DialogExporterEx : DialogExporter
{
    public DialogExporterEx(IRegistryProvider registryProvider)
        : base(registryProvider, nameof(OptionsExporter.SkipInteriorDetails), nameof(OptionsExporter.CollectTextures), nameof(OptionsExporter.EmbedTextures),
            nameof(OptionsExporter.ExportNodes), nameof(OptionsExporter.ExportLights), nameof(OptionsExporter.StrictMode)) { }
}

/// <summary>The product and its version, with a link to support.</summary>
public abstract class AboutDialog : Form
{
    protected AboutDialog(string product, LorderoVersionInformation version, EndPoints endPoints, IProcessProvider processProvider)
    {
        Text = "About " + product;
        AutoSize = true;
        AutoSizeMode = AutoSizeMode.GrowAndShrink;
        FormBorderStyle = FormBorderStyle.FixedDialog;
        StartPosition = FormStartPosition.CenterScreen;
        var panel = new FlowLayoutPanel { FlowDirection = FlowDirection.TopDown, AutoSize = true, Padding = new Padding(8) };
        var link = new LinkLabel { Text = endPoints.UrlPluginSupport, AutoSize = true };
        link.LinkClicked += (_, _) => processProvider.OpenUrl(endPoints.UrlPluginSupport);
        var ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
        panel.Controls.AddRange([new Label { Text = $"{product} for Autodesk® Revit® v{version.AssemblyBuildVersion}", AutoSize = true }, link, ok]);
        Controls.Add(panel);
        AcceptButton = ok;
    }
}

public class DialogAbout(LorderoVersionInformation version, EndPoints endPoints, IProcessProvider processProvider)
    : AboutDialog("Lordero LiveSync", version, endPoints, processProvider);

public class DialogAboutLorderoView(LorderoVersionInformation version, EndPoints endPoints, IProcessProvider processProvider)
    : AboutDialog("Lordero View", version, endPoints, processProvider);
