/*
 * Light asset wrapper that adds a native light pointer to Asset. On either Dispose path it clears
 * live_light without deleting it, then chains to the base Dispose with the same flag in a finally
 * block, so the base release runs regardless.
 */
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;

namespace LiveSyncNET {
public sealed unsafe class LightAsset : Asset {

   internal LiveSync.LightAsset* live_light;

   private void DisposeLight()
   {
      live_light = null;
   }

   private void FinalizeLight()
   {
      live_light = null;
   }

   [HandleProcessCorruptedStateExceptions]
   protected sealed override void Dispose( [MarshalAs( UnmanagedType.U1 )]bool managed_dispose )
   {
      if ( managed_dispose ) {
         try {
            DisposeLight();
         } finally {
            base.Dispose ( true );
         }
      } else {
         try {
            FinalizeLight();
         } finally {
            base.Dispose ( false );
         }
      }
   }

}

} // LiveSyncNET
