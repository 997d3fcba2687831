// Stand-in for the Syncfusion GridModel and its parts (options, rows/columns, sizes, selections, cell models, clipboard), written from their callers in 003_ElveRo.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

namespace Syncfusion.Windows.Forms.Grid
{
	// The model of one grid view: it composes cell styles, stores sizes and selections and raises the model
	// events. The cell data itself comes from the grid it belongs to (see GridControlBase.GetCellData).
	public class GridModel
	{
		internal GridControlBase grid;

		public GridModel()
		{
			Rows = new GridModelRowColOperations(this, true);
			Cols = new GridModelRowColOperations(this, false);
			ColWidths = new GridModelRowColSizeIndexer(this);
			Selections = new GridModelSelections(this);
			CellModels = new GridCellModelCollection(this);
			CutPaste = new GridModelCutPaste(this);
			TextDataExchange = new GridModelTextDataExchange(this);
		}

		public GridModelOptions Options { get; } = new GridModelOptions();
		public GridModelRowColOperations Rows { get; }
		public GridModelRowColOperations Cols { get; }
		public GridModelRowColSizeIndexer ColWidths { get; }
		public GridModelSelections Selections { get; }
		public GridCellModelCollection CellModels { get; }
		/// <summary>
		/// The command manager in this stub has only an Enabled flag and keeps no undo or redo
		/// history, which the Syncfusion command manager records.
		/// </summary>
		public GridModelCommandManager CommandStack { get; } = new GridModelCommandManager();
		public GridModelCutPaste CutPaste { get; }
		public GridModelTextDataExchange TextDataExchange { get; }
		public bool ReadOnly { get; set; }
		/// <summary>
		/// Row and column counts here can only be read and come from the owning grid, while the
		/// Syncfusion model also lets RowCount and ColCount be set.
		/// </summary>
		public int RowCount => grid == null ? 0 : grid.GetRowCount();
		public int ColCount => grid == null ? 0 : grid.GetColCount();

		public event GridQueryCellInfoEventHandler QueryCellInfo;
		public event GridQueryCoveredRangeEventHandler QueryCoveredRange;
		public event GridRowColSizeEventHandler QueryColWidth;
		public event GridCellsChangingEventHandler CellsChanging;
		public event GridCellsChangedEventHandler CellsChanged;
		public event GridCutPasteEventHandler ClipboardCanCut;
		public event GridCutPasteEventHandler ClipboardCut;
		public event GridCutPasteEventHandler ClipboardCopy;
		public event GridCutPasteEventHandler ClipboardPaste;
		public event GridRowColSizeChangedEventHandler ColWidthsChanged;
		public event GridRowColHidingEventHandler ColsHiding;
		public event GridRowColHiddenEventHandler ColsHidden;
		public event GridRangeMovingEventHandler ColsMoving;
		public event GridRangeMovedEventHandler ColsMoved;
		public event CancelEventHandler QueryDragDropMoveClearCells;
		public event GridSelectionChangingEventHandler SelectionChanging;
		public event GridSelectionChangedEventHandler SelectionChanged;

		public GridStyleInfo this[int rowIndex, int colIndex]
		{
			get
			{
				GridStyleInfo s = GetStyle(rowIndex, colIndex);
				s.model = this;
				s.row = rowIndex;
				s.col = colIndex;
				return s;
			}
		}

		/// <summary>
		/// BeginInit, EndInit and SuspendChangeEvents have empty bodies in this stub, and
		/// ResumeChangeEvents only repaints. In Syncfusion, SuspendChangeEvents holds back change
		/// notifications until ResumeChangeEvents is called.
		/// </summary>
		public void BeginInit() { }
		public void EndInit() { }
		public void SuspendChangeEvents() { }
		public void ResumeChangeEvents() => grid?.Invalidate();
		/// <summary>
		/// ResetVolatileData here only repaints the grid. Syncfusion's version also drops cached
		/// cell data so that styles are queried again.
		/// </summary>
		public void ResetVolatileData() => grid?.Invalidate();

		public int NameToColIndex(string name) => grid == null ? -1 : grid.NameToColIndex(name);

		// The style of one cell: table style, header base style, the grid's data and column style, then QueryCellInfo.
		internal virtual GridStyleInfo CreateStyle() => new GridStyleInfo();

		internal GridStyleInfo GetStyle(int r, int c)
		{
			GridStyleInfo s = CreateStyle();
			if (grid == null)
				return s;
			s.S("BaseFont", grid.Font);
			s.Merge(grid.TableStyle);
			if (r <= Rows.HeaderCount || c <= Cols.HeaderCount)
			{
				s.Merge(grid.BaseStylesMap[r <= Rows.HeaderCount ? "Column Header" : "Row Header"].StyleInfo);
				s.CellType = GridCellTypeName.Header;
			}
			grid.GetCellData(r, c, s);
			if (ReadOnly)
				s.ReadOnly = true;
			QueryCellInfo?.Invoke(this, new GridQueryCellInfoEventArgs(r, c, s));
			return s;
		}

		internal GridRangeInfo GetCoveredRange(int r, int c)
		{
			if (QueryCoveredRange == null)
				return null;
			GridQueryCoveredRangeEventArgs e = new GridQueryCoveredRangeEventArgs(r, c);
			QueryCoveredRange(this, e);
			return e.Handled && e.Range != null && !e.Range.IsEmpty && e.Range.Contains(r, c) ? e.Range : null;
		}

		// Writes a value to a cell through the grid (for a bound grid: into the row), between CellsChanging and CellsChanged.
		internal bool SetCellValue(int r, int c, object value)
		{
			GridRangeInfo range = GridRangeInfo.Cell(r, c);
			GridCellsChangingEventArgs ce = new GridCellsChangingEventArgs(range);
			CellsChanging?.Invoke(this, ce);
			if (ce.Cancel || grid == null)
				return false;
			GridStyleInfo old = GetStyle(r, c);
			try
			{
				if (!grid.SetCellData(r, c, value))
					return false;
			}
			catch (Exception ex)
			{
				grid.CancelCellData();
				MessageBox.Show(ex.Message, grid.FindForm()?.Text ?? "");
				return false;
			}
			CellsChanged?.Invoke(this, new GridCellsChangedEventArgs(range, new[] { old }));
			grid.CommitCellData();
			grid.Invalidate();
			return true;
		}

		internal int QueryColSize(int index, int size)
		{
			if (QueryColWidth == null)
				return size;
			GridRowColSizeEventArgs e = new GridRowColSizeEventArgs(index, size);
			QueryColWidth(this, e);
			return e.Handled ? e.Size : size;
		}

		internal void OnColWidthsChanged(int c) => ColWidthsChanged?.Invoke(this, new GridRowColSizeChangedEventArgs(c, c));

		internal bool OnColsHiding(int c)
		{
			GridRowColHidingEventArgs e = new GridRowColHidingEventArgs(c, c);
			ColsHiding?.Invoke(this, e);
			return !e.Cancel;
		}

		internal void OnColsHidden(int c) => ColsHidden?.Invoke(this, new GridRowColHiddenEventArgs(c, c));

		internal bool OnColsMoving(int from, int target)
		{
			GridRangeMovingEventArgs e = new GridRangeMovingEventArgs(from, 1, target);
			ColsMoving?.Invoke(this, e);
			return !e.Cancel;
		}

		internal void OnColsMoved(int from, int target) => ColsMoved?.Invoke(this, new GridRangeMovedEventArgs(from, 1, target));

		internal bool OnSelectionChanging(GridRangeInfo range)
		{
			GridSelectionChangingEventArgs e = new GridSelectionChangingEventArgs(range);
			SelectionChanging?.Invoke(this, e);
			return !e.Cancel;
		}

		internal void OnSelectionChanged(GridRangeInfo range)
		{
			SelectionChanged?.Invoke(this, new GridSelectionChangedEventArgs(range));
			grid?.Invalidate();
		}

		// Raises a clipboard event; returns null when no handler took it, else the handler's result.
		internal bool? RaiseCutPaste(GridCutPasteEventHandler h)
		{
			GridCutPasteEventArgs e = new GridCutPasteEventArgs();
			h?.Invoke(this, e);
			return e.Handled ? e.Result : (bool?)null;
		}

		internal GridCutPasteEventHandler CanCutHandler => ClipboardCanCut;
		internal GridCutPasteEventHandler CutHandler => ClipboardCut;
		internal GridCutPasteEventHandler CopyHandler => ClipboardCopy;
		internal GridCutPasteEventHandler PasteHandler => ClipboardPaste;
	}

	public class GridModelOptions
	{
		public GridCellActivateAction ActivateCurrentCellBehavior { get; set; } = GridCellActivateAction.DblClickOnCell;
		public bool AllowDragSelectedCols { get; set; }
		public bool AllowDragSelectedRows { get; set; }
		public GridSelectionFlags AllowSelection { get; set; } = GridSelectionFlags.Any;
		public GridControllerOptions ControllerOptions { get; set; } = GridControllerOptions.All;
		public GridBorderStyle DefaultGridBorderStyle { get; set; } = GridBorderStyle.Solid;
		public int DragDropDropTargetFlags { get; set; }
		public GridDirectionType EnterKeyBehavior { get; set; } = GridDirectionType.Down;
		public bool ExcelLikeCurrentCell { get; set; }
		public bool ExcelLikeSelectionFrame { get; set; }
		public int MinResizeColSize { get; set; } = 5;
		public int MinResizeRowSize { get; set; } = 5;
		public GridResizeCellsBehavior ResizeColsBehavior { get; set; } = GridResizeCellsBehavior.ResizeColumns | GridResizeCellsBehavior.ResizeDouble;
		public GridResizeCellsBehavior ResizeRowsBehavior { get; set; }
		public MouseButtons SelectCellsMouseButtonsMask { get; set; } = MouseButtons.Left;
		public GridShowCurrentCellBorder ShowCurrentCellBorderBehavior { get; set; } = GridShowCurrentCellBorder.AlwaysVisible;
		public GridWrapCellBehavior WrapCellBehavior { get; set; } = GridWrapCellBehavior.WrapRow;
	}

	public class GridModelRowColOperations
	{
		readonly GridModel model;
		readonly bool rows;

		internal GridModelRowColOperations(GridModel model, bool rows)
		{
			this.model = model;
			this.rows = rows;
			Hidden = new GridModelRowColHiddenIndexer(model, rows);
		}

		public int HeaderCount { get; internal set; }
		public GridModelRowColHiddenIndexer Hidden { get; }
		internal int FrozenCount { get; private set; }

		// Keeps the rows/columns up to 'to' in view while scrolling; FreezeRange(0, 0) frees all but the header.
		public void FreezeRange(int from, int to)
		{
			FrozenCount = Math.Max(0, to);
			model.grid?.Invalidate();
		}
	}

	// Column widths and hidden flags are kept by name for bound columns, so they follow a column when it moves.
	public class GridModelRowColSizeIndexer
	{
		readonly GridModel model;
		readonly Dictionary<string, int> sizes = new Dictionary<string, int>();

		internal GridModelRowColSizeIndexer(GridModel model) => this.model = model;

		string Key(int i) => model.grid?.ColKey(i) ?? "#" + i;

		public int this[int index]
		{
			get => model.QueryColSize(index, Get(Key(index), index));
			set => Set(Key(index), index, value);
		}

		public int this[string name]
		{
			get => Get(name, model.NameToColIndex(name));
			set => Set(name, model.NameToColIndex(name), value);
		}

		int Get(string key, int index) => sizes.TryGetValue(key, out int w) ? w : model.grid?.DefaultColWidth(index) ?? 65;

		void Set(string key, int index, int value)
		{
			if (sizes.TryGetValue(key, out int old) && old == value)
				return;
			sizes[key] = Math.Max(0, value);
			if (index >= 0)
				model.OnColWidthsChanged(index);
			model.grid?.OnLayoutChanged();
		}

		public void ResizeToFit(GridRangeInfo range)
		{
			GridControlBase g = model.grid;
			if (g == null || !g.IsHandleCreated)
				return;
			using (Graphics gr = g.CreateGraphics())
				for (int c = range.IsCols || range.IsCells ? range.Left : 0; c <= (range.IsCols || range.IsCells ? range.Right : model.ColCount); c++)
				{
					int w = 10;
					for (int r = 0; r <= Math.Min(model.RowCount, g.TopRowIndex + 100); r++)
					{
						if (r > model.Rows.HeaderCount && r < g.TopRowIndex)
							continue;
						GridStyleInfo s = model.GetStyle(r, c);
						w = Math.Max(w, g.CellRenderers[s.CellType].Model.QueryPreferredClientSize(gr, r, c, s).Width + 4);
					}
					this[c] = w;
				}
		}
	}

	public class GridModelRowColHiddenIndexer
	{
		readonly GridModel model;
		readonly bool rows;
		readonly HashSet<string> hidden = new HashSet<string>();

		internal GridModelRowColHiddenIndexer(GridModel model, bool rows)
		{
			this.model = model;
			this.rows = rows;
		}

		string Key(int i) => rows ? "#" + i : model.grid?.ColKey(i) ?? "#" + i;

		public bool this[int index]
		{
			get => hidden.Contains(Key(index));
			set => Set(Key(index), index, value);
		}

		public bool this[string name]
		{
			get => hidden.Contains(name);
			set => Set(name, model.NameToColIndex(name), value);
		}

		void Set(string key, int index, bool value)
		{
			if (hidden.Contains(key) == value)
				return;
			if (value && !rows && index >= 0 && !model.OnColsHiding(index))
				return;
			if (value)
				hidden.Add(key);
			else
				hidden.Remove(key);
			if (!rows && index >= 0)
				model.OnColsHidden(index);
			model.grid?.OnLayoutChanged();
		}
	}

	public class GridModelSelections
	{
		readonly GridModel model;

		internal GridModelSelections(GridModel model) => this.model = model;

		public GridRangeInfoList Ranges { get; } = new GridRangeInfoList();

		public void Add(GridRangeInfo range)
		{
			if (range == null || range.IsEmpty || !model.OnSelectionChanging(range))
				return;
			Ranges.Add(range);
			model.OnSelectionChanged(range);
		}

		public void Clear()
		{
			if (Ranges.Count == 0 || !model.OnSelectionChanging(GridRangeInfo.Empty))
				return;
			Ranges.Clear();
			model.OnSelectionChanged(GridRangeInfo.Empty);
		}

		internal bool Contains(int r, int c)
		{
			foreach (GridRangeInfo range in Ranges)
				if (range.Contains(r, c))
					return true;
			return false;
		}

		// The selected rows as row ranges; with considerCurrentCell the current cell's row when nothing is selected.
		public GridRangeInfoList GetSelectedRows(bool consolidate, bool considerCurrentCell)
		{
			GridRangeInfoList list = new GridRangeInfoList();
			foreach (GridRangeInfo range in Ranges)
			{
				GridRangeInfo x = range.Expand(model.RowCount, model.ColCount);
				list.Add(GridRangeInfo.Rows(x.Top, x.Bottom));
			}
			GridCurrentCell cc = model.grid?.CurrentCell;
			if (list.Count == 0 && considerCurrentCell && cc != null && cc.RowIndex > model.Rows.HeaderCount)
				list.Add(GridRangeInfo.Row(cc.RowIndex));
			return list;
		}
	}

	public class GridCellModelCollection
	{
		readonly GridModel model;
		readonly Dictionary<string, GridCellModelBase> models = new Dictionary<string, GridCellModelBase>();

		internal GridCellModelCollection(GridModel model)
		{
			this.model = model;
			Add(GridCellTypeName.TextBox, new GridTextBoxCellModel(model));
			Add(GridCellTypeName.Static, new GridStaticCellModel(model));
			Add(GridCellTypeName.ComboBox, new GridComboBoxCellModel(model));
			Add(GridCellTypeName.CheckBox, new GridCheckBoxCellModel(model));
			Add(GridCellTypeName.PushButton, new GridPushButtonCellModel(model));
			Add(GridCellTypeName.Header, new GridHeaderCellModel(model));
			Add(GridCellTypeName.RowExpand, new GridDataBoundRowExpandCellModel(model));
		}

		public void Add(string name, GridCellModelBase cellModel) => models[name] = cellModel;

		public GridCellModelBase this[string name] => models.TryGetValue(name ?? "", out GridCellModelBase m) ? m : models[GridCellTypeName.TextBox];
	}

	public class GridModelCommandManager
	{
		public bool Enabled { get; set; } = true;
	}

	// Copy/Cut/Paste raise the model's clipboard events; unless a handler takes them, the selected cells
	// (or the current cell) go to or come from the clipboard as tab separated text.
	public class GridModelCutPaste
	{
		readonly GridModel model;

		internal GridModelCutPaste(GridModel model) => this.model = model;

		public bool Copy()
		{
			bool? r = model.RaiseCutPaste(model.CopyHandler);
			if (r.HasValue)
				return r.Value;
			if (!model.TextDataExchange.CopyTextToBuffer(out string text, Ranges(), out _, out _))
				return false;
			Clipboard.SetText(text);
			return true;
		}

		public bool Cut()
		{
			if (model.RaiseCutPaste(model.CanCutHandler).HasValue || model.ReadOnly)
				return false;
			bool? r = model.RaiseCutPaste(model.CutHandler);
			if (r.HasValue)
				return r.Value;
			if (!Copy())
				return false;
			foreach (GridRangeInfo range in Ranges())
			{
				GridRangeInfo x = range.Expand(model.RowCount, model.ColCount);
				for (int row = x.Top; row <= x.Bottom; row++)
					for (int col = x.Left; col <= x.Right; col++)
						if (!model.GetStyle(row, col).ReadOnly)
							model.SetCellValue(row, col, "");
			}
			return true;
		}

		public bool Paste()
		{
			bool? r = model.RaiseCutPaste(model.PasteHandler);
			if (r.HasValue)
				return r.Value;
			GridCurrentCell cc = model.grid?.CurrentCell;
			if (model.ReadOnly || cc == null || cc.RowIndex <= model.Rows.HeaderCount || !Clipboard.ContainsText())
				return false;
			string[] lines = Clipboard.GetText().TrimEnd('\r', '\n').Split('\n');
			for (int i = 0; i < lines.Length && cc.RowIndex + i <= model.RowCount; i++)
			{
				int col = cc.ColIndex;
				foreach (string cell in lines[i].TrimEnd('\r').Split('\t'))
				{
					while (col <= model.ColCount && model.Cols.Hidden[col])
						col++;
					if (col > model.ColCount)
						break;
					if (!model.GetStyle(cc.RowIndex + i, col).ReadOnly)
						model.SetCellValue(cc.RowIndex + i, col, cell);
					col++;
				}
			}
			return true;
		}

		GridRangeInfoList Ranges()
		{
			GridRangeInfoList list = model.Selections.Ranges;
			GridCurrentCell cc = model.grid?.CurrentCell;
			if (list.Count == 0 && cc != null && cc.RowIndex >= 0)
			{
				list = new GridRangeInfoList();
				list.Add(GridRangeInfo.Cell(cc.RowIndex, cc.ColIndex));
			}
			return list;
		}
	}

	public class GridModelTextDataExchange
	{
		readonly GridModel model;

		internal GridModelTextDataExchange(GridModel model) => this.model = model;

		// The cells of the first range as lines of tab separated texts, hidden columns left out.
		public bool CopyTextToBuffer(out string text, GridRangeInfoList rangeList, out int startRow, out int startCol)
		{
			StringBuilder sb = new StringBuilder();
			startRow = startCol = -1;
			if (rangeList != null && rangeList.Count > 0)
			{
				GridRangeInfo x = rangeList[0].Expand(model.RowCount, model.ColCount);
				startRow = x.Top;
				startCol = x.Left;
				for (int r = x.Top; r <= x.Bottom; r++)
				{
					bool first = true;
					for (int c = x.Left; c <= x.Right; c++)
						if (!model.Cols.Hidden[c] && model.ColWidths[c] > 0)
						{
							if (!first)
								sb.Append('\t');
							sb.Append(model.GetStyle(r, c).Text);
							first = false;
						}
					sb.Append("\r\n");
				}
			}
			text = sb.ToString();
			return sb.Length > 0;
		}
	}
}
