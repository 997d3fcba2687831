using System;
using System.Windows.Forms;

namespace ElveRo.PG5
{
	// Docking of the main window to the desktop is done by the Project Manager, which is not here: no
	// subscription is made, so no docking message arrives and the handlers have nothing to do.
	public class DesktopDockingClient
	{
		public uint DesktopDockingMsg
		{
			get { return 0; }
		}

		public bool Subscribe(Form form, string title)
		{
			return false;
		}

		public void Unsubscribe()
		{
		}

		public void OnWindowPosChanging(IntPtr wParam, IntPtr lParam)
		{
		}

		public void OnWindowPosChanged(IntPtr wParam, IntPtr lParam)
		{
		}

		public IntPtr OnNcHitTest(uint hitTest)
		{
			return (IntPtr)(int)hitTest;
		}

		public void OnMoving(IntPtr wParam, IntPtr lParam)
		{
		}

		public bool OnSysCommand(IntPtr wParam, IntPtr lParam)
		{
			return false;
		}

		public void OnMsgFromManager(ref Message m)
		{
		}
	}
}
