/*
 * Stand-in for the native LiveSync layer (see README): the free functions and the element type
 * codes that LiveSyncNET calls through LiveSyncNative.
 */
using System.Runtime.InteropServices;
using LiveSync;

public static unsafe partial class LiveSyncNative
{
	// Element type codes.
	public static uint agm = 1, agn = 2, ago = 3, agp = 4, agq = 5, agr = 6, ags = 7, agt = 8, agu = 9, agv = 10, agw = 11;

	public static void* @new(ulong size) => NativeMemory.AllocZeroed((nuint)size);
	public static void @delete(void* block, ulong size) => Handles.Free(block);
}
