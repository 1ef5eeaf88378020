/*
 * Wraps the native light reader, light asset and light writer. Each holds a pointer that it never
 * frees: disposal and finalization only set the pointer to null. After that, each always passes
 * the same disposing flag on to its base class in a finally block, so base cleanup still runs if
 * clearing the pointer throws.
 */
using LiveSync;
using System.Runtime.InteropServices;
using System.Runtime.ExceptionServices;

namespace LiveSyncNET
{
	public sealed class LightReader : ElementReader
	{
		/// <summary>
		/// Not owned by the reader; nulling it is the only cleanup.
		/// </summary>
		internal unsafe LiveSync.LightReader* light_reader = null;

		private unsafe void native_dispose()
		{
			light_reader = null;
		}

		private unsafe void native_finalize()
		{
			light_reader = null;
		}

		/// <summary>
		/// disposing true runs native_dispose and then base.Dispose(true); disposing false runs
		/// native_finalize and then base.Dispose(false).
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
	public sealed class LightAsset : Asset
	{
		/// <summary>
		/// The asset clears this pointer on both dispose and finalize, so a disposed asset holds no
		/// native light.
		/// </summary>
		internal unsafe LiveSync.LightAsset* live_light = null;

		private unsafe void native_dispose()
		{
			live_light = null;
		}

		private unsafe void native_finalize()
		{
			live_light = null;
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
	public sealed class LightWriter : ElementWriter
	{
		/// <summary>
		/// Cleared by both native_dispose and native_finalize, which do the same thing here.
		/// </summary>
		internal unsafe LiveSync.LightWriter* light_writer = null;

		private unsafe void native_dispose()
		{
			light_writer = null;
		}

		private unsafe void native_finalize()
		{
			light_writer = null;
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
