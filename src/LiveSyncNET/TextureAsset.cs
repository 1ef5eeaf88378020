/*
 * Texture asset wrapper that adds a native texture pointer to Asset and offers shorter Compress
 * and SaveAs overloads. Dispose sets the texture pointer to null, then runs the base Dispose with
 * the same flag from a finally block.
 */
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;

namespace LiveSyncNET {
public sealed unsafe partial class TextureAsset : Asset {

   internal LiveSync.TextureAsset* live_texture;

   private void DisposeTexture()
   {
      live_texture = null;
   }

   private void FinalizeTexture()
   {
      live_texture = null;
   }

   /// <summary>
   /// Passes 100 as the second argument of the full Compress overload.
   /// </summary>
   public TextureAsset Compress( TextureType compression ) { return Compress(compression, 100); }

   /// <summary>
   /// Passes true as the second argument of the full SaveAs overload.
   /// </summary>
   [ return : MarshalAs( UnmanagedType.U1 )] public bool SaveAs( [ DisallowNull ]string file_name ) { return SaveAs(file_name, true); }

   [HandleProcessCorruptedStateExceptions]
   protected sealed override void Dispose( [MarshalAs( UnmanagedType.U1 )]bool managed_dispose )
   {
      if ( managed_dispose ) {
         try {
            DisposeTexture();
         } finally {
            base.Dispose ( true );
         }
      } else {
         try {
            FinalizeTexture();
         } finally {
            base.Dispose ( false );
         }
      }
   }
}
} // LiveSyncNET
