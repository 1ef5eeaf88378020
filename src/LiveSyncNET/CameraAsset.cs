/*
 * Camera asset wrapper that adds a native camera pointer to Asset. Its Dispose clears that pointer
 * without deleting it. It then runs the base Dispose with the same flag inside a finally block, so
 * the base release still happens if the first step throws.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;

namespace LiveSyncNET {
   public sealed unsafe partial class CameraAsset : Asset, IEquatable<CameraAsset> {

   internal LiveSync.CameraAsset* live_camera;

   private void DisposeCamera() { live_camera = null; }

   private void FinalizeCamera()
   {
      live_camera = null;
   }

   /// <summary>
   /// The as cast turns null, or any object that is not a CameraAsset, into null before the typed
   /// Equals runs.
   /// </summary>
   [ return : MarshalAs( UnmanagedType.U1 )] public override bool Equals(object obj) {
      return Equals(obj as CameraAsset);
   }

   [HandleProcessCorruptedStateExceptions]
   protected override void Dispose( [MarshalAs( UnmanagedType.U1 )]bool managed_dispose )
   {
      if ( managed_dispose ) {
         try {
            DisposeCamera();
         } finally {
            base.Dispose ( true );
         }
      } else {
         try {
            FinalizeCamera();
         } finally {
            base.Dispose ( false );
         }
      }
   }

}

} // LiveSyncNET
