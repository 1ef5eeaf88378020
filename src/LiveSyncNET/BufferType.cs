/*
 * Wraps a native buffer type descriptor. Each constructor allocates native storage with
 * LiveSyncNative.@new and initializes it through LiveSyncNative.InitBufferType, either from a
 * MeshBufferSemantic or from a raw UInt64. The explicit conversion reads the value back through
 * LiveSyncNative.GetBufferTypeValue, and Dispose deletes the storage. A null allocation leaves
 * live_type null, which the conversion and Dispose both accept.
 */
using LiveSync;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Numerics;
using System.Runtime.CompilerServices;
using System.Security;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using std;

namespace LiveSyncNET
{
	public sealed class BufferType : IDisposable
	{
		/// <summary>
		/// Owned by this object and deleted in native_dispose; it stays null if allocation returned
		/// null.
		/// </summary>
		internal unsafe LiveSync.BufferType* live_type;
		public unsafe BufferType(MeshBufferSemantic buffer_semantic)
		{
			live_type = null;
			LiveSync.BufferType* to_delete = (LiveSync.BufferType*)LiveSyncNative.@new(8);
			LiveSync.BufferType* return_value;
			bool should_delete = false;
			// should_delete becomes true only after InitBufferType returns, so the finally deletes the new
			// storage only when InitBufferType throws, and the exception still propagates.
			try
			{
				if (to_delete != null)
				{
					// The semantic is cast to the native enum, so its numeric values must match
					// the native ones.
					return_value = LiveSyncNative.InitBufferType(to_delete, (LiveSync.MeshBufferSemantic)buffer_semantic);
					should_delete = true;
				}
				else
				{
					// A failed allocation leaves the descriptor empty instead of throwing.
					return_value = null;
					should_delete = true;
				}
			}
			finally
			{
				if (!should_delete)
				{
					LiveSyncNative.delete(to_delete, 8);
				}
			}
			live_type = return_value;
		}
		public unsafe BufferType(UInt64 type)
		{
			live_type = null;
			LiveSync.BufferType* to_delete = (LiveSync.BufferType*)LiveSyncNative.@new(8);
			LiveSync.BufferType* return_value;
			bool should_delete = false;
			try
			{
				if (to_delete != null)
				{
					return_value = LiveSyncNative.InitBufferType(to_delete, type);
					should_delete = true;
				}
				else
				{
					return_value = null;
					should_delete = true;
				}
			}
			finally
			{
				if (!should_delete)
				{
					LiveSyncNative.delete(to_delete, 8);
				}
			}
			live_type = return_value;
		}
		private unsafe void native_dispose()
		{
			// Deletes only non-null storage and then nulls the field, so a repeated Dispose does
			// nothing.
			if (live_type != null)
			{
				LiveSyncNative.delete(live_type, 8);
			}
			live_type = null;
		}
		public static unsafe explicit operator UInt64(BufferType type)
		{
			// A null wrapper or one without native storage converts to 0; for example,
			// (UInt64)(BufferType)null is 0.
			if (type != null)
			{
				var other_live_type = type.live_type;
				if (other_live_type != null)
				{
					return LiveSyncNative.GetBufferTypeValue(other_live_type);
				}
			}
			return 0;
		}

		protected void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if(disposing)
				native_dispose();
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
			GC.KeepAlive(this);
		}
	}
}
