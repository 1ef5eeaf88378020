/*
 * Wraps a native bone animation data buffer as a map from 64-bit node ids to per-node buffer
 * views. Enumeration uses a nested enumerator that holds a native iterator, which its Dispose
 * deletes, so enumerators need disposing; foreach does this. At and the indexer look up one id and
 * return a view that borrows the native node buffer instead of owning it.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace LiveSyncNET
{
    public sealed unsafe partial class AnimationDataBufferView : IEnumerable<KeyValuePair<UInt64, AnimatedNodeBufferView>>, IDisposable
    {
        private LiveSync.AnimationBoneDataBufferView* source;

        #region Disposable Pattern

        protected void Dispose(bool disposing)
        {
            if (disposing)
            {
                AnimationDataBufferView final_ref = this;
                DisposeUnmanaged(ref final_ref);
            }
        }

        public void Dispose()
        {
            AnimationDataBufferView final_ref = this;
            DisposeUnmanaged(ref final_ref);
            GC.SuppressFinalize(this);
            GC.KeepAlive(this);
        }

        #endregion

        #region Enumeration Class

        public sealed unsafe partial class Enumerator : IEnumerator<KeyValuePair<UInt64, AnimatedNodeBufferView>>
        {
            private LiveSync.AnimationBoneDataBufferView* source;

            /// <summary>
            /// The native iterator over node-id buckets; the enumerator owns it and deletes it in
            /// DisposeUnmanaged.
            /// </summary>
            private std.iterator_value_NodeIdBoneAnimationDataBucket* current_iterator;

            // Indicate whether the iterator object has been initialized
            // This enumerator class wasn't made to work like in C#

            bool started = false;

            /// <summary>
            /// started is cleared before Reset runs, so Reset always sees an enumerator that has
            /// not begun.
            /// </summary>
            public Enumerator(LiveSync.AnimationBoneDataBufferView* source)
            {
                this.source = source;
                started = false;
                Reset();
            }

            // Interface implementation

            object IEnumerator.Current => Current;

            #region Disposable Pattern

            private void DisposeUnmanaged(ref Enumerator ref_source)
            {
                // Delete the iterator; nulled so a second Dispose deletes nothing

                if (current_iterator != null)
                    current_iterator->delete();
                current_iterator = null;
                GC.KeepAlive(this);
            }

            protected void Dispose(bool disposing)
            {
                if (disposing)
                {
                    Enumerator final_ref = this;
                    DisposeUnmanaged(ref final_ref);
                }
            }

            public void Dispose()
            {
                Enumerator final_ref = this;
                DisposeUnmanaged(ref final_ref);
                GC.SuppressFinalize(this);
                GC.KeepAlive(this);
            }

            #endregion
        }

        #endregion

        /// <summary>
        /// Each call builds a new enumerator, and with it a new native iterator that the caller
        /// must dispose.
        /// </summary>
        public IEnumerator<KeyValuePair<UInt64, AnimatedNodeBufferView>> GetEnumerator() => new Enumerator(source);

        public IEnumerator GetEnumerator2() => new Enumerator(source);

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator2();

        public AnimatedNodeBufferView At(UInt64 id)
        {
            // The borrowing constructor is used, so the result's standalone flag is false and
            // disposing it does not delete the node buffer, which stays owned by this buffer.
            AnimatedNodeBufferView result = new AnimatedNodeBufferView(source->native_get_bone_key_id(id));
            // From the source, we don't need to manage the lifetime
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// The indexer is an alias for At, so buffer[id] and buffer.At(id) give the same view.
        /// </summary>
        public AnimatedNodeBufferView this[UInt64 index] => At(index);
    }
}
