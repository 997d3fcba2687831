using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using Syncfusion.Windows.Forms.Grid;

namespace ElveRo.PG5.SymbolManager
{
	// The symbol grid's data bound grid: it sorts by header click through SortColumnHandlerEvent
	// (step 0 before, step 1 after the new sort column is set) instead of the built-in sort, moves rows
	// by dragging their row header, and finds the data rows behind grid rows.
	public class DataBoundSortGrid : GridDataBoundGrid
	{
		public bool m_bListView, m_bIgnoreSelChange, m_bCellClickMoved, m_bCellClicked, m_bDragStarted, m_bEditingClosed;
		// the cell the current cell moves to (where to go on after an edit closed by the move)
		public Point m_tcc { get; set; }
		public string SortColumnName = "SortIndex";
		public bool SortAsc = true;
		public bool InRowMove;
		public int DragSourceRow = -1;
		public int KeyValue;
		Point m_DownPoint;

		public event Action<int, GridDataBoundGrid, int> SortColumnHandlerEvent;
		public event EventHandler Deactivated;
		public event Action<DragEventArgs> RowsMoved;
		public event Action<DragEventArgs> RowsAdded;

		public DataBoundSortGrid()
		{
			AllowDrop = true;
			CellClick += OnSortCellClick;
			CurrentCellMoving += (s, e) => m_tcc = new Point(e.ColIndex, e.RowIndex);
		}

		public DataRow GetDataRow(int p_row)
		{
			if (p_row < 1 || p_row > Model.RowCount)
				return null;
			GridBoundRecordState st = Binder.GetRecordStateAtRowIndex(p_row);
			DataRowView v = st != null && st.Position >= 0 && st.Position < st.Table.Count ? st.Table[st.Position] as DataRowView : null;
			return v == null ? null : v.Row;
		}

		// grid row of a group (by GrID) or symbol (by ID), -1 when it is not shown
		public int GetRowIndex(bool p_bGroup, int p_ID)
		{
			for (int r = 1; r <= Model.RowCount; r++) {
				DataRow dr = GetDataRow(r);
				if (dr != null && dr["Group"] is int && ((int)dr["Group"] == 1) == p_bGroup && dr[p_bGroup ? "GrID" : "ID"] is int && (int)dr[p_bGroup ? "GrID" : "ID"] == p_ID)
					return r;
			}
			return -1;
		}

		void OnSortCellClick(object sender, GridCellClickEventArgs e)
		{
			m_bCellClicked = true;
			if (e.RowIndex != 0)
				return;
			e.Cancel = true;
			int f = Binder.ColIndexToField(e.ColIndex);
			if (f < 0 || f >= GridBoundColumns.Count || SortColumnHandlerEvent == null)
				return;
			SortColumnHandlerEvent(e.ColIndex, this, 0);
			string name = GridBoundColumns[f].MappingName;
			SortAsc = name != SortColumnName || !SortAsc;
			SortColumnName = name;
			SortColumnHandlerEvent(e.ColIndex, this, 1);
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			KeyValue = e.KeyValue;
			base.OnKeyDown(e);
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			int r, c;
			bool cell = PointToRowCol(e.Location, out r, out c);
			InRowMove = e.Button == MouseButtons.Left && cell && r > 1 && c == 0;
			DragSourceRow = InRowMove ? r : -1;
			m_DownPoint = e.Location;
			base.OnMouseDown(e);
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			if (InRowMove && e.Button == MouseButtons.Left && (Math.Abs(e.X - m_DownPoint.X) > SystemInformation.DragSize.Width || Math.Abs(e.Y - m_DownPoint.Y) > SystemInformation.DragSize.Height)) {
				m_bDragStarted = false;
				DoDragDrop(new DataObject(), DragDropEffects.Move | DragDropEffects.Copy);
				InRowMove = false;
				m_bDragStarted = false;
				return;
			}
			base.OnMouseMove(e);
		}

		protected override void OnDragDrop(DragEventArgs e)
		{
			base.OnDragDrop(e);
			if (InRowMove && e.Data.GetDataPresent("CF_PG5_INTERNAL")) {
				if (RowsMoved != null) RowsMoved(e);
			}
			else if (RowsAdded != null)
				RowsAdded(e);
			m_bDragStarted = false;
		}

		protected override void OnDragLeave(EventArgs e)
		{
			base.OnDragLeave(e);
			m_bDragStarted = false;
		}

		protected override void OnLeave(EventArgs e)
		{
			base.OnLeave(e);
			if (Deactivated != null) Deactivated(this, e);
		}
	}
}
