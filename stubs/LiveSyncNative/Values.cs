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

	public unsafe struct NativeHierarchyBuffer
	{
		internal int handle;
		private List<HierarchyNodeData> Nodes { get { fixed (NativeHierarchyBuffer* self = &this) return Handles.Get(self) as List<HierarchyNodeData> ?? new(); } }
		public void reset() => Nodes.Clear();
		public ulong size() => (ulong)Nodes.Count;
		public HierarchyNode* at(ulong index) => Handles.New<HierarchyNode>(Nodes[(int)index]);
	}

	public unsafe struct AnimatedBoneBufferView
	{
		internal int handle;
		private List<AnimationKey> Keys { get { fixed (AnimatedBoneBufferView* self = &this) return Handles.Get(self) as List<AnimationKey> ?? new(); } }
		public ulong size() => (ulong)Keys.Count;
		public AnimationKey* at(ulong index)
		{
			var key = (AnimationKey*)NativeMemory.Alloc((nuint)sizeof(AnimationKey));
			*key = Keys[(int)index];
			return key;
		}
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
			public Settings Data { get { fixed (ColladaSettings* self = &this) return (Settings)Handles.Get(self); } }
			public void native_delete_settings() { if (Data is { } d) d.OutputFileName = ""; }
			public void delete() { fixed (ColladaSettings* self = &this) Handles.Free(self); }
			public string native_output_file_name() => Data?.OutputFileName ?? "";
		}
	}
}

namespace std
{
	public unsafe struct iterator_value_NodeIdBoneAnimationDataBucket
	{
		internal int handle;
		private IEnumerator<KeyValuePair<ulong, List<LiveSync.AnimationKey>>> Items { get { fixed (iterator_value_NodeIdBoneAnimationDataBucket* self = &this) return (IEnumerator<KeyValuePair<ulong, List<LiveSync.AnimationKey>>>)LiveSync.Handles.Get(self); } }
		/// <summary>An iterator over the buffer's node ids; a null buffer gives an empty one.</summary>
		public static iterator_value_NodeIdBoneAnimationDataBucket* begin(LiveSync.AnimationBoneDataBufferView* buffer)
		{
			var bones = buffer != null ? LiveSync.Handles.Get(buffer) as Dictionary<ulong, List<LiveSync.AnimationKey>> : null;
			return LiveSync.Handles.New<iterator_value_NodeIdBoneAnimationDataBucket>((bones ?? new()).GetEnumerator());
		}
		public bool next() => Items.MoveNext();
		public ulong key() => Items.Current.Key;
		public LiveSync.AnimatedBoneBufferView* value() => LiveSync.Handles.New<LiveSync.AnimatedBoneBufferView>(Items.Current.Value);
		public void delete() { fixed (iterator_value_NodeIdBoneAnimationDataBucket* self = &this) LiveSync.Handles.Free(self); }
	}
}
