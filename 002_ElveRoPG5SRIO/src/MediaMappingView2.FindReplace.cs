/*
 * Undo and redo handlers and user-interface handlers for the media mapping tree: restoring deleted
 * data transfer arrays, changing transfer rates, cross-reference lookup, find, find-and-replace,
 * and building drag payloads. Transfer-rate and find-and-replace edits are packed into an Action:
 * its Param fields hold the inputs and UndoData holds what is needed to reverse them. The Do
 * method applies the edit, and only a successful edit is handed to the main form's UndoRedoManager
 * with matching undo and redo delegates. Find and replace use the tree's focused cell as a cursor:
 * FindNext moves forward from it, ReplaceNext edits it first, and ReplaceAll repeats ReplaceNext
 * while the replaceAllActions list gathers the edits into one compound action. The fields
 * bSelectionChanged and findWrapped carry search state between calls coming from the find dialogs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using ElveRo.PG5;
using ElveRo.PG5.LanguageManagement;

using static TreeListView;

namespace ElveRo.PG5.SRIO
{
    public partial class MediaMappingView2 : System.Windows.Forms.UserControl, ISRIOView, ILanguage
    {
        /// <summary>
        /// Recreates data transfer arrays from an Action whose Param1 holds their TagData and whose
        /// UndoData holds the removed modules, paired by list index. Each array is rebuilt through
        /// the network, given back its old ModuleID and symbol list, and appended under its station
        /// node. The rebuilt nodes end up selected.
        /// </summary>
        protected bool UndoDeleteDataTransferArray(object a)
        {
            Action action = (Action)a;

            List<TagData> tagDataList = action.Param1 as List<TagData>;
            bool bCut = (bool)action.Param2;
            List<Network.Module> dtaList = action.UndoData as List<Network.Module>;
            // The two lists are read in step by index, so a count mismatch would pair a tag with
            // the wrong module or run past the end of the module list.
            if (tagDataList == null || dtaList == null || tagDataList.Count != dtaList.Count)
            {
                Program.Bug();
                return false;
            }

            // Rendering is suspended and the old selection is cleared, so that after the loop only
            // the restored arrays are shown as selected.
            treeListView1.BeginUpdate();
            treeListView1.ClearSelectedNodes();

            bool bStatus = true;
            int dtaIndex = 0;
            foreach (TagData tagData in tagDataList)
            {
                Network.Station station = Program.Network.FindStationID(tagData.StationID);
                if (station == null) { bStatus = false; break; }

                Node stationNode = ViewFindStationNode(station.StationID);
                if (stationNode == null) { bStatus = false; break; }

                Network.Module dta = dtaList[dtaIndex];
                dtaIndex++;

                // The first symbol decides the direction: the analogue and digital input modes
                // give mode 1, and every other mode falls through to the output value 0.
                Network.Symbol symbol = dta.Symbols[0];
                int mode = 0;  // Output
                if (symbol.Mode == Network.Symbol.Modes.AnalogueInput || symbol.Mode == Network.Symbol.Modes.DigitalInput)
                {
                    mode = 1;   // Input
                }

                // Get the Data Type from the symbol name (e.g. DTA.DigitalOutput, DTA.DigitalInput etc.)
                string s = symbol.MasterName;
                // The data type is the text after the last dot. For "DTA.DigitalOutput",
                // LastIndexOf gives 3, ix becomes 4, and the substring is "DigitalOutput". An ix
                // of -1 (no dot) or 0 (leading dot) is rejected.
                int ix = s.LastIndexOf('.');
                if (ix <= 0) { bStatus = false; break; }
                ix++;
                string sDtaType = s.Substring(ix, s.Length - ix);

                // The module is built fresh from the symbol's type and media count. The old module
                // object is used only as the source of its ID and symbols.
                Network.Module dtaNew = Program.Network.CreateDataTransferModule(station.StationID, symbol.Type, symbol.NumberOfMedia, mode, sDtaType);
                if (dtaNew == null) { bStatus = false; break; }

                // Reusing the stored ModuleID and symbol list gives the recreated array the same
                // identity and contents that later actions and TagData lookups expect.
                dtaNew.ModuleID = tagData.sModuleID;
                dtaNew.Symbols = dta.Symbols;

                // The index equals the current child count, or 0 when the station has no children
                // yet, so the array is added after the station's existing children.
                int ixChild = 0;
                if (stationNode.ChildNodes != null)
                {
                    ixChild = stationNode.ChildNodes.Count;
                }

                Node dtaNode = AddModule(stationNode, station, dtaNew, ixChild);
                if (dtaNode == null) { bStatus = false; break; }

                // Each restored node is focused, selected and scrolled into view. When several
                // arrays are restored, the last one keeps the focus.
                if (dtaNode.Item != null)
                {
                    dtaNode.Item.Focused = true;
                    dtaNode.Item.Selected = true;
                    dtaNode.Item.EnsureVisible();
                }
            }

            // EndUpdate runs before the failure check, so a loop that stops early with break still
            // leaves the tree redrawing.
            treeListView1.EndUpdate();

            if (!bStatus)
            {
                Program.Bug();
                return false;
            }

            return true;
        }

        /// <summary>
        /// Opens the external cross-reference dialog for the symbol in the focused cell.
        /// Master-side columns use the master PLC file, and slave-side columns use the station's
        /// own file.
        /// </summary>
        private void OnCrossReferenceList(object sender, EventArgs e)
        {
            if (treeListView1.FocusedItem == null || treeListView1.FocusedCell == null)
            {
                Program.Bug();
                return;
            }

            Node node = (Node)treeListView1.FocusedItem.Tag;
            if (node == null || !(node.Tag is TagData))
            {
                Program.Bug();
                return;
            }

            TagData tagData = (TagData)node.Tag;

            // Columns up to and including MasterComment count as the master side, and higher
            // indexes count as the slave side.
            bool bMaster = (treeListView1.FocusedCell.Index <= (int)ColNum.MasterComment);

            Network.Symbol symbol = null;
            string sPlcFilePath = null;

            // The root row has no network symbol behind it, so only master columns are valid there
            // and a temporary Symbol is built from the row's cell texts.
            if (tagData.StationID == -1) // "RIO" root node
            {
                if (!bMaster)
                {
                    Program.Bug();
                    return;
                }

                symbol = new Network.Symbol();
                symbol.MasterName = node.Cells[(int)ColNum.MasterSymbol].Text;
                // A root row with an empty master symbol name has nothing to cross-reference, so
                // the handler returns quietly without reporting a bug.
                if (string.IsNullOrEmpty(symbol.MasterName))
                {
                    return;
                }

                symbol.Type = node.Cells[(int)ColNum.MasterType].Text;
                symbol.MasterAddress = node.Cells[(int)ColNum.MasterAdds].Text;
                symbol.MasterComment = node.Cells[(int)ColNum.MasterComment].Text;

                sPlcFilePath = Program.sMasterPath;
            }
            else  // Childnode
            {
                Network.Station station = Program.Network.FindStationID(tagData.StationID);
                Network.Module module = Program.Network.FindModule(tagData.StationID, tagData.sModuleID);
                if (station == null || module == null || tagData.BaseIndex < 0)
                {
                    Program.Bug();
                    return;
                }

                // The entry at BaseIndex itself is skipped, so offset 0 maps to the next entry.
                // For example, BaseIndex 4 with SymbolOffset 2 reads Symbols[7].
                int ix = tagData.BaseIndex + tagData.SymbolOffset + 1;
                symbol = module.Symbols[ix];

                sPlcFilePath = bMaster ? Program.sMasterPath : station.FilePath;
            }

            if (symbol == null || sPlcFilePath == null)
            {
                Program.Bug();
                return;
            }

            // The cross-reference data is read from a file with the same path and name as the PLC
            // file but with the .pcd extension.
            string sfpPcdFile = Path.ChangeExtension(sPlcFilePath, ".pcd");

            ElveRo.PG5.Build.Sasm52.PCDSYM2 pcdsym2;
            pcdsym2 = new ElveRo.PG5.Build.Sasm52.PCDSYM2();
            // The type byte depends only on whether the symbol's type text is exactly "R".
            // Address, name and comment are then taken from the same side as the focused column.
            pcdsym2.Type = (byte)(symbol.Type == "R" ? 5 : 3);
            pcdsym2.sExpression = bMaster ? symbol.MasterAddress : symbol.SlaveAddress;
            pcdsym2.SymbolName = bMaster ? symbol.MasterName : symbol.SlaveName;
            pcdsym2.Comment = bMaster ? symbol.MasterComment : symbol.SlaveComment;
            pcdsym2.Flags = 1;
            // The dialog is owned by this control's window handle, and the symbol record is passed
            // by reference.
            ElveRo.PG5.Build.Sasm52.PcdCreateXrefDlg(this.Handle, sfpPcdFile, ref pcdsym2, "_RIO Symbols.sy5");
        }

        /// <summary>
        /// Collects the selected transfer ranges, shows the rate dialog filled with the rate of the
        /// first range, and applies the chosen rate to every range as one undoable action.
        /// </summary>
        private void OnTransferRate(object sender, EventArgs e)
        {
            if (treeListView1.SelectedItems.Count == 0) return;

            int numStations;
            int numModules;
            // A null list aborts quietly, while an empty list means nothing usable was selected
            // and triggers the information message below.
            List<TagData> tagDataList = GetSelectedTransferRanges(out numStations, out numModules);
            if (tagDataList == null) return;

            if (tagDataList.Count == 0)
            {
                string sText = getString("M071", "Please select the RIOs, modules or data transfer arrays whose transfer rate you want to change.");
                string sCaption = getString("M072", "Transfer Rate");
                MessageBox.Show(this, sText, sCaption, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            // Take the transfer rate from the FIRST module - e.g. DIs
            TagData tagData = tagDataList[0];
            // The dialog's starting value comes from the base symbol of the first range only. The
            // other ranges may hold different rates until the new value is applied.
            Network.Module module = Program.Network.FindModule(tagData.StationID, tagData.sModuleID);
            if (module == null) { Program.Bug(); return; }
            Network.Symbol baseSymbol = module.Symbols[tagData.BaseIndex];

            TransferRateForm transferRateForm = new TransferRateForm();
            transferRateForm.NumStations = numStations;
            transferRateForm.NumModules = numModules;
            transferRateForm.NumTransferItems = tagDataList.Count;
            transferRateForm.TransferRate = baseSymbol.TransferRate;

            // The action is registered with the undo manager only when DoModifyTransferRates
            // reports success. A cancelled dialog changes nothing.
            if (transferRateForm.ShowDialog(this) == DialogResult.OK)
            {
                Action action = new Action();
                action.Command = Action.Commands.ModifyTransferRates;
                action.Param1 = tagDataList;
                action.Param2 = transferRateForm.TransferRate;

                if (DoModifyTransferRates(action))
                {
                    string s = getString("M073", "Modify Transfer Rates");
                    Program.MainForm.UndoRedoManager.AddAction(action, s, UndoModifyTransferRates, DoModifyTransferRates);
                }
            }
        }

        /// <summary>
        /// Applies Param2 as the transfer rate to every range in Param1. On the first run it also
        /// records each old rate in UndoData and the current selection in Param3. On a later run,
        /// with UndoData already set, it acts as a redo and restores the recorded selection.
        /// </summary>
        protected bool DoModifyTransferRates(object a)
        {
            Action action = (Action)a;

            List<TagData> tagDataList = action.Param1 as List<TagData>;
            int transferRate = (int)action.Param2;
            List<TagData> markedCellNodes = action.Param3 as List<TagData>;

            if (action.Command != Action.Commands.ModifyTransferRates || tagDataList == null)
            {
                Program.Bug(); return false;
            }

            List<int> undoTransferRateList = null;

            // UndoData is null only before the action has run once, so its presence marks a redo.
            bool bRedo = (action.UndoData != null);
            if (!bRedo)
            {
                // Do/Redo
                undoTransferRateList = new List<int>();
                action.UndoData = undoTransferRateList;

                // Set the Undo selected cell
                action.Param3 = GetSelectedTagData();
                // The focused cell is stored in the action, so that undo and redo can put the
                // cursor back where it was when the change was made.
                GetSelectedCellForUndo(action);
            }
            else
            {
                // Undo/Redo
                treeListView1.ClearSelectedNodes();
                // A redo without a recorded selection is reported, and the rate update still goes
                // ahead.
                if (markedCellNodes == null) Program.Bug();
            }

            foreach (TagData tagData in tagDataList)
            {
                if (!bRedo)
                {
                    // Do/Redo
                    Network.Symbol symbol = Program.Network.FindSymbol(tagData.StationID, tagData.sModuleID, tagData.BaseIndex, tagData.SymbolOffset);
                    if (symbol == null)
                    {
                        Program.Bug();
                        break;
                    }
                    // The old rates are stored in the same order as tagDataList, so
                    // UndoModifyTransferRates can restore them by position.
                    undoTransferRateList.Add(symbol.TransferRate);
                }

                // If the network refuses an update, the loop stops there and any ranges before it
                // keep the new rate. The method still returns true.
                if (!Program.Network.UpdateTransferRate(tagData.StationID, tagData.sModuleID, tagData.BaseIndex, transferRate))
                {
                    break;
                }

                ViewUpdateSymbol(tagData);
            }

            if (bRedo)
            {
                // Undo/Redo
                // Set the Redo selected cells
                foreach (TagData tagData in markedCellNodes)
                {
                    Node node = ViewFindNode(tagData);
                    if (node != null)
                    {
                        treeListView1.EnsureNodeVisible(node);
                        node.Selected = true;
                    }
                }

                // Set the Redo selected cell
                SelectUndoCell(action);
            }

            // Data transfer IDs are reassigned after every rate change, and
            // UndoModifyTransferRates does the same.
            Program.Network.AssignDataTransferIDs(0);

            return true;
        }

        /// <summary>
        /// Restores the old transfer rates recorded by DoModifyTransferRates, paired with
        /// tagDataList by position, then reselects the rows and the focused cell that were recorded
        /// on the first run.
        /// </summary>
        protected bool UndoModifyTransferRates(object a)
        {
            Action action = (Action)a;

            List<TagData> tagDataList = action.Param1 as List<TagData>;
            List<int> transferRateList = action.UndoData as List<int>;
            List<TagData> markedCellNodes = action.Param3 as List<TagData>;

            if (action.Command != Action.Commands.ModifyTransferRates || tagDataList == null ||
                transferRateList == null || markedCellNodes == null)
            {
                Program.Bug();
                return false;
            }

            treeListView1.BeginUpdate();
            treeListView1.ClearSelectedNodes();

            int ix = 0;
            foreach (TagData tagData in tagDataList)
            {
                // The running index pairs each range with the rate saved for it. For example, the
                // third TagData gets transferRateList[2].
                int transferRate = transferRateList[ix++];

                if (!Program.Network.UpdateTransferRate(tagData.StationID, tagData.sModuleID, tagData.BaseIndex, transferRate))
                {
                    break;
                }

                ViewUpdateSymbol(tagData);
            }

            // Set the Redo selected cells
            foreach (TagData tagData in markedCellNodes)
            {
                Node node = ViewFindNode(tagData);
                if (node != null)
                {
                    treeListView1.EnsureNodeVisible(node);
                    node.Selected = true;
                }
            }

            // Set the Redo selected cell
            SelectUndoCell(action);

            treeListView1.EndUpdate();

            Program.Network.AssignDataTransferIDs(0);

            return true;
        }

        /// <summary>
        /// Creates the find dialog on first use, wires it to FindNext, and reuses the same instance
        /// afterwards, either focusing it or showing it again.
        /// </summary>
        private void OnFind(object sender, EventArgs e)
        {
            bSelectionChanged = false;
            if (findForm == null)
            {
                // Resetting bSelectionChanged here means only selection changes made while the
                // dialog is open force a restart of a selection-only search.
                findForm = new FindForm2();
                findForm.DoFindNextHandler = FindNext;
            }

            if (findForm.IsDisposed)
            {
                Program.Bug();
                return;
            }

            if (findForm.Visible)
            {
                findForm.Focus();
            }
            else
            {
                findForm.Show(this);
            }
        }

        /// <summary>
        /// Creates the find-and-replace dialog once, with handlers for find, replace, replace-all
        /// and the selection check, and reuses it on later calls.
        /// </summary>
        private void OnFindAndReplace(object sender, EventArgs e)
        {
            bSelectionChanged = false;
            if (findReplaceForm == null)
            {
                findReplaceForm = new FindReplaceForm();
                findReplaceForm.DoFindNextHandler = FindNext;
                findReplaceForm.DoReplaceNextHandler = ReplaceNext;
                findReplaceForm.DoReplaceAllHandler = ReplaceAll;
                findReplaceForm.IsValidSelection = EditableRowsSelected;
            }

            if (findReplaceForm.IsDisposed)
            {
                Program.Bug();
                return;
            }

            if (findReplaceForm.Visible)
            {
                findReplaceForm.Focus();
            }
            else
            {
                // The in-selection flag is set only when the dialog is shown, not when an already
                // visible dialog is just focused.
                findReplaceForm.bSelection = HasSelection();
                findReplaceForm.Show(this);
            }
        }

        /// <summary>
        /// Marks that the user changed the selection, so the next selection-only find or replace
        /// starts again from the first selected row.
        /// </summary>
        private void OnItemSelectionChanged(object sender, ListViewItemSelectionChangedEventArgs e)
        {
            bSelectionChanged = true;
        }

        /// <summary>
        /// Searches forward from the focused cell for sText and focuses the first matching cell. It
        /// returns false and sets findWrapped when the end of the list is reached. With the
        /// Selection option, rows that are not selected are skipped and the current selection is
        /// kept.
        /// </summary>
        public bool FindNext(bool bStart, string sText, FindForm2.FindOption findOptions)
        {
            Program.MainForm.StatusBarMessage(null, false);

            // If this view was not showing, switch to it.
            if (!this.Visible)
            {
                // The search is tied to this view, so the media mapping view is brought forward
                // before any cell is focused.
                Program.MainForm.OnViewMediaMapping(this, EventArgs.Empty);
            }

            bool bSelection = ((findOptions & FindForm2.FindOption.Selection) != 0);
            bool bReplace = ((findOptions & FindForm2.FindOption.FindAndReplace) != 0);

            if (bSelection)
            {
                // The selected cells search is separate from the Find and Replace "Search in Selection" itself
                if (bSelectionChanged)
                {
                    bSelectionChanged = false;
                    bStart = true;      // Start on the first of the selected rows
                }
            }

            // The focused cell is the search cursor. Without one, the search starts from the root
            // row's first cell.
            Node.Cell findCell = treeListView1.FocusedCell;

            if (findCell == null)
            {
                findCell = rootNode.Cells[0];
            }

            // On a fresh search the wrap flag is reset. Outside selection mode the selection is
            // cleared, because each match will select only its own row.
            if (bStart)
            {
                findWrapped = false;

                if (!bSelection)
                {
                    treeListView1.ClearSelectedNodes();
                }

                // Get the focused node and it's Symbol Name cell
                if (bStart)
                {
                    if (bSelection)
                    {
                        // The first selected Node
                        if (treeListView1.SelectedItems.Count == 0)
                        {
                            findCell = treeListView1.FocusedCell;
                        }
                        else
                        {
                            Node findNode = treeListView1.SelectedItems[0].Tag as Node;
                            if (findNode == null || findNode.Cells.Count < 1)
                            {
                                Program.Bug(); return false;
                            }

                            findCell = findNode.Cells[0];
                        }
                    }
                }
            }

            // After a previous search hit the end, the next call starts again from the root's
            // first cell, which makes the search wrap.
            if (findWrapped)
            {
                // Search from start after a wrap
                findCell = rootNode.Cells[0];
                findWrapped = false;
            }

            if (findCell == null)
            {
                return false;
            }

            int ixText;

            while (findCell != null)
            {
                // The cursor is moved before comparing, so the cell the search starts from is
                // never matched again. This is why ReplaceNext edits the focused cell itself
                // before calling here.
                findCell = treeListView1.GetNextCell(findCell);
                if (findCell == null)
                {
                    // Wrap
                    break;
                }

                if (bSelection)
                {
                    // In selection mode, cells whose row is not selected are passed over rather
                    // than ending the search.
                    if (!findCell.OwnerNode.Selected)
                    {
                        continue;
                    }
                }

                if (compareCell(findCell, sText, findOptions, out ixText))
                {
                    // Outside selection mode, a match replaces the selection with the matching
                    // row. In selection mode the user's selected rows stay as they are.
                    if (!bSelection)
                    {
                        treeListView1.ClearSelectedNodes();
                        findCell.OwnerNode.Selected = true;
                    }

                    treeListView1.EnsureCellVisible(findCell);
                    findCell.Focused = true;

                    treeListView1.Focus();

                    return true;
                }
            }

            // The next call will restart from the top. The status message depends on whether the
            // search is a replace search and whether it is limited to the selection.
            findWrapped = true;

            string sText2;
            if (bReplace)
            {
                if (bSelection)
                {
                    sText2 = getString("M074", "Find and Replace: End of selection");
                }
                else
                {
                    sText2 = getString("M075", "Find and Replace: Searched to end of list");
                }
            }
            else
            {
                sText2 = getString("M076", "Find: Searched to end of list");
            }

            Program.MainForm.StatusBarMessage(sText2, true);

            return false;
        }

        // Compare a cell text to a search text.  Return true if the text was found and ixText is the index into the cell text.
        private bool compareCell(Node.Cell cell, string findText, FindForm2.FindOption findOptions, out int ixText)
        {
            // The offset is -1 on every path that returns false, so callers may use it only after
            // a true result.
            ixText = -1;

            string cellText = cell.Text;
            if (string.IsNullOrEmpty(cellText))
            {
                return false;
            }

            // During find-and-replace, only cells edited with a text box can match, so the replace
            // step never touches cells of any other editor kind.
            if ((findOptions & FindForm2.FindOption.FindAndReplace) != 0) // Find and Replace
            {
                if (cell.Editor != Editor.TextBox)
                {
                    // Only edit columns are valid for Find and Replace
                    return false;
                }
            }

            // Without the All flag, the cell's column must match one of the six column flags set
            // in the options. Any other column never matches.
            if ((findOptions & FindForm2.FindOption.All) == 0)
            {
                // Just find in the selected columns
                FindForm2.FindOption findCol = FindForm2.FindOption.All;
                switch ((ColNum)cell.Index)
                {
                    case ColNum.MasterSymbol: findCol = FindForm2.FindOption.MasterSymbol; break;
                    case ColNum.MasterAdds: findCol = FindForm2.FindOption.MasterAddress; break;
                    case ColNum.MasterComment: findCol = FindForm2.FindOption.MasterComment; break;
                    case ColNum.SlaveSymbol: findCol = FindForm2.FindOption.SlaveSymbol; break;
                    case ColNum.SlaveAdds: findCol = FindForm2.FindOption.SlaveAddress; break;
                    case ColNum.SlaveComment: findCol = FindForm2.FindOption.SlaveComment; break;
                    default: return false;
                }

                if ((findOptions & findCol) == 0)
                {
                    // This is not one of the column(s) selected to search in
                    return false;
                }
            }

            // MatchCase chooses between the culture-aware case-sensitive comparison and the
            // case-insensitive one. Only the first occurrence in the cell is found.
            ixText = cellText.IndexOf(findText, (findOptions & FindForm2.FindOption.MatchCase) != 0 ? StringComparison.CurrentCulture : StringComparison.CurrentCultureIgnoreCase);
            if (ixText < 0)
            {
                return false;
            }

            // Match word only
            if ((findOptions & FindForm2.FindOption.MatchWord) == 0)
            {
                return true;
            }

            char ch;
            // A whole-word match needs a non-word character on both sides, where word characters
            // are letters, digits and underscores. For example, "AB" in "X_AB" fails on the
            // underscore before it, and "AB" in "AB+1" passes because '+' follows it.
            if (ixText > 0)
            {
                ch = cellText[ixText - 1];
                if (Char.IsLetterOrDigit(ch) || ch == '_')
                {
                    return false;
                }
            }

            // A match that runs to the end of the cell text has no character after it, so it
            // counts as a whole word.
            int ixNext = ixText + findText.Length;
            if (ixNext >= cellText.Length)
            {
                return true;
            }

            ch = cellText[ixNext];
            if (Char.IsLetterOrDigit(ch) || ch == '_')
            {
                return false;
            }

            return true;
        }

        // Replace the text in the focused cell if it matches, then find the next occurrence.
        public bool ReplaceNext(bool bStart, string sText, string sNewText, FindForm2.FindOption findOptions)
        {
            // Clears the previous status message before replacing the focused cell and moving on.
            Program.MainForm.StatusBarMessage(null, false);

            // If this view was not showing, switch to it.
            if (!this.Visible)
            {
                Program.MainForm.OnViewMediaMapping(this, EventArgs.Empty);
            }

            bool bSelection = ((findOptions & FindForm2.FindOption.Selection) != 0);

            if (bSelection)
            {
                // The selected cells search is separate from the Find and Replace "Search in Selection" itself
                if (bSelectionChanged)
                {
                    bSelectionChanged = false;
                    bStart = true;      // Start on the first of the selected rows
                }
            }

            string textMessage;

            // If at the start, see if the selected cells are all valid, if so, restart
            if (bStart)
            {
                // At the start of a selection-only replace, the selection must contain only symbol
                // rows. The first selected row's first cell is then focused and found, so that
                // cell is never replaced on this first call.
                if (bSelection)
                {
                    if (!EditableRowsSelected())
                    {
                        textMessage = getString("M077", "Error: Invalid selection for Find and Replace");
                        Program.MainForm.StatusBarMessage(textMessage, true);
                        return false;
                    }

                    // Find the first
                    Node findNode = treeListView1.SelectedItems[0].Tag as Node;
                    if (findNode == null || findNode.Cells.Count < 1) { Program.Bug(); return false; }
                    findNode.Cells[0].Focused = true;

                    // The restarted search returns here. The actual replacing begins on the next
                    // call, when the found cell is focused.
                    return FindNext(bStart, sText, findOptions);
                }
            }

            // Get the focused node and it's Symbol Name cell
            Node.Cell findCell = treeListView1.FocusedCell;

            int ixText;

            // The focused cell is replaced only if it still matches. compareCell then gives the
            // match offset that replaceText needs.
            if (findCell != null && findCell.Editor != Editor.None)
            {
                if (compareCell(findCell, sText, findOptions, out ixText))
                {
                    // Replace it on the screen
                    replaceText(findCell, sText, sNewText, ixText);
                }
            }

            // After any replacement, the search moves on to the next match. Its result tells
            // ReplaceAll whether to keep going.
            return FindNext(bStart, sText, findOptions);
        }

        // Check that the selected row(s) are valid (non watermark) before starting a "Selection only" search / replace.
        // Return true if all the selected row(s) are valid (no watermark cells selected), false if none are selected.
        public bool EditableRowsSelected()
        {
            // An empty selection counts as invalid, so a selection-only replace with nothing
            // selected ends with the error message.
            if (treeListView1.SelectedItems.Count == 0)
            {
                return false;
            }

            foreach (ListViewItem item in treeListView1.SelectedItems)
            {
                Node findNode = item.Tag as Node;
                if (findNode == null)
                {
                    Program.Bug();
                    return false;
                }

                TagData tagData = findNode.Tag as TagData;
                // Rows without TagData, or with a negative SymbolOffset, are not single symbol
                // rows and make the whole selection invalid.
                if (tagData == null || tagData.SymbolOffset < 0)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Builds the new cell text and applies it as a FindAndReplace action. The action is
        /// registered on its own, or collected into the ReplaceAll batch while replaceAllActions is
        /// not null.
        /// </summary>
        private bool replaceText(Node.Cell findCell, string sText, string sNewText, int ixText)
        {
            // The shared builder is reset before use. For example, the cell text "Motor1" with
            // sText "Motor" at offset 0 and the new text "Pump" becomes "Pump1".
            ScratchTextBuilder.Length = 0;
            ScratchTextBuilder.Append(findCell.Text);
            ScratchTextBuilder.Remove(ixText, sText.Length);
            ScratchTextBuilder.Insert(ixText, sNewText);
            string sTextNew = ScratchTextBuilder.ToString();

            TagData tagData = findCell.OwnerNode.Tag as TagData;
            if (tagData == null)
            {
                Program.Bug(); return false;
            }

            // The action records the row, the column index and both the old and the new text, so
            // undo and redo can set either text without searching again.
            Action action = new Action();
            action.Command = Action.Commands.FindAndReplace;
            action.Param1 = tagData;
            action.Param2 = findCell.Index;
            action.Param3 = findCell.Text;
            action.Param4 = sTextNew;

            if (DoFindAndReplace(action))
            {
                // During ReplaceAll each single action is kept for the compound action instead of
                // being registered, so one undo step reverses the whole batch.
                if (replaceAllActions != null)
                {
                    replaceAllActions.Add(action);
                }
                else
                {
                    string s = getString("M078", "Find and Replace");
                    Program.MainForm.UndoRedoManager.AddAction(action, s, UndoFindAndReplace, DoFindAndReplace);
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// The do/redo entry point: it writes Param4, the new text.
        /// </summary>
        private bool DoFindAndReplace(object a)
        {
            return findAndReplace(a, false);
        }

        /// <summary>
        /// The undo entry point: it writes Param3, the old text.
        /// </summary>
        private bool UndoFindAndReplace(object a)
        {
            return findAndReplace(a, true);
        }

        /// <summary>
        /// Writes either the new or the old text of a FindAndReplace action into the network.
        /// Address columns go through the base address update and symbol or comment columns through
        /// the symbol update. The display and the network validation are then refreshed.
        /// </summary>
        private bool findAndReplace(object a, bool bUndo)
        {
            Action action = (Action)a;
            if (action.Command != Action.Commands.FindAndReplace)
            {
                Program.Bug(); return false;
            }

            TagData tagData = (TagData)action.Param1;
            int ixColNum = (int)action.Param2;
            string sTextOld = (string)action.Param3;
            string sTextNew = (string)action.Param4;

            // bDoUndoRedo is true only on a non-undo run where UndoNodeTagData is already set,
            // which distinguishes a redo from the first do.
            bool bDoUndoRedo = !bUndo && action.UndoNodeTagData != null;

            if (action.UndoNodeTagData == null)
            {
                // Do or Redo - Record the "Focused" item before update
                GetSelectedCellForUndo(action);
            }

            if (bUndo || bDoUndoRedo)
            {
                // Must clear selected nodes - multi cell update causes unwanted selected cells
                treeListView1.ClearSelectedNodes();
            }

            // Column indexes below 6 are treated as the master side, and higher indexes as the
            // slave side.
            bool bMaster = (ixColNum < 6);

            bool bMasterSym = (ixColNum == (int)ColNum.MasterSymbol || ixColNum == (int)ColNum.SlaveSymbol);
            bool bAddress = (ixColNum == (int)ColNum.MasterAdds || ixColNum == (int)ColNum.SlaveAdds);
            bool bComment = (ixColNum == (int)ColNum.MasterComment || ixColNum == (int)ColNum.SlaveComment);

            if (!bMasterSym && !bAddress && !bComment)
            {
                Program.Bug();
                return false;
            }

            string sMasterSymbol = null;
            string sMasterAdds = null;
            string sMasterComment = null;
            // Only the one field matching the column gets the text. The other two stay null when
            // passed to the network update.
            string sNewText = bUndo ? sTextOld : sTextNew;

            if (bMasterSym)
            {
                sMasterSymbol = sNewText;
            }
            else if (bAddress)
            {
                sMasterAdds = sNewText;
            }
            else if (bComment)
            {
                sMasterComment = sNewText;
            }

            if (bUndo || bDoUndoRedo)
            {
                SelectUndoCell(action);
            }

            // Only base rows, with a base index and no symbol offset, carry an editable address.
            // Any other row makes the address update fail.
            if (bAddress)
            {
                // Base Address
                if (tagData.BaseIndex == -1 || tagData.SymbolOffset != -1)
                {
                    Program.Bug();
                    return false;
                }

                if (!Program.Network.UpdateBaseAddress(tagData.StationID, tagData.sModuleID, bMaster, tagData.BaseIndex, sMasterAdds))
                {
                    Program.Bug();
                    return false;
                }
            }
            else
            {
                // Symbol Name or Comment
                if (!Program.Network.UpdateSymbol(tagData.StationID, tagData.sModuleID, bMaster, tagData.BaseIndex, tagData.SymbolOffset, sMasterSymbol, sMasterComment, null))
                {
                    Program.Bug();
                    return false;
                }
            }

            // Update the display
            ViewUpdateSymbol(tagData);

            // The modified state is recomputed only on undo.
            if (bUndo)
            {
                UpdateIsModified();
            }

            // Every edit is followed by a validation of the whole network and by a return of focus
            // to the tree.
            Program.MainForm.ValidateNetwork();

            treeListView1.Focus();

            return true;
        }

        /// <summary>
        /// Sets replaceAllActions so that each replacement is collected rather than registered.
        /// ReplaceNext then repeats until no further match is found, and all collected edits become
        /// one compound FindAndReplaceAll action. The status bar shows the count.
        /// </summary>
        private bool ReplaceAll(bool bStart, string sText, string sNewText, FindForm2.FindOption findOptions)
        {
            replaceAllActions = new List<Action>();
            int nReplaced = 0;

            if (bStart)
            {
                // A fresh replace-all starts from the master symbol cell of the first tree node.
                treeListView1.Nodes[0].Cells[(int)ColNum.MasterSymbol].Focused = true;
            }

            // bStart is true only on the first call, so later calls continue from the cell found
            // last.
            while (ReplaceNext(bStart, sText, sNewText, findOptions))
            {
                bStart = false;
                nReplaced++;
            }

            if (nReplaced > 0)
            {
                // The loop counts calls that found a next match, which can differ from the number
                // of edits actually recorded. A mismatch is reported through Program.Bug.
                if (nReplaced != replaceAllActions.Count)
                {
                    Program.Bug();
                }

                // Find and Replace All
                Action multiAction = new Action();
                multiAction.Command = Action.Commands.FindAndReplaceAll;
                multiAction.Param1 = replaceAllActions;

                string s = getString("M079", "Find and Replace All");
                Program.MainForm.UndoRedoManager.AddAction(multiAction, s, UndoFindAndReplaceAll, RedoFindAndReplaceAll);
            }
            else
            {
                replaceAllActions.Clear();
            }

            // Clearing the field returns replaceText to registering each replacement on its own.
            replaceAllActions = null;

            string textBase = getString("M080", "Find and Replace: {0} item(s) replaced");
            string message = string.Format(textBase, nReplaced);

            Program.MainForm.StatusBarMessage(message, false);

            return true;
        }

        /// <summary>
        /// Reapplies every recorded replacement in order with rendering suspended, then restores
        /// each recorded focus. The last action's cell ends up focused.
        /// </summary>
        protected bool RedoFindAndReplaceAll(object a)
        {
            Action multiAction = a as Action;
            List<Action> actionList = multiAction.Param1 as List<Action>;

            treeListView1.BeginUpdate();

            foreach (Action action in actionList)
            {
                findAndReplace(action, false);
            }

            // Set the Redo selected cells
            foreach (Action action in actionList)
            {
                SelectUndoCell(action);
            }

            treeListView1.EndUpdate();

            return true;
        }

        /// <summary>
        /// Restores the old text of every recorded replacement, then the recorded cells, inside one
        /// BeginUpdate and EndUpdate pair.
        /// </summary>
        protected bool UndoFindAndReplaceAll(object a)
        {
            Action multiAction = a as Action;
            List<Action> actionList = multiAction.Param1 as List<Action>;

            treeListView1.BeginUpdate();

            foreach (Action action in actionList)
            {
                findAndReplace(action, true);
            }

            // Set the Undo selected cells
            foreach (Action action in actionList)
            {
                SelectUndoCell(action);
            }

            treeListView1.EndUpdate();

            return true;
        }

        /// <summary>
        /// Starts a drag of the focused selection. The payload is chosen from the focused column
        /// and the kind of row: base address, data transfer array or module row, symbol column, or
        /// comment column. Anything else shows an error in the status bar.
        /// </summary>
        private void OnItemDrag(object sender, ItemDragEventArgs e)
        {
            hoverNode = null;

            // A drag with Alt held, or with any button other than the left one, is ignored.
            if ((ModifierKeys & Keys.Alt) != 0)
            {
                return;
            }

            // Only handle left drags
            if (e.Button != MouseButtons.Left)
            {
                return;
            }

            ColNum colNum = (ColNum)(treeListView1.FocusedCell.Index);

            DataObject da = null;
            bool bStatus = false;

            TagData tagData = treeListView1.FocusedNode.Tag as TagData;
            if (tagData != null)
            {
                bool bBaseAddress = false;

                // Address columns drag a single base address, and only on module or data transfer
                // array rows, which have a base index and no symbol offset.
                if (colNum == ColNum.MasterAdds || colNum == ColNum.SlaveAdds)
                {
                    if (tagData.BaseIndex >= 0 && tagData.SymbolOffset == -1)
                    {
                        // Only for Module and Data Transfer Array base address
                        bStatus = GetBaseAddress(treeListView1.FocusedCell, out da, false);
                        bBaseAddress = true;
                    }
                }

                if (!bBaseAddress)
                {
                    // A row without a base index that belongs to a station is a module row. Data
                    // transfer arrays and ordinary modules are packed by different methods.
                    if (tagData.BaseIndex == -1 && tagData.StationID != -1)
                    {
                        if (Network.IsDataTransferID(tagData.sModuleID))
                        {
                            bStatus = GetMarkedDTAs(out da, false) > 0;
                        }
                        else
                        {
                            bStatus = GetMarkedModules(out da, false) > 0;
                        }
                    }
                    else if (colNum <= ColNum.MasterSymbol || colNum == ColNum.SlaveSymbol)
                    {
                        bStatus = GetMarkedSymbols(out da, false) > 0;
                    }
                    else if (colNum == ColNum.MasterComment || colNum == ColNum.SlaveComment)
                    {
                        bStatus = GetMarkedComments(out da, false) > 0;
                    }
                }
            }

            // A zero or negative count, or a missing data object, both end in the same status
            // message.
            if (!bStatus || da == null)
            {
                string textMessage = getString("M081", "Error: Invalid or incompatible selection, cannot drag");
                Program.MainForm.StatusBarMessage(textMessage, true);
                return;
            }

            DoDragDrop(da, DragDropEffects.Copy | DragDropEffects.Move | DragDropEffects.Link);
        }

        /// <summary>
        /// Packs one base address cell as plain text and as SRIO clipboard data holding a copy of
        /// its TagData. It fails for empty cells and for columns that are not address columns.
        /// </summary>
        protected bool GetBaseAddress(Node.Cell cell, out DataObject dataObject, bool bCut)
        {
            dataObject = null;

            if (string.IsNullOrEmpty(cell.Text))
            {
                return false;
            }

            // this is what actually gets dropped...
            dataObject = new DataObject();
            // The same text goes under both the string and the text formats, so any target that
            // accepts plain text can receive it.
            dataObject.SetData(DataFormats.StringFormat, cell.Text);
            dataObject.SetData(DataFormats.Text, cell.Text);

            TagData tagData = cell.OwnerNode.Tag as TagData;
            if (tagData == null)
            {
                Program.Bug();
                return false;
            }

            SRIOClipboardData.DataType dataType = GetRIOClipboardDataType((ColNum)cell.Index);
            if (dataType != SRIOClipboardData.DataType.MasterAddress && dataType != SRIOClipboardData.DataType.SlaveAddress)
            {
                Program.Bug(); return false;
            }

            List<TagData> tagDataList = new List<TagData>(1);
            // A copy of the TagData is stored, so later changes to the tree row do not alter the
            // dragged data.
            tagDataList.Add(new TagData(tagData));
            SRIOClipboardData data = new SRIOClipboardData(tagData, cell.Index, dataType, 1, tagDataList, bCut);

            dataObject.SetData(sSRIOClipboardData, data);

            return true;  // Must return a valid DataObject
        }

        /// <summary>
        /// Packs every selected data transfer array row, with its module, into SRIO clipboard data.
        /// It returns the count, 0 when the first row is not such an array, and -1 when a later row
        /// is not one or a row has no node or TagData.
        /// </summary>
        protected int GetMarkedDTAs(out DataObject dataObject, bool bCut)
        {
            dataObject = null;

            // Get a list of the selected Data Transfer Arrays
            List<TagData> tagDataList = null;
            List<Network.Module> dtaList = null;

            foreach (ListViewItem item in treeListView1.SelectedItems)
            {
                Node node = item.Tag as Node;
                if (node == null)
                {
                    return -1;
                }

                TagData tagData = node.Tag as TagData;
                if (tagData == null)
                {
                    return -1;
                }

                // A mixed selection is refused. For [array, array, module] the third row returns
                // -1, and for [module, array] the first row returns 0.
                if (!Network.IsDataTransferID(tagData.sModuleID) || tagData.BaseIndex != -1)
                {
                    return tagDataList == null ? 0 : -1;
                }

                // If this Module is a Data Transfer Array, allow it's inclusion in the drag list.
                // However, only the top level non-driven Modules may be selected for drag.  Children of the DTA are a subset.
                // Ditto Data Transfer Ranges.

                // Find the Module
                Network.Module dta = Program.Network.FindModule(tagData.StationID, tagData.sModuleID);
                if (dta == null)
                {
                    Program.Bug();
                    return 0;
                }

                // The lists are created lazily, and a null list is how the check above tells that
                // no array has been accepted yet.
                if (tagDataList == null)
                {
                    tagDataList = new List<TagData>();
                    dtaList = new List<Network.Module>();
                }

                tagDataList.Add(new TagData(tagData));
                dtaList.Add(dta);
            }

            if (tagDataList == null)
            {
                return 0;
            }

            // Create a data object to drag
            SRIOClipboardData clipData = new SRIOClipboardData(
                treeListView1.FocusedNode.Tag as TagData, treeListView1.FocusedCell.Index, SRIOClipboardData.DataType.DataTransferArrays, tagDataList.Count, tagDataList, bCut);
            // The modules travel with the tags in the same order, which is the pairing that
            // UndoDeleteDataTransferArray later reads by index.
            clipData.ModuleList = dtaList;

            dataObject = new DataObject();
            dataObject.SetData(sSRIOClipboardData, clipData);

            return tagDataList.Count;
        }

        /// <summary>
        /// Always returns 0 with no data object, so a drag that starts on an ordinary module row
        /// ends in OnItemDrag's error message.
        /// </summary>
        protected int GetMarkedModules(out DataObject dataObject, bool bCut)
        {
            dataObject = null;
            return 0;
        }

        /// <summary>
        /// Maps a column to its clipboard data type. Every column up to MasterSymbol counts as
        /// master symbols, and both comment columns share one type.
        /// </summary>
        protected SRIOClipboardData.DataType GetRIOClipboardDataType(ColNum colNum)
        {
            if (colNum <= ColNum.MasterSymbol)
            {
                return SRIOClipboardData.DataType.MasterSymbols;
            }

            if (colNum == ColNum.SlaveSymbol)
            {
                return SRIOClipboardData.DataType.SlaveSymbols;
            }

            if (colNum == ColNum.MasterComment || colNum == ColNum.SlaveComment)
            {
                return SRIOClipboardData.DataType.Comments;
            }

            if (colNum == ColNum.MasterAdds)
            {
                return SRIOClipboardData.DataType.MasterAddress;
            }

            if (colNum == ColNum.SlaveAdds)
            {
                return SRIOClipboardData.DataType.SlaveAddress;
            }

            return SRIOClipboardData.DataType.Unknown;
        }

        /// <summary>
        /// Packs the marked symbols in three forms: SRIO clipboard data with offsets, plain text of
        /// the names, and the CF_PG5_INTERNAL text. The three counts must agree.
        /// </summary>
        protected int GetMarkedSymbols(out DataObject dataObject, bool bCut)
        {
            dataObject = null;

            // Get the text of all the marked symbols
            string sClipText;
            // The tabbed text is used only for its count. A count of zero or less is passed
            // straight back to the caller.
            int numStatus = GetMarkedSymbols(ClipFormat.Tabbed, out sClipText);
            if (numStatus <= 0)
            {
                return numStatus;
            }

            // this is what actually gets dropped...
            dataObject = new DataObject();

            // Save the SRIO internal format - including offsets, which the tabbed form does not have
            List<TagData> tagDataList = null;
            // The tag count must equal the symbol count, or the clipboard data would describe a
            // different set of rows than the text.
            int ix = GetMarkedSymbolTags(out tagDataList);
            if (ix != numStatus || tagDataList == null)
            {
                Program.Bug(); return -1;
            }

            SRIOClipboardData.DataType dataType = GetRIOClipboardDataType((ColNum)treeListView1.FocusedCell.Index);
            if (dataType == SRIOClipboardData.DataType.Unknown)
            {
                Program.Bug(); return -1;
            }

            SRIOClipboardData clipData = new SRIOClipboardData(
                treeListView1.FocusedNode.Tag as TagData, treeListView1.FocusedCell.Index, dataType, numStatus, tagDataList, bCut);
            dataObject.SetData(sSRIOClipboardData, clipData);

            // Text formatted with "Symbol Name"
            int numStatus2 = GetMarkedSymbols(ClipFormat.Names, out sClipText);
            // The name text replaces the tabbed text in sClipText, and it is what plain-text drop
            // targets receive.
            dataObject.SetData(DataFormats.StringFormat, sClipText);
            dataObject.SetData(DataFormats.Text, sClipText);

            // Text - internal format, paste will return to SRIO if CF_PG5_INTERNAL is available.
            int numStatus3 = GetMarkedSymbols(ClipFormat.PG5Internal, out sClipText);

            dataObject.SetData("CF_PG5_INTERNAL", sClipText);

            // Any difference between the three counts means the forms disagree. The method then
            // returns -1, although the data object has already been filled.
            if (numStatus != numStatus2 || numStatus2 != numStatus3)
            {
                Program.Bug(); return -1;
            }

            // Finished building the data for dragging or clipboard
            return numStatus;
        }
    }
}
