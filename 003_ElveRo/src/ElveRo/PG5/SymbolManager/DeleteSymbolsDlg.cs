namespace ElveRo.PG5.SymbolManager
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Data;
    using System.Drawing;
    using System.Windows.Forms;
    using ElveRo.PG5.HelpManagement;
    using Syncfusion.Windows.Forms.Grid;
    using ElveRo.PG5.LanguageManagement;
    using ElveRo.PG5.SymbolDB;
    using ElveRo.PG5.SymbolManager.Properties;

    /// <summary>
    /// Dialog box to list all unused symbols to be confirmed by the user to be deleted should the user so desire
    /// </summary>
    public class DeleteSymbolsDlg : Form
    {
        /// <summary>
        /// Helpmanager to link the Help button to the right help topic
        /// </summary>
        private HelpManager helpMan = new HelpManager();

        /// <summary>
        /// Datatable which contains the information for every unused symbol
        /// </summary>
        private DataTable m_Table;

        /// <summary>
        /// list containing the ids of the unused symbols
        /// to be deleted
        /// </summary>
        private List<Int32> m_DeleteList = new List<int>();

        /// <summary>
        /// System Language management
        /// </summary>
        public LanguageManager languageManager;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private IContainer components;

        /// <summary>
        /// Help button
        /// </summary>
        private Button btHelp;

        /// <summary>
        /// Select All button
        /// </summary>
        private Button btSelectAll;

        /// <summary>
        /// Clear All button
        /// </summary>
        private Button btClearAll;

        /// <summary>
        /// Cancel button
        /// </summary>
        private Button btCancel;

        /// <summary>
        /// OK button
        /// </summary>
        private Button btOK;

        /// <summary>
        /// Grid listing the unused symbols
        /// </summary>
        private GridDataBoundGrid gridTags;

        /// <summary>
        /// Initializes a new instance of the <see cref="DeleteSymbolsDlg"/> class.
        /// Overloaded Constructor
        /// </summary>
        public DeleteSymbolsDlg()
        {
            InitializeComponent();

            // Subscribed here so the window placement is saved however the dialog closes: OK,
            // Cancel, the Cancel key or the close box.
            this.FormClosing += new FormClosingEventHandler(this.DeleteSymbolsDlg_FormClosing);
        }

        /// <summary>
        /// Gets the delete list.
        /// </summary>
        /// <value>The delete list.</value>
        public List<int> DeleteList
        {
            // Returns the live list. Only the OK button fills it, so after Cancel it stays empty.
            get { return this.m_DeleteList; }
        }

        /// <summary>
        /// Sets the language.
        /// </summary>
        public void SetLanguage()
        {
            // The caller may set the public languageManager beforehand. One is created only when
            // none was given.
            if (this.languageManager == null)
            {
                this.languageManager = new LanguageManager(this);
            }

            this.languageManager.SetControlLanguage(this);
            // Headers come from the bound columns, so this has an effect only after Init has set
            // the DataSource.
            this.SetColumnHeaderText();
        }

        /// <summary>
        /// Sets the column header text.
        /// </summary>
        public void SetColumnHeaderText()
        {
            GridBoundColumnsCollection cc = this.gridTags.Binder.InternalColumns;
            foreach (GridBoundColumn c in cc)
            {
                // The lookup key is the column mapping name with a prefix, e.g. column "Name"
                // reads message "@colDELName".
                string s = this.languageManager.GetMessage("@colDEL" + c.MappingName);
                c.HeaderText = s;
            }
        }

        /// <summary>
        /// Bootstrap method to initialize internal values / structures
        /// </summary>
        /// <param name="p_ds">The p_ds.</param>
        /// <param name="p_symbolid">The p_symbolid.</param>
        public void Init(Symbols p_ds, List<int> p_symbolid)
        {
            // The table must exist before binding. The column names built there (ID, Del, Name,
            // Type, Value, Comment) are the ones styled below.
            this.m_Table = this.GetListTable(p_ds, p_symbolid);
            this.gridTags.DataSource = this.m_Table;

            // Init is meant to run once per dialog, because each call subscribes these handlers
            // again.
            this.gridTags.Model.QueryCellInfo += new GridQueryCellInfoEventHandler(this.Model_QueryCellInfo);
            this.gridTags.Resize += new EventHandler(this.gridTags_Resize);
            this.gridTags.SortBehavior = GridSortBehavior.SingleClick;

            this.ShowIcon = false;
            this.ShowInTaskbar = false;

            //// Prevents the appearance of the "plus" sign below grid to allow user to add table to symbols
            this.gridTags.Binder.EnableAddNew = false;
            // No undo history is recorded for edits in this grid.
            this.gridTags.Model.CommandStack.Enabled = false;

            this.gridTags.Model.Options.AllowDragSelectedCols = false;
            this.gridTags.Model.Options.ResizeRowsBehavior = GridResizeCellsBehavior.None;

            //// Default application behavior for resizeColumnsBehavior to
            //// grid control is resize except last column. Set to no resizing.
            this.gridTags.Model.Options.ResizeColsBehavior = GridResizeCellsBehavior.None;

            //// Enables you to disable the themes for grid based
            //// on requirement for Office2003 Color Scheme.
            this.gridTags.ThemesEnabled = true;
            this.gridTags.AutoScrolling = ScrollBars.None;

            this.gridTags.Model.Options.EnterKeyBehavior = GridDirectionType.Right;
            this.gridTags.Model.Options.WrapCellBehavior = GridWrapCellBehavior.WrapRow;

            GridBoundColumnsCollection cc = this.gridTags.Binder.InternalColumns;

            //// Sets ID column to be hidden
            if (cc["ID"] != null)
            {
                cc["ID"].StyleInfo.CellType = GridCellTypeName.Static;
                // A zero width together with Hidden below keeps the ID available to the code but
                // out of view.
                this.gridTags.Model.ColWidths["ID"] = 0;
            }

            //// Sets the Dell column to be a checkbox
            if (cc["Del"] != null)
            {
                cc["Del"].StyleInfo.CellType = "CheckBox";
                cc["Del"].StyleInfo.DropDownStyle = GridDropDownStyle.AutoComplete;
                cc["Del"].StyleInfo.ShowButtons = GridShowButtons.ShowCurrentCell;
                // Fixed widths: Del 80, Name 200, Type 60 and Value 60 total 400. SetSize later
                // overwrites the Comment width.
                this.gridTags.Model.ColWidths["Del"] = 80;
            }

            //// Name and type columns are only text
            if (cc["Name"] != null)
            {
                cc["Name"].StyleInfo.CellType = GridCellTypeName.TextBox;
                this.gridTags.Model.ColWidths["Name"] = 200;
            }

            //// Name and type columns are only text
            if (cc["Type"] != null)
            {
                cc["Type"].StyleInfo.CellType = GridCellTypeName.TextBox;
                this.gridTags.Model.ColWidths["Type"] = 60;
            }

            if (cc["Value"] != null)
            {
                cc["Value"].StyleInfo.CellType = GridCellTypeName.TextBox;
                this.gridTags.Model.ColWidths["Value"] = 60;
            }

            //// Name and type columns are only text
            if (cc["Comment"] != null)
            {
                cc["Comment"].StyleInfo.CellType = GridCellTypeName.TextBox;
                this.gridTags.Model.ColWidths["Comment"] = 230;
            }

            //// Hide the ID column
            this.gridTags.Model.Cols.Hidden["ID"] = true;
            this.gridTags.BaseStylesMap["Column Header"].StyleInfo.HorizontalAlignment = GridHorizontalAlignment.Left;
            this.gridTags.Model.Options.DefaultGridBorderStyle = GridBorderStyle.SingleRaised;

            // Column 0 is the row header. It is given zero width and hidden so the checkbox column
            // comes first.
            this.gridTags.Model.ColWidths[0] = 0;
            this.gridTags.Model.Options.EnterKeyBehavior = GridDirectionType.Right;

            this.gridTags.Model.Cols.Hidden[0] = true;
            this.gridTags.Model.Options.ShowCurrentCellBorderBehavior = GridShowCurrentCellBorder.AlwaysVisible;

            // Whole-row, multi-row selection is what the space-key toggle relies on, since it only
            // acts on row ranges.
            this.gridTags.AllowSelection = GridSelectionFlags.Row | GridSelectionFlags.AlphaBlend;
            this.gridTags.ListBoxSelectionMode = SelectionMode.MultiExtended;

            this.gridTags.KeyPress += new KeyPressEventHandler(this.gridTags_KeyPress);
            this.gridTags.CellDrawn += new GridDrawCellEventHandler(this.gridTags_CellDrawn);

            this.SetLanguage();
            // The grid gets focus so the space and Tab keys work without clicking first.
            this.gridTags.Focus();
        }

        /// <summary>
        /// Draws a rectangle around the current cell
        /// </summary>
        /// <param name="sender">The Sender</param>
        /// <param name="e">The event class</param>
        private void gridTags_CellDrawn(object sender, GridDrawCellEventArgs e)
        {
            // This runs after the cell's own drawing, so the content shows through only as far as
            // the selection colour's alpha allows.
            GridCurrentCell cell = this.gridTags.CurrentCell;
            if (cell != null && cell.RowIndex == e.RowIndex && cell.ColIndex == e.ColIndex)
            {
                using (SolidBrush sb = new SolidBrush(this.gridTags.AlphaBlendSelectionColor))
                {
                    e.Graphics.FillRectangle(sb, e.Bounds);
                }
            }
        }

        /// <summary>
        /// Delegates the input from the user to the dialog
        /// </summary>
        /// <param name="sender">The sender</param>
        /// <param name="e">The event class</param>
        private void gridTags_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Space flips Del on every row of every selected range, not only on the current cell.
            // Each row flips on its own, so mixed rows stay mixed.
            if (e.KeyChar == ' ')
            {
                // toggle the delete only for the selected cols
                GridRangeInfoList list = this.gridTags.Selections.Ranges;
                foreach (GridRangeInfo range in list)
                {
                    if (range.IsRows)
                    {
                        for (int i = range.Top; i <= range.Bottom; i++)
                        {
                            // Grid row indices are mapped through the binder, so the right DataRow
                            // is changed even when the view is sorted. Header rows map to null and
                            // are skipped.
                            DataRow r = this.GetDataRow(i);
                            if (r != null)
                            {
                                // The cast needs a non-null bool. Every row is created with Del =
                                // true, so Del never holds DBNull here.
                                r["Del"] = !(bool)r["Del"];
                            }
                        }
                    }
                }

                // The rows are changed directly, so the grid is repainted to show the new checkbox
                // states.
                this.gridTags.Invalidate();
            }

            // Tab leaves the grid for the Help button instead of moving between cells.
            if (e.KeyChar == '\t')
            {
                // TAB should shift focus to the Help-Button:
                this.btHelp.Select();
            }
        }

        /// <summary>
        /// Gets row data.
        /// </summary>
        /// <param name="p_iRowIndex">Index of the row.</param>
        /// <returns>datarow in table</returns>
        public DataRow GetDataRow(int p_iRowIndex)
        {
            if (this.gridTags.Binder != null)
            {
                // For a row index with no record state, such as a header row, this yields null and
                // the method returns null.
                GridBoundRecordState state = this.gridTags.Binder.GetRecordStateAtRowIndex(p_iRowIndex);
                if (state != null)
                {
                    int iItem = state.Position;

                    CurrencyManager cm = state.ListManager as CurrencyManager;
                    if (cm != null)
                    {
                        DataView view = cm.List as DataView;
                        // The position indexes the sorted DataView, not the table, so it must be
                        // resolved through the view.
                        if (view != null && view.Count > iItem)
                        {
                            DataRow dataRow = view[iItem].Row;
                            return dataRow;
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Gets the datatable based on the list IDs
        /// </summary>
        /// <param name="p_ds">The p_ds.</param>
        /// <param name="p_symbolid">The p_symbolid.</param>
        /// <returns>table containing all unused symbols</returns>
        private DataTable GetListTable(Symbols p_ds, List<int> p_symbolid)
        {
            // Only Del is left writable. ID stays writable but is hidden, so the user can edit
            // only the checkbox.
            DataTable table = new DataTable("DeleteTable");
            DataColumn column = new DataColumn("ID", typeof(int));
            table.Columns.Add(column);
            column = new DataColumn("Del", typeof(bool));
            // Rows added through NewRow start ticked even where Del is not set explicitly.
            column.DefaultValue = true;
            table.Columns.Add(column);
            column = new DataColumn("Name", typeof(string));
            column.ReadOnly = true;
            table.Columns.Add(column);
            column = new DataColumn("Type", typeof(string));
            column.ReadOnly = true;
            table.Columns.Add(column);
            column = new DataColumn("Value", typeof(string));
            column.ReadOnly = true;
            table.Columns.Add(column);
            column = new DataColumn("Comment", typeof(string));
            column.ReadOnly = true;
            table.Columns.Add(column);

            // Go through all symboles and add unused ones
            if (p_ds != null)
            {
                // Rows follow the symbol table's order, not p_symbolid's. IDs missing from the
                // table are skipped, and duplicates in p_symbolid give one row. If p_ds is null,
                // the result is an empty table that still has all columns.
                foreach (DataRow symbol in p_ds.SymbolTable.Rows)
                {
                    // p_symbolid must be non-null whenever the symbol table has rows. The ID field
                    // must hold a boxed Int32 or the cast throws.
                    if (p_symbolid.Contains((Int32)symbol["ID"]))
                    {
                        DataRow row = table.NewRow();
                        row["ID"] = symbol["ID"];
                        row["Name"] = symbol["FullName"];
                        row["Type"] = symbol["Type"];
                        row["Value"] = symbol["Expression"];
                        row["Comment"] = symbol["Comment"];
                        row["Del"] = true;
                        table.Rows.Add(row);
                    }
                }
            }

            return table;
        }

        /// <summary>
        /// //// Prevents the user to edit the columns and rows
        /// </summary>
        /// <param name="sender">query sender</param>
        /// <param name="e">query event arg</param>
        private void Model_QueryCellInfo(object sender, GridQueryCellInfoEventArgs e)
        {
            //// Sets all but the Dell Column to read only
            if (e.RowIndex > 0 && e.ColIndex > 0 && e.ColIndex > 2)
            {
                // The index test assumes the column order from GetListTable: 0 row header, 1 ID, 2
                // Del. Reordering the columns changes which ones stay editable.
                e.Style.CellType = "Static";
                e.Style.ReadOnly = true;
            }
        }

        /// <summary>
        /// Sets the width of the comment column to be the differenc matching exactly to the width of the window
        /// </summary>
        private void SetSize()
        {
            // Comment takes what is left after the four fixed columns and 30 pixels. For example,
            // a grid 700 wide gives 700 - 30 - 400 = 270.
            this.gridTags.Model.ColWidths["Comment"] =
                this.gridTags.Width - 30 -
                this.gridTags.Model.ColWidths["Del"] -
                this.gridTags.Model.ColWidths["Name"] -
                this.gridTags.Model.ColWidths["Value"] -
                this.gridTags.Model.ColWidths["Type"];
        }

        /// <summary>
        /// Resizes the grid with the window
        /// </summary>
        /// <param name="sender">The sender</param>
        /// <param name="e">The event class</param>
        private void gridTags_Resize(object sender, EventArgs e)
        {
            this.gridTags.Model.CommandStack.Enabled = false;
            // The Comment column follows the grid width, which follows the window through the
            // grid's anchors.
            this.SetSize();
            this.gridTags.Model.CommandStack.Enabled = false;
        }

        /// <summary>
        /// Loads the position in the registry
        /// </summary>
        /// <param name="sender">The sender</param>
        /// <param name="e">The event class</param>
        private void DeleteSymbolsDlg_Load(object sender, EventArgs e)
        {
            // The size is recalculated after the placement is restored, because the restored
            // window width decides the Comment column.
            LanverexLib.RestoreWindowPlacement(this, "SymbolEditor", "DeleteUnused", true);
            this.SetSize();
        }

        /// <summary>
        /// Occurs when a FormClosing is closing.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="FormClosingEventArgs"/> instance containing the event data.</param>
        private void DeleteSymbolsDlg_FormClosing(object sender, FormClosingEventArgs e)
        {
            LanverexLib.SaveWindowPlacement(this, "SymbolEditor", "DeleteUnused");
        }

        /// <summary>
        /// On click show the respective help topic
        /// </summary>
        /// <param name="sender">The sender</param>
        /// <param name="e">The event class</param>
        private void btHelp_Click(object sender, EventArgs e)
        {
            // help button pressed.
            this.helpMan.HelpFiles = Settings.Default.HelpFile;
            this.helpMan.ShowTopic(this, "Delete_Unused_Symbols");
        }

        /// <summary>
        /// Called when the Select All button is clicked.
        /// Sets all the cells to selected
        /// </summary>
        /// <param name="sender">The sender</param>
        /// <param name="e">The event class</param>
        private void btSelectAll_Click(object sender, EventArgs e)
        {
            // Every row is ticked, whatever the current selection or sort order.
            foreach (DataRow r in (this.gridTags.DataSource as DataTable).Rows)
            {
                r["Del"] = true;
            }

            this.gridTags.Invalidate();
        }

        /// <summary>
        /// Called when the Clear All button is clicked.
        /// Deselects all the cells selected
        /// </summary>
        /// <param name="sender">The sender</param>
        /// <param name="e">The event class</param>
        private void btClearAll_Click(object sender, EventArgs e)
        {
            foreach (DataRow r in (this.gridTags.DataSource as DataTable).Rows)
            {
                r["Del"] = false;
            }

            this.gridTags.Invalidate();
        }

        /// <summary>
        /// Called when the OK button is clicked.
        /// After validation, we send the selected rows to be deleted.
        /// </summary>
        /// <param name="sender">The sender</param>
        /// <param name="e">The event class</param>
        private void btOK_Click(object sender, EventArgs e)
        {
            this.Cursor = Cursors.WaitCursor;

            // IDs are collected in table order, not in the on-screen sort order.
            foreach (DataRow r in this.m_Table.Rows)
            {
                // add id to delete id only if flagged
                if ((bool)r["Del"])
                {
                    this.m_DeleteList.Add((Int32)r["ID"]);
                }
            }

            // Setting DialogResult closes the modal dialog. The caller then reads DeleteList.
            DialogResult = DialogResult.OK;
            this.Cursor = Cursors.Default;
        }

        /// <summary>
        /// Called when Cancel is clicked.
        /// Closes the dialog
        /// </summary>
        /// <param name="sender">The sender</param>
        /// <param name="e">The event class</param>
        private void btCancel_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support.
        /// </summary>
        private void InitializeComponent()
        {
            this.btHelp = new Button();
            this.btSelectAll = new Button();
            this.btClearAll = new Button();
            this.btCancel = new Button();
            this.btOK = new Button();
            this.gridTags = new GridDataBoundGrid();
            ((ISupportInitialize)this.gridTags).BeginInit();
            this.SuspendLayout();

            // btHelp
            this.btHelp.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.btHelp.Location = new Point(10, 236);
            this.btHelp.Name = "btHelp";
            this.btHelp.Size = new Size(75, 23);
            this.btHelp.TabIndex = 9;
            this.btHelp.Text = "&Help";
            this.btHelp.UseVisualStyleBackColor = true;
            this.btHelp.Click += new EventHandler(this.btHelp_Click);

            // btSelectAll
            this.btSelectAll.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.btSelectAll.Location = new Point(91, 236);
            this.btSelectAll.Name = "btSelectAll";
            this.btSelectAll.Size = new Size(75, 23);
            this.btSelectAll.TabIndex = 10;
            this.btSelectAll.Text = "Select All";
            this.btSelectAll.UseVisualStyleBackColor = true;
            this.btSelectAll.Click += new EventHandler(this.btSelectAll_Click);

            // btClearAll
            this.btClearAll.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.btClearAll.Location = new Point(172, 236);
            this.btClearAll.Name = "btClearAll";
            this.btClearAll.Size = new Size(75, 23);
            this.btClearAll.TabIndex = 11;
            this.btClearAll.Text = "Clear All";
            this.btClearAll.UseVisualStyleBackColor = true;
            this.btClearAll.Click += new EventHandler(this.btClearAll_Click);

            // btCancel
            this.btCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.btCancel.DialogResult = DialogResult.Cancel;
            this.btCancel.Location = new Point(343, 236);
            this.btCancel.Name = "btCancel";
            this.btCancel.Size = new Size(75, 23);
            this.btCancel.TabIndex = 7;
            this.btCancel.Text = "Cancel";
            this.btCancel.UseVisualStyleBackColor = true;
            this.btCancel.Click += new EventHandler(this.btCancel_Click);

            // btOK
            this.btOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.btOK.Location = new Point(263, 236);
            this.btOK.Name = "btOK";
            this.btOK.Size = new Size(75, 23);
            this.btOK.TabIndex = 6;
            this.btOK.Text = "OK";
            this.btOK.UseVisualStyleBackColor = true;
            this.btOK.Click += new EventHandler(this.btOK_Click);

            // gridTags
            this.gridTags.AllowDragSelectedCols = true;
            this.gridTags.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.gridTags.BorderStyle = BorderStyle.FixedSingle;
            this.gridTags.Location = new Point(6, 8);
            this.gridTags.Name = "gridTags";
            this.gridTags.OptimizeInsertRemoveCells = true;
            this.gridTags.ShowCurrentCellBorderBehavior = GridShowCurrentCellBorder.GrayWhenLostFocus;
            this.gridTags.Size = new Size(412, 212);
            this.gridTags.SmartSizeBox = false;
            this.gridTags.SortBehavior = GridSortBehavior.DoubleClick;
            this.gridTags.TabIndex = 8;
            this.gridTags.Text = "gridDataBoundGrid1";
            this.gridTags.ThemesEnabled = true;
            this.gridTags.TransparentBackground = true;
            this.gridTags.UseListChangedEvent = true;

            // DeleteSymbolsDlg
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.btCancel;
            this.ClientSize = new Size(424, 266);
            this.Controls.Add(this.btHelp);
            this.Controls.Add(this.btSelectAll);
            this.Controls.Add(this.btClearAll);
            this.Controls.Add(this.btCancel);
            this.Controls.Add(this.btOK);
            this.Controls.Add(this.gridTags);
            this.FormBorderStyle = FormBorderStyle.SizableToolWindow;
            this.MinimizeBox = false;
            this.MinimumSize = new Size(440, 300);
            this.Name = "DeleteSymbolsDlg";
            this.Text = "DeleteSymbolsDlg";
            this.Load += new EventHandler(this.DeleteSymbolsDlg_Load);
            ((ISupportInitialize)this.gridTags).EndInit();
            this.ResumeLayout(false);
        }
    }
}
