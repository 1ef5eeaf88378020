namespace LiveSyncNET
{
    using System.Diagnostics.CodeAnalysis;
    using System.Runtime.CompilerServices;
    using System.Runtime.ExceptionServices;
    using System.Runtime.InteropServices;
    using System.Runtime.Versioning;

    /// <summary>
    /// Environment element writer. Dispose clears the native pointer, and freeing is left to the
    /// base class.
    /// </summary>
    public sealed class EnvironmentWriter : ElementWriter
    {
        internal unsafe LiveSync.EnvironmentWriter* live_writer;
        private unsafe void __dispose()
        {
            // Prevents a write through a stale pointer after disposal.
            live_writer = (LiveSync.EnvironmentWriter*)(0);
        }
        private unsafe void __destroy()
        {
            live_writer = (LiveSync.EnvironmentWriter*)(0);
        }
        /// <summary>
        /// Base cleanup runs in finally, so it happens even if the local reset fails.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected sealed override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                try
                {
                    __dispose();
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
                    __destroy();
                }
                finally
                {
                    base.Dispose(false);

                }
            }
        }
    }
    /// <summary>
    /// Hierarchy element writer wrapping a raw native pointer.
    /// </summary>
    public sealed class HierarchyWriter : ElementWriter
    {
        internal unsafe LiveSync.HierarchyWriter* hierarchy_writer;
        private unsafe void __dispose()
        {
            hierarchy_writer = (LiveSync.HierarchyWriter*)(0);
        }
        private unsafe void __destroy()
        {
            hierarchy_writer = (LiveSync.HierarchyWriter*)(0);
        }
        /// <summary>
        /// Pointer reset first, then base cleanup inside finally.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected sealed override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                try
                {
                    __dispose();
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
                    __destroy();
                }
                finally
                {
                    base.Dispose(false);

                }
            }
        }
    }
    /// <summary>
    /// Light element writer wrapping a raw native pointer.
    /// </summary>
    public sealed class LightWriter : ElementWriter
    {
        internal unsafe LiveSync.LightWriter* light_writer;
        private unsafe void __dispose()
        {
            light_writer = (LiveSync.LightWriter*)(0);
        }
        private unsafe void __destroy()
        {
            light_writer = (LiveSync.LightWriter*)(0);
        }
        /// <summary>
        /// Pointer reset first, then base cleanup inside finally.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected sealed override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                try
                {
                    __dispose();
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
                    __destroy();
                }
                finally
                {
                    base.Dispose(false);

                }
            }
        }
    }
    /// <summary>
    /// Material element writer wrapping a raw native pointer.
    /// </summary>
    public sealed class MaterialWriter : ElementWriter
    {
        internal unsafe LiveSync.MaterialWriter* material_writer;
        private unsafe void __dispose()
        {
            material_writer = (LiveSync.MaterialWriter*)(0);
        }
        private unsafe void __destroy()
        {
            material_writer = (LiveSync.MaterialWriter*)(0);
        }
        /// <summary>
        /// Pointer reset first, then base cleanup inside finally.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected sealed override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                try
                {
                    __dispose();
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
                    __destroy();
                }
                finally
                {
                    base.Dispose(false);

                }
            }
        }

    }
    /// <summary>
    /// MeshWriter is write-only mesh buffer into given document.
    /// </summary>
    /// <seealso cref="MeshReader" />
    public sealed class MeshWriter : ElementWriter
    {
        /// <summary>
        /// After Dispose this is null, so mesh writes must check it before use.
        /// </summary>
        internal unsafe LiveSync.MeshWriter* mesh_writer;
        private unsafe void __dispose()
        {
            mesh_writer = (LiveSync.MeshWriter*)(0);
        }
        private unsafe void __destroy()
        {
            mesh_writer = (LiveSync.MeshWriter*)(0);
        }
        /// <summary>
        /// Pointer reset first, then base cleanup inside finally.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected sealed override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                try
                {
                    __dispose();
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
                    __destroy();
                }
                finally
                {
                    base.Dispose(false);

                }
            }
        }
    }
    public sealed class StatsWriter : ElementWriter
    {
        /// <summary>
        /// Statistics element writer wrapping a raw native pointer.
        /// </summary>
        internal unsafe LiveSync.StatsWriter* stats_writer;
        private unsafe void __dispose()
        {
            stats_writer = (LiveSync.StatsWriter*)(0);
        }
        private unsafe void __destroy()
        {
            stats_writer = (LiveSync.StatsWriter*)(0);
        }
        /// <summary>
        /// Pointer reset first, then base cleanup inside finally.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected sealed override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                try
                {
                    __dispose();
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
                    __destroy();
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
        /// After Dispose this is null, so texture writes must check it before use.
        /// </summary>
        internal unsafe LiveSync.TextureWriter* texture_writer;
        private unsafe void __dispose()
        {
            texture_writer = (LiveSync.TextureWriter*)(0);
        }
        private unsafe void __destroy()
        {
            texture_writer = (LiveSync.TextureWriter*)(0);
        }
        /// <summary>
        /// Pointer reset first, then base cleanup inside finally.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected sealed override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                try
                {
                    __dispose();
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
                    __destroy();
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
        /// After Dispose this is null, so view writes must check it before use.
        /// </summary>
        internal unsafe LiveSync.ViewWriter* view_writer;
        private unsafe void __dispose()
        {
            view_writer = (LiveSync.ViewWriter*)(0);
        }
        private unsafe void __destroy()
        {
            view_writer = (LiveSync.ViewWriter*)(0);
        }
        /// <summary>
        /// Pointer reset first, then base cleanup inside finally.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected sealed override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                try
                {
                    __dispose();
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
                    __destroy();
                }
                finally
                {
                    base.Dispose(false);

                }
            }
        }
    }
}
