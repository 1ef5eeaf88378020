/*
 * Stand-in for the native LiveSync layer (not in the repo; see README): the structs that
 * LiveSyncNET points at. Each struct is a small native block; Handles keeps, by the block's
 * address, the managed object that does the work.
 */
using System.Runtime.InteropServices;

namespace LiveSync
{
	public enum DocumentType { LiveSync = 0, Enhanced = 1, All = 0xFF }
	public enum LoggerLevel { ExtraVerbose = 0, Info = 1, Success = 2, Perf = 3, Warning = 4, Error = 5 }
	public enum MeshBufferSemantic { Indices, Positions, Normals, Uvs0, Uvs1, Uvs2, Uvs3, Color0, Color1, Color2, Color3, Data, Tangent, BlendInfo }

	/// <summary>
	/// Keeps the managed object behind each native block, by the block's address, so that freeing a
	/// plain value block (a buffer type, an app info copy) never drops another block's object.
	/// </summary>
	public static unsafe class Handles
	{
		private static readonly Dictionary<IntPtr, object> objects = new();

		public static T* New<T>(object value) where T : unmanaged
		{
			T* block = (T*)NativeMemory.AllocZeroed((nuint)sizeof(T));
			lock (objects) objects[(IntPtr)block] = value;
			return block;
		}

		public static object Get(void* block)
		{
			lock (objects) return objects.GetValueOrDefault((IntPtr)block);
		}

		public static void Free(void* block)
		{
			if (block == null) return;
			lock (objects) objects.Remove((IntPtr)block);
			NativeMemory.Free(block);
		}
	}

	public struct AnimationWriter { internal int handle; }
	public struct AnimationReader { internal int handle; }
	public struct CameraWriter { internal int handle; }
	public struct CameraReader { internal int handle; }
	public struct EnvironmentWriter { internal int handle; }
	public struct EnvironmentReader { internal int handle; }
	public struct HeaderReader { internal int handle; }
	public struct HierarchyWriter { internal int handle; }
	public struct HierarchyReader { internal int handle; }
	public struct LightWriter { internal int handle; }
	public struct LightReader { internal int handle; }
	public struct MaterialWriter { internal int handle; }
	public struct MaterialReader { internal int handle; }
	public struct MeshWriter { internal int handle; }
	public struct MeshReader { internal int handle; }
	public struct StatsWriter { internal int handle; }
	public struct StatsReader { internal int handle; }
	public struct TextureWriter { internal int handle; }
	public struct TextureReader { internal int handle; }
	public struct ViewWriter { internal int handle; }
	public struct ViewReader { internal int handle; }
	public struct Asset { internal int handle; }
	public struct CameraAsset { internal int handle; }
	public struct EnvironmentAsset { internal int handle; }
	public struct LightAsset { internal int handle; }
	public struct MaterialAsset { internal int handle; }
	public struct MeshAsset { internal int handle; }
	public struct TextureAsset { internal int handle; }

	namespace Ui
	{
		/// <summary>The viewer's wait window is not rebuilt: the stand-in keeps its last message.</summary>
		public unsafe struct SpinnerWindow
		{
			internal int handle;
			public static SpinnerWindow* show(ulong parent_hwnd) => Handles.New<SpinnerWindow>(new string[1]);
			public void set_message(string message) { fixed (SpinnerWindow* self = &this) ((string[])Handles.Get(self))[0] = message; }
			public void close() { fixed (SpinnerWindow* self = &this) Handles.Free(self); }
		}
	}
}

namespace std
{
	public struct NativeObject { internal int handle; }
	public struct NativeBlock32B { internal int handle; }
	public struct AssetSharedPtr { internal int handle; }
	public struct wstring { internal int handle; }
}

public struct HWND__ { internal int unused; }
