/*
 * Yes/No confirmation dialog: Yes returns OK and No returns Cancel. The caller fills the public
 * question label and reads or presets the checkbox through DontDelete.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using ElveRo.PG5.LanguageManagement;

namespace ElveRo.PG5.SRIO
{
	/// <summary>
	/// Asks before RIOs are deleted. The caller writes the question into label1; DontDelete keeps
	/// the RIO devices in the project and only removes them from the network.
	/// </summary>
	public class DeleteRIOForm : Form, ILanguage
	{
		private LanguageManager languageManager;
		public Label label1;
		private CheckBox checkBoxDontDelete;
		private Button buttonOK;
		private Button buttonCancel;

		public DeleteRIOForm()
		{
			InitializeComponent();
			SetLanguage();
		}

		/// <summary>
		/// Reads and writes the checkbox directly, so it can be set before the dialog is shown and
		/// read after it closes.
		/// </summary>
		public bool DontDelete
		{
			get { return checkBoxDontDelete.Checked; }
			set { checkBoxDontDelete.Checked = value; }
		}

		public void SetLanguage()
		{
			if (languageManager == null)
				languageManager = new LanguageManager(this);
			languageManager.SetControlLanguage(this);
		}

		private void InitializeComponent()
		{
			this.label1 = new Label { Location = new Point(15, 15), Name = "label1", Size = new Size(450, 30), Text = "Delete the selected RIO?" };
			this.checkBoxDontDelete = new CheckBox { AutoSize = true, Location = new Point(15, 50), Name = "checkBoxDontDelete", TabIndex = 0, Text = "&Keep the RIO devices in the project, only remove them from the network" };
			this.buttonOK = new Button { DialogResult = DialogResult.OK, Location = new Point(309, 85), Name = "buttonOK", Size = new Size(75, 23), TabIndex = 1, Text = "&Yes" };
			this.buttonCancel = new Button { DialogResult = DialogResult.Cancel, Location = new Point(390, 85), Name = "buttonCancel", Size = new Size(75, 23), TabIndex = 2, Text = "&No" };
			this.AcceptButton = this.buttonOK;
			this.CancelButton = this.buttonCancel;
			this.AutoScaleDimensions = new SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.ClientSize = new Size(480, 120);
			this.Controls.AddRange(new Control[] { this.label1, this.checkBoxDontDelete, this.buttonOK, this.buttonCancel });
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "DeleteRIOForm";
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "Delete RIOs";
		}
	}
}
