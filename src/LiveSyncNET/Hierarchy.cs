/*
 * Wraps the native hierarchy reader, writer, node and node buffer. The reader and writer only null
 * their pointers on disposal and then hand on to their base class, while HierarchyNode and
 * HierarchyBufferView delete the native memory they hold. The view passes its raw buffer pointer
 * to each Enumerator it creates, so every enumerator depends on the view not having been disposed.
 */
using LiveSync;
using System;
using System.Collections.Generic;
using System.Collections;
using System.Runtime.InteropServices;
using System.Runtime.ExceptionServices;

namespace LiveSyncNET
{
	public sealed class HierarchyReader : ElementReader
	{
		/// <summary>
		/// This pointer is only ever set to null here and never deleted, so the reader does not own
		/// the native object.
		/// </summary>
		internal unsafe LiveSync.HierarchyReader* hierarchy_reader = null;

		private unsafe void native_dispose()
		{
			hierarchy_reader = null;
		}

		private unsafe void native_finalize()
		{
			hierarchy_reader = null;
		}

		/// <summary>
		/// The finally makes base.Dispose run even if clearing the pointer throws; the finalizer
		/// path with disposing false keeps the same order and passes false on.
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
	public sealed class HierarchyNode : IDisposable
	{
		public const UInt64 InvalidNodeId = UInt64.MaxValue;
		internal unsafe LiveSync.HierarchyNode* node = null;

		private unsafe void native_dispose()
		{
			// The node is deleted only when present, and the field is then nulled, so a second
			// Dispose deletes nothing.
			if(node != null)
			{
				LiveSyncNative.delete(node, 1128);
			}
			node = null;
		}

		public unsafe bool IsRoot
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				// A null or disposed node reads as false instead of throwing.
				var return_value = node != null ? node->is_root() : false;
				GC.KeepAlive(this);
				return return_value;
			}
		}
		public unsafe bool HasAnimation
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				var return_value = node != null ? node->has_animation() : false;
				GC.KeepAlive(this);
				return return_value;
			}
		}
		/// <summary>
		/// On a null or disposed node this does nothing and reports nothing.
		/// </summary>
		public unsafe void ComputeHash()
		{
			if (node != null)
				node->compute_hash();
			GC.KeepAlive(this);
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
	public sealed partial class HierarchyBufferView : IEnumerable<HierarchyNode>, IDisposable
	{
		private unsafe NativeHierarchyBuffer* source = null;

		private unsafe void native_dispose()
		{
			if(source != null)
			{
				// The native buffer is reset before its memory is deleted, and the field is nulled
				// so later calls see no buffer.
				source->reset();
				LiveSyncNative.delete(source, 32);
				source = null;
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// The enumerator stores this same raw pointer, so it must not be used after the view has
		/// been disposed.
		/// </summary>
		public unsafe IEnumerator<HierarchyNode> GetEnumerator()
		{
			return new HierarchyBufferView.Enumerator(source);
		}
		/// <summary>
		/// Serves the non-generic IEnumerable.GetEnumerator below and returns the same kind of
		/// enumerator as the generic overload.
		/// </summary>
		public unsafe IEnumerator GetEnumerator2()
		{
			return new HierarchyBufferView.Enumerator(source);
		}
		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator2();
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
		public sealed partial class Enumerator: IEnumerator<HierarchyNode>
		{
			private unsafe NativeHierarchyBuffer* source = null;
			/// <summary>
			/// The constructor and Reset both set the index to UInt64.MaxValue, so Reset puts the
			/// enumerator back into its freshly constructed state.
			/// </summary>
			private UInt64 current_index = UInt64.MaxValue;

			public unsafe Enumerator(NativeHierarchyBuffer* source)
			{
				this.source = source;
				this.current_index = UInt64.MaxValue;
			}
			/// <summary>
			/// Forwards to the typed Current property, boxing the result as object.
			/// </summary>
			object IEnumerator.Current
			{
				get
				{
					return Current;
				}
			}
			public void Reset()
			{
				current_index = UInt64.MaxValue;
			}

			/// <summary>
			/// The enumerator owns nothing, so disposing it leaves the buffer to the view that
			/// created it.
			/// </summary>
			private void native_dispose()
			{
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
	public sealed class HierarchyWriter : ElementWriter
	{
		/// <summary>
		/// The writer does not own this pointer either; disposal only clears it.
		/// </summary>
		internal unsafe LiveSync.HierarchyWriter* hierarchy_writer = null;

		private unsafe void native_dispose()
		{
			hierarchy_writer = null;
		}

		private unsafe void native_finalize()
		{
			hierarchy_writer = null;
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
