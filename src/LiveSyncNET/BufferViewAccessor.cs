/*
 * Exposes a raw native buffer as an UnmanagedMemoryAccessor. BufferSafeHandle wraps the pointer,
 * optionally together with the buffer's Guid, and its ReleaseHandle only zeroes the handle without
 * freeing memory. BufferViewAccessor spans the handle's whole ByteLength for reading and writing,
 * and disposing the accessor also disposes its handle.
 */
using LiveSync;
using System;
using System.IO;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using std;

namespace LiveSyncNET
{
	internal sealed class BufferSafeHandle : SafeBuffer
	{
		private Guid buffer_guid = Guid.Empty;
		/// <summary>
		/// Passing true to the base marks the handle as owned, so ReleaseHandle runs when it is
		/// released; the Guid-less constructor passes false, so ReleaseHandle is not called for it.
		/// </summary>
		internal BufferSafeHandle(IntPtr ptr, Guid buffer_id) : base(true)
		{
			bool handle_added = false;
			try
			{
				buffer_guid = buffer_id;
				SetHandle(ptr);
				handle_added = true;
			}
			finally
			{
				// If SetHandle threw, the half-built handle is disposed at once before the
				// exception propagates.
				if (!handle_added)
				{
					Dispose(true);
				}
			}
		}
		internal BufferSafeHandle(IntPtr ptr) : base(false)
		{
			bool handle_added = false;
			try
			{
				SetHandle(ptr);
				handle_added = true;
			}
			finally
			{
				if (!handle_added)
				{
					Dispose(true);
				}
			}
		}
		private void native_dispose()
		{
			native_finalize();
		}
		private void native_finalize()
		{
		}
		[return: MarshalAs(UnmanagedType.U1)]
		protected sealed override bool ReleaseHandle()
		{
			// Only zeroes the handle and reports success; the memory behind the pointer is not
			// freed here.
			handle = IntPtr.Zero;
			return true;
		}

		[HandleProcessCorruptedStateExceptions]
		protected sealed override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if(disposing)
			{
				try
				{
					native_dispose();
				}
				finally
				{
					base.Dispose(true);
				}
			}
			else
			{
				try
				{
					native_finalize();
				}
				finally
				{
					base.Dispose(false);
				}
			}
		}
	}
	public sealed class BufferViewAccessor : UnmanagedMemoryAccessor
	{
		/// <summary>
		/// The accessor owns this handle: native_dispose disposes it and drops the reference, even
		/// if disposing throws.
		/// </summary>
		private BufferSafeHandle m_handle = null;

		private void native_dispose()
		{
			try
			{
				((IDisposable)m_handle)?.Dispose();
			}
			finally
			{
				m_handle = null;
			}
		}
		internal BufferViewAccessor(BufferSafeHandle handle)
		{
			bool m_InitializeCalled = false;
			try
			{
				m_handle = handle;
				// The handle must already have had SafeBuffer.Initialize called, because
				// ByteLength throws otherwise.
				// The view starts at offset 0 and spans the whole buffer read-write; for example,
				// a 256-byte buffer gives a capacity of 256.
				Initialize(m_handle, 0L, (long)handle.ByteLength, FileAccess.ReadWrite);
				GC.KeepAlive(this);
				m_InitializeCalled = true;
			}
			finally
			{
				// If anything above threw, the accessor is disposed at once before the exception
				// propagates.
				if (!m_InitializeCalled)
					base.Dispose(true);
			}
		}
		private void native_finalize()
		{
		}
		[HandleProcessCorruptedStateExceptions]
		protected sealed override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if(disposing)
			{
				try
				{
					native_dispose();
				}
				finally
				{
					base.Dispose(true);
				}
			}
			else
			{
				try
				{
					native_finalize();
				}
				finally
				{
					base.Dispose(false);
				}
			}
		}
	}
}
