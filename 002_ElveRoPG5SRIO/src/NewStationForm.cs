/*
 * Dialog that loads m_stn into its fields, validates them on OK and only then writes them back
 * into that same Station object, so Cancel or a failed check leaves it unchanged. In edit mode the
 * count and template controls are hidden and the form shrinks. In new mode OnLoad limits the count
 * to the places still free and fills the template list. OnOK checks the name, each name the extra
 * RIOs would get, the IP address and the template path, and stops at the first error.
 */
using System;
using System.IO;
using System.Drawing;
using System.Windows.Forms;
using ElveRo.PG5.LanguageManagement;

namespace ElveRo.PG5.SRIO
{
	/// <summary>
	/// New RIO (m_bNew) or RIO Properties. Edits m_stn in place on OK. A new RIO also gets the
	/// number of RIOs to create (named and addressed on from this one) and the .saiadev
	/// configuration it is based on.
	/// </summary>
	public class NewStationForm : Form, ILanguage
	{
		public bool m_bNew;
		/// <summary>
		/// Must be set before the form loads, because OnLoad reads it without a null check.
		/// </summary>
		public Network.Station m_stn;
		public string m_sBasedOnPath;
		/// <summary>
		/// Stays 1 unless a new RIO is confirmed.
		/// </summary>
		public int m_numberOfStationsToCreate = 1;
		private LanguageManager languageManager;
		private Label label1;
		private TextBox textBoxName;
		private Label label2;
		private TextBox textBoxAddress;
		private Label label3;
		private TextBox textBoxDescription;
		private CheckBox checkBoxEnabled;
		private CheckBox checkBoxProgram;
		private Label labelNumber;
		private NumericUpDown numericNumber;
		private Label labelBasedOn;
		private ComboBox comboBoxBasedOn;
		private Button buttonBrowse;
		private Button buttonOK;
		private Button buttonCancel;

		public NewStationForm()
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
			textBoxName.Text = m_stn.StationName;
			textBoxAddress.Text = m_stn.Address;
			textBoxDescription.Text = m_stn.Description;
			checkBoxEnabled.Checked = m_stn.IsEnabled;
			checkBoxProgram.Checked = m_stn.HasProgram;
			// The fields are still filled when either the station or the network is read-only, but
			// OK is disabled, so nothing is written back.
			buttonOK.Enabled = !m_stn.IsReadOnly && !Program.Network.IsReadOnly;
			if (!m_bNew)
			{
				Text = getString("M001", "RIO Properties");
				labelNumber.Visible = numericNumber.Visible = labelBasedOn.Visible = comboBoxBasedOn.Visible = buttonBrowse.Visible = false;
				// The buttons move up to the row of the hidden count box, and the height becomes
				// the OK button's bottom plus 12. Example: at the designed layout, Top 175 plus
				// height 23 plus 12 gives 210.
				buttonOK.Top = buttonCancel.Top = numericNumber.Top;
				ClientSize = new Size(ClientSize.Width, buttonOK.Bottom + 12);
				return;
			}
			// Example: with 3 places left, the maximum is 3; a full network still gives 1.
			numericNumber.Maximum = Math.Max(1, Network.MaxStations - Program.Network.Stations.Count);
			// Offered templates: the last one used, the configurations in the project folder and
			// those of the RIOs already in the network.
			AddTemplate(m_sBasedOnPath);
			string sProjectDir = Path.GetDirectoryName(Program.sProjectPath);
			// When the project folder does not exist, the folder scan is skipped.
			if (Directory.Exists(sProjectDir))
			{
				foreach (string s in Directory.GetFiles(sProjectDir, "*.saiadev"))
					AddTemplate(s);
			}
			// Each RIO's own file, with its extension changed, is offered when that file exists.
			foreach (Network.Station stn in Program.Network.Stations)
				AddTemplate(Path.ChangeExtension(stn.FilePath, ".saiadev"));
			// The text is set even when the path was not added to the list, so a last-used path
			// that no longer exists still shows and OnOK then reports it.
			comboBoxBasedOn.Text = m_sBasedOnPath;
		}

		/// <summary>
		/// Adds a path only once, comparing without regard to case, and only if the file exists; a
		/// null or missing path is skipped.
		/// </summary>
		private void AddTemplate(string sPath)
		{
			foreach (string s in comboBoxBasedOn.Items)
			{
				if (string.Compare(s, sPath, StringComparison.OrdinalIgnoreCase) == 0)
					return;
			}
			if (File.Exists(sPath))
				comboBoxBasedOn.Items.Add(sPath);
		}

		/// <summary>
		/// The chosen file goes into the combo box's text, not into its item list.
		/// </summary>
		private void OnBrowse(object sender, EventArgs e)
		{
			using (OpenFileDialog dlg = new OpenFileDialog())
			{
				dlg.Filter = getString("M002", "Device Configuration (*.saiadev)|*.saiadev");
				dlg.InitialDirectory = Path.GetDirectoryName(Program.sProjectPath);
				if (dlg.ShowDialog(this) == DialogResult.OK)
					comboBoxBasedOn.Text = dlg.FileName;
			}
		}

		private void Error(string sMsg, Control control)
		{
			MessageBox.Show(this, sMsg, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
			control.Focus();
		}

		/// <summary>
		/// True if the name belongs to another RIO of this network, to a device of the project or,
		/// for a new RIO, to a device folder left in the project.
		/// </summary>
		private bool IsNameUsed(string sName)
		{
			Network.Station other = Program.Network.FindStationName(sName);
			// A station with the same StationID is this RIO itself, so it does not count.
			if (other != null && other.StationID != m_stn.StationID)
				return true;
			// When editing, keeping the current name in any case is accepted without asking the
			// project. New RIOs always go on to the device and folder checks.
			if (!m_bNew && string.Compare(sName, m_stn.StationName, StringComparison.OrdinalIgnoreCase) == 0)
				return false;
			// For a new RIO, an existing file at the project file path that OnOK would assign also
			// blocks the name.
			return Program.MainForm.IsDeviceNameUsed(sName) ||
				m_bNew && File.Exists(Path.GetDirectoryName(Program.sProjectPath) + '\\' + sName + '\\' + sName + ".lanverex5pc");
		}

		private void OnOK(object sender, EventArgs e)
		{
			string sName = textBoxName.Text.Trim();
			string sBasedOn = comboBoxBasedOn.Text.Trim();
			// An edit always counts one RIO, so only a new RIO checks extra names.
			int nCount = m_bNew ? (int)numericNumber.Value : 1;
			// Empty names and names beginning with '_' are rejected before Utils.IsValidRIOName is
			// asked; the box's MaxLength already limits the name to 19 characters.
			if (sName.Length == 0 || sName[0] == '_' || !Utils.IsValidRIOName(sName))
			{
				Error(getString("M003", "Invalid RIO name: it cannot begin with an underscore, cannot contain accented characters, spaces or dots, max. 19 characters."), textBoxName);
				return;
			}
			// The further RIOs are named as MainForm.DoNewStation names them.
			for (int i = 0; i < nCount; i++)
			{
				// Index 0 uses the typed name and later indexes come from Utils.CreateStationName.
				// Example: creating 3 checks the typed name and the names for indexes 1 and 2.
				string s = i == 0 ? sName : Utils.CreateStationName(sName, i);
				if (IsNameUsed(s))
				{
					Error(string.Format(getString("M004", "The name '{0}' is already used in the project."), s), textBoxName);
					return;
				}
			}
			string sAddress = RenumIPAddsForm2.GetIPAddress(this, languageManager, textBoxAddress);
			// A null address ends OK and leaves the form open.
			if (sAddress == null)
				return;
			// An empty template is allowed and stored as null; a non-empty one must exist as a
			// file.
			if (m_bNew && sBasedOn.Length > 0 && !File.Exists(sBasedOn))
			{
				Error(string.Format("{0}: {1}", getString("M005", "File not found"), sBasedOn), comboBoxBasedOn);
				return;
			}
			// Every check has passed, so only now is the station changed.
			m_stn.StationName = sName;
			m_stn.Address = sAddress;
			m_stn.Description = textBoxDescription.Text;
			m_stn.IsEnabled = checkBoxEnabled.Checked;
			m_stn.HasProgram = checkBoxProgram.Checked;
			if (m_bNew)
			{
				// Built the same way as the path that IsNameUsed tests: project folder, then a
				// folder named after the RIO, then the file.
				m_stn.FilePath = Path.GetDirectoryName(Program.sProjectPath) + '\\' + sName + '\\' + sName + ".lanverex5pc";
				m_numberOfStationsToCreate = nCount;
				m_sBasedOnPath = sBasedOn.Length > 0 ? sBasedOn : null;
			}
			DialogResult = DialogResult.OK;
		}

		/// <summary>
		/// The address box uses RenumIPAddsForm2's key handler, and OnOK uses the same class to
		/// read the address.
		/// </summary>
		private void InitializeComponent()
		{
			this.label1 = new Label { AutoSize = true, Location = new Point(15, 18), Name = "label1", TabIndex = 0, Text = "&Name:" };
			this.textBoxName = new TextBox { Location = new Point(120, 15), MaxLength = 19, Name = "textBoxName", Size = new Size(180, 20), TabIndex = 0 };
			this.label2 = new Label { AutoSize = true, Location = new Point(15, 48), Name = "label2", TabIndex = 1, Text = "&IP address:" };
			this.textBoxAddress = new TextBox { Location = new Point(120, 45), Name = "textBoxAddress", Size = new Size(180, 20), TabIndex = 1 };
			this.label3 = new Label { AutoSize = true, Location = new Point(15, 78), Name = "label3", TabIndex = 2, Text = "&Description:" };
			this.textBoxDescription = new TextBox { AcceptsReturn = true, Location = new Point(120, 75), Multiline = true, Name = "textBoxDescription", ScrollBars = ScrollBars.Vertical, Size = new Size(330, 60), TabIndex = 2 };
			this.checkBoxEnabled = new CheckBox { AutoSize = true, Location = new Point(120, 145), Name = "checkBoxEnabled", TabIndex = 3, Text = "&Enabled" };
			this.checkBoxProgram = new CheckBox { AutoSize = true, Location = new Point(250, 145), Name = "checkBoxProgram", TabIndex = 4, Text = "RIO has its own &program" };
			this.labelNumber = new Label { AutoSize = true, Location = new Point(15, 178), Name = "labelNumber", TabIndex = 5, Text = "Number of &RIOs:" };
			this.numericNumber = new NumericUpDown { Location = new Point(120, 175), Minimum = 1, Name = "numericNumber", Size = new Size(60, 20), TabIndex = 5, Value = 1 };
			this.labelBasedOn = new Label { AutoSize = true, Location = new Point(15, 208), Name = "labelBasedOn", TabIndex = 6, Text = "&Based on:" };
			this.comboBoxBasedOn = new ComboBox { Location = new Point(120, 205), Name = "comboBoxBasedOn", Size = new Size(300, 21), TabIndex = 6 };
			this.buttonBrowse = new Button { Location = new Point(425, 204), Name = "buttonBrowse", Size = new Size(25, 23), TabIndex = 7, Text = "..." };
			this.buttonOK = new Button { Location = new Point(294, 245), Name = "buttonOK", Size = new Size(75, 23), TabIndex = 8, Text = "OK" };
			this.buttonCancel = new Button { DialogResult = DialogResult.Cancel, Location = new Point(375, 245), Name = "buttonCancel", Size = new Size(75, 23), TabIndex = 9, Text = "Cancel" };
			this.textBoxAddress.KeyPress += new KeyPressEventHandler(RenumIPAddsForm2.OnIPKeyPress);
			this.buttonBrowse.Click += new EventHandler(this.OnBrowse);
			this.buttonOK.Click += new EventHandler(this.OnOK);
			this.AcceptButton = this.buttonOK;
			this.CancelButton = this.buttonCancel;
			this.AutoScaleDimensions = new SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.ClientSize = new Size(465, 280);
			this.Controls.AddRange(new Control[] { this.label1, this.textBoxName, this.label2, this.textBoxAddress, this.label3, this.textBoxDescription, this.checkBoxEnabled, this.checkBoxProgram, this.labelNumber, this.numericNumber, this.labelBasedOn, this.comboBoxBasedOn, this.buttonBrowse, this.buttonOK, this.buttonCancel });
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "NewStationForm";
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "New RIO";
			this.Load += new EventHandler(this.OnLoad);
		}
	}
}
