// Stand-in for the Syncfusion GridGroupingControl, its table control, table model, descriptors and events, written from their callers in AddressForm.cs, StatisticForm.cs and HeaderCellModel.cs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Syncfusion.Grouping;

namespace Syncfusion.Windows.Forms.Grid.Grouping
{
	// A grid over a list grouped by one column. Columns: 0 row header, 1 the group column (the +/- push button
	// on caption rows) when grouped, then the visible fields. Row 0 holds the column headers; a caption row
	// covers all field columns.
	public class GridGroupingControl : Control, ISupportInitialize
	{
		object dataSource;
		internal IList list;
		internal PropertyDescriptorCollection props = new PropertyDescriptorCollection(null);

		public GridGroupingControl()
		{
			TableDescriptor = new GridTableDescriptor(Table = new Table(this));
			TableControl = new GridTableControl(this) { Dock = DockStyle.Fill };
			TableControl.Properties.BackgroundColor = SystemColors.Window;
			TableOptions = new GridTableOptionsStyleInfo(TableControl);
			Controls.Add(TableControl);
			TableControl.CellButtonClicked += OnCellButtonClicked;
			TableControl.CellClick += OnCellClick;
		}

		public GridTableControl TableControl { get; }
		public GridTableModel TableModel => TableControl.Model;
		public GridTableDescriptor TableDescriptor { get; }
		public GridTableOptionsStyleInfo TableOptions { get; }
		public Table Table { get; }

		public event GridTableCellStyleInfoEventHandler QueryCellStyleInfo;
		public event GridTableControlCellButtonClickedEventHandler TableControlCellButtonClicked;
		public event GridTableControlCellClickEventHandler TableControlCheckBoxClick;

		public object DataSource
		{
			get => dataSource;
			set
			{
				if (list is IBindingList old)
					old.ListChanged -= OnListChanged;
				dataSource = value;
				list = value is IListSource ls ? ls.GetList() : value as IList;
				ReadProperties();
				if (list is IBindingList bl)
					bl.ListChanged += OnListChanged;
				Table.Changed();
			}
		}

		void ReadProperties() =>
			props = list is ITypedList tl ? tl.GetItemProperties(null) : list != null && list.Count > 0 ? TypeDescriptor.GetProperties(list[0]) : new PropertyDescriptorCollection(null);

		void OnListChanged(object sender, ListChangedEventArgs e)
		{
			if (e.ListChangedType == ListChangedType.PropertyDescriptorAdded || e.ListChangedType == ListChangedType.PropertyDescriptorDeleted
				|| e.ListChangedType == ListChangedType.PropertyDescriptorChanged)
				ReadProperties();
			Table.Changed();
		}

		public void BeginInit() => TableControl.BeginUpdate();

		public void EndInit()
		{
			TableControl.EndUpdate();
			Table.Changed();
		}

		protected override void OnGotFocus(EventArgs e)
		{
			base.OnGotFocus(e);
			TableControl.Focus();
		}

		protected override void OnContextMenuStripChanged(EventArgs e)
		{
			base.OnContextMenuStripChanged(e);
			TableControl.ContextMenuStrip = ContextMenuStrip;
		}

		internal void OnQueryCellStyleInfo(GridTableCellStyleInfo style) => QueryCellStyleInfo?.Invoke(this, new GridTableCellStyleInfoEventArgs(style));

		// The +/- button of a caption row opens or closes its group; other cell buttons are passed on.
		void OnCellButtonClicked(object sender, GridCellButtonClickedEventArgs e)
		{
			Element el = Table.Row(e.RowIndex);
			if (e.RowIndex > 0 && el != null && el.ParentRecord == null && e.ColIndex < TableControl.FieldStart)
				el.ParentGroup.IsExpanded = !el.ParentGroup.IsExpanded;
			else
				TableControlCellButtonClicked?.Invoke(this, new GridTableControlCellButtonClickedEventArgs(TableControl, e));
		}

		// Raised before the check box of the clicked (current) cell changes its value.
		void OnCellClick(object sender, GridCellClickEventArgs e)
		{
			if (e.RowIndex < 1 || !TableControl.CurrentCell.Is(e.RowIndex, e.ColIndex))
				return;
			GridStyleInfo s = TableControl.Model[e.RowIndex, e.ColIndex];
			if (s.CellType == GridCellTypeName.CheckBox && !s.ReadOnly && s.Enabled)
				TableControlCheckBoxClick?.Invoke(this, new GridTableControlCellClickEventArgs(TableControl, e));
		}
	}

	public class GridTableControl : GridControlBase
	{
		readonly GridGroupingControl owner;
		IEditableObject pending;

		internal GridTableControl(GridGroupingControl owner) => this.owner = owner;

		public new GridTableModel Model => (GridTableModel)base.Model;

		Table T
		{
			get
			{
				owner.Table.Ensure();
				return owner.Table;
			}
		}

		internal int FieldStart => 1 + T.levels;

		internal override GridModel CreateModel() => new GridTableModel();
		internal override int GetRowCount() => owner == null ? 0 : T.rows.Count - 1;
		internal override int GetColCount() => owner == null ? 0 : T.levels + T.fields.Count;

		internal override int NameToColIndex(string name)
		{
			int i = T.fields.IndexOf(name);
			return i < 0 ? -1 : FieldStart + i;
		}

		string Field(int c)
		{
			int f = c - FieldStart;
			return f >= 0 && f < T.fields.Count ? T.fields[f] : null;
		}

		internal override string ColKey(int c) => Field(c) ?? "#" + c;
		internal override int DefaultColWidth(int c) => c == 0 ? 14 : c < FieldStart ? 18 : 80;

		internal override void GetCellData(int r, int c, GridStyleInfo style)
		{
			GridTableCellStyleInfo s = (GridTableCellStyleInfo)style;
			Element el = owner.Table.Row(r) ?? owner.Table.Row(0);
			string name = Field(c);
			Record rec = el.ParentRecord;
			GridTableCellType type = GridTableCellType.RecordFieldCell;
			if (c == 0)
				type = GridTableCellType.RowHeaderCell;
			else if (r == 0)
			{
				type = GridTableCellType.ColumnHeaderCell;
				s.S("CellValue", name ?? "");
			}
			else if (rec == null)
			{
				s.BackColor = SystemColors.Control;
				if (name == null)
				{
					type = GridTableCellType.GroupCaptionPlusMinusCell;
					s.CellType = GridCellTypeName.PushButton;
					s.Description = el.ParentGroup.IsExpanded ? "-" : "+";
				}
				else
				{
					type = GridTableCellType.CaptionText;
					s.CellType = GridCellTypeName.Static;
					s.Font.Bold = true;
					string by = owner.TableDescriptor.GroupedColumns.list[0].Name;
					s.S("CellValue", owner.TableDescriptor.ChildGroupOptions.CaptionText.Replace("{CategoryCaption}", by)
						.Replace("{Category}", el.ParentGroup.key).Replace("{RecordCount}", el.ParentGroup.records.Count.ToString()));
				}
			}
			else if (name == null)
			{
				type = GridTableCellType.IndentCell;
				s.CellType = GridCellTypeName.Static;
				s.BackColor = SystemColors.Control;
			}
			else
			{
				PropertyDescriptor pd = owner.props.Find(name, true);
				s.S("CellValue", pd.GetValue(rec.item));
				s.CellValueType = pd.PropertyType;
				if (pd.PropertyType == typeof(bool))
					s.CellType = GridCellTypeName.CheckBox;
				if (pd.IsReadOnly)
					s.ReadOnly = true;
			}
			s.TableCellIdentity = new GridTableCellStyleInfoIdentity(c, type, el, name == null ? null : owner.TableDescriptor.Columns[name]);
			owner.OnQueryCellStyleInfo(s);
		}

		internal override bool SetCellData(int r, int c, object value)
		{
			Record rec = r > 0 ? owner.Table.Row(r)?.ParentRecord : null;
			string name = Field(c);
			PropertyDescriptor pd = rec == null || name == null ? null : owner.props.Find(name, true);
			if (pd == null || pd.IsReadOnly)
				return false;
			pending = rec.item as IEditableObject;
			pending?.BeginEdit();
			Type t = Nullable.GetUnderlyingType(pd.PropertyType) ?? pd.PropertyType;
			string text = value as string;
			if (value == null || value is DBNull || text == "" && t != typeof(string))
				value = rec.item is System.Data.DataRowView ? DBNull.Value : null;
			else if (!t.IsInstanceOfType(value))
				value = t == typeof(string) ? value.ToString() : TypeDescriptor.GetConverter(t).ConvertFromString(value.ToString());
			pd.SetValue(rec.item, value);
			return true;
		}

		internal override void CommitCellData()
		{
			pending?.EndEdit();
			pending = null;
		}

		internal override void CancelCellData()
		{
			pending?.CancelEdit();
			pending = null;
		}

		// A caption row's text covers all field columns.
		internal void CoverCaption(GridQueryCoveredRangeEventArgs e)
		{
			Element el = owner.Table.Row(e.RowIndex);
			if (e.RowIndex > 0 && el != null && el.ParentRecord == null && e.ColIndex >= FieldStart && GetColCount() > FieldStart)
			{
				e.Range = GridRangeInfo.Cells(e.RowIndex, FieldStart, e.RowIndex, GetColCount());
				e.Handled = true;
			}
		}
	}

	public class GridTableModel : GridModel
	{
		internal GridTableModel() => QueryCoveredRange += (s, e) => ((GridTableControl)grid)?.CoverCaption(e);

		internal override GridStyleInfo CreateStyle() => new GridTableCellStyleInfo();

		public new GridTableCellStyleInfo this[int rowIndex, int colIndex] => (GridTableCellStyleInfo)base[rowIndex, colIndex];
	}

	public class GridTableCellStyleInfo : GridStyleInfo
	{
		public GridTableCellStyleInfoIdentity TableCellIdentity { get; internal set; }
	}

	public enum GridTableCellType { ColumnHeaderCell, RowHeaderCell, RecordFieldCell, CaptionText, GroupCaptionPlusMinusCell, IndentCell }

	public class GridTableCellStyleInfoIdentity
	{
		internal GridTableCellStyleInfoIdentity(int colIndex, GridTableCellType type, Element element, GridColumnDescriptor column)
		{
			ColIndex = colIndex;
			TableCellType = type;
			DisplayElement = element;
			Column = column;
		}

		public int ColIndex { get; }
		public GridTableCellType TableCellType { get; }
		public Element DisplayElement { get; }
		public GridColumnDescriptor Column { get; }
	}

	public class GridTableDescriptor
	{
		internal GridTableDescriptor(Table table)
		{
			Columns = new GridColumnDescriptorCollection(table);
			VisibleColumns = new GridVisibleColumnDescriptorCollection(table);
			GroupedColumns = new SortColumnDescriptorCollection(table);
		}

		public bool AllowNew { get; set; }
		public bool AllowRemove { get; set; }
		public GridGroupOptionsStyleInfo ChildGroupOptions { get; } = new GridGroupOptionsStyleInfo();
		public GridGroupOptionsStyleInfo TopLevelGroupOptions { get; } = new GridGroupOptionsStyleInfo();
		public GridColumnDescriptorCollection Columns { get; }
		public GridVisibleColumnDescriptorCollection VisibleColumns { get; }
		public SortColumnDescriptorCollection GroupedColumns { get; }
	}

	public class GridGroupOptionsStyleInfo
	{
		public string CaptionText { get; set; } = "{CategoryCaption}: {Category} - {RecordCount} Items";
		public bool IsExpandedInitialValue { get; set; }
		public bool ShowCaption { get; set; } = true;
	}

	public class GridTableOptionsStyleInfo
	{
		readonly GridTableControl tc;

		internal GridTableOptionsStyleInfo(GridTableControl tc) => this.tc = tc;

		public bool AllowDragColumns { get; set; }
		public bool AllowDropDownCell { get; set; }
		public bool AllowMultiColumnSort { get; set; }
		public bool AllowSortColumns { get; set; }
		public GridSelectionFlags AllowSelection { get => tc.AllowSelection; set => tc.AllowSelection = value; }
		public SelectionMode ListBoxSelectionMode { get => tc.ListBoxSelectionMode; set => tc.ListBoxSelectionMode = value; }
	}

	public class GridColumnDescriptorCollection
	{
		readonly Table table;
		readonly Dictionary<string, GridColumnDescriptor> map = new Dictionary<string, GridColumnDescriptor>();

		internal GridColumnDescriptorCollection(Table table) => this.table = table;

		public GridColumnDescriptor this[string name]
		{
			get
			{
				if (!map.TryGetValue(name, out GridColumnDescriptor d))
					map[name] = d = new GridColumnDescriptor(table, name);
				return d;
			}
		}
	}

	// A column's width is kept by the table model under the column's name.
	public class GridColumnDescriptor
	{
		readonly Table table;

		internal GridColumnDescriptor(Table table, string name)
		{
			this.table = table;
			Name = name;
		}

		public string Name { get; }

		/// <summary>
		/// Width can only be set in this stub, whereas Syncfusion's GridColumnDescriptor.Width can
		/// also be read.
		/// </summary>
		public int Width { set => table.owner.TableModel.ColWidths[Name] = value; }
	}

	public class GridVisibleColumnDescriptor
	{
		public GridVisibleColumnDescriptor(string name)
		{
			Name = name;
		}

		internal string Name { get; }
	}

	// The names of the shown fields in their order; empty shows all fields of the list.
	public class GridVisibleColumnDescriptorCollection
	{
		readonly Table table;
		internal readonly List<string> list = new List<string>();

		internal GridVisibleColumnDescriptorCollection(Table table) => this.table = table;

		public int Add(string name)
		{
			list.Add(name);
			table.Changed();
			return list.Count - 1;
		}

		public void AddRange(GridVisibleColumnDescriptor[] columns)
		{
			foreach (GridVisibleColumnDescriptor c in columns)
				list.Add(c.Name);
			table.Changed();
		}

		public void Insert(int index, string name)
		{
			list.Insert(Math.Min(index, list.Count), name);
			table.Changed();
		}

		public void Remove(string name)
		{
			list.Remove(name);
			table.Changed();
		}

		public void Clear()
		{
			list.Clear();
			table.Changed();
		}

		public bool Contains(string name) => list.Contains(name);
	}

	public class GridTableColumnHeaderCellModel : GridHeaderCellModel
	{
		public GridTableColumnHeaderCellModel(GridModel grid) : base(grid) { }

		public override GridCellRendererBase CreateRenderer(GridControlBase control) => new GridTableColumnHeaderCellRenderer(control, this);
	}

	public class GridTableColumnHeaderCellRenderer : GridHeaderCellRenderer
	{
		public GridTableColumnHeaderCellRenderer(GridControlBase grid, GridCellModelBase cellModel) : base(grid, cellModel) { }
	}

	public class GridTableCellStyleInfoEventArgs : EventArgs
	{
		internal GridTableCellStyleInfoEventArgs(GridTableCellStyleInfo style) => Style = style;

		public GridTableCellStyleInfo Style { get; }
		public GridTableCellStyleInfoIdentity TableCellIdentity => Style.TableCellIdentity;
	}

	public class GridTableControlCellButtonClickedEventArgs : EventArgs
	{
		internal GridTableControlCellButtonClickedEventArgs(GridTableControl tableControl, GridCellButtonClickedEventArgs inner)
		{
			TableControl = tableControl;
			Inner = inner;
		}

		public GridTableControl TableControl { get; }
		public GridCellButtonClickedEventArgs Inner { get; }
	}

	public class GridTableControlCellClickEventArgs : EventArgs
	{
		internal GridTableControlCellClickEventArgs(GridTableControl tableControl, GridCellClickEventArgs inner)
		{
			TableControl = tableControl;
			Inner = inner;
		}

		public GridTableControl TableControl { get; }
		public GridCellClickEventArgs Inner { get; }
	}

	public delegate void GridTableCellStyleInfoEventHandler(object sender, GridTableCellStyleInfoEventArgs e);
	public delegate void GridTableControlCellButtonClickedEventHandler(object sender, GridTableControlCellButtonClickedEventArgs e);
	public delegate void GridTableControlCellClickEventHandler(object sender, GridTableControlCellClickEventArgs e);
}
