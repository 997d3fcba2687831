namespace ElveRo.PG5.SymbolManager
{
  partial class TagEditDlg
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
      this.components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TagEditDlg));
      this.gridTags = new Syncfusion.Windows.Forms.Grid.GridDataBoundGrid();
      this.TagMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
      this.mnuDelete = new System.Windows.Forms.ToolStripMenuItem();
      this.pasteToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.paste1ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.copyToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.copy1ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.btCancel = new System.Windows.Forms.Button();
      this.btOK = new System.Windows.Forms.Button();
      this.btSelectAll = new System.Windows.Forms.Button();
      this.btClearAll = new System.Windows.Forms.Button();
      this.btHelp = new System.Windows.Forms.Button();
      this.iconList = new System.Windows.Forms.ImageList(this.components);
      ((System.ComponentModel.ISupportInitialize)(this.gridTags)).BeginInit();
      this.TagMenu.SuspendLayout();
      this.SuspendLayout();
      // 
      // gridTags
      // 
      this.gridTags.AllowDragSelectedCols = true;
      this.gridTags.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.gridTags.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
      this.gridTags.ContextMenuStrip = this.TagMenu;
      this.gridTags.GridLineColor = System.Drawing.SystemColors.GrayText;
      this.gridTags.Location = new System.Drawing.Point(8, 12);
      this.gridTags.Name = "gridTags";
      this.gridTags.OptimizeInsertRemoveCells = true;
      this.gridTags.ShowCurrentCellBorderBehavior = Syncfusion.Windows.Forms.Grid.GridShowCurrentCellBorder.GrayWhenLostFocus;
      this.gridTags.Size = new System.Drawing.Size(412, 210);
      this.gridTags.SmartSizeBox = false;
      this.gridTags.SortBehavior = Syncfusion.Windows.Forms.Grid.GridSortBehavior.DoubleClick;
      this.gridTags.TabIndex = 2;
      this.gridTags.Text = "gridDataBoundGrid1";
      this.gridTags.ThemesEnabled = true;
      this.gridTags.TransparentBackground = true;
      this.gridTags.UseListChangedEvent = true;
      this.gridTags.KeyDown += new System.Windows.Forms.KeyEventHandler(this.gridTags_KeyDown);
      // 
      // TagMenu
      // 
      this.TagMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuDelete,
            this.pasteToolStripMenuItem,
            this.paste1ToolStripMenuItem,
            this.copyToolStripMenuItem,
            this.copy1ToolStripMenuItem});
      this.TagMenu.Name = "TagMenu";
      this.TagMenu.Size = new System.Drawing.Size(163, 114);
      this.TagMenu.Opening += new System.ComponentModel.CancelEventHandler(this.TagMenu_Opening);
      // 
      // mnuDelete
      // 
      this.mnuDelete.Name = "mnuDelete";
      this.mnuDelete.ShortcutKeys = System.Windows.Forms.Keys.Delete;
      this.mnuDelete.Size = new System.Drawing.Size(162, 22);
      this.mnuDelete.Text = "Delete";
      this.mnuDelete.Click += new System.EventHandler(this.mnuDelete_Click);
      // 
      // pasteToolStripMenuItem
      // 
      this.pasteToolStripMenuItem.Name = "pasteToolStripMenuItem";
      this.pasteToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.V)));
      this.pasteToolStripMenuItem.Size = new System.Drawing.Size(162, 22);
      this.pasteToolStripMenuItem.Text = "Paste";
      this.pasteToolStripMenuItem.Visible = false;
      this.pasteToolStripMenuItem.Click += new System.EventHandler(this.pasteToolStripMenuItem_Click);
      // 
      // paste1ToolStripMenuItem
      // 
      this.paste1ToolStripMenuItem.Name = "paste1ToolStripMenuItem";
      this.paste1ToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((((System.Windows.Forms.Keys.LButton | System.Windows.Forms.Keys.MButton) 
            | System.Windows.Forms.Keys.Back) 
            | System.Windows.Forms.Keys.Space) 
            | System.Windows.Forms.Keys.Shift));
      this.paste1ToolStripMenuItem.Size = new System.Drawing.Size(162, 22);
      this.paste1ToolStripMenuItem.Text = "Paste1";
      this.paste1ToolStripMenuItem.Visible = false;
      this.paste1ToolStripMenuItem.Click += new System.EventHandler(this.pasteToolStripMenuItem_Click);
      // 
      // copyToolStripMenuItem
      // 
      this.copyToolStripMenuItem.Name = "copyToolStripMenuItem";
      this.copyToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.C)));
      this.copyToolStripMenuItem.Size = new System.Drawing.Size(162, 22);
      this.copyToolStripMenuItem.Text = "Copy";
      this.copyToolStripMenuItem.Visible = false;
      this.copyToolStripMenuItem.Click += new System.EventHandler(this.copyToolStripMenuItem_Click);
      // 
      // copy1ToolStripMenuItem
      // 
      this.copy1ToolStripMenuItem.Name = "copy1ToolStripMenuItem";
      this.copy1ToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((((System.Windows.Forms.Keys.LButton | System.Windows.Forms.Keys.MButton) 
            | System.Windows.Forms.Keys.Back) 
            | System.Windows.Forms.Keys.Space) 
            | System.Windows.Forms.Keys.Control));
      this.copy1ToolStripMenuItem.Size = new System.Drawing.Size(162, 22);
      this.copy1ToolStripMenuItem.Text = "Copy1";
      this.copy1ToolStripMenuItem.Visible = false;
      this.copy1ToolStripMenuItem.Click += new System.EventHandler(this.copyToolStripMenuItem_Click);
      // 
      // btCancel
      // 
      this.btCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
      this.btCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.btCancel.Location = new System.Drawing.Point(345, 238);
      this.btCancel.Name = "btCancel";
      this.btCancel.Size = new System.Drawing.Size(75, 23);
      this.btCancel.TabIndex = 1;
      this.btCancel.Text = "Cancel";
      this.btCancel.UseVisualStyleBackColor = true;
      this.btCancel.Click += new System.EventHandler(this.btCancel_Click);
      // 
      // btOK
      // 
      this.btOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
      this.btOK.Location = new System.Drawing.Point(265, 238);
      this.btOK.Name = "btOK";
      this.btOK.Size = new System.Drawing.Size(75, 23);
      this.btOK.TabIndex = 0;
      this.btOK.Text = "OK";
      this.btOK.UseVisualStyleBackColor = true;
      this.btOK.Click += new System.EventHandler(this.btOK_Click);
      // 
      // btSelectAll
      // 
      this.btSelectAll.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
      this.btSelectAll.Location = new System.Drawing.Point(93, 238);
      this.btSelectAll.Name = "btSelectAll";
      this.btSelectAll.Size = new System.Drawing.Size(75, 23);
      this.btSelectAll.TabIndex = 4;
      this.btSelectAll.Text = "Select All";
      this.btSelectAll.UseVisualStyleBackColor = true;
      this.btSelectAll.Click += new System.EventHandler(this.btSelectAll_Click);
      // 
      // btClearAll
      // 
      this.btClearAll.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
      this.btClearAll.Location = new System.Drawing.Point(174, 238);
      this.btClearAll.Name = "btClearAll";
      this.btClearAll.Size = new System.Drawing.Size(75, 23);
      this.btClearAll.TabIndex = 5;
      this.btClearAll.Text = "Clear All";
      this.btClearAll.UseVisualStyleBackColor = true;
      this.btClearAll.Click += new System.EventHandler(this.btClearAll_Click);
      // 
      // btHelp
      // 
      this.btHelp.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
      this.btHelp.Location = new System.Drawing.Point(12, 238);
      this.btHelp.Name = "btHelp";
      this.btHelp.Size = new System.Drawing.Size(75, 23);
      this.btHelp.TabIndex = 3;
      this.btHelp.Text = "&Help";
      this.btHelp.UseVisualStyleBackColor = true;
      this.btHelp.Click += new System.EventHandler(this.btHelp_Click);
      // 
      // iconList
      // 
      this.iconList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("iconList.ImageStream")));
      this.iconList.TransparentColor = System.Drawing.Color.Transparent;
      this.iconList.Images.SetKeyName(0, "error.png");
      this.iconList.Images.SetKeyName(1, "warn.png");
      // 
      // TagEditDlg
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.CancelButton = this.btCancel;
      this.ClientSize = new System.Drawing.Size(432, 273);
      this.Controls.Add(this.btHelp);
      this.Controls.Add(this.btSelectAll);
      this.Controls.Add(this.btClearAll);
      this.Controls.Add(this.btCancel);
      this.Controls.Add(this.btOK);
      this.Controls.Add(this.gridTags);
      this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.MinimumSize = new System.Drawing.Size(440, 300);
      this.Name = "TagEditDlg";
      this.Text = "TagEditDlg";
      ((System.ComponentModel.ISupportInitialize)(this.gridTags)).EndInit();
      this.TagMenu.ResumeLayout(false);
      this.ResumeLayout(false);

    }

    #endregion

    private Syncfusion.Windows.Forms.Grid.GridDataBoundGrid gridTags;
    private System.Windows.Forms.Button btCancel;
    private System.Windows.Forms.Button btOK;
    private System.Windows.Forms.Button btSelectAll;
    private System.Windows.Forms.Button btClearAll;
    private System.Windows.Forms.Button btHelp;
    private System.Windows.Forms.ContextMenuStrip TagMenu;
    private System.Windows.Forms.ToolStripMenuItem mnuDelete;
    private System.Windows.Forms.ToolStripMenuItem pasteToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem paste1ToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem copyToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem copy1ToolStripMenuItem;
    internal System.Windows.Forms.ImageList iconList;

    

  }
}
