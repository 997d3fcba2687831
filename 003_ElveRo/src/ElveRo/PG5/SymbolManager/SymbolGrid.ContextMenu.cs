/*
 * Runs the symbol grid's context-menu and editing actions: inserting a row, deleting symbols or
 * clearing cells, writing a cell value back into the symbol data, and opening references or a
 * definition. Insert and delete read DataRows from gdbSyms and change the symbol set through
 * m_Symbols, recording an undo step first. Cursor restoration and deletion are queued with
 * BeginInvoke, so they run after the current UI message has finished. SetColumnValue turns a first
 * name entry on a new grid row into a real symbol and remembers its ID in htNewID. Reference and
 * definition lookups choose a project or device from the data source and the owner file's
 * extension.
 */
using Syncfusion.Windows.Forms.Grid;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace ElveRo.PG5.SymbolManager
{
    using ElveRo.PG5.SymbolDB;

    public partial class SymbolGrid : UserControl
    {
        /// <summary>
        /// Inserts a symbol next to the current row, or into a group when the current row is a
        /// group. A new symbol is added only when the current row's New value is not 1. In every
        /// case the cursor position is re-queued afterwards.
        /// </summary>
        void InsertRow()
        {
            // Row and column are read before any change so the cursor can be put back at the same
            // column later.
            int iRow = gdbSyms.CurrentCell.RowIndex;
            int iCol = gdbSyms.CurrentCell.ColIndex;
            DataRow dr = gdbSyms.GetDataRow(iRow);
            if (dr != null)
            {
                // Tree updates stay off while sort numbers are shifted and the row is added, and
                // are turned back on at the end.
                SetUpdateTree(false);
                int iNew = (int)dr["New"];
                if (iNew != 1)
                {
                    int iGroup = (int)dr["GroupID"];
                    int iIndex = (int)dr["SortIndex"];
                    int iID = (int)dr["SortID"];
                    DataTable dt = dr.Table;
                    // On a group row the new symbol goes inside that group (its GrID), and SortID
                    // numbering starts from 0.
                    if (dr["Type"].ToString() == "GROUP")
                    {
                        iGroup = (int)dr["GrID"];
                        iID = 0;
                    }
                    // The undo step is recorded before any sort numbers change, so the shifts and
                    // the added row fall under one NewSymbol step.
                    m_Symbols.SetUndoStep(UndoStep.NewSymbol);
                    DataRow drNew = m_Symbols.SymbolTable.NewRow();
                    // Example with SortIndex 5: insert-after shifts entries from index 5 and gives
                    // the new row 6. Insert-before shifts from 4 and gives it 5, so the new row
                    // takes the current row's place. SortID follows the same pattern within the
                    // group.
                    if (m_DB.Options.InsertAfter)
                    {
                        // IgnoreMessage is set only around the offset calls and is cleared again
                        // afterwards.
                        m_DB.IgnoreMessage = true;
                        m_Symbols.OffsetSortIndex(iIndex, 1, iGroup);
                        OffsetSortID(iID, 1, iGroup);
                        m_DB.IgnoreMessage = false;
                        // With insert-after the cursor moves down one row so that it lands on the
                        // inserted symbol.
                        iRow++;
                    }
                    else
                    {
                        m_DB.IgnoreMessage = true;
                        m_Symbols.OffsetSortIndex(iIndex - 1, 1, iGroup);
                        OffsetSortID(iID - 1, 1, iGroup);
                        m_DB.IgnoreMessage = false;
                    }
                    if (m_DB.Options.InsertAfter)
                    {
                        drNew["SortIndex"] = iIndex + 1;
                        drNew["SortID"] = iID + 1;
                    }
                    else
                    {
                        drNew["SortIndex"] = iIndex;
                        drNew["SortID"] = iID;
                    }
                    drNew["GroupID"] = iGroup;
                    // The scope follows the filter's block: -1 gives global, 0 gives module, and
                    // any other value gives function scope. The copy step below can override this.
                    drNew["BlockID"] = Filter.Block;
                    if (Filter.Block == -1)
                    {
                        drNew["ScopeID"] = Symbols.Scopes.sGlobal;
                    }
                    else if (Filter.Block == 0)
                    {
                        drNew["ScopeID"] = Symbols.Scopes.sModule;
                    }
                    else
                    {
                        drNew["ScopeID"] = Symbols.Scopes.sFunction;
                    }
                    // When symbols are created on insert, the new row copies the current row's
                    // type, comment and tags. Its name is derived from the current name, or from
                    // the default group name when the current name is empty.
                    if (m_DB.Options.InsertCreateSymbol)
                    {
                        drNew["Name"] = GetNextSymbolName(dr["Name"].ToString().Length > 0 ? dr["Name"].ToString() : m_DB.Options.DefaultGroupName, iGroup);
                        drNew["Type"] = dr["Type"];
                        // An address is derived only when the source row has a type; otherwise
                        // Expression stays unset.
                        if (dr["Type"] != System.DBNull.Value)
                        {
                            drNew["Expression"] = GetNextAddress((string)dr["Expression"], (string)dr["Type"]);
                        }
                        drNew["Comment"] = dr["Comment"];
                        // A local-scoped source row yields a module-scoped copy; any other scope,
                        // including DBNull, is copied unchanged, replacing the filter-derived
                        // scope.
                        if (dr["ScopeID"] != System.DBNull.Value && (int)dr["ScopeID"] == (int)SymbolDB.Symbols.Scopes.sLocal)
                        {
                            drNew["ScopeID"] = SymbolDB.Symbols.Scopes.sModule;
                        }
                        else
                        {
                            drNew["ScopeID"] = dr["ScopeID"];
                        }
                        drNew["Tags"] = dr["Tags"];
                    }
                    m_Symbols.SymbolTable.Rows.Add(drNew);
                    // The group is refreshed after the row is added, and any pending symbol
                    // selection is dropped.
                    RefreshGroup(iGroup);
                    m_lSelectSymbols.Clear();
                }
                SetUpdateTree(true);
            }
            // The selection is rebuilt as one zero-size rectangle at (column, row).
            // RestoreEditingPosition is posted to run after the grid has processed the new row.
            m_lSelection = new List<Rectangle>();
            m_lSelection.Add(new Rectangle(iCol, iRow, 0, 0));
            this.BeginInvoke(new VoidFunction(RestoreEditingPosition), null);
        }

        private void copyToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Copy();
        }

        private void pasteToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Paste();
        }

        private void cutToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Cut();
        }

        /// <summary>
        /// DeleteSymbols only queues the work, so SetUpdateTree(true) runs before DeleteHandler
        /// does.
        /// </summary>
        private void deleteClick(object sender, EventArgs e)
        {
            SetUpdateTree(false);
            DeleteSymbols();
            SetUpdateTree(true);
        }

        /// <summary>
        /// Re-selects the current cell with ScrollInView, then posts DeleteHandler so the deletion
        /// runs in a later UI message.
        /// </summary>
        void DeleteSymbols()
        {
            if (gdbSyms.CurrentCell != null)
            {
                gdbSyms.CurrentCell.MoveTo(gdbSyms.CurrentCell.RowIndex, gdbSyms.CurrentCell.ColIndex, GridSetCurrentCellOptions.ScrollInView);
            }
            this.BeginInvoke(new VoidFunction(DeleteHandler), null);
        }
        /// <summary>
        /// Deletes the marked whole rows or clears the marked cells in one undo step. Nothing
        /// happens unless CanDelete allows it. Painting is frozen and a wait cursor is shown until
        /// the end.
        /// </summary>
        void DeleteHandler()
        {
            if (CanDelete())
            {
                SaveEditingPosition();
                m_bCurrentRow = gdbSyms.CurrentCell.RowIndex;
                this.Cursor = Cursors.WaitCursor;
                gdbSyms.FreezePaint = true;
                m_Symbols.SetUndoStep(UndoStep.Delete);
                // With an empty active range nothing is collected or deleted, but the undo step
                // has already been set and painting is still unfrozen below.
                if (!gdbSyms.Selections.Ranges.ActiveRange.IsEmpty)
                {
                    var iCurrentRow = gdbSyms.CurrentCell.RowIndex;
                    SaveSelection();
                    ArrayList arrMarkedSymbols = new ArrayList();
                    ArrayList arrOtherSymbols = new ArrayList();
                    ArrayList arrCells = new ArrayList();
                    // collect symbols to delete and cells to delete
                    GridRangeInfoList lSel = gdbSyms.Selections.Ranges;
                    foreach (GridRangeInfo info in lSel)
                    {
                        int iCol, iRow;
                        // A whole-table selection marks every grid row that has a DataRow and
                        // whose New value is not 1.
                        if (info.IsTable)
                        {
                            for (iRow = 1; iRow <= gdbSyms.Model.RowCount; iRow++)
                            {
                                DataRow drTable = gdbSyms.GetDataRow(iRow);
                                if (drTable != null)
                                {
                                    if ((int)drTable["New"] != 1)
                                    {
                                        arrMarkedSymbols.Add(drTable);
                                    }
                                }
                            }
                        }
                        else if (info.IsRows)
                        {
                            for (int i = info.Top; i <= info.Bottom; i++)
                            {
                                DataRow dr = gdbSyms.GetDataRow(i);
                                if (dr != null)
                                {
                                    if ((int)dr["New"] != 1)
                                    {
                                        arrMarkedSymbols.Add(dr);
                                    }
                                }
                            }
                        }
                        else
                        {
                            DataRow dr = gdbSyms.GetDataRow(info.Top);
                            // A cell range whose first row has a name starting with ";" counts as
                            // a whole-row delete when the range covers column 2. Any other cell
                            // range collects only its non-empty cells.
                            if (dr != null && dr["Name"].ToString().StartsWith(";") && info.Left == 2 && info.Right >= 2)
                            {
                                arrMarkedSymbols.Add(dr);
                            }
                            else
                            {
                                if (info.GetFirstCell(out iRow, out iCol) && gdbSyms[iRow, iCol].Text.Length > 0)
                                {
                                    arrCells.Add(new Point(iRow, iCol));
                                }
                                while (info.GetNextCell(ref iRow, ref iCol))
                                {
                                    if (gdbSyms[iRow, iCol].Text.Length > 0)
                                    {
                                        arrCells.Add(new Point(iRow, iCol));
                                    }
                                }
                            }
                        }
                    }
                    gdbSyms.Selections.Clear();
                    // Whole-row deletion wins: once any row is marked, the collected cells are
                    // dropped, not cleared.
                    if (arrMarkedSymbols.Count > 0)
                    {
                        arrCells.Clear();
                    }
                    // SyntaxCheck and CollectEvents stay on for the whole batch; RecheckSymbols
                    // then runs once for all deletions.
                    m_Symbols.SyntaxCheck = true;
                    m_DB.CollectEvents = true;
                    foreach (object obj in arrMarkedSymbols)
                    {
                        DataRow dr = obj as DataRow;
                        // A row can appear in several ranges; skipping detached or deleted rows
                        // avoids deleting it twice.
                        if (dr.RowState != DataRowState.Detached && dr.RowState != DataRowState.Deleted)
                        {
                            if (dr["Type"].ToString() == "GROUP")
                            {
                                // Groups are deleted by GrID and symbols by ID. Symbols are
                                // deleted only when New is 0. A failed delete keeps the row so it
                                // can be selected again afterwards.
                                if (!m_Symbols.DeleteGroup((int)dr["GrID"]))
                                {
                                    arrOtherSymbols.Add(dr);
                                }
                            }
                            else if ((int)dr["New"] == 0 && !m_Symbols.DeleteSymbol((int)dr["ID"]))
                            {
                                arrOtherSymbols.Add(dr);
                            }
                        }
                    }
                    m_Symbols.SyntaxCheck = false;
                    m_DB.CollectEvents = false;
                    m_Symbols.RecheckSymbols();
                    // Each cell is cleared by writing an empty string through SetColumnValue,
                    // which updates the symbol data.
                    foreach (object obj in arrCells)
                    {
                        Point pt = (Point)obj;
                        DataRow dr = gdbSyms.GetDataRow(pt.X);
                        // don't touch new but unchanged lines, because this would flag them as "changed"
                        if (dr != null && ((int)dr["New"] != (int)EditStatus.New))
                        {
                            if (dr["Type"].ToString() != "GROUP")
                            {
                                SetColumnValue(pt.X, pt.Y, "");
                            }
                            else
                            {
                                SetColumnValue(pt.X, pt.Y, "");
                            }
                        }
                    }
                    if (arrMarkedSymbols.Count > 0)
                    {
                        // When some deletes failed, each remaining row is added to the selection
                        // and the current cell moves to column 2. It ends on the last row that was
                        // found.
                        if (arrOtherSymbols.Count > 0)
                        {
                            foreach (object obj in arrOtherSymbols)
                            {
                                DataRow dr = obj as DataRow;
                                int iRowIndex = -1;
                                if (dr["Type"].ToString() == "GROUP")
                                {
                                    iRowIndex = gdbSyms.GetRowIndex(true, (int)dr["GrID"]);
                                }
                                else
                                {
                                    iRowIndex = gdbSyms.GetRowIndex(false, (int)dr["ID"]);
                                }
                                if (iRowIndex > -1)
                                {
                                    gdbSyms.Selections.Add(GridRangeInfo.Row(iRowIndex));
                                    gdbSyms.CurrentCell.MoveTo(iRowIndex, 2);
                                }
                            }
                        }
                        else
                        {
                            // After a full delete the cursor stays at the same row index, column
                            // 2. Past the end it is clamped: with iCurrentRow 8 and RowCount 8 it
                            // moves to row 7.
                            if (iCurrentRow < gdbSyms.Model.RowCount)
                            {
                                m_bCurrentRow = iCurrentRow;
                                gdbSyms.CurrentCell.MoveTo(iCurrentRow, 2, GridSetCurrentCellOptions.ScrollInView);
                            }
                            else
                            {
                                m_bCurrentRow = gdbSyms.Model.RowCount - 1;
                                gdbSyms.CurrentCell.MoveTo(gdbSyms.Model.RowCount - 1, 2, GridSetCurrentCellOptions.ScrollInView);
                            }
                            m_bSelectNext = false;
                            m_bCurrentCol = -1;
                        }
                    }
                    else
                    {
                        gdbSyms.CurrentCell.MoveTo(gdbSyms.CurrentCell.RowIndex, gdbSyms.CurrentCell.ColIndex, GridSetCurrentCellOptions.ScrollInView);
                    }
                }
                // Cursor and painting are restored only inside the CanDelete branch, matching
                // where they were changed.
                this.Cursor = Cursors.Default;
                gdbSyms.FreezePaint = false;
            }
        }

        /// <summary>
        /// Writes a value into a cell through the symbol data, not the grid. Note that
        /// DeleteHandler passes (row, column) in that order. Any exception is swallowed, and
        /// SyntaxCheck is reset afterwards.
        /// </summary>
        private void SetColumnValue(int p_iRow, int p_iCol, string p_sValue)
        {
            // Rows and columns beyond the grid model's counts are ignored.
            if (gdbSyms.Model.RowCount >= p_iRow && gdbSyms.Model.ColCount >= p_iCol)
            {
                m_Symbols.SyntaxCheck = true;
                try
                {
                    int iField;
                    // The grid column is mapped to a bound field, and its MappingName gives the
                    // symbol table column to write.
                    GridBoundRecordState grs = this.GetGrid().Binder.GetRecordStateAtRowIndex(p_iRow);
                    if (grs != null)
                    {
                        object oRecord = grs.Table[grs.Position];
                        iField = this.GetGrid().Binder.ColIndexToField(p_iCol);
                        if (this.GetGrid().Binder.InternalColumns.Count > iField && iField > -1)
                        {
                            String sField = this.GetGrid().Binder.InternalColumns[iField].MappingName;
                            DataRow dr2 = gdbSyms.GetDataRow(p_iRow);
                            if (dr2 != null)
                            {
                                int iID = (int)dr2["ID"];
                                // A new grid row has no symbol yet. Writing Name or FullName
                                // creates one, and the created ID is reused for later edits of
                                // that row.
                                if ((int)dr2["New"] == (int)EditStatus.New)
                                {
                                    if (string.Compare(sField, "Name", StringComparison.OrdinalIgnoreCase) == 0 ||
                                        string.Compare(sField, "FullName", StringComparison.OrdinalIgnoreCase) == 0)
                                    {
                                        DataRow dr3 = gdbSyms.GetDataRow(p_iRow - 1);
                                        // When the row above is in the same group, the new
                                        // symbol's SortID is that row's SortID plus one; otherwise
                                        // the existing SortID is kept.
                                        if (dr3 != null && ((int)dr2["GroupID"] == (int)dr3["GroupID"]))
                                        {
                                            dr2["SortID"] = (int)dr3["SortID"] + 1;
                                        }
                                        // At global block level, AddToGlobal gives module scope,
                                        // and otherwise global scope. Block 0 gives module scope
                                        // and any other block gives function scope.
                                        if (Filter.Block == -1)
                                        {
                                            if (m_DB.AddToGlobal)
                                            {
                                                dr2["ScopeID"] = Symbols.Scopes.sModule;
                                            }
                                            else
                                            {
                                                dr2["ScopeID"] = Symbols.Scopes.sGlobal;
                                            }
                                        }
                                        else if (Filter.Block == 0)
                                        {
                                            dr2["ScopeID"] = Symbols.Scopes.sModule;
                                        }
                                        else
                                        {
                                            dr2["ScopeID"] = Symbols.Scopes.sFunction;
                                        }
                                        m_Symbols.SetUndoStep(UndoStep.NewSymbol);
                                        int iGrp = (int)dr2["GroupID"];
                                        DataTable dt = dr2.Table;
                                        iID = NewSymbol(dr2);
                                        RefreshGroup(iGrp);
                                        // htNewID maps the grid DataRow to its new symbol ID, so
                                        // later edits of other columns on that row reach the same
                                        // symbol.
                                        if (!htNewID.ContainsKey(dr2))
                                        {
                                            htNewID.Add(dr2, iID);
                                        }
                                    }
                                    else if (htNewID.ContainsKey(dr2))
                                    {
                                        iID = (int)htNewID[dr2];
                                    }
                                    else
                                    {
                                        return;
                                    }
                                }
                                DataRow drs = m_Symbols.SymbolTable.FindByID(iID);
                                // The value is written only when the symbol exists, the field is
                                // not read-only for its type, and the symbol table has that
                                // column.
                                if (drs != null && !SymbolIsReadOnly(iID, dr2["Type"].ToString(), sField) && m_Symbols.SymbolTable.Columns.Contains(sField))
                                {
                                    // In list mode the Name column shows the full name, so the
                                    // edit is stored as FullName through SetRowField.
                                    if (ListMode && string.Compare(sField, "Name", StringComparison.OrdinalIgnoreCase) == 0)
                                    {
                                        m_DB.SetRowField(m_Symbols, m_Symbols.SymbolTable, ref drs, p_sValue, "FullName");
                                    }
                                    else
                                    {
                                        m_Symbols.SetValue(drs, sField, p_sValue);
                                    }
                                    // In address mode an Expression edit also updates LastAddress.
                                    // It takes the parsed address, or the dynamic range start for
                                    // the symbol's type when parsing fails.
                                    if (m_DB.AddressMode && sField == "Expression")
                                    {
                                        int iAddress = 0;
                                        string s1 = null, s2 = null, s4 = null;
                                        if (Symbols.GetAddressSizeValue(p_sValue, ref iAddress, ref s1, ref s2, ref s4))
                                        {
                                            drs["LastAddress"] = iAddress;
                                        }
                                        else
                                        {
                                            drs["LastAddress"] = m_DB.GetDynamicRangeStart(drs["Type"].ToString());
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception)
                {
                }
                m_Symbols.SyntaxCheck = false;
            }
        }

        private void findToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // In ImportDB mode the replace dialog opens instead of focusing the find box.
            if (m_DB.ImportDB)
            {
                ShowReplaceDlg();
            }
            else
            {
                tsFind.Focus();
            }
        }

        private void mOveUpToolStripMenuItem_Click(object sender, EventArgs e)
        {
            MoveUp();
        }

        private void moveDownToolStripMenuItem_Click(object sender, EventArgs e)
        {
            MoveDown();
        }

        /// <summary>
        /// Opens the cross-reference dialog for the current row. Only unchanged rows qualify.
        /// </summary>
        private void showReferencesToolStripMenuItem_Click(object sender, EventArgs e)
        {
            DataRow dr = gdbSyms.GetDataRow(gdbSyms.CurrentCell.RowIndex);
            if (dr == null || (int)dr["New"] != (int)EditStatus.Unchanged)
            {
                return;
            }
            ElveRo.PG5.Build.Sasm52.PCDSYM2 pcdsym = new ElveRo.PG5.Build.Sasm52.PCDSYM2();
            pcdsym.SymbolName = dr["FullName"].ToString();
            // A symbol without a full name is identified by type, flags and a numeric address. The
            // Address column is used first, then Expression. If neither parses as an unsigned
            // integer, no dialog opens.
            if (pcdsym.SymbolName.Length == 0)
            {
                GetSasmTypeFromTypeString(dr["Type"].ToString(), out pcdsym.Type, out pcdsym.Flags);
                string sAddress = dr["Address"].ToString();
                if (sAddress.Length == 0)
                {
                    sAddress = dr["Expression"].ToString();
                }
                if (!uint.TryParse(sAddress, out pcdsym.Value))
                {
                    return;
                }
            }
            string ext = System.IO.Path.GetExtension(m_Symbols.FOwner);
            // The global data source and owner files with extension .pcx or .pcd use the owner as
            // project or device, with the row's Source as the source file. Otherwise the owner is
            // the source, and the project, or the device when no project is set, is the target.
            bool bGlobal = (Filter.DataSource == UsedDataSource.@global || string.Compare(ext, ".pcx", StringComparison.OrdinalIgnoreCase) == 0 || string.Compare(ext, ".pcd", StringComparison.OrdinalIgnoreCase) == 0);
            string sProjOrDevice;
            string sSource;
            if (bGlobal)
            {
                sProjOrDevice = m_Symbols.FOwner;
                sSource = dr["Source"].ToString();
            }
            else
            {
                sSource = m_Symbols.FOwner;
                sProjOrDevice = m_Symbols.m_sProject;
                if (string.IsNullOrEmpty(sProjOrDevice))
                {
                    sProjOrDevice = m_Symbols.m_sDevice;
                }
            }
            // Without a project or device there is nothing to search, so the handler returns.
            if (string.IsNullOrEmpty(sProjOrDevice))
            {
                return;
            }
            int iSCope = (int)dr["ScopeID"];
            // Module and local scopes set bit 1 in the flags before the dialog is called.
            if (iSCope == (int)Symbols.Scopes.sModule  ||  iSCope == (int)Symbols.Scopes.sLocal)
            {
                pcdsym.Flags = pcdsym.Flags | 1u;
            }
            ElveRo.PG5.Build.Sasm52.PcdCreateXrefDlg(this.Handle, sProjOrDevice, ref pcdsym, sSource);
        }

        private void mnusymbolReferences_Click(object sender, EventArgs e)
        {
            DataRow dr = gdbSyms.GetDataRow(gdbSyms.CurrentCell.RowIndex);
            // References are shown only for unchanged rows with a type other than ROOT or GROUP.
            // Any other row plays the system Hand sound instead.
            if (dr != null && (int)dr["New"] == (int)EditStatus.Unchanged && dr["Type"] != System.DBNull.Value && (string)dr["Type"] != "ROOT" && (string)dr["Type"] != "GROUP")
            {
                m_DB.ShowReference((int)dr["ID"]);
            }
            else
            {
                System.Media.SystemSounds.Hand.Play();
            }
        }

        /// <summary>
        /// Maps a symbol type string to a type byte and flags for the PCDSYM2 record. The variants
        /// "F VOL", "TEXT RAM" and "DB RAM" add flag 32 and "R FLOAT" adds flag 4. An unknown
        /// string returns false with both outputs 0; the match is exact and case-sensitive.
        /// </summary>
        internal bool GetSasmTypeFromTypeString(string sType, out Byte pType, out uint Flags)
        {
            Flags = 0;
            pType = 0;
            switch (sType)
            {
                case "F VOL":
                    pType = 3;
                    Flags = 32u;
                    break;
                case "F":
                    pType = 3;
                    break;
                case "R":
                    pType = 5;
                    break;
                case "R FLOAT":
                    pType = 5;
                    Flags = 4u;
                    break;
                case "K":
                    pType = 6;
                    break;
                case "FB":
                    pType = 7;
                    break;
                case "PB":
                    pType = 8;
                    break;
                case "COB":
                    pType = 9;
                    break;
                case "XOB":
                    pType = 10;
                    break;
                case "SB":
                    pType = 11;
                    break;
                case "ST":
                    pType = 12;
                    break;
                case "TR":
                    pType = 13;
                    break;
                case "TEXT RAM":
                    pType = 14;
                    Flags = 32u;
                    break;
                case "TEXT":
                    pType = 14;
                    break;
                case "DB RAM":
                    pType = 17;
                    Flags = 32u;
                    break;
                case "DB":
                    pType = 17;
                    break;
                case "T":
                    pType = 18;
                    break;
                case "C":
                    pType = 19;
                    break;
                case "I":
                    pType = 20;
                    break;
                case "O":
                    pType = 21;
                    break;
                case "DBX":
                    pType = 23;
                    break;
                case "MACRO":
                    pType = 26;
                    break;
                default:
                    return false;
            }
            return true;
        }

        private void goToDefinitionToolStripMenuItem_Click(object sender, EventArgs e)
        {
            GotoDefinition();
        }

        public void GotoDefinition()
        {
            GotoDefinitionRow(gdbSyms.CurrentCell.RowIndex);
        }

        /// <summary>
        /// Requests the definition of the symbol on the given row. It acts only on unchanged rows
        /// that are not groups or ROOT and whose ID is found in the symbol table.
        /// </summary>
        public void GotoDefinitionRow(int iRowIndex)
        {
            DataRow dr = gdbSyms.GetDataRow(iRowIndex);
            if (dr != null && (int)dr["New"] == (int)EditStatus.Unchanged && dr["Type"].ToString() != "GROUP" && dr["Type"].ToString() != "ROOT")
            {
                DataRow dr2 = m_Symbols.SymbolTable.FindByID((int)dr["ID"]);
                if (dr2 != null)
                {
                    string sName = (string)dr2["FullName"];
                    // A symbol without a full name is looked up by a synthesized name: type "R"
                    // and expression "100" give "__ABS_R_100".
                    if (sName.Length == 0)
                    {
                        sName = string.Format("__ABS_{0}_{1}", dr2["Type"], dr2["Expression"]);
                    }
                    // In a local data source, a non-local symbol is handed to SymbolSelectedEvent
                    // subscribers with argument 0, and no definition request is sent.
                    if ((int)dr["ScopeID"] != (int)Symbols.Scopes.sLocal && Filter.DataSource == UsedDataSource.local && SymbolSelectedEvent != null)
                    {
                        SymbolSelectedEvent((int)dr["ID"], 0);
                        return;
                    }
                    // In global or .pcd/.pcx contexts the owner file, or else the project, is the
                    // target. A module name taken from the row's Source is passed only when the
                    // symbol is not module-scoped.
                    if (Filter.DataSource == UsedDataSource.@global || string.Compare(System.IO.Path.GetExtension(m_Symbols.FOwner), ".pcd", StringComparison.OrdinalIgnoreCase) == 0 || string.Compare(System.IO.Path.GetExtension(m_Symbols.FOwner), ".pcx", StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        string sFOwner = string.Empty;
                        if (string.Compare(System.IO.Path.GetExtension(m_Symbols.FOwner), ".pcd", StringComparison.OrdinalIgnoreCase) == 0 || string.Compare(System.IO.Path.GetExtension(m_Symbols.FOwner), ".pcx", StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            sFOwner = m_Symbols.FOwner;
                        }
                        else
                        {
                            sFOwner = m_Symbols.m_sProject;
                        }
                        string ssModule = string.Empty;
                        bool bModuleName = false;
                        if ((int)dr["ScopeID"] != (int)Symbols.Scopes.sModule)
                        {
                            ssModule = m_DB.GetModuleName((string)dr["Source"], ref bModuleName);
                        }
                        SendGotoDefinition(sName, sFOwner, ssModule);
                    }
                    else if(m_Symbols.m_sProject.Length > 0)
                    {
                        SendGotoDefinition(sName, m_Symbols.m_sProject, "");
                    }
                    else if (m_DB.GetGlobalDataSet() != null && ((Symbols)m_DB.GetGlobalDataSet()).FOwner.Length > 0)
                    {
                        SendGotoDefinition(sName, ((Symbols)m_DB.GetGlobalDataSet()).FOwner, "");
                    }
                }
            }
        }

        /// <summary>
        /// Decides whether a new group may be created at the current row. A filtered view, any
        /// read-only level, list view, ImportDB mode or a non-editable filter prevents it.
        /// </summary>
        bool CanCreateGroup()
        {
            DataRow dr = null;
            GridCurrentCell cc = gdbSyms.CurrentCell;
            if (cc != null)
            {
                dr = gdbSyms.GetDataRow(cc.RowIndex);
            }
            if (m_bFilteredView)
            {
                return false;
            }
            bool bGrpMarked = false;
            // A group row checks its own ID and a symbol row checks its GroupID; a marked group
            // blocks creation. A missing or ROOT row skips the check.
            if (dr != null && dr["Type"].ToString() != "ROOT")
            {
                if (dr["Type"].ToString() == "GROUP")
                {
                    bGrpMarked = m_Symbols.IsGroupMarked((int)dr["ID"]);
                }
                else
                {
                    bGrpMarked = m_Symbols.IsGroupMarked((int)dr["GroupID"]);
                }
            }
            return Filter.Editable && !gdbSyms.m_bListView && !gdbSyms.Model.ReadOnly && !m_Symbols.ReadOnly && !ReadOnly && !m_DB.ImportDB && !bGrpMarked;
        }
    }
}
