/*
 * Builds and styles the hierarchical symbol view shown in the gdbSyms grid. CreateGroupTables and
 * CreateListTable rebuild a stack of level tables (m_Tables, one DataTable per tree depth) from
 * m_Symbols' symbol and group tables. GetNextLevel, AddGroupToTable and AddRelations link each
 * level to the next through GrID→GroupID relations and bind them to the grid. The grid then calls
 * ModelQueryCellInfo for each cell to work out its editability, colours, buttons, icons and error
 * tips from the row, the column and the symbol set's read-only and override state. EnableUpdate
 * keeps a nesting counter so that grid painting and change events are suspended once and resumed
 * only when the outermost caller re-enables them.
 */
namespace ElveRo.PG5.SymbolManager
{
    using System;
    using System.ComponentModel;
    using System.Data;
    using System.Drawing;
    using System.IO;
    using System.Windows.Forms;
    using ElveRo.PG5.LanguageManagement;
    using ElveRo.PG5.SymbolDB;
    using Syncfusion.Windows.Forms.Grid;
    using Syncfusion.Windows.Forms.Tools;

    public partial class SymbolGrid : UserControl
    {
        /// <summary>
        /// Recomputes a cell's style each time the grid asks for it. bForceDisable collects reasons
        /// to lock the cell, and the final block turns it into ReadOnly and a background colour.
        /// Several branches return early, so later rules such as error icons and the final
        /// colouring never apply to those cells.
        /// </summary>
        private void ModelQueryCellInfo(object sender, Syncfusion.Windows.Forms.Grid.GridQueryCellInfoEventArgs e)
        {
            try
            {
                // With no symbol set loaded, every cell is shown grey, locked and without buttons.
                if (this.m_Symbols == null)
                {
                    e.Style.ReadOnly = true;
                    e.Style.BackColor = Color.LightGray;
                    e.Style.ShowButtons = GridShowButtons.Hide;
                    return;
                }

                // r can be null for rows that have no bound data; every row-based rule below first
                // checks it.
                DataRow r = this.gdbSyms.GetDataRow(e.RowIndex);

                bool bForceDisable = false;
                bool bColorControl = true;
                bool bExternal = false;
                string sType = string.Empty;
                if (r != null)
                {
                    sType = r["Type"].ToString();
                }

                e.Style.Borders.All = new GridBorder(GridBorderStyle.Solid);

                // A read-only model or a non-editable filter locks every data cell. Row 1 only
                // gets bold black clickable text and returns before any other styling.
                if ((e.RowIndex == 1) || (this.gdbSyms.Model.ReadOnly) || (!this.Filter.Editable))
                {
                    bForceDisable = true;
                    if (e.RowIndex == 1)
                    {
                        e.Style.TextColor = Color.Black;
                        e.Style.Font.Bold = true;
                        e.Style.Clickable = true;
                        return;
                    }
                }

                // Without a binder, grid columns cannot be mapped to field names, so the cell
                // keeps only its border.
                if (this.gdbSyms.Binder == null)
                {
                    return;
                }

                // sColName stays empty when the field index is -1 or outside the bound columns, so
                // none of the column-name rules below match such a cell.
                int nIdx = this.gdbSyms.Binder.ColIndexToField(e.ColIndex);
                string sColName = "";
                if ((nIdx > -1) && (this.gdbSyms.GridBoundColumns.Count > nIdx))
                {
                    sColName = this.gdbSyms.GridBoundColumns[nIdx].MappingName;
                }

                // We should show the changes ?
                bool bChanged = false;
                // Change highlighting (bold text) is only computed for columns the user may edit.
                if (!this.IsReadOnlyColumn(sColName))
                {
                    bChanged = this.IsChanged(r, sColName);
                }

                if (bChanged)
                {
                    e.Style.Font.Bold = true;
                }

                if (this.IsReadOnlyColumn(sColName))
                {
                    e.Style.ReadOnly = true;
                    e.Style.BackColor = Color.LightGray;
                    bForceDisable = true;
                }

                // Address and Source are always locked and return here, so they never get tree
                // icons, error icons or the final colouring.
                if ((sColName == "Address") || (sColName == "Source"))
                {
                    e.Style.ReadOnly = true;
                    e.Style.BackColor = Color.LightGray;
                    e.Style.ShowButtons = GridShowButtons.Hide;
                    return;
                }

                e.Style.ShowButtons = GridShowButtons.Hide;
                if ((r != null) && (nIdx > -1) && (this.gdbSyms.GridBoundColumns.Count > nIdx))
                {
                    // Define the cell type for the tree nodes, include the imagelist
                    if ((e.RowIndex > this.gdbSyms.Model.Rows.HeaderCount) && (e.ColIndex == 2))
                    {
                        e.Style.CellType = GridCellType;
                        e.Style.Tag = iconList;

                        if (sType == "GROUP")
                        {
                            e.Style.ImageIndex = 0;
                        }
                        else
                        {
                            if ((int)r["New"] == 1)
                            {
                                e.Style.ImageIndex = -1;
                            }
                            else if (r["ScopeID"] != DBNull.Value)
                            {
                                e.Style.ImageIndex = this.GetImageIndex((int)r["ScopeID"], sType, r);
                            }
                        }
                    }

                    // Groups can only have their Name edited. Even that is locked when the set is
                    // read-only and the override does not allow EditName, or when the group itself
                    // is read-only. Because of the else-if chain, a marked group is greyed and
                    // italicised only when neither lock applies.
                    if (sType == "GROUP")
                    {
                        if ((sColName != "Name") || ((this.m_Symbols.ReadOnly) && ((!this.m_Symbols.m_bUseOverride) || (!this.m_Symbols.m_st.EditName))))
                        {
                            bForceDisable = true;
                        }
                        else if ((sColName == "Name") && (this.m_Symbols.GroupIsReadOnly((int)r["GrID"])))
                        {
                            bForceDisable = true;
                        }
                        else if (this.m_Symbols.IsGroupMarked((int)r["GrID"]))
                        {
                            e.Style.TextColor = Color.DarkGray;
                            e.Style.Font.Italic = true;
                        }

                        if (sColName == "Comment")
                        {
                            // The Comment cell of a group row shows GetGroupComment's text instead
                            // of the bound value.
                            e.Style.Text = this.m_Symbols.GetGroupComment((int)r["GrID"]);
                        }
                    }
                    else
                    {
                        // A symbol currently being edited is locked. A marked symbol, or one
                        // inside a marked group, is also locked but keeps a white background,
                        // because bColorControl=false stops the final block from painting it grey.
                        if (this.m_Symbols.IsEdited((int)r["ID"]))
                        {
                            bForceDisable = true;
                        }
                        else if ((this.m_Symbols.IsMarked((int)r["ID"])) || (this.m_Symbols.IsGroupMarked((int)r["GroupID"])))
                        {
                            bForceDisable = true;
                            bColorControl = false;

                            e.Style.BackColor = Color.White;
                            e.Style.TextColor = Color.DarkGray;
                            e.Style.Font.Italic = true;
                        }
                        else
                        {
                            // An existing symbol that is already disabled or read-only at any
                            // level stays locked unless Filter.EditOverrides is set and the
                            // per-column SymbolIsReadOnly check passes. In that case bForceDisable
                            // is cleared, even if an earlier step had set it. New rows are locked
                            // only when the whole symbol set is read-only.
                            if (((int)r["New"] == 0) && ((bForceDisable || (m_Symbols.ReadOnly || this.ReadOnly || m_Symbols.SymbolIsReadOnly((int)r["ID"], Filter.EditOverrides, false)))))
                            {
                                if (!(Filter.EditOverrides && !SymbolIsReadOnly((int)r["ID"], sType, sColName)))
                                {
                                    bForceDisable = true;
                                }
                                else
                                {
                                    bForceDisable = false;
                                }
                            }
                            else if (((int)r["New"] == 1) && (this.m_Symbols.ReadOnly))
                            {
                                bForceDisable = true;
                            }
                        }

                        // Existing symbols reported as not used get blue text.
                        if ((int)r["New"] == 0 && m_Symbols.IsNotUsed((int)r["ID"]))
                        {
                            e.Style.TextColor = Color.Blue;
                        }

                        // For external symbols only ScopeID stays editable, or Name, ScopeID and
                        // Type when the database options allow changing external names. bExternal
                        // later gives editable cells a light grey background instead of white.
                        if ((r["ScopeID"] != DBNull.Value) && ((int)r["ScopeID"] == (int)GlobalScope.scrExternal))
                        {
                            bExternal = true;
                            if (!this.m_DB.Options.EnableChangeExternalName)
                            {
                                if (sColName != "ScopeID")
                                {
                                    bForceDisable = true;
                                }
                            }
                            else
                            {
                                if ((sColName != "Name") && (sColName != "ScopeID") && (sColName != "Type"))
                                {
                                    bForceDisable = true;
                                }
                            }
                        }

                        // Tags, Type and ScopeID show their button only on the current cell and
                        // only when it is editable. Type and ScopeID use an exclusive drop-down on
                        // the current cell and a resizable one elsewhere.
                        if ((sColName == "Tags") || (sColName == "Type") || (sColName == "ScopeID"))//show buttons for this cell
                        {
                            if (!(bForceDisable))
                            {
                                if ((this.gdbSyms.CurrentCell.ColIndex == e.ColIndex) && (this.gdbSyms.CurrentCell.RowIndex == e.RowIndex))
                                {
                                    e.Style.ShowButtons = GridShowButtons.Show;
                                    if ((sColName == "Type") || (sColName == "ScopeID"))
                                    {
                                        e.Style.DropDownStyle = GridDropDownStyle.Exclusive;
                                    }
                                }
                                else
                                {
                                    e.Style.ShowButtons = GridShowButtons.Hide;
                                    if ((sColName == "Type") || (sColName == "ScopeID"))
                                    {
                                        e.Style.DropDownStyle = GridDropDownStyle.Resizable;
                                    }
                                }
                            }
                        }
                        else if (sColName == "Expression")
                        {
                            // The Expression button is offered only for DB, TEXT, DB RAM and TEXT
                            // RAM symbols whose scope is set and not external. While ImportDB is
                            // on, the button is hidden and the cell is not clickable.
                            if ((sType == "DB") || (sType == "TEXT") || (sType == "DB RAM") || (sType == "TEXT RAM"))
                            {
                                if ((r["ScopeID"] != DBNull.Value) && ((int)r["ScopeID"] != (int)GlobalScope.scrExternal))
                                {
                                    if (m_DB.ImportDB)
                                    {
                                        e.Style.ShowButtons = GridShowButtons.Hide;
                                        e.Style.Clickable = false;
                                    }
                                    else
                                    {
                                        e.Style.ShowButtons = GridShowButtons.Show;
                                        e.Style.Clickable = true;
                                    }
                                    // Tag becomes 1 when the symbol's Size is anything but "-1"
                                    // and stays 0 otherwise. For an owner file ending in .pcd or
                                    // .pcx, Size "-1" also hides the button. For example, a DB
                                    // with Size "-1" gets Tag 0 and no button in a .pcd owner, but
                                    // Tag 0 with the button still shown in any other owner.
                                    DataRow row = m_Symbols.SymbolTable.FindByID((int)r["ID"]);
                                    e.Style.Tag = 0;

                                    if (row != null)
                                    {
                                        if (string.Compare(Path.GetExtension(m_Symbols.FOwner), ".pcd", StringComparison.OrdinalIgnoreCase) == 0
                                            || string.Compare(Path.GetExtension(m_Symbols.FOwner), ".pcx", StringComparison.OrdinalIgnoreCase) == 0)
                                        {
                                            if (row["Size"].ToString() != "-1")
                                            {
                                                e.Style.Tag = 1;
                                            }
                                            else
                                            {
                                                e.Style.ShowButtons = GridShowButtons.Hide;
                                                e.Style.Clickable = false;
                                            }
                                        }
                                        else if (row["Size"].ToString() != "-1")
                                        {
                                            e.Style.Tag = 1;
                                        }
                                    }
                                }
                                else
                                {
                                    e.Style.ShowButtons = GridShowButtons.Hide;
                                    e.Style.Clickable = false;
                                }
                            }
                            else
                            {
                                e.Style.ShowButtons = GridShowButtons.Hide;
                            }
                        }

                        if (sColName == "Name")
                        {

                            // Names starting with ";!" are tested before ";", because ";!" also
                            // starts with ";". Both kinds get a light yellow background (red or
                            // green text), keep only the computed lock, and return before error
                            // icons and final colouring.
                            if (r["Name"].ToString().StartsWith(";!"))
                            {
                                e.Style.TextColor = Color.Red;
                                e.Style.BackColor = Color.LightYellow;
                                e.Style.ReadOnly = bForceDisable;
                                return;
                            }
                            else if (r["Name"].ToString().StartsWith(";"))
                            {
                                e.Style.TextColor = Color.Green;
                                e.Style.BackColor = Color.LightYellow;
                                e.Style.ReadOnly = bForceDisable;
                                return;
                            }
                        }
                    }

                    // Only existing rows are checked against the error table. Group rows are
                    // looked up as GROUP_OFFSET plus GrID, so group and symbol errors share one
                    // SymbolID key space.
                    if (((int)r["New"] == 0) && (m_Symbols.SymbolErrorTable.Rows.Count > 0))
                    {
                        string sQuery;
                        if (sType == "GROUP")
                        {
                            sQuery = string.Format("SymbolID = {0}", (Symbols.GROUP_OFFSET + (int)r["GrID"]).ToString());
                        }
                        else
                        {
                            sQuery = string.Format("SymbolID = {0}", r["ID"].ToString());
                        }
                        DataRow[] columnRows = this.m_Symbols.SymbolErrorTable.Select(sQuery);
                        // Each error row for this symbol and this exact column updates the style,
                        // so when several match, the last one decides the icon and tip.
                        foreach (DataRow row in columnRows)
                        {
                            if (sColName == row["ColName"].ToString())
                            {
                                if (sColName != "Name")
                                {
                                    // The icon list is attached only for columns other than Name.
                                    e.Style.ImageList = this.iconList;
                                }
                                // ErrorID values below 6045 get image 10 and red text; all others
                                // get image 11 and keep their text colour.
                                if ((int)row["ErrorID"] < 6045)
                                {
                                    e.Style.ImageIndex = 10;
                                    e.Style.TextColor = Color.Red;
                                }
                                else
                                {
                                    e.Style.ImageIndex = 11;
                                }

                                // The language manager comes from m_Symbols, or else from the
                                // dataset m_DB returns. With neither, no tip is set.
                                LanguageManager lm = m_Symbols.m_languageManager;
                                if (lm == null && m_DB.GetDataSet() != null)
                                {
                                    lm = ((Symbols)(object)m_DB.GetDataSet()).m_languageManager;
                                }
                                if (lm != null)
                                {
                                    // The message key is "@" plus the ErrorID. If the lookup
                                    // returns the bare ErrorID text, the template falls back to
                                    // "{0}", so the tip is just ErrorMessage. For example, if the
                                    // lookup for "@6001" returns "6001", the tip shows
                                    // ErrorMessage alone.
                                    string sComment = lm.GetMessage(string.Format("@{0}", row["ErrorID"].ToString()));
                                    if (string.Compare(sComment, row["ErrorID"].ToString(), StringComparison.OrdinalIgnoreCase) == 0)
                                    {
                                        sComment = "{0}";
                                    }
                                    e.Style.CellTipText = string.Format(sComment, row["ErrorMessage"].ToString());
                                }
                            }
                        }
                    }

                    // Locked cells become read-only and grey unless bColorControl was cleared.
                    // Editable cells become white, or RGB 235 grey for external symbols.
                    if (bForceDisable)
                    {
                        e.Style.ReadOnly = true;
                        if (bColorControl)
                        {
                            e.Style.BackColor = Color.LightGray;
                        }
                    }
                    else
                    {
                        e.Style.ReadOnly = false;
                        if (bColorControl)
                        {
                            e.Style.BackColor = Color.White;
                        }
                        if (bExternal)
                        {
                            e.Style.BackColor = Color.FromArgb(235, 235, 235);
                        }
                    }
                }
                else
                {
                    // A row with no data or an unmapped column is shown grey, locked and without
                    // buttons.
                    e.Style.ReadOnly = true;
                    e.Style.BackColor = Color.LightGray;
                    e.Style.ShowButtons = GridShowButtons.Hide;
                }
            }
            catch (Exception ex)
            {
                // A failure while styling shows the exception text, and the cell keeps whatever
                // style had been set before the failure.
                MessageBox.Show(ex.Message);
            }

        }

        /// <summary>
        /// Picks the tree icon index by adding a scope base and a data-type offset. The offset
        /// depends on whether the base equals InternalFields. For example, a global Bool gives
        /// 3+16=19, an external Float gives 4+25=29, and a local, not locally declared Block gives
        /// 2+13=15. Integer types and unknown types keep the bare base.
        /// </summary>
        private int GetImageIndex(int pScope, string sType, DataRow dr)
        {
            int n = 3;
            if (pScope == (int)GlobalScope.scrGlobal)
            {
                n = 3;
            }
            else if (pScope == (int)GlobalScope.scrLocal)
            {
                // Local symbols that IsLocalDeclared reports use InternalFields as their base, and
                // the offsets below then use the first value of each pair.
                if (IsLocalDeclared((int)dr["ID"]))
                {
                    n = InternalFields;
                }
                else
                {
                    n = 2;
                }
            }
            else if (pScope == (int)GlobalScope.scrExternal)
            {
                n = 4;
            }
            else
            {
                n = 3;
            }

            switch (GetDataType(sType))
            {
                case SDataType.Bool:
                    n = n + (n == InternalFields ? 19 : 16);
                    break;

                case SDataType.Const:
                    n = n + (n == InternalFields ? 20 : 19);
                    break;

                case SDataType.Data:
                    n = n + (n == InternalFields ? 21 : 22);
                    break;

                case SDataType.Block:
                    n = n + (n == InternalFields ? 18 : 13);
                    break;

                case SDataType.Float:
                    n = n + (n == InternalFields ? 22 : 25);
                    break;

                default: //integer
                    break;
            }
            return n;
        }

        /// <summary>
        /// Maps a symbol type text to its data-type group, matching case-insensitively through
        /// ToUpper, so "db ram" maps to Data. Null, empty and unknown types all map to Const.
        /// </summary>
        private SDataType GetDataType(string sType)
        {
            if (string.IsNullOrEmpty(sType))
            {
                return SDataType.Const;
            }
            switch (sType.ToUpper())
            {
                case "R":
                    return SDataType.Integer;

                case "R FLOAT":
                    return SDataType.Float;

                case "F":
                    return SDataType.Bool;

                case "F VOL":
                    return SDataType.Bool;

                case "I":
                    return SDataType.Bool;

                case "O":
                    return SDataType.Bool;

                case "":
                    return SDataType.Const;

                case "CONST":
                    return SDataType.Const;

                case "K":
                    return SDataType.Const;

                case "DB":
                    return SDataType.Data;

                case "DB RAM":
                    return SDataType.Data;

                case "TEXT":
                    return SDataType.Data;

                case "TEXT RAM":
                    return SDataType.Data;

                case "T":
                    return SDataType.Integer;

                case "C":
                    return SDataType.Integer;

                case "PB":
                    return SDataType.Block;

                case "FB":
                    return SDataType.Block;

                case "ST":
                    return SDataType.Block;

                case "TR":
                    return SDataType.Block;

                case "COB":
                    return SDataType.Block;

                case "XOB":
                    return SDataType.Block;

                case "SB":
                    return SDataType.Block;

                default:
                    return SDataType.Const;
            }
        }

        /// <summary>
        /// Decides column-level read-only in a fixed order. Address and Source are always locked.
        /// No symbol set, or a read-only set without override, locks everything. A filtered column
        /// in a filtered view is locked. A read-only set with override unlocks only the columns its
        /// override flags allow. Any other case, including override columns not listed in the
        /// switch, returns false.
        /// </summary>
        private bool IsReadOnlyColumn(string sColumnName)
        {
            if ((sColumnName == "Address") || (sColumnName == "Source"))
            {
                return true;
            }

            if (m_Symbols == null)
            {
                return true;
            }
            if (m_Symbols.ReadOnly && !m_Symbols.m_bUseOverride)
            {
                return true;
            }

            if ((m_bFilteredView) && (IsColFiltered(sColumnName)))
            {
                return true;
            }

            if (m_Symbols.ReadOnly && m_Symbols.m_bUseOverride)
            {
                switch (sColumnName)
                {
                    case "Name":
                        return !m_Symbols.m_st.EditName;

                    case "Type":
                        return !m_Symbols.m_st.EditType;

                    case "Tags":
                        return !m_Symbols.m_st.EditTags;

                    case "ScopeID":
                        return !m_Symbols.m_st.EditScope;

                    case "Comment":
                        return !m_Symbols.m_st.EditComment;

                    case "Expression":
                        return !m_Symbols.m_st.EditAddress;
                }
            }
            return false;
        }

        /// <summary>
        /// Asks the symbol set whether this cell's value differs. Group rows are keyed by GrID and
        /// symbols by ID, and both pass the ImportDB flag. With no row or no symbol set, nothing
        /// counts as changed.
        /// </summary>
        private bool IsChanged(DataRow dr, string sColumnName)
        {
            if ((dr != null) && (m_Symbols != null))
            {
                if (dr["Type"].ToString() == "GROUP")
                {
                    return m_Symbols.IsGroupChanged((int)dr["GrID"], sColumnName, m_DB.ImportDB);
                }
                else
                {
                    return m_Symbols.IsSymbolChanged((int)dr["ID"], sColumnName, m_DB.ImportDB);
                }
            }
            return false;
        }

        /// <summary>
        /// Rows whose column-2 text starts with ";" are merged into one covered cell from column 2
        /// to the last column. This matches the comment-style colouring that ModelQueryCellInfo
        /// gives names starting with ";".
        /// </summary>
        private void ModelQueryCoveredRange(object sender, Syncfusion.Windows.Forms.Grid.GridQueryCoveredRangeEventArgs e)
        {
            if ((e.RowIndex > this.gdbSyms.Model.Rows.HeaderCount) && (this.gdbSyms.Model[e.RowIndex, 2].Text.StartsWith(";")))
            {
                e.Range = GridRangeInfo.Cells(e.RowIndex, 2, e.RowIndex, this.gdbSyms.Model.ColCount);
                e.Handled = true;
            }
        }

        /// <summary>
        /// Per-symbol, per-column lock check used by the override logic in ModelQueryCellInfo. ID 0
        /// and IDs missing from the symbol table are editable. Any read-only source (set, control,
        /// row flag or group) locks the cell unless EditOverrides is on and the symbol has an
        /// override entry whose flag allows this column. Columns without an override flag stay
        /// locked.
        /// </summary>
        private bool SymbolIsReadOnly(int p_ID, string p_sTp, string p_sColumn)
        {
            if (m_Symbols == null)
            {
                return true;
            }
            if (m_ReadOnly && (!Filter.EditOverrides))
            {
                return true;
            }
            if (p_ID == 0)
            {
                return false;
            }
            DataRow dr = m_Symbols.SymbolTable.FindByID(p_ID);
            if (dr == null)
            {
                return false;
            }

            // Reached for any read-only source. Without a matching override entry, or for a column
            // the override flags do not cover, this block ends with return true.
            if (m_Symbols.ReadOnly || m_ReadOnly || (int)dr["ReadOnly"] == 1 || m_Symbols.GroupIsReadOnly((int)dr["GroupID"]))
            {
                if (Filter.EditOverrides && m_Symbols.FOverride.ContainsKey(p_ID))
                {
                    if (dr != null)
                    {
                        object o = m_Symbols.GetOverrideInfo(p_ID);
                        if (o != null)
                        {
                            stOverride st = (stOverride)o;
                            if (p_sColumn == "Expression")
                            {
                                return !st.EditAddress;
                            }
                            if (p_sColumn == "Name")
                            {
                                return !st.EditName;
                            }
                            if (p_sColumn == "Comment")
                            {
                                return !st.EditComment;
                            }
                            if (p_sColumn == "InitValue")
                            {
                                return !st.EditInit;
                            }
                            if (p_sColumn == "ScopeID")
                            {
                                return !st.EditScope;
                            }
                            if (p_sColumn == "Tags")
                            {
                                return !st.EditTags;
                            }
                        }
                    }
                }
                return true;
            }
            if (p_ID == 0)
            {
                return false;
            }
            if (dr != null)
            {
                // In a local symbol set, external symbols may edit only Name, ScopeID, Type and
                // Comment. Other symbols lock only Source and Address. A non-local set returns
                // true at the end of the method.
                if (m_Symbols.FLocal)
                {
                    if ((int)dr["ScopeID"] == (int)GlobalScope.scrExternal)
                    {
                        if (p_sColumn == "Name" || p_sColumn == "ScopeID" || p_sColumn == "Type" || p_sColumn == "Comment")
                        {
                            return false;
                        }
                        return true;
                    }
                    else if (p_sColumn == "Source" || p_sColumn == "Address")
                    {
                        return true;
                    }
                    return false;
                }
            }
            else
            {
                return true;
            }
            return true;
        }

        /// <summary>
        /// Builds the flat list view: a root row in level 0 and all matching symbols in level 1.
        /// When the set is editable, an empty new-symbol row is appended before the tables are
        /// bound through ConnectToGrid.
        /// </summary>
        private void CreateListTable()
        {
            ViewDataSet.LevelDataTableDataTable mtp = (ViewDataSet.LevelDataTableDataTable)AddRootItem();
            // p_bStart=true makes GetNextLevel create the level table without adding a grid
            // relation while the view is being built.
            ViewDataSet.LevelDataTableDataTable leveldatatabledatatable = (ViewDataSet.LevelDataTableDataTable)this.GetNextLevel(mtp, true);

            string sFilter = m_Filter != null ? m_Filter.GetFilterString("") : "" + "Hidden = 0 AND Deleted = 0";
            try
            {
                DataRow[] rows2 = this.m_Symbols.SymbolTable.Select(sFilter);
                foreach (DataRow dr in rows2)
                {
                    this.AddSymbol(leveldatatabledatatable, dr, true);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }

            if (!this.m_Symbols.ReadOnly)
            {
                this.AddNewSymbol(leveldatatabledatatable, -1);
            }
            this.ConnectToGrid();
        }

        /// <summary>
        /// Rebuilds the tree view from scratch with a wait cursor. m_bInitSection is true for the
        /// whole build, and m_Groups is cleared both before and after, so the group-to-table lookup
        /// only lives during this build.
        /// </summary>
        private void CreateGroupTables()
        {
            Cursor oldCursor = Cursor;
            Cursor = Cursors.WaitCursor;
            m_Tables.Clear();
            m_Groups.Clear();
            m_bInitSection = true;
            ViewDataSet.LevelDataTableDataTable dt = (ViewDataSet.LevelDataTableDataTable)AddRootItem();
            if (m_Symbols != null)
            {
                // A read-only set, block view or non-editable filter uses the flat per-symbol path
                // AddReadOnlySymbols. Otherwise groups are walked recursively from the top-level
                // group ID -1.
                if (m_Symbols.ReadOnly || Filter.BlockView == ViewType.block || !Filter.Editable)
                {
                    AddReadOnlySymbols();
                }
                else
                {
                    this.AddGroupElements(dt, -1);
                }
                // Sorting and binding happen only when a symbol set exists. Without one, the grid
                // keeps only the new root table.
                this.SortAllLevels(this.gdbSyms.SortColumnName, this.gdbSyms.SortAsc);
                this.ConnectToGrid();
            }
            m_bInitSection = false;
            m_Groups.Clear();

            Cursor = oldCursor;
        }

        /// <summary>
        /// Nestable suspend/resume for grid updates, driven by the GUIEnabled counter. Only the
        /// first disable (counter 0→1) saves layout and expanded state and suspends painting and
        /// events, and only the enable that returns the counter to 0 restores them. For example,
        /// disable→1 saves, disable→2 does nothing, enable→1 does nothing, and enable→0 restores
        /// and refreshes.
        /// </summary>
        private void EnableUpdate(bool p_bEnabled, bool p_bReset)
        {
            if (p_bEnabled)
            {
                GUIEnabled--;

                // An enable without a matching disable clamps the counter at 0 and returns without
                // resuming anything.
                if (GUIEnabled < 0)
                {
                    GUIEnabled = 0;
                    return;
                }
            }
            else
            {
                GUIEnabled++;
            }

            if (GUIEnabled == 0)
            {//suspend; resume Paint event
                this.gdbSyms.Model.ResumeChangeEvents();
                RestoreExpandedState(null);
                RestoreLayout(true);

                this.gdbSyms.FreezePaint = false;

                this.gdbSyms.EndUpdate();
                this.gdbSyms.Refresh();
                return;
            }

            if (!p_bEnabled && GUIEnabled == 1)
            {//pause; suspend Paint event
                this.GetGrid().FreezePaint = true;
                SaveLayout();
                SaveExpandedState(null);

                this.GetGrid().BeginUpdate();
                this.GetGrid().Model.SuspendChangeEvents();
                // p_bReset detaches the binder from its data source and drops its hierarchy
                // levels, so they can be rebuilt after the data set changes.
                if (p_bReset)
                {
                    this.GetGrid().Binder.DataSource = null;
                    this.GetGrid().Binder.ResetHierarchyLevels();
                }
            }
        }

        /// <summary>
        /// Adds the child level table to the grid's DataSet and links it to its parent by a
        /// relation named Relation&lt;level&gt;, from the parent's GrID to the child's GroupID. The
        /// binder is then rebound and every hierarchy level is rebuilt. The whole change is done
        /// inside an EnableUpdate pair, so layout and expanded state survive the rebind.
        /// </summary>
        private void AddRelations(System.Data.DataTable p_parent, System.Data.DataTable p_child, int p_level)
        {
            System.Data.DataSet ds = (DataSet)gdbSyms.DataSource;

            if (p_parent != null && p_child != null && ds != null)
            {
                // Disable the update to have better performance
                EnableUpdate(false, true);

                m_bNewLevel = true;

                ds.Tables.Add(p_child);
                string s = string.Format("Relation{0}", p_level.ToString());
                // The relation name depends only on the level, so a relation that already exists
                // for that level is not added a second time.
                if (!ds.Relations.Contains(s))
                {
                    ds.Relations.Add(new DataRelation(s, p_parent.Columns["GrID"], p_child.Columns["GroupID"]));
                }
                GetGrid().DataSource = ds;
                GetGrid().Binder.DataMember = ds.Tables[0].TableName;

                // m_Levels is rebuilt as the root level plus one level per relation, in relation
                // order, so the index passed to SetLevelColumns matches the tree depth. Nested
                // levels hide their headers.
                m_Levels.Clear();
                m_Levels.Add(GetGrid().Binder.RootHierarchyLevel);

                GridHierarchyLevel gridHierarchyLevel;
                foreach (DataRelation relation in ds.Relations)
                {
                    gridHierarchyLevel = this.GetGrid().Binder.AddRelation(relation.RelationName);
                    if (gridHierarchyLevel != null)
                    {
                        gridHierarchyLevel.ShowHeaders = false;
                        this.m_Levels.Add(gridHierarchyLevel);
                    }
                }

                GridHierarchyLevel k;
                {
                    int i = 0;
                    foreach (object o in m_Levels)
                    {
                        k = (GridHierarchyLevel)o;
                        SetLevelColumns(k, i);
                        i++;
                    }

                    // Enable update again
                    EnableUpdate(true, true);
                }
            }
        }

        /// <summary>
        /// Clears m_Tables so that GetNextLevel creates a fresh Table0, then adds the single ROOT
        /// row. Its GrID of -1 is what top-level symbols and groups, with GroupID -1, are related
        /// to. Its Name is the filter name only when a filter exists and m_DB returns a symbol
        /// dataset.
        /// </summary>
        private DataTable AddRootItem()
        {
            m_Tables.Clear();

            ViewDataSet.LevelDataTableDataTable leveldatatabledatatable = (ViewDataSet.LevelDataTableDataTable)this.GetNextLevel(null, true);

            DataRow row = leveldatatabledatatable.NewRow();
            row["Name"] = "";
            if (m_DB != null)
            {
                Symbols symbols = (Symbols)(object)this.m_DB.GetDataSet();
                if (symbols != null)
                {
                    row["Name"] = (Filter != null) ? Filter.Name : "";
                }
            }
            row["Type"] = "ROOT";
            row["Expression"] = "";
            row["Comment"] = "";
            row["GroupID"] = 0;
            row["GrID"] = -1;
            row["Group"] = 1;
            //added comparision, sometimes Filter becomes null after call of this event function (pressing enter although no editiing is done)
            row["BlockID"] = (Filter != null) ? Filter.Block : -1;
            row["New"] = 0;
            leveldatatabledatatable.Rows.Add(row);
            return leveldatatabledatatable;
        }

        /// <summary>
        /// Fills the tree one symbol at a time in SortIndex order. Each symbol goes one level below
        /// its group's row, so that group's ancestor chain is created on demand by AddGroupToTable.
        /// When nothing matches, a blank placeholder row is added under the root and the control
        /// becomes read-only.
        /// </summary>
        private void AddReadOnlySymbols()
        {
            m_Groups.Clear();

            DataRow[] rows2 = null;
            try
            {
                string sFilter = m_Filter != null ? m_Filter.GetFilterString("") : "" + "Hidden = 0 AND Deleted = 0";
                try
                {
                    rows2 = this.m_Symbols.SymbolTable.Select(sFilter, "SortIndex ASC");
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                    sFilter = "Hidden = 0 AND Deleted = 0";
                    rows2 = this.m_Symbols.SymbolTable.Select(sFilter);
                }
                foreach (DataRow row in rows2)
                {
                    DataTable tb = AddGroupToTable((int)row["GroupID"], true);
                    tb = GetNextLevel(tb, true);
                    AddSymbol(tb, row, this.ListMode);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }

            if (rows2 != null && rows2.Length == 0)
            {
                DataTable tb = AddGroupToTable(-1, true);
                tb = GetNextLevel(tb, true);
                DataRow row = tb.NewRow();
                row["Name"] = "";
                row["Type"] = "";
                row["Expression"] = "";
                row["Comment"] = "";
                row["GroupID"] = -1;
                row["Group"] = 0;
                tb.Rows.Add(row);
                ReadOnly = true;
            }
        }
        /// <summary>
        /// Returns the table that holds a group's row, creating the rows of its ancestors first. ID
        /// -1, and every ID in list view, maps to root table 0. An ID already present in m_Groups
        /// returns its stored table. An ID missing from the group table returns null.
        /// </summary>
        private DataTable AddGroupToTable(int p_groupID, bool p_bStart)
        {
            if (gdbSyms.m_bListView)
            {
                p_groupID = -1;
            }

            if (p_groupID == -1)
            {
                return (DataTable)m_Tables[0];
            }
            else if (m_Groups.Contains(p_groupID))
            {
                return (DataTable)m_Groups[p_groupID];
            }
            else
            {
                DataTable dtsub = this.GetGroupTable(p_groupID);
                if (dtsub != null)
                {
                    return dtsub;
                }
                else
                {
                    // Recurses on the parent GroupID before placing this group one level deeper.
                    // For example, for group 7 inside group 3 inside the top group (-1): group 3
                    // is added to table 1, group 7 to table 2, and 7's symbols go to table 3. The
                    // first group placed this way is recorded as m_RootID.
                    DataRow row = this.m_Symbols.GroupTable.FindByID(p_groupID);
                    if (row != null)
                    {
                        DataTable dt = AddGroupToTable((int)row["GroupID"], p_bStart);

                        dt = GetNextLevel(dt, p_bStart);
                        if (dt != null)
                        {
                            if (m_RootID == -1)
                            {
                                m_RootID = p_groupID;
                            }
                            AddGroup(dt, row, false);
                            return dt;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Creates a level table named Table&lt;index&gt; and appends it to m_Tables. Callers pass
        /// the current count, so the name matches the table's position in the list. Expression and
        /// ScopeID accept nulls, and ScopeID edits go through dta_ColumnChanging.
        /// </summary>
        private ViewDataSet.LevelDataTableDataTable CreateNewTable(int p_index)
        {
            ViewDataSet.LevelDataTableDataTable tableleveldatatable = new ViewDataSet.LevelDataTableDataTable();
            tableleveldatatable.TableName = string.Format("Table{0}", p_index.ToString());
            tableleveldatatable.Columns["Expression"].AllowDBNull = true;
            tableleveldatatable.Columns["ScopeID"].AllowDBNull = true;

            tableleveldatatable.ColumnChanging += new DataColumnChangeEventHandler(this.dta_ColumnChanging);

            m_Tables.Add(tableleveldatatable);

            return tableleveldatatable;
        }

        /// <summary>
        /// A null or blank proposed ScopeID is replaced by the row's current value, so clearing the
        /// scope keeps the old one. DBNull also counts as blank, because its text is empty.
        /// </summary>
        private void dta_ColumnChanging(object sender, DataColumnChangeEventArgs e)
        {
            if (e.Column != null && e.Column.ToString() == "ScopeID")
            {
                if (e.ProposedValue == null || e.ProposedValue.ToString() == "")
                {
                    e.ProposedValue = e.Row[e.Column];
                }
            }
        }

        /// <summary>
        /// Returns the level table one step deeper than p_dt, or level 0 when p_dt is null,
        /// creating it when p_dt is the deepest level. A newly created level gets a grid relation
        /// only when p_bStart is false. During an initial build, the relations are left to the
        /// later binding.
        /// </summary>
        private DataTable GetNextLevel(DataTable p_dt, bool p_bStart)
        {
            ViewDataSet.LevelDataTableDataTable tableleveldatatable = null;

            if (p_dt == null)
            {
                if (m_Tables.Count == 0)
                {
                    tableleveldatatable = this.CreateNewTable(0);
                }
                else
                {
                    tableleveldatatable = (ViewDataSet.LevelDataTableDataTable)m_Tables[0];
                }
            }
            else
            {
                int index;
                index = m_Tables.IndexOf(p_dt);
                if (index < m_Tables.Count - 1)
                {
                    tableleveldatatable = (ViewDataSet.LevelDataTableDataTable)m_Tables[index + 1];
                }
                else
                {
                    index = m_Tables.Count;
                    tableleveldatatable = CreateNewTable(index);
                    if (!p_bStart)
                    {
                        AddRelations((DataTable)m_Tables[index - 1], tableleveldatatable, index);
                    }
                }
            }
            return tableleveldatatable;
        }

        /// <summary>
        /// Fills the level below p_dt with one group's content. First come the symbols (in list
        /// mode with ID -1, all filter-matching symbols), then a new-symbol row when neither the
        /// set nor the group is read-only, then the child groups that have at least one used symbol
        /// according to GroupUsed.
        /// </summary>
        private void AddGroupElements(DataTable p_dt, int id)
        {
            ViewDataSet.LevelDataTableDataTable tableleveldatatable = (ViewDataSet.LevelDataTableDataTable)this.GetNextLevel(p_dt, true);

            DataRow[] dataRows = null;
            try
            {
                if (id == -1 && ListMode)
                {
                    string sFilter = m_Filter != null ? m_Filter.GetFilterString("") : "";
                    dataRows = this.m_Symbols.SymbolTable.Select(sFilter);
                    foreach (DataRow row in dataRows)
                    {
                        this.AddSymbol(tableleveldatatable, row, this.ListMode);
                    }
                }
                else
                {
                    string sFilter = m_Filter != null ? m_Filter.GetFilterString(string.Format("GroupID = {0}", id.ToString())) : string.Format("GroupID = {0}", id.ToString());
                    dataRows = this.m_Symbols.SymbolTable.Select(sFilter);
                    foreach (DataRow row in dataRows)
                    {
                        this.AddSymbol(tableleveldatatable, row, false);
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }

            if (!this.m_Symbols.ReadOnly && !this.m_Symbols.GroupIsReadOnly(id))
            {
                this.AddNewSymbol(tableleveldatatable, id);
            }
            // Child groups must belong to this parent and must not be deleted. When Filter.Block
            // is set they must also match that block. Outside block view, hidden groups are left
            // out.
            if (Filter.Block != 0)
            {
                if (Filter.BlockView == ViewType.block)
                {
                    dataRows = this.m_Symbols.GroupTable.Select(string.Format("GroupID = {0} AND BlockID = {1} AND Deleted = 0", id.ToString(), Filter.Block));
                }
                else
                {
                    dataRows = this.m_Symbols.GroupTable.Select(string.Format("GroupID = {0} AND BlockID = {1} AND Hidden = false AND Deleted = 0", id.ToString(), Filter.Block));
                }
            }
            else
            {
                if (Filter.BlockView == ViewType.block)
                {
                    dataRows = this.m_Symbols.GroupTable.Select(string.Format("GroupID = {0} AND Deleted = 0", id.ToString()));
                }
                else
                {
                    dataRows = this.m_Symbols.GroupTable.Select(string.Format("GroupID = {0} AND Hidden = false AND Deleted = 0", id.ToString()));
                }
            }

            string sFilter2 = m_Filter != null ? m_Filter.GetFilterString("") : "";

            // rows3 holds all filter-matching symbols and is passed by reference to GroupUsed for
            // each child group. In list mode no child groups are added.
            DataRow[] rows3 = m_Symbols.SymbolTable.Select(sFilter2);

            foreach (DataRow row in dataRows)
            {
                if (!ListMode)
                {
                    if (GroupUsed((int)row["ID"], ref rows3))
                    {
                        AddGroup(tableleveldatatable, row, true);
                    }
                }
            }
        }
    }
}
