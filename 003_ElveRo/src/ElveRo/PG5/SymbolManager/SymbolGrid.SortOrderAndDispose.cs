/*
 * Re-sorts the grid's symbol rows from a comma-separated sort specification and renumbers their
 * SortIndex, and handles the list-view toggle, tag editing, find/replace and disposal.
 * SetSortOrder parses up to three "column direction" items and sorts rows with CompareDataset. It
 * then rewrites SortIndex so that each row whose Name starts with ";" sits directly before the
 * item GetNextItemID reports after it. Both SetSortOrder and the tag handler switch tree updates
 * off with SetUpdateTree(false) while they change data, then back on and repaint.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Data;

using ElveRo.PG5.SymbolDB;


namespace ElveRo.PG5.SymbolManager
{
	// <summary>
	// Grid containg symbol table sources
	// </summary>
	public partial class SymbolGrid : UserControl
	{
        private void SetSortOrder(string sortBy)
        {
            // An empty specification does nothing: the cursor and status bar are left untouched.
            if (sortBy.Length > 0)
            {
                m_DB.SendToStatusBar("SORTSYM", false);
                Cursor = Cursors.WaitCursor;
                string[] sSortItems = sortBy.Split(',');
                // Each slot defaults to an empty column and ascending order, and keeps them when
                // its item does not split into exactly two words.
                string[] sSortColName = new string[]{"","",""};
                bool[] bSortAscending = new bool[] {true, true, true};

                for (int ii = 0; ii < sSortItems.Length; ii++)
                {
                    string[] sSplitcol = sSortItems[ii].Trim().Split(' ');
                    if (sSplitcol.Length == 2)
                    {
                        sSortColName[ii] = sSplitcol[0];
                        // Any direction other than exactly "ASC" means descending; for example
                        // "Name ASC, Type DESC" gives {"Name","Type",""} and {true,false,true}.
                        bSortAscending[ii] = (sSplitcol[1] == "ASC");
                    }
                }

                DataRow[] aSyms = m_Symbols.SymbolTable.Select("", "");
                Array.Sort(aSyms, 0, aSyms.Length, new CompareDataset(sSortColName, bSortAscending));

                DataRow[] aSGrps = m_Symbols.GroupTable.Select("", "");
                Array.Sort(aSGrps, 0, aSGrps.Length, new CompareDataset(sSortColName, bSortAscending));

                if (aSyms != null)
                {
                    SetUpdateTree(false);

                    // This code is to preserver the sort order from the Multiple Tags editor, so it does the appropriate symbol stays after the tag group
                    Hashtable tabTagGroups = new Hashtable();
                    // Cache all tag groups with the its right sort order
                    for (int ii = 0; ii < aSyms.Length; ii++)
                    {
                        if (aSyms[ii]["Name"] != System.DBNull.Value)
                        {
                            if (((string)aSyms[ii]["Name"]).StartsWith(";")) // Don't need to worry about non-tag groups as there is only one group belonging to the root
                            {
                                // The row is keyed by the ID of the item that follows it in its
                                // group by SortID. The first row mapped to an ID wins, and IDs of
                                // 0 or less are ignored.
                                int iNextItemID = GetNextItemID(aSyms, (int)aSyms[ii]["GroupID"], (int)aSyms[ii]["SortID"]);
                                if ((iNextItemID > 0) && (!tabTagGroups.ContainsKey(iNextItemID)))
                                    tabTagGroups.Add(iNextItemID, aSyms[ii]);
                            }
                        }
                    }

                    int iSortIndex = 0;
                    // The counter advances once per row and once more when a mapped ";" row is
                    // placed, so indices can have gaps. For sorted [A(5), ;X, B(7)] with ;X keyed
                    // by 7: A gets 0, ;X is skipped (counter 2), then ;X gets 2 and B gets 3.
                    for (int ii = 0; ii < aSyms.Length; ii++)
                    {
                        int iSymID = (int)aSyms[ii]["ID"];
                        if (tabTagGroups.ContainsKey(iSymID))
                        {
                            // Values are written only when they differ, so unchanged rows are not
                            // marked modified.
                            if ((int)((DataRow)tabTagGroups[iSymID])["SortIndex"] != iSortIndex)
                                ((DataRow)tabTagGroups[iSymID])["SortIndex"] = iSortIndex;
                            iSortIndex++;
                            if ((int)aSyms[ii]["SortIndex"] != iSortIndex)
                                aSyms[ii]["SortIndex"] = iSortIndex;
                        }
                        else
                        {
                            // Mapped ";" rows are skipped here because they take their index when
                            // their following item is reached.
                            if ((!tabTagGroups.ContainsValue(aSyms[ii])) && ((int)aSyms[ii]["SortIndex"] != iSortIndex))
                                aSyms[ii]["SortIndex"] = iSortIndex;
                        }
                        iSortIndex++;
                    }

                    SetUpdateTree(true);
                    // Re-sorting is needed only when the grid is currently ordered by SortIndex,
                    // so the new numbers become visible.
                    if (gdbSyms.SortColumnName == "SortIndex")
                        SortAllLevels("SortIndex", true);

                    gdbSyms.Invalidate();

                    Cursor = Cursors.Default;
                    m_DB.SendToStatusBar("READY", false);
                }
            }   // if (sortBy.Length > 0)
        }

        private void mnuListView_Click(object sender, EventArgs e)
        {
            // The flag is flipped before SwitchDisplayMode, which rebuilds the view from it.
            gdbSyms.m_bListView = !gdbSyms.m_bListView;
            SwitchDisplayMode();
        }

        private void mnuchangeTags_Click(object sender, EventArgs e)
        {
            List<DataRow> aRows = GetSelectedDataRows(false, true);

            List<int> tabSymbols = new List<int>();
            List<string> tabConflictingSyms = new List<string>();
            // Create a table of each symbol that we want to edit tags on

            foreach (DataRow originalRow in aRows)
            {
                // ROOT rows are ignored. GROUP rows add their symbols through GetSymbolsFromGroup,
                // and other rows are added once by ID, only if they have a name.
                if (originalRow["Type"].ToString() != "ROOT")
                {
                    if (originalRow["Type"].ToString() != "GROUP")
                    {
                        if (originalRow["Name"].ToString().Length > 0)
                            if (!tabSymbols.Contains((int)originalRow["ID"]))
                                tabSymbols.Add((int)originalRow["ID"]);
                    }
                    else
                    {
                        GetSymbolsFromGroup(originalRow, tabSymbols, tabConflictingSyms);
                    }
                }
            }

            SetUpdateTree(false);

            // With nothing to edit, no dialog opens, but the tree is still switched back on and
            // repainted.
            if (tabSymbols.Count > 0)
            {
                bool bReadonly = false;
                foreach (int iSymbolID in tabSymbols)
                {
                    // One read-only symbol makes the whole dialog read-only.
                    if (SymbolIsReadOnly(iSymbolID, "", "Tags"))
                    {
                        bReadonly = true;
                        break;
                    }
                }

                TagEditDlg dlg = new TagEditDlg();
                string sTitle = languageManager.GetMessage("@TagEditDlg");
                if (tabSymbols.Count == 1)
                {
                    dlg.Init(m_Symbols, tabSymbols[0], bReadonly, this);
                    // The title names the last selected row, which may be a group that held the
                    // single symbol.
                    dlg.Text = string.Format("{0} : {1}", sTitle, GetTitleText(aRows[aRows.Count - 1]));
                }
                else
                {
                    dlg.InitList(m_Symbols, tabSymbols, bReadonly, this);
                    dlg.Text = sTitle;
                }
                dlg.ShowDialog();
            }

            SetUpdateTree(true);
            gdbSyms.Invalidate();
        }

        private void findReplace1ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ShowReplaceDlg();
        }

        protected override void Dispose(bool disposing)
        {
            // The designer components are released only on an explicit Dispose, not from the
            // finalizer.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
	}
}
