using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;

namespace LiveSyncNET {

/// <summary>
/// Owns a fixed 32-byte native mapping.
/// </summary>
public sealed unsafe class TextureMapping : IDisposable {

   internal  LiveSync.TextureMapping* live_mapping;

   private void ReleaseMapping()
   {
      if (live_mapping != null) { Module1.@delete((void*)live_mapping, 32); }
      live_mapping = null;
   }

   public bool IsIdentity
   {
      [ return : MarshalAs( UnmanagedType.U1 )] get
      {
         // A released or absent mapping reports true, meaning it is treated as the identity
         // mapping.
         bool tmp = (live_mapping != null) ? (bool)Module1.IsIdentityMapping(live_mapping) : (bool)true;
         GC.KeepAlive(this);
         return tmp;
      }
   }
   public uint UvSet
   {
      get
      {
         // The UV set index is read from the first int of the native struct. The int is
         // reinterpreted as uint, so a negative native value shows up as a large number.
         return (uint)((live_mapping != null) ? (int)((int*)live_mapping)[0] : (int)0) ;
      }
      set
      {
         // Writes to a released mapping are silently dropped.
         if (live_mapping != null) { ((int*)live_mapping)[0] = (int)value; }
      }
   }

      [HandleProcessCorruptedStateExceptions] protected void Dispose ([ MarshalAs( UnmanagedType.U1 )] bool disposing)
      {
      if (disposing) { ReleaseMapping(); }
   }

      public void Dispose ()
      {
      Dispose(true);
      GC.SuppressFinalize(this);
      GC.KeepAlive(this);
   }
}

} // LiveSyncNET
