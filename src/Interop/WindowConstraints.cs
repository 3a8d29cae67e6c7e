using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;

namespace Bradavex.Welrodor.Ruler.Interop
{
	/// <summary>Keeps a window's left, top, width or height while the user moves or resizes it.</summary>
	internal static class WindowConstraints
	{
		private const int WM_WINDOWPOSCHANGING = 0x0046;
		private static readonly Dictionary<Window, HwndSourceHook> Hooks = new Dictionary<Window, HwndSourceHook>();

		/// <summary>
		/// Each true keeps that value at what it is now; four false free the window again.
		/// SetWindowPos with NoSendChanging passes by the constraints.
		/// </summary>
		public static void Set(Window window, bool left, bool top, bool width, bool height)
		{
			var source = HwndSource.FromHwnd(new WindowInteropHelper(window).Handle);
			HwndSourceHook hook;
			if (Hooks.TryGetValue(window, out hook))
			{
				source.RemoveHook(hook);
				Hooks.Remove(window);
			}
			if (!left && !top && !width && !height)
				return;
			User32.Rect rect;
			User32.GetWindowRect(source.Handle, out rect);
			hook = (IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled) =>
			{
				if (msg == WM_WINDOWPOSCHANGING)
				{
					var pos = (User32.WindowPos) Marshal.PtrToStructure(lParam, typeof(User32.WindowPos));
					if (left)
						pos.X = rect.Left;
					if (top)
						pos.Y = rect.Top;
					if (width)
						pos.Width = rect.Width;
					if (height)
						pos.Height = rect.Height;
					Marshal.StructureToPtr(pos, lParam, false);
				}
				return IntPtr.Zero;
			};
			source.AddHook(hook);
			Hooks[window] = hook;
		}
	}
}
