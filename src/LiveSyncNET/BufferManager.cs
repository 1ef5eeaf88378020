/*
 * Convenience overloads of CreateAndOpenBuffer that forward to the four-argument overload, passing
 * Guid.Empty for the buffer id and, when no info size is given, 0 for it.
 */
using LiveSync;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Numerics;
using System.Runtime.CompilerServices;
using System.Security;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using std;

namespace LiveSyncNET
{
	public sealed partial class BufferManager
	{
		public static Guid CreateAndOpenBuffer(BufferType buffer_type, UInt64 data_size_in_bytes, UInt64 info_size_in_bytes)
		{
			return CreateAndOpenBuffer(buffer_type, data_size_in_bytes, info_size_in_bytes, Guid.Empty);
		}
		/// <summary>
		/// For example, CreateAndOpenBuffer(t, 1024) becomes CreateAndOpenBuffer(t, 1024, 0,
		/// Guid.Empty).
		/// </summary>
		public static Guid CreateAndOpenBuffer(BufferType buffer_type, UInt64 data_size_in_bytes)
		{
			return CreateAndOpenBuffer(buffer_type, data_size_in_bytes, 0, Guid.Empty);
		}
	}
}
