/*
 * Exports the active 3D view of a Revit document to a COLLADA file. ExportAsCollada first checks
 * for a document and a 3D active view. It then gets options from a dialog whose starting folder is
 * remembered in LastExportFolder between calls. ExportView walks the view with Revit's
 * CustomExporter into a scene graph and a material table, and a sun position is computed in the
 * same coordinate system. These are pushed through a LiveSync connector into a newly created
 * document. That document is then reopened by id and saved by ColladaExporter, with settings that
 * include a PNG thumbnail of the view.
 */
using ElraLor.Abstractions.Files;
using ElraLor.Abstractions.Registry;
using ElraLor.LiveSync.Revit.Export;
using ElraLor.LiveSync.Revit.LiveSync;
using ElraLor.LiveSync.Revit.Model;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using LiveSyncNET;
using LiveSyncNET.Collada;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;

namespace ElraLor.LiveSync.Revit.Export;

public class ColladaExport
{
    private readonly ILoggerFactory loggerFactory;
    private readonly IRevitLiveUi revitLiveUi;
    private readonly IFileProvider fileProvider;
    private readonly IRegistryProvider registryProvider;
    private readonly AdditionalRenderAppearancePaths additionalRenderAppearancePaths;
    private readonly RevitVersionInformation revitVersion;
    private readonly LorderoVersionInformation lorderoVersion;
    private readonly RevitWindowUtility revitWindowUtility;
    private readonly IActApp actApp;

    public ColladaExport(
        ILoggerFactory loggerFactory,
        IRevitLiveUi revitLiveUi,
        IFileProvider fileProvider,
        IRegistryProvider registryProvider,
        AdditionalRenderAppearancePaths additionalRenderAppearancePaths,
        RevitVersionInformation revitVersion,
        LorderoVersionInformation lorderoVersion,
        RevitWindowUtility revitWindowUtility,
        IActApp actApp)
    {
        this.loggerFactory = loggerFactory;
        this.revitLiveUi = revitLiveUi;
        this.fileProvider = fileProvider;
        this.registryProvider = registryProvider;
        this.additionalRenderAppearancePaths = additionalRenderAppearancePaths;
        this.revitVersion = revitVersion;
        this.lorderoVersion = lorderoVersion;
        this.revitWindowUtility = revitWindowUtility;
        this.actApp = actApp;
    }

    /// <summary>
    /// Set only when the options dialog is confirmed, to the chosen file's directory. It is offered
    /// as the next dialog's starting folder, and the document's own folder is used when it is null
    /// or empty.
    /// </summary>
    public string? LastExportFolder { get; set; }

    /// <summary>
    /// Returns Cancelled, with nothing written, when there is no document, when the active view is
    /// not 3D (after prompting the user) or when the dialog is dismissed. Otherwise it returns
    /// Succeeded or Failed from SaveAsCollada. The advanced flag only reaches the options dialog.
    /// </summary>
    public Result ExportAsCollada(Document? document, bool advanced)
    {
        if (document is null)
        {
            return Result.Cancelled;
        }

        // The as cast yields null for any active view that is not a View3D, such as a plan, a
        // sheet or a schedule.
        View3D? view = document.ActiveView as View3D;
        if (view is null)
        {
            revitLiveUi.ShowSelectViewExport();
            return Result.Cancelled;
        }

        if (!TryGetOptionsForExport(document, advanced, out OptionsExporter? exportingOptions))
        {
            return Result.Cancelled;
        }

        (SceneNode scene, Dictionary<SceneMaterialId, Export.Materials.MaterialData> materials) = ExportView(view, exportingOptions);
        // Uses the same survey-or-base-point choice as ExportView, so the sun and the geometry
        // share one frame.
        SunPosition sun = new SunPositionExporter().ExportSun(view, CoordinateSystem(exportingOptions));

        using DocumentWriter writer = DocumentCreator.CreateDocument($"{Guid.NewGuid()}.dae");
        using LiveSyncDocumentConnector connector = new(loggerFactory.CreateLogger<LiveSyncDocumentConnector>(), fileProvider, actApp)
        {
            Document = writer,
            SkipInteriorDetails = exportingOptions.SkipInteriorDetails,
        };
        // Fills the writer with the scene, materials and sun. This has to happen before the reader
        // below opens the same document by writer.DocumentId.
        connector.Send(scene, materials, sun);

        // May be null if image export failed, in which case the settings simply carry no
        // thumbnail.
        byte[]? img = GenerateThumbnail(document, view);
        ColladaSettings settings = new()
        {
            FilePath = exportingOptions.FilePath,
            CollectTextures = exportingOptions.CollectTextures,
            EmbedTextures = exportingOptions.EmbedTextures,
            ExportNodes = exportingOptions.ExportNodes,
            ExportLights = exportingOptions.ExportLights,
            StrictMode = exportingOptions.StrictMode,
            CreateFakeAlbedo = true,
            PluginName = "LiveSyncForRevit v" + lorderoVersion.AssemblyBuildVersion,
            Thumbnail = img,
        };
        // Extras store the insertion point, skip flag, view name and Revit version alongside the
        // geometry.
        settings.SetExtras("insertion_point", exportingOptions.InsertionPoint);
        settings.SetExtras("skip_interior_details", exportingOptions.SkipInteriorDetails);
        settings.SetExtras("view_name", view.Name);
        settings.SetExtras("revit_version", revitVersion.RevitNumber);

        using DocumentReader reader = DocumentOpener.OpenDocument(writer.DocumentId);
        Monitor.WaitForMonitor();
        Result result = ColladaExporter.SaveAsCollada(settings, reader) ? Result.Succeeded : Result.Failed;
        // Only the succeed-or-fail path sets status text; the early Cancelled returns leave it
        // untouched.
        revitWindowUtility.SetStatusText("Collada export finished, result: " + (result == Result.Succeeded ? "success" : "failure"));
        return result;
    }

    /// <summary>
    /// Suggests the document's name with a .dae extension. For example, Tower.rvt in folder P gives
    /// Tower.dae with starting folder P when nothing is remembered. An unsaved document has an
    /// empty PathName, becomes untitled.rvt and so untitled.dae, and its directory name is empty.
    /// </summary>
    private bool TryGetOptionsForExport(Document document, bool advanced, [System.Diagnostics.CodeAnalysis.NotNullWhen(true)] out OptionsExporter? exportingOptions)
    {
        string fileName = document.PathName;
        if (string.IsNullOrEmpty(fileName))
        {
            fileName = "untitled.rvt";
        }

        string outputFileName = Path.GetFileNameWithoutExtension(fileName) + ".dae";

        string? folder = LastExportFolder;
        if (string.IsNullOrEmpty(folder))
        {
            folder = Path.GetDirectoryName(fileName);
        }

        exportingOptions = revitLiveUi.ShowOptionsExporter(advanced, outputFileName, folder);

        if (exportingOptions is not null)
        {
            // Remembered only on confirmation; a cancelled dialog keeps the previous folder.
            LastExportFolder = Path.GetDirectoryName(exportingOptions.FilePath);
            return true;
        }

        return false;
    }

    /// <summary>
    /// Renders a 128-pixel PNG of the view through a temp file. The empty temp file is deleted
    /// once the image is exported, and the image after a successful read or after any exception.
    /// </summary>
    private byte[]? GenerateThumbnail(Document document, Autodesk.Revit.DB.Element view)
    {
        byte[]? imageBytes = null;
        string fullFileName = "";
        try
        {
            // Creates a zero-byte file with a unique name, whose path only seeds the image file
            // name.
            fullFileName = Path.GetTempFileName();
            ImageExportOptions options = new()
            {
                ZoomType = ZoomFitType.FitToPage,
                PixelSize = 128,
                ImageResolution = ImageResolution.DPI_72,
                FitDirection = FitDirectionType.Horizontal,
                ExportRange = ExportRange.SetOfViews,
                HLRandWFViewsFileType = ImageFileType.PNG,
                ShadowViewsFileType = ImageFileType.PNG,
                FilePath = fullFileName,
            };
            // Restricts the export to this one view.
            options.SetViewsAndSheets([view.Id]);
            document.ExportImage(options);
            // The empty temp file only lends its name to the image, so it goes now.
            fileProvider.GetFileInfo(fullFileName).Delete();
            // Revit appends a view-derived name to the given path. For example, temp file
            // tmpA1.tmp in folder T becomes T/tmpA1 plus GetFileName's result plus .png.
            fullFileName = Path.Combine(Path.GetDirectoryName(fullFileName) ?? string.Empty,
                                        Path.GetFileNameWithoutExtension(fullFileName) + ImageExportOptions.GetFileName(document, view.Id) + ".png");
            IFileInfo fileInfo = fileProvider.GetFileInfo(fullFileName);
            if (fileInfo.Exists)
            {
                imageBytes = fileInfo.ReadAllBytes();
                fileInfo.Delete();
                fullFileName = "";
            }
        }
        catch (Exception)
        {
            // Here fullFileName is empty if GetTempFileName threw, still the temp path if export
            // or naming threw, or the PNG path if reading failed. Only an existing file is
            // deleted, and the method then returns null.
            IFileInfo fileInfo = fileProvider.GetFileInfo(fullFileName);
            if (fileInfo.Exists)
            {
                fileInfo.Delete();
            }
        }
        return imageBytes;
    }

    /// <summary>
    /// CustomExporter drives ExportContext's callbacks over the view's 3D geometry. The exporter
    /// reuses the two caches, and the material cache holds the default material entry before any
    /// element is visited.
    /// </summary>
    private (SceneNode, Dictionary<SceneMaterialId, Export.Materials.MaterialData>) ExportView(View3D view, OptionsExporter exportingOptions)
    {
        Document document = view.Document;
        var textureFileFinder = new TextureFileFinder(document, loggerFactory.CreateLogger<ElraLor.LiveSync.Revit.Export.TextureFileFinder>(), registryProvider, fileProvider, additionalRenderAppearancePaths);
        var materialExporter = new Materials.MaterialExporter(loggerFactory.CreateLogger<ElraLor.LiveSync.Revit.Export.Materials.MaterialExporter>(), textureFileFinder);
        var lightExporter = new LightExporter();
        Dictionary<SceneId, SceneNode> cachedMeshes = [];
        Dictionary<SceneMaterialId, Materials.MaterialData> cachedMaterials = new()
        {
            { Materials.MaterialExporter.DefaultMaterialId, Materials.MaterialExporter.DefaultMaterial },
        };
        ExportContext context = new(loggerFactory.CreateLogger<ExportContext>(), document, materialExporter, lightExporter, cachedMeshes, cachedMaterials, CoordinateSystem(exportingOptions));
        var exporter = new CustomExporter(document, context)
        {
            IncludeGeometricObjects = true,
            ShouldStopOnError = true,
            Export2DIncludingAnnotationObjects = false,
            Export2DGeometricObjectsIncludingPatternLines = false,
        };
        exporter.Export(view);
        return (context.GetScene(), context.CachedMaterials);
    }

    /// <summary>
    /// Only Survey selects SurveyPoint; every other InsertionPointSelection value maps to
    /// BasePoint.
    /// </summary>
    private DocumentCoordinateSystem CoordinateSystem(OptionsExporter options) => options.InsertionPoint == InsertionPointSelection.Survey ?
        DocumentCoordinateSystem.SurveyPoint : DocumentCoordinateSystem.BasePoint;
}
