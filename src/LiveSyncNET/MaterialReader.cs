/*
 * Wraps the native material reader, material asset and material writer around pointers they do not
 * delete. On disposal or finalization each class nulls its pointer and then, inside a finally,
 * calls the base Dispose with the same flag, so the base class is cleaned up even when clearing
 * fails.
 */
using LiveSync;
using System.Runtime.InteropServices;
using System.Runtime.ExceptionServices;

namespace LiveSyncNET
{
	public sealed class MaterialReader : ElementReader
	{
		/// <summary>
		/// Disposal only nulls this pointer; the native reader is not freed here.
		/// </summary>
		internal unsafe LiveSync.MaterialReader* material_reader = null;

		private unsafe void native_dispose()
		{
			material_reader = null;
		}

		private unsafe void native_finalize()
		{
			material_reader = null;
		}

		/// <summary>
		/// Both branches clear the pointer first and then reach the base class; only the flag
		/// passed on differs.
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
	public sealed class MaterialAsset : Asset
	{
		/// <summary>
		/// Set to null on dispose and on finalize alike, so the asset no longer refers to the
		/// native material afterwards.
		/// </summary>
		internal unsafe LiveSync.MaterialAsset* live_material = null;

		private unsafe void native_dispose()
		{
			live_material = null;
		}

		private unsafe void native_finalize()
		{
			live_material = null;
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
	public sealed class MaterialWriter : ElementWriter
	{
		/// <summary>
		/// The writer never frees this pointer; clearing it is all the disposal does.
		/// </summary>
		internal unsafe LiveSync.MaterialWriter* material_writer = null;

		private unsafe void native_dispose()
		{
			material_writer = null;
		}

		private unsafe void native_finalize()
		{
			material_writer = null;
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
}
