/*
 * Shows one user option, desktop docking, as a check box read from the Options object the caller
 * passes in. On OK it writes the box back as "1" or "0" and saves the file. A missing key counts
 * as "1", so docking starts ticked.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using ElveRo.PG5.LanguageManagement;

namespace ElveRo.PG5.SRIO
{
	/// <summary>
	/// Edits the user options and saves them to their file on OK.
	/// </summary>
	public class OptionsForm : Form, ILanguage
	{
		private Options options;
		private LanguageManager languageManager;
		private CheckBox checkBoxDesktopDocking;
		private Button buttonOK;
		private Button buttonCancel;

		public OptionsForm(Options options)
		{
			this.options = options;
			InitializeComponent();
			SetLanguage();
			checkBoxDesktopDocking.Checked = options.Get("UseDesktopDocking", "1") == "1";
		}

		public void SetLanguage()
		{
			if (languageManager == null)
				languageManager = new LanguageManager(this);
			languageManager.SetControlLanguage(this);
		}

		private void OnOK(object sender, EventArgs e)
		{
			options.Set("UseDesktopDocking", checkBoxDesktopDocking.Checked ? "1" : "0");
			// A failed save only shows the message. The new value stays set in the Options object
			// and the dialog still closes with OK.
			if (!options.Save())
			{
				string s = languageManager.GetString(Name, "M001");
				MessageBox.Show(this, string.IsNullOrEmpty(s) ? "Failed to save the options." : s, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
			DialogResult = DialogResult.OK;
		}

		private void InitializeComponent()
		{
			this.checkBoxDesktopDocking = new CheckBox { AutoSize = true, Location = new Point(15, 15), Name = "checkBoxDesktopDocking", TabIndex = 0, Text = "Use &desktop docking" };
			this.buttonOK = new Button { Location = new Point(96, 50), Name = "buttonOK", Size = new Size(75, 23), TabIndex = 1, Text = "OK" };
			this.buttonCancel = new Button { DialogResult = DialogResult.Cancel, Location = new Point(177, 50), Name = "buttonCancel", Size = new Size(75, 23), TabIndex = 2, Text = "Cancel" };
			this.buttonOK.Click += new EventHandler(this.OnOK);
			this.AcceptButton = this.buttonOK;
			this.CancelButton = this.buttonCancel;
			this.AutoScaleDimensions = new SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.ClientSize = new Size(264, 85);
			this.Controls.AddRange(new Control[] { this.checkBoxDesktopDocking, this.buttonOK, this.buttonCancel });
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "OptionsForm";
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "Options";
		}
	}
}
