/*
 * Passes owner, text, caption, buttons and icon straight to MessageBox.Show and returns its
 * result.
 */
using System.Windows.Forms;

namespace ElveRo.PG5
{
	public static class MsgBox
	{
		public static DialogResult Show(IWin32Window owner, string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
		{
			return MessageBox.Show(owner, text, caption, buttons, icon);
		}
	}
}
