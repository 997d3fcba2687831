/*
 * Dialog that shows the main form's Title when a main form exists, and the assembly version added
 * after the "Version" label text. The version is added after SetLanguage, so it follows whatever
 * text the label then holds.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using ElveRo.PG5.LanguageManagement;

namespace ElveRo.PG5.SRIO
{
	/// <summary>
	/// Shows the program's name and version.
	/// </summary>
	public class AboutForm : Form, ILanguage
	{
		private LanguageManager languageManager;
		private Label labelTitle;
		private Label labelVersion;
		private Label labelCopyright;
		private Button buttonOK;

		public AboutForm()
		{
			InitializeComponent();
			SetLanguage();
			if (Program.MainForm != null)
				labelTitle.Text = Program.MainForm.Title;
			labelVersion.Text = string.Format("{0} {1}", labelVersion.Text, GetType().Assembly.GetName().Version);
		}

		public void SetLanguage()
		{
			if (languageManager == null)
				languageManager = new LanguageManager(this);
			languageManager.SetControlLanguage(this);
		}

		private void InitializeComponent()
		{
			this.labelTitle = new Label { AutoSize = true, Font = new Font(Font, FontStyle.Bold), Location = new Point(15, 15), Name = "labelTitle", Text = "RIO Network Configurator" };
			this.labelVersion = new Label { AutoSize = true, Location = new Point(15, 40), Name = "labelVersion", Text = "Version" };
			this.labelCopyright = new Label { AutoSize = true, Location = new Point(15, 60), Name = "labelCopyright", Text = "Copyright © ElveRo Controls" };
			this.buttonOK = new Button { DialogResult = DialogResult.OK, Location = new Point(247, 90), Name = "buttonOK", Size = new Size(75, 23), TabIndex = 0, Text = "OK" };
			this.AcceptButton = this.buttonOK;
			this.CancelButton = this.buttonOK;
			this.AutoScaleDimensions = new SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.ClientSize = new Size(334, 125);
			this.Controls.AddRange(new Control[] { this.labelTitle, this.labelVersion, this.labelCopyright, this.buttonOK });
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "AboutForm";
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "About";
		}
	}
}
