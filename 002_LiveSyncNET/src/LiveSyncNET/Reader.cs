namespace LiveSyncNET
{
    using System.Diagnostics.CodeAnalysis;
    using System.Runtime.CompilerServices;
    using System.Runtime.ExceptionServices;
    using System.Runtime.InteropServices;
    using System.Runtime.Versioning;

    /// <summary>
    /// Holds a raw native environment reader. Dispose only clears the pointer here; it frees no
    /// native memory itself.
    /// </summary>
    public sealed class EnvironmentReader : ElementReader
    {
        internal unsafe LiveSync.EnvironmentReader* environment_reader;
        private unsafe void __dispose()
        {
             // Clearing the pointer stops later calls from using a native object that is gone.
             environment_reader = (LiveSync.EnvironmentReader*)(0);
        }
        private unsafe void __destroy()
        {
            environment_reader = (LiveSync.EnvironmentReader*)(0);
        }
        /// <summary>
        /// Both paths run the base Dispose in a finally block, so the base cleanup still happens
        /// even if clearing the pointer throws.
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
    /// Header element reader; its native pointer is cleared on both dispose paths.
    /// </summary>
    public sealed class HeaderReader : ElementReader
    {
        internal unsafe LiveSync.HeaderReader* header_reader;
        private unsafe void __dispose()
        {
            header_reader = (LiveSync.HeaderReader*)(0);
        }
        private unsafe void __destroy()
        {
            header_reader = (LiveSync.HeaderReader*)(0);
        }
        /// <summary>
        /// Same pattern on both paths: clear the local pointer, then always run the base Dispose.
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
    /// Hierarchy element reader wrapping a raw native pointer.
    /// </summary>
    public sealed class HierarchyReader : ElementReader
    {
        internal unsafe LiveSync.HierarchyReader* hierarchy_reader;
        private unsafe void __dispose()
        {
            hierarchy_reader = (LiveSync.HierarchyReader*)(0);
        }
        private unsafe void __destroy()
        {
            hierarchy_reader = (LiveSync.HierarchyReader*)(0);
        }
        /// <summary>
        /// The base Dispose is passed the same disposing flag, so the managed-versus-finalizer
        /// meaning carries through.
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
    /// Light element reader wrapping a raw native pointer.
    /// </summary>
    public sealed class LightReader : ElementReader
    {
        internal unsafe LiveSync.LightReader* light_reader;
        private unsafe void __dispose()
        {
            light_reader = (LiveSync.LightReader*)(0);
        }
        private unsafe void __destroy()
        {
            light_reader = (LiveSync.LightReader*)(0);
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
    /// Material element reader wrapping a raw native pointer.
    /// </summary>
    public sealed class MaterialReader : ElementReader
    {
        internal unsafe LiveSync.MaterialReader* material_reader;
        private unsafe void __dispose()
        {
            material_reader = (LiveSync.MaterialReader*)(0);
        }
        private unsafe void __destroy()
        {
            material_reader = (LiveSync.MaterialReader*)(0);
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
    /// MeshReader reads mesh element from input document.
    /// </summary>
    /// <see cref="MeshWriter" />
    public sealed class MeshReader : ElementReader
    {
        /// <summary>
        /// After Dispose this is null, so code reading meshes must check it before use.
        /// </summary>
        internal unsafe LiveSync.MeshReader* mesh_reader;
        private unsafe void __dispose()
        {
            mesh_reader = (LiveSync.MeshReader*)(0);
        }
        private unsafe void __destroy()
        {
            mesh_reader = (LiveSync.MeshReader*)(0);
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
    /// Statistics element reader wrapping a raw native pointer.
    /// </summary>
    public sealed class StatsReader : ElementReader
    {
        internal unsafe LiveSync.StatsReader* stats_reader;
        private unsafe void __dispose()
        {
            stats_reader = (LiveSync.StatsReader*)(0);
        }
        private unsafe void __destroy()
        {
            stats_reader = (LiveSync.StatsReader*)(0);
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
    /// TextureReader reads image buffer from given document.
    /// </summary>
    /// <seealso cref="TextureWriter" />
    public sealed class TextureReader : ElementReader
    {
        /// <summary>
        /// After Dispose this is null, so texture reads must check it before use.
        /// </summary>
        internal unsafe LiveSync.TextureReader* texture_reader;
        private unsafe void __dispose()
        {
            texture_reader = (LiveSync.TextureReader*)(0);
        }
        private unsafe void __destroy()
        {
            texture_reader = (LiveSync.TextureReader*)(0);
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
    /// ViewReader reads view element from input document.
    /// </summary>
    /// <seealso cref="ViewWriter" />
    public sealed class ViewReader : ElementReader
    {
        /// <summary>
        /// After Dispose this is null, so view reads must check it before use.
        /// </summary>
        internal unsafe LiveSync.ViewReader* view_reader;
        private unsafe void __dispose()
        {
            view_reader = (LiveSync.ViewReader*)(0);
        }
        private unsafe void __destroy()
        {
            view_reader = (LiveSync.ViewReader*)(0);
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
