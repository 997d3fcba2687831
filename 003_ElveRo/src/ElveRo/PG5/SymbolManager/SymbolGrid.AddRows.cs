/*
 * Helper routines of the symbol grid that move data between the grid's row tables and the symbol
 * database's group and symbol tables. Group work runs through CreateGroup, which builds dotted
 * full names. CreateNewGroup also picks a free numbered default name, restores expansion and
 * queues DoExpandGroup to select the result. AddGroup, AddSymbol and MoveGroups fill or rearrange
 * grid tables level by level through GetNextLevel. UpdateSymbolFromTable writes an edited grid row
 * back into its database row, parsing raw text with SplitName. It expands array and range notation
 * into extra symbols through AddSymbolFrom and stores DB/TEXT initial data through
 * AddTextDBInitValue, keeping SetUpdateTree(false) paired with a SetUpdateTree(true) in its
 * finally block.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using ElveRo.PG5.SymbolDB;
using Syncfusion.Windows.Forms.Grid;
using ElveRo.PG5.Build;

namespace ElveRo.PG5.SymbolManager
{
    public partial class SymbolGrid : UserControl
    {
        #region Operational Service Routines

        //
        // <Summary>
        //  Test if a group has a symbol using the filter settings
        // </Summary>
        //
        private bool GroupUsed(int id, ref DataRow[] drsyms)
        {
            // Without a filter every group counts as used, so the ancestor walk below is skipped
            // entirely.
            if (m_Filter == null)
                return true;

            DataRow drg = null;
            // For each symbol, check its own group and then climb the parent chain of the group
            // table until the root (-1). For example, a symbol in group 7 whose parent is 3 makes
            // GroupUsed(3) true on the second step.
            foreach (DataRow ds in drsyms)
            {
                if ((int)ds["GroupID"] == id)
                    return true;

                int iGroup = (int)ds["GroupID"];
                // A parent ID missing from the group table ends the climb by forcing -1, so a
                // dangling link counts as not used rather than throwing.
                while (iGroup != -1)
                {
                    drg = m_Symbols.GroupTable.FindByID(iGroup);
                    if (drg != null)
                    {
                        iGroup = (int)drg["GroupID"];

                        if (iGroup == id)
                            return true;
                    }
                    else
                        iGroup = -1;
                }
            }
            // Reached when no symbol in drsyms lies in group id or any of its descendants, which
            // includes an empty array.
            return false;
        }

        //
        // <Summary>
        //  Add a new symbol to the current view
        // </Summary>
        //
        private DataRow AddNewSymbol(DataTable p_dt, int p_group)
        {
            DataRow drSym = null;

            // Nothing is created in a read-only database or a filtered view, and the method then
            // returns null, so callers must check the result.
            if (!m_Symbols.ReadOnly && !m_bFilteredView)
            {
                drSym = p_dt.NewRow();

                // Text columns start as empty strings rather than DBNull, so later ToString
                // comparisons against database rows behave uniformly.
                drSym["Name"] = "";
                drSym["Type"] = "";
                drSym["Expression"] = "";
                drSym["Comment"] = "";
                drSym["GroupID"] = p_group;
                drSym["New"] = 1; // new symbol

                // The row goes only into the grid table p_dt. The symbol table in m_Symbols is not
                // touched here.
                p_dt.Rows.Add(drSym);
            }
            return drSym;
        }

        private DataRow CreateGroup(int p_ParentID, string p_sName)
        {
            // Builds the dotted full name from the parent's FullName. For example, parent "Motor"
            // and name "Group2" give "Motor.Group2". With a root parent (-1) or an unknown parent
            // ID, the name is used unchanged.
            string s = p_sName; ;

            if (p_ParentID > -1)
            {
                DataRow dr = m_Symbols.GroupTable.FindByID(p_ParentID);
                if (dr != null)
                {
                    s = string.Format("{0}.{1}", dr["FullName"].ToString(), p_sName);
                }
            }

            // The group is registered under the current filter block and looked up again by its
            // returned ID, so the caller receives the table row itself.
            int iID = m_Symbols.AddGroupI(s, "", Filter.Block, false, false, true, false);
            DataRow curr = m_Symbols.GroupTable.FindByID(iID);
            m_Symbols.ResetGroupDeleted(iID);

            return curr;
        }


        //
        // <Summary>
        //  Create a new group
        // </Summary>
        //
        private DataRow CreateNewGroup(int p_ParentID, string p_sName)
        {
            // A new session is opened before any change, and the expanded groups are remembered so
            // the view can be restored after the tree is rebuilt.
            m_Symbols.SetNewSession();

            List<int> lGroups = new List<int>();
            SaveExpandedState(lGroups);

            DataRow grParent = m_Symbols.GroupTable.FindByID(p_ParentID);

            // Only proceeds for an existing parent or the root (-1). Any other parent ID returns
            // null without changes.
            if (grParent != null || p_ParentID == -1)
            {
                DataRow[] drs = null;
                int i = -1;
                string sFilter;
                // Finds the smallest suffix i, starting at 0, for which no sibling under this
                // parent is named p_sName followed by i. For example, with "Group0" and "Group1"
                // present the new group becomes "Group2". Single quotes are doubled so the name
                // stays a valid DataTable.Select literal.
                do
                {
                    i++;
                    sFilter = string.Format("Name LIKE '{0}{1}' AND GroupID = {2}", p_sName.Replace("'", "''"), i.ToString(), p_ParentID.ToString());
                    drs = m_Symbols.GroupTable.Select(sFilter);

                }
                while (drs.Length > 0);

                SetUpdateTree(false);
                gdbSyms.FreezePaint = true;
                // The flag is cleared before the group is created, so the restore below reacts
                // only to a value set during this creation and tree update.
                m_bNewLevel = false;
                DataRow curr = CreateGroup(p_ParentID, string.Format("{0}{1}", p_sName, i.ToString()));
                int iID = (int)curr["ID"];

                SetUpdateTree(true);

                // Everything is collapsed first, and expansion is then reapplied from the saved
                // list only when m_bNewLevel was set.
                gdbSyms.CollapseAll();

                // Restore expanded state of all grids
                if (m_bNewLevel)
                    RestoreExpandedState(lGroups);               

                // Expand and select the new group asynchronously
                ExpandGroup d = new ExpandGroup(DoExpandGroup);
                // BeginInvoke queues the expand-and-select on the control's message loop, so it
                // runs after this call returns and the grid holds the rebuilt rows. Painting stays
                // frozen until the line after.
                this.BeginInvoke(d, iID);

                gdbSyms.FreezePaint = false;
                return curr;
            }

            return null;
        }

        private void DoExpandGroup(int p_GroupID)
        {
            // If the group has no row in the grid, nothing is selected. Otherwise the selection is
            // replaced, the group is expanded and the current cell moves to column 2 of that row.
            int index = gdbSyms.GetRowIndex(true, p_GroupID);
            if (index > -1)
            {
                this.gdbSyms.Model.Selections.Clear();
                gdbSyms.ExpandAtRowIndex(index);
                gdbSyms.CurrentCell.MoveTo(index, 2);
            }
        }


        //
        // <Summary>
        //  Add a new group to the current view
        // </Summary>
        //
        private DataRow AddNewGroup(int p_group)
        {
            // The default group name from the options only serves as a prefix. CreateNewGroup
            // appends the first free number to it.
            return CreateNewGroup(p_group, m_DB.Options.DefaultGroupName);
        }

        //
        // <Summary>
        //  Add symbol from DB
        // </Summary>
        //
        private void AddSymbol(DataTable p_dt, DataRow p_dr, bool p_bListView)
        {
            // The grid row is filled from the database row by SetSymbolFields. If that or the Add
            // throws, the message is shown and the row is left out of the table.
            DataRow dr = p_dt.NewRow();
            try
            {
                bool dummy;
                SetSymbolFields(dr, p_dr, p_bListView, true, out dummy);
                p_dt.Rows.Add(dr);
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
        }

        //
        // <Summary>
        //
        //  bAddSym : Add Symbols is Optional
        // </Summary>
        //
        private void AddGroup(DataTable p_dt, DataRow p_dr, bool bAddSym)
        {
            // A group appears in the grid as a row with Type "GROUP" and Group=1. GrID carries the
            // database group ID, and GroupID carries the parent group. GROUP_OFFSET is placed in
            // SortIndex.
            DataRow dr = p_dt.NewRow();

            dr["Name"] = p_dr["Name"];
            dr["FullName"] = p_dr["FullName"];
            dr["Type"] = "GROUP";
            dr["GroupID"] = p_dr["GroupID"];
            dr["BlockID"] = p_dr["BlockID"];
            dr["GrID"] = p_dr["ID"];

            dr["New"] = 0;
            dr["Group"] = 1;
            dr["SortIndex"] = Symbols.GROUP_OFFSET;
            p_dt.Rows.Add(dr);

            // Child elements are loaded only on request, through AddGroupElements with the
            // database ID of the group.
            if (bAddSym)
                AddGroupElements(p_dt, (int)p_dr["ID"]);

            // During the initial load, each group's database ID is recorded with the grid table
            // that holds its row.
            if (m_bInitSection)
                m_Groups.Add(p_dr["ID"], p_dt);
        }

        private bool SetGroupFields(DataRow p_dr, DataRow p_tr)
        {
            // Copies changes from database row p_tr into grid row p_dr. It returns true when the
            // name or the parent group changed. A changed FullName alone is copied but does not
            // set the result.
            bool b = false;
            // Update record
            if (p_tr["Name"].ToString() != p_dr["Name"].ToString())
            {
                p_dr["Name"] = p_tr["Name"];
                b = true;
            }

            if (p_tr["FullName"].ToString() != p_dr["FullName"].ToString())
            {
                p_dr["FullName"] = p_tr["FullName"];
            }

            if (p_tr["GroupID"].ToString() != p_dr["GroupID"].ToString())
            {
                // A changed parent group is not simply overwritten. The row and its whole subtree
                // are moved between grid tables by MoveGroups.
                MoveGroups(p_dr, p_tr);
                b = true;
            }
            return b;
        }

        private void MoveGroups(DataRow p_dr, DataRow p_tr)
        {
            // Phase one snapshots the moved row and all rows beneath it. Each snapshot is an
            // ItemArray copy stored as a Hashtable key with its depth as the value, the moved row
            // itself at depth 0.
            ArrayList lGrID = new ArrayList();
            Hashtable ht = new Hashtable();
            object o = p_dr.ItemArray.Clone();
            SMMoveObject smo = new SMMoveObject();
            smo.m_ID = (int)p_dr["GrID"];
            smo.m_object = o;
            smo.m_iLevel = 0;
            ht.Add(smo, 0);

            DataTable tG = p_dr.Table;
            // Child rows of a grid table live in the table returned by GetNextLevel, so each
            // deeper level is read from the next table down.
            DataTable gT = GetNextLevel(tG, false);
            tG = gT;

            int iLevel = 0;
            lGrID.Add((int)p_dr["GrID"]);

            bool bMore = true;
            DataRow[] drs;

            while (bMore)
            {
                bMore = false;

                foreach (int iGroupID in lGrID)
                {
                    // Collects every row in the next level whose parent is one of the group IDs of
                    // the current level, recording each at depth iLevel+1.
                    drs = gT.Select(string.Format("GroupID = {0}", iGroupID.ToString()));

                    foreach (DataRow dr in drs)
                    {
                        o = dr.ItemArray.Clone();
                        smo = new SMMoveObject();
                        smo.m_ID = (int)dr["GrID"];
                        smo.m_iLevel = iLevel + 1;
                        smo.m_object = o;
                        ht.Add(smo, iLevel + 1);

                        bMore = true;
                    }
                }

                if (bMore)
                {
                    bMore = false;
                    iLevel++;
                    lGrID.Clear();

                    // Only keys of the new depth whose GrID is below the GrID column's
                    // AutoIncrementSeed are descended into further. The loop stops once a level
                    // yields no such IDs or no rows.
                    foreach (object key in ht.Keys)
                    {
                        if ((int)ht[key] == iLevel)
                        {
                            if ((key as SMMoveObject).m_ID < tG.Columns["GrID"].AutoIncrementSeed)
                            {
                                lGrID.Add((key as SMMoveObject).m_ID);
                                bMore = true;
                            }
                        }
                    }
                    if (bMore)
                    {
                        gT = GetNextLevel(tG, false);
                        tG = gT;
                    }
                }
            }

            // Phase two: only the top row is removed from its table here. Its descendants exist
            // only as snapshots from now on.
            p_dr.Table.Rows.Remove(p_dr);

            string s = string.Format("GrID = {0}", p_tr["GroupID"].ToString());
            DataTable dt = null;

            // Finds the grid table that holds the new parent group (matched by GrID). If none
            // holds it, nothing is re-added.
            foreach (DataTable t in m_Tables)
            {
                drs = t.Select(s);
                if (drs.Length > 0)
                {
                    dt = t;
                    bMore = true;
                    break;
                }
            }
            iLevel = 0;
            if (dt != null)
            {
                // Snapshots are rebuilt one depth at a time, starting with depth 0 in the child
                // table of the new parent's table and moving one GetNextLevel down after each
                // depth. This continues until a depth has no snapshots.
                dt = GetNextLevel(dt, false);

                while (bMore)
                {
                    bMore = false;
                    foreach (object key in ht.Keys)
                    {
                        if ((key as SMMoveObject).m_iLevel == iLevel)
                        {

                            // A fresh row is created first so its automatically generated ID and
                            // GrID can be kept before the snapshot values overwrite every column.
                            DataRow dr = dt.NewRow();

                            int iID = (int)dr["ID"];
                            int iGrID = (int)dr["GrID"];

                            object[] obj = (key as SMMoveObject).m_object as object[];

                            for (int i = 0; i < obj.Length; i++)
                            {
                                dr[i] = obj[i];
                            }

                            // reset values to new row
                            if (dr["Type"].ToString() == "GROUP" || (int)dr["New"] == 1)
                                dr["ID"] = iID;

                            if (dr["Type"].ToString() != "GROUP")
                                dr["GrID"] = iGrID;


                            // Only the moved top row gets the new parent. Deeper rows keep their
                            // GroupID, which still points at their own moved parents.
                            if ((key as SMMoveObject).m_iLevel == 0)
                            {
                                // is attached to a group and has it's new location
                                dr["GroupID"] = (int)p_tr["GroupID"];
                            }

                            dt.Rows.Add(dr);
                            bMore = true;
                        }
                    }
                    iLevel++;
                    dt = GetNextLevel(dt, false);
                }
            }
        }

        private bool IsScope(string sEQU, ref int p_iScope)
        {
            bool b = false;

            // Maps a directive word, ignoring case, to a scope code: equ 3, lequ 0, tequ 4, pequ
            // and publ 1, extn 2. For any other word it returns false and leaves p_iScope
            // unchanged.
            if (string.Compare(sEQU, "equ", StringComparison.OrdinalIgnoreCase) == 0)
            {
                b = true;
                p_iScope = 3; // DynamicRange
            }
            else if (string.Compare(sEQU, "lequ", StringComparison.OrdinalIgnoreCase) == 0)
            {
                b = true;
                p_iScope = 0;
            }
            else if (string.Compare(sEQU, "tequ", StringComparison.OrdinalIgnoreCase) == 0)
            {
                b = true;
                p_iScope = 4;
            }
            else if (string.Compare(sEQU, "pequ", StringComparison.OrdinalIgnoreCase) == 0)
            {
                b = true;
                p_iScope = 1; // Other Block
            }
            else if (string.Compare(sEQU, "publ", StringComparison.OrdinalIgnoreCase) == 0)
            {
                b = true;
                p_iScope = 1; // Other Block
            }
            else if (string.Compare(sEQU, "extn", StringComparison.OrdinalIgnoreCase) == 0)
            {
                b = true;
                p_iScope = 2;
            }

            return b;
        }

        //
        // <Summary>
        //      A symbol is specified by Tab seperated name, type, expression fields
        //      Or it may be specified in the raw form
        //      name EQU or PEQU or LEQU or PUBL expression
        //      The return value is true if a name with extension is found
        // </Summary>
        //
        private bool SplitName(string p_sString, out string p_sGroup, out string p_sName, out string p_sType, out string p_sExpr, out string p_sComment, out int p_iNum, out int p_iScope, out int p_iDigit)
        {
            // All outputs are reset first, and scope -1 marks that no scope was parsed, so callers
            // can tell a parsed scope from none.
            bool bExt = false;
            p_sName = string.Empty;
            p_sType = string.Empty;
            p_sExpr = string.Empty;
            p_sComment = string.Empty;
            p_iNum = 0;
            p_iDigit = 0;
            p_sGroup = string.Empty;
            p_iScope = -1; // not valid

            bool btabfound = false;

            if (p_sString.Length > 0)
            {
                // Split comment property
                int i = p_sString.IndexOf(';');
                // Text after the first ';' becomes the comment. A string that starts with ';' is
                // returned whole as the name with false, and no other parsing is done.
                if (i > 0)
                {
                    p_sComment = p_sString.Substring(i + 1);
                    p_sString = p_sString.Remove(i);
                    bExt = true;
                }
                else if (i == 0)
                {
                    p_sName = p_sString;
                    return false;
                }

                if (p_sString.Contains("\t"))
                {
                    string[] sTab = p_sString.Split('\t');
                    // Only exactly six tab fields are read as name, type, expression, comment,
                    // scope and an unused sort index. This overwrites any ';' comment found
                    // earlier. Any other tab count is turned into spaces and parsed as raw text.
                    if (sTab.Length == 6)
                    {
                        p_sName = sTab[0];
                        p_sType = sTab[1];
                        p_sExpr = sTab[2];
                        p_sComment = sTab[3];
                        // Scope decoding
                        p_iScope = 3;
                        // An unrecognised scope text keeps the default 3, the same value as
                        // "Local".
                        if (string.Compare(sTab[4], "Public", StringComparison.OrdinalIgnoreCase) == 0)
                            p_iScope = 1;
                        else if (string.Compare(sTab[4], "External", StringComparison.OrdinalIgnoreCase) == 0)
                            p_iScope = 2;
                        else if (string.Compare(sTab[4], "Local", StringComparison.OrdinalIgnoreCase) == 0)
                            p_iScope = 3;

                        // sortindex not used

                        bExt = true;
                        btabfound = true;
                    }
                    else
                        p_sString = p_sString.Replace('\t', ' ');
                }


                // Raw form example: "Motor.Speed EQU W 100". The first word "Motor.Speed" becomes
                // the name, "EQU" is read as scope 3, and the remainder "W 100" is split into type
                // and expression below.
                if (!btabfound)
                {
                    // Spit name --get group name only extension of a proper name
                    i = p_sString.IndexOf(' ');
                    if (i > 0)
                    {
                        bExt = true;
                        p_sName = p_sString.Substring(0, i);
                        p_sString = p_sString.Remove(0, i + 1);
                        p_sString = p_sString.Trim();

                        i = p_sString.IndexOf(' ');

                        // With a single word left (no space), i becomes its length so the whole
                        // word is taken.
                        if (i > 0 || p_sString.Length > 0)
                        {
                            if (p_sString.Length > 0 && i < 1)
                                i = p_sString.Length;

                            string s = p_sString.Substring(0, i);
                            bool b = false;

                            // The directive may also come first, as in "PUBL Speed". The second
                            // word then becomes the name and scope 1 is set.
                            if (IsScope(p_sName, ref p_iScope))
                            {
                                p_sName = s;
                                b = true;
                            }
                            else
                            {
                                b = IsScope(s, ref p_iScope);
                            }

                            // The directive word is consumed only when it was recognised.
                            // Otherwise it stays as the start of the type or expression text.
                            if (b)
                            {
                                // prepare next split string
                                p_sString = p_sString.Remove(0, i);
                                p_sString = p_sString.Trim();

                                i = p_sString.IndexOf(' ');
                            }

                        }
                        if (i > 0 || p_sString.Length > 0)
                        {
                            if (p_sString.Length > 0 && i < 1)
                                i = p_sString.Length;

                            // When a further word follows, the two-word text is tried against
                            // FMediaTypes first, so a combined type such as "DB RAM" wins over its
                            // first word alone.
                            if (i != p_sString.Length)
                            {
                                int j = p_sString.IndexOf(' ', i + 1);
                                if (j < 1)
                                    j = p_sString.Length;

                                if (m_Symbols.FMediaTypes.ContainsKey(p_sString.Substring(0, j).ToUpper()))
                                    i = j;
                            }
                            p_sType = p_sString.Substring(0, i);

                            // An unknown type word is not an error: the type stays empty and the
                            // whole remainder becomes the expression. With "W 100" and "W" known,
                            // the type is the mapped FMediaTypes value and the expression is
                            // "100".
                            if (!m_Symbols.FMediaTypes.ContainsKey(p_sType.ToUpper()))
                            {
                                p_sType = "";
                                p_sExpr = p_sString;
                            }
                            else
                            {
                                p_sType = m_Symbols.FMediaTypes[p_sType.ToUpper()].ToString();
                                if (p_sString.Length > i)
                                    p_sExpr = p_sString.Substring(i + 1);
                                else
                                    p_sExpr = "";
                            }
                        }
                    }
                    else
                    {
                        // Without any space the whole remaining text is the name, and bExt keeps
                        // whatever the comment split set.
                        p_sName = p_sString;
                    }
                }

                // Range notation is not split when bRange holds, during database import, or when
                // the name is empty.
                bool bRange = (m_DB.GetGlobalDataSet() == null && m_Symbols.ReadOnly && Filter.EditOverrides && m_Symbols.FOwner.Length == 0);

                if (!bRange && !m_DB.ImportDB && p_sName.Length > 0)
                {
                    // Spit name --get range name
                    i = p_sName.IndexOf("..");
                    // A name "X..N" requests a range. For example, with Temp10..15, if GetNumeric
                    // yields 10 and strips two characters, p_iNum becomes 15 - 10 = 5 extra
                    // symbols and p_iDigit 2. The name becomes "Temp10".
                    if (i > -1)
                    {
                        bExt = true;
                        string s = p_sName.Substring(i + 2);
                        string sHighest = p_sName.Substring(0, i);

                        if (int.TryParse(s, out p_iNum))
                        {
                            if (Sasm52.PcdIsSymbolValid(sHighest, true) == 0)
                            {
                                string sHead = sHighest;
                                int iLowest = ExcelLikeUI.ExcelMarkerMouseController.GetNumeric(ref sHighest);
                                if (iLowest == -1)
                                    iLowest = 0;

                                // p_iDigit is the number of characters GetNumeric removed from the
                                // head, later used as the zero-pad width of generated names.
                                p_iDigit = sHead.Length - sHighest.Length;
                                p_iNum = p_iNum - iLowest;
                                // A count above MaxSymbolNumber is reset to 0, and the name then
                                // keeps its ".." text.
                                if (p_iNum > MaxSymbolNumber)
                                    p_iNum = 0;
                                else
                                    p_sName = p_sName.Substring(0, i);
                            }
                            else
                            {
                                // An invalid head name marks the range as rejected (p_iNum -1) and
                                // reports no extension.
                                p_iNum = -1;
                                bExt = false;
                            }
                        }
                    }
                }

                // Split name and group
                if (p_sName.Length > 0)
                {
                    // Only extract Group entry '.XXX' is not allowed as a INTEGER is not alowed and the
                    // symbol starts with a dot '.XXXX'
                    i = p_sName.LastIndexOf('.');
                    // Splits at the last dot, e.g. "A.B.C" gives group "A.B" and name "C". A dot
                    // at position 0 or 1, or a dot preceded by another dot, leaves the name whole.
                    if (i > 1 && p_sName[i - 1] != '.')
                    {
                        p_sGroup = p_sName.Substring(0, i);
                        p_sName = p_sName.Substring(i + 1);
                    }
                }
            }
            return bExt;
        }

        private int AddSymbolFrom(DataRow p_dr, int p_index, int p_iOffset, int p_iGroupID, int p_iBlockID, bool p_bReference, bool p_bFreeName, int p_iDigit, bool p_bCheckSize)
        {
            DataRow newrow = m_Symbols.SymbolTable.NewRow();

            // Builds one extra symbol from template p_dr. The name is either the next free name in
            // the group, or the template's trailing number shifted by p_iOffset, or unchanged when
            // the offset is 0.
            if (p_bFreeName)
            {
                newrow["Name"] = GetNextSymbolName(p_dr["Name"].ToString(), p_iGroupID);
            }
            else if (p_iOffset > 0)
            {
                string sName = p_dr["Name"].ToString();
                int iNum = ExcelLikeUI.ExcelMarkerMouseController.GetNumeric(ref sName);
                if (iNum > -1)
                    newrow["Name"] = string.Format("{0}{1}", sName, (iNum + p_iOffset).ToString(string.Format("D{0}", p_iDigit)));
                else
                    newrow["Name"] = string.Format("{0}{1}", sName, p_iOffset.ToString(string.Format("D{0}", p_iDigit)));
            }
            else
            {
                newrow["Name"] = p_dr["Name"].ToString();
            }

            newrow["Type"] = p_dr["Type"];
            newrow["ScopeID"] = p_dr["ScopeID"];
            newrow["GroupID"] = p_iGroupID;

            // Block ID 0 means keep the template's block.
            if (p_iBlockID == 0)
                newrow["BlockID"] = p_dr["BlockID"];
            else
                newrow["BlockID"] = p_iBlockID;

            newrow["Tags"] = p_dr["Tags"];

            string s = p_dr["Comment"].ToString();

            string start, end;
            int digits;
            // The last number inside the comment is shifted by the same offset and keeps its digit
            // count. For example, "Sensor 01" at offset 2 becomes "Sensor 03". Comments without a
            // number are copied as they are.
            int iLast = ExcelLikeUI.ExcelMarkerMouseController.GetLastNumeric(s, out start, out end, out digits);
            if (iLast > -1)
            {
                newrow["Comment"] = string.Format("{0}{1}{2}", start, (iLast + p_iOffset).ToString(string.Format("D{0}", digits)), end);
            }
            else
            {
                newrow["Comment"] = p_dr["Comment"];
            }

            newrow["Tags"] = p_dr["Tags"];

            s = p_dr["Expression"].ToString();
            // An empty expression or, when p_bCheckSize is set, a missing size turns a reference
            // copy into a plain copy.
            if (string.IsNullOrEmpty(s))
                p_bReference = false;

            bool bAddressMapped = false;
            if (s.Length > 0)
            {
                int iValue = 0;
                string sSize = null, sDynamic = null, sMemory = null;
                bool bArg = Symbols.GetAddressSizeValue(s, ref iValue, ref sSize, ref sDynamic, ref sMemory);

                if (p_bCheckSize && sSize.Length == 0)
                    p_bReference = false;

                if (p_bReference)
                {
                    // Reference copies point into the template. A dynamic part gets its number
                    // advanced by the offset; otherwise the expression becomes "FullName+offset",
                    // or "Name+offset" when FullName is empty.
                    if (sDynamic.Length > 0)
                    {
                        int iDyn = ExcelLikeUI.ExcelMarkerMouseController.GetNumeric(ref sDynamic);
                        newrow["Expression"] = string.Format("{0}{1}", sDynamic, iDyn + p_iOffset);
                    }
                    else
                    {
                        if (p_dr["FullName"].ToString().Length == 0 && p_dr["Name"].ToString().Length > 0)
                            newrow["Expression"] = string.Format("{0}+{1}", p_dr["Name"], p_iOffset);
                        else
                            newrow["Expression"] = string.Format("{0}+{1}", p_dr["FullName"], p_iOffset);

                        if (int.TryParse(sSize, out iLast))
                        {
                            // An offset past the template's size is flagged. For example, size 4
                            // at offset 4 fails because 4 > 3, the symbol is reported with message
                            // 6038 and not added.
                            if (p_iOffset > iLast - 1)
                                bAddressMapped = true;
                        }
                    }
                }
                else
                {
                    int iSize;
                    if (int.TryParse(sSize, out iSize))
                    {
                        if (bArg)
                        {
                            // Plain copies advance the address by offset times element size. For
                            // example, value 100 with size 2 at offset 3 gives "106 [2]". Without
                            // a size, the value just advances by the offset.
                            iValue += (p_iOffset * iSize);
                            newrow["Expression"] = string.Format("{0} [{1}]", iValue, iSize);
                        }
                        else
                        {
                            newrow["Expression"] = string.Format("[{0}]", iSize);
                        }
                    }
                    else if (bArg)
                    {
                        iValue += p_iOffset;
                        newrow["Expression"] = string.Format("{0}", iValue.ToString());
                    }
                }
                // A memory qualifier from the parsed expression is appended after the rebuilt
                // address, and the result is trimmed.
                if (sMemory.Length > 0)
                {
                    newrow["Expression"] = string.Format("{0} {1}", newrow["Expression"], sMemory).Trim();
                }
            }
            else
            {
                if (p_bReference)
                {
                    if (!string.IsNullOrEmpty(p_dr["FullName"].ToString()))
                        newrow["Expression"] = string.Format("{0}+{1}", p_dr["FullName"], p_iOffset);
                    else if (!string.IsNullOrEmpty(p_dr["Name"].ToString()))
                        newrow["Expression"] = string.Format("{0}+{1}", p_dr["Name"], p_iOffset);
                }
            }

            // The copy sorts p_index places after the template, and SortID follows SortIndex.
            newrow["SortIndex"] = (int)p_dr["SortIndex"] + p_index;
            newrow["SortID"] = newrow["SortIndex"];

            if (bAddressMapped)
            {
                m_DB.SendErrorMessage(6038, (string)newrow["Name"], 0);
            }
            else
            {
                m_Symbols.SymbolTable.Rows.Add(newrow);
            }
            // The new row's ID is returned even when the row was rejected and never added.
            return (int)newrow["ID"];
        }

        //
        // <Summary>
        //  Process update
        // </Summary>
        //
        private bool UpdateSymbolFromTable(DataRow p_dr, DataRow p_tr, bool bAdd)
        {
            // Writes edited grid row p_dr into database row p_tr. bAdd means p_tr is a new row
            // that gets appended to the symbol table after any generated elements. The tree update
            // is suspended for the whole run and resumed in finally, also on early return.
            bool bRet = true;

            string sType = "";
            string sExpression = "";
            string sComment = "";
            string sContent = "";
            string sGroup = "";
            string sShortName = "";
            int iScope = 3; // dynamic
            int iNum = 0;
            int iDigit = 1;
            bool bExt = false;
            string s;

            try
            {
                #region setting

                sShortName = p_dr["Name"].ToString();

                if (gdbSyms.m_bListView)
                    sShortName = p_dr["FullName"].ToString();

                List<int> ilOffset = new List<int>();

                SetUpdateTree(false);

                #region testing

                // Verify Name contents
                if (p_tr["Name"].ToString() != p_dr["Name"].ToString())
                {
                    // Only extract extension in name field if the cell content has changed
                    s = p_dr["Name"].ToString();
                    if (s.Length > 0)
                    {
                        // The name cell is parsed only when it differs from the database name.
                        // When neither type nor expression was parsed, the grid's own type and
                        // expression cells are used.
                        bExt = SplitName(s, out sGroup, out sShortName, out sType, out sExpression, out sComment, out iNum, out iScope, out iDigit);

                        if (string.IsNullOrEmpty(sType) && string.IsNullOrEmpty(sExpression))
                        {
                            sType = p_dr["Type"].ToString();
                            sExpression = p_dr["Expression"].ToString();
                        }
                    }
                }

                int i = (int)p_dr["GroupID"];

                // In list view, the group comes from the full name through AddGroupI, or is the
                // root (-1) when the name has no group part.
                if (gdbSyms.m_bListView)
                {
                    i = -1;
                    if (sGroup.Length > 1)
                    {
                        i = m_Symbols.AddGroupI(sGroup, "", Filter.Block, false, false, false, true);
                    }
                    // Change Groups if Group has changed 
                    if ((int)p_tr["GroupID"] != i)
                    {
                        p_tr["GroupID"] = i;
                    }

                    if (p_tr["Name"].ToString() != sShortName)
                    {
                        // Changelocally
                        p_tr["Name"] = sShortName;
                    }
                }
                else
                {
                    if (sGroup.Length > 1)
                    {
                        // In tree view, the group part is created under the current group. Its
                        // ancestors are put in front of it in m_iOpenGroup, so the list runs from
                        // the top-level group down.
                        DataRow dr = CreateGroup(i, sGroup);
                        i = (int)dr["ID"];
                        m_iOpenGroup.Add(i);

                        // Opening group is not part of this grid
                        while (dr != null && (int)dr["GroupID"] != -1)
                        {
                            m_iOpenGroup.Insert(0, (int)dr["GroupID"]);
                            dr = m_Symbols.GroupTable.FindByID((int)dr["GroupID"]);
                        }

                        // A name that is only a group path ends here with false. After the climb,
                        // dr is the topmost ancestor, and its FullName becomes the selection.
                        if (sShortName.Length == 0)
                        {
                            m_sSelectedSymbol = (string)dr["FullName"];
                            return false;
                        }
                    }

                    if ((int)p_tr["GroupID"] != i)
                    {
                        p_tr["GroupID"] = i;
                    }

                    int p1 = sShortName.IndexOf('[');
                    // Array notation "Name[...]" is recognised only when '[' is at index 3 or
                    // later. A missing or misplaced ']' reports message 6042, and the bracket part
                    // is cut from the name either way.
                    if (p1 > 2)
                    {
                        string sItems1 = string.Empty;
                        int p2 = sShortName.IndexOf(']');
                        if (p2 > p1 && p1 > 2)
                        {
                            sItems1 = sShortName.Substring(p1 + 1, p2 - p1 - 1);
                        }
                        else
                        {
                            // Invalid array definition
                            m_DB.SendErrorMessage(6042, sShortName, (int)p_tr["ID"]);
                        }

                        sShortName = sShortName.Remove(p1);

                        string sSize;
                        s = GetSizeDef(sExpression, out sSize);
                        // The element count comes from the size in the expression. With "Val[]"
                        // and size 4, offsets 1,2,3 are created. With "Val[1,3]", only 1 and 3 are
                        // created, duplicates are skipped, and a non-number clears the list with
                        // message 6042.
                        if (int.TryParse(s, out p1))
                        {
                            if (sItems1.Length == 0)
                            {
                                p2 = 1;
                                for (; p2 < p1; p2++)
                                {
                                    ilOffset.Add(p2);
                                }
                            }
                            else
                            {
                                foreach (string sem in sItems1.Split(','))
                                {
                                    if (int.TryParse(sem, out p2))
                                    {
                                        if (!ilOffset.Contains(p2))
                                            ilOffset.Add(p2);
                                    }
                                    else
                                    {
                                        // Invalid array definition
                                        m_DB.SendErrorMessage(6042, sShortName, (int)p_tr["ID"]);
                                        ilOffset.Clear();
                                        break;
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Size must be known
                            m_DB.SendErrorMessage(6043, string.Format("{0} : {1}", sShortName, sExpression), (int)p_tr["ID"]);
                        }
                    }

                    if (p_tr["Name"].ToString() != sShortName)
                    {
                        // Changelocally
                        p_tr["Name"] = sShortName;
                    }
                }

                /// Fully qualified name of the symbol
                string fqn = sShortName;
                if (i != -1)
                {
                    DataRow dr = m_Symbols.GroupTable.FindByID(i);
                    if (dr != null)
                    {
                        fqn = string.Format("{0}.{1}", dr["FullName"], sShortName);
                    }
                }
                m_sSelectedSymbol = fqn;

                // A scope in the grid row wins. Otherwise the default depends on Filter.Block: -1
                // gives GLOBAL or LOCAL according to AddToGlobal, 0 gives GLOBAL, and any other
                // block gives PUBLIC.
                if (p_dr["ScopeID"] != DBNull.Value && p_dr["ScopeID"].ToString().Length > 0)
                {
                    if ((int)p_tr["ScopeID"] != (int)p_dr["ScopeID"])
                        p_tr["ScopeID"] = p_dr["ScopeID"];
                }
                else if (Filter.Block == -1)
                {
                    if (m_DB.AddToGlobal)
                    {
                        p_tr["ScopeID"] = (int)SymbolDB.Scopes.GLOBAL;
                    }
                    else
                    {
                        p_tr["ScopeID"] = (int)SymbolDB.Scopes.LOCAL;
                    }
                }
                else if (Filter.Block == 0)
                {
                    p_tr["ScopeID"] = (int)SymbolDB.Scopes.GLOBAL;
                }
                else
                {
                    p_tr["ScopeID"] = (int)SymbolDB.Scopes.PUBLIC;
                }

                if (bExt)
                {
                    int i1 = (int)p_tr["ID"];
                    // New rows are checked for read-only fields with ID 0 instead of their own ID.
                    if ((int)p_dr["New"] == 1)
                        i1 = 0;

                    if (!SymbolIsReadOnly(i1, p_tr["Type"].ToString(), "Type") && p_tr["Type"].ToString() != sType)
                        p_tr["Type"] = sType;

                    if (!SymbolIsReadOnly(i1, p_tr["Type"].ToString(), "Expression") && p_tr["Expression"].ToString() != sExpression)
                    {
                        string sOut;
                        // A formatted address may carry initial content for types that have
                        // content. That part is split off into sContent and handled after the
                        // field updates.
                        if (Build.Utils.FormatAddressValue(sExpression, out sOut))
                        {
                            if (TypeHasContent(sType))
                                sContent = GetContentDef(ref sOut);

                            p_tr["Expression"] = sOut;
                        }
                        else
                            p_tr["Expression"] = sExpression;
                    }

                    if (!SymbolIsReadOnly(i1, p_tr["Type"].ToString(), "Comment") && p_tr["Comment"].ToString() != sComment)
                    {
                        // An empty parsed comment never clears the existing one, and a parsed
                        // scope is applied only when one was found (not -1).
                        if (sComment.Length > 0)
                            p_tr["Comment"] = sComment;
                    }
                    if (!SymbolIsReadOnly(i1, p_tr["Type"].ToString(), "ScopeID") && iScope != -1 && (int)p_tr["ScopeID"] != iScope)
                    {
                        p_tr["ScopeID"] = iScope;
                    }
                }
                else
                {
                    // Without parsed text, the grid's type is taken only when GetDataType
                    // recognises it.
                    if (p_tr["Type"].ToString() != p_dr["Type"].ToString() && (int)Symbols.GetDataType(p_dr["Type"].ToString()) != -1)
                        p_tr["Type"] = p_dr["Type"];

                    if (p_tr["Expression"].ToString() != p_dr["Expression"].ToString())
                    {
                        string sOut;
                        if (Build.Utils.FormatAddressValue(p_dr["Expression"].ToString(), out sOut))
                        {
                            p_tr["Expression"] = sOut;
                        }
                        else
                            p_tr["Expression"] = p_dr["Expression"].ToString();

                        // Reset last address if not an offset map
                        if (m_DB.AddressMode)
                        {
                            int iValue = 0;
                            string sSize = null, sDynamic = null;
                            if (Symbols.GetAddressSizeValue(p_dr["Expression"].ToString(), ref iValue, ref sSize, ref sDynamic, ref sContent))
                            {
                                p_tr["LastAddress"] = iValue;
                            }
                            else
                                p_tr["LastAddress"] = m_DB.GetDynamicRangeStart(p_dr["Type"].ToString());
                        }
                    }

                    if (p_tr["Comment"].ToString() != p_dr["Comment"].ToString())
                        p_tr["Comment"] = p_dr["Comment"];
                }

                if (p_tr["Tags"].ToString() != p_dr["Tags"].ToString().Trim())
                    p_tr["Tags"] = p_dr["Tags"].ToString().Trim();
                
                // Sort ID fixes are made with DisableUndo set. An ID of 0 is raised to 1.
                m_Symbols.DisableUndo = true;
                if ((int)p_tr["SortID"] != (int)p_dr["SortID"])
                    p_tr["SortID"] = (int)p_dr["SortID"];

                if ((int)p_tr["SortID"] == 0)
                    p_tr["SortID"] = 1;

                m_Symbols.DisableUndo = false;
                #endregion

                if (!string.IsNullOrEmpty(sContent) && TypeHasContent(sType))
                {
                    // Additional Array notation forinitialisation with []
                    AddTextDBInitValue(sType, sContent, p_tr);
                }

                // Update complete -- apply changes
                // Adding offset elements as new symbols
                if (ilOffset.Count > 0)
                {
                    //
                    // Move the sort order of the table
                    m_DB.IgnoreMessage = true;
                    // Opens a gap of count+1 sort positions in this group so the generated
                    // elements sort directly after this row. Messages are suppressed meanwhile.
                    m_Symbols.OffsetSortIndex((int)p_tr["SortIndex"], ilOffset.Count + 1, (int)p_tr["GroupID"]);
                    OffsetSortID((int)p_tr["SortID"], ilOffset.Count + 1, (int)p_tr["GroupID"]);
                    m_DB.IgnoreMessage = false;

                    // Add the extended names as new symbols
                    m_bDisableUpdate = true;
                    for (int x = 0; x < ilOffset.Count; x++)
                    {
                        // Array elements are reference copies at their listed offsets, and each
                        // one sorts x+1 places after the source. The next-line counter moves past
                        // all of them.
                        AddSymbolFrom(p_tr, x + 1, ilOffset[x], i, (int)p_dr["BlockID"], true, false, iDigit, true);
                    }
                    m_bDisableUpdate = false;
                    m_iGotoNextLine += ilOffset.Count;
                }

                // Commit change
                if (bRet)
                {
                    if (bAdd)
                    {
                        // The new database row is appended only after its array elements were
                        // generated from it.
                        m_Symbols.SymbolTable.Rows.Add(p_tr);

                    }
                }

                // Check for submitting a range

                if (bExt && iNum > 0)
                {
                    // Move the sort order of the table
                    m_DB.IgnoreMessage = true;
                    // Range example: Temp10..15 with iNum 5 adds Temp11 through Temp15 as plain
                    // copies at offsets 1 to 5, each advancing its address by its offset.
                    m_Symbols.OffsetSortIndex((int)p_tr["SortIndex"], iNum + 1, (int)p_tr["GroupID"]);
                    OffsetSortID((int)p_tr["SortID"], iNum + 1, (int)p_tr["GroupID"]);
                    m_DB.IgnoreMessage = false;

                    // Add the extended names as new symbols
                    m_bDisableUpdate = true;
                    for (int x = 0; x < iNum; x++)
                    {
                        AddSymbolFrom(p_tr, x + 1, x + 1, i, (int)p_dr["BlockID"], false, false, iDigit, true);
                    }
                    m_bDisableUpdate = false;
                    m_iGotoNextLine += iNum;
                }
                #endregion
            }
            catch
            {
                // Any exception inside the update only shows GRIDERROR in the status bar and makes
                // the method return false.
                m_DB.SendToStatusBar("GRIDERROR", true);
                bRet = false;
            }
            finally
            {
                SetUpdateTree(true);
            }

            return bRet;
        }

        private bool AddTextDBInitValue(string sType, string sDef, DataRow dr)
        {
            int i = -1;
            string sValue;

            // GetSizeDef splits the content text into a size rule and a value list. A non-numeric
            // rule must be a valid symbol name, or message 6014 is reported and false returned.
            string sRule = GetSizeDef(sDef, out sValue);

            if (!string.IsNullOrEmpty(sRule))
            {
                // Eval only numeric expressions
                if (!int.TryParse(sRule, out i))
                {
                    if (Sasm52.PcdIsSymbolValid(sRule, true) != 0)
                    {
                        m_DB.SendErrorMessage(6014, sDef, (int)dr["ID"]);
                        return false;
                    }
                }
            }

            if (sType == "DB" || sType == "DB RAM")
            {
                int rid = (int)dr["ID"];

                if (!string.IsNullOrEmpty(sRule))
                // Numeric values are absolute addesses, symbol may be used but not in Range!             
                {
                    // For DB types, a non-empty rule passes only when it parsed to an integer from
                    // 0 to 16383. Otherwise i is still -1 or out of range and message 6014 is
                    // reported.
                    if (i < 0 || i > 16383)
                    {
                        m_DB.SendErrorMessage(6014, sDef, (int)dr["ID"]);
                        return false;
                    }
                }

                // Comma-separated values are all checked with EvaluateDBItem before any element is
                // stored. A single bad item rejects the whole list with message 6041.
                if (sValue.Contains(","))
                {
                    string[] s = sValue.Split(',');

                    if (string.IsNullOrEmpty(sRule))
                        sRule = s.Length.ToString();

                    foreach (string ss in s)
                    {
                        // check if the string can be evaluated as
                        // a ASM expression
                        string n = ss.Trim();

                        if (!Symbols.EvaluateDBItem(n))
                        {
                            m_DB.SendErrorMessage(6041, sDef, (int)dr["ID"]);
                            return false;
                        }
                    }
                    // Elements are stored by position, and empty items become "0". For example,
                    // "1,2,,4" stores 1, 2, 0, 4 and, without a rule, sets the size to 4.
                    for (int x = 0; x < s.Length; x++)
                    {
                        string n = s[x].Trim();
                        m_DB.AddDBElement(rid, "", x, "", n.Length > 0 ? n : "0", "");
                    }
                }

                dr["Size"] = sRule;
            }
            else if (sType == "TEXT" || sType == "TEXT RAM")
            {
                // TEXT types keep the raw value text as InitValue, and the size falls back to "0"
                // when no rule is given. Other types change nothing and still return true.
                dr["Size"] = sRule.Length > 0 ? sRule : "0";
                dr["InitValue"] = sValue;
            }
            return true;
        }
        #endregion
    }
}
