/*
 * Lets a symbol grid export its selected symbols to a file, import symbols from a file, and handle
 * its toolbar and menu actions. Export gathers the selected grid rows, expands groups recursively
 * into symbol IDs, and passes the list to a file plugin chosen by the save dialog's extension.
 * Import loads the file into a separate temporary database and compares each row by full name and
 * then by address with the live symbol table. Each collision is settled by asking the user or by a
 * remembered choice, and the queued additions and updates are written afterwards. The remaining
 * handlers cover find, expand and collapse, edit data, filter, help and indexing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.IO;
using System.Media;
using System.Reflection;
using System.Text;
using System.Windows.Forms;

using Syncfusion.Data;
using Syncfusion.Data.Extensions;
using Syncfusion.Windows.Forms.Grid;
using Syncfusion.Windows.Forms.Grid.Grouping;
using Syncfusion.Windows.Forms.Tools;

using ElveRo.PG5.Build;
using ElveRo.PG5.LanguageManagement;
using ElveRo.PG5.HelpManagement;
using ElveRo.PG5.SymUtils;
using ElveRo.PG5.SymbolDB;


namespace ElveRo.PG5.SymbolManager
{
    public partial class SymbolGrid : UserControl
	{
        #region Import, Export

        /// <summary>
        /// Menu handler that only forwards to the public export routine, so the export can also be
        /// started from outside the control.
        /// </summary>
        private void exportToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ExportSymbols();
        }

        /// <summary>
        /// Builds the set of symbol IDs to export from the grid selection and writes them through a
        /// plugin chosen by the target file's extension. Problems are reported through
        /// m_DB.AddSymbolError rather than thrown: 6401 for an empty selection or an unexpected
        /// failure, and 6403 for a failure while saving.
        /// </summary>
        public void ExportSymbols()
        {
            try
            {
                // Holds distinct grid row indices. The Contains checks keep a row from being
                // counted twice when selection ranges overlap.
                ArrayList RangesPosList = new ArrayList();
                int CellColIndex, CellRowIndex;

                // set the index list for what is selected
                GridRangeInfoList ssr = GetGrid().Selections.Ranges;

                foreach (GridRangeInfo ri in ssr)
                {
                    // A whole-table selection takes every data row from 1 to RowCount, so row 0 is
                    // never used here.
                    if (ri.IsTable)
                    {
                        for (int i = 1; i <= gdbSyms.Model.RowCount; i++)
                            if (!RangesPosList.Contains(i)) RangesPosList.Add(i);
                    }
                    else if (ri.IsRows == true)
                    {
                        // A row range adds each row from Top to Bottom inclusive; for example, Top
                        // 3 and Bottom 5 adds rows 3, 4 and 5.
                        for (int i = ri.Top; i <= ri.Bottom; i++)
                            if (!RangesPosList.Contains(i)) RangesPosList.Add(i);
                    }
                    else
                    {
                        // For a cell or column range, GetFirstCell seeds the row and column, and
                        // GetNextCell then walks every further cell. Only each cell's row is kept,
                        // so a range covering several columns of one row gives that row once.
                        if (ri.GetFirstCell(out CellRowIndex, out CellColIndex) == true && !RangesPosList.Contains(CellRowIndex))
                            RangesPosList.Add(CellRowIndex);
                        while (ri.GetNextCell(ref CellRowIndex, ref CellColIndex) == true)
                        {
                            if (!RangesPosList.Contains(CellRowIndex)) RangesPosList.Add(CellRowIndex);
                        }
                    }
                }

                DataRow dr;
                string sFullname;
                {
                    // The flag is set to true and never changed here, so the
                    // Sasm52.PcdIsSymbolValid check below runs for every candidate symbol.
                    bool bOnlyUserSymbols = true;
                    {
                        List<int> SymbolList = new List<int>();

                        // create a list of the true symbols in the selection
                        foreach (int i in RangesPosList)
                        {
                            // GetDataRow can return null for a row with no bound data; such rows
                            // are skipped.
                            dr = gdbSyms.GetDataRow(i);
                            if (dr != null)
                            {
                                // A group row is replaced by the symbols it contains, including
                                // symbols in nested groups. ROOT rows and rows with New set to 1
                                // add nothing.
                                if (dr["Type"].ToString() == "GROUP")
                                {
                                    AddSymbolsInGroup((int)dr["GrID"], SymbolList, bOnlyUserSymbols);
                                }
                                else if (dr["Type"].ToString() != "ROOT")
                                {
                                    if ((int)dr["New"] != 1)
                                    {
                                        sFullname = dr["FullName"].ToString();
                                        // A symbol is kept only when PcdIsSymbolValid returns 0
                                        // for its full name. The Contains check stops an ID that
                                        // is both selected directly and reached through a group
                                        // from being exported twice.
                                        if (!bOnlyUserSymbols || Sasm52.PcdIsSymbolValid(sFullname, true) == 0)
                                            if (!SymbolList.Contains((int)dr["ID"])) SymbolList.Add((int)dr["ID"]);
                                    }
                                }
                            }
                        }

                        // When the symbol file owner has a .pcd or .pcx extension, each symbol's
                        // text DB data is loaded before the export. Modify events are switched off
                        // around the load and the modified flag is reset, so this preparation does
                        // not mark the database as changed. A failed load plays the Hand system
                        // sound, and the loop goes on with the next symbol.
                        foreach (int iSym in SymbolList)
                        {
                            if (String.Compare(System.IO.Path.GetExtension(m_Symbols.FOwner), ".pcd", StringComparison.OrdinalIgnoreCase) == 0 ||
                                String.Compare(System.IO.Path.GetExtension(m_Symbols.FOwner), ".pcx", StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                //38899
                                m_DB.DisableModifyEvent = true;
                                if (!GetTextDBData(iSym)) SystemSounds.Hand.Play();
                                //38899
                                m_DB.SetModified(false);
                                m_DB.DisableModifyEvent = false;
                            }
                        }

                        // An empty list, for example a selection made only of ROOT or new rows, is
                        // reported as nothing to export, and no dialog is opened.
                        if (SymbolList.Count == 0)
                            m_DB.AddSymbolError(0, "", languageManager.GetMessage("@NOTHINGTOEXPORT"), 6401);
                        else
                        {
                            // The plugin list is loaded lazily on first use, from the folder of
                            // the executing assembly, and then cached in FPlugins for later
                            // imports and exports.
                            if (FPlugins == null)
                                FPlugins = SymbolPluginHelpers.LoadPluginList(System.IO.Path.GetFullPath(Assembly.GetExecutingAssembly().Location));

                            // With no plugins loaded, the export ends silently, because there is
                            // no file format to offer.
                            if (FPlugins.Count > 0)
                            {
                                SaveFileDialog dlg = new SaveFileDialog();
                                dlg.Title = languageManager.GetMessage("@EXPORTSYMS");
                                // The filter list is built from the plugins. The previously chosen
                                // filter index is restored from m_iExportFilter, and the dialog
                                // starts in the folder of the database owner.
                                dlg.Filter = SymbolPluginHelpers.CreateExtensionList(FPlugins, true);
                                //38899
                                dlg.InitialDirectory = System.IO.Path.GetDirectoryName(m_DB.GetOwner());
                                //38899
                                dlg.FilterIndex = m_iExportFilter; 

                                if (dlg.ShowDialog() == DialogResult.OK)
                                {
                                    try
                                    {
                                        m_iExportFilter = dlg.FilterIndex;
                                        // The plugin is picked from the chosen file name's
                                        // extension. If no plugin matches, nothing is written and
                                        // no error is raised.
                                        ISymbolDBHandler importer = SymbolPluginHelpers.GetImporterFromFile(FPlugins, dlg.FileName);
                                        if (importer != null)
                                        {
                                            // An existing target file is deleted first, so the
                                            // plugin always writes a fresh file.
                                            if (File.Exists(dlg.FileName)) File.Delete(dlg.FileName);

                                            // If the save fails, each error the plugin collected
                                            // is shown to the user in its own message box.
                                            if (!importer.SaveFileFromID(dlg.FileName, m_DB, m_Symbols, SymbolList))
                                            {
                                                StErrorMessage ErrMsg = new StErrorMessage();
                                                for (int n = 0; n < importer.GetErrorCount(); n++)
                                                {
                                                    importer.GetErrorMessage(n, ref ErrMsg);
                                                    MessageBox.Show(ErrMsg.Description);
                                                }
                                            }
                                            else
                                            {
                                                // After a successful save, any messages the plugin
                                                // still holds are written to the symbol error list
                                                // with their module file name and error ID instead
                                                // of being shown as pop-ups.
                                                StErrorMessage ErrMsg = new StErrorMessage();
                                                for (int n = 0; n < importer.GetErrorCount(); n++)
                                                {
                                                    importer.GetErrorMessage(n, ref ErrMsg);
                                                    m_DB.AddSymbolError(0, Path.GetFileName(ErrMsg.Module), ErrMsg.Description, ErrMsg.ErrorID);
                                                }
                                            }
                                        }
                                    }
                                    catch (Exception exc)
                                    {
                                        m_DB.AddSymbolError(0, Path.GetFileName(dlg.FileName), exc.Message, 6403);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                m_DB.AddSymbolError(0, "", ex.Message, 6401);
            }
        }

        /// <summary>
        /// Adds to p_SymList the IDs of all symbols whose GroupID is p_GrID, searching every table
        /// in m_Tables except "Table0". Subgroups found in a table are then searched recursively
        /// with the same filter, so symbols at any depth are collected. Only rows with New equal to
        /// 0 are taken. An ID already in the list is not added again.
        /// </summary>
        private void AddSymbolsInGroup(int p_GrID, List<int> p_SymList, bool bOnlyUserSymbols)
        {
            // Builds a DataTable.Select expression; for example, group 12 gives "GroupID = 12".
            string sFilter = String.Format("GroupID = {0}", p_GrID.ToString());
            List<int> GroupList = new List<int>();
            DataRow[] rRows;
            string sFullname;
            foreach (System.Object t in m_Tables)
            {
                DataTable Tab = (DataTable)t;
                if (Tab.TableName != "Table0")
                {
                    rRows = Tab.Select(sFilter);
                    if (rRows.Length > 0)
                    {
                        foreach (DataRow r in rRows)
                        {
                            // Group rows are only collected here; they are recursed into after the
                            // current table's rows have been scanned.
                            if ((int)r["New"] == 0)
                            {
                                if (r["Type"].ToString() == "GROUP")
                                    GroupList.Add((int)r["GrID"]);
                                else if (!p_SymList.Contains((int)r["ID"]))
                                {
                                    sFullname = r["FullName"].ToString();
                                    // Applies the same PcdIsSymbolValid filter as the export
                                    // routine, so symbols reached through groups follow the same
                                    // rule as symbols selected directly.
                                    if (!bOnlyUserSymbols || Sasm52.PcdIsSymbolValid(sFullname, true) == 0)
                                        p_SymList.Add((int)r["ID"]);
                                }
                            }
                        }

                        foreach (int iGrID in GroupList)
                            AddSymbolsInGroup(iGrID, p_SymList, bOnlyUserSymbols);
                    }
                }
            }
        }


        /// <summary>
        /// Imports sFile into the live symbol table. The file is read into a temporary database
        /// first, each imported row is checked for name and address collisions, and the results are
        /// collected in UpdateSymbolList as (imported row, existing row or null) pairs. The pairs
        /// are applied only after the loop, so cancelling a collision prompt clears the list and
        /// leaves the live table untouched. Returns false if the options dialog is cancelled or an
        /// address-collision prompt is cancelled. If no plugin matches the file, nothing happens
        /// and true is returned.
        /// </summary>
        public bool ImportSymbolFile(string sFile)
        {
            bool bOK = true;
            int cErrors = 0;

            if (FPlugins == null)
                FPlugins = SymbolPluginHelpers.LoadPluginList(System.IO.Path.GetFullPath(Assembly.GetExecutingAssembly().Location));

            ISymbolDBHandler importer = SymbolPluginHelpers.GetImporterFromFile(FPlugins, sFile);

            if (importer != null)   // if null then the file could not be open?
            {
                // The options dialog is shown before any state is changed, so cancelling it
                // returns at once without needing the cleanup in the finally block.
                FrmImport Options = new FrmImport();

                // load options
                ImportOptions importSettings = new ImportOptions();

                Options.SetOptions(importSettings);
                if (Options.ShowDialog() != DialogResult.OK)
                {
                    // user cancelled
                    return false;
                }


                // Close and change notifications stay off while the import runs; they are turned
                // back on at the end of the method, also if an exception is thrown.
                m_DB.EnableCloseSymbolChanged = false;
                // Collects the IDs of added and updated symbols. The list is cleared again at the
                // end if it holds more than ten entries.
                m_lSelectSymbols.Clear();

                // FieldList names the columns that are compared and copied, built from the
                // importSettings flags. FullName is always included because it is the key used to
                // match symbols.
                List<string> FieldList = new List<string>();
                FieldList.Add("FullName");
                if (importSettings.UpdateType)
                    FieldList.Add("Type");
                if (importSettings.UpdateAddress)
                    FieldList.Add("Expression");
                if (importSettings.UpdateComment)
                    FieldList.Add("Comment");
                if (importSettings.UpdateTag)
                    FieldList.Add("Tags");
                if (importSettings.UpdateScope)
                    FieldList.Add("ScopeID");
                if (importSettings.UpdateContent)
                {
                    FieldList.Add("InitValue");
                    FieldList.Add("TextFormat");
                    FieldList.Add("Size");
                }

                Cursor = Cursors.WaitCursor;
                m_DB.SendToStatusBar("WORKING", false);

                // Painting, grid updates and tree updates are suspended for the bulk changes. The
                // finally block below turns them back on.
                GetGrid().FreezePaint = true;
                GetGrid().BeginUpdate();

                SetUpdateTree(false);
                try
                {
                // A separate database receives the file's contents, so the imported rows can be
                // compared with the live table before anything in it changes.
                SymbolDataBase myDB = new SymbolDataBase();
                myDB.Init(true);
                myDB.EnableUpdate(false);

                //40513
                importer.OptionFlag |= 16384;
                importer.OpenFile(sFile, myDB);

                myDB.EnableUpdate(true);

                StErrorMessage ErrMsg = new StErrorMessage();
                // Each error reported by the importer is turned into message text by the temporary
                // database, sent to the main database, and counted. The count decides which status
                // message is shown at the end.
                for (int i = 0; i < importer.GetErrorCount(); i++)
                {
                    importer.GetErrorMessage(i, ref ErrMsg);
                    string sErr = myDB.GetErrorMessage(ErrMsg.ErrorID, ErrMsg.Description);
                    m_DB.SendErrorMessageString(ErrMsg.ErrorID, sErr, true);
                    cErrors++;
                }

                // The imported symbols are read from the temporary database's data set; its
                // SymbolTable drives the comparison loop.
                Symbols importSyms = (Symbols)myDB.GetDataSet();

                List<DataRowPair> UpdateSymbolList = new List<DataRowPair>();

                ImportForm dlg = new ImportForm();
                dlg.ShowInTaskbar = false;
                // type1Action is the decision for the current row. type2Action keeps the choice
                // for name collisions and type3Action the choice for address collisions; Prompt
                // means the user is asked. When CheckCollision is off, address collisions are
                // added without a prompt.
                ImportAction type1Action = ImportAction.Skip;
                ImportAction type2Action = ImportAction.Prompt;
                ImportAction type3Action = ImportAction.Prompt;
                Options.GetOptions(ref importSettings);
                if (!importSettings.CheckCollision)
                    type3Action = ImportAction.Add;

                List<int> lUpdateSym = new List<int>();

                // Holds the name of the first field found to differ, or "DB Content". It is passed
                // to the collision dialog.
                string sType4 = null;

                int iTotal = importSyms.SymbolTable.Rows.Count;
                foreach (DataRow dr in importSyms.SymbolTable.Rows)
                {
                    frmUpdateSymbols.Update();

                    // Name matching runs only when the live table has rows and the imported row
                    // has a full name. Single quotes are doubled for the Select expression; for
                    // example, A'B becomes 'A''B'.
                    if (m_Symbols.SymbolTable.Rows.Count > 0 && dr["FullName"].ToString().Length > 0)
                    {
                        DataRow[] drand = m_Symbols.SymbolTable.Select(String.Format("FullName LIKE '{0}'", dr["FullName"].ToString().Replace("'", "''")));
                        if (drand.Length > 0)
                        {
                            // if the item that was found was deleted, set the deleted flag to false
                            if ((int)drand[0]["Deleted"] == 1)
                            {
                                // A match that was deleted is always updated, with no prompt. The
                                // update below also clears its deleted flag.
                                type1Action = ImportAction.Update;
                            }
                            else
                            {
                                bool bSame = true;
                                foreach (string Field in FieldList)
                                {
                                    // Fields are compared case-insensitively as strings. The first
                                    // differing field ends the check and is stored in sType4.
                                    if (String.Compare(dr[Field].ToString(), drand[0][Field].ToString(), StringComparison.OrdinalIgnoreCase) != 0)
                                    {
                                        // ignore scope change if it is an sfc file, the delphi version did not allow scopechanges for .sfc
                                        if (String.Compare(Field, "ScopeID")!=0 ||
                                            !(m_DB.m_DataSet.FOwner.EndsWith(".sfc", StringComparison.InvariantCultureIgnoreCase) && (int)drand[0][Field]==2))
                                        {
                                            bSame = false;
                                            sType4 = Field;
                                            break;
                                        }
                                    }
                                }

                                if (bSame)
                                {
                                    // only need to check the type 2 values if the type1 already OK
                                    string type = dr["Type"].ToString();
                                    // For DB types, when content updates are enabled, the ordered
                                    // DB item texts of the imported and the existing symbol are
                                    // also compared, this time case-sensitively. The imported ID
                                    // is looked up in the temporary database and the existing ID
                                    // in the main one.
                                    if (importSettings.UpdateContent && (type == "DB" || type == "RAM DB" || type == "DB RAM"))
                                    {
                                        string sWhere;
                                        sWhere = String.Format("SymbolID={0}", (int)dr["ID"]);
                                        string sNew = myDB.GetDBItems(sWhere, "Index ASC");
                                        sWhere = String.Format("SymbolID={0}", (int)drand[0]["ID"]);
                                        string sOld = m_DB.GetDBItems(sWhere, "Index ASC");
                                        bSame = (String.Compare(sNew, sOld, false) == 0);

                                        if (!bSame)
                                            sType4 = "DB Content";
                                    }
                                    // An identical symbol is skipped, so re-importing an unchanged
                                    // file changes nothing.
                                    if (bSame)
                                        type1Action = ImportAction.Skip;
                                }

                                if (!bSame)
                                {
                                    // collison, ask user what to do, unless already performed for all
                                    if (type2Action == ImportAction.Prompt)
                                    {
                                        // The dialog shows the existing and the imported symbol as
                                        // "name scope type expression ;comment". Scope is shown as
                                        // Public, External or Local, and the comment part is empty
                                        // when there is no comment.
                                        dlg.SetSymbols(String.Format("{0} {1} {2} {3} {4}",
                                            drand[0]["FullName"],
                                            (int)drand[0]["ScopeID"] == (int)SymbolScopeID.sGlobalValue ? "Public" :
                                                (int)drand[0]["ScopeID"] == (int)SymbolScopeID.sExtern ? "External" : "Local"                       ,
                                            drand[0]["Type"],
                                            drand[0]["Expression"],
                                            string.IsNullOrEmpty(drand[0]["Comment"].ToString()) ? "" : ";" + drand[0]["Comment"].ToString()),

                                            String.Format("{0} {1} {2} {3} {4}",
                                            dr["FullName"],
                                            (int)dr["ScopeID"] == (int)SymbolScopeID.sGlobalValue ? "Public" :
                                                (int)dr["ScopeID"] == (int)SymbolScopeID.sExtern ? "External" : "Local",
                                            dr["Type"],
                                            dr["Expression"],
                                            string.IsNullOrEmpty(dr["Comment"].ToString()) ? "" : ";" + dr["Comment"].ToString()),
                                        true, false, sType4);
                                        // The wait cursor is swapped for the default cursor while
                                        // the dialog is up and restored after a Yes answer.
                                        Cursor = Cursors.Default;
                                        if(dlg.ShowDialog()==DialogResult.Yes)
                                        {
                                            Cursor = Cursors.WaitCursor;
                                            type1Action = dlg.DoAction;
                                            if (dlg.DoItForAll)
                                                type2Action = type1Action;

                                            // DoItForAll is reset so the next dialog opens with
                                            // the option unticked, even though a remembered choice
                                            // may already stop later prompts.
                                            dlg.DoItForAll = false;
                                        }
                                        else
                                        {
                                            // Any other answer clears the pending list and leaves
                                            // the loop, so no queued change is applied.
                                            UpdateSymbolList.Clear();
                                            type1Action = ImportAction.Skip;

                                            // if user canceled out - need to stop processing
                                            break;
                                        }
                                    }
                                    else
                                    {
                                        // A remembered choice from an earlier "for all" answer is
                                        // reused without asking.
                                        type1Action = type2Action;
                                    }
                                }
                            }

                            // A name match ends here for Update and Skip. Any other action falls
                            // through to the address check and add logic below.
                            if (type1Action == ImportAction.Update)
                            {
                                UpdateSymbolList.Add(new DataRowPair(dr, drand[0]));
                                continue;
                            }
                            else if (type1Action == ImportAction.Skip)
                            {
                                continue;
                            }
                        }
                    }

                    // The address collision check runs only for rows that may be added. It needs a
                    // non-empty table and a non-empty expression, and it skips K, CONST and block
                    // types.
                    if (importSettings.AddNew && m_Symbols.SymbolTable.Rows.Count > 0 &&
                        dr["Expression"].ToString().Length > 0 &&
                        String.Compare(dr["Type"].ToString(), "K", StringComparison.OrdinalIgnoreCase) != 0 &&
                        String.Compare(dr["Type"].ToString(), "CONST", StringComparison.OrdinalIgnoreCase) != 0 &&
                        !m_Symbols.FBlockTypes.Contains(dr["Type"].ToString()))
                    {
                        try
                        {
                            // The scanner is created once and reused for later rows and later
                            // imports.
                            if (m_scanner == null)
                                m_scanner = new Scanner();
                            string addy = string.Empty;
                            m_scanner.StartStringScan(dr["Expression"].ToString());

                            // Only the first token of the expression is used as the address.
                            switch (m_scanner.NextToken())
                            {
                                // these token contain no address
                                case ScannerToken.UNKNOWN:
                                case ScannerToken.ILLEGALCHAR:
                                    // add empty address, causing mismatch or conflict dependent on options
                                    break;
                                default:
                                    // The address is the first token's text; for example, an
                                    // expression whose first token is X gives "X".
                                    addy = m_scanner.sLine.Substring(m_scanner.StartIndex, m_scanner.TokenLength);
                                    break;
                            }

                            // An empty address, from an unknown or illegal first token, goes
                            // straight to the add queue with no conflict check.
                            if (addy.Length > 0)
                            {
                                // Finds live symbols of the same type whose expression is exactly
                                // the address or begins with the address and a space. With address
                                // X, this matches "X" and "X 5" but not "X5".
                                DataRow[] drand = m_Symbols.SymbolTable.Select(String.Format("Type LIKE '{0}' AND (Expression LIKE '{1} *' OR Expression LIKE '{1}')", dr["Type"].ToString().Replace("'", "''"), addy.Replace("'", "''")));

                                if (drand.Length > 0)
                                {
                                    // The address dialog is opened with different flags and only
                                    // shows name, type and expression. Its "for all" answer is
                                    // stored in type3Action.
                                    if (type3Action == ImportAction.Prompt)
                                    {
                                        // collison, ask user what to do
                                        dlg.SetSymbols(String.Format("{0} {1} {2}", drand[0]["FullName"], drand[0]["Type"], drand[0]["Expression"]), String.Format("{0} {1} {2}", dr["FullName"], dr["Type"], dr["Expression"]), false, true, null);
                                        Cursor = Cursors.Default;
                                        if(dlg.ShowDialog() == DialogResult.Yes)
                                        {
                                            Cursor = Cursors.WaitCursor;
                                            type1Action = dlg.DoAction;
                                            if (dlg.DoItForAll)
                                                type3Action = type1Action;

                                            dlg.DoItForAll = false;
                                        }
                                        else
                                        {
                                            // Cancelling here clears the queue, marks the import
                                            // as failed and leaves the loop.
                                            UpdateSymbolList.Clear();
                                            type1Action = ImportAction.Skip;
                                            // if user canceled out - need to stop processing
                                            bOK = false;
                                            break;
                                        }
                                    }
                                    else
                                    {
                                        type1Action = type3Action;
                                    }

                                    // Update overwrites the existing conflicting row, Add inserts
                                    // the imported row beside it, and Skip queues nothing.
                                    if (type1Action == ImportAction.Update)
                                    {
                                        UpdateSymbolList.Add(new DataRowPair(dr, drand[0]));
                                    }
                                    else if (type1Action == ImportAction.Add)
                                    {
                                        UpdateSymbolList.Add(new DataRowPair(dr, null));
                                    }
                                }
                                else
                                {
                                    UpdateSymbolList.Add(new DataRowPair(dr, null));
                                }
                            }
                            else
                                UpdateSymbolList.Add(new DataRowPair(dr, null));

                            // Each path above has already queued the row or decided to skip it, so
                            // the general add below is not reached for this row.
                            continue;
                        }
                        catch (System.Exception ex)
                        {
                            // A failure while scanning or selecting is traced and only drops this
                            // row; the import carries on.
                            System.Diagnostics.Trace.WriteLine(ex.Message);
                            continue;
                        }
                    }

                    // add it
                    if (importSettings.AddNew)
                        UpdateSymbolList.Add(new DataRowPair(dr, null));
                }

                // save previous entries
                foreach (DataRowPair pair in UpdateSymbolList)
                {
                    string cWhere = String.Format("SymbolID={0}", (int)pair.dr["ID"]);
                    string DBText = myDB.GetDBItems(cWhere, "Index ASC");

                    pair.dr["PreviousName"] = DBText;
                }

                Cursor = Cursors.WaitCursor;

                DataRow drfind = null;

                // New rows get sort indexes above the current last one; for example, a last index
                // of 500 and an imported ID of 3 gives 503.
                int iNewSortIndex = m_Symbols.GetLastSortIndex(-2);
                foreach (DataRowPair pair in UpdateSymbolList)
                {
                    drfind = pair.drExisting;
                    int id;
                    // A null existing row means a new symbol. The FieldList columns are copied
                    // through SetRowField.
                    if (drfind == null)
                    {
                        // add
                        DataRow myRow;

                        myRow = m_Symbols.SymbolTable.NewRow();

                        foreach (string Field in FieldList)
                        {
                            m_DB.SetRowField(m_Symbols, m_Symbols.SymbolTable, ref myRow, pair.dr[Field].ToString(), Field);
                        }
                        m_DB.SetRowField(m_Symbols, m_Symbols.SymbolTable, ref myRow, (iNewSortIndex + (int)pair.dr["ID"]).ToString(), "SortIndex");
                        m_Symbols.SymbolTable.Rows.Add(myRow);
                        // ID and SortID are read only after Rows.Add, and SortID copies the
                        // SortIndex just set.
                        myRow["SortID"] = myRow["SortIndex"];
                        id = (int)myRow["ID"];
                        m_lSelectSymbols.Add(id);
                        // Only newly added symbols are recorded for the CheckSymbol pass after the
                        // loop.
                        lUpdateSym.Add(id);
                    }
                    else
                    {
                        // Only fields that differ, compared case-insensitively, are written back
                        // to the existing row.
                        foreach (string Field in FieldList)
                        {
                            if (String.Compare(pair.dr[Field].ToString(), drfind[Field].ToString(), StringComparison.OrdinalIgnoreCase) != 0)
                            {
                                m_DB.SetRowField(m_Symbols, m_Symbols.SymbolTable, ref drfind, pair.dr[Field].ToString(), Field);
                            }
                        }

                        // if the item that was found was deleted, set the deleted flag to false
                        if ((int)drfind["Deleted"] == 1)
                        {
                            // Reviving a deleted symbol also clears the deleted state of its
                            // group, so the symbol becomes visible again.
                            drfind["Deleted"] = 0;
                            // set group to not deleted 32657
                            m_Symbols.ResetGroupDeleted((int)drfind["GroupID"]);
                        }
                        id = (int)drfind["ID"];
                        m_lSelectSymbols.Add(id);
                    }


                    // When DB items were carried over, the target symbol's items are deleted and
                    // rebuilt from the imported text.
                    if (pair.dr["PreviousName"] != System.DBNull.Value)
                    {
                        if (((string)pair.dr["PreviousName"]).Length > 0)
                        {
                            string cWhere = String.Format("SymbolID={0}", id);
                            m_DB.DeleteDBItem(cWhere);
                            string previous = (string)pair.dr["PreviousName"];
                            StringBuilder sb = new StringBuilder();

                            // The text has one item per line. Each line with exactly seven
                            // tab-separated parts is kept; other lines are dropped.
                            string[] sSubStr = previous.Split(new char[] { '\n' });
                            // parse returned items to update the table

                            foreach (string entry in sSubStr)
                            {
                                string[] items = entry.Split(new char[] { '\t' });
                                if (items.Length == 7)
                                {
                                    // The second part is replaced with the target symbol's ID, so
                                    // the items belong to the live symbol rather than to the
                                    // imported ID.
                                    items[1] = id.ToString();

                                    for (int i = 0; i < 7; i++)
                                    {
                                        sb.Append(items[i]);
                                        if (i < 6) sb.Append('\t');
                                        else
                                        {
                                            string sClaimed = string.Empty;
                                            // A complete line ends with a newline and is formatted
                                            // with the DB items format string. If formatting
                                            // throws, the error goes to ShowErrorMsgEvent and the
                                            // item is left out because sClaimed stays empty.
                                            sb.Append('\n');
                                            //38814
                                            try
                                            {
                                                sClaimed = SymbolDataBase.SCreateFormattedString(SymbolDataBase.GetDBItemsFormatString(), sb.ToString());
                                            }
                                            catch (Exception exf)
                                            {
                                                if (ShowErrorMsgEvent != null)
                                                    ShowErrorMsgEvent(id.ToString(), exf.Message);
                                            }
                                            //38814
                                            if (sClaimed.Length > 0)
                                                m_DB.AddDBItem(sClaimed);
                                            // The builder is cleared so the next line starts
                                            // empty.
                                            sb.Length = 0;
                                        }
                                    }
                                }

                            }
                        }

                        // The scratch value is cleared after use.
                        pair.dr["PreviousName"] = DBNull.Value;
                    }
                }

                foreach (int iSym in lUpdateSym)
                {
                    // Each newly added symbol is checked once, after all rows have been written.
                    m_Symbols.CheckSymbol(iSym, false);
                }

                Cursor = Cursors.Default;
                // The status message depends on whether the file had any rows and whether the
                // importer reported errors: IMPORTDONE or IMPORTERRORS when it had rows,
                // IMPORTNOTHING or IMPORTFAILED when it had none.
                if (iTotal > 0)
                {
                    if (cErrors > 0)
                        m_DB.SendToStatusBar("IMPORTERRORS", true);
                    else
                        m_DB.SendToStatusBar("IMPORTDONE", false);
                }
                else
                {
                    if (cErrors > 0)
                        m_DB.SendToStatusBar("IMPORTFAILED", true);
                    else
                        m_DB.SendToStatusBar("IMPORTNOTHING", false);
                }

                // Imports touching more than ten symbols leave no selection list.
                if (m_lSelectSymbols.Count > 10) m_lSelectSymbols.Clear();
                }
                finally
                {
                    // Runs on success, on cancel inside the loop and on exceptions. It restores
                    // the cursor, painting, tree updates and change notifications, and forces a
                    // repaint.
                    Cursor = Cursors.Default;
                    GetGrid().FreezePaint = false;
                    GetGrid().EndUpdate();

                    SetUpdateTree(true);
                    GetGrid().Invalidate();
                    m_DB.EnableCloseSymbolChanged = true;
                }
            }

            return bOK;
        }
        #endregion

        /// <summary>
        /// Open edits are closed before the tree view is toggled. The argument is true when the
        /// tree button is unchecked.
        /// </summary>
        private void tbTree_Click(object sender, EventArgs e)
        {
            if (ShowTreeEvent != null)
            {
                CloseEditing();
                ShowTreeEvent(tbTree.CheckState == CheckState.Unchecked);
            }
        }

        /// <summary>
        /// Each find-in menu item is enabled only while its column is visible, which is checked
        /// every time the drop-down opens.
        /// </summary>
        private void tbAdvanced_DropDownOpening(object sender, EventArgs e)
        {
            mnuFindInAddress.Enabled = !gdbSyms.Model.Cols.Hidden["Address"];
            mnuFindInComment.Enabled = !gdbSyms.Model.Cols.Hidden["Comment"];
            mnuFindInTag.Enabled = !gdbSyms.Model.Cols.Hidden["Tags"];
            mnuFindInExpression.Enabled = !gdbSyms.Model.Cols.Hidden["Expression"];
        }

        private void selectAllToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SelectAll();
        }

        /// <summary>
        /// F3 searches forward, and Shift+F3 searches backward. Return adds the text to the top of
        /// the search history if it is not already there, then searches forward.
        /// </summary>
        private void tsFind_KeyDown_1(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.F3)
            {
                if (e.Modifiers == Keys.Shift)
                    FindPrev(tsFind.Text);
                else
                    FindNext(tsFind.Text);
            }
            else if (e.KeyCode == Keys.Return)
            {
                if (!tsFind.Items.Contains(tsFind.Text))
                    tsFind.Items.Insert(0, tsFind.Text);

                this.FindNext(tsFind.Text);
            }
        }

        private void tsFind_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Marking the Return character as handled stops the control from processing it
            // further; the search itself was started in the KeyDown handler.
            char ch = e.KeyChar;
            // eat up RETURN key
            if (ch == '\r')
                e.Handled = true;
        }

        private void tsExpand_Click(object sender, EventArgs e)
        {
            ExpandItems();
        }

        /// <summary>
        /// Toggles between a fully expanded tree and a tree showing only the root level, based on
        /// the tsExpand state. The method does nothing in list view.
        /// </summary>
        public void ExpandItems()
        {
            if (gdbSyms.m_bListView)
                return;         // no actions for listview

            Cursor.Current = Cursors.WaitCursor;
            if (tsExpand.CheckState == CheckState.Checked)
            {
                // m_bUserCollapse is false during CollapseAll so that the collapse is not treated
                // as a user action, and it is set back to true afterwards.
                m_bUserCollapse = false;
                gdbSyms.CollapseAll();
                m_bUserCollapse = true;
                ExpandRoot();
                tsExpand.CheckState = CheckState.Unchecked;
            }
            else
            {
                ExpandAll();
                tsExpand.CheckState = CheckState.Checked;
            }

            GridCurrentCell cc = gdbSyms.CurrentCell;
            // Row 1, column 2 is used when there is no current cell.
            int r = 1;
            int c = 2;
            if (cc != null)
            {
                r = cc.RowIndex;
                c = cc.ColIndex;
            }

            if (c > 0 && r > 0)
            {
                // force rendering of the list to update the scrollbar position
                gdbSyms.ScrollCellInView(r+10, c);
                // Scrolling ten rows past the current cell and then back to it makes the grid
                // re-render and update its scrollbar after the expand or collapse.
                gdbSyms.ScrollCellInView(r, c);
            }
            Cursor.Current = Cursors.Default;
        }

        /// <summary>
        /// The help file list is read from settings on every call before the topic is shown.
        /// </summary>
        private void helpToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // 39698
            helpMan.HelpFiles = Properties.Settings.Default.HelpFile;
            helpMan.ShowTopic(this, "Overview_TE");
        }

        private void editDataToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Assumes there is a current cell; its row decides which symbol's data is edited.
            ShowEditDataForSelectedLine(gdbSyms.CurrentCell.RowIndex);
        }

        /// <summary>
        /// Opens the data editor only when the row's Address parses as an integer. An empty address
        /// plays the Hand sound, and a non-empty address that does not parse does nothing.
        /// </summary>
        private void ShowEditDataForSelectedLine(int iRowIndex)
        {
            DataRow dr = gdbSyms.GetDataRow(iRowIndex);

            if (dr != null)
            {
                if (dr["Address"] != DBNull.Value && dr["Address"].ToString().Length > 0)
                {
                    int iAddr;
                    if (Int32.TryParse(dr["Address"].ToString(), out iAddr))
                    {
                        ShowEditData(dr["Type"].ToString(), iAddr);
                        return;
                    }
                }
                else
                    SystemSounds.Hand.Play();
            }
        }

        /// <summary>
        /// The edit data window is created on first use and reused afterwards. It receives the
        /// project, symbol type, address and connection.
        /// </summary>
        private void ShowEditData(string p_type, int p_address)
        {
            if (m_EditDlg == null)
                m_EditDlg = new EditData();

            //38844
            m_EditDlg.ShowEditData(m_Symbols.m_sProject, p_type, p_address, m_DB.cPCDCONN);
        }

        private void cmnuEdit_Opening(object sender, CancelEventArgs e)
        {
            // Copy, paste and cut follow what the current cell's renderer allows, and delete is
            // always enabled.
            cmnuCopy.Enabled = gdbSyms.CurrentCell.Renderer.CanCopy();
            cmnuPaste.Enabled = gdbSyms.CurrentCell.Renderer.CanPaste();
            cmnuCut.Enabled = gdbSyms.CurrentCell.Renderer.CanCut();
            cmnuDelete.Enabled = true;
        }

        private void filterToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The filter form is loaded with the current filter and shown modally; its result is
            // not checked here.
            ViewPropForm FilterForm = new ViewPropForm();
            FilterForm.SetFilter(m_Filter);

            FilterForm.ShowDialog();
        }

        // 43346 indexing low priority
        private bool CanIndexSelectedSymbols()
        {
            List<DataRow> dr;
            dr = GetSelectedDataRows(false, true);
            if (dr.Count < 1)
                return false;

            List<int> liSym = new List<int>();
            foreach (DataRow drow in dr)
            {
                if (drow!=null &&
                    (int)drow["New"] == 0 &&
                    drow["Type"].ToString() != "ROOT" &&
                    drow["Name"].ToString().Length > 0 &&
                    !drow["Name"].ToString().Contains("$")  &&
                    !drow["Name"].ToString().Contains("#") )
                {
                    liSym.Add((int)drow["ID"]);
                }
            }

            return (liSym.Count > 0);
        }
        // 43346 
        private void indexingToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Does nothing unless the active selection range is non-empty. Table updates are
            // suspended, and an all-symbols undo step is set before any field is indexed.
            if (!gdbSyms.Selections.Ranges.ActiveRange.IsEmpty)
            {
                m_Symbols.SetUpdate(false);
                m_Symbols.SetUndoStep(UndoStep.AllSymbols);

                GridRangeInfoList rangeList = gdbSyms.Selections.Ranges;
                for (int i = 0; i < rangeList.Count; i++)
                {
                    GridRangeInfo range = rangeList[i];
                    DataRow dr;
                    // A row selection indexes the Name field of every row in the range.
                    if (range.IsRows)
                    {
                        for (int iRow = range.Top; iRow <= range.Bottom; iRow++)
                        {
                            dr = gdbSyms.GetDataRow(iRow);
                            IndexField(dr, "Name");
                        }
                    }
                    else
                    {
                        int iCol,iRow;
                        int iField;
                        string cField;
                        if (range.GetFirstCell(out iRow, out iCol))
                        {
                            dr = gdbSyms.GetDataRow(iRow);

                            // For a cell selection, each grid column is mapped to its bound field,
                            // and cells with no bound field (index -1) are skipped.
                            iField = gdbSyms.Binder.ColIndexToField(iCol);
                            if (iField > -1)
                            {
                                cField = gdbSyms.GridBoundColumns[iField].MappingName;

                                IndexField(dr,cField);
                            }
                        }

                        while (range.GetNextCell(ref iRow, ref iCol))
                        {
                            dr = gdbSyms.GetDataRow(iRow);
                            iField = gdbSyms.Binder.ColIndexToField(iCol);
                            if (iField <= -1)
                                continue;

                            cField = gdbSyms.GridBoundColumns[iField].MappingName;
                            
                            IndexField(dr,cField);
                        }
                    }
                }
                // Table updates are turned back on after all ranges have been processed.
                m_Symbols.SetUpdate(true);
            }
        }
    }
}
