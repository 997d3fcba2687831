// Stand-in for the Syncfusion grid enums, cell type names, mouse-controller interface, brushes and bare namespaces, written from their callers in 003_ElveRo.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Syncfusion.Windows.Forms.Grid
{
	public enum GridBorderStyle { None, Solid, Dotted, Dashed, Header, SingleRaised, ShadowInsetRounded }

	[Flags]
	public enum GridCellActivateAction { None = 0, SetCurrent = 1, SelectAll = 2, ClickOnCell = 4, DblClickOnCell = 8, PositionCaret = 16, ActivateOnlyEditControl = 32 }

	[Flags]
	public enum GridControllerOptions { None = 0, ClickCells = 1, DragSelectRowOrColumn = 2, OleDataSource = 4, OleDropTarget = 8, ResizeCells = 16, SelectCells = 32, ExcelLikeSelection = 64, All = 127 }

	public enum GridDirectionType { None, Left, Right, Up, Down }

	public enum GridDropDownStyle { Editable, Exclusive, AutoComplete, Resizable }

	public enum GridHorizontalAlignment { Left, Center, Right }

	public enum GridVerticalAlignment { Top, Middle, Bottom }

	public enum GridTextAlign { Default, Left, Right }

	[Flags]
	public enum GridResizeCellsBehavior { None = 0, ResizeColumns = 1, ResizeRows = 2, ResizeDouble = 4, AlwaysResizeFromHeaderRow = 8 }

	public enum GridResizeCellsReason { MouseDown, MovingMouse, MouseUp, DoubleClick, Cancel }

	[Flags]
	public enum GridSelectionFlags { None = 0, Row = 1, Column = 2, Table = 4, Cell = 8, Multiple = 16, Shift = 32, Keyboard = 64, Block = 128, AlphaBlend = 256, Any = 255 }

	[Flags]
	public enum GridSetCurrentCellOptions { None = 0, ScrollInView = 1, SetFocus = 2, BeginEndUpdate = 4, PreserveSelection = 8 }

	public enum GridShowButtons { Show, ShowCurrentCell, Hide }

	public enum GridShowCurrentCellBorder { AlwaysVisible, GrayWhenLostFocus, HideAlways, ShowStackedAlways, SolidAndExcelStyleFill }

	public enum GridSortBehavior { None, SingleClick, DoubleClick, Standard }

	public enum GridWrapCellBehavior { Disable, WrapRow, OptimisticCalculation }

	public enum GridQueryBounds { Width, Height, Both }

	public static class GridCellTypeName
	{
		public const string TextBox = "TextBox";
		public const string Static = "Static";
		public const string ComboBox = "ComboBox";
		public const string CheckBox = "CheckBox";
		public const string PushButton = "PushButton";
		public const string Header = "Header";
		public const string RowExpand = "RowExpand";
	}
}

namespace Syncfusion.Windows.Forms
{
	// A mouse controller claims the grid's mouse input when HitTest returns more than 0 for a button press
	// (then it gets MouseDown, every MouseMove and the MouseUp) or for a move without buttons (its Cursor is shown).
	public interface IMouseController
	{
		int HitTest(MouseEventArgs e);
		Cursor Cursor { get; }
		void MouseDown(MouseEventArgs e);
		void MouseMove(MouseEventArgs e);
		void MouseUp(MouseEventArgs e);
	}

	public class MouseControllerDispatcher
	{
		internal List<IMouseController> list = new List<IMouseController>();
		internal IMouseController active;

		public void Add(IMouseController controller) => list.Add(controller);

		internal IMouseController Find(MouseEventArgs e)
		{
			IMouseController best = null;
			int max = 0;
			foreach (IMouseController c in list)
			{
				int h = c.HitTest(e);
				if (h > max)
				{
					max = h;
					best = c;
				}
			}
			return best;
		}
	}
}

namespace Syncfusion.Drawing
{
	public enum GradientStyle { None, Horizontal, Vertical }

	public class BrushInfo
	{
		internal GradientStyle style;
		internal Color back, fore;

		public BrushInfo(GradientStyle style, Color foreColor, Color backColor)
		{
			this.style = style;
			fore = foreColor;
			back = backColor;
		}
	}

	public static class BrushPaint
	{
		/// <summary>
		/// In this stub, empty rectangles are skipped, GradientStyle.None paints a solid fill in
		/// the fore colour, and any other style paints a linear gradient from the fore to the back
		/// colour, at 0 degrees for Horizontal and at 90 degrees otherwise. Syncfusion's BrushPaint
		/// also draws the library's other gradient, pattern and path brush styles, which this
		/// stub's three-value GradientStyle cannot express.
		/// </summary>
		public static void FillRectangle(Graphics g, Rectangle rect, BrushInfo brush)
		{
			if (rect.Width <= 0 || rect.Height <= 0)
				return;
			if (brush.style == GradientStyle.None)
				using (SolidBrush b = new SolidBrush(brush.fore))
					g.FillRectangle(b, rect);
			else
				using (LinearGradientBrush b = new LinearGradientBrush(rect, brush.fore, brush.back, brush.style == GradientStyle.Horizontal ? 0f : 90f))
					g.FillRectangle(b, rect);
		}
	}
}

// Namespaces the callers import without naming a type from them.
namespace Syncfusion.Data { public static class SyncfusionDataNamespace { } }
namespace Syncfusion.Data.Extensions { public static class SyncfusionDataExtensionsNamespace { } }
namespace Syncfusion.Styles { public static class SyncfusionStylesNamespace { } }
namespace Syncfusion.GridHelperClasses { public static class SyncfusionGridHelperClassesNamespace { } }
namespace Syncfusion.Windows.Forms.Edit { public static class SyncfusionEditNamespace { } }
