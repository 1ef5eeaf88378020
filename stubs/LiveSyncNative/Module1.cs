/*
 * Stand-in for the native LiveSync layer (see README): the free functions and the element type
 * codes that LiveSyncNET calls through Module1.
 */
using System.Runtime.InteropServices;
using LiveSync;

public static unsafe partial class Module1
{
	public static void* @new(ulong size) => NativeMemory.AllocZeroed((nuint)size);
	public static void @delete(void* block, ulong size) => Handles.Free(block);
}
