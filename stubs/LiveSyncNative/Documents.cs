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

	/// <summary>A document opened for writing: elements written here are seen by its readers.</summary>
	public unsafe struct DocumentWriter
	{
		internal int handle;
		private DocumentData Data { get { fixed (DocumentWriter* self = &this) return (DocumentData)Handles.Get(self); } }
		public Guid id() => Data?.Id ?? Guid.Empty;
		public string name() => Data?.Name ?? "";
		public uint push(bool wait) { var d = Data; if (d == null) return 0; foreach (var e in d.Elements.Values) e.Dirty = 0; return ++d.Pushes; }
		public bool save(string file_name, bool overwrite)
		{
			if (Data is not { } d || (!overwrite && File.Exists(file_name))) return false;
			File.WriteAllText(file_name, Documents.ToJson(d));
			return true;
		}
		public bool delete_element(ulong id) => Data?.Elements.Remove(id) ?? false;
		/// <summary>Creates the element, or opens it again as modified, and returns its writer.</summary>
		public ElementWriter* write_element(ulong id, uint type, string name)
		{
			if (Data is not { } d) return null;
			if (d.Elements.TryGetValue(id, out var e)) { e.Version++; e.Status = 2; }
			else d.Elements[id] = e = new ElementData { Id = id, Type = type, Status = 1 };
			e.Name = name ?? "";
			e.Dirty++;
			return Handles.New<ElementWriter>(e);
		}
		public void close() { if (Data is { } d) d.WriterOpen = false; fixed (DocumentWriter* self = &this) Handles.Free(self); }
	}

	public unsafe struct ElementWriter
	{
		internal int handle;
		private ElementData Data { get { fixed (ElementWriter* self = &this) return (ElementData)Handles.Get(self); } }
		public ulong id() => Data?.Id ?? 0;
		public void set_values(string key, double[] values) { if (Data is { } e) e.Values[key] = (double[])values.Clone(); }
		public void set_text(string key, string text) { if (Data is { } e) e.Texts[key] = text; }
	}

	public unsafe struct DocumentReader
	{
		internal int handle;
		internal DocumentData Data { get { fixed (DocumentReader* self = &this) return (DocumentData)Handles.Get(self); } }
		public ulong[] element_ids() => Data?.Elements.Keys.OrderBy(k => k).ToArray() ?? Array.Empty<ulong>();
		public ElementReader* read_element(ulong id) => Data != null && Data.Elements.TryGetValue(id, out var e) ? Handles.New<ElementReader>(e) : null;
		public void close() { fixed (DocumentReader* self = &this) Handles.Free(self); }
	}

	public unsafe struct ElementReader
	{
		internal int handle;
		private ElementData Data { get { fixed (ElementReader* self = &this) return (ElementData)Handles.Get(self) ?? new(); } }
		public ulong id() => Data.Id;
		public uint type() => Data.Type;
		public string name() => Data.Name;
		public double[] values(string key) => Data.Values.TryGetValue(key, out var v) ? v : null;
		public string text(string key) => Data.Texts.GetValueOrDefault(key);
		public void release() { fixed (ElementReader* self = &this) Handles.Free(self); }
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

	/// <summary>The document requests that the wrapper makes with its own enums, whose values these share.</summary>
	public static class DocumentCreator
	{
		/// <summary>Sends CloseRequested to the listeners for each open document of the type and app; false when there is none.</summary>
		public static bool request_close_all<TType, TApp>(TType type, TApp target_app) where TType : struct, Enum where TApp : struct, Enum
		{
			var open = Documents.Matching((DocumentType)Convert.ToInt32(type), (ActApp.ActAppType)Convert.ToInt32(target_app)).Where(d => d.WriterOpen).ToList();
			foreach (var document in open)
				ActApp.CallListeners((ulong)ActApp.Notification.CloseRequested, 0);
			return open.Count > 0;
		}
	}
}

public static unsafe partial class LiveSyncNative
{
	public static LiveSync.BufferType* InitBufferType(LiveSync.BufferType* type, LiveSync.MeshBufferSemantic semantic) { type->value = (ulong)semantic; return type; }
	public static LiveSync.BufferType* InitBufferType(LiveSync.BufferType* type, ulong value) { type->value = value; return type; }
	public static ulong GetBufferTypeValue(LiveSync.BufferType* type) => type->value;

	public static Guid CreateAndOpenBuffer(ulong type, ulong data_size, ulong info_size, Guid id)
	{
		if (id == Guid.Empty) id = Guid.NewGuid();
		if (LiveSync.Documents.Buffers.ContainsKey(id)) return Guid.Empty;
		LiveSync.Documents.Buffers[id] = (type, new byte[data_size], new byte[info_size]);
		return id;
	}

	/// <summary>Creates a document for the app; a name that is already open for writing is refused.</summary>
	public static LiveSync.DocumentWriter* CreateDocument(string name, LiveSync.DocumentType type, LiveSync.ActApp.ActAppType app, ulong capacity)
	{
		if (LiveSync.Documents.All.Values.Any(d => d.WriterOpen && d.Name == name)) return null;
		var document = new LiveSync.DocumentData { Id = Guid.NewGuid(), Name = name, Type = type, App = app, Capacity = capacity, WriterOpen = true };
		LiveSync.Documents.All[document.Id] = document;
		return LiveSync.Handles.New<LiveSync.DocumentWriter>(document);
	}

	public static bool DeleteDocument(Guid id) => LiveSync.Documents.All.Remove(id);

	public static LiveSync.DocumentReader* OpenDocument(Guid id) =>
		LiveSync.Documents.All.TryGetValue(id, out var document) ? LiveSync.Handles.New<LiveSync.DocumentReader>(document) : null;

	public static LiveSync.DocumentReader* OpenDocument(string name, LiveSync.DocumentType type, LiveSync.ActApp.ActAppType app) =>
		LiveSync.Documents.Matching(type, app).FirstOrDefault(d => d.Name == name) is { } document ? OpenDocument(document.Id) : null;

	public static List<LiveSync.DocumentData> ListDocuments(LiveSync.DocumentType type, LiveSync.ActApp.ActAppType app) => LiveSync.Documents.Matching(type, app).ToList();

	public static void DestroyNativeObject(std.NativeObject* block) => LiveSync.Handles.Free(block);
	public static void ResetProperties(LiveSync.Properties* properties) => properties->clear_all_properties();

	private static readonly int* logger = NewLogger();
	private static int* NewLogger() { var level = (int*)System.Runtime.InteropServices.NativeMemory.Alloc(4); *level = (int)LiveSync.LoggerLevel.Warning; return level; }
	/// <summary>The logger's console handler; messages at or above the level reach it.</summary>
	public static Action<int, string> LoggerConsoleHandler;
	public static void* GetLoggerInstance() => logger;
	public static void SetLoggerLevel(void* logger, LiveSync.LoggerLevel level) => *(int*)logger = (int)level;
	public static void Log(LiveSync.LoggerLevel level, string message) { if ((int)level >= *logger) LoggerConsoleHandler?.Invoke((int)level, message); }
}
