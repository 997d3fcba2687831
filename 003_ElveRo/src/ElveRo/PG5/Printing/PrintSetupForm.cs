/*
 * A dialog whose property grid edits, in place, whatever PrintSettings object Settings is given;
 * OK and Cancel set the dialog result. Settings reads back the grid's selected object, so after OK
 * the caller gets that same edited instance.
 */
using System.Drawing;
using System.Windows.Forms;

namespace ElveRo.PG5.Printing {

	// Edits a copy of the print settings: the font and the document-specific options.
	public class PrintSetupForm : Form {
		private PropertyGrid grid = new PropertyGrid { Dock = DockStyle.Fill, ToolbarVisible = false, PropertySort = PropertySort.NoSort };

		public PrintSettings Settings { get { return (PrintSettings)grid.SelectedObject; } set { grid.SelectedObject = value; } }

		public PrintSetupForm() {
			Text = "Print Setup";
			ClientSize = new Size(380, 360);
			StartPosition = FormStartPosition.CenterParent;
			MinimizeBox = MaximizeBox = ShowInTaskbar = false;
			var ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
			var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
			var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 34, FlowDirection = FlowDirection.RightToLeft };
			// The right-to-left flow puts Cancel at the right edge with OK beside it. AcceptButton
			// and CancelButton map Enter and Escape to them.
			buttons.Controls.AddRange(new Control[] { cancel, ok });
			Controls.Add(grid);
			Controls.Add(buttons);
			AcceptButton = ok;
			CancelButton = cancel;
		}
	}
}
