/*
 * Wraps one native animation key, exposing its integer time and a bone-transform comparison with
 * another key. Dispose deletes the native key and nulls the pointer, after which Time reads -1 and
 * writes to it are ignored.
 */
using System;

namespace LiveSyncNET
{
    public sealed unsafe class AnimationKey : IDisposable
    {
        // The animation key wrapper around the native object
        internal LiveSync.AnimationKey* key;

        #region Disposable Pattern

        private void DisposeUnmanaged(ref AnimationKey ref_source)
        {
            if (ref_source.key != null)
            {
                ref_source.key->delete();
            }
            // Nulling the pointer makes repeated Dispose calls harmless and switches the accessors
            // to their fallback values.
            ref_source.key = null;
        }

        protected void Dispose(bool disposing)
        {
            if (disposing)
            {
                AnimationKey final_ref = this;
                DisposeUnmanaged(ref final_ref);
            }
        }

        public void Dispose()
        {
            AnimationKey final_ref = this;
            DisposeUnmanaged(ref final_ref);
            GC.SuppressFinalize(this);
            GC.KeepAlive(this);
        }

        #endregion

        #region Properties

        public Int32 Time
        {
            get => key != null ? key->time : -1;
            set
            {
                if (key != null)
                    key->time = value;
            }
        }



        #endregion

        #region Methods

        public bool IsTransformationEqual(AnimationKey other)
        {
            bool val = false;
            // If either key or its native pointer is missing, the result is false without a native
            // call, so two disposed keys never compare equal.
            if (key != null && other != null && other.key != null)
            {
                val = key->native_is_bone_transform_equal(other.key);
                GC.KeepAlive(this);
            }
            return val;
        }

        #endregion

    }
}
