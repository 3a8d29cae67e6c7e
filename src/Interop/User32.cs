/*
 * Declares user32.dll window, cursor and hook calls with the structures they fill. Sequential
 * layout keeps each field at the native struct's offset. Where SetLastError is set, a false or
 * zero result's error code is available from Marshal.GetLastWin32Error.
 */
using System;
using System.Runtime.InteropServices;

namespace Bradavex.Welrodor.Ruler.Interop
{
	/// <summary>The user32.dll functions and structures the ruler calls.</summary>
	internal static class User32
	{
		/// <summary>POINT: a point in screen coordinates.</summary>
		[StructLayout(LayoutKind.Sequential)]
		public struct Point
		{
			public int X;
			public int Y;
		}

		/// <summary>RECT: a rectangle in screen or client coordinates.</summary>
		[StructLayout(LayoutKind.Sequential)]
		public struct Rect
		{
			public int Left;
			public int Top;
			public int Right;
			public int Bottom;

			/// <summary>
			/// Right and Bottom lie just past the rectangle, so Left 10 and Right 110 give a width
			/// of 100.
			/// </summary>
			public int Width
			{
				get { return Right - Left; }
			}

			public int Height
			{
				get { return Bottom - Top; }
			}
		}

		/// <summary>WINDOWPOS: the position and size a window is about to take.</summary>
		[StructLayout(LayoutKind.Sequential)]
		public struct WindowPos
		{
			/// <summary>
			/// The field order must match WINDOWPOS, because a WM_WINDOWPOSCHANGING handler reads
			/// and overwrites this struct through the message's pointer.
			/// </summary>
			public IntPtr Hwnd;
			public IntPtr HwndInsertAfter;
			public int X;
			public int Y;
			public int Width;
			public int Height;
			public SetWindowPosFlags Flags;
		}

		/// <summary>LowLevelKeyboardProc: the callback of a WH_KEYBOARD_LL hook.</summary>
		public delegate IntPtr LowLevelKeyboardProc(int code, IntPtr wParam, IntPtr lParam);

		/// <summary>
		/// Returns the whole window, frame included, in screen coordinates. GetClientRect below
		/// returns the client area with Left and Top at zero.
		/// </summary>
		[DllImport("user32.dll", SetLastError = true)]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern bool GetWindowRect(IntPtr hWnd, out Rect rect);

		[DllImport("user32.dll", SetLastError = true)]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern bool GetClientRect(IntPtr hWnd, out Rect rect);

		[DllImport("user32.dll", SetLastError = true)]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern bool GetCursorPos(out Point point);

		[DllImport("user32.dll", SetLastError = true)]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern bool SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter, int x, int y, int cx, int cy, SetWindowPosFlags flags);

		[DllImport("user32.dll")]
		public static extern int SetWindowRgn(IntPtr hWnd, IntPtr hRgn, [MarshalAs(UnmanagedType.Bool)] bool redraw);

		/// <summary>
		/// A threadId of 0 hooks every thread on the desktop. The callback delegate must stay
		/// referenced for as long as the hook is installed.
		/// </summary>
		[DllImport("user32.dll", SetLastError = true)]
		public static extern IntPtr SetWindowsHookEx(int hookId, LowLevelKeyboardProc callback, IntPtr hMod, uint threadId);

		[DllImport("user32.dll", SetLastError = true)]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern bool UnhookWindowsHookEx(IntPtr hook);

		/// <summary>
		/// Passes the event on to the next hook. A hook that returns nonzero instead stops the key.
		/// </summary>
		[DllImport("user32.dll")]
		public static extern IntPtr CallNextHookEx(IntPtr hook, int code, IntPtr wParam, IntPtr lParam);
	}
}
