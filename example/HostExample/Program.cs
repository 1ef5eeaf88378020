// The host's part, and no more: start the add-in, open the model given on the command line, run
// the ribbon commands named after it with a moved element, an orbit of the view and an idle
// between them, print what the add-in did, shut it down. Usage:
//   HostExample <model.json> [start|pause|resume|start-view|camera-sync|stop|export <file.dae>|settings]...
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.UI;
using ElraLor.LiveSync.Revit;
using ElraLor.LiveSync.Revit.Commands;
using LiveSyncNET;
using Microsoft.Extensions.DependencyInjection;

// The add-in is run against these host objects: the controlled application is what OnStartup, Idle
// and OnShutdown receive, and the UIApplication wrapping it is what the commands get.
var controlled = new UIControlledApplication(new ControlledApplication());
var ui = new UIApplication(controlled);
var shown = new ConsoleUi();
// Replaces the add-in's UI service with ConsoleUi, so the add-in's messages, questions and dialogs
// reach the console instead of windows.
var app = new LorderoApplication { ConfigureServicesOverride = services => services.AddSingleton<IRevitLiveUi>(shown) };
// A failed startup ends the run with exit code 1 before any model is opened.
if (app.OnStartup(controlled) != Result.Succeeded)
    return 1;
// CommandBase finds the running application among LoadedApplications, so the add-in must be listed
// there before any command runs.
ui.LoadedApplications.Add(app);
// One idle with no document open lets the add-in do its idle work before the first model arrives.
controlled.Idle(ui);

// Stands in for the viewer apps, which register themselves with LiveSync when they run.
ActApp.RegisterApp(ActAppType.LORDERO, ActAppVariant.Commercial, ActAppRole.Viewer, new Version(26, 0), 1);
// Both viewer variants are registered, so the start and start-view commands each find a viewer of
// their own kind.
ActApp.RegisterApp(ActAppType.LORDERO_VIEW, ActAppVariant.Commercial, ActAppRole.Viewer, new Version(1, 0), 2);

// args[0] must name the model; with no arguments this line throws before any command runs.
var document = ModelFile.Open(args[0]);
ui.OpenAndActivateDocument(document);
// An empty PathName is printed as unsaved.
Console.WriteLine($"opened {document.Title} ({(document.PathName == "" ? "unsaved" : document.PathName)})");

// Each call builds a fresh CommandBase, as the host does for a button press, and hands it the
// UIApplication so the handler reaches the active document; the message it may set is discarded.
Result Run<THandler>() where THandler : IExternalCommandHandler
{
    string message = "";
    return new CommandBase<THandler>().Execute(new ExternalCommandData { Application = ui }, ref message, new ElementSet());
}

// The last status text printed; a line is written only when a command changes it.
var status = controlled.StatusText;
// Starts at 1 because args[0] is the model.
for (int i = 1; i < args.Length; i++)
{
    Console.WriteLine($"> {args[i]}");
    try
    {
        // start, pause and resume all run CommandStart. export reads the next argument as its file
        // through args[++i], so that file isn't taken as a command; an export with nothing after
        // it throws out of the loop, since only FileNotFoundException is caught.
        var result = args[i] switch
        {
            "start" or "pause" or "resume" => Run<CommandStart>(),
            "start-view" => Run<CommandStartLorderoView>(),
            "camera-sync" => Run<CommandCameraSync>(),
            "stop" => Run<CommandStop>(),
            "export" => shown.Export(args[++i], Run<CommandExport>),
            "settings" => Run<CommandSettings>(),
            _ => throw new ArgumentException("unknown command " + args[i]),
        };
        Console.WriteLine($"  {result}");
        // The assignment inside the interpolation updates status as it prints, so an unchanged
        // status prints nothing next time.
        if (controlled.StatusText != status)
            Console.WriteLine($"  [status bar] {status = controlled.StatusText}");
    }
    catch (FileNotFoundException ex) when (ex.FileName?.StartsWith("System.Windows.Forms") == true)
    {
        // Reached when the Windows Forms assembly can't load, as for the settings dialog; any
        // other exception ends the run.
        Console.WriteLine("  the dialog needs a desktop, which this machine doesn't have");
    }

    // The user moves the first element a little, then the host idles.
    var moved = document.Elements.FirstOrDefault(e => e.Points.Count > 0);
    // A model with no element that has points skips the edit, and only the view turn and the idle
    // follow.
    if (moved != null)
    {
        moved.Points[0] = new XYZ(moved.Points[0].X, moved.Points[0].Y, moved.Points[0].Z + 0.1);
        // Raised as a change made by a "Move" transaction, naming just the moved element, which is
        // what the add-in sees from the host after an edit.
        controlled.ControlledApplication.Raise(new DocumentChangedEventArgs { Document = document, Modified = [moved.Id], TransactionNames = ["Move"] });
    }
    // ... and orbits the active 3D view a little about the vertical axis.
    if (document.ActiveView is View3D view)
    {
        // Turns a vector by 0.1 radians about Z and keeps Z: (1, 0, 0) becomes about (0.995,
        // 0.0998, 0). The eye and both directions are turned alike, so the view stays consistent.
        static XYZ Turn(XYZ v) => new(v.X * Math.Cos(0.1) - v.Y * Math.Sin(0.1), v.X * Math.Sin(0.1) + v.Y * Math.Cos(0.1), v.Z);
        var orientation = view.GetOrientation();
        view.Orientation = new ViewOrientation3D(Turn(orientation.EyePosition), Turn(orientation.UpDirection), Turn(orientation.ForwardDirection));
    }
    // The idle after each command is when the add-in handles the edit and the view change; the
    // live documents are printed only after it.
    controlled.Idle(ui);
    PrintLiveDocuments();
}

// The log is read after shutdown; it is found by the process id in its name, and Single throws
// unless exactly one file matches.
app.OnShutdown(controlled);
var log = new DirectoryInfo(Path.Combine(TempPath.GetRealTempPath(), "Act-3D", "LorderoPlugin", "Revit")).GetFiles($"*_{Environment.ProcessId}.log").Single();
Console.WriteLine("log " + log.FullName);
Console.Write(File.ReadAllText(log.FullName));
return 0;

// Positions and indices are flat arrays with three values per point and three indices per
// triangle: 24 position values print as 8 points.
static void PrintLiveDocuments()
{
    foreach (var id in DocumentOpener.GetDocumentIds(DocumentType.AllTypes, ActAppType.All))
    {
        // Each reader is disposed at the end of its iteration.
        using var reader = DocumentOpener.OpenDocument(id);
        var elements = reader.ElementIds.Select(reader.ReadElement).ToList();
        Console.WriteLine($"  live document {id}: " + string.Join(", ", elements.GroupBy(e => TypeName(e.Type)).Select(g => $"{g.Count()} {g.Key}")));
        foreach (var mesh in elements.Where(e => e.Type == LiveSyncNET.Element.TypeMesh))
            Console.WriteLine($"    mesh {mesh.Name}: {mesh.GetValues("positions").Length / 3} points from {Point(mesh.GetValues("positions"))}, {mesh.GetValues("indices").Length / 3} triangles");
        foreach (var camera in elements.Where(e => e.Type == LiveSyncNET.Element.TypeCamera))
            Console.WriteLine($"    camera eye {Point(camera.GetValues("eye"))}");
    }
}

// Prints the first three values with up to two decimals and a dot as separator in any culture: [1,
// 2.5, 3.456] gives "(1, 2.5, 3.46)".
static string Point(double[] values) => $"({string.Join(", ", values.Take(3).Select(v => v.ToString("0.##", System.Globalization.CultureInfo.InvariantCulture)))})";

// Environment elements print as "sun"; any type not listed prints as its number.
static string TypeName(uint type) =>
    type == LiveSyncNET.Element.TypeMesh ? "mesh" :
    type == LiveSyncNET.Element.TypeMaterial ? "material" :
    type == LiveSyncNET.Element.TypeCamera ? "camera" :
    type == LiveSyncNET.Element.TypeEnvironment ? "sun" :
    type == LiveSyncNET.Element.TypeLight ? "light" : type.ToString();

/// <summary>
/// Where the add-in would show a message or dialog, prints it; questions get the answer that
/// keeps the run going, and the export dialog the file named on the command line.
/// </summary>
class ConsoleUi : IRevitLiveUi
{
    /// <summary>
    /// Set by Export just before the export command runs and kept for later exports; until then
    /// ShowOptionsExporter falls back to lastDir and the proposed file name.
    /// </summary>
    private string? exportFile;

    public Result Export(string file, Func<Result> run)
    {
        // Resolved against the current directory before the command runs.
        exportFile = Path.GetFullPath(file);
        return run();
    }

    private static void Say(string text) => Console.WriteLine("  [message] " + text);
    public void OnShutdown(UIControlledApplication revitApp) { }
    public void Update(DynamicRevitUiState state) => Console.WriteLine($"  [ribbon] {state.State}, camera sync {(state.CameraSyncEnabled ? "on" : "off")}{(state.CameraSyncAvailable ? "" : " (not available)")}");
    public void ShowConnectionExist(string fileName) => Say($"File \"{fileName}\" is being used by another instance");
    public void ShowSaveFirst() => Say("Save project first");
    public void ShowSelectView() => Say("Select 3D view");
    public void ShowSelectViewExport() => Say("Select 3D view to export");
    public void ShowHosts() => Say("Host file hacked");
    /// <summary>
    /// Answers no.
    /// </summary>
    public bool ShowLorderoNeedNewerVersion() { Say("Newer Lordero version required"); return false; }
    /// <summary>
    /// Answers yes, so the run goes on.
    /// </summary>
    public bool ShowLorderoStart() { Say("Lordero is not running; start it? yes"); return true; }
    public void ShowLorderoRestart() => Say("Close the running Lordero and start a newer one");
    public void ShowViewStartFailed() => Say("Lordero View was not started successfully");
    public void ShowInitialExportFailed(Document doc, Exception ex) => Say($"Error initializing document \"{doc.Title}\": {ex.Message}");
    /// <summary>
    /// Returns the options at once, with no dialog, and every option but FilePath at its default.
    /// </summary>
    public OptionsExporter ShowOptionsExporter(bool advanced, string fileName, string lastDir) => new() { FilePath = exportFile ?? Path.Combine(lastDir, fileName) };
    public ISpinnerWindow ShowSpinnerWindow() => new Spinner();

    /// <summary>
    /// Prints each spinner message; Dispose has nothing to close.
    /// </summary>
    private sealed class Spinner : ISpinnerWindow
    {
        public void SetMessage(string message) => Console.WriteLine("  [spinner] " + message);
        public void Dispose() { }
    }
}
