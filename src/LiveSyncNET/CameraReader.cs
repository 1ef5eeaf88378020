/*
 * Camera element reader built on ElementReader. On either Dispose path it sets camera_reader to
 * null and never deletes it. It then calls the base Dispose with the same flag from a finally
 * block, so the base reader's release runs even if the first step throws.
 */
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;

namespace LiveSyncNET {
public sealed unsafe partial class CameraReader : ElementReader {

   internal LiveSync.CameraReader* camera_reader;

   private void DisposeCameraReader()
   {
      camera_reader = null;
   }

   private void FinalizeCameraReader()
   {
      camera_reader = null;
   }

   [HandleProcessCorruptedStateExceptions]
   protected sealed override void Dispose( [MarshalAs( UnmanagedType.U1 )]bool managed_dispose )
   {
      if ( managed_dispose ) {
         try {
            DisposeCameraReader();
         } finally {
            base.Dispose ( true );
         }
      } else {
         try {
            FinalizeCameraReader();
         } finally {
            base.Dispose ( false );
         }
      }
   }
}
} // LiveSyncNET
