/*
 * Manages the symbol grid's columns and refreshes its grouped rows, plus a few helpers that parse
 * symbol definitions and create symbol and group rows. Column order, width and hidden state are
 * kept as a "name:width:hidden" string joined by commas. That string is written to a per-user file
 * and to the database by SaveColumns, and read back by LoadColumns and InitFromConfigString, which
 * hands it to RestoreLayout to lay out the root and every child hierarchy level. The flags
 * m_bDisableResizeEvent, m_bReorder and m_bUserCollapse are raised while these methods change the
 * grid themselves, so the column event handlers do not save or re-lay out in the middle of the
 * work. Group refreshes are queued or posted through BeginInvoke to RefreshGroupAsync, where the
 * IDs -2 and -3 open and close a batch that shares one BeginUpdate/EndUpdate and one save and
 * restore of the expanded state.
 */
#region Using

using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;

using Syncfusion.Windows.Forms.Grid;

using ElveRo.PG5.SymbolDB;

#endregion Using

namespace ElveRo.PG5.SymbolManager
{
	#region SymbolGrid

    public partial class SymbolGrid : System.Windows.Forms.UserControl
	{

        #region Constants, enums & struct

        #endregion Constants, enums & struct

        #region Private Fields

        #endregion Private Fields

		#region Protected Fields

        #endregion Protected Fields

		#region Private Properties

        #endregion Private Properties

        #region Public Properties

        #endregion Public Properties

		#region Private Methodes

        /// <summary>
        /// Delegates parsing to Symbols.GetAddressSizeValue and keeps only the size text and,
        /// through sInit, the init text; the numeric size and the type it also fills are dropped.
        /// </summary>
        private string GetSizeDef(string sDef, out string sInit)
        {
            int iSize = 0;
            string sSize = null;
            string sType = null;
            sInit = null;
            Symbols.GetAddressSizeValue(sDef, ref iSize, ref sSize, ref sInit, ref sType);
            return sSize;
        }

        /// <summary>
        /// Splits at the first ":=": for "a:=5" it returns "5" and trims sExpr to "a"; without ":="
        /// it returns null and leaves sExpr unchanged.
        /// </summary>
        private string GetContentDef(ref string sExpr)
        {
            string sRet = null;
            int index = sExpr.IndexOf(":=");
            if (index > -1)
            {
                sRet = sExpr.Substring(index + 2);
                sExpr = sExpr.Remove(index);
            }
            return sRet;
        }

        /// <summary>
        /// Exact, case-sensitive match against four type names; "db" or "DB ram" would return
        /// false.
        /// </summary>
        private bool TypeHasContent(string sType)
        {
            if (sType == "DB"       ||
                sType == "DB RAM"   ||
                sType == "TEXT"     ||
                sType == "TEXT RAM")
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Fills a fresh SymbolTable row from p_dr through UpdateSymbolFromTable and returns the
        /// new row's ID, or 0 when that update reports failure. This method does not add the row to
        /// the table. The ID is cast to int, so it must be set once the update succeeds.
        /// </summary>
        private int NewSymbol(DataRow p_dr)
        {
            // Update derived grid
            DataRow nr = m_Symbols.SymbolTable.NewRow();
            if (UpdateSymbolFromTable(p_dr, nr, true))
            {
                if (nr["FullName"] != DBNull.Value)
                {
                    nr["OriginalName"] = (string)nr["FullName"];
                }
                // FUserSymbol is cleared only while SortIndex is written and set back to true
                // right after, so the SortIndex write always happens with the flag false.
                if (m_Symbols.FUserSymbol)
                {
                    m_Symbols.FUserSymbol = false;
                    nr["SortIndex"] = (int)nr["ID"];
                    m_Symbols.FUserSymbol = true;       // for rebuild table
                }
                else
                {
                    // update double native index sort column
                    nr["SortIndex"] = (int)nr["ID"];
                }
                return (int)nr["ID"];
            }
            return 0;
        }

        /// <summary>
        /// m_bUpdate stays false while the group row is built and added. The ID is read back only
        /// after Rows.Add, and the caller's row gets that value as both ID and GrID.
        /// </summary>
        private void NewGroup(DataRow p_dr)
        {
            m_bUpdate = false;

            DataRow dr = m_Symbols.GroupTable.NewRow();
            UpdateGroup(p_dr, dr);
            m_Symbols.GroupTable.Rows.Add(dr);
            p_dr["ID"] = dr["ID"];
            p_dr["GrID"] = dr["ID"];

            m_bUpdate = true;
        }

        private void UpdateGroup(DataRow p_dr, DataRow p_tr)
        {
            p_tr["Name"] = p_dr["Name"];
            // The trailing dot marks the selection as a group; ActivateNextCell checks for it and
            // then searches GroupTable instead of SymbolTable.
            m_sSelectedSymbol = string.Format("{0}.", p_tr["FullName"]);
        }

        /// <summary>
        /// Only the ID is copied into the new row. If Rows.Add throws, for example on a duplicate
        /// key, the message is shown and the row is still returned even though it is not in the
        /// table.
        /// </summary>
        private DataRow AddRowToTable(DataRow p_dr, DataTable p_dt)
        {
            DataRow dr = p_dt.NewRow();
            dr["ID"] = p_dr["ID"];

                try
                {
                    p_dt.Rows.Add(dr);
                }
                catch (Exception error)
                {
                    MessageBox.Show(error.Message);
                }
            return dr;
        }

        /// <summary>
        /// Maps a grid row to its DataTable by using the record's LevelIndex as an index into the
        /// bound DataSet's Tables, so table order must follow hierarchy level order. Returns null
        /// for rows that have no record state. The casts require the data source to be bound
        /// through a DataViewManager.
        /// </summary>
        private DataTable GetDataTable(int p_iRowIndex)
        {
            GridBoundRecordState rstate = GetGrid().Binder.GetRecordStateAtRowIndex(p_iRowIndex);
            if (rstate == null)
            {
                return null;
            }
            CurrencyManager cm = (CurrencyManager)this.BindingContext[gdbSyms.DataSource];
            DataViewManager dvm = (DataViewManager)cm.List;
            DataSet ds = dvm.DataSet;
            return ds.Tables[rstate.LevelIndex];
        }

        #endregion Private Methodes

        #region Protected Methodes

        #endregion Protected Methodes

        #region Public Methodes

        #endregion Public Methodes

        #region "Column layout configuration"


        // Handling column resize stuff
        private void Model_ColsMoving(object sender, GridRangeMovingEventArgs e)
        {
            // Nothing can be moved from or into the first five column positions, which keeps the
            // leading columns in place.
            if (e.From < 5 || e.Target < 5)
            {
                e.Cancel = true;
            }
        }

        private void gdbSyms_ResizingColumns(object sender, GridResizingColumnsEventArgs e)
        {
            // Resizing column 0 is cancelled, but the method does not return here, so the editing
            // close and double-click handling below still run.
            if (e.Columns.Left == 0)
            {
                e.Cancel = true;
            }

            if (e.Reason == GridResizeCellsReason.Cancel)
            {
                return;
            }

            // Deactivate editing
            if (gdbSyms.CurrentCell != null && gdbSyms.CurrentCell.IsEditing)
            {
                CloseEditing();
            }

            // Handle double click symbol name size adjust
            if (e.Reason == GridResizeCellsReason.DoubleClick)
            {
                // Fits the double-clicked column to its contents and gives column 2 an extra 50
                // pixels of width. Setting Cancel afterwards stops the grid's own double-click
                // resize from overriding this.
                gdbSyms.Model.ColWidths.ResizeToFit(GridRangeInfo.Col(e.Columns.Left));
                if (e.Columns.Left == 2)
                {
                    gdbSyms.Model.ColWidths[e.Columns.Left] = gdbSyms.Model.ColWidths[e.Columns.Left] + 50;
                }
                gdbSyms.Refresh();
                e.Cancel = true;
            }
        }

        private void Model_ColWidthsChanged(object sender, GridRowColSizeChangedEventArgs e)
        {
            // Skipped while RestoreLayout sets m_bDisableResizeEvent, so restoring a layout does
            // not save it again. m_Settings must be present because SaveColumns compares against
            // m_Settings.Cols.
            if (m_Settings != null && !m_bDisableResizeEvent)
            {
                SaveColumns();
            }
        }

        private void Model_ColsHidden(object sender, GridRowColHiddenEventArgs e)
        {
            if (m_Settings != null && !m_bDisableResizeEvent)
            {
                SaveColumns();
            }
            // Each toolbar item is checked when its column is visible, which keeps the toggles in
            // step with hides made in any way.
            tsShowComment.CheckState = gdbSyms.Model.Cols.Hidden["Comment"] ? CheckState.Unchecked : CheckState.Checked;
            tsShowScope.CheckState = gdbSyms.Model.Cols.Hidden["ScopeID"] ? CheckState.Unchecked : CheckState.Checked;
            tsShowTags.CheckState = gdbSyms.Model.Cols.Hidden["Tags"] ? CheckState.Unchecked : CheckState.Checked;
            tsShowAddress.CheckState = gdbSyms.Model.Cols.Hidden["Address"] ? CheckState.Unchecked : CheckState.Checked;
        }

        private void Model_ColsHiding(object sender, GridRowColHidingEventArgs e)
        {
            // Cancels the whole hide when any column in the range maps to "Expression". The bounds
            // check skips indexes outside GridBoundColumns.
            for (int i = e.From; i <= e.To; i++)
            {
                if (gdbSyms.GridBoundColumns.Count > i && i > -1 &&
                    gdbSyms.GridBoundColumns[i].MappingName == "Expression")
                {   // Block name column from hiding
                    e.Cancel = true;
                }
            }
        }

        /// <summary>
        /// Builds entries such as "Expression:120:False,Comment:80:True" in bound column order and
        /// strips the final comma. Returns an empty string when there are no columns. Hidden is
        /// written by bool's ToString, which bool.TryParse in InitFromConfigString reads back.
        /// </summary>
        public string GetConfigString()
        {
            StringBuilder sb = new StringBuilder();
            foreach (GridBoundColumn gbc in GetGrid().Binder.InternalColumns)
            {
                sb.Append(string.Format("{0}:{1}:{2},", gbc.MappingName, 
                                           gdbSyms.Model.ColWidths[gbc.MappingName],
                                           gdbSyms.Model.Cols.Hidden[gbc.MappingName]));
            }
            if (sb.Length > 0)
            {
                return (sb.ToString().Remove(sb.ToString().Length - 1));
            }
            return "";
        }

        /// <summary>
        /// Returns true and changes nothing for null. Every entry must split into exactly three
        /// parts; any other entry, including the single empty entry from an empty string, stops the
        /// loop and returns false with nothing applied. An unparsable width becomes 0 and an
        /// unparsable hidden flag becomes false, because TryParse overwrites its out value on
        /// failure.
        /// </summary>
        public bool InitFromConfigString(string p_sInit)
        {
            bool bRetVal = true;
            if (p_sInit != null)
            {
                string[] arSettings = p_sInit.Split(',');
                string[] arLay = new string[arSettings.Length];
                int[] arLayWidth = new int[arSettings.Length];
                bool[] arLayHidden = new bool[arSettings.Length];
                int iCnt = 0;
                try
                {
                    foreach (string symbol in arSettings)
                    {
                        string[] arEntry = symbol.Split(':');
                        if (arEntry.Length == 3)
                        {
                            arLay[iCnt] = arEntry[0];
                            int.TryParse(arEntry[1], out int iVal);
                            arLayWidth[iCnt] = iVal;
                            bool bVal = true;
                            bool.TryParse(arEntry[2], out bVal);
                            arLayHidden[iCnt] = bVal;
                            // check for fixed column width
                            for (int i = 0; i < FixLayout.Length; i++)
                            {
                                // Names that match FixLayout ignoring case are forced visible and
                                // raised to the MinWidth at the same index. For example, a width
                                // of 40 against a MinWidth of 100 becomes 100.
                                if (String.Compare(FixLayout[i], arLay[iCnt], true) == 0)
                                {
                                    if (arLayHidden[iCnt])
                                    {
                                        arLayHidden[iCnt] = false;
                                    }
                                    if (arLayWidth[iCnt] < MinWidth[i])
                                    {
                                        arLayWidth[iCnt] = MinWidth[i];
                                    }
                                    break;
                                }
                            }
                            iCnt++;
                        }
                        else
                        {
                            bRetVal = false;
                            break;
                        }
                    }
                }
                catch
                {
                    bRetVal = false;
                }
                if (bRetVal)
                {
                    // A full column relayout runs only when the name order differs from the
                    // current m_Layout. Otherwise RestoreLayout just applies widths and hidden
                    // flags. All slots of arLay are filled here, because any bad entry has already
                    // aborted.
                    bool bRestoreAll = !CompareStringArrays(arLay, m_Layout);

                    m_Layout = arLay;
                    m_LayHidden = arLayHidden;
                    m_LayWidth = arLayWidth;

                    RestoreLayout(bRestoreAll);
                    // The cached string is rebuilt from the grid after the restore, so a later
                    // SaveColumns that sees the same layout writes nothing.
                    m_sLayout = GetConfigString();
                }
            }
            return bRetVal;
        }

        /// <summary>
        /// Compares element by element and case-sensitively. A null array or a length mismatch
        /// counts as different, so when m_Layout is still null the first load always triggers a
        /// full relayout.
        /// </summary>
        private bool CompareStringArrays(string[] p_LayA, string[] p_LayB)
        {
            if (p_LayA != null && p_LayB != null && p_LayA.Length == p_LayB.Length)
            {
                for (int i = 0; i < p_LayA.Length; i++)
                {
                    if (p_LayA[i] != p_LayB[i])
                    {
                        return false;
                    }
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// The file name depends on whether the database is an import database; LoadColumns reads
        /// the same two names.
        /// </summary>
        private void SaveColumns()
        {
            string file = string.Format("{0}\\SRM52layout.saialay", m_sUserLocalDir);
            if (m_DB != null && m_DB.ImportDB)
            {
                file = string.Format("{0}\\SImp52layout.saialay", m_sUserLocalDir);
            }

            string colString = GetConfigString();

            // Compares ignoring case with the last layout saved or loaded. m_sLayout is updated
            // before any write, so a failed write is not retried for the same layout.
            if (string.Compare(colString, m_sLayout, StringComparison.OrdinalIgnoreCase) != 0)
            {
                m_sLayout = colString;
                // Also skips empty layouts and layouts equal to m_Settings.Cols; this second check
                // is case-sensitive.
                if (colString.Length > 0 && colString != m_Settings.Cols)
                {
                    if (!Directory.Exists(m_sUserLocalDir))
                    {
                        try
                        {
                            Directory.CreateDirectory(m_sUserLocalDir);
                        }
                        catch (Exception ex)
                        {
                            MessageBox.Show(ex.Message);
                        }
                    }
                    // Checked again because CreateDirectory may have failed; in that case only the
                    // database update below runs.
                    if (Directory.Exists(m_sUserLocalDir))
                    {
                        TextWriter stream = null;
                        try
                        {
                            // StreamWriter replaces the whole file, and only a single line is
                            // written.
                            stream = new StreamWriter(file);
                            stream.WriteLine(colString);
                            stream.Flush();
                            stream.Close();
                        }
                        catch (Exception ex)
                        {
                            MessageBox.Show(ex.Message);
                        }
                    }
                    if (m_DB != null)
                    {
                        // The database gets the layout whether or not the file write succeeded.
                        m_DB.SetGridLayout(colString);
                    }
                }
            }
        }

        /// <summary>
        /// Looks for the layout file in the user folder first, then for the same name in the
        /// application startup folder. Only the first line is read.
        /// </summary>
        private void LoadColumns()
        {
            string layoutName = "SRM52layout.saialay";
            if (m_DB != null && m_DB.ImportDB)
            {
                layoutName = "SImp52layout.saialay";
            }

            string file = string.Format("{0}\\{1}", m_sUserLocalDir, layoutName);
            if (!File.Exists(file))
            {
                file = string.Format("{0}\\{1}", Application.StartupPath, layoutName);
            }

            if (File.Exists(file))
            {
                TextReader stream = null;
                string sFile = "";
                try
                {
                    stream = new StreamReader(file);
                    sFile = stream.ReadLine();
                    stream.Close();
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                }
                // If reading failed, sFile is still "" and InitFromConfigString returns false
                // without applying anything. An empty file makes ReadLine return null, which
                // changes nothing.
                InitFromConfigString(sFile);
            }
        }

        // Handling visible area stuff
        private void SymbolGrid_Resize(object sender, System.EventArgs e)
        {
            if (m_Settings != null)
            {
                // Records the control's current width in the settings on every resize.
                m_Settings.Size = Width;
            }
        }

        #endregion "Column layout configuration"

        /// <summary>
        /// Takes a snapshot of the current column order, widths and hidden flags into three
        /// parallel arrays of equal length, as RestoreLayout requires. Nothing is taken when there
        /// is no database or it is an import database.
        /// </summary>
        private void SaveLayout()
        {
            if (m_DB == null || m_DB.ImportDB)
            {
                return;
            }
            ArrayList alHidden = new ArrayList();
            foreach (GridBoundColumn gbc in GetGrid().Binder.InternalColumns)
            {
                alHidden.Add(gbc.MappingName);
            }
            m_Layout = new string[alHidden.Count];
            m_LayWidth = new int[alHidden.Count];
            m_LayHidden = new bool[alHidden.Count];
            for (int i = 0; i < alHidden.Count; i++)
            {
                string sName = alHidden[i].ToString();
                m_Layout[i] = sName;
                m_LayWidth[i] = gdbSyms.Model.ColWidths[sName];
                m_LayHidden[i] = gdbSyms.Model.Cols.Hidden[sName];
            }
        }

        /// <summary>
        /// Returns at once when the grid has no columns. m_bDisableResizeEvent keeps the width and
        /// hide handlers from saving while values are applied.
        /// </summary>
        private void RestoreLayout(bool p_bAll)
        {
            if (gdbSyms.Model.ColCount == 0)
            {
                return;
            }
            m_bDisableResizeEvent = true;
            gdbSyms.SuspendLayout();
            gdbSyms.FreezePaint = true;
            if (m_Layout != null)
            {
                if (p_bAll)
                {
                    // m_bReorder makes Model_ColsMoved ignore moves caused by this relayout. The
                    // bound columns are rebuilt from the binder and laid out in m_Layout order on
                    // the root, then on each child level starting at 1.
                    m_bReorder = true;
                    SaveExpandedState(null);
                    gdbSyms.Model.SuspendChangeEvents();
                    if (gdbSyms.GridBoundColumns.Count > 0)
                    {
                        gdbSyms.GridBoundColumns.Clear();
                        // Initialize column mapping
                        gdbSyms.Binder.InitializeColumns();
                    }
                    gdbSyms.Binder.LayoutColumns(m_Layout);

                    gdbSyms.BeginUpdate();
                    // Restore hierarchy settings
                    int iCount = GetGrid().Binder.HierarchyLevelCount;
                    for (int idx = 1; idx < iCount; idx++)
                    {
                        GridHierarchyLevel ghl = GetGrid().Binder.GetHierarchyLevel(idx);
                        ghl.LayoutColumns(m_Layout);
                    }
                    gdbSyms.EndUpdate(true);
                    SetColumnHeaderText();
                    gdbSyms.Model.ResumeChangeEvents();
                    m_bReorder = false;

                    // Collapsing with m_bUserCollapse false marks the collapse as not made by the
                    // user; RestoreExpandedState then reopens what SaveExpandedState recorded
                    // before the relayout.
                    m_bUserCollapse = false;
                    gdbSyms.CollapseAll();
                    m_bUserCollapse = true;
                    RestoreExpandedState(null);
                }
            }
            // Widths and hidden flags are applied only when all three arrays exist and have the
            // same length, so a mismatched set is ignored.
            if (m_Layout != null && m_LayWidth != null && m_LayHidden != null &&
                m_Layout.Length == m_LayWidth.Length && m_Layout.Length == m_LayHidden.Length)
            {
                for (int i = 0; i < m_Layout.Length; i++)
                {
                    gdbSyms.Model.Cols.Hidden[m_Layout[i]] = m_LayHidden[i];
                    gdbSyms.Model.ColWidths[m_Layout[i]] = m_LayWidth[i];
                }
            }

            // Runs after the saved per-column values are written.
            SetDefaultColumnSettings();
            gdbSyms.ResumeLayout();
            gdbSyms.FreezePaint = false;
            gdbSyms.Invalidate();
            m_bDisableResizeEvent = false;
        }

        private void Model_ColsMoved(object sender, GridRangeMovedEventArgs e)
        {
            // Handles only moves made by the user; moves made while m_bReorder is set are ignored.
            // Widths are recorded by column name before the child levels are re-laid out in the
            // new root order, and written back afterwards.
            if (!m_bReorder)
            {
                Hashtable htWidth = new Hashtable();

                m_bReorder = true;
                gdbSyms.FreezePaint = true;
                SaveExpandedState(null);
                // Everything is expanded before the relayout. After it, a collapse followed by
                // RestoreExpandedState returns the tree to the state saved just before.
                ExpandAll();
                gdbSyms.Model.SuspendChangeEvents();

                ArrayList alHidden = new ArrayList();
                foreach (GridBoundColumn gbc in GetGrid().Binder.InternalColumns)
                {
                    alHidden.Add(gbc.MappingName);
                    htWidth.Add(gbc.MappingName, gdbSyms.Model.ColWidths[gbc.MappingName]);
                }
                string[] asLay = new string[alHidden.Count];
                for (int i = 0; i < alHidden.Count; i++)
                {
                    asLay[i] = alHidden[i].ToString();
                }
                gdbSyms.BeginUpdate();

                int iCount = GetGrid().Binder.HierarchyLevelCount;
                for (int idx = 1; idx < iCount; idx++)
                {
                    GridHierarchyLevel ghl = GetGrid().Binder.GetHierarchyLevel(idx);
                    ghl.LayoutColumns(asLay);
                }
                gdbSyms.Model.ResumeChangeEvents();
                foreach (object key in htWidth.Keys)
                {
                    gdbSyms.Model.ColWidths[key.ToString()] = (int)htWidth[key];
                }

                m_bReorder = false;

                m_bUserCollapse = false;
                gdbSyms.CollapseAll();
                m_bUserCollapse = true;
                RestoreExpandedState(null);

                gdbSyms.EndUpdate(true);
                gdbSyms.FreezePaint = false;
                gdbSyms.Invalidate();
                SaveColumns();
            }
            // The "Name" column is made visible after every move, including moves during a
            // reorder.
            gdbSyms.Model.Cols.Hidden["Name"] = false;
        }

        /// <summary>
        /// Makes each level in m_Levels except the root use the root's own GridBoundColumns objects
        /// in the root's order, so all levels line up column for column.
        /// </summary>
        private void ReArrangeColumns()
        {
            Syncfusion.Windows.Forms.Grid.GridHierarchyLevel parent = this.GetGrid().Binder.RootHierarchyLevel;
            GridHierarchyLevel ghl;

            // All levels should have the same number of columns so we only have to move the columns of the
            // hierarchies to match the root hierarchy level
            foreach (object level in m_Levels)
            {
                ghl = (GridHierarchyLevel)level;

                // Root already sorted, in excluded.
                if (ghl == parent)
                {
                    continue;
                }
                ghl.GridBoundColumns.Clear();
                int j = 0;
                string[] ax = new string[parent.GridBoundColumns.Count];
                foreach (GridBoundColumn c in parent.GridBoundColumns)
                {
                    ghl.GridBoundColumns.Add(c);
                    ax[j++] = c.MappingName;
                }
                ghl.LayoutColumns(ax);
            }
        }

        /// <summary>
        /// Refreshes the current cell's parent node. For a top-level record it moves to the row for
        /// position, clamped to 0, and redraws the table. Otherwise it walks up from the row above
        /// the current cell to the nearest row one level higher. For example, a level-2 row at
        /// index 10 checks rows 9, 8 and so on until it finds a level-1 row. The search stops at
        /// the header rows, and if nothing is found no refresh is done.
        /// </summary>
        private void RefreshCurrentParentNode(int position)
        {
            GridCurrentCell cc = gdbSyms.CurrentCell;
            
            GridBoundRecordState bindrstate = GetGrid().Binder.GetRecordStateAtRowIndex(cc.RowIndex);
            if (bindrstate != null)
            {
                if (bindrstate.LevelIndex == 0)
                {
                    int ri = Math.Max(0, GetGrid().Binder.PositionToRowIndex(position));
                    gdbSyms.CurrentCell.MoveTo(ri, 1);
                    gdbSyms.RefreshRange(GridRangeInfo.Table());
                    return;
                }
                
                int level = bindrstate.LevelIndex - 1;
                int r = cc.RowIndex - 1;
                for (; r > gdbSyms.Model.Rows.HeaderCount; r--)
                {
                    bindrstate = GetGrid().Binder.GetRecordStateAtRowIndex(r);
                    if (bindrstate.LevelIndex == level)
                    {
                        break;
                    }
                }
                if (r > gdbSyms.Model.Rows.HeaderCount)
                {
                    // m_bIgnoreSelChange is raised so that collapsing and re-expanding the parent,
                    // which reloads its children, is not handled as a selection change.
                    gdbSyms.m_bIgnoreSelChange = true;
                    // force refresh of parent group
                    gdbSyms.CollapseAtRowIndex(r);
                    gdbSyms.ExpandAtRowIndex(r);
                    gdbSyms.m_bIgnoreSelChange = false;
                }
            }
        }

        /// <summary>
        /// Does the same as RefreshCurrentParentNode, but starts from any row index and, for
        /// top-level records, uses that record's own position.
        /// </summary>
        private void RefreshNode(int index)
        {
            GridBoundRecordState bindrstate = GetGrid().Binder.GetRecordStateAtRowIndex(index);
            if (bindrstate != null)
            {
                if (bindrstate.LevelIndex == 0)
                {
                    int ri = Math.Max(0, GetGrid().Binder.PositionToRowIndex(bindrstate.Position));
                    gdbSyms.CurrentCell.MoveTo(ri, 1);
                    gdbSyms.RefreshRange(GridRangeInfo.Table());
                    return;
                }
                int level = bindrstate.LevelIndex - 1;
                int r = index - 1;
                for (; r > gdbSyms.Model.Rows.HeaderCount; r--)
                {
                    bindrstate = GetGrid().Binder.GetRecordStateAtRowIndex(r);
                    if (bindrstate.LevelIndex == level)
                    {
                        break;
                    }
                }
                if (r > gdbSyms.Model.Rows.HeaderCount)
                {
                    gdbSyms.m_bIgnoreSelChange = true;
                    // force refresh of parent group
                    gdbSyms.CollapseAtRowIndex(r);
                    gdbSyms.ExpandAtRowIndex(r);
                    gdbSyms.m_bIgnoreSelChange = false;
                }
            }
        }

        /// <summary>
        /// Wraps RefreshNode in BeginUpdate and FreezePaint so the collapse and re-expand are
        /// painted only once, by the final Invalidate.
        /// </summary>
        private void RefreshItems(int iRow)
        {
            gdbSyms.BeginUpdate();
            gdbSyms.FreezePaint = true;
            RefreshNode(iRow);
            gdbSyms.FreezePaint = false;
            gdbSyms.EndUpdate();
            gdbSyms.Invalidate();
        }

        private void RefreshGroup(int p_grID)
        {
            // While GroupRefresh is on, group IDs above -2 are collected in m_GroupList without
            // duplicates instead of being refreshed. The same happens for every ID while the
            // symbols are not yet initialised. In all other cases RefreshGroupAsync is posted
            // through BeginInvoke and runs later from the message loop.
            if (GroupRefresh && p_grID > -2)
            {
                if (!m_GroupList.Contains(p_grID))
                {
                    m_GroupList.Add(p_grID);
                }
            }
            else if (m_Symbols != null && !m_Symbols.Inited)
            {
                if (!m_GroupList.Contains(p_grID))
                {
                    m_GroupList.Add(p_grID);
                }
            }
            else
            {
                RefreshGroupDelegate del = new RefreshGroupDelegate(RefreshGroupAsync);
                this.BeginInvoke(del, new object[] { p_grID });
            }
        }

        /// <summary>
        /// A call with -2 opens a batch: it saves the current cell and expanded state, suspends
        /// painting and sets m_bRefreshCycle. Calls with other IDs then only refresh nodes until -3
        /// restores the state, reactivates a cell and ends the update. For example, -2, 5, 7, -3
        /// gives one BeginUpdate and one EndUpdate. A single ID sent outside a batch does both the
        /// opening and the closing steps itself.
        /// </summary>
        private void RefreshGroupAsync(int p_grID)
        {
            if (p_grID == -2)
            {
                m_bRefreshCycle = true;
            }
            if (!m_bRefreshCycle || p_grID == -2)
            {
                // Remember current position to reset activation
                if (gdbSyms.m_bEditingClosed)
                {
                    m_currentRow = gdbSyms.m_tcc.Y;
                    m_currentCol = gdbSyms.m_tcc.X;
                    m_cc.X = 0;
                    m_cc.Y = 0;
                    gdbSyms.m_bEditingClosed = false;
                }
                else
                {
                    m_currentRow = gdbSyms.CurrentCell.RowIndex;
                    m_currentCol = gdbSyms.CurrentCell.ColIndex;
                }

                gdbSyms.BeginUpdate();
                gdbSyms.FreezePaint = true;
                SaveExpandedState(null);
                m_bUserCollapse = false;
            }
            if (p_grID >= -1)
            {
                // -1 refreshes the first data row by collapsing and expanding it. Any other ID
                // from -1 upward is looked up as a group row and refreshed only when it lies
                // between the header rows and RowCount.
                if (p_grID == -1)
                {
                    gdbSyms.CollapseAtRowIndex(1);
                    gdbSyms.ExpandAtRowIndex(1);
                }
                else
                {
                    int index = gdbSyms.GetRowIndex(true, p_grID);

                    if (index > gdbSyms.Model.Rows.HeaderCount && index < gdbSyms.Model.RowCount)
                    {
                        RefreshNode(index);
                    }
                }
            }
            if (!m_bRefreshCycle || p_grID == -3)
            {
                m_bUserCollapse = true;
                RestoreExpandedState(null);

                // m_bDisableToChangeCell suppresses cell activation once, and m_bNewLine triggers
                // ActivateNextCell once; each flag is cleared when used.
                if (m_bDisableToChangeCell)
                {   // do not activate cell after special operation
                    m_bDisableToChangeCell = false;
                }
                else if (m_bNewLine)
                {
                    ActivateNextCell();
                    m_bNewLine = false;
                }

                gdbSyms.FreezePaint = false;
                gdbSyms.EndUpdate();
                gdbSyms.Invalidate();
            }
            if (p_grID == -3)
            {
                m_bRefreshCycle = false;
            }
        }

        /// <summary>
        /// Chooses the cell to activate after a refresh. When m_bSelectNext is set and the cell has
        /// not moved from the saved m_bCurrentRow/m_bCurrentCol, the target moves down one row.
        /// </summary>
        private void ActivateNextCell()
        {
            if (m_bSelectNext && m_bCurrentCol == m_currentCol && m_bCurrentRow == m_currentRow)
            {
                m_currentRow += 1;
            }
            m_bSelectNext = false;

            if (m_sSelectedSymbol.Length > 0)
            {
                int newrow = -1;
                // A trailing dot means a group: the dot is stripped and GroupTable is searched;
                // otherwise SymbolTable is searched. Single quotes are doubled so the name can sit
                // inside the quoted filter literal. Errors in the group search are swallowed and
                // leave newrow at -1.
                if (m_sSelectedSymbol.EndsWith("."))
                {
                    try
                    {
                        DataRow[] drs = m_Symbols.GroupTable.Select(string.Format("FullName LIKE '{0}'", m_sSelectedSymbol.Remove(m_sSelectedSymbol.Length - 1).Replace("'", "''")));
                        if (drs.Length > 0)
                        {
                            newrow = gdbSyms.GetRowIndex(true, (int)drs[0]["ID"]);
                        }
                    }
                    catch { }
                }
                else
                {
                    DataRow[] drs = m_Symbols.SymbolTable.Select(string.Format("FullName LIKE '{0}'", m_sSelectedSymbol.Replace("'", "''")));
                    if (drs.Length > 0)
                    {
                        newrow = gdbSyms.GetRowIndex(false, (int)drs[0]["ID"]);
                    }
                }
                // With a line offset, the target is the found row plus the offset, in the saved
                // column; for example, row 12 with offset 1 gives 13. If the symbol was not found,
                // the offset is added to the saved row instead. With no offset, the target is the
                // next column of the saved row.
                if (m_iGotoNextLine > 0)
                {
                    if (newrow != -1)
                    {
                        if (m_currentRow != (newrow + m_iGotoNextLine))
                        {
                            m_currentRow = newrow + m_iGotoNextLine;
                            m_currentCol = m_bCurrentCol;
                        }
                    }
                    else
                    {
                        m_currentRow = m_bCurrentRow + m_iGotoNextLine;
                        m_currentCol = m_bCurrentCol;
                    }
                }
                else
                {
                    m_currentRow = m_bCurrentRow;
                    m_currentCol = m_bCurrentCol + 1;
                }
                gdbSyms.m_bCellClicked = false;
                m_sSelectedSymbol = string.Empty;
                m_iGotoNextLine = 0;
            }
            else
            {
                m_currentRow = m_bCurrentRow;
                m_currentCol = m_bCurrentCol;
            }

            // Activate next cell 
            if (gdbSyms.CurrentCell == null || gdbSyms.CurrentCell.RowIndex != m_currentRow || gdbSyms.CurrentCell.ColIndex != m_currentCol)
            {
                gdbSyms.m_bIgnoreSelChange = true;
                // A column index of -1 is replaced by column 2. After the move, the grid scrolls
                // only if the target row lies outside the visible rows, and the new top row is
                // stored in m_iFirstRow.
                if (m_currentCol == -1)
                {
                    m_currentCol = 2;
                    gdbSyms.CurrentCell.MoveTo(m_currentRow, m_currentCol);
                }
                else
                {
                    gdbSyms.CurrentCell.MoveTo(m_currentRow, m_currentCol);
                }
                gdbSyms.m_bIgnoreSelChange = false;
                if (gdbSyms.TopRowIndex > m_currentRow || gdbSyms.ViewLayout.LastVisibleRow < m_currentRow)
                {
                    gdbSyms.ScrollCellInView(m_currentRow, m_currentCol);
                    m_iFirstRow = gdbSyms.TopRowIndex;
                }
            }
        }

		/// <summary>
		/// Records the selected record's ID, with group rows encoded as GrID plus
		/// Symbols.GROUP_OFFSET, then expands everything with change events suspended and painting
		/// frozen. m_bExpandAll is set only during the expand.
		/// </summary>
		private void ExpandAll()
		{
            m_bExpandAll = true;
            m_SelID = 0;
            if (gdbSyms.CurrentCell != null)
            {
                DataRow drSelect = gdbSyms.GetDataRow(gdbSyms.CurrentCell.RowIndex);
                if (drSelect != null)
                {
                    if ((int)drSelect["Group"] == 1)
                    {
                        m_SelID = (int)drSelect["GrID"] + Symbols.GROUP_OFFSET;
                    }
                    else
                    {
                        m_SelID = (int)drSelect["ID"];
                    }
                }
            }
            gdbSyms.FreezePaint = true;
            gdbSyms.Model.SuspendChangeEvents();
            gdbSyms.ExpandAll();
            gdbSyms.Model.ResumeChangeEvents();
            gdbSyms.EndUpdate();
            gdbSyms.FreezePaint = false;
            m_bExpandAll = false;
            // UpdateScrollBar and RestoreEditingPosition are posted, so they run after this method
            // returns. m_SelID is set back to 0 below before that happens, while the ID itself is
            // kept at the front of m_lSelectSymbols.
            this.BeginInvoke(new MethodInvoker(UpdateScrollBar));

            m_bOnlyActivateFirst = true;
            if (m_SelID > 0)
            {
                m_lSelectSymbols.Insert(0, m_SelID);
            }
            this.BeginInvoke(new VoidFunction(RestoreEditingPosition));
            m_SelID = 0;
		}
		
        /// <summary>
        /// Moves the current cell twice in column 2: first to row iNum+2 with ScrollInView, so the
        /// target and two rows below it come into view, then to row iNum with focus.
        /// </summary>
        private void UpdateScrollBar()
        {
            gdbSyms.BeginUpdate();
            int iNum = 0;
            if (m_SelID > 0)
            {
                iNum = GetIndexFromID(m_SelID);
            }
            gdbSyms.CurrentCell.MoveTo(iNum + 2, 2, GridSetCurrentCellOptions.ScrollInView);
            gdbSyms.CurrentCell.MoveTo(iNum, 2, GridSetCurrentCellOptions.SetFocus);
            gdbSyms.Focus();
            gdbSyms.EndUpdate();
        }
    }
    #endregion
}
