/*
 * The stepping half of the buffer views' enumerators and CameraAsset's typed equality: each
 * enumerator starts before its first item (index UInt64.MaxValue, or an iterator not yet begun)
 * and hands out new wrappers over the native items.
 */
using System;
using System.Collections.Generic;

namespace LiveSyncNET
{
	public sealed partial class HierarchyBufferView
	{
		public sealed partial class Enumerator
		{
			public unsafe bool MoveNext() => source != null && unchecked(++current_index) < source->size();

			public unsafe HierarchyNode Current => new HierarchyNode { node = source->at(current_index) };
		}
	}

	public sealed unsafe partial class AnimatedNodeBufferView
	{
		public sealed unsafe partial class Enumerator
		{
			public bool MoveNext() => source != null && unchecked(++current_index) < source->size();

			public AnimationKey Current => new AnimationKey { key = source->at(current_index) };
		}
	}

	public sealed unsafe partial class AnimationDataBufferView
	{
		public sealed unsafe partial class Enumerator
		{
			public void Reset()
			{
				if (started)
					current_iterator->delete();
				current_iterator = std.iterator_value_NodeIdBoneAnimationDataBucket.begin(source);
				started = true;
			}

			public bool MoveNext() => current_iterator->next();

			public KeyValuePair<UInt64, AnimatedNodeBufferView> Current =>
				new(current_iterator->key(), new AnimatedNodeBufferView(current_iterator->value()));
		}
	}

	public sealed unsafe partial class CameraAsset
	{
		public bool Equals(CameraAsset other) => other != null && live_camera == other.live_camera;

		public override int GetHashCode() => ((IntPtr)live_camera).GetHashCode();
	}
}
