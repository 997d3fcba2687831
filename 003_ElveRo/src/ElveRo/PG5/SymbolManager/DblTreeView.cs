//Add IOStream.
using System.Xml.Serialization;
using System.Windows.Forms;

namespace ElveRo.PG5.SymbolManager {
/// <summary>
/// TreeView subclass, that handles WM_LBUTTONDBLCLK manually and raises an event if the user
/// doubleclicks on an item
/// </summary>
	internal class DblTreeView : TreeView
	{
        public const int WM_LBUTTONDBLCLK = 0x203;
	
		public event DblClick DblClickEvent;
		
		/// <summary>
		/// The double-click message never reaches base.WndProc, so the TreeView's own double-click
		/// handling does not run.
		/// </summary>
		protected override void WndProc(ref Message m)
		{
			switch (m.Msg) {
			case WM_LBUTTONDBLCLK:
				if (DblClickEvent != null) {
					// For this message WParam holds key-state flags, not a node index.
					DblClickEvent((int)m.WParam);
				}
				break;
			default:
				base.WndProc(ref m);
				break;
			}
		}
 	}
}
