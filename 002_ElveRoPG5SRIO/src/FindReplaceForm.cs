/*
 * Modeless dialog that turns its texts and checkboxes into a FindOption flag set and passes them
 * to delegates supplied by the caller for find next, replace and replace all. GetOptions validates
 * the input before every call. A handler that is null makes its button do nothing after that
 * check. bStart is set by option clicks, by showing or hiding the form and by Replace All. It is
 * cleared after each Find Next or Replace that reaches a handler. Window placement is restored in
 * the constructor and saved on every close attempt.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using ElveRo.PG5.LanguageManagement;

namespace ElveRo.PG5.SRIO
{
	/// <summary>
	/// Modeless Find and Replace for the Media Mapping view, built like FindForm2. Every call
	/// carries FindOption.FindAndReplace, and FindOption.Selection when "Selection only" is ticked.
	/// </summary>
	public class FindReplaceForm : Form, ILanguage
	{
		/// <summary>
		/// True until the first search after the form is shown or an option changed.
		/// </summary>
		public bool bStart;
		/// <summary>
		/// Set by the caller before Show: tick "Selection only" when the form appears.
		/// </summary>
		public bool bSelection;
		public FindForm2.DoFindNextDelegate DoFindNextHandler;
		/// <summary>
		/// Same arguments as the find delegate, plus the replacement text.
		/// </summary>
		public delegate bool DoReplaceDelegate(bool bStart, string sText, string sNewText, FindForm2.FindOption findOptions);
		public DoReplaceDelegate DoReplaceNextHandler;
		public DoReplaceDelegate DoReplaceAllHandler;
		/// <summary>
		/// Run only when Selection only is ticked; when null, the selection is not checked.
		/// </summary>
		public Func<bool> IsValidSelection;

		private LanguageManager languageManager;
		private Label label1;
		private TextBox textBox1;
		private Label label2;
		private TextBox textBox2;
		private CheckBox checkBoxMatchWord;
		private CheckBox checkBoxMatchCase;
		private CheckBox checkBoxSelection;
		private GroupBox groupBox1;
		private CheckBox checkBoxAll;
		private CheckBox checkBoxMasterSymbol;
		private CheckBox checkBoxMasterAddress;
		private CheckBox checkBoxMasterComment;
		private CheckBox checkBoxRIOSymbol;
		private CheckBox checkBoxRIOAddress;
		private CheckBox checkBoxRIOComment;
		private Button buttonFindNext;
		private Button buttonReplace;
		private Button buttonReplaceAll;
		private Button buttonClose;

		public FindReplaceForm()
		{
			InitializeComponent();
			SetLanguage();
			LanverexLib.RestoreWindowPlacement(this, Program.sAppName, Name, false);
			// Setting Checked in code does not raise Click, so OnOptionChanged is called directly
			// to lock the column boxes.
			checkBoxAll.Checked = true;
			OnOptionChanged(this, EventArgs.Empty);
		}

		public void SetLanguage()
		{
			if (languageManager == null)
				languageManager = new LanguageManager(this);
			languageManager.SetControlLanguage(this);
		}

		/// <summary>
		/// Wired to Click of All columns and Selection only. Unticking All re-enables the column
		/// boxes but keeps them checked.
		/// </summary>
		private void OnOptionChanged(object sender, EventArgs e)
		{
			// All checks and locks the column boxes.
			foreach (Control c in groupBox1.Controls)
			{
				if (c != checkBoxAll)
				{
					c.Enabled = !checkBoxAll.Checked;
					if (checkBoxAll.Checked)
						((CheckBox)c).Checked = true;
				}
			}
			bStart = true;
		}

		private void OnVisibleChanged(object sender, EventArgs e)
		{
			// Showing the form reapplies bSelection to the checkbox; both showing and hiding reset
			// bStart.
			if (Visible)
				checkBoxSelection.Checked = bSelection;
			bStart = true;
		}

		private void OnFormClosing(object sender, FormClosingEventArgs e)
		{
			// Saved on every close, including closes that are not from the user and go on to
			// dispose the form.
			LanverexLib.SaveWindowPlacement(this, Program.sAppName, Name);
			// A user close only hides the form, which keeps its texts and options.
			if (e.CloseReason == CloseReason.UserClosing)
			{
				Hide();
				e.Cancel = true;
				Program.MainForm.StatusBarMessage(null, false);
				Program.MainForm.Focus();
			}
		}

		/// <summary>
		/// Returns false so that GetOptions can report an error and fail in one statement.
		/// </summary>
		private bool Error(string sID, string sDefault, Control control)
		{
			string s = languageManager.GetString(Name, sID);
			MessageBox.Show(this, string.IsNullOrEmpty(s) ? sDefault : s, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
			control.Focus();
			return false;
		}

		/// <summary>
		/// Checks the input and returns the options in findOptions, or false after an error message.
		/// </summary>
		private bool GetOptions(out FindForm2.FindOption findOptions)
		{
			findOptions = FindForm2.FindOption.FindAndReplace;
			if (checkBoxAll.Checked)
				findOptions |= FindForm2.FindOption.All;
			else
			{
				// The two arrays are parallel: the box at index i adds the flag at index i, so
				// their order must match. Example: ticking only RIO Symbol adds SlaveSymbol.
				CheckBox[] boxes = { checkBoxMasterSymbol, checkBoxMasterAddress, checkBoxMasterComment, checkBoxRIOSymbol, checkBoxRIOAddress, checkBoxRIOComment };
				FindForm2.FindOption[] columns = { FindForm2.FindOption.MasterSymbol, FindForm2.FindOption.MasterAddress, FindForm2.FindOption.MasterComment, FindForm2.FindOption.SlaveSymbol, FindForm2.FindOption.SlaveAddress, FindForm2.FindOption.SlaveComment };
				for (int i = 0; i < boxes.Length; i++)
				{
					if (boxes[i].Checked)
						findOptions |= columns[i];
				}
			}
			if (checkBoxMatchCase.Checked)
				findOptions |= FindForm2.FindOption.MatchCase;
			if (checkBoxMatchWord.Checked)
				findOptions |= FindForm2.FindOption.MatchWord;
			if (checkBoxSelection.Checked)
				findOptions |= FindForm2.FindOption.Selection;

			// The checks run after the flags are built. An empty search text is rejected, but a
			// text of spaces passes and is sent untrimmed.
			if (string.IsNullOrEmpty(textBox1.Text))
				return Error("M001", "Please enter the text to find.", textBox1);
			// If masking with AllOptions leaves zero, no 'Look In' column was chosen.
			if ((findOptions & FindForm2.FindOption.AllOptions) == 0)
				return Error("M002", "Please select a 'Look In' column.", checkBoxMasterSymbol);
			// The selection check runs only when Selection only is ticked and a checker was
			// supplied.
			if (checkBoxSelection.Checked && IsValidSelection != null && !IsValidSelection())
				return Error("M003", "Please select only symbol rows in the Media Mapping view to search in the selection.", checkBoxSelection);
			return true;
		}

		private void OnFindNext(object sender, EventArgs e)
		{
			FindForm2.FindOption findOptions;
			if (GetOptions(out findOptions) && DoFindNextHandler != null)
			{
				// Example: the first Find Next after the form is shown passes true, and the next
				// one passes false.
				DoFindNextHandler(bStart, textBox1.Text, findOptions);
				bStart = false;
			}
		}

		private void OnReplace(object sender, EventArgs e)
		{
			FindForm2.FindOption findOptions;
			if (GetOptions(out findOptions) && DoReplaceNextHandler != null)
			{
				DoReplaceNextHandler(bStart, textBox1.Text, textBox2.Text, findOptions);
				bStart = false;
			}
		}

		private void OnReplaceAll(object sender, EventArgs e)
		{
			FindForm2.FindOption findOptions;
			// Replace All always covers the whole list or selection; the next search starts anew.
			if (GetOptions(out findOptions) && DoReplaceAllHandler != null)
				DoReplaceAllHandler(true, textBox1.Text, textBox2.Text, findOptions);
			// Reset even when validation fails or no handler is set.
			bStart = true;
		}

		private void OnButtonClose(object sender, EventArgs e)
		{
			// Close() reports CloseReason.UserClosing, so OnFormClosing hides the form instead of
			// closing it.
			Close();
		}

		/// <summary>
		/// Only All columns and Selection only are wired to OnOptionChanged, so ticking a single
		/// column box does not reset bStart. No AcceptButton is set.
		/// </summary>
		private void InitializeComponent()
		{
			this.label1 = new Label { AutoSize = true, Location = new Point(13, 10), Name = "label1", TabIndex = 1, Text = "Fi&nd what:" };
			this.textBox1 = new TextBox { Location = new Point(12, 26), Name = "textBox1", Size = new Size(349, 20), TabIndex = 1 };
			this.label2 = new Label { AutoSize = true, Location = new Point(13, 52), Name = "label2", TabIndex = 3, Text = "Re&place with:" };
			this.textBox2 = new TextBox { Location = new Point(12, 68), Name = "textBox2", Size = new Size(349, 20), TabIndex = 3 };
			this.checkBoxMatchWord = new CheckBox { AutoSize = true, Location = new Point(12, 98), Name = "checkBoxMatchWord", TabIndex = 4, Text = "Match whole &word" };
			this.checkBoxMatchCase = new CheckBox { AutoSize = true, Location = new Point(140, 98), Name = "checkBoxMatchCase", TabIndex = 5, Text = "Match &case" };
			this.checkBoxSelection = new CheckBox { AutoSize = true, Location = new Point(250, 98), Name = "checkBoxSelection", TabIndex = 6, Text = "&Selection only" };
			this.groupBox1 = new GroupBox { Location = new Point(12, 125), Name = "groupBox1", Size = new Size(349, 129), TabIndex = 7, TabStop = false, Text = "Look In" };
			this.checkBoxAll = new CheckBox { AutoSize = true, Location = new Point(15, 25), Name = "checkBoxAll", TabIndex = 0, Text = "&All columns" };
			this.checkBoxMasterSymbol = new CheckBox { AutoSize = true, Location = new Point(15, 52), Name = "checkBoxMasterSymbol", TabIndex = 1, Text = "Manager Symbol" };
			this.checkBoxMasterAddress = new CheckBox { AutoSize = true, Location = new Point(15, 76), Name = "checkBoxMasterAddress", TabIndex = 2, Text = "Manager Address" };
			this.checkBoxMasterComment = new CheckBox { AutoSize = true, Location = new Point(15, 100), Name = "checkBoxMasterComment", TabIndex = 3, Text = "Manager Comment" };
			this.checkBoxRIOSymbol = new CheckBox { AutoSize = true, Location = new Point(172, 52), Name = "checkBoxRIOSymbol", TabIndex = 4, Text = "RIO Symbol" };
			this.checkBoxRIOAddress = new CheckBox { AutoSize = true, Location = new Point(172, 76), Name = "checkBoxRIOAddress", TabIndex = 5, Text = "RIO Address" };
			this.checkBoxRIOComment = new CheckBox { AutoSize = true, Location = new Point(172, 100), Name = "checkBoxRIOComment", TabIndex = 6, Text = "RIO Comment" };
			this.buttonFindNext = new Button { Location = new Point(374, 24), Name = "buttonFindNext", Size = new Size(80, 23), TabIndex = 8, Text = "&Find Next" };
			this.buttonReplace = new Button { Location = new Point(374, 53), Name = "buttonReplace", Size = new Size(80, 23), TabIndex = 9, Text = "&Replace" };
			this.buttonReplaceAll = new Button { Location = new Point(374, 82), Name = "buttonReplaceAll", Size = new Size(80, 23), TabIndex = 10, Text = "Replace A&ll" };
			this.buttonClose = new Button { DialogResult = DialogResult.Cancel, Location = new Point(374, 231), Name = "buttonClose", Size = new Size(80, 23), TabIndex = 11, Text = "Close" };
			this.groupBox1.Controls.AddRange(new Control[] { this.checkBoxAll, this.checkBoxMasterSymbol, this.checkBoxMasterAddress, this.checkBoxMasterComment, this.checkBoxRIOSymbol, this.checkBoxRIOAddress, this.checkBoxRIOComment });
			this.checkBoxAll.Click += new EventHandler(this.OnOptionChanged);
			this.checkBoxSelection.Click += new EventHandler(this.OnOptionChanged);
			this.buttonFindNext.Click += new EventHandler(this.OnFindNext);
			this.buttonReplace.Click += new EventHandler(this.OnReplace);
			this.buttonReplaceAll.Click += new EventHandler(this.OnReplaceAll);
			this.buttonClose.Click += new EventHandler(this.OnButtonClose);
			this.CancelButton = this.buttonClose;
			this.AutoScaleDimensions = new SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.ClientSize = new Size(467, 265);
			this.Controls.AddRange(new Control[] { this.label1, this.textBox1, this.label2, this.textBox2, this.checkBoxMatchWord, this.checkBoxMatchCase, this.checkBoxSelection, this.groupBox1, this.buttonFindNext, this.buttonReplace, this.buttonReplaceAll, this.buttonClose });
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FindReplaceForm";
			this.ShowInTaskbar = false;
			this.Text = "Find and Replace in Media Mapping View";
			this.FormClosing += new FormClosingEventHandler(this.OnFormClosing);
			this.VisibleChanged += new EventHandler(this.OnVisibleChanged);
		}
	}
}
