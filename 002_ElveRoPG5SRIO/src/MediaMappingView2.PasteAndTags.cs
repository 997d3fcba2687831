using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using ElveRo.PG5.SRIO;

namespace ElveRo.PG5.SRIO
{
    /// <summary>
    /// View for showing control 2 media mapping in a treelistview.
    /// </summary>
    public partial class MediaMappingView2 : UserControl, ISRIOView, LanguageManagement.ILanguage
    {
        #region Paste commands

        /// <summary>
        /// Processes the paste of the symbol lines supplied in Action.Param3.
        /// The paste begins on the symbol given by Action.Param1 and continues on the following visible symbols.
        /// Action.Param4 is the destination column and Action.Param5 tells if the source symbols are cleared (cut).
        /// </summary>
        /// <param name="a"></param>
        /// <returns></returns>
        protected bool DoPasteSymbols(object a)
        {
            Action action = a as Action;
            TagData tdDest = action.Param1 as TagData;
            SRIOClipboardData clipData = action.Param2 as SRIOClipboardData;
            string sSource = action.Param3 as string;
            int destCol = (int)action.Param4;
            bool moveOp = (bool)action.Param5;

            // Validate the data passed in the action object.
            if (action.Command != Action.Commands.PasteSymbols ||
                tdDest == null ||
                String.IsNullOrEmpty(sSource))
            {
                Program.Bug();
                return false;
            }
            if (moveOp && clipData == null)
            {
                Program.Bug();
                return false;
            }

            // Determine if cut/copy/paste is on the same base address.
            bool bMoveInSameBaseAddr = false;
            if (clipData != null)
            {
                // Only the first clipboard tag is compared, so clipData.TagList must hold at least
                // one entry whenever clipData is given.
                TagData xmlOrig = clipData.TagList[0];
                if (tdDest.StationID == xmlOrig.StationID &&
                    tdDest.sModuleID == xmlOrig.sModuleID &&
                    tdDest.BaseIndex == xmlOrig.BaseIndex)
                {
                    bMoveInSameBaseAddr = true;
                }
            }
            bool bDestMaster = (destCol != (int)ColNum.SlaveSymbol);
            bool bOrigMaster = (clipData != null && clipData.Column != (int)ColNum.SlaveSymbol);

            TreeListView.Node stDst = ViewFindSymbol(tdDest);
            if (stDst == null || stDst.Item == null)
            {
                Program.Bug();
                return false;
            }

            // Get the module to move the symbols into.
            Network.Module module = Program.Network.FindModule(tdDest.StationID, tdDest.sModuleID);
            if (module == null)
            {
                Program.Bug();
                return false;
            }

            // If this is not a redo, we must record all the current symbol data and selection.
            bool bRedo = (action.UndoData != null);
            List<Network.Symbol> undoData = null;
            if (!bRedo)
            {
                undoData = new List<Network.Symbol>();
                action.UndoData = undoData;
                GetSelectedCellForUndo(action);
            }

            // Clear the entire listview selection for now.
            treeListView1.ClearSelectedNodes();

            // Get the index into the module's symbols where the paste starts.
            int iSymDst = tdDest.BaseIndex + tdDest.SymbolOffset;

            // Skip the header line.
            int iNextNLIdx = sSource.IndexOf('\n');
            if (iNextNLIdx < 0)
            {
                Program.Bug();
                return false;
            }
            iNextNLIdx++;

            bool bEndOfLine = false;
            int iEmptyEntriesSkipped = 0;
            int iItemsPasted = (clipData == null) ? 0 : clipData.Count;
            string sMasterData = null;
            string sMasterTagNames = null;
            string sSlaveData = null;
            int iNext, iEnd, k;

            // Each line after the header holds 12 tab-separated fields. Field 0 is the line number
            // and fields 1 to 3 are skipped. Field 4 is passed as the comment and field 5 is
            // skipped. Field 6 is passed as the tag names and fields 7 to 10 are skipped. Field 11
            // is passed as the symbol name and must be ended by '\n'. DoPasteBaseAddress checks
            // the same 12-field count.
            while (true)
            {
                // Detect end of input.
                if (iNextNLIdx >= sSource.Length)
                {
                    // Stopping exactly at the end means the last line was ended by '\n'. Any break
                    // inside the loop leaves bEndOfLine false, and that is reported as invalid
                    // data after the loop. A last line without a trailing '\n' takes that path.
                    bEndOfLine = (iNextNLIdx == sSource.Length);
                    break;
                }

                // Check that requested destination location is possible.
                if (iSymDst >= module.Symbols.Count)
                {
                    Program.Bug();
                    return false;
                }                 

                // Skip the line number.
                iNext = sSource.IndexOf('\t', iNextNLIdx);
                if (iNext < 0)
                    break;
                iNext++;

                // Skip three fields that are already known.
                iEnd = sSource.IndexOf('\t', iNext);
                if (iEnd < 0)
                    break;
                iNext = iEnd + 1;
                iEnd = sSource.IndexOf('\t', iNext);
                if (iEnd < 0)
                    break;
                iNext = iEnd + 1;
                iEnd = sSource.IndexOf('\t', iNext);
                if (iEnd < 0)
                    break;
                iNext = iEnd + 1;

                // Symbol comment.
                iEnd = sSource.IndexOf('\t', iNext);
                if (iEnd < 0)
                    break;
                sMasterTagNames = sSource.Substring(iNext, iEnd - iNext);
                iNext = iEnd + 1;

                // Skip the next field.
                iEnd = sSource.IndexOf('\t', iNext);
                if (iEnd < 0)
                    break;
                iNext = iEnd + 1;

                // Tag names.
                iEnd = sSource.IndexOf('\t', iNext);
                if (iEnd < 0)
                    break;
                sMasterData = sSource.Substring(iNext, iEnd - iNext);
                // iNext is left on the tab after field 6, not past it, because the loop below
                // searches from iNext + 1 each time. Its four searches land on the tabs after
                // fields 7 to 10.
                iNext = iEnd;

                // Skip four more fields.
                for (k = 0; k < 4; k++)
                {
                    iNext = sSource.IndexOf('\t', iNext+1);
                    if (iNext < 0)
                        break;
                }
                if (iNext < 0)
                    break;
                iNext++;

                // The symbol name ends the line.
                iEnd = sSource.IndexOf('\n', iNext);
                if (iEnd < 0)
                    break;
                sSlaveData = sSource.Substring(iNext, iEnd - iNext);
                iNextNLIdx = iEnd + 1;

                // Originals are saved in line order, starting at tdDest.SymbolOffset.
                // UndoPasteSymbols restores them to consecutive offsets in that same order.
                if (!bRedo)
                {
                    // Save undo data before overwriting with new data.
                    Network.Symbol orig = Program.Network.FindSymbol(tdDest.StationID, tdDest.sModuleID, tdDest.BaseIndex, tdDest.SymbolOffset + iEmptyEntriesSkipped);
                    if (orig == null)
                    {
                        Program.Bug();
                        return false;
                    }
                    undoData.Add(new Network.Symbol(orig));
                }

                // Update the symbol in memory.
                Program.Network.UpdateSymbol(tdDest.StationID,
                    tdDest.sModuleID,
                    bDestMaster,
                    tdDest.BaseIndex,
                    tdDest.SymbolOffset + iEmptyEntriesSkipped,
                    sSlaveData,
                    // Empty comment and tag names are passed as null.
                    String.IsNullOrEmpty(sMasterTagNames) ? null : sMasterTagNames,
                    String.IsNullOrEmpty(sMasterData) ? null : sMasterData);

                // The first line writes to the row found for tdDest. Each later line moves to the
                // next visible sibling row while the memory offset advances by one. Rows and
                // offsets stay paired only while the visible siblings are consecutive symbols.
                if (iEmptyEntriesSkipped != 0)
                {
                    // Move to next visible row.
                    stDst = treeListView1.GetNextVisibleSiblingNode(stDst);
                    if (stDst == null)
                    {
                        Program.Bug();
                        return false;
                    }
                }

                // Update symbol fields in the media mapping view.
                stDst.Cells[destCol].Text = sSlaveData;
                // The field passed as the comment is shown in the MasterComment or SlaveComment column,
                // and an empty one leaves that cell as it was. The destination column itself
                // receives the symbol name.
                if (!string.IsNullOrEmpty(sMasterTagNames))
                {
                    ColNum col = bDestMaster ? ColNum.MasterComment : ColNum.SlaveComment;
                    stDst.Cells[(int)col].Text = sMasterTagNames;
                }
                stDst.Selected = true;
                if (bRedo)
                {
                    treeListView1.EnsureNodeVisible(stDst);
                }
                Rectangle r = stDst.Item.Bounds;
                treeListView1.Invalidate(r);

                // Delete old master data or old slave data if paste with cut.
                if (moveOp)
                {
                    // Validate access to element that should contain old data.
                    if (iEmptyEntriesSkipped >= clipData.TagList.Count)
                    {
                        Program.Bug();
                        break;
                    }
                    TagData tdSrc = clipData.TagList[iEmptyEntriesSkipped];

                    // Determine if source range direction and destination range direction as same
                    // when the operation is on the same base address.
                    bool bSameDir = false;
                    // When moving inside one base address, a source offset inside the destination
                    // range from tdDest.SymbolOffset to tdDest.SymbolOffset + iItemsPasted - 1 was
                    // already overwritten by this paste, so it is not cleared. Example:
                    // destination offset 2 with 3 items covers offsets 2 to 4. A source at offset
                    // 3 is kept and a source at offset 0 is cleared.
                    if (bMoveInSameBaseAddr &&
                        tdSrc.SymbolOffset >= tdDest.SymbolOffset &&
                        tdSrc.SymbolOffset <= tdDest.SymbolOffset + iItemsPasted - 1)
                    {
                        // This symbol did not need to be updated as it was hit once by the paste.
                        bSameDir = true;
                    }

                    if (!bSameDir)
                    {
                        Program.Network.UpdateSymbol(tdSrc.StationID,
                            tdSrc.sModuleID,
                            bOrigMaster,
                            tdSrc.BaseIndex,
                            tdSrc.SymbolOffset,
                            "",// Clear symbol name
                            "", // Clear symbol comment
                            "");// Clear tag names
                        // Update view too (it may be a different module).
                        ViewUpdateSymbol(tdSrc);
                    }
                }

                iSymDst++;
                iEmptyEntriesSkipped++;
            }

            // With clipboard data, the number of lines processed must equal clipData.Count.
            // Without it, iItemsPasted is 0 and only the line ending is checked.
            if (!bEndOfLine ||
                (iItemsPasted > 0 && iItemsPasted != iEmptyEntriesSkipped))
            {
                // Some error in received data.
                string sErr = getString("M141", "Error: Invalid drop data format");
                Program.MainForm.StatusBarMessage(sErr, true);
                treeListView1.Focus();
                return false;
            }

            // Since we selected more than one, the status bar should synchronse now.
            Program.MainForm.ValidateNetwork();

            string sMsg;
            // A single line uses the singular message. Any other count is formatted into the {0}
            // of the plural one.
            if (iEmptyEntriesSkipped == 1)
            {
                if (moveOp)
                {
                    sMsg = getString("M142", "Symbol moved");
                }
                else
                {
                    sMsg = getString("M143", "Symbol pasted");
                }
            }
            else
            {
                string sMsgFmt;
                if (moveOp)
                {
                    sMsgFmt = getString("M144", "{0} symbols moved");
                }
                else
                {
                    sMsgFmt = getString("M145", "{0} symbols pasted");
                }
                sMsg = String.Format(sMsgFmt, iEmptyEntriesSkipped);
            }
            Program.MainForm.StatusBarMessage(sMsg, false);

            // Focus on listview so the user can navigate from the new selection.
            treeListView1.Focus();
            return true;
        }


        /// <summary>
        /// Undo of DoPasteSymbols().
        /// </summary>
        /// <param name="a"></param>
        /// <returns></returns>
        protected bool UndoPasteSymbols(object a)
        {
            Action action = a as Action;
            TagData tdDest = action.Param1 as TagData;
            SRIOClipboardData clipData = action.Param2 as SRIOClipboardData;
            string origText = action.Param3 as string;
            int origCol = (int)action.Param4;
            bool moveOp = (bool)action.Param5;
            List<Network.Symbol> undoData = action.UndoData as List<Network.Symbol>;

            if (undoData == null)
            {
                Program.Bug();
                return true;
            }
            // Param4 is the destination column of the paste. bOrigMaster here therefore has the
            // same value as bDestMaster in DoPasteSymbols and picks the side the saved originals
            // go back to. bDestMaster here equals the paste's bOrigMaster, which is the side a cut
            // cleared.
            bool bOrigMaster = origCol != (int)ColNum.SlaveSymbol;
            bool bDestMaster = (clipData != null && clipData.Column != (int)ColNum.SlaveSymbol);

            // Clone tag data object so it can be freely changed.
            TagData td = new TagData(tdDest);

            // Every exit after this point must reach EndUpdate. The early return below calls it,
            // and the breaks fall through to it.
            treeListView1.BeginUpdate();

            // Clear the entire listview selection for now.
            treeListView1.ClearSelectedNodes();

            // First set the symbols to there original values.
            foreach (Network.Symbol sym in undoData)
            {
                // Saved symbols go back to consecutive offsets from tdDest.SymbolOffset, in the
                // order DoPasteSymbols saved them.
                if (bOrigMaster)
                {
                    Program.Network.UpdateSymbol(td.StationID,
                        td.sModuleID, true,
                        td.BaseIndex,
                        td.SymbolOffset,
                        sym.MasterName,
                        sym.MasterComment,
                        sym.MasterTagNames);
                }
                else
                {
                    Program.Network.UpdateSymbol(td.StationID,
                        td.sModuleID, false,
                        td.BaseIndex,
                        td.SymbolOffset,
                        sym.SlaveName,
                        sym.SlaveComment,
                        sym.SlaveTagNames);
                }
                // Update the media mapping view (this may refresh a collapsed, non-visible control view).
                TreeListView.Node node = ViewFindNode(td);
                if (node == null)
                {
                    // Should have found it even if no visible.
                    Program.Bug();
                    break;
                }
                // Keep all edits visible, even through collapses.
                treeListView1.EnsureNodeVisible(node);

                // Update the symbol name, comment and tag names fields in the media mapping view.
                ViewUpdateSymbol(td);

                td.SymbolOffset++;
            }

            List<TagData> srcTagList = null;
            if (clipData != null)
            {
                srcTagList = clipData.TagList;
            }

            // Now undo any data deletions from a cut.
            if (moveOp)
            {
                // Skip the header line.
                int iNext = origText.IndexOf('\n');
                if (iNext < 0)
                {
                    Program.Bug();
                    treeListView1.EndUpdate();
                    return true;
                }
                iNext++;

                string sMasterData = null;
                string sMasterTagNames = null;
                string sSlaveData = null;
                int iEnd, k;
                // DoPasteSymbols rejects a cut without clipboard data, so srcTagList is set here.
                // The pasted text is parsed with the same 12-field layout and paired line by line
                // with srcTagList in order. Unlike the paste, empty fields are passed as empty
                // strings, matching the empty strings the cut wrote.
                foreach (TagData t in srcTagList)
                {
                    if (iNext >= origText.Length)
                    {
                        break;
                    }

                    // Skip the line number.
                    iNext = origText.IndexOf('\t', iNext);
                    if (iNext < 0)
                        break;
                    iNext++;

                    // Skip three fields that are already known.
                    iEnd = origText.IndexOf('\t', iNext);
                    if (iEnd < 0)
                        break;
                    iNext = iEnd + 1;
                    iEnd = origText.IndexOf('\t', iNext);
                    if (iEnd < 0)
                        break;
                    iNext = iEnd + 1;
                    iEnd = origText.IndexOf('\t', iNext);
                    if (iEnd < 0)
                        break;
                    iNext = iEnd + 1;

                    // Symbol comment.
                    iEnd = origText.IndexOf('\t', iNext);
                    if (iEnd < 0)
                        break;
                    sMasterTagNames = origText.Substring(iNext, iEnd - iNext);
                    iNext = iEnd + 1;

                    // Skip the next field.
                    iEnd = origText.IndexOf('\t', iNext);
                    if (iEnd < 0)
                        break;
                    iNext = iEnd + 1;

                    // Tag names.
                    iEnd = origText.IndexOf('\t', iNext);
                    if (iEnd < 0)
                        break;
                    sMasterData = origText.Substring(iNext, iEnd - iNext);
                    iNext = iEnd;

                    // Skip four more fields.
                    for (k = 0; k < 4; k++)
                    {
                        iNext = origText.IndexOf('\t', iNext + 1);
                        if (iNext < 0)
                            break;
                    }
                    if (iNext < 0)
                        break;
                    iNext++;

                    // The symbol name ends the line.
                    iEnd = origText.IndexOf('\n', iNext);
                    if (iEnd < 0)
                        break;
                    sSlaveData = origText.Substring(iNext, iEnd - iNext);
                    iNext = iEnd + 1;

                    // Restore the source symbol.
                    Program.Network.UpdateSymbol(t.StationID,
                        t.sModuleID,
                        bDestMaster,
                        t.BaseIndex,
                        t.SymbolOffset,
                        sSlaveData,
                        sMasterTagNames,
                        sMasterData);

                    // Update the media mapping view.
                    ViewUpdateSymbol(t);
                }
            }

            if (srcTagList != null)
            {
                // Re-select the symbols that went back into the source.
                // This may include symbols that were not active before the undo.
                foreach (TagData t in srcTagList)
                {
                    TreeListView.Node node = ViewFindSymbol(t);
                    if (node == null)
                    {
                        // We should have found it even if not visible when collapsed.
                        Program.Bug();
                        break;
                    }
                    treeListView1.EnsureNodeVisible(node);
                    node.Selected = true;
                }
            }

            treeListView1.EndUpdate();

            // Since we selected more than one, the status bar should synchronse now.
            Program.MainForm.ValidateNetwork();

            treeListView1.Focus();
            UpdateIsModified();
            return true;
        }


        /// <summary>
        /// Pastes a base address into the manager or RIO base address column.
        /// A StationID of -1 stands for the diagnostic flags address.
        /// </summary>
        /// <param name="a"></param>
        /// <returns></returns>
        protected bool DoPasteBaseAddress(object a)
        {
            // Param2 is either SRIOClipboardData from an internal cut or copy, or plain clipboard
            // text. Param3 supplies the address whenever Param2 is not text.
            Action action = a as Action;
            TagData tdDest = action.Param1 as TagData;
            SRIOClipboardData clipData = action.Param2 as SRIOClipboardData;
            string sClipText = null;
            if (clipData == null)
            {
                sClipText = action.Param2 as string;
            }
            string sAddress = action.Param3 as string;
            int destCol = (int)action.Param4;
            bool moveOp = (bool)action.Param5;
            bool bMasterAdds = destCol == (int)ColNum.MasterAdds;
            bool bRedo = (action.UndoData != null);
            bool bDiagFlags = tdDest.StationID == -1;

            if (action.Command != Action.Commands.PasteBaseAddress ||
                (destCol != (int)ColNum.MasterAdds && destCol != (int)ColNum.SlaveAdds) ||
                (moveOp && clipData == null))
            {
                Program.Bug();
                return false;
            }

            // Record the current address for undo.
            if (!bRedo)
            {
                // The old address is stored as the undo data. As in the symbol paste, a non-null
                // UndoData marks a redo, and the address is not recorded again.
                if (bDiagFlags)
                {
                    action.UndoData = Program.Network.sDiagFlagAdds;
                }
                else
                {
                    Network.Symbol symbol = Program.Network.FindSymbol(tdDest.StationID, tdDest.sModuleID, tdDest.BaseIndex, tdDest.SymbolOffset);
                    if (symbol == null)
                    {
                        Program.Bug();
                        return false;
                    }
                    action.UndoData = bMasterAdds ? symbol.MasterAddress : symbol.SlaveAddress;
                }
            }

            // Determine the new address.
            string sNewAdds = null;
            if (clipData != null)
            {
                sNewAdds = sAddress;
            }
            else if (sClipText != null)
            {
                // The text must be a header, one data row and a trailing '\n'. For example,
                // "hdr\nrow\n" splits into three parts, the last one empty. Any other number of
                // parts is rejected.
                string[] lines = sClipText.Split('\n');
                if (lines.Length != 3)
                {
                    Program.Bug("Invalid CF_PG5_INTERNAL format [1]");
                    return false;
                }
                string[] fields = lines[1].Split('\t');
                if (fields.Length != 12)
                {
                    Program.Bug("Invalid CF_PG5_INTERNAL format [2]");
                    return false;
                }
                // The row uses the 12-field layout of a symbol paste line. Field 11 is used when
                // it is not empty; otherwise field 3 is used.
                string sFallbackAdds = fields[3];
                string sPrimaryAdds = fields[11];
                if (sPrimaryAdds.Length > 0)
                {
                    sNewAdds = sPrimaryAdds;
                }
                else
                {
                    sNewAdds = sFallbackAdds;
                }
            }
            else
            {
                sNewAdds = sAddress;
            }
            if (sNewAdds == null)
            {
                Program.Bug();
                return false;
            }

            // Make change in memory and in the view.
            TreeListView.Node node = null;
            if (bDiagFlags)
            {
                Program.Network.sDiagFlagAdds = sNewAdds;
                ViewUpdateDiagnosticFlags();
                // The diagnostic flags row sits at a fixed position under the root.
                // UndoPasteBaseAddress uses the same path.
                node = rootNode.ChildNodes[0].ChildNodes[0].ChildNodes[0];
            }
            else
            {
                Program.Network.UpdateBaseAddress(tdDest.StationID,
                    tdDest.sModuleID,
                    bMasterAdds,
                    tdDest.BaseIndex,
                    sNewAdds);
                ViewUpdateBaseAddress(tdDest, bMasterAdds);
                node = ViewFindSymbol(tdDest);
            }

            // Select the pasted base address.
            if (node != null)
            {
                treeListView1.ClearSelectedNodes();
                int iCol = bMasterAdds ? (int)ColNum.MasterAdds : (int)ColNum.SlaveAdds;
                if (node.Cells.Count <= iCol)
                {
                    Program.Bug();
                    return false;
                }
                TreeListView.Node.Cell cell = node.Cells[iCol];
                treeListView1.EnsureCellVisible(cell);
                node.Selected = true;
                cell.Focused = true;
            }

            // Clear the source base address if paste with cut.
            if (moveOp)
            {
                TagData tdSrc = clipData.TagData;
                // Columns before Dir belong to the manager side. UndoPasteBaseAddress
                // applies the same test when it restores the source.
                bool bSrcMaster = clipData.Column < (int)ColNum.Dir;
                Program.Network.UpdateBaseAddress(tdSrc.StationID,
                    tdSrc.sModuleID,
                    bSrcMaster,
                    tdSrc.BaseIndex,
                    "");
                ViewUpdateBaseAddress(tdSrc, bSrcMaster);
            }

            Program.MainForm.ValidateNetwork();
            treeListView1.Focus();
            return true;
        }


        /// <summary>
        /// Undo of DoPasteBaseAddress().
        /// </summary>
        /// <param name="a"></param>
        /// <returns></returns>
        protected bool UndoPasteBaseAddress(object a)
        {
            Action action = a as Action;
            TagData tdDest = action.Param1 as TagData;
            SRIOClipboardData clipData = action.Param2 as SRIOClipboardData;
            // Param3 holds the address that was pasted. A cut writes it back to the source, and it
            // must be non-null even for a plain paste.
            string sSrcAdds = action.Param3 as string;
            string sOrigAdds = action.UndoData as string;
            int destCol = (int)action.Param4;
            bool moveOp = (bool)action.Param5;
            bool bMasterAdds = destCol == (int)ColNum.MasterAdds;
            bool bDiagFlags = tdDest.StationID == -1;

            if (tdDest == null || sSrcAdds == null || (moveOp && clipData == null))
            {
                Program.Bug();
                return false;
            }

            // Restore the destination address.
            if (bDiagFlags)
            {
                Program.Network.sDiagFlagAdds = sOrigAdds;
                // Brings the parent of the diagnostic flags row into view before the row is
                // refreshed.
                treeListView1.EnsureNodeVisible(rootNode.ChildNodes[0].ChildNodes[0]);
                ViewUpdateDiagnosticFlags();
            }
            else
            {
                Program.Network.UpdateBaseAddress(tdDest.StationID,
                    tdDest.sModuleID,
                    bMasterAdds,
                    tdDest.BaseIndex,
                    sOrigAdds);
                ViewUpdateBaseAddress(tdDest, bMasterAdds);
            }

            // Restore the source address of a cut.
            if (moveOp && clipData != null)
            {
                TagData tdSrc = clipData.TagData;
                bool bSrcMaster = clipData.Column < (int)ColNum.Dir;
                Program.Network.UpdateBaseAddress(tdSrc.StationID,
                    tdSrc.sModuleID,
                    bSrcMaster,
                    tdSrc.BaseIndex,
                    sSrcAdds);
                ViewUpdateBaseAddress(tdSrc, bSrcMaster);
            }

            // Select the restored base address.
            TreeListView.Node node = null;
            TreeListView.Node.Cell cell = null;
            treeListView1.ClearSelectedNodes();
            if (bDiagFlags || clipData == null)
            {
                node = rootNode.ChildNodes[0].ChildNodes[0].ChildNodes[0];
                cell = node.Cells[(int)ColNum.MasterAdds];
                treeListView1.EnsureCellVisible(cell);
            }
            // When clipboard data exists, this branch replaces the node and cell chosen above. The
            // selection then ends on the source address cell rather than the destination.
            if (clipData != null)
            {
                node = ViewFindSymbol(clipData.TagData);
                if (node == null)
                {
                    Program.Bug();
                    return false;
                }
                bool bSrcMaster = clipData.Column < (int)ColNum.Dir;
                int iCol = bSrcMaster ? (int)ColNum.MasterAdds : (int)ColNum.SlaveAdds;
                if (node.Cells.Count <= iCol)
                {
                    Program.Bug();
                    return false;
                }
                cell = node.Cells[iCol];
            }
            else if (bDiagFlags)
            {
                node = rootNode.ChildNodes[0].ChildNodes[0].ChildNodes[0];
                cell = node.Cells[(int)ColNum.MasterAdds];
            }
            treeListView1.EnsureCellVisible(cell);
            node.Selected = true;
            cell.Focused = true;

            Program.MainForm.ValidateNetwork();
            treeListView1.Focus();
            return true;
        }


        #endregion


        #region Selection


        /// <summary>
        /// Ctrl+A selects all symbols of the focused module or base address.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Control && !e.Shift && !e.Alt && e.KeyCode == Keys.A)
            {
                TreeListView.Node node = treeListView1.FocusedNode;
                if (node != null)
                {
                    TagData td = node.Tag as TagData;
                    if (td != null)
                    {
                        // A module node has a module ID and BaseIndex -1. Child 0 is never
                        // selected; selection starts at index 1.
                        if (!string.IsNullOrEmpty(td.sModuleID) && td.BaseIndex == -1)
                        {
                            // Module node: select all its children.
                            treeListView1.BeginUpdate();
                            // Only non-symbol rows are deselected, so symbols already selected
                            // elsewhere stay selected.
                            DeselectNonSymbolNodes();
                            // The module is expanded first so that the children being selected are
                            // shown rows.
                            node.Expanded = true;
                            TreeListView.Node parent = node;
                            for (int i = 1; i < parent.ChildNodes.Count; i++)
                            {
                                node = parent.ChildNodes[i];
                                node.Selected = true;
                            }
                            treeListView1.EndUpdate();
                            e.Handled = true;
                            return;
                        }
                        // A base address or symbol row selects its siblings from index 1 under the
                        // same parent. The node is looked up again from its TagData.
                        if (td.BaseIndex != -1)
                        {
                            node = ViewFindNode(td);
                            if (node == null)
                            {
                                Program.Bug();
                                e.Handled = true;
                                return;
                            }
                            treeListView1.BeginUpdate();
                            DeselectNonSymbolNodes();
                            TreeListView.Node parent = node.ParentNode;
                            for (int i = 1; i < parent.ChildNodes.Count; i++)
                            {
                                node = parent.ChildNodes[i];
                                node.Selected = true;
                            }
                            treeListView1.EndUpdate();
                            e.Handled = true;
                            return;
                        }
                    }
                }
                // This is reached when nothing is focused, when the node has no TagData, or when
                // it is neither a module nor a row with a base index.
                string sErr = getString("M146", "Error: Ctrl+A ignored, not on a symbol");
                Program.MainForm.StatusBarMessage(sErr, true);
                e.Handled = true;
            }
        }


        /// <summary>
        /// Deselects all selected nodes that are not symbols.
        /// </summary>
        protected void DeselectNonSymbolNodes()
        {
            // A row counts as a symbol when its TagData has a SymbolOffset other than -1. Rows
            // without TagData are deselected too. A selected item whose Tag is not a node stops
            // the pass.
            foreach (ListViewItem item in treeListView1.SelectedItems)
            {
                TreeListView.Node node = item.Tag as TreeListView.Node;
                if (node == null)
                {
                    Program.Bug();
                    return;
                }
                TagData td = node.Tag as TagData;
                if (td == null || td.SymbolOffset == -1)
                {
                    node.Selected = false;
                }
            }
        }


        #endregion


        #region Tag names


        /// <summary>
        /// Shows the tag names of the selected symbols for editing.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnSymbolTagNames(object sender, EventArgs e)
        {
            if (treeListView1.SelectedItems.Count == 0)
            {
                Program.Bug();
                return;
            }
            ColNum iSelCell = (ColNum)treeListView1.SelectedCellIndex;
            // Every selected cell index before Dir counts as the manager side.
            bool bMaster = iSelCell < ColNum.Dir;
            bool bEditWithDC = false;
            bool bReadOnly = Program.Network.IsReadOnly;
            List<TagData> symbols = new List<TagData>();
            List<string> tagNames = new List<string>();

            // Rows with SymbolOffset -1 are skipped. The dialog is read-only if the network or any
            // selected station is read-only.
            foreach (ListViewItem item in treeListView1.SelectedItems)
            {
                TreeListView.Node node = (TreeListView.Node)item.Tag;
                TagData td = (TagData)node.Tag;
                if (td.SymbolOffset == -1)
                {
                    continue;
                }
                symbols.Add(td);

                Network.Station station = Program.Network.FindStationID(td.StationID);
                if (station == null)
                {
                    Program.Bug();
                    return;
                }
                if (station.IsReadOnly)
                {
                    bReadOnly = true;
                }
                if (!bMaster && !Network.IsDataTransferID(td.sModuleID))
                {
                    bEditWithDC = true;
                }

                Network.Symbol sym = Program.Network.FindSymbol(td.StationID, td.sModuleID, td.BaseIndex, td.SymbolOffset);
                if (sym == null)
                {
                    Program.Bug();
                    return;
                }

                // Collect the distinct tag names of all selected symbols.
                string sTagNames = bMaster ? sym.MasterTagNames : sym.SlaveTagNames;
                // Names are split on ',' and compared ignoring case. The first spelling seen is
                // kept and empty entries are dropped. Example: "A,b,,a" followed by "B" gives A
                // and b.
                foreach (string sTag in sTagNames.Split(','))
                {
                    if (sTag.Length == 0)
                    {
                        continue;
                    }
                    bool bNew = true;
                    foreach (string sKnown in tagNames)
                    {
                        if (string.Compare(sTag, sKnown, StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            bNew = false;
                            break;
                        }
                    }
                    if (bNew)
                    {
                        tagNames.Add(sTag);
                    }
                }
            }
            if (symbols.Count == 0)
            {
                Program.Bug();
                return;
            }

            TagNamesForm form = new TagNamesForm();
            form.TagNames = tagNames;
            form.bReadOnly = bReadOnly;
            form.bMasterSymbols = bMaster;
            form.bEditWithDC = bEditWithDC;
            if (form.ShowDialog(this) != DialogResult.OK)
            {
                return;
            }
            if (form.bReadOnly)
            {
                Program.Bug();
                return;
            }

            // NodeTextBuilder is shared, so it is reset before use. Names are joined with ',' and
            // no spaces, so A and b give "A,b". Every selected symbol then gets this same combined
            // list.
            NodeTextBuilder.Length = 0;
            foreach (string sTag in tagNames)
            {
                if (NodeTextBuilder.Length > 0)
                {
                    NodeTextBuilder.Append(',');
                }
                NodeTextBuilder.Append(sTag);
            }
            string sNewTagNames = NodeTextBuilder.ToString();

            Action action = new Action();
            action.Command = Action.Commands.EditTagNames;
            action.Param1 = symbols;
            action.Param2 = sNewTagNames;
            action.Param3 = bMaster;
            // The action enters the undo history only when the first run succeeds. The same method
            // serves as the redo handler.
            if (DoEditTagNames(action))
            {
                string sDesc = getString("M147", "Edit Tag Names");
                Program.MainForm.UndoRedoManager.AddAction(action, sDesc,
                    new UndoRedoManager.UndoHandler(UndoEditTagNames),
                    new UndoRedoManager.RedoHandler(DoEditTagNames));
            }
        }


        /// <summary>
        /// Sets the tag names of all symbols in Action.Param1.
        /// </summary>
        /// <param name="a"></param>
        /// <returns></returns>
        protected bool DoEditTagNames(object a)
        {
            Action action = a as Action;
            List<TagData> symbols = action.Param1 as List<TagData>;
            string sTagNames = action.Param2 as string;
            bool bMaster = (bool)action.Param3;
            if (symbols == null || sTagNames == null)
            {
                Program.Bug();
                return false;
            }

            // If this is not a redo, record the current tag names and selection.
            bool bRedo = (action.UndoData != null);
            if (!bRedo)
            {
                // Old tag names are stored in the same order as symbols. UndoEditTagNames pairs
                // them back by index, so both lists must keep equal length and order.
                List<string> undoData = new List<string>(symbols.Count);
                foreach (TagData td in symbols)
                {
                    Network.Symbol sym = FindSymbol(td);
                    if (sym == null)
                    {
                        Program.Bug();
                        return false;
                    }
                    undoData.Add(bMaster ? sym.MasterTagNames : sym.SlaveTagNames);
                }
                action.UndoData = undoData;
                GetSelectedCellForUndo(action);
            }

            treeListView1.BeginUpdate();
            foreach (TagData td in symbols)
            {
                // Name and comment are passed as null, and only the tag names argument carries a
                // value.
                Program.Network.UpdateSymbol(td.StationID, td.sModuleID, bMaster, td.BaseIndex, td.SymbolOffset, null, null, sTagNames);
            }
            if (bRedo)
            {
                ReselectEditTagNameSymbols(action);
            }
            treeListView1.EndUpdate();
            return true;
        }


        /// <summary>
        /// Undo of DoEditTagNames().
        /// </summary>
        /// <param name="a"></param>
        /// <returns></returns>
        protected bool UndoEditTagNames(object a)
        {
            Action action = a as Action;
            List<TagData> symbols = action.Param1 as List<TagData>;
            string sTagNames = action.Param2 as string;
            bool bMaster = (bool)action.Param3;
            List<string> undoData = action.UndoData as List<string>;
            if (symbols == null || sTagNames == null || undoData == null)
            {
                Program.Bug();
                return false;
            }

            treeListView1.BeginUpdate();
            int i = 0;
            foreach (TagData td in symbols)
            {
                string sOrigTagNames = undoData[i++];
                Program.Network.UpdateSymbol(td.StationID, td.sModuleID, bMaster, td.BaseIndex, td.SymbolOffset, null, null, sOrigTagNames);
            }
            ReselectEditTagNameSymbols(action);
            treeListView1.EndUpdate();
            UpdateIsModified();
            return true;
        }


        /// <summary>
        /// Selects the symbols whose tag names were edited.
        /// </summary>
        /// <param name="action"></param>
        protected void ReselectEditTagNameSymbols(Action action)
        {
            treeListView1.ClearSelectedNodes();
            List<TagData> symbols = action.Param1 as List<TagData>;
            if (symbols == null)
            {
                Program.Bug();
                return;
            }
            foreach (TagData td in symbols)
            {
                TreeListView.Node node = ViewFindSymbol(td);
                if (node == null)
                {
                    Program.Bug();
                    return;
                }
                treeListView1.EnsureNodeVisible(node);
                node.Selected = true;
            }
            SelectUndoCell(action);
        }


        #endregion


        #region Delete commands


        /// <summary>
        /// Returns true if the focused cell is a base address.
        /// </summary>
        /// <returns></returns>
        protected bool IsBaseAddressSelected()
        {
            TreeListView.Node node = treeListView1.FocusedNode;
            if (node != null && treeListView1.FocusedCell != null)
            {
                TagData td = node.Tag as TagData;
                // A base address row has a base index and SymbolOffset -1. The MasterAdds column
                // always counts. For a data transfer module any column counts; otherwise only
                // SlaveAdds counts. DeleteBaseAddress applies the same column rules, and the two
                // must stay in step.
                if (td != null && td.BaseIndex != -1 && td.SymbolOffset == -1)
                {
                    ColNum col = (ColNum)treeListView1.FocusedCell.Index;
                    if (col == ColNum.MasterAdds)
                    {
                        return true;
                    }
                    if (Network.IsDataTransferID(td.sModuleID) || col == ColNum.SlaveAdds)
                    {
                        return true;
                    }
                }
            }
            return false;
        }


        /// <summary>
        /// Deletes the focused base address and records the action for undo.
        /// </summary>
        protected void DeleteBaseAddress()
        {
            TreeListView.Node node = treeListView1.FocusedNode;
            if (node == null || treeListView1.FocusedCell == null)
            {
                Program.Bug();
                return;
            }
            TagData td = node.Tag as TagData;
            if (td == null || td.BaseIndex == -1 || td.SymbolOffset != -1)
            {
                Program.Bug();
                return;
            }

            ColNum col = (ColNum)treeListView1.FocusedCell.Index;
            Network.Symbol symbol = FindSymbol(td);
            if (symbol == null || !symbol.IsBaseSymbol)
            {
                Program.Bug();
                return;
            }

            bool masterData;
            // An empty address returns here without recording an undo action.
            if (col == ColNum.MasterAdds)
            {
                // Nothing to delete.
                if (symbol.MasterAddress.Length == 0)
                {
                    return;
                }
                masterData = true;
            }
            else if (Network.IsDataTransferID(td.sModuleID) || col == ColNum.SlaveAdds)
            {
                // Nothing to delete.
                if (symbol.SlaveAddress.Length == 0)
                {
                    return;
                }
                masterData = false;
            }
            else
            {
                Program.Bug();
                return;
            }

            Action action = new Action();
            action.Command = Action.Commands.DeleteBaseAddress;
            action.Param1 = td;
            action.Param2 = col;
            action.Param3 = masterData;
            if (DoDeleteBaseAddress(action))
            {
                string sDesc;
                if (masterData)
                {
                    sDesc = getString("M148", "Delete Manager Base Address");
                }
                else
                {
                    sDesc = getString("M149", "Delete RIO Base Address");
                }
                Program.MainForm.UndoRedoManager.AddAction(action, sDesc,
                    new UndoRedoManager.UndoHandler(UndoDeleteBaseAddress),
                    new UndoRedoManager.RedoHandler(DoDeleteBaseAddress));
            }
        }


        /// <summary>
        /// Sets the base address field to empty.
        /// </summary>
        /// <param name="a"></param>
        /// <returns></returns>
        protected bool DoDeleteBaseAddress(object a)
        {
            return deleteBaseAddress(a, false);
        }


        /// <summary>
        /// Undo Delete key press.
        /// Overwrite the deleted base address.
        /// </summary>
        /// <param name="a"></param>
        /// <returns></returns>
        protected bool UndoDeleteBaseAddress(object a)
        {
            return deleteBaseAddress(a, true);
        }


        /// <summary>
        /// Deletes or restores original base address.
        /// </summary>
        /// <param name="a"></param>
        /// <param name="bUndo"></param>
        /// <returns></returns>
        protected bool deleteBaseAddress(object a, bool bUndo)
        {
            Action action = a as Action;
            TagData td = action.Param1 as TagData;
            bool masterData = (bool)action.Param3;

            Network.Symbol symbol = FindSymbol(td);
            if (symbol == null || !symbol.IsBaseSymbol)
            {
                Program.Bug();
                return false;
            }

            string sAdds = null;
            // Each do records the address present at that moment, so a redo captures it again.
            // Undo clears UndoData after use, so a second undo without a redo in between fails the
            // null check.
            if (bUndo)
            {
                sAdds = action.UndoData as string;
                if (sAdds == null)
                {
                    Program.Bug();
                    return false;
                }
                action.UndoData = null;
            }
            else
            {
                sAdds = "";
                action.UndoData = masterData ? symbol.MasterAddress : symbol.SlaveAddress;
            }

            // Make change in memory.
            Program.Network.UpdateBaseAddress(td.StationID,
                td.sModuleID,
                masterData,
                td.BaseIndex,
                sAdds);

            // Fix up any symbols that disappear from the display.
            ViewUpdateBaseAddress(td, masterData);

            if (bUndo)
            {
                EndUndo(action);
            }
            else
            {
                EndDo(action);
            }

            return true;
        }


        #endregion


        #region Add watch window



        /// <summary>
        /// Show the variables from the selection in the Watch window
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnAddToWatchWindow(object sender, EventArgs e)
        {
            List<string> items = new List<string>(treeListView1.SelectedItems.Count);
            ColNum iSelCell = (ColNum)treeListView1.SelectedCellIndex;

            foreach (ListViewItem item in treeListView1.SelectedItems)
            {
                TreeListView.Node node = (TreeListView.Node)item.Tag;
                TagData td = (TagData)node.Tag;
                // Base address rows and header rows have a negative SymbolOffset.
                if (td.SymbolOffset < 0)
                {
                    // Do not try to add base addresses or media mapping tree header nodes.
                    continue;
                }
                Network.Symbol sym = Program.Network.FindSymbol(td.StationID, td.sModuleID, td.BaseIndex, td.SymbolOffset);
                if (sym == null)
                {
                    // Should have worked. Ignore bug
                    continue;
                }
                // iSelCell is one value for all rows. A selected cell at Dir or later
                // therefore skips every row, and the empty-list error follows.
                if (iSelCell >= ColNum.Dir)
                {
                    // Watch Window can only watch from the master.
                    continue;
                }
                // Only the manager name is sent, and it is added through Program.sMasterPath.
                items.Add(sym.MasterName);
            }
            if (items.Count == 0)
            {
                string sErr = getString("M150", "No manager symbols are marked");
                Program.MainForm.Error(sErr);
                return;
            }
            if (!Utils.AddSymbolsToWatchWindow(Program.sMasterPath, items))
            {
                string sErr = getString("M151", "Failed to add symbols to the Watch Window");
                Program.MainForm.Error(sErr);
                return;
            }
        }


        #endregion


        #region Dispose

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion
    }
}
