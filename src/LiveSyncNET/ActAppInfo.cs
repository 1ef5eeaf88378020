/*
 * Wraps a native app-info struct, plus a helper that pins a managed predicate delegate, and
 * releases each through Dispose. ActAppInfo owns the pointer in app_info. ReleaseAppInfo deletes
 * it once and sets it to null. Type reads the first int of the struct while the pointer is held.
 * ActAppInfoPredicateHelper holds a GCHandle on its delegate from construction until Dispose frees
 * it.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Diagnostics.CodeAnalysis;

namespace LiveSyncNET {

   public sealed unsafe partial class ActAppInfo : IDisposable {

      internal LiveSync.ActApp.ActAppInfo *app_info;

      private void ReleaseAppInfo()
      {
         // Setting the pointer to null after the delete makes a second call skip the delete.
         if (app_info != null) { LiveSyncNative.@delete((void*)app_info, 1592); }
         app_info = null;
      }

      public ActAppType Type
      {
         get
         {
            // Before any pointer is set, or after release, Type reports Unknown and reads no
            // memory.
            return (app_info != null) ? (ActAppType)((int*)app_info)[0] : ActAppType.Unknown;
         }
      }
      /// <summary>
      /// The U1 attribute marshals the predicate's bool result as a single byte.
      /// </summary>
      [ return : MarshalAs( UnmanagedType.U1 )] public delegate bool PredicateDelegate( ref ActAppInfo app_info );

      protected void Dispose ([ MarshalAs( UnmanagedType.U1 )] bool disposing)
      {
         if (disposing) { ReleaseAppInfo(); }
      }

      public void Dispose ()
      {
         Dispose(true);
         GC.SuppressFinalize(this);
         GC.KeepAlive(this);
      }
   }
   internal sealed class ActAppInfoPredicateHelper : IDisposable {

   protected ActAppInfo.PredicateDelegate managed_callback;
   protected GCHandle gch_managed;

   public ActAppInfoPredicateHelper(ActAppInfo.PredicateDelegate cb)
   {
      managed_callback = cb;
      if (cb != null) {
         // A null callback allocates no handle.
         gch_managed = GCHandle.Alloc(managed_callback);
      }
      GC.KeepAlive(this);
   }

   private void FreeCallbackHandle()
   {
      // The IsAllocated check skips Free when no handle was taken. It also turns a second Dispose
      // into a no-op, because Free clears the handle stored in the field.
      if (gch_managed.IsAllocated) { gch_managed.Free(); }
      GC.KeepAlive(this);
   }

      protected void Dispose ([ MarshalAs( UnmanagedType.U1 )] bool disposing)
      {
      if (disposing) { FreeCallbackHandle(); }
   }

      public void Dispose ()
      {
      Dispose(true);
      GC.SuppressFinalize(this);
      GC.KeepAlive(this);
   }
}
} // LiveSyncNET
