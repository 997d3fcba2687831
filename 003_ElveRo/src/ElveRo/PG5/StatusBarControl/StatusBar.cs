/*
 * Draws its single panel itself so the text colour can follow the error flag that SetMessage
 * stores. Invalidate makes a changed flag show at once. Long text ends in an ellipsis, and '&' is
 * shown as typed rather than as a mnemonic.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace ElveRo.PG5.StatusBarControl
{
	// Status bar with one panel showing the current message, in red when it is an error.
	public class StatusBar : System.Windows.Forms.StatusBar
	{
		readonly StatusBarPanel panel = new StatusBarPanel();
		bool bError;

		public StatusBar(IContainer container)
		{
			// Adding itself to the container ties its disposal to the container's.
			container.Add(this);
			panel.AutoSize = StatusBarPanelAutoSize.Spring;
			panel.BorderStyle = StatusBarPanelBorderStyle.None;
			panel.Style = StatusBarPanelStyle.OwnerDraw;
			Panels.Add(panel);
		}

		public void SetMessage(string text, bool bError)
		{
			this.bError = bError;
			panel.Text = text;
			Invalidate();
		}

		protected override void OnDrawItem(StatusBarDrawItemEventArgs e)
		{
			TextRenderer.DrawText(e.Graphics, e.Panel.Text, Font, e.Bounds, bError ? Color.Red : SystemColors.ControlText,
				TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix);
			base.OnDrawItem(e);
		}
	}
}
