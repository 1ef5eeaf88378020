/*
 * Opens one new log file per provider in a temp subfolder, named from the start time and the
 * process id. Every FileLogger it creates writes to that same writer under the same lock, and one
 * logger is cached per category name.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;

using ElraLor.Abstractions.Files;

using Microsoft.Extensions.Logging;

namespace ElraLor.LiveSync.Revit.Logging;

public class FileLoggerProvider : ILoggerProvider, ISupportExternalScope
{
    private IExternalScopeProvider? scopeProvider;
    private readonly StreamWriter file;
    private readonly ConcurrentDictionary<string, FileLogger> loggers = new();
    private readonly object lockObject = new();

    public FileLoggerProvider(IFileProvider fileProvider)
    {
        var tempDir = Path.Combine(TempPath.GetRealTempPath(), "Act-3D", "LorderoPlugin", "Revit");
        var processId = Process.GetCurrentProcess().Id;
        var fileName = $"LorderoPlugin_{DateTime.Now:yyyy-MM-dd_HH-mm-ss}_{processId}.log";

        // Creates the folder before the file stream is opened inside it.
        fileProvider.GetDirectoryContents(tempDir).Create();

        var fileInfo = fileProvider.GetFileInfo(Path.Combine(tempDir, fileName));
        // CreateNew throws if the file already exists, for example when one process starts two
        // providers within the same second.
        file = new StreamWriter(fileInfo.CreateWriteStream(FileMode.CreateNew));
        // Each line reaches the file as soon as it is written, without an explicit flush.
        file.AutoFlush = true;
    }

    public void Dispose()
    {
        // Cached loggers keep this writer, so writing through them after Dispose throws
        // ObjectDisposedException.
        file.Close();
    }

    public ILogger CreateLogger(string categoryName)
    {
        // The scope provider is read when the logger is created, so loggers created before
        // SetScopeProvider keep null.
        return loggers.GetOrAdd(categoryName, name => new FileLogger(name, scopeProvider, file, lockObject));
    }

    public void SetScopeProvider(IExternalScopeProvider scopeProvider)
    {
        this.scopeProvider = scopeProvider;
    }
}
