/*
 * Stand-in for the native LiveSync layer (see README): the shared documents. A writer creates a
 * document in this process's store, writes its elements and buffers, and a reader opened on the
 * same id or name reads them back. Save writes the document as JSON.
 */
using System.Text.Json;

namespace LiveSync
{
	public sealed class ElementData
	{
		public ulong Id { get; set; }
		public uint Type { get; set; }
		public string Name { get; set; } = "";
		public uint Version { get; set; }
		public ulong Dirty { get; set; }
		public int Status { get; set; }
		public Dictionary<string, double[]> Values { get; set; } = new();
		public Dictionary<string, string> Texts { get; set; } = new();
		public int Hash() => HashCode.Combine(Id, Type, Name, string.Join(";", Values.Select(v => v.Key + string.Join(",", v.Value))), string.Join(";", Texts));
	}

	public unsafe struct Element
	{
		internal int handle;
		private ElementData Data { get { fixed (Element* self = &this) return (ElementData)Handles.Get(self) ?? new(); } }
		public uint get_type() => Data.Type;
		public uint get_version() => Data.Version;
		public ulong get_dirty() => Data.Dirty;
		public int get_status() => Data.Status;
		public ulong get_hash() => (ulong)Data.Hash();
	}

	public sealed class DocumentData
	{
		public Guid Id { get; set; }
		public string Name { get; set; } = "";
		public DocumentType Type { get; set; }
		public ActApp.ActAppType App { get; set; }
		public ulong Capacity { get; set; }
		public uint Pushes { get; set; }
		public bool WriterOpen { get; set; }
		public Dictionary<ulong, ElementData> Elements { get; set; } = new();
	}

	public static class Documents
	{
		public static readonly Dictionary<Guid, DocumentData> All = new();
		public static readonly Dictionary<Guid, (ulong Type, byte[] Data, byte[] Info)> Buffers = new();

		public static IEnumerable<DocumentData> Matching(DocumentType type, ActApp.ActAppType app) =>
			All.Values.Where(d => (type == DocumentType.All || d.Type == type) && (app == ActApp.ActAppType.All || d.App == app || d.App == ActApp.ActAppType.All));

		public static string ToJson(DocumentData document) => JsonSerializer.Serialize(document, new JsonSerializerOptions { WriteIndented = true });
	}
}

public static unsafe partial class Module1
{
	/// <summary>Closes all documents of the type and app: they leave the store and the apps are told.</summary>
	public static bool IsDocumentTypeSupported(LiveSync.DocumentType type, LiveSync.ActApp.ActAppType app)
	{
		foreach (var document in LiveSync.Documents.Matching(type, app).ToList())
		{
			LiveSync.Documents.All.Remove(document.Id);
			LiveSync.ActApp.Deliver(Active.Where(a => a.ProcessId != (uint)Environment.ProcessId), LiveSync.ActApp.Notification.CloseRequested, 0);
		}
		return true;
	}

	public static LiveSync.BufferType* bzb(LiveSync.BufferType* type, LiveSync.MeshBufferSemantic semantic) { type->value = (ulong)semantic; return type; }
	public static LiveSync.BufferType* bzb(LiveSync.BufferType* type, ulong value) { type->value = value; return type; }
	public static ulong bzc(LiveSync.BufferType* type) => type->value;

	public static Guid CreateAndOpenBuffer(ulong type, ulong data_size, ulong info_size, Guid id)
	{
		if (id == Guid.Empty) id = Guid.NewGuid();
		if (LiveSync.Documents.Buffers.ContainsKey(id)) return Guid.Empty;
		LiveSync.Documents.Buffers[id] = (type, new byte[data_size], new byte[info_size]);
		return id;
	}

	public static void asb(std.NativeObject* block) => LiveSync.Handles.Free(block);
	public static void ResetProperties(LiveSync.Properties* properties) => properties->clear_all_properties();

	private static readonly int* logger = NewLogger();
	private static int* NewLogger() { var level = (int*)System.Runtime.InteropServices.NativeMemory.Alloc(4); *level = (int)LiveSync.LoggerLevel.Warning; return level; }
	/// <summary>The logger's console handler; messages at or above the level reach it.</summary>
	public static Action<int, string> LoggerConsoleHandler;
	public static void* GetLoggerInstance() => logger;
	public static void SetLoggerLevel(void* logger, LiveSync.LoggerLevel level) => *(int*)logger = (int)level;
	public static void Log(LiveSync.LoggerLevel level, string message) { if ((int)level >= *logger) LoggerConsoleHandler?.Invoke((int)level, message); }
}
