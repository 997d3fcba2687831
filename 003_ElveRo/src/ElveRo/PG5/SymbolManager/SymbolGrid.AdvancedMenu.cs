/*
 * Supplies the symbol grid's advanced menu commands, which edit the symbol table as a whole:
 * moving symbols to the global symbol file, scope and local-declaration changes, references,
 * deletion of unused symbols, renumbering, macros, sorting, statistics and an address-editing
 * mode. Most commands read the grid selection through GetSelectedDataRows, look each row up again
 * by its ID in m_Symbols.SymbolTable, and write fields on that table row rather than on the grid
 * row. Bulk edits are wrapped in SetUpdateTree(false/true), gdbSyms.FreezePaint or both, so the
 * tree and grid refresh once at the end instead of once per row. Address assignment runs on a
 * BackgroundWorker while a progress form is shown and modify events are held back until the worker
 * completes. Options and the sort order are kept in files; a FileSystemWatcher reloads the options
 * when their file is written.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using Syncfusion.Windows.Forms.Grid;
using Syncfusion.Grouping;
using Syncfusion.Windows.Forms.Grid.Grouping;
using System.Data;
using System.IO;
using ExcelLikeUI;
using System.ComponentModel;
using ElveRo.PG5.SymbolDB;
using System.Diagnostics;
using System.Threading;

namespace ElveRo.PG5.SymbolManager
{
    public partial class SymbolGrid : UserControl
    {

        /// <summary>
        /// Decides whether the move-to-global command can run. It uses the same row filter as
        /// SymbolsToGlobalsy5mnu_Click, so the two checks must be changed together or the menu
        /// state and the command will disagree.
        /// </summary>
        private bool CanMoveSelectedSymbols()
        {
            // Nothing can be moved out of a read-only symbol set, a read-only control, or an
            // import or template database.
            if (m_Symbols.ReadOnly || this.ReadOnly || m_DB.ImportDB || m_DB.TemplateDB)
            {
                return false;
            }

            // The file being edited is itself Global.sy5, compared case-insensitively on the file
            // name only, so there is no other file to move its symbols into.
            if (String.Compare(Path.GetFileName(m_Symbols.FOwner), "Global.sy5", StringComparison.OrdinalIgnoreCase) == 0)
            {
                return false;
            }

            //* get rows
            List<DataRow> SelList = GetSelectedDataRows(false, true);
            List<int> plSelectSymbols = new List<int>();

            foreach (DataRow dr in SelList)
            {
                // A row qualifies only if it is not new, has a scope, is not an external
                // declaration and is not a GROUP or ROOT node. For example, a selection made up of
                // only a group row and a new row gives a count of 0, and the method returns false.
                if (dr != null && (int)dr["New"] == 0 && dr["ScopeID"] != DBNull.Value && (int)dr["ScopeID"] != (int)Symbols.Scopes.ExternalDeclaration && dr["Type"].ToString() != "GROUP" && dr["Type"].ToString() != "ROOT")
                {
                    plSelectSymbols.Add((int)dr["ID"]);
                }
            }

            return (plSelectSymbols.Count > 0);
        }

        /// <summary>
        /// Moves the qualifying selected symbols into Global.sy5 in the same directory as the
        /// current symbol file. Both the project registration check and the file open must succeed
        /// before the selection is looked at.
        /// </summary>
        private void SymbolsToGlobalsy5mnu_Click(object sender, EventArgs e)
        {
            string sFName = Path.Combine(Path.GetDirectoryName(m_Symbols.FOwner), @"Global.sy5");

            // The handler is created for the target path and is used for every later step: the
            // project check, the open, the move, and the close.
            GlobalSymHandler gsyhandler = new GlobalSymHandler(sFName);

            //* check, if global syfile is known by the project
            if (!gsyhandler.CheckGlobalsy5Added(m_Symbols.m_sProject))
            {
                return;
            }


            //* open symbol file
            OpenResult res = gsyhandler.OpenGlobalSymbolFile(m_DB);
            // Any result other than Success stops the command, and the handler turns that result
            // into the message text that is shown.
            if (res != OpenResult.Success)
            {
                //*** show error message
                string sMessage = gsyhandler.GetErrorMessage(res);
                m_DB.SendErrorMessageString(6301, sMessage, true);
                return;
            }


            //* get rows
            List<DataRow> SelList = GetSelectedDataRows(false, true);
            List<int> plSelectSymbols = new List<int>();

            foreach (DataRow dr in SelList)
            {
                if (dr != null && (int)dr["New"] == 0 && dr["ScopeID"] != DBNull.Value && (int)dr["ScopeID"] != (int)Symbols.Scopes.ExternalDeclaration && dr["Type"].ToString() != "GROUP" && dr["Type"].ToString() != "ROOT")
                {
                    plSelectSymbols.Add((int)dr["ID"]);
                }
            }

            // The confirmation box is shown only when at least one row passed the filter. An empty
            // result reports "No symbols selected" instead.
            if (plSelectSymbols.Count > 0)
            {
                if (MessageBox.Show(languageManager.GetMessage("@MOVESYMBOLS"), "Lanverex PG5 Symbol Editor", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                {
                    // Undo is disabled only for the duration of the move and is switched back on
                    // afterwards. The global file is closed and updated only if
                    // MoveSelectedSymbols returned true.
                    m_Symbols.DisableUndo = true;
                    bool bOK = gsyhandler.MoveSelectedSymbols(plSelectSymbols, true);
                    if (bOK)
                    {
                        gsyhandler.CloseAndUpdateSymbolFile();
                    }
                    m_Symbols.DisableUndo = false;

                }

            }
            else
            {
                m_DB.SendErrorMessageString(6301, "No symbols selected", true);
            }

        }

        /// <summary>
        /// Toggles the UseLocalDecl flag on every selected symbol, based on the combined state that
        /// GetUseLocalDeclCheckState reports for the selection.
        /// </summary>
        private void useLocalDeclarationmnu_Click(object sender, EventArgs e)
        {

            //* get current position
            if (gdbSyms.CurrentCell == null)
            {
                return;
            }

            CheckState nNewState = GetUseLocalDeclCheckState();

            List<DataRow> drl = GetSelectedDataRows(false, true);

            // The selection and the current cell are saved before the rows change, so the editing
            // position can be restored afterwards.
            SaveSelection();
            m_bSelectNext = false;

            m_bCurrentRow = gdbSyms.CurrentCell.RowIndex;
            m_bCurrentCol = gdbSyms.CurrentCell.ColIndex;

            foreach (DataRow drSel in drl)
            {
                //* find symbol row with ID and get symbol object
                DataRow dr = m_Symbols.SymbolTable.FindByID((int)drSel["ID"]);
                if (dr != null)
                {
                    // Inverts the combined state. Checked writes 0 to every row, while Unchecked
                    // and Indeterminate both write 1. A mixed selection therefore ends up with all
                    // rows set.
                    dr["UseLocalDecl"] = (nNewState == CheckState.Checked) ? 0 : 1;
                }
            }

        }

        /// <summary>
        /// Combines UseLocalDecl over the selection. iState is -1 until the first global symbol is
        /// seen. Two global rows that both hold 1 give Checked. Global rows holding 1 and 0 give
        /// Indeterminate. An empty selection gives Unchecked.
        /// </summary>
        private CheckState GetUseLocalDeclCheckState()
        {
            int iState = -1;

            List<DataRow> drl = GetSelectedDataRows(false, true);

            foreach (DataRow drSel in drl)
            {
                //* find symbol row with ID and get symbol object
                DataRow dr = m_Symbols.SymbolTable.FindByID((int)drSel["ID"]);
                if (dr != null)
                {
                    if (dr["ScopeID"] == DBNull.Value || (int)dr["ScopeID"] != (int)Symbols.Scopes.GlobalDeclaration)
                    {
                        // A non-global symbol cannot use a local declaration. It yields Unchecked
                        // when it is the only row or when no global row has been seen yet; after a
                        // global row it yields Indeterminate. For example, selecting [global with
                        // 1, local] returns Indeterminate.
                        return (drl.Count == 1 || iState == -1) ? CheckState.Unchecked : CheckState.Indeterminate;
                    }

                    if (iState == -1)
                    {
                        iState = (int)dr["UseLocalDecl"];
                    }
                    else
                        if (iState != (int)dr["UseLocalDecl"])
                        {
                            return CheckState.Indeterminate;
                        }
                }
            }

            // Reached only when every global row agreed, or when no row was found in the table. In
            // that second case iState is still -1, so the result is Unchecked.
            return (iState == 1) ? CheckState.Checked : CheckState.Unchecked;
        }

        /// <summary>
        /// A symbol counts as locally declared only if it exists in the table, has the
        /// global-declaration scope, and has UseLocalDecl equal to 1. An unknown ID returns false.
        /// </summary>
        private Boolean IsLocalDeclared(int iID)
        {
            //* find symbol row with ID and get symbol object
            DataRow dr = m_Symbols.SymbolTable.FindByID(iID);
            if (dr == null)
            {
                return false;
            }

            return (dr["ScopeID"] != DBNull.Value && (int)dr["ScopeID"] == (int)Symbols.Scopes.GlobalDeclaration && (int)dr["UseLocalDecl"] == 1);
        }

        /// <summary>
        /// Creates a reference to each selected symbol in the current block, inserted at the
        /// original symbol's sort position and group. The new grid row indices are gathered in
        /// m_lSelectSymbols so they can be selected again afterwards.
        /// </summary>
        private void createReferenceToolStripMenuItem_Click(object sender, EventArgs e)
        {
            //* get rows
            List<DataRow> SelList = GetSelectedDataRows(true, true);

            int iRowIndex;

            // The list is cleared first so that only rows created by this run get reselected.
            m_lSelectSymbols.Clear();

            //* don't refresh grid while creation loop is active
            this.Cursor = Cursors.WaitCursor;
            gdbSyms.FreezePaint = true;

            foreach (DataRow drSel in SelList)
            {
                DataRow dr = m_Symbols.SymbolTable.FindByID((int)drSel["ID"]);
                if (dr != null)
                {
                    //* don't display symbols while lists are modified
                    m_DB.IgnoreMessage = true;
                    //* correct symbols with equal or higher index
                    m_Symbols.OffsetSortIndex((int)dr["SortIndex"], 1, (int)dr["GroupID"]);
                    m_DB.IgnoreMessage = false;

                    //* create reference in current block
                    iRowIndex = AddSymbolFrom(dr, (int)Symbols.Scopes.GlobalDeclaration, 1, (int)dr["GroupID"], (int)dr["BlockID"], true, true, 1, false);
                    m_lSelectSymbols.Add(iRowIndex);

                }
            }

            //*** fire events now!
            gdbSyms.FreezePaint = false;
            gdbSyms.Invalidate();
            // Re-sorts with the grid's current sort column and direction, so the inserted
            // references settle into their places before the position is restored.
            SortAllLevels(gdbSyms.SortColumnName, gdbSyms.SortAsc);


            // Queued with BeginInvoke so the restore runs after this handler returns and after the
            // grid has processed the repaint and sort.
            BeginInvoke(new VoidFunction(this.RestoreEditingPosition));
            this.Cursor = Cursors.Default;
           }

        private void deleteUnusedSymbolsToolStripMenuItem_Click(object sender, EventArgs e)
        {

            // Tree updates stay off for the whole delete, including while the dialog is open, and
            // are switched back on afterwards.
            SetUpdateTree(false);
            DeleteUnusedSymbols();
            SetUpdateTree(true);

        }


        /// <summary>
        /// Collects the unused symbols, lets the user confirm or narrow the list in
        /// DeleteSymbolsDlg, and then marks the chosen symbols as deleted. A null list does
        /// nothing. An empty list only reports that there is nothing to delete.
        /// </summary>
        private void DeleteUnusedSymbols()
        {
            m_DB.SendToStatusBar("COLLECTSYMBOLS");
            this.Cursor = Cursors.WaitCursor;

            List<Int32> delList = m_DB.GetDeleteUnusedSymbols();

            this.Cursor = Cursors.Default;
            m_DB.SendToStatusBar("READY");
            if (delList != null)
            {

                if (delList.Count > 0)
                {
                    DeleteSymbolsDlg delDlg = new DeleteSymbolsDlg();
                    delDlg.Init(m_Symbols, delList);
                    if (delDlg.ShowDialog() == DialogResult.OK)
                    {
                        this.Cursor = Cursors.WaitCursor;
                        m_DB.SendToStatusBar("DELETESYMBOLS");
                        // CollectEvents is set only while the rows are marked, and one undo step
                        // of type DeleteSymbol is opened before the loop.
                        m_DB.CollectEvents = true;
                        m_Symbols.SetUndoStep(UndoStep.DeleteSymbol);
                        foreach (Int32 i in delDlg.DeleteList)
                        {
                            //* find symbol row with ID and get object
                            DataRow dr = m_Symbols.SymbolTable.FindByID(i);
                            if (dr != null)
                            {
                                // Rows are flagged through the Deleted column rather than removed
                                // from the table. The symbol's group is then offered to
                                // DeleteEmptyGroup, except when GroupID is -1, which the code
                                // treats as having no group.
                                dr["Deleted"] = 1;
                                //* delete empty group
                                if((int)dr["GroupID"] != -1) m_DB.DeleteEmptyGroup((int)dr["GroupID"]);
                            }
                        }
                        m_DB.CollectEvents = false;
                        this.Cursor = Cursors.Default;
                        m_DB.SendToStatusBar("READY");
                    }
                }
                else
                    m_DB.SendToStatusBar("NOTHINGTODELETE",true);

            }
        }

        /// <summary>
        /// Renumbers the selected symbols one after another, starting from the first selected row.
        /// It needs at least two rows, and the first row must have a type and a plain integer
        /// expression.
        /// </summary>
        private void renumberToolStripMenuItem_Click(object sender, EventArgs e)
        {
            int iAddress;

            //* get rows
            List<DataRow> SelList = GetSelectedDataRows(false, true);

            if (SelList.Count > 1)
            {
                //* check first in list for starting address
                string sExpr = SelList[0]["Expression"].ToString();
                string sType = SelList[0]["Type"].ToString();
                iAddress = 0;
                // For example, a first row with Expression "100" sets iAddress to 100. That row
                // only supplies the starting value and is removed, so it is not rewritten.
                if (sType.Length > 0 && Int32.TryParse(sExpr, out iAddress))
                {
                    //* drop first in list
                    SelList.RemoveAt(0);
                    SetUpdateTree(false);
                    gdbSyms.FreezePaint = true;
                    String sValue;
                    String sDevice = null;
                    String sAdd = null;
                    String sSubAdd = null;
                    int iSize = 0;
                    foreach (DataRow drSel in SelList)
                    {
                        //* find symbol row with ID and get symbol object
                        DataRow dr = m_Symbols.SymbolTable.FindByID((int)drSel["ID"]);
                        // Only rows whose type matches the first row's type are renumbered,
                        // compared case-insensitively. Other rows are skipped without advancing
                        // the counter.
                        if (dr == null || String.Compare(dr["Type"].ToString(), sType, StringComparison.OrdinalIgnoreCase) != 0)
                        {
                            continue;
                        }

                        sValue = dr["Expression"].ToString();
                        Symbols.GetAddressSizeValue(sValue, ref iSize, ref sDevice, ref sAdd, ref sSubAdd);
                        // Rows for which GetAddressSizeValue returns a non-empty sAdd are skipped
                        // and keep their expression.
                        if (!String.IsNullOrEmpty(sAdd))
                        {
                            continue;
                        }

                        iAddress++;
                        // A numeric device part also reserves space. For example, with iAddress at
                        // 100 and sDevice "4", the row becomes "101 [4] ..." and iAddress grows by
                        // 3 to 104, so the next row gets 105. A device that is not a number only
                        // affects the formatting.
                        if (sDevice.Length > 0)
                        {
                            dr["Expression"] = String.Format("{0} [{1}] {2}", iAddress.ToString(), sDevice, sSubAdd).Trim();
                            if (Int32.TryParse(sDevice, out iSize))
                            {
                                iAddress += iSize - 1;
                            }
                        }
                        else
                            dr["Expression"] = String.Format("{0} {1}", iAddress.ToString(), sSubAdd).Trim();

                    }

                    gdbSyms.FreezePaint = false;

                    SetUpdateTree(true);
                    gdbSyms.Invalidate();

                }
            }

        }

        /// <summary>
        /// When the context menu closes in an import database, the grid is invalidated so it gets
        /// repainted.
        /// </summary>
        private void mnuSymbols_Closed(object sender, ToolStripDropDownClosedEventArgs e)
        {
            if (m_DB != null && m_DB.ImportDB)
            {
                gdbSyms.Invalidate();
            }
        }

        /// <summary>
        /// Toggles whether the symbol name column stays frozen while scrolling. FreezeRange(2, 2)
        /// is used when locked and FreezeRange(0, 0) when unlocked.
        /// </summary>
        private void lockSymbolNameToolStripMenuItem_Click(object sender, EventArgs e)
        {
            m_bLockSymbolName = !m_bLockSymbolName;
            if (m_bLockSymbolName)
            {
                gdbSyms.Model.Cols.FreezeRange(2, 2);
            }
            else
            {
                gdbSyms.Model.Cols.FreezeRange(0, 0);
            }
        }

        private void macrosToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ShowMacroForm();
        }

        /// <summary>
        /// Shows the macro dialog modally. The two handlers are attached only while the dialog is
        /// open and are detached once ShowDialog returns.
        /// </summary>
        private void ShowMacroForm()
        {
            MacroForm frmMacro = new MacroForm();
            frmMacro.LoadDefMacros();

            frmMacro.StartMacroEvent += new StartMacroDelegate(frm_StartMacroEvent);
            frmMacro.GetItemCountEvent += new GetItemCountDelegate(frm_GetItemCountEvent);
            frmMacro.ShowDialog();
            frmMacro.GetItemCountEvent -= new GetItemCountDelegate(frm_GetItemCountEvent);
            frmMacro.StartMacroEvent -= new StartMacroDelegate(frm_StartMacroEvent);
        }

        /// <summary>
        /// Counts the symbols that the macro's filter would touch. It walks every grid row below
        /// the headers, skips ROOT and GROUP rows and rows with no type, and checks the matching
        /// symbol table row with CheckSymbol. This uses the same loop as frm_StartMacroEvent, so
        /// the count matches the rows that get edited.
        /// </summary>
        private int frm_GetItemCountEvent(MacroClass mac)
        {
            int iItemCount = 0;
            DataRow drGrid;
            Symbols.SymbolTableRow dr;
            for (int i = gdbSyms.Model.Rows.HeaderCount + 1; i <= gdbSyms.Model.RowCount; i++)
            {
                drGrid = gdbSyms.GetDataRow(i);
                if (drGrid != null && drGrid["Type"] != DBNull.Value && (String)drGrid["Type"] != "ROOT" && (String)drGrid["Type"] != "GROUP")
                {
                    //* find symbol row with ID and get symbol object
                    dr = m_Symbols.SymbolTable.FindByID((int)drGrid["ID"]);
                    if (dr != null && CheckSymbol(dr, mac.Filter))
                    {
                        iItemCount++;
                    }
                }
            }
            return iItemCount;
        }


        /// <summary>
        /// Applies a macro action to every filtered symbol in the order the rows appear in the
        /// grid. Parameters are split on ';'. For example, "old;new" for Replace gives the search
        /// text and the replacement, while Set writes only the first part.
        /// </summary>
        private void frm_StartMacroEvent(MacroClass mac)
        {
            int iSetAdr = 0;
            string sParam = mac.Parameters;
            string[] sPList = sParam.Split(';');
            int iPos;
            String sColumn;
            DataRow drGrid;
            Symbols.SymbolTableRow dr;
            StringBuilder sb;
            string sOldValue;

            Int32 iAddress = 0;
            string sDevice = null, sSubAdd = null;
            String sNewAdr = string.Empty;
            if (mac.Action == MacroClass.Actions.Replace)
            {
                // Replace needs at least two parts, and any parts beyond the second are ignored.
                // Each failed check reports an error and returns before tree updates are switched
                // off.
                if (sPList.Length < 2)
                {
                    m_DB.SendErrorMessageString(6312, "'Replace' requires 2 parameters separated with ';'", true);
                    return;
                }
            }
            else
                if (mac.Action == MacroClass.Actions.Set)
            {
                if (mac.Parameters.Length == 0)
                {
                    m_DB.SendErrorMessageString(6312, "Parameter is missing for 'Set'", true);
                    return;
                }
            }
            else
                if (mac.Action == MacroClass.Actions.SetIncrement)
            {
                // For the Address column, the parameter must be an integer start address. For
                // other columns, GetNumeric is given the parameter by ref; the numeric value it
                // returns becomes the counter, and whatever is left in sNewAdr is used as the text
                // prefix.
                if (mac.Column == MacroClass.Columns.Address)
                {
                    if (!Int32.TryParse(mac.Parameters, out iSetAdr))
                    {
                        m_DB.SendErrorMessageString(6312, "'SetIncrement' requires a start address (valid number)", true);
                        return;
                    }
                }
                else
                {
                    sNewAdr = mac.Parameters;
                    iSetAdr = ExcelMarkerMouseController.GetNumeric(ref sNewAdr);
                }
            }


            SetUpdateTree(false);

            sColumn = "Expression";
            // Value and Address both edit the Expression column, and Expression is also the
            // fallback for any other column.
            switch (mac.Column)
            {
                case MacroClass.Columns.Name: sColumn = "Name"; break;
                case MacroClass.Columns.Comment: sColumn = "Comment"; break;
                case MacroClass.Columns.Tag: sColumn = "Tags"; break;
                case MacroClass.Columns.Value: sColumn = "Expression"; break;
                case MacroClass.Columns.Address: sColumn = "Expression"; break;
            }
            for (iPos = gdbSyms.Model.Rows.HeaderCount + 1; iPos <= gdbSyms.Model.RowCount; iPos++)
            {
                drGrid = gdbSyms.GetDataRow(iPos);
                if (drGrid != null && drGrid["Type"] != DBNull.Value && (String)drGrid["Type"] != "ROOT" && (String)drGrid["Type"] != "GROUP")
                {
                    sb = new StringBuilder();
                    //* find symbol row with ID and get symbol object
                    dr = m_Symbols.SymbolTable.FindByID((int)drGrid["ID"]);
                    if (dr != null && CheckSymbol(dr, mac.Filter))
                    {
                        switch (mac.Action)
                        {
                            case MacroClass.Actions.Clear:
                                // Clear writes an empty string rather than DBNull.
                                dr[sColumn] = "";
                                break;
                            case MacroClass.Actions.Replace:
                                {
                                    sOldValue = dr[sColumn].ToString();
                                    // ReplaceEx is called with the two trailing flags set to false
                                    // on the column's current text.
                                    dr[sColumn] = ReplaceEx(sOldValue, sPList[0], sPList[1], false, false);
                                }
                                break;
                            case MacroClass.Actions.Set:
                                dr[sColumn] = sPList[0];
                                break;
                            // In Address mode, sNewAdr is reused as an output of
                            // GetAddressSizeValue, and only rows where that output comes back
                            // empty are rewritten. For example, with a start of 10, a device "2"
                            // and a sub-address "x", the result is "10 [2] := x". The counter then
                            // moves on to 11, and only rewritten rows advance it.
                            case MacroClass.Actions.SetIncrement:
                                if (mac.Column == MacroClass.Columns.Address)
                                {
                                    sb.Length = 0;
                                    sOldValue = (string)dr[sColumn];
                                    Symbols.GetAddressSizeValue(sOldValue, ref iAddress, ref sDevice, ref sNewAdr, ref sSubAdd);
                                    if (sNewAdr.Length == 0)
                                    {
                                        sb.Append(iSetAdr);

                                        if (sDevice.Length > 0)
                                        {
                                            sb.AppendFormat(" [{0}]", sDevice);
                                        }

                                        if (sSubAdd.Length > 0)
                                        {
                                            sb.AppendFormat(" := {0}", sSubAdd);
                                        }

                                        iSetAdr++;

                                        dr[sColumn] = sb.ToString();
                                    }
                                }
                                else
                                {
                                    // For non-address columns every matching row gets the prefix
                                    // followed by the counter, and the counter increases by one
                                    // per row.
                                    dr[sColumn] = sNewAdr + iSetAdr.ToString();
                                    iSetAdr++;
                                }
                                break;

                        }
                    }
                }
            }

            SetUpdateTree(true);
        }

        /// <summary>
        /// Toggles whether internal symbols are shown. The view state is captured as a string
        /// before the view tables are rebuilt and is applied again afterwards, so the current
        /// layout survives the rebuild.
        /// </summary>
        private void showInternalsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (Filter != null)
            {
                this.Cursor = Cursors.WaitCursor;
                Filter.m_sState = GetStateString();
                Filter.ShowInternals = !Filter.ShowInternals;
                CreateViewTables();
                RestoreStateFromString(Filter.m_sState);
                this.Cursor = Cursors.Default;
            }
        }

        private void optionsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            DisplayOptions();
        }


        /// <summary>
        /// Shows the options dialog and saves only when OK was pressed and the options report a
        /// change. The file watcher is paused around the save, so this program's own write does not
        /// trigger a reload through m_fileWatcher_Changed.
        /// </summary>
        public void DisplayOptions()
        {
            OptionForm dlgOption = new OptionForm();

            dlgOption.SetOptions(m_DB.Options);

            if (dlgOption.ShowDialog() == DialogResult.OK)
            {
                if (m_DB.Options.Modified)
                {
                    if (this.m_fileWatcher != null) 
                        m_fileWatcher.EnableRaisingEvents = false;
                    m_DB.SaveOptions();
                    if (this.m_fileWatcher != null) 
                        m_fileWatcher.EnableRaisingEvents = true;
                }
            }
        }


        /// <summary>
        /// Loads the options and watches the options file for writes, but only if the file already
        /// exists. When it does not exist, m_fileWatcher stays null, which is why DisplayOptions
        /// checks it.
        /// </summary>
        private void InitOptions()
        {
            m_DB.LoadOptions();
            if (File.Exists(SEOptions.SEOptionFile))
            {
                m_fileWatcher = new FileSystemWatcher();
                m_fileWatcher.Path = Path.GetDirectoryName(SEOptions.SEOptionFile);
                m_fileWatcher.Filter = Path.GetFileName(SEOptions.SEOptionFile);
                m_fileWatcher.NotifyFilter = NotifyFilters.LastWrite;
                m_fileWatcher.Changed += new FileSystemEventHandler(m_fileWatcher_Changed);
                m_fileWatcher.EnableRaisingEvents = true;
            }
        }

        /// <summary>
        /// The watcher can fire several Changed events for a single save. An event is acted on only
        /// if the file's write time is more than 100 ms past the last one handled, and
        /// m_lastWriteTime is then moved forward. Any exception, such as the file being busy, is
        /// ignored.
        /// </summary>
        private void m_fileWatcher_Changed(object sender, FileSystemEventArgs e)
        {
            try
            {
                if (File.GetLastWriteTime(e.FullPath) - m_lastWriteTime > TimeSpan.FromMilliseconds(100))
                {
                    m_lastWriteTime = File.GetLastWriteTime(e.FullPath);

                    //*** must run on same thread as the rest of the code, else App gets an unhandled exception !!
                    BeginInvoke(new System.EventHandler(UpdateFile));
                }
            }
            catch (Exception )
            {
            }
        }

        /// <summary>
        /// Runs on the UI thread through BeginInvoke. The 100 ms sleep gives the writing process
        /// time to finish before the options are read again.
        /// </summary>
        public void UpdateFile(object sender, System.EventArgs args)
        {
            System.Threading.Thread.Sleep(100);
            m_DB.LoadOptions();
        }

        /// <summary>
        /// Switches the grid into or out of address-editing mode. Entering saves ListMode into
        /// m_bSavedTreeState, makes the grid editable, sets up address ranges, and shows a flat
        /// list sorted by UID. Leaving restores the expressions and the saved ListMode. The four
        /// address menu items are visible only while the mode is on.
        /// </summary>
        public void SetAddressMode(bool bEnabled)
        {
            if (bEnabled)
            {

                Cursor cOld = this.Cursor;
                this.Cursor = Cursors.WaitCursor;

                SetUpdateTree(false);

                m_bSavedTreeState = this.ListMode;
                gdbSyms.FreezePaint = true;

                Filter.Editable = true;

                //* allow editing
                gdbSyms.Model.ReadOnly = false;

                m_DB.AddressMode = bEnabled;
                stOverride ov = new stOverride();
                ov.EditAddress = true;
                // The override is marked with EditAddress before the range definition is
                // initialised and the usage fields, UIDs and range checks are computed.
                m_DB.SetOverride(ov, true);


                Filter.EditOverrides = true;
                Filter.ShowInternals = false;

                bool bFound = m_DB.InitAddressRangeDefinition();


                m_DB.UpdateAddressUsageFields();
                m_DB.CreateUIDValues();
                m_DB.DisplayRanges();

                m_DB.CheckSymbolRanges();



                //*** define USERID for new entries
                if (!bFound)
                {
                    m_DB.SaveAddressDB();
                }

                this.SortAllLevels("UID", true);
                ListMode = true;
                gdbSyms.FreezePaint = false;

                SetUpdateTree(true);
                gdbSyms.Invalidate();

                this.Cursor = cOld;
            }
            else
            {
                SetUpdateTree(false);

                gdbSyms.FreezePaint = true;


                m_DB.AddressMode = bEnabled;
                // The grid goes back to read-only when leaving, while entering sets it to false.
                // Entering does not store the earlier read-only state.
                gdbSyms.Model.ReadOnly = true;

                Filter.Editable = false;
                Filter.EditOverrides = false;
                m_DB.RestoreExpression();

                ListMode = m_bSavedTreeState;
                gdbSyms.FreezePaint = false;

                SetUpdateTree(true);
                gdbSyms.Invalidate();
            }


            mnuAddressEdit.Visible = bEnabled;
            mnuAddressRange.Visible = bEnabled;
            mnuassignAddress.Visible = bEnabled;
            mnuclearAddress.Visible = bEnabled;

        }

        private void addressRangeDefinitionToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ShowAddressRangeDialog();
        }


        /// <summary>
        /// Removes the address definition from each selected symbol that has an override, and sets
        /// LastAddress back to the start of the dynamic range for the symbol's type.
        /// </summary>
        private void mnuclearAddresses_Click(object sender, EventArgs e)
        {
            SetUpdateTree(false);

            List<DataRow> drl = GetSelectedDataRows(false, true);

            for (int iRow = 0; iRow < drl.Count; iRow++)
            {
                //* find symbol row with ID and get symbol object
                DataRow dr = m_Symbols.SymbolTable.FindByID((int)drl[iRow]["ID"]);
                // Only symbols with an address override are cleared. A row whose ID is missing
                // from the symbol table is skipped.
                if (dr != null && m_Symbols.FOverride.ContainsKey(dr["ID"]))
                {
                    //* find address def row and clear address definition for symbol
                    dr["Expression"] = m_DB.RemoveAddressDefinition(dr);
                    //* reset to dynamic range start
                    dr["LastAddress"] = m_DB.GetDynamicRangeStart((String)dr["Type"]);
                }
            }
            SetUpdateTree(true);
            gdbSyms.Invalidate();

        }

        /// <summary>
        /// Starts address assignment for the selection on a BackgroundWorker. The main window's
        /// control box is hidden and DisableModifyEvent is set until bw_RunWorkerCompleted puts
        /// both back. The progress form's Cancel button stops the worker through CancelAsync.
        /// </summary>
        private void mnuassignAddress_Click(object sender, EventArgs e)
        {
            UpdateProcess = true;

            SetUpdateTree(false);

            bwUpdater = new BackgroundWorker();

            Form frm = Control.FromHandle(Process.GetCurrentProcess().MainWindowHandle) as Form;
            if (frm != null) frm.ControlBox  = false;
            frmUpdateSymbols.Show();
            m_DB.SendToStatusBar("WORKING");

            frmUpdateSymbols.CancelPressed += new VoidFunction(frmUpdateSymbols_CancelPressed);
            bwUpdater.DoWork += new DoWorkEventHandler(bw_DoWork);
            bwUpdater.ProgressChanged += new ProgressChangedEventHandler(bw_ProgressChanged);
            bwUpdater.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bw_RunWorkerCompleted);

            //* get selected symbols
            List<DataRow> drl = GetSelectedDataRows(false, true);
            bwUpdater.WorkerReportsProgress = true;
            bwUpdater.WorkerSupportsCancellation = true;

            m_DB.DisableModifyEvent = true;

            //* start update process
            bwUpdater.RunWorkerAsync(drl);

        }

        /// <summary>
        /// Cancel only requests a stop. bw_DoWork checks CancellationPending before each row, and
        /// the completion handler still runs and does the cleanup.
        /// </summary>
        private void frmUpdateSymbols_CancelPressed()
        {
            //* cancel possible activity
            bwUpdater.CancelAsync();
            Form frm = Control.FromHandle(Process.GetCurrentProcess().MainWindowHandle) as Form;
            if (frm != null) frm.ControlBox = true;
        }

        /// <summary>
        /// Runs once the worker has finished, whether it was cancelled or not. The Cancel handler
        /// is detached here because mnuassignAddress_Click attaches a new one on every run.
        /// HireModifiedEvent is called only after DisableModifyEvent has been switched off again.
        /// </summary>
        private void bw_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            frmUpdateSymbols.CancelPressed -= new VoidFunction(frmUpdateSymbols_CancelPressed);
            frmUpdateSymbols.Hide();
            m_DB.DisableModifyEvent = false;

            UpdateProcess = false;

            SetUpdateTree(true);

            //* update affected trees
            m_DB.HireModifiedEvent();
            m_DB.SendToStatusBar("READY");
            gdbSyms.Invalidate();

            Form frm = Control.FromHandle(Process.GetCurrentProcess().MainWindowHandle) as Form;
            if (frm != null) frm.ControlBox = true;
        }

        private void bw_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            frmUpdateSymbols.UpdateProgress(e.ProgressPercentage, e.UserState as String, null);
        }

        /// <summary>
        /// Runs on the worker thread. One MoveSymbol undo step is opened, and then UpdateAddress is
        /// called for each row that still exists in the table.
        /// </summary>
        private void bw_DoWork(object sender, DoWorkEventArgs e)
        {
            m_Symbols.SetUndoStep(UndoStep.MoveSymbol);

            List<DataRow> drl = (e.Argument as List<DataRow>);
            for (int iRow = 0; iRow < drl.Count; iRow++)
            {
                if ((sender as BackgroundWorker).CancellationPending)
                {
                    break;
                }

                //* find symbol row with ID and get symbol object
                DataRow dr = m_Symbols.SymbolTable.FindByID((int)drl[iRow]["ID"]);
                if (dr == null)
                {
                    continue;
                }

                UpdateAddress(dr);

                (sender as BackgroundWorker).ReportProgress(MaxSymbolNumber * iRow / drl.Count, dr["FullName"]);

            }

        }


        /// <summary>
        /// Only symbols with an entry in FOverride get a new address. If CreateAddressDefinition
        /// returns false, the row is left unchanged.
        /// </summary>
        private void UpdateAddress(DataRow dr)
        {
            int iAddress;
            string sAddress = null;
            if (m_Symbols.FOverride.ContainsKey(dr["ID"]))
            {
                iAddress = 0;
                if (m_DB.CreateAddressDefinition(dr, ref iAddress, ref sAddress))
                {
                    dr["Expression"] = sAddress;
                    dr["LastAddress"] = iAddress;
                }
            }
        }

        /// <summary>
        /// Opens the address range dialog. The range type comes from the current row's Type: F maps
        /// to Flags, T to Timers and C to Counters, and anything else or no current row maps to
        /// Registers. When the dialog is confirmed, the changes are assigned and saved, and the
        /// ranges are shown and checked again.
        /// </summary>
        public void ShowAddressRangeDialog()
        {
            m_DB.SendToStatusBar("CREATESTATISTIC");
            this.Cursor = Cursors.WaitCursor;
            AddressForm dlg = new AddressForm();
            //* define defaults
            String sType = @"Registers";

            GridCurrentCell cell = gdbSyms.CurrentCell;
            if (cell != null)
            {
                DataRow dr = gdbSyms.GetDataRow(cell.RowIndex);
                if (dr != null)
                {
                    switch (dr["Type"].ToString())
                    {
                        case @"F": sType = @"Flags"; break;
                        case @"T": sType = @"Timers"; break;
                        case @"C": sType = @"Counters"; break;
                        default: sType = @"Registers"; break;
                    }
                }
            }

            // Usage fields are recalculated before the dialog receives the database, so the
            // figures it shows are up to date.
            m_DB.UpdateAddressUsageFields();
            dlg.SetDataBase(m_DB.AddressDB, sType);

            this.Cursor = Cursors.Default;
            if (dlg.ShowDialog() == DialogResult.OK)
            {
                this.Cursor = Cursors.WaitCursor;
                m_DB.SendToStatusBar("UPDATESYMBOLS");
                m_DB.AssignChanges();
                //*** save 
                m_DB.SaveAddressDB();

                m_DB.DisplayRanges();
                //* check assigned addresses
                m_DB.CheckSymbolRanges();
                ((Control)gdbSyms).Refresh();
                m_DB.SendToStatusBar("READY");
                this.Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Returns the focused symbol's FullName. If the symbol has no full name, it returns "Type
        /// Expression" instead, for example "F 100". It returns an empty string when there is no
        /// current cell or no matching row.
        /// </summary>
        public String GetFocusedSymbol()
        {
            if (gdbSyms.CurrentCell == null)
            {
                return String.Empty;
            }

            DataRow drGrid = gdbSyms.GetDataRow(gdbSyms.CurrentCell.RowIndex);
            if (drGrid == null)
            {
                return String.Empty;
            }

            //* find symbol row with ID and get symbol object
            Symbols.SymbolTableRow dr = m_Symbols.SymbolTable.FindByID((int)drGrid["ID"]);
            if (dr == null)
            {
                return String.Empty;
            }

            if ((dr.FullName).Length > 0)
                return (dr.FullName);
            else
                return String.Format("{0} {1}", dr.Type, dr.Expression);
        }

        //* changescope
        private void ChangeScopeOfSelectedSymbols(Symbols.Scopes iScope)
        {
            List<DataRow> drl = GetSelectedDataRows(false, true);

            List<Int32> plSelectSymbols = new List<int>();
            List<String> psSelectNames = new List<string>();

            foreach (DataRow drSel in drl)
            {
                if (drSel["Type"].ToString() == "ROOT") continue;

                if (drSel["Type"].ToString() != "GROUP")
                {
                    if (drSel["Name"].ToString().Length > 0)
                    {
                        if (!plSelectSymbols.Contains((int)drSel["ID"]))
                            plSelectSymbols.Add((int)drSel["ID"]);
                    }
                }
                else
                {
                    GetSymbolsFromGroup(drSel, plSelectSymbols, psSelectNames);
                }
            }


            SetUpdateTree(false);

            if (plSelectSymbols.Count > 0)
            {
                foreach (int iID in plSelectSymbols)
                {
                    //* find symbol row with ID and get symbol object
                    DataRow dr = m_Symbols.SymbolTable.FindByID(iID);
                    if (dr != null)
                    {
                        dr["ScopeID"] = (int)iScope;
                    }
                }
            }

            SetUpdateTree(true);
            gdbSyms.Invalidate();
        }


        private void mnumakePublic_Click(object sender, EventArgs e)
        {
            ChangeScopeOfSelectedSymbols(Symbols.Scopes.GlobalDeclaration);
        }

        private void mnumakeLocal_Click(object sender, EventArgs e)
        {
            ChangeScopeOfSelectedSymbols(Symbols.Scopes.LocalDeclaration);
        }

        private void mnumakeExternal_Click(object sender, EventArgs e)
        {
            ChangeScopeOfSelectedSymbols(Symbols.Scopes.ExternalDeclaration);
        }

        /// <summary>
        /// Builds the statistic database and shows it in a modal dialog.
        /// </summary>
        private void mnustatistic_Click(object sender, EventArgs e)
        {
            if (m_DB != null)
            {
                m_DB.GenerateStatisticDB();
            }

            StatisticForm dlg = new StatisticForm();
            dlg.Init(m_DB.StatisticDB);
            dlg.ShowDialog();
        }

        private void mnusortSymbols_Click(object sender, EventArgs e)
        {

            // The saved sort order is loaded before the dialog is filled, so the dialog opens with
            // the last choice. On OK, the new order is saved, applied, and all levels are sorted
            // by SortIndex.
            using (SortForm dlg = new SortForm())
            {
                this.InitSortOrder();
                dlg.InitColumnList(SortColumns, sOrder);

                if (dlg.ShowDialog() == DialogResult.OK)
                {
                    Cursor oldCursor = this.Cursor;
                    this.Cursor = Cursors.WaitCursor;
                    m_DB.SendToStatusBar("WORKING");
                    sOrder = dlg.GetSortOrder();
                    this.SaveSortOrder();
                    SetSortOrder(sOrder);

                    SortAllLevels("SortIndex", true);


                    this.Cursor = oldCursor;
                    m_DB.SendToStatusBar("READY");
                }

            }
        }

        /// <summary>
        /// Writes sOrder as a single line to SortSym.saiacfg in the user's local application data
        /// folder. A failure is shown in a message box and is not passed on to the caller.
        /// </summary>
        private void SaveSortOrder()
        {
            string sFName;
            sFName = LanverexLib.GetUserLocalAppDataDir() + @"\SortSym.saiacfg";
            try
            {
                using (TextWriter txtWriter = new StreamWriter(sFName))
                {
                    txtWriter.WriteLine(sOrder);
                    txtWriter.Flush();
                    txtWriter.Close();
                }
            }
            catch (Exception error)
            {
                DialogResult oResult = System.Windows.Forms.MessageBox.Show(error.Message);

            }
        }

        /// <summary>
        /// Reads the first line of SortSym.saiacfg into sOrder. If the file does not exist, sOrder
        /// keeps its current value, and a read error is shown in a message box.
        /// </summary>
        private void InitSortOrder()
        {
            string sFName = LanverexLib.GetUserLocalAppDataDir() + @"\SortSym.saiacfg";
            if (File.Exists(sFName))
            {
                try
                {
                    using (TextReader txtReader = new StreamReader(sFName))
                    {
                        sOrder = txtReader.ReadLine();
                        txtReader.Close();
                    }
                }
                catch (Exception error)
                {
                    DialogResult oResult = System.Windows.Forms.MessageBox.Show(error.Message);
                }
            }
        }
    }
}
