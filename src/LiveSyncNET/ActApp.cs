namespace LiveSyncNET
{
    using LiveSync;
    using std;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    /// <summary>
    /// ActApp - a set of static methods to register, unregister, send and receive notificaitions.
    /// </summary>
    public static partial class ActApp
    {
        /// <summary>
        /// Passes 0 as the last argument to the full overload, which is not shown.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public static bool RegisterApp(ActAppType type, ActAppVariant variant, ActAppRole role, System.Version version, ulong hwnd)
        {
            return RegisterApp(type, variant, role, version, hwnd, 0);
        }
        [return: MarshalAs(UnmanagedType.U1)]
        public static bool RegisterApp(ActAppType type, ActAppVariant variant, ActAppRole role, System.Version version)
        {
            // A zero window handle registers the app without tying it to a window.
            return RegisterApp(type, variant, role, version, 0, 0);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public static bool UnRegisterApp(ulong hwnd)
        {
            unsafe
            {
                // The handle must match the one used at registration; 0 pairs with the overloads
                // that registered without a window.
                return LiveSyncNative.UnregisterApplication(hwnd);
            }
        }
        [return: MarshalAs(UnmanagedType.U1)]
        public static bool UnRegisterApp()
        {
            return UnRegisterApp(0);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public static bool SetAppFeatures(ActAppFeatures features, int process_id)
        {
            // The enum is cast straight to the native type, so both enums must keep the same
            // numeric values.
            return LiveSyncNative.SetAppFeatures((LiveSync.ActApp.ActAppFeatures)(features), (uint)(process_id));
        }
        [return: MarshalAs(UnmanagedType.U1)]
        public static bool SetAppFeatures(ActAppFeatures features)
        {
            // A process id of 0 is passed when none is given, and the native side reads it that
            // way.
            return LiveSyncNative.SetAppFeatures((LiveSync.ActApp.ActAppFeatures)(features), 0);
        }
        [return: MarshalAs(UnmanagedType.U1)]
        public static bool AddAppFeatures(ActAppFeatures features_to_add, int process_id)
        {
            // A negative process id wraps when cast to uint, for example -1 becomes 4294967295.
            return LiveSyncNative.AddAppFeatures((LiveSync.ActApp.ActAppFeatures)(features_to_add), (uint)(process_id));
        }
        [return: MarshalAs(UnmanagedType.U1)]
        public static bool AddAppFeatures(ActAppFeatures features_to_add)
        {
            return LiveSyncNative.AddAppFeatures((LiveSync.ActApp.ActAppFeatures)(features_to_add), 0);
        }
        [return: MarshalAs(UnmanagedType.U1)]
        public static bool RemoveAppFeatures(ActAppFeatures features_to_remove, int process_id)
        {
            // The cast to uint wraps a negative process id here as well.
            return LiveSyncNative.RemoveAppFeatures((LiveSync.ActApp.ActAppFeatures)(features_to_remove), (uint)(process_id));
        }
        [return: MarshalAs(UnmanagedType.U1)]
        public static bool RemoveAppFeatures(ActAppFeatures features_to_remove)
        {
            return RemoveAppFeatures(features_to_remove, 0);
        }

        /// <summary>
        /// Enumerates all apps that are registered with LiveSync
        /// </summary>
        /// <param name="predicate">applies predicate to each active app. The app is filtered out, if the predicate returns false.</param>
        /// <returns>list of ActAppInfo. list is empty when no active apps satisfy the predicate, or other installed apps are not found</returns>
        [return: NotNull]
        public static List<ActAppInfo> GetActiveApps(ActAppInfo.PredicateDelegate predicate)
        {
            // Passes false as the extra flag of the full overload.
            return GetActiveApps(predicate, false);
        }

        /// <summary>
        /// Enumerates all apps that are registered with LiveSync
        /// </summary>
        /// <returns></returns>
        [return: NotNull]
        public static List<ActAppInfo> GetActiveApps()
        {
            // A null predicate is forwarded, so every active app is kept.
            return GetActiveApps(null);
        }

        /// <summary>
        /// Enumerates all third-party apps that are registered with Sync Service as LiveSync.
        /// </summary>
        /// <param name="predicate">applies predicate to each installed app. The app is filtered out, if the predicate returns false.</param>
        /// <returns>list of ActAppInfo. list is empty when no apps satisfy the predicate, or other installed apps are not found</returns>
        [return: NotNull]
        public static List<ActAppInfo> GetInstalledApps(ActAppInfo.PredicateDelegate predicate)
        {
            // Passes false as the extra flag of the full overload.
            return GetInstalledApps(predicate, false);
        }

        /// <summary>
        /// Enumerates all third-party apps that are registered with Sync Service as LiveSync.
        /// </summary>
        /// <returns></returns>
        [return: NotNull]
        public static List<ActAppInfo> GetInstalledApps()
        {
            // A null predicate keeps every installed app.
            return GetInstalledApps(null);
        }
        /// <summary>
        /// Returns the active document type associated with Lordero
        /// </summary>
        /// <returns></returns>
        public static DocumentType GetActiveLorderoSupportedDocumentType()
        {
            // The native value is cast without a range check, so it may not match any named
            // DocumentType member.
            return (DocumentType)(LiveSyncNative.GetDefaultDocumentType());
        }
        /// <summary>
        /// Sends a notification to all registered apps
        /// </summary>
        /// <param name="notification_id">See Notification for list of available notifications</param>
        /// <param name="notification_data">Content of notification data, depends on the notification id</param>
        /// <param name="reload_windows_list">true to reload the window list, false otherwise</param>
        /// <returns>number of notifications sent</returns>
        public static int BroadcastAppNotify(Notification notification_id, ulong notification_data, [MarshalAs(UnmanagedType.U1)] bool reload_windows_list)
        {
            // Passing true asks the native side to rebuild its window list before sending; the
            // count it returns is passed back unchanged.
            return LiveSyncNative.SendNotification((LiveSync.ActApp.Notification)(notification_id), notification_data, reload_windows_list);
        }
        /// <summary>
        /// Sends a notification to all registered apps
        /// </summary>
        /// <param name="notification_id">See Notification for list of available notifications</param>
        /// <param name="notification_data">Content of notification data, depends on the notification id</param>
        /// <returns>number of notifications sent</returns>
        public static int BroadcastAppNotify(Notification notification_id, ulong notification_data)
        {
            // Skips reloading the window list, so the list already cached on the native side is
            // used.
            return BroadcastAppNotify(notification_id, notification_data, false);
        }
        /// <summary>
        /// Sends a notification to single app, identified by its AppInfo instance.
        /// </summary>
        /// <param name="act_app">Target app id</param>
        /// <param name="notification_id">Notification to send</param>
        /// <param name="notification_data">Content of notification data, depends on the notification id</param>
        /// <returns>Non zero if a non-empty plugin list is present</returns>
        public static int PostAppNotify(ActAppInfo act_app, Notification notification_id, ulong notification_data)
        {
            unsafe
            {
                // A null app, or an app without native info, returns 0 instead of throwing.
                if (act_app != null)
                {
                    // Reads the native pointer held inside the managed ActAppInfo; the managed
                    // object must stay alive while the call runs.
                    LiveSync.ActApp.ActAppInfo* app_info = act_app.app_info;
                    if (app_info != null)
                    {
                        return LiveSyncNative.PostAppNotification(app_info, (LiveSync.ActApp.Notification)(notification_id), notification_data);
                    }
                }

            }
            // Callers cannot tell this 0 apart from a 0 that the native call returns.
            return 0;
        }
        /// <summary>
        /// Sends a notification to single app, identified by its process id.
        /// </summary>
        /// <param name="app_hwnd">Target app id (ActAppInfo.AppHwnd)</param>
        /// <param name="notification_id">Notification to send</param>
        /// <param name="notification_data">Content of notification data, depends on the notification id</param>
        /// <returns>Non zero if a non-empty plugin list is present</returns>
        public static unsafe int PostAppNotify(ulong app_hwnd, Notification notification_id, ulong notification_data)
        {

            // The window handle is passed through unchecked; an unknown handle is left to the
            // native side to handle.
            return LiveSyncNative.PostAppNotification(app_hwnd, (LiveSync.ActApp.Notification)(notification_id), notification_data);
        }
        /// <summary>
        /// Sends a notification to single app, identified by its AppInfo instance.
        /// </summary>
        /// <param name="act_app">Target app id</param>
        /// <param name="notification_id">Notification to send</param>
        /// <param name="notification_data">Content of notification data, depends on the notification id</param>
        /// <returns>0 if the notifcation is unsuccessful</returns>
        public static long SendAppNotify(ActAppInfo act_app, Notification notification_id, ulong notification_data)
        {
            unsafe
            {
                // A null app, or a missing native pointer, gives 0, the same value documented for
                // a failed send.
                if (act_app != null)
                {
                    LiveSync.ActApp.ActAppInfo* app_info = act_app.app_info;
                    if (app_info != null)
                    {
                        return LiveSyncNative.SendAppNotification(app_info, (LiveSync.ActApp.Notification)(notification_id), notification_data);
                    }
                }

            }
            return 0;
        }
        /// <summary>
        /// Sends a notification to single app, identified by its process id.
        /// </summary>
        /// <param name="app_hwnd">Target app id (ActAppInfo.AppHwnd)</param>
        /// <param name="notification_id">Notification to send</param>
        /// <param name="notification_data">Content of notification data, depends on the notification id</param>
        /// <returns>0 if the notifcation is unsuccessful</returns>
        public static unsafe long SendAppNotify(ulong app_hwnd, Notification notification_id, ulong notification_data)
        {
            // Returns the 64-bit result of the native send unchanged.
            return LiveSyncNative.SendAppNotification(app_hwnd, (LiveSync.ActApp.Notification)(notification_id), notification_data);
        }
    }
}
