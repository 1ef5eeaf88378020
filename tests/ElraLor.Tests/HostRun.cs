using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using ElraLor.Abstractions.Registry;
using ElraLor.LiveSync.Revit;
using Microsoft.Extensions.DependencyInjection;
using Xunit;
using Microsoft.Win32;

namespace ElraLor.Tests;

/// <summary>
/// The host's part for the tests: starts the add-in once on the host stand-in (its log file is
/// named by the second it starts in), opens saved models with a 3D view, materials, a textured wall, a roof and a lamp,
/// and records what the add-in would show.
/// </summary>
public sealed class HostRun : IDisposable
{
    /// <summary>
    /// Built first, because Ui wraps this controlled application.
    /// </summary>
    public readonly UIControlledApplication Controlled = new(new ControlledApplication());
    public readonly UIApplication Ui;
    public readonly LorderoApplication App = new();
    public readonly RecordingUi Shown = new();
    public readonly MemoryRegistry Registry = new();
    public Document Document = null!;
    public Element Wall = null!;
    public View3D View = null!;

    public HostRun()
    {
        Ui = new UIApplication(Controlled);
        // Set before OnStartup, so the add-in starts with the recording UI and the in-memory
        // registry instead of its own.
        App.ConfigureServicesOverride = services => services
            .AddSingleton<IRevitLiveUi>(Shown)
            .AddSingleton<IRegistryProvider>(Registry);
        Assert.Equal(Result.Succeeded, App.OnStartup(Controlled));
        Ui.LoadedApplications.Add(App);
        // One idle runs after startup before any test uses the fixture.
        Controlled.Idle(Ui);
    }

    /// <summary>Stops the link that an earlier test left running and opens a new model.</summary>
    public HostRun OpenModel()
    {
        // Stopping before Document is replaced ends a link an earlier test left on the old model;
        // clearing Calls next drops whatever that stop recorded.
        Run<ElraLor.LiveSync.Revit.Commands.CommandStop>();
        Shown.Calls.Clear();
        // The GUID gives each model, and the live document named from it, a name no other test
        // uses.
        Document = new Document { Title = "Tower", PathName = Path.Combine(Path.GetTempPath(), $"Tower-{Guid.NewGuid()}.rvt") };
        var material = Document.Add(new Material { Name = "Red", Color = new Color(255, 0, 0) });
        Wall = Document.Add(new Element { Name = "Wall", MaterialId = material.Id });
        // One triangle, with a UV per point for the texture.
        Wall.Points.AddRange([new XYZ(0, 0, 0), new XYZ(1, 0, 0), new XYZ(0, 0, 1)]);
        Wall.Facets.Add([0, 1, 2]);
        Wall.UVs.AddRange([new UV(0, 0), new UV(1, 0), new UV(0, 1)]);
        // The wall's texture lies beside the model, though its appearance names another folder.
        File.WriteAllBytes(Path.ChangeExtension(Document.PathName, ".png"), [137, 80, 78, 71]);
        // Only the file name in this path matches the file written beside the model.
        var bitmap = new Asset { Properties = { new AssetPropertyString { Name = "unifiedbitmap_Bitmap", Value = "/textures/" + Path.GetFileName(Path.ChangeExtension(Document.PathName, ".png")) } } };
        // The bitmap is reached through the generic_diffuse property of the appearance's rendering
        // asset.
        material.AppearanceAssetId = Document.Add(new AppearanceAssetElement { RenderingAsset = { Properties = { new AssetProperty { Name = "generic_diffuse", ConnectedAsset = bitmap } } } }).Id;
        var blue = Document.Add(new Material { Name = "Blue", Color = new Color(0, 0, 255) });
        var roof = Document.Add(new Element { Name = "Roof", MaterialId = blue.Id });
        roof.Points.AddRange([new XYZ(0, 0, 1), new XYZ(1, 0, 1), new XYZ(0, 1, 1)]);
        roof.Facets.Add([0, 1, 2]);
        // The lamp gets its light, with a red colour filter, from its type through TypeId and sits
        // at (2, 3, 4).
        var lampType = Document.Add(new Element { Name = "Lamp Type", LightType = new LightType { ColorFilter = new Color(255, 0, 0) } });
        Document.Add(new Element { Name = "Lamp", TypeId = lampType.Id, LightOrigin = new XYZ(2, 3, 4) });
        View = Document.Add(new View3D { Name = "{3D}" });
        Ui.OpenAndActivateDocument(Document).ActiveView = View;
        return this;
    }

    /// <summary>
    /// The message and the element set that Execute takes are left unused here.
    /// </summary>
    public Result Run<THandler>() where THandler : ElraLor.LiveSync.Revit.Commands.IExternalCommandHandler
    {
        string message = "";
        return new ElraLor.LiveSync.Revit.Commands.CommandBase<THandler>().Execute(new ExternalCommandData { Application = Ui }, ref message, new ElementSet());
    }

    /// <summary>
    /// Shutdown runs once, after all tests using this fixture, and must succeed.
    /// </summary>
    public void Dispose() => Assert.Equal(Result.Succeeded, App.OnShutdown(Controlled));
}

/// <summary>
/// Records dialog calls by name and keeps the last state. Every bool prompt answers false, the
/// exporter dialog returns ExportOptions, which a test must set first, and the spinner does
/// nothing.
/// </summary>
public sealed class RecordingUi : IRevitLiveUi
{
    public readonly List<string> Calls = new();
    public DynamicRevitUiState State = DynamicRevitUiState.Default;
    public OptionsExporter? ExportOptions;

    public void OnShutdown(UIControlledApplication revitApp) => Calls.Add(nameof(OnShutdown));
    public void Update(DynamicRevitUiState state) => State = state;
    public void ShowConnectionExist(string fileName) => Calls.Add(nameof(ShowConnectionExist));
    public void ShowSaveFirst() => Calls.Add(nameof(ShowSaveFirst));
    public void ShowSelectView() => Calls.Add(nameof(ShowSelectView));
    public void ShowSelectViewExport() => Calls.Add(nameof(ShowSelectViewExport));
    public void ShowHosts() => Calls.Add(nameof(ShowHosts));
    public bool ShowLorderoNeedNewerVersion() { Calls.Add(nameof(ShowLorderoNeedNewerVersion)); return false; }
    public bool ShowLorderoStart() { Calls.Add(nameof(ShowLorderoStart)); return false; }
    public void ShowLorderoRestart() => Calls.Add(nameof(ShowLorderoRestart));
    public void ShowViewStartFailed() => Calls.Add(nameof(ShowViewStartFailed));
    /// <summary>
    /// The exception text is kept with the call, so an assertion on Calls shows the cause.
    /// </summary>
    public void ShowInitialExportFailed(Document doc, Exception ex) => Calls.Add(nameof(ShowInitialExportFailed) + ": " + ex);
    public OptionsExporter ShowOptionsExporter(bool advanced, string fileName, string lastDir) => ExportOptions!;
    public ISpinnerWindow ShowSpinnerWindow() => new Spinner();

    private sealed class Spinner : ISpinnerWindow
    {
        public void SetMessage(string message) { }
        public void Dispose() { }
    }
}

/// <summary>The registry, held in memory.</summary>
public sealed class MemoryRegistry : IRegistryProvider
{
    /// <summary>
    /// The two hives are separate root keys.
    /// </summary>
    public IRegistryKey CurrentUser { get; } = new Key();
    public IRegistryKey LocalMachine { get; } = new Key();
    /// <summary>
    /// The view is ignored, and any hive other than CurrentUser maps to LocalMachine.
    /// </summary>
    public IRegistryKey OpenBaseKey(RegistryHive hive, RegistryView view) => hive == RegistryHive.CurrentUser ? CurrentUser : LocalMachine;

    private sealed class Key : IRegistryKey
    {
        /// <summary>
        /// Names are compared without case, as in the Windows registry.
        /// </summary>
        private readonly Dictionary<string, Key> keys = new(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, object> values = new(StringComparer.OrdinalIgnoreCase);
        public IRegistryKey? CreateSubKey(string name) => CreateSubKey(name, true);
        public IRegistryKey? CreateSubKey(string name, bool writable) => Walk(name, true);
        public IRegistryKey? OpenSubKey(string name) => Walk(name, false);
        /// <summary>
        /// The writable flag is ignored, and opening never creates a key.
        /// </summary>
        public IRegistryKey? OpenSubKey(string name, bool writable) => Walk(name, false);
        public string[] GetSubKeyNames() => keys.Keys.ToArray();
        /// <summary>
        /// A null name reads the default value, stored under the empty name.
        /// </summary>
        public object? GetValue(string? name) => values.GetValueOrDefault(name ?? "");
        public object? GetValue(string? name, object defaultValue) => values.GetValueOrDefault(name ?? "", defaultValue);
        // The registry keeps what it isn't told the kind of as text.
        public void SetValue(string name, object value) => values[name] = value is int ? value : Convert.ToString(value)!;
        public void Dispose() { }

        /// <summary>
        /// Follows the backslash-separated parts of the path from this key. With create, it adds
        /// each missing key; otherwise it returns null at the first missing part.
        /// </summary>
        private Key? Walk(string path, bool create)
        {
            Key? key = this;
            foreach (var part in path.Split('\\'))
            {
                if (!key.keys.TryGetValue(part, out var next))
                {
                    if (!create) return null;
                    key.keys[part] = next = new Key();
                }
                key = next;
            }
            return key;
        }
    }
}
