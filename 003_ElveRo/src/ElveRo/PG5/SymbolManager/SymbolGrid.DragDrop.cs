/*
 * Handles drag-and-drop of symbols and groups onto the symbol grid gdbSyms, and turns dropped text
 * into symbol rows. While a drag hovers, OnDragOver uses m_iTargetRow and m_tOver to track the row
 * under the pointer. It auto-scrolls, expands a collapsed group after a dwell, shows a tooltip
 * naming the target group, and picks Copy, Move, Link or None from the data formats, target column
 * and read-only state. OnDragEnter fills the drag data object from clipboard data when an in-grid
 * row move starts. OnRowsMoved works out the target group and sort position, then either defers
 * same-file drops to SymbolsDragDrop through BeginInvoke or imports the rows directly. MoveGroups
 * re-parents dragged groups, and AddSymbolFromText parses symbol declarations out of plain text.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.IO;
using System.Windows.Forms;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Text;

using Syncfusion.Windows.Forms.Grid;
using Syncfusion.Windows.Forms.Tools;
using Syncfusion.Data;
using Syncfusion.Windows.Forms.Grid.Grouping;
using Syncfusion.Windows.Forms.Tools;
using Syncfusion.Windows.Forms;

using ElveRo.PG5.SymbolDB;
using ElveRo.PG5.Build;

namespace ElveRo.PG5.SymbolManager
{
	public partial class SymbolGrid : UserControl
    {
        #region Drag and Drop
        /// <summary>
        /// Runs on every DragOver event. It first handles scrolling, group expansion and the
        /// tooltip, then decides the drop effect, so scrolling and expanding still work over a grid
        /// that refuses the drop.
        /// </summary>
        private void OnDragOver(object sender, DragEventArgs e)
        {
            // The effect is reset first, so any path that returns without setting it refuses the
            // drop.
            e.Effect = DragDropEffects.None;
            // e.X and e.Y are screen coordinates and must be converted to client coordinates
            // before PointToRowCol can map them to a cell; bCell is false when the pointer is not
            // over a cell.
            Point pClient = gdbSyms.PointToClient(new Point(e.X, e.Y));
            int row, col;
            bool bCell = gdbSyms.PointToRowCol(pClient, out row, out col);
            // m_tOver counts consecutive DragOver events on the same row, so it acts as a dwell
            // counter measured in events rather than in time.
            if (m_iTargetRow == row)
            {
                m_tOver++;
                // On the top visible row, once more than two events have arrived there, the grid
                // scrolls one row up; the row > 1 test keeps row 1 from triggering an upward
                // scroll.
                if (gdbSyms.TopRowIndex == row && row > 1)
                {
                    if (m_tOver > 2)
                    {
                        gdbSyms.ScrollCellInView(row - 1, col);
                    }
                }
                else if (gdbSyms.ViewLayout.LastVisibleRow == row)
                {
                    // The last visible row works the same way, scrolling one row down after the
                    // same three-event dwell.
                    if (m_tOver > 2)
                    {
                        gdbSyms.ScrollCellInView(row + 1, col);
                    }
                }
                else if (m_tOver > 30)
                {
                    // Clamping to 30 keeps the counter bounded, and the next event raises it to 31
                    // again. So after the first 31 events the expand check repeats on every event,
                    // but ExpandAtRowIndex is called only while the GROUP row is collapsed.
                    m_tOver = 30;
                    DataRow dr = gdbSyms.GetDataRow(row);
                    if (dr != null && dr["Type"].ToString() == "GROUP" && ! gdbSyms.IsExpandedAtRowIndex(row))
                    {
                        gdbSyms.ExpandAtRowIndex(row);
                    }
                }
            }
            else
            {
                // A new row under the pointer resets the dwell count and rebuilds the tooltip
                // text.
                m_tOver = 0;
                DataRow dr = gdbSyms.GetDataRow(row);
                StringBuilder tip = new StringBuilder();
                if (dr != null)
                {
                    // Works out the target group id. An ordinary symbol row uses its GroupID, a
                    // ROOT row maps to -1, and a GROUP row uses its own GrID, so hovering a group
                    // header targets that group itself.
                    int n = (int)dr["GroupID"];
                    if (dr["Type"].ToString() == "ROOT")
                    {
                        n = -1;
                    }
                    else if (dr["Type"].ToString() == "GROUP")
                    {
                        n = (int)dr["GrID"];
                    }
                    // Both -1 and an id not found in GroupTable show "(ROOT)".
                    if (n > -1)
                    {
                        DataRow drGroup = m_Symbols.GroupTable.FindByID(n);
                        if (drGroup != null)
                        {
                            tip.Append(String.Format("{0}", drGroup["FullName"]));
                        }
                        else
                        {
                            tip.Append("(ROOT)");
                        }
                    }
                    else
                    {
                        tip.Append("(ROOT)");
                    }
                    ttInfo.Header.Text = tip.ToString();
                    ttInfo.Footer.Text = "Press ESC to cancel";
                    // The tooltip sits 30 px below the pointer, or 30 px above it when pClient.Y
                    // is past the grid's vertical midpoint. For example, with Location.Y 0 and
                    // height 400, a pointer at Y 250 gets an offset of -30.
                    int off = 30;
                    if (pClient.Y > gdbSyms.Location.Y + gdbSyms.Size.Height / 2)
                    {
                        off = - 30;
                    }
                    if (spToolTip != null)
                    {
                        spToolTip.Show(ttInfo, new Point(e.X + 100, e.Y + off), 5000);
                    }
                    // m_iTargetRow changes only when the row has a data row, so hovering a row
                    // without one resets the counter and rebuilds the tip on every event.
                    m_iTargetRow = row;
                }
            }
            // Read-only symbols accept a drop only when Filter.EditOverrides is set and FOverride
            // has at least one entry. A filter that is not Editable refuses every drop.
            if (m_Symbols == null || (m_Symbols.ReadOnly && ! Filter.EditOverrides))
            {
                e.Effect = DragDropEffects.None;
                return;
            }
            if (m_Symbols.ReadOnly && m_Symbols.FOverride.Count == 0)
            {
                e.Effect = DragDropEffects.None;
                return;
            }
            if (! m_Filter.Editable)
            {
                e.Effect = DragDropEffects.None;
                return;
            }
            // CF_PG5_INTERNAL marks rows dragged from a symbol grid. CF_PG5_FILE carries the
            // source's owner file, and a case-insensitive match with FOwner marks a drag within
            // the same file.
            if (e.Data.GetDataPresent("CF_PG5_INTERNAL"))
            {
                bool bSame = false;
                if (e.Data.GetDataPresent("CF_PG5_FILE"))
                {
                    bSame = (String.Compare(m_Symbols.FOwner, e.Data.GetData("CF_PG5_FILE").ToString(), StringComparison.OrdinalIgnoreCase) == 0);
                }
                // Internal rows need a real cell below the header row; anywhere else the drop is
                // refused.
                if (bCell && col >= 0 && row > 0)
                {
                    DataRow drSym = gdbSyms.GetDataRow(row);
                    string colName = "";
                    // The grid column index is mapped to a bound field to get its MappingName;
                    // colName stays empty when the column has no bound field.
                    int f = this.GetGrid().Binder.ColIndexToField(col);
                    if (f > -1 && this.GetGrid().GridBoundColumns.Count > f)
                    {
                        colName = this.GetGrid().GridBoundColumns[f].MappingName;
                    }
                    // On the Expression column, dropped rows can only fill the address/value of a
                    // symbol whose Expression is empty and not read-only.
                    if (String.Compare(colName, "Expression") == 0)
                    {
                        if (drSym != null && String.IsNullOrEmpty((string)drSym["Expression"]) &&
                            ! SymbolIsReadOnly((int)drSym["ID"], drSym["Type"].ToString(), colName))
                        {
                            ttInfo.Header.Text = "Set Address/Value";
                            e.Effect = DragDropEffects.Copy;
                        }
                        else
                        {
                            e.Effect = DragDropEffects.None;
                        }
                    }
                    else
                    {
                        // KeyState bit 8 is the Ctrl key, which forces Copy; without it a
                        // same-file drag moves and a drag from another file links.
                        if ((e.KeyState & 8) == 8)
                        {
                            e.Effect = DragDropEffects.Copy;
                        }
                        else if (bSame)
                        {
                            e.Effect = DragDropEffects.Move;
                        }
                        else
                        {
                            e.Effect = DragDropEffects.Link;
                        }
                    }
                }
                else
                {
                    e.Effect = DragDropEffects.None;
                }
            }
            else if (e.Data.GetDataPresent(DataFormats.Text))
            {
                // Plain text dropped on a cell past column 1 is copied into that field. This is
                // refused for the Type, ScopeID and Name columns, for a row whose ScopeID is
                // DBNull, and for a read-only cell.
                if (bCell && col > 1 && row > 0)
                {
                    DataRow drSym = gdbSyms.GetDataRow(row);
                    string colName = "";
                    int f = this.GetGrid().Binder.ColIndexToField(col);
                    if (f > -1 && this.GetGrid().GridBoundColumns.Count > f)
                    {
                        colName = this.GetGrid().GridBoundColumns[f].MappingName;
                    }
                    if (drSym != null && colName != "Type" && colName != "ScopeID" && colName != "Name" 
                        && drSym["ScopeID"] != DBNull.Value &&
                        ! SymbolIsReadOnly((int)drSym["ID"], drSym["Type"].ToString(), colName))
                    {
                        e.Effect = DragDropEffects.Copy;
                    }
                    else
                    {
                        e.Effect = DragDropEffects.None;
                    }
                }
                else 
                {
                    // Outside such a cell, text is accepted only on a row whose New column is 1.
                    DataRow drSym = gdbSyms.GetDataRow(row);
                    if (drSym != null && (int)drSym["New"] == 1)
                    {
                        e.Effect = DragDropEffects.Copy;
                    }
                    else
                    {
                        e.Effect = DragDropEffects.None;
                    }
                }
            }
        }
        private void DropTimer_Tick(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Leaving the grid hides the tooltip shown by OnDragOver and resets m_bClearCells.
        /// </summary>
        private void OnDragLeave(object sender, EventArgs e)
        {
            m_bClearCells = false;
            if (spToolTip != null)
            {
                spToolTip.Hide();
            }
        }
        /// <summary>
        /// The body runs once per drag: gdbSyms.m_bDragStarted guards it and is set here, and
        /// m_bClearCells starts as true.
        /// </summary>
        private void OnDragEnter(object sender, DragEventArgs e)
        {
            if (!gdbSyms.m_bDragStarted)
            {
                gdbSyms.m_bDragStarted = true;
                m_bClearCells = true;
                // Only an in-grid row move that is not flagged m_bDirectDrag fills the data object
                // from GetClipboardData. Each non-empty string is added under its own format, and
                // empty ones are skipped.
                if ( gdbSyms.InRowMove && ! m_bDirectDrag)
                {
                    string text, internalData, s3000, textGroup, targetGroup;
                    bool bOK = GetClipboardData(out text, out internalData, out s3000, out textGroup, out targetGroup);
                    if (bOK)
                    {
                        if (s3000.Length > 0)
                        {
                            // The s3000 string is wrapped in a MemoryStream for CF_PG5_SAIASE3; a
                            // null stream leaves that format out.
                            MemoryStream mem = WriteStringToMemory(s3000);
                            if (mem != null)
                            {
                                e.Data.SetData("CF_PG5_SAIASE3", mem);
                            }
                        }
                        if (internalData.Length > 0)
                        {
                            e.Data.SetData("CF_PG5_INTERNAL", internalData);
                            // When internal rows are present, m_bClearCells is switched back off.
                            m_bClearCells = false;
                        }
                        if (text.Length > 0)
                        {
                            e.Data.SetData(DataFormats.Text, text);
                        }

                        // The owner file tag lets OnDragOver compare the source file with the
                        // target grid's FOwner.
                        e.Data.SetData("CF_PG5_FILE", m_Symbols.FOwner);
                        // Every effect is offered here, and OnDragOver narrows it down to a single
                        // one per position.
                        e.Effect = DragDropEffects.Copy | DragDropEffects.Move | DragDropEffects.Link | DragDropEffects.Scroll;
                    }
                    else
                    {
                        // If GetClipboardData fails, the drag is refused at entry.
                        e.Effect = DragDropEffects.None;
                    }
                }
            }
        }

        /// <summary>
        /// Internal-format drops keep the effect chosen in OnDragOver; any other format ends with
        /// None, which reports to the drag source that nothing was accepted.
        /// </summary>
        private void OnDragDrop(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent("CF_PG5_INTERNAL"))
            {
                return;
            }
            else
            {
                e.Effect = DragDropEffects.None;
                return;
            }
        }
        #endregion

        /// <summary>
        /// Computes where a drop on p_rowIndex inserts: group id, block (always Filter.Block), sort
        /// index and sort id. It returns false when the row has no data row, leaving group 0 and
        /// zero sort values. A GROUP row targets the start of that group and ROOT gives -1. On a
        /// New row the values follow the previous symbol row, e.g. SortIndex 7 and SortID 12 become
        /// 8 and 13; if the previous row is a group, root or missing, the New row's own values
        /// stay.
        /// </summary>
        private bool GetGroupID(int p_rowIndex, out int p_groupid, out int p_blockid, out int p_sortindex, out int p_sortid)
        {
            DataRow dr = gdbSyms.GetDataRow(p_rowIndex);
            p_groupid = 0;
            p_blockid = Filter.Block;
            p_sortindex = 0;
            p_sortid = 0;
            if (dr != null)
            {
                p_groupid = (int)dr["GroupID"];
                p_sortindex = (int)dr["SortIndex"];
                p_sortid = (int)dr["SortID"];
                if (dr["Type"].ToString() == "GROUP")
                {
                    p_groupid = (int)dr["GrID"];
                    p_sortindex = 0;
                    p_sortid = 0;
                }
                else if (dr["Type"].ToString() == "ROOT")
                {
                    p_groupid = -1;
                    p_sortindex = 0;
                    p_sortid = 0;
                }
                else if ((int)dr["New"] == 1)
                {
                    DataRow drPrev = gdbSyms.GetDataRow(p_rowIndex - 1);
                    if (drPrev != null && drPrev["Type"].ToString() != "GROUP" && drPrev["Type"].ToString() != "ROOT")
                    {
                        p_sortindex = (int)drPrev["SortIndex"] + 1;
                        p_sortid = (int)drPrev["SortID"] + 1;
                    }
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns false when the text fails IsSymbolDefinition or SymReader cannot open it.
        /// Otherwise it returns true, even when every declaration was skipped or already existed.
        /// </summary>
        private bool AddSymbolFromText(string sData)
        {
            if (! IsSymbolDefinition(sData))
            {
                return false;
            }
            Hashtable exports = null;
            string sExports = sData;
            // The first pass collects names from PUBL lines. Lines shorter than 6 characters or
            // starting with ';' are skipped, and the keyword must be exactly four characters
            // followed by a space or tab. For example, "PUBL Motor1, Motor2" adds both names if
            // PcdIsSymbolValid returns 0 for each. The table is case-insensitive and repeats are
            // ignored.
            string[] lines = sExports.Split('\n');
            foreach (string line in lines)
            {
                string sLine = line.Trim();
                if (sLine.Length >= 6 && sLine[0] != ';')
                {
                    int i = sLine.IndexOfAny(new char[] {' ', '\t'});
                    if (i == 4)
                    {
                        string sEx = sLine.Substring(0, 4);
                        if (0 == String.Compare(sEx, "PUBL", StringComparison.OrdinalIgnoreCase))
                        {
                            sEx = sLine.Substring(5).Trim();
                            string[] pubList = sEx.Split(',');
                            foreach (string p in pubList)
                            {
                                string sSym = p.Trim();
                                if (sSym.Length != 0)
                                {
                                    if (Sasm52.PcdIsSymbolValid(sSym, true) == 0)
                                    {
                                        if (exports == null)
                                        {
                                            exports = CollectionsUtil.CreateCaseInsensitiveHashtable();
                                        }
                                        if (! exports.Contains(sSym))
                                        {
                                            exports.Add(sSym, null);
                                        }
                                    }
                                }
                            }
                         }
                    }
                }
            }
            // The second pass reads declarations with SymReader, with syntax checking enabled on
            // m_DB for the whole loop and switched off after it.
            using (SymReader rsym = new SymReader())
            {
                if (!rsym.OpenString(sData))
                {
                    return false;
                }
                m_DB.EnableSyntaxCheck(true);
                {
                    SymReader.ItemType itemType;
                    object rItem;
                    while (rsym.GetNextItem(out itemType, out rItem))
                    {
                        // Reading stops at the first TYPE item, so declarations after it are not
                        // imported.
                        if (itemType == SymReader.ItemType.TYPE)
                        {
                            break;
                        }
                        SymReader.SymDecl symDecl = rItem as SymReader.SymDecl;
                        if (symDecl != null)
                        {
                            // Only PCD, global and C symbol declarations go on; every other item
                            // kind is skipped.
                            switch (itemType)
                            {
                                case SymReader.ItemType.PCD_SYMBOL:
                                case SymReader.ItemType.GLOBAL_SYMBOL:
                                case SymReader.ItemType.C_SYMBOL:
                                    break;
                                default:
                                    continue;
                            }
                            // The scope defaults to MODULE. The import flag wins over the export
                            // flag, and a global symbol named on a PUBL line becomes EXPORT even
                            // without the flag.
                            int scope = (int)SymbolScope.MODULE;
                            if ((symDecl.Flags & SymbolFlags.SYM_EXTERN_IMPORT) != 0)
                            {
                                scope = (int)SymbolScope.IMPORT;
                            }
                            else if ((symDecl.Flags & SymbolFlags.SYM_EXPORT) != 0)
                            {
                                scope = (int)SymbolScope.EXPORT;
                            }
                            if (itemType == SymReader.ItemType.GLOBAL_SYMBOL && exports != null && exports.Contains(symDecl.sName))
                            {
                                scope = (int)SymbolScope.EXPORT;
                            }
                            string type = Utils.GetDataTypeString(symDecl.Type);
                            // Some flag combinations replace the generic type string: slow int and
                            // char arrays become "DB RAM" and "TEXT RAM", volatile signed becomes
                            // "F VOL", const unsigned "CONST", and ROM float "R FLOAT".
                            switch (symDecl.Type)
                            {
                                case DataType.SYMT_ARRAY_INT:
                                case DataType.SYMT_ARRAY_CHAR:
                                    if ((symDecl.Flags &  SymbolFlags.SYM_STD_SLOW) != 0)
                                    {
                                        type = (symDecl.Type == DataType.SYMT_ARRAY_CHAR) ? "TEXT RAM" : "DB RAM";
                                    }
                                    break;
                                case DataType.SYMT_SIGNED:
                                    if ((symDecl.Flags & SymbolFlags.SYM_VOLATILE) != 0)
                                    {
                                        type = "F VOL";
                                    }
                                    break;
                                case DataType.SYMT_UNSIGNED:
                                    if ((symDecl.Flags & SymbolFlags.SYM_CONST) != 0)
                                    {
                                        type = "CONST";
                                    }
                                    break;
                                case DataType.SYMT_FLOAT:
                                    if ((symDecl.Flags & SymbolFlags.SYM_ROM) != 0)
                                    {
                                        type = "R FLOAT";
                                    }
                                    break;
                            }
                            string nam = symDecl.sName == null ? String.Empty : symDecl.sName;
                            string com = symDecl.sComment == null ? String.Empty : symDecl.sComment;
                            // Leading semicolons are stripped from the comment.
                            com = com.TrimStart(new char[] { ';' });
                            string val = symDecl.sExpression == null ? String.Empty : symDecl.sExpression;
                            // An unnamed declaration is still added unless it is unsigned; unnamed
                            // constants are dropped.
                            if (nam.Length == 0)
                            {
                                if (symDecl.Type == DataType.SYMT_UNSIGNED)
                                {
                                    continue;     // constants without name have no meaning
                                }
                            }
                            // An existing symbol is looked up by FullName. Unnamed symbols skip
                            // the lookup result and are always added as new, with group -1.
                            DataRow[] drExist = m_Symbols.SymbolTable.Select(string.Format("FullName LIKE '{0}'", nam));
                            if (drExist.Length == 0 || nam.Length == 0)
                            {
                                m_DB.AddSymbol(nam, type, val, String.Empty, com, scope, -1, false);
                            }
                            else
                            {
                                // For an existing match, a deleted one is revived along with its
                                // group through ResetGroupDeleted, and a live one raises message
                                // 6002 with its name and id. Either way the existing symbol gets
                                // selected.
                                DataRow drSel = drExist[0];
                                int n = (int)drSel["ID"];
                                if ((int)drSel["Deleted"] == 1)
                                {
                                    drSel["Deleted"] = 0;
                                    m_Symbols.ResetGroupDeleted((int)drSel["GroupID"]);
                                }
                                else
                                {
                                    m_DB.SendErrorMessage(6002, nam, n);
                                }
                                SelectSymbolFromID(n);
                            }
                        }
                    }
                    m_DB.EnableSyntaxCheck(false);
                }
            }
            return true;
        }
        /// <summary>
        /// Accepts the text only when ValidateSymbolDefinition returns ok and more than one field
        /// was recognised; a result with a single field is rejected.
        /// </summary>
        private bool IsSymbolDefinition(string sData)
        {
            Dictionary<SymbolChecker.SymbolFields, String> fields;
            SymbolChecker.CheckResult result = SymbolChecker.ValidateSymbolDefinition(sData, out fields, m_DB);
            if (result == SymbolChecker.CheckResult.ok)
            {
                if (fields.Count > 1)
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Dropped plain text goes to AddSymbolFromText, and its result is not checked here.
        /// </summary>
        private void OnRowsAdded(DragEventArgs e)
        {
            if (e.Data.GetDataPresent(DataFormats.Text))
            {
                string sData = e.Data.GetData(DataFormats.Text).ToString();
                AddSymbolFromText(sData);
            }
        }
        /// <summary>
        /// Applies a drop of internal rows or groups at the pointer position, with SyntaxCheck on
        /// for the duration. Dropping back on the drag source row, or outside a cell, changes
        /// nothing.
        /// </summary>
        private void OnRowsMoved(DragEventArgs e)
        {
            m_Symbols.SyntaxCheck = true;

            Point pClient = gdbSyms.PointToClient(new Point(e.X, e.Y));
            int row, col;
            bool bCell = gdbSyms.PointToRowCol(pClient, out row, out col);
            if (bCell && (col >= 0) && (row > 0))
            {
                if (gdbSyms.DragSourceRow == row)
                {
                    return;
                }
                bool bInvalidMove = false; 
                // The PASTE undo step is recorded before any change. m_lSelectSymbols then
                // collects the ids to select and whose groups are opened afterwards.
                m_Symbols.SetUndoStep(UndoStep.PASTE);
                m_lSelectSymbols.Clear();
                DataRow drTarget = gdbSyms.GetDataRow(row);
                if (drTarget != null)
                {
                    gdbSyms.FreezePaint = true;
                    int groupid = (int)drTarget["GroupID"];
                    int sortindex = (int)drTarget["SortIndex"];
                    int sortid = (int)drTarget["SortID"];
                    // The target group and sort position are derived the same way as in
                    // GetGroupID.
                    if (drTarget["Type"].ToString() == "GROUP")
                    {
                        groupid = (int)drTarget["GrID"];
                        sortindex = 0;
                        sortid = 0;
                    }
                    else if (drTarget["Type"].ToString() == "ROOT")
                    {
                        groupid = -1;
                        sortindex = 0;
                        sortid = 0;

                    }
                    bool bNewSym = false;
                    // On a New row the position comes from GetLastSortIndex for the target group
                    // instead of from the row itself.
                    if ((int)drTarget["New"] == 1)
                    {
                        bNewSym = true;
                        GetLastSortIndex(groupid, out sortid, out sortindex);
                    }
                    if (e.Data.GetDataPresent("CF_PG5_INTERNAL"))
                    {
                        // The first line of the internal text names the source: this grid's FOwner
                        // means the same file, m_sProject means the project, and anything else
                        // means another file.
                        String text = (String)e.Data.GetData("CF_PG5_INTERNAL");
                        string[] strGrid = text.Split('\n');
                        string textGroup = String.Empty;
                        if (e.Data.GetDataPresent("CF_PG5_GRINTERNAL"))
                        {
                            textGroup = (string)e.Data.GetData("CF_PG5_GRINTERNAL");
                        }
                        if (strGrid[0] == m_Symbols.FOwner)
                        {
                            if (drTarget["Type"].ToString() == "GROUP")
                            {
                                groupid = (int)drTarget["GrID"];
                                GetNextLevel(drTarget.Table, false);
                                sortindex = 0;
                            }
                            else if (drTarget["Type"].ToString() == "ROOT")
                            {
                                groupid = -1;
                                sortindex = 0;

                            }
                            // For an existing target row, following rows are shifted down by the
                            // number of lines, owner line included, to open a gap, with messages
                            // muted. For example, sortindex 5 and three lines call
                            // OffsetSortIndex(4, 3, group).
                            if (!bNewSym)
                            {
                                m_DB.IgnoreMessage = true;
                                m_Symbols.OffsetSortIndex(sortindex - 1, strGrid.Length, groupid);
                                OffsetSortID(sortid - 1, strGrid.Length, groupid);
                                m_DB.IgnoreMessage = false;
                            }
                            // The actual move or copy is queued through BeginInvoke, so
                            // SymbolsDragDrop runs after this drag event has returned. The
                            // argument order puts groupid, sortindex and sortid into its id,
                            // sortid and sortix parameters.
                            DoDropSymbols drop = new DoDropSymbols(SymbolsDragDrop);
                            this.BeginInvoke(drop, new object[] { e.Effect, text, textGroup, groupid, sortindex, sortid });
                        }
                        else if (strGrid[0] == m_Symbols.m_sProject)
                        {
                            // Project rows are imported only when they have exactly InternalFields
                            // tab fields. Field 11 is the full name, and fields 2, 3 and 4 are
                            // type, expression and comment. New names become IMPORT symbols in the
                            // current block, numbered consecutively from GetLastSortIndex(-1).
                            GetLastSortIndex(-1, out sortindex, out sortid);
                            foreach (String line in strGrid)
                            {
                                String[] sRow = line.Split('\t');
                                if (sRow.Length == InternalFields)
                                {
                                    DataRow[] drX = m_Symbols.SymbolTable.Select(string.Format("FullName LIKE '{0}'", sRow[11]));
                                    if (drX.Length == 0)
                                    {
                                        DataRow dr = m_Symbols.SymbolTable.NewRow();
                                        dr["SortID"] = sortindex++;
                                        dr["SortIndex"] = sortid++;
                                        dr["BlockID"] = Filter.Block;
                                        dr["ScopeID"] = (int)SymbolScope.IMPORT;
                                        dr["Type"] = sRow[2];
                                        dr["Expression"] = sRow[3];
                                        dr["Comment"] = sRow[4];
                                        dr["Deleted"] = 1;
                                        m_DB.SetRowField(m_Symbols, m_Symbols.SymbolTable, ref dr, sRow[11], "FullName");
                                        m_Symbols.SymbolTable.Rows.Add(dr);
                                        dr["Deleted"] = 0;
                                        m_lSelectSymbols.Add((int)dr["ID"]);
                                    }
                                    else if (drX.Length == 1 && (int)drX[0]["Deleted"] == 1 && (int)drX[0]["ScopeID"] == (int)SymbolScope.IMPORT)
                                    {
                                        m_Symbols.ResetGroupDeleted((int)drX[0]["GroupID"]);
                                        drX[0]["Deleted"] = 0;
                                    }
                                    else
                                    {
                                        bInvalidMove = true;
                                        m_DB.SendErrorMessage(6002, sRow[11], (int)drX[0]["ID"]);
                                    }
                                }
                            }
                            // Setting row to -1 hands -1 to RefreshNode below instead of the
                            // target row.
                            row = -1;
                        }
                        else
                        {
                            // Rows from another file are created through SymbolFromClipboard at
                            // group -1 after the last sort position, with m_bDisableUpdate set
                            // during the loop. Only non-zero returned ids are kept for selection.
                            m_bDisableUpdate = true;
                            GetLastSortIndex(-1, out sortindex, out sortid);
                            foreach (String line in strGrid)
                            {
                                int id = SymbolFromClipboard(line, -1, sortindex + 1, sortid + 1, false, false, false, false, true);
                                if (id != 0)
                                {
                                    m_lSelectSymbols.Add(id);
                                }
                            }
                            m_Symbols.ClearGroupNameList();
                            m_bDisableUpdate = false;
                        }
                    }
                    else if (e.Data.GetDataPresent("CF_PG5_GRINTERNAL"))
                    {
                        String textGroup = (String)e.Data.GetData("CF_PG5_GRINTERNAL");
                        MoveGroups(textGroup, groupid);
                    }
                    // Painting stays frozen from before the first change until after RefreshNode.
                    // Then each group holding a collected symbol is opened once, skipping root
                    // (-1).
                    RefreshNode(row);
                    gdbSyms.FreezePaint = false;
                    gdbSyms.Invalidate();
                        List<int> groups = new List<int>();
                        foreach (int i in m_lSelectSymbols)
                        {
                            DataRow dr = m_Symbols.SymbolTable.FindByID(i);
                            if (dr != null)
                            {
                                int n = (int)dr["GroupID"];
                                if (n != -1 && ! groups.Contains(n))
                                {
                                    groups.Add(n);
                                }
                            }
                        }
                        foreach (int n in groups)
                        {
                            OpenGroup(n);
                        }
                    // Restoring the editing position is queued so it runs after the grid has
                    // handled the refresh.
                    this.BeginInvoke(new VoidFunction(RestoreEditingPosition));

                    if (bInvalidMove)
                    {
                        // Any refused project row ends with a single SYMBOLEXISTS status message.
                        m_DB.SendToStatusBar("SYMBOLEXISTS", true);
                    }
                }
            }
            m_Symbols.SyntaxCheck = false; 
        }
        /// <summary>
        /// Performs a same-file move or copy queued by OnRowsMoved. Tree and database updates,
        /// selection updates and close-symbol-changed notifications are switched off for the whole
        /// batch and switched back on at the end. Selection updates come back through BeginInvoke.
        /// </summary>
        public void SymbolsDragDrop(DragDropEffects p_effect, string p_data, string p_sGroup, int id, int sortid, int sortix)
        {
            m_Symbols.SyntaxCheck = true;

            m_Symbols.SetUndoStep(UndoStep.PASTE);

            m_DB.SendToStatusBar("WORKING", false);
            SetUpdateTree(false);
            m_DB.EnableUpdate(false);
            SelectionUpdate = false;
            int n = 0;
            String[] strGrid = p_data.Split('\n');
            String[] sRow;
            string groupName = "";
            // groupName stays empty when id is -1 or not found in GroupTable.
            DataRow dr = m_Symbols.GroupTable.FindByID(id);
            if (dr != null)
            {
                groupName = dr["FullName"].ToString();
            }
            m_lSelectSymbols.Clear();
            m_DB.EnableCloseSymbolChanged = false;
            // Nothing is applied unless the first line matches FOwner. n counts every line, owner
            // line included, so with sortid 5 the line at index 1 gets SortIndex 6.
            if (strGrid[0] == m_Symbols.FOwner)
            {
                foreach (String line in strGrid)
                {
                    sRow = line.Split('\t');
                    if (sRow.Length == InternalFields)
                    {
                        int sym = 0;
                        // Field 0 holds the symbol ID; lines whose ID is not found in SymbolTable
                        // are skipped.
                        int.TryParse(sRow[0], out sym);
                        DataRow drSym = m_Symbols.SymbolTable.FindByID(sym);
                        if (drSym != null)
                        {
                            if (p_effect == DragDropEffects.Move)
                            {
                                    // On Move, symbols that belong to a dragged group are left for
                                    // MoveGroups below.
                                    if (! SymbolIsPartOfGroup(p_sGroup, sRow[11]))
                                    {
                                        // In tree view, a dot in field 1 makes the part before the
                                        // last dot a subgroup of the target, created or looked up
                                        // with AddGroupI. For example, target "Plant" and
                                        // "Pump.Speed" give group "Plant.Pump", or just "Pump"
                                        // when the target has no name.
                                        if (!gdbSyms.m_bListView)
                                        {
                                            int ngrp = id;
                                            int k = sRow[1].LastIndexOf('.');
                                            if (k > 0)
                                            {
                                                string group = String.Format("{0}.{1}", groupName, sRow[1].Substring(0, k));
                                                if (groupName.Length == 0)
                                                {
                                                    group = String.Format("{0}", sRow[1].Substring(0, k));
                                                }
                                                ngrp = m_Symbols.AddGroupI(group, "", -1, false, false, false, true);
                                            }
                                            // The symbol changes group only when no undeleted
                                            // symbol with the same Name already exists there; a
                                            // clash reports 6002 with the full name. An unnamed
                                            // symbol can only move to root, and otherwise 6001 is
                                            // reported.
                                            if ((int)drSym["GroupID"] != ngrp)
                                            {
                                                DataRow[] drs = null;
                                                if (drSym["Name"].ToString().Length > 0)
                                                {
                                                    drs = m_Symbols.SymbolTable.Select(string.Format("Name LIKE '{0}' and GroupID={1} AND Deleted = 0", drSym["Name"], ngrp));
                                                }
                                                if (drs == null || drs.Length == 0)
                                                {
                                                    RefreshGroup((int)drSym["GroupID"]);
                                                    if (drSym["Name"].ToString().Length > 0 || ngrp == -1)
                                                    {
                                                        drSym["GroupID"] = ngrp;
                                                    }
                                                    else if (drSym["Name"].ToString().Length == 0)
                                                    {
                                                        m_DB.SendErrorMessage(6001, "", 0);
                                                    }
                                                }
                                                else
                                                {
                                                    DataRow drGroup = m_Symbols.GroupTable.FindByID(ngrp);
                                                    if (drGroup != null || ngrp == -1)
                                                    {
                                                        string name = ngrp == -1 ? drSym["Name"].ToString() : String.Format("{0}.{1}", drGroup["FullName"].ToString(), drSym["Name"].ToString());
                                                        m_DB.SendErrorMessage(6002, name, 0);
                                                    }
                                                }
                                            }
                                            m_lSelectSymbols.Add((int)drSym["ID"]);
                                        }
                                        // Sort values are rewritten even in list view and even
                                        // when the group change was refused.
                                        drSym["SortIndex"] = sortid + n;
                                        drSym["SortID"] = sortix + n;
                                    }
                            }
                            else if (p_effect == DragDropEffects.Copy)
                            {
                                // On Copy, SymbolFromClipboard creates the copy in the target
                                // group at the running position, and the returned id is collected
                                // for selection.
                                int id2 = SymbolFromClipboard(line, id, sortid + n, sortix + n, true, false, SymbolIsPartOfGroup(p_sGroup, sRow[11]), false, false);
                                m_lSelectSymbols.Add(id2);
                            }
                        }
                    }
                    n++;
                }
                m_Symbols.ClearGroupNameList();
            }
            // Groups are moved only after their member symbols have been handled, and only in tree
            // view.
            if (p_effect == DragDropEffects.Move)
            {
                if (!gdbSyms.m_bListView)
                {
                    MoveGroups(p_sGroup, id);
                }
            }
            m_DB.EnableUpdate(true);
            SetUpdateTree(true);
            m_DB.EnableCloseSymbolChanged = true;
            m_Symbols.SyntaxCheck = false; 
            this.BeginInvoke(new VoidFunction(RestoreEditingPosition));
            this.BeginInvoke(new VoidFunction(EnableSelectionUpdate));
            m_DB.SendToStatusBar("READY", false);
        }
        /// <summary>
        /// Each line of p_sGroup needs exactly five tab fields: field 1 is the group id, field 2 is
        /// "1" for a group to move, and field 4 is its open state. A group cannot move into itself
        /// or into one of its descendants, which reports INVALIDTARGET. A sibling with the same
        /// name under the target reports 6023. Open groups are added to m_iOpenGroup whether or not
        /// they moved.
        /// </summary>
        public void MoveGroups(string p_sGroup, int id)
        {
            String[] sRows = p_sGroup.Split('\n');
            foreach (String sGrp in sRows) 
            {
                String[] sGrRow = sGrp.Split('\t');
                if (sGrRow.Length == 5)
                {
                    int g = 0;
                    int.TryParse(sGrRow[1], out g);
                    if (sGrRow[2] == "1")
                    {
                        if (!IsChildOf(g, id) && g != id)
                        {
                            DataRow drT = m_Symbols.GroupTable.FindByID(g);
                            DataRow[] drs = new DataRow[0];
                            // A failing Select is swallowed, leaving drs empty so the move goes on
                            // as if there were no clash.
                            try
                            {
                                drs = m_Symbols.GroupTable.Select(string.Format("Name LIKE '{0}' and GroupID={1}", drT["Name"], id));
                            }
                            catch
                            {
                            }
                            if (drs.Length == 0)
                            {
                                if (drT != null && (int)drT["GroupID"] != id)
                                {
                                    RefreshGroup((int)drT["GroupID"]);
                                    drT["GroupID"] = id;
                                }
                            }
                            else
                            {
                                DataRow drGroup = m_Symbols.GroupTable.FindByID(id);
                                if (drGroup != null || id == -1)
                                {
                                    string name = id == -1 ? drT["Name"].ToString() : String.Format("{0}.{1}", drGroup["FullName"].ToString(), drT["Name"].ToString());
                                    m_DB.SendErrorMessage(6023, name, 0);
                                }
                            }
                        }
                        else
                        {
                            m_DB.SendToStatusBar("INVALIDTARGET", true);
                        }
                    }
                    bool bOpen = false;
                    if (bool.TryParse(sGrRow[4], out bOpen))
                    {
                        if (bOpen)
                        {
                            m_iOpenGroup.Add(g);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Walks up the GroupID parent chain from idChild and returns true on reaching idGroup. It
        /// returns false at root (-1) or at a missing group. For example, with 9 under 5 and 5
        /// under 3, IsChildOf(3, 9) steps 9 to 5 to 3 and returns true.
        /// </summary>
        private bool IsChildOf(int idGroup, int idChild)
        {
            DataRow dr = m_Symbols.GroupTable.FindByID(idChild);
            if (dr != null)
            {
                if ((int)dr["GroupID"] == idGroup)
                {
                    return true;
                }
                if ((int)dr["GroupID"] == -1)
                {
                    return false;
                }
                return IsChildOf(idGroup, (int)dr["GroupID"]);
            }
            return false;
        }

        private void gdbSyms_SizeChanged(object sender, EventArgs e)
        {
        }

#region Private Methods
        /// <summary>
        /// Cell buttons outside the Type and ScopeID columns end editing, clear the selection and
        /// move the current cell to the button. Activation is then queued through BeginInvoke so it
        /// runs after the click has been processed. m_lSelection is cleared for every column.
        /// </summary>
        private void GridCellButtonClicked(object sender, GridCellButtonClickedEventArgs e)
        {
            int f = gdbSyms.Binder.ColIndexToField(e.ColIndex);
            string s = gdbSyms.GridBoundColumns[f].MappingName;
            m_lSelection = null;
            if (s != "Type" && s != "ScopeID")
            {
                CloseEditing();
                gdbSyms.Selections.Clear();
                gdbSyms.CurrentCell.MoveTo(e.RowIndex, e.ColIndex, (GridSetCurrentCellOptions)8);
                m_bHideDropDown = false;
                ActivateDelegate act = new ActivateDelegate(ActivateButton);
                this.BeginInvoke(act, new object[] { e.RowIndex, e.ColIndex });
            }
        }
        #endregion
    }
}
