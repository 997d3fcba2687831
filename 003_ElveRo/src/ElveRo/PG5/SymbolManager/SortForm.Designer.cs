namespace ElveRo.PG5.SymbolManager
{
    partial class SortForm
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
            this.btOK = new System.Windows.Forms.Button();
            this.btCancel = new System.Windows.Forms.Button();
            this.grSortBy = new System.Windows.Forms.GroupBox();
            this.rbDesc1 = new System.Windows.Forms.RadioButton();
            this.rbAsc1 = new System.Windows.Forms.RadioButton();
            this.cbSortBy1 = new System.Windows.Forms.ComboBox();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.rbDesc2 = new System.Windows.Forms.RadioButton();
            this.rbAsc2 = new System.Windows.Forms.RadioButton();
            this.cbSortBy2 = new System.Windows.Forms.ComboBox();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.rbDesc3 = new System.Windows.Forms.RadioButton();
            this.rbAsc3 = new System.Windows.Forms.RadioButton();
            this.cbSortBy3 = new System.Windows.Forms.ComboBox();
            this.btHelp = new System.Windows.Forms.Button();
            this.lWarning = new System.Windows.Forms.Label();
            this.textBox1 = new System.Windows.Forms.TextBox();
            this.grSortBy.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.SuspendLayout();
            // 
            // btOK
            // 
            this.btOK.Location = new System.Drawing.Point(118, 310);
            this.btOK.Name = "btOK";
            this.btOK.Size = new System.Drawing.Size(75, 23);
            this.btOK.TabIndex = 2;
            this.btOK.Text = "OK";
            this.btOK.UseVisualStyleBackColor = true;
            this.btOK.Click += new System.EventHandler(this.btOK_Click);
            // 
            // btCancel
            // 
            this.btCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btCancel.Location = new System.Drawing.Point(199, 310);
            this.btCancel.Name = "btCancel";
            this.btCancel.Size = new System.Drawing.Size(75, 23);
            this.btCancel.TabIndex = 1;
            this.btCancel.Text = "Cancel";
            this.btCancel.UseVisualStyleBackColor = true;
            this.btCancel.Click += new System.EventHandler(this.btCancel_Click);
            // 
            // grSortBy
            // 
            this.grSortBy.Controls.Add(this.rbDesc1);
            this.grSortBy.Controls.Add(this.rbAsc1);
            this.grSortBy.Controls.Add(this.cbSortBy1);
            this.grSortBy.Location = new System.Drawing.Point(12, 64);
            this.grSortBy.Name = "grSortBy";
            this.grSortBy.Size = new System.Drawing.Size(262, 71);
            this.grSortBy.TabIndex = 5;
            this.grSortBy.TabStop = false;
            this.grSortBy.Text = "Sort By";
            // 
            // rbDesc1
            // 
            this.rbDesc1.AutoSize = true;
            this.rbDesc1.Location = new System.Drawing.Point(160, 42);
            this.rbDesc1.Name = "rbDesc1";
            this.rbDesc1.Size = new System.Drawing.Size(82, 17);
            this.rbDesc1.TabIndex = 5;
            this.rbDesc1.TabStop = true;
            this.rbDesc1.Text = "&Descending";
            this.rbDesc1.UseVisualStyleBackColor = true;
            // 
            // rbAsc1
            // 
            this.rbAsc1.AutoSize = true;
            this.rbAsc1.Location = new System.Drawing.Point(160, 19);
            this.rbAsc1.Name = "rbAsc1";
            this.rbAsc1.Size = new System.Drawing.Size(75, 17);
            this.rbAsc1.TabIndex = 4;
            this.rbAsc1.TabStop = true;
            this.rbAsc1.Text = "&Ascending";
            this.rbAsc1.UseVisualStyleBackColor = true;
            // 
            // cbSortBy1
            // 
            this.cbSortBy1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbSortBy1.FormattingEnabled = true;
            this.cbSortBy1.Location = new System.Drawing.Point(6, 28);
            this.cbSortBy1.Name = "cbSortBy1";
            this.cbSortBy1.Size = new System.Drawing.Size(132, 21);
            this.cbSortBy1.TabIndex = 3;
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.rbDesc2);
            this.groupBox1.Controls.Add(this.rbAsc2);
            this.groupBox1.Controls.Add(this.cbSortBy2);
            this.groupBox1.Location = new System.Drawing.Point(12, 141);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(262, 71);
            this.groupBox1.TabIndex = 6;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Then By";
            // 
            // rbDesc2
            // 
            this.rbDesc2.AutoSize = true;
            this.rbDesc2.Location = new System.Drawing.Point(160, 42);
            this.rbDesc2.Name = "rbDesc2";
            this.rbDesc2.Size = new System.Drawing.Size(82, 17);
            this.rbDesc2.TabIndex = 8;
            this.rbDesc2.TabStop = true;
            this.rbDesc2.Text = "Desce&nding";
            this.rbDesc2.UseVisualStyleBackColor = true;
            // 
            // rbAsc2
            // 
            this.rbAsc2.AutoSize = true;
            this.rbAsc2.Location = new System.Drawing.Point(160, 19);
            this.rbAsc2.Name = "rbAsc2";
            this.rbAsc2.Size = new System.Drawing.Size(75, 17);
            this.rbAsc2.TabIndex = 7;
            this.rbAsc2.TabStop = true;
            this.rbAsc2.Text = "A&scending";
            this.rbAsc2.UseVisualStyleBackColor = true;
            // 
            // cbSortBy2
            // 
            this.cbSortBy2.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbSortBy2.FormattingEnabled = true;
            this.cbSortBy2.Location = new System.Drawing.Point(6, 28);
            this.cbSortBy2.Name = "cbSortBy2";
            this.cbSortBy2.Size = new System.Drawing.Size(132, 21);
            this.cbSortBy2.TabIndex = 6;
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.rbDesc3);
            this.groupBox2.Controls.Add(this.rbAsc3);
            this.groupBox2.Controls.Add(this.cbSortBy3);
            this.groupBox2.Location = new System.Drawing.Point(12, 218);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(262, 71);
            this.groupBox2.TabIndex = 7;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Then By";
            // 
            // rbDesc3
            // 
            this.rbDesc3.AutoSize = true;
            this.rbDesc3.Location = new System.Drawing.Point(160, 42);
            this.rbDesc3.Name = "rbDesc3";
            this.rbDesc3.Size = new System.Drawing.Size(82, 17);
            this.rbDesc3.TabIndex = 11;
            this.rbDesc3.TabStop = true;
            this.rbDesc3.Text = "Descendin&g";
            this.rbDesc3.UseVisualStyleBackColor = true;
            // 
            // rbAsc3
            // 
            this.rbAsc3.AutoSize = true;
            this.rbAsc3.Location = new System.Drawing.Point(160, 19);
            this.rbAsc3.Name = "rbAsc3";
            this.rbAsc3.Size = new System.Drawing.Size(75, 17);
            this.rbAsc3.TabIndex = 10;
            this.rbAsc3.TabStop = true;
            this.rbAsc3.Text = "Ascend&ing";
            this.rbAsc3.UseVisualStyleBackColor = true;
            // 
            // cbSortBy3
            // 
            this.cbSortBy3.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbSortBy3.FormattingEnabled = true;
            this.cbSortBy3.Location = new System.Drawing.Point(6, 28);
            this.cbSortBy3.Name = "cbSortBy3";
            this.cbSortBy3.Size = new System.Drawing.Size(132, 21);
            this.cbSortBy3.TabIndex = 9;
            // 
            // btHelp
            // 
            this.btHelp.Location = new System.Drawing.Point(12, 310);
            this.btHelp.Name = "btHelp";
            this.btHelp.Size = new System.Drawing.Size(75, 23);
            this.btHelp.TabIndex = 12;
            this.btHelp.Text = "Help";
            this.btHelp.UseVisualStyleBackColor = true;
            this.btHelp.Click += new System.EventHandler(this.btHelp_Click);
            // 
            // lWarning
            // 
            this.lWarning.AutoSize = true;
            this.lWarning.Location = new System.Drawing.Point(15, 9);
            this.lWarning.Name = "lWarning";
            this.lWarning.Size = new System.Drawing.Size(0, 13);
            this.lWarning.TabIndex = 12;
            // 
            // textBox1
            // 
            this.textBox1.BackColor = System.Drawing.SystemColors.Menu;
            this.textBox1.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.textBox1.Location = new System.Drawing.Point(12, 13);
            this.textBox1.Multiline = true;
            this.textBox1.Name = "textBox1";
            this.textBox1.Size = new System.Drawing.Size(262, 46);
            this.textBox1.TabIndex = 13;
            this.textBox1.Text = "This command permanently sorts the symbols into a new order. The symbols will be " +
                "saved in the file in this order.\r\n";
            // 
            // SortForm
            // 
            this.AcceptButton = this.btOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btCancel;
            this.ClientSize = new System.Drawing.Size(289, 345);
            this.Controls.Add(this.textBox1);
            this.Controls.Add(this.lWarning);
            this.Controls.Add(this.btHelp);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.grSortBy);
            this.Controls.Add(this.btCancel);
            this.Controls.Add(this.btOK);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SortForm";
            this.ShowIcon = false;
            this.Text = "Sort Symbols";
            this.Load += new System.EventHandler(this.SortForm_Load);
            this.grSortBy.ResumeLayout(false);
            this.grSortBy.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Button btOK;
        private System.Windows.Forms.Button btCancel;
        private System.Windows.Forms.GroupBox grSortBy;
        private System.Windows.Forms.RadioButton rbDesc1;
        private System.Windows.Forms.RadioButton rbAsc1;
        private System.Windows.Forms.ComboBox cbSortBy1;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.RadioButton rbDesc2;
        private System.Windows.Forms.RadioButton rbAsc2;
        private System.Windows.Forms.ComboBox cbSortBy2;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.RadioButton rbDesc3;
        private System.Windows.Forms.RadioButton rbAsc3;
        private System.Windows.Forms.ComboBox cbSortBy3;
        private System.Windows.Forms.Button btHelp;
        private System.Windows.Forms.Label lWarning;
        private System.Windows.Forms.TextBox textBox1;
    }
}
