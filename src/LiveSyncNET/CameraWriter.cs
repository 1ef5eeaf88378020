/*
 * Camera element writer built on ElementWriter. Both Dispose paths set camera_writer to null
 * without freeing it. They then pass the same flag to the base Dispose inside a finally block, so
 * the base cleanup is reached even when clearing the pointer throws.
 */
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;

namespace LiveSyncNET {
public sealed unsafe partial class CameraWriter : ElementWriter {

   internal LiveSync.CameraWriter* camera_writer;


   private void DisposeCameraWriter()
   {
      camera_writer = null;
   }

   private void FinalizeCameraWriter()
   {
      camera_writer = null;
   }

   [HandleProcessCorruptedStateExceptions]
   protected sealed override void Dispose( [MarshalAs( UnmanagedType.U1 )]bool managed_dispose )
   {
      if ( managed_dispose ) {
         try {
            DisposeCameraWriter();
         } finally {
            base.Dispose ( true );
         }
      } else {
         try {
            FinalizeCameraWriter();
         } finally {
            base.Dispose ( false );
         }
      }
   }
}
} // LiveSyncNET
