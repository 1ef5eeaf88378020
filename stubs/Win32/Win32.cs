/*
 * Stand-in for the Win32 calls that the add-in makes (see README); the generator package that
 * would make them is not served here. There is no window system or console API on this machine:
 * windows are entries in this process's table (class, text and parent; nothing is drawn), which
 * the host stand-in fills with its main window and status bar, console modes can't be read and
 * there are no GDI objects to delete. HashData hashes for real.
 */
using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;
using Windows.Win32.Foundation;
using Windows.Win32.Graphics.Gdi;
using Windows.Win32.System.Console;

namespace Windows.Win32.Foundation
{
	public readonly struct HWND
	{
		public readonly nint Value;
		public HWND(nint value) { Value = value; }
		public static HWND Null => default;
		public bool IsNull => Value == 0;
	}

	public readonly struct BOOL
	{
		private readonly int value;
		public BOOL(bool value) { this.value = value ? 1 : 0; }
		public static implicit operator bool(BOOL b) => b.value != 0;
	}

	public readonly struct HRESULT
	{
		public readonly int Value;
		public HRESULT(int value) { Value = value; }
		public HRESULT ThrowOnFailure() { if (Value < 0) global::System.Runtime.InteropServices.Marshal.ThrowExceptionForHR(Value); return this; }
	}
}

namespace Windows.Win32.System.Console
{
	public enum STD_HANDLE : uint { STD_INPUT_HANDLE = unchecked((uint)-10), STD_OUTPUT_HANDLE = unchecked((uint)-11), STD_ERROR_HANDLE = unchecked((uint)-12) }
	[Flags] public enum CONSOLE_MODE : uint { ENABLE_PROCESSED_INPUT = 1, ENABLE_LINE_INPUT = 2, ENABLE_VIRTUAL_TERMINAL_PROCESSING = 4 }
}

namespace Windows.Win32.Graphics.Gdi
{
	public readonly struct HGDIOBJ
	{
		public readonly nint Value;
		public HGDIOBJ(nint value) { Value = value; }
	}
}

namespace Windows.Win32
{
	public static class PInvoke
	{
		private static readonly HRESULT E_INVALIDARG = new(unchecked((int)0x80070057));

		/// <summary>Hashes the data into the whole output (1 to 256 bytes), each byte from its own FNV-1a pass.</summary>
		public static HRESULT HashData(ReadOnlySpan<byte> data, Span<byte> hash)
		{
			if (hash.Length < 1 || hash.Length > 256) return E_INVALIDARG;
			for (int i = 0; i < hash.Length; i++)
			{
				uint h = 2166136261u ^ (uint)i;
				foreach (byte b in data) h = (h ^ b) * 16777619u;
				hash[i] = (byte)(h ^ (h >> 8) ^ (h >> 16) ^ (h >> 24));
			}
			return new HRESULT(0);
		}

		private static readonly List<(string ClassName, string Text, HWND Parent)> windows = new();

		/// <summary>Makes a window of the class under the parent; handles count from 1.</summary>
		public static HWND CreateWindowEx(string className, string windowName, HWND parent)
		{
			lock (windows)
			{
				windows.Add((className, windowName, parent));
				return new HWND(windows.Count);
			}
		}

		/// <summary>The next child of the parent after childAfter with the class (and the name, where one is given).</summary>
		public static HWND FindWindowEx(HWND parent, HWND childAfter, string className, string windowName)
		{
			lock (windows)
			{
				for (int i = (int)childAfter.Value; i < windows.Count; i++)
					if (windows[i].Parent.Value == parent.Value && windows[i].ClassName == className && (string.IsNullOrEmpty(windowName) || windows[i].Text == windowName))
						return new HWND(i + 1);
				return HWND.Null;
			}
		}

		public static BOOL SetWindowText(HWND hwnd, string text)
		{
			lock (windows)
			{
				if (hwnd.Value < 1 || hwnd.Value > windows.Count) return new(false);
				windows[(int)hwnd.Value - 1] = windows[(int)hwnd.Value - 1] with { Text = text };
				return new(true);
			}
		}

		public static string GetWindowText(HWND hwnd)
		{
			lock (windows) return hwnd.Value >= 1 && hwnd.Value <= windows.Count ? windows[(int)hwnd.Value - 1].Text : "";
		}
		public static BOOL AllocConsole() => new(false);
		public static SafeFileHandle GetStdHandle_SafeHandle(STD_HANDLE handle) => new(IntPtr.Zero, false);

		public static BOOL GetConsoleMode(SafeHandle handle, out CONSOLE_MODE mode)
		{
			mode = 0;
			return new(false);
		}

		public static BOOL SetConsoleMode(SafeHandle handle, CONSOLE_MODE mode) => new(false);

		/// <summary>No GDI object is made here, so there is none to delete.</summary>
		public static BOOL DeleteObject(HGDIOBJ ho) => new(false);
	}
}
