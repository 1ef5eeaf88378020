/*
 * Forwards the two-argument save-as dialog call to the three-argument overload, passing
 * IntPtr.Zero as the last argument.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace LiveSyncNET.Collada
{
    public sealed partial class ColladaExporter
    {
        [return: NotNull]
        public static String DialogSaveAsCollada([DisallowNull] String model_file_name, [DisallowNull] String initial_folder)
        {
            return DialogSaveAsCollada(model_file_name, initial_folder, IntPtr.Zero);
        }
    }
}
