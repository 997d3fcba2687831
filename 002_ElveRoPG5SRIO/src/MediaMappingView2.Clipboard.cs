/*
 * Implements cut, copy, paste and drag-and-drop for the media mapping tree, turning each gesture
 * into an undoable Action. OnCut and OnCopy go through DoCopy, which puts one kind of data on the
 * clipboard: edit box text, a base address, data transfer arrays, symbols or comments, tried in
 * that order. OnPaste ends in DoPaste, which also serves drops, told apart by bDrop. DoPaste picks
 * a handler from the clipboard data kind and the destination column, runs it once, and on success
 * registers it with the undo manager as the redo handler beside a matching undo handler. The data
 * transfer array and comment handlers store what their undo needs in action.UndoData on the first
 * run and reuse it when called again as redo.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;

using ElveRo.PG5;
using ElveRo.PG5.Build;

using Network = ElveRo.PG5.SRIO.Network;
using Action = ElveRo.PG5.SRIO.Action;

namespace ElveRo.PG5.SRIO
{
	public partial class MediaMappingView2
	{
		// drag and drop...

		protected void DoPaste(int destColumn, TagData destTagData, SRIOClipboardData rioData, string seData, string strData, bool bMove, bool bDrop)
		{
			// Typed clipboard data is checked first, but only data transfer arrays and comments
			// are handled in this block; any other rioData type falls through to the column and
			// symbol checks below.
			if (rioData != null)
			{
				if (rioData.Type == SRIOClipboardData.DataType.DataTransferArrays)
				{
					// DoPasteDataTransferArray and UndoPasteDataTransferArray read Param1 to
					// Param3 back by position, so the order destination, source data, move flag
					// must stay in step with them.
					Action action = new Action();
					action.Command = Action.Commands.PasteDataTransferArray;
					action.Param1 = destTagData;
					action.Param2 = rioData;
					action.Param3 = bMove;
					action.Param4 = false;// bPasteAppendMode

					// The paste runs once here, and the same method is handed to the undo manager
					// as the redo handler; the action is only registered when this first run
					// reports success.
					if (DoPasteDataTransferArray(action))
					{
						string menuText;
						// Menu text is chosen by drop-move, drop-copy or plain paste, then
						// singular or plural. For example, dropping a copy of 3 arrays formats
						// M105 with a count of 3.
						if (bDrop == true)
						{
							if (bMove == true)
							{
								if (rioData.Count == 1)
									menuText = getString("M102", "Move Data Transfer Array");
								else
								{
									string menu = getString("M103", "Move {0} Data Transfer Arrays");
									menuText = string.Format(menu, rioData.Count);
								}
							}
							else // copy
							{
								if (rioData.Count == 1)
									menuText = getString("M104", "Copy Data Transfer Array");
								else
								{
									string menu = getString("M105", "Copy {0} Data Transfer Arrays");
									menuText = string.Format(menu, rioData.Count);
								}
							}
						}
						else // paste
						{
							if (rioData.Count == 1)
								menuText = getString("M106", "Paste Data Transfer Array");
							else
							{
								string menu = getString("M107", "Paste {0} Data Transfer Arrays");
								menuText = string.Format(menu, rioData.Count);
							}
						}
						
						Program.MainForm.UndoRedoManager.AddAction(action, menuText,
							new UndoRedoManager.UndoHandler(UndoPasteDataTransferArray),
							new UndoRedoManager.RedoHandler(DoPasteDataTransferArray));
					}
					// Returning here even when the paste fails keeps typed data transfer array
					// data from reaching the base address or symbol branches below.
					return;
				}
				if (rioData.Type == SRIOClipboardData.DataType.Comments)
				{
					// Comments also need the clipboard text, because DoPasteComments splits Param3
					// into lines to get the comment values.
					if (string.IsNullOrEmpty(strData))
					{
						Program.Bug(); // Invalid Comment data...
						return;
					}

					Action action = new Action();
					action.Command = Action.Commands.PasteComments;
					action.Param1 = destTagData;
					action.Param2 = rioData;
					action.Param3 = strData;
					// DoPasteComments treats column 10 as the slave comment and any other column
					// as the master comment.
					action.Param4 = destColumn;
					// In DoPasteComments, Param5 is the clear-source flag, so a move empties the
					// source comments after they are pasted.
					action.Param5 = bMove;

					if (DoPasteComments(action))
					{
						string menuText;
						if (bDrop == true)
						{
							if (rioData.Count == 1)
							{
								if (bMove == true)
									menuText = getString("M108", "Move Comment");
								else
									menuText = getString("M109", "Copy Comment");
							}
							else
							{
								string menu;
								if (bMove == true)
									menu = getString("M110", "Move {0} Comments");
								else
									menu = getString("M111", "Copy {0} Comments");
								menuText = string.Format(menu, rioData.Count);
							}
						}
						else
						{
							if (rioData.Count == 1)
								menuText = getString("M112", "Paste Comment");
							else
							{
								string menu = getString("M113", "Paste {0} Comments");
								menuText = string.Format(menu, rioData.Count);
							}
						}
						
						Program.MainForm.UndoRedoManager.AddAction(action, menuText,
							new UndoRedoManager.UndoHandler(UndoPasteComments),
							new UndoRedoManager.RedoHandler(DoPasteComments));
					}
					return;
				}
			}

			// Columns 3 and 9 always take a base address, whatever the clipboard holds. Param2 is
			// the typed data when present and the symbol editor text otherwise.
			if (destColumn == 3 || destColumn == 9)
			{
				Action action = new Action();
				action.Command = Action.Commands.PasteBaseAddress;
				action.Param1 = destTagData;
				action.Param2 = ((rioData == null) ? (object)seData : ((object)rioData));
				action.Param3 = strData;
				action.Param4 = destColumn;
				action.Param5 = bMove;

				if (DoPasteBaseAddress(action))
				{
					string menuText;
					if (bDrop)
					{
						if (bMove)
							menuText = getString("M115", "Move Base Address");
						else
							menuText = getString("M116", "Copy Base Address");
					}
					else
						menuText = getString("M114", "Paste Base Address");

					Program.MainForm.UndoRedoManager.AddAction(action, menuText,
						new UndoRedoManager.UndoHandler(UndoPasteBaseAddress),
						new UndoRedoManager.RedoHandler(DoPasteBaseAddress));
				}
				return;
			}

			// Symbol editor text goes to DoPasteSymbols. rioData may be null here, which is the
			// case given the generic move text.
			if (seData != null)
			{
				Action action = new Action();
				action.Command = Action.Commands.PasteSymbols;
				action.Param1 = destTagData;
				action.Param2 = rioData;
				action.Param3 = seData;
				action.Param4 = destColumn;
				action.Param5 = bMove;

				if (DoPasteSymbols(action))
				{
					string menuText;
					// With no typed data there is no count to show, so the generic M117 text is
					// used.
					if (rioData == null)
						menuText = getString("M117", "Move Symbol(s)");
					else if (bDrop == true)
					{
						if (rioData.Count == 1)
						{
							if (bMove == true)
								menuText = getString("M118", "Move Symbol");
							else
								menuText = getString("M119", "Copy Symbol");
						}
						else
						{
							string menu;
							if (bMove == true)
								menu = getString("M120", "Move {0} Symbols");
							else
								menu = getString("M121", "Copy {0} Symbols");
							menuText = string.Format(menu, rioData.Count);
						}
					}
					else
					{
						if (rioData.Count == 1)
							menuText = getString("M122", "Paste Symbol");
						else
						{
							string menu = getString("M123", "Paste {0} Symbols");
							menuText = string.Format(menu, rioData.Count);
						}
					}

					Program.MainForm.UndoRedoManager.AddAction(action, menuText,
						new UndoRedoManager.UndoHandler(UndoPasteSymbols),
						new UndoRedoManager.RedoHandler(DoPasteSymbols));
				}
				return;
			}

			// Plain text is accepted only in columns 1 and 7, and only if it forms valid user
			// symbols. Anything else ends in the invalid format message at the end of the method.
			if (strData != null)
			{
				if (destColumn == 1 || destColumn == 7)
				{
					if (strData.Contains("\n"))
					{
						// Multiple lines...
						int validSymbolCount = 0;
						// A single bad line rejects the whole paste. Blank lines, such as the one
						// after a trailing newline, are skipped rather than counted.
						bool bInvalidSymbols = false;

						string[] symbolArray = strData.Split(new char[] { '\n' });
						for (int q = 0; q < symbolArray.Length; q++)
						{
							// Trimming also removes the carriage return left on each line when
							// CRLF text is split on '\n' only.
							symbolArray[q] = symbolArray[q].Trim();
							if (string.IsNullOrEmpty(symbolArray[q]) == false)
							{
								if (ElveRo.PG5.Build.Utils.IsValidUserSymbol(symbolArray[q]) == false)
									bInvalidSymbols = true;
								else
									validSymbolCount++;
							}
						}
						
						// For example, "A\nB\n" gives the lines A, B and an empty one, so
						// validSymbolCount is 2 and the paste goes ahead. Text that is all blank
						// gives 0 and falls through to the error message.
						if (bInvalidSymbols == false && validSymbolCount > 0)
						{
							// How many symbols will we be pasting???
							if (SymbolsWillFit(destTagData, validSymbolCount) == false)
							{
								// The count message is posted first, then posted again after the
								// cannot-paste prefix.
								string menu = getString("M096", "{0} items will not fit at this location");
								string strStatus = string.Format(menu, validSymbolCount);
								Program.MainForm.StatusBarMessage(strStatus, true);
								menu = getString("M140", "Error: Cannot paste symbols");
								Program.MainForm.StatusBarMessage(menu + ": " + strStatus, true);
								return;
							}

							// put symbols into the symbol editor clipboard format...
							ScratchTextBuilder.Clear();
							// The text is wrapped in the same tab-separated layout the symbol
							// editor clipboard text uses: one header line, then one row per symbol
							// with the symbol name in the last field. DoPasteSymbols then receives
							// it exactly like copied symbol editor data.
							ScratchTextBuilder.Append("<path>\n");
							foreach (string c in symbolArray)
							{
								// The entries were trimmed in place above, so this skips exactly
								// the lines that were not counted as symbols.
								if (string.IsNullOrEmpty(c) == false)
								{
									ScratchTextBuilder.Append("<id>\t<name>\t<type>\t<expression>\t\t<scopeid>\t\t\t\t\t\t");
									ScratchTextBuilder.Append(c);
									ScratchTextBuilder.Append("\n");
								}
							}

							seData = ScratchTextBuilder.ToString();

							Action action = new Action();
							action.Command = Action.Commands.PasteSymbols;
							action.Param1 = destTagData;
							// Param2 null and Param5 false mark this as a fresh paste from text,
							// with no source rows to clear.
							action.Param2 = null;
							action.Param3 = seData;
							action.Param4 = destColumn;
							action.Param5 = false;

							if (DoPasteSymbols(action))
							{
								string menuText;
								if (validSymbolCount == 1)
									menuText = getString("M122", "Paste Symbol");
								else
								{
									string menu = getString("M123", "Paste {0} Symbols");
									menuText = string.Format(menu, validSymbolCount);
								}

								Program.MainForm.UndoRedoManager.AddAction(action, menuText,
									new UndoRedoManager.UndoHandler(UndoPasteSymbols),
									new UndoRedoManager.RedoHandler(DoPasteSymbols));
							}
							return;
						}
					}
					else
					{
						// A single line builds the same one-row layout inline and skips the fit
						// check used for multiple lines.
						if (ElveRo.PG5.Build.Utils.IsValidUserSymbol(strData))
						{
							seData = "<path>\n<id>\t<name>\t<type>\t<expression>\t\t<scopeid>\t\t\t\t\t\t" + strData + "\n";

							Action action = new Action();
							action.Command = Action.Commands.PasteSymbols;
							action.Param1 = destTagData;
							action.Param2 = null;
							action.Param3 = seData;
							action.Param4 = destColumn;
							action.Param5 = false;

							if (DoPasteSymbols(action))
							{
								string menuText;
								menuText = getString("M122", "Paste Symbol");

								Program.MainForm.UndoRedoManager.AddAction(action, menuText,
									new UndoRedoManager.UndoHandler(UndoPasteSymbols),
									new UndoRedoManager.RedoHandler(DoPasteSymbols));
							}
							return;
						}
					}
				}
			}

			// Reached when no branch above handled the data, including text that is not a valid
			// symbol and text dropped on other columns.
			string strMsg;
			strMsg = getString("M124", "Error: Invalid data format for Drag and Drop");
			Program.MainForm.StatusBarMessage(strMsg, true);
		}

		// Cut, Copy, Paste...

		protected void OnCut(object sender, EventArgs e)
		{
			// While a cell is being edited, Cut acts only on the edit box text, never on tree
			// items.
			if (this.IsEditing() == true)
			{
				// Copy selected text to Clipboard...
				Control editControl = treeListView1.GetEditControl();
				if (editControl != null)
				{
					TextBoxBase tb = editControl as TextBoxBase;
					if (tb != null)
					{
						tb.Cut();
						return;
					}
				}
				
				string strMsg;
				strMsg = getString("M125", "Error: Nothing selected to Cut");
				Program.MainForm.StatusBarMessage(strMsg, true);
				return;
			}
			
			// A focused base address cell counts as a selection even when no row is selected.
			if (this.treeListView1.SelectedItems.Count == 0 && this.IsBaseAddressSelected() == false)
			{
				string strMsg;
				strMsg = getString("M125", "Error: Nothing selected to Cut");
				Program.MainForm.StatusBarMessage(strMsg, true);
				return;
			}

			// The copy must succeed before anything is deleted, so a failed copy leaves the tree
			// and network unchanged.
			if (this.DoCopy(true) == false)
				return;

			// Remember item...
			ListViewItem lvi = (this.treeListView1.SelectedItems.Count > 0) ? this.treeListView1.SelectedItems[0] : null;
			// The first selected node is captured before DoDelete so that it can be selected again
			// afterwards.
			TreeListView.Node node = (lvi != null) ? lvi.Tag as TreeListView.Node : null;

			// Delete marked items...
			DoDelete(true);

			if (node == null)
				return;

			// Select node...
			TagData td = node.Tag as TagData;
			if (td == null)
			{
				Program.Bug();
				return;
			}

			// After cutting a data transfer module nothing is reselected. For other rows the
			// remembered node is selected again.
			if (Network.IsDataTransferID(td.sModuleID) == true)
			{
				return;
			}
			else
			{
				treeListView1.ClearSelectedNodes();

				if (node != null)
					node.Selected = true;
			}
		}

		protected void OnCopy(object sender, EventArgs e)
		{
			DoCopy(false);
		}

		/// <summary>
		/// Returns true only when something was placed on the clipboard; OnCut relies on this to
		/// decide whether to delete. bCut is passed on to each Get helper.
		/// </summary>
		protected bool DoCopy(bool bCut)
		{
			// Clear old clipboard data...
			Clipboard.Clear();

			// The clipboard is cleared before this check, so even a failed copy leaves it empty.
			if (this.IsEditing() == true)
			{
				// Copy selected text to Clipboard...
				string editText = treeListView1.GetEditText();
				if (string.IsNullOrEmpty(editText) == true)
				{
					string strMsg;
					strMsg = getString("M126", "Error: Nothing selected for copy to clipboard");
					Program.MainForm.StatusBarMessage(strMsg, true);
					return false;
				}

				Clipboard.SetText(editText);

				return true;
			}
            string strMessage;
			// A selected base address is copied on its own. An empty one counts as a failure, so a
			// cut of it deletes nothing.
			if (this.IsBaseAddressSelected() == true)
			{
				// Copy the Base Address...
				DataObject dataObject;
				if (this.GetBaseAddress(this.treeListView1.FocusedCell, out dataObject, bCut) == true)
				{
					Clipboard.SetDataObject(dataObject);

					strMessage = getString("M127", "Base address copied to clipboard");
					Program.MainForm.StatusBarMessage(strMessage, true);
					return true;
				}
				else
				{
					strMessage = getString("M128", "Empty base address, not copied to clipboard");
					Program.MainForm.StatusBarMessage(strMessage, true);
					return false;
				}
			}


			// Find out how many DataTransfer symbols are selected...
			DataObject o;
			// A negative count from a Get helper means the selection cannot be copied at all. A
			// non-negative count with a null object means that kind is absent, so the next kind is
			// tried.
			int iMarkedDTAs = GetMarkedDTAs(out o, bCut);
            if (iMarkedDTAs < 0)
            {
                strMessage = getString("M129", "Error: Selected items cannot be copied to clipboard");
                Program.MainForm.StatusBarMessage(strMessage, true);
                return false;
            }

			// If we have data transfer data, then copy it to clipboad and exit...
			if (o != null)
			{
				// Copy to clipboard...
				Clipboard.SetDataObject(o);

				string menu;
				if (iMarkedDTAs == 1)
					menu = getString("M130", "Data Transfer Array copied to clipboard");
				else
				{
					string menuFormat = getString("M131", "{0} Data Transfer Arrays copied to clipboard");
					menu = string.Format(menuFormat, iMarkedDTAs);
				}
				Program.MainForm.StatusBarMessage(menu, false);

				return true;
			}

			// Find out how many symbols are selected...
            int iMarkedSymbols = GetMarkedSymbols(out o, bCut);
            // The same negative count and null object rules apply to symbols. Symbols are only
            // tried when no data transfer arrays were marked.
            if (iMarkedSymbols < 0)
            {
                strMessage = getString("M132", "Error: Selected items cannot be copied to clipboard");
                Program.MainForm.StatusBarMessage(strMessage, true);
                return false;
            }

			// If we have symbol data, then copy it to clipboad and exit...
			if (o != null)
			{
				// Copy to clipboard...
				Clipboard.SetDataObject(o);

				string menu;
				if (iMarkedSymbols == 1)
					menu = getString("M133", "Symbol copied to clipboard");
				else
				{
					string menuFormat = getString("M134", "{0} symbols copied to clipboard");
					menu = string.Format(menuFormat, iMarkedSymbols);
				}
				Program.MainForm.StatusBarMessage(menu, false);

				return true;
			}

			// Find out how many comments are selected...
			int iMarkedComments = GetMarkedComments(out o, bCut);
			// Comments are the last kind tried.
			if (iMarkedComments < 0)
			{
				strMessage = getString("M135", "Error: Selected items cannot be copied to clipboard");
				Program.MainForm.StatusBarMessage(strMessage, true);
				return false;
			}

			// If we have comment data, then copy it to clipboad and exit...
			if (o != null)
			{
				// Copy to clipboard...
				Clipboard.SetDataObject(o);

				string menu;
				if (iMarkedComments == 1)
					menu = getString("M136", "Comment copied to clipboard");
				else
				{
					string menuFormat = getString("M137", "{0} comments copied to clipboard");
					menu = string.Format(menuFormat, iMarkedComments);
				}
				Program.MainForm.StatusBarMessage(menu, false);

				return true;
			}

			// Nothing of any kind was marked, so no data is set; the clipboard stays cleared from
			// the start of the method.
			return false;
		}

		protected void OnPaste(object sender, EventArgs e)
		{
			// In edit mode only text without tabs or line breaks is pasted into the edit box. Such
			// text is refused, as is text the edit control will not accept.
			if (this.IsEditing() == true)
			{
				// Set the edit control text to the text on the clipboard...

				string strClipboard = Clipboard.GetText();
				string strMsg = null;

				if (string.IsNullOrEmpty(strClipboard) == true)
				{
					strMsg = getString("M138", "Error: Cannot paste, clipboard is empty");
				}
				else
				{
					if (strClipboard.Contains("\t") || strClipboard.Contains("\n"))
						strMsg = getString("M139", "Error: Cannot paste, incompatible clipboard data");
					else
					{
						if (treeListView1.SetEditText(strClipboard) == false)
							strMsg = getString("M139", "Error: Cannot paste, incompatible clipboard data");
					}
				}
				
				if (strMsg != null)
					Program.MainForm.StatusBarMessage(strMsg, true);

				return;
			}

			// Current parent node and tag data...

			TreeListView.Node.Cell focusedCell = this.treeListView1.FocusedCell;
			// The focused cell gives both the destination row, through OwnerNode, and the
			// destination column, through its Index, which DoPaste uses to choose a branch.
			if (focusedCell == null || focusedCell.OwnerNode == null)
			{
				Program.Bug();
				return;
			}

			TreeListView.Node parentNode = focusedCell.OwnerNode;
			TagData destTagData = parentNode.Tag as TagData;
			if (destTagData == null)
			{
				Program.Bug();
				return;
			}

			// Then Paste in clipboard data...

			// Paste with or without media and base addresses...
			SRIOClipboardData rioData = Clipboard.GetData(this.sSRIOClipboardData) as SRIOClipboardData;
			string seData = Clipboard.GetData(this.sSEClipboardFormat) as string;


			// Lets verify the clipboard data BEFORE pasting...
			if (rioData != null || seData != null)
			{
				string cantPasteMsg = "";
				// Typed or symbol editor data is checked by CanPasteData before anything changes,
				// so a refused paste leaves the model and tree untouched. Plain text alone skips
				// this check and is checked inside DoPaste.
				if (this.CanPasteData(rioData, seData, focusedCell, ref cantPasteMsg) == false)
				{
					Program.MainForm.StatusBarMessage(
						getString("M140", "Error: Cannot paste symbols") + ": " + cantPasteMsg, 
						true);
					return;
				}
			}

			// Get text from clipboard...
			string strData = Clipboard.GetText();

			// OK, Do the paste...
			//
			// 'bMove' is NOT used as we are doing a paste so set 'bMove' to false.
			DoPaste(focusedCell.Index, destTagData, rioData, seData, strData, false, false);
		}

		// Paste Data Transfer Arrays...
		//
		protected bool DoPasteDataTransferArray(object a)
		{
			Action action = (Action)a;

			TagData destTagData = action.Param1 as TagData;
			SRIOClipboardData rioData = action.Param2 as SRIOClipboardData;
			bool bMove = (bool)action.Param3;

			if (destTagData == null || rioData == null || action.Command != Action.Commands.PasteDataTransferArray)
			{
				Program.Bug();
				return true;
			}
			
			// Find station...			
			Network.Station station = Program.Network.FindStationID(destTagData.StationID);

			TreeListView.Node nodeStation = this.ViewFindStationNode(destTagData.StationID);
			if (station == null || nodeStation == null)
			{
				Program.Bug();
				return true;
			}
			List<Network.Module> moduleList;

			// If we are redoing, we will have cached moduleLIst in 'action.UndoData'
			moduleList = action.UndoData as List<Network.Module>;
			// On the first run UndoData is null, so a new list is stored there to collect the
			// modules created. On redo that list already holds those modules and is replayed in
			// place of rioData.ModuleList.
			bool bUseModuleList = (moduleList != null);
			if (bUseModuleList == false)
			{
				// 'moduleList' will be used in undo...
				moduleList = new List<Network.Module>();
				action.UndoData = moduleList;
			}

			// This can take a while...
			Program.MainForm.Cursor = Cursors.WaitCursor;

			// Now DTA can be a bunch of modules, so suspend update until we are we want it...
			treeListView1.BeginUpdate();

			treeListView1.ClearSelectedNodes();
			// The station is only expanded when it already has children.
			if (nodeStation.ChildNodes != null && nodeStation.ChildNodes.Count > 0)
				nodeStation.Expanded = true;

			List<Network.Module> innerModuleList = (bUseModuleList == true) ? moduleList : rioData.ModuleList;
			
			foreach (Network.Module clipModule in innerModuleList)
			{
				// On redo each module is rebuilt from its earlier copy and then gets back its
				// ModuleID, so a later undo can find it by that ID.
				Network.Module newModule = CreateDtaModule(station, clipModule);
				if (newModule == null)
					break;
				// Set the media mapping...
				newModule.Symbols[0].TransferRate = clipModule.Symbols[0].TransferRate;

				if (bUseModuleList == true)
					newModule.ModuleID = clipModule.ModuleID; // Restore module id...
				else
					moduleList.Add(newModule);

				// Add module to tree...
				int nodeOrder = 0;
				// New modules are appended after the station's existing children.
				if (nodeStation.ChildNodes != null)
					nodeOrder = nodeStation.ChildNodes.Count;

				TreeListView.Node nodeModule = AddModule(nodeStation, station, newModule, nodeOrder);

				if (nodeModule == null || nodeModule.Item == null)
				{
					Program.Bug();
					break;
				}

				nodeModule.Item.Focused = true;
				nodeModule.Item.Selected = true;
				nodeModule.Item.EnsureVisible();
			}

			// Remove DataTransferArray if this is a 'Move'
			if (bMove == true)
			{
				// A move deletes the source modules only after the copies exist, removing each
				// from both the tree and the network.
				foreach (TagData td in rioData.TagList)
				{
					// Remove from treeview
					ViewRemoveModule(td.StationID, td.sModuleID);

					// Delete from network module list
					Program.Network.DeleteDataTransferModule(td.StationID, td.sModuleID);
				}
			}

			// Called once, after all adds and removals, before the tree update block is closed.
			Program.Network.AssignDataTransferIDs(0);

			// Show change in Tree...
			treeListView1.EndUpdate();
			treeListView1.Update();

			// Application specific validation of network and treeview after node deletion...
			Program.MainForm.ValidateNetwork();

			// Ready for mouse action...
			Program.MainForm.Cursor = Cursors.Default;

			treeListView1.Focus();

			return true;
		}
		
		/// <summary>
		/// Builds a fresh module in the given station from the type, media count and mode of
		/// oldModule's first symbol. It gives the module an unused short name, then copies names,
		/// comments and tag names from symbol 1 onward. Input modes pick layout 1 and other modes
		/// pick 0. Returns null when the master name has no dot after its first character.
		/// </summary>
		protected Network.Module CreateDtaModule(Network.Station station, Network.Module oldModule)
		{
			// Create module...
			Network.Symbol symbol = oldModule.Symbols[0];

			int layout = 0;
            if (symbol.Mode == Network.Symbol.Modes.AnalogueInput || symbol.Mode == Network.Symbol.Modes.DigitalInput)
				layout = 1;

			// For example, MasterName "St.Dta" gives a dot index of 2 and the short name "Dta". A
			// name that starts with a dot, or has no dot, gives an index of 0 or -1 and is
			// rejected.
			int dotIndex = symbol.MasterName.LastIndexOf('.');
			if (dotIndex <= 0)
			{
				Program.Bug();
				return null;
			}

			string newSymbolName = symbol.MasterName.Substring(dotIndex + 1);

			// Find an unused name...
			while (Program.Network.DataTransferArrayNameUsed(station.StationID, null, newSymbolName))
				newSymbolName = Utils.GetNextSymbolName(newSymbolName);

			// The loop above calls GetNextSymbolName until DataTransferArrayNameUsed returns false
			// for this station, so the new module gets a name not yet used there.
			Network.Module newModule = Program.Network.CreateDataTransferModule(station.StationID, symbol.Type, symbol.NumberOfMedia, layout, newSymbolName);

			// Copy module values from old module
			for (int i = 1; i < oldModule.Symbols.Count; i++)
			{
				// The same positions are used in newModule.Symbols, so the new module needs at
				// least as many symbols as the old one.
				Network.Symbol oldSymbol = oldModule.Symbols[i];
				Network.Symbol newSymbol = newModule.Symbols[i];
				newSymbol.MasterName = oldSymbol.MasterName;
				newSymbol.MasterComment = oldSymbol.MasterComment;
				newSymbol.MasterTagNames = oldSymbol.MasterTagNames;
				newSymbol.SlaveName = oldSymbol.SlaveName;
				newSymbol.SlaveComment = oldSymbol.SlaveComment;
				newSymbol.SlaveTagNames = oldSymbol.SlaveTagNames;
			}

			return newModule;
		}

		/// <summary>
		/// Reverses DoPasteDataTransferArray using the module list it left in UndoData. It deletes
		/// each created module, and on a move it rebuilds each source module in its original
		/// station with its original ModuleID.
		/// </summary>
		protected bool UndoPasteDataTransferArray(object a)
		{
			Action action = (Action)a;

			TagData destTagData = action.Param1 as TagData;
			SRIOClipboardData rioData = action.Param2 as SRIOClipboardData;
			bool bMove = (bool)action.Param3;

			List<Network.Module> moduleList = action.UndoData as List<Network.Module>;

			if (destTagData == null || rioData == null || moduleList == null || action.Command != Action.Commands.PasteDataTransferArray)
			{
				Program.Bug();
				return true;
			}

			// Find station...			
			Network.Station station = Program.Network.FindStationID(destTagData.StationID);

			TreeListView.Node nodeStation = this.ViewFindStationNode(destTagData.StationID);
			if (station == null || nodeStation == null)
			{
				Program.Bug();
				return true;
			}

			// Make sure station node is expanded....
			nodeStation.Expanded = true;

			treeListView1.BeginUpdate();
			treeListView1.ClearSelectedNodes();

			// Remove DataTransferArray nodes and assoc tags...
			foreach (Network.Module newModule in moduleList)
			{
				// Delete from network
				if (Program.Network.DeleteDataTransferModule(station.StationID, newModule.ModuleID) == false)
				{
					// A failed network delete stops the undo with false, after closing the update
					// block opened above.
					treeListView1.EndUpdate();
					return false;
				}

				// Delete node and select task node...
				ViewRemoveModule(station.StationID, newModule.ModuleID);
			}

			// Restore DataTransferArray if this is a 'Move'
			if (bMove == true)
			{
				// rioData.ModuleList and rioData.TagList are walked in parallel by i. Each pair
				// must share a module ID, or the restore stops at that pair.
				int i = 0;
				foreach (TagData oldTagData in rioData.TagList)
				{
					// Find original station
					Network.Station oldStation = Program.Network.FindStationID(oldTagData.StationID);
					if (oldStation == null)
					{
						Program.Bug();
						break;
					}

					TreeListView.Node nodeOldStation = this.ViewFindStationNode(oldStation.StationID);
					if (nodeOldStation == null)
					{
						Program.Bug();
						break;
					}

					// Make sure station node is expanded....
					nodeOldStation.Expanded = true;

					// Find original module
					Network.Module oldModule = rioData.ModuleList[i];
					i++;

					if (oldTagData.sModuleID != oldModule.ModuleID)
					{
						Program.Bug();
						break;
					}

					Network.Module newModule = CreateDtaModule(oldStation, oldModule);
					if (newModule == null)
						break;

					// Copy the module id...
					newModule.ModuleID = oldModule.ModuleID;

					// Create tags under network symbol...
					int nodeOrder = 0;
					if (nodeOldStation.ChildNodes != null)
						nodeOrder = nodeOldStation.ChildNodes.Count;

					TreeListView.Node nodeModule = AddModule(nodeOldStation, oldStation, newModule, nodeOrder);

					if (nodeModule == null || nodeModule.Item == null)
					{
						Program.Bug();
						break;
					}

					nodeModule.Item.Focused = true;
					nodeModule.Item.Selected = true;
					nodeModule.Item.EnsureVisible();
				}
			}

			treeListView1.EndUpdate();

			// IDs are reassigned after all deletions and restorations, as in the paste.
			Program.Network.AssignDataTransferIDs(0);
			
			// Application specific validation of network and treeview after node deletion...
			Program.MainForm.ValidateNetwork();

			treeListView1.Focus();

			return true;
		}

		// Paste Comments...
		protected bool DoPasteComments(object a)
		{
			Action action = (Action)a;

			// 't/m' are the values of the 'anchor' cell...
			//
			TagData t = action.Param1 as TagData;
			SRIOClipboardData m = action.Param2 as SRIOClipboardData;
			
			// 's' is a multi-line string of comments to paste...
			string s = action.Param3 as string;
			
			// 'cell' where 'm'ouse was right clicked...
			int cell = (int)action.Param4;
			bool bClearLine = (bool)action.Param5;

			if (t == null || m == null || action.Command != Action.Commands.PasteComments)
			{
				Program.Bug();
				return false;
			}

			// Is the destination in the same block as the source?
			bool bMasterToMasterSimpleCase = false;

			// Only the first source tag is compared with the anchor. When it lies in the same
			// station, module and base index, source rows that the paste writes over are not
			// cleared afterwards.
			TagData td = m.TagList[0];
			if (t.StationID == td.StationID 
				&& t.sModuleID == td.sModuleID
				&& t.BaseIndex == td.BaseIndex)
			{
				bMasterToMasterSimpleCase = true;
			}

			// Column 10 is the slave comment column. Every other column pastes into, or copies
			// from, the master comment.
			bool bPasteMaster = (cell != 10);
			bool bCopyMaster = (m.Column != 10);

			TreeListView.Node nodeNext = ViewFindSymbol(t);
			if (nodeNext == null || nodeNext.Item == null)
			{
				Program.Bug();
				return false;
			}
			
			// Start with 'this' node so it is visible to start with...
			treeListView1.EnsureNodeVisible(nodeNext);

			Network.Module module = Program.Network.FindModule(t.StationID, t.sModuleID);
			if (module == null)
			{
				Program.Bug();
				return false;
			}

			// Perform some checks..
			if (t.BaseIndex + t.SymbolOffset + m.Count > module.Symbols.Count)
			{
				// The pasted range must end inside the module. For example, a base index of 0, an
				// offset of 6 and 3 comments need at least 9 symbols.
				Program.Bug();
				return false;
			}

			// If we are redoing everything is already set up...
			bool bUseOldValues = (action.UndoData != null);
			// On the first run the old comments are recorded for undo, together with the selected
			// cell. On redo, UndoData already exists and nothing is recorded again.
			List<string> oldValueList = null;
			if (bUseOldValues == false)
			{
				oldValueList = new List<string>(m.Count);
				action.UndoData = oldValueList;
				GetSelectedCellForUndo(action);
			}
			
			// Deselect current symbol...
			treeListView1.ClearSelectedNodes();

			// Each line is one comment, and the line count must equal the source count, so text
			// with an extra trailing newline is rejected here.
			string[] commands = s.Split(new char[] {'\n'});
			if (commands.Length != m.Count)
			{
				Program.Bug();
				return false;
			}
			int i = 0;
			
			// Symbol offset of the anchor cell...
			int extraCount = t.SymbolOffset;
			
			// Rows are written one after another from the anchor offset: the anchor row first,
			// then each next visible sibling node.
			foreach (string comment in commands)
			{
				if (bUseOldValues == false)
				{
					// Save old value for undo action...
					Network.Symbol symbol = Program.Network.FindSymbol(t.StationID, t.sModuleID, t.BaseIndex, extraCount);
					if (symbol == null)
					{
						Program.Bug();
						break;
					}

					// The saved value comes from the same side, master or slave, that is about to
					// be overwritten.
					oldValueList.Add(bPasteMaster ? symbol.MasterComment : symbol.SlaveComment);
				}

				// Paste value in actual cell...
				Program.Network.UpdateSymbol(t.StationID, t.sModuleID, bPasteMaster, t.BaseIndex, extraCount, null, comment, null);

				// Paste value in node...
				// Already at first node...								
				if (i != 0)
				{
					nodeNext = treeListView1.GetNextVisibleSiblingNode(nodeNext);
					if (nodeNext == null)
					{
						Program.Bug();
						return false;
					}
				}
				nodeNext.Cells[cell].Text = comment;
				nodeNext.Selected = true;
				this.treeListView1.Invalidate(nodeNext.Item.Bounds);

				// On a move, clear the source comment unless it was just overwritten...
				if (bClearLine)
				{
					if (i >= m.TagList.Count)
					{
						Program.Bug();
						break;
					}
					// Source row i is cleared on the side it was copied from. In the same-block
					// case, a source row inside the pasted range keeps its new value; for example,
					// with anchor offset 3 and count 3, offsets 3 to 5 are left alone.
					TagData tdSent = m.TagList[i];

					bool bPastInSelected = false;
					if (bMasterToMasterSimpleCase)
					{
						if (tdSent.SymbolOffset >= t.SymbolOffset
							&& tdSent.SymbolOffset <= t.SymbolOffset + m.Count - 1)
						{
							bPastInSelected = true;
						}
					}

					if (bPastInSelected == false)
					{
						Program.Network.UpdateSymbol(tdSent.StationID, tdSent.sModuleID, bCopyMaster, tdSent.BaseIndex, tdSent.SymbolOffset, null, "", null);
						this.ViewUpdateSymbol(tdSent);
					}
				}

				extraCount++;
				i++;
			}
			return true;
		}

		protected bool UndoPasteComments(object a)
		{
			Action action = (Action)a;

			// 't/m' are the values of the 'anchor' cell...
			//
			TagData t = action.Param1 as TagData;
			SRIOClipboardData m = action.Param2 as SRIOClipboardData;
			
			// 'cell' where 'm'ouse was right clicked...
			int iPasteCol = (int)action.Param4;

			bool bPasteMaster = !(iPasteCol == 10);

			treeListView1.ClearSelectedNodes();

			// Old values saved by the paste...
			List<string> oldValueList = action.UndoData as List<string>;
			// One saved value is needed per pasted row. They are written back from the anchor
			// offset onward, and each row's display is refreshed.
			if (oldValueList == null || oldValueList.Count != m.Count)
			{
				Program.Bug();
				return true;
			}

			int extraCount = t.SymbolOffset;
			// tdNext starts from the anchor tag, and its SymbolOffset is moved for each row to
			// look up that row's node.
			TagData tdNext = new TagData(t);
			foreach (string comment in oldValueList)
			{
				// Restore one 
				Program.Network.UpdateSymbol(t.StationID, t.sModuleID, bPasteMaster, t.BaseIndex, extraCount, null, comment, null);

				// Reselect on node ad display
				tdNext.SymbolOffset = extraCount;
				TreeListView.Node nodeNext = ViewFindNode(tdNext);
				if (nodeNext == null)
				{
					Program.Bug();
					break;
				}
				treeListView1.EnsureNodeVisible(nodeNext);
				ViewUpdateSymbol(tdNext);

				extraCount++;
			}

			// On a move, the source comments cleared by the paste are put back from the pasted
			// text, skipping the same rows the paste left untouched.
			bool bClearLine = (bool)action.Param5;
			if (bClearLine)
			{
				string s = action.Param3 as string;
				string[] commands = s.Split(new char[] {'\n'});
				bool bCopyMaster = (m.Column != 10);
				TagData td0 = m.TagList[0];
				bool bSameBlock = (t.StationID == td0.StationID && t.sModuleID == td0.sModuleID && t.BaseIndex == td0.BaseIndex);
				// The loop is also bounded by the number of text lines, so it never reads past the
				// end of commands.
				for (int i = 0; i < m.TagList.Count && i < commands.Length; i++)
				{
					TagData tdSent = m.TagList[i];
					if (bSameBlock && tdSent.SymbolOffset >= t.SymbolOffset
						&& tdSent.SymbolOffset <= t.SymbolOffset + m.Count - 1)
						continue;
					Program.Network.UpdateSymbol(tdSent.StationID, tdSent.sModuleID, bCopyMaster, tdSent.BaseIndex, tdSent.SymbolOffset, null, commands[i], null);
					this.ViewUpdateSymbol(tdSent);
				}
			}

			// The source rows are reselected after restoring.
			foreach (TagData ti in m.TagList)
			{
				// Every source row is made visible and selected, so the selection after undo shows
				// where the comments came from.
				TreeListView.Node nodeNext = ViewFindSymbol(ti);
				if (nodeNext == null)
				{
					Program.Bug();
					break;
				}

				treeListView1.EnsureNodeVisible(nodeNext);
				nodeNext.Selected = true;
			}

			// SelectUndoCell pairs with the GetSelectedCellForUndo call made during the first
			// paste run.
			SelectUndoCell(action);
			UpdateIsModified();
			
			return true;
		}
	}
}
