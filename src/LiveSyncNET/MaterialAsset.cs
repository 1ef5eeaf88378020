/*
 * Material asset wrapper that adds a native material pointer to Asset. Dispose sets live_material
 * to null on both paths and frees nothing itself. It then passes the same flag to the base Dispose
 * from a finally block, so Asset's release always follows.
 */
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;

namespace LiveSyncNET {
public sealed unsafe class MaterialAsset : Asset {

   internal LiveSync.MaterialAsset* live_material;

   private void DisposeMaterial()
   {
      live_material = null;
   }

   private void FinalizeMaterial()
   {
      live_material = null;
   }

   [HandleProcessCorruptedStateExceptions]
   protected sealed override void Dispose( [MarshalAs( UnmanagedType.U1 )]bool managed_dispose )
   {
      if ( managed_dispose ) {
         try {
            DisposeMaterial();
         } finally {
            base.Dispose ( true );
         }
      } else {
         try {
            FinalizeMaterial();
         } finally {
            base.Dispose ( false );
         }
      }
   }
}
} // LiveSyncNET
