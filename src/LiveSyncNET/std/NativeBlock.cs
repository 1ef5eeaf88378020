/*
 * Declares a 64-byte opaque value type for a native object, whose NativeDestroy passes its own
 * address to LiveSyncNative.DestroyNativeObject as a NativeObject pointer.
 */
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;


namespace std
{
	[StructLayout(LayoutKind.Sequential, Size=64)]
	[UnsafeValueType]
	[NativeCppClass]
	internal struct NativeBlock
	{
		private long data;

		[SpecialName()]
		public unsafe static void NativeDestroy(NativeBlock* block)
		{
			LiveSyncNative.DestroyNativeObject((NativeObject*)block);
		}
	}
}
