/*
 * Reads its starting addresses, the register and flag counts and the addressing mode from public
 * fields set before the dialog is shown, and fills the controls in OnLoad. The up-down boxes are
 * enabled only while absolute addressing is chosen. On OK it checks that each absolute range ends
 * at or below Network.MaxReg or Network.MaxFlag. Only after that does it write the mode and both
 * first addresses back.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using ElveRo.PG5.LanguageManagement;

namespace ElveRo.PG5.SRIO
{
	/// <summary>
	/// Chooses dynamic or absolute addressing and, for absolute, the first register and flag of
	/// the manager's addresses (or of one RIO's data transfer addresses when bSlaveAddresses).
	/// </summary>
	public class RenumAddsForm2 : Form, ILanguage
	{
		public int FirstRegisterAddress, NumberOfRegisters, FirstFlagAddress, NumberOfFlags;
		public bool bAbsoluteAddressing, bSlaveAddresses;
		public string StationName;
		private LanguageManager languageManager;
		private RadioButton radioButtonDynamic;
		private RadioButton radioButtonAbsolute;
		private Label labelRegister;
		private NumericUpDown numericRegister;
		private Label labelRegisterCount;
		private Label labelFlag;
		private NumericUpDown numericFlag;
		private Label labelFlagCount;
		private Button buttonOK;
		private Button buttonCancel;

		public RenumAddsForm2()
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

		private string getString(string sID, string sDefault)
		{
			string s = languageManager.GetString(Name, sID);
			return string.IsNullOrEmpty(s) ? sDefault : s;
		}

		private void OnLoad(object sender, EventArgs e)
		{
			if (bSlaveAddresses)
				Text = string.Format("{0} - {1}", getString("M001", "Renumber RIO Data Transfer Addresses"), StationName);
			// The limits must be set before Value. An up-down box defaults to a maximum of 100,
			// and setting a Value above Maximum throws.
			numericRegister.Maximum = Network.MaxReg;
			numericFlag.Maximum = Network.MaxFlag;
			// Mono's NumericUpDown takes the first text change after it shows its first 0 for one of its own, so an
			// address typed over that 0 would not reach Value; a real change of the shown text first ends that.
			numericRegister.Value = numericFlag.Value = 1;
			// First addresses are clamped into 0..max, so an out-of-range value from the caller
			// shows as the nearest limit instead of throwing.
			numericRegister.Value = Math.Max(0, Math.Min(FirstRegisterAddress, Network.MaxReg));
			numericFlag.Value = Math.Max(0, Math.Min(FirstFlagAddress, Network.MaxFlag));
			labelRegisterCount.Text = string.Format(getString("M002", "{0} registers"), NumberOfRegisters);
			labelFlagCount.Text = string.Format(getString("M003", "{0} flags"), NumberOfFlags);
			radioButtonAbsolute.Checked = bAbsoluteAddressing;
			radioButtonDynamic.Checked = !bAbsoluteAddressing;
			// Setting Checked raises no CheckedChanged when the state is already right, so the
			// enable state is applied directly once here.
			OnCheckedChanged(sender, e);
		}

		private void OnCheckedChanged(object sender, EventArgs e)
		{
			numericRegister.Enabled = numericFlag.Enabled = radioButtonAbsolute.Checked;
		}

		private void OnOK(object sender, EventArgs e)
		{
			bAbsoluteAddressing = radioButtonAbsolute.Checked;
			if (bAbsoluteAddressing)
			{
				// The whole range must fit below the highest address.
				string sMsg = getString("M004", "The last address {0} is above the highest address {1}.");
				// Example: a first register of 100 with 10 registers ends at 109, which must not
				// be above Network.MaxReg. Otherwise the range is refused and focus goes back to
				// that box.
				if ((int)numericRegister.Value + NumberOfRegisters - 1 > Network.MaxReg)
				{
					MessageBox.Show(this, string.Format(sMsg, (int)numericRegister.Value + NumberOfRegisters - 1, Network.MaxReg), Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
					numericRegister.Focus();
					return;
				}
				if ((int)numericFlag.Value + NumberOfFlags - 1 > Network.MaxFlag)
				{
					MessageBox.Show(this, string.Format(sMsg, (int)numericFlag.Value + NumberOfFlags - 1, Network.MaxFlag), Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
					numericFlag.Focus();
					return;
				}
			}
			// In dynamic mode the boxes are disabled but still hold the loaded values. These
			// fields therefore come back as loaded, apart from the clamping in OnLoad.
			FirstRegisterAddress = (int)numericRegister.Value;
			FirstFlagAddress = (int)numericFlag.Value;
			DialogResult = DialogResult.OK;
		}

		private void InitializeComponent()
		{
			this.radioButtonDynamic = new RadioButton { AutoSize = true, Location = new Point(15, 15), Name = "radioButtonDynamic", TabIndex = 0, Text = "&Dynamic addressing" };
			this.radioButtonAbsolute = new RadioButton { AutoSize = true, Location = new Point(15, 40), Name = "radioButtonAbsolute", TabIndex = 1, Text = "&Absolute addressing" };
			this.labelRegister = new Label { AutoSize = true, Location = new Point(35, 72), Name = "labelRegister", TabIndex = 2, Text = "First &register:" };
			this.numericRegister = new NumericUpDown { Location = new Point(140, 70), Name = "numericRegister", Size = new Size(70, 20), TabIndex = 2 };
			this.labelRegisterCount = new Label { AutoSize = true, Location = new Point(220, 72), Name = "labelRegisterCount" };
			this.labelFlag = new Label { AutoSize = true, Location = new Point(35, 102), Name = "labelFlag", TabIndex = 3, Text = "First &flag:" };
			this.numericFlag = new NumericUpDown { Location = new Point(140, 100), Name = "numericFlag", Size = new Size(70, 20), TabIndex = 3 };
			this.labelFlagCount = new Label { AutoSize = true, Location = new Point(220, 102), Name = "labelFlagCount" };
			this.buttonOK = new Button { Location = new Point(179, 140), Name = "buttonOK", Size = new Size(75, 23), TabIndex = 4, Text = "OK" };
			this.buttonCancel = new Button { DialogResult = DialogResult.Cancel, Location = new Point(260, 140), Name = "buttonCancel", Size = new Size(75, 23), TabIndex = 5, Text = "Cancel" };
			this.radioButtonAbsolute.CheckedChanged += new EventHandler(this.OnCheckedChanged);
			this.buttonOK.Click += new EventHandler(this.OnOK);
			this.AcceptButton = this.buttonOK;
			this.CancelButton = this.buttonCancel;
			this.AutoScaleDimensions = new SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.ClientSize = new Size(350, 175);
			this.Controls.AddRange(new Control[] { this.radioButtonDynamic, this.radioButtonAbsolute, this.labelRegister, this.numericRegister, this.labelRegisterCount, this.labelFlag, this.numericFlag, this.labelFlagCount, this.buttonOK, this.buttonCancel });
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "RenumAddsForm2";
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "Renumber Manager Addresses";
			this.Load += new EventHandler(this.OnLoad);
		}
	}
}
