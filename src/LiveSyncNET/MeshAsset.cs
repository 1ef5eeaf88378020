/*
 * Mesh asset wrapper that adds a native mesh pointer to Asset. Dispose only clears live_mesh, then
 * calls the base Dispose with the same flag inside a finally block, so Asset still releases even
 * if clearing fails.
 */
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;

namespace LiveSyncNET {
public sealed unsafe class MeshAsset : Asset {

   internal LiveSync.MeshAsset* live_mesh;

   private void DisposeMesh()
   {
      live_mesh = null;
   }

   private void FinalizeMesh()
   {
      live_mesh = null;
   }

   [HandleProcessCorruptedStateExceptions]
   protected sealed override void Dispose( [MarshalAs( UnmanagedType.U1 )]bool managed_dispose )
   {
      if ( managed_dispose ) {
         try {
            DisposeMesh();
         } finally {
            base.Dispose ( true );
         }
      } else {
         try {
            FinalizeMesh();
         } finally {
            base.Dispose ( false );
         }
      }
   }

}

} // LiveSyncNET
