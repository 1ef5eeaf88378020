/*
 * Connects notification listeners to the native LiveSync layer. A helper keeps a managed listener
 * delegate reachable through a GCHandle until it is disposed. A static class passes window-handle
 * access, listener removal and notification dispatch directly to LiveSyncNative calls.
 */
namespace LiveSyncNET
{
    using LiveSync;
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Security.Permissions;
    using System.Security;
    using System.Runtime;
    using System.Runtime.Versioning;

    /// <summary>
    /// NotificationListenerCallback (native)
    /// </summary>
    internal sealed class NotificationListenerCallbackHelper : IDisposable
    {
        /// <summary>
        /// Native callback shape: it takes the notification id, its data and a pointer to a native
        /// wide string holding the notification text, and returns a 64-bit result.
        /// </summary>
        public unsafe delegate long NativeCallback(ulong notification_id, ulong notification_data, std.wstring* notification_text);

        protected NotificationListenerCallback.ListenerDelegate managed_callback;
        protected System.Runtime.InteropServices.GCHandle gch_managed;

        public NotificationListenerCallbackHelper(NotificationListenerCallback.ListenerDelegate cb)
        {
            managed_callback = cb;
            if (cb != null)
            {
                // A normal GCHandle stops the garbage collector from collecting the delegate while
                // native code may still call it. A null delegate gets no handle, so disposal then
                // has nothing to free.
                gch_managed = System.Runtime.InteropServices.GCHandle.Alloc(managed_callback);
            }
            GC.KeepAlive(this);
        }
        private void native_dispose()
        {
            if (gch_managed.IsAllocated)
            {
                // Free is called on the field itself, so IsAllocated becomes false and a second
                // Dispose skips this step.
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
    /// ActApp's notification listener - public class
    /// </summary>
    /// <seealso cref="ActApp" />
    public static class NotificationListener
    {
        public static IntPtr MainWindow
        {
            set
            {
                unsafe
                {
                    // The setter passes the given handle to the native DestroyWindow. The getter
                    // reads LiveSyncNative.MainWindowHandle, so it need not return the value last
                    // set.
                    LiveSyncNative.DestroyWindow((HWND__*)value.ToPointer());
                }

            }

            get
            {
                unsafe
                {
                    return (IntPtr)(void*)LiveSyncNative.MainWindowHandle;
                }
            }
        }
        [return: MarshalAs(UnmanagedType.U1)]
        public static bool RemoveAll()
        {
            return LiveSyncNative.RemoveAllListeners();
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public static bool NotifyListeners(
            UInt64 notification_id
            , UInt64 notification_data
            )
        {
            // Both values go to the native side unchanged, and its boolean result comes back as a
            // one-byte bool.
            return LiveSyncNative.NotifyListeners(notification_id, notification_data);
        }
    }
}
