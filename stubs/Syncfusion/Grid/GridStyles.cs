// Stand-in for the Syncfusion grid styles (GridStyleInfo and its parts) and cell ranges, written from their callers in 003_ElveRo.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Syncfusion.Windows.Forms.Grid
{
	// A style is a sparse bag of set values; styles are merged table -> base style -> column -> cell.
	// A style got from Model[r, c] or grid[r, c] is live: setting its CellValue or Text writes to the cell.
	public class GridStyleInfo
	{
		internal Dictionary<string, object> v = new Dictionary<string, object>();
		internal GridModel model;
		internal int row, col;

		public GridStyleInfo()
		{
			Font = new GridFontInfo(this);
			Borders = new GridBordersInfo(this);
			TextMargins = new GridMarginsInfo();
		}

		internal T G<T>(string key, T def) => v.TryGetValue(key, out object o) && o is T t ? t : def;

		internal void S(string key, object value) => v[key] = value;

		internal void Merge(GridStyleInfo s)
		{
			if (s != null)
				foreach (KeyValuePair<string, object> kv in s.v)
					v[kv.Key] = kv.Value;
		}

		internal GridStyleInfo Copy()
		{
			GridStyleInfo s = new GridStyleInfo();
			s.Merge(this);
			return s;
		}

		public object CellValue
		{
			get => G<object>("CellValue", null);
			set
			{
				if (model != null)
					model.SetCellValue(row, col, value);
				S("CellValue", value);
				v.Remove("Text");
			}
		}

		public string Text
		{
			get
			{
				if (v.TryGetValue("Text", out object t))
					return (string)t;
				object o = CellValue;
				return o == null || o is DBNull ? "" : o.ToString();
			}
			set
			{
				if (model != null)
					model.SetCellValue(row, col, value);
				S("Text", value);
			}
		}

		public Type CellValueType { get => G<Type>("CellValueType", null); set => S("CellValueType", value); }
		public string CellType { get => G("CellType", GridCellTypeName.TextBox); set => S("CellType", value); }
		public string CellTipText { get => G("CellTipText", ""); set => S("CellTipText", value); }
		public string Description { get => G("Description", ""); set => S("Description", value); }
		public Color BackColor { get => G("BackColor", Color.Empty); set => S("BackColor", value); }
		public Color TextColor { get => G("TextColor", Color.Empty); set => S("TextColor", value); }
		public GridFontInfo Font { get; }
		public GridBordersInfo Borders { get; }
		public GridMarginsInfo TextMargins { get; }
		public bool Enabled { get => G("Enabled", true); set => S("Enabled", value); }
		public bool ReadOnly { get => G("ReadOnly", false); set => S("ReadOnly", value); }
		public bool Clickable { get => G("Clickable", true); set => S("Clickable", value); }
		public object Tag { get => G<object>("Tag", null); set => S("Tag", value); }
		public ImageList ImageList { get => G<ImageList>("ImageList", null); set => S("ImageList", value); }
		public int ImageIndex { get => G("ImageIndex", -1); set => S("ImageIndex", value); }
		public GridShowButtons ShowButtons { get => G("ShowButtons", GridShowButtons.Show); set => S("ShowButtons", value); }
		public GridDropDownStyle DropDownStyle { get => G("DropDownStyle", GridDropDownStyle.Editable); set => S("DropDownStyle", value); }
		public object DataSource { get => G<object>("DataSource", null); set => S("DataSource", value); }
		public string DisplayMember { get => G("DisplayMember", ""); set => S("DisplayMember", value); }
		public string ValueMember { get => G("ValueMember", ""); set => S("ValueMember", value); }
		public bool ExclusiveChoiceList { get => G("ExclusiveChoiceList", false); set => S("ExclusiveChoiceList", value); }
		public GridHorizontalAlignment HorizontalAlignment { get => G("HorizontalAlignment", GridHorizontalAlignment.Left); set => S("HorizontalAlignment", value); }
		public GridVerticalAlignment VerticalAlignment { get => G("VerticalAlignment", GridVerticalAlignment.Middle); set => S("VerticalAlignment", value); }
		public GridTextAlign TextAlign { get => G("TextAlign", GridTextAlign.Default); set => S("TextAlign", value); }
		public StringTrimming Trimming { get => G("Trimming", StringTrimming.EllipsisCharacter); set => S("Trimming", value); }
		public bool WrapText { get => G("WrapText", false); set => S("WrapText", value); }
		public bool TriState { get => G("TriState", false); set => S("TriState", value); }
		public GridCheckBoxCellInfo CheckBoxOptions { get => G<GridCheckBoxCellInfo>("CheckBoxOptions", null); set => S("CheckBoxOptions", value); }

		static readonly Dictionary<string, System.Drawing.Font> fonts = new Dictionary<string, System.Drawing.Font>();

		public System.Drawing.Font GdipFont
		{
			get
			{
				System.Drawing.Font f = G<System.Drawing.Font>("BaseFont", null) ?? Control.DefaultFont;
				FontStyle st = f.Style;
				if (Font.Bold)
					st |= FontStyle.Bold;
				if (Font.Italic)
					st |= FontStyle.Italic;
				if (st == f.Style)
					return f;
				string key = f.Name + f.Size + st;
				if (!fonts.TryGetValue(key, out System.Drawing.Font r))
					fonts[key] = r = new System.Drawing.Font(f, st);
				return r;
			}
		}
	}

	public class GridFontInfo
	{
		readonly GridStyleInfo s;

		internal GridFontInfo(GridStyleInfo style) => s = style;

		public bool Bold { get => s.G("Font.Bold", false); set => s.S("Font.Bold", value); }
		public bool Italic { get => s.G("Font.Italic", false); set => s.S("Font.Italic", value); }
	}

	public class GridBordersInfo
	{
		readonly GridStyleInfo s;

		internal GridBordersInfo(GridStyleInfo style) => s = style;

		/// <summary>
		/// Setting All here sets only the bottom and right borders, and there are no Top or Left
		/// borders. Syncfusion's Borders.All sets all four sides.
		/// </summary>
		public GridBorder All
		{
			set
			{
				Bottom = value;
				s.S("Borders.Right", value);
			}
		}

		public GridBorder Bottom { get => s.G<GridBorder>("Borders.Bottom", null); set => s.S("Borders.Bottom", value); }
		public GridBorder Right => s.G<GridBorder>("Borders.Right", null);
	}

	public class GridBorder
	{
		public GridBorder(GridBorderStyle style)
		{
			Style = style;
		}

		public GridBorderStyle Style { get; }
	}

	public class GridMarginsInfo
	{
		/// <summary>
		/// Margins are fixed at 3, 2, 3 and 2 pixels in this stub and cannot be changed, unlike
		/// Syncfusion's GridMarginsInfo, whose sides can be set.
		/// </summary>
		public int Left => 3;
		public int Top => 2;
		public int Right => 3;
		public int Bottom => 2;
	}

	public class GridCheckBoxCellInfo
	{
		/// <summary>
		/// The flatLook argument is ignored by this stub, while Syncfusion's check box info keeps
		/// it as its FlatLook setting.
		/// </summary>
		public GridCheckBoxCellInfo(string checkedValue, string uncheckedValue, string intermediateValue, bool flatLook)
		{
			CheckedValue = checkedValue;
			UncheckedValue = uncheckedValue;
			IntermediateValue = intermediateValue;
		}

		public string CheckedValue { get; }
		public string UncheckedValue { get; }
		public string IntermediateValue { get; }
	}

	public class GridBaseStyle
	{
		public GridStyleInfo StyleInfo { get; } = new GridStyleInfo();
	}

	public class GridBaseStylesMap
	{
		readonly Dictionary<string, GridBaseStyle> map = new Dictionary<string, GridBaseStyle>();

		public GridBaseStyle this[string name]
		{
			get
			{
				if (!map.TryGetValue(name, out GridBaseStyle s))
					map[name] = s = new GridBaseStyle();
				return s;
			}
		}
	}

	public class GridProperties
	{
		public Color BackgroundColor { get; set; } = SystemColors.AppWorkspace;
	}

	// Ranges use grid coordinates: row 0 is the column header row, column 0 the row header column.
	public class GridRangeInfo
	{
		enum Kind { Empty, Cells, Rows, Cols, Table }

		readonly Kind kind;

		GridRangeInfo(Kind k, int top, int left, int bottom, int right)
		{
			kind = k;
			Top = Math.Min(top, bottom);
			Bottom = Math.Max(top, bottom);
			Left = Math.Min(left, right);
			Right = Math.Max(left, right);
		}

		public int Top { get; }
		public int Left { get; }
		public int Bottom { get; }
		public int Right { get; }
		public bool IsEmpty => kind == Kind.Empty;
		public bool IsCells => kind == Kind.Cells;
		public bool IsRows => kind == Kind.Rows;
		public bool IsCols => kind == Kind.Cols;
		public bool IsTable => kind == Kind.Table;

		public static GridRangeInfo Empty => new GridRangeInfo(Kind.Empty, 0, 0, -1, -1);
		public static GridRangeInfo Cell(int row, int col) => new GridRangeInfo(Kind.Cells, row, col, row, col);
		public static GridRangeInfo Cells(int top, int left, int bottom, int right) => new GridRangeInfo(Kind.Cells, top, left, bottom, right);
		public static GridRangeInfo Row(int row) => Rows(row, row);
		public static GridRangeInfo Rows(int top, int bottom) => new GridRangeInfo(Kind.Rows, top, 0, bottom, 0);
		public static GridRangeInfo Col(int col) => Cols(col, col);
		public static GridRangeInfo Cols(int left, int right) => new GridRangeInfo(Kind.Cols, 0, left, 0, right);
		public static GridRangeInfo Table() => new GridRangeInfo(Kind.Table, 0, 0, 0, 0);

		// Walks the cells row by row; rows, columns and table ranges walk their stored corners only.
		public bool GetFirstCell(out int rowIndex, out int colIndex)
		{
			rowIndex = Top;
			colIndex = Left;
			return !IsEmpty;
		}

		public bool GetNextCell(ref int rowIndex, ref int colIndex)
		{
			if (++colIndex > Right)
			{
				colIndex = Left;
				rowIndex++;
			}
			return !IsEmpty && rowIndex <= Bottom;
		}

		internal bool Contains(int row, int col) =>
			kind == Kind.Table || kind == Kind.Rows && row >= Top && row <= Bottom || kind == Kind.Cols && col >= Left && col <= Right
			|| kind == Kind.Cells && row >= Top && row <= Bottom && col >= Left && col <= Right;

		// The range as a block of cells within a grid of the given size.
		internal GridRangeInfo Expand(int rowCount, int colCount) =>
			kind == Kind.Cells || kind == Kind.Empty ? this : Cells(IsCols ? 1 : IsTable ? 1 : Top, IsRows || IsTable ? 1 : Left, IsRows ? Bottom : rowCount, IsCols ? Right : colCount);

		public override string ToString() => kind + " R" + Top + "C" + Left + ":R" + Bottom + "C" + Right;
	}

	public class GridRangeInfoList : CollectionBase
	{
		public GridRangeInfo this[int index] => (GridRangeInfo)List[index];

		public int Add(GridRangeInfo range) => List.Add(range);

		internal void Remove(GridRangeInfo range) => List.Remove(range);

		internal bool Contains(GridRangeInfo range) => List.Contains(range);

		public GridRangeInfo ActiveRange => Count > 0 ? this[Count - 1] : GridRangeInfo.Empty;
	}
}
