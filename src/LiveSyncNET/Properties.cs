/*
 * Wraps a native property set and lets callers clear all of its properties. Explicit Dispose and
 * Dispose(bool), with either flag, all run the same DisposeUnmanaged.
 */
using System;
using System.Runtime.ExceptionServices;

namespace LiveSyncNET
{
    public sealed unsafe partial class Properties : IDisposable
    {
        // Native properties object wrapped around
        internal LiveSync.Properties* live_properties;

        #region Disposable Pattern

        private void DisposeManaged()
        {
            Properties final_ref = this;
            DisposeUnmanaged(ref final_ref);
        }

        [HandleProcessCorruptedStateExceptions]
        protected void Dispose(bool disposing)
        {
            if (disposing)
            {
                Properties final_ref = this;
                DisposeUnmanaged(ref final_ref);
                return;
            }

            // Unlike the other wrappers here, the non-disposing path also runs DisposeUnmanaged,
            // so Dispose(false) releases the same native state as Dispose(true).
            Properties finalizer_ref = this;
            DisposeUnmanaged(ref finalizer_ref);
        }

        public void Dispose()
        {
            Properties final_ref = this;
            DisposeUnmanaged(ref final_ref);
            GC.SuppressFinalize(this);
            GC.KeepAlive(this);
        }

        #endregion

        #region Methods

        public void ClearProperties()
        {
            // The null check makes clearing a disposed wrapper a no-op.
            if (live_properties != null)
                live_properties->clear_all_properties();
            GC.KeepAlive(this);
        }

        #endregion

    }
}
