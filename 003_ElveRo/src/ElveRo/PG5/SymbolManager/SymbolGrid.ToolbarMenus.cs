/*
 * Drives the symbol grid's context menu, its column and find toolbar menus, and the launch of a
 * separate watch-window process that receives selected symbols. When the context menu opens,
 * mnuSymbols_Opening reads the database, the loaded symbol set, the filter and the grid's current
 * cell, and sets every item's text, visibility, enabled and checked state. The find toggles share
 * the m_FindInColumn list and rerun FindItem right away, so results follow each change. Column
 * commands toggle the grid model's hidden flags through ShowColumn. Import loads the plugin list
 * once and passes the chosen file to ImportSymbolFile.
 */
namespace ElveRo.PG5.SymbolManager
{
  using System;
  using System.Collections;
  using System.Collections.Generic;
  using System.ComponentModel;
  using System.Data;
  using System.Diagnostics;
  using System.IO;
  using System.Linq;
  using System.Reflection;
  using System.Runtime.InteropServices;
  using System.Text;
  using System.Windows.Forms;
  using Syncfusion.Windows.Forms.Grid;
  using ElveRo.PG5.SymUtils;

  public partial class SymbolGrid : UserControl
  {
    private void mnuSymbols_Opening(object sender, CancelEventArgs e)
    {

      // With no database the menu still opens, but with every top-level item disabled.
      if (m_DB == null)
      {
        foreach (ToolStripItem item in this.mnuSymbols.Items)
        {
          item.Enabled = false;
        }
        return;
      }

      // Without a language manager or a symbol set, items can't be labelled or evaluated, so the
      // menu is not shown at all.
      if ((languageManager == null) || (m_Symbols == null))
      {
        e.Cancel = true;
        return;
      }
      ContextMenuStrip cms = sender as ContextMenuStrip;

      // A template view needs all of these: no global dataset, a read-only symbol set, a filter
      // that edits overrides, and an empty owner path.
      bool isTemplate = m_DB.GetGlobalDataSet() == null && m_Symbols.ReadOnly && Filter.EditOverrides && m_Symbols.FOwner.Length == 0;
      // Extension tests ignore case, so an owner ending in ".PCX" also counts; this flag hides the
      // editing commands further down.
      bool bIsGsxLoaded = string.Compare(Path.GetExtension(m_Symbols.FOwner), ".pcd", StringComparison.OrdinalIgnoreCase) == 0 || string.Compare(Path.GetExtension(m_Symbols.FOwner), ".pcx", StringComparison.OrdinalIgnoreCase) == 0;

      // IsTableRange is true when no selection covers the current cell. A table range, a row range
      // containing the current row, or a cell range containing the current cell sets it false.
      // Column ranges are not checked, so a selection made only of columns still counts as not
      // covering the cell.
      GridRangeInfoList RangeInfoList = gdbSyms.Selections.Ranges;
      bool IsTableRange = true;
      foreach (GridRangeInfo RangeInfo in RangeInfoList)
      {
        if (RangeInfo.IsTable)
        {
          IsTableRange = false;
          break;
        }
        else if (RangeInfo.IsRows)
        {
          if (gdbSyms.CurrentCell.RowIndex >= RangeInfo.Top && gdbSyms.CurrentCell.RowIndex <= RangeInfo.Bottom)
          {
            IsTableRange = false;
            break;
          }
          else
          {
            continue;
          }
        }
        else if (RangeInfo.IsCells && gdbSyms.CurrentCell.RowIndex >= RangeInfo.Top && gdbSyms.CurrentCell.RowIndex <= RangeInfo.Bottom && gdbSyms.CurrentCell.ColIndex >= RangeInfo.Left && gdbSyms.CurrentCell.ColIndex <= RangeInfo.Right)
        {
          IsTableRange = false;
          break;
        }
      }
      // When the right-clicked cell lies outside the selection, the selection becomes just that
      // cell, so the commands below act on it rather than on an old selection.
      if (IsTableRange)
      {
        gdbSyms.Selections.Clear();
        gdbSyms.Selections.Add(GridRangeInfo.Cell(gdbSyms.CurrentCell.RowIndex, gdbSyms.CurrentCell.ColIndex));
      }

      string str;
      foreach (ToolStripItem item in cms.Items)
      {
        // Each label is looked up with the key "@" plus the item's Name, so renaming a menu item
        // in the designer changes its lookup key.
        str = languageManager.GetMessage(string.Format("@{0}", item.Name));
        item.Text = str;  // menu Language
      }
      // The advanced submenu's items are not in cms.Items and need their own pass.
      foreach (ToolStripItem item in this.advancedToolStripMenuItem.DropDownItems)
      {
        str = languageManager.GetMessage(string.Format("@{0}", item.Name));
        item.Text = str;  // menu Language
      }
      this.replacePrefixToolStripMenuItem.Enabled = m_Symbols != null;
      this.mnustatistic.Visible = false;
      this.copyToolStripMenuItem.Visible = true;
      this.mnusymbolReferences.Visible = !m_DB.ImportDB && !isTemplate && (m_DB.HasReferenceHandler() && m_Symbols != null) && m_DB.GetDataSet() == m_Symbols;
      this.showReferencesToolStripMenuItem.Visible = !m_DB.ImportDB && !m_DB.TemplateDB && !isTemplate;
      // Several items set here are assigned again further down with more conditions. For example,
      // newGroup and import are also hidden at the later line for .pcd/.pcx owners. Later
      // assignments win, so the order of these lines matters.
      this.goToDefinitionToolStripMenuItem.Visible = this.addToWatchWindowToolStripMenuItem.Visible = this.importToolStripMenuItem.Visible = this.sourceToolStripMenuItem.Visible = this.editDataToolStripMenuItem.Visible = this.sepCollapse.Visible = this.sepCoolumns.Visible = this.sepOnline.Visible = this.addressToolStripMenuItem.Visible = this.sourceToolStripMenuItem.Visible = this.advancedToolStripMenuItem.Visible = this.tagsToolStripMenuItem.Visible = this.newGroupToolStripMenuItem.Visible = !m_DB.ImportDB && !isTemplate;
      mnuListView.Visible = insertPregroupToolStripMenuItem.Visible = alignResourceToolStripMenuItem.Visible = m_DB.ImportDB;
      this.indexingToolStripMenuItem.Visible = m_DB.ImportDB || m_DB.TemplateDB;
      this.mnuListView.Checked = gdbSyms.m_bListView;
      indexingToolStripMenuItem.Enabled = CanIndexSelectedSymbols();

      // Undo and redo are offered only in import or template views.
      tUndoSeparator.Visible = this.undoToolStripMenuItem.Visible = redoToolStripMenuItem.Visible = (m_DB.ImportDB || isTemplate);
      this.sepReplace.Visible = this.expandAllToolStripMenuItem.Visible = this.collapseAllToolStripMenuItem.Visible = (!isTemplate || m_DB.ImportDB);
      this.columnstsmi.Visible = !isTemplate;
      this.filterToolStripMenuItem.Visible = sepFilter.Visible = false;

      showInternalsToolStripMenuItem.Visible = bIsGsxLoaded;
      if (Filter == null)
      {
        showInternalsToolStripMenuItem.Enabled = false;
      }
      else
      {
        showInternalsToolStripMenuItem.Checked = Filter.ShowInternals;
      }

      this.deleteUnusedSymbolsToolStripMenuItem.Enabled = m_DB.GetSymbolCount() > 0 && !ReadOnly && m_Symbols != null && !m_Symbols.ReadOnly;
      this.mnusortSymbols.Visible = deleteUnusedSymbolsToolStripMenuItem.Visible = createReferenceToolStripMenuItem.Visible = newGroupToolStripMenuItem.Visible = useLocalDeclarationmnu.Visible = toolSepAdv.Visible = SymbolsToGlobalsy5mnu.Visible = importToolStripMenuItem.Visible = newToolStripMenuItem.Visible = mnuchangeTags.Visible = sepNew.Visible = !m_DB.ImportDB && !isTemplate && !bIsGsxLoaded;
      this.pasteToolStripMenuItem.Visible = this.deleteToolStripMenuItem1.Visible = cutToolStripMenuItem.Visible = !bIsGsxLoaded;
      if (!this.mnuSymbols.Visible)
      {
        toolStripMenuItem5.Visible = false;
      }

      // typ stays null when there is no current cell or row. dataType then falls back to Const,
      // which keeps edit-data disabled.
      DataRow currentRow = null;
      GridCurrentCell currCell = gdbSyms.CurrentCell;
      if (currCell != null)
      {
        currentRow = gdbSyms.GetDataRow(currCell.RowIndex);
      }
      string typ = (currentRow == null ? null : currentRow["Type"] as string);
      SDataType dataType = (typ == null ? SDataType.Const : GetDataType(typ));

      // For a GROUP row its own ID is checked; for any other row, the group that contains it. ROOT
      // rows are never treated as inside a marked group. When the result is true, paste, delete,
      // moving, new symbol and new reference are disabled.
      bool insideBuildingBlock = false;
      if (currentRow != null && typ != "ROOT")
      {
        if (typ == "GROUP")
        {
          insideBuildingBlock = m_Symbols.IsGroupMarked((int)currentRow["ID"]);
        }
        else
        {
          insideBuildingBlock = m_Symbols.IsGroupMarked((int)currentRow["GroupID"]);
        }
      }

      this.undoToolStripMenuItem.Enabled = CanUndo();
      this.redoToolStripMenuItem.Enabled = CanRedo();
      this.insertPregroupToolStripMenuItem.Enabled = currCell != null;

      // True only for an existing non-root row; rows whose New column is not 0 are excluded.
      // rowCanChange also excludes groups, so reference and show-references commands need a plain
      // symbol.
      bool rowNotSelected = currentRow != null && typ != "ROOT" && (int)currentRow["New"] == 0;
      bool rowCanChange = rowNotSelected && typ != "GROUP";

      this.mnusortSymbols.Enabled = m_Symbols != null && m_Symbols.SymbolTable.Rows.Count > 0 && !this.ReadOnly && !m_Symbols.ReadOnly;
      this.mnusymbolReferences.Enabled = rowCanChange;
      CheckState checkState = GetUseLocalDeclCheckState();
      // An indeterminate state (a mixed selection) disables the item; otherwise it is enabled only
      // when the filter name ends in ".sy5".
      this.useLocalDeclarationmnu.Enabled = (checkState == CheckState.Indeterminate) ? false : Filter.Name.EndsWith(".sy5", StringComparison.OrdinalIgnoreCase);
      this.useLocalDeclarationmnu.CheckState = checkState;
      this.SymbolsToGlobalsy5mnu.Enabled = CanMoveSelectedSymbols();
      this.cutToolStripMenuItem.Enabled = CanDelete() && CanCopy() && !m_DB.ImportDB && !this.ReadOnly && m_Symbols != null && !m_Symbols.ReadOnly;
      copyToolStripMenuItem.Enabled = CanCopy() && !m_DB.ImportDB;
      this.pasteToolStripMenuItem.Enabled = CanPaste() && !m_DB.ImportDB && !insideBuildingBlock && !this.ReadOnly && m_Symbols != null && !m_Symbols.ReadOnly;
      this.deleteToolStripMenuItem1.Enabled = CanDelete() && !m_DB.ImportDB && !insideBuildingBlock && !this.ReadOnly && m_Symbols != null && !m_Symbols.ReadOnly;
      this.expandAllToolStripMenuItem.Enabled = (!this.gdbSyms.m_bListView);
      this.collapseAllToolStripMenuItem.Enabled = (!this.gdbSyms.m_bListView);
      moveDownToolStripMenuItem.Enabled = !m_DB.ImportDB && !insideBuildingBlock;
      moveUpToolStripMenuItem.Enabled = !m_DB.ImportDB && !insideBuildingBlock;

      // Online value editing applies only to Bool, Integer and Float symbols, and only when the
      // symbol set is online.
      bool bVariant = (dataType == SDataType.Bool || dataType == SDataType.Integer || dataType == SDataType.Float);
      bool editDataEnabled = m_Symbols.Online && rowCanChange && bVariant;
      this.editDataToolStripMenuItem.Enabled = editDataEnabled;
      createReferenceToolStripMenuItem.Enabled = rowCanChange && !this.gdbSyms.Model.ReadOnly && !m_Symbols.ReadOnly && !this.ReadOnly && !m_DB.ImportDB && !insideBuildingBlock;
      newToolStripMenuItem.Enabled = !this.gdbSyms.Model.ReadOnly && !m_Symbols.ReadOnly && !this.ReadOnly && !m_DB.ImportDB && !insideBuildingBlock && !m_bFilteredView;
      newGroupToolStripMenuItem.Enabled = CanCreateGroup();
      showReferencesToolStripMenuItem.Enabled = rowCanChange;
      goToDefinitionToolStripMenuItem.Enabled = CanGotoDef();
      // Watch-window entries need an existing non-root row outside import and template views; rows
      // of type Block are excluded.
      bool bEnabled = rowNotSelected && (!m_DB.ImportDB && !m_DB.TemplateDB && !(dataType == SDataType.Block));
      this.addToWatchWindowToolStripMenuItem.Enabled = bEnabled;
      this.mnumakePublic.Enabled = this.mnumakeExternal.Enabled = this.mnumakeExternal.Enabled = rowNotSelected && !m_DB.ImportDB;
      // "Scope" is not one of IsColFiltered's switch cases, so only a free filter that names Scope
      // hides this item.
      mnuchangeScope.Visible = !this.gdbSyms.Model.ReadOnly && !m_Symbols.ReadOnly && !this.ReadOnly && !m_DB.ImportDB && !IsColFiltered("Scope");

      importToolStripMenuItem.Enabled = (!m_Symbols.ReadOnly && !m_DB.ImportDB && !m_bFilteredView);
      exportToolStripMenuItem1.Enabled = CanExport();

      // Source is available for global data, global filters, or .pcd/.pcx owners.
      sourceToolStripMenuItem.Enabled = (Filter.DataSource == UsedDataSource.global || Filter.IsGlobalFilter() || (string.Compare(Path.GetExtension(m_Symbols.FOwner), ".pcd", StringComparison.OrdinalIgnoreCase) == 0 || string.Compare(Path.GetExtension(m_Symbols.FOwner), ".pcx", StringComparison.OrdinalIgnoreCase) == 0));

      // The menu's find commands mirror the enabled state of the matching toolbar buttons.
      findNextToolStripMenuItem.Enabled = tsFindNext.Enabled;
      findPreviousToolStripMenuItem.Enabled = tsFindPrev.Enabled;
    }

    /// <summary>
    /// Returns true only when a filtered view is active and the given column has its own filter, or
    /// the free filter mentions it. A filter that is empty or just "*" does not count. Unknown
    /// column names skip the switch and reach only the free-filter test.
    /// </summary>
    private bool IsColFiltered(string psColumn)
    {
      if (!m_bFilteredView)
        return false;

      if (m_Filter == null)
        return false;

      string sColFilter = string.Empty;
      switch (psColumn)
      {
        case "Name":
          if (m_Filter.NameFilter.Length > 0 && m_Filter.NameFilter.Trim() != "*")
            sColFilter = m_Filter.NameFilter;
          break;
        case "Type":
          sColFilter = m_Filter.Type;
          break;
        case "Expression":
          sColFilter = m_Filter.Expression;
          break;
        case "Comment":
          sColFilter = m_Filter.CommentFilter;
          break;
        case "Tags":
          sColFilter = m_Filter.Tag;
          break;
        case "GroupID":
          sColFilter = m_Filter.GroupFilter;
          break;
        case "ScopeID":
          sColFilter = m_Filter.Scopes;
          break;
        default:
          break;
      }
      if (sColFilter.Length > 0 && sColFilter.Trim() != "*")
        return true;


      // The free filter is split on spaces and '='. For example, "Tags=Motor Scope=Local" gives
      // "Tags", "Motor", "Scope", "Local", so "scope" matches "Scope" case-insensitively. The
      // Contains check before the split is case-sensitive, though, so it decides whether the split
      // runs at all.
      if (m_Filter.FreeFilter != null && m_Filter.FreeFilter.Contains(psColumn))
      {
        string[] sParts = m_Filter.FreeFilter.Split(new char[] { ' ', '=' });
        foreach (string s in sParts)
        {
          if (string.Compare(s, psColumn, StringComparison.OrdinalIgnoreCase) == 0)
            return true;
        }
      }
      return false;
    }

    /// <summary>
    /// Returns true in every state, so export stays enabled whenever it is offered.
    /// </summary>
    public bool CanExport()
    {
      return true;
    }
    /// <summary>
    /// Import is refused with no symbol set, for a read-only set, and for owners with a .pcd or
    /// .pcx extension.
    /// </summary>
    public bool CanImport()
    {
      if (m_Symbols == null)
      {
        return false;
      }
      bool bIsGsxLoaded = string.Compare(Path.GetExtension(m_Symbols.FOwner), ".pcd", StringComparison.OrdinalIgnoreCase) == 0 || string.Compare(Path.GetExtension(m_Symbols.FOwner), ".pcx", StringComparison.OrdinalIgnoreCase) == 0;
      if ((m_Symbols != null) && !bIsGsxLoaded && !m_Symbols.ReadOnly)
      {
        return true;
      }
      return false;
    }

    /// <summary>
    /// The new group's parent comes from the current row. With no row it is -1 (top level). For a
    /// symbol row it is the row's GroupID, so the new group becomes a sibling. For a GROUP row it
    /// is the row's GrID, and the row is expanded so the new child is visible. For ROOT it is -1.
    /// </summary>
    private void newGroupToolStripMenuItem_Click(object sender, EventArgs e)
    {
      if (!CanCreateGroup())
      {
        return;
      }

      DataRow parent = gdbSyms.GetDataRow(gdbSyms.CurrentCell.RowIndex);

      int parentID = -1;
      if (parent != null)
      {
        parentID = (int)(parent["GroupID"]);
        if (parent["Type"].ToString() == "GROUP")
        {
          gdbSyms.ExpandAtRowIndex(gdbSyms.CurrentCell.RowIndex);
          parentID = (int)(parent["GrID"]);
        }
        else if (parent["Type"].ToString() == "ROOT")
        {
          parentID = -1;
        }
      }
      AddNewGroup(parentID);
    }

    /// <summary>
    /// Flips row-selection mode, syncs the check mark and reruns the current search so the grid
    /// reflects the new mode at once.
    /// </summary>
    private void mnuselectRows_Click(object sender, EventArgs e)
    {
      m_bSelectRows = !m_bSelectRows;
      this.mnuselectRows.CheckState = m_bSelectRows == true ? CheckState.Checked : CheckState.Unchecked;
      FindItem(tsFind.Text);
    }

    /// <summary>
    /// Flips whole-word matching, syncs the check mark and reruns the search with the toolbar text.
    /// </summary>
    private void matchWholeWord_Click(object sender, EventArgs e)
    {
      m_bWholeWord = !m_bWholeWord;
      this.mnumatchWholeWord.CheckState = m_bWholeWord == true ? CheckState.Checked : CheckState.Unchecked;
      FindItem(tsFind.Text);
    }

    /// <summary>
    /// Each of these handlers toggles one column name in m_FindInColumn: it removes the name if
    /// present, otherwise adds it. It then reruns the search. The names must match those tested in
    /// tbAdvanced_DropDownOpened.
    /// </summary>
    private void mnuFindInComment_Click(object sender, EventArgs e)
    {
      if (m_FindInColumn.IndexOf("Comment") > -1)
      {
        m_FindInColumn.Remove("Comment");
      }
      else
      {
        m_FindInColumn.Add("Comment");
      }
      FindItem(tsFind.Text);
    }

    /// <summary>
    /// The symbol-name column is tracked under "Name", not under the menu's own wording.
    /// </summary>
    private void mnuFindInSymbol_Click(object sender, EventArgs e)
    {
      if (m_FindInColumn.IndexOf("Name") > -1)
      {
        m_FindInColumn.Remove("Name");
      }
      else
      {
        m_FindInColumn.Add("Name");
      }
      FindItem(tsFind.Text);
    }

    private void expressionToolStripMenuItem_Click(object sender, EventArgs e)
    {
      if (m_FindInColumn.IndexOf("Expression") > -1)
      {
        m_FindInColumn.Remove("Expression");
      }
      else
      {
        m_FindInColumn.Add("Expression");
      }
      FindItem(tsFind.Text);
    }

    private void mnuFindInAddress_Click(object sender, EventArgs e)
    {
      if (m_FindInColumn.IndexOf("Address") > -1)
      {
        m_FindInColumn.Remove("Address");
      }
      else
      {
        m_FindInColumn.Add("Address");
      }
      FindItem(tsFind.Text);
    }

    private void tagToolStripMenuItem_Click(object sender, EventArgs e)
    {
      if (m_FindInColumn.IndexOf("Tags") > -1)
      {
        m_FindInColumn.Remove("Tags");
      }
      else
      {
        m_FindInColumn.Add("Tags");
      }
      FindItem(tsFind.Text);
    }

    /// <summary>
    /// Rebuilds the check marks from m_FindInColumn each time the dropdown opens, so they can't
    /// drift from the list the toggles edit.
    /// </summary>
    private void tbAdvanced_DropDownOpened(object sender, EventArgs e)
    {
      this.mnuFindInAddress.CheckState = m_FindInColumn.IndexOf("Address") > -1 ? CheckState.Checked : CheckState.Unchecked;
      this.mnuFindInComment.CheckState = m_FindInColumn.IndexOf("Comment") > -1 ? CheckState.Checked : CheckState.Unchecked;
      this.mnuFindInExpression.CheckState = m_FindInColumn.IndexOf("Expression") > -1 ? CheckState.Checked : CheckState.Unchecked;
      this.mnuFindInSymbol.CheckState = m_FindInColumn.IndexOf("Name") > -1 ? CheckState.Checked : CheckState.Unchecked;
      this.mnuFindInTag.CheckState = m_FindInColumn.IndexOf("Tags") > -1 ? CheckState.Checked : CheckState.Unchecked;
    }

    /// <summary>
    /// First compares the search text with the whole string with the wildcard compare. If that
    /// fails, it compares it with each token after splitting on space, + , - , comma, colon,
    /// brackets and period. For example, "Motor.Speed[2]" yields "Motor", "Speed" and "2", so a
    /// search for "Speed" can match the middle token. Empty tokens from adjacent separators are
    /// skipped, and an empty string returns false after the whole-string test.
    /// </summary>
    private bool FindInStr(string sStr, string sSub)
    {
      if (LanverexLib.WildcardCompare(sSub, sStr))
      {
        return true;
      }
      else
      {
        if (sStr.Length == 0)
          return false;

        string[] sBuf = sStr.Split(new char[] { ' ', '+', '-', ',', ':', '[', ']', '.' });
        foreach (string s in sBuf)
        {
          if (s.Length > 0 && LanverexLib.WildcardCompare(sSub, s))
          {
            return true;
          }
        }
      }
      return false;
    }


    /// <summary>
    /// Labels are localised on every opening. A checked item means the column is visible, the
    /// inverse of the grid's Hidden flag. Lock symbol name mirrors m_bLockSymbolName instead of a
    /// column.
    /// </summary>
    private void columnsToolStripMenuItem_DropDownOpened(object sender, EventArgs e)
    {
      this.commentToolStripMenuItem.Text = languageManager.GetMessage("@" + this.commentToolStripMenuItem.Name);
      this.addressToolStripMenuItem.Text = languageManager.GetMessage("@" + this.addressToolStripMenuItem.Name);
      this.tagsToolStripMenuItem.Text = languageManager.GetMessage("@" + this.tagsToolStripMenuItem.Name);
      this.scopeToolStripMenuItem.Text = languageManager.GetMessage("@" + this.scopeToolStripMenuItem.Name);
      this.sourceToolStripMenuItem.Text = languageManager.GetMessage("@" + this.sourceToolStripMenuItem.Name);
      this.lockSymbolNameToolStripMenuItem.Text = languageManager.GetMessage("@" + this.lockSymbolNameToolStripMenuItem.Name);
      this.commentToolStripMenuItem.CheckState = this.gdbSyms.Model.Cols.Hidden["Comment"] == true ? CheckState.Unchecked : CheckState.Checked;
      this.addressToolStripMenuItem.CheckState = this.gdbSyms.Model.Cols.Hidden["Address"] == true ? CheckState.Unchecked : CheckState.Checked;
      this.tagsToolStripMenuItem.CheckState = this.gdbSyms.Model.Cols.Hidden["Tags"] == true ? CheckState.Unchecked : CheckState.Checked;
      this.scopeToolStripMenuItem.CheckState = this.gdbSyms.Model.Cols.Hidden["ScopeID"] == true ? CheckState.Unchecked : CheckState.Checked;
      this.sourceToolStripMenuItem.CheckState = this.gdbSyms.Model.Cols.Hidden["Source"] == true ? CheckState.Unchecked : CheckState.Checked;
      this.lockSymbolNameToolStripMenuItem.CheckState = m_bLockSymbolName == true ? CheckState.Checked : CheckState.Unchecked;
    }

    /// <summary>
    /// Any exception while reading the hidden flag is reported as not visible rather than passed to
    /// the caller.
    /// </summary>
    public bool IsColumnVisible(string sColumn)
    {
      // visible if it was not hidden
      try
      {
         return this.gdbSyms.Model.Cols.Hidden[sColumn] == false;
      }
      catch
      {
        return false;
      }
    }

    private void addressToolStripMenuItem_Click(object sender, EventArgs e)
    {
      ShowAddress();
    }

    /// <summary>
    /// Passing the negated current Hidden flag makes each Show* method a toggle: a hidden column is
    /// shown and a visible one hidden.
    /// </summary>
    public void ShowAddress()
    {
      ShowColumn("Address", !this.gdbSyms.Model.Cols.Hidden["Address"]);
    }


    private void tagsToolStripMenuItem_Click(object sender, EventArgs e)
    {
      ShowTags();
    }

    public void ShowTags()
    {
      ShowColumn("Tags", !this.gdbSyms.Model.Cols.Hidden["Tags"]);
    }

    private void scopeToolStripMenuItem_Click(object sender, EventArgs e)
    {
      ShowScope();
    }

    public void ShowScope()
    {
      ShowColumn("ScopeID", !this.gdbSyms.Model.Cols.Hidden["ScopeID"]);
    }


    private void sourceToolStripMenuItem_Click(object sender, EventArgs e)
    {
      ShowSource();
    }

    public void ShowSource()
    {
      ShowColumn("Source", !this.gdbSyms.Model.Cols.Hidden["Source"]);
    }

    private void blockIDToolStripMenuItem_Click(object sender, EventArgs e)
    {
      ShowColumn("BlockID", !this.gdbSyms.Model.Cols.Hidden["BlockID"]);
    }

    private void commentToolStripMenuItem_Click_1(object sender, EventArgs e)
    {
      ShowComment();
    }

    public void ShowComment()
    {
      ShowColumn("Comment", !this.gdbSyms.Model.Cols.Hidden["Comment"]);
    }

    /// <summary>
    /// Despite the name, the second argument is the new Hidden value. The method returns false for
    /// names outside ColNames or when the column is already in that state. Otherwise it sets the
    /// flag and returns true. A column made visible with zero width gets MaxSymbolNumber as its
    /// width so it actually appears.
    /// </summary>
    public bool ShowColumn(string name, bool hide)
    {
      if (!ColNames.Contains<string>(name))
        return false;

      if (this.gdbSyms.Model.Cols.Hidden[name] == hide)
        return false;

      this.gdbSyms.Model.Cols.Hidden[name] = hide;
      if (!hide && this.gdbSyms.Model.ColWidths[name] == 0)
      {
        this.gdbSyms.Model.ColWidths[name] = MaxSymbolNumber;
      }
      return true;
    }

    /// <summary>
    /// Uses the clicked item's display text as the column key and flips that column's Hidden flag,
    /// so the item text has to equal a grid column name.
    /// </summary>
    private void GlobalMenuItemHandler(object sender, EventArgs e)
    {
      this.gdbSyms.Model.Cols.Hidden[(sender as System.Windows.Forms.ToolStripMenuItem).Text] = !gdbSyms.Model.Cols.Hidden[(sender as System.Windows.Forms.ToolStripMenuItem).Text];
    }

    private void tbUndo_Click(object sender, EventArgs e)
    {
      Undo();
    }

    private void tbRedo_Click(object sender, EventArgs e)
    {
      Redo();
    }

    /// <summary>
    /// Collects rows only from whole-row selection ranges, skipping missing rows, rows whose New is
    /// 1, and groups. Every collected symbol found by ID in the symbol table then gets BlockID -1.
    /// All rows are gathered before any table row is changed.
    /// </summary>
    private void moduleToolStripMenuItem_Click(object sender, EventArgs e)
    {
      ArrayList sel = new ArrayList();
      if (!gdbSyms.Selections.Ranges.ActiveRange.IsEmpty)
      {
        GridRangeInfoList glPrgItems = gdbSyms.Selections.Ranges;
        foreach (GridRangeInfo rng in glPrgItems)
        {
          if (!rng.IsRows)
          {
            continue;
          }

          for (int rIndex = rng.Top; rIndex <= rng.Bottom; rIndex++)
          {
            DataRow rw = gdbSyms.GetDataRow(rIndex);
            if (rw == null || (int)rw["New"] == 1 || rw["Type"].ToString() == "GROUP")
            {
              continue;
            }
            sel.Add(rw);
          }
        }
      }
      foreach (object obj in sel)
      {
        DataRow r = (DataRow)obj;
        DataRow dr = m_Symbols.SymbolTable.FindByID((int)r["ID"]);
        if (dr != null)
        {
          dr["BlockID"] = -1;
        }
      }
    }

    private void moveToolStripMenuItem_DropDownOpened(object sender, EventArgs e)
    {
    }

    // SWW-Integration
    public static bool IsSWWRunning()
    {
      try
      {
        string sName = "Sww52";
        if (Process.GetProcessesByName(sName).Length > 0)
        {
          return true;
        }
        return false;
      }
      catch
      {
      }
      return false;
    }

    /// <summary>
    /// Returns true immediately if the process is already running. Otherwise it derives a ".5ww"
    /// file from the project path (Plant.prj gives Plant.5ww), creates it empty if missing, and
    /// starts SWW52.EXE from this assembly's folder. The command line passes that file and a
    /// /device= path with the project's extension changed. It then waits in 33 ms slices for the
    /// new process to become idle. A wait failure, or an exception before the launch, returns
    /// false.
    /// </summary>
    private bool StartSWW(string p_sProj)
    {
      if (IsSWWRunning())
      {
        return true;
      }
      bool bRunning = false;
      try
      {
        string asmPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
        string sFilename = Path.ChangeExtension(p_sProj, ".5ww");
        FileStream fs;
        if (!File.Exists(sFilename))
        {
          fs = File.Create(sFilename);
          fs.Close();
        }
        string sCmdLine = string.Format("\"{0}\" /device=\"{1}\"", sFilename, Path.ChangeExtension(p_sProj, ".lanverex5pc"));
        Process p = Process.Start(Path.Combine(asmPath, "SWW52.EXE"), sCmdLine);
        IntPtr h = p.Handle;

        bRunning = true;
        if (bRunning)
        {
          uint wait_result = 0;
          // WaitForInputIdle is polled until it stops timing out, so this loop blocks the UI
          // thread until the new process becomes idle or the wait fails.
          do
          {
            wait_result = WaitForInputIdle(p.Handle, (uint)33);
          }
          while (wait_result == WAIT_TIMEOUT);
          if (wait_result == WAIT_FAILED)
          {
            bRunning = false;
          }
        }
      }
      catch
      {
      }
      m_Trace.WriteLine(string.Format("SRM: Start Sww return value: {0}", bRunning.ToString()));
      return bRunning;
    }

    /// <summary>
    /// The device path is the project path, else the device path. The owner file is used when both
    /// are empty or the set is not local. Each selected existing row is sent to the watch window
    /// synchronously as two global atoms: the source path and a tab-separated line.
    /// </summary>
    private void addToWatchWindowToolStripMenuItem_Click(object sender, EventArgs e)
    {
      string device = m_Symbols.m_sProject;
      if (device == null || device.Length == 0)
      {
        device = m_Symbols.m_sDevice;
      }
      if (device == null || device.Length == 0 || !m_Symbols.FLocal)
      {
        device = m_Symbols.FOwner;
      }
      if (!StartSWW(device))
      {
        return;
      }
      IntPtr hWnd = FindWindow(sSWWWINDOW, null);
      if (hWnd != IntPtr.Zero)
      {
        var lstRows = GetSelectedDataRows(false, true);
        if (lstRows != null)
        {
          string src = m_Symbols.FOwner;
          bool bGsfOrGsd = string.Compare(Path.GetExtension(m_Symbols.FOwner), ".pcd", StringComparison.OrdinalIgnoreCase) == 0 || string.Compare(Path.GetExtension(m_Symbols.FOwner), ".pcx", StringComparison.OrdinalIgnoreCase) == 0;

          StringBuilder strBuilder = new StringBuilder();
          foreach (var r in lstRows)
          {
            // Only rows whose New is 0 are sent; the builder is cleared per row so lines don't
            // accumulate.
            if (r != null && ((int)r["New"] == 0))
            {
              strBuilder.Length = 0;
              if (r["Type"].ToString() != "GROUP")
              {
                // A symbol row sends FullName, Type and Address separated by tabs. For .pcd/.pcx
                // owners its source becomes the row's own Source value.
                strBuilder.AppendFormat("{0}\t{1}\t{2}",
                                         r["FullName"].ToString(),
                                         r["Type"].ToString(), (r["Address"]));
                if (bGsfOrGsd)
                {
                  src = r["Source"].ToString();
                }
              }
              else
              {
                // A group is sent as its full name plus a trailing period, with empty type and
                // address fields. The source is reset to the owner, because src carries over
                // between rows.
                strBuilder.AppendFormat("{0}.\t{1}\t{2}", r["FullName"].ToString(), "", "");
                src = m_Symbols.FOwner;
              }
              m_Trace.WriteLine("SRM: WM_ADDSYMBOL message to WW");
              SendMessage(hWnd, WM_ADDSYMBOL, GlobalAddAtom(Marshal.StringToHGlobalAnsi(src)), GlobalAddAtom(Marshal.StringToHGlobalAnsi(strBuilder.ToString())));
            }
          }
        }
      }
    }

    private void importToolStripMenuItem_Click(object sender, EventArgs e)
    {
      ImportSymbols();
    }
    /// <summary>
    /// The plugin list is loaded on first use and cached in FPlugins. With no plugins nothing is
    /// shown. The dialog's filter index is remembered in m_iFilterIndex, so the next import opens
    /// on the last chosen file type.
    /// </summary>
    public void ImportSymbols()
    {
      if (FPlugins == null)
      {
        FPlugins = SymbolPluginHelpers.LoadPluginList(Path.GetFullPath(Assembly.GetExecutingAssembly().Location));
      }

      if (FPlugins.Count > 0)
      {
        OpenFileDialog importFileDialog = new OpenFileDialog();
        importFileDialog.Title = languageManager.GetMessage("@IMPORTSYMS");
        importFileDialog.Filter = SymbolPluginHelpers.CreateExtensionList(FPlugins, false);
        importFileDialog.FilterIndex = m_iFilterIndex;

        if (importFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
        {
          // Repaints the control once the dialog closes, before the import and the status-bar
          // message run.
          this.Update(); //update screen
          this.Refresh();
          m_iFilterIndex = importFileDialog.FilterIndex; //store import file filter index

          m_DB.SendToStatusBar("IMPORTSYM", false);

          //only symbol file import from external source
          ImportSymbolFile(importFileDialog.FileName);
        }
      }
    }
  }
}
