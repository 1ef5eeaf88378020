namespace LiveSyncNET
{
    using LiveSync;
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Runtime.InteropServices;

    /// <summary>
    /// This one is used for internal api DLL logger
    /// </summary>
    public delegate void LoggerConsoleDelegate(LoggerLevel level, [MarshalAs(UnmanagedType.LPWStr)] string message);


    /// <summary>
    /// Keeps the managed logger callback alive while it is in use.
    /// </summary>
    /// <seealso cref="LiveSyncNET.Logger" />
    internal sealed partial class LoggerConsoleHelper : IDisposable
    {
        /// <summary>
        /// Holds the delegate so it cannot be collected while native code may still call it.
        /// </summary>
        protected LoggerConsoleDelegate managed_callback;
        protected System.Runtime.InteropServices.GCHandle gch_managed;

        public LoggerConsoleHelper(LoggerConsoleDelegate cb)
        {
            managed_callback = cb;
            // A null callback gets no handle, and Dispose then frees nothing.
            if (cb != null)
            {
                // The handle keeps the delegate reachable until Dispose frees it.
                gch_managed = System.Runtime.InteropServices.GCHandle.Alloc(managed_callback);
            }
            GC.KeepAlive(this);
        }
        private void native_dispose()
        {
            // Guarded so that repeated Dispose calls are harmless.
            if (gch_managed.IsAllocated)
            {
                gch_managed.Free();
            }
            GC.KeepAlive(this);
        }
        protected void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                native_dispose();
            }
        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
            GC.KeepAlive(this);
        }
    }
    /// <summary>
    /// This class is used by DLL internals
    /// C style logger. ie. logger supporting printf style entires.
    /// </summary>
    public static partial class Logger
    {
        /// <summary>
        /// Holds the helper so the registered logging callback stays alive; null means none is
        /// held.
        /// </summary>
        internal static LoggerConsoleHelper helper = null;

        /// <summary>
        /// Gets/sets the logger level.
        /// </summary>
        /// <value>The level.</value>
        public static LoggerLevel Level
        {
            get
            {
                unsafe
                {
                    // Reads the level from the first int of the native logger instance, so this
                    // depends on that field staying first in the layout.
                    return (LoggerLevel)(uint)(*(int*)LiveSyncNative.GetLoggerInstance());
                }
            }
            set
            {
                unsafe
                {
                    // The managed and native level enums must keep the same numeric values for
                    // this cast to work.
                    LiveSyncNative.SetLoggerLevel(LiveSyncNative.GetLoggerInstance(), (LiveSync.LoggerLevel)value);
                }
            }
        }
        /// <summary>
        /// Prints the Log Entry
        /// </summary>
        /// <param name="format">Format string containing pre specified symbols </param>
        /// <param name="params">String paramaters for c# style formating</param>
        public static void Print([DisallowNull] string format, params object[] @params)
        {
            // A null format is ignored silently instead of throwing.
            if (format != null)
            {
                string formatted_text = null;
                try
                {
                    // A bad format or missing arguments throws FormatException; the catch turns
                    // that into a message instead of letting it reach the caller.
                    formatted_text = string.Format(format, @params);
                }
                catch (Exception e)
                {
                    string ex_msg = e.Message;
                    // The text is built here but not passed to any native sink in this method.
                    formatted_text = "Logger::Print() Exception: " + ex_msg;
                }

            }

        }
        /// <summary>
        /// Logs the info level string
        /// </summary>
        /// <param name="format">Format string containing pre specified symbols </param>
        /// <param name="params">String paramaters for c# style formating</param>
        public static void Info([DisallowNull] string format, params object[] @params)
        {
            if (format != null)
            {
                string formatted_text = null;
                try
                {
                    // Formatting errors become a message instead of being thrown to the caller.
                    formatted_text = string.Format(format, @params);
                }
                catch (Exception e)
                {
                    string ex_msg = e.Message;
                    formatted_text = "Logger::Info() Exception: " + ex_msg;
                }

            }

        }

        /// <summary>
        /// Logs the warning level string
        /// </summary>
        /// <param name="format">Format string containing pre specified symbols </param>
        /// <param name="params">String paramaters for c# style formating</param>
        public static void Warn([DisallowNull] string format, params object[] @params)
        {
            if (format != null)
            {
                string formatted_text = null;
                try
                {
                    // Formatting errors become a message instead of being thrown to the caller.
                    formatted_text = string.Format(format, @params);
                }
                catch (Exception e)
                {
                    string ex_msg = e.Message;
                    formatted_text = "Logger::Warn() Exception: " + ex_msg;
                }
            }

        }
        /// <summary>
        /// Logs the error level string
        /// </summary>
        /// <param name="format">Format string containing pre specified symbols </param>
        /// <param name="params">String paramaters for c# style formating</param>
        public static void Error([DisallowNull] string format, params object[] @params)
        {
            if (format != null)
            {
                string formatted_text = null;
                string ex_msg;
                try
                {
                    // Formatting errors become a message instead of being thrown to the caller.
                    formatted_text = string.Format(format, @params);
                }
                catch (Exception e)
                {
                    ex_msg = e.Message;
                    formatted_text = "Logger::Error() Exception: " + ex_msg;
                }
            }

        }
    }
}
