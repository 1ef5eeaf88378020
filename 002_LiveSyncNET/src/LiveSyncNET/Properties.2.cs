using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;

namespace LiveSyncNET {

public sealed unsafe partial class Properties : IDisposable {

   internal LiveSync.Properties* live_properties;

   /// <summary>
   /// A null native pointer makes this a no-op.
   /// </summary>
   public void ClearProperties()
   {
      if(live_properties != null) { Module1.ResetProperties(live_properties); }
      GC.KeepAlive(this);
   }

      [HandleProcessCorruptedStateExceptions] protected void Dispose ([ MarshalAs( UnmanagedType.U1 )] bool disposing)
      {
      // Both branches release the native data, so a finalizer-driven path frees it too.
      if (disposing) { ReleaseNative(); }
      else {
         ReleaseNative();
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
