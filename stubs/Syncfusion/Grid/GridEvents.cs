// Stand-in for the Syncfusion grid event arguments and delegates, written from their callers in 003_ElveRo.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Syncfusion.Windows.Forms.Grid
{
	public class GridCellEventArgs : EventArgs
	{
		public GridCellEventArgs(int rowIndex, int colIndex)
		{
			RowIndex = rowIndex;
			ColIndex = colIndex;
		}

		public int RowIndex { get; set; }
		public int ColIndex { get; set; }
		public bool Cancel { get; set; }
		public bool Handled { get; set; }
	}

	public class GridCellButtonClickedEventArgs : GridCellEventArgs
	{
		public GridCellButtonClickedEventArgs(int rowIndex, int colIndex) : base(rowIndex, colIndex) { }
	}

	public class GridCellClickEventArgs : GridCellEventArgs
	{
		public GridCellClickEventArgs(int rowIndex, int colIndex, MouseEventArgs e) : base(rowIndex, colIndex)
		{
			MouseEventArgs = e;
		}

		public MouseEventArgs MouseEventArgs { get; }
	}

	public class GridCellMouseEventArgs : GridCellClickEventArgs
	{
		public GridCellMouseEventArgs(int rowIndex, int colIndex, MouseEventArgs e) : base(rowIndex, colIndex, e) { }
	}

	public class GridQueryCellInfoEventArgs : GridCellEventArgs
	{
		public GridQueryCellInfoEventArgs(int rowIndex, int colIndex, GridStyleInfo style) : base(rowIndex, colIndex)
		{
			Style = style;
		}

		public GridStyleInfo Style { get; }
	}

	public class GridPrepareViewStyleInfoEventArgs : GridQueryCellInfoEventArgs
	{
		public GridPrepareViewStyleInfoEventArgs(int rowIndex, int colIndex, GridStyleInfo style) : base(rowIndex, colIndex, style) { }
	}

	public class GridDrawCellEventArgs : GridQueryCellInfoEventArgs
	{
		public GridDrawCellEventArgs(Graphics g, int rowIndex, int colIndex, Rectangle bounds, GridStyleInfo style) : base(rowIndex, colIndex, style)
		{
			Graphics = g;
			Bounds = bounds;
		}

		public Graphics Graphics { get; }
		public Rectangle Bounds { get; }
	}

	// Raised before a cell's text is drawn; a handler may change DisplayText or set Cancel to draw it itself.
	public class GridDrawCellDisplayTextEventArgs : GridDrawCellEventArgs
	{
		public GridDrawCellDisplayTextEventArgs(Graphics g, int rowIndex, int colIndex, Rectangle textRectangle, GridStyleInfo style, string text)
			: base(g, rowIndex, colIndex, textRectangle, style)
		{
			DisplayText = text;
		}

		public string DisplayText { get; set; }
	}

	public class GridQueryCoveredRangeEventArgs : GridCellEventArgs
	{
		public GridQueryCoveredRangeEventArgs(int rowIndex, int colIndex) : base(rowIndex, colIndex) { }

		public GridRangeInfo Range { get; set; }
	}

	public class GridCurrentCellActivatingEventArgs : GridCellEventArgs
	{
		public GridCurrentCellActivatingEventArgs(int rowIndex, int colIndex) : base(rowIndex, colIndex) { }
	}

	public class GridCurrentCellMovingEventArgs : GridCellEventArgs
	{
		public GridCurrentCellMovingEventArgs(int rowIndex, int colIndex) : base(rowIndex, colIndex) { }
	}

	public class GridCurrentCellMovedEventArgs : EventArgs { }

	public class GridCurrentCellMoveFailedEventArgs : EventArgs { }

	public class GridCurrentCellShowingDropDownEventArgs : CancelEventArgs { }

	public class GridCurrentCellControlKeyMessageEventArgs : EventArgs
	{
		public GridCurrentCellControlKeyMessageEventArgs(Message msg)
		{
			Msg = msg;
		}

		public Message Msg { get; }
		public bool Handled { get; set; }
		public bool Result { get; set; }
	}

	public class GridCellsChangingEventArgs : CancelEventArgs
	{
		public GridCellsChangingEventArgs(GridRangeInfo range)
		{
			Range = range;
		}

		public GridRangeInfo Range { get; }
	}

	public class GridCellsChangedEventArgs : EventArgs
	{
		public GridCellsChangedEventArgs(GridRangeInfo range, GridStyleInfo[] saved)
		{
			Range = range;
			SavedCellsInfo = saved;
		}

		public GridRangeInfo Range { get; }
		public GridStyleInfo[] SavedCellsInfo { get; }
	}

	public class GridCutPasteEventArgs : EventArgs
	{
		public bool Handled { get; set; }
		public bool Result { get; set; }
	}

	public class GridQueryCanOleDragRangeEventArgs : CancelEventArgs
	{
		public GridRangeInfo Range { get; set; }
	}

	public class GridQueryOleDataSourceDataEventArgs : EventArgs
	{
		public GridQueryOleDataSourceDataEventArgs(GridRangeInfoList ranges, DataObject data)
		{
			RangeList = ranges;
			DataObject = data;
		}

		public GridRangeInfoList RangeList { get; }
		public DataObject DataObject { get; }
		public int RowCount { get; set; }
		public int ColCount { get; set; }
		public bool Handled { get; set; }
		public bool Result { get; set; }
	}

	public class GridQueryDragColumnHeaderEventArgs : EventArgs
	{
		public GridQueryDragColumnHeaderEventArgs(int column, int insertBefore)
		{
			Column = column;
			InsertBeforeColumn = insertBefore;
		}

		public int Column { get; }
		public int InsertBeforeColumn { get; }
		public bool AllowDrag { get; set; } = true;
	}

	public class GridRangeMovingEventArgs : CancelEventArgs
	{
		public GridRangeMovingEventArgs(int from, int count, int target)
		{
			From = from;
			Count = count;
			Target = target;
		}

		public int From { get; }
		public int Count { get; }
		public int Target { get; }
	}

	public class GridRangeMovedEventArgs : GridRangeMovingEventArgs
	{
		public GridRangeMovedEventArgs(int from, int count, int target) : base(from, count, target) { }
	}

	public class GridRowColHidingEventArgs : CancelEventArgs
	{
		public GridRowColHidingEventArgs(int from, int to)
		{
			From = from;
			To = to;
		}

		public int From { get; }
		public int To { get; }
	}

	public class GridRowColHiddenEventArgs : GridRowColHidingEventArgs
	{
		public GridRowColHiddenEventArgs(int from, int to) : base(from, to) { }
	}

	public class GridRowColSizeChangedEventArgs : GridRowColHidingEventArgs
	{
		public GridRowColSizeChangedEventArgs(int from, int to) : base(from, to) { }
	}

	public class GridRowRangeEventArgs : GridRowColHidingEventArgs
	{
		public GridRowRangeEventArgs(int from, int to) : base(from, to) { }
	}

	public class GridRowColSizeEventArgs : EventArgs
	{
		public GridRowColSizeEventArgs(int index, int size)
		{
			Index = index;
			Size = size;
		}

		public int Index { get; }
		public int Size { get; set; }
		public bool Handled { get; set; }
	}

	public class GridResizingColumnsEventArgs : CancelEventArgs
	{
		public GridResizingColumnsEventArgs(GridRangeInfo columns, GridResizeCellsReason reason, int width)
		{
			Columns = columns;
			Reason = reason;
			Width = width;
		}

		public GridRangeInfo Columns { get; }
		public GridResizeCellsReason Reason { get; }
		public int Width { get; }
	}

	public class GridRowEventArgs : CancelEventArgs
	{
		public GridRowEventArgs(int rowIndex)
		{
			RowIndex = rowIndex;
		}

		public int RowIndex { get; }
	}

	public class GridSelectionChangingEventArgs : CancelEventArgs
	{
		public GridSelectionChangingEventArgs(GridRangeInfo range)
		{
			Range = range;
		}

		public GridRangeInfo Range { get; }
	}

	public class GridSelectionChangedEventArgs : EventArgs
	{
		public GridSelectionChangedEventArgs(GridRangeInfo range)
		{
			Range = range;
		}

		public GridRangeInfo Range { get; }
	}

	public delegate void GridCellButtonClickedEventHandler(object sender, GridCellButtonClickedEventArgs e);
	public delegate void GridCellClickEventHandler(object sender, GridCellClickEventArgs e);
	public delegate void GridCellMouseEventHandler(object sender, GridCellMouseEventArgs e);
	public delegate void GridQueryCellInfoEventHandler(object sender, GridQueryCellInfoEventArgs e);
	public delegate void GridPrepareViewStyleInfoEventHandler(object sender, GridPrepareViewStyleInfoEventArgs e);
	public delegate void GridDrawCellEventHandler(object sender, GridDrawCellEventArgs e);
	public delegate void GridDrawCellDisplayTextEventHandler(object sender, GridDrawCellDisplayTextEventArgs e);
	public delegate void GridQueryCoveredRangeEventHandler(object sender, GridQueryCoveredRangeEventArgs e);
	public delegate void GridCurrentCellActivatingEventHandler(object sender, GridCurrentCellActivatingEventArgs e);
	public delegate void GridCurrentCellMovingEventHandler(object sender, GridCurrentCellMovingEventArgs e);
	public delegate void GridCurrentCellMovedEventHandler(object sender, GridCurrentCellMovedEventArgs e);
	public delegate void GridCurrentCellMoveFailedEventHandler(object sender, GridCurrentCellMoveFailedEventArgs e);
	public delegate void GridCurrentCellShowingDropDownEventHandler(object sender, GridCurrentCellShowingDropDownEventArgs e);
	public delegate void GridCurrentCellControlKeyMessageEventHandler(object sender, GridCurrentCellControlKeyMessageEventArgs e);
	public delegate void GridCellsChangingEventHandler(object sender, GridCellsChangingEventArgs e);
	public delegate void GridCellsChangedEventHandler(object sender, GridCellsChangedEventArgs e);
	public delegate void GridCutPasteEventHandler(object sender, GridCutPasteEventArgs e);
	public delegate void GridQueryCanOleDragRangeEventHandler(object sender, GridQueryCanOleDragRangeEventArgs e);
	public delegate void GridQueryDragColumnHeaderEventHandler(object sender, GridQueryDragColumnHeaderEventArgs e);
	public delegate void GridRangeMovingEventHandler(object sender, GridRangeMovingEventArgs e);
	public delegate void GridRangeMovedEventHandler(object sender, GridRangeMovedEventArgs e);
	public delegate void GridRowColHidingEventHandler(object sender, GridRowColHidingEventArgs e);
	public delegate void GridRowColHiddenEventHandler(object sender, GridRowColHiddenEventArgs e);
	public delegate void GridRowColSizeChangedEventHandler(object sender, GridRowColSizeChangedEventArgs e);
	public delegate void GridRowColSizeEventHandler(object sender, GridRowColSizeEventArgs e);
	public delegate void GridRowRangeEventHandler(object sender, GridRowRangeEventArgs e);
	public delegate void GridResizingColumnsEventHandler(object sender, GridResizingColumnsEventArgs e);
	public delegate void GridRowEventHandler(object sender, GridRowEventArgs e);
	public delegate void GridSelectionChangingEventHandler(object sender, GridSelectionChangingEventArgs e);
	public delegate void GridSelectionChangedEventHandler(object sender, GridSelectionChangedEventArgs e);
}
