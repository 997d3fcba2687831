/*
 * Two tick boxes each enable their up-down box, one for station IDs and one for data transfer IDs,
 * and OK needs at least one ticked. The boxes run from 1 to 65535, so a ticked kind never comes
 * back as 0, and 0 can mark the unticked one. Both start ticked with 1 as the first ID.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using ElveRo.PG5.LanguageManagement;

namespace ElveRo.PG5.SRIO
{
	/// <summary>
	/// Asks for the first station ID (manager first, then the RIOs) and the first data transfer
	/// ID. A kind that is not ticked is returned as 0, which leaves its IDs unchanged.
	/// </summary>
	public class RenumIDsForm : Form, ILanguage
	{
		public int FirstStationID, FirstDataID;
		private LanguageManager languageManager;
		private CheckBox checkBoxStation;
		private NumericUpDown numericStation;
		private CheckBox checkBoxData;
		private NumericUpDown numericData;
		private Button buttonOK;
		private Button buttonCancel;

		public RenumIDsForm()
		{
			InitializeComponent();
			SetLanguage();
		}

		public void SetLanguage()
		{
			if (languageManager == null)
				languageManager = new LanguageManager(this);
			languageManager.SetControlLanguage(this);
		}

		private void OnCheckedChanged(object sender, EventArgs e)
		{
			numericStation.Enabled = checkBoxStation.Checked;
			numericData.Enabled = checkBoxData.Checked;
		}

		private void OnOK(object sender, EventArgs e)
		{
			if (!checkBoxStation.Checked && !checkBoxData.Checked)
			{
				string s = languageManager.GetString(Name, "M001");
				MessageBox.Show(this, string.IsNullOrEmpty(s) ? "Please select the IDs to renumber." : s, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}
			// Cancel leaves both fields as they were, which is 0 unless the caller set them.
			FirstStationID = checkBoxStation.Checked ? (int)numericStation.Value : 0;
			FirstDataID = checkBoxData.Checked ? (int)numericData.Value : 0;
			DialogResult = DialogResult.OK;
		}

		private void InitializeComponent()
		{
			this.checkBoxStation = new CheckBox { AutoSize = true, Checked = true, Location = new Point(15, 17), Name = "checkBoxStation", TabIndex = 0, Text = "&Station IDs, starting at:" };
			this.numericStation = new NumericUpDown { Location = new Point(210, 15), Maximum = 65535, Minimum = 1, Name = "numericStation", Size = new Size(80, 20), TabIndex = 1, Value = 1 };
			this.checkBoxData = new CheckBox { AutoSize = true, Checked = true, Location = new Point(15, 47), Name = "checkBoxData", TabIndex = 2, Text = "&Data transfer IDs, starting at:" };
			this.numericData = new NumericUpDown { Location = new Point(210, 45), Maximum = 65535, Minimum = 1, Name = "numericData", Size = new Size(80, 20), TabIndex = 3, Value = 1 };
			this.buttonOK = new Button { Location = new Point(134, 85), Name = "buttonOK", Size = new Size(75, 23), TabIndex = 4, Text = "OK" };
			this.buttonCancel = new Button { DialogResult = DialogResult.Cancel, Location = new Point(215, 85), Name = "buttonCancel", Size = new Size(75, 23), TabIndex = 5, Text = "Cancel" };
			this.checkBoxStation.CheckedChanged += new EventHandler(this.OnCheckedChanged);
			this.checkBoxData.CheckedChanged += new EventHandler(this.OnCheckedChanged);
			this.buttonOK.Click += new EventHandler(this.OnOK);
			this.AcceptButton = this.buttonOK;
			this.CancelButton = this.buttonCancel;
			this.AutoScaleDimensions = new SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.ClientSize = new Size(305, 120);
			this.Controls.AddRange(new Control[] { this.checkBoxStation, this.numericStation, this.checkBoxData, this.numericData, this.buttonOK, this.buttonCancel });
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "RenumIDsForm";
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "Renumber IDs";
		}
	}
}
