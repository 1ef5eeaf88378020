/*
 * Wraps a native element pointer and exposes its type, version, dirty value, status and hash as
 * read-only properties, each of which falls back to zero, or to ElementStatus.Uninitialized, when
 * the pointer is null. The static Type properties return the element type codes held in LiveSyncNative,
 * for comparison against an element's Type. PredicateHelper holds a predicate delegate through a
 * GCHandle, which keeps the delegate reachable until Dispose frees the handle.
 */
using LiveSync;
using System;
using System.Runtime.InteropServices;


namespace LiveSyncNET
{
	public sealed class Element
	{
		/// <summary>
		/// Element has no Dispose or finalizer, so it never frees this pointer; whatever created
		/// the native element keeps ownership and must keep it alive while the wrapper is used.
		/// </summary>
		internal unsafe LiveSync.Element* element = null;

		internal unsafe Element(LiveSync.Element* element)
		{
			this.element = element;
		}

		public unsafe uint Type
		{
			get
			{
				// A null pointer reads as type 0 instead of throwing.
				var return_value = element != null ? element->get_type() : 0;
				// Keeps this wrapper reachable until the native call has returned, so the object
				// is not collected in the middle of the call.
				GC.KeepAlive(this);
				return return_value;
			}
		}
		public unsafe uint Version
		{
			get
			{
				var return_value = element != null ? element->get_version() : 0;
				GC.KeepAlive(this);
				return return_value;
			}
		}
		public unsafe UInt64 Dirty
		{
			get
			{
				var return_value = element != null ? element->get_dirty() : 0;
				GC.KeepAlive(this);
				return return_value;
			}
		}
		public unsafe ElementStatus Status
		{
			get
			{
				// Returns early without a native call, so a wrapper with no pointer reports
				// Uninitialized.
				if (element == null)
					return ElementStatus.Uninitialized;

				// The native status value is cast straight to ElementStatus, with no range check.
				var return_value = (ElementStatus)element->get_status();
				GC.KeepAlive(this);
				return return_value;
			}
		}
		public unsafe UInt64 Hash
		{
			get
			{
				var return_value = element != null ? element->get_hash() : 0;
				GC.KeepAlive(this);
				return return_value;
			}
		}
		/// <summary>
		/// Each access reads the LiveSyncNative field afresh rather than caching the value.
		/// </summary>
		public static uint TypeAnimation
		{
			get
			{
				return LiveSyncNative.ElementTypeAnimation;
			}
		}
		public static uint TypeCamera
		{
			get
			{
				return LiveSyncNative.ElementTypeCamera;
			}
		}
		public static uint TypeEnvironment
		{
			get
			{
				return LiveSyncNative.ElementTypeEnvironment;
			}
		}
		public static uint TypeHeader
		{
			get
			{
				return LiveSyncNative.ElementTypeHeader;
			}
		}
		public static uint TypeHierarchy
		{
			get
			{
				return LiveSyncNative.ElementTypeHierarchy;
			}
		}
		public static uint TypeLight
		{
			get
			{
				return LiveSyncNative.ElementTypeLight;
			}
		}
		public static uint TypeMaterial
		{
			get
			{
				return LiveSyncNative.ElementTypeMaterial;
			}
		}
		public static uint TypeMesh
		{
			get
			{
				return LiveSyncNative.ElementTypeMesh;
			}
		}
		public static uint TypeStats
		{
			get
			{
				return LiveSyncNative.ElementTypeStats;
			}
		}
		public static uint TypeTexture
		{
			get
			{
				return LiveSyncNative.ElementTypeTexture;
			}
		}
		public static uint TypeView
		{
			get
			{
				return LiveSyncNative.ElementTypeView;
			}
		}
		/// <summary>
		/// The bool return is marshalled as a single byte.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public delegate bool PredicateDelegate(Element element);
		public delegate void ProcessDelegate(Element element);
	}
	internal sealed class PredicateHelper : IDisposable
	{
		protected Element.PredicateDelegate managed_callback = null;
		protected GCHandle gch_managed;

		public PredicateHelper(Element.PredicateDelegate cb)
		{
			managed_callback = cb;
			// A null callback leaves the handle unallocated, so disposing the helper later frees
			// nothing.
			if (cb != null)
			{
				gch_managed = GCHandle.Alloc(managed_callback);				
			}
			GC.KeepAlive(this);
		}
		private void native_dispose()
		{
			// Free clears the handle field in place, so a second Dispose finds IsAllocated false
			// and does nothing.
			if (gch_managed.IsAllocated)
			{
				gch_managed.Free();
			}
			GC.KeepAlive(this);
		}

		protected void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			// Only the disposing path frees the handle; this class declares no finalizer.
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
