/*
 * A modeless find dialog that gathers a search text, the "Look In" columns and match options,
 * packs them into FindOption flags and passes them to DoFindNextHandler. SetOptions copies
 * findOptions onto the check boxes and GetOptions reads them back. The "All columns" box overrides
 * the six column boxes and disables them. bStart marks the first Find Next of a search and is
 * cleared once the handler has been called. When the user closes the dialog it is hidden rather
 * than destroyed, and its window placement is restored on construction and saved on closing.
 */
#region FindForm2

using System;
using System.ComponentModel;
using System.Windows.Forms;
using ElveRo.PG5.LanguageManagement;
using System.Drawing;

namespace ElveRo.PG5.SRIO
{
    /// <summary>
    /// Summary description for FindForm.
    /// </summary>
    public class FindForm2 : Form, ILanguage
    {
        #region Variables

        /// <summary>
        /// Set to true in OnVisibleChanged, set to false in OnFindNext ...
        /// </summary>
        public bool bStart;
        /// <summary>
        /// The text to find.
        /// </summary>
        public string sTextToFind;

        /// <summary>
        /// The column bits and AllOptions (0x007f) together cover All through SlaveComment, since
        /// 1+2+4+8+0x10+0x20+0x40 = 0x7f. MatchWord and MatchCase lie outside that mask, so a value
        /// such as 0x0180 selects no column.
        /// </summary>
        [Flags]
        public enum FindOption
        {
            All             = 0x0001,
            MasterSymbol    = 0x0002,
            MasterAddress   = 0x0004,
            MasterComment   = 0x0008,
            SlaveSymbol     = 0x0010,
            SlaveAddress    = 0x0020,
            SlaveComment    = 0x0040,
            AllOptions      = 0x007f,
			MatchWord       = 0x0080,
			MatchCase       = 0x0100,
			Selection       = 0x0200,
            FindAndReplace  = 0x0400
        }

        /// <summary>
        /// The last selected find options.
        /// </summary>
        private FindOption findOptions = 0;
        /// <summary>
        /// The delegate to set if this dialog is used in modless state.
        /// </summary>
        public DoFindNextDelegate DoFindNextHandler;
        /// <summary>
        /// The handler gets the start flag, the raw text box contents and the combined flags.
        /// OnFindNext does not read its bool result.
        /// </summary>
        public delegate bool DoFindNextDelegate(bool bStart, string sText, FindOption findOptions);

        /// <summary>
        /// Created lazily in SetLanguage. OnFindNext looks up its messages here, keyed by the form
        /// Name.
        /// </summary>
        private LanguageManager languageManager;

        private IContainer components = null;
        private CheckBox checkBoxMatchCase;
        private CheckBox checkBoxMatchWord;
        private GroupBox groupBox1;
        private CheckBox checkBoxAll;
        private TextBox textBox1;
        private Label label1;
        private Button buttonClose;
        private Button buttonFindNext;
        private Button buttonHelp;
        private CheckBox checkBoxMasterComment;
        private CheckBox checkBoxMasterAddress;
        private CheckBox checkBoxMasterSymbol;
        /// <summary>
        /// The three RIO boxes map to the Slave* flags, and the three Manager boxes map to the
        /// Master* flags.
        /// </summary>
        private CheckBox checkBoxRIOComment;
        private CheckBox checkBoxRIOAddress;
        private CheckBox checkBoxRIOSymbol;
        #endregion

        #region FindForm2.Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        public FindForm2()
		{
			//
			// Required for Windows Form Designer support.
			//
			InitializeComponent();

            // Runs before anything else that needs the manager, so languageManager is non-null by
            // the time OnFindNext calls GetString.
            SetLanguage();

			// restore the window placement
            LanverexLib.RestoreWindowPlacement(this, Program.sAppName, Name, false);

            // A zero value here falls back to searching all columns.
            if (findOptions==0)
                findOptions = FindOption.All;
            if (!string.IsNullOrEmpty(sTextToFind))
                textBox1.Text = sTextToFind;
            SetOptions();

            // The first Find Next after construction is reported to the handler as a new search.
            bStart = true;
		}

        #endregion

        #region Language

        /// <summary>
        /// Creates the manager only once and reuses it, so calling this again only re-applies the
        /// translated texts to the controls.
        /// </summary>
        public void SetLanguage()
        {
            if (languageManager == null)
                languageManager = new LanguageManager(this);
            languageManager.SetControlLanguage(this);
        }

        #endregion

        #region SetOptions

        /// <summary>
        /// Checks the checkboxes corresponding to findOptions.
        /// </summary>
        private void SetOptions()
        {
            // While All is set, each column box is shown checked and disabled. Otherwise each box
            // follows its own bit and is enabled. For example, 0x0142
            // (MasterSymbol|SlaveComment|MatchCase) checks Manager Symbol, RIO Comment and Match
            // case, and leaves the rest unchecked and enabled.
            bool bAll = (findOptions & FindOption.All) != 0;
            checkBoxAll.Checked = bAll;
            // disable all other check boxes when 'All' is checked
            bool bEnabled = !bAll;
            
            checkBoxMasterSymbol.Checked = bAll || (findOptions & FindOption.MasterSymbol) != 0;
            checkBoxMasterSymbol.Enabled = bEnabled;
            checkBoxMasterAddress.Checked = bAll || (findOptions & FindOption.MasterAddress) != 0;
            checkBoxMasterAddress.Enabled = bEnabled;
            checkBoxMasterComment.Checked = bAll || (findOptions & FindOption.MasterComment) != 0;
            checkBoxMasterComment.Enabled = bEnabled;

            checkBoxRIOSymbol.Checked = bAll || (findOptions & FindOption.SlaveSymbol) != 0;
            checkBoxRIOSymbol.Enabled = bEnabled;
            checkBoxRIOAddress.Checked = bAll || (findOptions & FindOption.SlaveAddress) != 0;
            checkBoxRIOAddress.Enabled = bEnabled;
            checkBoxRIOComment.Checked = bAll || (findOptions & FindOption.SlaveComment) != 0;
            checkBoxRIOComment.Enabled = bEnabled;

            // Match options are set independently of All.
            checkBoxMatchWord.Checked = (findOptions & FindOption.MatchWord) != 0;
            checkBoxMatchCase.Checked = (findOptions & FindOption.MatchCase) != 0;
        }

        private void GetOptions()
        {
            // Rebuilds the flags from zero, so bits not backed by a check box are dropped.
            findOptions = 0;
            if (checkBoxAll.Checked)
            {
                // All replaces the six column bits. Checking All together with Match whole word
                // gives 0x0001|0x0080 = 0x0081.
                findOptions = FindOption.All;    // ignore other options
            }
            else
            {
                if (checkBoxMasterSymbol.Checked)
                    findOptions |= FindOption.MasterSymbol;
                if (checkBoxMasterAddress.Checked)
                    findOptions |= FindOption.MasterAddress;
                if (checkBoxMasterComment.Checked)
                    findOptions |= FindOption.MasterComment;
                if (checkBoxRIOSymbol.Checked)
                    findOptions |= FindOption.SlaveSymbol;
                if (checkBoxRIOAddress.Checked)
                    findOptions |= FindOption.SlaveAddress;
                if (checkBoxRIOComment.Checked)
                    findOptions |= FindOption.SlaveComment;
            }
            // Match options are read in both branches.
            if (checkBoxMatchCase.Checked)
                findOptions |= FindOption.MatchCase;
            if (checkBoxMatchWord.Checked)
                findOptions |= FindOption.MatchWord;
        }

        #endregion

        #region OnFormClosing

        /// <summary>
        /// The find form was closed.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnFormClosing(object sender, FormClosingEventArgs e)
        {
            // save window placement
            LanverexLib.SaveWindowPlacement(this, Program.sAppName, Name);

            // Only a close started by the user is cancelled and turned into hiding, which keeps
            // the instance and its options for the next showing. Any other close reason lets the
            // form close. The placement above is saved in both cases.
            if (e.CloseReason == CloseReason.UserClosing)
            {
                this.Hide();
                e.Cancel = true;
                Program.MainForm.StatusBarMessage(null, false);
                Program.MainForm.Focus();
            }
        }

        #endregion

        #region OnHelp

        /// <summary>
        /// The help button was pressed.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnHelp(object sender, EventArgs e)
        {
            Program.MainForm.ShowHelp(Name);
        }

        #endregion

        #region OnAllColumnsClicked

        /// <summary>
        /// Reading and then rewriting the options refreshes the enabled state. When All is turned
        /// off, the six boxes were all checked by SetOptions, so they read back as 0x007e and stay
        /// checked but become editable.
        /// </summary>
        private void OnAllColumnsClicked(object sender, EventArgs e)
        {
            GetOptions();   // determine what the options are
            SetOptions();   // as by setting the options the necessary checkboxes are enabled/disabled
        }

        #endregion

        #region Error

        /// <summary>
        /// Shows a modal error box owned by this dialog and captioned with its title.
        /// </summary>
        private void Error(string sMsg)
        {
            MessageBox.Show(this, sMsg, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        #endregion

        #region OnFindNext

        private void OnFindNext(object sender, EventArgs e)
        {
            bool bBreak = false;

            // An empty text stops the search. The message comes from the language manager under
            // key M001, with English text as the fallback.
            if (string.IsNullOrEmpty(textBox1.Text))
            {
                string sMsg = languageManager.GetString(Name, "M001");
                if (string.IsNullOrEmpty(sMsg))
                    sMsg = "Please enter the text to find.";
                Error(sMsg);
                textBox1.Focus();
                bBreak = true;
            }
            else
            {
                GetOptions();
                // At least one column bit is needed, and All counts as one. Match options alone
                // fail this check and show message M002.
                if ((findOptions & FindOption.AllOptions) == 0)
                {
                    string sMsg = languageManager.GetString(Name, "M002");
                    if (string.IsNullOrEmpty(sMsg))
                        sMsg = "Please select a 'Look In' column.";
                    Error(sMsg);
                    checkBoxMasterSymbol.Focus();
                    bBreak = true;
                }
            }

            if (bBreak)
                return;

            // If no handler is set, nothing happens and bStart stays true.
            if (DoFindNextHandler!=null)
            {
                DoFindNextHandler(bStart, textBox1.Text, findOptions);
                // Later presses continue the same search until bStart is set again.
                bStart = false;
            }
        }

        #endregion

        #region OnButtonClose

        /// <summary>
        /// Close goes through OnFormClosing, which hides the dialog. The button is also the
        /// CancelButton, so Escape takes this path too.
        /// </summary>
        private void OnButtonClose(object sender, EventArgs e)
        {
            Close();
        }

        #endregion

        #region OnVisibleChanged

        private void OnVisibleChanged(object sender, EventArgs e)
        {
            // Resets bStart so the next Find Next is reported as a new search.
            bStart = true;
        }

        #endregion

        #region OnHelpRequested

        /// <summary>
        /// F1 reaches the same help topic as the Help button. Setting Handled stops the request
        /// from being passed on further.
        /// </summary>
        private void OnHelpRequested(object sender, HelpEventArgs hlpevent)
        {
            OnHelp(sender, EventArgs.Empty);
            hlpevent.Handled = true;
        }

        #endregion

        #region Dispose

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            // Disposes the designer container only on an explicit dispose, then lets the base form
            // release its own resources.
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        #endregion

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(FindForm2));
            this.checkBoxMatchCase = new CheckBox();
            this.checkBoxMatchWord = new CheckBox();
            this.groupBox1 = new GroupBox();
            this.checkBoxMasterComment = new CheckBox();
            this.checkBoxMasterAddress = new CheckBox();
            this.checkBoxMasterSymbol = new CheckBox();
            this.checkBoxRIOComment = new CheckBox();
            this.checkBoxRIOAddress = new CheckBox();
            this.checkBoxRIOSymbol = new CheckBox();
            this.checkBoxAll = new CheckBox();
            this.textBox1 = new TextBox();
            this.label1 = new Label();
            this.buttonClose = new Button();
            this.buttonFindNext = new Button();
            this.buttonHelp = new Button();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // checkBoxMatchCase
            // 
            this.checkBoxMatchCase.AutoSize = true;
            this.checkBoxMatchCase.Location = new Point(183, 62);
            this.checkBoxMatchCase.Name = "checkBoxMatchCase";
            this.checkBoxMatchCase.Size = new Size(82, 17);
            this.checkBoxMatchCase.TabIndex = 4;
            this.checkBoxMatchCase.Text = "Match &case";
            this.checkBoxMatchCase.UseVisualStyleBackColor = true;
            // 
            // checkBoxMatchWord
            // 
            this.checkBoxMatchWord.AutoSize = true;
            this.checkBoxMatchWord.Location = new Point(27, 62);
            this.checkBoxMatchWord.Name = "checkBoxMatchWord";
            this.checkBoxMatchWord.Size = new Size(113, 17);
            this.checkBoxMatchWord.TabIndex = 3;
            this.checkBoxMatchWord.Text = "Match whole &word";
            this.checkBoxMatchWord.UseVisualStyleBackColor = true;
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.checkBoxMasterComment);
            this.groupBox1.Controls.Add(this.checkBoxMasterAddress);
            this.groupBox1.Controls.Add(this.checkBoxMasterSymbol);
            this.groupBox1.Controls.Add(this.checkBoxRIOComment);
            this.groupBox1.Controls.Add(this.checkBoxRIOAddress);
            this.groupBox1.Controls.Add(this.checkBoxRIOSymbol);
            this.groupBox1.Controls.Add(this.checkBoxAll);
            this.groupBox1.Location = new Point(12, 89);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new Size(347, 129);
            this.groupBox1.TabIndex = 5;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Look In";
            // 
            // checkBoxMasterComment
            // 
            this.checkBoxMasterComment.AutoSize = true;
            this.checkBoxMasterComment.Location = new Point(15, 100);
            this.checkBoxMasterComment.Name = "checkBoxMasterComment";
            this.checkBoxMasterComment.Size = new Size(115, 17);
            this.checkBoxMasterComment.TabIndex = 3;
            this.checkBoxMasterComment.Text = "Manager Comment";
            this.checkBoxMasterComment.UseVisualStyleBackColor = true;
            // 
            // checkBoxMasterAddress
            // 
            this.checkBoxMasterAddress.AutoSize = true;
            this.checkBoxMasterAddress.Location = new Point(15, 76);
            this.checkBoxMasterAddress.Name = "checkBoxMasterAddress";
            this.checkBoxMasterAddress.Size = new Size(109, 17);
            this.checkBoxMasterAddress.TabIndex = 2;
            this.checkBoxMasterAddress.Text = "Manager Address";
            this.checkBoxMasterAddress.UseVisualStyleBackColor = true;
            // 
            // checkBoxMasterSymbol
            // 
            this.checkBoxMasterSymbol.AutoSize = true;
            this.checkBoxMasterSymbol.Location = new Point(15, 52);
            this.checkBoxMasterSymbol.Name = "checkBoxMasterSymbol";
            this.checkBoxMasterSymbol.Size = new Size(105, 17);
            this.checkBoxMasterSymbol.TabIndex = 1;
            this.checkBoxMasterSymbol.Text = "Manager Symbol";
            this.checkBoxMasterSymbol.UseVisualStyleBackColor = true;
            // 
            // checkBoxRIOComment
            // 
            this.checkBoxRIOComment.AutoSize = true;
            this.checkBoxRIOComment.Location = new Point(172, 99);
            this.checkBoxRIOComment.Name = "checkBoxRIOComment";
            this.checkBoxRIOComment.RightToLeft = RightToLeft.No;
            this.checkBoxRIOComment.Size = new Size(92, 17);
            this.checkBoxRIOComment.TabIndex = 6;
            this.checkBoxRIOComment.Text = "RIO Comment";
            this.checkBoxRIOComment.UseVisualStyleBackColor = true;
            // 
            // checkBoxRIOAddress
            // 
            this.checkBoxRIOAddress.AutoSize = true;
            this.checkBoxRIOAddress.Location = new Point(172, 76);
            this.checkBoxRIOAddress.Name = "checkBoxRIOAddress";
            this.checkBoxRIOAddress.Size = new Size(86, 17);
            this.checkBoxRIOAddress.TabIndex = 5;
            this.checkBoxRIOAddress.Text = "RIO Address";
            this.checkBoxRIOAddress.UseVisualStyleBackColor = true;
            // 
            // checkBoxRIOSymbol
            // 
            this.checkBoxRIOSymbol.AutoSize = true;
            this.checkBoxRIOSymbol.Location = new Point(172, 53);
            this.checkBoxRIOSymbol.Name = "checkBoxRIOSymbol";
            this.checkBoxRIOSymbol.Size = new Size(82, 17);
            this.checkBoxRIOSymbol.TabIndex = 4;
            this.checkBoxRIOSymbol.Text = "RIO Symbol";
            this.checkBoxRIOSymbol.UseVisualStyleBackColor = true;
            // 
            // checkBoxAll
            // 
            this.checkBoxAll.AutoSize = true;
            this.checkBoxAll.Location = new Point(15, 25);
            this.checkBoxAll.Name = "checkBoxAll";
            this.checkBoxAll.Size = new Size(79, 17);
            this.checkBoxAll.TabIndex = 0;
            this.checkBoxAll.Text = "&All columns";
            this.checkBoxAll.UseVisualStyleBackColor = true;
            this.checkBoxAll.Click += new EventHandler(this.OnAllColumnsClicked);
            // 
            // textBox1
            // 
            this.textBox1.Location = new Point(12, 28);
            this.textBox1.Name = "textBox1";
            this.textBox1.Size = new Size(349, 20);
            this.textBox1.TabIndex = 1;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new Point(13, 10);
            this.label1.Name = "label1";
            this.label1.Size = new Size(63, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "&Text to find:";
            // 
            // buttonClose
            // 
            this.buttonClose.DialogResult = DialogResult.Cancel;
            this.buttonClose.Location = new Point(374, 195);
            this.buttonClose.Name = "buttonClose";
            this.buttonClose.Size = new Size(75, 23);
            this.buttonClose.TabIndex = 7;
            this.buttonClose.Text = "Close";
            this.buttonClose.UseVisualStyleBackColor = true;
            this.buttonClose.Click += new EventHandler(this.OnButtonClose);
            // 
            // buttonFindNext
            // 
            this.buttonFindNext.Location = new Point(374, 26);
            this.buttonFindNext.Name = "buttonFindNext";
            this.buttonFindNext.Size = new Size(75, 23);
            this.buttonFindNext.TabIndex = 2;
            this.buttonFindNext.Text = "Find &Next";
            this.buttonFindNext.UseVisualStyleBackColor = true;
            this.buttonFindNext.Click += new EventHandler(this.OnFindNext);
            // 
            // buttonHelp
            // 
            this.buttonHelp.Location = new Point(374, 159);
            this.buttonHelp.Name = "buttonHelp";
            this.buttonHelp.Size = new Size(75, 23);
            this.buttonHelp.TabIndex = 6;
            this.buttonHelp.Text = "Help";
            this.buttonHelp.UseVisualStyleBackColor = true;
            this.buttonHelp.Click += new EventHandler(this.OnHelp);
            // 
            // FindForm2
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.buttonClose;
            this.ClientSize = new Size(462, 228);
            this.Controls.Add(this.checkBoxMatchCase);
            this.Controls.Add(this.checkBoxMatchWord);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.textBox1);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.buttonClose);
            this.Controls.Add(this.buttonFindNext);
            this.Controls.Add(this.buttonHelp);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.Icon = (Icon)resources.GetObject("$this.Icon");
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FindForm2";
            this.ShowInTaskbar = false;
            this.Text = "Find in Media Mapping View";
            this.FormClosing += new FormClosingEventHandler(this.OnFormClosing);
            this.HelpRequested += new HelpEventHandler(this.OnHelpRequested);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
#endregion
