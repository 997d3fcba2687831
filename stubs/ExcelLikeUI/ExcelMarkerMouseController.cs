// Stand-in for the ExcelLikeUI mouse controllers (fill handle, formula range selection), written from their callers in SymbolGrid.Initialize/.CutCopyPaste/.Commands/.AddRows/.AdvancedMenu.cs and DBEditDlg.cs.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using Syncfusion.Windows.Forms;
using Syncfusion.Windows.Forms.Grid;

namespace ExcelLikeUI
{
	public delegate void FieldUpdatedDelegate(int r, int c, string v, bool n);

	public delegate void UpdateDelegate(bool b);

	// The fill handle: a small square at the bottom right of the selected cells (or the current cell). Dragging
	// it down/up or right/left fills the cells passed over from the source cells, repeating them and, with
	// IncrementValues, counting up a trailing number by the distance. The grid is not written directly: each
	// cell goes out through FieldUpdateEvent, the first with n = true (a new session), followed by (0, 0) to end
	// the session. UpdateEvent(false) is raised when the drag starts and UpdateEvent(true) when it ends.
	public class ExcelMarkerMouseController : IMouseController
	{
		readonly GridControlBase grid;
		GridRangeInfo source, target;

		public ExcelMarkerMouseController(GridControlBase grid)
		{
			this.grid = grid;
			grid.Paint += OnPaint;
		}

		public bool IncrementValues { get; set; } = true;

		public event FieldUpdatedDelegate FieldUpdateEvent;
		public event UpdateDelegate UpdateEvent;

		public Cursor Cursor => Cursors.Cross;

		GridRangeInfo Source()
		{
			GridCurrentCell cc = grid.CurrentCell;
			if (cc.IsEditing || cc.RowIndex <= grid.Model.Rows.HeaderCount || cc.RowIndex > grid.Model.RowCount || cc.ColIndex <= grid.Model.Cols.HeaderCount)
				return null;
			GridRangeInfo a = grid.Selections.Ranges.ActiveRange;
			return a.IsCells && a.Contains(cc.RowIndex, cc.ColIndex) ? a : GridRangeInfo.Cell(cc.RowIndex, cc.ColIndex);
		}

		Rectangle Marker(GridRangeInfo range)
		{
			Rectangle r = range == null ? Rectangle.Empty : grid.RangeInfoToRectangle(range);
			return r.IsEmpty ? r : new Rectangle(r.Right - 4, r.Bottom - 4, 6, 6);
		}

		public int HitTest(MouseEventArgs e)
		{
			if (target != null)
				return 1;
			Rectangle m = Marker(Source());
			m.Inflate(2, 2);
			return (e.Button == MouseButtons.None || e.Button == MouseButtons.Left) && m.Contains(e.Location) ? 1 : 0;
		}

		public void MouseDown(MouseEventArgs e)
		{
			source = target = Source();
			if (source != null)
				UpdateEvent?.Invoke(false);
		}

		public void MouseMove(MouseEventArgs e)
		{
			if (target == null || !grid.PointToRowCol(e.Location, out int r, out int c))
				return;
			r = Math.Max(grid.Model.Rows.HeaderCount + 1, Math.Min(grid.Model.RowCount, r));
			c = Math.Max(grid.Model.Cols.HeaderCount + 1, Math.Min(grid.Model.ColCount, c));
			int dr = r < source.Top ? source.Top - r : r - source.Bottom, dc = c < source.Left ? source.Left - c : c - source.Right;
			if (dr > 0 && dr >= dc)
				target = GridRangeInfo.Cells(Math.Min(source.Top, r), source.Left, Math.Max(source.Bottom, r), source.Right);
			else if (dc > 0)
				target = GridRangeInfo.Cells(source.Top, Math.Min(source.Left, c), source.Bottom, Math.Max(source.Right, c));
			else
				target = source;
			grid.ScrollCellInView(r, c);
			grid.Invalidate();
		}

		public void MouseUp(MouseEventArgs e)
		{
			GridRangeInfo t = target;
			target = null;
			if (t == null)
				return;
			if (t != source)
			{
				Fill(t);
				grid.Selections.Clear();
				grid.Selections.Add(t);
			}
			UpdateEvent?.Invoke(true);
			grid.Invalidate();
		}

		bool Hidden(int c) => grid.Model.Cols.Hidden[c] || grid.Model.ColWidths[c] == 0;

		void Fill(GridRangeInfo t)
		{
			bool down = t.Top != source.Top || t.Bottom != source.Bottom;
			List<int> lines = new List<int>(), pos = new List<int>();
			for (int i = down ? source.Left : source.Top; i <= (down ? source.Right : source.Bottom); i++)
				if (!down || !Hidden(i))
					lines.Add(i);
			for (int i = down ? t.Top : t.Left; i <= (down ? t.Bottom : t.Right); i++)
				if (down || !Hidden(i))
					pos.Add(i);
			int first = pos.IndexOf(down ? source.Top : source.Left), n = 0;
			while (first + n < pos.Count && pos[first + n] <= (down ? source.Bottom : source.Right))
				n++;
			if (first < 0 || n == 0)
				return;
			bool session = true;
			foreach (int line in lines)
			{
				string[] values = new string[n];
				for (int k = 0; k < n; k++)
					values[k] = down ? grid.Model[pos[first + k], line].Text : grid.Model[line, pos[first + k]].Text;
				for (int i = 0; i < pos.Count; i++)
				{
					int d = i - first, k = (d % n + n) % n;
					if (d >= 0 && d < n)
						continue;
					int r = down ? pos[i] : line, c = down ? line : pos[i];
					if (grid.Model[r, c].ReadOnly)
						continue;
					FieldUpdateEvent?.Invoke(r, c, IncrementValues ? Step(values[k], d - k) : values[k], session);
					session = false;
				}
			}
			if (!session)
				FieldUpdateEvent?.Invoke(0, 0, "", false);
		}

		// The text with its trailing number moved by step, keeping its digit count ("Lamp03" + 2 = "Lamp05").
		static string Step(string text, int step)
		{
			string head = text;
			int width = text.Length, num = GetNumeric(ref head);
			width -= head.Length;
			return num < 0 || num + step < 0 ? text : head + (num + step).ToString("D" + width);
		}

		void OnPaint(object sender, PaintEventArgs e)
		{
			if (target != null)
			{
				Rectangle r = grid.RangeInfoToRectangle(target);
				using (Pen p = new Pen(Color.Black, 2) { DashStyle = DashStyle.Dash })
					e.Graphics.DrawRectangle(p, r.X + 1, r.Y + 1, r.Width - 3, r.Height - 3);
			}
			else
			{
				Rectangle m = Marker(Source());
				if (!m.IsEmpty)
				{
					e.Graphics.FillRectangle(Brushes.White, Rectangle.Inflate(m, 1, 1));
					e.Graphics.FillRectangle(Brushes.Black, m);
				}
			}
		}

		// Cuts the trailing digits off s and returns their value, or -1 (s unchanged) when s ends in no digit.
		public static int GetNumeric(ref string s)
		{
			int i = s.Length;
			while (i > 0 && char.IsDigit(s[i - 1]))
				i--;
			if (i == s.Length || !int.TryParse(s.Substring(i), out int n))
				return -1;
			s = s.Substring(0, i);
			return n;
		}

		// The value of the last run of digits in s, with the text before and after it and its digit count;
		// -1 (start = s, end = "", digits = 0) when s has no digit.
		public static int GetLastNumeric(string s, out string start, out string end, out int digits)
		{
			int e = s.Length;
			while (e > 0 && !char.IsDigit(s[e - 1]))
				e--;
			int b = e;
			while (b > 0 && char.IsDigit(s[b - 1]))
				b--;
			start = s;
			end = "";
			digits = 0;
			if (e == 0 || !int.TryParse(s.Substring(b, e - b), out int n))
				return -1;
			start = s.Substring(0, b);
			end = s.Substring(e);
			digits = e - b;
			return n;
		}
	}

	// While a cell is edited with a text starting with "=", clicking or dragging over other cells puts their
	// reference (column letter and data row number, "B3" or "B3:C5") into the edit text at the caret.
	public class FormulaRangeSelectionController : IMouseController
	{
		readonly GridControlBase grid;
		TextBoxBase box;
		int at, length, row, col;

		public FormulaRangeSelectionController(GridControlBase grid)
		{
			this.grid = grid;
		}

		public Cursor Cursor => Cursors.Cross;

		TextBoxBase Editor() =>
			grid.CurrentCell.IsEditing && grid.CurrentCell.Renderer.Control is TextBoxBase tb && tb.Text.StartsWith("=") ? tb : null;

		public int HitTest(MouseEventArgs e)
		{
			if (box != null)
				return 1;
			if (e.Button != MouseButtons.Left || Editor() == null || !grid.PointToRowCol(e.Location, out int r, out int c))
				return 0;
			return r > grid.Model.Rows.HeaderCount && c > grid.Model.Cols.HeaderCount && !(r == grid.CurrentCell.RowIndex && c == grid.CurrentCell.ColIndex) ? 1 : 0;
		}

		public void MouseDown(MouseEventArgs e)
		{
			box = Editor();
			if (box == null || !grid.PointToRowCol(e.Location, out row, out col))
			{
				box = null;
				return;
			}
			at = box.SelectionStart;
			length = box.SelectionLength;
			Put(row, col);
		}

		public void MouseMove(MouseEventArgs e)
		{
			if (box != null && grid.PointToRowCol(e.Location, out int r, out int c) && r > grid.Model.Rows.HeaderCount && c > grid.Model.Cols.HeaderCount)
				Put(r, c);
		}

		public void MouseUp(MouseEventArgs e)
		{
			box?.Focus();
			box = null;
		}

		string Name(int r, int c)
		{
			string letters = "";
			for (int n = c - grid.Model.Cols.HeaderCount; n > 0; n = (n - 1) / 26)
				letters = (char)('A' + (n - 1) % 26) + letters;
			return letters + (r - grid.Model.Rows.HeaderCount);
		}

		void Put(int r, int c)
		{
			string text = Name(row, col) + (r == row && c == col ? "" : ":" + Name(r, c));
			box.Select(at, length);
			box.SelectedText = text;
			length = text.Length;
		}
	}
}
