/*
 * Checks the rules the LiveSync export and connection code rests on. These cover option round
 * trips through an in-memory registry, string hashing, color conversion, scene path equality and
 * decal removal. They also cover the dispatcher that runs queued work on the host's Idle event,
 * logging of a failed document opening, and fault reporting for tasks that are not awaited.
 */
using System.Numerics;
using ElraLor.LiveSync.Revit;
using ElraLor.LiveSync.Revit.Export;
using ElraLor.LiveSync.Revit.LiveSync;
using ElraLor.LiveSync.Revit.Model;
using ElraLor.LiveSync.Revit.Threading;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.UI;
using Xunit;

namespace ElraLor.Tests;

/// <summary>The rules that the jobs rest on.</summary>
[Collection("LiveSync apps")]
public class RulesTests
{
    [Fact]
    public void OptionsAreSavedToAndReadBackFromTheRegistry()
    {
        var registry = new MemoryRegistry();
        var live = new OptionsLive();
        live.LoadFromRegistry(registry);
        // A fresh registry yields the defaults: camera sync on start is on and edge export is off.
        Assert.True(live.CameraSyncOnStart);
        Assert.False(live.ExportEdges);
        live.InsertionPoint = 1;
        live.CameraSyncOnStart = false;
        live.SaveToRegistry(registry);

        var liveBack = new OptionsLive();
        liveBack.LoadFromRegistry(registry);
        Assert.Equal(1, liveBack.InsertionPoint);
        Assert.False(liveBack.CameraSyncOnStart);
        // ApplyCustomRunProperties sets ExportEdges from the connection type: off for LorderoPro
        // and on for LorderoView, whatever was loaded.
        liveBack.ApplyCustomRunProperties(LiveSyncConnectionType.LorderoPro);
        Assert.False(liveBack.ExportEdges);
        liveBack.ApplyCustomRunProperties(LiveSyncConnectionType.LorderoView);
        Assert.True(liveBack.ExportEdges);

        var exporter = new OptionsExporter { StrictMode = true, CollectTextures = false, InsertionPoint = InsertionPointSelection.Survey };
        exporter.SaveToRegistry(registry);
        var exporterBack = new OptionsExporter();
        exporterBack.LoadFromRegistry(registry);
        Assert.True(exporterBack.StrictMode);
        Assert.False(exporterBack.CollectTextures);
        Assert.Equal(InsertionPointSelection.Survey, exporterBack.InsertionPoint);
    }

    [Fact]
    public void HashesAndColors()
    {
        // The string's UTF-16 bytes, hashed into eight bytes.
        var hash = new byte[8];
        Windows.Win32.PInvoke.HashData(System.Text.Encoding.Unicode.GetBytes("material/3"), hash);
        // HashString must equal those eight hash bytes read as one UInt64.
        Assert.Equal(BitConverter.ToUInt64(hash), LiveSyncUtils.HashString("material/3"));

        Assert.Equal(new Vector3(1, 0, 0), new Autodesk.Revit.DB.Color(255, 0, 0).ToVector());
        // At 1500 K red stays full and blue is zero; at 12000 K blue is full and red drops below
        // one.
        var warm = ColorTools.ConvertColorTemperatureToRgb(1500);
        var cold = ColorTools.ConvertColorTemperatureToRgb(12000);
        Assert.Equal(1, warm.X);
        Assert.Equal(0, warm.Z);
        Assert.Equal(1, cold.Z);
        Assert.True(cold.X < 1);
        // White must give a luminance of 1 to five decimal places.
        Assert.Equal(1, ColorTools.GetColorLuminance(Vector3.One), 5);
    }

    [Fact]
    public void ScenePathsAndDecalRemoval()
    {
        var root = new ScenePath(new SpecialSceneId { Name = "root" }, null);
        // Paths compare by value, so separate instances with the same id and an equal parent chain
        // are equal; a missing parent makes them differ.
        Assert.Equal(new ScenePath(new ElementSceneId { Id = 1 }, root), new ScenePath(new ElementSceneId { Id = 1 }, new ScenePath(new SpecialSceneId { Name = "root" }, null)));
        Assert.NotEqual(new ScenePath(new ElementSceneId { Id = 1 }, root), new ScenePath(new ElementSceneId { Id = 1 }, null));

        var wall = new SceneNode { Id = new ElementSceneId { Id = 1 }, Transform = Matrix4x4.Identity };
        wall.Children[new DecalSceneId { Id = 7 }] = new SceneNode { Id = new DecalSceneId { Id = 7 }, Transform = Matrix4x4.Identity };
        var scene = new SceneNode { Id = root.Id, Transform = Matrix4x4.Identity };
        scene.Children[wall.Id] = wall;

        // With no matching decal the same node comes back; removing decal 7 builds a new tree and
        // leaves the original wall still holding its decal child.
        Assert.Same(scene, scene.WithDecalsRemoved([8]));
        var without = scene.WithDecalsRemoved([7]);
        Assert.NotSame(scene, without);
        Assert.Empty(without.Children[wall.Id].Children);
        Assert.Single(wall.Children);
    }

    [Fact]
    public async Task DispatcherRunsOnTheHostsIdleAndReportsFaults()
    {
        var controlled = new UIControlledApplication(new ControlledApplication());
        var ui = new UIApplication(controlled);
        var dispatcher = new ApiDispatcher();

        // Three requests are queued: a value, a throwing action, and one whose token is cancelled
        // before the host runs; none completes until Idle fires.
        var answer = dispatcher.InvokeAsync(() => 42, CancellationToken.None);
        var failing = dispatcher.InvokeAsync(new Action(() => throw new InvalidOperationException("boom")), CancellationToken.None);
        using var cancel = new CancellationTokenSource();
        var cancelled = dispatcher.InvokeAsync(() => 1, cancel.Token);
        cancel.Cancel();
        Assert.False(answer.IsCompleted);

        // One Idle call drains the whole queue: the value arrives, the exception surfaces on its
        // task, and the cancelled request ends cancelled.
        controlled.Idle(ui);
        Assert.Equal(42, await answer);
        await Assert.ThrowsAsync<InvalidOperationException>(() => failing);
        await Assert.ThrowsAnyAsync<OperationCanceledException>(() => cancelled);

        // A new request after the queue drained raises the event again.
        var again = dispatcher.InvokeAsync(() => 2, CancellationToken.None);
        controlled.Idle(ui);
        Assert.Equal(2, await again);
    }

    [Fact]
    public void EventLoggerLogsAnOpeningThatFailedWithoutADocument()
    {
        var controlled = new UIControlledApplication(new ControlledApplication());
        new EventLogger(controlled, Microsoft.Extensions.Logging.Abstractions.NullLogger<EventLogger>.Instance).StartLogging();
        // A failed opening carries no document, and the test passes as long as raising the event
        // does not throw.
        controlled.ControlledApplication.Raise(new Autodesk.Revit.DB.Events.DocumentOpenedEventArgs { Status = Autodesk.Revit.DB.Events.RevitAPIEventStatus.Failed });
    }

    [Fact]
    public void FireAndForgetReportsOnlyFaults()
    {
        var reported = new List<Exception>();
        // The completed task reports nothing; the faulted one is reported with its original
        // exception as the InnerException.
        Task.CompletedTask.FireAndForget(reported.Add);
        var fault = Task.FromException(new InvalidOperationException("late"));
        fault.FireAndForget(reported.Add);
        // The report arrives asynchronously, so the test polls for up to 5000 ms.
        Assert.True(SpinWait.SpinUntil(() => reported.Count > 0, 5000));
        Assert.IsType<InvalidOperationException>(Assert.Single(reported).InnerException);
    }
}
