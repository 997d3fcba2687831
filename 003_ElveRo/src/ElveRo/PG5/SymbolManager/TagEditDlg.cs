/*
 * Shows every tag of the symbol dataset's TagTable in a bound grid with a Contains checkbox,
 * either for one symbol (Init) or for a list of symbols (InitList, where the checkbox can be
 * indeterminate). GetTagTable copies the tags and their link state into a local table, m_tagTable,
 * which the user edits by renaming, toggling, pasting and deleting rows. btOK_Click first checks
 * every name, collecting failures in htErrors so that Model_QueryCellInfo can mark them in red,
 * and only then writes renames, new tags, link changes and removed tags back to TagTable and
 * TagListTable, with one undo entry. Init must run after construction and before the dialog is
 * shown, because it binds the data and wires the handlers. Each close path sets m_bClose before
 * raising the close delegate, so subscribers are notified once.
 */
using System;
using System.Data;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using System.Collections;
using System.Collections.Generic;
using Syncfusion.Windows.Forms.Grid;
using System.Runtime.InteropServices;

namespace ElveRo.PG5.SymbolManager
{
  /// <summary>
  /// Raised when the dialog closes, with the edited symbol ID and the dialog itself, from OK,
  /// Cancel or a window close.
  /// </summary>
  public delegate void CloseDlgDelegate(int SymbolID, Form p_dlg);
  
  /// <summary>
  /// Dialog for editing the tag groups assigned to symbols.
  /// </summary>
  public partial class TagEditDlg : System.Windows.Forms.Form
  {
    const uint WM_KEYDOWN = 0x100;
    // called back
    private CloseDlgDelegate    m_closeDelegate;
    /// <summary>
    /// Explicit accessors store subscribers in m_closeDelegate, which the close paths invoke
    /// directly rather than through the event.
    /// </summary>
    public  event               CloseDlgDelegate CloseEvent
    {
        add
        {
            m_closeDelegate = (CloseDlgDelegate) Delegate.Combine(m_closeDelegate, value);
        }
        remove
        {
            m_closeDelegate = (CloseDlgDelegate) Delegate.Remove(m_closeDelegate, value);
        }
    }

    /// <summary>
    /// P/Invoke declaration of the user32 SendMessage function; it is marked CLSCompliant(false)
    /// because it takes a uint.
    /// </summary>
    [DllImport("user32.dll")]
    [CLSCompliant(false)]
    public static extern int SendMessage( IntPtr hWnd, uint iMsg, int wParam, int lParam );  
    
    /// <summary>
    /// Symbol whose tags are edited in single mode; it is 0 when the dialog is opened through
    /// InitList.
    /// </summary>
    private int m_SymbolID;
    /// <summary>
    /// Symbol IDs edited together in multi mode; it is null in single mode, and that null check
    /// selects the tri-state and bulk-link paths throughout the class.
    /// </summary>
    private List<int> m_IDList;
    /// <summary>
    /// Set before the close delegate runs, so OnFormClosing does not raise it a second time.
    /// </summary>
    private bool m_bClose;
    /// <summary>
    /// Set when Return is pressed on one of the last two rows, and consumed by
    /// gridTags_CurrentCellActivating to land the next activation in the Name column.
    /// </summary>
    private bool m_bEnter;
    private ElveRo.PG5.SymbolDB.Symbols m_SymDataSet;
    private SymbolGrid m_grid;
    private bool m_bReadOnly;
    /// <summary>
    /// Local table bound to the grid with columns ID, Name and Contains; a row whose ID is DBNull
    /// is a tag that OK will create.
    /// </summary>
    private DataTable m_tagTable;
    private System.Windows.Forms.ErrorProvider m_ep = new System.Windows.Forms.ErrorProvider();
    /// <summary>
    /// Maps a tag ID to how many of the listed symbols carry that tag; it is filled only in multi
    /// mode and decides whether a checkbox may show the indeterminate state.
    /// </summary>
    private Hashtable m_htTags = new Hashtable();
    /// <summary>
    /// Maps a tag name to its error message; btOK_Click fills it, Model_QueryCellInfo paints from
    /// it, and Model_CellsChanged drops an entry once that name is edited.
    /// </summary>
    private Hashtable htErrors = new Hashtable();
    public ElveRo.PG5.LanguageManagement.LanguageManager languageManager;
    private ElveRo.PG5.HelpManagement.HelpManager helpMan = new ElveRo.PG5.HelpManagement.HelpManager();
    /// <summary>
    /// One-shot flag from the Space handler that cancels the next start of cell editing.
    /// </summary>
    private bool m_bDisableEdit;

    public ElveRo.PG5.SymbolDB.Symbols SymDataSet 
    {   
      get {return m_SymDataSet;}
      set { m_SymDataSet = value;}
    }

    /// <summary>
    /// Creates the language manager on first use, then translates the controls and the grid
    /// headers; SetColumnHeaderText depends on the manager existing.
    /// </summary>
    public void SetLanguage()
    {
      if(languageManager == null)
      {
        languageManager = new ElveRo.PG5.LanguageManagement.LanguageManager(this);
      }
      languageManager.SetControlLanguage(this);
      SetColumnHeaderText();

    }
    
    /// <summary>
    /// Alters the column header text.
    /// </summary>
    public void SetColumnHeaderText()
    {
      // Each bound column's header comes from a message key built from its mapping name, so the
      // Name column uses "@colTAGName".
      GridBoundColumnsCollection bounCol = gridTags.Binder.InternalColumns;

      string text;

      foreach (GridBoundColumn item in bounCol)
      {
        text = languageManager.GetMessage("@colTAG" + item.MappingName);
        item.HeaderText = text;
      }
    }
    
    public TagEditDlg()
    {
      //
      // Required for Windows Form Designer support
      //
      InitializeComponent();
    }

    #region Public Functions...
    /// <summary>
    /// Enters multi mode; m_IDList must be set before Init because GetTagTable and the checkbox
    /// setup both read it.
    /// </summary>
    public void InitList(ElveRo.PG5.SymbolDB.Symbols p_ds, List<int> IDList, bool p_bReadOnly, SymbolGrid pGrid)
    {
      m_IDList = IDList;
      Init(p_ds, 0, p_bReadOnly, pGrid);
    }
    
    /// <summary>
    /// Binds the local tag table to the grid and configures its behaviour; calling it twice would
    /// subscribe every handler again.
    /// </summary>
    public void Init(ElveRo.PG5.SymbolDB.Symbols p_ds, int p_symbolid, bool p_bReadOnly, SymbolGrid pGrid)
    {
      m_grid = pGrid;
      m_SymDataSet = p_ds;
      m_SymbolID = p_symbolid;
      // GetTagTable reads m_SymDataSet, m_SymbolID and m_IDList, so those assignments must come
      // first.
      m_tagTable = GetTagTable();
      gridTags.DataSource = m_tagTable;
      gridTags.Model.QueryCellInfo += new GridQueryCellInfoEventHandler(Model_QueryCellInfo);
      // Sorting stays off because several handlers index the underlying DataTable by view
      // position, which only matches while the view is unsorted.
      gridTags.SortBehavior = GridSortBehavior.None;
      m_bReadOnly = p_bReadOnly;
      if (p_bReadOnly)
      {
        gridTags.BackColor = Color.LightGray;
        gridTags.Model.ReadOnly = true;
        gridTags.Binder.EnableAddNew = false;
      }
      // The grid's own undo stack is disabled; changes reach the dataset's undo only through
      // btOK_Click.
      gridTags.Model.CommandStack.Enabled = false;
      gridTags.Model.Options.AllowDragSelectedCols = false;
      gridTags.Model.Options.AllowDragSelectedRows = false;
      // OLE drag of cell ranges is cancelled in gridTags_QueryCanOleDragRange.
      gridTags.QueryCanOleDragRange += new GridQueryCanOleDragRangeEventHandler(gridTags_QueryCanOleDragRange);
      gridTags.Model.Options.ResizeRowsBehavior = GridResizeCellsBehavior.None;
      gridTags.Model.Options.ResizeColsBehavior = GridResizeCellsBehavior.None;
      gridTags.ThemesEnabled = true;
      gridTags.AutoScrolling = ScrollBars.None;
      gridTags.Model.Options.EnterKeyBehavior = GridDirectionType.Down;
      gridTags.Model.Options.WrapCellBehavior = GridWrapCellBehavior.WrapRow;
      gridTags.Resize += new EventHandler(gridTags_Resize);
      gridTags.Model.CellsChanged += new GridCellsChangedEventHandler(Model_CellsChanged);
      // The Load and FormClosing handlers are attached here, so they are active only once Init has
      // run.
      Load += new System.EventHandler(TagEditDlg_Load);
      FormClosing += new System.Windows.Forms.FormClosingEventHandler(OnFormClosing);
      // Clipboard actions are redirected to handlers that work on whole rows and mark the event
      // handled, which keeps the grid's default cell copy and paste from running.
      gridTags.Model.ClipboardCopy += new GridCutPasteEventHandler(Model_ClipboardCopy);
      gridTags.Model.ClipboardPaste += new GridCutPasteEventHandler(Model_ClipboardPaste);
      gridTags.Model.ClipboardCanCut += new GridCutPasteEventHandler(Model_ClipboardCanCut);
      gridTags.Model.ClipboardCut += new GridCutPasteEventHandler(Model_ClipboardCut);
      gridTags.CurrentCellActivating += new GridCurrentCellActivatingEventHandler(gridTags_CurrentCellActivating);
      gridTags.CurrentCellStartEditing += new System.ComponentModel.CancelEventHandler(gridTags_CurrentCellStartEditing);
      
      // The grid's own row deletion is always cancelled; rows are removed only by DeleteSelected,
      // which asks first about tags that are in use.
      gridTags.RowsDeleting += new GridRowRangeEventHandler(RowsDeleting);
      // Shows Contains first and Name second; ID stays bound but hidden.
      gridTags.Binder.RootHierarchyLevel.LayoutColumns(new string[] {"Contains", "Name"});
      GridBoundColumnsCollection gbc = gridTags.Binder.InternalColumns;
      {
        if (gbc["ID"] != null)
        {
          gbc["ID"].StyleInfo.CellType = GridCellTypeName.Static;
          gridTags.Model.ColWidths["ID"]=0;
        }

        // In multi mode the checkbox maps "True" and "False" and becomes tri-state, so the DBNull
        // that GetTagTable stores for partly shared tags appears as indeterminate.
        if (gbc["Contains"] != null)
        {
          if(m_IDList != null)
            gridTags.TableStyle.CheckBoxOptions = new GridCheckBoxCellInfo("True", "False", "", false); 

          gbc["Contains"].StyleInfo.CellType = "CheckBox";

          if (m_IDList != null)
            gbc["Contains"].StyleInfo.TriState = true;
          
          gbc["Contains"].StyleInfo.ShowButtons = GridShowButtons.Show;
          gridTags.Model.ColWidths["Contains"] = 80;
        }

        if (gbc["Name"] != null)
        {
          gbc["Name"].StyleInfo.CellType = GridCellTypeName.TextBox;
          gridTags.Model.ColWidths["Name"] = 230;
        }
      }
      // Hides the ID column and the row header column 0.
      gridTags.Model.Cols.Hidden["ID"] = true;
      gridTags.BaseStylesMap["Column Header"].StyleInfo.HorizontalAlignment = GridHorizontalAlignment.Left;
      gridTags.Model.Options.DefaultGridBorderStyle = GridBorderStyle.Solid;
      gridTags.Model.ColWidths[0] = 0;
      gridTags.Model.Options.EnterKeyBehavior = Syncfusion.Windows.Forms.Grid.GridDirectionType.Down;
      this.gridTags.Model.Cols.Hidden[0]=true;
      gridTags.Model.Options.AllowSelection = Syncfusion.Windows.Forms.Grid.GridSelectionFlags.Any;
      // Cells become editable only on double-click, leaving single clicks and Space free for
      // selection and the checkbox.
      gridTags.Model.Options.ActivateCurrentCellBehavior = Syncfusion.Windows.Forms.Grid.GridCellActivateAction.DblClickOnCell;

      gridTags.ListBoxSelectionMode = SelectionMode.MultiExtended;

      // Language setup runs last because header text is assigned to the bound columns configured
      // above.
      SetLanguage();
      gridTags.Focus();
    }
    #endregion

    #region GridEvents...
    
    /// <summary>
    /// Copies and then deletes only when every selected row may be deleted; the event is always
    /// handled, so the grid's own cut never runs.
    /// </summary>
    private void Model_ClipboardCut(object sender, GridCutPasteEventArgs e)
    {
      if (CanDelete())
      {
        Model_ClipboardCopy(sender, e);
        DeleteSelected();
      }
      e.Handled = true;
    }

    /// <summary>
    /// Marking the event handled when deletion is not allowed blocks the cut.
    /// </summary>
    private void Model_ClipboardCanCut(object sender, GridCutPasteEventArgs e)
    {
      if (!CanDelete())
        e.Handled = true;
    }

    private void gridTags_QueryCanOleDragRange(object sender, Syncfusion.Windows.Forms.Grid.GridQueryCanOleDragRangeEventArgs e)
        {
            e.Cancel = true;
        }

    private void gridTags_CurrentCellKeyDown(object sender, KeyEventArgs e)
    {
    }

    private void RowsDeleting(object sender, GridRowRangeEventArgs e)
    {
      e.Cancel=true;
    }

    /// <summary>
    /// Cancels exactly one edit start after a multi-row Space toggle, then clears the flag.
    /// </summary>
    private void gridTags_CurrentCellStartEditing(object sender, System.ComponentModel.CancelEventArgs e)
    {
      if (m_bDisableEdit)
      {
        m_bDisableEdit = false;
        e.Cancel = true;
      }
    }

    #endregion

    #region Dialog Events...
    
    /// <summary>
    /// On the first pass it raises the close delegate and calls Close again, and that nested call
    /// falls through because m_bClose is now set; the button handlers set the flag first, so their
    /// Close calls skip this block.
    /// </summary>
    private void OnFormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
    {
      if (!m_bClose)
      {
        m_bClose = true;
        if (m_closeDelegate != null)
          m_closeDelegate(m_SymbolID, this);
        this.Close();
      }
    }

    /// <summary>
    /// Restores the saved window placement for this dialog, then widens the Name column to fit.
    /// </summary>
    private void TagEditDlg_Load(object sender, System.EventArgs e)
    {
      ElveRo.PG5.LanverexLib.RestoreWindowPlacement(this, "SymbolEditor", "TagEdit", true);
      SetSize();
    }

    /// <summary>
    /// When the old value of the first changed cell is a name with a recorded error, the error is
    /// dropped and the grid repainted, so the red marker clears as soon as the name is edited.
    /// </summary>
    private void Model_CellsChanged(object sender, Syncfusion.Windows.Forms.Grid.GridCellsChangedEventArgs e)
    {
      if (e.SavedCellsInfo != null && htErrors.ContainsKey(e.SavedCellsInfo[0].CellValue.ToString()))
      {
        htErrors.Remove(e.SavedCellsInfo[0].CellValue.ToString());
        gridTags.Invalidate();
      }
    }

    private void gridTags_Resize(object sender, EventArgs e)
    {
      this.gridTags.Model.CommandStack.Enabled = false;
      SetSize();
      this.gridTags.Model.CommandStack.Enabled = false;
    }
    
    /// <summary>
    /// The Name column takes the remaining width: grid width minus 22 minus the widths of column 0
    /// and Contains. For a 412-pixel grid with column 0 at 0 and Contains at 80, Name gets 412 - 22
    /// - 0 - 80 = 310.
    /// </summary>
    private void SetSize()
    {
      gridTags.Model.Cols.Hidden["ID"] = true;
      gridTags.Model.ColWidths["Name"] = this.gridTags.Width - 22 - this.gridTags.Model.ColWidths[0] - this.gridTags.Model.ColWidths["Contains"];
    }

    /// <summary>
    /// Styles each cell as it is drawn: column 1 is the Contains checkbox, column 2 the Name, and
    /// column 3 is locked whenever the Name cell beside it is empty; header rows and column 0 are
    /// skipped.
    /// </summary>
    private void Model_QueryCellInfo(object sender, Syncfusion.Windows.Forms.Grid.GridQueryCellInfoEventArgs e)
    {
      if (e.RowIndex > 0 && e.ColIndex > 0)
      {
        if (e.ColIndex == 1 && m_IDList != null)
        {
          // The grid row is turned into a list position and used to index Table.Rows directly,
          // which depends on the unsorted view.
          int nPosition = this.gridTags.Binder.RowIndexToPosition(e.RowIndex);
          CurrencyManager rsm = (CurrencyManager) this.BindingContext[ gridTags.DataSource ];
          if (nPosition < ((DataView)rsm.List).Table.Rows.Count)
          {
            if (((DataView)rsm.List).Table.Rows[nPosition].RowState != DataRowState.Detached && ((DataView)rsm.List).Table.Rows[nPosition].RowState != DataRowState.Deleted)
            {
              DataRow dr = ((DataView)rsm.List).Table.Rows[nPosition];
              // Tri-state is turned off unless the tag is held by some but not all listed symbols.
              // With three symbols, a count of 2 keeps the indeterminate option, while 0, 3 or a
              // new row without an ID give a plain two-state box.
              if (dr["ID"] == System.DBNull.Value || !m_htTags.ContainsKey( (int) dr["ID"]) || ((int) m_htTags[(int) dr["ID"]] == 0) || ((int) m_htTags[(int) dr["ID"]] == m_IDList.Count))
              {
                e.Style.TriState = false;
              }
            }
            else
            {
              // Deleted or detached rows, and positions past the table such as the add-new row,
              // get a plain box that cannot be edited.
              e.Style.TriState = false;
              e.Style.ReadOnly = true;
            }
          }
          else
          {
            e.Style.TriState = false;
            e.Style.ReadOnly = true;
          }
        }
        if (e.ColIndex == 2)
        {
          int nPosition = this.gridTags.Binder.RowIndexToPosition(e.RowIndex);
          CurrencyManager rsm = (CurrencyManager) this.BindingContext[ gridTags.DataSource ];
          if (nPosition < ((DataView)rsm.List).Table.Rows.Count && ((DataView)rsm.List).Table.Rows[nPosition].RowState != DataRowState.Detached && ((DataView)rsm.List).Table.Rows[nPosition].RowState != DataRowState.Deleted)
          {
            DataRow dr = ((DataView)rsm.List).Table.Rows[nPosition];
            if (dr["ID"] != System.DBNull.Value)
            {
              int id = (int) dr["ID"];
              // Tags flagged ReadOnly in the dataset are greyed out and cannot be renamed.
              DataRow tagRow = m_SymDataSet.TagTable.FindByID(id);
              if (tagRow != null && (bool) tagRow["ReadOnly"] )
              {
                e.Style.ReadOnly = true;
                e.Style.TextColor = System.Drawing.Color.LightGray;
              }
            }

            // Only editable names are marked: error image 0, red text and the message as a
            // tooltip; every other name is reset to black with no image.
            if (htErrors.ContainsKey(dr["Name"].ToString()) && !e.Style.ReadOnly)
            {
              e.Style.ImageList = iconList;
              e.Style.ImageIndex = 0;
              e.Style.TextColor = Color.Red;
              e.Style.CellTipText = (string) htErrors[(string) dr["Name"]];
            }
            else
            {
              e.Style.ImageList = null;
              e.Style.TextColor = Color.Black;
            }
          }
        }
        else if (e.ColIndex == 3)
        {
          // Column 3 stays editable only while the Name cell to its left has text; otherwise it is
          // shown as an empty, grey, static cell.
          if (gridTags.Model[e.RowIndex, e.ColIndex-1].CellValue != null && gridTags.Model[e.RowIndex, e.ColIndex-1].CellValue.ToString().Length > 0)
            e.Style.ReadOnly=false;
          else
          {
            e.Style.CellType = "Static";
            e.Style.ReadOnly = true;
            e.Style.TextColor = Color.LightGray;
            e.Style.Text = "";
          }
        }
      }
    }

    #endregion

    /// <summary>
    /// Builds the local copy of every dataset tag with its ID, name and link state; Contains
    /// defaults to true, so rows added through the grid's new row start checked.
    /// </summary>
    private DataTable GetTagTable()
    {
      // Build DataTable information
      DataTable tagTable = new DataTable("TagTable");
      
      DataColumn dc;
      // Create first column 
      dc = new DataColumn("ID",typeof(int));
      tagTable.Columns.Add(dc);
      // Create Second Column
      dc = new DataColumn("Name",typeof(string));
      tagTable.Columns.Add(dc);

      // Create Third Column
      dc = new DataColumn("Contains",typeof(bool));
      dc.DefaultValue = true;
      tagTable.Columns.Add(dc);

      
      
      if (m_SymDataSet != null)
      {
        foreach(DataRow dr in m_SymDataSet.TagTable.Rows)
        {
          DataRow row = tagTable.NewRow();
          row["ID"] = dr["ID"];
          row["Name"] = dr["Name"];
          if (m_IDList != null)
          {
            List<int> contained = new List<int>();
            {
              // The TagID filter is built from the integer ID, so no escaping is needed.
              DataRow[] tlRow = (DataRow[]) m_SymDataSet.TagListTable.Select(String.Format("TagID = {0}", dr["ID"].ToString()));
              {
                foreach ( DataRow tl in tlRow )
                {
                  int symbolID = (int) tl["SymbolID"];
                  // Each listed symbol is counted once, even when TagListTable holds duplicate
                  // links for it.
                  if (m_IDList.Contains(symbolID) && !contained.Contains(symbolID))
                    contained.Add(symbolID);
                }
              }
              // Records the count for Model_QueryCellInfo; Hashtable.Add throws if a tag ID
              // appears twice in TagTable. Example: for the list {5, 7, 9} and links of tag 4 to
              // 5, 5 and 7, the count is 2, which is neither 0 nor 3, so Contains becomes DBNull
              // (indeterminate).
              m_htTags.Add((int) dr["ID"], contained.Count);
              if (contained.Count == 0)
                row["Contains"] = false;
              else if (contained.Count == m_IDList.Count)
                row["Contains"] = true;
              else
                row["Contains"] = DBNull.Value;
            }
          }
          else
          {
            // In single mode a tag is checked when at least one link pairs it with m_SymbolID.
            DataRow[] tlRow = (DataRow[]) m_SymDataSet.TagListTable.Select(String.Format("TagID = {0} AND SymbolID = {1}", dr["ID"].ToString(), m_SymbolID.ToString()));
            {
              row["Contains"] = tlRow.Length > 0;
            }
          }
          tagTable.Rows.Add(row);
        }
      }

      return tagTable;
    }

    /// <summary>
    /// Prepares a name for a DataTable LIKE filter: *, %, [ and ] are wrapped in brackets so they
    /// match literally, and quotes are doubled. For example a*b'c becomes a[*]b''c, so the filter
    /// matches the name exactly, with case following the table's CaseSensitive setting.
    /// </summary>
    private static string EscapeLikeValue(string value)
    {
      StringBuilder sb = new StringBuilder();
      foreach (char c in value)
      {
        if (c == '*' || c == '%' || c == '[' || c == ']')
          sb.Append('[').Append(c).Append(']');
        else if (c == '\'')
          sb.Append("''");
        else
          sb.Append(c);
      }
      return sb.ToString();
    }

    /// <summary>
    /// Works in two phases: validation fills htErrors and blocks every change if any name fails,
    /// then the apply phase writes the local table back to the dataset. In read-only mode it only
    /// saves the placement and closes.
    /// </summary>
    private void btOK_Click(object sender, System.EventArgs e)
    {
      if (!m_bReadOnly)
      {
        this.htErrors.Clear();
        string name;
        bool bRet = true;
        string strError=String.Empty;
        ArrayList ar = new ArrayList();
        // Tags missing from the local table were deleted in the dialog; they are gathered here
        // only when the row counts differ, and removed after the links have been updated.
        if (SymDataSet.TagTable.Rows.Count != m_tagTable.Rows.Count)
        {
          foreach(DataRow dr in SymDataSet.TagTable.Rows)
          {
            DataRow[] drs = m_tagTable.Select(String.Format("ID = {0}", dr["ID"].ToString()));
            if (drs == null || drs.Length == 0)
              ar.Add(dr);
          }
        }
        {
          // Each non-empty trimmed name must pass CheckTagName, must not repeat within the dialog,
          // and must not match the name of a different tag in the dataset. After the first
          // failure, later names are only checked with CheckTagName.
          List<string> checkNames = new List<string>(); // remove possibility of 2 names clashing
          foreach(DataRow dr in m_tagTable.Rows)
          {
            name = dr["Name"].ToString().Trim();
            if (name.Length != 0)
            {
              if (!SymDataSet.CheckTagName(name))
              {
                strError = languageManager.GetMessage("@tagnameinvalid");
                if (!htErrors.ContainsKey(name))
                  htErrors.Add(name, strError);
                bRet = false;
              }
              if (bRet)
              {
                if (checkNames.Contains(name))
                {
                  strError = languageManager.GetMessage("@tagnamepresent");
                  if (!htErrors.ContainsKey(name))
                    htErrors.Add(name, strError);
                  bRet = false;
                }
                else
                {
                  checkNames.Add(name);
                  try
                  {
                    DataRow[] foundRows = (DataRow[]) m_SymDataSet.TagTable.Select(string.Format("Name LIKE '{0}'", EscapeLikeValue(name)));
                    foreach (DataRow tr in foundRows)
                    {
                      // A match is a clash only when it belongs to another tag; a row whose own
                      // name is unchanged finds itself and passes.
                      if (dr["ID"] == System.DBNull.Value || (int) dr["ID"] != (int) tr["ID"])
                      {
                        strError = languageManager.GetMessage("@tagnamepresent");
                        if (!htErrors.ContainsKey(name))
                          htErrors.Add(name, strError);
                        bRet = false;
                      }
                    }
                  }
                  catch
                  {
                    strError = languageManager.GetMessage("@tagnameinvalid");
                    if (!htErrors.ContainsKey(name))
                      htErrors.Add(name, strError);
                    bRet = false;
                  }
                }
              }
            }
          }


          // Opens one undo step and keeps the symbol's old Tags value so that a single undo row
          // can record the change.
          if (bRet)
          {
            Cursor = Cursors.WaitCursor;
            SymDataSet.SetUndoStep(UndoStep.DatabaseChanged);
            DataRow symrow = m_SymDataSet.SymbolTable.FindByID(m_SymbolID);
            string strTags = null;
            if (symrow != null)
              strTags = symrow["Tags"].ToString();
            bool bModified = false;
            int tagID = -1;
            foreach(DataRow dr in m_tagTable.Rows)
            {
              // A row whose name has been blanked only unlinks that tag from m_SymbolID; the tag
              // itself stays in TagTable.
              if (dr["Name"].ToString().Length == 0)
              {
                if (dr["ID"] != System.DBNull.Value)
                {
                  tagID = (int) dr["ID"];
                  DataRow[] ataslistrow = (DataRow[]) m_SymDataSet.TagListTable.Select(String.Format("TagID = {0} AND SymbolID = {1}", tagID.ToString(), m_SymbolID.ToString()));
                  foreach (DataRow tagrow in ataslistrow)
                  {
                    m_SymDataSet.TagListTable.Rows.Remove(tagrow);
                    bModified = true;
                  }
                }
                continue;
              }
              // An existing tag whose name differs is renamed in place, and a row without an ID
              // becomes a new tag whose ID AddTagI returns.
              if (dr["ID"] != System.DBNull.Value)
              {
                DataRow tagrow = m_SymDataSet.TagTable.FindByID((int) dr["ID"]);
                if (tagrow != null && tagrow["Name"].ToString() != dr["Name"].ToString())
                {
                  tagrow["Name"] = dr["Name"].ToString();
                  bModified=true;
                }

                tagID = (int) dr["ID"];
              }
              else
              {
                tagID = m_SymDataSet.AddTagI(dr["Name"].ToString(), "", false);
                bModified = true;
              }
              // In multi mode DBNull (indeterminate) leaves the links alone, true adds a link for
              // each listed symbol that lacks one, and false removes the links of the listed
              // symbols. Example: with {5, 7, 9} and an existing link to 5, checking the tag adds
              // links for 7 and 9.
              if (m_IDList != null)
              {
                if (dr["Contains"] != System.DBNull.Value)
                {
                  List<int> ids = new List<int>();
                  DataRow[] tagListrows = (DataRow[]) m_SymDataSet.TagListTable.Select(String.Format("TagID = {0}", tagID.ToString()));
                  foreach (DataRow tagrow in tagListrows)
                  {
                    if (m_IDList.Contains((int) tagrow["SymbolID"]))
                      ids.Add((int) tagrow["SymbolID"]);
                  }

                  if ((bool) dr["Contains"])
                  {
                    foreach (int i in m_IDList)
                    {
                      if(!ids.Contains(i))
                      {
                        DataRow symtg = m_SymDataSet.TagListTable.NewRow();
                        symtg["SymbolID"] = i;
                        symtg["TagID"] = tagID;
                        m_SymDataSet.TagListTable.Rows.Add(symtg);
                        bModified=true;
                      }
                    }
                  }
                  else
                  {
                    foreach (int i in ids)
                    {
                      DataRow[] asTagListrow = (DataRow[]) m_SymDataSet.TagListTable.Select(String.Format("TagID = {0} AND SymbolID = {1}", tagID.ToString(), i.ToString()));
                      foreach (DataRow tagrow in asTagListrow)
                      {
                        m_SymDataSet.TagListTable.Rows.Remove(tagrow);
                        bModified = true;
                      }
                    }
                  }
                }
              }
              else
              {
                DataRow[] tagListrow = (DataRow[]) m_SymDataSet.TagListTable.Select(String.Format("TagID = {0} AND SymbolID = {1}", tagID.ToString(), m_SymbolID.ToString()));
                {
                  // In single mode an indeterminate value is treated as checked and written back
                  // before it is used.
                  if (dr["Contains"] == System.DBNull.Value)
                  {
                    dr["Contains"] = true; 
                    bModified=true;
                  }

                  if ((bool) dr["Contains"])
                  {
                    if (tagListrow.Length == 0)
                    {
                      DataRow symtg = m_SymDataSet.TagListTable.NewRow();
                      symtg["SymbolID"] = m_SymbolID;
                      symtg["TagID"] = tagID;
                      m_SymDataSet.TagListTable.Rows.Add(symtg);
                      bModified=true;
                    }
                  }
                  else
                  {
                    foreach (DataRow tagrow in tagListrow)
                    {
                      m_SymDataSet.TagListTable.Rows.Remove(tagrow);
                      bModified=true;
                    }
                  }
                }
              }
            }
            // The symbol grid's m_bDisableUpdate flag is raised while the deleted tags are removed
            // and lowered afterwards.
            m_grid.m_bDisableUpdate = true;
            foreach (DataRow drow in ar)
            {
              m_SymDataSet.TagTable.Rows.Remove(drow);
              bModified=true;
            }
            m_grid.m_bDisableUpdate = false;
            // The undo row stores the symbol's Tags before and after, and is added only when
            // something changed and the symbol row was found.
            if (bModified)
            {
              if (symrow != null)
                m_SymDataSet.AddUndoRow(symrow, "Tags", (object) strTags, symrow["Tags"]);
              m_SymDataSet.Modified = true;
            }
            ElveRo.PG5.LanverexLib.SaveWindowPlacement(this, "SymbolEditor", "TagEdit");
            m_bClose = true;
            if (m_closeDelegate != null)
              m_closeDelegate(m_SymbolID, this);
            Close();
            return;
          }
        }
        // Validation failed: the grid is repainted to show the markers, the last error message is
        // shown, and the cursor moves to an erroneous row; the dialog stays open and nothing has
        // been written.
        gridTags.Invalidate();
        MessageBox.Show(strError, "Tag Name Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
        SelectLastErrorRow();
        return;
      }
      ElveRo.PG5.LanverexLib.SaveWindowPlacement(this, "SymbolEditor", "TagEdit");
      m_bClose = true;
      if (m_closeDelegate != null)
        m_closeDelegate(m_SymbolID, this);
      Close();
    }

    /// <summary>
    /// Walks the data rows after the headers and maps each to its DataRow through the binder's
    /// record state, returning the first grid row that holds the same row object, or -1.
    /// </summary>
    public int GetRowIndex(DataRow p_dr)
    {
      for (int idx = gridTags.Model.Rows.HeaderCount + 1; idx <= gridTags.Model.RowCount; idx++)
      {
        GridBoundRecordState rs = gridTags.Binder.GetRecordStateAtRowIndex(idx);
        if (rs != null)
        {
          int nPosition = rs.Position;
          CurrencyManager rsm = rs.ListManager as CurrencyManager;
          if (rsm != null)
          {
            DataView v = rsm.List as DataView;
            if (v != null && v.Count > nPosition)
            {
              DataRow dr = v[nPosition].Row;
              if (dr == p_dr)
              {
                  return idx;
              }
            }
          }
        }
      }
      return -1;

    }
    
    /// <summary>
    /// Visits rows in table order and moves the cursor to the Name cell of each one with an error,
    /// so the cursor ends on the last erroneous row.
    /// </summary>
    private void SelectLastErrorRow()
    {
      int rowIndex;
      foreach (DataRow dr in (gridTags.DataSource as DataTable).Rows)
      {
        if (dr["Name"] != DBNull.Value && htErrors.ContainsKey((string) dr["Name"]))
        {
          rowIndex = GetRowIndex(dr);
          gridTags.CurrentCell.MoveTo(rowIndex, 2);
        }
      }
      gridTags.Invalidate();
    }

    /// <summary>
    /// Closes without writing anything back; edits in the local table are discarded.
    /// </summary>
    private void btCancel_Click(object sender, System.EventArgs e)
    {
      ElveRo.PG5.LanverexLib.SaveWindowPlacement(this, "SymbolEditor", "TagEdit");
      m_bClose = true;
      if (m_closeDelegate != null)
        m_closeDelegate(m_SymbolID, this);
      Close();
    }
    
    /// <summary>
    /// Checks every row, which also replaces any indeterminate state; the dataset changes only on
    /// OK.
    /// </summary>
    private void btSelectAll_Click(object sender, EventArgs e)
    {
      foreach (DataRow dr in (gridTags.DataSource as DataTable).Rows)
        dr["Contains"] = true;
      gridTags.Invalidate();
    }

    private void btClearAll_Click(object sender, EventArgs e)
    {
      foreach (DataRow dr in (gridTags.DataSource as DataTable).Rows)
        dr["Contains"] = false;
      gridTags.Invalidate();
    }

    /// <summary>
    /// Tab on the Name cell of the last row moves focus to the Help button, Return near the end
    /// arms m_bEnter, Ctrl+X without Alt cuts only deletable rows, and Space sets Contains across
    /// the selected rows.
    /// </summary>
    private void gridTags_KeyDown(object sender, KeyEventArgs e)
    {
      bool bControl = (((int)e.Modifiers & (int)Keys.Control) != 0);
      bool bAlt = (((int)e.Modifiers & (int)Keys.Alt) != 0);
      if (e.KeyCode == Keys.Tab)
      {
        if (gridTags.CurrentCell != null && gridTags.CurrentCell.RowIndex == gridTags.Model.RowCount && gridTags.CurrentCell.ColIndex == 2)
        {
          e.Handled = true;
          btHelp.Focus();
        }
      }
      else if (e.KeyCode == Keys.Return)
      {
        if (gridTags.CurrentCell != null && gridTags.CurrentCell.RowIndex >= gridTags.Model.RowCount-1)
          m_bEnter = true;
      }
      else if (e.KeyCode == Keys.X)
      {
        if (bControl && !bAlt)
        {
          if (CanDelete())
            gridTags.Model.CutPaste.Cut();
          e.Handled = true;
        }
      }
      else if (e.KeyCode == Keys.Space)
      {
        bool bDisable = false;
        GridRangeInfoList rlist =  gridTags.Selections.GetSelectedRows(false,false);
        int value = 0;
        CurrencyManager rsm = (CurrencyManager) this.BindingContext[ gridTags.DataSource ];
        if (rlist.Count > 1)
          bDisable = true;
        int iChecked = -1;
        if (gridTags.CurrentCell != null && gridTags.CurrentCell.ColIndex == 1)
          iChecked = gridTags.CurrentCell.RowIndex;
        foreach( GridRangeInfo range in rlist )
        {
          bDisable = range.Top != range.Bottom;
          for ( int rowIndex = range.Top; rowIndex <= range.Bottom; rowIndex ++ )
          {
            int pos = gridTags.Binder.RowIndexToPosition(rowIndex);
            if (((DataView)rsm.List).Table.Rows.Count > pos && pos > -1)
            {
              // The first selected row in the table sets value: 1 if it is checked, otherwise 2.
              // Each other row gets the opposite of that state, and the current checkbox row is
              // written with the first row's state, so its flip comes from the grid's own handling
              // when the key is not marked handled.
              if (value == 0)
              {
                if (true.Equals(((DataView)rsm.List).Table.Rows[pos]["Contains"]))
                  value = 1;
                else
                  value = 2;
              }

              if (iChecked == rowIndex)
              {
                  ((DataView)rsm.List).Table.Rows[pos]["Contains"] = value == 1 ? true : false;
              }
              else
              {
                  ((DataView)rsm.List).Table.Rows[pos]["Contains"] = value == 1 ? false : true;
              }
            }
            else
              bDisable = true;
          }
        }
        // When bDisable is true, the key is marked handled and the next edit start is cancelled,
        // so the grid neither toggles nor opens the current cell.
        m_bDisableEdit = bDisable;
        e.Handled = bDisable;
      }
    }

    private void gridTags_CurrentCellActivating(object sender, GridCurrentCellActivatingEventArgs e)
    {
      // After Return on the last rows, the next activation on another row goes to the Name column,
      // ready for a new tag name.
      if (m_bEnter && e.RowIndex != gridTags.CurrentCell.RowIndex)
      {
        m_bEnter = false;
        e.ColIndex = 2;
      }
    }

    private void btHelp_Click(object sender, EventArgs e)
    {
      helpMan.HelpFiles = ElveRo.PG5.SymbolManager.Properties.Settings.Default.HelpFile;
      helpMan.ShowTopic(this, "TagEdit");
    }

    #region Delete code...
    private void mnuDelete_Click(object sender, EventArgs e)
    {
      DeleteSelected();
    }

    private void DeleteSelected()
    {
      // iColIndex holds the current row index and is used to put the cursor back once rows are
      // removed.
      int iColIndex = gridTags.CurrentCell.RowIndex;
      // While a cell is being edited, Delete works on its text: it removes the selected text, or
      // otherwise the single character after the caret, and no rows are removed.
      if (gridTags.CurrentCell.IsEditing)
      { // Doing in cell editing, so delete selected text or the next character...
        string selText;
        gridTags.CurrentCell.Renderer.GetSelectedText(out selText);
        if (selText.Length > 0)
        {
          gridTags.CurrentCell.Renderer.ReplaceSel("");
        }
        else
        {
          int pos = ((TextBoxBase)gridTags.CurrentCell.Renderer.Control).SelectionStart;
          if (pos < ((TextBoxBase)gridTags.CurrentCell.Renderer.Control).Text.Length)
          {
            ((TextBoxBase)gridTags.CurrentCell.Renderer.Control).SelectionLength = 1;
            gridTags.CurrentCell.Renderer.ReplaceSel("");
          }
        }
        return;
      }
      if (!CanDelete())
        return;
      GridRangeInfoList rlist = gridTags.Selections.GetSelectedRows(false, false);
      CurrencyManager rsm = (CurrencyManager) this.BindingContext[ gridTags.DataSource ];
      ArrayList rows = new ArrayList();
      foreach( GridRangeInfo range in rlist )
      {
        for (int rowIndex = range.Top; rowIndex <= range.Bottom; rowIndex++)
        {
          int r = gridTags.Binder.RowIndexToPosition(rowIndex);
          DataRow tagRow;
          if (r < ((DataView)rsm.List).Table.Rows.Count)
          {
            if (((DataView)rsm.List).Table.Rows[r]["ID"] != System.DBNull.Value)
            {
              // req is 1 when the row is checked, so a tag whose only link belongs to the edited
              // symbol still counts as unused. For example, a checked tag with 1 link is deleted
              // without asking, while one with 2 links asks first.
              int req = true.Equals(((DataView)rsm.List).Table.Rows[r]["Contains"]) ? 1 : 0;
              int id = (int) ((DataView)rsm.List).Table.Rows[r]["ID"];
              tagRow = m_SymDataSet.TagTable.FindByID(id);
              if (tagRow != null && !(bool) tagRow["ReadOnly"])
              {
                DataRow[] taglists = (DataRow[]) m_SymDataSet.TagListTable.Select(String.Format("TagID = {0}", id));
                if (taglists.Length <= req)
                  rows.Insert(0, r);
                else
                {
                  DialogResult d = MessageBox.Show(languageManager.GetMessage("@taggroupisused"), "Delete Tag Group", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Warning);
                  // Cancel stops the whole deletion with nothing removed, and No skips only this
                  // row.
                  if (d == DialogResult.Cancel)
                    return;
                  if (d == DialogResult.Yes)
                    rows.Insert(0, r);
                }
              }
            }
            else
              rows.Insert(0, r);
          }
        }
      }
      // Positions were inserted at the front, so within ascending ranges the higher positions are
      // removed first and the lower ones stay valid.
      for (int i = 0; i < rows.Count; i++)
      {
        m_tagTable.Rows.RemoveAt((int) rows[i]);
      }
      gridTags.CurrentCell.MoveTo(iColIndex, 2);
    }

    /// <summary>
    /// Returns false when any selected row is a ReadOnly tag or lies past the end of the table,
    /// such as the add-new row; an empty selection returns true.
    /// </summary>
    private bool CanDelete()
    {
      GridRangeInfoList rlist = gridTags.Selections.GetSelectedRows(false, false);
      CurrencyManager rsm = (CurrencyManager) this.BindingContext[ gridTags.DataSource ];
      bool bAbleToDelete = true;
      foreach( GridRangeInfo range in rlist )
      {
        for (int rowIndex = range.Top; rowIndex <= range.Bottom; rowIndex++)
        {
          int r = gridTags.Binder.RowIndexToPosition(rowIndex);
          DataRow tagRow;
          if (r < ((DataView)rsm.List).Table.Rows.Count)
          {
            if (((DataView)rsm.List).Table.Rows[r]["ID"] != System.DBNull.Value)
            {
              int id = (int) ((DataView)rsm.List).Table.Rows[r]["ID"];
              tagRow = m_SymDataSet.TagTable.FindByID(id);
              if (tagRow != null && (bool)tagRow["ReadOnly"])
                bAbleToDelete = false;
            }
          }
          else
            bAbleToDelete = false;
        }
      }
      return bAbleToDelete;
    }

    private void TagMenu_Opening(object sender, System.ComponentModel.CancelEventArgs e)
    {
      mnuDelete.Enabled = CanDelete();
    }
    #endregion

    /// <summary>
    /// While a cell is being edited, the paste goes into its text; otherwise the grid paste raises
    /// Model_ClipboardPaste, and any exception it throws is ignored.
    /// </summary>
    private void pasteToolStripMenuItem_Click(object sender, EventArgs e)
    {
      if (gridTags.CurrentCell != null && gridTags.CurrentCell.IsEditing)
      {
        gridTags.CurrentCell.Renderer.Paste();
      }
      else
      {
        try
        {
          gridTags.Model.CutPaste.Paste();
        }
        catch
        {

        }
      }
    }

    private void copyToolStripMenuItem_Click(object sender, EventArgs e)
    {
      if (gridTags.CurrentCell != null && gridTags.CurrentCell.IsEditing)
      {
        gridTags.CurrentCell.Renderer.Copy();
      }
      else
      {
        try
        {
          gridTags.Model.CutPaste.Copy();
        }
        catch
        {
        }
      }
    }

    private void Model_ClipboardPaste(object sender, GridCutPasteEventArgs e)
    {
      // Parse through the clipboard to extract text and separate by whitespace.
      // for each string add a row if it does not already exist
      // and mark the row as contained.
      if (Clipboard.ContainsData(DataFormats.Text))
      {
        // Splitting on spaces, tabs and line breaks leaves empty strings between separators, and
        // those are skipped below.
        string sVal = Clipboard.GetData(DataFormats.Text).ToString();
        string[] list = sVal.Split(new char[] { ' ', '\r', '\n', '\t' });
        bool bDisplayErr = false;
        List<string> aValidStrings = new List<string>();
        foreach (string nextstring in list)
        {
          if(!String.IsNullOrEmpty(nextstring))
          {
            if (!SymDataSet.CheckTagName(nextstring.Trim()))
            {
              // The warning appears only for the first invalid name; Cancel drops every name,
              // while OK skips the invalid ones and keeps the rest.
              if (!bDisplayErr)
              {
                DialogResult res = MessageBox.Show(languageManager.GetMessage("@tagerror"), "Symbol Editor", MessageBoxButtons.OKCancel, MessageBoxIcon.Warning);
                if (res == DialogResult.Cancel)
                {
                  aValidStrings.Clear();
                  break;
                }
                bDisplayErr = true;
              }
            }
            else
            {
              aValidStrings.Add(nextstring);
            }
          }
        }
        foreach (string nextstring in aValidStrings)
        {
          DataRow drSel = null;
          // A name that already exists, compared without case, is reused, so pasting "Alpha alpha"
          // gives a single row; otherwise a new row without an ID is added, and btOK_Click creates
          // that tag.
          foreach (DataRow dr in m_tagTable.Rows)
          {
            if (String.Compare(dr["Name"].ToString(), nextstring, StringComparison.OrdinalIgnoreCase) == 0)
            {
              drSel = dr;
              break;
            }
          }
          if (drSel == null)
          {
            drSel = m_tagTable.NewRow();
            drSel["Name"] = nextstring;
            m_tagTable.Rows.Add(drSel);
          }
          drSel["Contains"] = 1;
        }
      }
      e.Handled = true;
    }

    /// <summary>
    /// Puts the names of the checked rows in the selection on the clipboard, one per line, so
    /// checked Alpha and unchecked Beta give "Alpha\n"; the clipboard is cleared even when no row
    /// qualifies, and Model_ClipboardCut reuses this handler.
    /// </summary>
    private void Model_ClipboardCopy(object sender, GridCutPasteEventArgs e)
    {
      GridRangeInfoList rlist = gridTags.Selections.GetSelectedRows(false, false);
      CurrencyManager rsm = (CurrencyManager)this.BindingContext[gridTags.DataSource];

      // Parse through the data and build the string that we need to copy to the clipboard.
      StringBuilder sb = new StringBuilder();

      foreach (GridRangeInfo range in rlist)
      {
        for (int rowIndex = range.Top; rowIndex <= range.Bottom; rowIndex++)
        {
          int pos = gridTags.Binder.RowIndexToPosition(rowIndex);
          if (pos < 0 || pos >= ((DataView)rsm.List).Table.Rows.Count)
            continue;
          if (true.Equals(((DataView)rsm.List).Table.Rows[pos]["Contains"]))
          {
            sb.Append(((DataView)rsm.List).Table.Rows[pos]["Name"]);
            sb.Append("\n");
          }
        }
      }
      Clipboard.Clear();
      if (sb.Length > 0)
      {
        Clipboard.SetText(sb.ToString());
      }
      e.Handled = true;
    }
  }
}
