/*
 * Dialog that creates or edits one data transfer array of a RIO. It takes its starting values from
 * the public fields and writes the RIO, type, count, direction and name back to them only when OK
 * passes every check. OnLoad fills the RIO list and picks a free default name for a new array. It
 * then calls UpdateLimits once and only afterwards attaches it to RIO and type changes.
 * UpdateLimits fills NumberOfFlags and NumberOfRegisters with the media used by the RIO's other
 * arrays. GetFree turns these into the count still allowed for the selected type, and OnOK checks
 * against it again.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using ElveRo.PG5.LanguageManagement;

namespace ElveRo.PG5.SRIO
{
	/// <summary>
	/// New or edited Data Transfer Array: RIO (new only), name, media type, count and direction
	/// (0 = output to the RIO, 1 = input from it). NumberOfFlags/NumberOfRegisters are the media
	/// the RIO's other arrays already transfer; the count is limited to what is left.
	/// </summary>
	public class DataTransferForm : Form, ILanguage
	{
		public bool EditDialog;
		public string sStationName, sModuleID, sType, sArrayName;
		public int NumberOfFlags, NumberOfRegisters, NumberOfMedia, Direction;
		// Media per RIO: one transfer of 1024 bytes (8 flags or 1/4 register per byte).
		private const int MaxFlags = 8192, MaxRegisters = 256;
		private LanguageManager languageManager;
		private Label label1;
		private ComboBox comboBoxStation;
		private Label label2;
		private TextBox textBoxName;
		private Label label4;
		private RadioButton radioButtonRegisters;
		private RadioButton radioButtonFlags;
		private Label label3;
		private NumericUpDown numericCount;
		private Label labelFree;
		private GroupBox groupBoxDirection;
		private RadioButton radioButtonOutput;
		private RadioButton radioButtonInput;
		private Button buttonOK;
		private Button buttonCancel;

		public DataTransferForm()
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
		/// Returns the translation for sID in this form's section, or sDefault when it is null or
		/// empty.
		/// </summary>
		private string getString(string sID, string sDefault)
		{
			string s = languageManager.GetString(Name, sID);
			return string.IsNullOrEmpty(s) ? sDefault : s;
		}

		private void OnLoad(object sender, EventArgs e)
		{
			if (EditDialog)
				Text = getString("M001", "Edit Data Transfer Array");
			// Only RIOs with a program can have arrays.
			foreach (Network.Station stn in Program.Network.Stations)
			{
				// The current RIO is listed even without a program, so an existing array of such a
				// RIO still shows its station.
				if (stn.HasProgram || stn.StationName == sStationName)
					comboBoxStation.Items.Add(stn.StationName);
			}
			comboBoxStation.SelectedItem = sStationName;
			// In edit mode the RIO cannot be changed, so the array stays on its station.
			comboBoxStation.Enabled = !EditDialog;
			// Any type other than "F" shows as registers, and any direction other than 1 shows as
			// output.
			radioButtonFlags.Checked = sType == "F";
			radioButtonRegisters.Checked = sType != "F";
			radioButtonInput.Checked = Direction == 1;
			radioButtonOutput.Checked = Direction != 1;
			// A count of zero or less, as for a new array, starts at 8. Maximum is still MaxFlags
			// here; UpdateLimits may lower it afterwards.
			numericCount.Value = NumberOfMedia > 0 ? NumberOfMedia : 8;
			textBoxName.Text = sArrayName;
			if (!EditDialog)
			{
				Network.Station stn = Program.Network.FindStationName(sStationName);
				// Tries DataTransfer01, DataTransfer02 and so on until a name is free on the RIO.
				// Example: if 01 and 02 exist, the name becomes DataTransfer03. With no RIO found
				// the loop does not run, and the name stays sArrayName.
				for (int i = 1; stn != null; i++)
				{
					textBoxName.Text = string.Format("DataTransfer{0:d2}", i);
					if (!IsNameUsed(stn, textBoxName.Text))
						break;
				}
			}
			// The handlers are attached only after the values above are set, so those assignments
			// do not trigger UpdateLimits.
			UpdateLimits(sender, e);
			comboBoxStation.SelectedIndexChanged += new EventHandler(this.UpdateLimits);
			radioButtonFlags.CheckedChanged += new EventHandler(this.UpdateLimits);
		}

		/// <summary>
		/// True if another array of the RIO has this name (the part after the base symbol's last dot).
		/// </summary>
		private bool IsNameUsed(Network.Station stn, string sName)
		{
			if (stn.DataTransfers == null)
				return false;
			foreach (Network.Module mod in stn.DataTransfers)
			{
				// The array being edited (same ModuleID) and arrays without symbols are skipped.
				if (mod.ModuleID == sModuleID || mod.Symbols.Count == 0)
					continue;
				string s = mod.Symbols[0].MasterName;
				// Example: base symbol "Rio1.Arrays.Temps" gives "Temps", which matches "temps"
				// because case is ignored. A symbol with no dot is compared whole, because
				// LastIndexOf gives -1 and the substring starts at 0.
				if (string.Compare(s.Substring(s.LastIndexOf('.') + 1), sName, StringComparison.OrdinalIgnoreCase) == 0)
					return true;
			}
			return false;
		}

		private int GetFree()
		{
			// The result can be negative when other arrays already pass the limit, so callers
			// clamp it with Math.Max.
			return radioButtonFlags.Checked ? MaxFlags - NumberOfFlags : MaxRegisters - NumberOfRegisters;
		}

		private void UpdateLimits(object sender, EventArgs e)
		{
			Network.Station stn = Program.Network.FindStationName((string)comboBoxStation.SelectedItem);
			if (stn == null)
				return;
			// Overwrites the public count fields with the RIO's totals before the edited array's
			// share is removed.
			Program.Network.GetDataTransferCounts(stn.StationID, out NumberOfFlags, out NumberOfRegisters);
			// The edited array does not count against itself.
			Network.Module mod = EditDialog ? Program.Network.FindModule(stn.StationID, sModuleID) : null;
			// A disabled transfer is not subtracted. The type of its first symbol decides which
			// count is reduced.
			if (mod != null && !mod.TransferDisabled && mod.Symbols.Count > 0)
			{
				if (mod.Symbols[0].Type == "F")
					NumberOfFlags -= mod.Symbols[0].NumberOfMedia;
				else
					NumberOfRegisters -= mod.Symbols[0].NumberOfMedia;
			}
			// Kept at least 1 to stay above Minimum. Example: with all 8192 flags used, free is 0
			// and Maximum is 1, so OnOK rejects the count.
			numericCount.Maximum = Math.Max(1, GetFree());
			labelFree.Text = string.Format(getString("M002", "(at most {0})"), GetFree());
		}

		/// <summary>
		/// Shows sMsg under this form's title, then moves focus to the control to be corrected.
		/// </summary>
		private void Error(string sMsg, Control control)
		{
			MessageBox.Show(this, sMsg, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
			control.Focus();
		}

		private void OnOK(object sender, EventArgs e)
		{
			string sName = textBoxName.Text.Trim();
			// The name must begin with an ASCII letter and contain only ASCII letters, digits and
			// '_'; an empty name fails. Example: "Temp_1" passes, while "1Temp" and "Tëmp" fail.
			bool bValid = sName.Length > 0 && sName[0] < 128 && char.IsLetter(sName[0]);
			foreach (char ch in sName)
				bValid &= ch < 128 && (char.IsLetterOrDigit(ch) || ch == '_');
			// The checks run in order and only the first failure is reported. The fields change
			// only when all checks pass. NumberOfFlags and NumberOfRegisters are the exception,
			// since UpdateLimits has already overwritten them.
			Network.Station stn = Program.Network.FindStationName((string)comboBoxStation.SelectedItem);
			if (stn == null)
				Error(getString("M003", "Please select a RIO."), comboBoxStation);
			else if (!bValid)
				Error(getString("M004", "Invalid array name: use letters, digits and '_', beginning with a letter."), textBoxName);
			else if (IsNameUsed(stn, sName))
				Error(getString("M005", "The RIO already has a data transfer array of this name."), textBoxName);
			else if (numericCount.Value > GetFree())
				Error(string.Format(getString("M006", "The RIO cannot transfer more than {0} more media of this type."), Math.Max(0, GetFree())), numericCount);
			else
			{
				sStationName = stn.StationName;
				// The type is stored as "F" for flags and "R" otherwise; the direction is stored
				// as 1 for input and 0 for output.
				sType = radioButtonFlags.Checked ? "F" : "R";
				NumberOfMedia = (int)numericCount.Value;
				Direction = radioButtonInput.Checked ? 1 : 0;
				sArrayName = sName;
				DialogResult = DialogResult.OK;
			}
		}

		/// <summary>
		/// The count box starts with Maximum MaxFlags, so OnLoad can set any starting value before
		/// UpdateLimits narrows it.
		/// </summary>
		private void InitializeComponent()
		{
			this.label1 = new Label { AutoSize = true, Location = new Point(15, 18), Name = "label1", TabIndex = 0, Text = "&RIO:" };
			this.comboBoxStation = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Location = new Point(110, 15), Name = "comboBoxStation", Size = new Size(200, 21), TabIndex = 0 };
			this.label2 = new Label { AutoSize = true, Location = new Point(15, 48), Name = "label2", TabIndex = 1, Text = "Array &name:" };
			this.textBoxName = new TextBox { Location = new Point(110, 45), Name = "textBoxName", Size = new Size(200, 20), TabIndex = 1 };
			this.label4 = new Label { AutoSize = true, Location = new Point(15, 77), Name = "label4", Text = "Type:" };
			this.radioButtonRegisters = new RadioButton { AutoSize = true, Location = new Point(110, 75), Name = "radioButtonRegisters", TabIndex = 2, Text = "Re&gisters" };
			this.radioButtonFlags = new RadioButton { AutoSize = true, Location = new Point(210, 75), Name = "radioButtonFlags", TabIndex = 3, Text = "&Flags" };
			this.label3 = new Label { AutoSize = true, Location = new Point(15, 107), Name = "label3", TabIndex = 4, Text = "Num&ber:" };
			this.numericCount = new NumericUpDown { Location = new Point(110, 105), Maximum = MaxFlags, Minimum = 1, Name = "numericCount", Size = new Size(70, 20), TabIndex = 4, Value = 1 };
			this.labelFree = new Label { AutoSize = true, Location = new Point(190, 107), Name = "labelFree" };
			this.groupBoxDirection = new GroupBox { Location = new Point(12, 135), Name = "groupBoxDirection", Size = new Size(298, 70), TabIndex = 5, TabStop = false, Text = "Direction" };
			this.radioButtonOutput = new RadioButton { AutoSize = true, Location = new Point(15, 20), Name = "radioButtonOutput", TabIndex = 0, Text = "&Output: manager to RIO" };
			this.radioButtonInput = new RadioButton { AutoSize = true, Location = new Point(15, 43), Name = "radioButtonInput", TabIndex = 1, Text = "&Input: RIO to manager" };
			this.buttonOK = new Button { Location = new Point(154, 220), Name = "buttonOK", Size = new Size(75, 23), TabIndex = 6, Text = "OK" };
			this.buttonCancel = new Button { DialogResult = DialogResult.Cancel, Location = new Point(235, 220), Name = "buttonCancel", Size = new Size(75, 23), TabIndex = 7, Text = "Cancel" };
			this.groupBoxDirection.Controls.AddRange(new Control[] { this.radioButtonOutput, this.radioButtonInput });
			this.buttonOK.Click += new EventHandler(this.OnOK);
			this.AcceptButton = this.buttonOK;
			this.CancelButton = this.buttonCancel;
			this.AutoScaleDimensions = new SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.ClientSize = new Size(325, 255);
			this.Controls.AddRange(new Control[] { this.label1, this.comboBoxStation, this.label2, this.textBoxName, this.label4, this.radioButtonRegisters, this.radioButtonFlags, this.label3, this.numericCount, this.labelFree, this.groupBoxDirection, this.buttonOK, this.buttonCancel });
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "DataTransferForm";
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "New Data Transfer Array";
			this.Load += new EventHandler(this.OnLoad);
		}
	}
}
