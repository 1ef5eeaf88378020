/*
 * The halves of the wrapper's classes that call into the native layer: documents created, opened,
 * written, pushed, saved and read back element by element; apps registered and listed; the COLLADA
 * export and its settings; the logger's console handler; the spinner window; and the releases that
 * the Dispose paths call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace LiveSyncNET
{
	public static partial class ActApp
	{
		/// <summary>
		/// The wrapper's enums are cast to the native ones. Variant and role travel as plain ints,
		/// and the process id is cut to 32 bits. The register treats 0 as the current process and
		/// refuses a second active entry with the same window, process and type.
		/// </summary>
		public static bool RegisterApp(ActAppType type, ActAppVariant variant, ActAppRole role, System.Version version, ulong hwnd, ulong process_id) =>
			LiveSyncNative.RegisterApplication((LiveSync.ActApp.ActAppType)type, (int)variant, (int)role, version, hwnd, (uint)process_id);

		/// <summary>
		/// Lists only the apps whose entries are currently active.
		/// </summary>
		public static List<ActAppInfo> GetActiveApps(ActAppInfo.PredicateDelegate predicate, bool reload_windows_list) => ListApps(false, predicate);

		/// <summary>
		/// Lists every recorded app that has an executable path, whether active or not.
		/// </summary>
		public static List<ActAppInfo> GetInstalledApps(ActAppInfo.PredicateDelegate predicate, bool reload_windows_list) => ListApps(true, predicate);

		/// <summary>
		/// Each native block is wrapped in an info. Rejected entries are disposed right away, and
		/// the ones kept belong to the caller. A null predicate keeps everything.
		/// </summary>
		private static unsafe List<ActAppInfo> ListApps(bool installed, ActAppInfo.PredicateDelegate predicate)
		{
			var apps = new List<ActAppInfo>();
			foreach (IntPtr block in LiveSyncNative.ListApps(installed))
			{
				var app = new ActAppInfo { app_info = (LiveSync.ActApp.ActAppInfo*)block };
				if (predicate == null || predicate(ref app))
					apps.Add(app);
				else
					app.Dispose();
			}
			return apps;
		}
	}

	public sealed unsafe partial class ActAppInfo
	{
		/// <summary>0.0 when the info is released.</summary>
		public Version Version => app_info != null ? new Version(app_info->major, app_info->minor, app_info->build, app_info->revision) : new Version(0, 0);

		/// <summary>
		/// Reads the fixed buffer up to its first null character. The register copies at most 259
		/// characters into a zeroed buffer of 260, so a terminator always remains.
		/// </summary>
		public string Executable => app_info != null ? new string(app_info->executable) : "";

		/// <summary>
		/// Returns 0 once the info has been released.
		/// </summary>
		public ulong Hwnd => app_info != null ? app_info->hwnd : 0;
	}

	public sealed partial class DocumentCreator
	{
		/// <summary>Returns null when the native layer refuses the document.</summary>
		public static unsafe DocumentWriter CreateDocument(string name, DocumentType type, ActAppType target_app, ulong capacity)
		{
			var writer = LiveSyncNative.CreateDocument(name, (LiveSync.DocumentType)type, (LiveSync.ActApp.ActAppType)target_app, capacity);
			// A null native writer gives null here instead of an empty wrapper.
			return writer != null ? new DocumentWriter { document_writer = writer } : null;
		}

		public static bool DeleteDocument(Guid id) => LiveSyncNative.DeleteDocument(id);
	}

	public sealed partial class DocumentOpener
	{
		public static unsafe DocumentReader OpenDocument(Guid id) => Wrap(LiveSyncNative.OpenDocument(id));

		public static unsafe DocumentReader OpenDocument(string name, DocumentType type, ActAppType target_app) =>
			Wrap(LiveSyncNative.OpenDocument(name, (LiveSync.DocumentType)type, (LiveSync.ActApp.ActAppType)target_app));

		/// <summary>
		/// Each call lists the documents again, so this list and the one from GetDocumentIds come
		/// from separate queries.
		/// </summary>
		public static IList<string> GetDocuments(DocumentType type, ActAppType target_app) =>
			LiveSyncNative.ListDocuments((LiveSync.DocumentType)type, (LiveSync.ActApp.ActAppType)target_app).Select(d => d.Name).ToList();

		public static IList<Guid> GetDocumentIds(DocumentType type, ActAppType target_app) =>
			LiveSyncNative.ListDocuments((LiveSync.DocumentType)type, (LiveSync.ActApp.ActAppType)target_app).Select(d => d.Id).ToList();

		/// <summary>
		/// A null native reader becomes a null wrapper.
		/// </summary>
		private static unsafe DocumentReader Wrap(LiveSync.DocumentReader* reader) => reader != null ? new DocumentReader { document_reader = reader } : null;
	}

	public sealed partial class DocumentWriter
	{
		/// <summary>
		/// Returns Guid.Empty after Close.
		/// </summary>
		public unsafe Guid DocumentId => document_writer != null ? document_writer->id() : Guid.Empty;

		public unsafe string Name => document_writer != null ? document_writer->name() : "";

		/// <summary>Sends what was written to the readers; returns the push count.</summary>
		public unsafe uint Push(bool wait) => document_writer != null ? document_writer->push(wait) : 0;

		/// <summary>
		/// Returns false without touching the native layer once the writer is closed.
		/// </summary>
		public unsafe bool Save(string file_name, bool overwrite) => document_writer != null && document_writer->save(file_name, overwrite);

		/// <summary>
		/// Returns false once the writer is closed.
		/// </summary>
		public unsafe bool DeleteElement(ulong id) => document_writer != null && document_writer->delete_element(id);

		/// <summary>Writes the element with this id, type (Element.Type*) and name; null once closed.</summary>
		public unsafe ElementWriter WriteElement(ulong id, uint type, string name)
		{
			// On a closed writer, this returns null without calling into the native layer.
			var element = document_writer != null ? document_writer->write_element(id, type, name) : null;
			return element != null ? new ElementWriter(element) : null;
		}

		/// <summary>
		/// Nulling the pointer sends later calls to their defaults, and a second Close does
		/// nothing.
		/// </summary>
		public unsafe void Close()
		{
			if (document_writer != null)
				document_writer->close();
			document_writer = null;
		}
	}

	public unsafe partial class ElementWriter
	{
		internal ElementWriter() { }

		/// <summary>
		/// Returns 0 once the native writer is gone.
		/// </summary>
		public ulong ElementId => element_writer != null ? element_writer->id() : 0;

		/// <summary>
		/// Because of params, a single value can be passed as it is, the way the connector sends
		/// fov.
		/// </summary>
		public void SetValues(string key, params double[] values) => element_writer->set_values(key, values);

		public void SetText(string key, string text) => element_writer->set_text(key, text);
	}

	public sealed partial class DocumentReader
	{
		/// <summary>
		/// A closed reader yields an empty array rather than null.
		/// </summary>
		public unsafe IList<ulong> ElementIds => document_reader != null ? document_reader->element_ids() : Array.Empty<ulong>();

		/// <summary>Null when the document holds no element with this id.</summary>
		public unsafe ElementReader ReadElement(ulong id)
		{
			// Returns null both on a closed reader and when the id is missing.
			var element = document_reader != null ? document_reader->read_element(id) : null;
			return element != null ? new ElementReader(element) : null;
		}

		public unsafe void Close()
		{
			if (document_reader != null)
				document_reader->close();
			// After this, every reader call returns its default value.
			document_reader = null;
		}
	}

	public unsafe partial class ElementReader
	{
		internal ElementReader() { }

		/// <summary>
		/// The accessors return 0 or an empty name once the handle has been released.
		/// </summary>
		public ulong Id => element_reader != null ? element_reader->id() : 0;

		public uint Type => element_reader != null ? element_reader->type() : 0;

		public string Name => element_reader != null ? element_reader->name() : "";

		/// <summary>Null when the element holds no values under this key.</summary>
		public double[] GetValues(string key) => element_reader != null ? element_reader->values(key) : null;

		/// <summary>
		/// Returns null when the reader has been released, like GetValues.
		/// </summary>
		public string GetText(string key) => element_reader != null ? element_reader->text(key) : null;

		/// <summary>
		/// Releases the handle, then nulls it, so the accessors return defaults and a second call
		/// does nothing.
		/// </summary>
		private void ReleaseNativeHandles()
		{
			if (element_reader != null)
				element_reader->release();
			element_reader = null;
		}
	}

	public sealed partial class BufferManager
	{
		/// <summary>
		/// The buffer type goes over as a 64-bit number.
		/// </summary>
		public static unsafe Guid CreateAndOpenBuffer(BufferType buffer_type, UInt64 data_size_in_bytes, UInt64 info_size_in_bytes, Guid id) =>
			LiveSyncNative.CreateAndOpenBuffer((UInt64)buffer_type, data_size_in_bytes, info_size_in_bytes, id);
	}

	public static partial class Logger
	{
		/// <summary>Receives the native layer's messages at or above Level.</summary>
		public static LoggerConsoleDelegate ConsoleHandler
		{
			// Returns null when no handler is set.
			get => helper?.Callback;
			set
			{
				// The previous helper is disposed before it is replaced, so only one holds a
				// callback.
				helper?.Dispose();
				helper = value != null ? new LoggerConsoleHelper(value) : null;
				// The native handler wraps the delegate and casts the level to LoggerLevel.
				// Setting null clears the helper and the native handler together.
				LiveSyncNative.LoggerConsoleHandler = value != null ? (level, message) => value((LoggerLevel)level, message) : null;
			}
		}
	}

	internal sealed partial class LoggerConsoleHelper
	{
		internal LoggerConsoleDelegate Callback => managed_callback;
	}

	public sealed partial class SpinnerWindow
	{
		private readonly ulong parent_hwnd;

		public SpinnerWindow(ulong parent_hwnd)
		{
			this.parent_hwnd = parent_hwnd;
		}

		public unsafe void Show()
		{
			// Only the first Show opens a window; later calls keep the same one.
			if (spinner_window == null)
				spinner_window = LiveSync.Ui.SpinnerWindow.show(parent_hwnd);
		}

		public unsafe string Message
		{
			set
			{
				// A message set before Show or after close is dropped.
				if (spinner_window != null)
					spinner_window->set_message(value);
			}
		}

		private unsafe void close()
		{
			if (spinner_window != null)
				spinner_window->close();
			// The pointer is nulled so that Show can open a new window afterwards.
			spinner_window = null;
		}
	}

	public sealed partial class NotificationListenerCallback
	{
		/// <summary>Hands every notification sent to this process to the callback until Dispose.</summary>
		public NotificationListenerCallback(ListenerDelegate callback) : this()
		{
			listener_helper = new NotificationListenerCallbackHelper(callback);
			// Each listener gets its own key, so several of them can be registered at once.
			listener_guid = Guid.NewGuid();
			// The callback receives the id cast to Notification. The register calls it with the
			// notification's name as text, working on a snapshot of the listeners, so a callback
			// may remove listeners safely.
			LiveSync.ActApp.Listeners[listener_guid] = (id, data, text) => callback((Notification)id, data, text);
		}

		private void ReleaseListenerHandles()
		{
			// The key is removed before the helper is disposed, so the callback is no longer
			// reached once disposal starts.
			LiveSync.ActApp.Listeners.Remove(listener_guid);
			listener_guid = Guid.Empty;
			listener_helper?.Dispose();
			listener_helper = null;
		}
	}

	public sealed unsafe partial class Properties
	{
		private void DisposeUnmanaged(ref Properties ref_source)
		{
			// The native properties are reset and the pointer is then nulled, so repeating this
			// does nothing.
			if (ref_source.live_properties != null)
				LiveSyncNative.ResetProperties(ref_source.live_properties);
			ref_source.live_properties = null;
		}
	}

	public sealed unsafe partial class AnimationDataBufferView
	{
		/// <summary>
		/// This only clears the reference; no native call is made.
		/// </summary>
		private void DisposeUnmanaged(ref AnimationDataBufferView ref_source) => ref_source.source = null;
	}

	public unsafe partial class Asset
	{
		private void ReleaseNative()
		{
			// The object is destroyed through ptr_asset, and all three pointers are nulled so that
			// nothing reads them afterwards.
			if (ptr_asset != null)
				LiveSyncNative.DestroyNativeObject((std.NativeObject*)ptr_asset);
			ptr_asset = null;
			live_asset = null;
			live_properties = null;
		}
	}
}

namespace LiveSyncNET.Collada
{
	public sealed unsafe partial class ColladaSettings
	{
		public ColladaSettings()
		{
			// Each instance gets its own native settings block, and every property below reads and
			// writes through it.
			settings = LiveSyncNative.NewColladaSettings();
		}

		private LiveSync.Collada.Settings Data => settings->Data;

		public bool CollectTextures { get => Data.CollectTextures; set => Data.CollectTextures = value; }
		public bool EmbedTextures { get => Data.EmbedTextures; set => Data.EmbedTextures = value; }
		public bool ExportNodes { get => Data.ExportNodes; set => Data.ExportNodes = value; }
		public bool ExportLights { get => Data.ExportLights; set => Data.ExportLights = value; }
		public bool StrictMode { get => Data.StrictMode; set => Data.StrictMode = value; }
		public bool CreateFakeAlbedo { get => Data.CreateFakeAlbedo; set => Data.CreateFakeAlbedo = value; }
		/// <summary>
		/// A null plugin name is stored as an empty string.
		/// </summary>
		public string PluginName { get => Data.PluginName; set => Data.PluginName = value ?? ""; }
		public byte[] Thumbnail { get => Data.Thumbnail; set => Data.Thumbnail = value; }

		/// <summary>Adds a value to the file's extra data, written in invariant culture.</summary>
		public void SetExtras(string key, object value) => Data.Extras[key] = Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture) ?? "";
	}

	public sealed partial class ColladaExporter
	{
		/// <summary>
		/// Returns false without a native call when either argument is null.
		/// </summary>
		public static unsafe bool SaveAsCollada(ColladaSettings settings, DocumentReader reader) =>
			settings != null && reader != null && LiveSyncNative.SaveAsCollada(settings.settings, reader.document_reader);

		/// <summary>
		/// Passes the model name, start folder and parent window through to the native save dialog.
		/// </summary>
		public static string DialogSaveAsCollada(string model_file_name, string initial_folder, IntPtr parent_hwnd) =>
			LiveSyncNative.DialogSaveAsCollada(model_file_name, initial_folder, parent_hwnd);
	}
}
