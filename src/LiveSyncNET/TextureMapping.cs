/*
 * Wraps a native texture mapping and reports whether it is an identity transform and which UV set
 * it uses. Every accessor checks the pointer for null first, so a disposed wrapper reads as
 * identity with UV set 0 and ignores writes.
 */
using System;

namespace LiveSyncNET
{
    public sealed unsafe class TextureMapping : IDisposable
    {
        // The mapping pointer
        internal LiveSync.TextureMapping* live_mapping;

        #region Disposable Pattern

        /// <summary>
        /// Deletes the native mapping and nulls the field, so a second Dispose call finds null and
        /// does nothing.
        /// </summary>
        private void DisposeUnmanaged(ref TextureMapping ref_source)
        {
            if (live_mapping != null)
            {
                // Delete the texture mapping
                live_mapping->delete();
            }

            live_mapping = null;
        }

        protected void Dispose(bool disposing)
        {
            if (disposing)
            {
                TextureMapping final_ref = this;
                DisposeUnmanaged(ref final_ref);
            }
        }

        public void Dispose()
        {
            TextureMapping final_ref = this;
            DisposeUnmanaged(ref final_ref);
            GC.SuppressFinalize(this);
            GC.KeepAlive(this);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Returns true if the mapping is representing an identity transform, meaning
        /// that it has no real effect over the material
        /// </summary>
        public bool IsIdentity
        {
            get
            {
                bool result;
                {
                    // A missing native mapping counts as identity, so a disposed mapping is
                    // treated as one that changes nothing.
                    if (live_mapping != null)
                        result = live_mapping->native_is_identity();
                    else
                        result = true;
                }
                GC.KeepAlive(this);
                return result;
            }
        }

        public uint UvSet
        {
            // The native field is a signed int, so a value above int.MaxValue wraps: 4294967295 is
            // stored as -1 and reads back as 4294967295.
            get => (uint)(live_mapping != null ? live_mapping->uv_set : 0);
            set
            {
                if (live_mapping != null)
                    live_mapping->uv_set = (int)value;
            }
        }

        #endregion


    }
}
