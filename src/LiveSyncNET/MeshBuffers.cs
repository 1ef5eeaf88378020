/*
 * Lists all fourteen mesh buffer semantics in one fixed order, from Indices to BlendInfo. This
 * order matches the mesh buffer flags in dirty, which run from bit 13 to bit 26.
 */
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Diagnostics.CodeAnalysis;

namespace LiveSyncNET {
   public static class MeshBuffers
   {
      private static MeshBufferSemantic[] all_buffers = {

         MeshBufferSemantic.Indices,
         MeshBufferSemantic.Positions,
         MeshBufferSemantic.Normals,
         MeshBufferSemantic.Uvs0,
         MeshBufferSemantic.Uvs1,
         MeshBufferSemantic.Uvs2,
         MeshBufferSemantic.Uvs3,
         MeshBufferSemantic.Color0,
         MeshBufferSemantic.Color1,
         MeshBufferSemantic.Color2,
         MeshBufferSemantic.Color3,
         MeshBufferSemantic.Data,
         MeshBufferSemantic.Tangent,
         MeshBufferSemantic.BlendInfo,

      };

      public static MeshBufferSemantic[] All
      {
         get
         {
            // Returns the shared array itself, not a copy, so a write through it changes what
            // every later caller sees.
            return all_buffers;
         }
      }
   }
}
