/*
 * Lets the user choose how symbols are imported. ImportOptions carries the choices. FrmImport
 * copies them into its check boxes on load and writes them back only when OK is pressed with
 * updating or adding enabled. A master box for updating existing symbols and five field boxes
 * (type, comment, address/value, tags, content) are kept in step by two handlers that suppress
 * each other's events. The constructor does not call SetLanguage, so localized texts appear only
 * if the owner calls it.
 */
namespace ElveRo.PG5.SymbolManager
{
    using System;
    using System.Drawing;
    using System.Media;
    using System.Windows.Forms;

    using ElveRo.PG5.HelpManagement;

    /// <summary>
    /// All flags start true, so a form that never gets SetOptions opens with every box checked.
    /// </summary>
    public class ImportOptions
    {
        public bool UpdateName = true;
        public bool UpdateType = true;
        public bool UpdateAddress = true;
        public bool UpdateComment = true;
        public bool UpdateTag = true;
        public bool UpdateScope = true;
        public bool UpdateContent = true;
        public bool AddNew = true;
        public bool CheckCollision = true;
    }

    //#490484
    //#500017
    public class FrmImport : Form
	{
        public LanguageManagement.LanguageManager languageManager;
        private ImportOptions m_options = new ImportOptions();
		private HelpManager helpMan = new HelpManager();

		public FrmImport()
		{
			InitializeComponent();

            this.Load += new EventHandler(FrmImport_Load);
            this.FormClosing += new FormClosingEventHandler(FrmImport_FormClosing);

            helpMan.HelpFiles = Properties.Settings.Default.HelpFile;
        }

        public void SetLanguage()
        {
            if (languageManager == null) //#500022
            {
                languageManager = new ElveRo.PG5.LanguageManagement.LanguageManager(this);
            }
            languageManager.SetControlLanguage(this);   // recursive delegate const.
        }
        void FrmImport_FormClosing(object sender, FormClosingEventArgs e)
        {
            LanverexLib.SaveWindowPlacement(this, "SymbolEditor", "ImportOptions");
        }
        /// <summary>
        /// Setting the type, comment, value, tags and content boxes fires cbType_CheckedChanged, so
        /// cbUpdateSymbols ends up checked exactly when one of them is. For example, all false
        /// except Tags leaves it checked.
        /// </summary>
        void FrmImport_Load(object sender, EventArgs e)
        {
            cbType.Checked = m_options.UpdateType;
            cbComment.Checked = m_options.UpdateComment;
            cbValue.Checked = m_options.UpdateAddress;
            cbTags.Checked = m_options.UpdateTag;
            cbScope.Checked = m_options.UpdateScope;
            cbAddNew.Checked = m_options.AddNew;
            cbContent.Checked = m_options.UpdateContent;
            cbCheckCollision.Checked = m_options.CheckCollision;
            cbCheckCollision.Enabled = m_options.AddNew;

            LanverexLib.RestoreWindowPlacement(this, "SymbolEditor", "ImportOptions", false);
        }

		/// <summary>
		/// Stores the caller's object rather than a copy, so OK writes the choices straight into
		/// it. Call this before the form loads, because Load fills the boxes from it.
		/// </summary>
		public void SetOptions(ImportOptions opt)
		{
			m_options = opt;
		}

		public void GetOptions(ref ImportOptions opt)
		{
			opt = m_options;
		}

        /// <summary>
        /// True only while cbUpdateSymbols_CheckedChanged pushes its state to the field boxes,
        /// during which the field handler returns early.
        /// </summary>
        bool bUpdateCheck = false; 
        
        private void btOK_Click(object sender, EventArgs e)
        {
            // If neither box is checked, a Hand sound plays, DialogResult stays unset and the
            // dialog remains open. Collision checking is stored as true only when adding new
            // symbols is also on.
            if (cbUpdateSymbols.Checked || cbAddNew.Checked)
            {
                m_options.UpdateType = cbType.Checked;
                m_options.UpdateComment = cbComment.Checked;
                m_options.UpdateAddress = cbValue.Checked;
                m_options.UpdateTag = cbTags.Checked;
                m_options.UpdateScope = cbScope.Checked;
                m_options.UpdateContent = cbContent.Checked;
                m_options.AddNew = cbAddNew.Checked;
                m_options.CheckCollision = cbAddNew.Checked && cbCheckCollision.Checked;
                this.DialogResult = DialogResult.OK;
            }
            else
                SystemSounds.Hand.Play();
        }

		private void cbAddNew_CheckedChanged(object sender, EventArgs e)
		{
            cbCheckCollision.Enabled = cbAddNew.Checked; //#490845
		}

        private void cbUpdateSymbols_CheckedChanged(object sender, EventArgs e)  // #80 // 1374
        {
            // The chained assignment runs right to left, so cbContent changes first and cbType
            // last. The flag stops each change from recomputing the master box from a half-updated
            // set.
            bUpdateCheck = true;
            cbType.Checked =
            cbComment.Checked =
            cbValue.Checked =
            cbTags.Checked = cbContent.Checked = cbUpdateSymbols.Checked; // 1451
            bUpdateCheck = false;
        }

        private void cbType_CheckedChanged(object sender, EventArgs e)
        {
            if (bUpdateCheck == true) // you get here when bUpdateCheck is set in cbUpdateSymbols_CheckedChanged 
                return;
            // Unhooks the master handler while the master box is set, so the change does not
            // cascade back. For example, checking Comment while all fields are clear sets the
            // master to true, which would otherwise check all five fields.
            cbUpdateSymbols.CheckedChanged -= this.cbUpdateSymbols_CheckedChanged;
            cbUpdateSymbols.Checked =
			cbType.Checked || cbComment.Checked ||
			cbValue.Checked || cbTags.Checked || cbContent.Checked;
            cbUpdateSymbols.CheckedChanged += this.cbUpdateSymbols_CheckedChanged;
        }

		private void btHelp_Click(object sender, EventArgs e)
		{
            helpMan.HelpFiles = Properties.Settings.Default.HelpFile;
            helpMan.ShowTopic("Import_Options");
		}

		#region WindowsFormsDesigner generated code
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
        private Button btHelp;
        private Button btCancel;
        private Button btOK;
        private CheckBox cbAddNew;
        private GroupBox groupBox1;
        private CheckBox cbType;
        private CheckBox cbTags;
        private CheckBox cbComment;
        private CheckBox cbValue;
        private CheckBox cbCheckCollision;
        private System.ComponentModel.IContainer components;
        private CheckBox cbContent;
        private CheckBox cbUpdateSymbols;
        private CheckBox cbScope;
        private void InitializeComponent()
        {
            this.btHelp = new System.Windows.Forms.Button();
            this.btCancel = new System.Windows.Forms.Button();
            this.btOK = new System.Windows.Forms.Button();
            this.cbAddNew = new System.Windows.Forms.CheckBox();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.cbContent = new System.Windows.Forms.CheckBox();
            this.cbType = new System.Windows.Forms.CheckBox();
            this.cbTags = new System.Windows.Forms.CheckBox();
            this.cbComment = new System.Windows.Forms.CheckBox();
            this.cbValue = new System.Windows.Forms.CheckBox();
            this.cbUpdateSymbols = new System.Windows.Forms.CheckBox();
            this.cbCheckCollision = new System.Windows.Forms.CheckBox();
            this.cbScope = new System.Windows.Forms.CheckBox();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // btHelp
            // 
            this.btHelp.Location = new System.Drawing.Point(274, 140);
            this.btHelp.Name = "btHelp";
            this.btHelp.Size = new System.Drawing.Size(75, 23);
            this.btHelp.TabIndex = 9;
            this.btHelp.Text = "&Help";
            this.btHelp.UseVisualStyleBackColor = true;
            this.btHelp.Click += new System.EventHandler(this.btHelp_Click);
            // 
            // btCancel
            // 
            this.btCancel.CausesValidation = false;
            this.btCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btCancel.Location = new System.Drawing.Point(274, 46);
            this.btCancel.Name = "btCancel";
            this.btCancel.Size = new System.Drawing.Size(75, 23);
            this.btCancel.TabIndex = 8;
            this.btCancel.Text = "Cancel";
            this.btCancel.UseVisualStyleBackColor = true;
            // 
            // btOK
            // 
            this.btOK.Location = new System.Drawing.Point(274, 17);
            this.btOK.Name = "btOK";
            this.btOK.Size = new System.Drawing.Size(75, 23);
            this.btOK.TabIndex = 7;
            this.btOK.Text = "OK";
            this.btOK.UseVisualStyleBackColor = true;
            this.btOK.Click += new System.EventHandler(this.btOK_Click);
            // 
            // cbAddNew
            // 
            this.cbAddNew.AutoSize = true;
            this.cbAddNew.Location = new System.Drawing.Point(18, 122);
            this.cbAddNew.Name = "cbAddNew";
            this.cbAddNew.Size = new System.Drawing.Size(108, 17);
            this.cbAddNew.TabIndex = 10;
            this.cbAddNew.Text = "&Add new symbols";
            this.cbAddNew.UseVisualStyleBackColor = true;
            this.cbAddNew.CheckedChanged += new System.EventHandler(this.cbAddNew_CheckedChanged);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.cbScope);
            this.groupBox1.Controls.Add(this.cbContent);
            this.groupBox1.Controls.Add(this.cbType);
            this.groupBox1.Controls.Add(this.cbTags);
            this.groupBox1.Controls.Add(this.cbComment);
            this.groupBox1.Controls.Add(this.cbValue);
            this.groupBox1.Location = new System.Drawing.Point(12, 12);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(234, 104);
            this.groupBox1.TabIndex = 11;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Update Fields";
            // 
            // cbContent
            // 
            this.cbContent.AutoSize = true;
            this.cbContent.Location = new System.Drawing.Point(15, 71);
            this.cbContent.Name = "cbContent";
            this.cbContent.Size = new System.Drawing.Size(107, 17);
            this.cbContent.TabIndex = 13;
            this.cbContent.Text = "Text/DB C&ontent";
            this.cbContent.UseVisualStyleBackColor = true;
            this.cbContent.CheckedChanged += new System.EventHandler(this.cbType_CheckedChanged);
            // 
            // cbType
            // 
            this.cbType.AutoSize = true;
            this.cbType.Location = new System.Drawing.Point(15, 25);
            this.cbType.Name = "cbType";
            this.cbType.Size = new System.Drawing.Size(50, 17);
            this.cbType.TabIndex = 12;
            this.cbType.Text = "&Type";
            this.cbType.UseVisualStyleBackColor = true;
            this.cbType.CheckedChanged += new System.EventHandler(this.cbType_CheckedChanged);
            // 
            // cbTags
            // 
            this.cbTags.AutoSize = true;
            this.cbTags.Location = new System.Drawing.Point(149, 48);
            this.cbTags.Name = "cbTags";
            this.cbTags.Size = new System.Drawing.Size(50, 17);
            this.cbTags.TabIndex = 11;
            this.cbTags.Text = "Ta&gs";
            this.cbTags.UseVisualStyleBackColor = true;
            this.cbTags.CheckedChanged += new System.EventHandler(this.cbType_CheckedChanged);
            // 
            // cbComment
            // 
            this.cbComment.AutoSize = true;
            this.cbComment.Location = new System.Drawing.Point(149, 25);
            this.cbComment.Name = "cbComment";
            this.cbComment.Size = new System.Drawing.Size(70, 17);
            this.cbComment.TabIndex = 10;
            this.cbComment.Text = "&Comment";
            this.cbComment.UseVisualStyleBackColor = true;
            this.cbComment.CheckedChanged += new System.EventHandler(this.cbType_CheckedChanged);
            // 
            // cbValue
            // 
            this.cbValue.AutoSize = true;
            this.cbValue.Location = new System.Drawing.Point(15, 48);
            this.cbValue.Name = "cbValue";
            this.cbValue.Size = new System.Drawing.Size(96, 17);
            this.cbValue.TabIndex = 9;
            this.cbValue.Text = "Address/&Value";
            this.cbValue.UseVisualStyleBackColor = true;
            this.cbValue.CheckedChanged += new System.EventHandler(this.cbType_CheckedChanged);
            // 
            // cbUpdateSymbols
            // 
            this.cbUpdateSymbols.AutoSize = true;
            this.cbUpdateSymbols.Location = new System.Drawing.Point(18, 12);
            this.cbUpdateSymbols.Name = "cbUpdateSymbols";
            this.cbUpdateSymbols.Size = new System.Drawing.Size(139, 17);
            this.cbUpdateSymbols.TabIndex = 13;
            this.cbUpdateSymbols.Text = "&Update existing symbols";
            this.cbUpdateSymbols.UseVisualStyleBackColor = true;
            this.cbUpdateSymbols.CheckedChanged += new System.EventHandler(this.cbUpdateSymbols_CheckedChanged);
            // 
            // cbCheckCollision
            // 
            this.cbCheckCollision.AutoSize = true;
            this.cbCheckCollision.Location = new System.Drawing.Point(27, 145);
            this.cbCheckCollision.Name = "cbCheckCollision";
            this.cbCheckCollision.Size = new System.Drawing.Size(152, 17);
            this.cbCheckCollision.TabIndex = 12;
            this.cbCheckCollision.Text = "Check for address co&llision";
            this.cbCheckCollision.UseVisualStyleBackColor = true;
            // 
            // cbScope
            // 
            this.cbScope.AutoSize = true;
            this.cbScope.Location = new System.Drawing.Point(149, 71);
            this.cbScope.Name = "cbScope";
            this.cbScope.Size = new System.Drawing.Size(57, 17);
            this.cbScope.TabIndex = 14;
            this.cbScope.Text = "&Scope";
            this.cbScope.UseVisualStyleBackColor = true;
            // 
            // FrmImport
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(361, 178);
            this.Controls.Add(this.cbUpdateSymbols);
            this.Controls.Add(this.cbCheckCollision);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.cbAddNew);
            this.Controls.Add(this.btHelp);
            this.Controls.Add(this.btCancel);
            this.Controls.Add(this.btOK);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FrmImport";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Text = "Import Symbols";
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

		}
		#endregion
	}
}
