/*
 * Base wrapper for a native asset. It holds three native pointers, all null after construction.
 * ClearProperties calls into native code only while a properties pointer exists. Both Dispose
 * paths call ReleaseNative, and the typed asset subclasses chain to it from their own Dispose.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;

namespace LiveSyncNET {

public unsafe partial class Asset : IDisposable {

   internal std.AssetSharedPtr* ptr_asset;
   internal LiveSync.Asset* live_asset;
   internal LiveSync.Properties* live_properties;

   public void ClearProperties()
   {
      if(live_properties != null) { LiveSyncNative.ResetProperties(live_properties); }
      GC.KeepAlive(this);
   }

   internal Asset()
   {
      ptr_asset = null;
      live_asset = null;
      live_properties = null;
   }

      [HandleProcessCorruptedStateExceptions] protected virtual void Dispose ([ MarshalAs( UnmanagedType.U1 )] bool disposing)
      {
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
