/*
 * Logs first-chance and unhandled exceptions from the whole AppDomain, filtering first-chance ones
 * to this add-in's own code. On the thread that created the logger, an exception counts when
 * Revit's active add-in id matches the fixed GUID; on other threads, only when
 * SetInsideLorderoCode has set the async-flowing flag. A thread-static flag stops the handler from
 * recursing when its own logging throws. Dispose only sets a flag and leaves both handlers
 * subscribed.
 */
using Autodesk.Revit.UI;
using Microsoft.Extensions.Logging;
using System;
using System.Runtime.ExceptionServices;
using System.Threading;

namespace ElraLor.LiveSync.Revit
{
	public sealed class ExceptionLogger : IDisposable
	{
		private readonly UIControlledApplication application;
		private readonly ILogger<ExceptionLogger> logger;

		/// <summary>
		/// This flows with the async context, so work started after SetInsideLorderoCode still
		/// counts as add-in code off the main thread.
		/// </summary>
		private static readonly AsyncLocal<bool> isInsideLorderoCode = new AsyncLocal<bool>();

		/// <summary>
		/// Set while OnFirstChanceException runs on this thread; an exception raised by the logging
		/// itself re-enters the handler and gets a one-line console message instead.
		/// </summary>
		[ThreadStatic]
		private static bool inExceptionHandler;

		private static readonly Guid lorderoGuid = new Guid("968c26fd-c5d2-49d0-af10-5106ff036cfa");

		private readonly Thread? mainThread;

		private bool isDisposed;

		public ExceptionLogger(UIControlledApplication app, ILogger<ExceptionLogger> logger)
		{
			application = app;
			this.logger = logger;
			// The constructing thread is taken as the main thread for the filtering in
			// OnFirstChanceException.
			mainThread = Thread.CurrentThread;
		}

		public static void SetInsideLorderoCode()
		{
			isInsideLorderoCode.Value = true;
		}

		public void StartLoggingExceptions()
		{
			AppDomain.CurrentDomain.FirstChanceException += OnFirstChanceException;
			AppDomain.CurrentDomain.UnhandledException += OnUnhandledException;
		}

		private void OnFirstChanceException(object? sender, FirstChanceExceptionEventArgs args)
		{
			if (inExceptionHandler)
			{
				Console.WriteLine($"nested Exception ({args.Exception.GetType()}) in FirstChanceException");
				return;
			}
			inExceptionHandler = true;
			try
			{
				if (Thread.CurrentThread == mainThread)
				{
					// After Dispose this check is skipped, so every main-thread first-chance
					// exception is logged.
					if (!isDisposed)
					{
						Guid? activeAddInGuid = application.ActiveAddInId?.GetGUID();
						Guid guid = lorderoGuid;
						if (!activeAddInGuid.HasValue || activeAddInGuid.GetValueOrDefault() != guid)
						{
							return;
						}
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
					// Fallback when the logger itself throws.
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
			if (e.ExceptionObject is Exception exception)
			{
				logger.LogError(exception, "UnhandledException");
			}
			else
			{
				logger.LogError("UnhandledException {ExceptionObject}", e.ExceptionObject);
			}
		}

		public void Dispose()
		{
			// Handlers stay attached; only the main-thread add-in filter changes.
			isDisposed = true;
		}
	}
}
