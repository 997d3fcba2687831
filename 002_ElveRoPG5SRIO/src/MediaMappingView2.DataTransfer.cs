/*
 * Lets a tree list of stations, modules and symbols be inspected, searched and edited, with data
 * transfer arrays as the main editable items. The kind of each node is read from which fields of
 * its TagData are -1 or null, and that classification drives range collection and command checks.
 * Each data transfer command uses the same pattern. A UI handler checks the focused or selected
 * nodes and packs its inputs into an Action. A Do method applies it; on success the action goes to
 * the undo/redo manager, with the Do method reused as the redo handler. Every Do and Undo method
 * changes the model through Program.Network, refreshes or removes the affected tree nodes, then
 * reassigns data transfer IDs and revalidates the network.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Text;
using System.Windows.Forms;
using System.Xml.XPath;
using ElveRo.PG5.LanguageManagement;
using static TreeListView;

namespace ElveRo.PG5.SRIO {
	#region MediaMappingView2 Class

	public partial class MediaMappingView2 : UserControl, ElveRo.PG5.SRIO.ISRIOView, ILanguage {

		#region Object Tag Methods

		/// <summary>
		/// The root node is the one whose tag has StationID -1. A null node, or a node without a
		/// TagData tag, is never treated as the root.
		/// </summary>
		protected bool IsRootNode(TreeListView.Node node) {
			if (node != null) {
				MediaMappingView2.TagData tag = node.Tag as MediaMappingView2.TagData;
				if (tag != null) {
					return (tag.StationID == -1);
				} // end if
			} // end if
			return false;
		}

		/// <summary>
		/// A module node has a station and a module ID but no base index (BaseIndex -1). This sets
		/// it apart from station nodes (no module ID) and from base address nodes (a base index is
		/// set).
		/// </summary>
		protected bool IsModuleNode(TreeListView.Node node) {
			if (node != null) {
				MediaMappingView2.TagData tag = node.Tag as MediaMappingView2.TagData;
				if (tag != null && tag.StationID != -1 && tag.sModuleID != null && tag.BaseIndex == -1) {
					return true;
				} // end if
			} // end if
			return false;
		}

		/// <summary>
		/// A base address node has a base index set but no symbol offset (SymbolOffset -1). Nodes
		/// with a symbol offset are not matched by any of these four checks.
		/// </summary>
		protected bool IsBaseAddressNode(TreeListView.Node node) {
			if (node != null) {
				MediaMappingView2.TagData tag = node.Tag as MediaMappingView2.TagData;
				if (tag != null && tag.StationID != -1 && tag.sModuleID != null && tag.BaseIndex != -1 && tag.SymbolOffset == -1) {
					return true;
				} // end if
			} // end if
			return false;
		}

		/// <summary>
		/// A station node has a real StationID and a null module ID, whatever its other fields
		/// hold.
		/// </summary>
		protected bool IsStationNode(TreeListView.Node node) {
			if (node != null) {
				MediaMappingView2.TagData tag = node.Tag as MediaMappingView2.TagData;
				if (tag != null && tag.StationID != -1 && tag.sModuleID == null) {
					return true;
				} // end if
			} // end if
			return false;
		}

		#endregion // Object Tag Methods

		/// <summary>
		/// Turns the current selection into base address ranges, one TagData per distinct (station,
		/// module, base index). A selected station expands to every base symbol of every module it
		/// has. A selected module expands to its own base symbols. A selected base address node is
		/// copied as is. Symbol-level and root selections add nothing. Returns null when a station
		/// or module in the selection cannot be found in the network; the out counts then stay 0.
		/// </summary>
		public List<TagData> GetSelectedTransferRanges(out int nTotalStations, out int nTotalModules) {
			nTotalStations = 0;
			nTotalModules = 0;
			int nCountStations = 0;
			int nCountModules = 0;
			List<TagData> arrRanges = new List<TagData>();

			foreach(ListViewItem item in treeListView1.SelectedItems) {
				TreeListView.Node node = item.Tag as TreeListView.Node;
				if (node == null) {
					continue;
				}
				TagData tag = node.Tag as TagData;
				// StationID >= 0 leaves out the root node, whose StationID is -1.
				if (tag != null && tag.StationID >= 0) {
					if (tag.sModuleID == null) {
						nCountStations++;
						Network.Station station = Program.Network.FindStationID(tag.StationID);
						if (station == null) {
							Program.Bug();
							return null;
						}
						// A selected station adds all of its modules to the module count, even
						// modules that add no new range.
						int nModCount = station.GetModuleCount();
						nCountModules += nModCount;
						for (int m = 0; m < nModCount; m++) {
							Network.Module module = station.GetModule(m);
							if (module == null) {
								Program.Bug();
								return null;
							}
							// The symbol's index in module.Symbols becomes the range's BaseIndex,
							// so ranges refer to base symbols by position.
							for (int b = 0; b < module.Symbols.Count; b++) {
								Network.Symbol sym = module.Symbols[b];
								if (sym.IsBaseSymbol) {
									bool bFound = false;
									foreach(TagData s in arrRanges) {
										// Ranges are compared by station, module ID and base index
										// only. Selecting a station together with one of its
										// modules therefore does not produce the same range twice.
										if (s.StationID == station.StationID && s.sModuleID == module.ModuleID && s.BaseIndex == b) {
											bFound = true;
											break;
										}
									}
									if (!bFound) {
										// SymbolOffset -1 marks the new tag as a base address
										// range, not a single symbol.
										tag = new MediaMappingView2.TagData(station.StationID, module.ModuleID, b, -1);
										arrRanges.Add(tag);
									} // end if
								} // end if
							} // end for
						} // end for
					} else if (tag.BaseIndex == -1) {
						int nStationID = tag.StationID;
						Network.Module module = Program.Network.FindModule(tag.StationID, tag.sModuleID);
						if (module == null) {
							Program.Bug();
							return null;
						}
						// A selected module counts once, and only if at least one of its base
						// symbols gave a new range. For example, if its station was handled
						// earlier in the selection, it adds no ranges and is not counted again.
						bool bCountedModule = false;
						for(int b=0; b<module.Symbols.Count; b++) {
							Network.Symbol sym = module.Symbols[b];
							if (sym.IsBaseSymbol) {
								bool bFound = false;
								foreach(TagData s in arrRanges) {
									if (s.StationID == nStationID && s.sModuleID == module.ModuleID && s.BaseIndex == b) {
										bFound = true;
										break;
									}
								}
								if (!bFound) {
									tag = new MediaMappingView2.TagData(nStationID, module.ModuleID, b, -1);
									arrRanges.Add(tag);
									if (!bCountedModule) {
										nCountModules++;
										bCountedModule = true;
									}
								} // end if
							} // end if
						} // end for
					} else if (tag.SymbolOffset == -1) {
						bool bFound = false;
						foreach(TagData s in arrRanges) {
							if (s.StationID == tag.StationID && s.sModuleID == tag.sModuleID && s.BaseIndex == tag.BaseIndex) {
								bFound = true;
								break;
							}
						}
						if (!bFound) {
							// The copy keeps later changes to the returned list away from the
							// node's own tag.
							arrRanges.Add(new MediaMappingView2.TagData(tag));
						} // end if
					} // end if
				} // end if
			} // end foreach
			// The out values are written only here, so on an early null return the caller sees 0
			// stations and 0 modules.
			nTotalModules = nCountModules;
			nTotalStations = nCountStations;
			return arrRanges;
		}

		/// <summary>
		/// Unlike GetSelectedTransferRanges, the list holds the nodes' own TagData objects rather
		/// than copies, and includes tags of every node kind.
		/// </summary>
		public List<MediaMappingView2.TagData> GetSelectedTagData() {
			List<MediaMappingView2.TagData> arrData = new List<MediaMappingView2.TagData>();
			foreach(ListViewItem item in treeListView1.SelectedItems) {
				TreeListView.Node node = item.Tag as TreeListView.Node;
				if (node == null) {
					continue;
				}
				TagData tag = node.Tag as TagData;
				if (tag != null) {
					arrData.Add(tag);
				} // end if
			} // end foreach
			return arrData;
		}

		#region ISRIOView Interface Implementations

		public bool IsEditing() {
			return treeListView1.IsEditing();
		}

		public bool EndEditing() {
			return treeListView1.EndEditing(true);
		}

		public bool HasSelection() {
			// True only when more than one item is selected; a single selected item gives false.
			return (treeListView1.SelectedItems != null && treeListView1.SelectedItems.Count > 1);
		}

		#region OnGotoMediaMapping Method

		/// <summary>
		/// Scrolls to the end of the tree first: the last station, then its last child. The
		/// EnsureVisible on the target station then scrolls back up to reach it.
		/// BeginUpdate/EndUpdate keep this from being drawn step by step. If the station has no
		/// node, only the scrolling to the end happens.
		/// </summary>
		public void OnGotoMediaMapping(Network.Station stn) {
			treeListView1.ClearSelectedNodes();
			treeListView1.BeginUpdate();
			if (rootNode.ChildNodes.Count > 0) {
				TreeListView.Node nodeLast = rootNode.ChildNodes[rootNode.ChildNodes.Count-1];
				if (nodeLast.Item != null) {
					treeListView1.EnsureVisible(nodeLast.Item.Index);
					if (nodeLast.ChildNodes != null && nodeLast.ChildNodes.Count > 0) {
						ListViewItem itemLast = nodeLast.ChildNodes[nodeLast.ChildNodes.Count-1].Item;
						if (itemLast != null) {
							treeListView1.EnsureVisible(itemLast.Index);
						}
					}
				}
			}

			TreeListView.Node node = ViewFindStationNode(stn.StationID);
			if (node != null) {
				node.Expanded = true;
				node.Selected = true;
				node.Item.EnsureVisible();
				treeListView1.Focus();
			}
			treeListView1.EndUpdate();
		}

		#endregion

		#region OnHelpRequested Method

		private void OnHelpRequested(object sender, HelpEventArgs hlpevent) {
			Program.MainForm.ShowHelp("MediaMappingView");
		}

		#endregion // OnHelpRequested Method

		#region SelectSymbol Method

		/// <summary>
		/// Selects a module's node, or one of its symbol nodes when symbol is given, and returns
		/// it. Returns null when the module has no node in the view.
		/// </summary>
		public TreeListView.Node SelectSymbol(Network.Station station, Network.Module module, Network.Symbol symbol) {
			TreeListView.Node node = ViewFindModule(station.StationID, module.ModuleID);
			if (node == null) {
				return null;
			}

			if (symbol != null) {
				// The symbol is matched by reference, and its index in module.Symbols is used as
				// the child node index. This relies on the module's child nodes being in the same
				// order as its symbols. If no match is found, the module node itself is selected.
				for(int i=0; i<module.Symbols.Count; i++) {
					Network.Symbol sym = module.Symbols[i];
					if (Object.ReferenceEquals(sym, symbol) && node.ChildNodes != null && i<node.ChildNodes.Count) {
						node = node.ChildNodes[i];
						break;
					} // end if
				} // end for
			} // end if

			treeListView1.EnsureNodeVisible(node);
			treeListView1.ClearSelectedNodes();
			node.Selected = true;
			return node;
		}

		/// <summary>
		/// Finds the first symbol node whose column 1 text or column 7 text equals sSymbol. The
		/// search goes station by station, then module by module. The media mapping view is opened
		/// first if it is hidden.
		/// </summary>
		public TreeListView.Node SelectSymbol(string sSymbol) {
			if (!this.Visible) {
				Program.MainForm.OnViewMediaMapping(this, EventArgs.Empty);
			} // end if
			if (rootNode == null) {
				return null;
			}
			TreeListView.NodeCollection stations = rootNode.ChildNodes;
			if (stations == null) {
				return null;
			}
			TreeListView.Node found = null;
			TreeListView.Node.Cell cellx = null;
			for(int i=0; i<stations.Count; i++) {
				TreeListView.Node stationNode = stations[i];
				TreeListView.NodeCollection modules = stationNode.ChildNodes;
				// Every station and module node is expected to have a child collection; a missing
				// one is reported as a bug and ends the search.
				if (modules == null) {
					Program.Bug();
					return null;
				}
				for(int j=0; j<modules.Count; j++) {
					TreeListView.Node moduleNode = modules[j];
					TreeListView.NodeCollection symbols = moduleNode.ChildNodes;
					if (symbols == null) {
						Program.Bug();
						return null;
					}
					for(int k=0; k<symbols.Count; k++) {
						TreeListView.Node symbolNode = symbols[k];
						if (symbolNode.Cells.Count < 1) {
							continue;
						}
						cellx = symbolNode.Cells[1];
						// String.Compare with two arguments is case-sensitive and
						// culture-sensitive, so only an exact text match selects the node.
						if (String.Compare(cellx.Text, sSymbol) == 0) {
							found = symbolNode;
							break;
						} // end if
						if (symbolNode.Cells.Count < 7) {
							continue;
						}
						cellx = symbolNode.Cells[7];
						if (String.Compare(cellx.Text, sSymbol) == 0) {
							found = symbolNode;
							break;
						} // end if
					} // end for
					// The inner break only leaves the symbol loop, so found is checked again to
					// leave the module and station loops too.
					if (found != null) {
						break;
					} // end if
				} // end for
				if (found != null) {
					break;
				} // end if
			} // end for
			// cellx still holds the matching cell, so that cell, not just the row, is scrolled
			// into view and focused.
			if (found != null) {
				treeListView1.ClearSelectedNodes();
				treeListView1.EnsureCellVisible(cellx);
				found.Selected = true;
				cellx.Focused = true;
				treeListView1.Focus();
			} // end if
			return found;
		}

		#endregion

		/// <summary>
		/// The dialog works directly on the tree list's column collection, so on OK only a repaint
		/// is needed.
		/// </summary>
		private void OnColumns(object sender, EventArgs e) {
			ColumnsForm form = new ColumnsForm();
			form.Columns = treeListView1.Columns;
			if (form.ShowDialog(this) == DialogResult.OK) {
				treeListView1.Invalidate();
			} // end if
		}

		/// <summary>
		/// With exactly eight columns, the last one is kept stretched by setting its width to -2,
		/// the ListView value that auto-sizes it. A column at width 0 is hidden and is left as it
		/// is.
		/// </summary>
		private void OnSizeChanged(object sender, EventArgs e) {
			if (treeListView1.Columns.Count == 8) {
				ColumnHeader col = treeListView1.Columns[7];
				if (col.Width != 0) {
					col.Width = -2;
				}
			} // end if
		}

		private void OnColumnWidthChanged(object sender, ColumnWidthChangedEventArgs e) {
			if (!ignoreColumnWidthChanged && treeListView1.Columns.Count == 8) {
				// Setting the width inside this handler raises ColumnWidthChanged again. The flag
				// stops that nested call from resizing a second time.
				ignoreColumnWidthChanged = true;
				ColumnHeader col = treeListView1.Columns[7];
				if (col.Width != 0) {
					col.Width = -2;
				}
				ignoreColumnWidthChanged = false;
			} // end if
		}

		/// <summary>
		/// Returns the widths of every column except column 0. For eight columns the array has
		/// seven entries, for columns 1 to 7 in order.
		/// </summary>
		public float[] GetColumnWidths() {
			int nCount = treeListView1.Columns.Count - 1;
			float[] nWidths = new float[nCount];
			for(int i=0; i<nCount; i++) {
				ColumnHeader col = treeListView1.Columns[i+1];
				nWidths[i] = col.Width;
			} // end for
			return nWidths;
		}

		#region DataTransfer Disable

		/// <summary>
		/// Toggles data transfer for all selected module nodes. The new state is the opposite of
		/// the focused module's current flag, and the focused node must be a module. Non-module
		/// nodes in the selection are ignored.
		/// </summary>
		protected void OnTransferDisabled(object sender, EventArgs e) {
			TreeListView.Node node = treeListView1.FocusedNode;
			if (!IsModuleNode(node)) {
				Program.Bug();
				return;
			} // end if
			MediaMappingView2.TagData tag = (MediaMappingView2.TagData)node.Tag;
			if (tag == null) {
				Program.Bug();
				return;
			} // end if
			Network.Module module = Program.Network.FindModule(tag.StationID, tag.sModuleID);
			if (module == null) {
				Program.Bug();
				return;
			} // end if

			bool bDisable = !module.TransferDisabled;

			Action action = new Action();
			action.Command = Action.Commands.TransferDisable;
			ArrayList arrDisableData = new ArrayList();
			action.Param1 = arrDisableData;
			action.Param2 = bDisable;
			action.Param3 = tag;
			// arrOriginal runs parallel to arrDisableData: entry i is module i's flag before the
			// change, and undo uses it to restore each module separately. A module that cannot be
			// found is recorded as the opposite of the new state.
			List<bool> arrOriginal = new List<bool>();
			action.UndoData = arrOriginal;
			foreach(ListViewItem item in treeListView1.SelectedItems) {
				TreeListView.Node nx = (TreeListView.Node)item.Tag;
				if (IsModuleNode(nx)) {
					MediaMappingView2.TagData txx = (MediaMappingView2.TagData)nx.Tag;
					arrDisableData.Add(new MediaMappingView2.TagData(txx));
					Network.Module mx = Program.Network.FindModule(txx.StationID, txx.sModuleID);
					arrOriginal.Add(mx != null ? mx.TransferDisabled : !bDisable);
				} // end if
			} // end foreach
			if (arrDisableData.Count == 0) {
				Program.Bug();
				return;
			} // end if
			if (DoTransferDisable(action)) {
				string sAction;
				if (bDisable) {
					// Localized text for the undo/redo entry, with an English fallback when the
					// language manager has no string.
					sAction = languageManager.GetString(this.Name, "M057");
					if (sAction == null) {
						sAction = "Disable Data Transfer";
					}
				} else {
					sAction = languageManager.GetString(this.Name, "M058");
					if (sAction == null) {
						sAction = "Enable Data Transfer";
					}
				}
				Program.MainForm.UndoRedoManager.AddAction(action, sAction, new UndoRedoManager.UndoHandler(UndoTransferDisable), new UndoRedoManager.RedoHandler(DoTransferDisable));
			} // end if
		}

		/// <summary>
		/// Applies Param2 to every module tag in Param1 and selects the updated nodes. The node
		/// matching Param3 also gets focus. This runs for the first action, for redo, and twice
		/// from undo with split lists. A failed lookup or update stops the loop, but the refresh,
		/// ID reassignment and validation still run, and the method returns true.
		/// </summary>
		protected bool DoTransferDisable(object a) {
			Action action = (Action)a;
			ArrayList arrDisableData = (ArrayList)action.Param1;
			bool bDisable = (bool)action.Param2;
			MediaMappingView2.TagData tagMaster = (MediaMappingView2.TagData)action.Param3;

			treeListView1.BeginUpdate();
			foreach(MediaMappingView2.TagData tag in arrDisableData) {
				// Compared by station and module ID only, because the master tag and the list
				// entries are separate TagData objects.
				bool bMaster = (tag.StationID == tagMaster.StationID && tag.sModuleID == tagMaster.sModuleID);
				Network.Station stn = Program.Network.FindStationID(tag.StationID);
				if (stn == null) {
					Program.Bug();
					break;
				} // end if
				Network.Module module = Program.Network.FindModule(tag.StationID, tag.sModuleID);
				if (module == null) {
					Program.Bug();
					break;
				} // end if
				if (!Program.Network.UpdateMasterModule(tag.StationID, tag.sModuleID, bDisable)) {
					break;
				} // end if
				TreeListView.Node nodeModule = ViewUpdateModule(stn.StationID, module.ModuleID);
				if (nodeModule == null) {
					break;
				} // end if
				treeListView1.EnsureNodeVisible(nodeModule);
				nodeModule.Item.Selected = true;
				if (bMaster) {
					nodeModule.Item.Focused = true;
				} // end if
			} // end foreach
			treeListView1.EndUpdate();
			// IDs are reassigned after the change so they reflect the new set of enabled modules.
			Program.Network.AssignDataTransferIDs(0);
			Program.MainForm.ValidateNetwork();
			treeListView1.Focus();
			return true;
		}

		/// <summary>
		/// Undo runs the same routine once for the modules that were disabled before and once for
		/// those that were enabled. The list and flag are then put back so a later redo applies the
		/// original direction.
		/// </summary>
		protected bool UndoTransferDisable(object a) {
			Action action = (Action)a;
			bool bDisable = (bool)action.Param2;
			treeListView1.ClearSelectedNodes();
			ArrayList arrAll = (ArrayList)action.Param1;
			List<bool> arrOriginal = action.UndoData as List<bool>;
			ArrayList arrOn = new ArrayList();
			ArrayList arrOff = new ArrayList();
			// Example: A was enabled (false) and B was disabled (true) before a disable. B goes to
			// arrOn and is disabled again; A goes to arrOff and is enabled again.
			for (int i = 0; i < arrAll.Count; i++) {
				// If no original flag was recorded for an entry, it is taken to have had the
				// opposite of the applied state.
				bool bWas = (arrOriginal != null && i < arrOriginal.Count) ? arrOriginal[i] : !bDisable;
				if (bWas) {
					arrOn.Add(arrAll[i]);
				} else {
					arrOff.Add(arrAll[i]);
				} // end if
			} // end for
			if (arrOn.Count > 0) {
				action.Param1 = arrOn;
				action.Param2 = true;
				DoTransferDisable(action);
			} // end if
			if (arrOff.Count > 0) {
				action.Param1 = arrOff;
				action.Param2 = false;
				DoTransferDisable(action);
			} // end if
			action.Param1 = arrAll;
			action.Param2 = bDisable;
			return true;
		}

		#endregion // DataTransfer Disable

		#region DataTransfer New

		/// <summary>
		/// Creates a data transfer array on the focused node's station, which must have a program.
		/// The station's flag and register counts from GetDataTransferCounts are shown in the
		/// dialog. If those counts cannot be read, nothing happens.
		/// </summary>
		private void OnNewDataTransferArray(object sender, EventArgs e) {
			TreeListView.Node pnode = treeListView1.FocusedNode;
			if (pnode == null || pnode.Tag == null) {
				Program.Bug();
				return;
			}
			MediaMappingView2.TagData ptag = (MediaMappingView2.TagData)pnode.Tag;
			Network.Station stn = Program.Network.FindStationID(ptag.StationID);
			if (stn == null) {
				Program.Bug();
				return;
			}
			if (!stn.HasProgram) {
				string sMsg = getString("M059", "Data Transfer Arrays can only be configured for RIOs which have a program.");
				string sCaption = getString("M060", "New Data Transfer Array");
				MessageBox.Show(this, sMsg, sCaption, MessageBoxButtons.OK, MessageBoxIcon.Information);
				return;
			}
			int nF, nR;
			if (!Program.Network.GetDataTransferCounts(stn.StationID, out nF, out nR)) {
				return;
			}
			DataTransferForm form = new DataTransferForm();
			form.EditDialog = false;
			form.sStationName = stn.StationName;
			form.NumberOfFlags = nF;
			form.NumberOfRegisters = nR;
			form.sModuleID = null;
			if (form.ShowDialog(this) != DialogResult.OK) {
				return;
			}
			// have to find station again since stations might have been updated
			stn = Program.Network.FindStationName(form.sStationName);
			if (stn == null) {
				Program.Bug();
				return;
			}
			// Param1 to Param5 hold the station ID, type, media count, direction and array name.
			// DoNewDataTransferArray reads them back in that order on every run and redo.
			Action action = new Action();
			action.Command = Action.Commands.NewDataTransferArray;
			stn = Program.Network.FindStationName(form.sStationName);
			if (stn == null) {
				Program.Bug();
				return;
			}
			action.Param1 = stn.StationID;
			action.Param2 = form.sType;
			action.Param3 = form.NumberOfMedia;
			action.Param4 = form.Direction;
			action.Param5 = form.sArrayName;
			if (DoNewDataTransferArray(action)) {
				string sAction = getString("M060", "New Data Transfer Array");
				Program.MainForm.UndoRedoManager.AddAction(action, sAction, new UndoRedoManager.UndoHandler(UndoNewDataTransferArray), new UndoRedoManager.RedoHandler(DoNewDataTransferArray));
			}
		}

		/// <summary>
		/// Creates the data transfer module and appends its node after the station's existing
		/// children. On the first run UndoNodeTagData is null, and the new node's tag is stored
		/// there for undo. On redo the stored tag is present, and the module gets back the ID it
		/// had before undo, so the stored tag still points to it.
		/// </summary>
		protected bool DoNewDataTransferArray(object a) {
			Action action = (Action)a;
			int nStationID = (int)action.Param1;
			string sType = action.Param2 as string;
			int nMedia = (int)action.Param3;
			int nDirection = (int)action.Param4;
			string sArray = action.Param5 as string;
			MediaMappingView2.TagData TagDataUndo = action.UndoNodeTagData;

			Network.Station stn = Program.Network.FindStationID(nStationID);
			if (stn == null) {
				Program.Bug();
				return false;
			}
			TreeListView.Node nodeStation = this.ViewFindStationNode(stn.StationID);
			// The command check guards against an Action of another kind being passed to this
			// handler.
			if (action.Command != Action.Commands.NewDataTransferArray || nodeStation == null) {
				Program.Bug();
				return false;
			}
			treeListView1.ClearSelectedNodes();
			nodeStation.Expanded = true;
			Network.Module mod = Program.Network.CreateDataTransferModule(stn.StationID, sType, nMedia, nDirection, sArray);
			if (mod == null) {
				return false;
			} // end if
			if (TagDataUndo != null) {
				// this was an undo->redo, the module name will be the one we deleted
				mod.ModuleID = TagDataUndo.sModuleID;
			} // end if
			int index = 0;
			if (nodeStation.ChildNodes != null) {
				index = nodeStation.ChildNodes.Count;
			} // end if
			TreeListView.Node node = AddModule(nodeStation, stn, mod, index);
			if (node != null && node.Item != null) {
				node.Item.Focused = true;
				node.Item.Selected = true;
				node.Expanded = true;
				node.Item.EnsureVisible();
			} // end if
			if (TagDataUndo == null) {
				action.UndoNodeTagData = node.Tag as MediaMappingView2.TagData;
			}
			// IDs are reassigned after the new module is added, and the network is validated
			// again.
			Program.Network.AssignDataTransferIDs(0);
			Program.MainForm.ValidateNetwork();
			treeListView1.Focus();
			return true;
		}

		/// <summary>
		/// Removes the module identified by the stored UndoNodeTagData from both the network and
		/// the tree, then selects whatever node the view has focused afterward. When the station or
		/// its node is missing, the method reports a bug but still returns true.
		/// </summary>
		protected bool UndoNewDataTransferArray(object a) {
			Action action = (Action)a;
			int nStationID = (int)action.Param1;
			MediaMappingView2.TagData TagDataUndo = action.UndoNodeTagData;
			Network.Station stn = Program.Network.FindStationID(nStationID);
			if (stn == null) {
				Program.Bug();
				return true;
			}
			TreeListView.Node nodeStation = this.ViewFindStationNode(stn.StationID);
			if (action.Command != Action.Commands.NewDataTransferArray || nodeStation == null) {
				Program.Bug();
				return true;
			}
			treeListView1.BeginUpdate();
			treeListView1.ClearSelectedNodes();
			// The node is only scrolled into view before removal; deletion goes ahead even if it
			// was not found.
			TreeListView.Node nodeToSelect = this.ViewFindNode(TagDataUndo);
			if (nodeToSelect == null) {
				Program.Bug();
			} else {
				treeListView1.EnsureNodeVisible(nodeToSelect);
			}
			Program.Network.DeleteDataTransferModule(nStationID, TagDataUndo.sModuleID);
			ViewRemoveModule(nStationID, TagDataUndo.sModuleID);
			if (treeListView1.FocusedNode != null) {
				treeListView1.FocusedNode.Selected = true;
			}
			treeListView1.EndUpdate();
			Program.Network.AssignDataTransferIDs(0);
			Program.MainForm.ValidateNetwork();
			treeListView1.Focus();
			return true;
		}

		#endregion // DataTransfer New

		#region DataTransfer Edit

		/// <summary>
		/// Pre-fills the edit dialog from the module's first symbol, which must be a base symbol.
		/// Input modes give direction 1 and all other modes give 0. The array name is the text
		/// after the last '.' in MasterName; for "A.B.Arr" it is "Arr". A module with no symbols
		/// opens the dialog with only the station name and module ID filled in.
		/// </summary>
		private void OnEditDataTransferArray(object sender, EventArgs e) {
			TreeListView.Node node = treeListView1.FocusedNode;
			if (node == null || node.Tag == null) {
				Program.Bug();
				return;
			}
			MediaMappingView2.TagData tag = (MediaMappingView2.TagData)node.Tag;
			Network.Station stn = Program.Network.FindStationID(tag.StationID);
			if (stn == null) {
				Program.Bug();
				return;
			}
			Network.Module mod = Program.Network.FindModule(tag.StationID, tag.sModuleID);
			if (mod == null) {
				Program.Bug();
				return;
			}
			int i;
			DataTransferForm form = new DataTransferForm();
			form.EditDialog = true;
			form.sStationName = stn.StationName;
			if (mod.Symbols.Count > 0) {
				Network.Symbol sym = mod.Symbols[0];
				if (!sym.IsBaseSymbol) {
					Program.Bug();
					return;
				} // end if
				form.Direction = (sym.Mode == Network.Symbol.Modes.AnalogueInput || sym.Mode == Network.Symbol.Modes.DigitalInput) ? 1 : 0;
				form.sType = sym.Type;
				form.NumberOfMedia = sym.NumberOfMedia;
                i = sym.MasterName.LastIndexOf('.');
				if (i < 0) {
					Program.Bug();
					return;
				} // end if
				form.sArrayName = sym.MasterName.Substring(i+1);
			} // end if
			form.sModuleID = tag.sModuleID;
			if (form.ShowDialog(this) != DialogResult.OK) {
				return;
			} // end if

			// Param1 keeps the node's tag so Do and Undo can find the module again; Param2 to
			// Param5 carry the new settings from the dialog.
			Action action = new Action();
			action.Command = Action.Commands.EditDataTransferArray;
			action.Param1 = tag;
			action.Param2 = form.sType;
			action.Param3 = form.NumberOfMedia;
			action.Param4 = form.Direction;
			action.Param5 = form.sArrayName;
			if (DoEditDataTransferArray(action)) {
				Program.MainForm.UndoRedoManager.AddAction(action, "Edit Data Transfer Array", new UndoRedoManager.UndoHandler(UndoEditDataTransferArray), new UndoRedoManager.RedoHandler(DoEditDataTransferArray));
			}
		}

		/// <summary>
		/// On the first run UndoData is null, so a copy of the module, with each symbol copied, is
		/// taken before the update as the undo snapshot. On redo the snapshot already exists and is
		/// kept, so undo always returns to the state from before the first edit. Only redo expands
		/// the updated node.
		/// </summary>
		protected bool DoEditDataTransferArray(object a) {
			Action action = (Action)a;
			if (action.Command != Action.Commands.EditDataTransferArray) {
				Program.Bug();
				return false;
			} // end if
			MediaMappingView2.TagData tag = (MediaMappingView2.TagData)action.Param1;
			Network.Station stn = Program.Network.FindStationID(tag.StationID);
			if (stn == null) {
				Program.Bug();
				return false;
			} // end if
			Network.Module mod = Program.Network.FindModule(tag.StationID, tag.sModuleID);
			if (mod == null) {
				Program.Bug();
				return false;
			} // end if
			bool bExpand = (action.UndoData != null);
			if (!bExpand) {
				Network.Module modCopy = new Network.Module(mod);
				foreach(Network.Symbol s in mod.Symbols) {
					Network.Symbol sCopy = new Network.Symbol(s);
					modCopy.Symbols.Add(sCopy);
				} // end for
				action.UndoData = modCopy;
			} // end if
			string sNewType = (string)action.Param2;
			int nNewNumber = (int)action.Param3;
			int nNewDir = (int)action.Param4;
			string sNewArray = (string)action.Param5;
			// The module keeps its ID through the update, which is why ViewUpdateModule and undo
			// can find it by the same ID.
			Program.Network.UpdateDataTransferModule(stn.StationID, mod.ModuleID, sNewType, nNewNumber, nNewDir, sNewArray);
			TreeListView.Node nodeFocus = ViewUpdateModule(stn.StationID, mod.ModuleID);
			if (nodeFocus != null && nodeFocus.Item != null) {
				nodeFocus.Item.Focused = true;
				nodeFocus.Item.Selected = true;
				if (bExpand) {
					nodeFocus.Expanded = true;
				} // end if
			} // end if
			Program.Network.AssignDataTransferIDs(0);
			Program.MainForm.ValidateNetwork();
			treeListView1.Focus();
			return true;
		}

		/// <summary>
		/// Restores the module's symbols from the snapshot stored in UndoData. Other module fields
		/// are not touched. The module must still exist with the snapshot's ID.
		/// </summary>
		protected bool UndoEditDataTransferArray(object a) {
			Action action = (Action)a;
			MediaMappingView2.TagData tag = action.Param1 as MediaMappingView2.TagData;
			Network.Module mutemp = action.UndoData as Network.Module;
			if (action.Command != Action.Commands.EditDataTransferArray || tag == null || mutemp == null) {
				Program.Bug();
				return false;
			} // end if
			Network.Station stn = Program.Network.FindStationID(tag.StationID);
			if (stn == null) {
				Program.Bug();
				return false;
			} // end if
			Network.Module mod = Program.Network.FindModule(tag.StationID, tag.sModuleID);
			if (mod == null || mod.ModuleID != mutemp.ModuleID) {
				Program.Bug();
				return false;
			} // end if

			mod.Symbols.Clear();
			// Fresh copies are added, so the snapshot itself stays unchanged and can be applied
			// again after a later redo and undo.
			foreach(Network.Symbol s in mutemp.Symbols) {
				mod.Symbols.Add(new Network.Symbol(s));
			} // end for
			TreeListView.Node nodeFocus = ViewUpdateModule(stn.StationID, mutemp.ModuleID);
			if (nodeFocus != null && nodeFocus.Item != null) {
				nodeFocus.Item.Focused = true;
				nodeFocus.Item.Selected = true;
				nodeFocus.Expanded = true;
			} // end if
			Program.Network.AssignDataTransferIDs(0);
			Program.MainForm.ValidateNetwork();
			treeListView1.Focus();
			return true;
		}

		#endregion // DataTransfer Edit

		#region DataTransfer Delete/Cut

		/// <summary>
		/// Every selected node must be a data transfer array, tested through its module ID. Any
		/// other selection aborts with a cut or delete message and changes nothing. The tags are
		/// copied so the action does not depend on the tree nodes, which are removed.
		/// </summary>
		private void DeleteDataTransferArrays(bool bCut) {
			List<TagData> dts = new List<TagData>();
			bool bSuccess = true;
			foreach(ListViewItem item in treeListView1.SelectedItems) {
				TreeListView.Node node = item.Tag as TreeListView.Node;
				if (node == null) {
					bSuccess = false;
					break;
				} // end if
				TagData tag = node.Tag as TagData;
				if (tag == null || !Network.IsDataTransferID(tag.sModuleID)) {
					bSuccess = false;
					break;
				}
				dts.Add(new MediaMappingView2.TagData(tag));
			} // end foreach
			if (!bSuccess) {
				string sMsg;
				if (bCut) {
					sMsg = getString("M061", "Cannot cut these items. Please select only Data Transfer Arrays.");
				} else {
					sMsg = getString("M062", "Cannot delete these items. Please select only Data Transfer Arrays.");
				}
				string sCaption;
				if (bCut) {
					sCaption = getString("M029", "Cut");
				} else {
					sCaption = getString("M037", "Delete");
				}
				MessageBox.Show(Program.MainForm, sMsg, sCaption, MessageBoxButtons.OK, MessageBoxIcon.Error);
				this.Focus();
				return;
			} // end if
			string sConfirm;
			string sTitle;
			if (bCut) {
				sTitle = getString("M063", "Cut Data Transfer Array");
				// One array gets the singular text; more than one use a format string filled with
				// the count.
				if (dts.Count == 1) {
					sConfirm = getString("M064", "Cut the selected Data Transfer Array?");
				} else {
					string sMask = getString("M065", "Cut the {0} selected Data Transfer Arrays?");
					sConfirm = string.Format(sMask, dts.Count);
				} // end if
			} else {
				sTitle = getString("M066", "Delete Data Transfer Array");
				if (dts.Count == 1) {
					sConfirm = getString("M067", "Delete the selected Data Transfer Array?");
				} else {
					string sMask = getString("M068", "Delete the {0} selected Data Transfer Arrays?");
					sConfirm = string.Format(sMask, dts.Count);
				} // end if
			} // end if
			// Nothing is changed, and no undo entry is added, unless the user confirms with OK.
			DialogResult r = MessageBox.Show(this, sConfirm, sTitle, MessageBoxButtons.OKCancel, MessageBoxIcon.Exclamation);
			if (r != DialogResult.OK) {
				return;
			}
			Action action = new Action();
			action.Command = Action.Commands.DeleteDataTransferArray;
			action.Param1 = dts;
			action.Param2 = bCut;
			if (DoDeleteDataTransferArray(action)) {
				string sAction;
				if (bCut) {
					if (dts.Count == 1) {
						sAction = getString("M063", "Cut Data Transfer Array");
					} else {
						string sMask = getString("M069", "Cut {0} Data Transfer Arrays");
						sAction = string.Format(sMask, dts.Count);
					} // end if
				} else {
					if (dts.Count == 1) {
						sAction = getString("M066", "Delete Data Transfer Array");
					} else {
						string sMask = getString("M070", "Delete {0} Data Transfer Arrays");
						sAction = string.Format(sMask, dts.Count);
					} // end if
				} // end if
				Program.MainForm.UndoRedoManager.AddAction(action, sAction, new UndoRedoManager.UndoHandler(UndoDeleteDataTransferArray), new UndoRedoManager.RedoHandler(DoDeleteDataTransferArray));
			}
		}

		#region PR2735 Delete Data Transfer
		/// <summary>
		/// Deletes each listed data transfer module from the network and the tree. Before each
		/// delete, the module object is added to a new list in UndoData. The first missing module
		/// or failed delete ends the update and returns false. Modules deleted before that point
		/// stay deleted and remain in the list.
		/// </summary>
		protected bool DoDeleteDataTransferArray(object a) {
			Action action = (Action)a;
			List<MediaMappingView2.TagData> dts = action.Param1 as List<MediaMappingView2.TagData>;
			if (action.Command != Action.Commands.DeleteDataTransferArray || dts == null) {
				Program.Bug();
				return false;
			} // end if


			List<Network.Module> modlist = new List<Network.Module>();
			// A new list is created on each run, so a redo records the module objects that exist
			// at that time.
			action.UndoData = modlist;
			treeListView1.BeginUpdate();
			foreach(MediaMappingView2.TagData td in dts) {
				Network.Module mod = Program.Network.FindModule(td.StationID, td.sModuleID);
				if (mod == null) {
					treeListView1.EndUpdate();
					Program.Bug();
					return false;
				} // end if
				modlist.Add( mod );
				if (!Program.Network.DeleteDataTransferModule(td.StationID, td.sModuleID)) {
					treeListView1.EndUpdate();
					return false;
				} // end if
				ViewRemoveModule(td.StationID, td.sModuleID);
			} // end foreach
			// IDs are reassigned and the network validated once, after all listed modules are
			// removed.
			treeListView1.EndUpdate();
			Program.Network.AssignDataTransferIDs(0);
			Program.MainForm.ValidateNetwork();
			treeListView1.Focus();
			return true;
		}
		#endregion
		#endregion // DataTransfer Delete/Cut
		#endregion // ISRIOView Interface Implementations

	}

	#endregion // MediaMappingView2 Class

}
