/*
 * The public m_ fields carry the current settings into the dialog before it is shown and the
 * chosen ones out after OK. OnLoad copies them into the boxes, each tick box enables its text box,
 * and OK validates each ticked box through GetIPAddress. The key filter and the check are internal
 * and static and depend on no instance of this form.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using ElveRo.PG5.LanguageManagement;

namespace ElveRo.PG5.SRIO
{
	/// <summary>
	/// Asks for the IP settings given to the selected RIOs: consecutive addresses from the first
	/// one, and one subnet mask and default router for all. Only ticked values are changed.
	/// </summary>
	public class RenumIPAddsForm2 : Form, ILanguage
	{
		public string m_sIPAddress, m_sSubnetMask, m_sDefaultRouter;
		public bool m_bDoAddress, m_bDoSubnetMask, m_bDoDefaultRouter;
		private LanguageManager languageManager;
		private CheckBox checkBoxAddress;
		private TextBox textBoxAddress;
		private CheckBox checkBoxMask;
		private TextBox textBoxMask;
		private CheckBox checkBoxRouter;
		private TextBox textBoxRouter;
		private Button buttonOK;
		private Button buttonCancel;

		public RenumIPAddsForm2()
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

		/// <summary>
		/// Lets only digits, dots and editing keys into an IP address box.
		/// </summary>
		internal static void OnIPKeyPress(object sender, KeyPressEventArgs e)
		{
			// Control characters such as Backspace pass, and anything other than digits and dots
			// is swallowed. This filters typed keys only; the whole text is checked later in
			// GetIPAddress.
			e.Handled = !char.IsControl(e.KeyChar) && !char.IsDigit(e.KeyChar) && e.KeyChar != '.';
		}

		/// <summary>
		/// Checks and normalizes an IP address text; shows an error and returns null if invalid.
		/// </summary>
		internal static string GetIPAddress(Form form, LanguageManager lm, TextBox textBox)
		{
			uint n;
			if (Utils.StrToIPAdds(textBox.Text.Trim(), out n))
				return Utils.IPAddsToStr(n);
			// The message is looked up under this form's name rather than form.Name, so the same
			// text appears whichever form makes the call.
			string s = lm.GetString("RenumIPAddsForm2", "M001");
			MessageBox.Show(form, string.IsNullOrEmpty(s) ? "Invalid IP address, please enter four numbers from 0 to 255 separated by dots." : s, form.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
			textBox.Focus();
			return null;
		}

		private void OnLoad(object sender, EventArgs e)
		{
			textBoxAddress.Text = m_sIPAddress;
			textBoxMask.Text = m_sSubnetMask;
			textBoxRouter.Text = m_sDefaultRouter;
			checkBoxAddress.Checked = m_bDoAddress;
			checkBoxMask.Checked = m_bDoSubnetMask;
			checkBoxRouter.Checked = m_bDoDefaultRouter;
			OnCheckedChanged(sender, e);
		}

		private void OnCheckedChanged(object sender, EventArgs e)
		{
			textBoxAddress.Enabled = checkBoxAddress.Checked;
			textBoxMask.Enabled = checkBoxMask.Checked;
			textBoxRouter.Enabled = checkBoxRouter.Checked;
		}

		private void OnOK(object sender, EventArgs e)
		{
			string sAddress = null, sMask = null, sRouter = null;
			// && binds tighter than ||, so only ticked boxes are checked, in order. The first
			// invalid one has already shown its error and taken focus, and the boxes after it are
			// not looked at.
			if (checkBoxAddress.Checked && (sAddress = GetIPAddress(this, languageManager, textBoxAddress)) == null ||
				checkBoxMask.Checked && (sMask = GetIPAddress(this, languageManager, textBoxMask)) == null ||
				checkBoxRouter.Checked && (sRouter = GetIPAddress(this, languageManager, textBoxRouter)) == null)
				return;
			m_bDoAddress = checkBoxAddress.Checked;
			m_bDoSubnetMask = checkBoxMask.Checked;
			m_bDoDefaultRouter = checkBoxRouter.Checked;
			// An unticked value is stored as null rather than kept from before, so the matching
			// m_bDo flag tells whether the string holds an address.
			m_sIPAddress = sAddress;
			m_sSubnetMask = sMask;
			m_sDefaultRouter = sRouter;
			DialogResult = DialogResult.OK;
		}

		private void InitializeComponent()
		{
			this.checkBoxAddress = new CheckBox { AutoSize = true, Location = new Point(15, 17), Name = "checkBoxAddress", TabIndex = 0, Text = "First &IP address:" };
			this.textBoxAddress = new TextBox { Location = new Point(170, 15), Name = "textBoxAddress", Size = new Size(120, 20), TabIndex = 1 };
			this.checkBoxMask = new CheckBox { AutoSize = true, Location = new Point(15, 47), Name = "checkBoxMask", TabIndex = 2, Text = "&Subnet mask:" };
			this.textBoxMask = new TextBox { Location = new Point(170, 45), Name = "textBoxMask", Size = new Size(120, 20), TabIndex = 3 };
			this.checkBoxRouter = new CheckBox { AutoSize = true, Location = new Point(15, 77), Name = "checkBoxRouter", TabIndex = 4, Text = "&Default router:" };
			this.textBoxRouter = new TextBox { Location = new Point(170, 75), Name = "textBoxRouter", Size = new Size(120, 20), TabIndex = 5 };
			this.buttonOK = new Button { Location = new Point(134, 115), Name = "buttonOK", Size = new Size(75, 23), TabIndex = 6, Text = "OK" };
			this.buttonCancel = new Button { DialogResult = DialogResult.Cancel, Location = new Point(215, 115), Name = "buttonCancel", Size = new Size(75, 23), TabIndex = 7, Text = "Cancel" };
			this.checkBoxAddress.CheckedChanged += new EventHandler(this.OnCheckedChanged);
			this.checkBoxMask.CheckedChanged += new EventHandler(this.OnCheckedChanged);
			this.checkBoxRouter.CheckedChanged += new EventHandler(this.OnCheckedChanged);
			this.textBoxAddress.KeyPress += new KeyPressEventHandler(OnIPKeyPress);
			this.textBoxMask.KeyPress += new KeyPressEventHandler(OnIPKeyPress);
			this.textBoxRouter.KeyPress += new KeyPressEventHandler(OnIPKeyPress);
			this.buttonOK.Click += new EventHandler(this.OnOK);
			this.AcceptButton = this.buttonOK;
			this.CancelButton = this.buttonCancel;
			this.AutoScaleDimensions = new SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.ClientSize = new Size(305, 150);
			this.Controls.AddRange(new Control[] { this.checkBoxAddress, this.textBoxAddress, this.checkBoxMask, this.textBoxMask, this.checkBoxRouter, this.textBoxRouter, this.buttonOK, this.buttonCancel });
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "RenumIPAddsForm2";
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "Renumber IP Addresses";
			this.Load += new EventHandler(this.OnLoad);
		}
	}
}
