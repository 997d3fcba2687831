/*
 * This is part of the SymbolGrid control. It opens edit dialogs for DB, text and tag symbols when
 * a grid button is clicked. Each open dialog is kept in m_Dialogs and its symbol is flagged as
 * edited in m_Symbols until the dialog's CloseEvent reaches dlg_CloseEvent. The file also handles
 * sorting, which arrives in two calls: the first saves the selection and the expanded groups and
 * collapses the grid, and the second renumbers SortID through SortGroup and then restores the
 * expansion and selection. Expanded groups are remembered as GrID values in m_saveState, which can
 * also be written to and read from a semicolon-separated string.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using System.Media;

using Syncfusion.Windows.Forms.Grid;
using Syncfusion.Windows.Forms;
using Syncfusion.Windows.Forms.Tools;

using ElveRo.PG5.SymbolDB;
using ElveRo.PG5.Importer;

namespace ElveRo.PG5.SymbolManager
{
#region Grid
  public partial class SymbolGrid : UserControl
  {
		/// <summary>
		/// Returns true when the row's Type is DB, DB RAM, TEXT or TEXT RAM, ignoring case, and
		/// false for a null row or any other type. If the symbol is not yet being edited it opens a
		/// modal dialog; otherwise it brings the dialog already open for that symbol ID to the
		/// front.
		/// </summary>
		private bool EditTextDB(DataRow dr)
		{
			if (dr == null)
				return false;

			string sType = (string)dr["Type"];
      
      if(dr != null)
			if (String.Compare(sType, "DB", StringComparison.OrdinalIgnoreCase) == 0
							|| String.Compare(sType, "DB RAM", StringComparison.OrdinalIgnoreCase) == 0)
			{
				int idx = (int)dr["ID"];
        if (!m_Symbols.IsEdited(idx))
        {
          if (String.Compare(System.IO.Path.GetExtension(m_Symbols.FOwner), ".pcd", StringComparison.OrdinalIgnoreCase) == 0
              || String.Compare(System.IO.Path.GetExtension(m_Symbols.FOwner), ".pcx", StringComparison.OrdinalIgnoreCase) == 0)
          {
            // Modify events stay off while the importer loads the data, and the modified flag is
            // then cleared, so the load alone does not mark the database as changed. If the load
            // fails, a sound plays but the dialog still opens.
            m_DB.DisableModifyEvent = true;

            if (!GetTextDBData(idx))
              SystemSounds.Hand.Play();

            m_DB.SetModified(false);
            m_DB.DisableModifyEvent = false;
          }

          Cursor = Cursors.WaitCursor;
          // Only in online mode: one EditData instance is created the first time, re-initialised
          // with the current connection on every call, and handed to the dialog.
          if (m_Symbols.Online)
          {
            if (m_EditDlg == null)
              m_EditDlg = new EditData();

            m_EditDlg.Init(m_DB.cPCDCONN);
          }

          DBEditDlg dlgDB = new DBEditDlg(m_Symbols.Online);
          Cursor = Cursors.WaitCursor;

          // The dialog is read-only when the Expression column is read-only for this symbol type,
          // or when the grid or the whole symbol set is read-only.
          bool bIsRO = SymbolIsReadOnly(idx, dr["Type"].ToString(), "Expression") || ReadOnly || m_Symbols.ReadOnly;
          dlgDB.Init(m_DB, m_Symbols, idx, bIsRO, m_EditDlg);
          // The dialog is registered under the symbol ID and the symbol is marked edited for the
          // current filter before the dialog is shown. dlg_CloseEvent undoes both, which lets the
          // IsEdited check above send a second click to the existing dialog.
          m_Dialogs.Add(idx, dlgDB);
          m_Symbols.SetEdited(idx, Filter.Name, true);

          dlgDB.CloseEvent += new CloseDlgDelegate(dlg_CloseEvent);
          dlgDB.ShowInTaskbar = false;
          dlgDB.Text = string.Format("DB Edit : {0}", GetTitleText(dr));
          // m_bUpdate stays false while the dialog is open and is set back to true by
          // dlg_CloseEvent.
          m_bUpdate = false;

          dlgDB.ShowDialog();

          Cursor = Cursors.Default;
          GetGrid().Focus();
        }
        else
        {
          // The found dialog is surfaced only if it is a DBEditDlg, so a dialog of another kind
          // stored under the same ID is left as it is.
          object odlg = m_Dialogs[(int)dr["ID"]];
          if (odlg is DBEditDlg)
          {
            (odlg as DBEditDlg).Show();
            (odlg as DBEditDlg).Focus();
          }
        }
				return true;
			}

      // The text branch follows the DB branch, but it builds a TextEditDlg without the database or
      // an online EditData.
      if (dr != null)
      if (String.Compare(sType, "TEXT", StringComparison.OrdinalIgnoreCase) == 0
         || String.Compare(sType, "TEXT RAM", StringComparison.OrdinalIgnoreCase) == 0)
      {
        int idx = (int)dr["ID"];
        if (!m_Symbols.IsEdited(idx))
        {
          if (String.Compare(System.IO.Path.GetExtension(m_Symbols.FOwner), ".pcd", StringComparison.OrdinalIgnoreCase) == 0
              || String.Compare(System.IO.Path.GetExtension(m_Symbols.FOwner), ".pcx", StringComparison.OrdinalIgnoreCase) == 0)
          {
            m_DB.DisableModifyEvent = true;

            if (!GetTextDBData(idx))
              SystemSounds.Hand.Play();

            m_DB.SetModified(false);
            m_DB.DisableModifyEvent = false;
          }

          TextEditDlg dlgDB = new TextEditDlg();
          bool bIsRO = SymbolIsReadOnly(idx, dr["Type"].ToString(), "Expression") || ReadOnly || m_Symbols.ReadOnly;
          dlgDB.Init(m_Symbols, idx, bIsRO);
          m_Dialogs.Add(idx, dlgDB);
          m_Symbols.SetEdited(idx, Filter.Name, true);

          dlgDB.CloseEvent += new CloseDlgDelegate(dlg_CloseEvent);
          dlgDB.ShowInTaskbar = false;
          dlgDB.Text = string.Format("Text Edit : {0}", GetTitleText(dr));
          m_bUpdate = false;

          dlgDB.ShowDialog();
          GetGrid().Focus();
        }
        else
        {
          object odlg = m_Dialogs[(int)dr["ID"]];
          if (odlg is TextEditDlg)
          {
            (odlg as TextEditDlg).Show();
            (odlg as TextEditDlg).Focus();
          }
        }
        return true;
      }
      return false;
		}
		/// <summary>
		/// Pending edits in the current cell and in the binder are committed first, so the DataRow
		/// read below holds the latest values. The clicked grid column is then mapped to its bound
		/// field: Expression goes to EditTextDB, and Tags opens the tag dialog.
		/// </summary>
		private void ActivateButton(int RowIndex, int ColIndex)
    {
      GetGrid().CurrentCell.ConfirmChanges();
      GetGrid().CurrentCell.EndEdit();
      GetGrid().Binder.EndEdit();

      int iFld = GetGrid().Binder.ColIndexToField(ColIndex);
			
      DataRow dr = GetGrid().GetDataRow(RowIndex);

			if (iFld > -1)
			{
				if (gdbSyms.GridBoundColumns[iFld].MappingName == "Expression")
					EditTextDB(dr);

				if (gdbSyms.GridBoundColumns[iFld].MappingName == "Tags")
				{
					// The tag dialog only reacts when the clicked cell is also the grid's current
					// cell.
					if (dr != null
							&& RowIndex == gdbSyms.CurrentCell.RowIndex
							&& ColIndex == gdbSyms.CurrentCell.ColIndex)
					{
						int idx = (int)dr["ID"];
            // A new dialog opens only for a symbol that is not being edited and whose New column
            // is 0; every other case looks for an existing TagEditDlg under the symbol ID.
            if (!m_Symbols.IsEdited(idx) && (int)dr["New"] == 0)
						{
						
							TagEditDlg dlg = new TagEditDlg();
              // Unlike the DB and text dialogs, read-only here depends only on the Tags column
              // rule, not on the grid or symbol-set flags.
              bool bIsRO = SymbolIsReadOnly(idx, dr["Type"].ToString(), "Tags");

              dlg.Init(m_Symbols, idx, bIsRO, this);

              // add to the collection of child dialogs
              m_Dialogs.Add(idx, dlg);
              m_Symbols.SetEdited(idx, Filter.Name, true);

              dlg.CloseEvent += new CloseDlgDelegate(dlg_CloseEvent);
              dlg.ShowInTaskbar = false;
              dlg.Text = string.Format("Tag Edit : {0}", GetTitleText(dr));

              // Tree updates are switched off for as long as the modal tag dialog is open.
              SetUpdateTree(false);
              dlg.ShowDialog();
              SetUpdateTree(true);
              GetGrid().Focus();
            }
            else
            {
              object odlg = m_Dialogs[(int)dr["ID"]];
              if (odlg is TagEditDlg)
              {
                (odlg as TagEditDlg).Show();
                (odlg as TagEditDlg).Focus();
              }
            }
					}
				}
			}

			// The clicked row is redrawn so its new values show; row 0 is skipped.
			if (RowIndex > 0)
				gdbSyms.RefreshRange(GridRangeInfo.Rows(RowIndex, RowIndex));
    }

		#region  Grid Events 
		//
		// Event Functions
		//

		private bool GetTextDBData(int id)
		{
			// The PcdImporter is created on the first call and reused after that. m_bUpdate is
			// false during the import, and the result is the importer's success flag.
			m_bUpdate = false;
      Cursor = Cursors.WaitCursor;
			if (m_pcd == null)
				m_pcd = new PcdImporter();

			bool bRet = m_pcd.GetTextDBData(m_Symbols.FOwner, m_Symbols, id);
      Cursor = Cursors.Default;
			m_bUpdate = true;
			return bRet;
		}
	
		/// <summary>
		/// Runs when any edit dialog closes. It drops the dialog from m_Dialogs, clears the edited
		/// flag, re-checks the symbol against the current address mode and repaints the grid.
		/// </summary>
		private void dlg_CloseEvent(int p_id, Form p_ctrl)
    {
      m_Dialogs.Remove(p_id);
      m_Symbols.SetEdited(p_id, Filter.Name, false);
      m_Symbols.CheckSymbol(p_id, m_DB.AddressMode);
			m_bUpdate = true;
      gdbSyms.Focus();
      gdbSyms.Invalidate();
    }

		/// <summary>
		/// For example, FullName "Motor.Speed", Type "DB" and Expression "100" give "Motor.Speed DB
		/// 100". An empty FullName gives "DB 100", and a null row gives an empty string.
		/// </summary>
		private string GetTitleText(DataRow p_dr)
		{
			if (p_dr != null)
			{
				string sFullName = p_dr["FullName"].ToString();
				if (sFullName.Length > 0)
					return string.Format("{0} {1} {2}", sFullName, 
																						p_dr["Type"].ToString(),
																						p_dr["Expression"].ToString());
				else
					return string.Format("{0} {1}", p_dr["Type"].ToString(), p_dr["Expression"].ToString());
			}
		
			return "";
		}
		#endregion
    
		private void GridCellDrawn(object sender, GridDrawCellEventArgs e)
		{
			if (gdbSyms.CurrentCell != null && gdbSyms.CurrentCell.IsEditing)
				return;

			// For data rows in column 2 of a sorted view, a collapsed row that has a child list
			// but no known children, and is not a Group 1 row, is expanded once so the grid learns
			// its child count. It is collapsed again if children turn up; with no children it
			// stays expanded.
			if (e.ColIndex == 2 && e.RowIndex > gdbSyms.Model.Rows.HeaderCount)
			{
				int childCount = 0;

				DataRow dr = gdbSyms.GetDataRow(e.RowIndex);

				if (dr != null)
				{
					GridBoundRecordState record = gdbSyms.Binder.GetRecordStateAtRowIndex(e.RowIndex);

					childCount = record.ChildCount;

					CurrencyManager cm = record.ListManager as CurrencyManager;

					if (cm != null)
					{
						DataView dv = cm.List as DataView;

						// A child view with no sort order ends the handler here, which also skips
						// the current-cell painting below.
						if (dv != null && dv.Sort.Length == 0)
							return;
					}

					if ((int)dr["Group"] != 1 && record.HasChildList && childCount == 0 && !gdbSyms.IsExpandedAtRowIndex(e.RowIndex))
					{
						// While this flag is set, OnRowExpanded ignores the probe expansion, so no
						// refresh or re-sort runs during painting.
						refreshingTheChild = true;
						
            gdbSyms.BeginUpdate();
						gdbSyms.Model.SuspendChangeEvents();

						gdbSyms.ExpandAtRowIndex(e.RowIndex);

						childCount = record.ChildCount;

						if (childCount > 0)
							gdbSyms.CollapseAtRowIndex(e.RowIndex);
            
						gdbSyms.Model.ResumeChangeEvents();
						
            gdbSyms.EndUpdate();
            gdbSyms.Invalidate(e.Bounds, true);
						
						refreshingTheChild = false;
					}
				}
			}

			// The current cell gets the alpha-blended selection colour only if it lies in a
			// selected row range, a selected column range, a whole-table selection, or a cell
			// range that is larger than one cell or is one of several ranges. When the only
			// selection is that one cell, it is not painted.
			GridCurrentCell cell = gdbSyms.CurrentCell;
			if (cell != null && e.ColIndex == cell.ColIndex && e.RowIndex == cell.RowIndex)
			{
				bool bPaintBkg = false;

				GridRangeInfoList selList = gdbSyms.Selections.Ranges;

				foreach (GridRangeInfo range in selList)
				{
					if (range.IsRows)
					{
						if (range.Top > cell.RowIndex || range.Bottom < cell.RowIndex)
							continue;

						bPaintBkg = true;
						break;
					}
					else if (range.IsCols)
					{
						if (range.Left > cell.ColIndex || range.Right < cell.ColIndex)
							continue;

						bPaintBkg = true;
						break;
					}
					else if (range.IsTable)
					{
						bPaintBkg = true;
						break;
					}
					else if ( range.Top <= cell.RowIndex && range.Bottom >= cell.RowIndex
						&& range.Left <= cell.ColIndex && range.Right >= cell.ColIndex)
					{
						if (selList.Count > 1 || (range.Top != range.Bottom || range.Left != range.Right))
						{
							bPaintBkg = true;
							break;
						}
					}
				}

				if (bPaintBkg)
				{
					using (SolidBrush brush = new SolidBrush(gdbSyms.AlphaBlendSelectionColor))
					{
						e.Graphics.FillRectangle(brush, e.Bounds);
					}
				}
			}
		}
    //
    // Functions to facilitate smooth expand and collapse of nested rows
    //

    private int ExpandRowAndItsChildrenAtRow(int row)
    {
      // Implements a recursive Method to get all of a rows children and and their 
      // children as well ...  

      // save row count, expand all children, calculate row diff
      int expandedChildRows = 0;

      // Returns how many rows below the given row belong to its expanded subtree, and recurses
      // into each child row. Example: row 5 has two children, each with one grandchild. The child
      // at row 6 returns 1, so the total is 2; the child at row 8 returns 1, so the total is 4;
      // row 10 is back at level 5's depth, so the loop ends and 4 is returned.
      if (row < GetGrid().Model.RowCount)
      {
        int nextRow;

        GridBoundRecordState state = GetGrid().Binder.GetRecordStateAtRowIndex(row);

        if (state.Table != null && state.Position < state.Table.Count && state.Table[state.Position] != null)
        {
          int g = (int)((DataRowView)state.Table[state.Position]).Row["GrID"];

          //
          // Only expand the rows if they where visible before ... This allows the 
          // normal partial expand where only the parents are initialised for child
          // view ...
          if (g == -1 || m_saveState.IndexOf(g) > -1)
          {
            // A row is expanded only if its GrID is -1 or is listed in m_saveState.
            gdbSyms.ExpandAtRowIndex(row);
            nextRow = row + 1;
            GridBoundRecordState test = GetGrid().Binder.GetRecordStateAtRowIndex(nextRow);
            // The loop goes on while the next row lies deeper than this row's LevelIndex. Each
            // pass skips past one child and all of that child's descendants.
            while (nextRow < gdbSyms.Model.RowCount && test.LevelIndex > state.LevelIndex)
            {
              expandedChildRows += 1 + ExpandRowAndItsChildrenAtRow(row + expandedChildRows + 1);
              nextRow = row + expandedChildRows + 1;
              if (nextRow < gdbSyms.Model.RowCount)
              {
                test = GetGrid().Binder.GetRecordStateAtRowIndex(nextRow);
              }
            }
          }
        }
      }
      return expandedChildRows;
    }
    private void OnRowExpanded(object sender, GridRowEventArgs e)
    {
      // Probe expansions started by GridCellDrawn are ignored.
      if (!refreshingTheChild)
      {
        GridBoundRecordState recordState = GetGrid().Binder.GetRecordStateAtRowIndex(e.RowIndex);
        GridCurrentCell cell = gdbSyms.CurrentCell;

        // do refresh of cells 
        if (e.RowIndex == cell.RowIndex + 1 || e.RowIndex + recordState.ChildCount == cell.RowIndex - 1)
        {
          GridRangeInfo range = GridRangeInfo.Cells(
                                          cell.RowIndex - 1,
                                          cell.ColIndex - 1,
                                          cell.RowIndex + 1,
                                          cell.ColIndex + 1
                                          );
          gdbSyms.InvalidateRange(range);
          gdbSyms.Update();
        }

        GridRangeInfo refreshRange = GridRangeInfo.Cells(
                                        cell.RowIndex - 1,
                                        cell.ColIndex - 1,
                                        cell.RowIndex + 1,
                                        cell.ColIndex + 1
                                        );
        gdbSyms.RefreshRange(refreshRange);


        // Updates are suspended only when m_bExpandAll is false; during an expand-all, painting is
        // left as it is.
        if (m_bExpandAll == false)
        {
          gdbSyms.BeginUpdate();
          gdbSyms.FreezePaint = true;
          gdbSyms.Model.SuspendChangeEvents();
        }

        //
        // Sort child grid if applicable
        //
        if (recordState != null && recordState.HasChildList && recordState.ChildCount > 0)
        {
          // The child records start on the next row, and that row's list manager gives the child
          // DataView to sort.
          recordState = GetGrid().Binder.GetRecordStateAtRowIndex(e.RowIndex + 1);
          if (recordState != null)
          {
            DataView dv = (recordState.ListManager as CurrencyManager).List as DataView;
            if (dv != null)
            {
              string sort = "New Asc, Group Desc, SortID Asc";
              // The sort is assigned only when it differs, so a child view already in this order
              // is not sorted again.
              if (dv.Sort != sort)
                dv.Sort = sort;
            }
          }
        }
        if (m_bExpandAll == false)
        {
          gdbSyms.Model.ResumeChangeEvents();
          gdbSyms.FreezePaint = false;
          gdbSyms.EndUpdate();
          gdbSyms.Invalidate();
          gdbSyms.Update();
        }
      }
    }
    private void RefreshNodes(int row, int count)
    {
    }

    private void gdbSyms_SortColumnHandlerEvent(int colIndex, GridDataBoundGrid grid, int sortStep)
    {
      // The grid calls this with step 0 before it sorts and with a non-zero step afterwards. Step
      // 0 returns with painting frozen and change events suspended, and only the later call
      // resumes them, so the two calls must come in pairs.
      if (sortStep == 0)
      {
        SaveSymbolSelection();

        gdbSyms.BeginUpdate();
        gdbSyms.FreezePaint = true;
        gdbSyms.Model.SuspendChangeEvents();
				// Expanded groups are saved only in tree mode. CollapseAll runs with
				// m_bUserCollapse false and the flag is restored afterwards.
				if (!gdbSyms.m_bListView)
					SaveExpandedState(null);
				m_bUserCollapse = false;
				gdbSyms.CollapseAll();
				m_bUserCollapse = true;
        return;
      }

      Cursor c = Cursor;
      Cursor = Cursors.WaitCursor;
      // After the grid sort, SortID is renumbered in every table. Then tree mode reopens the saved
      // groups, while list mode expands everything.
      SortAllLevels(gdbSyms.SortColumnName, gdbSyms.SortAsc);
      gdbSyms.Model.ResumeChangeEvents();

			if (!gdbSyms.m_bListView)
				RestoreExpandedState(null);
			else
				ExpandAll();
			
			RestoreSymbolSelection();


      gdbSyms.FreezePaint = false;
      gdbSyms.EndUpdate();
      gdbSyms.Invalidate();
      UpdateToolbarButtons();
      Cursor = c;
    }


		private void SortAllLevels(string p_SortBy, bool p_bAsc)
		{
			SortGroup(p_SortBy, p_bAsc, -2);
		}

		/// <summary>
		/// A group ID of -2 selects all rows; any other value filters on GroupID. Name, Expression,
		/// Type, Address and Comment are ordered by CompareDataset. Other columns use a DataTable
		/// sort expression, but UID, and SortIndex in address mode, always order by Type, UID and
		/// FullName whatever the direction.
		/// </summary>
		private void SortGroup(string p_SortBy, bool p_bAsc, int p_iGroupID)
		{
			string sortby;
      string filter = string.Empty;

      if (p_iGroupID != -2)
        filter = string.Format("GroupID = {0}", p_iGroupID);

			foreach (object o in m_Tables)
			{
        DataRow[] rows = null;
        DataTable dt = (DataTable)o;

        if (p_SortBy == "Name" || p_SortBy == "Expression" || p_SortBy == "Type" || p_SortBy == "Address" || p_SortBy == "Comment")
        {
          rows = dt.Select(filter);
          try
          {
            Array.Sort(rows, 0, rows.Length, new CompareDataset(p_SortBy, p_bAsc));
          }
          catch
          {
          }
        }
        else
        {

          if (p_SortBy == "UID" || (m_DB != null && m_DB.AddressMode == true && p_SortBy == "SortIndex"))
            sortby = "Type ASC, UID ASC, FullName ASC";
          else
            if (p_bAsc == true)
              sortby = string.Format("{0} ASC", p_SortBy);
            else
              sortby = string.Format("{0} DESC", p_SortBy);

          rows = dt.Select(filter, sortby);
        }

        // SortID is renumbered from 0 in the new order, but each row whose Name starts with ";"
        // stays just before the row that followed it in the old SortID order. Example: sorted [B,
        // ;x, A], where ;x used to come before A. B gets 0, ;x is skipped at its own place, then
        // at A ;x gets 1 and A gets 2.
        if (rows != null)
        {
          Hashtable keepTags = new Hashtable();
          int tagID;
	        // find all tags
          for (int row = 0; row < rows.Length; row++)
					{
            if (rows[row]["Name"] != DBNull.Value)
            {
              if (((string)rows[row]["Name"]).StartsWith(";"))
              {
                tagID = GetNextItemID(rows, (int)rows[row]["GroupID"], (int)rows[row]["SortID"]);
                if (tagID > 0 && keepTags.ContainsKey(tagID) == false)
                    keepTags.Add(tagID, rows[row]);
              }

            }
					}


          int iSortOrder = 0;
          for (int row = 0; row < rows.Length; row++)
          {
            tagID = (int)rows[row]["ID"];
            if (keepTags.ContainsKey(tagID))
            {
              (keepTags[tagID] as DataRow)["SortID"] = iSortOrder++;
              rows[row]["SortID"] = iSortOrder++;
            }
            else if (!keepTags.ContainsValue(rows[row]))
              rows[row]["SortID"] = iSortOrder++;
          }
        }
			}
		}

    /// <summary>
    /// Returns the ID of the row in the given group with the smallest SortID above pSortID, or 0 if
    /// there is none. Example: SortIDs 3, 7 and 5 with pSortID 4 pick the row with 5.
    /// </summary>
    private int GetNextItemID(DataRow[] rows, int pGroupID, int pSortID)
    {
      int iID = 0;
      int iSortID = -1;

            for (int row = 0; row < rows.Length; row++)
            {
                if ((int)rows[row]["GroupID"] == pGroupID)
                    if ((int)rows[row]["SortID"] > pSortID)
                        if (iSortID == -1 || (int)rows[row]["SortID"] < iSortID)
                    {
                        iID = (int)rows[row]["ID"];
                        iSortID = (int)rows[row]["SortID"];
                    }
            }

      return iID;
    }
		/// <summary>
		/// Adds iValue to the SortID of every row in group iGroup whose SortID is above iStart,
		/// across all tables. Returns true if any row changed. Example: iStart 4 and iValue 1 turn
		/// 5 and 6 into 6 and 7, which frees slot 5.
		/// </summary>
		public bool OffsetSortID(int iStart, int iValue, int iGroup)
	  {
		  bool bRet = false;

      string filter = string.Format("SortID > {0} AND GroupID = {1}", iStart, iGroup);
      foreach (object o in m_Tables)
		  {
			  DataTable dt = (DataTable)o;
        DataRow[] rows = dt.Select(filter);
        foreach (DataRow r in rows)
        {
          r["SortID"] = (int)r["SortID"] + iValue;
          bRet = true;
        }		
		  }

		  return bRet;
	  }

    private string GetStateString()
    {
      // Fills m_saveState with the expanded groups, writes them as text such as "12;15;" and then
      // clears the list again.
      StringBuilder str = new StringBuilder();
      
      SaveExpandedState(null);

      for(int i = 0; i < m_saveState.Count; i++)
			{
        str.Append(m_saveState[i].ToString());
        str.Append(";");
			}

      m_saveState.Clear();

      return str.ToString();
    }

    private void RestoreStateFromString(string p_sState)
    {
      // Empty parts and parts that are not numbers are skipped. An empty string still calls
      // RestoreExpandedState with whatever m_saveState already holds.
      if (p_sState.Length > 0)
      {
        string[] vals = p_sState.Split(';');
        int val;
        foreach (string v in vals)
        {
          if (v.Length > 0 && int.TryParse(v, out val))
            m_saveState.Add(val);
        }
      }
      RestoreExpandedState(null);
      m_saveState.Clear();
    }

    private void SaveExpandedState(List<int> p_list)
    {
      // save expansion state
      if (gdbSyms.Model.RowCount > 1)
      {
        // With a null list, m_saveState is cleared and refilled; a list that is passed in is only
        // appended to. Only expanded rows whose Type is "GROUP" are recorded, by GrID, and a row
        // that throws while being read is skipped.
        m_saveState.Clear();
        // save list of open groups
        for (int row = gdbSyms.Model.Rows.HeaderCount + 1; row <= gdbSyms.Model.RowCount; row++)
				{
					// check now if the treeview was expanded or not ..
					GetGrid().Binder.GetRecordStateAtRowIndex(row);

					try
					{
						DataRow dr = gdbSyms.GetDataRow(row);

						if (gdbSyms.IsExpandedAtRowIndex(row) && dr != null)
						{
							int iGroup = (int)dr["GrID"];
              string sType = dr["Type"].ToString();
              if (sType == "GROUP")
              {
                if (p_list != null)
                  p_list.Add(iGroup);
                else
								  m_saveState.Add(iGroup);
              }
						}
					}
					catch
					{
					}

          // Group IDs from m_iOpenGroup are merged in without duplicates and the list is then
          // cleared. This runs inside the row loop, so only its first pass has anything to merge.
          foreach( int id in m_iOpenGroup)
          {
            if (p_list != null)
            {
              if (p_list.Contains(id) == false)
                p_list.Add(id);
            }
            else
              if (m_saveState.Contains(id) == false)
					      m_saveState.Add(id);
          }

          m_iOpenGroup.Clear();
				}
      }
    }

    private void RestoreExpandedState(List<int> p_list)
    {
      // Selection-change handling is paused while groups are reopened.
      gdbSyms.m_bIgnoreSelChange = true;

			gdbSyms.ExpandAtRowIndex(1);

      int j = gdbSyms.Model.RowCount - 1;

      if (j > -1)
      {
        if (j == 0)
          gdbSyms.ExpandAtRowIndex(1);

        j = gdbSyms.Model.RowCount;

        // RowCount is read again on every pass, so child rows that appear after an expansion are
        // visited too, and nested saved groups open in a single sweep.
        for (j = 0; j <= gdbSyms.Model.RowCount; j++)
        {
          GridBoundRecordState state = GetGrid().Binder.GetRecordStateAtRowIndex(j);

          if (state != null && state.Table != null && state.Table.Count > state.Position)
          {
            int iGroup = (int)((DataRowView)state.Table[state.Position]).Row["GrID"];

            if (p_list != null)
            {
              if (p_list.IndexOf(iGroup) > -1)
                gdbSyms.ExpandAtRowIndex(j);
            }
            else
            {
              if (m_saveState.IndexOf(iGroup) > -1)
                gdbSyms.ExpandAtRowIndex(j);
            }
          }
        }
      }
      gdbSyms.m_bIgnoreSelChange = false;
    }
  }
#endregion
}
