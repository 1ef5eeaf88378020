/*
 * The wrapper's own enums. Each one is cast straight to its native twin, so the numeric values
 * match those of the LiveSync layer's enums.
 */
namespace LiveSyncNET
{
	public enum DocumentType { LiveSync = 0, DOCUMENT_TYPE_LEGACY = 0, DOCUMENT_TYPE_ENHANCED = 1, AllTypes = 0xFF }
	public enum ActAppType { Unknown = 0, Revit = 1, LORDERO = 2, LORDERO_VIEW = 3, All = 0xFF }
	public enum ActAppVariant { Commercial = 0, Educational = 1 }
	public enum ActAppRole { Plugin = 0, Viewer = 1 }
	public enum Notification { None = 0, DocumentCreated = 1, DocumentClosed = 2, CameraChanged = 3, CloseRequested = 4 }
	[System.Flags] public enum ActAppFeatures { None = 0, LiveSync = 1, CameraSync = 2 }
	public enum ElementStatus { Uninitialized = 0, Created = 1, Modified = 2, Deleted = 3 }
	public enum TextureType { None = 0, Png = 1, Jpeg = 2 }
	public enum ColladaExporterPhase { Collecting = 0, Writing = 1, Done = 2 }
	public enum LoggerLevel { EXTRA_VERBOSE = 0, INFO = 1, SUCCESS = 2, PERF = 3, WARNING = 4, ERROR = 5 }
	public enum MeshBufferSemantic { Indices, Positions, Normals, Uvs0, Uvs1, Uvs2, Uvs3, Color0, Color1, Color2, Color3, Data, Tangent, BlendInfo }
}
