// Stand-in for the TreeListView control library (the tree list control), written from its callers in MediaMappingView2*.cs and RenameGlobalSymbolsForm2.cs.
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

public partial class TreeListView : ListView
{
	public delegate void StatusBarMessageDelegate(string sMsg, bool bError);
	public delegate void BugHandlerDelegate(string sMsg);
	public delegate string ValidateDelegate(ref object data, object tag, int column, bool bModified);
	public delegate string PressedDelegate(ref object value, object tag, int index);
	public enum Editor { None, TextBox, ComboBox }

	const int Indent = 16;
	const int ButtonColumnWidth = 24;
	static readonly StringFormat cellFormat = new StringFormat(StringFormatFlags.NoWrap) { LineAlignment = StringAlignment.Center, Trimming = StringTrimming.EllipsisCharacter };
	int selCol;
	bool noButtonColumn;
	Node.Cell dropCell;
	Dictionary<int, Point> widthLimits = new Dictionary<int, Point>();

	public TreeListView()
	{
		View = View.Details;
		OwnerDraw = true;
		FullRowSelect = true;
		HideSelection = false;
		DoubleBuffered = true;
		Nodes = new NodeCollection(null, this);
		Columns.Add("", ButtonColumnWidth);
	}

	public NodeCollection Nodes { get; private set; }
	public StatusBarMessageDelegate StatusBarMessageMethod { get; set; }
	public BugHandlerDelegate BugHandlerMethod { get; set; }
	public ImageList CellImageList { get; set; }
	public Color DropHighlightBackBrush { get; set; } = Color.PowderBlue;
	public Color FocusRectangleColor { get; set; } = Color.Black;
	public Color GridColor { get; set; } = Color.Silver;
	public bool ListMode { get; set; }
	public bool SelectAllEnabled { get; set; }
	public Color SelectedCellFocusedBackColor { get; set; } = Color.White;
	public Color SelectedCellNotFocusedBackColor { get; set; } = Color.LightSkyBlue;
	public Color SelectedEditableCellBackColor { get; set; } = Color.White;
	public Color SelectionBackColor { get; set; } = SystemColors.Highlight;
	public Color SelectionForeColor { get; set; } = SystemColors.HighlightText;
	public bool TabExits { get; set; }
	public Font TextFont { get; set; }
	public Color TreeColor { get; set; } = Color.Black;
	public int SelectedCellIndex { get { return selCol; } }

	public bool NoButtonColumn
	{
		get { return noButtonColumn; }
		set
		{
			noButtonColumn = value;
			Columns[0].Width = value ? 0 : ButtonColumnWidth;
			widthLimits[0] = value ? Point.Empty : new Point(ButtonColumnWidth, ButtonColumnWidth);
			if (value && selCol == 0) selCol = 1;
		}
	}

	public Node.Cell DropHighlightCell
	{
		get { return dropCell; }
		set { if (value != dropCell) { dropCell = value; Invalidate(); } }
	}

	public Node FocusedNode
	{
		get { return FocusedItem == null ? null : FocusedItem.Tag as Node; }
	}

	public Node.Cell FocusedCell
	{
		// A row with fewer cells (station, module) spans the rest of the row with its last cell.
		get { Node n = FocusedNode; return n != null && n.Cells.Count > 0 ? n.Cells[System.Math.Min(selCol, n.Cells.Count - 1)] : null; }
	}

	public void SetColumnProperties(int column, bool bFixed, int minWidth, int maxWidth)
	{
		widthLimits[column] = new Point(minWidth, maxWidth);
	}

	protected override void OnColumnWidthChanging(ColumnWidthChangingEventArgs e)
	{
		Point p;
		if (widthLimits.TryGetValue(e.ColumnIndex, out p) && (e.NewWidth < p.X || e.NewWidth > p.Y))
		{
			e.NewWidth = e.NewWidth < p.X ? p.X : p.Y;
			e.Cancel = true;
		}
		base.OnColumnWidthChanging(e);
	}

	// Items of the visible nodes: a node's row is inserted at ix, then the rows of its shown children.
	void Show(Node n, ref int ix)
	{
		ListViewItem it = new ListViewItem("");
		it.Tag = n;
		for (int i = 1; i < Columns.Count; i++) it.SubItems.Add("");
		n.Item = it;
		Items.Insert(ix++, it);
		if (n.expanded)
		{
			foreach (Node c in n.ChildNodes.list) Show(c, ref ix);
		}
	}

	// Removes the rows of n's shown subtree, n's own row too when withRow.
	// Rows are found with Items.IndexOf: Mono's ListViewItem.Index is stale between BeginUpdate and EndUpdate.
	void Hide(Node n, bool withRow)
	{
		if (n.Item == null) return;
		int ix = Items.IndexOf(n.Item);
		int end = ix + Rows(n);
		if (!withRow) ix++;
		for (int i = ix; i < end; i++) ((Node)Items[i].Tag).Item = null;
		if (end - ix < 500)
		{
			for (int i = end - 1; i >= ix; i--) Items.RemoveAt(i);
			return;
		}
		// Many rows: keeping the rest and refilling is faster than removing them one by one.
		ListViewItem focused = FocusedItem;
		ListViewItem[] rest = new ListViewItem[Items.Count - (end - ix)];
		for (int i = 0, j = 0; i < Items.Count; i++)
		{
			if (i < ix || i >= end) rest[j++] = Items[i];
		}
		Items.Clear();
		Items.AddRange(rest);
		if (focused != null && focused.ListView == this) focused.Focused = true;
	}

	static int Rows(Node n)
	{
		int rows = 1;
		foreach (Node c in n.ChildNodes.list)
		{
			if (c.Item != null) rows += Rows(c);
		}
		return rows;
	}

	// Expands the ancestors of n so that n gets a row.
	void Reveal(Node n)
	{
		Node p = n.ParentNode;
		if (n.Item != null || p == null) return;
		if (p.Item == null)
		{
			p.expanded = true;
			Reveal(p);
		}
		else
		{
			p.Expanded = true;
		}
	}

	public void ClearSelectedNodes()
	{
		SelectedIndices.Clear();
	}

	public void EnsureNodeVisible(Node node)
	{
		Reveal(node);
		// Mono's ListView throws here while its scroll bars are not laid out yet (e.g. during the form's Load).
		try { if (node.Item != null) node.Item.EnsureVisible(); }
		catch (System.ArgumentOutOfRangeException) { }
	}

	public void EnsureCellVisible(Node.Cell cell)
	{
		EnsureNodeVisible(cell.OwnerNode);
	}

	public bool IsCellVisible(Node.Cell cell)
	{
		return cell.OwnerNode.Item != null && ClientRectangle.IntersectsWith(CellBounds(cell.OwnerNode, cell.Index));
	}

	void FocusCell(Node.Cell cell)
	{
		EnsureNodeVisible(cell.OwnerNode);
		cell.OwnerNode.Item.Focused = true;
		selCol = cell.Index;
		Invalidate();
	}

	public void ExpandAll()
	{
		BeginUpdate();
		foreach (Node n in Nodes.list) SetExpanded(n, true);
		EndUpdate();
	}

	// The top-level rows stay open: their children are shown, collapsed.
	public void CollapseAll()
	{
		BeginUpdate();
		foreach (Node n in Nodes.list) { SetExpanded(n, false); n.Expanded = true; }
		EndUpdate();
	}

	static void SetExpanded(Node n, bool value)
	{
		if (n.ChildNodes.Count == 0) return;
		n.Expanded = value;
		foreach (Node c in n.ChildNodes.list) SetExpanded(c, value);
	}

	public Node GetNextVisibleSiblingNode(Node node)
	{
		int i = node.owner.IndexOf(node) + 1;
		return i < node.owner.Count ? node.owner[i] : null;
	}

	// The cell after cell in the order of the whole tree, collapsed branches included.
	public Node.Cell GetNextCell(Node.Cell cell)
	{
		Node n = cell.OwnerNode;
		if (cell.Index + 1 < n.Cells.Count) return n.Cells[cell.Index + 1];
		if (n.ChildNodes.Count > 0) return n.ChildNodes[0].Cells[0];
		for (; n != null && n.owner != null; n = n.ParentNode)
		{
			Node s = GetNextVisibleSiblingNode(n);
			if (s != null) return s.Cells[0];
		}
		return null;
	}

	static int Level(Node n)
	{
		int level = 0;
		for (Node p = n.ParentNode; p != null; p = p.ParentNode) level++;
		return level;
	}

	internal Rectangle CellBounds(Node n, int column)
	{
		Rectangle r = n.Item.Bounds;
		for (int i = 0; i < column && i < Columns.Count; i++) r.X += Columns[i].Width;
		r.Width = column < Columns.Count ? Columns[column].Width : 0;
		return r;
	}

	// Left edge of a cell's text, after the tree indent and +/- button of column 1.
	int ContentLeft(Node n, int column, Rectangle r)
	{
		return column == 1 && !ListMode ? r.X + (Level(n) + 1) * Indent : r.X + 2;
	}

	Rectangle TreeButtonRect(Node n, Rectangle r)
	{
		return new Rectangle(ContentLeft(n, 1, r) - Indent + 3, r.Y + (r.Height - 9) / 2, 9, 9);
	}

	Rectangle CheckBoxRect(Node n, Node.Cell c, Rectangle r)
	{
		int x = c.ButtBox.Left ? ContentLeft(n, c.Index, r) : r.Right - 15;
		return new Rectangle(x, r.Y + (r.Height - 13) / 2, 13, 13);
	}

	protected override void OnDrawColumnHeader(DrawListViewColumnHeaderEventArgs e)
	{
		e.DrawDefault = true;
	}

	protected override void OnDrawSubItem(DrawListViewSubItemEventArgs e)
	{
	}

	protected override void OnDrawItem(DrawListViewItemEventArgs e)
	{
		Node n = e.Item.Tag as Node;
		if (n == null)
		{
			e.DrawDefault = true;
			return;
		}
		Rectangle r = e.Bounds;
		using (Pen grid = new Pen(GridColor))
		{
			for (int col = 0; col < Columns.Count; col++)
			{
				r.Width = Columns[col].Width;
				if (r.Width > 0) DrawCell(e.Graphics, n, col, r, e.Item.Selected, grid);
				r.X += r.Width;
			}
		}
	}

	void DrawCell(Graphics g, Node n, int col, Rectangle r, bool selected, Pen grid)
	{
		Node.Cell c = col < n.Cells.Count ? n.Cells[col] : null;
		bool focused = Focused || (editor != null && editor.ContainsFocus);
		Brush fore = c != null && c.ForeBrush != null ? c.ForeBrush : n.ForeBrush ?? SystemBrushes.WindowText;
		Color back = BackColor;
		Brush backBrush = c != null && c.BackBrush != null ? c.BackBrush : n.BackBrush;
		if (c != null && c == dropCell)
		{
			backBrush = null;
			back = DropHighlightBackBrush;
		}
		else if (selected && col == selCol && col > 0)
		{
			backBrush = null;
			back = c != null && c.Editor != Editor.None ? SelectedEditableCellBackColor : focused ? SelectedCellFocusedBackColor : SelectedCellNotFocusedBackColor;
		}
		else if (selected)
		{
			backBrush = null;
			back = SelectionBackColor;
			fore = null;
		}
		else if (col == 0)
		{
			back = SystemColors.Control;
		}
		if (backBrush != null)
		{
			g.FillRectangle(backBrush, r);
		}
		else
		{
			using (SolidBrush b = new SolidBrush(back)) g.FillRectangle(b, r);
		}
		if (col == 0)
		{
			ControlPaint.DrawBorder3D(g, r, Border3DStyle.RaisedInner);
			return;
		}
		g.DrawLine(grid, r.Right - 1, r.Top, r.Right - 1, r.Bottom - 1);
		g.DrawLine(grid, r.Left, r.Bottom - 1, r.Right - 1, r.Bottom - 1);
		int x = ContentLeft(n, col, r);
		if (col == 1 && !ListMode && n.HasButton)
		{
			Rectangle b = TreeButtonRect(n, r);
			using (Pen p = new Pen(TreeColor))
			{
				g.FillRectangle(Brushes.White, b);
				g.DrawRectangle(p, b);
				g.DrawLine(p, b.X + 2, b.Y + 4, b.Right - 2, b.Y + 4);
				if (!n.expanded) g.DrawLine(p, b.X + 4, b.Y + 2, b.X + 4, b.Bottom - 2);
			}
		}
		if (c != null)
		{
			Node.ButtBox bb = c.ButtBox;
			if (bb != null && (bb.ShowAlways || selected))
			{
				Rectangle b = CheckBoxRect(n, c, r);
				ControlPaint.DrawCheckBox(g, b, (bb.Checked ? ButtonState.Checked : ButtonState.Normal) | (bb.Enabled ? 0 : ButtonState.Inactive) | ButtonState.Flat);
				if (bb.Left) x = b.Right + 3;
			}
			if (c.image >= 0 && CellImageList != null && c.image < CellImageList.Images.Count)
			{
				Image img = CellImageList.Images[c.image];
				g.DrawImage(img, r.X + (r.Width - img.Width) / 2, r.Y + (r.Height - img.Height) / 2, img.Width, img.Height);
			}
			if (c.Text.Length > 0)
			{
				Rectangle t = new Rectangle(x, r.Y, r.Right - x, r.Height);
				if (fore == null)
				{
					using (SolidBrush b = new SolidBrush(SelectionForeColor)) g.DrawString(c.Text, TextFont ?? Font, b, t, cellFormat);
				}
				else
				{
					g.DrawString(c.Text, TextFont ?? Font, fore, t, cellFormat);
				}
			}
		}
		if (focused && c != null && c.OwnerNode.Item == FocusedItem && col == selCol)
		{
			using (Pen p = new Pen(FocusRectangleColor) { DashStyle = DashStyle.Dot }) g.DrawRectangle(p, r.X, r.Y, r.Width - 2, r.Height - 2);
		}
	}

	protected override void OnGotFocus(System.EventArgs e)
	{
		base.OnGotFocus(e);
		Invalidate();
	}

	protected override void OnLostFocus(System.EventArgs e)
	{
		base.OnLostFocus(e);
		Invalidate();
	}

	// Column under the client x of a row, the +/- button and the check boxes are acted on here.
	protected override void OnMouseDown(MouseEventArgs e)
	{
		ListViewItem it = GetItemAt(e.X, e.Y);
		Node n = it == null ? null : it.Tag as Node;
		if (n != null)
		{
			int col = 0;
			Rectangle r = CellBounds(n, 0);
			while (col < Columns.Count - 1 && e.X >= r.Right) r = CellBounds(n, ++col);
			Node.Cell c = col < n.Cells.Count ? n.Cells[col] : null;
			if (e.Button == MouseButtons.Left && col == 1 && !ListMode && n.HasButton && Rectangle.Inflate(TreeButtonRect(n, r), 3, 3).Contains(e.Location))
			{
				n.Expanded = !n.expanded;
			}
			else if (e.Button == MouseButtons.Left && c != null && c.ButtBox != null && c.ButtBox.Enabled && CheckBoxRect(n, c, r).Contains(e.Location))
			{
				Node.ButtBox bb = c.ButtBox;
				bb.Checked = !bb.Checked;
				object value = bb.Checked;
				string error = bb.PressedMethod == null ? null : bb.PressedMethod(ref value, n.Tag, col);
				if (error != null)
				{
					bb.Checked = !bb.Checked;
					ShowMessage(error);
				}
			}
			selCol = noButtonColumn && col == 0 ? 1 : col;
			Invalidate();
		}
		base.OnMouseDown(e);
	}

	protected override void OnMouseDoubleClick(MouseEventArgs e)
	{
		base.OnMouseDoubleClick(e);
		Node.Cell c = FocusedCell;
		if (c != null && c.Editor != Editor.None && CellBounds(c.OwnerNode, c.Index).Contains(e.Location))
		{
			BeginEdit(c, null);
		}
	}

	protected override void OnKeyDown(KeyEventArgs e)
	{
		// Under Mono the shortcut keys of the view's closed context menu arrive here: they click its item, with the states of an opening.
		ContextMenuStrip menu = ContextMenuStrip;
		if (menu != null && (e.Control || e.Alt))
		{
			foreach (ToolStripItem item in menu.Items)
			{
				ToolStripMenuItem mi = item as ToolStripMenuItem;
				if (mi == null || mi.ShortcutKeys != e.KeyData) continue;
				typeof(ToolStripDropDown).GetMethod("OnOpened", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(menu, new object[] { System.EventArgs.Empty });
				if (mi.Enabled) mi.PerformClick();
				e.Handled = e.SuppressKeyPress = true;
				return;
			}
		}
		Node n = FocusedNode;
		if (n != null && !e.Control && !e.Alt)
		{
			int first = noButtonColumn ? 1 : 0;
			switch (e.KeyCode)
			{
				case Keys.Left:
					if (selCol > first) selCol--;
					else if (n.expanded && n.HasButton) n.Expanded = false;
					else if (n.ParentNode != null) SelectOnly(n.ParentNode);
					e.Handled = true;
					break;
				case Keys.Right:
					if (selCol == first && n.HasButton && !n.expanded) n.Expanded = true;
					else if (selCol < Columns.Count - 1) selCol++;
					e.Handled = true;
					break;
				case Keys.Add:
				case Keys.Subtract:
				case Keys.Multiply:
					if (n.HasButton)
					{
						if (e.KeyCode == Keys.Multiply) SetExpanded(n, true);
						else n.Expanded = e.KeyCode == Keys.Add;
						e.SuppressKeyPress = true;
					}
					break;
				case Keys.F2:
					if (FocusedCell != null && FocusedCell.Editor != Editor.None) BeginEdit(FocusedCell, null);
					e.Handled = true;
					break;
			}
			if (e.Handled) Invalidate();
		}
		else if (e.Control && !e.Alt && (e.KeyCode == Keys.Add || e.KeyCode == Keys.Oemplus || e.KeyCode == Keys.Subtract || e.KeyCode == Keys.OemMinus))
		{
			if (e.KeyCode == Keys.Add || e.KeyCode == Keys.Oemplus) ExpandAll();
			else CollapseAll();
			e.Handled = e.SuppressKeyPress = true;
		}
		else if (e.Control && e.KeyCode == Keys.A && SelectAllEnabled)
		{
			foreach (ListViewItem it in Items) it.Selected = true;
			e.Handled = true;
		}
		base.OnKeyDown(e);
	}

	void SelectOnly(Node n)
	{
		ClearSelectedNodes();
		n.Selected = true;
		n.Item.Focused = true;
		n.Item.EnsureVisible();
	}

	protected override void OnKeyPress(KeyPressEventArgs e)
	{
		Node.Cell c = FocusedCell;
		if (!e.Handled && !char.IsControl(e.KeyChar) && (ModifierKeys & (Keys.Control | Keys.Alt)) == 0 && c != null && c.Editor != Editor.None && editor == null)
		{
			e.Handled = true;
			string error = CheckKey(c, e.KeyChar);
			if (error != null) ShowMessage(error);
			else BeginEdit(c, e.KeyChar.ToString());
			return;
		}
		base.OnKeyPress(e);
	}

	void ShowMessage(string msg)
	{
		if (StatusBarMessageMethod != null) StatusBarMessageMethod(msg, true);
		else MessageBox.Show(this, msg, Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
	}
}
