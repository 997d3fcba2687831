/*
 * Collects find and replace settings from the dialog's controls into fields, keeps a history of
 * find and replace texts in a file under the user's local application data directory, and raises
 * FindEvent, ReplaceEvent or ReplaceAllEvent for a subscriber to act on. Callers set the
 * properties first and then call Init, which copies them into the controls, hooks drag and drop,
 * and loads the saved history. Each button handler calls SaveTexts before raising its event, so
 * handlers read current values through the properties. UpdateButtons keeps the buttons' enabled
 * state in step with the texts, the field check boxes and ReadOnly.
 */
using System;
using System.Text;
using System.Windows.Forms;
using System.IO;
using ElveRo.PG5.HelpManagement;

namespace ElveRo.PG5.SymbolManager
{
    public partial class ReplaceForm : Form
    {
        public LanguageManagement.LanguageManager m_languageManager;
        /// <summary>
        /// Bit mask of Fields values; it starts as Name plus Value, so those two boxes are checked
        /// after Init unless Where is set first.
        /// </summary>
        int m_Fields = (int)Fields.Name | (int)Fields.Value;
        string m_sFind;
        string m_sReplace;
        bool m_bMatchCase;
        bool m_bWildcards;
        bool m_bMatchWhole;
        bool m_bReadOnly;
        #region properties
        public int Where { get { return m_Fields; } set { m_Fields = value; } }
        public String FindText { get { return m_sFind; } set { m_sFind = value; } }
        public String ReplaceText { get { return m_sReplace; } set { m_sReplace = value; } }
        public Boolean MatchCase { get { return m_bMatchCase; } set { m_bMatchCase = value; } }
        public Boolean Wildcards { get { return m_bWildcards; } set { m_bWildcards = value; } }
        public Boolean MatchWholeWord { get { return m_bMatchWhole; } set { m_bMatchWhole = value; } }
        /// <summary>
        /// UpdateButtons runs only when the value really changes; read-only disables Replace,
        /// Replace All and the replace box.
        /// </summary>
        public Boolean ReadOnly { get { return m_bReadOnly; } set { if (m_bReadOnly != value) { m_bReadOnly = value; UpdateButtons(); } } }
        #endregion
        #region events
        /// <summary>
        /// The delegates take no arguments, so a subscriber reads FindText, ReplaceText, Where and
        /// the match flags, which SaveTexts has just refreshed.
        /// </summary>
        public event FindDelegate FindEvent;
        public event FindDelegate ReplaceEvent;
        public event FindDelegate ReplaceAllEvent;
        #endregion
        private HelpManager helpMan = new HelpManager();

		public ReplaceForm()
		{
			// SetLanguage runs after InitializeComponent, because it works on controls that must
			// already exist.
			InitializeComponent();
            SetLanguage();
		}

        public void SetLanguage()
        {
            // load LanguageManager
            if (m_languageManager == null)
            {
                // Created only when none has been assigned yet, so later SetLanguage calls reuse
                // the same manager.
                m_languageManager = new LanguageManagement.LanguageManager(this);
            }
            m_languageManager.SetControlLanguage(this);
        }

        #region METHODS
        public bool IsSelected(Fields p_value)
        {
            // Every bit of p_value must be set: with Name and Value selected, asking for Name
            // alone gives true, while asking for Name plus Comment gives false.
            return ((m_Fields & (int)p_value) == (int)p_value);
        }
        /// <summary>
        /// Copies the stored settings into the controls and loads the history. Each call attaches
        /// the drag handlers again and appends the history items again.
        /// </summary>
        public void Init()
		{
			cbName.Checked			= IsSelected(Fields.Name);
			cbValue.Checked			= IsSelected(Fields.Value);
			cbComment.Checked		= IsSelected(Fields.Comment);
			cbTags.Checked			= IsSelected(Fields.Tags);
			cbFind.Text				= m_sFind;
			cbReplace.Text			= m_sReplace;
            cbFind.AllowDrop        = true;
            cbReplace.AllowDrop     = true;
            cbFind.DragOver += new DragEventHandler(cbFind_DragOver);
            cbReplace.DragOver += new DragEventHandler(cbFind_DragOver);
            cbFind.DragDrop += new DragEventHandler(cbFind_DragDrop);
            cbReplace.DragDrop += new DragEventHandler(cbFind_DragDrop); 
			UpdateButtons();
			InitList();
		}

        /// <summary>
        /// Shared by both combo boxes through sender; the trimmed dropped text replaces the box's
        /// whole contents rather than being inserted.
        /// </summary>
        void cbFind_DragDrop(object sender, DragEventArgs e)
        {
             if (e.Data.GetDataPresent(DataFormats.Text))
             {
                 string s = e.Data.GetData(DataFormats.Text).ToString().Trim();
                 // save dragged text to combobox
                 (sender as ComboBox).Text = s;
             }
         }

        void cbFind_DragOver(object sender, DragEventArgs e)
        {
            // Only text can be dropped; any other data shows the no-drop cursor.
            if (e.Data.GetDataPresent(DataFormats.Text))
                 e.Effect = DragDropEffects.Copy;
             else
                 e.Effect = DragDropEffects.None;
        }

        /// <summary>
        /// Checks the replace text only when Name or Tags is searched. Letters, digits, '_', '#',
        /// '.' and '$' are allowed, and pattern characters only when cbWildcard is checked, which
        /// is hidden by default. "Motor.Start" passes; "Motor Start" fails on the space. Empty text
        /// passes.
        /// </summary>
        bool ValidateTexts()
        {
            if (cbName.Checked || cbTags.Checked)
            {
                for (int i = 0; i < cbReplace.Text.Length; i++)
                {
                    Char c = cbReplace.Text[i];
                    if (c != '_' && !Char.IsLetterOrDigit(c) && c != '#' && c != '.' && c != '$' && !(cbWildcard.Checked && (c == '*' || c == '?' || c == '[' || c == ']' || c == '\\' || c == '(' || c == ')' || c == '+' || c == '-')))
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        void SaveTexts()
		{
			m_sFind		= cbFind.Text;
            // New texts join the drop-down history; empty text is added as an item too.
            if (!cbFind.Items.Contains(cbFind.Text))
            {
                cbFind.Items.Add(cbFind.Text);
            }
			m_sReplace	= cbReplace.Text;
            if (!cbReplace.Items.Contains(cbReplace.Text))
            {
                cbReplace.Items.Add(cbReplace.Text);
            }
            // The mask is rebuilt from zero so that unchecked fields drop out.
            m_Fields = 0;
			if (cbName.Checked)
			    m_Fields +=	(int)Fields.Name;
			if (cbValue.Checked)
			    m_Fields +=	(int)Fields.Value;
			if (cbComment.Checked)
			    m_Fields +=	(int)Fields.Comment;
			if (cbTags.Checked)
			    m_Fields +=	(int)Fields.Tags;
			m_bMatchCase		= cbCase.Checked;
			m_bMatchWhole	    = cbWhole.Checked;
			m_bWildcards		= cbWildcard.Checked;
			// File layout is a [FIND] line, one find item per line, a [REPLACE] line, then one
			// replace item per line; InitList parses this layout.
			StringBuilder sb = new StringBuilder();
            sb.AppendLine("[FIND]");
			for (int i = 0; i < cbFind.Items.Count; i++)
			{
                sb.AppendLine(cbFind.Items[i].ToString());
			}
            sb.AppendLine("[REPLACE]");
			for (int i = 0; i < cbReplace.Items.Count; i++)
			{
                sb.AppendLine(cbReplace.Items[i].ToString());
            }
            string fileName = Path.Combine(LanverexLib.GetUserLocalAppDataDir(), "SRM52.saiafrl");
            // The false argument overwrites the file, so the whole history is rewritten on every
            // save.
            using (TextWriter writer = new StreamWriter(fileName, false, Encoding.Default, sb.ToString().Length))
            {
                writer.WriteLine(sb.ToString());
                writer.Flush();
            }
		}

		void InitList()
		{
			// Parser state: 0 before any header, 1 inside [FIND], 2 inside [REPLACE]. Headers
			// match without regard to case, and lines before the first header are ignored. If
			// there is no file, both lists stay empty.
			int		i = 0;
			string fileName = Path.Combine(LanverexLib.GetUserLocalAppDataDir(), "SRM52.saiafrl");
			if (File.Exists(fileName))
			{
	            using (TextReader reader = new StreamReader(fileName, Encoding.Default, true, 8192))
	            {
                    string s = null;
                    while ((s = reader.ReadLine()) != null)
                    {
                        if (string.Compare(s, "[FIND]", true) == 0)
                            i = 1;
                        else if (string.Compare(s, "[REPLACE]", true) == 0)
                            i = 2;
                        else if (i == 1)
                            cbFind.Items.Add(s);
                        else if (i == 2)
                            cbReplace.Items.Add(s);
                    }
                }
            }
		}

        private void btFind_Click(object sender, EventArgs e)
        {
            SaveTexts();
            // Whitespace-only find text counts as empty: the form beeps and refocuses the find box
            // without raising the event, although SaveTexts has already recorded that text.
            if (m_sFind.Trim().Length > 0)
            {
                if (FindEvent != null)
                    FindEvent();
            }
            else
            {
                System.Media.SystemSounds.Hand.Play();
                cbFind.Focus();
            }
        }

        private void btReplace_Click(object sender, EventArgs e)
        {
            // Validation comes before SaveTexts, so rejected replace text is neither stored in the
            // fields nor written to the history file.
            if (!ValidateTexts())
            {
                MessageBox.Show(m_languageManager.GetMessage("@invreplace"), "Symbol Editor", MessageBoxButtons.OK, MessageBoxIcon.Error); 
                return;
            }
            SaveTexts();
            if (m_sFind.Trim().Length > 0)
            {
                if (ReplaceEvent != null)
                    ReplaceEvent();
            }
            else
            {
                System.Media.SystemSounds.Hand.Play();
                cbFind.Focus();
            }
        }

        private void btReplaceAll_Click(object sender, EventArgs e)
        {
            if (!ValidateTexts())
            {
                MessageBox.Show(m_languageManager.GetMessage("@invreplace"), "Symbol Editor", MessageBoxButtons.OK, MessageBoxIcon.Error); 
                return;
            }
            SaveTexts();
            if (m_sFind.Trim().Length > 0)
            {
                if (ReplaceAllEvent != null)
                    ReplaceAllEvent();
            }
            else
            {
                System.Media.SystemSounds.Hand.Play();
                cbFind.Focus();
            }
        }

        private void btCancel_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void cbFind_TextChanged(object sender, EventArgs e)
        {
            UpdateButtons();
        }

        void UpdateButtons()
        {
            // Find needs non-empty find text and at least one field to search. Replace and Replace
            // All also need a writable target and no '*' in either text; for example, find "Out*"
            // enables Find but disables both replace buttons.
            btFind.Enabled = (cbFind.Text.Length > 0)
                && (
                    cbName.Checked ||
                    cbTags.Checked ||
                    cbComment.Checked ||
                    cbValue.Checked
                    );
            btReplace.Enabled = (cbFind.Text.Length > 0)
                && (!m_bReadOnly)
                && (
                    cbName.Checked ||
                    cbTags.Checked ||
                    cbComment.Checked ||
                    cbValue.Checked
                    )
                && (!cbFind.Text.Contains("*") && !cbReplace.Text.Contains("*")); // No wildcards replacing
            btReplaceAll.Enabled = (cbFind.Text.Length > 0)
                && (!m_bReadOnly)
                && (
                    cbName.Checked ||
                    cbTags.Checked ||
                    cbComment.Checked ||
                    cbValue.Checked
                    )
                && (!cbFind.Text.Contains("*") && !cbReplace.Text.Contains("*")); // No wildcards replacing
            cbReplace.Enabled = !m_bReadOnly;
        }

        #region Clipboard stuff
        public bool IsFocused()
        {
            // True when the form or either combo box has focus, so the clipboard helpers below
            // have a target.
            return this.Focused || cbFind.Focused || cbReplace.Focused;
        }
        public void Copy()
        {
            if (cbFind.Focused)
            {
                Clipboard.SetText(cbFind.SelectedText);
            }
            else if (cbReplace.Focused)
            {
                Clipboard.SetText(cbReplace.SelectedText);
            }
        }
        /// <summary>
        /// Text found through ContainsText replaces the whole contents of the focused box. In the
        /// DataFormats.Text branch the find box is still replaced, but the replace box gets the
        /// text inserted at its selection.
        /// </summary>
        public void Paste()
        {
            if (Clipboard.ContainsText())
            {
                if (cbFind.Focused)
                {
                    cbFind.Text = Clipboard.GetText().Trim();
                }
                else if (cbReplace.Focused)
                {
                    cbReplace.Text = Clipboard.GetText().Trim();
                }
            }
            else if (Clipboard.ContainsData(DataFormats.Text))
            {
                if (cbFind.Focused)
                {
                            cbFind.Text = Clipboard.GetData(DataFormats.Text).ToString().Trim();
                }
                else if (cbReplace.Focused)
                {
                            cbReplace.SelectedText = Clipboard.GetData(DataFormats.Text).ToString().Trim();
                }
            }
        }
        /// <summary>
        /// Removes only the selected text of the focused box; nothing happens when neither box has
        /// focus.
        /// </summary>
        public void Delete()
        {
            if (cbFind.Focused)
            {
                cbFind.SelectedText = string.Empty;
            }
            else if (cbReplace.Focused)
            {
                cbReplace.SelectedText = string.Empty;
            }
        }
        public bool CanPaste()
        {
            // Requires a focused combo box and text on the clipboard in either of the two forms
            // that Paste handles.
            return ((cbFind.Focused || cbReplace.Focused) && (Clipboard.ContainsText() || Clipboard.ContainsData(DataFormats.Text)));
        }
        public bool CanCopy()
        {
            // Copying is possible only when the focused box has a non-empty selection.
            if (cbFind.Focused)
            {
                return cbFind.SelectedText.Length > 0;
            }
            else if (cbReplace.Focused)
            {
                return cbReplace.SelectedText.Length > 0;
            }
            return false;
        }
        #endregion
        #endregion
        #region Item click events
        private void btHelp_Click(object sender, EventArgs e)
        {
            ShowHelp();
        }
        private void ReplaceForm_HelpRequested(object sender, HelpEventArgs hlpevent)
        {
            ShowHelp();
        }
        void ShowHelp()
        {

            // The help file path is read from settings on every call, so a changed setting takes
            // effect the next time help is shown.
            helpMan.HelpFiles = global::ElveRo.PG5.SymbolManager.Properties.Settings.Default.HelpFile;
            helpMan.ShowTopic(this, "Find_and_Replace");
        }
        private void btOpt_Click(object sender, EventArgs e)
        {

        }

        private void btSelectAll_Click(object sender, EventArgs e)
        {
            // Each change of Checked raises CheckStateChanged, which calls UpdateButtons; boxes
            // that already hold the target value raise nothing.
            cbName.Checked = cbValue.Checked = cbTags.Checked = cbComment.Checked = true;
        }
        private void btClearAll_Click(object sender, EventArgs e)
        {
            cbName.Checked = cbValue.Checked = cbTags.Checked = cbComment.Checked = false;
        }
        private void cbReplace_TextChanged(object sender, EventArgs e)
        {
            UpdateButtons();
        }
        private void FindCheckStateChanged(object sender, EventArgs e)
        {
            UpdateButtons();
        }
        #endregion
        #region Event from parent form when downselection is done there
        /// <summary>
        /// Pushes FindText and ReplaceText back into the boxes after a caller changes them. Setting
        /// Text fires TextChanged only when the text differs, so the explicit UpdateButtons call
        /// also covers unchanged texts, for example after ReadOnly or field changes.
        /// </summary>
        internal void UpdateTexts()
        {
            cbFind.Text = m_sFind;
            cbReplace.Text = m_sReplace;
            UpdateButtons();
        }
        #endregion
    }
}
