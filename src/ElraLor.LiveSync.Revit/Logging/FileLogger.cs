/*
 * Formats each log call as one line with the local timestamp in round-trip format, thread name or
 * id, a four-letter level tag, the category name and the event id, then adds any exception text on
 * the following lines. The line is written to a writer and lock handed in from outside, so several
 * loggers can share one output. IsEnabled accepts every level, so any filtering has to happen
 * before Log is reached. Scopes are pushed to the external provider when one is set, but they are
 * not included in the written line.
 */
using Microsoft.Extensions.Logging;
using System;
using System.IO;
using System.Threading;

namespace ElraLor.LiveSync.Revit.Logging;

public class FileLogger : ILogger
{
    private readonly string name;
    private readonly IExternalScopeProvider? scopeProvider;
    private readonly TextWriter writer;
    private readonly object lockObject;

    public FileLogger(string name, IExternalScopeProvider? scopeProvider, TextWriter writer, object lockObject)
    {
        this.name = name;
        this.scopeProvider = scopeProvider;
        this.writer = writer;
        this.lockObject = lockObject;
    }

    public void Log<TState>(
        LogLevel logLevel,
        EventId eventId,
        TState state,
        Exception? exception,
        Func<TState, Exception?, string> formatter
    )
    {
        var now = DateTimeOffset.Now;
        var threadName = GetCurrentThreadName();
        var message = formatter(state, exception);

        // Example for category "LSE" at Warning: "2024-…T…+01:00 [7] warn: LSE[0] message"; the
        // event id prints as its number when it has no name.
        var logStr = $"{now:O} [{threadName}] {GetLogLevelString(logLevel)}: {name}[{eventId}] {message}";
        if (exception is not null)
            logStr = $"{logStr}{Environment.NewLine}{exception}";

        // Every logger from one provider shares this lock and writer, so lines from different
        // threads are never interleaved.
        lock (lockObject)
            writer.WriteLine(logStr);
    }

    public bool IsEnabled(LogLevel logLevel)
    {
        return true;
    }

    public IDisposable? BeginScope<TState>(TState state) => scopeProvider?.Push(state);

    private string GetCurrentThreadName()
    {
        var thread = Thread.CurrentThread;
        // Unnamed threads, such as pool threads, show their managed id instead.
        return thread.Name ?? thread.ManagedThreadId.ToString();
    }

    private static string GetLogLevelString(LogLevel logLevel)
    {
        // LogLevel.None and any value outside the enum throw, so they must not reach Log.
        return logLevel switch
        {
            LogLevel.Trace => "trce",
            LogLevel.Debug => "dbug",
            LogLevel.Information => "info",
            LogLevel.Warning => "warn",
            LogLevel.Error => "fail",
            LogLevel.Critical => "crit",
            _ => throw new ArgumentOutOfRangeException(nameof(logLevel))
        };
    }
}
