/*
 * Dialog for choosing one transfer rate from a fixed list of millisecond values. The caller sets
 * the three counts and TransferRate before showing it. On load, the counts fill a localized
 * summary line and the current rate is preselected. OK writes the chosen rate back to
 * TransferRate, and Cancel leaves it unchanged.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using ElveRo.PG5.LanguageManagement;

namespace ElveRo.PG5.SRIO
{
	/// <summary>
	/// Picks one transfer rate for the selected transfer ranges.
	/// </summary>
	public class TransferRateForm : Form, ILanguage
	{
		public int NumStations, NumModules, NumTransferItems;
		public int TransferRate;
		private static readonly int[] rates = { 50, 100, 200, 400, 800 };
		private LanguageManager languageManager;
		private Label label1;
		private Label labelSelection;
		private ComboBox comboBoxRate;
		private Button buttonOK;
		private Button buttonCancel;

		public TransferRateForm()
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
			string s = languageManager.GetString(Name, "M001");
			if (string.IsNullOrEmpty(s))
				s = "Selected: {0} RIO(s), {1} module(s), {2} transfer range(s)";
			labelSelection.Text = string.Format(s, NumStations, NumModules, NumTransferItems);
			foreach (int rate in rates)
				comboBoxRate.Items.Add(string.Format("{0}ms", rate));
			int i = Array.IndexOf(rates, TransferRate);
			// A rate that is not in the list, such as 300, makes IndexOf return -1, so index 1
			// (100ms) is selected.
			comboBoxRate.SelectedIndex = i < 0 ? 1 : i;
		}

		private void OnOK(object sender, EventArgs e)
		{
			// The combo items were added in the same order as rates, so the selected index maps
			// straight back to its value.
			TransferRate = rates[comboBoxRate.SelectedIndex];
			DialogResult = DialogResult.OK;
		}

		private void InitializeComponent()
		{
			this.labelSelection = new Label { AutoSize = true, Location = new Point(15, 15), Name = "labelSelection" };
			this.label1 = new Label { AutoSize = true, Location = new Point(15, 45), Name = "label1", TabIndex = 0, Text = "&Transfer rate:" };
			this.comboBoxRate = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Location = new Point(110, 42), Name = "comboBoxRate", Size = new Size(100, 21), TabIndex = 0 };
			this.buttonOK = new Button { Location = new Point(182, 80), Name = "buttonOK", Size = new Size(75, 23), TabIndex = 1, Text = "OK" };
			this.buttonCancel = new Button { DialogResult = DialogResult.Cancel, Location = new Point(263, 80), Name = "buttonCancel", Size = new Size(75, 23), TabIndex = 2, Text = "Cancel" };
			this.buttonOK.Click += new EventHandler(this.OnOK);
			this.AcceptButton = this.buttonOK;
			this.CancelButton = this.buttonCancel;
			this.AutoScaleDimensions = new SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.ClientSize = new Size(350, 115);
			this.Controls.AddRange(new Control[] { this.labelSelection, this.label1, this.comboBoxRate, this.buttonOK, this.buttonCancel });
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "TransferRateForm";
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "Transfer Rate";
			this.Load += new EventHandler(this.OnLoad);
		}
	}
}
