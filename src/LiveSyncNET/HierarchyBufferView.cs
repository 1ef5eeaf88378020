/*
 * Enumerable view over a native block of hierarchy nodes. The view owns source. ReleaseSource
 * first destroys the block's contents, then frees its memory, then sets the pointer to null so
 * later calls skip it. Each enumerator copies the raw pointer without owning it, so the view must
 * stay undisposed while any enumerator is in use.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Diagnostics.CodeAnalysis;

namespace LiveSyncNET {

public sealed unsafe partial class HierarchyBufferView : IEnumerable<HierarchyNode>, System.IDisposable {

   private NativeBlock32B* source;

   private void ReleaseSource()
   {
      if (source != null) { LiveSyncNative.DestroyNativeBlock(source); LiveSyncNative.@delete((void*)source, 32); }
      source = null;
      GC.KeepAlive(this);
   }

   public IEnumerator<HierarchyNode> GetEnumerator()
   {
      // Both public GetEnumerator methods build the same Enumerator, and the explicit IEnumerable
      // version routes through GetEnumerator2.
      return new HierarchyBufferView.Enumerator(source);
   }
   public IEnumerator GetEnumerator2()
   {
      return new HierarchyBufferView.Enumerator(source);
   }
   IEnumerator System.Collections.IEnumerable.GetEnumerator()
   {
      return this.GetEnumerator2();
   }

   [HandleProcessCorruptedStateExceptions]
   protected void Dispose ([MarshalAs(UnmanagedType.U1)] bool disposing)
   {
      if (disposing) { ReleaseSource(); }
   }

   public void Dispose ()
   {
      Dispose(true);
      GC.SuppressFinalize(this);
      GC.KeepAlive(this);
   }

   public sealed unsafe partial class Enumerator : IEnumerator<HierarchyNode> {

      private NativeBlock32B* source;
      private ulong current_index;

      public Enumerator(NativeBlock32B* source)
      {
         this.source = source;
         // ulong.MaxValue marks the position before the first node, which is the same state Reset
         // restores.
         current_index = ulong.MaxValue;
      }

      object IEnumerator.Current
      {
         get
         {
            return Current;
         }
      }

      public void Reset()
      {
         current_index = ulong.MaxValue;
      }

      /// <summary>
      /// The enumerator frees nothing, since source belongs to the view.
      /// </summary>
      [HandleProcessCorruptedStateExceptions]
      protected void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
      {
      }

      public void Dispose()
      {
        Dispose(true);
        GC.SuppressFinalize(this);
        GC.KeepAlive(this);
      }
   }
}
} // LiveSyncNET
