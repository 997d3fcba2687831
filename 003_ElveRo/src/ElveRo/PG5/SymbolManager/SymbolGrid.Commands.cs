/*
 * Implements the edit commands of the symbol grid gdbSyms, whose rows come from the symbol and
 * group tables in m_Symbols. Each command first checks which input has focus: the tsFind box, the
 * replace form, or an open cell editor. Only when none of them has focus does it act on the grid
 * rows. Undo and Redo run m_Symbols.UndoRedo between SetUpdateTree(false) and SetUpdateTree(true),
 * and toggle SaveLastChanged so that SelectLastEditedSymbols later reselects the changed cells
 * from IDList and GroupIDList. The Can* queries share CheckSelection, whose four flags decide
 * whether marked, new or read-only rows and non-contiguous cells are allowed. Committed cell edits
 * reach OnModelCellsChanged, which copies the row, cancels the grid edit and posts the copy to
 * CellValueChanged.
 */
using ElveRo.PG5.SymbolDB;
using Syncfusion.Windows.Forms.Grid;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;

namespace ElveRo.PG5.SymbolManager
{
    public partial class SymbolGrid : System.Windows.Forms.UserControl
    {
        /// <summary>
        /// Recursively marks the contents of group dr. In the first table other than Table0 that
        /// has rows with GroupID equal to dr's GrID, every row with New == 0 is marked: subgroups
        /// with SetGroupMarked, symbols with SetMarked. Each marked subgroup is then walked the
        /// same way. Example: if group 5 holds symbol 12 and subgroup 7, symbol 12 and group 7 are
        /// marked, and then group 7's members are marked. The method returns true in every case.
        /// </summary>
        private bool MarkDeleteGroup(DataRow dr)
        {
            // Builds a filter such as "GroupID = 5" from the parent's GrID.
            string sFilter = string.Format("GroupID = {0}", dr["GrID"].ToString());

            ArrayList groups = new ArrayList();

            foreach (DataTable table in m_Tables)
            {
                if (table.TableName != "Table0")
                {
                    DataRow[] rows = table.Select(sFilter);

                    if (rows.Length > 0)
                    {
                        foreach (DataRow childdr in rows)
                        {
                            // Rows with New != 0 are neither marked nor recursed into, so the
                            // members of a new subgroup are never reached.
                            if (((int)childdr["New"]) == 0)
                            {
                                if (childdr["Type"].ToString() == "GROUP")
                                {
                                    groups.Add(childdr);
                                    m_Symbols.SetGroupMarked((int)childdr["GrID"], true);
                                }
                                else
                                {
                                    m_Symbols.SetMarked((int)childdr["ID"], true);
                                }
                            }
                        }
                        // Recursion runs only after every direct child has been marked.
                        foreach (DataRow groupdr in groups)
                        {
                            MarkDeleteGroup(groupdr);
                        }
                        // Stops after the first table that has matching rows, so later tables are
                        // not searched.
                        break;
                    }
                }
            }
            return true;
        }


        /// <summary>
        /// Does nothing while a cell is being edited, so the editor keeps its own text selection.
        /// Otherwise it selects rows 2 through RowCount, which leaves row 1 out.
        /// </summary>
        public void SelectAll()
        {
            if (gdbSyms.CurrentCell != null && gdbSyms.CurrentCell.IsEditing)
                return;
            gdbSyms.Selections.Clear();
            gdbSyms.Selections.Add(GridRangeInfo.Rows(2, gdbSyms.Model.RowCount));
        }


        public void NavigateToCurrentCell()
        {
            if (gdbSyms.CurrentCell != null)
            {
                // Scrolls only when the current row lies above TopRowIndex or below
                // LastVisibleRow. MoveTo targets the same cell and uses ScrollInView to bring it
                // on screen.
                if (gdbSyms.TopRowIndex > gdbSyms.CurrentCell.RowIndex || gdbSyms.ViewLayout.LastVisibleRow < gdbSyms.CurrentCell.RowIndex)
                    gdbSyms.CurrentCell.MoveTo(gdbSyms.CurrentCell.RowIndex, gdbSyms.CurrentCell.ColIndex, GridSetCurrentCellOptions.ScrollInView);
            }
        }


        /// <summary>
        /// Routes Delete to whatever has focus. In tsFind it removes the selected text. In the
        /// replace form it calls that form's Delete. In an open cell editor it deletes text.
        /// Otherwise it deletes the selected symbols through DeleteSymbols.
        /// </summary>
        public void Delete()
        {
            if (tsFind.Focused)
            {
                tsFind.SelectedText = "";
            }
            else if (m_ReplaceForm != null && m_ReplaceForm.IsFocused())
            {
                m_ReplaceForm.Delete();
            }
            else if (gdbSyms.CurrentCell != null && gdbSyms.CurrentCell.IsEditing)
            {
                // Brings the editing cell into view before its text is changed.
                NavigateToCurrentCell();
                string sText;
                GetGrid().CurrentCell.Renderer.GetSelectedText(out sText);

                // The check compares the exact type name, so only GridComboBoxCellModel itself is
                // excluded, not classes derived from it.
                if (gdbSyms.CurrentCell.Model.GetType().Name != "GridComboBoxCellModel")
                {
                    if (sText.Length > 0 && GetGrid().CurrentCell.Renderer.CanCut())
                    {
                        try
                        {
                            // Exceptions from replacing the selection are swallowed, so a failed
                            // cut leaves the text unchanged without an error.
                            GetGrid().CurrentCell.Renderer.ReplaceSel("");
                        }
                        catch { }
                    }
                    else
                    {
                        // With nothing selected, a Delete key press is sent to the editor's text
                        // box so it removes the character at the caret. If the editor is not a
                        // TextBoxBase, nothing happens.
                        TextBoxBase tbBase = GetGrid().CurrentCell.Renderer.Control as TextBoxBase;
                        if (tbBase != null)
                            SendMessage(tbBase.Handle, WM_KEYDOWN, (int)Keys.Delete, 0);
                    }
                }
            }
            else
            {
                // DeleteSymbols runs between the SetUpdateTree(false) and SetUpdateTree(true)
                // calls; the grid is then invalidated so it repaints.
                SetUpdateTree(false);
                DeleteSymbols();
                SetUpdateTree(true);
                gdbSyms.Invalidate();
            }
        }


        public bool SaveLastChanged
        {
            get { return m_bSaveLastChanged; }
            // Acts only when the value actually changes. Setting it true clears IDList and
            // GroupIDList so a fresh set of changed IDs can be collected. Setting it false queues
            // SelectLastEditedSymbols.
            set
            {
                if (m_bSaveLastChanged != value)
                {
                    m_bSaveLastChanged = value;
                    if (!m_bSaveLastChanged)
                    {
                        MethodInvoker callMethod = new MethodInvoker(this.SelectLastEditedSymbols);
                        // BeginInvoke defers the reselection until the current message has been
                        // handled, so the grid has finished updating by then.
                        BeginInvoke(callMethod);
                    }
                    else
                    {
                        IDList.Clear();
                        GroupIDList.Clear();
                    }
                }
            }
        }

        /// <summary>
        /// Reselects what the last undo or redo changed. For each symbol in IDList, it asks
        /// m_Symbols which column changed and selects that cell; symbols with no changed column are
        /// skipped. Each group in GroupIDList is selected on its Name cell. Only the first
        /// selection clears the old one and moves the current cell. Later ones add to the
        /// selection.
        /// </summary>
        void SelectLastEditedSymbols()
        {
            bool bFirst = true;

            // FreezePaint stops the grid from repainting after every added cell.
            gdbSyms.FreezePaint = true;
            string column;
            foreach (int ID in IDList)
            {
                // The second argument is true for a redo and false for an undo, because
                // m_bUndoStep is set by Undo and Redo.
                column = m_Symbols.GetSymbolChangeColumn(ID, m_bUndoStep == false);
                if (!string.IsNullOrEmpty(column))
                {
                    SelectSymbolCell(ID, column, bFirst);
                    bFirst = false;
                }
            }

            foreach (int ID in GroupIDList)
            {
                // Adding GROUP_OFFSET turns the group ID into the combined ID that GetIndexFromID
                // splits back into a group lookup.
                SelectSymbolCell(ID + Symbols.GROUP_OFFSET, "Name", bFirst); bFirst = false;
            }
            gdbSyms.FreezePaint = false;
            // GroupIDList is not emptied here; the SaveLastChanged setter clears it when the next
            // undo or redo begins.
            IDList.Clear();

        }

        /// <summary>
        /// While a cell is being edited, only the editor's text is undone. ClearUndo then drops the
        /// editor's undo history, so only one level is available.
        /// </summary>
        public void Undo()
        {
            Cursor = Cursors.WaitCursor;
            m_DB.SendToStatusBar("WORKING", false);
            if (gdbSyms.CurrentCell != null && gdbSyms.CurrentCell.IsEditing)
            {
                TextBoxBase tb = gdbSyms.CurrentCell.Renderer.Control as TextBoxBase;
                if (tb.CanUndo)
                {
                    tb.Undo();
                    tb.ClearUndo();
                }
            }
            else
            {
                gdbSyms.Selections.Clear();
                // The order matters. m_bUndoStep is read later by SelectLastEditedSymbols. Setting
                // SaveLastChanged to true empties the ID lists before UndoRedo fills them. Setting
                // it false at the end queues the reselection.
                m_bUndoStep = true;
                SetUpdateTree(false);
                SaveLastChanged = true;
                gdbSyms.FreezePaint = true;
                m_Symbols.UndoRedo(true);
                // Rows are re-sorted by the grid's current sort column and direction, so restored
                // rows appear in their sorted places.
                SortAllLevels(gdbSyms.SortColumnName, gdbSyms.SortAsc);
                gdbSyms.FreezePaint = false;

                SetUpdateTree(true);
                SaveLastChanged = false;
                // When no undo step is left, the database is marked unmodified again.
                if (!CanUndo())
                {
                    m_DB.SetModified(false);
                }
            }
            m_DB.SendToStatusBar("READY", false);
            Cursor = Cursors.Default;
        }

        public void Redo()
        {
            Cursor = Cursors.WaitCursor;
            m_DB.SendToStatusBar("WORKING", false);
            // Same sequence as Undo with m_bUndoStep false. It does nothing while a cell is being
            // edited and never changes the modified flag.
            if (gdbSyms.CurrentCell == null || gdbSyms.CurrentCell.IsEditing == false)
            {
                gdbSyms.Selections.Clear();
                m_bUndoStep = false;
                SetUpdateTree(false);
                SaveLastChanged = true;
                gdbSyms.FreezePaint = true;
                m_Symbols.UndoRedo(false);
                SortAllLevels(gdbSyms.SortColumnName, gdbSyms.SortAsc);
                gdbSyms.FreezePaint = false;
                SetUpdateTree(true);
                SaveLastChanged = false;
            }
            m_DB.SendToStatusBar("READY", false);
            Cursor = Cursors.Default;
        }

        /// <summary>
        /// Re-sorts every level by the current sort column and direction, with painting frozen
        /// during the sort.
        /// </summary>
        public void UpdateGrid()
        {
            gdbSyms.FreezePaint = true;
            SortAllLevels(gdbSyms.SortColumnName, gdbSyms.SortAsc);
            gdbSyms.FreezePaint = false;
        }

        public void Find()
        {
        }

        /// <summary>
        /// Decides whether the current selection can be used for a command. The four flags allow
        /// read-only items, new rows, freely shaped cell selections, and marked items. Whole-table
        /// selections are always rejected. A marked row or a row inside a marked group fails at
        /// once unless marked items are allowed. A row range fails only if every selected row is
        /// unusable. When cells are not allowed, cell ranges must form gap-free runs of columns.
        /// </summary>
        private bool CheckSelection(bool p_bAllowReadOnly, bool p_bAllowNew, bool p_AllowCells, bool p_bAllowMarked)
        {
            int NewCount = 0;
            int RowCount = 0;
            List<int> Cols = new List<int>();
            int TopRow = -1;
            int PrevCol = -1;
            // With no active selection range, the current cell is checked instead.
            if (!gdbSyms.Selections.Ranges.ActiveRange.IsEmpty)
            {
                GridRangeInfoList rangeslist = gdbSyms.Selections.Ranges;
                foreach (GridRangeInfo range in rangeslist)
                {
                    if (range.IsTable)
                        return false;
                    if (range.IsRows)
                    {
                        // A read-only symbol set rejects any row selection unless read-only items
                        // are allowed.
                        if (!p_bAllowReadOnly)
                        {
                            if (m_Symbols.ReadOnly == true)
                            {
                                return false;
                            }
                        }

                        for (int iRow = range.Top; iRow <= range.Bottom; iRow++)
                        {
                            RowCount++;
                            DataRow dr = gdbSyms.GetDataRow(iRow);

                            // A group is checked against its own marked flag. Any other row is
                            // checked against its parent group, except ROOT rows and rows whose
                            // GroupID is -1.
                            if (dr != null && dr["Type"].ToString() == "GROUP")
                            {
                                if (!p_bAllowMarked)
                                {
                                    if (m_Symbols.IsGroupMarked((int)dr["GrID"]))
                                    {
                                        return false;
                                    }
                                }
                            }
                            else if (dr != null && dr["Type"].ToString() != "ROOT" && (int)dr["GroupID"] != -1)
                            {
                                if (!p_bAllowMarked)
                                {
                                    if (m_Symbols.IsGroupMarked((int)dr["GroupID"]))
                                    {
                                        return false;
                                    }
                                }
                            }

                            // A row with no DataRow counts as unusable.
                            if (dr == null)
                            {
                                NewCount++;
                                continue;
                            }

                            // New rows count as unusable only when new rows are not allowed.
                            if ((int)dr["New"] == 1)
                            {
                                if (!p_bAllowNew)
                                {
                                    NewCount++;
                                }
                            }
                            else if (iRow != 1)
                            {
                                // Row 1 is not checked for locked groups or read-only symbols.
                                if (dr["Type"].ToString() == "GROUP")
                                {
                                    if (!p_bAllowMarked)
                                    {
                                        if (m_Symbols.IsGroupMarked((int)dr["GrID"]))
                                        {
                                            return false;
                                        }
                                    }
                                    // Locked groups are counted as unusable only when marked items
                                    // are not allowed; the read-only flag does not affect them.
                                    if (!p_bAllowMarked)
                                    {
                                        if (m_Symbols.GroupIsLocked((int)dr["GrID"]) == true)
                                        {
                                            NewCount++;
                                        }
                                    }
                                }
                                else
                                {
                                    if (!p_bAllowMarked)
                                    {
                                        if (m_Symbols.IsMarked((int)dr["ID"]))
                                        {
                                            return false;
                                        }
                                    }
                                    if (!p_bAllowReadOnly)
                                    {
                                        // A read-only symbol counts as unusable when read-only
                                        // items are not allowed.
                                        if (m_Symbols.SymbolIsReadOnly((int)dr["ID"], false, true) == true)
                                        {
                                            NewCount++;
                                        }
                                    }
                                }
                            }
                        }
                        continue;
                    }
                    int iTopRow;
                    int iLeftCol;
                    // A range whose first cell can't be found is skipped.
                    if (range.GetFirstCell(out iTopRow, out iLeftCol))
                    {
                        DataRow dr = gdbSyms.GetDataRow(iTopRow);
                        if (dr != null && dr["Type"].ToString() == "GROUP")
                        {
                            if (!p_bAllowMarked)
                            {
                                if (m_Symbols.IsGroupMarked((int)dr["GrID"]))
                                {
                                    return false;
                                }
                            }
                        }
                        else if (dr != null && dr["Name"].ToString().StartsWith(";"))
                        {
                            // If the row's Name begins with ';', a cell range is accepted at once.
                            // The method returns true without checking the remaining ranges or any
                            // read-only cells.
                            if (range.IsCells)
                                return true;
                        }
                        else if (dr != null && dr["Type"].ToString() != "ROOT" && (int)dr["GroupID"] != -1)
                        {
                            if (!p_bAllowMarked)
                            {
                                if (m_Symbols.IsGroupMarked((int)dr["GroupID"]))
                                {
                                    return false;
                                }
                            }
                        }
                        // Cells on the same row must continue the run from the previous column. On
                        // a new row, the column must already be in Cols. Example: (3,2) then (3,3)
                        // passes; (3,2) then (3,4) fails because of the gap; (4,5) after those
                        // fails because column 5 was never used.
                        if (!p_AllowCells)
                        {
                            if (iTopRow != TopRow && TopRow > -1)
                            {
                                if (!Cols.Contains(iLeftCol))
                                    return false;
                            }
                            else if (iLeftCol > PrevCol + 1 && PrevCol > -1)
                            {
                                return false;
                            }
                        }

                        Cols.Add(iLeftCol); TopRow = iTopRow; PrevCol = iLeftCol;
                        // A cell range whose first row has no DataRow is rejected.
                        if (dr == null)
                        {
                            return false;
                        }
                        if ((int)dr["New"] == 1)
                        {
                            if (!p_bAllowNew)
                            {
                                return false;
                            }
                        }
                        // Read-only is checked for each cell's style, not for the whole symbol.
                        if (!p_bAllowReadOnly && gdbSyms.Model[iTopRow, iLeftCol].ReadOnly)
                        {
                            return false;
                        }
                        // The remaining cells of the range go through the same run and read-only
                        // checks.
                        while (range.GetNextCell(ref iTopRow, ref iLeftCol))
                        {
                            if (!p_AllowCells)
                            {
                                if (iTopRow != TopRow)
                                {
                                    if (!Cols.Contains(iLeftCol))
                                        return false;
                                }
                                else if (iLeftCol > PrevCol + 1)
                                {
                                    return false;
                                }
                                TopRow = iTopRow;
                                PrevCol = iLeftCol;
                                Cols.Add(iLeftCol);
                            }
                            if (!p_bAllowReadOnly && gdbSyms.Model[iTopRow, iLeftCol].ReadOnly)
                            {
                                return false;
                            }
                        }
                    }
                    continue;
                }
                // Fails only when every selected row was unusable. Example: three rows selected,
                // two of them new, with new rows not allowed: NewCount is 2 and RowCount is 3, so
                // the check passes.
                if (NewCount > 0 && NewCount == RowCount)
                {
                    return false;
                }
            }
            else if (gdbSyms.CurrentCell != null)
            {
                // With no selection, only the current cell's row is checked: its read-only style,
                // whether it is new, and whether it or its group is marked.
                if (!p_bAllowReadOnly && gdbSyms.CurrentCell.Renderer != null && gdbSyms.CurrentCell.Renderer.StyleInfo.ReadOnly)
                    return false;

                DataRow dr = gdbSyms.GetDataRow(gdbSyms.CurrentCell.RowIndex);
                if (dr == null)
                {
                    return false;
                }
                if ((int)dr["New"] == 1)
                {
                    if (!p_bAllowNew)
                    {
                        return false;
                    }
                }
                if (dr["Type"].ToString() == "GROUP")
                {
                    if (!p_bAllowMarked)
                    {
                        if (m_Symbols.IsGroupMarked((int)dr["GrID"]))
                        {
                            return false;
                        }
                    }
                }
                else if (dr["Type"].ToString() != "ROOT" && (int)dr["GroupID"] != -1)
                {
                    if (!p_bAllowMarked)
                    {
                        if (m_Symbols.IsGroupMarked((int)dr["GroupID"]))
                        {
                            return false;
                        }
                    }
                }
            }
            else
            {
                // Neither a selection nor a current cell exists.
                return false;
            }

            return true;
        }


        /// <summary>
        /// Copy is available whenever the focused input has text to copy. On the grid, read-only
        /// and marked items are allowed, but new rows are not, and cells must form gap-free runs.
        /// </summary>
        public bool CanCopy()
        {
            if (tsFind.Focused)
            {
                return tsFind.SelectedText.Length > 0;
            }
            else if (m_ReplaceForm != null && m_ReplaceForm.IsFocused())
            {
                return m_ReplaceForm.CanCopy();
            }
            else if (gdbSyms.CurrentCell != null && gdbSyms.CurrentCell.IsEditing)
            {
                return gdbSyms.CurrentCell.Renderer.CanCopy();
            }
            else if (m_Filter == null || m_Symbols == null)
            {
                return false;
            }

            if (CheckSelection(true, false, false, true) == false)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Allowed only when the current row is an existing symbol (not a group, ROOT or new row)
        /// that has a ScopeID. Scope 2, a global data source, and a local data source that is not
        /// editable each return true. Otherwise the owner file's extension decides: "a.PCD" or
        /// "a.pcx" gives true, and "a.src" gives false. The extension check ignores case.
        /// </summary>
        public bool CanGotoDef()
        {
            DataRow dr = null;
            GridCurrentCell cell = gdbSyms.CurrentCell;

            if (cell != null)
            {
                dr = gdbSyms.GetDataRow(cell.RowIndex);
            }
            if (dr != null && dr["Type"].ToString() != "GROUP" && dr["Type"].ToString() != "ROOT" && ((int)dr["New"]) == 0 && dr["ScopeID"] != DBNull.Value)
            {
                if ((int)dr["ScopeID"] != 2 && Filter.DataSource != UsedDataSource.global)
                {
                    if (Filter.DataSource != UsedDataSource.local || Filter.Editable == true)
                    {
                        if (string.Compare(Path.GetExtension(m_Symbols.FOwner), ".pcd", StringComparison.OrdinalIgnoreCase) != 0)
                            return string.Compare(Path.GetExtension(m_Symbols.FOwner), ".pcx", StringComparison.OrdinalIgnoreCase) == 0;
                    }
                }
                return true;
            }
            return false;
        }

        public bool CanPaste()
        {
            if (tsFind.Focused)
            {
                // When tsFind has focus, any text on the clipboard can be pasted.
                return (Clipboard.ContainsText() || Clipboard.ContainsData(DataFormats.Text));
            }
            else if (m_ReplaceForm != null && m_ReplaceForm.IsFocused())
            {
                return m_ReplaceForm.CanPaste();
            }
            else if (gdbSyms.CurrentCell != null && gdbSyms.CurrentCell.IsEditing)
            {
                try
                {
                    // Clipboard queries can throw when another process holds the clipboard, so any
                    // exception is treated as having nothing to paste.
                    return Clipboard.ContainsText();
                }
                catch (Exception)
                {
                    return false;
                }
            }

            try
            {
                // The grid accepts one of three custom clipboard formats or plain text. Paste
                // targets may be new rows, but must not be read-only, and cells must form gap-free
                // runs.
                if (Clipboard.ContainsData("CF_PG5_SAIASE3") || Clipboard.ContainsData("CF_PG5_GRINTERNAL") || Clipboard.ContainsData("CF_PG5_INTERNAL") || Clipboard.ContainsText())
                {
                    if (m_Filter == null || m_Symbols == null)
                    {
                        return false;
                    }
                    if (CheckSelection(false, true, false, true) == false)
                    {
                        return false;
                    }
                    return true;
                }
                return false;
            }
            catch
            {
                return false;
            }
        }


        /// <summary>
        /// Select-all is offered only when no text input has focus and no cell is being edited.
        /// </summary>
        public bool CanSelectAll()
        {
            if (tsFind.Focused)
            {
                return false;
            }
            else if (m_ReplaceForm != null && m_ReplaceForm.IsFocused())
            {
                return false;
            }
            else if (gdbSyms.CurrentCell != null && gdbSyms.CurrentCell.IsEditing)
            {
                return false;
            }
            return true;
        }


        public bool CanDelete()
        {
            if (tsFind.Focused)
            {
                // In tsFind, Delete is offered whenever the box has any text, even when none of it
                // is selected.
                return tsFind.Text.Length > 0;
            }
            else if (m_ReplaceForm != null && m_ReplaceForm.IsFocused())
            {
                // The replace form's CanCopy result is used here.
                return m_ReplaceForm.CanCopy();
            }
            else if (gdbSyms.CurrentCell != null && gdbSyms.CurrentCell.IsEditing)
            {
                return gdbSyms.CurrentCell.Renderer.CanCut();
            }
            else if (m_Filter == null || m_Symbols == null)
            {
                return false;
            }

            // Deleting from the grid allows any shape of cell selection and marked items, but not
            // read-only items or new rows.
            if (CheckSelection(false, false, true, true) == false)
            {
                return false;
            }

            return true;
        }


        public bool CanUndo()
        {
            // Undo is off in the filtered view and while a cell is being edited, even though Undo
            // itself can undo text in an open editor.
            if (m_bFilteredView)
                return false;
            if (gdbSyms.CurrentCell != null && gdbSyms.CurrentCell.IsEditing)
            {
                return false;
            }
            return (m_Symbols != null && m_Symbols.HasUndo());
        }

        public bool CanRedo()
        {
            if (m_bFilteredView)
                return false;
            if (gdbSyms.CurrentCell != null && gdbSyms.CurrentCell.IsEditing)
            {
                return false;
            }
            return (m_Symbols != null && m_Symbols.HasRedo());
        }

        public bool HasFilter()
        {
            return m_Filter != null;
        }

        public bool HasSettings()
        {
            return (m_Settings != null);
        }

        /// <summary>
        /// Selecting the symbol first opens its group and scrolls to it. Only then is its row
        /// looked up and passed to EditTextDB. If the ID can't be selected, the method returns
        /// false.
        /// </summary>
        public bool OpenTextDB(int p_ID)
        {
            if (SelectSymbolFromID(p_ID))
            {
                DataRow dr = m_Symbols.SymbolTable.FindByID(p_ID);
                if (dr != null)
                {
                    return EditTextDB(dr);
                }
            }
            return false;
        }

        /// <summary>
        /// Returns false for IDs ≤ 0 or when no symbols are loaded. GetArraySymbol may redirect a
        /// symbol ID; -1 means the ID stays as it is. The symbol row is looked up by p_ID, while
        /// the grid row index uses the redirected iID. IDs at or above GROUP_OFFSET stand for group
        /// rows and ignore the redirect.
        /// </summary>
        public bool SelectSymbolFromID(Int32 p_ID, bool p_bClearSelection)
        {
            Boolean bSelected = false;

            if (p_ID > 0 && m_Symbols != null)
            {
                //REDIRECT ID
                Int32 iID = m_Symbols.GetArraySymbol(p_ID);
                if (iID == -1)
                {
                    iID = p_ID;
                }

                Boolean isGroup = false;
                DataRow dr;
                if (p_ID >= Symbols.GROUP_OFFSET)
                {
                    dr = m_Symbols.GroupTable.FindByID(p_ID - Symbols.GROUP_OFFSET);
                    iID = p_ID - Symbols.GROUP_OFFSET;
                    isGroup = true;
                }
                else
                {
                    dr = m_Symbols.SymbolTable.FindByID(p_ID);
                }

                if (dr != null)
                {
                    // Opens the parent group so that the row is present in the grid before its
                    // index is looked up.
                    OpenGroup((int)dr["GroupID"]);

                    Int32 iIndex = gdbSyms.GetRowIndex(isGroup, iID);

                    if (iIndex > -1)
                    {
                        if (p_bClearSelection)
                        {
                            try
                            {
                                // While the old selection is cleared, selection-change handling is
                                // turned off. It is turned back on right after, whether or not
                                // clearing took place.
                                m_bDisableSelectionChangeHandling = true;
                                gdbSyms.FreezePaint = true;
                                gdbSyms.BeginUpdate();
                                gdbSyms.Model.Selections.Clear();
                            }
                            catch (Exception edbg)
                            {
                                Trace.WriteLine(edbg.Message);
                            }

                        }
                        m_bDisableSelectionChangeHandling = false;

                        gdbSyms.Selections.Add(GridRangeInfo.Row(iIndex));
                        // The current cell moves to column 2 of the row, the same default column
                        // that SelectSymbolCell uses.
                        gdbSyms.CurrentCell.MoveTo(iIndex, 2, GridSetCurrentCellOptions.ScrollInView);
                        bSelected = true;
                    }
                    // The paint freeze and BeginUpdate are ended even when the row index was not
                    // found, as long as the DataRow existed.
                    if (p_bClearSelection)
                    {
                        gdbSyms.FreezePaint = false;
                        gdbSyms.EndUpdate();
                        gdbSyms.Refresh();
                    }
                }
            }
            return bSelected;
        }

        /// <summary>
        /// Works like SelectSymbolFromID but without the ID redirect and without changing the
        /// selection. It opens the parent group and returns the grid row index, or -1 if the ID is
        /// not found.
        /// </summary>
        private int GetIndexFromID(int p_ID)
        {
            if (p_ID > 0 && m_Symbols != null)
            {
                Int32 iID = p_ID;
                Boolean isGroup = false;
                DataRow dr;
                if (p_ID >= Symbols.GROUP_OFFSET)
                {
                    // For groups, this looks up ID p_ID - GROUP_OFFSET in the group table.
                    iID = p_ID - Symbols.GROUP_OFFSET;
                    dr = m_Symbols.GroupTable.FindByID(iID);
                    isGroup = true;
                }
                else
                {
                    dr = m_Symbols.SymbolTable.FindByID(p_ID);
                }

                if (dr != null)
                {
                    OpenGroup((int)dr["GroupID"]);
                    return gdbSyms.GetRowIndex(isGroup, iID);
                }
            }
            return -1;
        }

        /// <summary>
        /// Maps a column name to a grid column by a case-insensitive match on MappingName. Deleted,
        /// SortID, GroupID and SortIndex select the whole row instead. A name with no match falls
        /// back to column 2. Only when the old selection is cleared does the current cell move.
        /// Otherwise the row or cell is added to the selection.
        /// </summary>
        public bool SelectSymbolCell(int p_ID, string sColumn, bool p_bClearSelection)
        {
            if (p_bClearSelection)
            {
                try
                {
                    gdbSyms.Model.Selections.Clear();
                }
                catch (Exception edbg)
                {
                    Trace.WriteLine(edbg.Message);
                }
            }
            Int32 col = 2;

            if (sColumn == "Deleted" || sColumn == "SortID" || sColumn == "GroupID" || sColumn == "SortIndex")
                col = -1;
            else
                for (Int32 i = 0; i < gdbSyms.GridBoundColumns.Count; i++)
                {
                    if (string.Compare(gdbSyms.GridBoundColumns[i].MappingName, sColumn, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        // The bound-field index is converted to a grid column index, because the
                        // two can differ.
                        col = gdbSyms.Binder.FieldToColIndex(i);
                        break;
                    }
                }
            Int32 iIndex = GetIndexFromID(p_ID);

            if (iIndex > -1)
            {
                if (p_bClearSelection)
                {
                    if (col < 2)
                    {
                        gdbSyms.CurrentCell.MoveTo(iIndex, 2, GridSetCurrentCellOptions.ScrollInView);
                    }
                    else
                    {
                        gdbSyms.CurrentCell.MoveTo(iIndex, col, GridSetCurrentCellOptions.ScrollInView);
                    }
                }
                if (col < 2)
                {
                    gdbSyms.Selections.Add(GridRangeInfo.Row(iIndex));
                }
                else
                {
                    gdbSyms.Selections.Add(GridRangeInfo.Cell(iIndex, col));
                }
                return true;
            }
            return false;
        }

        public bool SelectSymbolFromID(int p_ID)
        {
            return SelectSymbolFromID(p_ID, true);
        }

        /// <summary>
        /// Selects the parent group of a symbol by adding GROUP_OFFSET to its GroupID. It returns
        /// false in every case, so callers get no report of whether the selection worked.
        /// </summary>
        public bool SelectGroupFromSymbolID(Int32 p_ID)
        {
            // Find The DataRow
            DataRow dr = m_Symbols.SymbolTable.FindByID(p_ID);
            if (dr != null)
            {
                Int32 iID = (Int32)dr["GroupID"] + Symbols.GROUP_OFFSET;
                SelectSymbolFromID(iID, true);
            }
            return false;
        }

        /// <summary>
        /// For each row range, only the first row's ID is added, each followed by '\n'. Example:
        /// ranges 3–5 and 8 give "ID3\nID8\n" with the real IDs filled in. Non-row ranges are
        /// ignored.
        /// </summary>
        public string GetSelectedSymbol()
        {
            string strSymbols = "";
            if (!gdbSyms.Selections.Ranges.ActiveRange.IsEmpty)
            {
                GridRangeInfoList rangeslist = gdbSyms.Selections.Ranges;
                foreach (GridRangeInfo range in rangeslist)
                {
                    if (range.IsRows)
                    {
                        int iRow;
                        int iLeftCol;
                        if (range.GetFirstCell(out iRow, out iLeftCol))
                        {
                            DataRow dr = gdbSyms.GetDataRow(iRow);
                            if (dr != null)
                                strSymbols += string.Format("{0}\n", dr["ID"].ToString());
                        }
                    }
                }
            }
            return strSymbols;
        }

        private void OnFieldUpdateEvent(int p_iRow, int p_iCol, string p_sValue, bool p_bNewSession)
        {
            // A new session clears htNewID, starts a new session in m_Symbols, turns off
            // EnableCloseSymbolChanged and sets UpdateProcess.
            if (p_bNewSession)
            {
                htNewID.Clear();
                m_Symbols.SetNewSession();
                m_DB.EnableCloseSymbolChanged = false;
                UpdateProcess = true;
            }
            // Row 0 with column 0 marks the end of the session. It restores the flags, turns
            // updates back on and repaints without writing a value. One call can both start and
            // end a session.
            if (p_iRow == 0 && p_iCol == 0)
            {
                htNewID.Clear();
                m_DB.EnableCloseSymbolChanged = true;
                UpdateProcess = false;
                m_DB.EnableUpdate(true);
                gdbSyms.Invalidate();
                return;
            }

            SetColumnValue(p_iRow, p_iCol, p_sValue);
        }

        private void OnUpdateEvent(bool p_bEnable)
        {
            // Posts SetUpdateTree through BeginInvoke so it runs later on the control's thread,
            // not during this event.
            UpdateTreeDelegate callMethod = new UpdateTreeDelegate(this.SetUpdateTree);
            Object[] args = new Object[1];
            args[0] = p_bEnable;
            this.BeginInvoke(callMethod, args);
        }

        /// <summary>
        /// Calls with false and true must come in pairs. False saves the editing position, shows
        /// the wait cursor, and turns on GroupRefresh and syntax-check collection. True turns both
        /// off and restores the default cursor.
        /// </summary>
        public void SetUpdateTree(bool p_bEnable)
        {
            if (p_bEnable == false)
                SaveEditingPosition();
            if (p_bEnable == false)
            {
                Cursor = Cursors.WaitCursor;
            }

            GroupRefresh = !p_bEnable;
            m_DB.CollectSyntaxChecking = !p_bEnable;
            if (p_bEnable == true)
            {
                Cursor = Cursors.Default;
            }
        }

        private void OnModelCellsChanged(object sender, GridCellsChangedEventArgs e)
        {
            // m_EndEdit blocks re-entry while the handler cancels the edit and refreshes cells.
            if (!m_EndEdit)
            {
                m_EndEdit = true;
                m_iEditRow = e.Range.Top;

                DataRow currentdr = gdbSyms.GetDataRow(e.Range.Top);
                if (currentdr == null)
                {
                    m_EndEdit = false;
                    return;
                }

                // The copy is made with NewRow and is never added to the table. If copying fails,
                // a message box shows the error and the handler goes on with a partly filled copy.
                DataRow olddr = currentdr.Table.NewRow();
                try
                {
                    foreach (DataColumn dc in currentdr.Table.Columns)
                    {
                        olddr[dc] = currentdr[dc];
                    }
                }
                catch (Exception execp)
                {
                    MessageBox.Show(execp.Message);

                }

                DataRow prevdr = gdbSyms.GetDataRow(e.Range.Top - 1);
                if (prevdr != null)
                {
                    // A new row placed directly after a row of the same group takes the next sort
                    // position. Example: if the previous SortID is 7, the copy gets 8.
                    if (((int)currentdr["GroupID"] == (int)prevdr["GroupID"]) && (int)currentdr["New"] == 1)
                    {
                        olddr["SortID"] = ((int)prevdr["SortID"]) + 1;
                    }
                }
                GetGrid().m_bEditingClosed = true;
                // The grid's own edit is cancelled; the change reaches the data only through the
                // posted copy.
                GetGrid().CurrentCell.CancelEdit();

                foreach (DataColumn dc in currentdr.Table.Columns)
                {
                    // Any copied string value that begins with character code 22 is replaced by
                    // the row's value after the cancel.
                    if (olddr[dc] != DBNull.Value && !string.IsNullOrEmpty(olddr[dc] as string) && ((olddr[dc] as string)[0] == (char)22))
                        olddr[dc] = currentdr[dc];
                }
                //Type has changed
                m_sNewType.Length = 0;
                m_sNewType.Append(olddr["Type"].ToString());
                CellChanged callMethod = new CellChanged(this.CellValueChanged);
                // CellValueChanged runs after this handler returns, using the copied row and the
                // type stored in m_sNewType.
                this.BeginInvoke(callMethod, olddr);


                GridCurrentCell cell = GetGrid().CurrentCell;
                // Refreshes the 3×3 block of cells around the current cell.
                GridRangeInfo cells = GridRangeInfo.Cells(cell.RowIndex - 1, cell.ColIndex - 1, cell.RowIndex + 1, cell.ColIndex + 1);
                GetGrid().RefreshRange(cells);
                // The current position and m_bSelectNext are stored for later use by other code.
                m_bSelectNext = true;
                m_bCurrentRow = cell.RowIndex;
                m_bCurrentCol = cell.ColIndex;
                m_EndEdit = false;
            }


        }
    }
}
