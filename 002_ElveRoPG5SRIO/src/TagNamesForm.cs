/*
 * Fills its list from TagNames in OnLoad and lets the user add and remove names. On OK it clears
 * TagNames and refills it from the list, so the caller's own list object receives the result.
 * Cancel or Close leaves TagNames untouched. In read-only or Device Configurator mode every
 * editing control is disabled, OK is hidden and Cancel becomes Close.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using ElveRo.PG5.LanguageManagement;

namespace ElveRo.PG5.SRIO
{
	/// <summary>
	/// Edits the caller's list of tag names in place (written back on OK). Read-only networks and
	/// RIO symbols of I/O modules, whose tags the Device Configurator owns, only show the list.
	/// </summary>
	public class TagNamesForm : Form, ILanguage
	{
		public List<string> TagNames;
		public bool bReadOnly, bMasterSymbols, bEditWithDC;
		private LanguageManager languageManager;
		private ListBox listBox1;
		private TextBox textBox1;
		private Button buttonAdd;
		private Button buttonRemove;
		private Label labelInfo;
		private Button buttonOK;
		private Button buttonCancel;

		public TagNamesForm()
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
			if (!bMasterSymbols)
				Text = getString("M001", "RIO Symbol Tag Names");
			foreach (string s in TagNames)
				listBox1.Items.Add(s);
			if (bReadOnly || bEditWithDC)
			{
				labelInfo.Text = bEditWithDC ? getString("M002", "The tag names of RIO module symbols are edited in the Device Configurator.") : getString("M003", "Read-only");
				textBox1.Enabled = buttonAdd.Enabled = buttonRemove.Enabled = buttonOK.Visible = false;
				buttonCancel.Text = getString("M004", "Close");
			}
		}

		private void OnAdd(object sender, EventArgs e)
		{
			string sTag = textBox1.Text.Trim();
			if (sTag.Length == 0)
				return;
			// Tag names are stored comma separated, so a name holds no commas or spaces.
			if (sTag.IndexOfAny(new char[] { ',', ' ', '\t' }) >= 0)
			{
				MessageBox.Show(this, getString("M005", "A tag name cannot contain commas or spaces."), Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
				textBox1.Focus();
				return;
			}
			foreach (string s in listBox1.Items)
			{
				// Duplicates are matched without regard to case and ignored without a message. For
				// example, "Temp" is not added when "TEMP" is listed, and the text stays in the
				// box.
				if (string.Compare(s, sTag, StringComparison.OrdinalIgnoreCase) == 0)
					return;
			}
			listBox1.Items.Add(sTag);
			textBox1.Clear();
			textBox1.Focus();
		}

		private void OnRemove(object sender, EventArgs e)
		{
			// Removing from the highest selected index down keeps the lower indices valid. With
			// items 1 and 3 selected, 3 goes first, so item 1 is still at index 1.
			for (int i = listBox1.SelectedIndices.Count - 1; i >= 0; i--)
				listBox1.Items.RemoveAt(listBox1.SelectedIndices[i]);
		}

		private void OnOK(object sender, EventArgs e)
		{
			// A name typed but not added yet is taken too.
			if (textBox1.Text.Trim().Length > 0)
			{
				OnAdd(sender, e);
				// OnAdd clears the box only after adding the name. Text still there means the name
				// was rejected or was a duplicate, and the dialog stays open.
				if (textBox1.Text.Trim().Length > 0)
					return;
			}
			TagNames.Clear();
			foreach (string s in listBox1.Items)
				TagNames.Add(s);
			DialogResult = DialogResult.OK;
		}

		private void InitializeComponent()
		{
			this.textBox1 = new TextBox { Location = new Point(12, 12), Name = "textBox1", Size = new Size(200, 20), TabIndex = 0 };
			this.buttonAdd = new Button { Location = new Point(225, 10), Name = "buttonAdd", Size = new Size(75, 23), TabIndex = 1, Text = "&Add" };
			this.listBox1 = new ListBox { IntegralHeight = false, Location = new Point(12, 40), Name = "listBox1", SelectionMode = SelectionMode.MultiExtended, Size = new Size(200, 150), TabIndex = 2 };
			this.buttonRemove = new Button { Location = new Point(225, 40), Name = "buttonRemove", Size = new Size(75, 23), TabIndex = 3, Text = "&Remove" };
			this.labelInfo = new Label { Location = new Point(12, 197), Name = "labelInfo", Size = new Size(288, 30) };
			this.buttonOK = new Button { Location = new Point(144, 232), Name = "buttonOK", Size = new Size(75, 23), TabIndex = 4, Text = "OK" };
			this.buttonCancel = new Button { DialogResult = DialogResult.Cancel, Location = new Point(225, 232), Name = "buttonCancel", Size = new Size(75, 23), TabIndex = 5, Text = "Cancel" };
			this.buttonAdd.Click += new EventHandler(this.OnAdd);
			this.buttonRemove.Click += new EventHandler(this.OnRemove);
			this.buttonOK.Click += new EventHandler(this.OnOK);
			this.AcceptButton = this.buttonOK;
			this.CancelButton = this.buttonCancel;
			this.AutoScaleDimensions = new SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.ClientSize = new Size(312, 267);
			this.Controls.AddRange(new Control[] { this.textBox1, this.buttonAdd, this.listBox1, this.buttonRemove, this.labelInfo, this.buttonOK, this.buttonCancel });
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "TagNamesForm";
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "Manager Symbol Tag Names";
			this.Load += new EventHandler(this.OnLoad);
		}
	}
}
