/*
 * Runs the plugin inside Revit by building a dependency injection container when Revit starts,
 * starting the logging services, and deferring the rest of startup until Revit first runs an
 * external event, because a UIApplication only exists from that point on. OnStartup creates and
 * raises that event before building the container. The event's handler stores the UIApplication
 * and calls OnLateStartup, which registers the app and starts LiveSyncManager. OnShutdown shuts
 * down the UI and the manager, then disposes the container. All three methods share the
 * serviceProvider and logger fields, which OnStartup sets.
 */
using System;
using System.Runtime.InteropServices;
using ElraLor.LiveSync.Revit.Dialogs;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.UI;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace ElraLor.LiveSync.Revit;

public class LorderoApplication : IExternalApplication
{
    /// <summary>
    /// Assigned in OnStartup; OnLateStartup and OnShutdown resolve everything through it.
    /// </summary>
    ServiceProvider serviceProvider = null!;
    /// <summary>
    /// Set only after the container resolves a logger, so failures before that point are written to
    /// the console instead.
    /// </summary>
    ILogger logger = null!;

    public IServiceProvider ServiceProvider => serviceProvider;
    /// <summary>
    /// Invoked after ConfigureServices, so any registration it adds for an already registered
    /// service becomes the one GetService returns, because the last registration wins.
    /// </summary>
    internal Action<IServiceCollection>? ConfigureServicesOverride { get; set; }

    public Result OnStartup(UIControlledApplication application)
    {
        try
        {
            // Captured by the event closure and stays null until Revit executes the event.
            UIApplication? uiApplication = null;
            // Declared before the lambda so the closure can free the handle that is assigned just
            // below.
            var handle = new GCHandle();

            var earlyEvent = ExternalEvent.Create(new LateStartEvent(app => {
                handle.Free();
                uiApplication = app;
                OnLateStartup();
            }));

            // A Normal handle keeps the ExternalEvent reachable after OnStartup returns, so it is
            // not collected before Revit runs it; the handler frees the handle once it runs.
            handle = GCHandle.Alloc(earlyEvent, GCHandleType.Normal);
            // Raise only queues the request, and OnLateStartup relies on running after this method
            // has built the container.
            earlyEvent.Raise();

            var collection = new ServiceCollection();
            collection.AddSingleton(application);
            collection.AddSingleton(application.ControlledApplication);
            // Until the event has run, this factory throws on every resolve, because an exception
            // from a singleton factory is not cached; after the first successful resolve the same
            // instance is returned.
            collection.AddSingleton((provider) => uiApplication ?? throw new InvalidOperationException("can't access UIApplication yet"));
            // Derived from UIApplication, so it is unavailable before late startup for the same
            // reason.
            collection.AddSingleton((provider) => provider.GetRequiredService<UIApplication>().Application);
            ConfigureServices(collection);
            ConfigureServicesOverride?.Invoke(collection);
            serviceProvider = collection.BuildServiceProvider();
        }
        catch (Exception ex)
        {
            // No logger exists yet, so the console is the only output.
            Console.WriteLine($"Exception configuring services: {ex}");
            return Result.Failed;
        }

        try
        {
            // This is the first resolve from the container, so errors in the logging configuration
            // surface here.
            logger = serviceProvider.GetRequiredService<ILogger<LorderoApplication>>();
            logger.LogInformation("OnStartup");
        }
        catch (Exception ex)
        {
            Console.WriteLine(ex);
            return Result.Failed;
        }

        try
        {
            var exceptionLogger = serviceProvider.GetRequiredService<ExceptionLogger>();
            exceptionLogger.StartLoggingExceptions();

            // Resolved optionally because EventLogger is registered only when the DEBUG
            // configuration runs; in other builds this is null and the call is skipped.
            var eventLogger = serviceProvider.GetService<EventLogger>();
            eventLogger?.StartLogging();

            var liveSyncLoggingSource = serviceProvider.GetRequiredService<Logging.LiveSyncLoggingSource>();
            liveSyncLoggingSource.StartLogging();

            // touch some services to enforce their construction
            _ = serviceProvider.GetRequiredService<Threading.IApiDispatcher>();
            _ = serviceProvider.GetRequiredService<IRevitLiveUi>();

            return Result.Succeeded;
        }
        catch (Exception ex)
        {
            logger.LogCritical(ex, "OnStartup failed");
            return Result.Failed;
        }
    }

    public void OnLateStartup()
    {
        try
        {
            // Runs from the LateStartEvent handler, so UIApplication and Application can now be
            // resolved.
            logger.LogInformation("OnLateStartup");

            var application = ServiceProvider.GetRequiredService<UIControlledApplication>();
            var version = ServiceProvider.GetRequiredService<LorderoVersionInformation>();
            var act = ServiceProvider.GetRequiredService<LiveSync.IActApp>();
            // Version.Parse throws if the file version string is not numeric; the catch below then
            // logs the exception and skips manager startup.
            act.RegisterApp(
              LiveSyncNET.ActAppType.Revit,
              LiveSyncNET.ActAppVariant.Commercial,
              LiveSyncNET.ActAppRole.Plugin,
              Version.Parse(version.AssemblyVersion)
            );
            var manager = ServiceProvider.GetRequiredService<LiveSync.LiveSyncManager>();
            manager.OnStartup(application);
        }
        catch (Exception ex)
        {
            // This method has no Result to return, so a failure is only logged.
            logger.LogCritical(ex, "OnLateStartup failed");
        }
    }

    /// <summary>
    /// The UI and the manager shut down while the container still exists, and the container is
    /// disposed last.
    /// </summary>
    public Result OnShutdown(UIControlledApplication application)
    {
        try
        {
            logger.LogInformation("OnShutdown");

            var liveUi = ServiceProvider.GetRequiredService<IRevitLiveUi>();
            liveUi.OnShutdown(application);

            var manager = ServiceProvider.GetRequiredService<LiveSync.LiveSyncManager>();
            manager.OnShutdown(application);

            // dispose at the very end since most services need it for execution
            serviceProvider.Dispose();
            return Result.Succeeded;
        }
        catch (Exception ex)
        {
            // When an earlier step throws, the container is left undisposed.
            logger.LogCritical(ex, "OnShutdown failed");
            return Result.Failed;
        }
    }

    /// <summary>
    /// Calls to the Conditional methods below are compiled out unless their symbol is defined. With
    /// DEBUG defined, this adds the debug-only services and console plus file logging; with RELEASE
    /// defined, it adds file logging at Information level.
    /// </summary>
    void ConfigureServices(IServiceCollection collection)
    {
        ConfigureServicesDebug(collection);
        ConfigureLoggingDebug(collection);
        ConfigureLoggingRelease(collection);

        collection.AddSingleton<ExceptionLogger>();

        collection.AddTransient<Logging.LiveSyncLoggingSource>();

        collection.AddTransient<Abstractions.Files.IFileProvider, Abstractions.Files.NativeFileProvider>();
        collection.AddTransient<Abstractions.Processes.IProcessProvider, Abstractions.Processes.NativeProcessProvider>();
        collection.AddTransient<Abstractions.Registry.IRegistryProvider, Abstractions.Registry.NativeRegistryProvider>();
        collection.AddTransient<LiveSync.IActApp, LiveSync.NativeActApp>();
        // Both singletons are resolved eagerly at the end of OnStartup.
        collection.AddSingleton<IRevitLiveUi, RevitLiveUi>();
        collection.AddSingleton<Threading.IApiDispatcher, Threading.ApiDispatcher>();

        collection.AddSingleton<LiveSync.LiveSyncManager>();
        collection.AddSingleton<LiveSync.LorderoViewManager>();

        collection.AddSingleton<Export.ColladaExport>();
        collection.AddTransient<Export.AdditionalRenderAppearancePaths>();
        collection.AddTransient<RevitWindowUtility>();

        collection.AddSingleton<LorderoVersionInformation>();
        // Factory registrations run on first resolve and depend only on services that exist from
        // startup.
        collection.AddSingleton((services) => RevitVersionInformation.Create(services.GetRequiredService<ControlledApplication>()));
        collection.AddSingleton((services) => RevitMainWindow.Create(services.GetRequiredService<UIControlledApplication>()));
        collection.AddSingleton((services) => EndPoints.Create(services.GetRequiredService<RevitVersionInformation>(), services.GetRequiredService<LorderoVersionInformation>()));

        collection.AddTransient<Commands.CommandAbout>();
        collection.AddTransient<Commands.CommandAboutLorderoView>();
        collection.AddTransient<Commands.CommandCameraSync>();
        collection.AddTransient<Commands.CommandEmpty>();
        collection.AddTransient<Commands.CommandExport>();
        collection.AddTransient<Commands.CommandSettings>();
        collection.AddTransient<Commands.CommandStart>();
        collection.AddTransient<Commands.CommandStartLorderoView>();
        collection.AddTransient<Commands.CommandStop>();

        collection.AddTransient<DialogAbout>();
        collection.AddTransient<DialogAboutLorderoView>();
        collection.AddTransient<DialogExporter>();
        collection.AddTransient<DialogExporterEx>();
        collection.AddTransient<DialogOptionsLive>();
        collection.AddTransient<DialogOptionsLiveEx>();
    }

    [System.Diagnostics.Conditional("DEBUG")]
    void ConfigureServicesDebug(IServiceCollection collection)
    {
        collection.AddTransient<Commands.CommandGenerateAssetPropertyNameConstants>();
        collection.AddTransient<Export.Materials.AssetPropertyNameConstantsGenerator>();
    }

    [System.Diagnostics.Conditional("DEBUG")]
    void ConfigureLoggingDebug(IServiceCollection collection)
    {
        // Opens the console window while services are still being registered, before the container
        // is built.
        Logging.ConsoleWindow.OpenConsole();
        Logging.ConsoleWindow.EnableColors();

        collection.AddLogging(builder => builder
          .AddSimpleConsole(options => {
              options.IncludeScopes = true;
              options.TimestampFormat = "HH:mm:ss.ffff ";
          })
          .SetMinimumLevel(LogLevel.Debug)
          .AddFilter(typeof(EventLogger).FullName, LogLevel.Trace)
          .AddFilter<Logging.FileLoggerProvider>("LSE", LogLevel.Trace)
        );

        // The logger factory uses every registered ILoggerProvider, so the file provider runs
        // alongside the console provider.
        collection.AddSingleton<ILoggerProvider, Logging.FileLoggerProvider>();
        collection.AddTransient<EventLogger>();
    }

    [System.Diagnostics.Conditional("RELEASE")]
    void ConfigureLoggingRelease(IServiceCollection collection)
    {
        collection.AddLogging(builder => builder
          .SetMinimumLevel(LogLevel.Information)
        );

        collection.AddSingleton<ILoggerProvider, Logging.FileLoggerProvider>();
    }

    /// <summary>
    /// Adapts a delegate to IExternalEventHandler so OnStartup can pass a closure to
    /// ExternalEvent.Create.
    /// </summary>
    class LateStartEvent : IExternalEventHandler
    {
        Action<UIApplication> method;

        public LateStartEvent(Action<UIApplication> method)
        {
            this.method = method;
        }

        public void Execute(UIApplication app)
        {
            method(app);
        }

        public string GetName()
        {
            return "Start Lordero Plugin";
        }
    }
}
