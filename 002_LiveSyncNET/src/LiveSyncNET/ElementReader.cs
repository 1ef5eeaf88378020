using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;

namespace LiveSyncNET {

public unsafe partial class ElementReader : IDisposable {

   /// <summary>
   /// The reader takes the pointer it is given. Subtypes keep their own typed view of it.
   /// </summary>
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
         // Both branches end up calling ReleaseNativeHandles, so finalization also frees the
         // native reader.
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

public sealed unsafe partial class AnimationReader : ElementReader {

   /// <summary>
   /// A non-owning typed view. The base ElementReader releases the handles.
   /// </summary>
   internal LiveSync.AnimationReader* animation_reader;

   private void DisposeAnimationReader()
   {
      animation_reader = null;
   }

   private void FinalizeAnimationReader()
   {
      animation_reader = null;
   }

   [HandleProcessCorruptedStateExceptions]
   protected sealed override void Dispose( [MarshalAs( UnmanagedType.U1 )]bool managed_dispose )
   {
      if ( managed_dispose ) {
         try {
            DisposeAnimationReader();
         } finally {
            base.Dispose ( true );
         }
      } else {
         try {
            FinalizeAnimationReader();
         } finally {
            base.Dispose ( false );
         }
      }
   }
}
} // LiveSyncNET
