/*
 * Shows the export options dialog. After the designer builds the controls, the constructor applies
 * localized texts, hooks load and closing so the window placement is restored and saved under the
 * SymbolEditor/ExportOptions keys, and points the help manager at the configured help file. OK
 * sets an OK dialog result, and Cancel returns Cancel through its designer-set DialogResult, which
 * closes a modal dialog. ExportOption is a separate holder for three export flags set through its
 * constructor.
 */
namespace ElveRo.PG5.SymbolManager
{
	using System;
	using System.Drawing;
	using System.Media;
	using System.Windows.Forms;

	using ElveRo.PG5.HelpManagement;

    //#490736
    //#500025
    public class FrmExport : Form
	{
        public LanguageManagement.LanguageManager languageManager;
        /// <summary>
        /// Creates the language manager only on the first call, so later calls reuse it. It must
        /// run after InitializeComponent, because it is handed the form with its child controls
        /// already built.
        /// </summary>
        public void SetLanguage()
        {
            if (languageManager == null) //#500022
            {
                languageManager = new ElveRo.PG5.LanguageManagement.LanguageManager(this);
            }
            languageManager.SetControlLanguage(this);   // recursive delegate const.
        }
        public HelpManager helpMan = new HelpManager();
        
        public FrmExport()
		{
			InitializeComponent();
            SetLanguage();

            Load += new System.EventHandler(FrmExport_Load);
            FormClosing += new FormClosingEventHandler(FrmExport_FormClosing);

            helpMan.HelpFiles = Properties.Settings.Default.HelpFile;
        }

        void FrmExport_FormClosing(object sender, FormClosingEventArgs e)
        {
            LanverexLib.SaveWindowPlacement(this, "SymbolEditor", "ExportOptions");
        }

        private void FrmExport_Load(object sender, EventArgs e)
        {
            LanverexLib.RestoreWindowPlacement(this, "SymbolEditor", "ExportOptions", false);
        }

		private void btOK_Click(object sender, EventArgs e)
		{
			this.DialogResult = DialogResult.OK;
		}

		private void btHelp_Click(object sender, EventArgs e)
		{
            // Reloads the help file setting on every click, so a change made after construction is
            // picked up.
            helpMan.HelpFiles = Properties.Settings.Default.HelpFile;
            helpMan.ShowTopic("Export_Options");
		}

		#region WindowsFormsDesigner generated code
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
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

		private System.ComponentModel.IContainer components;

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
        private Button btHelp;
        private Button btCancel;
        private Button btOK;
        private GroupBox groupBox1;
        private CheckBox cbContent;
        private CheckBox cbTags;
        private CheckBox checkBox1;
        private Label label1;
        private TextBox textBox1;
        private void InitializeComponent()
        {
            this.btHelp = new System.Windows.Forms.Button();
            this.btCancel = new System.Windows.Forms.Button();
            this.btOK = new System.Windows.Forms.Button();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.cbContent = new System.Windows.Forms.CheckBox();
            this.cbTags = new System.Windows.Forms.CheckBox();
            this.checkBox1 = new System.Windows.Forms.CheckBox();
            this.label1 = new System.Windows.Forms.Label();
            this.textBox1 = new System.Windows.Forms.TextBox();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // btHelp
            // 
            this.btHelp.Location = new System.Drawing.Point(266, 113);
            this.btHelp.Name = "btHelp";
            this.btHelp.Size = new System.Drawing.Size(75, 23);
            this.btHelp.TabIndex = 12;
            this.btHelp.Text = "&Help";
            this.btHelp.UseVisualStyleBackColor = true;
            this.btHelp.Click += new System.EventHandler(this.btHelp_Click);
            // 
            // btCancel
            // 
            this.btCancel.CausesValidation = false;
            this.btCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btCancel.Location = new System.Drawing.Point(266, 41);
            this.btCancel.Name = "btCancel";
            this.btCancel.Size = new System.Drawing.Size(75, 23);
            this.btCancel.TabIndex = 11;
            this.btCancel.Text = "Cancel";
            this.btCancel.UseVisualStyleBackColor = true;
            // 
            // btOK
            // 
            this.btOK.Location = new System.Drawing.Point(266, 12);
            this.btOK.Name = "btOK";
            this.btOK.Size = new System.Drawing.Size(75, 23);
            this.btOK.TabIndex = 10;
            this.btOK.Text = "OK";
            this.btOK.UseVisualStyleBackColor = true;
            this.btOK.Click += new System.EventHandler(this.btOK_Click);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.cbContent);
            this.groupBox1.Controls.Add(this.cbTags);
            this.groupBox1.Location = new System.Drawing.Point(12, 44);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(234, 70);
            this.groupBox1.TabIndex = 15;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Symbol Fields";
            // 
            // cbContent
            // 
            this.cbContent.AutoSize = true;
            this.cbContent.Location = new System.Drawing.Point(15, 43);
            this.cbContent.Name = "cbContent";
            this.cbContent.Size = new System.Drawing.Size(107, 17);
            this.cbContent.TabIndex = 13;
            this.cbContent.Text = "Text/DB C&ontent";
            this.cbContent.UseVisualStyleBackColor = true;
            // 
            // cbTags
            // 
            this.cbTags.AutoSize = true;
            this.cbTags.Location = new System.Drawing.Point(15, 20);
            this.cbTags.Name = "cbTags";
            this.cbTags.Size = new System.Drawing.Size(50, 17);
            this.cbTags.TabIndex = 11;
            this.cbTags.Text = "Ta&gs";
            this.cbTags.UseVisualStyleBackColor = true;
            // 
            // checkBox1
            // 
            this.checkBox1.AutoSize = true;
            this.checkBox1.Location = new System.Drawing.Point(15, 121);
            this.checkBox1.Name = "checkBox1";
            this.checkBox1.Size = new System.Drawing.Size(100, 17);
            this.checkBox1.TabIndex = 18;
            this.checkBox1.Text = "&System symbols";
            this.checkBox1.UseVisualStyleBackColor = true;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(12, 9);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(0, 13);
            this.label1.TabIndex = 19;
            // 
            // textBox1
            // 
            this.textBox1.BackColor = System.Drawing.SystemColors.ButtonFace;
            this.textBox1.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.textBox1.Location = new System.Drawing.Point(15, 12);
            this.textBox1.Multiline = true;
            this.textBox1.Name = "textBox1";
            this.textBox1.Size = new System.Drawing.Size(244, 30);
            this.textBox1.TabIndex = 20;
            this.textBox1.Text = "By default the Name, Type, Address/Value and Comment of the user defined symbols" +
                " are exported.\r\n ";
            // 
            // FrmExport
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(351, 151);
            this.Controls.Add(this.textBox1);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.checkBox1);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.btHelp);
            this.Controls.Add(this.btCancel);
            this.Controls.Add(this.btOK);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FrmExport";
            this.ShowIcon = false;
            this.Text = "Export Options";
            this.Load += new System.EventHandler(this.FrmExport_Load);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

		}
		#endregion
	}

	public class ExportOption
	{
		public bool bExportTag = true;
		public bool bExportContent = true;
		public bool bExportSystem = true;

		/// <summary>
		/// This is the only constructor, so the true field defaults are always replaced by the
		/// arguments.
		/// </summary>
		public ExportOption(bool bTag, bool bContent, bool bSystem)
		{
			this.bExportTag = bTag;
			this.bExportContent = bContent;
			this.bExportSystem = bSystem;
		}
	}
}
