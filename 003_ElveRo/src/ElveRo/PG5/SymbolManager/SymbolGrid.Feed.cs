using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Syncfusion.Windows.Forms.Grid;
using ElveRo.PG5.Build;
using ElveRo.PG5.SymbolDB;

namespace ElveRo.PG5.SymbolManager
{
	// The data feed of the symbol grid (the host's SetDataSet/AddHandler/RemoveHandler/SetFocus), the
	// binding of the view tables to the grid and the grid's event handlers.
	public partial class SymbolGrid
	{
		Scanner m_scanner;
		string FindTextString = "Find";

		string[] ColNames
		{
			get { return gdbSyms.GridBoundColumns.Cast<GridBoundColumn>().Select(c => c.MappingName).ToArray(); }
		}

		#region data feed

		// Shows the symbols of the data base, expanded; without a filter, the whole file.
		public void SetDataSet(SymbolDataBase p_db)
		{
			if (m_Symbols != null) {
				m_Symbols.SymbolTable.RowChanged -= OnSymbolRowChanged;
				m_Symbols.SymbolTable.RowDeleting -= OnSymbolRowChanged;
				m_Symbols.SymbolTable.ColumnChanged -= OnSymbolColumnChanged;
				m_Symbols.GroupTable.RowChanged -= OnGroupRowChanged;
				m_Symbols.GroupTable.RowDeleting -= OnGroupRowChanged;
			}
			m_DB = p_db;
			m_Symbols = p_db == null ? null : p_db.GetDataSet();
			if (m_Symbols != null) {
				m_Symbols.SymbolTable.RowChanged += OnSymbolRowChanged;
				m_Symbols.SymbolTable.RowDeleting += OnSymbolRowChanged;
				m_Symbols.SymbolTable.ColumnChanged += OnSymbolColumnChanged;
				m_Symbols.GroupTable.RowChanged += OnGroupRowChanged;
				m_Symbols.GroupTable.RowDeleting += OnGroupRowChanged;
			}
			if (m_Symbols == null)
				return;
			if (languageManager == null)
				SetLanguage();
			if (m_fileWatcher == null)
				InitOptions();
			if (m_Filter == null) {
				ViewFilter f = GetModuleFilter();
				f.DB = p_db;
				Filter = f;
			}
			else
				CreateViewTables();
			ExpandAllHandler();
		}

		// A new symbol joins the rows of its group, a changed one shows its new fields in its view rows,
		// a deleted or removed (Undo of its paste) one leaves the view.
		void OnSymbolRowChanged(object sender, DataRowChangeEventArgs e)
		{
			if (e.Action == DataRowAction.Add) {
				DataTable g = gdbSyms.m_bListView ? (DataTable)m_Tables[0] : GetGroupTable((int)e.Row["GroupID"]);
				int i = g == null ? -1 : m_Tables.IndexOf(g);
				if (i >= 0 && i + 1 < m_Tables.Count && (int)e.Row["Deleted"] == 0 && !m_bInitSection && ((DataTable)m_Tables[i + 1]).Select(string.Format("Group = 0 AND ID = {0}", e.Row["ID"])).Length == 0)
					AddSymbol((DataTable)m_Tables[i + 1], e.Row, gdbSyms.m_bListView);
			}
			if (e.Action != DataRowAction.Change && e.Action != DataRowAction.Delete)
				return;
			bool changed;
			foreach (DataTable t in m_Tables)
				foreach (DataRow v in t.Select(string.Format("Group = 0 AND ID = {0}", e.Row["ID"])))
					if (e.Action == DataRowAction.Delete || (int)e.Row["Deleted"] == 1)
						t.Rows.Remove(v);
					else
						SetSymbolFields(v, e.Row, gdbSyms.m_bListView, false, out changed);
		}

		// A symbol brought back (Deleted 1 -> 0: Undo of its delete, a paste after its cut) joins its group again;
		// a SortID set (Move Up/Down) is the place of its view rows, which other changes leave where the sort put them.
		void OnSymbolColumnChanged(object sender, DataColumnChangeEventArgs e)
		{
			if (e.Column.ColumnName == "Deleted" && e.Row.RowState != DataRowState.Detached)
				OnSymbolRowChanged(sender, new DataRowChangeEventArgs(e.Row, DataRowAction.Add));
			else if (e.Column.ColumnName == "SortID")
				foreach (DataTable t in m_Tables)
					foreach (DataRow v in t.Select(string.Format("Group = 0 AND ID = {0}", e.Row["ID"])))
						v["SortID"] = e.Row["SortID"];
		}

		// A new group joins the level below its parent, with a level for its own rows (New Group then opens the
		// groups again and the new one); a changed group shows its new name, a removed one (Undo) leaves the view.
		void OnGroupRowChanged(object sender, DataRowChangeEventArgs e)
		{
			if (m_bInitSection || gdbSyms.m_bListView || (e.Action & (DataRowAction.Add | DataRowAction.Change | DataRowAction.Delete)) == 0)
				return;
			DataTable t = GetGroupTable((int)e.Row[e.Action == DataRowAction.Add ? "GroupID" : "ID"]);
			if (t == null)
				return;
			if (e.Action == DataRowAction.Add) {
				t = GetNextLevel(t, false);
				GetNextLevel(t, false);
				AddGroup(t, e.Row, true);
				m_bNewLevel = true;
			}
			else if (e.Action == DataRowAction.Delete)
				t.Rows.Remove(t.Select(string.Format("Group = 1 AND GrID = {0}", e.Row["ID"]))[0]);
			else
				SetGroupFields(t.Select(string.Format("Group = 1 AND GrID = {0}", e.Row["ID"]))[0], e.Row);
		}

		public void AddHandler(object p_db)
		{
			SymbolDataBase db = p_db as SymbolDataBase;
			if (db != null)
				db.SelectSymbolEvent += OnSelectSymbolEvent;
		}

		public void RemoveHandler(object p_db)
		{
			SymbolDataBase db = p_db as SymbolDataBase;
			if (db != null)
				db.SelectSymbolEvent -= OnSelectSymbolEvent;
		}

		void OnSelectSymbolEvent(int p_id, string p_text)
		{
			SelectSymbolFromID(p_id);
		}

		public void SetFocus()
		{
			gdbSyms.Focus();
		}

		private void CreateViewTables()
		{
			if (m_Symbols == null)
				return;
			if (gdbSyms.m_bListView)
				CreateListTable();
			else
				CreateGroupTables();
		}

		// binds the level tables (there are always two or more): level 0 (the root row) is the grid's
		// table, each further level is related to the one above by GroupID -> GrID
		private void ConnectToGrid()
		{
			DataSet ds = new DataSet("SymbolView");
			ds.Tables.Add((DataTable)m_Tables[0]);
			gdbSyms.DataSource = ds;
			gdbSyms.Binder.DataMember = ds.Tables[0].TableName;
			for (int i = 1; i < m_Tables.Count; i++)
				AddRelations((DataTable)m_Tables[i - 1], (DataTable)m_Tables[i], i);
			ConnectToGridEvents();
			RestoreLayout(false);
		}

		// the level table holding the row of a group
		private DataTable GetGroupTable(int p_groupID)
		{
			foreach (DataTable t in m_Tables)
				if (t.Select(string.Format("Group = 1 AND GrID = {0}", p_groupID)).Length > 0)
					return t;
			return null;
		}

		// copies the symbol's fields into its view row; in list view the row hangs under the root and
		// shows the full name
		private void SetSymbolFields(DataRow p_dr, DataRow p_sym, bool p_bListView, bool p_bAll, out bool p_bChanged)
		{
			p_bChanged = false;
			foreach (DataColumn c in p_sym.Table.Columns) {
				if (!p_dr.Table.Columns.Contains(c.ColumnName) || c.ColumnName == "GrID" || (!p_bAll && (c.ColumnName == "ID" || c.ColumnName == "SortID")))
					continue;
				object v = p_bListView && c.ColumnName == "Name" ? p_sym["FullName"] : p_bListView && c.ColumnName == "GroupID" ? -1 : p_sym[c];
				if (!Equals(p_dr[c.ColumnName], v)) {
					p_dr[c.ColumnName] = v;
					p_bChanged = true;
				}
			}
			p_dr["Group"] = 0;
		}

		// the symbol matches the filter (a macro's "Where")
		private bool CheckSymbol(DataRow p_sym, ViewFilter p_filter)
		{
			return p_filter == null || p_sym.Table.Select(p_filter.GetFilterString(string.Format("ID = {0}", p_sym["ID"]))).Length > 0;
		}

		// expands a group and the groups above it
		private void OpenGroup(int p_groupID)
		{
			DataRow gr = m_Symbols.GroupTable.FindByID(p_groupID);
			if (gr == null)
				return;
			OpenGroup((int)gr["GroupID"]);
			int row = gdbSyms.GetRowIndex(true, p_groupID);
			if (row > 0 && !gdbSyms.IsExpandedAtRowIndex(row))
				gdbSyms.ExpandAtRowIndex(row);
		}

		#endregion

		#region clipboard

		// The selected rows in the clipboard formats: text (Name Type Expression Comment Scope Tags a
		// line), internal (the file, then InternalFields fields a symbol), the third data block (none
		// here), the plain text and the groups (Name, ID, top, FullName, parent a line).
		private bool GetClipboardData(out string p_text, out string p_internal, out string p_s3000, out string p_plain, out string p_groups)
		{
			StringBuilder text = new StringBuilder(), intern = new StringBuilder(m_Symbols.FOwner), groups = new StringBuilder();
			p_s3000 = "";
			List<DataRow> rows = GetSelectedDataRows(false, true);
			HashSet<int> sel = new HashSet<int>(rows.Where(r => r["Type"].ToString() == "GROUP").Select(r => (int)r["GrID"]));
			HashSet<int> syms = new HashSet<int>();
			foreach (DataRow r in rows)
				if (r["Type"].ToString() == "GROUP")
					AddGroupData((int)r["GrID"], sel, groups, syms);
				else if (r["Type"].ToString() != "ROOT" && r["ID"] is int)
					syms.Add((int)r["ID"]);
			foreach (int id in syms) {
				DataRow s = m_Symbols.SymbolTable.FindByID(id);
				if (s == null)
					continue;
				text.AppendFormat("{0}\t{1}\t{2}\t{3}\t{4}\t{5}\n", s["FullName"], s["Type"], s["Expression"], s["Comment"], ScopeText((int)s["ScopeID"]), s["Tags"]);
				string elements = string.Join("÷", m_Symbols.DBElementTable.Select("SymbolID = " + id).Select(e => string.Format("{0}~{1}~{2}~{3}", e["Name"], e["Index"], e["Comment"], e["InitValue"])).ToArray());
				intern.AppendFormat("\n{0}\t{1}\t{2}\t{3}\t{4}\t{5}\t{6}\t{7}\t{8}\t{9}\t{10}\t{11}", id, RelativeName(s, sel), s["Type"], s["Expression"], s["Comment"], s["ScopeID"], s["Tags"], s["InitValue"].ToString().Replace("\n", "\r"), s["Size"], s["TextFormat"], elements, s["FullName"]);
			}
			p_text = p_plain = text.ToString();
			p_internal = syms.Count > 0 ? intern.ToString() : "";
			p_groups = groups.ToString();
			return syms.Count > 0 || groups.Length > 0;
		}

		void AddGroupData(int p_id, HashSet<int> p_sel, StringBuilder p_sb, HashSet<int> p_syms)
		{
			DataRow g = m_Symbols.GroupTable.FindByID(p_id);
			if (g == null || p_sb.ToString().Split('\n').Any(l => l.Split('\t').Length == 5 && l.Split('\t')[1] == p_id.ToString()))
				return;
			p_sb.AppendFormat("{0}\t{1}\t{2}\t{3}\t{4}\n", RelativeName(g, p_sel), p_id, p_sel.Contains((int)g["GroupID"]) ? 0 : 1, g["FullName"], g["GroupID"]);
			foreach (DataRow s in m_Symbols.SymbolTable.Select(string.Format("GroupID = {0} AND Deleted = 0", p_id)))
				p_syms.Add((int)s["ID"]);
			foreach (DataRow c in m_Symbols.GroupTable.Select(string.Format("GroupID = {0} AND Deleted = 0", p_id)))
				AddGroupData((int)c["ID"], p_sel, p_sb, p_syms);
		}

		// the name below the topmost selected group it is in
		string RelativeName(DataRow p_row, HashSet<int> p_sel)
		{
			string name = p_row["Name"].ToString();
			for (DataRow g = m_Symbols.GroupTable.FindByID((int)p_row["GroupID"]); g != null && p_sel.Contains((int)g["ID"]); g = m_Symbols.GroupTable.FindByID((int)g["GroupID"]))
				name = g["Name"] + "." + name;
			return name;
		}

		static string ScopeText(int p_scope)
		{
			return p_scope == (int)SymbolScopeID.sGlobalValue ? "Public" : p_scope == (int)SymbolScopeID.sExtern ? "External" : "Local";
		}

		#endregion

		#region auto complete

		// the list of symbol names that start with the text typed into a Name or Expression cell
		void ShowAutoCompleteBox()
		{
			GridCurrentCell cc = gdbSyms.CurrentCell;
			TextBoxBase t = cc.Renderer == null ? null : cc.Renderer.Control as TextBoxBase;
			int f = gdbSyms.Binder.ColIndexToField(cc.ColIndex);
			string field = f >= 0 && f < gdbSyms.GridBoundColumns.Count ? gdbSyms.GridBoundColumns[f].MappingName : "";
			sAutoCompleteText = t == null ? "" : t.Text.Substring(0, t.SelectionStart).Split(' ', '+', '-', '(').Last();
			if (field != "Expression" || sAutoCompleteText.Length == 0) {
				CloseAutoCompleteBox();
				return;
			}
			string[] names = m_Symbols.SymbolTable.Select(string.Format("Deleted = 0 AND FullName LIKE '{0}*'", sAutoCompleteText.Replace("'", "''").Replace("*", "[*]").Replace("[", "[[]")), "FullName").Select(r => r["FullName"].ToString()).Take(50).ToArray();
			if (names.Length == 0) {
				CloseAutoCompleteBox();
				return;
			}
			if (lb == null) {
				lb = new ListBox { Visible = false, IntegralHeight = true };
				lb.DoubleClick += delegate { TakeAutoComplete(); };
				Controls.Add(lb);
			}
			lb.Items.Clear();
			lb.Items.AddRange(names);
			lb.SelectedIndex = 0;
			Rectangle rc = gdbSyms.RangeInfoToRectangle(GridRangeInfo.Cell(cc.RowIndex, cc.ColIndex));
			lb.SetBounds(rc.Left + gdbSyms.Left, rc.Bottom + gdbSyms.Top, Math.Max(rc.Width, 160), Math.Min(names.Length, 8) * lb.ItemHeight + 4);
			lb.Visible = true;
			lb.BringToFront();
		}

		void TakeAutoComplete()
		{
			TextBoxBase t = gdbSyms.CurrentCell.Renderer == null ? null : gdbSyms.CurrentCell.Renderer.Control as TextBoxBase;
			if (t != null && lb != null && lb.SelectedItem != null) {
				int start = t.SelectionStart - sAutoCompleteText.Length;
				t.Text = t.Text.Substring(0, start) + lb.SelectedItem + t.Text.Substring(t.SelectionStart);
				t.SelectionStart = start + lb.SelectedItem.ToString().Length;
			}
			CloseAutoCompleteBox();
		}

		private void CloseAutoCompleteBox()
		{
			if (lb != null)
				lb.Visible = false;
		}

		#endregion

		#region grid events

		private void OnKeyDown(object sender, KeyEventArgs e)
		{
			if (gdbSyms.CurrentCell.IsEditing)
				return;
			if (e.KeyCode == Keys.Delete && e.Modifiers == Keys.None && CanDelete()) {
				Delete();
				e.Handled = true;
			}
			else if (e.Control && e.KeyCode == Keys.Z && CanUndo()) {
				Undo();
				e.Handled = true;
			}
			else if (e.Control && e.KeyCode == Keys.Y && CanRedo()) {
				Redo();
				e.Handled = true;
			}
		}

		private void OnKeyPress(object sender, KeyPressEventArgs e)
		{
			if (e.KeyChar == (char)Keys.Escape)
				CloseAutoCompleteBox();
		}

		// a right click selects the row under the mouse for the context menu
		private void OnMouseDown(object sender, MouseEventArgs e)
		{
			int row, col;
			if (e.Button == MouseButtons.Right && gdbSyms.PointToRowCol(e.Location, out row, out col) && row > 0 && !gdbSyms.Selections.Ranges.Cast<GridRangeInfo>().Any(r => r.IsTable || (row >= r.Top && row <= r.Bottom)))
				gdbSyms.CurrentCell.MoveTo(row, Math.Max(col, 2), GridSetCurrentCellOptions.SetFocus);
		}

		// keys of the auto complete list while a cell is edited
		private void OnCurrentCellKeyDown(object sender, KeyEventArgs e)
		{
			if (lb == null || !lb.Visible)
				return;
			if (e.KeyCode == Keys.Down || e.KeyCode == Keys.Up) {
				lb.SelectedIndex = Math.Max(0, Math.Min(lb.Items.Count - 1, lb.SelectedIndex + (e.KeyCode == Keys.Down ? 1 : -1)));
				e.Handled = true;
			}
			else if (e.KeyCode == Keys.Enter || e.KeyCode == Keys.Tab) {
				TakeAutoComplete();
				e.Handled = true;
			}
			else if (e.KeyCode == Keys.Escape) {
				CloseAutoCompleteBox();
				e.Handled = true;
			}
		}

		private void gdbSyms_CurrentCellKeyPress(object sender, KeyPressEventArgs e)
		{
			BeginInvoke(new MethodInvoker(ShowAutoCompleteBox));
		}

		private void OnModelSelectionChanging(object sender, GridSelectionChangingEventArgs e)
		{
			if (gdbSyms.m_bIgnoreSelChange)
				e.Cancel = true;
		}

		// ROOT and GROUP rows show nothing in the columns other than the name
		private void DrawCellDisplayText(object sender, GridDrawCellDisplayTextEventArgs e)
		{
			DataRow dr = gdbSyms.GetDataRow(e.RowIndex);
			int f = gdbSyms.Binder.ColIndexToField(e.ColIndex);
			if (dr != null && (int)dr["Group"] == 1 && f >= 0 && f < gdbSyms.GridBoundColumns.Count && gdbSyms.GridBoundColumns[f].MappingName != "Name" && gdbSyms.GridBoundColumns[f].MappingName != "Comment")
				e.DisplayText = "";
		}

		// symbols cut to the clipboard are grayed
		private void gdbSyms_PrepareViewStyleInfo(object sender, GridPrepareViewStyleInfoEventArgs e)
		{
			DataRow dr = e.RowIndex > 0 && e.ColIndex > 1 ? gdbSyms.GetDataRow(e.RowIndex) : null;
			if (dr != null && (int)dr["Group"] == 0 && dr["ID"] is int && m_Symbols.IsMarked((int)dr["ID"]))
				e.Style.TextColor = SystemColors.GrayText;
		}

		private void gdbSyms_CurrentCellActivating(object sender, GridCurrentCellActivatingEventArgs e)
		{
			CloseAutoCompleteBox();
		}

		// the editing control gets the cell edit menu
		private void gdbSyms_CurrentCellControlGotFocus(object sender, ControlEventArgs e)
		{
			if (e.Control != null && e.Control.ContextMenu == null)
				e.Control.ContextMenu = m_ccm;
		}

		// read-only symbols and groups are not edited
		private void gdbSyms_CurrentCellStartEditing(object sender, CancelEventArgs e)
		{
			DataRow dr = gdbSyms.GetDataRow(gdbSyms.CurrentCell.RowIndex);
			if (ReadOnly || m_Symbols == null || m_Symbols.ReadOnly || (dr != null && dr["Type"].ToString() == "ROOT"))
				e.Cancel = true;
		}

		private void gdbSyms_CurrentCellEditingComplete(object sender, EventArgs e)
		{
			CloseAutoCompleteBox();
			UpdateToolbarButtons();
		}

		// a double click on the row header opens the content of a DB or TEXT symbol
		private void gdbSyms_DoubleClick(object sender, EventArgs e)
		{
			int row, col;
			Point p = gdbSyms.PointToClient(Cursor.Position);
			DataRow dr = gdbSyms.PointToRowCol(p, out row, out col) && col == 0 ? gdbSyms.GetDataRow(row) : null;
			if (dr != null && (int)dr["Group"] == 0 && dr["ID"] is int)
				OpenTextDB((int)dr["ID"]);
		}

		private void gdbSyms_MouseMove(object sender, MouseEventArgs e)
		{
			int row, col;
			if (e.Button == MouseButtons.None && gdbSyms.PointToRowCol(e.Location, out row, out col) && row > 0 && col > 1)
				ShowTooltipInfo(row, col);
		}

		private void gdbSyms_MouseUp(object sender, MouseEventArgs e)
		{
			gdbSyms.InRowMove = false;
		}

		private void gdbSyms_RowCollapsing(object sender, GridRowEventArgs e)
		{
			DataRow dr = gdbSyms.GetDataRow(e.RowIndex);
			if (m_bUserCollapse && dr != null && dr["Type"].ToString() == "ROOT")
				e.Cancel = true;
		}

		private void UndoSymTable_TableNewRow(object sender, DataTableNewRowEventArgs e) { UpdateToolbarButtons(); }
		private void RedoSymTable_TableNewRow(object sender, DataTableNewRowEventArgs e) { UpdateToolbarButtons(); }
		private void UndoSymTable_RowDeleted(object sender, DataRowChangeEventArgs e) { UpdateToolbarButtons(); }
		private void RedoSymTable_RowDeleted(object sender, DataRowChangeEventArgs e) { UpdateToolbarButtons(); }
		private void UndoSymTable_TableCleared(object sender, DataTableClearEventArgs e) { UpdateToolbarButtons(); }
		private void RedoSymTable_TableCleared(object sender, DataTableClearEventArgs e) { UpdateToolbarButtons(); }

		#endregion
	}
}
