/*
 * Routes messages from the LiveSyncNET static Logger into the "LSE" logger category. Nothing is
 * forwarded until StartLogging installs the handler.
 */
using System;

using LiveSyncNET;

using Microsoft.Extensions.Logging;

using LogLevel = Microsoft.Extensions.Logging.LogLevel;

namespace ElraLor.LiveSync.Revit.Logging;

/// <summary>
/// An adapter sources LSE logs to <see cref="ILogger"/> provided by <see cref="ILoggerFactory"/>.
/// </summary>
public class LiveSyncLoggingSource
{
    private readonly ILogger logger;

    public LiveSyncLoggingSource(ILoggerFactory loggerFactory)
    {
        this.logger = loggerFactory.CreateLogger("LSE");
    }

    public void StartLogging()
    {
        // Logger is static, so this replaces any handler installed earlier in the process.
        Logger.ConsoleHandler = ConsoleHandler;
        // Messages below WARNING are not produced from here on.
        Logger.Level = LoggerLevel.WARNING;
    }

    private void ConsoleHandler(LoggerLevel level, string message)
    {
        // Logging failures are caught here and never thrown back into the library.
        try
        {
            this.logger.Log(GetLogLevel(level), message);
        }
        catch (AggregateException ex) when (ex.InnerExceptions is { Count: 1 }
                                            and [ObjectDisposedException])
        {
            // Ignore if the logger is not working anymore.
        }
        catch (Exception ex)
        {
            // Other failures go to the console, which OpenConsole may have set up.
            Console.WriteLine($"Exception during LSE logging: {ex}");
        }
    }

    /// <summary>
    /// SUCCESS and PERF have no counterpart and become Information, as does any unlisted level.
    /// </summary>
    private static LogLevel GetLogLevel(LoggerLevel level) => level switch
    {
        LoggerLevel.INFO => LogLevel.Information,
        LoggerLevel.SUCCESS => LogLevel.Information,
        LoggerLevel.ERROR => LogLevel.Error,
        LoggerLevel.WARNING => LogLevel.Warning,
        LoggerLevel.PERF => LogLevel.Information,
        LoggerLevel.EXTRA_VERBOSE => LogLevel.Trace,
        _ => LogLevel.Information,
    };
}
