/*
 * Stand-in for the native LiveSync layer (see README): the small value blocks that LiveSyncNET
 * allocates and reads in place (colors, buffer types, keys, mappings, settings, logger).
 */
using System.Runtime.InteropServices;

namespace LiveSync
{
	public unsafe struct Color
	{
		private float red, green, blue, alpha;

		public static Color* NewN() => (Color*)NativeMemory.AllocZeroed((nuint)sizeof(Color));
		public static void DeleteN(Color* color) => NativeMemory.Free(color);
		public void delete() { fixed (Color* self = &this) NativeMemory.Free(self); }

		public Color* init(float r, float g, float b, float a)
		{
			red = r; green = g; blue = b; alpha = a;
			fixed (Color* self = &this) return self;
		}
		public Color* init(byte r, byte g, byte b, byte a) => init(r / 255f, g / 255f, b / 255f, a / 255f);
		public Color* init(uint argb) => init((byte)(argb >> 16), (byte)(argb >> 8), (byte)argb, (byte)(argb >> 24));

		public uint native_color() => get_native_argb();
		public float get_red_ps() => red;
		public float get_green_ps() => green;
		public float get_blue_ps() => blue;
		public float get_alpha_ps() => alpha;
		public void set_red_ps(float value) => red = value;
		public void set_green_ps(float value) => green = value;
		public void set_blue_ps(float value) => blue = value;
		public void set_alpha_ps(float value) => alpha = value;

		private static uint Byte(float value) => (uint)Math.Clamp(MathF.Round(value * 255f), 0, 255);
		public uint get_native_argb() => Byte(alpha) << 24 | Byte(red) << 16 | Byte(green) << 8 | Byte(blue);
		public void set_native_argb(uint argb) => init(argb);
	}

	public struct BufferType { internal ulong value; }

	public unsafe struct TextureMapping
	{
		public int uv_set;
		public float offset_u, offset_v, scale_u = 1, scale_v = 1, rotation;
		public TextureMapping() { }
		public bool native_is_identity() => offset_u == 0 && offset_v == 0 && scale_u == 1 && scale_v == 1 && rotation == 0;
		public void delete() { fixed (TextureMapping* self = &this) NativeMemory.Free(self); }
	}

	public unsafe struct AnimationKey
	{
		public int time;
		public fixed float transform[16];
		public void delete() { fixed (AnimationKey* self = &this) NativeMemory.Free(self); }
		public bool native_is_bone_transform_equal(AnimationKey* other)
		{
			for (int i = 0; i < 16; i++)
				if (transform[i] != other->transform[i]) return false;
			return true;
		}
	}

	public unsafe struct Properties
	{
		internal int handle;
		public void clear_all_properties() { fixed (Properties* self = &this) (Handles.Get(self) as Dictionary<string, string>)?.Clear(); }
	}

	public unsafe struct HierarchyNode
	{
		internal int handle;
		private HierarchyNodeData Data { get { fixed (HierarchyNode* self = &this) return (HierarchyNodeData)Handles.Get(self); } }
		public bool is_root() => Data?.Parent == ulong.MaxValue;
		public bool has_animation() => Data?.Animated ?? false;
		public void compute_hash() { if (Data is { } d) d.Hash = HashCode.Combine(d.Id, d.Parent, d.Animated); }
	}

	public sealed class HierarchyNodeData
	{
		public ulong Id, Parent = ulong.MaxValue;
		public bool Animated;
		public int Hash;
	}

	public unsafe struct AnimatedBoneBufferView
	{
		internal int handle;
		public void native_clear_animated_nodes() { fixed (AnimatedBoneBufferView* self = &this) (Handles.Get(self) as List<AnimationKey>)?.Clear(); }
		public void delete() { fixed (AnimatedBoneBufferView* self = &this) Handles.Free(self); }
	}

	public unsafe struct AnimationBoneDataBufferView
	{
		internal int handle;
		public AnimatedBoneBufferView* native_get_bone_key_id(ulong id)
		{
			fixed (AnimationBoneDataBufferView* self = &this)
			{
				var bones = (Dictionary<ulong, List<AnimationKey>>)Handles.Get(self);
				return bones != null && bones.TryGetValue(id, out var keys) ? Handles.New<AnimatedBoneBufferView>(keys) : null;
			}
		}
	}

	namespace Collada
	{
		public unsafe struct ColladaSettings
		{
			internal int handle;
			internal Settings Data { get { fixed (ColladaSettings* self = &this) return (Settings)Handles.Get(self); } }
			public void native_delete_settings() { if (Data is { } d) d.OutputFileName = ""; }
			public void delete() { fixed (ColladaSettings* self = &this) Handles.Free(self); }
			public string native_output_file_name() => Data?.OutputFileName ?? "";
		}
	}
}

namespace std
{
	public unsafe struct NativeHierarchyBuffer
	{
		internal int handle;
		public void reset() { fixed (NativeHierarchyBuffer* self = &this) (LiveSync.Handles.Get(self) as List<LiveSync.HierarchyNodeData>)?.Clear(); }
	}

	public unsafe struct iterator_value_NodeIdBoneAnimationDataBucket
	{
		internal int handle;
		public void delete() { fixed (iterator_value_NodeIdBoneAnimationDataBucket* self = &this) LiveSync.Handles.Free(self); }
	}
}
