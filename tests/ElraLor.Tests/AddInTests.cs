/*
 * Drives the add-in through its commands and host events on the shared HostRun fixture, then reads
 * back the LiveSync documents it writes to check geometry, materials, camera, sun and link state.
 * A test registers a viewer app of some type and version with ActApp, opens a fresh model through
 * run.OpenModel, runs commands with host.Run, and raises document events or idles the controlled
 * application. It then unregisters the viewer in a finally block. All tests share one started
 * add-in and one in-memory registry, so a test that changes an option saves it back before it
 * ends.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.UI;
using ElraLor.LiveSync.Revit;
using ElraLor.LiveSync.Revit.Commands;
using ElraLor.LiveSync.Revit.Export;
using ElraLor.LiveSync.Revit.LiveSync;
using LiveSyncNET;
using Element = LiveSyncNET.Element;
using System.Diagnostics;
using System.Xml.Linq;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace ElraLor.Tests;

/// <summary>The add-in's jobs, run through LorderoApplication on the host stand-in.</summary>
[Collection("LiveSync apps")]
public class AddInTests(HostRun run) : IClassFixture<HostRun>
{
    /// <summary>
    /// The random handle stands for the viewer's window and is returned so the caller can
    /// unregister it; drawing from 1 to long.MaxValue keeps it nonzero and positive when cast to
    /// ulong.
    /// </summary>
    private static ulong RegisterViewer(ActAppType type, Version version)
    {
        ulong hwnd = (ulong)Random.Shared.NextInt64(1, long.MaxValue);
        Assert.True(ActApp.RegisterApp(type, ActAppVariant.Commercial, ActAppRole.Viewer, version, hwnd));
        return hwnd;
    }

    /// <summary>
    /// Opens the live document as an enhanced document of the given app type; each caller disposes
    /// the reader.
    /// </summary>
    private static DocumentReader Open(string name, ActAppType app) =>
        DocumentOpener.OpenDocument(name, DocumentType.DOCUMENT_TYPE_ENHANCED, app);

    /// <summary>The values under the key of the live document's element of that name, rounded.</summary>
    private static double[] Values(string document, string element, string key, ActAppType app = ActAppType.LORDERO)
    {
        // First throws when no element has the name; rounding to four places lets tests compare
        // with exact literals such as Math.Round(Math.PI / 2, 4).
        using var reader = Open(document, app);
        return reader.ElementIds.Select(reader.ReadElement).First(e => e.Name == element).GetValues(key).Select(v => Math.Round(v, 4)).ToArray();
    }

    private static void SaveInsertionPoint(HostRun host, int insertionPoint)
    {
        // Loads the saved options first so that only InsertionPoint changes and every other option
        // in the shared registry keeps its value.
        var options = new OptionsLive();
        options.LoadFromRegistry(host.Registry);
        options.InsertionPoint = insertionPoint;
        options.SaveToRegistry(host.Registry);
    }

    [Fact]
    public void TheHostStartsTheWrapperNamedInTheManifestFromTheAddInsOutputFolder()
    {
        // Maps this test project's output folder to another project's by swapping the
        // tests/ElraLor.Tests part of the path, so both must be built into the same layout.
        string Output(string project) => AppContext.BaseDirectory.Replace(Path.Combine("tests", "ElraLor.Tests"), project);
        // Runs AddInHost in a separate dotnet process against the add-in's manifest, so its load
        // contexts and log are apart from this test process.
        var start = new ProcessStartInfo("dotnet", [Path.Combine(Output(Path.Combine("tests", "AddInHost")), "AddInHost.dll"), Path.Combine(Output(Path.Combine("src", "ElraLor.LiveSync.Revit")), "ElraLorLiveSyncRevit.addin")]) { RedirectStandardOutput = true };
        using var host = Process.Start(start)!;
        // Reading all output before WaitForExit keeps a full output pipe from blocking the child.
        var output = host.StandardOutput.ReadToEnd();
        host.WaitForExit();
        // AddInHost prints each load context that holds the assembly; the nested context class of
        // the wrapper appears with a '+' in its name.
        Assert.Contains("ElraLor.LiveSync.Revit.LorderoApplicationWrapper+PluginLoadContext", output);
        // The add-in's own copy starts in that context, up to the ribbon, which needs WPF.
        Assert.Contains("info: ElraLor.LiveSync.Revit.LorderoApplication[0] OnStartup", output);
        Assert.Contains("RevitLiveUi..ctor", output);
    }

    [Fact]
    public void StartupRegistersThePluginAndLogsToItsFile()
    {
        // The log's name ends in this process's id, so Single finds the one file written by the
        // add-in that the HostRun fixture started here.
        var logs = Path.Combine(Path.GetTempPath(), "Act-3D", "LorderoPlugin", "Revit");
        // Startup registers the host itself with ActApp as a Revit app.
        Assert.Contains(ActApp.GetActiveApps(), a => a.Type == ActAppType.Revit);
        var log = new DirectoryInfo(logs).GetFiles($"*_{Environment.ProcessId}.log").Single();
        // FileShare.ReadWrite lets the test read the log while the add-in's logger still holds it
        // open for writing.
        using var reader = new StreamReader(new FileStream(log.FullName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite));
        var text = reader.ReadToEnd();
        Assert.Contains("OnStartup", text);
        Assert.Contains("OnLateStartup", text);
    }

    [Fact]
    public void LorderoProStartsPausesResumesAndStops()
    {
        // Version 26 of Lordero gets the enhanced document that Open reads.
        ulong lordero = RegisterViewer(ActAppType.LORDERO, new Version(26, 0));
        try
        {
            var host = run.OpenModel();
            string name = Path.GetFileNameWithoutExtension(host.Document.PathName) + ".dae";
            // The first start writes the full scene into a live document named after the model
            // with the .dae extension.
            Assert.Equal(Result.Succeeded, host.Run<CommandStart>());
            Assert.Equal(LiveSyncState.Play, host.Shown.State.State);
            using (var reader = Open(name, ActAppType.LORDERO))
            {
                var types = reader.ElementIds.Select(id => reader.ReadElement(id).Type).ToList();
                Assert.Contains(Element.TypeMesh, types);
                Assert.Contains(Element.TypeMaterial, types);
                Assert.Contains(Element.TypeCamera, types);
                Assert.Contains(Element.TypeEnvironment, types);
            }

            // A second CommandStart on a playing link pauses it.
            host.Run<CommandStart>();
            Assert.Equal(LiveSyncState.Pause, host.Shown.State.State);
            // Moves the wall's second point to x = 5 and reports the wall as modified; while
            // paused the idle must not send it, so no mesh position is 5.
            host.Wall.Points[1] = new XYZ(5, 0, 0);
            host.Controlled.ControlledApplication.Raise(new DocumentChangedEventArgs { Document = host.Document, Modified = [host.Wall.Id] });
            host.Controlled.Idle(host.Ui);
            Assert.DoesNotContain(5.0, MeshPositions(name));

            // Resuming sends what changed during the pause.
            host.Run<CommandStart>();
            Assert.Equal(LiveSyncState.Play, host.Shown.State.State);
            Assert.Contains(5.0, MeshPositions(name));
            // The unchanged roof keeps its material.
            using (var reader = Open(name, ActAppType.LORDERO))
                Assert.Equal(3, reader.ElementIds.Count(id => reader.ReadElement(id).Type == Element.TypeMaterial));

            // The wall's material turns green: the next idle sends the new colour.
            var red = host.Document.GetElement(host.Wall.MaterialId) as Material;
            // Only the material is reported as modified, not the wall; the element named Red then
            // reads back rgba 0, 1, 0, 1.
            red!.Color = new Autodesk.Revit.DB.Color(0, 255, 0);
            host.Controlled.ControlledApplication.Raise(new DocumentChangedEventArgs { Document = host.Document, Modified = [red.Id] });
            host.Controlled.Idle(host.Ui);
            Assert.Equal([0, 1, 0, 1], Values(name, "Red", "color"));

            // Stop deletes the live document; start, stop, start leaves one.
            host.Run<CommandStop>();
            // The whole UI state equals Default, not just State being Stop.
            Assert.Equal(DynamicRevitUiState.Default, host.Shown.State);
            // Stop removes the live document from the list across all document types and apps.
            Assert.DoesNotContain(name, DocumentOpener.GetDocuments(DocumentType.AllTypes, ActAppType.All));
            host.Run<CommandStart>();
            // Single with a value checks both that exactly one document is listed and that it is
            // this model's.
            Assert.Single(DocumentOpener.GetDocuments(DocumentType.AllTypes, ActAppType.All), name);
            host.Run<CommandStop>();

            // Another instance of the host holds the model's live document.
            using var other = DocumentCreator.CreateDocument(name, DocumentType.DOCUMENT_TYPE_ENHANCED, ActAppType.LORDERO);
            // While the other holder of the same name stays open until the end of the try, start
            // only reports ShowConnectionExist and the link stays stopped.
            host.Run<CommandStart>();
            Assert.Equal(["ShowConnectionExist"], host.Shown.Calls);
            Assert.Equal(LiveSyncState.Stop, host.Shown.State.State);
        }
        finally
        {
            // Unregistering in finally keeps this viewer from being seen by later tests.
            ActApp.UnRegisterApp(lordero);
        }
    }

    /// <summary>
    /// Joins the positions of every mesh element, so Contains and DoesNotContain test a coordinate
    /// anywhere in the scene.
    /// </summary>
    private static double[] MeshPositions(string name)
    {
        using var reader = Open(name, ActAppType.LORDERO);
        return reader.ElementIds.Select(reader.ReadElement).Where(e => e.Type == Element.TypeMesh).SelectMany(e => e.GetValues("positions")).ToArray();
    }

    [Fact]
    public void LorderoViewStartsWithCameraSyncThatFollowsTheViewUntilTheCommandTurnsItOff()
    {
        ulong view = RegisterViewer(ActAppType.LORDERO_VIEW, new Version(1, 0));
        try
        {
            var host = run.OpenModel();
            // Insertion point 0 of Lordero View is the origin: the base point doesn't move the scene.
            BasePoint.GetProjectBasePoint(host.Document).Position = new XYZ(10, 20, 0);
            // Snapshot of the existing view documents, so Except picks out the one this start
            // creates, whose name the test does not know ahead.
            var before = DocumentOpener.GetDocuments(DocumentType.DOCUMENT_TYPE_ENHANCED, ActAppType.LORDERO_VIEW);
            host.Run<CommandStartLorderoView>();
            // Lordero View starts with camera sync both available and enabled.
            Assert.Equal(new DynamicRevitUiState { State = LiveSyncState.PlayLorderoView, CameraSyncAvailable = true, CameraSyncEnabled = true }, host.Shown.State);
            var name = Assert.Single(DocumentOpener.GetDocuments(DocumentType.DOCUMENT_TYPE_ENHANCED, ActAppType.LORDERO_VIEW).Except(before));

            // The user orbits the view; the host idles.
            host.View.Orientation = new ViewOrientation3D(new XYZ(3, -9, 2), new XYZ(0, 0, 1), new XYZ(0, 1, 0));
            // The idle after the orbit carries the view's eye (3, -9, 2) to the camera element
            // unchanged.
            host.Controlled.Idle(host.Ui);
            Assert.Equal([3, -9, 2], Values(name, "camera", "eye", ActAppType.LORDERO_VIEW));

            // CommandCameraSync turns sync off, so the next orbit to x = 4 leaves the camera at
            // the earlier eye.
            host.Run<CommandCameraSync>();
            Assert.False(host.Shown.State.CameraSyncEnabled);
            host.View.Orientation = new ViewOrientation3D(new XYZ(4, -9, 2), new XYZ(0, 0, 1), new XYZ(0, 1, 0));
            host.Controlled.Idle(host.Ui);
            Assert.Equal([3, -9, 2], Values(name, "camera", "eye", ActAppType.LORDERO_VIEW));

            // A document that starts another link type while one runs is refused.
            Assert.Throws<InvalidOperationException>(() => host.Run<CommandStart>());
        }
        finally
        {
            ActApp.UnRegisterApp(view);
        }
    }

    [Fact]
    public void CloseSaveAsReloadAndCloseRequestOfTheLinkedDocument()
    {
        // A Lordero older than 26 gets a LiveSync (legacy) document.
        ulong lordero = RegisterViewer(ActAppType.LORDERO, new Version(10, 0));
        try
        {
            var host = run.OpenModel();
            var events = host.Controlled.ControlledApplication;
            // A reload and a cancelled Save As both leave the link playing.
            host.Run<CommandStart>();
            events.Raise(new DocumentReloadedLatestEventArgs { Document = host.Document, Status = RevitAPIEventStatus.Succeeded });
            events.Raise(new DocumentSavedAsEventArgs { Document = host.Document, Status = RevitAPIEventStatus.Cancelled });
            Assert.Equal(LiveSyncState.Play, host.Shown.State.State);

            // A successful Save As keeps the link while the path is unchanged; only a changed
            // PathName stops it.
            events.Raise(new DocumentSavedAsEventArgs { Document = host.Document, Status = RevitAPIEventStatus.Succeeded });
            Assert.Equal(LiveSyncState.Play, host.Shown.State.State);
            host.Document.PathName = Path.Combine(Path.GetTempPath(), $"Renamed-{Guid.NewGuid()}.rvt");
            events.Raise(new DocumentSavedAsEventArgs { Document = host.Document, Status = RevitAPIEventStatus.Succeeded });
            Assert.Equal(LiveSyncState.Stop, host.Shown.State.State);

            // Closing the document stops the link at once, without waiting for an idle.
            host.Run<CommandStart>();
            events.Raise(new DocumentClosingEventArgs { Document = host.Document });
            Assert.Equal(LiveSyncState.Stop, host.Shown.State.State);

            // LiveSync documents of all apps are asked to close: the link stops on the next idle.
            host.Run<CommandStart>();
            // The state is still Play right after the request; only the idle that follows handles
            // it.
            Assert.True(DocumentCreator.RequestCloseAll());
            Assert.Equal(LiveSyncState.Play, host.Shown.State.State);
            host.Controlled.Idle(host.Ui);
            Assert.Equal(LiveSyncState.Stop, host.Shown.State.State);
        }
        finally
        {
            ActApp.UnRegisterApp(lordero);
        }
    }

    [Fact]
    public void InsertionPointPlacesTheSceneTheCameraAndTheSun()
    {
        ulong lordero = RegisterViewer(ActAppType.LORDERO, new Version(26, 0));
        // OpenModel runs before the try so that host is set when the finally resets the insertion
        // point.
        var host = run.OpenModel();
        try
        {
            string name = Path.GetFileNameWithoutExtension(host.Document.PathName) + ".dae";
            // Element names start with the node of the chosen insertion point, here the project
            // base point, then the element's integer id.
            string wall = "BasePoint/" + host.Wall.Id.IntegerValue;
            BasePoint.GetProjectBasePoint(host.Document).Position = new XYZ(10, 20, 0);
            BasePoint.GetSurveyPoint(host.Document).Position = new XYZ(1, 0, 0);
            host.Document.ActiveProjectLocation.AngleToTrueNorth = Math.PI / 2;

            // Insertion point 0: the base point at the origin; the sun takes the angle to true north.
            host.Run<CommandStart>();
            // Each wall point minus the base point (10, 20, 0): (0,0,0), (1,0,0) and (0,0,1)
            // become (-10,-20,0), (-9,-20,0) and (-10,-20,1).
            Assert.Equal([-10, -20, 0, -9, -20, 0, -10, -20, 1], Values(name, wall, "positions"));
            Assert.Equal([-10, -30, 2], Values(name, "camera", "eye"));
            Assert.Equal(Math.Round(Math.PI / 2, 4), Values(name, "sun", "location")[2]);
            host.Run<CommandStop>();

            // Insertion point 1: the survey point at the origin, the scene turned to true north.
            SaveInsertionPoint(host, 1);
            // Restarting picks up the saved insertion point 1, and the wall's node name changes to
            // SurveyPoint.
            host.Run<CommandStart>();
            wall = "SurveyPoint/" + host.Wall.Id.IntegerValue;
            // Relative to the survey point (1, 0, 0) the points are (-1,0,0), (0,0,0) and
            // (-1,0,1); turning (x, y) to (y, -x) for the quarter turn to true north gives
            // (0,1,0), (0,0,0) and (0,1,1).
            Assert.Equal([0, 1, 0, 0, 0, 0, 0, 1, 1], Values(name, wall, "positions"));
            Assert.Equal([-10, 1, 2], Values(name, "camera", "eye"));
            Assert.Equal([-9, 1, 2], Values(name, "camera", "target"));
            // With the scene already turned to true north, the sun's angle is 0.
            Assert.Equal(0, Values(name, "sun", "location")[2]);
        }
        finally
        {
            // Puts insertion point 0 back in the shared registry so later tests start from the
            // base point.
            SaveInsertionPoint(host, 0);
            ActApp.UnRegisterApp(lordero);
        }
    }

    [Fact]
    public void HostChecksBeforeALinkStarts()
    {
        var host = run.OpenModel();
        ulong old = RegisterViewer(ActAppType.LORDERO, new Version(8, 0));
        // Only a version 8 Lordero is registered, so start asks for a newer version; RecordingUi
        // answers false and nothing starts.
        host.Run<CommandStart>();
        ActApp.UnRegisterApp(old);
        // An empty PathName makes start ask to save first.
        host.Document.PathName = "";
        host.Run<CommandStart>();
        // With no active view and the 3D view removed, the Lordero View start asks for a view to
        // be chosen.
        host.Ui.ActiveUIDocument!.ActiveView = null;
        host.Document.Remove(host.View.Id);
        ulong lorderoView = RegisterViewer(ActAppType.LORDERO_VIEW, new Version(1, 0));
        host.Run<CommandStartLorderoView>();
        ActApp.UnRegisterApp(lorderoView);

        // Each refusal records one call, in order, and the link never leaves Stop.
        Assert.Equal(["ShowLorderoNeedNewerVersion", "ShowSaveFirst", "ShowSelectView"], host.Shown.Calls);
        Assert.Equal(LiveSyncState.Stop, host.Shown.State.State);
    }

    [Fact]
    public void ColladaExportWritesTheViewsMeshesLightsAndTextures()
    {
        var host = run.OpenModel();
        BasePoint.GetProjectBasePoint(host.Document).Position = new XYZ(1, 2, 3);
        // The export service comes from the add-in's own service provider, so it uses the
        // recording UI and the shared registry.
        var export = host.App.ServiceProvider.GetRequiredService<ColladaExport>();
        XNamespace ns = "http://www.collada.org/2005/11/COLLADASchema";
        string wall = "BasePoint/" + host.Wall.Id.IntegerValue;

        // Exports twice, with and without the node hierarchy, each into a fresh folder.
        foreach (var exportNodes in new[] { true, false })
        {
            var file = Path.Combine(Path.GetTempPath(), $"export-{Guid.NewGuid()}", "export.dae");
            // RecordingUi returns ExportOptions from its exporter dialog, so this stands for the
            // user's answer.
            host.Shown.ExportOptions = new OptionsExporter { FilePath = file, ExportNodes = exportNodes };
            Assert.Equal(Result.Succeeded, export.ExportAsCollada(host.Document, advanced: false));
            Assert.Equal("Collada export finished, result: success", host.Controlled.StatusText);
            var dae = XDocument.Load(file);
            // The wall's element node lies under the root node, or its mesh's node in the scene.
            var node = dae.Descendants(ns + "node").Single(n => (string?)n.Attribute("name") == wall);
            Assert.Equal(exportNodes ? "BasePoint" : null, (string?)node.Parent!.Attribute("name"));
            // Positions relative to the base point.
            Assert.Equal("-1 -2 -3 0 -2 -3 -1 -2 -2", dae.Descendants(ns + "geometry").Single(g => (string?)g.Attribute("name") == wall).Descendants(ns + "float_array").First().Value);
            var text = dae.ToString();
            // The blue roof; the lamp's light, at its origin, in its color filter's red.
            Assert.Contains("<color>0 0 1 1</color>", text);
            // The lamp's origin (2, 3, 4) minus the base point (1, 2, 3) gives the translate 1 1
            // 1.
            Assert.Contains("<translate>1 1 1</translate>", text);
            // The lamp type's colour filter 255, 0, 0 scaled to the 0 to 1 range gives 1 0 0.
            Assert.Contains("<color>1 0 0</color>", text);
            // The wall's texture, found beside the model, is collected beside the export.
            var texture = Path.GetFileName(Path.ChangeExtension(host.Document.PathName, ".png"));
            Assert.Contains($"<init_from>{texture}</init_from>", text);
            Assert.True(File.Exists(Path.Combine(Path.GetDirectoryName(file)!, texture)));
            // The service keeps the folder of the last export.
            Assert.Equal(Path.GetDirectoryName(file), export.LastExportFolder);
            Directory.Delete(Path.GetDirectoryName(file)!, true);
        }

        // Without an active view the export is cancelled and asks for a view; Calls holds only
        // that, since OpenModel cleared it.
        host.Document.ActiveView = null;
        Assert.Equal(Result.Cancelled, export.ExportAsCollada(host.Document, advanced: false));
        Assert.Equal(["ShowSelectViewExport"], host.Shown.Calls);
    }
}
