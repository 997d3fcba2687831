/*
 * Searches, filters and reorders symbol rows in the gdbSyms grid, and switches the grid between a
 * grouped tree and a flat list. Find all builds a DataTable.Select expression over the whole
 * symbol table and reports the matches through ShowFindResultsEvent. FindItem, FindNext and
 * FindPrev instead walk grid cells, expanding groups whose children are not loaded yet as they
 * pass and collapsing them again afterwards. FindNext and FindPrev share m_bRestart: a pass that
 * finds nothing more sets it, so the next call starts over from the far end, and a new pass clears
 * it. MoveUp and MoveDown record an undo step, exchange SortIndex and SortID between neighbouring
 * symbols of one group through Swap, then rebuild the selection from the moved rows.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Imaging;
using System.Resources;

using Syncfusion.Windows.Forms;
using Syncfusion.Windows.Forms.Grid.Grouping;

using Syncfusion.Windows.Forms.Grid;

using Syncfusion.Grouping;
using Syncfusion.GridHelperClasses;
using Syncfusion.Windows.Forms.Tools;

using ElveRo.PG5.SymbolDB;
namespace ElveRo.PG5.SymbolManager
{
    public partial class SymbolGrid : UserControl
    {
        /// <summary>
        /// Opens the root record at grid row 1 if it is collapsed, and puts the current cell on row
        /// 2, column 2, the first row beneath it. Painting is frozen around the change and the grid
        /// repainted afterwards. Does nothing while no binder is attached.
        /// </summary>
        private void ExpandRoot()
        {
            if (gdbSyms.Binder != null)
            {
                gdbSyms.FreezePaint = true;
                GridBoundRecordState rcs = this.GetGrid().Binder.GetRecordStateAtRowIndex(1);
                if (rcs != null && !rcs.Expanded)
                {
                    this.GetGrid().ExpandAtRowIndex(1);
                    this.GetGrid().CurrentCell.MoveTo(2, 2);
                }
                gdbSyms.FreezePaint = false;
                gdbSyms.Invalidate();
            }

        }
        /// <summary>
        /// Escapes a value for a DataTable.Select filter. A single quote becomes two, and with
        /// bLike set the LIKE wildcards and brackets are wrapped in brackets so they match
        /// literally. For example, O'Ne*l becomes O''Ne[*]l with bLike, and O''Ne*l without it.
        /// Null gives an empty string.
        /// </summary>
        private static string EscapeFilterValue(string sValue, bool bLike)
        {
            if (sValue == null)
                return "";
            StringBuilder sb = new StringBuilder();
            foreach (char c in sValue)
            {
                if (c == '\'')
                    sb.Append("''");
                else if (bLike && (c == '*' || c == '%' || c == '[' || c == ']'))
                    sb.Append('[').Append(c).Append(']');
                else
                    sb.Append(c);
            }
            return sb.ToString();
        }
        /// <summary>
        /// Builds one condition for each searched column named in m_FindInColumn, each prefixed
        /// with OR, then removes the first three characters so the expression does not start with
        /// OR. Text columns use a contains match, LIKE '*value*', and Name is matched against
        /// FullName. Address needs an exact match and is escaped without wildcard bracketing. With
        /// only Name searched for abc the result is FullName LIKE '*abc*'. With no known column it
        /// is empty.
        /// </summary>
        private string GetFilterString(String sFind)
        {
            string sCond = "";
            string sLike = EscapeFilterValue(sFind, true);
            if (m_FindInColumn.IndexOf("Expression") > -1)
                sCond += String.Format("OR Expression LIKE '*{0}*' ", sLike);
            if (m_FindInColumn.IndexOf("Comment") > -1)
                sCond += String.Format("OR Comment LIKE '*{0}*'", sLike);
            if (m_FindInColumn.IndexOf("Name") > -1)
                sCond += String.Format("OR FullName LIKE '*{0}*'", sLike);
            if (m_FindInColumn.IndexOf("Address") > -1)
                sCond += String.Format("OR Address = '{0}'", EscapeFilterValue(sFind, false));
            if (m_FindInColumn.IndexOf("Tags") > -1)
                sCond += String.Format("OR Tags LIKE '*{0}*'", sLike);
            if (sCond.Length > 0)
                sCond = sCond.Remove(0, 3);
            return sCond;
        }
        /// <summary>
        /// Runs the filter on the whole symbol table, so symbols inside collapsed or unloaded
        /// groups are found too. Collects two tab-terminated lists: the IDs, and for each match its
        /// full name, type, expression and comment. Matches go to ShowFindResultsEvent. An empty
        /// filter or no matches raises ShowErrorMsgEvent with the empty strings instead. A filter
        /// that Select rejects first shows its message, then ends in ShowErrorMsgEvent as well.
        /// </summary>
        private void tbFindAll_Click(object sender, EventArgs e)
        {
            string cfindiExpression = GetFilterString(tsFind.Text);
            string sKey = "";
            string sArg = "";
            if (cfindiExpression.Length > 0)
            {
                try
                {
                    DataRow[] rows2 = m_Symbols.SymbolTable.Select(cfindiExpression);

                    foreach (DataRow row in rows2)
                    {
                        sKey += String.Format("{0}\t", row["ID"].ToString());
                        sArg += String.Format("{0} {1} {2} ; {3}\t", row["FullName"].ToString(), row["Type"].ToString(), row["Expression"].ToString(), row["Comment"].ToString());
                    }
                }
                catch (Exception ec)
                {
                    MessageBox.Show(ec.Message);
                }
                if (sKey.Length > 0)
                {
                    if (ShowFindResultsEvent != null)
                    {
                        ShowFindResultsEvent.Invoke(sKey, sArg);
                    }
                }
                else
                {
                    if (ShowErrorMsgEvent != null)
                    {
                        ShowErrorMsgEvent.Invoke(sKey, sArg);
                    }
                }
            }
            else
            {
                if (ShowErrorMsgEvent != null)
                {
                    ShowErrorMsgEvent.Invoke(sKey, sArg);
                }

            }
        }
        /// <summary>
        /// Moves the current cell to the first match in the columns listed in m_FindInColumn and
        /// returns whether one was found.
        /// </summary>
        public bool FindItem(String p_sTxt)
        {
            return FindStrItem(p_sTxt, m_FindInColumn, true);
        }
        /// <summary>
        /// Plain search with no replacement.
        /// </summary>
        private bool FindStrItem(String p_sWhat, List<String> p_Columns, bool p_bShowFirst)
        {
            return FindStrItem(p_sWhat, p_Columns, p_bShowFirst, false, "");
        }
        /// <summary>
        /// Scans grid rows from top to bottom, and data columns from 2 up to the last, testing only
        /// columns listed in p_Columns that are not hidden. With p_bShowFirst it moves the current
        /// cell to the first hit and stops. Otherwise every hit is selected, as a whole row when
        /// m_bSelectRows is set or as a single cell. With p_bReplace each hit is also passed to
        /// ReplaceEx. Returns whether any hit was seen.
        /// </summary>
        private bool FindStrItem(String p_sWhat, List<String> p_Columns, bool p_bShowFirst, bool p_bReplace, String p_sReplace)
        {

            bool bFound = false;
            // Earlier selections are dropped so that only this search's hits end up selected.
            gdbSyms.Model.Selections.Clear();
            gdbSyms.BeginUpdate();
            // Row indices of the groups this scan expanded, innermost last, so each can be
            // collapsed again when its New row is reached.
            ArrayList alExpanded = new ArrayList();

            for (int iRow = gdbSyms.Model.Rows.HeaderCount + 1; iRow <= gdbSyms.Model.RowCount; iRow++)
            {
                for (int iCol = 2; iCol < gdbSyms.Model.ColCount; iCol++)
                {
                    if (gdbSyms.Model[iRow, iCol].CellValue != null)
                    {
                        // Grid column 2 maps to binder column 0, so grid column 5 reads
                        // InternalColumns[3].
                        string sCols = GetGrid().Binder.InternalColumns[iCol - 2].MappingName;
                        if (p_Columns.IndexOf(sCols) != -1 && !gdbSyms.Model.Cols.Hidden[sCols])
                        {
                            String s = gdbSyms.Model[iRow, iCol].CellValue.ToString();
                            if (sCols == "ScopeID")
                            {
                                // Scope is stored as a number but compared as its display word.
                                // For example, 2 is searched as External, and any value other than
                                // 1, 2 or 3 is searched as an empty string.
                                s= s == "1" ? "Public" : s == "2" ? "External" : s == "3" ? "Local" : "";
                            }
                            if (FindInStr(s, p_sWhat))
                            {
                                if (p_bReplace)
                                {
                                    if (sCols == "ScopeID")
                                    {
                                        // Scope can only be replaced from one of the three scope
                                        // words to another. Otherwise a status message is sent and
                                        // the rest of this row is skipped.
                                        if ((p_sWhat != "Public" && p_sWhat != "External" && p_sWhat != "Local") || (p_sReplace != "Public" && p_sReplace != "External" && p_sReplace != "Local"))
                                        {
                                            m_DB.SendToStatusBar("SCOPEREPLACE", true);
                                            break;
                                        }
                                    }
                                    ReplaceEx(s, p_sWhat, p_sReplace, false, false);
                                }
                                if (!bFound)
                                {
                                    if (p_bShowFirst)
                                    {
                                        // The first hit becomes the current cell. Leaving the
                                        // column loop lets the row-level check below end the whole
                                        // scan.
                                        gdbSyms.CurrentCell.MoveTo(iRow, iCol);
                                        bFound = true;
                                        break;
                                    }
                                }

                                bFound = true;
                                if (m_bSelectRows)
                                {
                                    // In row mode one hit selects the whole row, so the remaining
                                    // columns of that row are skipped.
                                    gdbSyms.Selections.Add(GridRangeInfo.Row(iRow));
                                    break;
                                }
                                else
                                {
                                    gdbSyms.Model.Selections.Add(GridRangeInfo.Cell(iRow, iCol));
                                }
                            }
                            // Group handling runs once per row, at the last column, and only when
                            // that column is searched, visible and holds a value. A row left early
                            // by a break skips it.
                            if (iCol == gdbSyms.Model.ColCount-1)
                            {
                                DataRow dr = gdbSyms.GetDataRow(iRow);
                                if (dr != null && dr["Type"].ToString() == "GROUP")
                                {
                                    GridBoundRecordState rcs = gdbSyms.Binder.GetRecordStateAtRowIndex(iRow);
                                    if (rcs != null && rcs.HasChildList && rcs.ChildCount==0)
                                    {
                                        // A group whose child list is not loaded yet is expanded,
                                        // so its children become grid rows and the scan goes on
                                        // into them.
                                        gdbSyms.ExpandAtRowIndex(iRow);
                                        alExpanded.Add(iRow);
                                    }
                                }else if (dr != null && (int)dr["New"] == 1 && alExpanded.Count > 0)
                                {
                                    // A row with New set to 1 ends the innermost group this scan
                                    // opened. That group is collapsed, and iRow is set back to the
                                    // group's row, so the next row step continues with whatever
                                    // row follows the collapsed group.
                                    gdbSyms.CollapseAtRowIndex((int)alExpanded[alExpanded.Count-1]);
                                    iRow = (int)alExpanded[alExpanded.Count-1];
                                    alExpanded.RemoveAt(alExpanded.Count - 1);
                                }

                            }
                        }
                    }
                }

                // Only a show-first search ends at the first row with a hit; otherwise every row
                // is scanned.
                if (bFound)
                {
                    if (p_bShowFirst)
                        break;
                }
            }
            this.Cursor = Cursors.Default;
            // Ends the update begun before the scan and repaints, so the new selection and current
            // cell show.
            gdbSyms.EndUpdate();
            gdbSyms.Invalidate();
            return bFound;
        }
        /// <summary>
        /// Searches backward, then adds the text to the top of the drop-down history if it is not
        /// there yet.
        /// </summary>
        private void tbFindPrev_Click(object sender, EventArgs e)
        {
            FindPrev(tsFind.Text);
            if (tsFind.Items.Contains(tsFind.Text) == false)
                tsFind.Items.Insert(0, tsFind.Text);
        }

        /// <summary>
        /// Walks cells backward from just before the current cell, right to left within a row and
        /// upward to the first data row, and makes the first match current. When m_bRestart is set
        /// or there is no current cell, the walk starts at the last row. A Name cell that does not
        /// match is tested again against the FullName the symbol table holds for the row's ID.
        /// Reaching the top without a hit sets m_bRestart and reports ENDOFFILEREACHED.
        /// </summary>
        public void FindPrev(string sTxt)
        {
            int iStartRow = gdbSyms.Model.RowCount;
            int iStartCol = 1;

            if (gdbSyms.CurrentCell != null && !m_bRestart)
            {
                iStartRow = gdbSyms.CurrentCell.RowIndex;
                // The start column is one left of the current cell and never less than 1.
                iStartCol = gdbSyms.CurrentCell.ColIndex - 1;
                if (iStartCol == 0)
                    iStartCol = 1;
            }

            m_bRestart = false;
            gdbSyms.FreezePaint = true;
            m_DB.SendToStatusBar("SEARCHING", false);
            this.Cursor = Cursors.WaitCursor;
            ArrayList alExpanded = new ArrayList();
            for (int iRow = iStartRow; iRow > gdbSyms.Model.Rows.HeaderCount; iRow--)
            {
                for (int iCol = gdbSyms.Model.ColCount - 1; iCol >= 2; iCol--)
                {
                    // Skips cells at or after the start position: on the start row only columns
                    // below iStartCol are tested, on earlier rows all columns are.
                    if (iStartRow > iRow || iCol < iStartCol)
                    {
                        string sCols = GetGrid().Binder.InternalColumns[iCol - 2].MappingName;
                        if (m_FindInColumn.IndexOf(sCols) != -1 && gdbSyms.Model[iRow, iCol].CellValue != null)
                        {
                            String s = gdbSyms.Model[iRow, iCol].CellValue.ToString();
                            if (FindInStr(s, sTxt))
                            {
                                gdbSyms.CurrentCell.MoveTo(iRow, iCol);
                                if (m_bSelectRows)
                                {
                                    gdbSyms.Selections.Clear();
                                    gdbSyms.Selections.Add(GridRangeInfo.Row(iRow));
                                }
                                this.Cursor = Cursors.Default;
                                m_DB.SendToStatusBar("READY", false);
                                gdbSyms.FreezePaint = false;
                                gdbSyms.Invalidate();
                                return;
                            }
                            else if (String.Compare(sCols, "Name", StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                DataRow dr = gdbSyms.GetDataRow(iRow);
                                if (dr != null && dr["Type"].ToString() != "GROUP" && (int)dr["New"] != 1)
                                {
                                    DataRow drSym = m_Symbols.SymbolTable.FindByID((int)dr["ID"]);
                                    if (drSym != null)
                                    {
                                        s = drSym["FullName"].ToString();
                                        if (FindInStr(s, sTxt))
                                        {
                                            MarkItem(iRow, iCol);
                                            m_DB.SendToStatusBar("READY", false);
                                            this.Cursor = Cursors.Default;
                                            gdbSyms.FreezePaint = false;
                                            return;
                                        }
                                    }
                                }
                            }
                        }
                        // Column 2 is the last column visited in a row, so a group row is expanded
                        // or collapsed only after all of its own cells were tested.
                        if (iCol == 2)
                        {
                            DataRow dr = gdbSyms.GetDataRow(iRow);
                            if (dr != null && dr["Type"].ToString() == "GROUP")
                            {
                                // Coming back up to a group this walk opened means its children
                                // were passed, so the group is collapsed again and dropped from
                                // the list.
                                if (alExpanded.Contains(iRow))
                                {
                                    gdbSyms.CollapseAtRowIndex(iRow);
                                    alExpanded.RemoveAt(alExpanded.Count-1);
                                }
                                else
                                {
                                    GridBoundRecordState rcs = gdbSyms.Binder.GetRecordStateAtRowIndex(iRow);
                                    if (rcs != null && rcs.HasChildList && rcs.ChildCount == 0)
                                    {
                                        // An unloaded group is expanded, and iRow is moved forward
                                        // by its new child count so the backward walk goes through
                                        // the rows that just appeared below it. iStartRow moves by
                                        // the same amount so those rows still count as lying
                                        // before the start.
                                        gdbSyms.ExpandAtRowIndex(iRow);
                                        rcs = gdbSyms.Binder.GetRecordStateAtRowIndex(iRow);
                                        alExpanded.Add(iRow);
                                        iRow += rcs.ChildCount;
                                        iStartRow += rcs.ChildCount;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // Marks the pass as finished so that the next FindPrev or FindNext starts from the far
            // end.
            m_bRestart = true;
            this.Cursor = Cursors.Default;
            m_DB.SendToStatusBar("ENDOFFILEREACHED", true);
            gdbSyms.FreezePaint = false;
            gdbSyms.Invalidate();
        }
        /// <summary>
        /// Searches forward, then adds the text to the top of the drop-down history if it is not
        /// there yet.
        /// </summary>
        private void tbFindNext_Click(object sender, EventArgs e)
        {
            FindNext(tsFind.Text);
            if (tsFind.Items.Contains(tsFind.Text) == false)
                tsFind.Items.Insert(0, tsFind.Text);
        }
        /// <summary>
        /// Walks cells forward from just after the current cell, left to right within a row and
        /// down to the last row, and marks the first match through MarkItem. Without a current
        /// cell, or after a finished pass, it starts at the first data row with all of its columns.
        /// Like FindPrev, it retries a non-matching Name cell against the symbol table's FullName,
        /// and sets m_bRestart when nothing more is found.
        /// </summary>
        public void FindNext(string sTxt)
        {
            int iStartRow = gdbSyms.Model.Rows.HeaderCount + 1;
            // Start column 0 lets every data column of the start row pass the position test below.
            int iStartCol = 0;
            if (gdbSyms.CurrentCell != null && !m_bRestart)
            {
                iStartRow = gdbSyms.CurrentCell.RowIndex;
                iStartCol = gdbSyms.CurrentCell.ColIndex + 1;
            }
            m_bRestart = false;
            gdbSyms.FreezePaint = true;
            m_DB.SendToStatusBar("SEARCHING", false);
            this.Cursor = Cursors.WaitCursor;
            ArrayList alExpanded = new ArrayList();
            for (int iRow = iStartRow; iRow <= gdbSyms.Model.RowCount; iRow++)
            {
                for (int iCol = 2; iCol < gdbSyms.Model.ColCount; iCol++)
                {
                    // Only cells after the start position are tested: on the start row the columns
                    // above iStartCol, on later rows all columns.
                    if (iStartRow < iRow || iCol > iStartCol)
                    {
                        string sCols = GetGrid().Binder.InternalColumns[iCol - 2].MappingName;
                        // The last column, searched or not, expands unloaded groups and
                        // collapses them again at their "New" row.
                        if (m_FindInColumn.IndexOf(sCols) == -1 || iCol == gdbSyms.Model.ColCount - 1)
                        {
                            if (iCol != gdbSyms.Model.ColCount - 1)
                                continue;
                            DataRow dr = gdbSyms.GetDataRow(iRow);
                            if (dr != null && dr["Type"].ToString() == "GROUP")
                            {
                                GridBoundRecordState rcs = gdbSyms.Binder.GetRecordStateAtRowIndex(iRow);
                                if (rcs != null && rcs.HasChildList && rcs.ChildCount == 0)
                                {
                                    gdbSyms.ExpandAtRowIndex(iRow);
                                    alExpanded.Add(iRow);
                                }
                            }
                            else if (dr != null && (int)dr["New"] == 1 && alExpanded.Count > 0)
                            {
                                gdbSyms.CollapseAtRowIndex((int)alExpanded[alExpanded.Count-1]);
                                // Setting iRow back to the collapsed group's row makes the next
                                // row step continue with whatever follows the group.
                                iRow = (int)alExpanded[alExpanded.Count - 1];
                                alExpanded.RemoveAt(alExpanded.Count - 1);
                            }
                            // The last column goes on to the value test only when it is a searched
                            // column.
                            if (m_FindInColumn.IndexOf(sCols) == -1)
                                continue;
                        }
                        if (gdbSyms.Model[iRow, iCol].CellValue != null)
                        {
                            String s = gdbSyms.Model[iRow, iCol].CellValue.ToString();
                            if (FindInStr(s, sTxt))
                            {
                                MarkItem(iRow, iCol);
                                m_DB.SendToStatusBar("READY", false);
                                this.Cursor = Cursors.Default;
                                gdbSyms.FreezePaint = false;
                                return;
                            }
                            else if (String.Compare(sCols, "Name", StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                DataRow dr = gdbSyms.GetDataRow(iRow);
                                if (dr != null && dr["Type"].ToString() != "GROUP" && (int)dr["New"] != 1)
                                {
                                    DataRow drSym = m_Symbols.SymbolTable.FindByID((int)dr["ID"]);
                                    if (drSym != null)
                                    {
                                        s = drSym["FullName"].ToString();
                                        if (FindInStr(s, sTxt))
                                        {
                                            MarkItem(iRow, iCol);
                                            m_DB.SendToStatusBar("READY", false);
                                            this.Cursor = Cursors.Default;
                                            gdbSyms.FreezePaint = false;
                                            return;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            gdbSyms.FreezePaint = false;
            gdbSyms.Invalidate();
            this.Cursor = Cursors.Default;
            m_DB.SendToStatusBar("ENDOFFILEREACHED", true);
            m_bRestart = true;
        }
        /// <summary>
        /// Makes the cell current. In row mode the selection is replaced by that single row;
        /// otherwise the selection is left as it is.
        /// </summary>
        private void MarkItem(int p_iRow, int p_iCol)
        {
            gdbSyms.CurrentCell.MoveTo(p_iRow, p_iCol);
            if (m_bSelectRows)
            {
                gdbSyms.Selections.Clear();
                gdbSyms.Selections.Add(GridRangeInfo.Row(p_iRow));
            }
        }
        private void tsFind_TextChanged(object sender, EventArgs e)
        {
            CheckFindText();
        }
        /// <summary>
        /// Enables Next and Previous only when the box holds real text of at least two characters,
        /// not the placeholder FindTextString. m_bEnableFind follows the same value. For example, a
        /// disables both buttons and ab enables them.
        /// </summary>
        private void CheckFindText()
        {
            if (tsFind.Text != FindTextString && tsFind.Text != "")
            {
                m_bEnableFind = tsFindNext.Enabled = tsFindPrev.Enabled = (tsFind.Text.Length > 1);
            }
            else
            {
                m_bEnableFind = tsFindNext.Enabled = tsFindPrev.Enabled = false;
            }
        }
        /// <summary>
        /// An empty box gets the placeholder back in gray, and the find buttons are disabled
        /// because there is nothing to search for.
        /// </summary>
        private void tsFind_Leave(object sender, EventArgs e)
        {
            if (tsFind.Text == "")
            {
                tsFind.ForeColor = Color.Gray;
                tsFind.Text = FindTextString;
                tsFindNext.Enabled = false;
                tsFindPrev.Enabled = false;
            }
        }
        /// <summary>
        /// Entering the box clears the placeholder for typing. If the box already holds search
        /// text, the first match is found again at once.
        /// </summary>
        private void tsFind_Enter(object sender, EventArgs e)
        {
            if (tsFind.Text == FindTextString)
            {
                tsFind.ForeColor = Color.Black;
                tsFind.Text = "";
            }
            else
            {
                if (tsFind.Text.Length > 0)
                {
                    FindStrItem(tsFind.Text, m_FindInColumn, true);
                }
            }
        }
        private void tbCmdMoveUp_Click(object sender, EventArgs e)
        {
            MoveUp();
        }
        /// <summary>
        /// Moves every selected row one place up within its group, after closing the editor and
        /// recording an undo step. Tree updates are paused during the swaps and turned back on at
        /// the end.
        /// </summary>
        public void MoveUp()
        {
            CloseEditing();
            if (CanMoveSelectedSymbol(true))
            {
                m_Symbols.SetUndoStep((UndoStep)InternalFields);
                gdbSyms.FreezePaint = true;
                SetUpdateTree(false);
                int iCurrentRow = gdbSyms.CurrentCell.RowIndex;
                int i;
                // Row indices from all selected ranges: a row in overlapping ranges is stored
                // once, and the keys come back in ascending order.
                SortedList<int, int> slTop = new SortedList<int, int>();
                GridRangeInfoList grl = gdbSyms.Selections.GetSelectedRows(false, true);
                foreach (GridRangeInfo gr in grl)
                {
                    i = gr.Top;
                    for (; i <= gr.Bottom; i++)
                    {
                        if (!slTop.ContainsKey(i))
                        {
                            slTop.Add(i, i);
                        }
                    }
                }
                List<int> lMoved = new List<int>();
                List<int> lForbidden = new List<int>();

                // Rows are handled from the top, so a row that cannot move can hold back the
                // selected row right below it.
                for (int j = 0; j < slTop.Count; j++)
                {
                    i = slTop.Keys[j];

                    // If the row above was selected but could not move, this row stays as well, so
                    // a blocked run of rows stays together. For example, with rows 5 and 6
                    // selected and row 4 in another group, Swap(4, 5) fails and 5 is forbidden; 6
                    // then stays because 5 is forbidden.
                    if (lForbidden.Contains(i - 1))
                    {
                        lForbidden.Add(i);
                        lMoved.Add(i);
                        continue;
                    }
                    if (!Swap(i - 1, i))
                    {
                        lForbidden.Add(i);
                        lMoved.Add(i);
                        continue;
                    }
                    // lMoved keeps the row index each symbol is reselected at: i - 1 after a swap,
                    // or i when it stayed. The current row follows its symbol.
                    lMoved.Add(i - 1);
                    if (i == iCurrentRow)
                    {
                        iCurrentRow--;
                    }
                }
                gdbSyms.Selections.Clear();
                gdbSyms.Selections.Clear();
                // The selection is rebuilt from lMoved, and m_lSelectSymbols is refilled with the
                // IDs of the rows at those indices.
                m_lSelectSymbols.Clear();
                foreach (Int32 li in lMoved)
                {
                    gdbSyms.Selections.Add(GridRangeInfo.Row(li));
                    DataRow dr = gdbSyms.GetDataRow(li);
                    m_lSelectSymbols.Add((Int32)dr["ID"]);
                }
                gdbSyms.CurrentCell.MoveTo(iCurrentRow, 2);
                gdbSyms.CurrentCell.MoveTo(iCurrentRow, 1);
                m_bDisableToChangeCell = true;
                gdbSyms.FreezePaint = false;
                SetUpdateTree(true);
                UpdateToolbarButtons();
            }
        }
        private void tbCmdMoveDown_Click(object sender, EventArgs e)
        {
            MoveDown();
        }
        /// <summary>
        /// Mirrors MoveUp: rows are handled from the bottom, each is swapped with the row below,
        /// and a row whose lower neighbour could not move stays where it is. The undo step recorded
        /// is one past the value MoveUp records.
        /// </summary>
        public void MoveDown()
        {
            CloseEditing();
            if (CanMoveSelectedSymbol(false))
            {
                m_Symbols.SetUndoStep((UndoStep)InternalFields + 1);
                gdbSyms.FreezePaint = true;
                SetUpdateTree(false);
                int iCurrentRow = gdbSyms.CurrentCell.RowIndex;
                int i;
                SortedList<int, int> slTop = new SortedList<int, int>();
                GridRangeInfoList grl = gdbSyms.Selections.GetSelectedRows(false, true);
                foreach (GridRangeInfo gr in grl)
                {
                    i = gr.Top;
                    for (; i <= gr.Bottom; i++)
                    {
                        if (!slTop.ContainsKey(i))
                        {
                            slTop.Add(i, i);
                        }
                    }
                }
                List<int> lMoved = new List<int>();
                List<int> lForbidden = new List<int>();

                // Bottom-up order lets a blocked lower row hold back the selected rows above it.
                // For example, with rows 7 and 8 selected and Swap(9, 8) failing, both rows stay.
                for (int j = slTop.Count - 1; j >= 0; j--)
                {
                    i = slTop.Keys[j];

                    if (lForbidden.Contains(i + 1))
                    {
                        lForbidden.Add(i);
                        lMoved.Add(i);
                        continue;
                    }
                    if (!Swap(i + 1, i))
                    {
                        lForbidden.Add(i);
                        lMoved.Add(i);
                        continue;
                    }
                    lMoved.Add(i + 1);
                    if (i == iCurrentRow)
                    {
                        iCurrentRow++;
                    }
                }
                gdbSyms.FreezePaint = false;
                gdbSyms.Selections.Clear();
                m_lSelectSymbols.Clear();
                foreach (Int32 li in lMoved)
                {
                    gdbSyms.Selections.Add(GridRangeInfo.Row(li));
                    DataRow dr = gdbSyms.GetDataRow(li);
                    m_lSelectSymbols.Add((Int32)dr["ID"]);
                }
                gdbSyms.CurrentCell.MoveTo(iCurrentRow, 2);
                gdbSyms.CurrentCell.MoveTo(iCurrentRow, 1);
                m_bDisableToChangeCell = true;
                SetUpdateTree(true);
                UpdateToolbarButtons();
            }
        }
        /// <summary>
        /// Exchanges SortIndex and SortID between the symbols shown at two grid rows and leaves
        /// their other fields as they are. Values are read from the bound DataRowViews, but the
        /// writes go to the symbol table rows found by ID. Returns false when the rows are in
        /// different groups, when either ID is missing from the symbol table, or when reading
        /// throws, in which case the message is shown. If either grid row has no record state,
        /// nothing is exchanged and true is returned.
        /// </summary>
        private bool Swap(int row1, int row2)
        {
            GridBoundRecordState rcs1 = this.GetGrid().Binder.GetRecordStateAtRowIndex(row1);
            GridBoundRecordState rcs2 = this.GetGrid().Binder.GetRecordStateAtRowIndex(row2);
            if (rcs1 != null && rcs2 != null)
            {
                try
                {
                    int iSortIndex1 = (int)((DataRowView)rcs1.Table[rcs1.Position]).Row["SortIndex"];
                    int iSortIndex2 = (int)((DataRowView)rcs2.Table[rcs2.Position]).Row["SortIndex"];
                    int iSortID1 = (int)((DataRowView)rcs1.Table[rcs1.Position]).Row["SortID"];
                    int iSortID2 = (int)((DataRowView)rcs2.Table[rcs2.Position]).Row["SortID"];
                    int iGroupID1 = (int)((DataRowView)rcs1.Table[rcs1.Position]).Row["GroupID"];
                    int iGroupID2 = (int)((DataRowView)rcs2.Table[rcs2.Position]).Row["GroupID"];
                    // Only symbols of the same group may change places, which is what stops MoveUp
                    // and MoveDown at group boundaries.
                    if (iGroupID1 == iGroupID2)
                    {
                        int ID1 = (int)((DataRowView)rcs1.Table[rcs1.Position]).Row["ID"];
                        int ID2 = (int)((DataRowView)rcs2.Table[rcs2.Position]).Row["ID"];

                        DataRow dr1 = m_Symbols.SymbolTable.FindByID(ID1);
                        DataRow dr2 = m_Symbols.SymbolTable.FindByID(ID2);
                        if (dr1 == null || dr2 == null) return false;
                        dr1["SortIndex"] = iSortIndex2;
                        dr2["SortIndex"] = iSortIndex1;
                        dr1["SortID"] = iSortID2;
                        dr2["SortID"] = iSortID1;
                    }
                    else
                        return false;
                }
                catch (Exception e)
                {
                    MessageBox.Show(e.Message);
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Toggles between list view and tree view through the ListMode property.
        /// </summary>
        private void tbSymbolView_Click(object sender, EventArgs e)
        {
            ListMode = !ListMode;
        }

        /// <summary>
        /// Rebuilds the grid tables for the mode gdbSyms.m_bListView already holds. In tree mode it
        /// builds grouped tables and restores the saved expansion; in list mode it saves the
        /// expansion first and then builds a flat list table. Layout is saved before and restored
        /// after, and all levels are re-sorted by the grid's current sort column and direction.
        /// Updates, painting and change events are suspended for the rebuild, and the caller's
        /// cursor is put back at the end.
        /// </summary>
        private void SwitchDisplayMode()
        {
            Cursor c = Cursor;
            
            Cursor = Cursors.WaitCursor;
            gdbSyms.BeginUpdate();
            gdbSyms.FreezePaint = true;
            gdbSyms.Model.SuspendChangeEvents();
            DataRow dr = gdbSyms.GetDataRow(1);
            // Row 1's Name is brought in line with Filter.Name when the two differ, before the
            // layout is saved and the tables are rebuilt.
            if (dr != null && dr["Name"].ToString() != Filter.Name)
            {
                dr["Name"] = Filter.Name;
            }

            SaveLayout();
            try
            {
                if (!gdbSyms.m_bListView)
                {
                   
                    CreateGroupTables();
                    RestoreExpandedState(null);
                }
                else
                {
                    // The expanded state is saved here, before the list table is created, so the
                    // tree branch can restore it when switching back.
                    SaveExpandedState(null);
                    CreateListTable();
                }
            }
            catch (Exception)
            {
            }
            tbSymbolView.CheckState = gdbSyms.m_bListView ? CheckState.Checked : CheckState.Unchecked;
            SortAllLevels(gdbSyms.SortColumnName, gdbSyms.SortAsc);
            gdbSyms.Model.ResumeChangeEvents();
            gdbSyms.EndUpdate();
            RestoreLayout(true);
            gdbSyms.FreezePaint = false;
            gdbSyms.Invalidate();
            Cursor = c;
            
        }

        void expandAllToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ExpandAllHandler();
        }
        /// <summary>
        /// Works only in tree view: expands every group under a wait cursor and checks the expand
        /// toggle.
        /// </summary>
        void ExpandAllHandler()
        {	// expand all rows
            if (!gdbSyms.m_bListView)
            {
                System.Diagnostics.Stopwatch sw = new System.Diagnostics.Stopwatch();
                sw.Start();
                Cursor.Current = Cursors.WaitCursor;
                ExpandAll();
                Cursor.Current = Cursors.Default;
                tsExpand.CheckState = CheckState.Checked;
            }
        }
        void collapseAllToolStripMenuItem_Click(object sender, EventArgs e)
        {
            CollapseAllHandler();
        }
        /// <summary>
        /// Works only in tree view. Collapses every group with m_bUserCollapse cleared during the
        /// call, reopens the root row through ExpandRoot so the top level stays visible, and
        /// unchecks the expand toggle.
        /// </summary>
        void CollapseAllHandler()
        {	// collapse all rows
            if (!gdbSyms.m_bListView)
            {
                Cursor.Current = Cursors.WaitCursor;
                m_bUserCollapse = false;
                gdbSyms.CollapseAll();
                m_bUserCollapse = true;
                ExpandRoot();
                Cursor.Current = Cursors.Default;
                tsExpand.CheckState = CheckState.Unchecked;
            }
        }

        /// <summary>
        /// Finds a group's New row: scanning down from the group row, the first row whose New is 1
        /// and whose GroupID equals the group's GrID. Returns -1 when the row is not a group (its
        /// ID is below Symbols.GROUP_OFFSET), when a row without data is met, or when no such row
        /// appears before the last grid row.
        /// </summary>
        private int GetNewRowIndex(int iGroupIndex)
        {
            DataRow dr = gdbSyms.GetDataRow(iGroupIndex);
            if (dr == null) return -1;
            if ((int)dr["ID"] < Symbols.GROUP_OFFSET) return -1;
            int iGrID = (int)dr["GrID"];
            for (int i = iGroupIndex + 1; i < gdbSyms.Model.RowCount; i++)
            {
                dr = gdbSyms.GetDataRow(i);
                if (dr == null) return -1;
                if ((int)dr["New"] == 1 && (int)dr["GroupID"] == iGrID)
                    return i;
            }
            return -1;
        }
        /// <summary>
        /// Adds a symbol at the current row. On an existing regular symbol it calls InsertRow; on a
        /// group it expands the group and moves to the group's New row, column 2. Nothing happens
        /// on ROOT or New rows, or when the grid model, the symbol set or this control is
        /// read-only.
        /// </summary>
        private void newToolStripMenuItem_Click(object sender, EventArgs e)
        {
            DataRow dr = null;
            GridCurrentCell gc = gdbSyms.CurrentCell;
            if (gc != null)
            {
                dr = gdbSyms.GetDataRow(gc.RowIndex);
            }
            bool bInsert = (dr != null && dr["Type"].ToString() != "GROUP" && dr["Type"].ToString() != "ROOT" && (int)dr["New"] == 0);
            if (!gdbSyms.Model.ReadOnly && !m_Symbols.ReadOnly && !this.ReadOnly)
            {
                if (bInsert)
                {
                    InsertRow();
                }
                else if (dr != null && dr["Type"].ToString() == "GROUP")
                {
                    gdbSyms.ExpandAtRowIndex(gc.RowIndex);
                    int iNewRow = GetNewRowIndex(gc.RowIndex);
                    if (iNewRow > -1)
                    {
                        gdbSyms.CurrentCell.MoveTo(iNewRow, 2);
                    }
                }
            }
        }
    }
}
