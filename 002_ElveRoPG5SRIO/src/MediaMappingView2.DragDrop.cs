/*
 * Supports copying from and dropping onto the media mapping grid. It gathers the selected rows'
 * tags, comment text or symbol text, checks whether dragged data may land on a cell, and hands
 * accepted drops to DoPaste. OnDragEnter, OnDragOver, OnDragLeave and OnDragDrop form the drop
 * path. OnDragOver and OnDragDrop both hit-test the pointer, map it to a cell, read the two
 * private formats and ask CanPasteData, and GetDropEffect picks move or copy. CanPasteData and
 * ConvertPG5InternalToTabbed parse the PG5Internal layout that GetMarkedSymbols writes: a header
 * line, then one tab-separated record per symbol. DragOverTimer, hoverNode, hoverTime and
 * NodeTextBuilder are fields shared across calls and events.
 */
using ElveRo.PG5.LanguageManagement;
using ElveRo.PG5.SRIO;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

namespace ElveRo.PG5.SRIO
{
	public partial class MediaMappingView2 : UserControl, ISRIOView, ILanguage
	{
        /// <summary>
        /// Collects a new TagData built from each selected row's tag into tagList. It returns -1 as
        /// soon as a selected row lacks a node, lacks TagData or has BaseIndex -1, and tagList may
        /// then hold the rows seen before it. With nothing selected it returns 0 and tagList stays
        /// null; otherwise it returns the number of tags.
        /// </summary>
        protected int GetMarkedSymbolTags(out List<TagData> tagList)
        {
            tagList = null;

            foreach (ListViewItem lvi in treeListView1.SelectedItems)
            {
                TreeListView.Node node = lvi.Tag as TreeListView.Node;
                if (node == null)
                {
                    return -1;
                }

                TagData tagData = node.Tag as TagData;
                if (tagData == null)
                {
                    return -1;
                }
                if (tagData.BaseIndex == -1)
                {
                    return -1;
                }

                if (tagList == null)
                {
                    // Created lazily, so an empty selection leaves tagList null; the capacity is
                    // the selection size.
                    tagList = new List<TagData>(treeListView1.SelectedItems.Count);
                }
                tagList.Add(new TagData(tagData));
            }

            return tagList == null ? 0 : tagList.Count;
        }

        /// <summary>
        /// Packs the comment cells of the selected rows, taken from the focused cell's column, into
        /// a DataObject: plain text plus an SRIOClipboardData for this view's own paste and drop.
        /// Returns the row count, or -1 if the focused column is not a comment column, a row is
        /// unusable or nothing is selected; dataObject stays null when the column check fails or
        /// nothing is selected. bCut is stored in the SRIOClipboardData.
        /// </summary>
        protected int GetMarkedComments(out DataObject dataObject, bool bCut)
        {
            dataObject = null;
            ColNum colNum = (ColNum)treeListView1.FocusedCell.Index;
            switch (colNum)
            {
                case ColNum.MasterComment:
                case ColNum.SlaveComment:
                    break;
                default:
                    return -1;
            }
            // Both comment columns must map to the Comments data type; any other mapping goes to
            // Program.Bug.
            SRIOClipboardData.DataType dataType = GetRIOClipboardDataType(colNum);
            if (dataType != SRIOClipboardData.DataType.Comments)
            {
                Program.Bug();
                return -1;
            }

            List<TagData> tagList = new List<TagData>();
            // NodeTextBuilder is a shared field, so it is emptied before each use.
            NodeTextBuilder.Length = 0;
            int count = 0;
            foreach (ListViewItem lvi in treeListView1.SelectedItems)
            {
                TreeListView.Node node = lvi.Tag as TreeListView.Node;
                if (node == null)
                {
                    return -1;
                }

                TagData tagData = node.Tag as TagData;
                if (tagData == null)
                {
                    return -1;
                }
                if (tagData.BaseIndex == -1)
                {
                    return -1;
                }
                string s = node.Cells[(int)colNum].Text;
                // Rows are joined with '\n' and get no trailing newline, e.g. comments "a" and "b"
                // give "a\nb".
                if (count > 0)
                {
                    NodeTextBuilder.Append('\n');
                }
                NodeTextBuilder.Append(s);
                tagList.Add(tagData);
                count++;
            }
            if (count == 0)
            {
                return -1;
            }

            string sComments = NodeTextBuilder.ToString();
            dataObject = new DataObject();
            // The same text is stored under both "System.String" and DataFormats.Text, so readers
            // asking for either find it.
            dataObject.SetData("System.String", sComments);
            dataObject.SetData(DataFormats.Text, sComments);

            // Unlike GetMarkedSymbolTags, tagList holds the rows' own TagData objects. The focused
            // node's tag and the focused cell index travel with them.
            SRIOClipboardData rioData = new SRIOClipboardData(treeListView1.FocusedNode.Tag as TagData, treeListView1.FocusedCell.Index, dataType, count, tagList, bCut);
            dataObject.SetData(sSRIOClipboardData, rioData);

            return count;
        }

        /// <summary>
        /// Builds text for the symbols behind the selected rows. Column index 0 or 1 uses the
        /// master side, SlaveSymbol uses the slave side, and any other column returns 0 with
        /// sSymbols null. Returns the symbol count, or -1 on a bad row, a module that cannot be
        /// found or an index past the module's symbols; sSymbols is set only when the count is
        /// positive.
        /// </summary>
        protected int GetMarkedSymbols(ClipFormat clipFormat, out string sSymbols)
        {
            sSymbols = null;

            ColNum colNum = (ColNum)treeListView1.SelectedCellIndex;
            bool bMaster = (int)colNum <= 1;
            bool bSlave = colNum == ColNum.SlaveSymbol;
            if (!bMaster && !bSlave)
            {
                return 0;
            }

            StringBuilder sbSymbols = new StringBuilder();
            // PG5Internal text starts with a header line holding the master path; CanPasteData
            // skips this line and counts records from the remaining newlines.
            if (clipFormat == ClipFormat.PG5Internal) 
            {
                sbSymbols.Append(Program.sMasterPath);
                sbSymbols.Append('\n');
            }
            int count = 0;
            foreach (ListViewItem lvi in treeListView1.SelectedItems)
            {
                Network.Symbol symbol = null;
                TreeListView.Node node = lvi.Tag as TreeListView.Node;
                if (node == null)
                {
                    return -1;
                }

                TagData tagData = node.Tag as TagData;
                if (tagData == null)
                {
                    return -1;
                }
                if (tagData.BaseIndex == -1)
                {
                    return -1;
                }

                Network.Module module = Program.Network.FindModule(tagData.StationID, tagData.sModuleID);
                if (module == null)
                {
                    Program.Bug();
                    return -1;
                }

                // Each row's symbol sits at BaseIndex + SymbolOffset + 1, e.g. BaseIndex 10 and
                // SymbolOffset 2 select Symbols[13].
                int index = tagData.BaseIndex;
                index += tagData.SymbolOffset + 1;
                if (index >= module.Symbols.Count)
                {
                    Program.Bug();
                    return -1;
                }
                symbol = module.Symbols[index];

                // Names gives one name per line with no trailing newline; the length test works
                // because only PG5Internal writes a header.
                if (clipFormat == ClipFormat.Names)
                {
                    if (sbSymbols.Length > 0)
                    {
                        sbSymbols.Append('\n');
                    }
                    sbSymbols.Append(bMaster ? symbol.MasterName : symbol.SlaveName);
                }
                else if (clipFormat == ClipFormat.Tabbed)
                {
                    // Tabbed gives six fields per line (name, type, address, comment, the fixed
                    // connection "External" and tags), and each line ends in '\n'.
                    if (bMaster)
                    {
                        sbSymbols.AppendFormat("{0}\t{1}\t{2}\t{3}\t{4}\t{5}\n", symbol.MasterName, symbol.Type, symbol.MasterAddress, symbol.MasterComment, "External", symbol.MasterTagNames);
                    }
                    else
                    {
                        sbSymbols.AppendFormat("{0}\t{1}\t{2}\t{3}\t{4}\t{5}\n", symbol.SlaveName, symbol.Type, symbol.SlaveAddress, symbol.SlaveComment, "External", symbol.SlaveTagNames);
                    }
                }
                else if (clipFormat == ClipFormat.PG5Internal)
                {
                    string sName, sAddress, sComment, sTags;
                    if (bMaster)
                    {
                        sName = symbol.MasterName;
                        sAddress = symbol.MasterAddress;
                        sComment = symbol.MasterComment;
                        sTags = symbol.MasterTagNames;
                    }
                    else
                    {
                        sName = symbol.SlaveName;
                        sAddress = symbol.SlaveAddress;
                        sComment = symbol.SlaveComment;
                        sTags = symbol.SlaveTagNames;
                    }
                    // The name field keeps only the text after the last dot, e.g. "M.C" becomes
                    // "C", and the full name goes into the last field; a name whose only dot is at
                    // position 0 is kept whole.
                    string sOriginalName = sName;
                    int iDotPos = sName.LastIndexOf('.');
                    if (iDotPos > 0)
                    {
                        sName = sName.Substring(iDotPos + 1);
                    }
                    // Twelve fields separated by eleven tabs: 1-based running number, short name,
                    // type, address, comment, connection code "2", tags, four empty fields, full
                    // name. ConvertPG5InternalToTabbed counts exactly these eleven tabs.
                    sbSymbols.AppendFormat("{0}\t{1}\t{2}\t{3}\t{4}\t{5}\t{6}\t\t\t\t\t{7}\n", count + 1, sName, symbol.Type, sAddress, sComment, "2", sTags, sOriginalName);
                }
                else
                {
                    // An unknown format stops at once and returns 0 rather than -1.
                    Program.Bug();
                    return 0;
                }

                count++;
            }
            if (count > 0)
            {
                sSymbols = sbSymbols.ToString();
            }

            return count;
        }

        /// <summary>
        /// Turns PG5Internal text into the Tabbed layout, one output line per record, dropping the
        /// header line, the running number and the short name. Returns null if a record has fewer
        /// than eleven tabs, lacks a closing '\n' or has a connection code other than '0' to '4'.
        /// </summary>
        protected string ConvertPG5InternalToTabbed(string sData)
        {
            StringBuilder sb = new StringBuilder();

            int pos = 0,
                posType,
                posAddress,
                posComment,
                posTags,
                posTarget,
                posNewLine;
            // The loop ends only when a record's newline is the last character of sData; any text
            // after that newline is read as one more record.
            do
            {
                posType = -1;
                posAddress = -1;
                posComment = -1;
                posTags = -1;
                posTarget = -1;
                // Tab i ends field i. So posType is the tab after the short name, posAddress the
                // tab after the comment, posComment the tab after the connection code, posTags the
                // tab after the tags and posTarget the tab before the full name. Each search
                // starts at pos + 1, which steps past the previous record's newline.
                for (int i = 0; i < 11; i++)
                {
                    pos = sData.IndexOf('\t', pos + 1);
                    if (pos < 0)
                    {
                        return null;
                    }
                    if (i == 1)
                    {
                        posType = pos;
                    }
                    if (i == 4)
                    {
                        posAddress = pos;
                    }
                    if (i == 5)
                    {
                        posComment = pos;
                    }
                    if (i == 6)
                    {
                        posTags = pos;
                    }
                    if (i == 10) 
                    {
                        posTarget = pos;
                    }
                }
                if (posTarget < 0) 
                {
                    return null;
                }
                posNewLine = sData.IndexOf('\n', posTarget);
                if (posNewLine < 0)
                {
                    return null;
                }
                pos = posNewLine;

                string sConnection;
                // posAddress + 1 is the first character of the connection-code field, which
                // GetMarkedSymbols always writes as "2"; here it becomes a connection word, and
                // '0' and '3' both give "Local".
                switch (sData[posAddress + 1])
                {
                    case '0':
                        sConnection = "Local";
                        break;
                    case '1':
                        sConnection = "Public";
                        break;
                    case '2':
                        sConnection = "External";
                        break;
                    case '3':
                        sConnection = "Local";
                        break;
                    case '4':
                        sConnection = "Temporary";
                        break;
                    default:
                        return null;
                }

                // Output order is the full name, then "\ttype\taddress\tcomment" copied from
                // posType up to posAddress, then a tab and the connection word, then "\ttags"
                // copied from posComment up to posTags. E.g.
                // "1\tC\tR\tadr\tcmt\t2\ttg\t\t\t\t\tM.C\n" yields
                // "M.C\tR\tadr\tcmt\tExternal\ttg\n".
                int iStart = posTarget + 1;
                sb.Append(sData, iStart, posNewLine - iStart);
                sb.Append(sData, posType, posAddress - posType);
                sb.Append('\t');
                sb.Append(sConnection); 
                sb.Append(sData, posComment, posTags - posComment);
                sb.Append('\n');
            }
            while (posNewLine != sData.Length - 1);

            return sb.ToString();
        }

        /// <summary>
        /// Arms a one-second timer (10,000,000 ticks of 100 ns each) that OnDragOver checks before
        /// bringing the main form forward.
        /// </summary>
        private void OnDragEnter(object sender, DragEventArgs e)
        {
            DragOverTimer = DateTime.Now.Ticks + 10000000L;
        }

        /// <summary>
        /// Disarms the timer and clears the drop highlight and status message, so nothing lingers
        /// after the pointer leaves.
        /// </summary>
        private void OnDragLeave(object sender, EventArgs e)
        {
            DragOverTimer = 0;
            treeListView1.DropHighlightCell = null;
            Program.MainForm.StatusBarMessage(null, false);
        }
            
        /// <summary>
        /// Runs repeatedly while a drag is over the control. It highlights the target cell, scrolls
        /// and auto-expands rows, and sets e.Effect, showing in the status bar why a drop is
        /// refused.
        /// </summary>
        private void OnDragOver(object sender, DragEventArgs e)
        {
            // Once the pointer has been inside for a second, the main form is activated and
            // raised; clearing the timer keeps this from repeating until the next OnDragEnter.
            if (DragOverTimer != 0)
            {
                if (DragOverTimer < DateTime.Now.Ticks)
                {
                    DragOverTimer = 0;
                    Program.MainForm.Activate();
                    Program.MainForm.BringToFront();
                }
            }

            Program.MainForm.StatusBarMessage(null, false);
            // Effect starts as None, so every early return below refuses the drop.
            e.Effect = DragDropEffects.None;

            // e.X and e.Y are screen coordinates, so they are converted to client coordinates
            // before the hit test.
            Point pt = PointToClient(new Point(e.X, e.Y));
            ListViewItem lvi = null;
            TreeListView.Node node = null;
            ListViewHitTestInfo htInfo = treeListView1.HitTest(pt);
            if (htInfo != null)
            {
                lvi = htInfo.Item;
                if (lvi != null)
                {
                    node = lvi.Tag as TreeListView.Node;
                }
            }
            if (node == null)
            {
                treeListView1.DropHighlightCell = null;
                return;
            }

            // The column is clamped to the node's last cell, and column 0 is treated as column 1,
            // so pointing at the first column targets the next one. OnDragDrop repeats this
            // mapping so the drop lands on the highlighted cell.
            int iColumn = lvi.SubItems.IndexOf(htInfo.SubItem);
            if (iColumn >= node.Cells.Count)
            {
                iColumn = node.Cells.Count - 1;
            }
            if (iColumn == 0)
            {
                iColumn = 1;
            }
            TreeListView.Node.Cell cell = node.Cells[iColumn];
            // Keeps the hovered row in view. When that does not change the top row, the row below
            // is also made visible, so holding the pointer on the bottom visible row scrolls the
            // list.
            if (lvi == treeListView1.TopItem) 
            {
                treeListView1.EnsureVisible(lvi.Index);
            }
            else
            {
                ListViewItem oldTopItem = treeListView1.TopItem;
                treeListView1.EnsureVisible(lvi.Index);
                if (oldTopItem == treeListView1.TopItem)
                {
                    if (lvi.Index != treeListView1.Items.Count - 1)
                    {
                        treeListView1.EnsureVisible(lvi.Index + 1);
                    }
                }
            }

            treeListView1.DropHighlightCell = cell;

			// A collapsed node expands once the pointer has rested on it for a second; hoverNode
			// and hoverTime restart the count whenever a different collapsed node is hovered.
			if (!node.Expanded)
			{
				long t = DateTime.Now.Ticks;
				if (node != hoverNode)
				{
					hoverNode = node;
					hoverTime = t + 10000000;
				}
				else if (t > hoverTime)
				{
					node.Expanded = true;
				}
			}

			TagData destTagData = node.Tag as TagData;
			if (destTagData == null)
			{
				string sNotAllowed = getString("M082", "Drag & Drop: Invalid drop target");
				Program.MainForm.StatusBarMessage(sNotAllowed, true);
				return;
			}

			SRIOClipboardData rioData = null;
			// A format that is announced but cannot be read as the expected type is reported as a
			// numbered internal error.
			if (e.Data.GetDataPresent(sSRIOClipboardData))
			{
				rioData = e.Data.GetData(sSRIOClipboardData) as SRIOClipboardData;
				if (rioData == null)
				{
					string sInternalError = getString("M083", "Drag & Drop: Internal error");
					Program.MainForm.StatusBarMessage(sInternalError + " 5638", true);
					return;
				}
			}

			string seData = null;
			if (e.Data.GetDataPresent(sSEClipboardFormat))
			{
				seData = e.Data.GetData(sSEClipboardFormat) as String;
				if (seData == null)
				{
					string sInternalError = getString("M083", "Drag & Drop: Internal error");
					Program.MainForm.StatusBarMessage(sInternalError + " 5650", true);
					return;
				}
			}

            string sReason;
			// Either private format goes through CanPasteData, with sReason starting as "" so a
			// reason gets filled in; a refusal with an empty reason shows no message. Plain
			// "System.String" data alone is accepted here without further checks.
			if (rioData != null || seData != null)
			{
				sReason = "";
				if (!CanPasteData(rioData, seData, cell, ref sReason))
				{
					if (!string.IsNullOrEmpty(sReason))
					{
						string sNotAllowed = getString("M084", "Drag & Drop");
						Program.MainForm.StatusBarMessage(sNotAllowed + ": " + sReason, true);
					}
					return;
				}
			}
			else if (!e.Data.GetDataPresent("System.String"))
			{
				string sInvalid = getString("M085", "Drag & Drop: Invalid clipboard data");
				Program.MainForm.StatusBarMessage(sInvalid, true);
				return;
			}

			// OnDragDrop calls GetDropEffect again at drop time, so both events apply the same
			// move-or-copy rule.
			e.Effect = GetDropEffect(rioData, destTagData, iColumn);
        }

		/// <summary>
		/// Gives Move only when private data is present and Ctrl is held, otherwise Copy. Even with
		/// Ctrl held, data taken from column 7 or later moves only if its source module is a data
		/// transfer ID. Data transfer arrays dropped on the station of the first tag in TagList
		/// stay a copy.
		/// </summary>
		protected DragDropEffects GetDropEffect(SRIOClipboardData rioData, TagData tagData, int column)
		{
			if (rioData == null || (Control.ModifierKeys & Keys.Control) == 0)
			{
				return DragDropEffects.Copy;
			}

			bool bCanMove = true;
            if (rioData.Column >= 7)
			{
				if (rioData.TagData == null || !Network.IsDataTransferID(rioData.TagData.sModuleID))
				{
					bCanMove = false;
				}
			}
			if (rioData.Type == SRIOClipboardData.DataType.DataTransferArrays &&
				tagData.StationID == rioData.TagList[0].StationID)
			{
				bCanMove = false;
			}
			if (!bCanMove)
			{
				return DragDropEffects.Copy;
			}

			return DragDropEffects.Move;
		}

		// Returns true if rioData or seData can be pasted in the cell destCell
		// If sReason is not null, it receives an end-user readable reason
		// when the data cannot be pasted
		protected bool CanPasteData(SRIOClipboardData rioData, String seData, TreeListView.Node.Cell destCell, ref String sReason)
		{
            // Checks run in a fixed order and the first failure decides the reason. Data transfer
            // arrays need only a station with a program. Other data goes through self-paste,
            // editability and type-matching checks, then a record-count check. Symbol targets also
            // get a fit check and a media-type check against the destination module.
            TreeListView.Node node = destCell.OwnerNode;
            TagData destTag = node.Tag as TagData;
			if (destTag == null || (rioData == null && seData == null))
			{
				if (sReason != null)
				{
					sReason = "Internal Error 6316";
				}
				return false;
			}

			// Data transfer arrays return true here, skipping every later check, including the
			// editability check.
			if (rioData != null && rioData.Type == SRIOClipboardData.DataType.DataTransferArrays)
			{
				Network.Station station = Program.Network.FindStationID(destTag.StationID);
				if (station == null)
				{
					if (sReason != null)
					{
						sReason = getString("M086", "Invalid drop target");
					}
					return false;
				}

				if (!station.HasProgram)
				{
                    if (sReason != null)
                    {
                        sReason = getString("M087", "Cannot paste Data Transfer Array, RIO has no program");
                    }
                    return false;
                }

                return true;
			}

			// Pasting onto self without moving
			if (rioData != null && destTag.Equals(rioData.TagData) && !rioData.bCut && destCell.Index == rioData.Column && !Network.IsDataTransferID(destTag.sModuleID))
			{
				if (sReason != null)
				{
					sReason = getString("M088", "Cannot paste onto self");
				}
				return false;
			}

			if (destCell.Editor == TreeListView.Editor.None)
			{
				if (sReason != null)
				{
					sReason = getString("M089", "Field is not editable");
				}
				return false;
			}

			// destType is the data type of the destination column; the source type is compared
			// with it below.
			SRIOClipboardData.DataType destType = GetRIOClipboardDataType((ColNum)destCell.Index);

			int nSymbols = 0;

			if (rioData != null)
			{
				// Address sources need an address destination, comment sources a comment
				// destination, and symbol sources a symbol or address destination; other source
				// types pass these tests.
				if (rioData.Type == SRIOClipboardData.DataType.MasterAddress || rioData.Type == SRIOClipboardData.DataType.SlaveAddress)
				{
					if (destType != SRIOClipboardData.DataType.MasterAddress &&
						destType != SRIOClipboardData.DataType.SlaveAddress)
					{
						if (sReason != null)
						{
							sReason = getString("M090", "Destination is not a base address field");
						}
						return false;
					}
				}

                // Columns above 6 accept private data only when the destination module is a data
                // transfer ID.
                if (destCell.Index > 6 && !Network.IsDataTransferID(destTag.sModuleID))
				{
					if (sReason != null)
					{
						sReason = getString("M089", "Field is not editable");
					}
					return false;
				}

				if (rioData.Type == SRIOClipboardData.DataType.Comments)
				{
					if (destType != SRIOClipboardData.DataType.Comments)
					{
						if (sReason != null)
						{
							sReason = getString("M091", "Destination is not a comment field");
						}
						return false;
					}
				}

				if (rioData.Type == SRIOClipboardData.DataType.MasterSymbols ||
					rioData.Type == SRIOClipboardData.DataType.SlaveSymbols)
				{
					if (destType != SRIOClipboardData.DataType.MasterSymbols &&
						destType != SRIOClipboardData.DataType.SlaveSymbols &&
						destType != SRIOClipboardData.DataType.MasterAddress &&
						destType != SRIOClipboardData.DataType.SlaveAddress)
					{
						if (sReason != null)
						{
							sReason = getString("M092", "Destination is not a symbol field");
						}
						return false;
					}
				}

				nSymbols = rioData.Count;
			}
			else if (seData != null)
			{
				if (destType != SRIOClipboardData.DataType.MasterSymbols &&
					destType != SRIOClipboardData.DataType.SlaveSymbols &&
					destType != SRIOClipboardData.DataType.MasterAddress &&
					destType != SRIOClipboardData.DataType.SlaveAddress)
				{
					if (sReason != null)
					{
						sReason = getString("M093", "Destination is not a symbol or address");
					}
					return false;
				}

				// Starts at -1 so the header line is not counted: a header plus two records holds
				// three newlines and gives 2.
				nSymbols = -1;
				foreach (char c in seData)
				{
					if (c == '\n')
					{
						nSymbols ++;
					}
				}
			}

			// Refuses data with no records at all, including a private payload whose Count is 0.
			if (nSymbols <= 0)
			{
				if (sReason != null)
				{
					sReason = getString("M094", "Incompatible clipboard data");
				}
				return false;
			}

			// A base address takes exactly one symbol, so two or more records are refused.
			if (destType == SRIOClipboardData.DataType.MasterAddress || 
				destType == SRIOClipboardData.DataType.SlaveAddress)
			{
				if (nSymbols == 0)
				{
					if (sReason != null)
					{
						sReason = "Internal Error 6436";
					}
					return false;
				}
				if (nSymbols > 1)
				{
					if (sReason != null)
					{
						sReason = getString("M095", "Cannot assign base address, clipboard contains more than one symbol");
					}
					return false;
				}
			}
			else
			{
				// Other targets need free, consecutive slots for every record; a comment target is
				// accepted once that holds.
				if (!SymbolsWillFit(destTag, nSymbols))
				{
					if (sReason != null)
					{
						string s = getString("M096", "{0} items will not fit at this location");
						sReason = String.Format(s, nSymbols);
					}
					return false;
				}

                Network.Module destModule = Program.Network.FindModule(destTag.StationID, destTag.sModuleID);
                if (destType == SRIOClipboardData.DataType.Comments)
                {
                    return true;
                }

				bool bCompatible = false;
                // First destination slot, found with the same formula SymbolsWillFit uses.
                int iBaseAddressPos = destTag.BaseIndex + destTag.SymbolOffset + 1;
                if (destTag.SymbolOffset == -1)
                {
                    Program.Bug();
                    return false;
                }
				// Walks seData's records after the header line, pairs each one with the next
				// destination symbol, and compares the record's type field with that symbol's
				// type.
				int pos = seData.IndexOf('\n');
				if (pos < 0)
				{
					if (sReason != null)
					{
						sReason = "Internal error 4967";
					}
					return false;
				}
				pos++;
				for (;;)
				{
                    // iBaseAddressPos starts at BaseIndex + SymbolOffset + 1 and advances by one
                    // symbol per record.
                    if (iBaseAddressPos >= destModule.Symbols.Count)
                    {
                        if (sReason != null)
                        {
                            sReason = "Internal error 4972";
                        }
                        return false;
                    }
                    Network.Symbol sym2 = destModule.Symbols[iBaseAddressPos];
					iBaseAddressPos ++;

                    // From a record start or the newline before it, the first tab ends the running
                    // number and the second ends the name, so nextPos + 1 is the first character
                    // of the type field. No further tab means no further record, and the loop ends
                    // without marking success.
                    int nextPos = seData.IndexOf('\t', pos);
					if (nextPos < 0)
					{
						break;
					}
					nextPos ++;
                    nextPos = seData.IndexOf('\t', nextPos);
					if (nextPos < 0)
					{
						if (sReason != null)
						{
							sReason = "Invalid CF_PG5_INTERNAL clipboard data (1)";
						}
						return false;
					}

					nextPos ++;
					// An empty type field is accepted. 'R' and 'F' must equal the first character
					// of the destination symbol's Type, e.g. 'R' onto a Type starting with 'F' is
					// refused with both shown. Any other first character is refused.
					char cType = seData[nextPos];
					switch (cType)
					{
					case '\t':
						// Library without type? Assuming compatible.
						break;
					case 'R':
					case 'F':
						if (sym2.Type[0] != cType)
						{
							if (sReason != null)
							{
								string sMediaMismatch = getString("M097", "Incompatible media types");
								sReason = string.Format("{0}: {1} -> {2}", sMediaMismatch, cType, sym2.Type);
							}
							return false;
						}
						break;
					default:
						if (sReason != null)
						{
							sReason = getString("M097", "Incompatible media types");
						}
						return false;
					}

					nextPos = seData.IndexOf('\n', nextPos);
					if (nextPos < 0)
					{
						if (sReason != null)
						{
							sReason = "Invalid CF_PG5_INTERNAL clipboard data (2)";
						}
						return false;
					}
					// Success needs this record's newline to be the last character of seData;
					// otherwise pos moves to that newline and the next record is read.
					if (nextPos == seData.Length - 1)
					{
                        bCompatible = true;
						break;
					}
					pos = nextPos;
				}
				// Reached when the records ran out before a newline was found at the very end of
				// seData.
				if (!bCompatible)
				{
					if (sReason != null)
					{
						sReason = getString("M098", "Unknown or invalid clipboard data");
					}
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// True when numberOfSymbols consecutive module symbols, starting at BaseIndex +
		/// SymbolOffset + 1, all exist and none is bNotUsed or a base symbol. E.g. BaseIndex 10,
		/// SymbolOffset 2 and three symbols check slots 13, 14 and 15. Zero symbols always fit, and
		/// a module that cannot be found goes to Program.Bug and returns false.
		/// </summary>
		protected bool SymbolsWillFit(TagData tagData, int numberOfSymbols)
		{
			Network.Module module = Program.Network.FindModule(tagData.StationID, tagData.sModuleID);
			if (module == null)
			{
				Program.Bug();
				return false;
			}
			bool bWillFit = true;
			for(int i = 0; i < numberOfSymbols; i++) 
			{
                int iPos = tagData.BaseIndex + tagData.SymbolOffset + 1 + i;
                if (iPos >= module.Symbols.Count)
                {
                    // end of module
                    bWillFit = false;
                    break;
                }
				Network.Symbol sym = module.Symbols[iPos];
				if (sym.bNotUsed || sym.IsBaseSymbol)
				{
					bWillFit = false;
					break;
				}
			}

			return bWillFit;
		}

		/// <summary>
		/// Repeats OnDragOver's hit test, column mapping and format checks at drop time, then
		/// passes the data to DoPaste. Failures that OnDragOver would already have refused go to
		/// Program.Bug. A CanPasteData refusal is shown in the status bar, with "&lt;unknown&gt;"
		/// when no reason came back.
		/// </summary>
		private void OnDragDrop(object sender, DragEventArgs e)
		{
			// Cleared first so the highlight goes away on every outcome.
			treeListView1.DropHighlightCell = null;

			Point pt = PointToClient(new Point(e.X, e.Y));
			ListViewItem lvi = null;
			TreeListView.Node node = null;
            ListViewHitTestInfo htInfo = treeListView1.HitTest(pt);
            if (htInfo != null)
            {
                lvi = htInfo.Item;
                if (lvi != null)
                {
                    node = lvi.Tag as TreeListView.Node;
                }
            }
			if (node == null)
			{
				Program.Bug();
				return;
			}
			TagData destTagData = node.Tag as TagData;
			if (destTagData == null)
			{
				Program.Bug();
				return;
			}

            int iColumn = lvi.SubItems.IndexOf(htInfo.SubItem);
            if (iColumn >= node.Cells.Count)
            {
                iColumn = node.Cells.Count - 1;
            }
            if (iColumn == 0)
            {
                iColumn = 1;
            }
            TreeListView.Node.Cell destCell = node.Cells[iColumn];

			SRIOClipboardData rioData = null;
			if (e.Data.GetDataPresent(sSRIOClipboardData))
			{
				rioData = e.Data.GetData(sSRIOClipboardData) as SRIOClipboardData;
				if (rioData == null)
				{
					Program.Bug();
					return;
				}
			}

			string seData = null;
			if (e.Data.GetDataPresent(sSEClipboardFormat))
			{
				seData = e.Data.GetData(sSEClipboardFormat) as String;
				if (seData == null)
				{
					Program.Bug();
					return;
				}
			}

			if (rioData != null || seData != null)
			{
				string sReason = "";
				if (!CanPasteData(rioData, seData, destCell, ref sReason))
				{
					if (string.IsNullOrEmpty(sReason))
					{
						sReason = getString("M099", "<unknown>");
					}
					string sCantMove = getString("M100", "Error: Drop failed");
					Program.MainForm.StatusBarMessage(sCantMove + ": " + sReason, true);
					return;
				}
			}
			else 
			{
				if (!e.Data.GetDataPresent("System.String"))
				{
					string sInvalid = getString("M101", "Error: Cannot drop, incompatible clipboard data");
					Program.MainForm.StatusBarMessage(sInvalid, true);
					return;
				}
			}

			// Plain string data is read as well and passed along next to any private formats.
			String sStringData = null;
			if (e.Data.GetDataPresent("System.String"))
			{
				sStringData = e.Data.GetData("System.String") as String;
				if (sStringData == null)
				{
					Program.Bug();
					return;
				}
			}

			// The Ctrl state at the moment of the drop decides between move and copy.
			bool bMove = GetDropEffect(rioData, destTagData, iColumn) == DragDropEffects.Move;

			DoPaste(iColumn, destTagData, rioData, seData, sStringData, bMove, true);
		}
	}
}
