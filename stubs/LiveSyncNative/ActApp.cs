/*
 * Stand-in for the native LiveSync layer (see README): the register of apps that take part in
 * LiveSync, their features, and the notifications sent to them. The viewer app itself is not
 * rebuilt; a notification sent to an app is recorded in its Received list and handed to the
 * listener callbacks that this process registered.
 */
using System.Runtime.InteropServices;

namespace LiveSync
{
	public static class ActApp
	{
		public enum ActAppType { Unknown = 0, Revit = 1, Lordero = 2, LorderoView = 3, All = 0xFF }
		public enum Notification { None = 0, DocumentCreated = 1, DocumentClosed = 2, CameraChanged = 3, CloseRequested = 4 }
		[Flags] public enum ActAppFeatures { None = 0, LiveSync = 1, CameraSync = 2 }

		/// <summary>A copy of one register entry; the first int is the app type.</summary>
		[StructLayout(LayoutKind.Sequential)]
		public unsafe struct ActAppInfo
		{
			public int type, variant, role, features;
			public uint process_id;
			public ulong hwnd;
			public int major, minor, build, revision;
			public fixed char executable[260];
		}

		public sealed class AppRecord
		{
			public ActAppType Type;
			public int Variant, Role;
			public ActAppFeatures Features;
			public uint ProcessId;
			public ulong Hwnd;
			public Version Version;
			public string Executable;
			public bool Active;
			public List<(Notification Id, ulong Data)> Received { get; } = new();
		}

		/// <summary>Every app that registered in this process; unregistering leaves it installed.</summary>
		public static readonly List<AppRecord> Apps = new();

		/// <summary>Listener callbacks, called for each notification sent to an app.</summary>
		public static readonly Dictionary<Guid, Func<ulong, ulong, string, long>> Listeners = new();

		public static unsafe ActAppInfo* Copy(AppRecord app)
		{
			var info = (ActAppInfo*)NativeMemory.AllocZeroed((nuint)sizeof(ActAppInfo));
			info->type = (int)app.Type; info->variant = app.Variant; info->role = app.Role; info->features = (int)app.Features;
			info->process_id = app.ProcessId; info->hwnd = app.Hwnd;
			info->major = app.Version.Major; info->minor = app.Version.Minor;
			info->build = Math.Max(app.Version.Build, 0); info->revision = Math.Max(app.Version.Revision, 0);
			var path = app.Executable ?? "";
			path.AsSpan(0, Math.Min(path.Length, 259)).CopyTo(new Span<char>(info->executable, 260));
			return info;
		}

		internal static int Deliver(IEnumerable<AppRecord> apps, Notification id, ulong data)
		{
			int sent = 0;
			foreach (var app in apps.ToList())
			{
				app.Received.Add((id, data));
				sent++;
			}
			CallListeners((ulong)id, data);
			return sent;
		}

		internal static bool CallListeners(ulong id, ulong data)
		{
			foreach (var listener in Listeners.Values.ToList())
				listener(id, data, ((Notification)id).ToString());
			return Listeners.Count > 0;
		}
	}
}

public static unsafe partial class LiveSyncNative
{
	private static IEnumerable<LiveSync.ActApp.AppRecord> Active => LiveSync.ActApp.Apps.Where(a => a.Active);

	public static bool RegisterApplication(LiveSync.ActApp.ActAppType type, int variant, int role, Version version, ulong hwnd, uint process_id)
	{
		var pid = process_id != 0 ? process_id : (uint)Environment.ProcessId;
		if (Active.Any(a => a.Hwnd == hwnd && a.ProcessId == pid && a.Type == type)) return false;
		LiveSync.ActApp.Apps.Add(new() { Type = type, Variant = variant, Role = role, Version = version, Hwnd = hwnd, ProcessId = pid, Executable = Environment.ProcessPath, Active = true });
		return true;
	}

	public static bool UnregisterApplication(ulong hwnd)
	{
		var app = Active.FirstOrDefault(a => a.Hwnd == hwnd && a.ProcessId == (uint)Environment.ProcessId);
		if (app == null) return false;
		app.Active = false;
		return true;
	}

	private static bool ChangeFeatures(uint process_id, Func<LiveSync.ActApp.ActAppFeatures, LiveSync.ActApp.ActAppFeatures> change)
	{
		var pid = process_id != 0 ? process_id : (uint)Environment.ProcessId;
		var apps = Active.Where(a => a.ProcessId == pid).ToList();
		foreach (var app in apps) app.Features = change(app.Features);
		return apps.Count > 0;
	}

	/// <summary>Sets the features of the process's apps.</summary>
	public static bool SetAppFeatures(LiveSync.ActApp.ActAppFeatures features, uint process_id) => ChangeFeatures(process_id, _ => features);
	/// <summary>Adds features to the process's apps.</summary>
	public static bool AddAppFeatures(LiveSync.ActApp.ActAppFeatures features, uint process_id) => ChangeFeatures(process_id, f => f | features);
	/// <summary>Removes features from the process's apps.</summary>
	public static bool RemoveAppFeatures(LiveSync.ActApp.ActAppFeatures features, uint process_id) => ChangeFeatures(process_id, f => f & ~features);

	public static List<IntPtr> ListApps(bool installed)
	{
		var apps = installed ? LiveSync.ActApp.Apps.Where(a => !string.IsNullOrEmpty(a.Executable)) : Active;
		return apps.Select(a => (IntPtr)LiveSync.ActApp.Copy(a)).ToList();
	}

	public static int GetDefaultDocumentType() =>
		(int)(Active.Any(a => a.Type == LiveSync.ActApp.ActAppType.Lordero) ? LiveSync.DocumentType.Enhanced : LiveSync.DocumentType.LiveSync);

	public static int SendNotification(LiveSync.ActApp.Notification id, ulong data, bool reload_windows_list) =>
		LiveSync.ActApp.Deliver(Active.Where(a => a.ProcessId != (uint)Environment.ProcessId), id, data);

	public static int PostAppNotification(LiveSync.ActApp.ActAppInfo* info, LiveSync.ActApp.Notification id, ulong data) =>
		PostAppNotification(info->hwnd, id, data);
	public static int PostAppNotification(ulong hwnd, LiveSync.ActApp.Notification id, ulong data) =>
		LiveSync.ActApp.Deliver(Active.Where(a => a.Hwnd == hwnd), id, data);
	public static int SendAppNotification(LiveSync.ActApp.ActAppInfo* info, LiveSync.ActApp.Notification id, ulong data) =>
		PostAppNotification(info->hwnd, id, data);
	public static int SendAppNotification(ulong hwnd, LiveSync.ActApp.Notification id, ulong data) =>
		PostAppNotification(hwnd, id, data);

	/// <summary>The message window that receives notifications; none is made without a desktop.</summary>
	public static HWND__* MainWindowHandle;
	public static void DestroyWindow(HWND__* hwnd) { if (hwnd == MainWindowHandle) MainWindowHandle = null; }
	/// <summary>Removes every listener; true when there were none left to remove.</summary>
	public static bool RemoveAllListeners() { LiveSync.ActApp.Listeners.Clear(); return true; }
	/// <summary>Calls every listener with the notification; false when none is registered.</summary>
	public static bool NotifyListeners(ulong id, ulong data) => LiveSync.ActApp.CallListeners(id, data);
}
