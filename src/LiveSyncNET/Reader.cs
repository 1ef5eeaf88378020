/*
 * Managed readers for stats, textures and views. Each one extends ElementReader and holds a raw
 * pointer to its native LiveSync counterpart. All three dispose the same way: the native pointer
 * is cleared first, then control passes to the base class. The explicit-disposal branch and the
 * finalization branch are kept apart, but here they do the same work.
 */
namespace LiveSyncNET
{
    using System.Diagnostics.CodeAnalysis;
    using System.Runtime.CompilerServices;
    using System.Runtime.ExceptionServices;
    using System.Runtime.InteropServices;
    using System.Runtime.Versioning;





    public sealed class StatsReader : ElementReader
    {
        /// <summary>
        /// Internal, so other code in this assembly can set and read it. It is null once the reader
        /// has been disposed or finalized.
        /// </summary>
        internal unsafe LiveSync.StatsReader* stats_reader;
        private unsafe void native_dispose()
        {
            // This only drops the managed reference. No native release call is made here.
            stats_reader = null;
        }
        private unsafe void native_finalize()
        {
            stats_reader = null;
        }
        [HandleProcessCorruptedStateExceptions]
        protected sealed override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // The true branch is the explicit-disposal path. The false branch does the same steps
            // through the finalize helpers.
            if (disposing)
            {
                try
                {
                    native_dispose();
                }
                finally
                {
                    // Placed in finally so the base ElementReader cleanup still runs if
                    // native_dispose throws.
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
                    // The base class is told it is being finalized, so it can skip work that
                    // touches other managed objects.
                    base.Dispose(false);

                }
            }
        }

    }
    /// <summary>
    /// TextureReader reads image buffer from given document.
    /// </summary>
    /// <seealso cref="TextureWriter" />
    public sealed class TextureReader : ElementReader
    {
        /// <summary>
        /// Internal pointer to the native texture reader, cleared to null by either dispose path.
        /// </summary>
        internal unsafe LiveSync.TextureReader* texture_reader;
        private unsafe void native_dispose()
        {
            texture_reader = null;
        }
        private unsafe void native_finalize()
        {
            texture_reader = null;
        }
        [HandleProcessCorruptedStateExceptions]
        protected sealed override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // Same two-branch pattern as StatsReader: clear the pointer, then always call the base
            // Dispose with the same flag.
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
    /// ViewReader reads view element from input document.
    /// </summary>
    /// <seealso cref="ViewWriter" />
    public sealed class ViewReader : ElementReader
    {
        /// <summary>
        /// Internal pointer to the native view reader. No native release call runs here; disposal
        /// only nulls it.
        /// </summary>
        internal unsafe LiveSync.ViewReader* view_reader;
        private unsafe void native_dispose()
        {
            view_reader = null;
        }
        private unsafe void native_finalize()
        {
            view_reader = null;
        }
        [HandleProcessCorruptedStateExceptions]
        protected sealed override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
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
                    // Runs even if native_finalize throws, so the base class always sees the
                    // finalization call.
                    base.Dispose(false);

                }
            }
        }

    }
}
