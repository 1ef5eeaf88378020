using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.UI;
using ElraLor.LiveSync.Revit;
using ElraLor.LiveSync.Revit.Commands;
using ElraLor.LiveSync.Revit.Export;
using ElraLor.LiveSync.Revit.LiveSync;
using LiveSyncNET;
using Element = LiveSyncNET.Element;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace ElraLor.Tests;

/// <summary>The add-in's jobs, run through LorderoApplication on the host stand-in.</summary>
[Collection("LiveSync apps")]
public class AddInTests(HostRun run) : IClassFixture<HostRun>
{
    private static ulong RegisterViewer(ActAppType type, Version version)
    {
        ulong hwnd = (ulong)Random.Shared.NextInt64(1, long.MaxValue);
        Assert.True(ActApp.RegisterApp(type, ActAppVariant.Commercial, ActAppRole.Viewer, version, hwnd));
        return hwnd;
    }

    private static DocumentReader Open(string name, ActAppType app) =>
        DocumentOpener.OpenDocument(name, DocumentType.DOCUMENT_TYPE_ENHANCED, app);

    [Fact]
    public void StartupRegistersThePluginAndLogsToItsFile()
    {
        var logs = Path.Combine(Path.GetTempPath(), "Act-3D", "LorderoPlugin", "Revit");
        Assert.Contains(ActApp.GetActiveApps(), a => a.Type == ActAppType.Revit);
        var log = new DirectoryInfo(logs).GetFiles($"*_{Environment.ProcessId}.log").Single();
        using var reader = new StreamReader(new FileStream(log.FullName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite));
        var text = reader.ReadToEnd();
        Assert.Contains("OnStartup", text);
        Assert.Contains("OnLateStartup", text);
    }

    [Fact]
    public void LorderoProStartsPausesResumesAndStops()
    {
        ulong lordero = RegisterViewer(ActAppType.LORDERO, new Version(26, 0));
        try
        {
            var host = run.OpenModel();
            string name = Path.GetFileNameWithoutExtension(host.Document.PathName) + ".dae";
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

            host.Run<CommandStart>();
            Assert.Equal(LiveSyncState.Pause, host.Shown.State.State);
            host.Wall.Points[1] = new XYZ(5, 0, 0);
            host.Controlled.ControlledApplication.Raise(new DocumentChangedEventArgs { Document = host.Document, Modified = [host.Wall.Id] });
            host.Controlled.Idle(host.Ui);
            Assert.DoesNotContain(5.0, MeshPositions(name));

            host.Run<CommandStart>();
            Assert.Equal(LiveSyncState.Play, host.Shown.State.State);
            Assert.Contains(5.0, MeshPositions(name));
            // The unchanged roof keeps its material.
            using (var reader = Open(name, ActAppType.LORDERO))
                Assert.Equal(3, reader.ElementIds.Count(id => reader.ReadElement(id).Type == Element.TypeMaterial));

            host.Run<CommandStop>();
            Assert.Equal(DynamicRevitUiState.Default, host.Shown.State);
            // The link let go of its document: the name can be written again.
            using var again = DocumentCreator.CreateDocument(name, DocumentType.DOCUMENT_TYPE_ENHANCED, ActAppType.LORDERO);
            Assert.NotNull(again);
        }
        finally
        {
            ActApp.UnRegisterApp(lordero);
        }
    }

    private static double[] MeshPositions(string name)
    {
        using var reader = Open(name, ActAppType.LORDERO);
        return reader.ElementIds.Select(reader.ReadElement).Where(e => e.Type == Element.TypeMesh).SelectMany(e => e.GetValues("positions")).ToArray();
    }

    [Fact]
    public void LorderoViewStartsWithCameraSyncThatTheCommandTurnsOffAndStopsWhenTheViewerAsks()
    {
        ulong view = RegisterViewer(ActAppType.LORDERO_VIEW, new Version(1, 0));
        try
        {
            var host = run.OpenModel();
            var before = DocumentOpener.GetDocuments(DocumentType.DOCUMENT_TYPE_ENHANCED, ActAppType.LORDERO_VIEW);
            host.Run<CommandStartLorderoView>();
            Assert.Equal(new DynamicRevitUiState { State = LiveSyncState.PlayLorderoView, CameraSyncAvailable = true, CameraSyncEnabled = true }, host.Shown.State);
            Assert.Single(DocumentOpener.GetDocuments(DocumentType.DOCUMENT_TYPE_ENHANCED, ActAppType.LORDERO_VIEW).Except(before));

            host.Run<CommandCameraSync>();
            Assert.False(host.Shown.State.CameraSyncEnabled);

            // A document that starts another link type while one runs is refused.
            Assert.Throws<InvalidOperationException>(() => host.Run<CommandStart>());

            // The viewer asks to close the link: it stops on the next idle.
            NotificationListener.NotifyListeners((ulong)Notification.CloseRequested, 0);
            host.Controlled.Idle(host.Ui);
            Assert.Equal(DynamicRevitUiState.Default, host.Shown.State);
        }
        finally
        {
            ActApp.UnRegisterApp(view);
        }
    }

    [Fact]
    public void CloseSaveAsAndReloadOfTheLinkedDocument()
    {
        ulong lordero = RegisterViewer(ActAppType.LORDERO, new Version(26, 0));
        try
        {
            var host = run.OpenModel();
            var events = host.Controlled.ControlledApplication;
            host.Run<CommandStart>();
            events.Raise(new DocumentReloadedLatestEventArgs { Document = host.Document, Status = RevitAPIEventStatus.Succeeded });
            events.Raise(new DocumentSavedAsEventArgs { Document = host.Document, Status = RevitAPIEventStatus.Cancelled });
            Assert.Equal(LiveSyncState.Play, host.Shown.State.State);

            events.Raise(new DocumentSavedAsEventArgs { Document = host.Document, Status = RevitAPIEventStatus.Succeeded });
            Assert.Equal(LiveSyncState.Play, host.Shown.State.State);
            host.Document.PathName = Path.Combine(Path.GetTempPath(), $"Renamed-{Guid.NewGuid()}.rvt");
            events.Raise(new DocumentSavedAsEventArgs { Document = host.Document, Status = RevitAPIEventStatus.Succeeded });
            Assert.Equal(LiveSyncState.Stop, host.Shown.State.State);

            host.Run<CommandStart>();
            events.Raise(new DocumentClosingEventArgs { Document = host.Document });
            Assert.Equal(LiveSyncState.Stop, host.Shown.State.State);
        }
        finally
        {
            ActApp.UnRegisterApp(lordero);
        }
    }

    [Fact]
    public void HostChecksBeforeALinkStarts()
    {
        var host = run.OpenModel();
        ulong old = RegisterViewer(ActAppType.LORDERO, new Version(8, 0));
        host.Run<CommandStart>();
        ActApp.UnRegisterApp(old);
        host.Document.PathName = "";
        host.Run<CommandStart>();
        host.Ui.ActiveUIDocument!.ActiveView = null;
        host.Document.Remove(host.View.Id);
        ulong lorderoView = RegisterViewer(ActAppType.LORDERO_VIEW, new Version(1, 0));
        host.Run<CommandStartLorderoView>();
        ActApp.UnRegisterApp(lorderoView);

        Assert.Equal(["ShowLorderoNeedNewerVersion", "ShowSaveFirst", "ShowSelectView"], host.Shown.Calls);
        Assert.Equal(LiveSyncState.Stop, host.Shown.State.State);
    }

    [Fact]
    public void ColladaExportWritesTheViewsMeshesLightsAndTextures()
    {
        var host = run.OpenModel();
        var file = Path.Combine(Path.GetTempPath(), $"export-{Guid.NewGuid()}", "export.dae");
        host.Shown.ExportOptions = new OptionsExporter { FilePath = file };
        var export = host.App.ServiceProvider.GetRequiredService<ColladaExport>();

        Assert.Equal(Result.Succeeded, export.ExportAsCollada(host.Document, advanced: false));
        var dae = File.ReadAllText(file);
        Assert.Contains("name=\"1/" + host.Wall.Id.IntegerValue + "\"", dae.Replace("BasePoint/", "1/"));
        Assert.Contains("<lambert>", dae);
        // The lamp's light, at its origin, in its color filter's red.
        Assert.Contains("<translate>2 3 4</translate>", dae);
        Assert.Contains("<color>1 0 0</color>", dae);
        // The wall's texture, found beside the model, is collected beside the export.
        var texture = Path.GetFileName(Path.ChangeExtension(host.Document.PathName, ".png"));
        Assert.Contains($"<init_from>{texture}</init_from>", dae);
        Assert.True(File.Exists(Path.Combine(Path.GetDirectoryName(file)!, texture)));
        Assert.Contains("TEXCOORD", dae);
        Assert.Equal(Path.GetDirectoryName(file), export.LastExportFolder);
        Directory.Delete(Path.GetDirectoryName(file)!, true);

        host.Document.ActiveView = null;
        Assert.Equal(Result.Cancelled, export.ExportAsCollada(host.Document, advanced: false));
        Assert.Equal(["ShowSelectViewExport"], host.Shown.Calls);
    }
}
