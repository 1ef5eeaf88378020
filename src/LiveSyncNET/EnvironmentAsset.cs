/*
 * EnvironmentTimeInfo carries a time, an optional time zone offset and a daylight-saving flag as
 * plain public fields. EnvironmentAsset holds a native environment pointer that dispose and
 * finalize only set to null, and it then always calls the base Asset disposal with the same flag.
 */
using LiveSync;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using std;

namespace LiveSyncNET
{
	public sealed class EnvironmentTimeInfo
	{
		public DateTime time;
		/// <summary>
		/// Nullable, so a missing time zone is null rather than being confused with 0.
		/// </summary>
		public int? timezone;
		public bool dst;
	}
	public sealed class EnvironmentAsset : Asset
	{
		/// <summary>
		/// Not deleted here; disposal only drops the reference before the base Asset cleanup runs.
		/// </summary>
		internal unsafe LiveSync.EnvironmentAsset* live_environment = null;

		private unsafe void native_dispose()
		{
			live_environment = null;
		}

		private unsafe void native_finalize()
		{
			live_environment = null;
		}

		[HandleProcessCorruptedStateExceptions]
		protected sealed override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if(disposing)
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
}
