using System;
using System.Runtime.InteropServices;
using System.Windows.Input;

namespace Bradavex.Welrodor.Ruler.Interop
{
	/// <summary>
	/// A global low-level keyboard hook (WH_KEYBOARD_LL): it sees the keys pressed in every
	/// process, for which WPF raises no event. It is installed while KeyDown has handlers.
	/// </summary>
	internal static class KeyboardHook
	{
		private const int WH_KEYBOARD_LL = 13;
		private const int WM_KEYDOWN = 0x0100;
		private const int WM_SYSKEYDOWN = 0x0104;
		// The delegate is kept here so that it is not collected while Windows calls it.
		private static readonly User32.LowLevelKeyboardProc Callback = OnHook;
		private static IntPtr _hook;
		private static EventHandler<KeyHookEventArgs> _keyDown;

		/// <summary>Raised for each key-down; a handler that sets Handled swallows the key.</summary>
		public static event EventHandler<KeyHookEventArgs> KeyDown
		{
			add
			{
				if (_keyDown == null)
					_hook = User32.SetWindowsHookEx(WH_KEYBOARD_LL, Callback, Marshal.GetHINSTANCE(typeof(KeyboardHook).Module), 0);
				_keyDown += value;
			}
			remove
			{
				_keyDown -= value;
				if (_keyDown == null && _hook != IntPtr.Zero)
				{
					User32.UnhookWindowsHookEx(_hook);
					_hook = IntPtr.Zero;
				}
			}
		}

		private static IntPtr OnHook(int code, IntPtr wParam, IntPtr lParam)
		{
			var handler = _keyDown;
			if (code >= 0 && handler != null && (wParam == (IntPtr) WM_KEYDOWN || wParam == (IntPtr) WM_SYSKEYDOWN))
			{
				// lParam points to a KBDLLHOOKSTRUCT, whose first field is the virtual key code.
				var args = new KeyHookEventArgs(KeyInterop.KeyFromVirtualKey(Marshal.ReadInt32(lParam)));
				handler(null, args);
				if (args.Handled)
					return new IntPtr(1);
			}
			return User32.CallNextHookEx(_hook, code, wParam, lParam);
		}

		/// <summary>The key of a key-down seen by the hook.</summary>
		public class KeyHookEventArgs : EventArgs
		{
			public KeyHookEventArgs(Key key)
			{
				Key = key;
			}

			public Key Key { get; private set; }

			/// <summary>Set to true to keep the key from going on to other programs.</summary>
			public bool Handled { get; set; }
		}
	}
}
