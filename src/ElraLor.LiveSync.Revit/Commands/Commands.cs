/*
 * Ribbon commands, split in two: the host creates a CommandBase for a button, which finds the
 * running application among the loaded ones and resolves its handler from that application's
 * services, and the handler does the work on the sync manager, the exporter or a dialog. Handlers
 * take their dependencies through primary constructors, so each handler and what it needs must be
 * registered in the service collection.
 */
using System.IO;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using ElraLor.LiveSync.Revit.Dialogs;
using ElraLor.LiveSync.Revit.Export;
using ElraLor.LiveSync.Revit.LiveSync;
using Microsoft.Extensions.DependencyInjection;

namespace ElraLor.LiveSync.Revit.Commands;

/// <summary>
/// A ribbon command's work, resolved from the application's services each time it runs.
/// </summary>
public interface IExternalCommandHandler
{
    Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements);
}

/// <summary>
/// The class that the host makes for a button: it finds the running application and hands the
/// command to its handler.
/// </summary>
public class CommandBase<THandler> : IExternalCommand where THandler : IExternalCommandHandler
{
    public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
    {
        // The application must be in LoadedApplications, where the host puts it after startup.
        var application = LorderoApplicationWrapper.FindApplication(commandData.Application.LoadedApplications);
        // GetRequiredService throws when THandler isn't registered.
        return application.ServiceProvider.GetRequiredService<THandler>().Execute(commandData, ref message, elements);
    }
}

/// <summary>
/// Reports every command available, whatever the selection or whether a document is open.
/// </summary>
public class CommandAvailabilityAll : IExternalCommandAvailability
{
    public bool IsCommandAvailable(UIApplication applicationData, CategorySet selectedCategories) => true;
}

/// <summary>Start, pause and resume the link of the given type on the active document.</summary>
public abstract class CommandStartBase(LiveSyncManager manager, LiveSyncConnectionType connectionType) : IExternalCommandHandler
{
    public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
    {
        var uiDocument = commandData.Application.ActiveUIDocument;
        // With no active document the command cancels without touching the manager.
        if (uiDocument == null)
            return Result.Cancelled;
        manager.StartPauseResume(uiDocument, connectionType);
        return Result.Succeeded;
    }
}

/// <summary>
/// The two start commands differ only by the connection type passed to the base.
/// </summary>
public class CommandStart(LiveSyncManager manager) : CommandStartBase(manager, LiveSyncConnectionType.LorderoPro);

public class CommandStartLorderoView(LiveSyncManager manager) : CommandStartBase(manager, LiveSyncConnectionType.LorderoView);

public class CommandStop(LiveSyncManager manager) : IExternalCommandHandler
{
    public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
    {
        manager.StopAllConnections();
        return Result.Succeeded;
    }
}

public class CommandCameraSync(LiveSyncManager manager) : IExternalCommandHandler
{
    public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
    {
        // Each press flips camera sync.
        manager.CameraSync = !manager.CameraSync;
        return Result.Succeeded;
    }
}

/// <summary>The status button shows the state and does nothing.</summary>
public class CommandEmpty : IExternalCommandHandler
{
    public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements) => Result.Succeeded;
}

public class CommandExport(ColladaExport colladaExport) : IExternalCommandHandler
{
    /// <summary>
    /// A null active document is passed on as a null document; the exporter decides the result.
    /// </summary>
    public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements) =>
        colladaExport.ExportAsCollada(commandData.Application.ActiveUIDocument?.Document, advanced: false);
}

/// <summary>With Shift held, the settings dialog shows all options.</summary>
public class CommandSettings(IServiceProvider services) : IExternalCommandHandler
{
    public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
    {
        // The Shift key is read when the command runs; held, it picks the dialog with every
        // option.
        DialogOptionsLive dialog = System.Windows.Forms.Control.ModifierKeys.HasFlag(System.Windows.Forms.Keys.Shift)
            ? services.GetRequiredService<DialogOptionsLiveEx>()
            : services.GetRequiredService<DialogOptionsLive>();
        // Cancelled when the dialog closes without OK, so nothing was saved.
        return dialog.InitializeAndShow() ? Result.Succeeded : Result.Cancelled;
    }
}

/// <summary>Shows an about box.</summary>
public abstract class CommandAboutBase(AboutDialog dialog) : IExternalCommandHandler
{
    public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
    {
        dialog.ShowDialog();
        return Result.Succeeded;
    }
}

public class CommandAbout(DialogAbout dialog) : CommandAboutBase(dialog);

public class CommandAboutLorderoView(DialogAboutLorderoView dialog) : CommandAboutBase(dialog);

/// <summary>DEBUG builds only: saves the generated constants beside the model.</summary>
public class CommandGenerateAssetPropertyNameConstants(Export.Materials.AssetPropertyNameConstantsGenerator generator) : IExternalCommandHandler
{
    public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
    {
        var document = commandData.Application.ActiveUIDocument?.Document;
        // An unsaved document has no folder to write beside, so it cancels.
        if (document == null || string.IsNullOrEmpty(document.PathName))
            return Result.Cancelled;
        // Overwrites any file of that name in the model's folder.
        File.WriteAllText(Path.Combine(Path.GetDirectoryName(document.PathName)!, "AssetPropertyNameConstants.cs"), generator.Generate(document));
        return Result.Succeeded;
    }
}
