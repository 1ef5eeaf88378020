/*
 * Logs exceptions raised in the process. First-chance exceptions are logged as warnings only when
 * they arise in this add-in's code, and unhandled exceptions are always logged as errors. On the
 * thread that ran the constructor, the code is identified by comparing Revit's active add-in id
 * with a fixed GUID. On other threads, code marks itself by calling SetInsideLorderoCode, whose
 * AsyncLocal flag flows with the async context. StartLoggingExceptions attaches both AppDomain
 * handlers.
 */
using System;
using System.Threading;
using System.Runtime.ExceptionServices;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using Microsoft.Extensions.Logging;

namespace ElraLor.LiveSync.Revit;

public sealed class ExceptionLogger : IDisposable
{
    private UIControlledApplication app;
    private ILogger<ExceptionLogger> logger;

    /// <summary>
    /// This per-thread guard stops recursion: an exception thrown while logging raises
    /// FirstChanceException again on the same thread, and that nested call only writes a console
    /// line.
    /// </summary>
    [ThreadStatic]
    static bool inExceptionHandler = false;
    static readonly AsyncLocal<bool> isInsideLorderoCode = new();
    static readonly Guid lorderoGuid = new Guid("968c26fd-c5d2-49d0-af10-5106ff036cfa");
    readonly System.Threading.Thread mainThread;
    bool isDisposed = false;

    public ExceptionLogger(UIControlledApplication app, ILogger<ExceptionLogger> logger)
    {
        this.app = app;
        this.logger = logger;

        // The thread that runs the constructor is recorded as the main thread for the add-in id
        // check.
        this.mainThread = System.Threading.Thread.CurrentThread;
    }

    public static void SetInsideLorderoCode() => isInsideLorderoCode.Value = true;

    public void StartLoggingExceptions()
    {
        AppDomain.CurrentDomain.FirstChanceException += OnFirstChanceException;
        AppDomain.CurrentDomain.UnhandledException += OnUnhandledException;
    }

    private void OnFirstChanceException(object sender, FirstChanceExceptionEventArgs args)
    {
        if (inExceptionHandler)
        {
            Console.WriteLine($"nested Exception ({args.Exception.GetType ()}) in FirstChanceException");
            return;
        }

        inExceptionHandler = true;
        try
        {
            // On the main thread, the active add-in id tells whose code is running. Other threads
            // rely on the flag set by SetInsideLorderoCode.
            if (System.Threading.Thread.CurrentThread == mainThread)
            {
                if (!isDisposed && app.ActiveAddInId?.GetGUID() != lorderoGuid)
                {
                    return;
                }
            }
            else if (!isInsideLorderoCode.Value)
            {
                return;
            }

            try
            {
                logger.LogWarning(args.Exception, "FirstChanceException");
            }
            catch
            {
                Console.WriteLine($"FirstChanceException: {args.Exception}");
            }
        }
        finally
        {
            inExceptionHandler = false;
        }
    }

    private void OnUnhandledException(object sender, UnhandledExceptionEventArgs e)
    {
        if (e.ExceptionObject is Exception ex)
        {
            logger.LogError(ex, "UnhandledException");
        }
        else
        {
            // This branch handles thrown objects that are not Exception instances; they are passed
            // as a structured log parameter.
            logger.LogError("UnhandledException {ExceptionObject}", e.ExceptionObject);
        }
    }

    public void Dispose()
    {
        isDisposed = true;
    }
}
