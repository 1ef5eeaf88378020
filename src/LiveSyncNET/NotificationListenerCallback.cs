/*
 * Holds a helper and a GUID for a notification listener, both empty after construction.
 * Dispose(true) releases them through ReleaseListenerHandles, and Dispose(false) does nothing.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;

namespace LiveSyncNET {
   public sealed partial class NotificationListenerCallback : IDisposable {

   /// <summary>
   /// A listener receives the notification id, a numeric payload and a text, and returns a long.
   /// </summary>
   public delegate long ListenerDelegate( Notification notification_id, ulong notification_data, string notification_text );

   internal NotificationListenerCallbackHelper listener_helper;
   internal Guid listener_guid;

   public NotificationListenerCallback()
   {
      listener_helper = null;
      listener_guid = Guid.Empty;
   }

   protected void Dispose ( [MarshalAs(UnmanagedType.U1)] bool disposing)
   {
      if (disposing) {
         ReleaseListenerHandles();
      }
   }

   public void Dispose ()
   {
      Dispose(true);
      GC.SuppressFinalize(this);
      GC.KeepAlive(this);
   }

}

} // LiveSyncNET
