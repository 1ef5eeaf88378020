using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;

namespace LiveSyncNET {

/// <summary>
/// Plain data. A null timezone means no offset was supplied.
/// </summary>
public sealed class EnvironmentTimeInfo {
   public DateTime time;
   public int? timezone;
   public bool dst;
}

public sealed unsafe class EnvironmentAsset : Asset {

   /// <summary>
   /// A non-owning view. Freeing is left to the base Asset.
   /// </summary>
   internal LiveSync.EnvironmentAsset* live_environment;

   private void DisposeEnvironment()
   {
      live_environment = null;
   }

   private void FinalizeEnvironment()
   {
      live_environment = null;
   }

   [HandleProcessCorruptedStateExceptions]
   protected sealed override void Dispose( [MarshalAs( UnmanagedType.U1 )]bool managed_dispose )
   {
      if ( managed_dispose ) {
         try {
            DisposeEnvironment();
         } finally {
            base.Dispose ( true );
         }
      } else {
         try {
            FinalizeEnvironment();
         } finally {
            base.Dispose ( false );
         }
      }
   }

}

} // LiveSyncNET
