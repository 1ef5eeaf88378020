/*
 * Wraps the native mesh reader, mesh writer and mesh asset. Each class keeps one native pointer
 * that disposal and finalization set to null without freeing it. The base class's Dispose then
 * runs inside a finally with the same disposing flag, so base cleanup happens even if the clearing
 * step throws.
 */
using LiveSync;
using System.Runtime.InteropServices;
using System.Runtime.ExceptionServices;

namespace LiveSyncNET
{
	public sealed class MeshReader : ElementReader
	{
		/// <summary>
		/// The reader does not own this pointer; disposal only drops the reference.
		/// </summary>
		internal unsafe LiveSync.MeshReader* mesh_reader = null;

		private unsafe void native_dispose()
		{
			mesh_reader = null;
		}

		private unsafe void native_finalize()
		{
			mesh_reader = null;
		}

		/// <summary>
		/// The finally blocks guarantee the base call on both the disposing path and the finalizer
		/// path.
		/// </summary>
		[HandleProcessCorruptedStateExceptions]
		protected sealed override unsafe void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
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
	public sealed class MeshWriter : ElementWriter
	{
		/// <summary>
		/// Nulled on both paths and never deleted from this class.
		/// </summary>
		internal unsafe LiveSync.MeshWriter* mesh_writer = null;

		private unsafe void native_dispose()
		{
			mesh_writer = null;
		}

		private unsafe void native_finalize()
		{
			mesh_writer = null;
		}

		[HandleProcessCorruptedStateExceptions]
		protected sealed override unsafe void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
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
	public sealed class MeshAsset : Asset
	{
		/// <summary>
		/// After dispose or finalize this pointer is null, so the asset no longer refers to a
		/// native mesh.
		/// </summary>
		internal unsafe LiveSync.MeshAsset* live_mesh = null;

		private unsafe void native_dispose()
		{
			live_mesh = null;
		}

		private unsafe void native_finalize()
		{
			live_mesh = null;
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
