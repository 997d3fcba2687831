/*
 * Takes its starting template and index from public fields the caller sets before showing the
 * dialog, and fills the controls from them in OnLoad. A valid OK writes the trimmed template and
 * the chosen index back into SymbolTemplate and StartIndex. Cancel leaves those fields as they
 * were. bRenameSlaveSymbols changes only the title.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using ElveRo.PG5.LanguageManagement;

namespace ElveRo.PG5.SRIO
{
	/// <summary>
	/// Asks for the name template ('#' marks the index digits) and the first index used to rename
	/// the selected symbols. "Default" puts back the template and index the caller proposes.
	/// </summary>
	public class RenameSymbolsForm : Form, ILanguage
	{
		public bool bRenameSlaveSymbols;
		public string SymbolTemplate, DefaultTemplate;
		public int StartIndex, DefaultIndex;
		private LanguageManager languageManager;
		private Label label1;
		private TextBox textBoxTemplate;
		private Label label2;
		private NumericUpDown numericIndex;
		private Button buttonDefault;
		private Button buttonOK;
		private Button buttonCancel;

		public RenameSymbolsForm()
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
			if (bRenameSlaveSymbols)
			{
				string s = languageManager.GetString(Name, "M001");
				Text = string.IsNullOrEmpty(s) ? "Rename RIO Symbols" : s;
			}
			textBoxTemplate.Text = SymbolTemplate;
			// Mono's NumericUpDown takes the first text change after it shows its first 0 for one of its own, so an
			// index typed over that 0 would not reach Value; a real change of the shown text first ends that.
			numericIndex.Value = 1;
			// The up-down box has a minimum of 0, so a negative StartIndex would make the Value
			// setter throw. Clamping shows 0 instead, e.g. -5 becomes 0.
			numericIndex.Value = Math.Max(0, StartIndex);
		}

		private void OnDefault(object sender, EventArgs e)
		{
			textBoxTemplate.Text = DefaultTemplate;
			numericIndex.Value = Math.Max(0, DefaultIndex);
		}

		private void OnOK(object sender, EventArgs e)
		{
			// Braces would break the name formatting.
			if (textBoxTemplate.Text.Trim().Length == 0 || textBoxTemplate.Text.IndexOfAny(new char[] { '{', '}' }) >= 0)
			{
				string s = languageManager.GetString(Name, "M002");
				MessageBox.Show(this, string.IsNullOrEmpty(s) ? "Please enter a symbol name template without braces." : s, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
				textBoxTemplate.Focus();
				return;
			}
			// Only the trimmed text is kept, so "  Sym_#  " becomes "Sym_#". The check above has
			// already refused a blank template.
			SymbolTemplate = textBoxTemplate.Text.Trim();
			StartIndex = (int)numericIndex.Value;
			DialogResult = DialogResult.OK;
		}

		private void InitializeComponent()
		{
			this.label1 = new Label { AutoSize = true, Location = new Point(15, 15), Name = "label1", TabIndex = 0, Text = "Symbol name &template ('#' marks the index digits):" };
			this.textBoxTemplate = new TextBox { Location = new Point(15, 33), Name = "textBoxTemplate", Size = new Size(320, 20), TabIndex = 0 };
			this.label2 = new Label { AutoSize = true, Location = new Point(15, 67), Name = "label2", TabIndex = 1, Text = "&Start index:" };
			this.numericIndex = new NumericUpDown { Location = new Point(110, 65), Maximum = int.MaxValue, Name = "numericIndex", Size = new Size(90, 20), TabIndex = 1 };
			this.buttonDefault = new Button { Location = new Point(15, 105), Name = "buttonDefault", Size = new Size(75, 23), TabIndex = 2, Text = "&Default" };
			this.buttonOK = new Button { Location = new Point(179, 105), Name = "buttonOK", Size = new Size(75, 23), TabIndex = 3, Text = "OK" };
			this.buttonCancel = new Button { DialogResult = DialogResult.Cancel, Location = new Point(260, 105), Name = "buttonCancel", Size = new Size(75, 23), TabIndex = 4, Text = "Cancel" };
			this.buttonDefault.Click += new EventHandler(this.OnDefault);
			this.buttonOK.Click += new EventHandler(this.OnOK);
			this.AcceptButton = this.buttonOK;
			this.CancelButton = this.buttonCancel;
			this.AutoScaleDimensions = new SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.ClientSize = new Size(350, 140);
			this.Controls.AddRange(new Control[] { this.label1, this.textBoxTemplate, this.label2, this.numericIndex, this.buttonDefault, this.buttonOK, this.buttonCancel });
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "RenameSymbolsForm";
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "Rename Manager Symbols";
			this.Load += new EventHandler(this.OnLoad);
		}
	}
}
