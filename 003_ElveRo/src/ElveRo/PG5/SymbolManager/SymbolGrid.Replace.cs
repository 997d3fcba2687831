/*
 * Implements the symbol grid's bulk edits on selected rows, a modeless find-and-replace dialog,
 * and a message posted to another process's window. GetSelectedDataRows gathers the selected grid
 * rows, and GetSymbolsFromGroup expands group rows recursively into symbol IDs; the pregroup and
 * align commands then rewrite FullName or Expression through m_DB.SetRowField after setting an
 * undo step. The find dialog is created once, wired to Find, Replace and Replace All handlers, and
 * hidden instead of closed, while m_sFind and m_sReplace keep its texts between showings. Each
 * handler calls FindStrItem, which replaces in the current cell first and then scans forward,
 * using FindInStr, SearchClass or ReplaceEx. m_bSearchRestart is shared by Find and Replace: after
 * one of them reaches the end, the next search starts again at the first data row.
 */
namespace ElveRo.PG5.SymbolManager
{
  using System;
  using System.Collections.Generic;
  using System.Collections;
  using System.Data;
  using System.Globalization;
  using System.Media;
  using System.Windows.Forms;
  using System.Text.RegularExpressions;
  using System.Text;
  using System.Reflection;
  using System.Runtime.InteropServices;

  using Syncfusion.Windows.Forms.Grid;

  using ElveRo.PG5.SymbolDB;
  using System.Diagnostics;

  /// <summary>
  ///   User control with symbol tables.
  /// </summary>
  public partial class SymbolGrid : UserControl
  {
    /// <summary>
    ///   Mark the given field of a symbol or group with '#'
    /// </summary>
    private void IndexField(DataRow p_dr, string p_sColumn)
    {
      // Only stored rows (New is 0) that are not the ROOT row are touched. The marker is written
      // into the SymbolTable or GroupTable row found by ID, not into the grid row itself.
      if (p_dr != null &&
          (int)p_dr["New"] == 0 &&
          p_dr["Type"].ToString() != "ROOT")
      {
        // A text that already holds '#' or '$' is left alone. The same test is repeated on the
        // table row, so calling this twice never gives "Name##".
        if (p_sColumn == "Name" && !p_dr["Name"].ToString().Contains("#") && !p_dr["Name"].ToString().Contains("$"))
        {
          // Names are marked for symbols and groups alike, whereas Expression and Comment below
          // are marked only for symbols.
          if (p_dr["Type"].ToString() != "GROUP")
          {
            DataRow symbol = m_Symbols.SymbolTable.FindByID((int)p_dr["ID"]);
            // An empty name stays empty instead of becoming "#".
            if (symbol != null && symbol["Name"].ToString().Length > 0 && !symbol["Name"].ToString().Contains("#") && !symbol["Name"].ToString().Contains("$"))
            {
              symbol["Name"] = string.Format("{0}#", symbol["Name"].ToString());
            }
          }
          else
          {
            DataRow group = m_Symbols.GroupTable.FindByID((int)p_dr["GrID"]);
            if (group != null && group["Name"].ToString().Length > 0 && !group["Name"].ToString().Contains("#") && !group["Name"].ToString().Contains("$"))
            {
              group["Name"] = string.Format("{0}#", group["Name"].ToString());
            }
          }
        }
        else
        {
          if (p_dr["Type"].ToString() != "GROUP")
          {
            // The expression is split by Symbols.GetAddressSizeValue and rebuilt with "+#" after
            // the address value; if parsing fails, the expression is left unchanged.
            if (p_sColumn == "Expression" && !p_dr["Expression"].ToString().Contains("#") && !p_dr["Expression"].ToString().Contains("$"))
            {
              DataRow symbol = m_Symbols.SymbolTable.FindByID((int)p_dr["ID"]);

              if (symbol != null)
              {
                int iAdrValue = 0;
                string sObject = null;
                string sSize = null;
                string sDevice = null;
                if (p_dr["Expression"].ToString().Length > 0)
                {
                  if (Symbols.GetAddressSizeValue(p_dr["Expression"].ToString(), ref iAdrValue, ref sObject, ref sSize, ref sDevice))
                  {
                    // Example: address value 10, object "R", empty size and device gives "10+#
                    // [R]"; each non-empty part is added after a single space.
                    StringBuilder sb = new StringBuilder();
                    sb.Append(iAdrValue.ToString());
                    sb.Append("+#");
                    if (sObject.Length > 0)
                    {
                      sb.Append(" ");
                      sb.Append(string.Format("[{0}]", sObject));
                    }
                    if (sSize.Length > 0)
                    {
                      sb.Append(" ");
                      sb.Append(sSize);
                    }
                    if (sDevice.Length > 0)
                    {
                      sb.Append(" ");
                      sb.Append(sDevice);
                    }
                    symbol["Expression"] = sb.ToString();
                  }
                }
                else
                {
                  // An empty expression becomes just "#".
                  symbol["Expression"] = "#";
                }
              }
            }
            if (p_sColumn == "Comment" && !p_dr["Comment"].ToString().Contains("#") && !p_dr["Comment"].ToString().Contains("$"))
            {
              DataRow symbol = m_Symbols.SymbolTable.FindByID((int)p_dr["ID"]);

              if (symbol != null)
              {
                // The comment is marked even when it is empty, giving "#".
                symbol["Comment"] = string.Format("{0}#", symbol["Comment"].ToString());
              }
            }
          }
        }
      }
    }

    /// <summary>
    /// Add the symbols of a group and its subgroups to the lists
    /// </summary>
    private bool GetSymbolsFromGroup(DataRow p_dr, List<int> p_symID, List<string> p_sTypes)
    {
      // Children are found by matching their GroupID to this group's GrID. Tables named "Table0"
      // are skipped.
      string sGroupFilter = string.Format("GroupID = {0}", p_dr["GrID"].ToString());
      ArrayList aGroupDR = new ArrayList();

      foreach (object table in m_Tables)
      {
        DataTable dt = (DataTable)table;
        if (dt.TableName != "Table0")
        {
          // Only the first table holding any child rows is used; the break at the end of this
          // block stops the search there.
          DataRow[] tempRows = dt.Select(sGroupFilter);

          if (tempRows.Length > 0)
          {
            foreach (DataRow dr in tempRows)
            {
              // Rows with New set to 1 are skipped, so they add no IDs and no subgroups.
              if ((int)dr["New"] == 0)
              {
                if (dr["Type"].ToString() == "GROUP")
                {
                  aGroupDR.Add(dr);
                }
                else
                {
                  // IDs are de-duplicated. A type is recorded only when its symbol is added here
                  // for the first time, so p_sTypes lists the types of the symbols this call
                  // contributed.
                  if (!p_symID.Contains((int)dr["ID"]))
                  {
                    p_symID.Add((int)dr["ID"]);
                    if (!p_sTypes.Contains(dr["Type"].ToString()))
                    {
                      p_sTypes.Add(dr["Type"].ToString());
                    }
                  }
                }
              }
            }
            // Subgroups are walked after all direct symbols of this group are collected, so direct
            // children come first in p_symID.
            foreach (DataRow dr in aGroupDR)
            {
              GetSymbolsFromGroup(dr, p_symID, p_sTypes);
            }
            break;
          }
        }
      }
      // The result is always true; the collected data comes back through the two lists passed in.
      return true;
    }

    /// <summary>
    /// Get the list of data rows for the selected field
    /// </summary>
    private List<DataRow> GetSelectedDataRows(bool p_bOnlyLines, bool p_bAddCurrent)
    {
      // Rows are de-duplicated with Contains, so a row selected through several ranges or cells
      // appears once, in the order it was first met. Rows with New set to 1 are never returned.
      List<DataRow> listDR = new List<DataRow>();

      foreach (GridRangeInfo rangeInfo in gdbSyms.Selections.Ranges)
      {
        int iRow;
        int iCol;

        if (rangeInfo.IsTable)
        {
          // A whole-table selection takes every grid row from 1 to RowCount. Rows that give no
          // DataRow are skipped.
          for (int y = 1; y <= gdbSyms.Model.RowCount; y++)
          {
            DataRow dr = gdbSyms.GetDataRow(y);
            if (dr != null && (int)dr["New"] == 0 && !listDR.Contains(dr))
            {
              listDR.Add(dr);
            }
          }
        }
        else if (rangeInfo.IsRows)
        {
          for (int y = rangeInfo.Top; y <= rangeInfo.Bottom; y++)
          {
            DataRow dr = gdbSyms.GetDataRow(y);
            if (dr != null && (int)dr["New"] == 0 && !listDR.Contains(dr))
            {
              listDR.Add(dr);
            }
          }
        }
        else
        {
          // With p_bOnlyLines, cell and column ranges are ignored and only whole-row or
          // whole-table selections count.
          if (p_bOnlyLines)
          {
            continue;
          }

          if (rangeInfo.GetFirstCell(out iRow, out iCol))
          {
            DataRow dr = gdbSyms.GetDataRow(iRow);
            if (dr != null && (int)dr["New"] == 0 && !listDR.Contains(dr))
            {
              listDR.Add(dr);
            }

            // GetFirstCell and GetNextCell walk every cell of the range, so a block over several
            // rows adds each of those rows.
            while (rangeInfo.GetNextCell(ref iRow, ref iCol))
            {
              dr = gdbSyms.GetDataRow(iRow);
              if (dr != null && (int)dr["New"] == 0 && !listDR.Contains(dr))
              {
                listDR.Add(dr);
              }
            }
          }
        }
      }

      GridCurrentCell currCell = gdbSyms.CurrentCell;
      // With p_bAddCurrent, the row of the current cell is added even when nothing is selected, so
      // a context-menu command still has one row to work on.
      if (p_bAddCurrent && currCell != null)
      {
        DataRow dr = gdbSyms.GetDataRow(currCell.RowIndex);
        if (dr != null && (int)dr["New"] == 0 && !listDR.Contains(dr))
        {
          listDR.Add(dr);
        }
      }

      return listDR;
    }

    /// <summary>
    /// Insert a pregroup for the selected symbols
    /// </summary>
    private void insertPregroupToolStripMenuItem_Click(object sender, EventArgs e)
    {
      Cursor = Cursors.WaitCursor;
      // The undo step is set before any field changes so the whole regrouping can be undone at
      // once. Painting and tree updates stay off until the end.
      m_Symbols.SetUndoStep(UndoStep.Symbol);

      gdbSyms.FreezePaint = true;
      SetUpdateTree(false);

      List<DataRow> listDR = GetSelectedDataRows(false, true);

      // adding selected symbols to the list
      List<int> lSymbolIDs = new List<int>();
      List<string> lTypes = new List<string>();

      foreach (DataRow dr in listDR)
      {
        if (dr["Type"].ToString() != "ROOT")
        {
          if (dr["Type"].ToString() != "GROUP")
          {
            // Direct symbol rows with an empty Name are skipped. Symbols reached through a
            // selected group are added by GetSymbolsFromGroup without this name check.
            if (dr["Name"].ToString().Length > 0 && !lSymbolIDs.Contains((int)dr["ID"]))
            {
              lSymbolIDs.Add((int)dr["ID"]);
            }
          }
          else
          {
            GetSymbolsFromGroup(dr, lSymbolIDs, lTypes);
          }
        }
      }

      if (lSymbolIDs.Count > 0)
      {
        m_Symbols.ClearGroupNameList();
        DataRow dr;
        // AddGroupTo returns -1 when no group was created, and then no symbol is moved.
        int iID = m_Symbols.AddGroupTo("Group0", -1, true);

        if (iID != -1)
        {
          dr = m_Symbols.GroupTable.FindByID(iID);
          foreach (int symbolID in lSymbolIDs)
          {
            DataRow drS = m_Symbols.SymbolTable.FindByID(symbolID);
            // Each symbol is moved under the new group by prefixing its FullName. Example: group
            // FullName "Group0" and symbol "Motor.Speed" give "Group0.Motor.Speed".
            m_DB.SetRowField(m_Symbols, m_Symbols.SymbolTable, ref drS, string.Format("{0}.{1}", dr["FullName"], drS["FullName"]), "FullName");
          }
        }
      }
      // Tree updates and painting are restored, and the display mode is refreshed even when no
      // symbol was collected.
      SetUpdateTree(true);
      SwitchDisplayMode();

      Cursor = Cursors.Default;
      gdbSyms.FreezePaint = false;
    }

    /// <summary>
    /// Align the address
    /// </summary>
    private void alignResourceToolStripMenuItem_Click(object sender, EventArgs e)
    {
      ResourceForm form = new ResourceForm();

      // adding selected symbols to the list
      List<int> lSymbolIDs = new List<int>();
      List<string> lTypes = new List<string>();
      // Unlike the pregroup command, symbols with empty names are kept here. The distinct types of
      // all collected symbols are recorded so the dialog can enable only those types.
      List<DataRow> listDR = GetSelectedDataRows(false, true);

      foreach (DataRow dr in listDR)
      {
        if (dr["Type"].ToString() != "ROOT")
        {
          if (dr["Type"].ToString() != "GROUP")
          {
            if (!lSymbolIDs.Contains((int)dr["ID"]))
            {
              lSymbolIDs.Add((int)dr["ID"]);
            }
            if (!lTypes.Contains(dr["Type"].ToString()))
            {
              lTypes.Add(dr["Type"].ToString());
            }
          }
          else
          {
            GetSymbolsFromGroup(dr, lSymbolIDs, lTypes);
          }
        }
      }

      // EnableTypes is called before Init, and the dialog is shown modally; nothing changes unless
      // it returns OK.
      form.EnableTypes(lTypes);
      form.Init();
      if (form.ShowDialog() == DialogResult.OK)
      {
        // The undo step is recorded only once the user confirmed, so cancelling leaves no empty
        // undo entry.
        m_Symbols.SetUndoStep(UndoStep.Grid);
        SetUpdateTree(false);

        foreach (int iID in lSymbolIDs)
        {
          DataRow dr = m_Symbols.SymbolTable.FindByID(iID);
          // The dialog computes each new Expression from the symbol's FullName, Type and current
          // Expression, and the result is written back through m_DB.SetRowField.
          string s = form.GetTypeValue((string)dr["FullName"], dr["Type"].ToString(), dr["Expression"].ToString());
          m_DB.SetRowField(m_Symbols, m_Symbols.SymbolTable, ref dr, s, "Expression");
        }
        SetUpdateTree(true);
        gdbSyms.Invalidate();
      }
    }

    /// <summary>
    /// Replace prefix in names
    /// </summary>
    private void replacePrefixToolStripMenuItem_Click(object sender, EventArgs e)
    {
      ShowReplaceDlg();
    }

    #region m_ReplaceForm

    /// <summary>
    /// Sets the stored texts without showing the dialog; they are copied into the form the next
    /// time ShowReplaceDlg runs.
    /// </summary>
    public void InitFindStrings(string sFind, string sReplace)
    {
      m_sFind = sFind;
      m_sReplace = sReplace;
    }

    /// <summary>
    /// Stores the texts and opens the dialog with them at once.
    /// </summary>
    public void InitReplaceForm(string sFind, string sReplace)
    {
      m_sFind = sFind;
      m_sReplace = sReplace;

      ShowReplaceDlg();
    }

    public string GetFindText()
    {
      return m_sFind;
    }

    public string GetReplaceText()
    {
      return m_sReplace;
    }

    /// <summary>
    /// True only while a dialog instance exists and is visible; a hidden instance counts as not
    /// running.
    /// </summary>
    public bool ReplaceRunning()
    {
      return m_ReplaceForm != null && m_ReplaceForm.Visible;
    }

    public string FindText
    {
      get { return m_sFind; }
      set { m_sFind = value; }
    }

    public string ReplaceText
    {
      get { return m_sReplace; }
      set { m_sReplace = value; }
    }

    public void ShowReplaceDlg()
    {
      // The dialog is created and its events wired only once per instance. Escape drops the
      // instance, so the next call builds a new one.
      if (m_ReplaceForm == null)
      {
        m_ReplaceForm = new ReplaceForm();
        m_ReplaceForm.FindEvent += new FindDelegate(m_ReplaceForm_FindEvent);
        m_ReplaceForm.ReplaceEvent += new FindDelegate(m_ReplaceForm_ReplaceEvent);
        m_ReplaceForm.ReplaceAllEvent += new FindDelegate(m_ReplaceForm_ReplaceAllEvent);
        m_ReplaceForm.FormClosing += new FormClosingEventHandler(m_ReplaceForm_FormClosing);
        m_ReplaceForm.KeyPreview = true;
        m_ReplaceForm.PreviewKeyDown += new PreviewKeyDownEventHandler(m_ReplaceForm_PreviewKeyDown);
        m_ReplaceForm.KeyDown += new KeyEventHandler(m_ReplaceForm_KeyDown);
        m_ReplaceForm.Init();
        m_ReplaceForm.ShowInTaskbar = false;
      }
      // Read-only state is recomputed on every showing. The dialog is read-only when no symbol set
      // is loaded, when the symbols are read-only and no import is running, or when this control
      // is read-only.
      m_ReplaceForm.ReadOnly = m_Symbols == null || (m_Symbols.ReadOnly && !m_DB.ImportDB) || ReadOnly;
      // The main window of the process becomes the owner of the modeless dialog; if that handle is
      // zero, the dialog is shown without an owner.
      NativeWindow window = new NativeWindow();
      window.AssignHandle(Process.GetCurrentProcess().MainWindowHandle);

      // The stored texts are pushed into the form before UpdateTexts and Show, so a reused or new
      // dialog shows the last used find and replace strings.
      m_ReplaceForm.FindText = m_sFind;
      m_ReplaceForm.ReplaceText = m_sReplace;
      m_ReplaceForm.UpdateTexts();
      m_ReplaceForm.Show(window.Handle == IntPtr.Zero ? null : window);
    }

    private void m_ReplaceForm_KeyDown(object sender, KeyEventArgs e)
    {
      // With KeyPreview set, Tab is handled here to move focus through the dialog's controls, and
      // the key is marked handled.
      if (e.KeyCode == Keys.Tab)
      {
        m_ReplaceForm.SelectNextControl(m_ReplaceForm.ActiveControl, true, true, true, true);
        e.Handled = true;
      }
      if (e.KeyCode == Keys.Escape)
      {
        // Close raises FormClosing, which saves the texts, hides the form and cancels the close.
        // Clearing the field then makes ShowReplaceDlg build a new dialog next time.
        m_ReplaceForm.Close();
        m_ReplaceForm = null;
        e.Handled = true;
      }
      if (e.KeyCode == Keys.Return)
      {
        // Return is swallowed so it does not reach the focused control.
        e.Handled = true;
      }
    }

    private void m_ReplaceForm_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
    {
    }

    public void HideReplaceForm()
    {
      if (m_ReplaceForm != null)
      {
        m_ReplaceForm.Hide();
        // The dialog texts are saved when hiding so that a later ShowReplaceDlg shows them again.
        m_sReplace = m_ReplaceForm.ReplaceText;
        m_sFind = m_ReplaceForm.FindText;
      }
    }

    private void m_ReplaceForm_FormClosing(object sender, FormClosingEventArgs e)
    {
      m_sReplace = m_ReplaceForm.ReplaceText;
      m_sFind = m_ReplaceForm.FindText;

      m_ReplaceForm.Hide();
      // Closing is always cancelled and turned into a hide, so the user's close button keeps the
      // instance alive for reuse.
      e.Cancel = true;
    }

    private void m_ReplaceForm_ReplaceAllEvent()
    {
      m_sReplace = m_ReplaceForm.ReplaceText;
      m_sFind = m_ReplaceForm.FindText;

      m_DB.SendToStatusBar("WORKING", false);
      // The status bar shows WORKING before the long run and READY after it.
      ReplaceAllHandler();
    }

    private void ReplaceAllHandler()
    {
      Form form = Form.FromHandle(System.Diagnostics.Process.GetCurrentProcess().MainWindowHandle) as Form;
      if (form != null)
      {
        // The main window's control box is hidden during the run and shown again at the end.
        form.ControlBox = false;
      }
      if (gdbSyms.CurrentCell != null)
      {
        // The current position is remembered so the cursor returns there after all replacements.
        m_iRpRowIndex = gdbSyms.CurrentCell.RowIndex;
        m_iRpColIndex = gdbSyms.CurrentCell.ColIndex;
      }

      // The run starts at cell (2, 2), the first searchable column of the second row. FindStrItem
      // replaces in the current cell first, then searches forward from the next column.
      gdbSyms.CurrentCell.MoveTo(2, 2);

      m_Symbols.SetUndoStep(UndoStep.Columns);
      SetUpdateTree(false);

      gdbSyms.BeginUpdate();
      gdbSyms.FreezePaint = true;

      // m_bDisableUpdate stays true for the whole loop and is cleared before tree updates resume.
      m_bDisableUpdate = true;
      List<string> pColumns = GetSelectedColumns();

      string sFind = m_ReplaceForm.FindText;
      string sReplace = m_ReplaceForm.ReplaceText;

      int iLimitEvents = 0;

      Cursor = Cursors.WaitCursor;
      // Each call replaces in the current cell, then moves the current cell to the next match
      // without selecting it. The loop ends when no further match exists, which is after the last
      // match has been moved to and replaced.
      while (FindStrItem(
                          sFind,
                          pColumns,
                          false,
                          true,
                          sReplace,
                          m_ReplaceForm.MatchWholeWord,
                          m_ReplaceForm.MatchCase,
                          m_ReplaceForm.Wildcards,
                          false))
      {
        iLimitEvents++;
        if (iLimitEvents == MaxSymbolNumber)
        {
          iLimitEvents = 0;
        }
      }
      Cursor = Cursors.Default;

      m_bDisableUpdate = false;

      SetUpdateTree(true);

      gdbSyms.FreezePaint = false;
      gdbSyms.EndUpdate();
      gdbSyms.Refresh();
      gdbSyms.CurrentCell.MoveTo(m_iRpRowIndex, m_iRpColIndex);
      m_DB.SendToStatusBar("READY", false);
      gdbSyms.Invalidate();

      form = Form.FromHandle(System.Diagnostics.Process.GetCurrentProcess().MainWindowHandle) as Form;
      if (form != null)
      {
        form.ControlBox = true;
      }
      // The Hand sound marks the end of a Replace All.
      SystemSounds.Hand.Play();
    }

    private void m_ReplaceForm_ReplaceEvent()
    {
      m_sReplace = m_ReplaceForm.ReplaceText;
      m_sFind = m_ReplaceForm.FindText;

      Cursor = Cursors.WaitCursor;
      m_Symbols.SetUndoStep(UndoStep.Columns);

      // Replaces the match under the current cell, then moves to and selects the next one. When
      // none is left, the end-of-file status is shown and m_bSearchRestart makes the next Find or
      // Replace start at the first data row.
      if (!FindStrItem(
                        m_ReplaceForm.FindText,
                        GetSelectedColumns(),
                        true,
                        true,
                        m_ReplaceForm.ReplaceText,
                        m_ReplaceForm.MatchWholeWord,
                        m_ReplaceForm.MatchCase,
                        m_ReplaceForm.Wildcards,
                        m_bSearchRestart))
      {
        m_bSearchRestart = true;
        SystemSounds.Hand.Play();
        m_DB.SendToStatusBar("ENDOFFILEREACHED", true);
      }
      else
      {
        m_DB.SendToStatusBar("READY", false);
        m_bSearchRestart = false;
      }
      Cursor = Cursors.Default;
    }

    private void m_ReplaceForm_FindEvent()
    {
      m_sReplace = m_ReplaceForm.ReplaceText;
      m_sFind = m_ReplaceForm.FindText;

      Cursor = Cursors.WaitCursor;
      // Same flow as Replace with replacing turned off, so only the current cell moves and the
      // match is selected.
      if (!FindStrItem(
                        m_ReplaceForm.FindText,
                        GetSelectedColumns(),
                        true,
                        false,
                        "",
                        m_ReplaceForm.MatchWholeWord,
                        m_ReplaceForm.MatchCase,
                        m_ReplaceForm.Wildcards,
                        m_bSearchRestart))
      {
        m_bSearchRestart = true;
        SystemSounds.Hand.Play();
        m_DB.SendToStatusBar("ENDOFFILEREACHED", true);
      }
      else
      {
        m_DB.SendToStatusBar("READY", false);
        m_bSearchRestart = false;
      }

      Cursor = Cursors.Default;
    }

    #region find&replace

    private bool FindStrItem(
                              string p_sWhat,
                              List<string> p_Columns,
                              bool p_bShowFirst,
                              bool p_bReplace,
                              string p_sReplace,
                              bool p_bMatchWord,
                              bool p_bMatchCase,
                              bool p_bWildcards,
                              bool p_bRestart)
    {
      SearchClass scSearch = null;
      // A SearchClass is built only for wildcard or replace runs; a plain find goes through
      // FindInStr instead.
      if (p_bWildcards || p_bReplace)
      {
        scSearch = new SearchClass(p_sWhat, p_sReplace, p_bMatchCase, p_bMatchWord);
      }

      bool bFirst = false;
      bool bOK = false;
      gdbSyms.BeginUpdate();

      // Earlier selections are cleared, so only the new match is selected when p_bShowFirst is
      // set.
      gdbSyms.Model.Selections.Clear();

      ArrayList agroupsToCollapse = new ArrayList();

      // A restart begins at the first row after the header rows. Otherwise the search begins at
      // the current row, one column to the right of the current cell, and never before column 2.
      int iRowStart = p_bRestart && gdbSyms.CurrentCell != null ? gdbSyms.Model.Rows.HeaderCount + 1 : gdbSyms.CurrentCell.RowIndex;
      int iColStart = gdbSyms.CurrentCell.ColIndex + 1;
      if (iColStart < 2)
      {
        iColStart = 2;
      }

      if (p_bReplace)
      {
        GridCurrentCell gridCell = gdbSyms.CurrentCell;
        if (gridCell != null)
        {
          // In a replace run the current cell is handled first, since the previous call moved the
          // cursor onto the last match found.
          string str = gdbSyms.Model[gridCell.RowIndex, gridCell.ColIndex].CellValue.ToString();
          // Grid column n maps to binder column n - 2, and columns below 2 have no mapping name.
          string name = (gridCell.ColIndex > 1) ? GetGrid().Binder.InternalColumns[gridCell.ColIndex - 2].MappingName : "";
          if (p_Columns.Contains(name))
          {
            if (name == "ScopeID")
            {
              // ScopeID is stored as a number and searched as text: 1 is Public, 2 External, 3
              // Local, and any other value is an empty string.
              str = (str == "1") ? "Public" : (str == "2") ? "External" : (str == "3") ? "Local" : "";
            }

            string p1 = str;
            if (p_bWildcards)
            {
              if (scSearch.CheckStr(str))
              {
                p1 = scSearch.ReplaceString(str);
              }
            }
            else
            {
              p1 = ReplaceEx(
                              str,
                              p_sWhat,
                              p_sReplace,
                              p_bMatchWord,
                              p_bMatchCase);
            }
            // The comparison is case-sensitive, so a replacement that only changes case still
            // counts as a change and is written.
            if (string.Compare(p1, str, false) != 0)
            {
              // A replaced scope must still be Public, External or Local, ignoring case. Otherwise
              // nothing is written and SCOPEREPLACE is shown on the status bar.
              if (name == "ScopeID" && (
                  string.Compare(p1, "Public", StringComparison.OrdinalIgnoreCase) != 0 &&
                  string.Compare(p1, "External", StringComparison.OrdinalIgnoreCase) != 0 &&
                  string.Compare(p1, "Local", StringComparison.OrdinalIgnoreCase) != 0))
              {
                m_DB.SendToStatusBar("SCOPEREPLACE", true);
              }
              else if (gdbSyms.Model[gridCell.RowIndex, gridCell.ColIndex].ReadOnly)
              {
                m_DB.SendToStatusBar("FIELDREADONLY", true);
              }
              else
              {
                DataRow dr = gdbSyms.GetDataRow(gridCell.RowIndex);
                if (dr != null && dr["Type"].ToString() != "ROOT")
                {
                  // SyntaxCheck is on only while this single field is written, and it is switched
                  // off again afterwards.
                  m_Symbols.SyntaxCheck = true;
                  if (dr["Type"].ToString() == "GROUP")
                  {
                    DataRow grDr = m_Symbols.GroupTable.FindByID((int)dr["GrID"]);
                    // In list mode the Name column shows the full name, so the replacement is
                    // written to FullName instead of Name.
                    if (ListMode && name == "Name")
                    {
                      m_DB.SetRowField(m_Symbols, m_Symbols.GroupTable, ref grDr, p1, "FullName");
                    }
                    else
                    {
                      m_DB.SetRowField(m_Symbols, m_Symbols.GroupTable, ref grDr, p1, name);
                    }
                  }
                  else
                  {
                    DataRow symDr = m_Symbols.SymbolTable.FindByID((int)dr["ID"]);
                    if (ListMode && name == "Name")
                    {
                      m_DB.SetRowField(m_Symbols, m_Symbols.SymbolTable, ref symDr, p1, "FullName");
                    }
                    else
                    {
                      m_DB.SetRowField(m_Symbols, m_Symbols.SymbolTable, ref symDr, p1, name);
                    }
                  }

                  m_Symbols.SyntaxCheck = false;
                }
              }
            }
          }
        }
      }
      for (int iRow = iRowStart; iRow <= gdbSyms.Model.RowCount; iRow++)
      {
        // Columns run from iColStart up to ColCount - 1. Cells with no value, columns not chosen
        // in the dialog, and hidden columns are skipped.
        for (int iCol = iColStart; iCol < gdbSyms.Model.ColCount; iCol++)
        {
          if (gdbSyms.Model[iRow, iCol].CellValue != null)
          {
            string sColumn = GetGrid().Binder.InternalColumns[iCol - 2].MappingName;
            if (p_Columns.IndexOf(sColumn) != -1 && !gdbSyms.Model.Cols.Hidden[sColumn])
            {
              string sField = gdbSyms.Model[iRow, iCol].CellValue.ToString();
              if (sColumn == "ScopeID")
              {
                sField = (sField == "1") ? "Public" : (sField == "2") ? "External" : (sField == "3") ? "Local" : "";
              }
              if (p_bWildcards)
              {
                bFirst = scSearch.CheckStr(sField);
              }
              else
              {
                if (p_sWhat.Contains("*"))
                {
                  bFirst = FindInStr(sField, p_sWhat, p_bMatchWord, p_bMatchCase);
                }
                else
                {
                  bFirst = FindInStr(sField, p_sWhat, p_bMatchWord, p_bMatchCase);
                }
              }

              // The first matching cell becomes the current cell and the scan stops, so each call
              // finds at most one match.
              if (bFirst)
              {
                gdbSyms.CurrentCell.MoveTo(iRow, iCol);
                if (p_bShowFirst)
                {
                  gdbSyms.Model.Selections.Add(GridRangeInfo.Cell(iRow, iCol));
                }
                bOK = true;
                break;
              }
            }
          }
          // Row bookkeeping runs after the last column of a row has been checked, so group
          // children are searched too.
          if (iCol == (gdbSyms.Model.ColCount - 1))
          {
            DataRow dr = gdbSyms.GetDataRow(iRow);
            if (dr != null && dr["Type"].ToString() == "GROUP")
            {
              GridBoundRecordState rs = gdbSyms.Binder.GetRecordStateAtRowIndex(iRow);
              // A group whose child list is not loaded yet is expanded, and its row is pushed onto
              // agroupsToCollapse so its children follow it in the scan.
              if (rs != null && rs.HasChildList && rs.ChildCount == 0)
              {
                gdbSyms.ExpandAtRowIndex(iRow);
                agroupsToCollapse.Add(iRow);
              }
            }
            else if (dr != null && (int)dr["New"] == 1)
            {
              if (agroupsToCollapse.Count > 0)
              {
                // When a row with New set to 1 is reached, the most recently expanded group is
                // collapsed again and iRow is set back to that group's row; the loop's iRow++ then
                // continues with the row after the group. Groups still on the list when a match is
                // found stay expanded, so the matching row stays visible.
                gdbSyms.CollapseAtRowIndex((int)agroupsToCollapse[agroupsToCollapse.Count - 1]);
                iRow = (int)agroupsToCollapse[agroupsToCollapse.Count - 1];
                agroupsToCollapse.RemoveAt(agroupsToCollapse.Count - 1);
              }
            }
          }
        }
        if (bOK)
        {
          break;
        }
        else
        {
          // After the first row, each row is searched from column 2.
          iColStart = 2;
        }
      }

      gdbSyms.EndUpdate();
      gdbSyms.Invalidate();

      return bOK;
    }

    private bool FindInStrStd(string p_Field, string p_What, bool p_MatchWord, bool p_MatchCase)
    {
      // Only the first occurrence is examined, with ordinal comparison that ignores case unless
      // p_MatchCase is set.
      int iPos = p_Field.IndexOf(p_What, p_MatchCase ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase);
      if (iPos >= 0)
      {
        if (p_MatchWord)
        {
          if (iPos > 0)
          {
            // For a whole-word match the characters on both sides must not be letters, digits or
            // '_'. Example: "AB" in "X_AB" fails because '_' comes before it.
            if (Char.IsLetterOrDigit(p_Field[iPos - 1]) || p_Field[iPos - 1] == '_')
            {
              return false;
            }
          }
          if (iPos + p_What.Length < p_Field.Length)
          {
            if (Char.IsLetterOrDigit(p_Field[iPos + p_What.Length]) || p_Field[iPos + p_What.Length] == '_')
            {
              return false;
            }
          }
          return true;
        }
        return true;
      }
      return false;
    }

    private bool FindInStr(string spStr, string spSub, bool p_MatchWord, bool p_MatchCase)
    {
      // A search text without '*' uses the plain substring test. Only a text containing '*' uses
      // wildcard comparison.
      if (!spSub.Contains("*"))
      {
        return FindInStrStd(spStr, spSub, p_MatchWord, p_MatchCase);
      }

      // Both the pattern and the field are lowered only when p_MatchCase is not set; with it they
      // are passed to WildcardCompare as they stand.
      string spPattern = p_MatchCase ? spSub : spSub.ToLower(CultureInfo.InvariantCulture);
      string spCheckStr = p_MatchCase ? spStr : spStr.ToLower(CultureInfo.InvariantCulture);
      if (LanverexLib.WildcardCompare(spPattern, spCheckStr))
      {
        return true;
      }

      // An empty field never matches once the full wildcard comparison has failed.
      if (spCheckStr.Length == 0)
      {
        return false;
      }

      if (!p_MatchWord)
      {
        // Without whole-word matching, the fallback is a literal substring test of the pattern,
        // including its '*'.
        return spCheckStr.Contains(spPattern);
      }

      // With whole-word matching, the field is split at spaces and the characters + - , : [ ] .
      // and each non-empty piece is compared on its own. Example: "motor.speed" gives "motor" and
      // "speed".
      char[] cArr = { ' ', '+', '-', ',', ':', '[', ']', '.' };
      string[] spArray;
      spArray = spCheckStr.Split(cArr);

      foreach (string spStr1 in spArray)
      {
        if (spStr1.Length > 0)
        {
          if (LanverexLib.WildcardCompare(spPattern, spStr1))
          {
            return true;
          }
        }
      }
      return false;
    }

    public List<string> GetSelectedColumns()
    {
      List<string> pColumns = new List<string>();

      // The dialog's field choices are turned into grid column mapping names: Value maps to
      // "Expression" and Scope to "ScopeID". The list order follows these checks.
      if (m_ReplaceForm.IsSelected(Fields.Name)) { pColumns.Add("Name"); }
      if (m_ReplaceForm.IsSelected(Fields.Type)) { pColumns.Add("Type"); }
      if (m_ReplaceForm.IsSelected(Fields.Value)) { pColumns.Add("Expression"); }
      if (m_ReplaceForm.IsSelected(Fields.Comment)) { pColumns.Add("Comment"); }
      if (m_ReplaceForm.IsSelected(Fields.Scope)) { pColumns.Add("ScopeID"); }
      if (m_ReplaceForm.IsSelected(Fields.Tags)) { pColumns.Add("Tags"); }

      return pColumns;
    }

    private static string ReplaceEx(string original, string pattern, string replacement, bool bWholeWord, bool bMatchCase)
    {
      // An empty pattern returns the original, which also prevents division by zero in the size
      // estimate below.
      if (pattern.Length == 0)
      {
        return original;
      }

      int count, position0, position1;
      count = position0 = position1 = 0;

      // Upper-cased copies are searched but characters are copied from the original, so text
      // outside the matches keeps its case. With bMatchCase the original strings are searched
      // as they stand.
      string upperString = bMatchCase ? original : original.ToUpper();
      string upperPattern = bMatchCase ? pattern : pattern.ToUpper();
      int searchFrom = 0;

      // The buffer gets extra room for the case where every pattern-length slice matches. Example:
      // "AB_AB", pattern "AB", replacement "XYZ" gives (5 / 2) * (3 - 2) = 2, so 7 chars, which is
      // exactly the length of "XYZ_XYZ". A shorter replacement gets no extra room.
      int inc = (original.Length / pattern.Length) * (replacement.Length - pattern.Length);

      char[] chars = new char[original.Length + Math.Max(0, inc)];

      while ((position1 = upperString.IndexOf(upperPattern, searchFrom)) != -1)
      {
        // A match that is not a whole word is skipped by searching again one character later, and
        // nothing is copied for it.
        if (bWholeWord && !IsWholeWordAt(original, position1, pattern.Length))
        {
          searchFrom = position1 + 1;
          continue;
        }
        // Text between matches is copied from the original string, so its case is kept even when
        // the upper-cased copy was searched.
        for (int i = position0; i < position1; ++i)
        {
          chars[count++] = original[i];
        }
        for (int i = 0; i < replacement.Length; ++i)
        {
          chars[count++] = replacement[i];
        }

        // The search continues after the replaced text, so matches never overlap.
        position0 = position1 + pattern.Length;
        searchFrom = position0;
      }

      // position0 stays 0 only when nothing was replaced, and then the original string itself is
      // returned.
      if (position0 == 0)
      {
        return original;
      }

      for (int i = position0; i < original.Length; ++i)
      {
        chars[count++] = original[i];
      }

      return new string(chars, 0, count);
    }

    private static bool IsWholeWordAt(string s, int pos, int len)
    {
      // Letters, digits and '_' count as word characters. Example: in "A_B AB", "AB" at index 4
      // follows a space and ends at the string's end, so it is a whole word.
      if (pos > 0 && (Char.IsLetterOrDigit(s[pos - 1]) || s[pos - 1] == '_'))
      {
        return false;
      }
      int end = pos + len;
      return end >= s.Length || !(Char.IsLetterOrDigit(s[end]) || s[end] == '_');
    }

    private static Regex GetRegExpression(string sSearch, bool bWholeWord, bool bMatchCase)
    {
      Regex regX;
      string spPattern = sSearch;

      // '*' becomes \w* and '?' becomes \w, and the pattern is wrapped in \b on both sides.
      // Example: "Mo*" becomes "\bMo\w*\b".
      spPattern = spPattern.Replace(
                                    "*",
                                    "\\w*");
      spPattern = spPattern.Replace(
                                    "?",
                                    "\\w");
      spPattern = spPattern.Insert(
                                    0,
                                    "\\b"); //start word delimiter
      spPattern += "\\b";

      if (bWholeWord)
      {
        spPattern = spPattern.Insert(
                                      0,
                                      "\\b"); //start word delimiter
        spPattern += "\\b";
      }

      if (bMatchCase)
      {
        regX = new Regex(spPattern);
      }
      else
      {
        regX = new Regex(spPattern, RegexOptions.IgnoreCase);
      }
      return regX;
    }

    #endregion find&replace

    #endregion m_ReplaceForm

    #region communication with other applications

    public void FindSPMWindow()
    {
      // Looks up the receiving window with FindWindow using sSPMWINDOW and caches the handle in
      // ipSPMReceiverHandle; the handle is zero when no such window exists.
      ipSPMReceiverHandle = FindWindow(sSPMWINDOW, null);
    }

    public void SendGotoDefinition(string sSymbolName, string sDevice, string sFile)
    {
      // The message ID is registered on first use and cached in uiGotoMessage. The window is
      // searched again only while the cached handle is zero.
      if (uiGotoMessage == 0)
      {
        uiGotoMessage = RegisterWindowMessage(sMESSAGE_GOTODEFINITION);
      }

      if (ipSPMReceiverHandle == IntPtr.Zero)
      {
        FindSPMWindow();
      }

      // Nothing is posted if no receiver window was found.
      if (ipSPMReceiverHandle != IntPtr.Zero)
      {
        IntPtr wParam = (IntPtr)GlobalAddAtom(Marshal.StringToHGlobalAnsi(sSymbolName));
        // The strings are passed as global atoms. The symbol atom goes in wParam; lParam holds the
        // device atom in its upper 16 bits and the file atom, or 0 for no file, in its lower 16.
        // Example: atoms 0xC001 and 0xC002 give 0xC001C002.
        IntPtr lParam = (IntPtr)((GlobalAddAtom(Marshal.StringToHGlobalAnsi(sDevice)) * 0x10000) + (string.IsNullOrEmpty(sFile) ? 0 : GlobalAddAtom(Marshal.StringToHGlobalAnsi(sFile))));

        // PostMessage queues the message and returns at once, without waiting for the receiver.
        PostMessage(ipSPMReceiverHandle, uiGotoMessage, wParam, lParam);
      }
    }
    #endregion
  }
}
