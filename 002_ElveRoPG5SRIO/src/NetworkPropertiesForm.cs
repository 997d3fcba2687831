/*
 * Dialog that shows the normal or broadcast choice from bBroadcast and writes it back only on OK.
 * When the network is read-only, the choice and OK are disabled, so the dialog can only be
 * cancelled and bBroadcast keeps its value.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using ElveRo.PG5.LanguageManagement;

namespace ElveRo.PG5.SRIO
{
	/// <summary>
	/// Chooses how the manager exchanges data with the RIOs. bBroadcast changes only on OK,
	/// because the caller reads it whatever the dialog returned.
	/// </summary>
	public class NetworkPropertiesForm : Form, ILanguage
	{
		public bool bBroadcast;
		private LanguageManager languageManager;
		private GroupBox groupBox1;
		private RadioButton radioButtonNormal;
		private RadioButton radioButtonBroadcast;
		private Button buttonOK;
		private Button buttonCancel;

		public NetworkPropertiesForm()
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

		private void OnLoad(object sender, EventArgs e)
		{
			// Exactly one of the two radio buttons ends up checked.
			radioButtonBroadcast.Checked = bBroadcast;
			radioButtonNormal.Checked = !bBroadcast;
			groupBox1.Enabled = buttonOK.Enabled = !Program.Network.IsReadOnly;
		}

		private void OnOK(object sender, EventArgs e)
		{
			bBroadcast = radioButtonBroadcast.Checked;
			DialogResult = DialogResult.OK;
		}

		private void InitializeComponent()
		{
			this.groupBox1 = new GroupBox { Location = new Point(12, 12), Name = "groupBox1", Size = new Size(380, 75), TabStop = false, Text = "Communication" };
			this.radioButtonNormal = new RadioButton { AutoSize = true, Location = new Point(15, 20), Name = "radioButtonNormal", TabIndex = 0, Text = "&Normal: the manager exchanges data with each RIO in turn" };
			this.radioButtonBroadcast = new RadioButton { AutoSize = true, Location = new Point(15, 45), Name = "radioButtonBroadcast", TabIndex = 1, Text = "&Broadcast: all RIOs exchange data in one transfer" };
			this.buttonOK = new Button { Location = new Point(236, 100), Name = "buttonOK", Size = new Size(75, 23), TabIndex = 1, Text = "OK" };
			this.buttonCancel = new Button { DialogResult = DialogResult.Cancel, Location = new Point(317, 100), Name = "buttonCancel", Size = new Size(75, 23), TabIndex = 2, Text = "Cancel" };
			this.groupBox1.Controls.AddRange(new Control[] { this.radioButtonNormal, this.radioButtonBroadcast });
			this.buttonOK.Click += new EventHandler(this.OnOK);
			this.AcceptButton = this.buttonOK;
			this.CancelButton = this.buttonCancel;
			this.AutoScaleDimensions = new SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.ClientSize = new Size(404, 135);
			this.Controls.AddRange(new Control[] { this.groupBox1, this.buttonOK, this.buttonCancel });
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "NetworkPropertiesForm";
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "Network Properties";
			this.Load += new EventHandler(this.OnLoad);
		}
	}
}
