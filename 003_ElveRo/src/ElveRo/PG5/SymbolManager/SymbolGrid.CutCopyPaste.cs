/*
 * Turns tab-separated clipboard lines back into symbol and group rows of m_Symbols, and implements
 * Copy, Cut and Paste for the symbol grid. SymbolFromClipboard handles each pasted symbol line in
 * one of two ways. In a same-database paste, a symbol that a previous Cut marked is moved.
 * Otherwise it builds a new row or overwrites a matching one, and GetNextSymbolName and
 * GetNextAddress are used to avoid name and address collisions. GroupFromClipboard adds groups
 * named by GetNextGroupName. Cut copies first and then runs MarkToDelete, so the marks it sets are
 * the shared state a later same-database paste reads back with IsMarked and clears with SetMarked.
 * SetLevelColumns and SetDefaultColumnSettings build and hide the grid's bound columns.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.IO;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using Syncfusion.Windows.Forms.Grid;
using ExcelLikeUI;

namespace ElveRo.PG5.SymbolManager
{

    /// <summary>
    /// GridControl containing symbols and groups.
    /// </summary>
    public partial class SymbolGrid
    {
        #region private Functions
        /// <summary>
        /// Converts one clipboard line into a symbol under group p_target, where -1 means the root,
        /// and returns the symbol ID. It returns 0 if the target group is missing or the line has
        /// the wrong field count. Field order used below: 0 ID, 1 name (may be dotted), 2 Type, 3
        /// Expression, 4 Comment, 5 ScopeID, 6 Tags, 7 InitValue, 8 Size, 9 TextFormat, 10 element
        /// list, 11 full name used when pasting from another database.
        /// </summary>
        private int SymbolFromClipboard(string p_sLine, int p_target, int p_SortIndex, int p_SortID, bool p_bSameDB, bool p_bOverWrite, bool p_bGroup, bool p_bLink, bool p_bAddWithSameName)
        {
            int Result = 0;
            DataRow group = m_Symbols.GroupTable.FindByID(p_target);
            // Any target other than -1 must exist in GroupTable, otherwise nothing is pasted and 0
            // is returned.
            if (group != null || (p_target == -1))
            {
                int parent = p_target;
                string line = p_sLine;
                string[] lineItems = line.Split('\t');
                int SymbolID;
                // Lines whose tab-split count differs from InternalFields are ignored silently, so
                // Result stays 0.
                if (lineItems.Length == InternalFields)
                {
                    // A same-database paste of a symbol that Cut marked for deletion moves the
                    // existing row instead of copying it. Clearing the mark afterwards keeps the
                    // row from being deleted.
                    if (p_bSameDB && (Int32.TryParse(lineItems[0], out SymbolID)) && m_Symbols.IsMarked(SymbolID))
                    {
                        //name sometimes includes the full name no 2 update symbols with the same name !!!
                        DataRow row = m_Symbols.SymbolTable.FindByID(SymbolID);
                        if (row != null)
                        {
                            int groupId = p_target;
                            //mod by 6182 child group can be a parent group to another child
                            int Ppos = lineItems[1].LastIndexOf('.');
                            string Name = lineItems[1];
                            if (Ppos > 0)
                            {
                                string ParentName = lineItems[1].Substring(0, Ppos);
                                groupId = m_Symbols.AddGroupTo(ParentName, p_target, true);
                                Name = lineItems[1].Substring(Ppos + 1);
                            }
                            //end mod
                            string sFilter = string.Format("Name LIKE '{0}' AND GroupID = {1}", Name, groupId);
                            DataRow[] rows = m_Symbols.SymbolTable.Select(sFilter);
                            // A hit on another row with the same name in the destination group
                            // means a collision, so the moved row gets a numbered name. If the hit
                            // is the moved row itself, its name is kept.
                            if (rows.Length > 0 && ((int)rows[0]["ID"]) != SymbolID)
                            {
                                row["Name"] = GetNextSymbolName(Name, groupId);
                            }
                            row["GroupID"] = groupId;
                            row["SortID"] = p_SortID;
                            row["SortIndex"] = p_SortIndex;
                            m_Symbols.SetMarked(SymbolID, false);
                            Result = (int)row["ID"];
                        }
                    }
                    else
                    {
                        // Not a marked move: the code either overwrites an existing symbol or
                        // creates a new one. sPath is the target group's FullName plus a dot, or
                        // empty at the root.
                        string sPath = "";
                        if (p_target != -1)
                        {
                            DataRow parentRow = m_Symbols.GroupTable.FindByID(p_target);
                            if (parentRow != null)
                            {
                                sPath = String.Format("{0}.", parentRow["FullName"]);
                            }
                        }
                        string sName = String.Format("{0}{1}", sPath, lineItems[1]);
                        // Text from another database carries its own full name in field 11, which
                        // replaces the composed path.
                        if (!p_bSameDB)
                        {
                            sName = lineItems[11];
                        }
                        DataRow copy = null;
                        DataRow existingCopy = null;
                        string filter = String.Format("FullName LIKE '{0}'", sName);
                        // A nameless symbol cannot be matched by name, so an existing row is
                        // looked up by Type and Expression instead.
                        if (lineItems[1].Length == 0)
                        {
                            filter = String.Format("Type LIKE '{0}' AND Expression LIKE '{1}'", lineItems[2], lineItems[3]);
                        }
                        DataRow[] rows = m_Symbols.SymbolTable.Select(filter);
                        if (rows.Length > 0)
                        {
                            existingCopy = rows[0];
                        }
                        // An existing match is only reused when overwriting. Otherwise copy stays
                        // null and a new row is created below.
                        if (p_bOverWrite)
                        {
                            copy = existingCopy;
                        }
                        //copy to symbol table
                        if (copy != null)
                        {
                            // Each field is written only when it differs ignoring case, so an
                            // incoming value that differs only in letter case leaves the stored
                            // text unchanged. InitValue and Size are always written.
                            if (String.Compare(copy["Type"].ToString(), lineItems[2], StringComparison.OrdinalIgnoreCase) != 0)
                            {
                                copy["Type"] = lineItems[2];
                            }
                            if (String.Compare(copy["Expression"].ToString(), lineItems[3], StringComparison.OrdinalIgnoreCase) != 0)
                            {
                                copy["Expression"] = lineItems[3];
                            }
                            if (String.Compare(copy["Comment"].ToString(), lineItems[4], StringComparison.OrdinalIgnoreCase) != 0)
                            {
                                copy["Comment"] = lineItems[4];
                            }
                            int iValue;
                            if (Int32.TryParse(lineItems[5], out iValue) && ((int)copy["ScopeID"]) != iValue)
                            {
                                copy["ScopeID"] = iValue;
                            }
                            if (String.Compare(copy["Tags"].ToString(), lineItems[6], StringComparison.OrdinalIgnoreCase) != 0)
                            {
                                copy["Tags"] = lineItems[6];
                            }
                            // Carriage returns in the init value are turned into line feeds before
                            // storing.
                            copy["InitValue"] = lineItems[7].Replace("\r", "\n");
                            copy["Size"] = lineItems[8];
                            if (Int32.TryParse(lineItems[9], out iValue))
                            {
                                copy["TextFormat"] = iValue;
                            }
                            // Overwriting a symbol flagged Deleted revives it and resets the
                            // deleted state of its group through ResetGroupDeleted.
                            if ((int)copy["Deleted"] == 1)
                            {
                                copy["Deleted"] = 0;
                                m_Symbols.ResetGroupDeleted((int)copy["GroupID"]);
                            }
                        }
                        else
                        {
                            copy = m_Symbols.SymbolTable.NewRow();
                            //auf 6116
                            int iBlock = Filter.Block != 0 ? Filter.Block : -1;
                            // In list mode sName holds the full dotted path. Everything before the
                            // last dot becomes a group created by AddGroupI in the filter's block,
                            // where a Filter.Block of 0 maps to -1. A name without a dot goes to
                            // the root.
                            if (ListMode)
                            {
                                int groupPos = sName.LastIndexOf('.');
                                if (groupPos > 0)
                                {
                                    string groupName = sName.Substring(0, groupPos);
                                    sName = sName.Substring(groupPos + 1);
                                    parent = m_Symbols.AddGroupI(groupName, "", iBlock, false, false, false, true);
                                }
                                else
                                {
                                    parent = -1;
                                }
                            }
                            else
                            {
                                // In tree mode the name is taken again from the clipboard field,
                                // not from sPath. Any dotted prefix becomes a group path below
                                // p_target through AddGroupTo, which receives p_bGroup.
                                sName = p_bSameDB ? lineItems[1] : lineItems[11];
                                int groupPos = sName.LastIndexOf('.');
                                if (groupPos > 0)
                                {
                                    string groupName = sName.Substring(0, groupPos);
                                    sName = sName.Substring(groupPos + 1);
                                    parent = m_Symbols.AddGroupTo(groupName, p_target, p_bGroup);
                                }
                            }
                            // Naming rules: add-with-same-name and overwrite keep sName. A plain
                            // paste gets a free name from GetNextSymbolName in the resolved parent
                            // group.
                            if (p_bAddWithSameName)
                            {
                                copy["Name"] = sName;
                            }
                            else
                            {
                                if (!p_bOverWrite)
                                {
                                    copy["Name"] = GetNextSymbolName(sName, parent);
                                }
                                else
                                {
                                    copy["Name"] = sName;
                                }
                            }
                            copy["Type"] = lineItems[2];
                            // When not linking, a symbol that was renamed (and not overwritten)
                            // also gets the next free address of its type, so the copy does not
                            // share the original's address.
                            if (!p_bLink)
                            {
                                if (String.Compare(copy["Name"].ToString(), sName, StringComparison.OrdinalIgnoreCase) != 0 && !p_bOverWrite)
                                {
                                    copy["Expression"] = GetNextAddress(lineItems[3], lineItems[2]);
                                }
                                else
                                {
                                    copy["Expression"] = lineItems[3];
                                }
                            }
                            copy["Comment"] = lineItems[4];
                            // An empty name places the symbol at the root regardless of the
                            // resolved parent.
                            if (sName.Length > 0)
                            {
                                copy["GroupID"] = parent;
                            }
                            else
                            {
                                copy["GroupID"] = -1;
                            }
                            copy["BlockID"] = iBlock;
                            int iValue;
                            if (Int32.TryParse(lineItems[5], out iValue))
                            {
                                copy["ScopeID"] = iValue;
                            }
                            // Linked symbols always get the IMPORTED scope, replacing any scope
                            // parsed from field 5. Tags, InitValue and Size are left unset for
                            // them.
                            if (p_bLink)
                            {
                                copy["ScopeID"] = ElveRo.PG5.SymbolDB.Symbols.Scopes.IMPORTED;
                            }
                            if (!p_bLink)
                            {
                                copy["Tags"] = lineItems[6];
                            }
                            if (!p_bLink)
                            {
                                copy["InitValue"] = lineItems[7].Replace("\r", "\n");
                            }
                            if (!p_bLink)
                            {
                                copy["Size"] = lineItems[8];
                            }
                            if (Int32.TryParse(lineItems[9], out iValue))
                            {
                                copy["TextFormat"] = iValue;
                            }
                            copy["SortID"] = p_SortID;
                            copy["SortIndex"] = p_SortIndex;
                            // The insertion flag is set on m_Symbols before the row is added to
                            // SymbolTable.
                            m_Symbols.SetIsInsertion(true);
                            m_Symbols.SymbolTable.Rows.Add(copy);
                            // The ID is read only after Rows.Add, so the value the table holds
                            // once the row is added is the one returned and used as SymbolID for
                            // the elements.
                            Result = (int)copy["ID"];
                            //get & create bit elements 8 bits of type element
                            if (lineItems[10].Length > 0 && !p_bLink)
                            {
                                // Field 10 lists elements separated by '÷', each made of four
                                // '~'-separated parts: name, index, comment and init value.
                                // Entries with another part count are skipped, and Index stays
                                // unset when it is not an integer. Linked symbols get no elements.
                                string[] elementLines = lineItems[10].Split('÷');
                                foreach (string st in elementLines)
                                {
                                    string[] element = st.Split('~');
                                    if (element.Length == 4)
                                    {
                                        DataRow elementCopy = m_Symbols.DBElementTable.NewRow();
                                        elementCopy["Name"] = element[0];
                                        if (Int32.TryParse(element[1], out iValue))
                                        {
                                            elementCopy["Index"] = iValue;
                                        }
                                        elementCopy["Comment"] = element[2];
                                        elementCopy["InitValue"] = element[3];
                                        elementCopy["SymbolID"] = Result;
                                        m_Symbols.DBElementTable.Rows.Add(elementCopy);
                                    }
                                }
                            }
                            //end get & create elements
                        }
                    }
                }
            }
            return Result;
        }
        /// <summary>
        /// Adds a new group named p_sName under p_target (-1 = root), renaming it if the name is
        /// taken there, and returns its ID, or 0 if the target is missing. The new group takes
        /// BlockID from the filter and, when it has a parent, the parent's Source. It never merges
        /// into an existing group.
        /// </summary>
        private int GroupFromClipboard(string p_sName, int p_target)
        {
            int Result = 0;
            DataRow group = m_Symbols.GroupTable.FindByID(p_target);
            if (group != null || (p_target == -1))
            {
                //auf 6116
                int iBlockID = Filter.Block != 0 ? Filter.Block : -1;

                DataRow copy = m_Symbols.GroupTable.NewRow();
                copy["Name"] = GetNextGroupName(p_sName, p_target);
                copy["GroupID"] = p_target;
                copy["BlockID"] = iBlockID;
                if (group != null)
                {
                    copy["Source"] = group["Source"];
                }
                m_Symbols.GroupTable.Rows.Add(copy);
                Result = (int)copy["ID"]; ;
            }
            return Result;
        }

        /// <summary>
        /// Returns p_sName if no symbol with that full name exists in the group. Otherwise it
        /// strips the numeric part with GetNumeric and counts upward until a free full name is
        /// found, keeping the original digit width. The group prefix is the group's FullName plus a
        /// dot; a root or missing group has no prefix. An empty name yields "".
        /// </summary>
        private string GetNextSymbolName(string p_sName, int p_GroupID)
        {
            if (p_sName.Length > 0)
            {
                string newName = p_sName;
                DataRow[] rows = null;
                string groupName = string.Empty;

                //auf 6182 group name is needed !!!
                DataRow row;
                if (p_GroupID > -1)
                {
                    row = m_Symbols.GroupTable.FindByID(p_GroupID);
                    if (row != null)
                    {
                        groupName = String.Format("{0}.", row["FullName"].ToString()); // Full Format of groupname needed !
                    }
                }
                string filter = string.Format("FullName LIKE '{0}{1}'", groupName, newName);
                rows = m_Symbols.SymbolTable.Select(filter);
                if (rows.Length == 0)
                {
                    return p_sName;
                }

                int iNameLength = newName.Length;
                int iIndex = ExcelMarkerMouseController.GetNumeric(ref newName);
                // iFormat is how many characters GetNumeric removed and becomes the D format
                // width. For example, if it takes "09" off "Tank09" and returns 9, iFormat is 2
                // and the loop tries "Tank10", "Tank11", and so on, while "07" would be followed
                // by "08".
                int iFormat = iNameLength - newName.Length;
                int iNumber = iIndex;

                do
                {
                    iNumber++;
                    //auf 6182
                    filter = string.Format("FullName LIKE '{0}{1}{2}'", groupName, newName, iNumber.ToString(string.Format("D{0}", iFormat)));
                    rows = m_Symbols.SymbolTable.Select(filter);
                    //end auf 6182
                }
                while (rows.Length > 0);
                // Only the short name is returned; the group prefix was used just for the lookup.
                return string.Format("{0}{1}", newName, iNumber.ToString(string.Format("D{0}", iFormat)));
            }
            return "";
        }

        /// <summary>
        /// Returns the next free address of type p_sType after p_sAddress, or the address unchanged
        /// if it cannot be parsed or no symbol of that type uses it. Empty input yields "".
        /// </summary>
        private string GetNextAddress(string p_sAddress, string p_sType)
        {
            if (p_sAddress.Length > 0)
            {
                string newAddress = p_sAddress;
                int iVarno = 0;
                string sIOType = "";
                string sDisplay = "";
                string sDataType = "";
                // When GetAddressSizeValue parses the address, the prefix is dropped and iVarno
                // moves to the last address the symbol occupies. For example, varno 10 with size
                // "4" gives 13, so the search starts at 14.
                if (ElveRo.PG5.SymbolDB.Symbols.GetAddressSizeValue(newAddress, ref iVarno, ref sIOType, ref sDisplay, ref sDataType))
                {
                    newAddress = "";
                    int iSize = 0;
                    if (sIOType.Length > 0 && Int32.TryParse(sIOType, out iSize))
                    {
                        iVarno += iSize - 1;
                    }
                }
                else if (sDisplay.Length > 0 && sDataType.Length == 0 && sIOType.Length == 0)
                {
                    iVarno = ExcelMarkerMouseController.GetNumeric(ref newAddress);
                    sIOType = string.Empty;
                    sDisplay = string.Empty;
                    sDataType = string.Empty;
                }
                else
                {
                    iVarno = -1;
                }
                if (iVarno == -1)
                {
                    return p_sAddress;
                }
                DataRow[] rows = null;
                string filter = string.Format("Type LIKE '{0}' AND Expression LIKE '{1}'", p_sType, p_sAddress);
                rows = m_Symbols.SymbolTable.Select(filter);
                if (rows.Length == 0)
                {
                    return p_sAddress;
                }

                int iAddress = 0;
                int iNumber = iVarno;
                int iHigh = 0;
                // Each candidate number is tested against expressions equal to prefix plus number,
                // or followed by a space and more text. A matching symbol that starts exactly at
                // the candidate and has a size pushes the candidate past its range. For example,
                // candidate 14 hitting a size-2 symbol at 14 continues at 16. The loop ends at the
                // first candidate with no match.
                do
                {
                    iNumber++;
                    filter = string.Format("Type LIKE '{0}' AND (Expression LIKE '{1}{2}' OR Expression LIKE '{1}{2} *')", p_sType, newAddress, iNumber.ToString());
                    rows = m_Symbols.SymbolTable.Select(filter);
                    iHigh = iNumber;
                    foreach (DataRow row in rows)
                    {
                        string sExpression = row["Expression"].ToString();
                        string sIOTypeIn = "";
                        string sDispIn = "";
                        string sDataTypeIn = "";
                        if (ElveRo.PG5.SymbolDB.Symbols.GetAddressSizeValue(sExpression, ref iAddress, ref sIOTypeIn, ref sDispIn, ref sDataTypeIn))
                        {
                            if (iAddress == iNumber)
                            {
                                int iSize;
                                if (sIOTypeIn.Length > 0 && Int32.TryParse(sIOTypeIn, out iSize))
                                {
                                    iNumber += (iSize - 1);
                                    if (iNumber > iHigh) iHigh = iNumber;
                                }
                            }
                        }
                    }
                    iNumber = iHigh;
                }
                while (rows.Length > 0);

                // The result reuses the parts parsed from the original address: number, then "
                // [size]", data type and " (display)" when present. Trim removes blanks left when
                // the prefix is empty.
                System.Text.StringBuilder sb = new System.Text.StringBuilder();
                sb.AppendFormat("{0}{1}", newAddress, iNumber.ToString());
                if (sIOType.Length > 0)
                {
                    sb.AppendFormat(" [{0}]", sIOType);
                }
                if (sDataType.Length > 0)
                {
                    sb.AppendFormat(" {0}", sDataType);
                }
                if (sDisplay.Length > 0)
                {
                    sb.AppendFormat(" ({0})", sDisplay);
                }
                return sb.ToString().Trim();
            }
            return "";
        }

        /// <summary>
        /// Same numbering scheme as GetNextSymbolName, but it matches by Name within the parent
        /// group through GroupID and does not zero-pad. For example, if GetNumeric yields "Grp" and
        /// 9, the next name is "Grp10".
        /// </summary>
        private string GetNextGroupName(string p_sName, int p_GroupID)
        {
            string newName = p_sName;
            DataRow[] rows = null;
            string filter = string.Format("Name LIKE '{0}' AND GroupID = {1}", newName, p_GroupID.ToString());
            rows = m_Symbols.GroupTable.Select(filter);
            if (rows.Length == 0)
            {
                return p_sName;
            }

            int iIndex = ExcelMarkerMouseController.GetNumeric(ref newName);
            int iNumber = iIndex;

            do
            {
                iNumber++;
                filter = string.Format("Name LIKE '{0}{1}' AND GroupID = {2}", newName, iNumber.ToString(), p_GroupID.ToString());
                rows = m_Symbols.GroupTable.Select(filter);
            }
            while (rows.Length > 0);
            return string.Format("{0}{1}", newName, iNumber.ToString());

        }

        /// <summary>
        /// creates headers for list columns and translates defaultvalues to displayValues
        /// </summary>
        private void SetLevelColumns(GridHierarchyLevel level, int iLevel)
        {
            // Columns are rebuilt from the property descriptors of "Table{iLevel}" in the bound
            // DataSet, in this fixed order: Name, Type, Expression, Comment, Address, Source,
            // Tags, ScopeID, BlockID, Override. Any existing bound columns of the level are
            // cleared first.
            DataSet ds = (DataSet)gdbSyms.DataSource;
            string tableName = string.Format("Table{0}", iLevel);
            CurrencyManager cm = (CurrencyManager)BindingContext[ds, tableName];
            //create headers for list colums 
            PropertyDescriptorCollection pds = cm.GetItemProperties();
            level.GridBoundColumns.Clear();
            //name column 
            PropertyDescriptor prop = pds["Name"];
            // Need to access the ComboBox listbox for connection
            GridComboBoxCellRenderer cbr = gdbSyms.CellRenderers["ComboBox"] as GridComboBoxCellRenderer;
            // The drop-down size is set on the shared ComboBox renderer, so it applies to every
            // ComboBox cell in the grid, not just this level.
            GridComboBoxListBoxPart listbox = cbr.ListBoxPart as GridComboBoxListBoxPart;
            listbox.DropDownRows = 25;

            GridBoundColumn gbcname = new GridBoundColumn(prop);
            gbcname.HeaderText = "Symbol Name";
            gbcname.StyleInfo.Borders.Bottom = new GridBorder(GridBorderStyle.Solid);
            gbcname.StyleInfo.Trimming = StringTrimming.EllipsisCharacter;
            gbcname.StyleInfo.WrapText = false;
            level.GridBoundColumns.Add(gbcname);

            //type column
            prop = pds["Type"];
            GridBoundColumn gbctype = new GridBoundColumn(prop);
            gbctype.HeaderText = "Type";
            gbctype.StyleInfo.CellType = "ComboBox";
            gbctype.StyleInfo.DropDownStyle = GridDropDownStyle.Exclusive;
            gbctype.StyleInfo.ShowButtons = GridShowButtons.Hide;
            // The type choices depend on whether a block filter is active (Filter.Block > 0).
            gbctype.StyleInfo.DataSource = m_Symbols.GetTypeTable(Filter.Block > 0);
            gbctype.StyleInfo.DisplayMember = "Name";
            gbctype.StyleInfo.ValueMember = "Name";
            gbctype.StyleInfo.ExclusiveChoiceList = true;
            gbctype.StyleInfo.Trimming = StringTrimming.EllipsisCharacter;
            gbctype.StyleInfo.WrapText = false;
            level.GridBoundColumns.Add(gbctype);

            //expression column
            prop = pds["Expression"];
            GridBoundColumn gbcexpression = new GridBoundColumn(prop);
            gbcexpression.HeaderText = "Expression";
            gbcexpression.StyleInfo.CellType = "EllipsisText";
            gbcexpression.StyleInfo.Trimming = StringTrimming.EllipsisCharacter;
            gbcexpression.StyleInfo.WrapText = false;
            level.GridBoundColumns.Add(gbcexpression);

            //comment column
            prop = pds["Comment"];
            GridBoundColumn gbccomment = new GridBoundColumn(prop);
            gbccomment.HeaderText = "Comment";
            gbccomment.StyleInfo.TextColor = Color.Green;
            gbccomment.StyleInfo.Trimming = StringTrimming.EllipsisCharacter;
            gbccomment.StyleInfo.WrapText = false;
            level.GridBoundColumns.Add(gbccomment);

            //address column
            prop = pds["Address"];
            GridBoundColumn gbcaddress = new GridBoundColumn(prop);
            // The Address property is shown read-only and grey under the header "Actual Value".
            gbcaddress.HeaderText = "Actual Value";
            gbcaddress.StyleInfo.ReadOnly = true;
            gbcaddress.StyleInfo.BackColor = Color.LightGray;
            gbcaddress.StyleInfo.Trimming = StringTrimming.EllipsisCharacter;
            gbcaddress.StyleInfo.WrapText = false;
            level.GridBoundColumns.Add(gbcaddress);

            //source column
            prop = pds["Source"];
            GridBoundColumn gbcsource = new GridBoundColumn(prop);
            gbcsource.HeaderText = "File Name";
            gbcsource.StyleInfo.ReadOnly = true;
            gbcsource.StyleInfo.BackColor = Color.LightGray;
            gbcsource.StyleInfo.Trimming = StringTrimming.EllipsisCharacter;
            gbcsource.StyleInfo.WrapText = false;
            level.GridBoundColumns.Add(gbcsource);

            //tags column
            prop = pds["Tags"];
            GridBoundColumn gbctags = new GridBoundColumn(prop);
            gbctags.HeaderText = "Tags";
            gbctags.StyleInfo.CellType = "EllipsisText";
            gbctags.StyleInfo.Trimming = StringTrimming.EllipsisCharacter;
            gbctags.StyleInfo.WrapText = false;
            gbctags.StyleInfo.ShowButtons = GridShowButtons.Hide;
            level.GridBoundColumns.Add(gbctags);


            //scope column
            prop = pds["ScopeID"];
            GridBoundColumn gbcscope = new GridBoundColumn(prop);
            gbcscope.StyleInfo.CellType = "ComboBox";
            gbcscope.StyleInfo.DropDownStyle = GridDropDownStyle.Exclusive;
            gbcscope.StyleInfo.ShowButtons = GridShowButtons.Hide;
            // Scope choices come from GetScopeTable, which is told whether a block filter is
            // active or the filter is not editable.
            gbcscope.StyleInfo.DataSource = m_Symbols.GetScopeTable(Filter.Block > 0 || !Filter.Editable);
            gbcscope.StyleInfo.DisplayMember = "Scope";
            gbcscope.StyleInfo.ValueMember = "ScopeID";
            gbcscope.StyleInfo.ExclusiveChoiceList = true;
            gbcscope.HeaderText = "Scope";
            gbcscope.StyleInfo.Trimming = StringTrimming.EllipsisCharacter;
            gbcscope.StyleInfo.WrapText = false;
            level.GridBoundColumns.Add(gbcscope);

            //block column
            prop = pds["BlockID"];
            GridBoundColumn gbcblock = new GridBoundColumn(prop);
            gbcblock.StyleInfo.CellType = "ComboBox";
            gbcblock.StyleInfo.DropDownStyle = GridDropDownStyle.Exclusive;
            gbcblock.StyleInfo.ShowButtons = GridShowButtons.Show;
            // The Block column stores BlockID and displays the block's FullName from BlockTable.
            gbcblock.StyleInfo.DataSource = m_Symbols.BlockTable;
            gbcblock.StyleInfo.DisplayMember = "FullName";
            gbcblock.StyleInfo.ValueMember = "BlockID";
            gbcblock.HeaderText = "Block";
            gbcblock.StyleInfo.Trimming = StringTrimming.EllipsisCharacter;
            gbcblock.StyleInfo.WrapText = false;
            level.GridBoundColumns.Add(gbcblock);
            //always the last column

            //override column
            prop = pds["Override"];
            GridBoundColumn gbcolvveride = new GridBoundColumn(prop);
            gbcolvveride.HeaderText = "Override";
            gbcolvveride.StyleInfo.TextColor = Color.Blue;
            gbcolvveride.StyleInfo.Trimming = StringTrimming.EllipsisCharacter;
            gbcolvveride.StyleInfo.WrapText = false;
            level.GridBoundColumns.Add(gbcolvveride);

            // Sets the width of column 0 to 30.
            gdbSyms.Model.ColWidths[0] = 30;
        }

        /// <summary>
        /// display of information fields is set from sender
        /// </summary>
        private void SetDefaultColumnSettings()
        {
            // The Source column is hidden, except for a global data source, a global filter, or an
            // owner file with a .pcd or .pcx extension (compared ignoring case).
            if (Filter != null
                && Filter.DataSource != UsedDataSource.@global
                && !Filter.IsGlobalFilter()
                && String.Compare(Path.GetExtension(m_Symbols.FOwner), ".pcd", StringComparison.OrdinalIgnoreCase) != 0
                && String.Compare(Path.GetExtension(m_Symbols.FOwner), ".pcx", StringComparison.OrdinalIgnoreCase) != 0)
            {
                gdbSyms.Model.Cols.Hidden["Source"] = true;
            }
            gdbSyms.Model.ColWidths["Override"] = 0;
            gdbSyms.Model.ColWidths["SortID"] = 0;
            gdbSyms.Model.ColWidths["BlockID"] = 0;
            gdbSyms.Model.ColWidths["SortIndex"] = 0;

            gdbSyms.Model.Cols.Hidden["Override"] = true;
            // SortID, BlockID and SortIndex are hidden only when the model has a column of that
            // name; Override is hidden unconditionally.
            if (gdbSyms.Model.NameToColIndex("SortID") > -1)
            {
                gdbSyms.Model.Cols.Hidden["SortID"] = true;
            }

            if (gdbSyms.Model.NameToColIndex("BlockID") > -1)
            {
                gdbSyms.Model.Cols.Hidden["BlockID"] = true;
            }

            if (gdbSyms.Model.NameToColIndex("SortIndex") > -1)
            {
                gdbSyms.Model.Cols.Hidden["SortIndex"] = true;
            }

            // ColCount is the index of the last column, so the last column is collapsed to width
            // zero.
            gdbSyms.Model.ColWidths[gdbSyms.Model.ColCount] = 0;
        }
        #endregion

        #region public functions

        /// <summary>
        /// True only when a current cell exists and is in edit mode.
        /// </summary>
        public bool IsEditing()
        {
            return (gdbSyms.CurrentCell != null && gdbSyms.CurrentCell.IsEditing);
        }

        /// <summary>
        /// Copy all used symbols, groups to Clipboard as text
        /// </summary>
        public void Copy()
        {
            // Copy goes to the first matching target, in this order: the find box, the replace
            // form, a cell being edited, then the grid selection.
            if (tsFind.Focused)
            {
                //auf 6116
                Clipboard.SetText(tsFind.SelectedText);
                return;
            }
            if (m_ReplaceForm != null && m_ReplaceForm.IsFocused())
            {
                m_ReplaceForm.Copy();
                return;
            }
            // While a cell is being edited, only the text selected in its editor is copied, as
            // Unicode. An empty selection leaves the clipboard untouched, and clipboard errors are
            // shown in a message box instead of being thrown.
            if (gdbSyms.CurrentCell != null && gdbSyms.CurrentCell.Renderer != null && gdbSyms.CurrentCell.IsEditing)
            {
                string text;
                gdbSyms.CurrentCell.Renderer.GetSelectedText(out text);
                if (!string.IsNullOrEmpty(text))
                {
                    // Copy actual text
                    try
                    {
                        Clipboard.Clear();
                        Clipboard.SetText(text, TextDataFormat.UnicodeText);
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(ex.Message, "Symbol Editor");
                    }
                }
                NavigateToCurrentCell();
                return;
            }
            else
            {
                NavigateToCurrentCell();
                // Without an editing cell, the grid model's CutPaste copies the current selection.
                gdbSyms.Model.CutPaste.Copy();
            }
        }

        public void Paste()
        {
            // In the find box the clipboard replaces the box text, as plain text or
            // DataFormats.Text. If neither format is present, nothing happens.
            if (tsFind.Focused)
            {
                if (Clipboard.ContainsText())
                {
                    tsFind.Text = Clipboard.GetText();
                    return;
                }
                if (Clipboard.ContainsData(DataFormats.Text))
                {
                    tsFind.Text = Clipboard.GetData(DataFormats.Text).ToString();
                    return;
                }
            }
            else
            {
                if (m_ReplaceForm != null && m_ReplaceForm.IsFocused())
                {
                    m_ReplaceForm.Paste();
                    return;
                }
                // An editing cell receives the paste through its renderer, after the view is moved
                // to that cell.
                if (gdbSyms.CurrentCell != null && gdbSyms.CurrentCell.IsEditing)
                {
                    NavigateToCurrentCell();
                    gdbSyms.CurrentCell.Renderer.Paste();
                    return;
                }
                try
                {
                    // Exceptions from the grid paste are swallowed, so a failed paste leaves the
                    // grid as it was, with no message.
                    gdbSyms.Model.CutPaste.Paste();
                }
                catch
                {
                }
            }
        }
        public void Cut()
        {
            // Unlike Copy, cutting in the find box takes the whole text, not the selection, and
            // then empties the box.
            if (tsFind.Focused)
            {
                //auf 6116
                Clipboard.SetText(tsFind.Text);
                tsFind.Text = string.Empty;
                return;
            }
            if (m_ReplaceForm != null && m_ReplaceForm.IsFocused())
            {
                m_ReplaceForm.Copy();
                m_ReplaceForm.Delete();
                return;
            }
            // An editing cell cuts only inside its editor; no rows are marked.
            if (gdbSyms.CurrentCell != null && gdbSyms.CurrentCell.IsEditing)
            {
                //eu 6102
                NavigateToCurrentCell();
                //auf 6116
                gdbSyms.CurrentCell.Renderer.Cut();
                return;
            }
            else
            {
                // Copy must run before MarkToDelete so the clipboard captures the rows and cells
                // before marks and cell clears change them. Tree updates are suspended while
                // marking and resumed before the repaint.
                Copy();
                InitClipboardChecking();
                SetUpdateTree(false);
                MarkToDelete();
                SetUpdateTree(true);
                gdbSyms.Invalidate();
            }
        }

        /// <summary>
        /// Marks the selected rows for deletion instead of removing them, after recording a
        /// MARK_DELETED undo step. Plain cell ranges are cleared instead. With no selection range,
        /// only the current cell is cleared. Nothing happens when CanDelete is false.
        /// </summary>
        private void MarkToDelete()
        {
            if (CanDelete())
            {
                Cursor = Cursors.WaitCursor;
                //undo
                m_Symbols.SetUndoStep(UndoStep.MARK_DELETED);
                if (!gdbSyms.Selections.Ranges.ActiveRange.IsEmpty)
                {
                    //get old row position 
                    int iOldRowIndex = gdbSyms.CurrentCell.RowIndex;
                    ArrayList ar = new ArrayList();
                    ArrayList notDeleted = new ArrayList();
                    ArrayList clearRanges = new ArrayList();

                    //collect rows to delete
                    GridRangeInfoList selectedRows = gdbSyms.Selections.Ranges;
                    foreach (GridRangeInfo range in selectedRows)
                    {
                        // A whole-table selection collects every row whose New flag is 0, skipping
                        // duplicates. Row ranges collect each row whose New flag is not 1.
                        if (range.IsTable)
                        {
                            for (int i = 1; i <= gdbSyms.Model.RowCount; i++)
                            {
                                DataRow dr = gdbSyms.GetDataRow(i);
                                if (dr != null && ((int)dr["New"] == 0))
                                {
                                    if (!ar.Contains(dr))
                                    {
                                        ar.Add(dr);
                                    }
                                }
                            }
                        }
                        else if (range.IsRows)
                        {
                            for (int i = range.Top; i <= range.Bottom; i++)
                            {
                                DataRow dr = gdbSyms.GetDataRow(i);
                                if (dr != null && ((int)dr["New"] != 1))
                                {
                                    ar.Add(dr);
                                }
                            }
                        }
                        else
                        {
                            int iCol, iRow;
                            if (range.GetFirstCell(out iCol, out iRow))
                            {
                                // Cell ranges collect coordinates as (column, row) points, to be
                                // blanked after marking.
                                clearRanges.Add(new System.Drawing.Point(iCol, iRow));
                                while (range.GetNextCell(ref iCol, ref iRow))
                                {
                                    clearRanges.Add(new System.Drawing.Point(iCol, iRow));
                                }
                            }
                        }
                    }
                    gdbSyms.Model.Selections.Clear();
                    //mark to delete
                    m_Symbols.SyntaxCheck = true;
                    foreach (object o in ar)
                    {
                        DataRow dr = o as DataRow;
                        // Rows already detached or deleted are skipped. GROUP rows are marked
                        // through their GrID and MarkDeleteGroup; symbols through SetMarked.
                        // Failed marks are kept in notDeleted.
                        if (dr.RowState != DataRowState.Detached && dr.RowState != DataRowState.Deleted)
                        {
                            if (dr["Type"].ToString() == "GROUP")
                            {
                                m_Symbols.SetGroupMarked((int)dr["GrID"], true);
                                if (!MarkDeleteGroup(dr))
                                {
                                    notDeleted.Add(dr);
                                }
                            }
                            else if (((int)dr["New"]) == 0)
                            {
                                if (!m_Symbols.SetMarked((int)dr["ID"], true))
                                {
                                    notDeleted.Add(dr);
                                }
                            }
                        }
                    }
                    m_Symbols.SyntaxCheck = false;

                    foreach (object o in clearRanges)
                    {
                        Point p = (Point)o;
                        SetColumnValue(p.X, p.Y, string.Empty);
                    }

                    //after mark to delete navigate to current or other
                    if (ar.Count > 0)
                    {
                        // Rows that could not be marked are reselected, and the current cell moves
                        // to each in turn, ending on the last one, in column 2. Otherwise the
                        // cursor returns to the old row, or to RowCount - 1 if the old row is now
                        // past the end.
                        if (notDeleted.Count > 0)
                        {
                            foreach (object o in notDeleted)
                            {
                                DataRow dr = o as DataRow;
                                int index = -1;
                                if (dr["Type"].ToString() == "GROUP")
                                {
                                    index = gdbSyms.GetRowIndex(true, (int)dr["GrID"]);
                                }
                                else
                                {
                                    index = gdbSyms.GetRowIndex(false, (int)dr["ID"]);
                                }
                                if (index > -1)
                                {
                                    gdbSyms.Selections.Add(GridRangeInfo.Row(index));
                                    gdbSyms.CurrentCell.MoveTo(index, 2);
                                }
                            }
                        }
                        else if (iOldRowIndex < gdbSyms.Model.RowCount)
                        {
                            gdbSyms.CurrentCell.MoveTo(iOldRowIndex, 2);
                        }
                        else
                        {
                            gdbSyms.CurrentCell.MoveTo(gdbSyms.Model.RowCount - 1, 2);
                        }
                    }

                }
                else
                {
                    //delete current cell content
                    GridCurrentCell cell = gdbSyms.CurrentCell;
                    // The current cell's content is set to empty when there is no active range.
                    if (cell != null)
                    {
                        SetColumnValue(cell.RowIndex, cell.ColIndex, string.Empty);
                    }
                }
                // The wait cursor set at the start is reset here.
                Cursor = Cursors.Default;
            }
        }
        #endregion

    }
}
