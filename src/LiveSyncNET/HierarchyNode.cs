/*
 * Owns one native hierarchy node and answers its queries through native calls while the node is
 * held. Once the node is released, each query returns false and ComputeHash calls nothing.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Diagnostics.CodeAnalysis;

namespace LiveSyncNET {
public sealed unsafe class HierarchyNode : IDisposable {

   public const ulong InvalidNodeId = (ulong)ulong.MaxValue;

   internal LiveSync.HierarchyNode* node;

   private void ReleaseNode()
   {
      // Deletes the node and then sets the pointer to null, so a repeated Dispose does nothing.
      if(node != null) { LiveSyncNative.@delete((void*)node, 1128); }
      node = null;
   }

   public bool IsRoot
   {
      [ return : MarshalAs( UnmanagedType.U1 )]
      get
      {
         // IsRoot returns the result of HierarchyNodeIsValid.
         bool tmp = (node != null) ? (bool)LiveSyncNative.HierarchyNodeIsValid(node) : (bool)false;
         // KeepAlive keeps this object reachable until the native call has returned.
         GC.KeepAlive(this);
         return tmp;
      }
   }
   public bool HasAnimation
   {
      [ return : MarshalAs( UnmanagedType.U1 )]
      get
      {
         // HasAnimation returns the result of HierarchyNodeIsEmpty.
         bool tmp = (node != null) ? (bool)LiveSyncNative.HierarchyNodeIsEmpty(node) : (bool)false;
         GC.KeepAlive(this);
         return tmp;
      }
   }

   public void ComputeHash()
   {
      // The native call runs only while a node is held, and ComputeHash neither stores nor returns
      // anything.
      if(node != null) { LiveSyncNative.GetHierarchyNodeId(node); }
      GC.KeepAlive(this);
   }

      [HandleProcessCorruptedStateExceptions] protected void Dispose ([ MarshalAs( UnmanagedType.U1 )] bool disposing)
      {
      if (disposing) { ReleaseNode(); }
   }

      public void Dispose ()
      {
      Dispose(true);
      GC.SuppressFinalize(this);
      GC.KeepAlive(this);
   }
}

} // LiveSyncNET
