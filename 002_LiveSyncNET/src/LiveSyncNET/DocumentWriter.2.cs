using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;

namespace LiveSyncNET {

public sealed unsafe partial class DocumentWriter : IDisposable {

   /// <summary>
   /// Null until bound. Both the dispose and finalize paths release the native data.
   /// </summary>
   internal LiveSync.DocumentWriter* document_writer;

   private void DisposeDocument()
   {
      ReleaseDocumentNative();
   }

   /// <summary>
   /// Defaults the flag to false.
   /// </summary>
   public uint Push() { return Push(false); }

   [ return : MarshalAs( UnmanagedType.U1 )] public bool Save( [ DisallowNull ]string file_name ) { return Save(file_name, false); }

   /// <summary>
   /// A null element returns false without reaching native code.
   /// </summary>
   [ return : MarshalAs( UnmanagedType.U1 )] public bool DeleteElement( ElementWriter element ){ bool tmp = (element == null) ? (bool)false : DeleteElement(element.ElementId); GC.KeepAlive(this); return tmp; }

      public DocumentWriter()
   {
      document_writer = null;
   }

      [HandleProcessCorruptedStateExceptions] protected void Dispose ([ MarshalAs( UnmanagedType.U1 )] bool disposing)
      {
      // Both branches release the native document, so finalization also frees it.
      if (disposing) { DisposeDocument(); }
      else {
         ReleaseDocumentNative();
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
