/*
 * Stand-in for the native LiveSync layer (see README): the free functions and the element type
 * codes that LiveSyncNET calls through LiveSyncNative.
 */
using System.Runtime.InteropServices;
using LiveSync;

public static unsafe partial class LiveSyncNative
{
	// Element type codes.
	public static uint ElementTypeTexture = 1, ElementTypeMesh = 2, ElementTypeEnvironment = 3, ElementTypeView = 4, ElementTypeStats = 5, ElementTypeLight = 6, ElementTypeHeader = 7, ElementTypeCamera = 8, ElementTypeHierarchy = 9, ElementTypeAnimation = 10, ElementTypeMaterial = 11;

	public static void* @new(ulong size) => NativeMemory.AllocZeroed((nuint)size);
	public static void @delete(void* block, ulong size) => Handles.Free(block);
}
