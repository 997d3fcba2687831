/*
 * Implements the media-mapping tree's symbol commands: expanding and collapsing, refreshing
 * address cells from Program.Network, renumbering a station's data-transfer slave addresses,
 * renaming symbols from a '#' template, and deleting symbols. Each tree node's Tag is a TagData
 * (StationID, sModuleID, BaseIndex, SymbolOffset) that keys the matching station, module or symbol
 * in the model. The tree runs root, station, module, symbol, and a symbol sits at BaseIndex +
 * SymbolOffset + 1 in its module's Symbols list. Editing commands build an Action, apply it with a
 * Do method, and only on success register a Do/Undo pair with the main form's UndoRedoManager. The
 * Undo methods restore values by position from lists saved in action.UndoData.
 */
using System.Windows.Forms;
using System;
using ElveRo.PG5.LanguageManagement;
using System.Collections;
using System.Collections.Generic;

namespace ElveRo.PG5.SRIO
{
    public partial class MediaMappingView2 : UserControl, ISRIOView, ILanguage
    {
        /// <summary>
        /// Collapses the whole tree and shows the main form's wait cursor while doing it.
        /// </summary>
        private void OnCollapseAll(object sender, EventArgs e)
        {
            Program.MainForm.Cursor = Cursors.WaitCursor;
            treeListView1.CollapseAll();
            Program.MainForm.Cursor = Cursors.Default;
        }

        /// <summary>
        /// Shows one level of detail: everything is collapsed, then only the root's direct children
        /// (the station nodes) are expanded, so their module nodes appear but no symbols.
        /// </summary>
        private void OnShowModules(object sender, EventArgs e)
        {
            // With no root or no station nodes there is nothing to expand, so the cursor and the
            // tree are left untouched.
            if (rootNode == null || rootNode.ChildNodes == null || rootNode.ChildNodes.Count == 0)
                return;

            Program.MainForm.Cursor = Cursors.WaitCursor;
            // BeginUpdate/EndUpdate bracket the collapse and the expand loop so the list repaints
            // once instead of once per node.
            treeListView1.BeginUpdate();
            treeListView1.CollapseAll();
            for (int i = 0; i < rootNode.ChildNodes.Count; ++i)
            {
                TreeListView.Node node = rootNode.ChildNodes[i];
                node.Expanded = true;
            }
            // Collapsing and expanding can move the focused row out of view; it is scrolled back
            // into view and selected again.
            if (treeListView1.FocusedItem != null)
            {
                treeListView1.EnsureVisible(treeListView1.FocusedItem.Index);
                treeListView1.FocusedItem.Selected = true;
            }

            treeListView1.EndUpdate();
            Program.MainForm.Cursor = Cursors.Default;
        }
        
        /// <summary>
        /// Refreshes every menu item in contextMenuStrip1 just before it is shown by asking
        /// OnUpdateUI about the item's Name. Only items that OnUpdateUI reports on (returns true)
        /// are changed; separators and other non-menu items are skipped.
        /// </summary>
        private void OnContextMenuOpened(object sender, EventArgs e)
        {
            foreach (System.Windows.Forms.ToolStripItem item in contextMenuStrip1.Items)
            {
                ToolStripMenuItem mi = item as ToolStripMenuItem;
                if (mi != null)
                {
                    // These are the values used when OnUpdateUI reports on an item but leaves them
                    // as they are: the text stays and the item becomes disabled and unchecked.
                    string strName = null;
                    bool bEnabled = false;
                    bool bChecked = false;
                    if (OnUpdateUI(mi.Name, ref strName, ref bEnabled, ref bChecked))
                    {
                        if (strName != null)
                            mi.Text = strName;
                        mi.Enabled = bEnabled;
                        mi.Checked = bChecked;
                    }
                }
            }
        }

        /// <summary>
        /// Update the MasterAddress column after making changes to the Database.
        /// </summary>
        public void ViewUpdateMasterAddresses()
        {
            // Walks the station, module and symbol nodes and copies each symbol's MasterAddress
            // from the model into the MasterAdds cell. Stations with a negative StationID,
            // stations not found or not enabled, and modules with TransferDisabled are skipped.
            // The loop needs rootNode and its ChildNodes list to exist. Any node that does not
            // match the model stops the whole refresh at that point, so later rows keep their old
            // text.
            for (int i = 0; i < rootNode.ChildNodes.Count; ++i)
            {
                TreeListView.Node stationNode = rootNode.ChildNodes[i];
                TagData tag = stationNode.Tag as TagData;
                if (tag != null && tag.StationID >= 0 && stationNode.ChildNodes != null)
                {
                    Network.Station station = Program.Network.FindStationID(tag.StationID);
                    if (station != null && station.IsEnabled)
                    {
                        for (int j = 0; j < stationNode.ChildNodes.Count; ++j)
                        {
                            TreeListView.Node moduleNode = stationNode.ChildNodes[j];
                            // The tag variable is reused for each level; from here it holds the
                            // module node's TagData.
                            tag = moduleNode.Tag as TagData;
                            if (tag == null || tag.sModuleID == null)
                            {
                                Program.Bug();
                                return;
                            }
                            Network.Module module = Program.Network.FindModule(station.StationID, tag.sModuleID);
                            if (module == null)
                            {
                                Program.Bug();
                                return;
                            }
                            if (module.TransferDisabled)
                                continue;
                            // A SlotNumber of -1 marks a data-transfer module
                            // (UpdateSlaveAddresses checks the same rule), and its MasterSymbol
                            // cell is rebuilt with GetModuleText.
                            if (module.SlotNumber == -1)
                            {
                                moduleNode.Cells[(int)ColNum.MasterSymbol].Text = GetModuleText(module);
                            }
                            if (moduleNode.ChildNodes == null)
                            {
                                Program.Bug();
                                return;
                            }
                            for (int iSymbol = 0; iSymbol < moduleNode.ChildNodes.Count; ++iSymbol)
                            {
                                TreeListView.Node symbolNode = moduleNode.ChildNodes[iSymbol];
                                tag = symbolNode.Tag as TagData;
                                if (tag == null)
                                {
                                    Program.Bug();
                                    return;
                                }
                                // The +1 makes an offset of -1 (the base entry) map to BaseIndex
                                // itself. Example: BaseIndex 8 and SymbolOffset 2 give index 11.
                                int symbolIndex = tag.BaseIndex;
                                symbolIndex += tag.SymbolOffset + 1;
                                // Only the upper bound is checked; a result past the end of
                                // Symbols stops the refresh.
                                if (symbolIndex >= module.Symbols.Count)
                                {
                                    Program.Bug();
                                    return;
                                }
                                Network.Symbol symbol = module.Symbols[symbolIndex];
                                symbolNode.Cells[(int)ColNum.MasterAdds].Text = symbol.MasterAddress;
                                // Only the row's own bounds are invalidated, so only the changed
                                // row repaints. Nodes with no list item are skipped.
                                if (symbolNode.Item != null)
                                    treeListView1.Invalidate(symbolNode.Item.Bounds);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Renumbers the slave addresses of the data-transfer arrays of one selected station. It
        /// checks the selection, shows RenumAddsForm2 with the station's current settings, writes
        /// the chosen addressing mode and base addresses to the station, then runs
        /// DoRenumberSlaveAddresses and registers it for undo.
        /// </summary>
        public void OnRenumberSlaveAddresses(object sender, EventArgs e)
        {
            Network.Station station = null;
            bool bNotValidSelected = false;

            // If the view is hidden it is brought up first. The request still counts as invalid,
            // so the user sees the message and makes a selection in the view that is now visible.
            if (!this.Visible)
            {   //  Force the Media Mapping View
                Program.MainForm.OnViewMediaMapping(sender, e);
                bNotValidSelected = true;
            }

            // Exactly one focused item is required; a focused item with other selected rows is
            // rejected.
            if (treeListView1.FocusedItem == null || treeListView1.SelectedItems.Count > 1)
            {
                bNotValidSelected = true;
            }
            else
            {
                // Direct casts are used, so the focused item's Tag must be a TreeListView.Node
                // whose Tag is a TagData or null.
                TreeListView.Node node = (TreeListView.Node)treeListView1.FocusedItem.Tag;
                TagData tag = (TagData)node.Tag;
                if (tag == null)
                {
                    bNotValidSelected = true;
                }
                else
                {
                    station = Program.Network.FindStationID(tag.StationID);
                    // The station must exist, have a program and own at least one data-transfer
                    // array; otherwise there is nothing to renumber.
                    if (station == null || !station.HasProgram)
                    {
                        bNotValidSelected = true;
                    }
                    else if (station.DataTransfers == null || station.DataTransfers.Count == 0)
                    {
                        bNotValidSelected = true;
                    }
                }
            }
            if (bNotValidSelected)
            {
                string strMessage = getString("M152", "Please select a single RIO with Data Transfer Arrays in the Media Mapping view.");
                string strTitle = getString("M047", "Renumber RIO Data Transfer Addresses");
                MessageBox.Show(Program.MainForm, strMessage, strTitle, MessageBoxButtons.OK, MessageBoxIcon.Information);
                this.Focus();
                return;
            }

            // GetSlaveAddressInfo is called once for registers ("R") and once for flags ("F");
            // only the last out value of each call, the count, goes to the dialog.
            int nRegOutMax, nWordsOut, nRegsOut;
            Program.Network.GetSlaveAddressInfo(station.StationID, "R", out nRegOutMax, out nWordsOut, out nRegsOut);
            int nFlagOutMax, nBytesOut, nFlagsOut;
            Program.Network.GetSlaveAddressInfo(station.StationID, "F", out nFlagOutMax, out nBytesOut, out nFlagsOut);

            RenumAddsForm2 raf = new RenumAddsForm2();
            raf.bSlaveAddresses = true;
            raf.StationName = station.StationName;
            raf.bAbsoluteAddressing = station.bSlaveUsesAbsAddressing;
            raf.FirstRegisterAddress = station.BaseRegisterAdds;
            raf.FirstFlagAddress = station.BaseFlagAdds;
            raf.NumberOfRegisters = nRegsOut;
            raf.NumberOfFlags = nFlagsOut;

            DialogResult r = raf.ShowDialog(this);
            if (r != DialogResult.OK)
                return;

            // The network is marked modified only when the mode or either base address differs
            // from the station's current values. The renumber below still runs, and is registered
            // for undo, when nothing changed.
            if (raf.bAbsoluteAddressing != station.bSlaveUsesAbsAddressing ||
                raf.FirstRegisterAddress != station.BaseRegisterAdds ||
                raf.FirstFlagAddress != station.BaseFlagAdds)
                Program.Network.IsModified = true;

            // These station fields are written here, outside the Action;
            // UndoRenumberSlaveAddresses restores only the symbols' slave addresses, not these
            // three fields.
            station.bSlaveUsesAbsAddressing = raf.bAbsoluteAddressing;
            station.BaseFlagAdds = raf.FirstFlagAddress;
            station.BaseRegisterAdds = raf.FirstRegisterAddress;

            // Param layout: Param1 register base, Param2 flag base, Param3 StationID, Param4
            // absolute-addressing flag. DoRenumberSlaveAddresses and UndoRenumberSlaveAddresses
            // read them in this order.
            Action action = new Action();
            action.Command = Action.Commands.RenumberSlaveAddresses;
            action.Param1 = raf.FirstRegisterAddress;
            action.Param2 = raf.FirstFlagAddress;
            action.Param3 = station.StationID;
            action.Param4 = raf.bAbsoluteAddressing;

            // The action goes on the undo stack only when the first run succeeded.
            if (DoRenumberSlaveAddresses(action))
            {
                string strAction = getString("M047", "Renumber RIO Data Transfer Addresses");
                Program.MainForm.UndoRedoManager.AddAction(action, strAction,
                    new UndoRedoManager.UndoHandler(UndoRenumberSlaveAddresses),
                    new UndoRedoManager.RedoHandler(DoRenumberSlaveAddresses));
            }
        }

        /// <summary>
        /// Handles both the first run and redo. A null UndoData marks the first run: the station's
        /// current slave addresses are saved before Program.Network.RenumberSlaveAddresses changes
        /// them. The station's SlaveAdds cells are then refreshed and the network is validated
        /// again.
        /// </summary>
        protected bool DoRenumberSlaveAddresses(object a)
        {
            Action action = (Action)a;
            if (action.Command != Action.Commands.RenumberSlaveAddresses)
            {
                Program.Bug();
                return false;
            }
            int iRegBase = (int)action.Param1;
            int iFlagBase = (int)action.Param2;
            int StationID = (int)action.Param3;
            bool bAbsAddressing = (bool)action.Param4;

            // On redo, UndoData already holds the list from the first run, so that list is kept
            // and the same addresses stay available to undo.
            bool isRedo = action.UndoData != null;
            if (!isRedo)
            {
                Network.Station station = Program.Network.FindStationID(StationID);
                if (station == null || station.DataTransfers == null || station.DataTransfers.Count == 0)
                {
                    Program.Bug();
                    return false;
                }
                // Addresses are saved in DataTransfers order, then Symbols order;
                // UndoRenumberSlaveAddresses puts them back by walking the same order, so the two
                // loops must stay in step.
                List<string> l = new List<string>();
                foreach (Network.Module m in station.DataTransfers)
                {
                    foreach (Network.Symbol s in m.Symbols)
                    {
                        l.Add(s.SlaveAddress);
                    }
                }
                action.UndoData = l;
            }
            // The model is changed first, and the view reads it afterwards, so
            // UpdateSlaveAddresses shows the new values.
            Program.Network.RenumberSlaveAddresses(StationID, bAbsAddressing, iRegBase, iFlagBase);

            UpdateSlaveAddresses(StationID);
            Program.MainForm.ValidateNetwork();
            treeListView1.Focus();

            return true;
        }

        /// <summary>
        /// Puts back the slave addresses saved by DoRenumberSlaveAddresses, matching each list
        /// entry to its symbol by position in the same DataTransfers/Symbols walk. Afterwards it
        /// refreshes the station's cells, may clear the modified flag, and validates the network.
        /// </summary>
        protected bool UndoRenumberSlaveAddresses(object a)
        {
            Action action = (Action)a;
            // Param1 & Param2 store the base addresses
            // Param3 contains the StationID
            // Param4 stores a bool that indicates the addressing is absolute
            int StationID = (int)action.Param3;
            List<string> l = action.UndoData as List<string>;
            Network.Station station = Program.Network.FindStationID(StationID);
            if (action.Command != Action.Commands.RenumberSlaveAddresses
                || l == null || station == null || station.DataTransfers == null)
            {
                Program.Bug();
                return true;
            }
            try
            {
                // If the station now has more symbols than were saved, l[i++] throws
                // ArgumentOutOfRangeException, which the catch passes to Program.Bug. If it has
                // fewer, the check after the loop reports it.
                int i = 0;
                foreach (Network.Module m in station.DataTransfers)
                {
                    foreach (Network.Symbol s in m.Symbols)
                    {
                        s.SlaveAddress = l[i++];
                    }
                }
                if (i != l.Count)
                {
                    Program.Bug();
                }
            }
            catch (Exception e)
            {
                Program.Bug(e.Message);
            }

            // The view is refreshed even when the restore stopped partway, so the cells always
            // match what the model holds.
            UpdateSlaveAddresses(StationID);
            UpdateIsModified();
            Program.MainForm.ValidateNetwork();

            treeListView1.Focus();
            return true;
        }

        /// <summary>
        /// Refreshes the SlaveAdds cells and the module text of the data-transfer modules under the
        /// station node whose TagData.StationID equals stationID. Other modules under that station
        /// are skipped, and so are modules with TransferDisabled. It uses the same BaseIndex +
        /// SymbolOffset + 1 mapping as ViewUpdateMasterAddresses, and any mismatch stops the
        /// refresh.
        /// </summary>
        protected void UpdateSlaveAddresses(int stationID)
        {
            for (int i = 0; i < rootNode.ChildNodes.Count; ++i)
            {
                TreeListView.Node stationNode = rootNode.ChildNodes[i];
                TagData tag = stationNode.Tag as TagData;
                if (tag != null && tag.StationID == stationID)
                {
                    for (int j = 0; j < stationNode.ChildNodes.Count; ++j)
                    {
                        TreeListView.Node moduleNode = stationNode.ChildNodes[j];
                        tag = moduleNode.Tag as TagData;
                        if (tag == null || tag.sModuleID == null)
                        {
                            Program.Bug();
                            return;
                        }
                        // Only data-transfer modules carry slave addresses set by a renumber, so
                        // slot modules are not touched.
                        if (Network.IsDataTransferID(tag.sModuleID))
                        {
                            Network.Module module = Program.Network.FindModule(stationID, tag.sModuleID);
                            if (module == null)
                            {
                                Program.Bug();
                                return;
                            }
                            if (module.TransferDisabled)
                                continue;
                            if (module.SlotNumber != -1)
                            {   // sanity check the node is actually a Data Transfer Node
                                Program.Bug();
                                return;
                            }
                            if (moduleNode.ChildNodes == null)
                            {
                                Program.Bug();
                                return;
                            }
                            // The module's MasterSymbol cell is rebuilt because GetModuleText
                            // works from the module as it now stands in the model.
                            moduleNode.Cells[(int)ColNum.MasterSymbol].Text = GetModuleText(module);
                            for (int iSymbol = 0; iSymbol < moduleNode.ChildNodes.Count; ++iSymbol)
                            {
                                TreeListView.Node symbolNode = moduleNode.ChildNodes[iSymbol];
                                tag = symbolNode.Tag as TagData;
                                if (tag == null)
                                {
                                    Program.Bug();
                                    return;
                                }
                                int symbolIndex = tag.BaseIndex;
                                symbolIndex += tag.SymbolOffset + 1;
                                if (symbolIndex >= module.Symbols.Count)
                                {
                                    Program.Bug();
                                    return;
                                }
                                Network.Symbol symbol = module.Symbols[symbolIndex];
                                symbolNode.Cells[(int)ColNum.SlaveAdds].Text = symbol.SlaveAddress;
                                if (symbolNode.Item != null)
                                    treeListView1.Invalidate(symbolNode.Item.Bounds);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Menu entry for renaming symbols on the master side.
        /// </summary>
        public void OnRenameMasterSymbols(object sender, EventArgs e)
        {
            OnRenameSymbols(true);
        }

        /// <summary>
        /// Renames the selected symbols from a name template. The first selected row supplies a
        /// sample name: its last run of digits becomes '#' characters and its value becomes the
        /// start index. The user edits both in RenameSymbolsForm, and the result is stored in an
        /// Action. Param1 holds the TagData list, Param2 the template and Param3 the start index.
        /// UndoData holds the old names in the same order.
        /// </summary>
        protected void OnRenameSymbols(bool bMaster)
        {
            TreeListView.Node node = null;
            TagData tag = null;
            Network.Symbol symbol = null;
            bool bNotValidSelected = false;

            if (!this.Visible)
            {   //  Force the Media Mapping View
                Program.MainForm.OnViewMediaMapping(this, EventArgs.Empty);
                bNotValidSelected = true;
            }
            // At least two rows must be selected, so this command does not rename a single symbol.
            if (treeListView1.SelectedItems.Count < 2)
                bNotValidSelected = true;

            if (!bNotValidSelected)
            {
                // Only the first selected row is checked here; the loop further down skips any
                // other selected row that is not a symbol in use.
                node = treeListView1.SelectedItems[0].Tag as TreeListView.Node;
                if (node == null)
                {
                    bNotValidSelected = true;
                }
                else
                {
                    tag = node.Tag as TagData;
                    if (tag == null || tag.SymbolOffset < 0)
                    {
                        bNotValidSelected = true;
                    }
                    else
                    {
                        symbol = Program.Network.FindSymbol(tag.StationID, tag.sModuleID, tag.BaseIndex,
                            tag.SymbolOffset);
                        if (symbol == null)
                        {
                            bNotValidSelected = true;
                        }
                    }
                }
            }

            if (bNotValidSelected)
            {
                string strMessage = getString("M048", "Please select only the symbols to be renamed "
                    + "in the Media Mapping window, do not select RIOs, "
                    + "slots or base address symbols.\n\nTip: Use Shift+arrow or Shift+click to select a range, "
                    + "Ctrl+click to select individual symbols, or Ctrl+A to select all symbols in a slot.");
                string strTitle = bMaster ? getString("M049", "Rename Manager Symbols")
                    : getString("M050", "Rename RIO Symbols");
                MessageBox.Show(Program.MainForm, strMessage, strTitle, MessageBoxButtons.OK,
                    MessageBoxIcon.Information);
                this.Focus();
                return;
            }

            // i ends up as the start index shown in the dialog; it stays 0 when the sample name
            // has no digits.
            int i = 0;
            ColNum col = bMaster ? ColNum.MasterSymbol : ColNum.SlaveSymbol;
            string symbolName = node.Cells[(int)col].Text;
            if (String.IsNullOrEmpty(symbolName))
            {
                // An empty sample name falls back to "Symbol##" with a start index of 0.
                symbolName = "Symbol##";
            }
            else
            {
                // this is a hack to sort out the format of the symbol name and guess where it comes from
                int j = -1;
                int i1 = -1;
                // work backwards because we want to match the last digits in a series
                for (int c = symbolName.Length - 1; c >= 0; c--)
                {
                    char ch = symbolName[c];
                    if (Char.IsDigit(ch))
                    {
                        // if we've found a digit at least
                        if (i1 < 0)
                            i1 = c;
                    }
                    else
                    {
                        // now that we've stopped finding numbers, if we previously had some
                        // set the start number
                        if (i1 != -1)
                        {
                            j = c + 1;
                            break;
                        }
                    }
                }
                // need to pad from the end, now if we didn't find digits there are no digits to pad
                if (i1 == -1)
                {
                    // A name with no digits keeps all its text and gets "##" appended; "Pump"
                    // becomes "Pump##".
                    symbolName += "##";
                }
                else
                {
                    // otherwise, figure out how many digits we found
                    if (j < 0)
                    {
                        // if we didn't find anything just set it to zero
                        j = 0;
                    }
                    // n is the length of the digit run; for "Motor12.In" it is 6 - 5 + 1 = 2.
                    int n = i1 - j + 1;
                    if (n <= 0)
                    {
                        // should never happen...
                        Program.Bug();
                        return;
                    }

                    string symbolNum = symbolName.Substring(j, n);
                    // The TryParse result is not checked. A digit run too long for an int sets i
                    // to 0, and digits that do parse give the start index, so "Valve07" starts at
                    // 7.
                    int.TryParse(symbolNum, out i);
                    var chars = symbolName.ToCharArray();
                    // Each digit is replaced by one '#', so the width is kept: "Valve007" becomes
                    // "Valve###" and "Motor12.In" becomes "Motor##.In".
                    while (n-- > 0)
                    {
                        chars[j++] = '#';
                    }
                    symbolName = new string(chars);
                }
            }

            RenameSymbolsForm f = new RenameSymbolsForm();
            f.bRenameSlaveSymbols = !bMaster;
            f.SymbolTemplate = symbolName;
            f.StartIndex = i;
            // GetDefaultSymbolTemplate returns null when the station, module or symbol is missing
            // from the model, and the rename is then dropped before the dialog opens.
            f.DefaultTemplate = GetDefaultSymbolTemplate(bMaster, tag);
            if (String.IsNullOrEmpty(f.DefaultTemplate))
            {
                Program.Bug();
                return;
            }

            // For data-transfer modules, the default index comes from the last two characters of
            // the first symbol's MasterName times 100, plus the offset. Example: a name ending in
            // "03" with SymbolOffset 5 gives 305. If those characters are not digits, i0 stays 0
            // and only the offset remains. Names of two characters or fewer are not parsed.
            if (Network.IsDataTransferID(tag.sModuleID))
            {
                Network.Module module = Program.Network.FindModule(tag.StationID, tag.sModuleID);
                string s0 = module.Symbols[0].MasterName;
                int i0 = 0;
                // moduleName could be '' for first symbol of 1st module
                if (s0.Length > 2)
                {
                    string s1 = s0.Substring(s0.Length - 2, 2);
                    int.TryParse(s1, out i0);
                }
                f.DefaultIndex = i0 * 100 + tag.SymbolOffset;
            }
            else
            {
                f.DefaultIndex = tag.SymbolOffset;
            }

            DialogResult r = f.ShowDialog(this);
            if (r != DialogResult.OK)
                return;

            Action action = new Action();
            action.Command = bMaster ? Action.Commands.RenameMasterSymbols : Action.Commands.RenameSlaveSymbols;
            ArrayList alNodeTags = new ArrayList();

            // The list is attached before it is filled; the loop below adds to the same ArrayList
            // object that Param1 refers to.
            action.Param1 = alNodeTags;
            action.Param2 = f.SymbolTemplate;
            action.Param3 = f.StartIndex;
            List<String> lNames = null;
            bool bIsRedo = action.UndoData != null;
            if (bIsRedo)
            {
                treeListView1.ClearSelectedNodes();
            }
            else
            {
                // for undo
                lNames = new List<String>();
                // lNames is filled in the same order as alNodeTags, and UndoRenameSymbols pairs
                // the two lists by index, so the two Add calls must stay together.
                // GetSelectedCellForUndo records the focused node and cell that undo will focus
                // again.
                action.UndoData = lNames;
                GetSelectedCellForUndo(action);
            }
            // Base entries (SymbolOffset -1), symbols not found in the model and symbols marked
            // bNotUsed are left out. Each stored key is a new TagData built from the node's tag,
            // not the node's own TagData instance.
            foreach (ListViewItem item in treeListView1.SelectedItems)
            {
                node = (TreeListView.Node)item.Tag;
                tag = (TagData)node.Tag;
                if (tag != null && tag.SymbolOffset != -1)
                {
                    symbol = Program.Network.FindSymbol(tag.StationID, tag.sModuleID, tag.BaseIndex,
                        tag.SymbolOffset);
                    if (symbol != null && !symbol.bNotUsed)
                    {
                        alNodeTags.Add(new TagData(tag));
                        if (!bIsRedo)
                            lNames.Add(bMaster ? symbol.MasterName : symbol.SlaveName);
                    }
                }
            }

            // The action is registered only if the first DoRenameSymbols call returns true, which
            // it does whenever the command matches.
            if (DoRenameSymbols(action))
            {
                string strAction;
                if (bMaster)
                    strAction = getString("M049", "Rename Manager Symbols");
                else
                    strAction = getString("M050", "Rename RIO Symbols");
                Program.MainForm.UndoRedoManager.AddAction(action, strAction,
                    new UndoRedoManager.UndoHandler(UndoRenameSymbols),
                    new UndoRedoManager.RedoHandler(DoRenameSymbols));
            }
        }

        /// <summary>
        /// Builds the template offered as the dialog's default. Data-transfer modules (SlotNumber
        /// -1) get four '#' characters; slot modules get the slot number, the text of
        /// Network.GetSymbolMode for the symbol's Mode, and two '#'. The master form also puts the
        /// station name, passed through Utils.GetSymbolFromName, after "RIO."; the slave form
        /// leaves it out. Returns null when any of the three model objects is not found.
        /// </summary>
        protected string GetDefaultSymbolTemplate(bool bMaster, TagData tagData)
        {
            Network.Station station = Program.Network.FindStationID(tagData.StationID);
            Network.Module module = Program.Network.FindModule(tagData.StationID, tagData.sModuleID);
            Network.Symbol symbol = Program.Network.FindSymbol(tagData.StationID,
                tagData.sModuleID, tagData.BaseIndex, tagData.SymbolOffset);
            if (station == null || module == null || symbol == null)
                return null;

            string s = null;
            if (bMaster)
            {
                string stationName = Utils.GetSymbolFromName(station.StationName);
                if (module.SlotNumber == -1)
                {
                    s = String.Format("RIO.{0}.DataTransfer####", stationName);
                }
                else
                {
                    s = String.Format("RIO.{0}.Slot{1}.{2}##", stationName, module.SlotNumber,
                        Network.GetSymbolMode(symbol.Mode));
                }
            }
            else
            {
                if (module.SlotNumber == -1)
                {
                    s = "RIO.DataTransfer####";
                }
                else
                {
                    s = String.Format("RIO.Slot{0}.{1}##", module.SlotNumber, Network.GetSymbolMode(symbol.Mode));
                }
            }
            return s;
        }

        /// <summary>
        /// Applies a rename action. The '#' span of the template is turned into a zero-padded
        /// String.Format item, and consecutive indexes are assigned to the stored symbols in list
        /// order. Each name is written to the master or slave side according to the command. The
        /// rows are refreshed and the network is validated again.
        /// </summary>
        protected bool DoRenameSymbols(object a)
        {
            Action action = (Action)a;
            if (action.Command != Action.Commands.RenameMasterSymbols
                && action.Command != Action.Commands.RenameSlaveSymbols)
            {
                Program.Bug();
                return false;
            }
            bool bMaster = action.Command == Action.Commands.RenameMasterSymbols;
            // OnRenameSymbols sets UndoData before its first call, so this flag is also true on
            // the first run, and the renamed nodes are selected then as well as on redo.
            bool bIsRedo = action.UndoData != null;

            string strNameTemplate = (string)action.Param2;
            int iSymbolIndex = (int)action.Param3;

            string templateRename = null;
            // The span runs from the first '#' to the last, and its length sets the padding.
            // Example: "Valve##" becomes "Valve{0:00}", so index 7 gives "Valve07". For "A#B#" the
            // span "#B#" becomes "{0:000}", which leaves "A{0:000}".
            int firstHash = strNameTemplate.IndexOf('#');
            if (firstHash >= 0)
            {
                int lastHash = strNameTemplate.LastIndexOf('#');
                int hashLength = lastHash - firstHash + 1;
                string strOldHashString = strNameTemplate.Substring(firstHash, hashLength);
                string strNewHashString = "{0:";
                while (hashLength-- > 0)
                {
                    strNewHashString += '0';
                }
                strNewHashString += '}';
                templateRename = strNameTemplate.Replace(strOldHashString, strNewHashString);
            }
            else
            {
                // A template with no '#' gets a two-digit number appended: "Pump" with index 3
                // gives "Pump03".
                templateRename = strNameTemplate + "{0:00}";
            }
            treeListView1.BeginUpdate();
            ArrayList alNodeTags = (ArrayList)action.Param1;
            foreach (TagData tag in alNodeTags)
            {
                // The post-increment gives each symbol in alNodeTags the next number, starting
                // from the dialog's StartIndex.
                string symbolName = String.Format(templateRename, iSymbolIndex++);
                Program.Network.UpdateSymbol(tag.StationID, tag.sModuleID, bMaster, tag.BaseIndex, tag.SymbolOffset,
                    symbolName, null, null);
                ViewUpdateSymbol(tag);
                if (bIsRedo)
                {
                    // A node that cannot be found stops the loop, so the remaining symbols in the
                    // list keep their old names; the method still returns true.
                    TreeListView.Node node = ViewFindSymbol(tag);
                    if (node == null)
                    {
                        Program.Bug();
                        break;
                    }
                    treeListView1.EnsureNodeVisible(node);
                    node.Selected = true;
                }
            }
            treeListView1.EndUpdate();
            Program.MainForm.ValidateNetwork();
            treeListView1.Focus();
            return true;
        }

        /// <summary>
        /// Puts back the names saved in UndoData, pairing them with alNodeTags by index. It
        /// reselects each restored node and then focuses the cell recorded by
        /// GetSelectedCellForUndo. The two lists must have the same length, or nothing is changed.
        /// UpdateIsModified can then clear the modified flag if this was the only action on the
        /// undo stack.
        /// </summary>
        protected bool UndoRenameSymbols(object a)
        {
            Action action = (Action)a;
            bool bMaster = action.Command == Action.Commands.RenameMasterSymbols;
            ArrayList alNodeTags = action.Param1 as ArrayList;
            List<String> lNames = action.UndoData as List<String>;

            if ((action.Command != Action.Commands.RenameMasterSymbols
                && action.Command != Action.Commands.RenameSlaveSymbols)
                || alNodeTags == null || lNames == null || alNodeTags.Count != lNames.Count)
            {
                Program.Bug();
                return false;
            }
            treeListView1.BeginUpdate();
            treeListView1.ClearSelectedNodes();
            int i = 0;
            foreach (TagData tag in alNodeTags)
            {
                string symbolName = lNames[i++];
                Program.Network.UpdateSymbol(tag.StationID, tag.sModuleID, bMaster, tag.BaseIndex, tag.SymbolOffset,
                    symbolName, null, null);
                ViewUpdateSymbol(tag);
                TreeListView.Node node = ViewFindSymbol(tag);
                if (node == null)
                {
                    Program.Bug();
                    break;
                }
                treeListView1.EnsureNodeVisible(node);
                node.Selected = true;
            }
            SelectUndoCell(action);
            treeListView1.EndUpdate();
            Program.MainForm.ValidateNetwork();
            UpdateIsModified();
            return true;
        }

        protected void OnRenameSlaveSymbols(object sender, EventArgs e)
        {
            OnRenameSymbols(false);
        }

        /// <summary>
        /// Slave-side undo uses the same code; UndoRenameSymbols reads the side from the action's
        /// command.
        /// </summary>
        protected bool UndoRenameSlaveSymbols(object a)
        {
            return UndoRenameSymbols(a);
        }

        private void OnDelete(object sender, EventArgs e)
        {
            DoDelete(false);
        }

        /// <summary>
        /// Picks what to delete from the focused row, in this order. A data-transfer module node
        /// (BaseIndex -1) removes whole arrays; a selection of symbols in a symbol column removes
        /// those symbols; a selected base address removes it. Anything else puts an error on the
        /// status bar. bCut is passed on so the undo text reads Cut rather than Delete. Returns
        /// true when one of the delete paths ran.
        /// </summary>
        private bool DoDelete(bool bCut)
        {
            if (treeListView1.IsEditing())
            {
                Program.Bug();
                return false;
            }

            TreeListView.Node node;
            TagData tag;
            if (treeListView1.FocusedItem == null)
                return false;
            node = treeListView1.FocusedItem.Tag as TreeListView.Node;
            if (node == null)
                return false;
            tag = node.Tag as TagData;
            if (tag == null)
                return false;

            if (tag.sModuleID != null && Network.IsDataTransferID(tag.sModuleID) && tag.BaseIndex == -1)
            {
                DeleteDataTransferArrays(bCut);
                return true;
            }

            // HasSelectedSymbols(false) excludes base entries, so a selection that includes one
            // falls through to the base-address check.
            if (HasSelectedSymbols(false) && treeListView1.FocusedCell != null)
            {
                if (!treeListView1.IsCellVisible(treeListView1.FocusedCell))
                    treeListView1.EnsureCellVisible(treeListView1.FocusedCell);
                DeleteSelectedSymbols(bCut);
                return true;
            }

            if (IsBaseAddressSelected())
            {
                DeleteBaseAddress();
                return true;
            }

            string strMessage = getString("M051", "Error: Nothing selected to delete");
            Program.MainForm.StatusBarMessage(strMessage, true);
            return false;
        }

        /// <summary>
        /// Collects the TagData of every selected row that is not a base entry and deletes those
        /// symbols through DoDeleteSymbols. The undo text depends on bCut and on the count, for
        /// example "Delete 3 Symbols". The node's own TagData objects are stored in Param1.
        /// </summary>
        protected void DeleteSelectedSymbols(bool bCut)
        {
            Action action = new Action();
            action.Command = Action.Commands.DeleteSymbols;
            ArrayList alTagData = new ArrayList();
            action.Param1 = alTagData;
            action.Param2 = bCut;

            TreeListView.Node node;
            TagData tagData;
            foreach (ListViewItem item in treeListView1.SelectedItems)
            {
                node = (TreeListView.Node)item.Tag;
                tagData = (TagData)node.Tag;
                if (tagData.SymbolOffset != -1)
                {
                    alTagData.Add(tagData);
                }
            }
            if (DoDeleteSymbols(action))
            {
                string strAction;
                if (bCut)
                {
                    if (alTagData.Count == 1)
                        strAction = getString("M052", "Cut Symbol");
                    else
                        strAction = String.Format(getString("M053", "Cut {0} Symbols"), alTagData.Count);
                }
                else
                {
                    if (alTagData.Count == 1)
                        strAction = getString("M054", "Delete Symbol");
                    else
                        strAction = String.Format(getString("M055", "Delete {0} Symbols"), alTagData.Count);
                }
                Program.MainForm.UndoRedoManager.AddAction(action, strAction,
                    new UndoRedoManager.UndoHandler(UndoDeleteSymbols),
                    new UndoRedoManager.RedoHandler(DoDeleteSymbols));
            }
        }

        protected Network.Symbol FindSymbol(TagData tagData)
        {
            return Program.Network.FindSymbol(tagData.StationID, tagData.sModuleID,
                tagData.BaseIndex, tagData.SymbolOffset);
        }

        /// <summary>
        /// Clears the selected symbols by writing empty strings with UpdateSymbol. The master side
        /// is always cleared; the slave side is cleared only for data-transfer modules. On the
        /// first run (UndoData null), each symbol is saved through the Network.Symbol constructor
        /// that takes a symbol, and the focused cell is recorded. On redo, the selection is cleared
        /// and the affected nodes are selected again.
        /// </summary>
        protected bool DoDeleteSymbols(object a)
        {
            Action action = (Action)a;
            ArrayList alTagData = action.Param1 as ArrayList;
            bool bCut = (bool)action.Param2;
            treeListView1.BeginUpdate();
            bool bIsRedo = action.UndoData != null;
            List<Network.Symbol> lSymbols = null;
            if (bIsRedo)
            {
                treeListView1.ClearSelectedNodes();
            }
            else
            {
                // for undo
                lSymbols = new List<Network.Symbol>();
                action.UndoData = lSymbols;
                GetSelectedCellForUndo(action);
            }

            foreach (TagData tagData in alTagData)
            {
                Network.Symbol s = FindSymbol(tagData);
                // A symbol that cannot be found stops the loop; symbols already cleared stay
                // cleared, and the method still returns true so the action is registered.
                if (s == null)
                {
                    Program.Bug();
                    break;
                }
                // The save happens before the names are cleared, so the list holds the values from
                // before the delete; UndoDeleteSymbols pairs it with Param1 by index.
                if (!bIsRedo)
                    lSymbols.Add(new Network.Symbol(s));
                Program.Network.UpdateSymbol(tagData.StationID, tagData.sModuleID, true, tagData.BaseIndex,
                    tagData.SymbolOffset, "", "", "");
                if (Network.IsDataTransferID(tagData.sModuleID))
                {
                    Program.Network.UpdateSymbol(tagData.StationID, tagData.sModuleID, false, tagData.BaseIndex,
                        tagData.SymbolOffset, "", "", "");
                }
                ViewUpdateSymbol(tagData);
                if (bIsRedo)
                {
                    TreeListView.Node node = ViewFindSymbol(tagData);
                    if (node == null)
                    {
                        Program.Bug();
                        break;
                    }
                    treeListView1.EnsureNodeVisible(node);
                    node.Selected = true;
                }
            }
            treeListView1.EndUpdate();
            Program.MainForm.ValidateNetwork();
            treeListView1.Focus();
            return true;
        }

        /// <summary>
        /// Writes the saved master name, comment and tag names back for each deleted symbol, and
        /// the slave side too for data-transfer modules, matching saved entries to Param1 by index.
        /// It reselects the restored nodes, focuses the recorded cell again, and may clear the
        /// modified flag through UpdateIsModified.
        /// </summary>
        protected bool UndoDeleteSymbols(object a)
        {
            Action action = (Action)a;
            ArrayList alTagData = action.Param1 as ArrayList;
            bool bCut = (bool)action.Param2;
            List<Network.Symbol> lSymbols = action.UndoData as List<Network.Symbol>;
            treeListView1.BeginUpdate();
            treeListView1.ClearSelectedNodes();
            int i = 0;
            foreach (TagData tagData in alTagData)
            {
                Network.Symbol oldSymbol = lSymbols[i];
                ++i;
                Program.Network.UpdateSymbol(tagData.StationID, tagData.sModuleID, true, tagData.BaseIndex,
                    tagData.SymbolOffset, oldSymbol.MasterName, oldSymbol.MasterComment, oldSymbol.MasterTagNames);
                if (Network.IsDataTransferID(tagData.sModuleID))
                {
                    Program.Network.UpdateSymbol(tagData.StationID, tagData.sModuleID, false, tagData.BaseIndex,
                        tagData.SymbolOffset, oldSymbol.SlaveName, oldSymbol.SlaveComment, oldSymbol.SlaveTagNames);
                }
                ViewUpdateSymbol(tagData);
                TreeListView.Node node = ViewFindSymbol(tagData);
                if (node == null)
                {
                    Program.Bug();
                    break;
                }
                treeListView1.EnsureNodeVisible(node);
                node.Selected = true;
            }
            SelectUndoCell(action);
            treeListView1.EndUpdate();
            Program.MainForm.ValidateNetwork();
            treeListView1.Focus();
            UpdateIsModified();
            return true;
        }

        /// <summary>
        /// Records the focused node's TagData and the selected cell index so that SelectUndoCell
        /// can find them again after the tree changes; it needs treeListView1.FocusedNode to be
        /// set.
        /// </summary>
        protected void GetSelectedCellForUndo(Action action)
        {
            action.UndoNodeTagData = (treeListView1.FocusedNode.Tag as TagData);
            action.UndoCellIndex = treeListView1.SelectedCellIndex;
        }

        /// <summary>
        /// Looks the node up again by its TagData, selects it and focuses the saved cell if that
        /// column still exists on the node. If the node is not found nothing is selected.
        /// </summary>
        protected void SelectUndoCell(Action action)
        {
            TreeListView.Node node = ViewFindNode(action.UndoNodeTagData);
            if (node != null)
            {
                treeListView1.EnsureNodeVisible(node);
                node.Selected = true;
                if (node.Cells.Count > action.UndoCellIndex)
                {
                    TreeListView.Node.Cell cell = node.Cells[action.UndoCellIndex];
                    cell.Focused = true;
                }
            }
        }

        protected void UpdateIsModified()
        {
            // We can call UpdateIsModified() to clear flag only if this the first action in the
            // undo stack, otherwise we need to assume that we cannot revert back to an unmodified state.
            if (Program.MainForm.UndoRedoManager.UndoStackCount == 1)
            {
                Program.Network.IsModified = false;
                Program.MainForm.OnUpdateUI(this, EventArgs.Empty);
            }
        }

        private void OnRestoreDefaultSymbols(object sender, EventArgs e)
        {
            Program.MainForm.Error("Restore Default Symbols is not implemented - do we need it?");
        }

        protected bool DoRestoreDefaultSymbols(object a)
        {
            Program.MainForm.ValidateNetwork();
            treeListView1.Focus();
            return true;
        }

        protected bool UndoRestoreDefaultSymbols(object a)
        {
            return false;
        }

        /// <summary>
        /// Opens the main form's station properties for the focused row's station; with no focused
        /// item, or no station for its StationID, nothing happens.
        /// </summary>
        private void OnStationProperties(object sender, EventArgs e)
        {
            if (treeListView1.FocusedItem == null)
                return;
            TreeListView.Node node = (TreeListView.Node)treeListView1.FocusedItem.Tag;
            TagData tag = (TagData)node.Tag;
            Network.Station station = Program.Network.FindStationID(tag.StationID);
            if (station != null)
                Program.MainForm.StationProperties(station);
        }

        /// <summary>
        /// Opens the device configurator for the station of the focused row, using the same lookup
        /// as GetFocusedStation.
        /// </summary>
        private void OnDeviceConfigurator(object sender, EventArgs e)
        {
            Network.Station station = GetFocusedStation();
            if (station == null)
            {
                Program.Bug();
                return;
            }
            Program.MainForm.DeviceConfigurator(station);
        }

        /// <summary>
        /// Returns null at the first missing link: no focused item, a Tag that is not a Node, a
        /// node without TagData, or no station with that StationID.
        /// </summary>
        protected Network.Station GetFocusedStation()
        {
            if (treeListView1.FocusedItem == null)
                return null;
            TreeListView.Node node = treeListView1.FocusedItem.Tag as TreeListView.Node;
            if (node == null)
                return null;
            TagData tag = node.Tag as TagData;
            if (tag == null)
                return null;
            return Program.Network.FindStationID(tag.StationID);
        }

        /// <summary>
        /// True only when the selected cell is in the Button, MasterSymbol or SlaveSymbol column
        /// and every selected row is a node with a TagData whose BaseIndex is 0 or more. Base
        /// entries (negative SymbolOffset) count only when bAllowBaseSymbol is set. Example: a
        /// selection that includes a module row with BaseIndex -1 returns false.
        /// </summary>
        protected bool HasSelectedSymbols(bool bAllowBaseSymbol)
        {
            if (treeListView1.SelectedItems.Count < 1)
                return false;
            // The column comes from the list's SelectedCellIndex, so a selection made in an
            // address column never counts as a symbol selection.
            ColNum col = (ColNum)treeListView1.SelectedCellIndex;
            switch (col)
            {
                case ColNum.Button:
                case ColNum.MasterSymbol:
                case ColNum.SlaveSymbol:
                    break;
                default:
                    return false;
            }
            foreach (ListViewItem item in treeListView1.SelectedItems)
            {
                TreeListView.Node node = item.Tag as TreeListView.Node;
                if (node == null)
                    return false;
                TagData tag = node.Tag as TagData;
                if (tag == null || tag.BaseIndex < 0)
                    return false;
                if (tag.SymbolOffset < 0 && !bAllowBaseSymbol)
                    return false;

            }
            return true;
        }
    }
}
