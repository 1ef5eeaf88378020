/*
 * Options dialogs built in code: ShowOptions loads the options from the registry, builds the form,
 * and on OK copies the controls back into the options, while the subclasses save them and choose
 * which bool properties show. The settings dialogs edit the live options, the exporter dialogs the
 * export options and a file name; each "Ex" variant only passes a longer list of properties.
 */
using System.Reflection;
using System.Windows.Forms;
using ElraLor.Abstractions.Registry;

namespace ElraLor.LiveSync.Revit.Dialogs;

/// <summary>
/// Edits the named options: the insertion point as a list, each bool as a check box. The options
/// are loaded from the registry before the dialog shows and saved when it closes with OK. The
/// form is made only when the dialog shows.
/// </summary>
public abstract class OptionsDialog<TOptions> where TOptions : OptionsBase, new()
{
    private readonly string title;
    private readonly string[] boolProperties;
    protected readonly IRegistryProvider registryProvider;

    protected OptionsDialog(string title, IRegistryProvider registryProvider, params string[] boolProperties)
    {
        this.title = title;
        this.registryProvider = registryProvider;
        this.boolProperties = boolProperties;
    }

    /// <summary>Null when the user cancels; <paramref name="filePath"/> adds a file name box.</summary>
    protected TOptions? ShowOptions(ref string? filePath)
    {
        var options = new TOptions();
        options.LoadFromRegistry(registryProvider);

        using var form = new Form { Text = title, AutoSize = true, AutoSizeMode = AutoSizeMode.GrowAndShrink, FormBorderStyle = FormBorderStyle.FixedDialog, StartPosition = FormStartPosition.CenterScreen, MaximizeBox = false, MinimizeBox = false };
        var panel = new FlowLayoutPanel { FlowDirection = FlowDirection.TopDown, AutoSize = true, Dock = DockStyle.Fill, Padding = new Padding(8) };
        form.Controls.Add(panel);
        var file = new TextBox { Width = 400, Text = filePath ?? "" };
        if (filePath != null)
            panel.Controls.AddRange([new Label { Text = "File", AutoSize = true }, file]);
        var insertionPoint = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 200 };
        insertionPoint.Items.AddRange(["Project base point", "Survey point"]);
        // Clamps a stored value into the list's two entries: 5 selects index 1, -1 index 0.
        insertionPoint.SelectedIndex = Math.Min(Math.Max(options.InsertionPoint, 0), 1);
        panel.Controls.AddRange([new Label { Text = "Insertion point", AutoSize = true }, insertionPoint]);
        var checkBoxes = new List<(CheckBox, PropertyInfo)>();
        foreach (var name in boolProperties)
        {
            // Each name must be a bool property of TOptions; a missing name or a null value throws
            // here.
            var property = typeof(TOptions).GetProperty(name)!;
            var box = new CheckBox { Text = name, AutoSize = true, Checked = (bool)property.GetValue(options)! };
            checkBoxes.Add((box, property));
            panel.Controls.Add(box);
        }
        var ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
        var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
        var buttons = new FlowLayoutPanel { AutoSize = true };
        buttons.Controls.AddRange([ok, cancel]);
        panel.Controls.Add(buttons);
        form.AcceptButton = ok;
        form.CancelButton = cancel;
        // Cancel or closing the window returns null before anything is copied, so filePath and the
        // options object stay unchanged.
        if (form.ShowDialog() != DialogResult.OK)
            return null;

        // Set on OK even when no file box was shown; filePath then becomes the empty text of the
        // hidden box.
        filePath = file.Text;
        options.InsertionPoint = insertionPoint.SelectedIndex;
        foreach (var (box, property) in checkBoxes)
            property.SetValue(options, box.Checked);
        return options;
    }
}

public class DialogOptionsLive : OptionsDialog<OptionsLive>
{
    /// <summary>
    /// The public constructor shows only the camera sync option; the protected one lets the
    /// extended dialog pass its longer list.
    /// </summary>
    public DialogOptionsLive(IRegistryProvider registryProvider) : this(registryProvider, nameof(OptionsLive.CameraSyncOnStart)) { }

    protected DialogOptionsLive(IRegistryProvider registryProvider, params string[] boolProperties)
        : base("Lordero LiveSync - Settings", registryProvider, boolProperties) { }

    /// <summary>True when the user saved the settings.</summary>
    public bool InitializeAndShow()
    {
        // Null keeps the file box hidden.
        string? noFile = null;
        var options = ShowOptions(ref noFile);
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
    public DialogExporter(IRegistryProvider registryProvider) : this(registryProvider, nameof(OptionsExporter.SkipInteriorDetails), nameof(OptionsExporter.CollectTextures)) { }

    protected DialogExporter(IRegistryProvider registryProvider, params string[] boolProperties)
        : base("Lordero LiveSync - Export as COLLADA", registryProvider, boolProperties) { }

    /// <summary>The options to export with, saved to the registry; null when the user cancels.</summary>
    public OptionsExporter? InitializeAndShow(string fileName, string? lastDir)
    {
        // With no last folder the proposal is the file name alone.
        string? filePath = System.IO.Path.Combine(lastDir ?? "", fileName);
        var options = ShowOptions(ref filePath);
        if (options == null)
            return null;
        // The file box's text is copied into the options before saving, so the path is stored with
        // the other settings.
        options.FilePath = filePath!;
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
