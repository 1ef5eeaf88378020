/*
 * Managed wrapper around a native spinner window pointer. Disposal, whether explicit or through
 * finalization, ends in close().
 */
namespace LiveSyncNET
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Runtime.ExceptionServices;
    using System.Runtime.InteropServices;
    using System.Security.Permissions;
    using LiveSync;

    /// <summary>
    /// Managed wrapper of the native spinner window.
    /// </summary>
    public sealed partial class SpinnerWindow : IDisposable
    {
        internal unsafe LiveSync.Ui.SpinnerWindow* spinner_window;

        private void native_dispose()
        {
            close();
        }

        [HandleProcessCorruptedStateExceptions]
        protected void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // Both branches call close(), so the disposing flag does not change what runs.
            if (disposing)
            {
                close();
            }
            else
            {
                close();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            // Tells the runtime not to run this object's finalizer, because close() has already
            // been called.
            GC.SuppressFinalize(this);
            GC.KeepAlive(this);
        }
    }
}
