/*
 * Runs a dialog in which address ranges from an AddressDB table are shown in a grid grouped by
 * Type, edited, checked, and then accepted or rolled back. The caller must call SetDataBase before
 * the form loads: it binds the grid, copies every row into m_SavedTable and expands one group, and
 * the Load handler then hooks the grid events and runs a first check. Each Type has one root row
 * (Root 0) that holds the outer range, plus sub-rows whose Root is their ID offset from that root.
 * CheckRanges tests the sub-rows against the root and against each other and records failures in
 * m_Errors by row ID. Cell styling reads m_Errors, m_SavedTable and m_SelDataRow to draw icons,
 * bold changed values and group captions; OK accepts only when there are no errors, and Cancel
 * writes the copy back.
 */
using System.Windows.Forms;
using ElveRo.PG5.SymbolDB;
using Syncfusion.Grouping;
using Syncfusion.Windows.Forms.Grid;
using Syncfusion.Windows.Forms.Grid.Grouping;
using System;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Text;
using System.Collections.Generic;
using System.Drawing;
using ElveRo.PG5.HelpManagement;
using ElveRo.PG5.LanguageManagement;

namespace ElveRo.PG5.SymbolManager
{
    public partial class AddressForm : Form
    {
        /// <summary>
        /// Error codes stored as values in m_Errors and also used as message keys of the form
        /// "@&lt;code&gt;". First and Last are exclusive bounds that the style handler uses to tell
        /// an error code from any other value.
        /// </summary>
        private enum Errors
        {
            First = 6599,
            FirstAddressOutOfRange = 6600,
            LastAddressOutOfRange = 6601,
            AddressCollision = 6602,
            NotEnoughSpace = 6603,
            FirstAddressInvalid = 6604,
            LastAddressInvalid = 6605,
            Last = 6606,
        }

        /// <summary>
        /// Warning codes in their own numeric block. Values outside the Errors bounds never get the
        /// error icon in grAddress_QueryCellStyleInfo.
        /// </summary>
        private enum Warnings
        {
            First = 6649,
            ItemOutOfRange = 6650,
            InvalidItemInRange = 6651,
            Last = 6652,
        }

        /// <summary>
        /// Action IDs written into the tables built by GetActionTable and GetItemActionTable.
        /// </summary>
        private enum Actions
        {
            None = 0,
            Clear = 1,
            Calculate = 2,
            Assign = 3
        }

        /// <summary>
        /// Its Language is set in SetLanguage and its help file list in btHelp_Click.
        /// </summary>
        private HelpManager helpMan = new HelpManager();
        /// <summary>
        /// Set only by SetDataBase, and almost every handler below reads it, so the form must not
        /// load before that call.
        /// </summary>
        private AddressDB m_DB = null;
        /// <summary>
        /// Binds the grid to the Address table of m_DB. It is created with the components
        /// container, so it is disposed with the form.
        /// </summary>
        private BindingSource addressBindingSource;
        /// <summary>
        /// Row under the current cell, updated after each selection change. The group caption of
        /// the same Type shows this row instead of the group's first row.
        /// </summary>
        private DataRow m_SelDataRow;
        /// <summary>
        /// Maps a row ID to one Errors code. Hashtable.Add throws on a repeated key, so each check
        /// pass clears it first.
        /// </summary>
        private Hashtable m_Errors = new Hashtable();
        /// <summary>
        /// Copy of the editable columns taken in SetDataBase. It is used to restore the rows on
        /// Cancel and to bold changed First, Last and BlockSize cells.
        /// </summary>
        private AddressDB.AddressDataTable m_SavedTable = new AddressDB.AddressDataTable();
        /// <summary>
        /// Public so a caller can supply one; SetLanguage creates one only when it is still null.
        /// Message lookups in the style handler and the OK handler need it, so SetLanguage must
        /// have run first.
        /// </summary>
        public LanguageManager languageManager;

        public AddressForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Creates the language manager if needed, applies the current language to this form's
        /// controls, and passes the same language to the help manager.
        /// </summary>
        public void SetLanguage()
        {
            if (languageManager == null)
            {
                languageManager = new LanguageManager(this);
            }
            languageManager.SetControlLanguage(this);
            helpMan.Language = languageManager.CurrentLanguage;
        }

        /// <summary>
        /// The order matters. The language comes first so messages are available, InitGrid needs
        /// m_DB, the copy must be taken before any edits, and the groups exist only after binding.
        /// All groups are collapsed and only the one whose key is sType is expanded, so sType
        /// should name a Type that is present in the table.
        /// </summary>
        public void SetDataBase(AddressDB DB, string sType)
        {
            SetLanguage();
            m_DB = DB;
            InitGrid();
            SaveValues(true);
            grAddress.Table.CollapseAllGroups();
            grAddress.Table.TopLevelGroup.Groups[sType].IsExpanded = true;
        }

        /// <summary>
        /// Binds the Address table, groups rows by Type, fixes the visible column order, and turns
        /// off adding, removing, sorting and resizing. The CustomCaption cell model is registered
        /// here so the style handler can assign it to group captions. Multi-row selection is turned
        /// on after EndInit; the Space-key toggling and CanResizeRow both read that selection.
        /// </summary>
        private void InitGrid()
        {
            addressBindingSource = new BindingSource(components);
            addressBindingSource.DataMember = "Address";
            addressBindingSource.DataSource = m_DB;
            grAddress.BeginInit();
            grAddress.DataSource = addressBindingSource;
            grAddress.TableDescriptor.AllowNew = false;
            grAddress.TableDescriptor.AllowRemove = false;
            grAddress.AllowDrop = true;
            grAddress.TableOptions.AllowDragColumns = true;
            grAddress.TableOptions.AllowDropDownCell = false;
            grAddress.TableOptions.AllowMultiColumnSort = false;
            grAddress.TableOptions.AllowSortColumns = false;
            grAddress.TableModel.Options.ResizeColsBehavior = GridResizeCellsBehavior.None;
            grAddress.TableModel.Options.ResizeRowsBehavior = GridResizeCellsBehavior.None;
            grAddress.TableModel.CellModels.Add("CustomCaption", new MyHeaderCellModel(grAddress.TableModel));
            grAddress.TableDescriptor.ChildGroupOptions.CaptionText = "{CategoryCaption}: {Category}";
            grAddress.TableDescriptor.ChildGroupOptions.IsExpandedInitialValue = true;
            // Grouping by Type gives one group per Type, keyed by the Type text; SetDataBase and
            // btOK_Click look groups up by that key.
            grAddress.TableDescriptor.GroupedColumns.AddRange(new SortColumnDescriptor[] { new SortColumnDescriptor("Type") });
            grAddress.TableDescriptor.TopLevelGroupOptions.ShowCaption = false;
            // columnsToolStripMenuItem_Click relies on this order when it reinserts Used, Dynamic
            // and Free at positions 3 to 5, directly after Last.
            grAddress.TableDescriptor.VisibleColumns.AddRange(new GridVisibleColumnDescriptor[] {
                new GridVisibleColumnDescriptor("Priority"),
                new GridVisibleColumnDescriptor("First"),
                new GridVisibleColumnDescriptor("Last"),
                new GridVisibleColumnDescriptor("Used"),
                new GridVisibleColumnDescriptor("Dynamic"),
                new GridVisibleColumnDescriptor("Free"),
                new GridVisibleColumnDescriptor("BlockSize"),
                new GridVisibleColumnDescriptor("Clear"),
                new GridVisibleColumnDescriptor("Assign"),
                });
            grAddress.EndInit();
            grAddress.TableOptions.ListBoxSelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
        }

        /// <summary>
        /// Called from the Load handler. SetColumnWidth runs last because the columns exist only
        /// once InitGrid has bound the data.
        /// </summary>
        private void SubscribeEvents()
        {
            grAddress.QueryCellStyleInfo += new Syncfusion.Windows.Forms.Grid.Grouping.GridTableCellStyleInfoEventHandler(grAddress_QueryCellStyleInfo);
            grAddress.TableControlCellButtonClicked += new Syncfusion.Windows.Forms.Grid.Grouping.GridTableControlCellButtonClickedEventHandler(grAddress_TableControlCellButtonClicked);
            grAddress.TableModel.SelectionChanged += new Syncfusion.Windows.Forms.Grid.GridSelectionChangedEventHandler(TableModel_SelectionChanged);
            grAddress.TableModel.QueryCoveredRange += new GridQueryCoveredRangeEventHandler(TableModel_QueryCoveredRange);
            grAddress.Table.GroupExpanded += new Syncfusion.Grouping.GroupEventHandler(Table_GroupExpanded);
            grAddress.TableControl.KeyDown += new KeyEventHandler(OnKeyDown);
            grAddress.TableControlCheckBoxClick += new GridTableControlCellClickEventHandler(grAddress_TableControlCheckBoxClick);
            SetColumnWidth();
        }

        /// <summary>
        /// Removes the same handlers that SubscribeEvents adds. A new delegate to the same method
        /// equals the one that was added, so each removal matches.
        /// </summary>
        private void UnSubscribeEvents()
        {
            grAddress.QueryCellStyleInfo -= new Syncfusion.Windows.Forms.Grid.Grouping.GridTableCellStyleInfoEventHandler(grAddress_QueryCellStyleInfo);
            grAddress.TableControlCellButtonClicked -= new Syncfusion.Windows.Forms.Grid.Grouping.GridTableControlCellButtonClickedEventHandler(grAddress_TableControlCellButtonClicked);
            grAddress.TableModel.SelectionChanged -= new Syncfusion.Windows.Forms.Grid.GridSelectionChangedEventHandler(TableModel_SelectionChanged);
            grAddress.TableModel.QueryCoveredRange -= new GridQueryCoveredRangeEventHandler(TableModel_QueryCoveredRange);
            grAddress.Table.GroupExpanded -= new Syncfusion.Grouping.GroupEventHandler(Table_GroupExpanded);
            grAddress.TableControl.KeyDown -= new KeyEventHandler(OnKeyDown);
            grAddress.TableControlCheckBoxClick -= new GridTableControlCellClickEventHandler(grAddress_TableControlCheckBoxClick);
        }

        /// <summary>
        /// Widths in pixels for the columns listed in InitGrid. columnsToolStripMenuItem_Click
        /// later switches BlockSize between 100 and 250.
        /// </summary>
        private void SetColumnWidth()
        {
            grAddress.TableDescriptor.Columns["Priority"].Width = 40;
            grAddress.TableDescriptor.Columns["First"].Width = 50;
            grAddress.TableDescriptor.Columns["Last"].Width = 50;
            grAddress.TableDescriptor.Columns["Used"].Width = 50;
            grAddress.TableDescriptor.Columns["Dynamic"].Width = 50;
            grAddress.TableDescriptor.Columns["Free"].Width = 50;
            grAddress.TableDescriptor.Columns["BlockSize"].Width = 100;
            grAddress.TableDescriptor.Columns["Clear"].Width = 40;
            grAddress.TableDescriptor.Columns["Assign"].Width = 40;
        }

        /// <summary>
        /// Handles Ctrl with numpad plus and minus, Down, Tab and Space for the grid. Tab walks the
        /// cells left to right and wraps to column 2 of the next row after column 10. It leaves the
        /// grid for the Help button when there is no current cell, when it reaches column 10 on the
        /// last visible row or the last row, or when the last visible row has no record. Space is
        /// not marked handled, so the key also goes on to the grid's own handling after the
        /// toggling below.
        /// </summary>
        private void OnKeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Add && e.Control)
            {
                ExpandAllHandler();
                e.Handled = true;
                return;
            }
            else if (e.KeyCode == Keys.Subtract && e.Control)
            {
                CollapseAllHandler();
                e.Handled = true;
                return;
            }
            else if (e.KeyCode == Keys.Down)
            {
                grAddress.TableControl.CurrentCell.MoveDown(1, false);
                e.Handled = true;
                return;
            }
            else if (e.KeyCode == Keys.Tab)
            {
                if (grAddress.TableControl.CurrentCell.ColIndex == -1 || grAddress.TableControl.CurrentCell.RowIndex == -1)
                {
                    btHelp.Focus();
                }
                else if (grAddress.TableControl.ViewLayout.LastVisibleRow == grAddress.TableControl.CurrentCell.RowIndex)
                {
                    // A row without a record ends the tab walk at the Help button.
                    Record rec = grAddress.TableControl.Model[grAddress.TableControl.CurrentCell.RowIndex, 2].TableCellIdentity.DisplayElement.ParentRecord;
                    if (rec == null || grAddress.TableControl.CurrentCell.ColIndex == 10)
                    {
                        btHelp.Focus();
                    }
                    else
                    {
                        grAddress.TableControl.CurrentCell.MoveRight(1, false);
                    }
                }
                else if (grAddress.TableControl.CurrentCell != null && grAddress.TableControl.CurrentCell.RowIndex == grAddress.TableControl.Model.RowCount &&
                    grAddress.TableControl.CurrentCell.ColIndex == 10)
                {
                    btHelp.Focus();
                }
                else if (grAddress.TableControl.CurrentCell.ColIndex == 10)
                {
                    // After column 10, move down one row and start again at column 2.
                    grAddress.TableControl.CurrentCell.MoveDown(1, false);
                    grAddress.TableControl.CurrentCell.MoveTo(grAddress.TableControl.CurrentCell.RowIndex, 2);
                }
                else if (grAddress.TableControl.CurrentCell.ColIndex == 1 && 
                        grAddress.TableControl.Model[grAddress.TableControl.CurrentCell.RowIndex, grAddress.TableControl.CurrentCell.ColIndex].CellType == "PushButton")
                {
                    grAddress.TableControl.CurrentCell.MoveDown(1, false);
                }
                else
                {
                    grAddress.TableControl.CurrentCell.MoveRight(1, false);
                }
                e.Handled = true;
            }
            // Space toggles Clear, and Shift+Space toggles Assign, on every selected sub-row; root
            // rows and rows without a record are skipped. The first sub-row met sets the direction
            // for all of them: if its flag is set, all are cleared, otherwise all are set.
            // Example: selected rows with Clear true, false, true give iSelection 1, and all three
            // become false.
            if (e.KeyCode == Keys.Space)
            {
                // Only whole-row selections are read; each range covers grid rows Top to Bottom
                // inclusive.
                Syncfusion.Windows.Forms.Grid.GridRangeInfoList selList = grAddress.TableControl.Selections.GetSelectedRows(false, false);
                // Stays 0 until the first sub-row is seen; then 1 means uncheck and 2 means check.
                int iSelection = 0;
                foreach (Syncfusion.Windows.Forms.Grid.GridRangeInfo selRange in selList)
                {
                    for (int i = selRange.Top; i <= selRange.Bottom; i++)
                    {
                        Record rec = grAddress.TableControl.Model[i, 2].TableCellIdentity.DisplayElement.ParentRecord;
                        if (!e.Shift)
                        {
                            if (rec != null && (int)rec.GetValue("Root") != 0)
                            {
                                if (iSelection == 0)
                                {
                                    //if the current state is checked, then make the action to be used is uncheck
                                    if ((bool)rec.GetValue("Clear"))
                                    {
                                        iSelection = 1;
                                    }
                                    else
                                    {
                                        iSelection = 2;
                                    }
                                }
                                if (iSelection == 1)
                                {
                                    //uncheck select the items
                                    rec.SetValue("Clear", false);
                                }
                                else
                                {
                                    //check the select the items
                                    rec.SetValue("Clear", true);
                                }
                            }
                        }
                        else
                        {
                            if (rec != null && (int)rec.GetValue("Root") != 0)
                            {
                                if (iSelection == 0)
                                {
                                    //if the current state is checked, then make the action to be used is uncheck
                                    if ((bool)rec.GetValue("Assign"))
                                    {
                                        iSelection = 1;
                                    }
                                    else
                                    {
                                        iSelection = 2;
                                    }
                                }
                                if (iSelection == 1)
                                {
                                    //uncheck select the items
                                    rec.SetValue("Assign", false);
                                }
                                else
                                {
                                    //check the select the items
                                    rec.SetValue("Assign", true);
                                }
                            }
                        }
                    }
                }
            }
        }

        private void Table_GroupExpanded(object sender, Syncfusion.Grouping.GroupEventArgs e)
        {
        }

        /// <summary>
        /// For data rows below the header rows whose column-2 text starts with "All", marks the
        /// covered-range query as handled without setting a range.
        /// </summary>
        private void TableModel_QueryCoveredRange(object sender, Syncfusion.Windows.Forms.Grid.GridQueryCoveredRangeEventArgs e)
        {
            if (e.RowIndex > grAddress.TableModel.Rows.HeaderCount &&
                grAddress.TableModel[e.RowIndex, 2].Text.StartsWith("All"))
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// A checkbox click on a root row (Root 0) writes the opposite of the root's stored value
        /// into that column for every sub-row of the same Type with BlockSize above 0. Clicks on
        /// sub-rows get no extra work here. The column name comes from the clicked cell, so the
        /// same code serves whichever checkbox column was clicked.
        /// </summary>
        void grAddress_TableControlCheckBoxClick(object sender, GridTableControlCellClickEventArgs e)
        {
            GridCurrentCell curr_cell = this.grAddress.TableControl.CurrentCell;
            if (curr_cell != null)
            {
                // Ensure we are not in editmode. If we are in editmode we first need to end edit in order
                // to save the changes made in edit control to the gridmodels current cell.
                curr_cell.EndEdit();
            }
            Record rec = e.TableControl.Model[e.Inner.RowIndex, e.Inner.ColIndex].TableCellIdentity.DisplayElement.ParentRecord;
            if (rec != null)
            {
                string sColumn = e.TableControl.Model[e.Inner.RowIndex, e.Inner.ColIndex].TableCellIdentity.Column.Name;
                bool bChecked = (bool)rec.GetValue(sColumn);
                // Rows whose Root is DBNull are ignored.
                if (rec.GetValue("Root") != DBNull.Value)
                {
                    if ((int)rec.GetValue("Root") == 0)
                    {
                        foreach (DataRow row in m_DB.Address.Rows)
                        {
                            // Same filter as SetAllCheckBoxStates, limited to one Type: root rows
                            // and rows with BlockSize 0 are never changed.
                            if ((int)row["Root"] != 0 && (int)row["BlockSize"] > 0 && string.Compare(row["Type"].ToString(), rec.GetValue("Type").ToString()) == 0)
                            {
                                row[sColumn] = !bChecked;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Handles the Calculate Ranges push button that the style handler puts in the BlockSize
        /// cell of root rows. Ranges for the root's Type are recalculated only when Free is at
        /// least 0, First is above 0 and Last is below LastUsed. Otherwise the errors are checked
        /// again, the grid is redrawn and a beep plays. Example: a root with First 0 beeps even if
        /// its other values pass.
        /// </summary>
        void grAddress_TableControlCellButtonClicked(object sender, Syncfusion.Windows.Forms.Grid.Grouping.GridTableControlCellButtonClickedEventArgs e)
        {
            GridCurrentCell curr_cell = this.grAddress.TableControl.CurrentCell;
            if (curr_cell != null)
            {
                // Ensure we are not in editmode. If we are in editmode we first need to end edit in order
                // to save the changes made in edit control to the gridmodels current cell.
                curr_cell.EndEdit();
            }
            Record rec = e.TableControl.Model[e.Inner.RowIndex, e.Inner.ColIndex].TableCellIdentity.DisplayElement.ParentRecord;
            if (rec != null)
            {
                if (((int)rec.GetValue("Free") >= 0) && (int)rec.GetValue("First") > 0 && (int)rec.GetValue("Last") < (int)rec.GetValue("LastUsed"))
                {
                    m_DB.CalculateRanges(rec.GetValue("Type").ToString());
                    // After the recalculation the whole error map is rebuilt. When errors remain,
                    // the grid is refreshed so their icons show.
                    m_Errors.Clear();
                    if (HasAddressErrors())
                    {
                        grAddress.Refresh();
                        return;
                    }
                }
                else
                {
                    HasAddressErrors();
                    grAddress.Refresh();
                    System.Media.SystemSounds.Hand.Play();
                }
            }
        }

        /// <summary>
        /// Commits any pending edit and defers the current-row lookup with BeginInvoke, so the
        /// lookup runs on the UI thread after this event has returned. Exceptions raised here are
        /// caught and dropped.
        /// </summary>
        void TableModel_SelectionChanged(object sender, Syncfusion.Windows.Forms.Grid.GridSelectionChangedEventArgs e)
        {
            try
            {
                GridCurrentCell curr_cell = this.grAddress.TableControl.CurrentCell;
                if (curr_cell != null)
                {
                    // Ensure we are not in editmode. If we are in editmode we first need to end edit in order
                    // to save the changes made in edit control to the gridmodels current cell.
                    curr_cell.EndEdit();
                }
                this.BeginInvoke(new MethodInvoker(TableControlCurrentCellChanged));
            }
            catch
            {
            }
        }

        /// <summary>
        /// Resolves the row under the current cell to the DataRow with the same ID, or to null when
        /// there is no cell or no record there. It then redraws so the group captions pick up the
        /// new m_SelDataRow.
        /// </summary>
        void TableControlCurrentCellChanged()
        {
            GridCurrentCell curr_cell = this.grAddress.TableControl.CurrentCell;

            if (curr_cell != null)
            {
                Record curr_rec = grAddress.TableControl.Model[curr_cell.RowIndex, 2].TableCellIdentity.DisplayElement.ParentRecord;
                if (curr_rec != null)
                {
                    m_SelDataRow = m_DB.Address.FindByID((int)curr_rec.GetValue("ID"));
                }
                else m_SelDataRow = null;
            }
            else m_SelDataRow = null;
            grAddress.Refresh();
        }

        /// <summary>
        /// Styles each cell as the grid asks for it. Group captions below the top level get the
        /// CustomCaption model with a DataRow in Tag. Data cells get, in this order: used-address
        /// tooltips, bold text for values that differ from the copy, an error icon and message, a
        /// yellow background on root rows, grey read-only statistics columns, a Calculate Ranges
        /// button in the root's BlockSize cell, and blanked read-only cells on sub-rows with
        /// BlockSize 0. Later steps override earlier ones when they set the same property.
        /// </summary>
        void grAddress_QueryCellStyleInfo(object sender, GridTableCellStyleInfoEventArgs e)
        {
            Record curr_rec = e.TableCellIdentity.DisplayElement.ParentRecord;
            if (e.TableCellIdentity.TableCellType == GridTableCellType.CaptionText && e.TableCellIdentity.DisplayElement.GroupLevel > 0)
            {
                e.Style.CellType = "CustomCaption";
                // Categories are matched ignoring case. When the selected row belongs to another
                // Type, the caption shows the first row of its own Type.
                if (m_SelDataRow != null && string.Compare((string)m_SelDataRow["Type"], (string)e.TableCellIdentity.DisplayElement.ParentGroup.Category, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    e.Style.Tag = m_SelDataRow;
                }
                else
                {
                    e.Style.Tag = GetFirstRecord((string)e.TableCellIdentity.DisplayElement.ParentGroup.Category);
                }
            }
            else if (e.TableCellIdentity.Column != null)
            {
                string colName = e.TableCellIdentity.Column.Name;

                //Set the Tool Tips if the addresses are locked by a PLC program
                if (curr_rec != null)
                {
                    // A FirstUsed or LastUsed that is DBNull or -1 or lower gets no tooltip.
                    // Otherwise the number is inserted into the localized @USEDADDRESS text.
                    if ((colName == "First") && (int)curr_rec.GetValue("Root") != 0 && curr_rec.GetValue("FirstUsed") != DBNull.Value && (int)curr_rec.GetValue("FirstUsed") > -1)
                    {
                        e.Style.CellTipText = string.Format(languageManager.GetMessage("@USEDADDRESS"), (int)curr_rec.GetValue("FirstUsed"));
                    }
                    if ((colName == "Last") && (int)curr_rec.GetValue("Root") != 0 && curr_rec.GetValue("LastUsed") != DBNull.Value && (int)curr_rec.GetValue("LastUsed") > -1)
                    {
                        e.Style.CellTipText = string.Format(languageManager.GetMessage("@USEDADDRESS"), (int)curr_rec.GetValue("LastUsed"));
                    }
                }
                //Set the bold characterstics for text if it has been changed for a item
                if (curr_rec != null)
                {
                    // Values are compared as strings against the row with the same ID in
                    // m_SavedTable; a row with no saved copy is never bold.
                    if ((colName == "First") || (colName == "Last") || (colName == "BlockSize"))
                    {
                        DataRow originalRow = m_SavedTable.FindByID((int)curr_rec.GetValue("ID"));
                        if ((originalRow != null) && (originalRow[colName].ToString() != curr_rec.GetValue(colName).ToString()))
                        {
                            e.Style.Font.Bold = true;
                        }
                        else
                        {
                            e.Style.Font.Bold = false;
                        }
                    }
                }
                //Set the warning/error icon if an item contains illegal settings
                if ((curr_rec != null) && m_Errors.ContainsKey(curr_rec.GetValue("ID")))
                {
                    e.Style.Tag = iconList;
                    e.Style.ImageList = iconList;
                    int iImageIndex = (int)m_Errors[curr_rec.GetValue("ID")];
                    if (iImageIndex < (int)Errors.Last && iImageIndex > (int)Errors.First && e.TableCellIdentity.ColIndex == GetErrorColumnIndex(iImageIndex))
                    {
                        e.Style.ImageIndex = 10;
                        e.Style.CellTipText = languageManager.GetMessage(string.Format("@{0}", iImageIndex.ToString()));
                    }
                }
                else
                {
                    // No errors for this particular cell so set tag to zero
                    e.Style.Tag = 0;
                }
                // Root rows are tinted yellow; the steps below can still recolour some of their
                // columns.
                if (curr_rec != null && (curr_rec.GetValue("Root") != DBNull.Value) && (int)curr_rec.GetValue("Root") == 0)
                {
                    e.Style.BackColor = System.Drawing.Color.LightYellow;
                }
                // These four columns are grey and read-only on every row, root rows included.
                if ((colName == "Used" || colName == "Free" || colName == "Dynamic" || colName == "Priority") )
                {
                    e.Style.BackColor = System.Drawing.Color.LightGray;
                    e.Style.ReadOnly = true;
                }
                // Only root rows get the push button that grAddress_TableControlCellButtonClicked
                // handles.
                if (colName == "BlockSize" && curr_rec != null && (curr_rec.GetValue("Root") != DBNull.Value) && (int)curr_rec.GetValue("Root") == 0)
                {
                    e.Style.CellType = "PushButton";
                    e.Style.Description = "Calculate Ranges";
                }
                // Root rows return here, so their flag and range cells keep the styling set above.
                // A sub-row with BlockSize 0 gets these five cells blanked, grey and read-only,
                // which matches the BlockSize above 0 filter used when flags are toggled in bulk.
                if ((colName == "Clear") || (colName == "Assign") || (colName == "First") || (colName == "Last") || (colName == "Free"))
                {
                    if (curr_rec != null && (curr_rec.GetValue("Root") != DBNull.Value))
                    {
                        // If this is a root element, then we can't do anything with it, so don't bother.
                        if ((int)curr_rec.GetValue("Root") == 0)
                        {
                            return;
                        }

                        if ((int)curr_rec.GetValue("BlockSize") == 0)
                        {
                            e.Style.CellType = "Static";
                            e.Style.Text = "";
                            e.Style.BackColor = System.Drawing.Color.LightGray;
                            e.Style.ReadOnly = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Scans the rows in table order and returns the first whose Type matches pCategory,
        /// ignoring case; returns null if none matches.
        /// </summary>
        DataRow GetFirstRecord(string pCategory)
        {
            for (int i = 0; i < m_DB.Address.Rows.Count; i++)
            {
                DataRow row = m_DB.Address.Rows[i];
                if (row != null && row["Type"] != DBNull.Value && string.Compare((string)row["Type"], pCategory, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    return row;
                }
            }
            return null;
        }

        /// <summary>
        /// Picks the grid column that carries the error icon for a code: 3 for
        /// FirstAddressOutOfRange and AddressCollision, 4 for LastAddressOutOfRange and
        /// NotEnoughSpace, and 2 for every other code, including the two root-row codes.
        /// </summary>
        int GetErrorColumnIndex(int ErrorID)
        {
            switch (ErrorID)
            {
                case (int)Errors.FirstAddressOutOfRange:
                case (int)Errors.AddressCollision:
                    return 3;
                case (int)Errors.LastAddressOutOfRange:
                case (int)Errors.NotEnoughSpace:
                    return 4;
                default:
                    return 2;
            }
        }

        /// <summary>
        /// Builds a new table on each call. The columns are added without a type, so they hold
        /// strings and ActionID keeps the enum numbers as text, for example "2" for Calculate.
        /// </summary>
        public DataView GetActionTable()
        {
            DataTable actionTable = new DataTable("ActionTable");
            actionTable.Columns.Add("Action");
            actionTable.Columns.Add("ActionID");

            actionTable.Rows.Add(new object[] { "", (int)Actions.None });
            actionTable.Rows.Add(new object[] { "Clear adresses", (int)Actions.Clear });
            actionTable.Rows.Add(new object[] { "Assign Ranges", (int)Actions.Calculate });
            return actionTable.DefaultView;
        }


        /// <summary>
        /// Same shape as GetActionTable, but the last entry is Assign instead of Calculate.
        /// </summary>
        public DataView GetItemActionTable()
        {
            DataTable actionTable = new DataTable("ActionTable");
            actionTable.Columns.Add("Action");
            actionTable.Columns.Add("ActionID");

            actionTable.Rows.Add(new object[] { "", (int)Actions.None });
            actionTable.Rows.Add(new object[] { "Clear adresses", (int)Actions.Clear });
            actionTable.Rows.Add(new object[] { "Assign adresses", (int)Actions.Assign });
            return actionTable.DefaultView;
        }
            
        //Create the "Range Definition" Environment Menu
        private void selectAllToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SetAllCheckBoxStates(true);
        }

        private void clearAllToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SetAllCheckBoxStates(false);
        }

        /// <summary>
        /// Sets both Clear and Assign on every sub-row with BlockSize above 0; root rows and
        /// zero-size rows are left unchanged. The Select All and Clear All buttons and menu items
        /// all call this.
        /// </summary>
        private void SetAllCheckBoxStates(bool bValue)
        {
            foreach (DataRow row in m_DB.Address.Rows)
            {
                if ((int)row["Root"] != 0 && (int)row["BlockSize"] > 0)
                {
                    row["Clear"] = bValue;
                    row["Assign"] = bValue;
                }
            }
        }

        /// <summary>
        /// Returns the record under the current cell when it is a root row (Root 0); otherwise
        /// returns null.
        /// </summary>
        private Record IsRootItemSelected()
        {
            if (grAddress.TableControl.CurrentCell != null)
            {
                Record record = grAddress.TableControl.Model[grAddress.TableControl.CurrentCell.RowIndex, 2].TableCellIdentity.DisplayElement.ParentRecord;
                if (record != null && (int)record.GetValue("Root") == 0)
                {
                    return record;
                }
            }
            return null;
        }
            
        /// <summary>
        /// Sets the selected root's range to FirstUsed through LastUsed - 1. Example: FirstUsed 100
        /// and LastUsed 200 give First 100 and Last 199, which passes the Last-below-LastUsed test
        /// in CheckRanges.
        /// </summary>
        private void setStaticRangeToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Record curr_rec = IsRootItemSelected();
            if (curr_rec != null)
            {
                curr_rec.SetValue("First", (int)curr_rec.GetValue("FirstUsed"));
                curr_rec.SetValue("Last", (int)curr_rec.GetValue("LastUsed") - 1);
            }
        }

        private void btClearAll_Click(object sender, EventArgs e)
        {
            SetAllCheckBoxStates(false);
        }

        private void btSelectAll_Click(object sender, EventArgs e)
        {
            SetAllCheckBoxStates(true);
        }

        private void expandAllToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ExpandAllHandler();
        }

        private void ExpandAllHandler()
        {
            grAddress.Table.ExpandAllGroups();
        }

        private void collapseAllToolStripMenuItem_Click(object sender, EventArgs e)
        {
            CollapseAllHandler();
        }

        private void CollapseAllHandler()
        {
            grAddress.Table.CollapseAllGroups();
        }

        /// <summary>
        /// Works out the menu state each time the menu opens. Increase needs exactly one selected
        /// sub-row with BlockSize above 0. Decrease also needs Free minus BlockSize above 0, and
        /// the &amp;&amp; keeps rec from being read when no such row is selected. Example: Free 25
        /// with BlockSize 10 enables Decrease; Free 10 does not.
        /// </summary>
        private void gridMenu_Opening(object sender, CancelEventArgs e)
        {
            columnsToolStripMenuItem.Checked = grAddress.TableDescriptor.VisibleColumns.Contains("Free");
            Record rec;
            bool rowDescriptorSelected = CanResizeRow(out rec);
            setStaticRangeToolStripMenuItem.Enabled = !(IsRootItemSelected() == null);
            increasemnu.Enabled = rowDescriptorSelected;
            decreasemnu.Enabled = rowDescriptorSelected && ((int)rec.GetValue("Free") - (int)rec.GetValue("BlockSize")) > 0;
        }

        /// <summary>
        /// Shows or hides Used, Dynamic and Free together, and widens BlockSize to 250 while they
        /// are hidden. Statistics shows as checked while Free is visible.
        /// </summary>
        private void columnsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (grAddress.TableDescriptor.VisibleColumns.Contains("Free"))
            {
                grAddress.TableDescriptor.VisibleColumns.Remove("Free");
                grAddress.TableDescriptor.VisibleColumns.Remove("Used");
                grAddress.TableDescriptor.VisibleColumns.Remove("Dynamic");
                grAddress.TableDescriptor.Columns["BlockSize"].Width = 250;
            }
            else
            {
                grAddress.TableDescriptor.Columns["BlockSize"].Width = 100;
                grAddress.TableDescriptor.VisibleColumns.Insert(3, "Used");
                grAddress.TableDescriptor.VisibleColumns.Insert(4, "Dynamic");
                grAddress.TableDescriptor.VisibleColumns.Insert(5, "Free");
            }
        }

        /// <summary>
        /// Returns true only when the selection is one range covering one grid row whose record is
        /// a sub-row (Root above 0) with BlockSize above 0. rec is set whenever exactly one row is
        /// selected, even when the result is false.
        /// </summary>
        bool CanResizeRow(out Record rec)
        {
            GridRangeInfoList selList = grAddress.TableControl.Selections.GetSelectedRows(false, false);
            rec = null;
            if (selList.Count == 1)
            {
                GridRangeInfo range = selList[0];
                if (range.Top == range.Bottom)
                {
                    rec = grAddress.TableControl.Model[range.Top, 2].TableCellIdentity.DisplayElement.ParentRecord;
                    if (rec != null && rec.GetValue("Root") != DBNull.Value && (int)rec.GetValue("Root") > 0 && (int)rec.GetValue("BlockSize") > 0)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the next sub-row after ID in the same Type that has BlockSize above 0, or null.
        /// IDs are walked upward one at a time, skipping zero-size rows and stopping at a missing
        /// ID or the next root row (Root 0), so the walk relies on each Type's rows having
        /// consecutive IDs after its root. iRangeEnd is the Last of the root found at ID - Root, or
        /// 0 if either row is missing.
        /// </summary>
        private DataRow GetNextRangeRow(int ID, out int iRangeEnd)
        {
            DataRow row = m_DB.Address.FindByID(ID);
            iRangeEnd = 0;
            if (row != null)
            {
                DataRow rootRow = m_DB.Address.FindByID(ID - (int)row["Root"]);
                if (rootRow != null)
                {
                    iRangeEnd = (int)rootRow["Last"];
                }
            }
            DataRow nextRow = null;
            while (true)
            {
                nextRow = m_DB.Address.FindByID(++ID);
                if (nextRow == null || ((int)nextRow["Root"] == 0))
                {
                    nextRow = null;
                    break;
                }
                if ((int)nextRow["BlockSize"] > 0)
                {
                    break;
                }
            }
            return nextRow;
        }

        /// <summary>
        /// Grows the selected sub-row by one BlockSize and moves the next sub-row's start by the
        /// same amount. This happens only when the new Last stays below the limit, which is the
        /// next row's First + Free, or the root's Last when there is no next row. Example: Last 99,
        /// BlockSize 10, next First 100 and Free 20 give a limit of 120, which is above 109, so
        /// Last becomes 109 and the next First becomes 110.
        /// </summary>
        private void increasemnu_Click(object sender, EventArgs e)
        {
            Record rec;
            bool rowDescriptorSelected = CanResizeRow(out rec);

            if (rowDescriptorSelected)
            {
                int iRecordID = (int)rec.GetValue("ID");
                DataRow row = m_DB.Address.FindByID(iRecordID);
                int iRangeEnd = 0;
                DataRow nextRow = GetNextRangeRow(iRecordID, out iRangeEnd);
                if (nextRow != null)
                {
                    iRangeEnd = (int)nextRow["First"] + (int)nextRow["Free"];
                }
                if (row != null && iRangeEnd > (int)row["Last"] + (int)row["BlockSize"])
                {
                    row["Last"] = (int)row["Last"] + (int)row["BlockSize"];
                    if (nextRow != null)
                    {
                        nextRow["First"] = (int)nextRow["First"] + (int)row["BlockSize"];
                    }
                }
            }
        }

        /// <summary>
        /// Shrinks the selected sub-row by one BlockSize and moves the next sub-row's First back by
        /// the same amount, but only while Free minus BlockSize stays above 0. Example: Free 25,
        /// BlockSize 10 and Last 109 give Last 99.
        /// </summary>
        private void decreasemnu_Click(object sender, EventArgs e)
        {
            Record rec;
            bool rowDescriptorSelected = CanResizeRow(out rec);
            if (rowDescriptorSelected)
            {
                int iRecordID = (int)rec.GetValue("ID");
                DataRow row = m_DB.Address.FindByID(iRecordID);
                int iRangeEnd = 0;
                DataRow nextRow = GetNextRangeRow(iRecordID, out iRangeEnd);
                if (row != null && ((int)row["Free"] - (int)row["BlockSize"]) > 0)
                {
                    row["Last"] = (int)row["Last"] - (int)row["BlockSize"];
                    if (nextRow != null)
                    {
                        nextRow["First"] = (int)nextRow["First"] - (int)row["BlockSize"];
                    }
                }
            }
        }

        /// <summary>
        /// Checks every Type and expands the group of each Type that gained errors, then closes
        /// with OK only when none were found. Otherwise it lists one localized message per row in
        /// error, refreshes so the icons show, and beeps. Setting DialogResult closes a modal form.
        /// </summary>
        private void btOK_Click(object sender, EventArgs e)
        {
            //Clear the errors to specify a new error as there might have passed palcess
            m_Errors.Clear();
            DataRow[] rows = m_DB.Address.Select("Root = 0");
            foreach (DataRow row in rows)
            {
                // CheckRanges returns false when this Type added entries to m_Errors.
                if (!CheckRanges((string)row["Type"]))
                {
                    grAddress.Table.TopLevelGroup.Groups[(string)row["Type"]].IsExpanded = true;
                }
            }
            if (m_Errors.Count == 0)
            {
                DialogResult = System.Windows.Forms.DialogResult.OK;
            }
            else
            {
                StringBuilder sbErrors = new StringBuilder();
                sbErrors.AppendFormat("{0}\n\n", languageManager.GetMessage(string.Format("@RANGEERRORS")));
                // The messages come from the stored codes, so two rows with the same error produce
                // the same line twice.
                foreach (int key in m_Errors.Keys)
                {
                    int iError = (int)m_Errors[key];
                    sbErrors.AppendFormat("{0}\n", languageManager.GetMessage(string.Format("@{0}", iError.ToString())));
                }
                MessageBox.Show(sbErrors.ToString(), "Address Range Definition", MessageBoxButtons.OK, MessageBoxIcon.Error);
                grAddress.Refresh();
                System.Media.SystemSounds.Hand.Play();
            }
        }

        /// <summary>
        /// Writes the saved copy back over every editable column before closing, which undoes the
        /// edits made in the dialog.
        /// </summary>
        private void btCancel_Click(object sender, EventArgs e)
        {
            SaveValues(false);
            DialogResult = System.Windows.Forms.DialogResult.Cancel;
        }
        
        /// <summary>
        /// Rebuilds m_Errors from scratch by checking each Type that has a root row, and returns
        /// true when any row is in error.
        /// </summary>
        private bool HasAddressErrors()
        {
            //Clear the errors to specify a new error as there might have passed palcess
            m_Errors.Clear();
            DataRow[] rows = m_DB.Address.Select("Root = 0");
            foreach (DataRow row in rows)
            {
                CheckRanges((string)row["Type"]);
            }
            return m_Errors.Count > 0;
        }
               
        /// <summary>
        /// Checks one Type, with rows sorted so the root (Root 0) comes first. The root is invalid
        /// when First is negative or when Last is not below LastUsed. Each sub-row with BlockSize
        /// above 0 must lie inside the root's First..Last, start after the previous checked
        /// sub-row's Last, and have Last - First - 1 of at least Used; only the first failing test
        /// is recorded. Returns true when no new errors were added, and a Type with only a root row
        /// is not checked.
        /// </summary>
        private bool CheckRanges(string sType)
        {
            int prevErrors = m_Errors.Count;
            // Find all the root and sub-elements for a particular item. Sort by the order ont he root element.
            DataRow[] Rows = m_DB.Address.Select(string.Format("Type LIKE '{0}'", (sType ?? string.Empty).Replace("'", "''")), "Root ASC");
            if (Rows.Length > 1)
            {
                int iFirst = (int)Rows[0]["First"];
                int iLast = (int)Rows[0]["Last"];
                if (iFirst < 0)
                {
                    m_Errors.Add(Rows[0]["ID"], (int)Errors.FirstAddressInvalid);
                }
                else if (iLast >= (int)Rows[0]["LastUsed"])
                {
                    m_Errors.Add(Rows[0]["ID"], (int)Errors.LastAddressInvalid);
                }
                // Starts just before the root's First, so the first sub-row may begin exactly at
                // First without a collision.
                int iLastUsed = iFirst - 1;
                // Example with a root of 0..99: sub-rows 0..49 and 50..99 pass; 0..49 followed by
                // 40..99 gives AddressCollision on the second, since 49 >= 40.
                for (int i = 1; i < Rows.Length; i++)
                {
                    // Check is we don't have any illegal results
                    if ((int)Rows[i]["BlockSize"] > 0)
                    {
                        // An exception while checking a row skips the rest of that row's checks
                        // and leaves iLastUsed unchanged.
                        try
                        {
                            if (iFirst > (int)Rows[i]["First"])
                            {
                                m_Errors.Add(Rows[i]["ID"], (int)Errors.FirstAddressOutOfRange);
                            }
                            else if (iLast < (int)Rows[i]["Last"])
                            {
                                m_Errors.Add(Rows[i]["ID"], (int)Errors.LastAddressOutOfRange);
                            }
                            else if (iLastUsed >= (int)Rows[i]["First"])
                            {
                                m_Errors.Add(Rows[i]["ID"], (int)Errors.AddressCollision);
                            }
                            else if ((((int)Rows[i]["Last"] - (int)Rows[i]["First"]) - 1) < ((int)Rows[i]["Used"]))
                            {
                                m_Errors.Add(Rows[i]["ID"], (int)Errors.NotEnoughSpace);
                            }
                            iLastUsed = (int)Rows[i]["Last"];
                        }
                        catch
                        {
                        }
                    }
                }
            }
            return prevErrors == m_Errors.Count;
        }

        /// <summary>
        /// With true, appends a copy of every editable column of every row to m_SavedTable; with
        /// false, copies those columns back into the row with the same ID. Read-only columns are
        /// skipped in both directions. The restore looks up every current row by ID, so it relies
        /// on the row set being unchanged; the grid itself allows no new or removed rows.
        /// </summary>
        void SaveValues(bool bCopyFromDB)
        {
            DataRow currentRow;
            if (bCopyFromDB)
            {
                foreach (DataRow row in m_DB.Address.Rows)
                {
                    DataRow newRow = m_SavedTable.NewRow();
                    foreach (DataColumn column in m_DB.Address.Columns)
                    {
                        if (!column.ReadOnly) newRow[column.ColumnName] = row[column.ColumnName];
                    }
                    m_SavedTable.Rows.Add(newRow);
                }
            }
            else
            {
                foreach (DataRow row in m_DB.Address.Rows)
                {
                    currentRow = m_SavedTable.FindByID((int)row["ID"]);
                    foreach (DataColumn column in m_DB.Address.Columns)
                    {
                        if (!column.ReadOnly) row[column.ColumnName] = currentRow[column.ColumnName];
                    }
                }
            }
        }

        /// <summary>
        /// Hooks the grid events, restores the saved window placement and marks any existing
        /// errors. It then puts the current cell in column 3 of the first row, from grid row 2 on,
        /// whose column-1 cell is not a push button.
        /// </summary>
        private void AddressForm_Load(object sender, EventArgs e)
        {
            
            SubscribeEvents();
            LanverexLib.RestoreWindowPlacement(this, "SymbolEditor", "AddressForm", true);
            if (HasAddressErrors())
            {
                grAddress.Refresh();
            }
            grAddress.Focus();
            int i = 2;
            while (i < grAddress.TableControl.Model.RowCount)
            {
                if (grAddress.TableControl.Model[i, 1].CellType != "PushButton")
                {
                    grAddress.TableControl.CurrentCell.MoveTo(i, 3);
                    break;
                }
                else
                {
                    i++;
                }
            }
        }

        /// <summary>
        /// Unhooks the grid handlers and stores the window placement under the same keys that the
        /// Load handler reads.
        /// </summary>
        private void AddressForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            UnSubscribeEvents();
            LanverexLib.SaveWindowPlacement(this, "SymbolEditor", "AddressForm");
        }

        /// <summary>
        /// The help file list is read from the application settings each time Help is pressed.
        /// </summary>
        private void btHelp_Click(object sender, EventArgs e)
        {
            helpMan.HelpFiles = Properties.Settings.Default.HelpFile;
            helpMan.ShowTopic(this, "AddressForm");
        }
    }
}
