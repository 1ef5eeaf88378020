/*
 * Managed writers for stats, textures and views. Each one extends ElementWriter and keeps a raw
 * pointer to the matching native LiveSync writer. Every writer disposes the same way: the pointer
 * is set to null, then base.Dispose runs in a finally block with the same flag. The disposal
 * branch and the finalization branch differ only in which private helper they call.
 */
namespace LiveSyncNET
{
    using System.Diagnostics.CodeAnalysis;
    using System.Runtime.CompilerServices;
    using System.Runtime.ExceptionServices;
    using System.Runtime.InteropServices;
    using System.Runtime.Versioning;

    public sealed class StatsWriter : ElementWriter
    {
        /// <summary>
        /// Internal pointer to the native stats writer, visible to other code in this assembly. It
        /// is null after either dispose path.
        /// </summary>
        internal unsafe LiveSync.StatsWriter* stats_writer;
        private unsafe void native_dispose()
        {
            // Clears the reference only. This method never calls any native cleanup.
            stats_writer = null;
        }
        private unsafe void native_finalize()
        {
            stats_writer = null;
        }
        [HandleProcessCorruptedStateExceptions]
        protected sealed override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // The disposing flag picks the helper to call: native_dispose for explicit disposal,
            // native_finalize otherwise.
            if (disposing)
            {
                try
                {
                    native_dispose();
                }
                finally
                {
                    // The finally block makes sure the ElementWriter base cleanup runs even when
                    // clearing the pointer fails.
                    base.Dispose(true);
                }
            }
            else
            {
                try
                {
                    native_finalize();
                }
                finally
                {
                    base.Dispose(false);

                }
            }
        }

    }
    /// <summary>
    /// TextureWriter is write-only image buffer holder for a document.
    /// </summary>
    /// <seealso cref="TextureReader" />
    public sealed class TextureWriter : ElementWriter
    {
        /// <summary>
        /// Internal pointer to the native texture writer. It is set to null on both dispose paths.
        /// </summary>
        internal unsafe LiveSync.TextureWriter* texture_writer;
        private unsafe void native_dispose()
        {
            texture_writer = null;
        }
        private unsafe void native_finalize()
        {
            texture_writer = null;
        }
        [HandleProcessCorruptedStateExceptions]
        protected sealed override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // The flag is passed on unchanged to base.Dispose, so the base class knows which path
            // it is on.
            if (disposing)
            {
                try
                {
                    native_dispose();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                try
                {
                    native_finalize();
                }
                finally
                {
                    base.Dispose(false);

                }
            }
        }

    }
    /// <summary>
    /// ViewWriter writes view element into given document.
    /// </summary>
    /// <seealso cref="ViewReader" />
    public sealed class ViewWriter : ElementWriter
    {
        /// <summary>
        /// Internal pointer to the native view writer. As with the other writers, disposal only
        /// nulls it.
        /// </summary>
        internal unsafe LiveSync.ViewWriter* view_writer;
        private unsafe void native_dispose()
        {
            view_writer = null;
        }
        private unsafe void native_finalize()
        {
            view_writer = null;
        }
        [HandleProcessCorruptedStateExceptions]
        protected sealed override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // The same try/finally pattern as the other writers, so base cleanup does not depend
            // on the pointer-clearing step succeeding.
            if (disposing)
            {
                try
                {
                    native_dispose();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                try
                {
                    native_finalize();
                }
                finally
                {
                    // Runs even if native_finalize throws.
                    base.Dispose(false);

                }
            }
        }
    }
}
