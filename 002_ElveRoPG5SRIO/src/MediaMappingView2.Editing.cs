/*
 * Implements in-place editing, undo/redo and tree refresh for the mapping view's symbol table.
 * Cell validators build an Action holding the target TagData, the new value and the old value.
 * They apply it through a Do handler and, when that returns true, register it with the main form's
 * UndoRedoManager paired with the matching Undo handler. Each Do/Undo pair funnels into one worker
 * with a bUndo flag, which writes the chosen value into Program.Network, repaints the affected
 * tree cells, then restores selection and revalidates the network. The View-prefixed routines
 * find, rebuild or remove nodes under rootNode, and OnUpdateEvent uses them to resync stations
 * after model changes.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using ElveRo.PG5.LanguageManagement;

namespace ElveRo.PG5.SRIO
{
    public partial class MediaMappingView2 : UserControl, ISRIOView, ILanguage
    {
        /// <summary>
        /// Validates an edited master or slave comment cell. Nothing happens unless the value is a
        /// string and bModified is set. In that case the comment is applied at once and recorded
        /// for undo. The method returns an error string only when the network symbol for the row
        /// cannot be found. Otherwise it returns null, even when DoEditComment returns false, in
        /// which case no history entry is added.
        /// </summary>
        protected string validateComment(bool bMaster, Object data, Object tag, int index, bool bModified) {
            if (data.GetType() == typeof(string)) {
                TagData tagData = (TagData)tag;
                if (bModified) {
                    Network.Symbol sym;
                    sym = Program.Network.FindSymbol(tagData.StationID, tagData.sModuleID, tagData.BaseIndex, tagData.SymbolOffset);
                    if (sym == null) {
                        // A non-null return reports a failed validation; in that case no action is
                        // created, applied or recorded.
                        return "Internal Error 712";
                    }
                    // Create action
                    Action action = new Action();
                    action.Command = Action.Commands.EditComment;
                    action.Param1 = tagData;
                    action.Param2 = (string)data;
                    // The old comment is read from the symbol before DoEditComment overwrites it,
                    // so UndoEditComment can write it back. Param4 selects which side, master or
                    // slave, both handlers write.
                    action.Param3 = bMaster ? sym.MasterComment : sym.SlaveComment;
                    action.Param4 = bMaster;
                    // Do the operation
                    if (DoEditComment(action)) {
                        // Add to history
                        string sCommand;
                        // The undo history label differs for the manager side and the RIO side.
                        // Each label is looked up by a string ID with an English fallback text.
                        if (bMaster) {
                            sCommand = getString("M026", "Edit Manager Comment");
                        } else {
                            sCommand = getString("M027", "Edit RIO Comment");
                        }
                        // Both handlers receive the same action instance. Redo reapplies Param2
                        // and Undo reapplies Param3 through editComment, so these fields must not
                        // be changed after registration.
                        Program.MainForm.UndoRedoManager.AddAction(
                            action,
                            sCommand,
                            new UndoRedoManager.UndoHandler(UndoEditComment),
                            new UndoRedoManager.RedoHandler(DoEditComment));
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Validates an edited transfer rate cell. Although data is passed by reference, it is not
        /// reassigned here. Non-string data and unmodified cells return null at once. On a
        /// successful parse the new rate is applied and recorded for undo. The only error string
        /// returned is for a row whose network symbol cannot be found.
        /// </summary>
        protected string ValidateTransferRate(ref object data, object tag, int index, bool bModified) {
            if (data.GetType() != typeof(string)) {
                return null;
            }
            if (bModified) {
                int rate;
                TagData tagData = (TagData)tag;
                string value = (string)data;
                // Drops the "ms" unit suffix that ViewUpdateSymbol appends, when present, before
                // parsing; "100ms" parses as 100 and a plain number is parsed as typed. Text that
                // still fails to parse is silently ignored with no error returned.
                if (value.EndsWith("ms", StringComparison.Ordinal)) {
                    value = value.Substring(0, value.Length - 2);
                }
                // int.TryParse also accepts a leading sign and surrounding whitespace, so " 250 "
                // parses as 250. The parsed value is used as is, with no range limit applied here.
                bool bOK = int.TryParse(value, out rate);
                if (bOK) {
                    Network.Symbol sym;
                    sym = Program.Network.FindSymbol(tagData.StationID, tagData.sModuleID, tagData.BaseIndex, tagData.SymbolOffset);
                    if (sym == null) {
                        // Program.Bug is raised before the error is reported. The comment
                        // validator returns its error without calling Program.Bug.
                        Program.Bug();
                        return "Internal Error 801";
                    }
                    // Create action
                    Action action = new Action();
                    action.Command = Action.Commands.ChangeTransferRate;
                    action.Param1 = tagData;
                    action.Param2 = rate;
                    // The current rate is read from the located symbol and stored as an int in
                    // Param3, so changeTransferRate can unbox it on undo.
                    action.Param3 = sym.TransferRate;
                    // Do the operation
                    if (DoChangeTransferRate(action)) {
                        // Add to history
                        String sCommand = getString("M028", "Change Transfer Rate");
                        Program.MainForm.UndoRedoManager.AddAction(
                            action,
                            sCommand,
                            new UndoRedoManager.UndoHandler(UndoChangeTransferRate),
                            new UndoRedoManager.RedoHandler(DoChangeTransferRate));
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Commits the in-progress cell edit when bAcceptChanges is true, and otherwise abandons
        /// it. With no edit active, the call does nothing.
        /// </summary>
        public void EndEditing(bool bAcceptChanges) {
            if (treeListView1.IsEditing()) {
                treeListView1.EndEditing(bAcceptChanges);
            }
        }

        // Used for undo/redo
        protected void EndDo(Action action) {
            // Finishes a forward or redo application. When the action already carries
            // UndoNodeTagData, the selection is cleared and moved to the cell stored in the
            // action. Otherwise the action is handed to GetSelectedCellForUndo while the current
            // selection is still in place. In both cases the network is revalidated and keyboard
            // focus returns to the tree.
            bool bExpanded = action.UndoNodeTagData != null;
            if (bExpanded) {
                treeListView1.ClearSelectedNodes();
                SelectUndoCell(action);
            } else {
                GetSelectedCellForUndo(action);
            }
            Program.MainForm.ValidateNetwork();
            treeListView1.Focus();
        }
        /// <summary>
        /// Finishes an undo. The selection moves to the cell recorded in the action, and the row
        /// named by Param1 is repainted when Param1 is TagData. The network is then revalidated,
        /// and UpdateIsModified refreshes the modified state. The diagnostic flag handler does not
        /// come here; it manages its own selection.
        /// </summary>
        protected void EndUndo(Action action) {
            treeListView1.ClearSelectedNodes();
            SelectUndoCell(action);
            TagData tagData = action.Param1 as TagData;
            if (tagData != null) {
                ViewUpdateSymbol(tagData);
            }
            Program.MainForm.ValidateNetwork();
            UpdateIsModified();
        }

        //
        //  Handler for Edit Symbols
        //
        protected bool DoEditSymbol(object a) {
            // Do and Undo share editSymbol. The flag picks Param2, the new name, or Param3, the
            // original name.
            return editSymbol(a, false);
        }

        protected bool UndoEditSymbol(object a) {
            return editSymbol(a, true);
        }

        /// <summary>
        /// Applies a symbol rename or its undo. Param1 is the row's TagData, Param4 selects the
        /// master or slave side, and only the name argument of UpdateSymbol is given; the other two
        /// are passed as null. A failed model update raises Program.Bug, but the method still
        /// repaints and returns true. The undo manager therefore always sees success.
        /// </summary>
        protected bool editSymbol(object a, bool bUndo) {
            Action action = (Action)a;
            TagData tagData = action.Param1 as TagData;
            string sMasterName = action.Param2 as string;
            string sOriginalName = action.Param3 as string;
            bool bMaster = (bool)action.Param4;
            string sName = bUndo ? sOriginalName : sMasterName;
            if (!Program.Network.UpdateSymbol(tagData.StationID, tagData.sModuleID, bMaster, 
                tagData.BaseIndex, tagData.SymbolOffset, sName, null, null)) {
                    Program.Bug();
            }
            // The row is repainted from the model after the update, so the cell shows what the
            // network holds rather than the raw typed text.
            ViewUpdateSymbol(tagData);
            // bUndo decides the selection path. EndUndo moves to the stored cell, while EndDo
            // either restores it or hands the action to GetSelectedCellForUndo.
            if (bUndo) {
                EndUndo(action);
            } else {
                EndDo(action);
            }
            return true;
        }

        //
        //  Handler for Edit Diagnostic Flags
        //
        protected bool DoEditDiagFlagAddress(object a) {
            // Do and Undo share one worker. The flag picks the new address in Param1 or the
            // original in Param2.
            return editDiagFlagAddress(a, false);
        }

        protected bool UndoEditDiagFlagAddress(object a) {
            return editDiagFlagAddress(a, true);
        }

        /// <summary>
        /// Applies a new diagnostic flag start address, or restores the previous one. The value is
        /// stored on the network itself rather than on a symbol, so no TagData is involved. The
        /// network is marked modified directly, and selection is handled here instead of in EndDo
        /// or EndUndo. The method always returns true.
        /// </summary>
        protected bool editDiagFlagAddress(object a, bool bUndo) {
            Action action = (Action)a;
            string sStart = action.Param1 as String;
            string sOriginalAddress = action.Param2 as String;
            string sAddress = bUndo ? sOriginalAddress : sStart;
            Program.Network.sDiagFlagAdds = sAddress;
            Program.Network.IsModified = true;
            if (!bUndo) {
                // On the forward path, the selected cell is recorded while the diagnostic nodes
                // being edited still exist. ViewUpdateDiagnosticFlags, called next, removes and
                // rebuilds them.
                GetSelectedCellForUndo(action);
            }
            ViewUpdateDiagnosticFlags();
            // On undo the current selection is cleared first, so only the restored cell ends up
            // selected after SelectUndoCell.
            if (bUndo) {
                treeListView1.ClearSelectedNodes();
            }
            SelectUndoCell(action);
            Program.MainForm.ValidateNetwork();
            treeListView1.Focus();
            return true;
        }

        //
        //  Handler for editing base address
        //
        protected bool DoEditBaseAddress(object a) {
            // Do and Undo share editBaseAddress. The flag picks Param2, the new address, or
            // Param3, the original address.
            return editBaseAddress(a, false);
        }

        protected bool UndoEditBaseAddress(object a) {
            return editBaseAddress(a, true);
        }

        /// <summary>
        /// Applies a base address change, or its undo, for one base row. Param4 selects the master
        /// or slave side. After the model update, ViewUpdateBaseAddress repaints that side's
        /// address column for every row of the same module node. A failed update raises
        /// Program.Bug, but the view is still refreshed and true is returned.
        /// </summary>
        protected bool editBaseAddress(object a, bool bUndo) {
            Action action = (Action)a;
            TagData tagData = action.Param1 as TagData;
            string sAddress = action.Param2 as string;
            string sOriginalAddress = action.Param3 as string;
            bool bMaster = (bool)action.Param4;
            string sAdd = bUndo ? sOriginalAddress : sAddress;
            if (!Program.Network.UpdateBaseAddress(tagData.StationID, tagData.sModuleID, bMaster, tagData.BaseIndex, sAdd)) {
                Program.Bug();
            }
            ViewUpdateBaseAddress(tagData, bMaster);
            if (bUndo) {
                EndUndo(action);
            } else {
                EndDo(action);
            }
            return true;
        }

        //
        //  Handler for edit Comment
        //
        protected bool DoEditComment(object a) {
            // Do and Undo share editComment. The flag picks the new comment in Param2 or the
            // original captured by validateComment in Param3.
            return editComment(a, false);
        }

        protected bool UndoEditComment(object a) {
            return editComment(a, true);
        }

        /// <summary>
        /// Applies or reverts a comment edit on the side selected by Param4. Only the comment
        /// argument of UpdateSymbol is set; the name and the last argument are passed as null, the
        /// reverse of editSymbol. The row is repainted from the model, and the method returns true
        /// even after Program.Bug.
        /// </summary>
        protected bool editComment(object a, bool bUndo) {
            Action action = (Action)a;
            TagData tagData = action.Param1 as TagData;
            string sComment = action.Param2 as string;
            string sOriginalComment = action.Param3 as string;
            bool bMaster = (bool)action.Param4;
            string sCom = bUndo ? sOriginalComment : sComment;
            if (!Program.Network.UpdateSymbol(tagData.StationID, tagData.sModuleID, bMaster, 
                        tagData.BaseIndex, tagData.SymbolOffset, null, sCom, null)) {
                Program.Bug();
            }
            ViewUpdateSymbol(tagData);
            if (bUndo) {
                EndUndo(action);
            } else {
                EndDo(action);
            }
            return true;
        }

        //
        //  Handler for changing transfer rate
        //
        protected bool DoChangeTransferRate(object a) {
            // Do and Undo share changeTransferRate. The flag picks the new rate in Param2 or the
            // previous rate in Param3.
            return changeTransferRate(a, false);
        }

        protected bool UndoChangeTransferRate(object a) {
            return changeTransferRate(a, true);
        }

        /// <summary>
        /// Applies or reverts a transfer rate. Param2 and Param3 are unboxed as int, so the action
        /// must hold boxed int values, as ValidateTransferRate stores them; another boxed type
        /// throws InvalidCastException. The rate is set per station, module and BaseIndex, not per
        /// symbol offset. The base row is then repainted, which shows the rate in its Timing cell.
        /// </summary>
        protected bool changeTransferRate(object a, bool bUndo) {
            Action action = (Action)a;
            TagData tagData = action.Param1 as TagData;
            int iRate = (int)action.Param2;
            int iOriginalRate = (int)action.Param3;
            int iRate1 = bUndo ? iOriginalRate : iRate;
            Program.Network.UpdateTransferRate(tagData.StationID, tagData.sModuleID, tagData.BaseIndex, iRate1);
            ViewUpdateSymbol(tagData);
            // Data transfer IDs are reassigned on both the forward and the undo path. This happens
            // after the row repaint and before the selection is restored.
            Program.Network.AssignDataTransferIDs(0);
            if (bUndo) {
                EndUndo(action);
            } else {
                EndDo(action);
            }
            return true;
        }

        //
        //  Event Handler - called if something changes the data
        //
        protected void OnUpdateEvent(object sender, UpdateEventArgs e) {
            // Rebuilds the tree parts affected by a model change notification. All edits are
            // bracketed by BeginUpdate and EndUpdate, and selection is cleared first. After the
            // switch, the focused item, if any, is selected again. expanded receives the state
            // ViewRemoveStation reports, but the cases below set expansion explicitly rather than
            // reading it.
            treeListView1.BeginUpdate();
            treeListView1.ClearSelectedNodes();
            Expanded expanded = Expanded.None;
            switch (e.Type) {
              case UpdateEventArgs.EventType.ModifyStation:
              case UpdateEventArgs.EventType.RenameStation:
                {
                    // Modify and rename remove the station node and insert it again.
                    // ViewInsertStation then places it at its name-sorted position, so a renamed
                    // station can move. The diagnostic flags are rebuilt afterwards.
                    Network.Station stn = Program.Network.FindStationID(e.StationID);
                    if (stn == null) {
                        Program.Bug();
                    } else {
                        // Remove the station
                        ViewRemoveStation(e.StationID, ref expanded);
                        TreeListView.Node node = ViewInsertStation(stn);
                        node.Expanded = true;
                        treeListView1.ClearSelectedNodes();
                        node.Selected = true;
                        node.Item.EnsureVisible();
                        ViewUpdateDiagnosticFlags();
                    }
                }
                break;
              case UpdateEventArgs.EventType.AddStation:
                {
                    Network.Station stn = Program.Network.FindStationID(e.StationID);
                    if (stn == null) {
                        Program.Bug();
                    } else {
                        // The root is expanded before insertion so the new station becomes
                        // visible. Its module rows are then expanded too, through ExpandNode with
                        // Expanded.Module.
                        if (!rootNode.Expanded) {
                            rootNode.Expanded = true;
                        }
                        TreeListView.Node node = ViewInsertStation(stn);
                        if (node != null) {
                            ExpandNode(node, Expanded.Module);
                            treeListView1.ClearSelectedNodes();
                            node.Selected = true;
                            node.Item.EnsureVisible();
                            ViewUpdateDiagnosticFlags();
                        }
                    }
                }
                break;
              // The returned expansion state is not used on delete. The diagnostic flag subtree is
              // still rebuilt from the network.
              case UpdateEventArgs.EventType.DeleteStation:
                ViewRemoveStation(e.StationID, ref expanded);
                ViewUpdateDiagnosticFlags();
                break;

              // Uses the same remove-and-reinsert approach as ModifyStation, with a null check on
              // the new node. It neither scrolls the node into view nor rebuilds the diagnostic
              // flags.
              case UpdateEventArgs.EventType.DeviceConfigChanged:
                {
                    Network.Station station = Program.Network.FindStationID(e.StationID);
                    if (station == null) {
                        Program.Bug();
                    } else {
                        // Remove the station
                        ViewRemoveStation(e.StationID, ref expanded);
                        // Insert the station back
                        TreeListView.Node node = ViewInsertStation(station);
                        if (node != null) {
                            if (!rootNode.Expanded) {
                                rootNode.Expanded = true;
                            }
                            node.Expanded = true;
                            treeListView1.ClearSelectedNodes();
                            node.Selected = true;
                        }
                    }
                }
                break;
              // SelectStation changes no nodes. The cleared selection is restored from the focused
              // item after the switch.
              case UpdateEventArgs.EventType.SelectStation:
                break;
            }
            if (treeListView1.FocusedItem != null) {
                treeListView1.FocusedItem.Selected = true;
            }
            treeListView1.EndUpdate();
        }

        /// <summary>
        /// Resolves TagData to a node according to how much of it is filled in. StationID -1
        /// returns the first row two levels under rootNode.ChildNodes[0], the branch
        /// ViewUpdateDiagnosticFlags rebuilds. A null sModuleID returns the station node, a
        /// negative BaseIndex the module node, and anything else a symbol row. For example,
        /// {StationID 3, sModuleID "M1", BaseIndex -1} returns module M1 of station 3.
        /// </summary>
        protected TreeListView.Node ViewFindNode(TagData tagData) {
            if (tagData == null) {
                return null;
            }
            if (tagData.StationID == -1) {
                // Return the first symbol
                TreeListView.Node node = rootNode.ChildNodes[0];
                // When the first branch has no child, or its first child has none, null is
                // returned instead of a node.
                if (node.ChildNodes.Count > 0) {
                    node = node.ChildNodes[0];
                    if (node.ChildNodes.Count > 0) {
                        return node.ChildNodes[0];
                    }
                }
                return null;
            }
            if (tagData.sModuleID == null) {
                // Return the station
                return ViewFindStationNode(tagData.StationID);
            }
            if (tagData.BaseIndex < 0) {
                // Return the module
                return ViewFindModule(tagData.StationID, tagData.sModuleID);
            }
            // Return the symbol
            return ViewFindSymbol(tagData);
        }

        // 
        // Find, Update and Remove routines for the tree
        // The word 'View' denotes that only view and not model is changed
        //
        protected TreeListView.Node ViewFindSymbol(TagData tagData) {
            // Finds a symbol row by a linear scan of its module's children, matching both
            // BaseIndex and SymbolOffset. Base rows carry SymbolOffset -1. Null is returned when
            // the station, module or row is absent, including when the module is present but has
            // no child collection.
            TreeListView.Node FoundNode = ViewFindModule(tagData.StationID, tagData.sModuleID);
            if (FoundNode != null && FoundNode.ChildNodes != null) {
                for (int i=0; i < FoundNode.ChildNodes.Count; i++) {
                    TreeListView.Node node = FoundNode.ChildNodes[i];
                    TagData td = (TagData)node.Tag;
                    if (td.BaseIndex == tagData.BaseIndex && td.SymbolOffset == tagData.SymbolOffset) {
                        return node;
                    }
                }
            }
            return null;
        }

        public bool ViewUpdateSymbol(TagData tagData) {
            //
            //  Update symbols for 1 "Symbol" based on (StationID, sModuleID, BaseIndex, SymbolOffset)
            //
            TreeListView.Node FoundNode = ViewFindSymbol(tagData);
            if (FoundNode == null) {
                return false;
            }
            Network.Module module = Program.Network.FindModule(tagData.StationID, tagData.sModuleID);
            if (module == null) {
                Program.Bug();
                return false;
            }
            // The module's Symbols list is indexed as BaseIndex + SymbolOffset + 1. For example,
            // BaseIndex 4 with SymbolOffset -1 gives index 4, the base row itself, and
            // SymbolOffset 2 gives index 7.
            int index = tagData.BaseIndex + tagData.SymbolOffset + 1;
            // An index past the end of the list is treated as a bug, and the row keeps its old
            // text.
            if (index >= module.Symbols.Count) {
                Program.Bug();
                return false;
            }
            Network.Symbol symbols = module.Symbols[index];
            if (symbols == null) {
                Program.Bug();
                return false;
            }
            // Master name, address and comment are written for every row found. The method returns
            // true once the cells are painted.
            FoundNode.Cells[(int)ColNum.MasterSymbol].Text = symbols.MasterName;
            FoundNode.Cells[(int)ColNum.MasterAdds].Text = symbols.MasterAddress;
            FoundNode.Cells[(int)ColNum.MasterComment].Text = symbols.MasterComment;
            // Only base rows, those with SymbolOffset -1, show a timing value, which is formatted
            // with an "ms" suffix. A TransferRate of 100 shows as "100ms", and
            // ValidateTransferRate strips the suffix again when the cell is edited.
            if (tagData.SymbolOffset == -1) {
                string rate = string.Format("{0}ms", symbols.TransferRate);
                FoundNode.Cells[(int)ColNum.Timing].Text = rate;
            }
            // Slave columns are written only when the row's cell count reaches the SlaveComment
            // column number. Rows with fewer cells keep only master data.
            if (FoundNode.Cells.Count >= (int)ColNum.SlaveComment) {
                FoundNode.Cells[(int)ColNum.SlaveSymbol].Text = symbols.SlaveName;
                FoundNode.Cells[(int)ColNum.SlaveAdds].Text = symbols.SlaveAddress;
                FoundNode.Cells[(int)ColNum.SlaveComment].Text = symbols.SlaveComment;
            }
            return true;
        }

        /// <summary>
        /// Repaints the master or slave address column for every row under the module that owns
        /// tagData's row. Sibling rows are refreshed only when that module node is expanded. A row
        /// with no TagData or no model symbol raises Program.Bug and stops the loop, leaving later
        /// rows unchanged. Returns false when the row or the module cannot be found.
        /// </summary>
        public bool ViewUpdateBaseAddress(TagData tagData, bool bMaster) {
            //
            //  Update symbols for 1 "BaseIndex" based on (StationID, sModuleID, BaseIndex, SymbolOffset)
            //
            TreeListView.Node node = ViewFindSymbol(tagData);
            if (node == null) {
                return false;
            }
            Network.Module module = Program.Network.FindModule(tagData.StationID, tagData.sModuleID);
            if (module == null || tagData.BaseIndex >= module.Symbols.Count) {
                Program.Bug();
                return false;
            }
            // Update all the symbols (just the address) since they depend on the BaseIndex
            TreeListView.Node ParentNode = node.ParentNode;
            treeListView1.BeginUpdate();
            if (ParentNode.Expanded) {
                for (int i = 0; i < ParentNode.ChildNodes.Count; i++) {
                    node = ParentNode.ChildNodes[i];
                    TagData td1 = node.Tag as TagData;
                    if (td1 == null) {
                        Program.Bug();
                        break;
                    }
                    Network.Symbol ns = Program.Network.FindSymbol(td1.StationID, td1.sModuleID, td1.BaseIndex, td1.SymbolOffset);
                    if (ns == null) {
                        Program.Bug();
                        break;
                    }
                    if (bMaster) {
                        node.Cells[(int)ColNum.MasterAdds].Text = ns.MasterAddress;
                    } else {
                        node.Cells[(int)ColNum.SlaveAdds].Text = ns.SlaveAddress;
                    }
                }
            }
            // For data transfer modules, the module row's master symbol text comes from
            // GetModuleText and is regenerated after the base change.
            if (Network.IsDataTransferID(module.ModuleID)) {
                ParentNode.Cells[(int)ColNum.MasterSymbol].Text = GetModuleText(module);
            }
            treeListView1.EndUpdate();
            return true;
        }

        /// <summary>
        /// Removes a station node from the root and reports its prior expansion through expanded.
        /// The result is None unless both the station and its parent were expanded. It is Station
        /// when both were, and Module when the first module child was expanded too; only that first
        /// child is checked. When the station is not found, Program.Bug is raised, false is
        /// returned and expanded stays None.
        /// </summary>
        protected bool ViewRemoveStation(int stationID, ref Expanded expanded) {
            expanded = Expanded.None;
            TreeListView.Node FoundNode = ViewFindStationNode(stationID);
            if (FoundNode == null) {
                Program.Bug();
                return false; // did not find it
            }
            if (FoundNode.Expanded && FoundNode.ParentNode.Expanded) {
                expanded = Expanded.Station;
                if (FoundNode.ChildNodes != null && FoundNode.ChildNodes.Count > 0 && FoundNode.ChildNodes[0].Expanded) {
                    expanded = Expanded.Module;
                }
            }
            rootNode.ChildNodes.Remove(FoundNode);
            return true;
        }

        /// <summary>
        /// Inserts a station node, keeping root children ordered by Utils.OrdinalCompare on station
        /// name. The scan stops at the first station whose name sorts after the new one, so i is
        /// that position, or Count when none does, which appends. Children without TagData are
        /// skipped but still counted in i. If the children at 0 and 1 are stations "A" and "C",
        /// inserting "B" breaks at i = 1.
        /// </summary>
        protected TreeListView.Node ViewInsertStation(Network.Station stn) {
            if (rootNode.ChildNodes == null) {
                return AddStationNode(rootNode, stn); // No RIOS yet
            }
            TreeListView.Node node = null;
            int i = 0;
            for (i = 0; i < rootNode.ChildNodes.Count; i++) {
                node = rootNode.ChildNodes[i];
                TagData td = (TagData)node.Tag;
                if (td != null) {
                    // A root child whose station ID is no longer in the network aborts the
                    // insertion with null.
                    Network.Station Compneuron = Program.Network.FindStationID(td.StationID);
                    if (Compneuron == null) {
                        Program.Bug();
                        return null;
                    }
                    int compare = Utils.OrdinalCompare(Compneuron.StationName, stn.StationName);
                    if (compare > 0) {
                        break;
                    }
                    // An equal name means the station is already shown. Program.Bug is raised and
                    // no node is inserted.
                    if (compare == 0) {
                        Program.Bug(); // ModifyStation covers this
                        return null;
                    }
                }
            }
            return InsertStationNode(i, stn);
        }

        /// <summary>
        /// Linear search of the root's children by StationID. Returns null when the root, its child
        /// collection or a matching node is missing. Children without TagData are skipped.
        /// </summary>
        protected TreeListView.Node ViewFindStationNode(int stationID) {
            if (rootNode == null) {
                return null;
            }
            TreeListView.NodeCollection nodeCol = rootNode.ChildNodes;
            if (nodeCol == null) {
                return null;
            }
            for (int i = 0; i < nodeCol.Count; i++) {
                TreeListView.Node node = nodeCol[i];
                TagData td = (TagData)node.Tag;
                if (td != null && stationID == td.StationID) {
                    return node;
                }
            }
            return null;
        }

        /// <summary>
        /// None leaves the node untouched. Station expands only the node, and Module expands the
        /// node and each of its direct children. This routine never collapses anything.
        /// </summary>
        protected void ExpandNode(TreeListView.Node node, Expanded expanded) {
            if (expanded != Expanded.None) { 
                node.Expanded = true;
                if (expanded == Expanded.Module) {
                    if (node.ChildNodes != null) {
                        for (int i = 0; i < node.ChildNodes.Count; i++) {
                            node.ChildNodes[i].Expanded = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Removes the first module node whose sModuleID equals the given one; string == compares
        /// values. Removing inside the loop is harmless because the method returns right away. When
        /// the last module goes, the station is marked not expandable, and the focused item is
        /// selected again. Returns false, without Program.Bug, when the station or module is
        /// missing.
        /// </summary>
        protected bool ViewRemoveModule(int stationID, string sModuleID) {
            TreeListView.Node StationNode = ViewFindStationNode(stationID);
            if (StationNode != null && StationNode.ChildNodes != null) {
                for (int i = 0; i < StationNode.ChildNodes.Count; i++) {
                    TreeListView.Node node = StationNode.ChildNodes[i];
                    TagData td = (TagData)node.Tag;
                    if (td.sModuleID == sModuleID) {
                        StationNode.ChildNodes.Remove(node);
                        if (StationNode.ChildNodes.Count == 0) {
                            StationNode.Expandable = false;
                        }
                        if (treeListView1.FocusedItem != null) {
                            treeListView1.FocusedItem.Selected = true;
                        }
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the first module node under the station whose sModuleID equals the given one. A
        /// null sModuleID matches only a child whose sModuleID is also null. Returns null when the
        /// station or module is absent.
        /// </summary>
        public TreeListView.Node ViewFindModule(int stationID, string sModuleID) {
            TreeListView.Node StationNode = ViewFindStationNode(stationID);
            if (StationNode != null && StationNode.ChildNodes != null) {
                for (int i = 0; i < StationNode.ChildNodes.Count; i++) {
                    TreeListView.Node node = StationNode.ChildNodes[i];
                    TagData td = (TagData)node.Tag;
                    if (td.sModuleID == sModuleID) {
                        return node;
                    }
                }
            }
            return null;
        }

        public void ViewUpdateDiagnosticFlags() {
            // Rebuilds the diagnostic flag subtree at rootNode.ChildNodes[0] from the network's
            // current sDiagFlagAdds and DiagFlagCount. The expansion of that node and of its first
            // child is saved, and both are collapsed before RemoveAll. The saved states are
            // reapplied after AddMasterDiagnosticFlags. The node must have at least one child on
            // entry for the first child's state to be read.
            TreeListView.Node dfNode = rootNode.ChildNodes[0];
            bool bExpanded = dfNode.Expanded;
            bool bExpandedModule = dfNode.ChildNodes[0].Expanded;
            treeListView1.BeginUpdate();
            dfNode.ChildNodes[0].Expanded = false;
            dfNode.Expanded = false;
            dfNode.ChildNodes.RemoveAll();
            // Now update with new data
            AddMasterDiagnosticFlags(dfNode, Program.Network.sDiagFlagAdds, Program.Network.DiagFlagCount);
            // Expand only if it was already expanded
            if (bExpanded) {
                dfNode.Expanded = true;
                // The first child is expanded again only if both it and the parent were expanded
                // before the rebuild.
                if (bExpandedModule) {
                    dfNode.ChildNodes[0].Expanded = true;
                }
            }
            treeListView1.EndUpdate();
        }

        protected TreeListView.Node ViewUpdateModule(int stationID, string sModuleID) {
            // Replaces one module's node with a freshly built one at the same index, keeping its
            // expanded state. Only the module node keeps its state; its rebuilt children do not.
            // Selection is cleared. A missing station or module node raises Program.Bug and
            // returns null.
            TreeListView.Node FoundNode = ViewFindStationNode(stationID);
            if (FoundNode == null) {
                Program.Bug();
                return null;
            }
            treeListView1.BeginUpdate();
            treeListView1.ClearSelectedNodes();
            bool bExpanded = false;
            bool bFound = false;
            int i = 0;
            for (i = 0; i < FoundNode.ChildNodes.Count; i++) {
                TreeListView.Node tNode = FoundNode.ChildNodes[i];
                TagData tag = (TagData)tNode.Tag;
                if (tag.sModuleID == sModuleID) {
                    bExpanded = tNode.Expanded;
                    FoundNode.ChildNodes.Remove(tNode);
                    bFound = true;
                    break;
                }
            }
            if (!bFound) {
                // EndUpdate is called before bailing out, so the BeginUpdate above stays balanced
                // on this path.
                treeListView1.EndUpdate();
                Program.Bug();
                return null;
            }
            // Now update with new data
            Network.Station stn = Program.Network.FindStationID(stationID);
            Network.Module module = Program.Network.FindModule(stationID, sModuleID);
            // Because the loop breaks on the match, i still holds the removed node's position, so
            // AddModule reinserts it there. If the module at index 2 of 4 is removed, the new node
            // goes back to index 2 among the remaining 3.
            TreeListView.Node node = AddModule(FoundNode, stn, module, i);
            if (bExpanded) {
                node.Expanded = true;
            }
            treeListView1.EndUpdate();
            return node;
        }

        //
        //  Handle changes to Menus and ToolBar Buttons
        //
        public bool OnUpdateUI(string sID, ref string sText, ref bool bEnabled, ref bool bChecked) {
            // Computes enabled state, checked state and menu text for a command ID. The method
            // returns true when this view handles the ID and false for unknown IDs. IDs starting
            // with toolStripSeparator count as handled and are always enabled. Both flags start
            // false. While a cell is being edited, every ID is reported as handled but disabled.
            bEnabled = false;
            bChecked = false;
            if (treeListView1.IsEditing()) {
                return true;
            }
            // Editing rights are off when the network is read-only. They are also off when the
            // focused node belongs to a read-only station; rows with StationID -1 consult no
            // station.
            bool bIsMasterOrEditable = !Program.Network.IsReadOnly;
            //
            //  Determine if DT or Symbols selected (or BaseAddress selected)
            //
            TagData td = null;
            Network.Station stn = null;
            TreeListView.Node node = (TreeListView.Node)treeListView1.FocusedNode;
            if (node != null) {
                td = node.Tag as TagData;
                if (td != null && td.StationID != -1) {
                    stn = Program.Network.FindStationID(td.StationID);
                    if (stn.IsReadOnly) {
                        bIsMasterOrEditable = false;
                    }
                }
            }
            // selectedCell is read only by idAddToWatchWindow below.
            ColNum selectedCell = (ColNum)treeListView1.SelectedCellIndex;
            int selectedItemsCount = treeListView1.SelectedItems.Count;

            switch (sID) {
              case "idNewDataTransferArray":
                // A new data transfer array needs a focused station that has a program, plus
                // editing rights.
                if (stn != null && stn.HasProgram && bIsMasterOrEditable) {
                    bEnabled = true;
                }
                break;
              case "idEditDataTransferArray":
                if (td != null && td.sModuleID != null && bIsMasterOrEditable) {
                    bEnabled = Network.IsDataTransferID(td.sModuleID);
                }
                break;              
              case "idRestoreDefaultSymbols":
                // Restoring defaults needs more than one item in the tree, plus editing rights.
                bEnabled = treeListView1.Items.Count > 1 && bIsMasterOrEditable;
                break;
              case "idRenameSlaveSymbols":
                if (td != null && Network.IsDataTransferID(td.sModuleID) && bIsMasterOrEditable) {
                    bEnabled = true;
                }
                break;
              // Cut, Copy and Delete share one priority order. A data transfer module row
              // (BaseIndex -1 under a data transfer module) comes first, then selected symbols,
              // then a selected base address. The menu text follows the winning case. When none
              // applies, the generic label stays and the command is disabled. Copy, unlike the
              // other two, does not require editing rights.
              case "idCut":
                sText = sCut;
                if (td != null && bIsMasterOrEditable) {
                    if (Network.IsDataTransferID(td.sModuleID) && td.BaseIndex == -1) {
                        sText = sCutDataTransferArray;
                        bEnabled = true;
                    } else if (HasSelectedSymbols(false)) {
                        sText = sCutSymbols;
                        bEnabled = true;
                    } else if (IsBaseAddressSelected()) {
                        sText = sCutBaseAddress;
                        bEnabled = true;
                    }
                }
                break;
              case "idCopy":
                sText = sCopy;
                if (td != null) {
                    if (Network.IsDataTransferID(td.sModuleID) && td.BaseIndex == -1) {
                        sText = sCopyDataTransferArray;
                        bEnabled = true;
                    } else if (HasSelectedSymbols(false)) {
                        sText = sCopySymbols;
                        bEnabled = true;
                    } else if (IsBaseAddressSelected()) {
                        sText = sCopyBaseAddress;
                        bEnabled = true;
                    }
                }
                break;
              case "idDelete":
                sText = sDelete;
                if (td != null && bIsMasterOrEditable) {
                    if (Network.IsDataTransferID(td.sModuleID) && td.BaseIndex == -1) {
                        sText = sDeleteDataTransferArray;
                        bEnabled = true;
                    } else if (HasSelectedSymbols(false)) {
                        sText = sDeleteSymbols;
                        bEnabled = true;
                    } else if (IsBaseAddressSelected()) {
                        sText = sDeleteBaseAddress;
                        bEnabled = true;
                    }
                }
                break;
              case "idPaste":
                // Clipboard formats are checked in order. sSEClipboardFormat enables paste
                // anywhere, labelled for a base address when one is selected. sSRIOClipboardData
                // pastes only onto a selected base address or a row with BaseIndex -1. Plain text
                // depends on the focused column.
                sText = sPaste;
                if (bIsMasterOrEditable) {
                    if (Clipboard.ContainsData(sSEClipboardFormat)) {
                        if (IsBaseAddressSelected()) {
                            sText = sPasteBaseAddress;
                        } else {
                            sText = sPasteSymbols;
                        }
                        bEnabled = true;
                    } else if (Clipboard.ContainsData(sSRIOClipboardData)) {
                        if (IsBaseAddressSelected()) {
                            sText = sPasteBaseAddress;
                            bEnabled = true;
                        } else if (td != null && td.BaseIndex == -1) {
                            sText = sPasteDataTransferArray;
                            bEnabled = true;
                        }
                    } else if (Clipboard.ContainsData(typeof(String).FullName) || Clipboard.ContainsData("Text")) {
                        if (IsBaseAddressSelected()) {
                            sText = sPasteBaseAddress;
                            bEnabled = true;
                        } else if (td != null && td.BaseIndex != -1 && treeListView1.FocusedCell != null) {
                            int index = treeListView1.FocusedCell.Index;
                            ColNum location = (ColNum)index;
                            switch (location) {
                              case ColNum.MasterSymbol:
                              case ColNum.SlaveSymbol:
                                sText = sPasteSymbol;
                                bEnabled = true;
                                break;
                              case ColNum.MasterAdds:
                              case ColNum.SlaveAdds:
                                // Text pastes into an address column only on base rows. For
                                // example, BaseIndex 0 with SymbolOffset -1 enables it, while
                                // SymbolOffset 3 leaves it disabled.
                                if (td.BaseIndex >= 0 && td.SymbolOffset == -1) {
                                    sText = sPasteBaseAddress;
                                    bEnabled = true;
                                }
                                break;
                              case ColNum.MasterComment:
                              case ColNum.SlaveComment:
                                sText = sPasteComment;
                                bEnabled = true;
                                break;
                              default:
                                break;
                            }
                        }
                    }
                }
                break;
              case "idSymbolTagNames":
                // Tag names are enabled straight away for data transfer modules. Otherwise,
                // columns numbered up to MasterComment enable the command, and later columns do so
                // only when the station has a program.
                if (td != null && HasSelectedSymbols(false)) {
                    if (Network.IsDataTransferID(td.sModuleID)) {
                        bEnabled = true;
                    } else if (treeListView1.FocusedCell != null) {
                        ColNum selectedColumnType = (ColNum)treeListView1.FocusedCell.Index;
                        if (selectedColumnType <= ColNum.MasterComment) {
                            bEnabled = true;
                        } else if (stn != null && stn.HasProgram) {
                            bEnabled = true;
                        }
                    }
                }
                break;
              case "idCrossReferenceList":
              case "idGotoDefinition":
                if (td != null) {
                    // Cross references on StationID -1 rows need a row with more cells than the
                    // MasterAdds index and a non-empty master symbol. Otherwise both commands need
                    // a module row with BaseIndex >= 0, and GotoDefinition is excluded on base
                    // rows. The column rule then matches idSymbolTagNames.
                    if (sID == "idCrossReferenceList" && td.StationID == -1
                        && node.Cells.Count > (int)ColNum.MasterAdds && !string.IsNullOrEmpty(node.Cells[(int)ColNum.MasterSymbol].Text)) {
                        bEnabled = true;
                    } else {
                        if (td.sModuleID != null && td.BaseIndex >= 0 
                            && !(sID == "idGotoDefinition" && td.SymbolOffset == -1)  && treeListView1.FocusedCell != null) {
                                int index = treeListView1.FocusedCell.Index;
                                ColNum selectedColumnType = (ColNum)index;
                                if (selectedColumnType <= ColNum.MasterComment) {
                                    bEnabled = true;
                                } else if (stn != null && stn.HasProgram) {
                                    bEnabled = true;
                                }
                        }
                    }
                }
                break;
              case "idDeviceConfigurator":
                if (stn != null) {
                    bEnabled = true;
                }
                break;              
              case "idFindAndReplace":
                if (treeListView1.Nodes != null && bIsMasterOrEditable) {
                    bEnabled = treeListView1.Nodes.Count > 0;
                }
                break;
              case "idExpandAll":
              case "idCollapseAll":
              case "idShowModules":
                if (treeListView1.Nodes != null && treeListView1.Nodes.Count > 0) {
                    bEnabled = true;
                }
                break;
              case "idFind":
              case "idShowRIOs":
                if (treeListView1.Nodes != null && treeListView1.Nodes.Count > 0) {
                    bEnabled = true;
                }
                break;
              case "idColumns":
                bEnabled = true;
                break;
              case "idTransferDisabled":
                // The checked state mirrors the module's TransferDisabled flag whenever the module
                // exists. The enabled state follows editing rights.
                if (node != null && IsModuleNode(node)) {
                    Network.Module mod = Program.Network.FindModule(td.StationID, td.sModuleID);
                    if (mod != null) {
                        bEnabled = bIsMasterOrEditable;
                        bChecked = mod.TransferDisabled;
                    }
                }
                break;
              case "idTransferRate":
                if (node != null) {
                    // Transfer rate is enabled on module rows or base rows whose module exists in
                    // the network, when editing rights allow.
                    if ( (IsModuleNode(node) || IsBaseAddressNode(node)) && bIsMasterOrEditable) {
                        Network.Module mod = Program.Network.FindModule(td.StationID, td.sModuleID);
                        if (mod != null) {
                            bEnabled = true;
                        }
                    }
                }
                break;
              case "idStationProperties":
              case "idRIOProperties":
                if (td != null && td.StationID != -1) {
                    bEnabled = true;
                }
                break;
              case "idAddToWatchWindow":
                // A selected cell beyond the Timing column keeps watch disabled. Otherwise the
                // command is enabled for selected symbols, or for a focused module or base row.
                if (selectedCell > ColNum.Timing) {
                    break;
                }
                if (HasSelectedSymbols(true)) {
                    bEnabled = true;
                }
                if (node != null && (IsModuleNode(node) || IsBaseAddressNode(node))) {
                    bEnabled = true;
                }
                break;
              default:
                if (sID.StartsWith("toolStripSeparator")) {
                    bEnabled = true;
                } else {
                    return false;
                }
                break;
            }
            return true;
        }

        public bool DoCommand(string sID) {
            // The status bar is cleared before dispatch, even for IDs this view does not handle.
            // Each handler is called with this control as sender and EventArgs.Empty.
            Program.MainForm.StatusBarMessage(null, false); // Clear the status bar
            switch (sID) {
              case "idDeviceConfigurator":
                OnDeviceConfigurator(this, EventArgs.Empty);
                break;
              case "idDelete":
                OnDelete(this, EventArgs.Empty);
                break;
              case "idRestoreDefaultSymbols":
                OnRestoreDefaultSymbols(this, EventArgs.Empty);
                break;
              case "idRenameMasterSymbols":
                OnRenameMasterSymbols(this, EventArgs.Empty);
                break;
              case "idRenameSlaveSymbols":
                OnRenameSlaveSymbols(this, EventArgs.Empty);
                break;
              case "idStationProperties":
                OnStationProperties(this, EventArgs.Empty);
                break;
              case "idCut":
                OnCut(this, EventArgs.Empty);
                break;
              case "idCopy":
                OnCopy(this, EventArgs.Empty);
                break;
              case "idPaste":
                OnPaste(this, EventArgs.Empty);
                break;
              case "idRenumberSlaveAddresses":
                OnRenumberSlaveAddresses(this, EventArgs.Empty);
                break;
              case "idFind":
                OnFind(this, EventArgs.Empty);
                break;
              case "idFindAndReplace":
                OnFindAndReplace(this, EventArgs.Empty);
                break;
              case "idSymbolTagNames":
                OnSymbolTagNames(this, EventArgs.Empty);
                break;
              default:
                // IDs without a case here return false, including some that OnUpdateUI enables,
                // such as idExpandAll or idColumns.
                return false;
            }
            return true;
        }

        private void OnExpandAll(object sender, System.EventArgs e) {
            // The main form shows a wait cursor while every node is expanded, then switches back
            // to the default cursor.
            Program.MainForm.Cursor = Cursors.WaitCursor;
            treeListView1.ExpandAll();
            Program.MainForm.Cursor = Cursors.Default;
        }
    }
}
