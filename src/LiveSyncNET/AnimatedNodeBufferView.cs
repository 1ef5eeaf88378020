/*
 * Wraps a native per-node animation buffer and lets callers walk its animation keys through a
 * nested enumerator, because the key count is not exposed. A view either borrows a pointer handed
 * to its constructor or starts empty. The standalone flag decides whether Dispose clears and
 * deletes the native buffer, and it starts false, so a view leaves the native data to its owner.
 * Each enumerator copies the source pointer when it is created and tracks its position with an
 * index whose starting value is ulong.MaxValue.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace LiveSyncNET
{
    public sealed unsafe partial class AnimatedNodeBufferView : IEnumerable<AnimationKey>, IDisposable
    {
        // Keep the source object stored to avoid having to grab it twice on subscript

        private LiveSync.AnimatedBoneBufferView* source;
        // Whether the source object was made by us or by someone else
        private bool standalone = false;

        /// <summary>
        /// Wraps the source LiveSync side buffer view object.
        /// </summary>
        public AnimatedNodeBufferView(LiveSync.AnimatedBoneBufferView* source)
        {
            // Stores the pointer as given without copying the buffer; standalone stays false, so
            // disposing this view does not delete it.
            this.source = source;
        }

        /// <summary>
        /// Creates a blank animated node view
        /// </summary>
        public AnimatedNodeBufferView()
        {
            // Enumerators created from a blank view receive this null pointer.
            source = null;
        }

        #region Disposable Pattern

        private void DisposeUnmanaged(ref AnimatedNodeBufferView ref_source)
        {
            // Only a standalone view owns its native buffer; for any other view the release is
            // skipped and the buffer is left to whoever created it.
            if (standalone)
            {
                if (ref_source.source != null)
                {
                    // Clear buffer

                    ref_source.source->native_clear_animated_nodes();

                    // Delete the animation buffer

                    ref_source.source->delete();
                }
            }

            GC.KeepAlive(this);
        }

        protected void Dispose(bool disposing)
        {
            if (disposing)
            {
                AnimatedNodeBufferView final_ref = this;
                DisposeUnmanaged(ref final_ref);
            }
        }

        public void Dispose()
        {
            AnimatedNodeBufferView final_ref = this;
            DisposeUnmanaged(ref final_ref);
            GC.SuppressFinalize(this);
            GC.KeepAlive(this);
        }

        #endregion

        #region Enumeration Class
        // Enumerator object to enumerate the animation buffer thoroughly
        // There is no way of knowing how many animation keys are present in an animation,
        // enumeration is the only way to get all of them effectively

        public sealed unsafe partial class Enumerator : IEnumerator<AnimationKey>
        {
            // The structure to enumerate

            private LiveSync.AnimatedBoneBufferView* source;

            // The current index of the data within the array

            private ulong current_index = ulong.MaxValue;

            // Constructor for starting or restarting enumeration

            public Enumerator(LiveSync.AnimatedBoneBufferView* source)
            {
                this.source = source;
                // ulong.MaxValue is the starting position, the same value Reset restores, so a new
                // enumerator and a reset one are in the same state.
                current_index = ulong.MaxValue;
            }

            // Interface implementation

            object System.Collections.IEnumerator.Current => Current;

            /// <summary>
            /// Only the index is rewound; the source pointer stays the one given at construction.
            /// </summary>
            public void Reset() => current_index = ulong.MaxValue;

            #region Disposable Pattern

            private void DisposeUnmanaged(ref Enumerator ref_source)
            {
                // The enumerator allocates nothing and only borrows the source pointer, so there
                // is nothing for it to release.
                return;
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

        // Interface implementation

        public IEnumerator<AnimationKey> GetEnumerator() => new Enumerator(source);

        /// <summary>
        /// Returns the same enumerator typed as the non-generic interface; the explicit IEnumerable
        /// implementation below goes through it.
        /// </summary>
        public IEnumerator GetEnumerator2() => new Enumerator(source);

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator2();
    }
}
