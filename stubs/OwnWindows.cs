// Part of the user32 stand-in (stubs/native/user32.c): a message that the program sends to one of its own windows
// reaches that window's control, as on Windows. The grid stand-in hands this in before its cells are edited.
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Stubs
{
	static class OwnWindows
	{
		delegate IntPtr WindowProc(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);

		static readonly WindowProc proc = Send;
		static readonly MethodInfo wndProc = typeof(Control).GetMethod("WndProc", BindingFlags.Instance | BindingFlags.NonPublic);

		[DllImport("user32.dll")]
		static extern void SetOwnWindowProc(WindowProc fn);

		internal static void Register()
		{
			SetOwnWindowProc(proc);
		}

		static IntPtr Send(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam)
		{
			Control c = Control.FromHandle(hWnd);
			if (c == null)
				return IntPtr.Zero;
			object[] args = { Message.Create(hWnd, msg, wParam, lParam) };
			wndProc.Invoke(c, args);
			return ((Message)args[0]).Result;
		}
	}
}
