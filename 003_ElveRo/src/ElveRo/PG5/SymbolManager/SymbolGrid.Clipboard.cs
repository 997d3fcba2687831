/*
 * Commits edits made in the symbol grid and moves symbol and group data through the Windows
 * clipboard. After a cell edit, CellValueChanged either creates the new symbol or writes the grid
 * row back to the group or symbol table. RestoreEditingPosition later reselects the rows whose IDs
 * sit in m_lSelectSymbols, a list that PasteInternal fills with the IDs it creates. Copy publishes
 * the selection under several named clipboard formats at once: a row-oriented internal format, a
 * group format, a field-tagged cell format, plain text and a null-terminated byte stream, plus the
 * owning file. Each paste routine reads one of these formats back: PasteGridFormat the
 * field-tagged cells, PasteGroupFormat the group lines and PasteInternal the symbol lines, the
 * last two comparing the source file with this one to choose between moving marked items and
 * copying.
 */
using System;
using System.Data;
using System.Collections;
using System.ComponentModel;
using System.Windows;
using System.Windows.Forms;
using System.Text;
using System.IO;
using System.Collections.Generic;

using Syncfusion.Windows.Forms.Grid;
using Syncfusion.Windows.Forms.Grid.Grouping;

using ElveRo.PG5.SymbolDB;

namespace ElveRo.PG5.SymbolManager {
    #region Symbol Grid für die Editor- Symboltabelle
    public partial class SymbolGrid : UserControl {
        #region Grid Rules
        /// <summary>
        /// Writes one edited grid row back to the model. A row flagged New = 1 becomes a new
        /// symbol; any other row is matched by ID to its group or symbol record and updated. A null
        /// row does nothing. SyntaxCheck stays on only while the table is being written.
        /// </summary>
        private void CellValueChanged(DataRow dr) {
            if (dr != null) {
                // Clears the pending type text and the edit-row marker before any table update, so
                // that later handlers see no edit in progress.
                m_sNewType.Length = 0;
                m_iEditRow = -1;
                m_Symbols.SyntaxCheck = true;
                int iNew = (int)dr["New"];

                if (iNew == 1) {                                        // New line -> close
                    m_bNewLine = true;
                    // The undo step is registered before NewSymbol so that the insertion is
                    // recorded as one InsertSymbol step. Tree refresh is switched off around the
                    // insert and rebuilt once afterwards with UpdateGrid.
                    m_Symbols.SetUndoStep(UndoStep.InsertSymbol);
                    int iGroup = (int)dr["GroupID"];
                    DataTable dt = dr.Table;
                    SetUpdateTree(false);
                    NewSymbol(dr);
                    SetUpdateTree(true);
                    UpdateGrid();
                }
                else {                                                  // Change Line -> Update Name and expression
                    // Existing rows are recorded as a single EditSymbol undo step, whether they
                    // turn out to be groups or symbols.
                    m_Symbols.SetUndoStep(UndoStep.EditSymbol);
                    int iGroup = (int)dr["GroupID"];
                    SetUpdateTree(false);
                    // Group rows carry a GrID below the column's auto-increment seed, which
                    // separates them from symbol rows. Everything else is looked up as a symbol by
                    // its ID.
                    if ((int)dr["GrID"] < dr.Table.Columns["GrID"].AutoIncrementSeed) {
                        DataRow drSym;    // Table Row

                        drSym = m_Symbols.GroupTable.FindByID((int)dr["GrID"]);
                        if (drSym != null) {
                            UpdateGroup(dr, drSym);
                            // Only the one grid row showing this group is refreshed, and only if
                            // it is visible; GetRowIndex returns -1 when it is not.
                            int iIndex = gdbSyms.GetRowIndex(true, (int)dr["GrID"]);
                            if (iIndex > -1) {
                                GridRangeInfo it = GridRangeInfo.Row(iIndex);
                                gdbSyms.RefreshRange(it);
                            }
                            // A group edit always counts as a completed line, so the next cell is
                            // activated below.
                            m_bNewLine = true;
                        }
                    }
                    else {
                        DataRow drSym;    // Table Row
                        drSym = m_Symbols.SymbolTable.FindByID((int)dr["ID"]);
                        if (drSym != null) {
                            // Close-symbol notifications are turned off while the stored row is
                            // rewritten and turned back on before the branch ends.
                            m_DB.EnableCloseSymbolChanged = false;
                            // bNameChanged is true when exactly one of the two names starts with
                            // ";". If the new name is the commented one, it stays true only when
                            // the rest of the name matches the old name, ignoring case. Example:
                            // old "Motor", new ";motor" gives true; old "Motor", new ";Pump" gives
                            // false; old ";Motor", new "Pump" gives true.
                            bool bNameChanged = dr["Name"].ToString().StartsWith(";") ^ drSym["Name"].ToString().StartsWith(";");
                            if (bNameChanged && ((string)dr["Name"]).StartsWith(";")) {
                                bNameChanged = string.Compare(((string)dr["Name"]).Remove(0, 1), (string)drSym["Name"], StringComparison.OrdinalIgnoreCase) == 0;
                            }
                            // Content parsing runs only when the expression text actually changed,
                            // compared without case. GetContentDef may shorten sExpr, and the
                            // shortened form is written back into the grid row before the table
                            // update.
                            if (string.Compare(dr["Expression"].ToString(), drSym["Expression"].ToString(), StringComparison.OrdinalIgnoreCase) != 0) {
                                string sType = dr["Type"].ToString();
                                string sExpr = dr["Expression"].ToString();
                                if (TypeHasContent(sType)) {
                                    string sContent = GetContentDef(ref sExpr);
                                    dr["Expression"] = sExpr;
                                    if (sContent != null) {
                                        // Content split off the expression is stored as an init
                                        // value on the table row, not in the expression.
                                        AddTextDBInitValue(sType, sContent, drSym);
                                    }
                                }
                            }
                            // Copies the edited grid values into the stored symbol row.
                            // UpdateCommentSymbol follows only when the row switched between
                            // commented and uncommented form.
                            UpdateSymbolFromTable(dr, drSym, false);
                            if (bNameChanged) {
                                m_Symbols.UpdateCommentSymbol(drSym);
                            }
                            m_DB.EnableCloseSymbolChanged = true;
                        }
                    }
                    SetUpdateTree(true);

                    // Key value 13 is the Enter key. BeginInvoke queues ActivateNextCell on the
                    // message loop, so the cell moves only after the current grid event has
                    // finished.
                    if (m_bNewLine || gdbSyms.KeyValue == 13) {
                        BeginInvoke(new VoidFunction(ActivateNextCell), (object[])null);
                    }
                }
                // Syntax checking is switched off again once the table write is done, and the grid
                // is repainted to show the new values.
                m_Symbols.SyntaxCheck = false;
                gdbSyms.Invalidate();

            }
        }
        /// <summary>
        /// Remembers the first visible row, so RestoreEditingPosition can scroll back to it after
        /// the grid has been rebuilt.
        /// </summary>
        private void SaveEditingPosition() {
            m_iFirstRow = gdbSyms.TopRowIndex;
        }
        /// <summary>
        /// Re-enables selection updates and immediately applies the saved scroll position and
        /// pending selection.
        /// </summary>
        private void EnableSelectionUpdate() {
            SelectionUpdate = true;
            RestoreEditingPosition();
        }
        /// <summary>
        /// Does nothing while SelectionUpdate is false. Otherwise it restores the saved top row,
        /// then either selects the symbols queued in m_lSelectSymbols or falls back to
        /// RestoreSelection. Painting is frozen for the whole operation.
        /// </summary>
        private void RestoreEditingPosition() {
            if (SelectionUpdate) {
                GetGrid().FreezePaint = true;
                // m_iFirstRow is reset to -1 only after it has been applied; if the grid is
                // already at that row, the saved value stays as it is.
                if (m_iFirstRow > -1 && gdbSyms.TopRowIndex != m_iFirstRow) {
                    gdbSyms.TopRowIndex = m_iFirstRow;
                    m_iFirstRow = -1;
                }
                if (m_lSelectSymbols.Count > 0) {
                    gdbSyms.Model.Selections.Clear();
                    // Selection-change handling is suppressed while selections are rebuilt, so
                    // building the selection does not trigger the normal reaction to each change.
                    m_bDisableSelectionChangeHandling = true;
                    gdbSyms.BeginUpdate();
                    gdbSyms.Model.Selections.Clear();
                    int iRow;
                    bool bFirst = true;
                    SortedList<int, int> lSort = new SortedList<int, int>();
                    foreach (int iSym in m_lSelectSymbols) {
                        // IDs at or above GROUP_OFFSET stand for groups; subtracting the offset
                        // gives the group ID passed to GetRowIndex.
                        if (iSym >= Symbols.GROUP_OFFSET) {
                            iRow = gdbSyms.GetRowIndex(true, iSym - Symbols.GROUP_OFFSET);
                        }
                        else {
                            iRow = gdbSyms.GetRowIndex(false, iSym);
                        }

                        // When m_bOnlyActivateFirst is set, the first symbol in the list gets the
                        // current cell but is left out of the selection. The flag is cleared after
                        // the first pass, so every later symbol is selected.
                        if (!m_bOnlyActivateFirst) {
                            if (!lSort.ContainsKey(iRow)) {
                                lSort.Add(iRow, iRow);
                            }
                        }
                        m_bOnlyActivateFirst = false;
                        // The current cell goes to column 2 of the first queued row with an index
                        // above 0, scrolling it into view.
                        if (bFirst && iRow > 0) {
                            gdbSyms.CurrentCell.MoveTo(iRow, 2, GridSetCurrentCellOptions.ScrollInView);
                            bFirst = false;
                        }
                    }

                    // The sorted row indices are merged into contiguous row ranges. Example: keys
                    // 3, 4, 5, 8 add Rows(3,5) when 8 breaks the run, then Rows(8,8) on the last
                    // key. A single key k adds Rows(k,k).
                    if (lSort.Count > 0) {
                        int iStart, iLast, i;
                        iStart = lSort.Keys[0];
                        iLast = iStart;
                        for (i = 0; i < lSort.Count; i++) {
                            if (lSort.Keys[i] > iLast + 1) {
                                gdbSyms.Selections.Add(GridRangeInfo.Rows(iStart, iLast));
                                iStart = lSort.Keys[i];
                            }
                            if (i == lSort.Count - 1) {
                                gdbSyms.Selections.Add(GridRangeInfo.Rows(iStart, lSort.Keys[i]));
                            }
                            iLast = lSort.Keys[i];
                        }
                    }
                    m_bDisableSelectionChangeHandling = false;
                    UpdateToolbarButtons();
                    // The Excel-like selection frame is shown only when CanStretchRange allows it
                    // for the new selection.
                    gdbSyms.Model.Options.ExcelLikeSelectionFrame = CanStretchRange();
                    gdbSyms.EndUpdate();
                    // The queue and the cached selection are emptied, so the next call without new
                    // IDs uses RestoreSelection instead.
                    m_lSelectSymbols.Clear();
                    m_lSelection = null;
                }
                else {
                    RestoreSelection();
                }
                GetGrid().FreezePaint = false;
                gdbSyms.Invalidate();
            }
        }
        #endregion
        #region Clipboard
        /// <summary>
        /// Encodes the text with the system default ANSI code page and appends one zero byte,
        /// giving a null-terminated byte stream. Returns null if the encoding or the stream write
        /// throws.
        /// </summary>
        private MemoryStream WriteStringToMemory(string sData) {
            MemoryStream st;
            try {
                byte[] buffer = System.Text.Encoding.Default.GetBytes(sData);
                st = new MemoryStream(buffer.Length + 1);
                st.Write(buffer, 0, buffer.Length);
                st.WriteByte((byte)0x00);
                return st;
            }
            catch {
                return null;
            }
        }
        /// <summary>
        /// Replaces the grid's own copy whenever the active range is not empty. Row selections are
        /// serialised by GetClipboardData; any other range is walked cell by cell into plain text
        /// and into Field:value text. All results are placed on the clipboard in one data object.
        /// </summary>
        private void OnModelClipboardCopy(object sender, GridCutPasteEventArgs e) {
            if (!gdbSyms.Selections.Ranges.ActiveRange.IsEmpty) {
                StringBuilder sbSelect = new StringBuilder();
                StringBuilder sbUnicode = new StringBuilder();
                string sText = "";
                string sText2 = "";
                string sData = "";
                string sData2 = "";
                string sData3 = "";
                string sData4 = "";
                bool bGood = false;

                GridRangeInfoList gril = gdbSyms.Selections.Ranges;
                foreach (GridRangeInfo gri in gril) {
                    // Whole-table ranges are skipped entirely. A table-only selection therefore
                    // leaves bGood false and puts nothing on the clipboard.
                    if (!gri.IsTable) {
                        if (gri.IsRows) {
                            // For row ranges the internal, group, byte-stream and text payloads
                            // all come from GetClipboardData, whose return value decides whether
                            // anything is published.
                            bGood = GetClipboardData(out sData, out sText, out sData2, out sData3, out sText2);
                        }
                        else {
                            int iLastRow = 0, iRow, iCol;
                            bool bFirst = true;
                            // The first cell of the range is handled apart from the loop below. It
                            // emits no separator, and iLastRow is set to its row even when the
                            // cell itself is skipped.
                            if (gri.GetFirstCell(out iRow, out iCol)) {
                                DataRow dr = gdbSyms.GetDataRow(iRow);
                                int iField = gdbSyms.Binder.ColIndexToField(iCol);
                                if (!gdbSyms.Model.Cols.Hidden[iCol]) {
                                    // Hidden columns, the new-entry row and GROUP or ROOT rows are
                                    // never copied. Only real symbol cells reach the clipboard.
                                    if (dr != null && (int)dr["New"] != 1 && dr["Type"].ToString() != "GROUP" && dr["Type"].ToString() != "ROOT") {
                                        string sField = gdbSyms.GridBoundColumns[iField].MappingName;
                                        string sCell = gdbSyms[iRow, iCol].Text;
                                        // Name cells are copied as the full dotted name, and
                                        // ScopeID is turned into text: "1" becomes Public, "2"
                                        // becomes External and anything else becomes Local.
                                        if (sField == "Name") {
                                            sCell = dr["FullName"].ToString();
                                        }
                                        else if (sField == "ScopeID") {
                                            sCell = sCell == "1" ? "Public" : sCell == "2" ? "External" : "Local";
                                        }
                                        sbSelect.Append(sCell);
                                        sbUnicode.Append(sField);
                                        sbUnicode.Append(":");
                                        sbUnicode.Append(sCell);
                                        bFirst = false;
                                    }
                                }
                                iLastRow = iRow;
                            }
                            // Cells after the first are separated by a tab within a row and by a
                            // newline when the row changes. No separator is written before the
                            // first cell actually copied.
                            while (gri.GetNextCell(ref iRow, ref iCol)) {
                                DataRow dr = gdbSyms.GetDataRow(iRow);
                                int iField = gdbSyms.Binder.ColIndexToField(iCol);
                                // Cells whose column has no bound field, or a field index past the
                                // bound columns, are skipped.
                                if (iField > -1 && gdbSyms.GridBoundColumns.Count > iField
                                    && !gdbSyms.Model.Cols.Hidden[iCol]) {
                                    if (dr != null && (int)dr["New"] != 1 && dr["Type"].ToString() != "GROUP" && dr["Type"].ToString() != "ROOT") {
                                        string sField = gdbSyms.GridBoundColumns[iField].MappingName;
                                        // Example for two rows with Name and Expression selected:
                                        // plain text "G.A\tO 32\nG.B\tO 33", and the tagged text
                                        // "Name:G.A\tExpression:O 32\nName:G.B\tExpression:O 33".
                                        if (sField == "Name") {
                                            // Spaltensprung
                                            if (iLastRow != iRow) {
                                                if (!bFirst) {
                                                    sbSelect.Append("\n");
                                                    sbUnicode.Append("\n");
                                                }
                                                iLastRow = iRow;
                                            }
                                            else {
                                                if (!bFirst) {
                                                    sbSelect.Append("\t");
                                                    sbUnicode.Append("\t");
                                                }
                                            }
                                            sbSelect.Append(dr["FullName"].ToString());
                                            sbUnicode.Append("Name");
                                            sbUnicode.Append(":");
                                            sbUnicode.Append(dr["FullName"].ToString());
                                            bFirst = false;
                                        }
                                        else if (sField == "ScopeID") {
                                            if (iLastRow != iRow) {
                                                if (!bFirst) {
                                                    sbSelect.Append("\n");
                                                    sbUnicode.Append("\n");
                                                }
                                                iLastRow = iRow;
                                            }
                                            else {
                                                if (!bFirst) {
                                                    sbSelect.Append("\t");
                                                    sbUnicode.Append("\t");
                                                }
                                            }
                                            string sCell = gdbSyms[iRow, iCol].Text;
                                            sbSelect.Append(sCell == "1" ? "Public" : sCell == "2" ? "External" : "Local"); // Scope
                                            sbUnicode.Append(sField);
                                            sbUnicode.Append(":");
                                            sbUnicode.Append(sCell == "1" ? "Public" : sCell == "2" ? "External" : "Local");
                                            bFirst = false;
                                        }
                                        else {
                                            // Spaltensprung
                                            if (iLastRow != iRow) {
                                                if (!bFirst) {
                                                    sbSelect.Append("\n");
                                                    sbUnicode.Append("\n");
                                                }
                                                iLastRow = iRow;
                                            }
                                            else {
                                                if (!bFirst) {
                                                    sbSelect.Append("\t");
                                                    sbUnicode.Append("\t");
                                                }
                                            }
                                            sbSelect.Append(gdbSyms[iRow, iCol].Text);
                                            bFirst = false;
                                            sbUnicode.Append(sField);
                                            sbUnicode.Append(":");
                                            sbUnicode.Append(gdbSyms[iRow, iCol].Text);
                                        }
                                    }
                                }
                            }
                            bGood = true;
                        }
                    }
                }
                // Cell text, when any was built, overwrites sData from a row range. It also fills
                // the SetText payload and the Field:value format that PasteGridFormat reads back.
                if (sbSelect.ToString().Length > 0) {
                    sData = sbSelect.ToString();
                    sData3 = sbSelect.ToString();
                    sData4 = sbUnicode.ToString();
                }

                try {
                    // The clipboard is cleared even when nothing valid was gathered, so a failed
                    // copy leaves the clipboard empty.
                    Clipboard.Clear();
                    if (bGood) {
                        try {
                            DataObjectEx data = new DataObjectEx();
                            // Each format is added only when its payload is non-empty. The
                            // byte-stream format is skipped if WriteStringToMemory returned null.
                            if (sData2.Length > 0) {
                                MemoryStream ms = WriteStringToMemory(sData2);
                                if (ms != null) {
                                    data.SetData("CF_PG5_SAIASE3", ms);
                                }
                            }
                            if (sText.Length > 0) {
                                data.SetData("CF_PG5_INTERNAL", sText);
                            }
                            if (sData.Length > 0) {
                                data.SetData(DataFormats.Text, sData);
                            }
                            if (sText2.Length > 0) {
                                data.SetData("CF_PG5_GRINTERNAL", sText2);
                            }
                            if (sData4.Length > 0) {
                                data.SetData("CF_PG5_SEGRID", sData4);
                            }
                            // The source tag and the owning file are always attached.
                            // PasteGroupFormat compares CF_PG5_FILE with its own owner to detect a
                            // paste into the same file.
                            data.SetData("CF_PG5_SOURCE", "SymbolGrid");
                            data.SetData("CF_PG5_FILE", m_Symbols.FOwner);
                            if (sData3.Length > 0) {
                                data.SetText(sData3);
                            }
                            // When the data object reports that it was pasted, items marked in the
                            // model are deleted through data_ObjectPastedEvent.
                            data.ObjectPastedEvent += new ObjectPasted(data_ObjectPastedEvent);
                            Clipboard.SetDataObject(data);
                        }
                        catch (Exception ex) {
                            MessageBox.Show(ex.Message);
                        }
                    }
                }
                catch (Exception ex) {
                    MessageBox.Show(ex.Message);
                }
                // Marks the event handled, so the grid does not run its default copy after this
                // one.
                e.Handled = true;
            }
        }
        /// <summary>
        /// Runs when the clipboard object signals a paste and removes the items the model has
        /// marked.
        /// </summary>
        private void data_ObjectPastedEvent() {
            m_Symbols.DeleteMarkedItems();
        }


        /// <summary>
        /// Writes sValue into every editable cell of each non-row selected range through
        /// OnFieldUpdateEvent. Row ranges, the new-entry row, GROUP rows and read-only cells are
        /// skipped. Returns true if at least one cell was written.
        /// </summary>
        private bool UpdateSelectedCells(string sColumn, string sValue) {
            bool bRes = false;
            GridRangeInfoList selection = GetGrid().Selections.Ranges;
            DataRow dr;
            for (int iSel = 0; iSel < selection.Count; iSel++) {               //Alle selektierten Bereiche
                GridRangeInfo range = selection[iSel];
                if (!range.IsRows) {
                    int iRow, iCol;
                    // The first cell is fetched apart from the loop, and GetNextCell then
                    // continues from it through the rest of the range.
                    if (range.GetFirstCell(out iRow, out iCol)) {           //Alle Reihen im Bereich.
                        dr = gdbSyms.GetDataRow(iRow);
                        if (dr != null && (int)dr["New"] != 1 && dr["Type"].ToString() != "GROUP" 
                            && !gdbSyms.Model[iRow, iCol].ReadOnly) {        //Nicht die neue Reihe.
                            
                            OnFieldUpdateEvent(iRow, iCol, sValue, false);
                            bRes = true;
                        }
                    }
                    while (range.GetNextCell(ref iRow, ref iCol)) {           //Alle Reihen im Bereich.
                        dr = gdbSyms.GetDataRow(iRow);
                        if (dr != null && (int)dr["New"] != 1 && dr["Type"].ToString() != "GROUP" && !gdbSyms.Model[iRow, iCol].ReadOnly) {        //Nicht die neue Reihe.
                            OnFieldUpdateEvent(iRow, iCol, sValue, false);
                            bRes = true;
                        }
                    }
                }
            }

            return bRes;
        }

        /// <summary>
        /// Pastes Field:value text from CF_PG5_SEGRID at the current row. A single tagged value is
        /// spread over the selected cells; anything longer is written line by line, either into new
        /// symbol rows or over consecutive existing rows.
        /// </summary>
        private void PasteGridFormat() {
            GridCurrentCell gcr = gdbSyms.CurrentCell;
            int iRow = gcr.RowIndex;
            DataRow dr = gdbSyms.GetDataRow(iRow);
            // Tree refresh, grid painting and data binding are suspended before the try, and
            // resumed after the catch, so they are restored even when the paste throws.
            SetUpdateTree(false);
            GetGrid().BeginUpdate();
            GetGrid().Binder.SuspendBinding();
            try {
                // Any exception here, including an absent format, is shown in a message box and
                // the rest of the paste is skipped.
                string sData = System.Windows.Forms.Clipboard.GetDataObject().GetData("CF_PG5_SEGRID").ToString();
                string[] sLines = sData.Split('\n');
                
                int iGroupID, iGroupRow, iPos, iSort;
                if (GetGroupID(gcr.RowIndex, out iGroupID, out iGroupRow, out iPos, out iSort)) {
                    DataRow drNew = null;
                    int iLines = 0;
                    string sName = string.Empty;
                    // Counts non-empty lines but stops at the second, so iLines ends as 0, 1 or 2
                    // and sName holds the first non-empty line.
                    foreach (string s in sLines) {
                        if (s.Length > 0) {
                            if (sName.Length == 0) {
                                sName = s;
                            }
                            else {
                                iLines++;
                                break;
                            }
                            iLines++;
                        }
                    }
                    string[] part = sName.Split('\t');
                    // One line with no tab is treated as a single value for the selection.
                    // Example: "Expression:R 100" splits at the first colon into column
                    // "Expression" and value "R 100". Text with no colon, or with a colon at
                    // position 0, is ignored.
                    if (iLines == 1 && part.Length == 1) {
                        //Update Current Cell
                        int iPosDP = sName.IndexOf(':');
                        if (iPosDP > 0) {
                            string sColumn;

                            sColumn = sName.Substring(0, iPosDP);
                            sName = sName.Remove(0, iPosDP + 1);
                            UpdateSelectedCells(sColumn, sName);
                        }
                    }
                    else {
                        // Multi-value text is applied line by line. Names are prefixed with the
                        // target group's full name and a dot when the group is found.
                        foreach (string s in sLines) {
                            string sGrString = "";
                            if (s.Length > 0) {
                                if (iGroupID != -1) {
                                    DataRow drGroup = m_Symbols.GroupTable.FindByID(iGroupID);
                                    if (drGroup != null) {
                                        sGrString = string.Format("{0}.", drGroup["FullName"]);
                                    }
                                }
                                string[] sParts = s.Split('\t');
                                if (dr != null) {
                                    // Pasting onto the new-entry row or a group row creates a
                                    // fresh symbol for each line at the current sort position. dr
                                    // is not advanced in this branch, so every following line also
                                    // creates a new row.
                                    if ((int)dr["New"] == 1 || dr["Type"].ToString() == "GROUP") {
                                        //Neue Line
                                        drNew = ((DataTable)m_Symbols.SymbolTable).NewRow();
                                        drNew["SortID"] = iSort;
                                        drNew["SortIndex"] = iPos;
                                        foreach (string part1 in sParts) {
                                            int iPosDP = part1.IndexOf(':');
                                            if (iPosDP > 0) {
                                                sName = part1.Substring(0, iPosDP);
                                                string sValue = part1.Substring(iPosDP + 1);

                                                if (sName == "Name") {
                                                    // A name starting with ";" is stored as is, with the
                                                    // target GroupID set directly, instead of being
                                                    // resolved as a full name.
                                                    if (sValue.StartsWith(";")) {
                                                        drNew["GroupID"] = iGroupID;
                                                        drNew["Name"] = sValue;
                                                    }
                                                    else {
                                                        // Other names go through SetRowField as the
                                                        // group-prefixed full name, trimmed on both sides.
                                                        // Other fields keep leading spaces and lose only
                                                        // trailing whitespace.
                                                        m_DB.SetRowField(m_Symbols, (DataTable)m_Symbols.SymbolTable, ref drNew, string.Format("{0}{1}", sGrString, sValue.Trim()), "FullName");
                                                    }
                                                }
                                                else {
                                                    m_DB.SetRowField(m_Symbols, (DataTable)m_Symbols.SymbolTable, ref drNew, sValue.TrimEnd(null), sName);
                                                }
                                            }
                                        }
                                        // If the new row's GroupID no longer matches the target
                                        // group, it is placed after the last sort position in its
                                        // own group, or at 0/0 when that group has no rows.
                                        if (iGroupID != (int)drNew["GroupID"]) {
                                            int iSortID, iSortIndex;
                                            //Suche die LetzteReihe im Ziel
                                            if (GetLastSortIndex((int)drNew["GroupID"], out iSortID, out iSortIndex)) {
                                                drNew["SortID"] = iSortID;
                                                drNew["SortIndex"] = iSortIndex;
                                            }
                                            else {
                                                drNew["SortID"] = 0;
                                                drNew["SortIndex"] = 0;
                                            }
                                        }
                                        ((DataTable)m_Symbols.SymbolTable).Rows.Add(drNew);
                                    }
                                    else {
                                        // On an existing symbol row, the line's fields overwrite
                                        // that symbol, and the next line goes to the grid row
                                        // below, so lines fill consecutive rows downward.
                                        drNew = m_Symbols.SymbolTable.FindByID((int)dr["ID"]);
                                        if (drNew != null) {
                                            foreach (string part1 in sParts) {
                                                int iPosDP = part1.IndexOf(':');
                                                if (iPosDP > 0) {
                                                    sName = part1.Substring(0, iPosDP);
                                                    string sValue = part1.Substring(iPosDP + 1);

                                                    if (sName == "Name") {
                                                        m_DB.SetRowField(m_Symbols, (DataTable)m_Symbols.SymbolTable, ref drNew, string.Format("{0}{1}", sGrString, sValue.Trim()), "FullName");
                                                    }
                                                    else {
                                                        m_DB.SetRowField(m_Symbols, (DataTable)m_Symbols.SymbolTable, ref drNew, sValue.TrimEnd(null), sName);
                                                    }
                                                }
                                            }
                                        }
                                        // Advancing to the next grid row can reach a row
                                        // GetDataRow returns as null; the dr check above then
                                        // skips every remaining line.
                                        iRow++;
                                        dr = gdbSyms.GetDataRow(iRow);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex) {
                MessageBox.Show(ex.Message);
            }
            GetGrid().Binder.ResumeBinding();
            GetGrid().EndUpdate();
            GetGrid().Refresh();
            SetUpdateTree(true);
        }
        /// <summary>
        /// Finds the next free position in a group by scanning every table except "Table0" for rows
        /// with that GroupID. Each of the two outputs is one more than the largest value found.
        /// Example: SortIDs 2 and 5 with SortIndex 0 and 1 give 6 and 2.
        /// </summary>
        private bool GetLastSortIndex(int p_iGroupID, out int p_iSortID, out int p_iSortIndex) {
            p_iSortID = 0;
            p_iSortIndex = 0;
            string strSelect = string.Format("GroupID = {0}", p_iGroupID.ToString());
            foreach (DataTable dt in m_Tables) {
                // Only the first table that has matching rows is used; the method returns true
                // there. It returns false with both outputs at 0 when no table matches.
                if (dt.TableName != "Table0") {
                    DataRow[] rows = dt.Select(strSelect);
                    if (rows.Length > 0) {
                        foreach (DataRow dr in rows) {
                            if (p_iSortID < (int)dr["SortID"] + 1) p_iSortID = (int)dr["SortID"] + 1;
                            if (p_iSortIndex < (int)dr["SortIndex"] + 1) p_iSortIndex = (int)dr["SortIndex"] + 1;
                        }
                        return true;
                    }
                }
            }
            return false;
        }


        /// <summary>
        /// Pastes group lines from CF_PG5_GRINTERNAL into the group that owns the current row.
        /// Groups marked in the same file are moved; all others are recreated through AddGroupTo.
        /// </summary>
        private void PasteGroupFormat() {
            int iGroupID, iFirstRow;
            int iPos, iSort;
            GridCurrentCell gcr = gdbSyms.CurrentCell;
            if (GetGroupID(gcr.RowIndex, out iGroupID, out iFirstRow, out iPos, out iSort)) {
                string sData = System.Windows.Forms.Clipboard.GetData("CF_PG5_GRINTERNAL").ToString();
                string[] sLines = sData.Split('\n');
                GetGrid().FreezePaint = true;
                SetUpdateTree(false);

                int iOldID = iGroupID;
                ArrayList aHistory = new ArrayList();
                aHistory.Add(iGroupID);
                bool bThisFile = false;
                // The paste counts as same-file only when the clipboard carries CF_PG5_FILE and it
                // equals this owner, ignoring case.
                if (System.Windows.Forms.Clipboard.ContainsData("CF_PG5_FILE")) {
                    bThisFile = string.Compare(System.Windows.Forms.Clipboard.GetData("CF_PG5_FILE").ToString(), m_Symbols.FOwner, StringComparison.OrdinalIgnoreCase) == 0;
                }
                foreach (string sLine in sLines) {
                    string[] s = sLine.Split('\t');
                    int i;

                    // Only lines with exactly five tab-separated fields and a numeric group ID in
                    // the second field are used; any other line is ignored.
                    if (s.Length == 5 && int.TryParse(s[1], out i)) {
                        // A marked group from this file is moved, not copied. When the third field
                        // is "1" and the group is not already under the target, it is re-parented
                        // there, and its mark is then cleared.
                        if (bThisFile && m_Symbols.IsGroupMarked(i)) {
                            DataRow drGrp = m_Symbols.GroupTable.FindByID(i);
                            if (drGrp != null) {
                                if (s[2] == "1" && (int)drGrp["GroupID"] != iGroupID) {
                                    drGrp["GroupID"] = iGroupID;
                                }
                                m_Symbols.SetGroupMarked(i, false);
                            }
                        }
                        else {
                            // Groups from another file, or unmarked ones, are copied under the
                            // target group by name, taken from the first field.
                            m_Symbols.AddGroupTo(s[0], iGroupID, true);
                        }
                    }
                }
                // After the group name list is cleared and the tree rebuilt, saving, collapsing
                // and restoring the expanded state redraws the tree with the groups that were open
                // before.
                m_Symbols.ClearGroupNameList();
                SetUpdateTree(true);
                RefreshGroup(iOldID);

                SaveExpandedState(null);
                gdbSyms.CollapseAll();
                RestoreExpandedState(null);

                GetGrid().FreezePaint = false;
                GetGrid().Invalidate();
            }
        }
        /// <summary>
        /// Pastes symbol lines from CF_PG5_INTERNAL at the current row. It decides an action for
        /// each line, asking the user about name clashes, then makes room in the sort order and
        /// creates or overwrites the symbols. The new IDs are queued for selection.
        /// </summary>
        private void PasteInternal() {
            int iGroupID, iFirstRow;
            int iPos, iSortID;
            GridCurrentCell gcr = gdbSyms.CurrentCell;
            if (GetGroupID(gcr.RowIndex, out iGroupID, out iFirstRow, out iPos, out iSortID)) {
                string sData = System.Windows.Forms.Clipboard.GetData("CF_PG5_INTERNAL").ToString();
                string sGrData = string.Empty;

                // get identifier
                if (System.Windows.Forms.Clipboard.ContainsData("CF_PG5_GRINTERNAL")) {
                    sGrData = System.Windows.Forms.Clipboard.GetData("CF_PG5_GRINTERNAL").ToString();
                }
                // get the data and and put them in groups
                string[] sLines = sData.Split('\n');
                // The first clipboard line holds the source file path. The paste counts as
                // same-file only when further lines follow and that path equals the owner,
                // ignoring case.
                bool bThisFile = sLines.Length > 1 && string.Compare(sLines[0], m_Symbols.FOwner, StringComparison.OrdinalIgnoreCase) == 0;
                bool bSameProject = false;
                // Lines from a .pcd or .pcx source are flagged as coming from the same project
                // when that path equals m_sProject, ignoring case.
                bool bIsImportable = string.Compare(Path.GetExtension(sLines[0]), ".pcd", StringComparison.OrdinalIgnoreCase) == 0 || string.Compare(Path.GetExtension(sLines[0]), ".pcx", StringComparison.OrdinalIgnoreCase) == 0;
                if (bIsImportable && string.Compare(m_Symbols.m_sProject, sLines[0], StringComparison.OrdinalIgnoreCase) == 0) {
                    bSameProject = true;
                }
                string sGrString = "";
                // Symbols from another file get no target group (-1) and no name prefix; same-file
                // symbols are prefixed with the target group's full name and a dot.
                if (!bThisFile) {
                    iGroupID = -1;
                }
                else {
                    DataRow drGroup = m_Symbols.GroupTable.FindByID(iGroupID);
                    if (drGroup != null) {
                        sGrString = string.Format("{0}.", drGroup["FullName"]);
                    }
                }
                GetGrid().FreezePaint = true;
                GetGrid().BeginUpdate();
                SetUpdateTree(false);
                List<SMSymLine> lLines = new List<SMSymLine>();
                int iOverwrite = 0;
                DataRow drGrp = m_Symbols.GroupTable.FindByID(iGroupID);
                // Lines are processed only when the target group exists or no group is used.
                // Otherwise lLines stays empty and nothing is pasted.
                if (drGrp != null || iGroupID == -1) {
                    List<string> lAddedNames = new List<string>();
 
                    ImportForm iform = new ImportForm();
                    iform.ShowInTaskbar = false;
                    ImportAction iaAction = ImportAction.AskAction;
                    foreach (string sLine in sLines) {
                        string[] sParts = sLine.Split('\t');
                        // Only lines with exactly InternalFields tab-separated parts are used. The
                        // name is read from the second part for the same file and from the twelfth
                        // part otherwise.
                        if (sParts.Length == InternalFields) {
                            string sName = bThisFile ? sParts[1] : sParts[11];
                            int iKey;
                            if (bThisFile && int.TryParse(sParts[0], out iKey) && m_Symbols.IsMarked(iKey)) {
                                // symbol deleted between copy and paste
                                // do not paste
                                SMSymLine l = new SMSymLine();
                                l.sLine = sLine;
                                l.sName = sParts[1];
                                l.aAction = ImportAction.SkipSymbol;
                                lLines.Add(l);
                            }
                            else {
                                // Once the user has ticked the option to apply a choice to all, no
                                // more lookups or prompts happen, and the last iaAction is reused
                                // for every remaining line.
                                if (!iform.DoItForAll) {
                                    if (sName.Length > 0) {
                                        iaAction = ImportAction.AskAction;
                                        // Single quotes are doubled so the names can sit inside
                                        // the quoted LIKE filter of DataTable.Select.
                                        string sSearch = string.Format("FullName LIKE '{0}{1}'", sGrString.Replace("'", "''"), sName.Replace("'", "''"));
                                        DataRow[] rows = m_Symbols.SymbolTable.Select(sSearch);
                                        // Wenn Symbol vorhanden, dann
                                        if (rows.Length > 0) {
                                            // A clash with a symbol flagged Deleted is overwritten
                                            // without asking.
                                            if ((int)rows[0]["Deleted"] == 1) {
                                                iaAction = ImportAction.OverwriteSymbol;
                                            }
                                            else
                                                if (bThisFile && int.TryParse(sParts[0], out iKey)) {
                                                    DataRow drSrc = m_Symbols.SymbolTable.FindByID(iKey);
                                                    if (drSrc != null) {
                                                        // For a same-file clash: if groups were copied as
                                                        // well, a symbol lying inside one of those groups is
                                                        // skipped and counted in iOverwrite. Without group
                                                        // data, a symbol pasted into its own group is
                                                        // skipped.
                                                        if (sGrData.Length > 0) {
                                                            // Gruppe gefunden, überspringen?
                                                            if (SymbolIsPartOfGroup(sGrData, (string)drSrc["FullName"])) {
                                                                iOverwrite++;
                                                                iaAction = ImportAction.SkipSymbol;
                                                            }
                                                        }
                                                        else {
                                                            if (drSrc != null && (int)drSrc["GroupID"] == iGroupID) {
                                                                // Kopie in gleichen Ordner
                                                                iaAction = ImportAction.SkipSymbol;
                                                            }
                                                        }
                                                    }
                                                }
                                            // Any clash still undecided shows the existing and the
                                            // incoming symbol. Any answer other than Yes cancels
                                            // the whole paste by emptying the list.
                                            if (iaAction == ImportAction.AskAction) {
                                                iform.SetSymbols(string.Format("{0} {1} {2}", rows[0]["FullName"], rows[0]["Type"], rows[0]["Expression"]),
                                                    string.Format("{0}{1} {2} {3}", sGrString, sName, sParts[2], sParts[3]), true, true, null);
                                                if (iform.ShowDialog() == DialogResult.Yes) {
                                                    iaAction = iform.DoAction;
                                                }
                                                else {
                                                    lLines.Clear();
                                                    iaAction = ImportAction.AskAction;
                                                    break;
                                                }
                                            }
                                        }
                                        else {
                                            // A name with no match, or an empty name, needs no
                                            // prompt and is queued as OverwriteSymbol.
                                            iaAction = ImportAction.OverwriteSymbol;
                                        }
                                    }
                                    else {
                                        iaAction = ImportAction.OverwriteSymbol;
                                    }
                                }

                                // Only decided lines are queued; skipped lines are kept with
                                // SkipSymbol as their action.
                                if (iaAction != ImportAction.AskAction) {
                                    SMSymLine l = new SMSymLine();
                                    l.sLine = sLine;
                                    l.aAction = iaAction;
                                    l.sName = sName;
                                    lLines.Add(l);
                                }
                            }
                        }
                    }
                }
                m_DB.IgnoreMessage = true;
                // The gap to open equals the queued lines minus those skipped as members of copied
                // groups. Example: 5 queued lines, 2 inside pasted groups, shift the following
                // sort index and sort ID values by 3.
                iOverwrite = lLines.Count - iOverwrite;
                if (iOverwrite > 0) {
                    // Platz für die neuen Zeilen schaffen
                    m_Symbols.OffsetSortIndex(iPos - 1, iOverwrite, iGroupID);
                    // Sort index and sort ID are both shifted from the position before the current
                    // row in the target group, with database messages ignored while doing so.
                    OffsetSortID(iSortID - 1, iOverwrite, iGroupID);
                }
                m_DB.IgnoreMessage = false;
                m_Symbols.EnableEvents(false);

                // Model events are off while each queued line becomes a symbol. Every non-zero ID
                // returned is queued so that RestoreEditingPosition selects the pasted rows.
                foreach (SMSymLine line in lLines) {
                    string sLine = line.sLine;
                    int iNewID = SymbolFromClipboard(sLine, bThisFile ? iGroupID : -1, iPos, iSortID, bThisFile, line.aAction == ImportAction.OverwriteSymbol, SymbolIsPartOfGroup(sGrData, line.sName), bSameProject, false);
                    if (iNewID != 0) {
                        m_lSelectSymbols.Add(iNewID);
                    }
                }
                m_Symbols.EnableEvents(true);
                m_Symbols.ClearGroupNameList();
                SetUpdateTree(true);
                GetGrid().FreezePaint = false;
                GetGrid().EndUpdate();
                GetGrid().Invalidate();
            }
        }

        /// <summary>
        /// Reports whether a dotted symbol name lies under one of the groups in group clipboard
        /// text. Group full names come from the fourth field of five-field lines, and the names are
        /// compared case-sensitively. Empty group text gives false.
        /// </summary>
        private bool SymbolIsPartOfGroup(string p_sGroup, string p_sSymbolName) {
            if (p_sGroup.Length == 0) {
                return false;
            }
            else {
                List<string> lGroup = new List<string>();
                string []sLines = p_sGroup.Split('\n');
                foreach (string s in sLines) {
                    string []part = s.Split('\t');
                    if (part.Length == 5 && part[3].Length > 0) {
                        lGroup.Add(part[3]);
                    }
                }
                // Each prefix ending before a dot, other than one at position 0, is checked
                // against the list. Example: "Motors.Left.Speed" tests "Motors" and then
                // "Motors.Left".
                for (int i = 0; i < p_sSymbolName.Length; i++) {
                    if (p_sSymbolName[i] == '.' && i > 0 && lGroup.Contains(p_sSymbolName.Substring(0, i))) {
                        return true;
                    }
                }
            }
            return false;
        }
        #endregion 
    }
    #endregion
}
