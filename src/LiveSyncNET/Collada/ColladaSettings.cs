/*
 * Wraps native settings for exporting a scene to COLLADA and exposes the output file path.
 * ProgressDelegate is a callback that takes an export phase and a progress value and returns a
 * bool. On disposal the native engine first deletes its settings, then the wrapper's native object
 * is deleted.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;

namespace LiveSyncNET.Collada
{
    public sealed unsafe partial class ColladaSettings : IDisposable
    {
        // The actual settings class
        internal LiveSync.Collada.ColladaSettings* settings;

        /// <summary>
        /// MarshalAs U1 sends the bool across as a single byte, matching a C++ bool instead of the
        /// default four-byte Win32 BOOL.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public delegate bool ProgressDelegate(ColladaExporterPhase phase, float progress);


        #region Disposable Pattern

        private void DisposeUnmanaged(ref ColladaSettings ref_source)
        {
            if (ref_source.settings != null)
            {
                LiveSync.Collada.ColladaSettings* raw_set = settings;
                // Delete the settings in native engine
                raw_set->native_delete_settings();
                // The engine-side settings are released first, because the pointer cannot be used
                // once the object that holds it is deleted.
                raw_set->delete();
            }

            // Nulling the field makes a repeated Dispose skip both native calls.
            settings = null;
        }

        protected void Dispose(bool disposing)
        {
            if (disposing)
            {
                ColladaSettings final_ref = this;
                DisposeUnmanaged(ref final_ref);
            }
        }

        public void Dispose()
        {
            ColladaSettings final_ref = this;
            DisposeUnmanaged(ref final_ref);
            GC.SuppressFinalize(this);
            GC.KeepAlive(this);
        }

        #endregion

        public String FilePath
        {
            [return: NotNull]
            get
            {
                String result;
                {
                    // A disposed settings object reports an empty path instead of null, which
                    // keeps the NotNull promise on this getter.
                    if (settings != null)
                        result = settings->native_output_file_name();
                    else
                        result = "";
                }
                GC.KeepAlive(this);
                return result;
            }
            set
            {
                if (settings != null)
                    settings->Data.OutputFileName = value ?? "";
            }
        }


    }
}
