/*
 * Builds and saves scene documents. Convenience overloads pass false for the flag that the full
 * Push and Save take, and DeleteElement resolves an ElementWriter to its ElementId before deleting
 * by id. The animation, camera and environment writers each clear their native pointer on disposal
 * and then always call the base ElementWriter disposal. DocumentWriter disposal always ends in
 * Close.
 */
using LiveSync;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using std;

namespace LiveSyncNET
{
	public sealed partial class DocumentWriter : IDisposable
	{
		/// <summary>
		/// Starts null; Close is the only place in this class that acts on it, and it runs on every
		/// disposal path.
		/// </summary>
		internal unsafe LiveSync.DocumentWriter* document_writer = null;
		private void native_dispose()
		{
			Close();
		}
		/// <summary>
		/// Same as Push(false).
		/// </summary>
		public UInt32 Push()
		{
			return Push(false);
		}
		/// <summary>
		/// Same as Save(file_name, false).
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public bool Save([DisallowNull] String file_name)
		{
			return Save(file_name, false);
		}
		[return: MarshalAs(UnmanagedType.U1)]
		public bool DeleteElement(ElementWriter element)
		{
			bool return_value;
			// A null element returns false without reaching the id overload; for example,
			// DeleteElement(null) gives false.
			if(element != null)
			{
				// Deletion goes by id, so the id overload decides whether the element exists and
				// what is returned.
				return_value = DeleteElement(element.ElementId);
			}
			else
			{
				return_value = false;
			}
			GC.KeepAlive(this);
			return return_value;
		}

		public unsafe DocumentWriter()
		{
			document_writer = null;
		}
		/// <summary>
		/// Both branches call Close, so disposing and finalizing end the same way, with no base
		/// call.
		/// </summary>
		[HandleProcessCorruptedStateExceptions]
		protected void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if(disposing)
			{
				Close();
			}
			else
			{
				Close();
			}
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
			GC.KeepAlive(this);
		}
	}
	public sealed class AnimationWriter : ElementWriter
	{
		/// <summary>
		/// The animation writer does not free this pointer; clearing it is the whole native
		/// cleanup.
		/// </summary>
		internal unsafe LiveSync.AnimationWriter* animation_writer = null;

		private unsafe void native_dispose()
		{
			animation_writer = null;
		}

		private unsafe void native_finalize()
		{
			animation_writer = null;
		}

		/// <summary>
		/// The finally guarantees base.Dispose with the same flag, whether or not clearing throws.
		/// </summary>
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
	public sealed class CameraWriter : ElementWriter
	{
		internal unsafe LiveSync.CameraWriter* camera_writer = null;

		private unsafe void native_dispose()
		{
			camera_writer = null;
		}

		private unsafe void native_finalize()
		{
			camera_writer = null;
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
	public sealed class EnvironmentWriter : ElementWriter
	{
		/// <summary>
		/// Cleared on both dispose and finalize and never deleted here.
		/// </summary>
		internal unsafe LiveSync.EnvironmentWriter* live_writer = null;

		private unsafe void native_dispose()
		{
			live_writer = null;
		}

		private unsafe void native_finalize()
		{
			live_writer = null;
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
