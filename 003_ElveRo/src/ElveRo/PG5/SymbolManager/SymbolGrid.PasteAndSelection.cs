/*
 * Handles pasting into the symbol grid and keeps its selection across grid rebuilds.
 * OnModelClipboardPaste is the entry point: it records an anchor symbol, stops if another source
 * marked the clipboard, runs exactly one paste routine picked by clipboard format in a fixed
 * priority, then deletes marked items and defers RestoreEditingPosition through BeginInvoke.
 * PasteLanverexFormat revives or copies symbols looked up by ID, while PasteText either overwrites
 * fields of existing rows or builds new rows, settles name conflicts through ImportForm, shifts
 * sort positions and inserts them. Symbol IDs touched by a paste collect in m_lSelectSymbols for
 * later reselection. SaveSelection/RestoreSelection keep a selection as grid coordinates and
 * SaveSymbolSelection/RestoreSymbolSelection keep it as symbol IDs. The grid event handlers decide
 * toolbar button state, the Excel-like selection frame and whether an OLE drag may start.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.ComponentModel;
using System.Windows.Forms;
using System.Text;
using System.Text.RegularExpressions;
using System.IO;

using ElveRo.PG5.Diagnostics;
using ElveRo.PG5.SymbolDB;

using Syncfusion.Windows.Forms.Grid.Grouping;
using Syncfusion.Windows.Forms.Grid;

namespace ElveRo.PG5.SymbolManager
{
    public partial class SymbolGrid:UserControl
    {
        #region Paste functions

        /// <summary>
        /// Reads the CF_PG5_SAIASE3 clipboard bytes as text in the system default encoding, one
        /// symbol per line with four tab-separated fields: project, owner, symbol ID and a fourth
        /// field that is not read. Only lines whose project and owner match the loaded symbols are
        /// used, and each matching ID goes into the group under the current cell. For example
        /// "P\tO\t42\tx", with P and O matching, looks up symbol 42.
        /// </summary>
        private void PasteLanverexFormat()
        {
            int iID, iType, iSortID;
            int iParentID;
            GridCurrentCell cell = gdbSyms.CurrentCell;

            // The group, type and sort data come from the current row; when no group can be
            // resolved, nothing is pasted.
            if (!GetGroupID(cell.RowIndex, out iID, out iType, out iSortID, out iParentID))
                return;
            byte[] mapped = (byte[])Clipboard.GetData("CF_PG5_SAIASE3");
            string sLanverexLines = System.Text.Encoding.Default.GetString(mapped);
            // Splitting only on '\n' leaves any '\r' on the fourth field, which is never compared,
            // so it does not affect matching.
            string[] lines = sLanverexLines.Split('\n');
            string[] values;
            int symID;
            DataRow rdg;

            // Tree updates and grid painting stay suspended for the whole loop and are resumed in
            // reverse order once it ends.
            SetUpdateTree(false);
            GetGrid().FreezePaint = true;
            GetGrid().BeginUpdate();
            foreach (string val in lines)
            {
                values = val.Split('\t');
                if (values.Length == 4)
                {
                    if (values[1] == m_Symbols.FOwner && values[0] == m_Symbols.m_sProject)
                    {
                        symID = 0;
                        // Text that does not parse leaves symID at 0, and 0 is then looked up like
                        // any other ID.
                        int.TryParse(values[2], out symID);
                        rdg = m_Symbols.SymbolTable.FindByID(symID);
                        if (rdg != null)
                        {
                            // A row flagged Deleted is revived in place rather than copied: it
                            // moves to the target group if it is elsewhere, is undeleted, and that
                            // group's deleted state is reset.
                            if ((int)rdg["Deleted"] == 1)
                            {
                                if (iID != (int)rdg["GroupID"])
                                    rdg["GroupID"] = iID;
                                rdg["Deleted"] = 0;
                                m_Symbols.ResetGroupDeleted((int)rdg["GroupID"]);
                            }
                            else
                            {
                                // A live symbol is copied into the target group instead of being
                                // moved.
                                AddSymbolFrom(rdg, 0, 0, iID, iType, false, true, 1, false);
                            }
                        }
                    }
                }
            }
            GetGrid().FreezePaint = false;
            GetGrid().EndUpdate();
            GetGrid().Invalidate();
            SetUpdateTree(true);
        }

        /// <summary>
        /// Doubles every single quote so the value can sit inside a quoted DataTable.Select
        /// literal; for example O'Hara becomes O''Hara. A null value becomes an empty string
        /// through Convert.ToString.
        /// </summary>
        private static string EscapeFilterValue(object value)
        {
            return Convert.ToString(value).Replace("'", "''");
        }

        /// <summary>
        /// Pastes plain clipboard text. When the clipboard also holds CSV, the text is treated as
        /// tab-separated grid rows and the copied range is read from the "Link" data. Otherwise the
        /// text goes to AddSymbolFromText, or into the selected cells if that call does not take
        /// it.
        /// </summary>
        private void PasteText()
        {
            // CSV presence is the only switch between the grid-row paths and the plain-text path
            // further down.
            bool bHasLinkFormat = System.Windows.Forms.Clipboard.GetDataObject().GetDataPresent(DataFormats.CommaSeparatedValue);
            Rectangle rcCopiedRange = new Rectangle(0, 0, 0, 0);
            object oLinkFormat;
            StreamReader sr;
            string sRaRc;
            string[] values;
            string s;
            int i;
            bool bIsRaRc;
            StringBuilder sbInt;
            GridCurrentCell cell;
            int iParentID, iSortIndex, iType, iSortId;
            int iStartCol;
            int iStartRow;
            DataRow rg, r;
            string sClipboard;
            string[] vals;
            DataRow rs;
            string sParentName;
            string[] lines;
            DataRow rnew;
            ImportForm dlg;
            List<DataRow> importRows;
            ImportAction iImportAction = ImportAction.Undefined;
            string s2;

            if (bHasLinkFormat)
            {
                // The "Link" data is split on '\0' and its third field is read as a range such as
                // R3C2:R5C4. Digits are buffered and flushed at each non-digit: after 'R' a number
                // is a row, after 'C' a column, and the ':' count tells the first corner from the
                // second. Tracing "R3C2:R5C4" gives Y=3, X=2, Height=5-3+1=3 and Width=4-2+1=3.
                oLinkFormat = System.Windows.Forms.Clipboard.GetDataObject().GetData("Link");
                // Any exception while reading the link data is swallowed, leaving rcCopiedRange
                // with whatever was parsed before it, which is all zeros at the start.
                try
                {
                    if (oLinkFormat is MemoryStream)
                    {
                        sr = new StreamReader((MemoryStream)(oLinkFormat as MemoryStream));
                        sRaRc = sr.ReadToEnd();
                        values = sRaRc.Split('\0');

                        if (values.Length > 2)
                        {
                            // The trailing ':' makes the last number get flushed. A single cell
                            // such as "R3C2" sets only X and Y and leaves Width and Height at 0.
                            s = string.Format("{0}:", values[2]);
                            i = 0;
                            bIsRaRc = true;
                            sbInt = new StringBuilder();
                            foreach (char ss in s)
                            {
                                if (!char.IsNumber(ss))
                                {
                                    if (sbInt.Length > 0)
                                    {
                                        int iVal;
                                        if (int.TryParse(sbInt.ToString(), out iVal))
                                        {
                                            if (!bIsRaRc)
                                            {
                                                if (i == 0) // Left
                                                    rcCopiedRange.X = iVal;
                                                else // Right
                                                    rcCopiedRange.Width = iVal - rcCopiedRange.X + 1;
                                            }
                                            else
                                            {
                                                if (i == 0) // Top
                                                    rcCopiedRange.Y = iVal;
                                                else // Bottom
                                                    rcCopiedRange.Height = iVal - rcCopiedRange.Y + 1;
                                            }
                                        }
                                        sbInt.Length = 0;
                                    }

                                    if (ss == 'R') // R<Top>C<Left>:R<Bottom>C<Right>
                                        bIsRaRc = true;
                                    else if (ss == 'C')
                                        bIsRaRc = false;
                                    else if (ss == ':')
                                        i++;
                                }
                                else
                                {
                                    sbInt.Append(ss);
                                }
                            }
                        }
                    }
                }
                catch
                {
                }
            }

            cell = gdbSyms.CurrentCell;

            // The target group ID, sort index and sort ID taken from the current row decide where
            // pasted rows go and which rows shift down.
            if (!GetGroupID(cell.RowIndex, out iParentID, out iType, out iSortIndex, out iSortId))
                return;

            iStartCol = cell.ColIndex;
            iStartRow = cell.RowIndex;
            r = gdbSyms.GetDataRow(iStartRow);

            SetUpdateTree(false);
            GetGrid().BeginUpdate();
            // Binding, grid update and tree updates are resumed on both exits below: the early
            // return of the plain-text path and the end of the method.
            GetGrid().Binder.SuspendBinding();
            try
            {
                sClipboard = Clipboard.GetText();
                lines = sClipboard.Split('\n');
                rnew = null;
                m_bDisableUpdate = true;

                sParentName = "";

                // New symbols get FullName "Group.Name" from this prefix. At the root (-1), or
                // when the group is not found, the prefix stays empty.
                if (iParentID != -1)
                {
                    rs = m_Symbols.GroupTable.FindByID(iParentID);
                    if (rs != null)
                        sParentName = string.Format("{0}.", rs["FullName"]);
                }

                importRows = new List<DataRow>();
                if (bHasLinkFormat)
                {
                    // A copied range that starts at column 2 or later holds field values without
                    // names, so those values overwrite consecutive existing rows from the current
                    // row down. A range starting at column 1, or no parsed range (X of 0), is
                    // imported as whole symbols beginning with the name.
                    if (rcCopiedRange.X > 1)
                    {
                        foreach (string val in lines)
                        {
                            // Each line restarts at the copied range's left column, so values land
                            // in the columns they were copied from, whatever column the current
                            // cell is in. With R1C3:R2C4 the first value of each line goes to
                            // Expression and the second to Comment.
                            iStartCol = rcCopiedRange.X;
                            r = gdbSyms.GetDataRow(iStartRow);
                            DataRow rowToUpdate;
                            // Only existing symbol rows are writable. Group, root and New rows, or
                            // a missing data row, leave rowToUpdate null.
                            if (r != null && (int)r["New"] != 1 && r["Type"].ToString() != "GROUP" && r["Type"].ToString() != "ROOT")
                                rowToUpdate = m_Symbols.SymbolTable.FindByID((int)r["ID"]);
                            else
                                rowToUpdate = null;
                            // Empty lines, such as the one after a final '\n', write nothing but
                            // still advance to the next row.
                            if (val.Length > 0)
                            {
                                if (rowToUpdate != null) // update row only if it exist
                                {
                                    vals = val.Split('\t');
                                    foreach (string sCell in vals)
                                    {
                                        // Columns 2 to 6 map to fields. Any other column is
                                        // skipped but still advances iStartCol. Values are
                                        // trimmed, which also removes the '\r' left by splitting
                                        // on '\n'.
                                        switch (iStartCol)
                                        {
                                            case 2: s = "Type"; break;
                                            case 3: s = "Expression"; break;
                                            case 4: s = "Comment"; break;
                                            case 5: s = "ScopeID"; break;
                                            case 6: s = "Tags"; break;
                                            default: s = ""; break;
                                        }
                                        if (s == "ScopeID")
                                        {
                                            // Scope text is turned into a number first, so "Local"
                                            // is stored as 3.
                                            m_DB.SetRowField(m_Symbols, m_Symbols.SymbolTable, ref rowToUpdate, GetSymbolScope(sCell.Trim()).ToString(), s);
                                        }
                                        else if (s.Length > 0)
                                            m_DB.SetRowField(m_Symbols, m_Symbols.SymbolTable, ref rowToUpdate, sCell.Trim(), s);
                                        ++iStartCol;
                                    }
                                }
                                else
                                {
                                    // The first non-empty line that hits a non-writable row stops
                                    // the update and reports it on the status bar. Lines applied
                                    // before it remain.
                                    m_DB.SendToStatusBar("WRONGLINE", true);
                                    break;
                                }
                            }
                            ++iStartRow;
                        }
                    }
                    else
                    {
                        // Tag string updating stays off while the rows are built and is turned
                        // back on right after the loop.
                        m_Symbols.EnabledUpdateTagString(false);
                        foreach (string val in lines)
                        {
                            if (val.Length > 0)
                            {
                                vals = val.Split('\t');
                                // Rows are created detached and only collected, so nothing reaches
                                // the table until conflicts are settled. BlockID is reused as a
                                // marker: -1 while pending, later 1 for create-new, 0 for
                                // update-existing, and -1 again before insertion.
                                rnew = m_Symbols.SymbolTable.NewRow();
                                rnew["Name"] = vals[0].Trim();
                                // With Filter.Block at 0 the scope defaults to "1", unless a fifth
                                // column supplies a scope.
                                if (Filter.Block == 0)
                                    rnew["ScopeID"] = "1";
                                if (vals.Length > 1)
                                    rnew["Type"] = vals[1].Trim();
                                if (vals.Length > 2)
                                    rnew["Expression"] = vals[2].Trim();
                                if (vals.Length > 3)
                                    rnew["Comment"] = vals[3].Trim();
                                if (vals.Length > 4)
                                    rnew["ScopeID"] = GetSymbolScope(vals[4].Trim());
                                if (vals.Length > 5)
                                    rnew["Tags"] = vals[5].Trim();
                                rnew["BlockID"] = -1;
                                importRows.Add(rnew);
                            }
                        }
                        m_Symbols.EnabledUpdateTagString(true);
                    }
                }
                else
                {
                    // If AddSymbolFromText does not take the text, it is written into the selected
                    // cells. Multi-line text is flattened first: CRs are removed and each newline
                    // becomes a literal backslash-n, so "a\r\nb" is written as a\nb.
                    if (!AddSymbolFromText(sClipboard))
                    {
                        if (lines.Length > 1)
                            sClipboard = sClipboard.Trim().Replace("\r", "").Replace("\n", "\\n");
                        UpdateSelectedCells(null, sClipboard.Trim());
                    }
                    GetGrid().Binder.ResumeBinding();
                    GetGrid().EndUpdate();
                    GetGrid().Refresh();
                    SetUpdateTree(true);
                    return;
                }


                // check if conflict or update

                dlg = new ImportForm();
                dlg.ShowInTaskbar = false;
                List<DataRow> updateRows = new List<DataRow>();

                // The action starts at Skip and carries over from row to row. Once the dialog
                // reports DoItForAll, later rows skip the checks below and reuse the last action
                // chosen.
                iImportAction = ImportAction.Skip;

                foreach (DataRow dr in importRows)
                {
                    if (dlg.DoItForAll == false)
                    {
                        if (dr["Name"].ToString().Length > 0) // Check if name conflicts
                        {
                            // A conflict is an existing FullName equal to the parent prefix plus
                            // the pasted name. Rows with an empty name are never checked and
                            // always update.
                            s2 = string.Format("FullName LIKE '{0}{1}'", EscapeFilterValue(sParentName), EscapeFilterValue(dr["Name"]));
                            DataRow[] drExisting = m_Symbols.SymbolTable.Select(s2);
                            if (drExisting.Length > 0)
                            {
                                // A deleted symbol with the same full name is reused without
                                // asking.
                                if ((int)drExisting[0]["Deleted"] == 1)
                                {
                                    iImportAction = ImportAction.UpdateExisting;
                                }
                                else
                                {
                                    dlg.SetSymbols(string.Format("{0} {1} {2}", drExisting[0]["FullName"], drExisting[0]["Type"], drExisting[0]["Expression"]),
                                                    string.Format("{0}{1} {2} {3}", sParentName, dr["Name"], dr["Type"], dr["Expression"]),
                                                    true, true, null);	// name conflict
                                    // Any answer other than Yes cancels the whole import,
                                    // discarding the rows already accepted.
                                    if (dlg.ShowDialog() == DialogResult.Yes)
                                    {
                                        iImportAction = dlg.DoAction;
                                    }
                                    else
                                    {
                                        updateRows.Clear();
                                        iImportAction = ImportAction.Skip;
                                        break;
                                    }
                                }
                            }
                            else
                            {
                                iImportAction = ImportAction.UpdateExisting;
                            }
                        }
                        else
                            iImportAction = ImportAction.UpdateExisting;
                    }
                    // Rows marked CreateNew or UpdateExisting are kept. A Skip row is left out.
                    if (iImportAction == ImportAction.CreateNew)
                    {
                        dr["BlockID"] = 1;
                        updateRows.Add(dr);
                    }
                    else if (iImportAction == ImportAction.UpdateExisting)
                    {
                        dr["BlockID"] = 0;
                        updateRows.Add(dr);
                    }
                }

                // Room is made for updateRows.Count entries at the current position by offsetting
                // SortIndex and SortID within the target group, with database messages ignored
                // while it happens. Each accepted row then takes consecutive positions: with
                // iSortIndex 5 and three rows they get 5, 6 and 7.
                if (updateRows.Count > 0)
                {
                    m_DB.IgnoreMessage = true;
                    m_Symbols.OffsetSortIndex(iSortIndex - 1, updateRows.Count, iParentID);
                    m_bDisableUpdate = false;
                    OffsetSortID(iSortId - 1, updateRows.Count, iParentID);
                    m_DB.IgnoreMessage = false;
                    foreach (DataRow dr in updateRows)
                    {
                        rg = dr;
                        rg["SortID"] = iSortId++;
                        rg["SortIndex"] = iSortIndex++;
                        i = 0;
                        // An update looks the symbol up again by full name, or by Type and
                        // Expression when the name is empty. The first match receives Type,
                        // Expression, ScopeID and Tags, is undeleted if needed, and its ID goes
                        // into i.
                        if ((int)rg["BlockID"] == 0)  // Update existing
                        {
                            rg["BlockID"] = -1;
                            s2 = string.Format("FullName LIKE '{0}{1}'", EscapeFilterValue(sParentName), EscapeFilterValue(rg["Name"]));
                            if (rg["Name"].ToString().Length == 0)
                                s2 = string.Format("Type LIKE '{0}' AND Expression LIKE '{1}'", EscapeFilterValue(rg["Type"]), EscapeFilterValue(rg["Expression"]));
                            DataRow[] drExisting = m_Symbols.SymbolTable.Select(s2);
                            if (drExisting.Length > 0)
                            {
                                DataRow dr_exist = drExisting[0];
                                m_DB.SetRowField(m_Symbols, m_Symbols.SymbolTable, ref dr_exist, rg["Type"].ToString(), "Type");
                                m_DB.SetRowField(m_Symbols, m_Symbols.SymbolTable, ref dr_exist, rg["Expression"].ToString(), "Expression");
                                m_DB.SetRowField(m_Symbols, m_Symbols.SymbolTable, ref dr_exist, rg["ScopeID"].ToString(), "ScopeID");
                                m_DB.SetRowField(m_Symbols, m_Symbols.SymbolTable, ref dr_exist, rg["Tags"].ToString(), "Tags");
                                if ((int)dr_exist["Deleted"] == 1)
                                {
                                    dr_exist["Deleted"] = (int)0;
                                    m_Symbols.ResetGroupDeleted((int)dr_exist["GroupID"]);
                                }
                                i = (int)drExisting[0]["ID"];
                            }
                        }

                        // A row is inserted when it was marked create-new or an update found no
                        // match. Create-new rows are renamed through GetNextSymbolName first, and
                        // the ID is read only after the row is added to the table.
                        if (i == 0) // New row
                        {
                            if ((int)rg["BlockID"] == 1) // rename it before adding
                            {
                                rg["Name"] = GetNextSymbolName(rg["Name"].ToString(), iParentID);
                            }
                            rg["BlockID"] = -1;
                            if (rg["Name"].ToString().Length > 0)
                                m_DB.SetRowField(m_Symbols, m_Symbols.SymbolTable, ref rg, string.Format("{0}{1}", sParentName, rg["Name"]), "FullName");
                            m_Symbols.SymbolTable.Rows.Add(dr);
                            i = (int)rg["ID"];
                        }
                        // Each inserted or updated ID is queued in m_lSelectSymbols, which the
                        // paste handler uses afterwards to reselect what was pasted.
                        if (i != 0)
                            m_lSelectSymbols.Add(i);
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception only shows its message. Changes already made stay in place, and the
                // grid is still resumed below.
                MessageBox.Show(ex.Message);
            }
            GetGrid().Binder.ResumeBinding();
            GetGrid().EndUpdate();
            GetGrid().Refresh();
            SetUpdateTree(true);
        }

        #endregion

        #region Editing selection

        /// <summary>
        /// Records the selection by symbol ID so it can survive the grid being rebuilt or
        /// reordered. A whole-table range becomes ID -1, row ranges store each row's ID with
        /// FirstCol -1, and other ranges store each row's ID with their column bounds. Grid rows
        /// without a data row are skipped.
        /// </summary>
        private void SaveSymbolSelection()
        {
            m_lIDSelection.Clear();
            DataRow dr;
            GridRangeInfoList lSel = gdbSyms.Selections.Ranges;
            foreach (GridRangeInfo range in (CollectionBase)lSel)
            {
                if (range.IsTable)
                {
                    SelSymbol tn = default(SelSymbol);
                    tn.ID = -1;
                    m_lIDSelection.Add(tn);
                }
                else if (range.IsRows)
                {
                    for (int row = range.Top; row <= range.Bottom; row++)
                    {
                        dr = gdbSyms.GetDataRow(row);
                        if (dr != null)
                        {
                            SelSymbol s = default(SelSymbol);
                            s.ID = (int)dr["ID"];
                            s.FirstCol = -1;
                            m_lIDSelection.Add(s);
                        }
                    }
                }
                else
                {
                    for (int row = range.Top; row <= range.Bottom; row++)
                    {
                        dr = gdbSyms.GetDataRow(row);
                        if (dr != null)
                        {
                            SelSymbol s = default(SelSymbol);
                            s.ID = (int)dr["ID"];
                            s.FirstCol = range.Left;
                            s.LastCol = range.Right;
                            m_lIDSelection.Add(s);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Records the selection as grid coordinates. -1 marks a whole row or column range, and
        /// Width and Height hold Right-Left and Bottom-Top, so Rectangle.Right and Bottom give the
        /// grid bounds back. For example, rows 4 to 6 become (-1, 4, 0, 2), whose Bottom is 6, and
        /// the whole table becomes (-1, -1, 0, 0).
        /// </summary>
        private void SaveSelection()
        {
            // A fresh list replaces any selection saved earlier and not yet restored.
            m_lSelection = new List<Rectangle>();
            GridRangeInfoList lSel = gdbSyms.Selections.Ranges;
            foreach (GridRangeInfo range in (CollectionBase)lSel)
            {
                if (range.IsTable)
                {
                    m_lSelection.Add(new Rectangle(-1, -1, 0, 0));
                }
                else if (range.IsRows)
                {
                    m_lSelection.Add(new Rectangle(-1, range.Top, 0, range.Bottom - range.Top));
                }
                else if (range.IsCols)
                {
                    m_lSelection.Add(new Rectangle(range.Left, -1, range.Right - range.Left, 0));
                }
                else
                {
                    m_lSelection.Add(new Rectangle(range.Left, range.Top, range.Right - range.Left, range.Bottom - range.Top));
                }
            }
        }

        /// <summary>
        /// Restores what SaveSelection stored, once only: the list is set to null afterwards, so a
        /// second call does nothing until the selection is saved again.
        /// </summary>
        private void RestoreSelection()
        {
            if (m_lSelection != null)
            {
                gdbSyms.Selections.Clear();
                foreach (Rectangle selection in m_lSelection)
                {
                    if (selection.Top == -1 && selection.Left == -1)
                        gdbSyms.Selections.Add(GridRangeInfo.Table());
                    else
                        if (selection.Left == -1)
                            if (selection.Bottom > gdbSyms.Model.RowCount)
                                gdbSyms.Selections.Add(GridRangeInfo.Rows(gdbSyms.Model.RowCount - 1, gdbSyms.Model.RowCount - 1));
                            else
                                gdbSyms.Selections.Add(GridRangeInfo.Rows(selection.Top, selection.Bottom));
                        else if (selection.Top == -1)
                            gdbSyms.Selections.Add(GridRangeInfo.Cols(selection.Left, selection.Right));
                        else
                        {
                            gdbSyms.Selections.Add(GridRangeInfo.Cells(selection.Top, selection.Left, selection.Bottom, selection.Right));
                            // When the whole saved selection is a single cell, the current cell
                            // moves there too.
                            if (m_lSelection.Count == 1 && selection.Left == selection.Right && selection.Top == selection.Bottom)
                            {
                                gdbSyms.CurrentCell.MoveTo(selection.Top, selection.Left);
                            }
                        }
                }
                m_lSelection = null;
            }
        }

        /// <summary>
        /// Maps saved symbol IDs back to row indices through GetIndexFromID and skips IDs whose
        /// index is not above 0. The current cell goes to column 2 of the first whole-row entry
        /// only. The grid selection is cleared even when nothing was saved, and the saved list is
        /// emptied afterwards.
        /// </summary>
        private void RestoreSymbolSelection()
        {
            bool bOneCellSelected = true;
            gdbSyms.Selections.Clear();
            if (m_lIDSelection != null)
            {
                int rowIndex;
                foreach (SelSymbol sel in m_lIDSelection)
                {
                    if (sel.ID == -1)
                        gdbSyms.Selections.Add(GridRangeInfo.Table());
                    else
                    {
                        rowIndex = GetIndexFromID(sel.ID);
                        if (rowIndex > 0)
                        {
                            m_Trace.WriteLine(string.Format("SRM: RestoreSymbolSelection"));
                            if (sel.FirstCol == -1)
                            {
                                if (bOneCellSelected)
                                {
                                    gdbSyms.CurrentCell.MoveTo(rowIndex, 2);
                                    bOneCellSelected = false;
                                }
                                gdbSyms.Selections.Add(GridRangeInfo.Row(rowIndex));
                            }
                            else
                            {
                                gdbSyms.Selections.Add(GridRangeInfo.Cells(rowIndex, sel.FirstCol, rowIndex, sel.LastCol));
                            }
                        }
                    }
                }
                m_lIDSelection.Clear();
            }
        }

        #endregion

        #region Model Events

        /// <summary>
        /// Pastes into the grid. The anchor is the symbol at the current row, stored for group rows
        /// as GrID plus GROUP_OFFSET to keep it apart from symbol IDs. Any exception while reading
        /// the anchor leaves it at 0.
        /// </summary>
        private void OnModelClipboardPaste(object sender, GridCutPasteEventArgs e)
        {
            GridCurrentCell cell = gdbSyms.CurrentCell;

            if (cell == null)
                return;
            SaveSelection();
            m_lSelectSymbols.Clear();

            int iAnchor = 0;
            try
            {
                // The row is expanded before its data row is read.
                gdbSyms.ExpandAtRowIndex(cell.RowIndex);
                DataRow dr = gdbSyms.GetDataRow(cell.RowIndex);
                if (dr != null)
                {
                    if ((int)dr["Group"] == 1)
                        iAnchor = (int)dr["GrID"] + Symbols.GROUP_OFFSET;
                    else
                        iAnchor = (int)dr["ID"];
                }
            }
            catch
            {
            }

            // If a source marker names anything other than "SymbolGrid", the handler returns
            // without pasting and leaves the event unhandled.
            if (Clipboard.ContainsData("CF_PG5_SOURCE"))
            {
                string sFormat = Clipboard.GetData("CF_PG5_SOURCE").ToString();
                if (sFormat != "SymbolGrid")
                    return;
            }
            // Syntax checking and an undo step are set before the paste, and clearing of marked
            // items is held off until the paste is done.
            m_Symbols.SyntaxCheck = true;
            m_Symbols.SetUndoStep(UndoStep.Complete);
            m_Symbols.EnClearMarked = false;

            // The formats are tried in this fixed order and only the first one present is pasted.
            // This one is tested by reading its data; the others by ContainsData.
            if (Clipboard.GetData("CF_PG5_SEGRID") != null)
            {   // Paste propreitary symbol grid format
                PasteGridFormat();
            }
            else if (Clipboard.ContainsData("CF_PG5_INTERNAL"))
            {
                PasteInternal();
            }
            else if (Clipboard.ContainsData("CF_PG5_GRINTERNAL"))
            {
                PasteGroupFormat();
            }
            else if (Clipboard.ContainsData("CF_PG5_SAIASE3"))
            {
                PasteLanverexFormat();
            }
            else if (Clipboard.ContainsText())
            {
                PasteText();
            }

            
            m_Symbols.SyntaxCheck = false;
            m_Symbols.EnClearMarked = true;
            // Items marked during the paste are deleted only now, after clearing has been
            // re-enabled.
            m_Symbols.DeleteMarkedItems();


            // The paste is reported as handled and done by this handler.
            e.Handled = true;
            e.Result = true;

            m_bOnlyActivateFirst = true;
            // The anchor is placed first only when something was pasted. RestoreEditingPosition
            // then runs through BeginInvoke, after this handler has returned.
            if (iAnchor > 0 && m_lSelectSymbols.Count > 0)
                m_lSelectSymbols.Insert(0, iAnchor);
            BeginInvoke(new VoidFunction(RestoreEditingPosition));
        }

        #endregion

        #region Edit functions

        /// <summary>
        /// Turns scope text into a number. Digits parse directly. Public or Global give 1, External
        /// or Extn 2, and File or Local 3, ignoring case. Any other word leaves the 0 from the
        /// failed parse, and any value of 5 or more becomes 1. So "Local" gives 3, "7" gives 1,
        /// "abc" gives 0 and "-2" stays -2.
        /// </summary>
        public int GetSymbolScope(string sScope)
        {
            int i = 1;

            if (!int.TryParse(sScope, out i))
            {
                if (string.Compare(sScope, "Public", StringComparison.OrdinalIgnoreCase) == 0 || string.Compare(sScope, "Global", StringComparison.OrdinalIgnoreCase)==0)
                    i = 1;
                else if (string.Compare(sScope, "File", StringComparison.OrdinalIgnoreCase) == 0 || string.Compare(sScope, "Local",StringComparison.OrdinalIgnoreCase) == 0)
                    i = 3;
                else if (string.Compare(sScope, "External", StringComparison.OrdinalIgnoreCase) == 0 || string.Compare(sScope, "Extn", StringComparison.OrdinalIgnoreCase) == 0)
                    i = 2;
            }
            if (i >= 5) i = 1;
            return i;
        }

        /// <summary>
        /// Decides whether the selected rows can move up (true) or down (false). This needs
        /// writable symbols, a writable grid and sorting by SortIndex. The current row must also be
        /// a symbol that is neither a group nor read-only.
        /// </summary>
        public bool CanMoveSelectedSymbol(bool p_bUp)
        {
            if (m_Symbols == null || m_Symbols.ReadOnly)
            {
                return (false);
            }
            if (gdbSyms.Model.ReadOnly)
                return false;
            if (gdbSyms.SortColumnName != "SortIndex")
                return false;
            // Selected row indices are collected without duplicates in ascending order, so Keys[0]
            // is the topmost row and the last key the bottom one.
            SortedList<int, int> lrows = new SortedList<int, int>();
            int i;
            DataRow r, rf, rl;

            GridRangeInfoList lSel = gdbSyms.Selections.GetSelectedRows(false, true);

            foreach (GridRangeInfo ri in (CollectionBase)lSel)
            {
                for (i = ri.Top; i <= ri.Bottom; i++)
                    if (!lrows.ContainsKey(i))
                        lrows.Add(i, i);
            }

            if (lrows.Count == 0) return false;

            r = gdbSyms.GetDataRow(gdbSyms.CurrentCell.RowIndex);
            // rf and rl are the rows just above and just below the selection, the positions a move
            // would swap into.
            rf = gdbSyms.GetDataRow(lrows.Keys[0] - 1);
            rl = gdbSyms.GetDataRow(lrows.Keys[lrows.Count - 1] + 1);

            bool bNoGap = true;

            for (i = 1; i < lrows.Count; i++)
            {
                if (lrows.Keys[i] - lrows.Keys[i - 1] > 1)
                {
                    bNoGap = false;
                    break;
                }
            }

            // A contiguous selection moves up only past an existing symbol that is not a group,
            // root or New row, and down only past one that is not a group or New. A selection with
            // gaps can always move, since the rows can be packed together.
            bool bMove = p_bUp ?
                rf != null && rf["Type"].ToString() != "GROUP" && rf["Type"].ToString() != "ROOT" && (int)rf["New"] != 1 :
                rl != null && (int)rl["New"] != 1 && rl["Type"].ToString() != "GROUP";

            if (r != null && r["Type"].ToString() != "GROUP" && !m_Symbols.SymbolIsReadOnly((int)r["ID"],false,false))
            {
                if (bNoGap)
                    return bMove;
                else
                    return true;
            }

            return false;
        }

        #endregion

        #region Grid Events

        /// <summary>
        /// Nothing happens while m_bDisableSelectionChangeHandling is set. Otherwise the toolbar is
        /// refreshed, the Excel-like frame is enabled when CanStretchRange allows it, and the grid
        /// is repainted.
        /// </summary>
        private void OnModelSelectionChanged(object sender, GridSelectionChangedEventArgs e)
        {
            if (m_bDisableSelectionChangeHandling)
                return;

            UpdateToolbarButtons();

            gdbSyms.Model.Options.ExcelLikeSelectionFrame = CanStretchRange();

            gdbSyms.Invalidate();
        }

        /// <summary>
        /// Any whole-row range blocks stretching. So does a cell range over a row without a data
        /// row, a ROOT or GROUP row, or a New row. A null Type passes the type check, and column or
        /// table ranges never block.
        /// </summary>
        private bool CanStretchRange()
        {
            GridRangeInfoList lSel = gdbSyms.Selections.Ranges;
            foreach (GridRangeInfo range in (CollectionBase)lSel)
            {
                if (range.IsRows)
                    return false;

                if (range.IsCells)
                {
                    for (int row = range.Top; row <= range.Bottom; row++)
                    {
                        DataRow r = gdbSyms.GetDataRow(row);
                        if (r == null)
                            return false;
                        if (r["Type"] != DBNull.Value)
                            if ((string)r["Type"] == "ROOT" || (string)r["Type"] == "GROUP")
                                return false;

                        if ((int)r["New"] == 1)
                            return false;

                    }
                }
            }
            return true;
        }

        private void UpdateToolbarButtons()
        {
            DataRow r = gdbSyms.GetDataRow(gdbSyms.CurrentCell.RowIndex);

            // The move buttons follow CanMoveSelectedSymbol for each direction.
            tbCmdMoveDown.Enabled = CanMoveSelectedSymbol(false);
            tbCmdMoveUp.Enabled = CanMoveSelectedSymbol(true);
        }

        /// <summary>
        /// On a drag-move, clearing the source cells is cancelled unless m_bClearCells is set.
        /// </summary>
        private void Model_QueryDragDropMoveClearCells(System.Object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (!m_bClearCells)
            {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// An OLE drag is allowed only for whole-row selections that together cover at least two
        /// rows and none start at row 1, and only when the mouse is over column 0 or further left.
        /// Any other range kind cancels the drag. Each check can only set Cancel, never reset it,
        /// so a rejection sticks; selecting rows 3 to 4 and dragging from their header is allowed.
        /// </summary>
        private void gdbSyms_QueryCanOleDragRange(System.Object sender, GridQueryCanOleDragRangeEventArgs e)
        {
            int iRows = 0;
            GridRangeInfoList lSel = gdbSyms.Selections.Ranges;
            foreach (GridRangeInfo range in (CollectionBase)lSel)
            {
                if (range.IsRows)
                {
                    iRows += (range.Bottom - range.Top) + 1;
                    if (range.Top != 1)
                        continue;
                    e.Cancel = true;
                    break;
                }
                e.Cancel = true;
                break;
            }

            if (lSel.Count == 0 || iRows == 1)
                e.Cancel = true;

            int iRow, iCol;
            Point pt = gdbSyms.PointToClient(Control.MousePosition);

            gdbSyms.PointToRowCol(pt, out iRow, out iCol);
            if (iCol > 0)
                e.Cancel = true;
        }
        #endregion

	}
}
