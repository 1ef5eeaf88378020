/*
 * Base wrapper around a native element reader pointer supplied at construction. Dispose(true)
 * reaches ReleaseNativeHandles through DisposeElementReader, and Dispose(false) calls it directly,
 * so both paths run the same release. Dispose() then suppresses finalization.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;

namespace LiveSyncNET {

public unsafe partial class ElementReader : IDisposable {

   internal LiveSync.ElementReader* element_reader;

   internal ElementReader( LiveSync.ElementReader* reader)
   {
      element_reader = reader;
   }

   private void DisposeElementReader()
   {
      ReleaseNativeHandles();
   }

   [HandleProcessCorruptedStateExceptions]
   protected virtual void Dispose( [MarshalAs( UnmanagedType.U1 )]bool disposing )
   {
      if ( disposing ) {
         DisposeElementReader();
      } else {
         ReleaseNativeHandles();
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
