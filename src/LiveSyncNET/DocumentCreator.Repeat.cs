/*
 * Convenience overloads that fill in default arguments and forward to the full CreateDocument or
 * to the native request_close_all. Omitted CreateDocument arguments become DocumentType.LiveSync,
 * ActAppType.All and 5000. Omitted RequestCloseAll filters become All for both document type and
 * target app.
 */
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;

namespace LiveSyncNET {
public sealed partial class DocumentCreator {

   public static DocumentWriter CreateDocument( [DisallowNull]string name,  DocumentType type,  ActAppType target_app) { return CreateDocument(name, type, target_app, (ulong)5000); }

   public static DocumentWriter CreateDocument( [DisallowNull]string name,  DocumentType type) { return CreateDocument(name, type, LiveSyncNET.ActAppType.All, (ulong)5000); }

   public static DocumentWriter CreateDocument( [DisallowNull]string name) { return CreateDocument(name, LiveSyncNET.DocumentType.LiveSync, LiveSyncNET.ActAppType.All, (ulong)5000); }

   [return: MarshalAs(UnmanagedType.U1)]
      public static bool RequestCloseAll( DocumentType type, ActAppType target_app )
   {
      // The managed enums are cast to the native enums by numeric value, so their members must
      // stay aligned. The U1 attribute marshals the result as a one-byte bool.
      bool tmp = LiveSync.DocumentCreator.request_close_all( (LiveSync.DocumentType)type, (LiveSync.ActApp.ActAppType)target_app );
      return tmp;
   }
   [return: MarshalAs(UnmanagedType.U1)]
      public static bool RequestCloseAll( DocumentType type )
   {
      bool tmp = LiveSync.DocumentCreator.request_close_all( (LiveSync.DocumentType)type,  LiveSync.ActApp.ActAppType.All);
      return tmp;
   }
   [return: MarshalAs(UnmanagedType.U1)]
      public static bool RequestCloseAll()
   {
      // With no arguments, All is passed for both the document type and the target app.
      bool tmp = LiveSync.DocumentCreator.request_close_all( LiveSync.DocumentType.All,  LiveSync.ActApp.ActAppType.All);
      return tmp;
   }
}

} // LiveSyncNET
