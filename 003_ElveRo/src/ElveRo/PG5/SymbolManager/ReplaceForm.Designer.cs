namespace ElveRo.PG5.SymbolManager
{
    partial class ReplaceForm
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.lFind = new System.Windows.Forms.Label();
            this.lReplace = new System.Windows.Forms.Label();
            this.cbFind = new System.Windows.Forms.ComboBox();
            this.cbReplace = new System.Windows.Forms.ComboBox();
            this.btFind = new System.Windows.Forms.Button();
            this.btReplace = new System.Windows.Forms.Button();
            this.btReplaceAll = new System.Windows.Forms.Button();
            this.cbName = new System.Windows.Forms.CheckBox();
            this.cbValue = new System.Windows.Forms.CheckBox();
            this.cbComment = new System.Windows.Forms.CheckBox();
            this.cbTags = new System.Windows.Forms.CheckBox();
            this.grLook = new System.Windows.Forms.GroupBox();
            this.cbCase = new System.Windows.Forms.CheckBox();
            this.cbWhole = new System.Windows.Forms.CheckBox();
            this.btCancel = new System.Windows.Forms.Button();
            this.btHelp = new System.Windows.Forms.Button();
            this.cbWildcard = new System.Windows.Forms.CheckBox();
            this.grLook.SuspendLayout();
            this.SuspendLayout();
            // 
            // lFind
            // 
            this.lFind.AutoSize = true;
            this.lFind.Location = new System.Drawing.Point(12, 17);
            this.lFind.Name = "lFind";
            this.lFind.Size = new System.Drawing.Size(56, 13);
            this.lFind.TabIndex = 2;
            this.lFind.Text = "Fi&nd what:";
            // 
            // lReplace
            // 
            this.lReplace.AutoSize = true;
            this.lReplace.Location = new System.Drawing.Point(12, 63);
            this.lReplace.Name = "lReplace";
            this.lReplace.Size = new System.Drawing.Size(72, 13);
            this.lReplace.TabIndex = 3;
            this.lReplace.Text = "Replace w&ith:";
            // 
            // cbFind
            // 
            this.cbFind.FormattingEnabled = true;
            this.cbFind.Location = new System.Drawing.Point(12, 33);
            this.cbFind.Name = "cbFind";
            this.cbFind.Size = new System.Drawing.Size(343, 21);
            this.cbFind.TabIndex = 0;
            this.cbFind.TextChanged += new System.EventHandler(this.cbFind_TextChanged);
            // 
            // cbReplace
            // 
            this.cbReplace.FormattingEnabled = true;
            this.cbReplace.Location = new System.Drawing.Point(12, 82);
            this.cbReplace.Name = "cbReplace";
            this.cbReplace.Size = new System.Drawing.Size(343, 21);
            this.cbReplace.TabIndex = 1;
            this.cbReplace.TextChanged += new System.EventHandler(this.cbReplace_TextChanged);
            // 
            // btFind
            // 
            this.btFind.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btFind.Location = new System.Drawing.Point(364, 17);
            this.btFind.Name = "btFind";
            this.btFind.Size = new System.Drawing.Size(75, 23);
            this.btFind.TabIndex = 5;
            this.btFind.Text = "&Find Next";
            this.btFind.UseVisualStyleBackColor = true;
            this.btFind.Click += new System.EventHandler(this.btFind_Click);
            // 
            // btReplace
            // 
            this.btReplace.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btReplace.Location = new System.Drawing.Point(364, 55);
            this.btReplace.Name = "btReplace";
            this.btReplace.Size = new System.Drawing.Size(75, 23);
            this.btReplace.TabIndex = 6;
            this.btReplace.Text = "&Replace";
            this.btReplace.UseVisualStyleBackColor = true;
            this.btReplace.Click += new System.EventHandler(this.btReplace_Click);
            // 
            // btReplaceAll
            // 
            this.btReplaceAll.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btReplaceAll.Location = new System.Drawing.Point(364, 84);
            this.btReplaceAll.Name = "btReplaceAll";
            this.btReplaceAll.Size = new System.Drawing.Size(75, 23);
            this.btReplaceAll.TabIndex = 7;
            this.btReplaceAll.Text = "Replace &All";
            this.btReplaceAll.UseVisualStyleBackColor = true;
            this.btReplaceAll.Click += new System.EventHandler(this.btReplaceAll_Click);
            // 
            // cbName
            // 
            this.cbName.AutoSize = true;
            this.cbName.Location = new System.Drawing.Point(14, 26);
            this.cbName.Name = "cbName";
            this.cbName.Size = new System.Drawing.Size(54, 17);
            this.cbName.TabIndex = 4;
            this.cbName.Text = "&Name";
            this.cbName.UseVisualStyleBackColor = true;
            this.cbName.CheckStateChanged += new System.EventHandler(this.FindCheckStateChanged);
            // 
            // cbValue
            // 
            this.cbValue.AutoSize = true;
            this.cbValue.Location = new System.Drawing.Point(14, 49);
            this.cbValue.Name = "cbValue";
            this.cbValue.Size = new System.Drawing.Size(96, 17);
            this.cbValue.TabIndex = 5;
            this.cbValue.Text = "Address/&Value";
            this.cbValue.UseVisualStyleBackColor = true;
            this.cbValue.CheckStateChanged += new System.EventHandler(this.FindCheckStateChanged);
            // 
            // cbComment
            // 
            this.cbComment.AutoSize = true;
            this.cbComment.Location = new System.Drawing.Point(108, 26);
            this.cbComment.Name = "cbComment";
            this.cbComment.Size = new System.Drawing.Size(70, 17);
            this.cbComment.TabIndex = 6;
            this.cbComment.Text = "&Comment";
            this.cbComment.UseVisualStyleBackColor = true;
            this.cbComment.CheckStateChanged += new System.EventHandler(this.FindCheckStateChanged);
            // 
            // cbTags
            // 
            this.cbTags.AutoSize = true;
            this.cbTags.Location = new System.Drawing.Point(108, 49);
            this.cbTags.Name = "cbTags";
            this.cbTags.Size = new System.Drawing.Size(50, 17);
            this.cbTags.TabIndex = 7;
            this.cbTags.Text = "Ta&gs";
            this.cbTags.UseVisualStyleBackColor = true;
            this.cbTags.CheckStateChanged += new System.EventHandler(this.FindCheckStateChanged);
            // 
            // grLook
            // 
            this.grLook.Controls.Add(this.cbTags);
            this.grLook.Controls.Add(this.cbComment);
            this.grLook.Controls.Add(this.cbValue);
            this.grLook.Controls.Add(this.cbName);
            this.grLook.Location = new System.Drawing.Point(167, 109);
            this.grLook.Name = "grLook";
            this.grLook.Size = new System.Drawing.Size(188, 77);
            this.grLook.TabIndex = 4;
            this.grLook.TabStop = false;
            this.grLook.Text = "Find where";
            // 
            // cbCase
            // 
            this.cbCase.AutoSize = true;
            this.cbCase.Location = new System.Drawing.Point(12, 122);
            this.cbCase.Name = "cbCase";
            this.cbCase.Size = new System.Drawing.Size(82, 17);
            this.cbCase.TabIndex = 2;
            this.cbCase.Text = "&Match case";
            this.cbCase.UseVisualStyleBackColor = true;
            // 
            // cbWhole
            // 
            this.cbWhole.AutoSize = true;
            this.cbWhole.Location = new System.Drawing.Point(12, 145);
            this.cbWhole.Name = "cbWhole";
            this.cbWhole.Size = new System.Drawing.Size(135, 17);
            this.cbWhole.TabIndex = 3;
            this.cbWhole.Text = "Match w&hole word only";
            this.cbWhole.UseVisualStyleBackColor = true;
            // 
            // btCancel
            // 
            this.btCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btCancel.Location = new System.Drawing.Point(364, 162);
            this.btCancel.Name = "btCancel";
            this.btCancel.Size = new System.Drawing.Size(75, 23);
            this.btCancel.TabIndex = 9;
            this.btCancel.Text = "Close";
            this.btCancel.UseVisualStyleBackColor = true;
            this.btCancel.Click += new System.EventHandler(this.btCancel_Click);
            // 
            // btHelp
            // 
            this.btHelp.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btHelp.Location = new System.Drawing.Point(364, 131);
            this.btHelp.Name = "btHelp";
            this.btHelp.Size = new System.Drawing.Size(75, 23);
            this.btHelp.TabIndex = 8;
            this.btHelp.Text = "&Help";
            this.btHelp.UseVisualStyleBackColor = true;
            this.btHelp.Click += new System.EventHandler(this.btHelp_Click);
            // 
            // cbWildcard
            // 
            this.cbWildcard.AutoSize = true;
            this.cbWildcard.Location = new System.Drawing.Point(12, 168);
            this.cbWildcard.Name = "cbWildcard";
            this.cbWildcard.Size = new System.Drawing.Size(95, 17);
            this.cbWildcard.TabIndex = 7;
            this.cbWildcard.Text = "Use &Wildcards";
            this.cbWildcard.UseVisualStyleBackColor = true;
            this.cbWildcard.Visible = false;
            // 
            // ReplaceForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btCancel;
            this.ClientSize = new System.Drawing.Size(448, 198);
            this.Controls.Add(this.cbWildcard);
            this.Controls.Add(this.btHelp);
            this.Controls.Add(this.btCancel);
            this.Controls.Add(this.cbWhole);
            this.Controls.Add(this.cbCase);
            this.Controls.Add(this.grLook);
            this.Controls.Add(this.btReplaceAll);
            this.Controls.Add(this.btReplace);
            this.Controls.Add(this.btFind);
            this.Controls.Add(this.cbReplace);
            this.Controls.Add(this.cbFind);
            this.Controls.Add(this.lReplace);
            this.Controls.Add(this.lFind);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ReplaceForm";
            this.Text = "Find and Replace in Symbol Editor";
            this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.ReplaceForm_HelpRequested);
            this.grLook.ResumeLayout(false);
            this.grLook.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label lFind;
        private System.Windows.Forms.Label lReplace;
        private System.Windows.Forms.ComboBox cbFind;
        private System.Windows.Forms.ComboBox cbReplace;
        private System.Windows.Forms.Button btFind;
        private System.Windows.Forms.Button btReplace;
        private System.Windows.Forms.Button btReplaceAll;
        private System.Windows.Forms.CheckBox cbName;
        private System.Windows.Forms.CheckBox cbValue;
        private System.Windows.Forms.CheckBox cbComment;
        private System.Windows.Forms.CheckBox cbTags;
        private System.Windows.Forms.GroupBox grLook;
        private System.Windows.Forms.CheckBox cbCase;
        private System.Windows.Forms.CheckBox cbWhole;
        private System.Windows.Forms.Button btCancel;
        private System.Windows.Forms.Button btHelp;
        private System.Windows.Forms.CheckBox cbWildcard;

    }
}
