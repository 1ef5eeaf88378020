/*
 * Hashes the UTF-16 bytes of a string with the Win32 HashData function into an 8-byte buffer and
 * returns it as a ulong, throwing on failure.
 */
using System;
using Windows.Win32;

namespace ElraLor.LiveSync.Revit.LiveSync
{
	public class LiveSyncUtils
	{
		static public ulong HashString(string str)
		{
			Span<ulong> hash = stackalloc ulong[1];

			var inp = System.Runtime.InteropServices.MemoryMarshal.AsBytes(str.AsSpan());
			var h = System.Runtime.InteropServices.MemoryMarshal.AsBytes(hash);

			var hr = PInvoke.HashData(inp, h);
			hr.ThrowOnFailure();

			return hash[0];
		}
	}
}
