/*
 * Base wrapper around a native element writer pointer passed to the internal constructor. Both
 * Dispose paths only set element_writer to null, and nothing here deletes the native writer.
 * Subclasses such as CameraWriter clear their own pointer first and then chain here.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;

namespace LiveSyncNET {

public unsafe partial class ElementWriter : IDisposable {

   internal LiveSync.ElementWriter* element_writer;

   internal ElementWriter( LiveSync.ElementWriter* writer)
   {
   element_writer = writer;
   }

   private void DisposeElementWriter()
   {
      element_writer = null;
   }

   private void FinalizeElementWriter()
   {
      element_writer = null;
   }

   [HandleProcessCorruptedStateExceptions]
   protected virtual void Dispose( [MarshalAs( UnmanagedType.U1 )]bool disposing )
   {
      if ( disposing ) {
         DisposeElementWriter();
      } else {
         FinalizeElementWriter();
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
