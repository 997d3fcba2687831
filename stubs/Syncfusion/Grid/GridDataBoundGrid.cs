// Stand-in for the Syncfusion GridDataBoundGrid, its binder, bound columns, hierarchy levels and record states, written from their callers in 003_ElveRo.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;

namespace Syncfusion.Windows.Forms.Grid
{
	// A grid over a list (DataTable, DataView, or a DataSet table given by Binder.DataMember). With relations
	// added through Binder.AddRelation, rows can be expanded to show their child rows below them; column 1
	// then holds the expand buttons and the fields start at column 2, else they start at column 1.
	public class GridDataBoundGrid : GridControlBase
	{
		public GridDataBoundGrid()
		{
			Binder = new GridModelDataBinder(this);
		}

		public GridModelDataBinder Binder { get; }

		public object DataSource
		{
			get => Binder.DataSource;
			set => Binder.DataSource = value;
		}

		public GridBoundColumnsCollection GridBoundColumns => Binder.RootHierarchyLevel.GridBoundColumns;
		public bool UseListChangedEvent { get; set; } = true;
		public GridSortBehavior SortBehavior { get; set; } = GridSortBehavior.DoubleClick;

		public event GridRowEventHandler RowExpanding;
		public event GridRowEventHandler RowExpanded;
		public event GridRowEventHandler RowCollapsing;

		public bool IsExpandedAtRowIndex(int rowIndex) => Binder.GetRecordStateAtRowIndex(rowIndex)?.Expanded ?? false;

		public void ExpandAtRowIndex(int rowIndex) => Binder.Expand(rowIndex, true);

		public void CollapseAtRowIndex(int rowIndex) => Binder.Expand(rowIndex, false);

		public void ExpandAll() => Binder.ExpandAll(true);

		public void CollapseAll() => Binder.ExpandAll(false);

		internal bool OnRowEvent(GridRowEventHandler h, int row)
		{
			GridRowEventArgs e = new GridRowEventArgs(row);
			h?.Invoke(this, e);
			return !e.Cancel;
		}

		internal GridRowEventHandler ExpandingHandler => RowExpanding;
		internal GridRowEventHandler ExpandedHandler => RowExpanded;
		internal GridRowEventHandler CollapsingHandler => RowCollapsing;

		protected override void OnBindingContextChanged(EventArgs e)
		{
			base.OnBindingContextChanged(e);
			Binder.Rebind();
		}

		internal override int GetRowCount() => Binder.RowsCount;
		internal override int GetColCount() => Binder.FirstField - 1 + Binder.Columns.Count;
		internal override void GetCellData(int r, int c, GridStyleInfo style) => Binder.GetCellData(r, c, style);
		internal override bool SetCellData(int r, int c, object value) => Binder.SetCellData(r, c, value);
		internal override void CommitCellData() => Binder.EndEdit();
		internal override void CancelCellData() => Binder.CancelPending();
		internal override int NameToColIndex(string name) => Binder.NameToColIndex(name);

		internal override string ColKey(int c)
		{
			int f = c - Binder.FirstField;
			return f >= 0 && f < Binder.Columns.Count ? Binder.Columns[f].MappingName : "#" + c;
		}

		internal override int DefaultColWidth(int c) => c < Binder.FirstField ? 20 : 80;
		internal override int RowLevel(int r) => Binder.GetRecordStateAtRowIndex(r)?.LevelIndex ?? 0;
		internal override bool RowHasChildren(int r) => Binder.GetRecordStateAtRowIndex(r) is GridBoundRecordState s && s.HasChildList && s.ChildCount > 0;
		internal override bool IsRowExpanded(int r) => IsExpandedAtRowIndex(r);
		internal override void ToggleRow(int r) => Binder.Expand(r, !IsExpandedAtRowIndex(r));
		internal override void DeleteRows(int from, int to) => Binder.DeleteRows(from, to);

		internal override void OnHeaderClick(int c, bool doubleClick)
		{
			bool sort = doubleClick ? SortBehavior == GridSortBehavior.DoubleClick || SortBehavior == GridSortBehavior.Standard : SortBehavior == GridSortBehavior.SingleClick;
			int f = Binder.ColIndexToField(c);
			if (sort && f >= 0 && f < Binder.Columns.Count && Binder.RootList is DataView view)
			{
				CurrentCell.EndEdit();
				string name = "[" + Binder.Columns[f].MappingName + "]";
				view.Sort = view.Sort == name ? name + " DESC" : name;
			}
		}

		internal override bool MoveColumn(int from, int target)
		{
			List<GridBoundColumn> cols = Binder.Columns.list;
			int f = from - Binder.FirstField, t = target - Binder.FirstField;
			if (f < 0 || f >= cols.Count || t < 0)
				return false;
			GridBoundColumn col = cols[f];
			cols.RemoveAt(f);
			cols.Insert(Math.Min(cols.Count, t > f ? t - 1 : t), col);
			OnLayoutChanged();
			return true;
		}
	}

	public class GridModelDataBinder
	{
		readonly GridDataBoundGrid grid;
		readonly List<GridHierarchyLevel> levels = new List<GridHierarchyLevel>();
		readonly HashSet<object> expanded = new HashSet<object>();
		object dataSource;
		string dataMember = "";
		bool bound, dirty = true, expandAll;
		int suspend;
		CurrencyManager cm;
		IList root;
		BindingContext ownContext;
		List<GridBoundRecordState> rows = new List<GridBoundRecordState>();
		Dictionary<object, ChildList> children = new Dictionary<object, ChildList>();
		IEditableObject pending;

		internal GridModelDataBinder(GridDataBoundGrid grid)
		{
			this.grid = grid;
			levels.Add(new GridHierarchyLevel(this, 0, null));
		}

		public object DataSource
		{
			get => dataSource;
			set
			{
				dataSource = value;
				Reset();
			}
		}

		public string DataMember
		{
			get => dataMember;
			set
			{
				dataMember = value ?? "";
				Reset();
			}
		}

		bool enableAddNew = true;

		public bool EnableAddNew
		{
			get => enableAddNew;
			set
			{
				enableAddNew = value;
				Changed();
			}
		}

		public bool AllowAddNew => EnableAddNew && Bind() && root is IBindingList bl && bl.AllowNew;
		public GridHierarchyLevel RootHierarchyLevel => levels[0];
		public int HierarchyLevelCount => levels.Count;
		public GridBoundColumnsCollection InternalColumns => Columns;

		internal IList RootList => Bind() ? root : null;
		internal int FirstField => levels.Count > 1 ? 2 : 1;

		internal GridBoundColumnsCollection Columns
		{
			get
			{
				levels[0].EnsureColumns();
				return levels[0].GridBoundColumns;
			}
		}

		internal int RowsCount
		{
			get
			{
				EnsureRows();
				return rows.Count;
			}
		}

		public GridHierarchyLevel GetHierarchyLevel(int index) => levels[index];

		public GridHierarchyLevel AddRelation(string relationName)
		{
			GridHierarchyLevel l = new GridHierarchyLevel(this, levels.Count, relationName);
			levels.Add(l);
			Changed();
			return l;
		}

		public void ResetHierarchyLevels()
		{
			levels.RemoveRange(1, levels.Count - 1);
			Changed();
		}

		public void InitializeColumns()
		{
			levels[0].InitColumns();
			Changed();
		}

		public void LayoutColumns(string[] names) => levels[0].LayoutColumns(names);

		public int ColIndexToField(int colIndex) => Math.Max(-1, colIndex - FirstField);

		public int FieldToColIndex(int field) => field + FirstField;

		public int RowIndexToPosition(int rowIndex) => GetRecordStateAtRowIndex(rowIndex)?.Position ?? -1;

		public int PositionToRowIndex(int position)
		{
			EnsureRows();
			int i = rows.FindIndex(s => s.LevelIndex == 0 && s.Position == position);
			return i < 0 ? -1 : i + grid.FirstRow;
		}

		public GridBoundRecordState GetRecordStateAtRowIndex(int rowIndex)
		{
			EnsureRows();
			int i = rowIndex - grid.FirstRow;
			return i >= 0 && i < rows.Count ? rows[i] : null;
		}

		public bool EndEdit()
		{
			IEditableObject p = pending;
			pending = null;
			try
			{
				p?.EndEdit();
				if (Bind())
					cm.EndCurrentEdit();
			}
			catch (Exception ex)
			{
				p?.CancelEdit();
				MessageBox.Show(ex.Message, grid.FindForm()?.Text ?? "");
				return false;
			}
			return true;
		}

		internal void CancelPending()
		{
			pending?.CancelEdit();
			pending = null;
		}

		public void SuspendBinding() => suspend++;

		public void ResumeBinding()
		{
			if (suspend > 0 && --suspend == 0)
				Changed();
		}

		// ---- binding ----
		internal void Rebind()
		{
			Unbind();
			Changed();
		}

		void Reset()
		{
			Unbind();
			expanded.Clear();
			levels.RemoveRange(1, levels.Count - 1);
			GridBoundColumnsCollection cols = levels[0].GridBoundColumns;
			if (cols.auto)
				cols.list.Clear();
			cols.cleared = false;
			Changed();
		}

		void Unbind()
		{
			if (root is IBindingList bl)
				bl.ListChanged -= OnListChanged;
			foreach (ChildList cl in children.Values)
				cl.Dispose(this);
			children.Clear();
			root = null;
			cm = null;
			bound = false;
			pending = null;
			foreach (GridHierarchyLevel l in levels)
				l.props = null;
		}

		bool Bind()
		{
			if (bound)
				return root != null;
			bound = true;
			if (dataSource == null)
				return false;
			try
			{
				BindingContext ctx = grid.BindingContext ?? (ownContext = ownContext ?? new BindingContext());
				cm = (CurrencyManager)ctx[dataSource, dataMember];
				root = cm.List;
			}
			catch (ArgumentException)
			{
				cm = null;
				root = null;
				return false;
			}
			if (root is IBindingList bl)
				bl.ListChanged += OnListChanged;
			return true;
		}

		internal void OnListChanged(object sender, ListChangedEventArgs e)
		{
			if (!grid.UseListChangedEvent)
				return;
			if (e.ListChangedType != ListChangedType.ItemChanged)
				dirty = true;
			if (e.ListChangedType == ListChangedType.PropertyDescriptorAdded || e.ListChangedType == ListChangedType.PropertyDescriptorDeleted)
				foreach (GridHierarchyLevel l in levels)
					l.props = null;
			grid.Invalidate();
		}

		internal void Changed()
		{
			dirty = true;
			grid.OnLayoutChanged();
		}

		internal PropertyDescriptorCollection PropsOf(GridHierarchyLevel level)
		{
			if (!Bind())
				return null;
			if (level.Index == 0)
				return cm.GetItemProperties();
			DataSet ds = dataSource as DataSet ?? (dataSource as DataViewManager)?.DataSet;
			DataRelation rel = ds != null && ds.Relations.Contains(level.RelationName) ? ds.Relations[level.RelationName] : null;
			return rel == null ? null : ((ITypedList)rel.ChildTable.DefaultView).GetItemProperties(null);
		}

		// ---- rows ----
		static object Key(object item) => item is DataRowView drv ? drv.Row : item;

		void EnsureRows()
		{
			if (dirty && suspend == 0)
				Rebuild();
		}

		void Rebuild()
		{
			dirty = false;
			List<GridBoundRecordState> list = new List<GridBoundRecordState>();
			if (Bind())
			{
				Dictionary<object, ChildList> used = new Dictionary<object, ChildList>();
				AddRows(list, root, cm, 0, null, used);
				foreach (KeyValuePair<object, ChildList> kv in children)
					if (!used.ContainsKey(kv.Key))
						kv.Value.Dispose(this);
				children = used;
				if (AllowAddNew)
					list.Add(new GridBoundRecordState(this, root, cm, root.Count, 0, null, false));
			}
			rows = list;
		}

		void AddRows(List<GridBoundRecordState> target, IList list, BindingManagerBase lm, int level, GridBoundRecordState parent, Dictionary<object, ChildList> used)
		{
			bool hasChild = level + 1 < levels.Count;
			for (int i = 0; i < list.Count; i++)
			{
				GridBoundRecordState st = new GridBoundRecordState(this, list, lm, i, level, parent, hasChild);
				target.Add(st);
				object key = Key(list[i]);
				if (hasChild && (expandAll || expanded.Contains(key)))
				{
					expanded.Add(key);
					ChildList cl = Child(st, used);
					if (cl != null)
					{
						st.Expanded = true;
						AddRows(target, cl.list, cl.cm, level + 1, st, used);
					}
				}
			}
		}

		internal ChildList Child(GridBoundRecordState st, Dictionary<object, ChildList> used)
		{
			object item = st.Item;
			if (!(item is DataRowView drv) || st.LevelIndex + 1 >= levels.Count)
				return null;
			object key = Key(item);
			if (!children.TryGetValue(key, out ChildList cl))
			{
				DataView v;
				try
				{
					v = drv.CreateChildView(levels[st.LevelIndex + 1].RelationName);
				}
				catch (ArgumentException)
				{
					return null;
				}
				v.ListChanged += OnListChanged;
				children[key] = cl = new ChildList { list = v, cm = (CurrencyManager)new BindingContext()[v] };
			}
			if (used != null)
				used[key] = cl;
			return cl;
		}

		internal int ChildRows(GridBoundRecordState st)
		{
			try
			{
				return st.Item is DataRowView drv ? drv.Row.GetChildRows(levels[st.LevelIndex + 1].RelationName).Length : 0;
			}
			catch (ArgumentException)
			{
				return 0;
			}
		}

		internal void Expand(int row, bool expand)
		{
			GridBoundRecordState st = GetRecordStateAtRowIndex(row);
			if (st == null || !st.HasChildList || st.Expanded == expand)
				return;
			GridCurrentCell cc = grid.CurrentCell;
			int i = row - grid.FirstRow;
			if (expand)
			{
				if (!grid.OnRowEvent(grid.ExpandingHandler, row))
					return;
				ChildList cl = Child(st, null);
				if (cl == null)
					return;
				expanded.Add(Key(st.Item));
				st.Expanded = true;
				List<GridBoundRecordState> add = new List<GridBoundRecordState>();
				AddRows(add, cl.list, cl.cm, st.LevelIndex + 1, st, children);
				rows.InsertRange(i + 1, add);
				if (cc.RowIndex > row)
					cc.SetRow(cc.RowIndex + add.Count);
				grid.OnLayoutChanged();
				grid.OnRowEvent(grid.ExpandedHandler, row);
			}
			else
			{
				if (!grid.OnRowEvent(grid.CollapsingHandler, row))
					return;
				int n = 0;
				while (i + 1 + n < rows.Count && rows[i + 1 + n].LevelIndex > st.LevelIndex)
					n++;
				if (cc.RowIndex > row && cc.RowIndex <= row + n && !cc.EndEdit())
					return;
				rows.RemoveRange(i + 1, n);
				expanded.Remove(Key(st.Item));
				st.Expanded = false;
				if (cc.RowIndex > row)
					cc.SetRow(cc.RowIndex <= row + n ? row : cc.RowIndex - n);
				grid.OnLayoutChanged();
			}
		}

		internal void ExpandAll(bool expand)
		{
			grid.CurrentCell.EndEdit();
			expanded.Clear();
			expandAll = expand;
			Rebuild();
			expandAll = false;
			grid.OnLayoutChanged();
			if (expand)
				for (int i = 0; i < rows.Count; i++)
					if (rows[i].Expanded)
						grid.OnRowEvent(grid.ExpandedHandler, i + grid.FirstRow);
		}

		internal void DeleteRows(int from, int to)
		{
			List<object> items = new List<object>();
			for (int r = from; r <= to; r++)
				if (GetRecordStateAtRowIndex(r)?.Item is object o)
					items.Add(o);
			foreach (object o in items)
				if (o is DataRowView drv)
					drv.Delete();
				else
					root?.Remove(o);
		}

		// ---- cells ----
		internal int NameToColIndex(string name)
		{
			GridBoundColumnsCollection cols = Columns;
			for (int i = 0; i < cols.Count; i++)
				if (string.Equals(cols[i].MappingName, name, StringComparison.OrdinalIgnoreCase))
					return i + FirstField;
			return -1;
		}

		// The column of a level shown in grid column c: the root column there, or the level's column of that name.
		GridBoundColumn ColumnAt(int level, int c)
		{
			int f = c - FirstField;
			GridBoundColumnsCollection cols = Columns;
			if (f < 0 || f >= cols.Count)
				return null;
			GridBoundColumn col = cols[f];
			if (level == 0 || level >= levels.Count)
				return col;
			levels[level].EnsureColumns();
			return levels[level].GridBoundColumns[col.MappingName] ?? col;
		}

		internal void GetCellData(int r, int c, GridStyleInfo style)
		{
			if (r < grid.FirstRow)
			{
				GridBoundColumn hc = ColumnAt(0, c);
				if (hc != null)
					style.S("Text", hc.HeaderText);
				return;
			}
			GridBoundRecordState st = c > 0 ? GetRecordStateAtRowIndex(r) : null;
			if (st == null)
				return;
			if (c < FirstField)
			{
				style.CellType = GridCellTypeName.RowExpand;
				return;
			}
			GridBoundColumn col = ColumnAt(st.LevelIndex, c);
			if (col == null)
				return;
			style.Merge(col.StyleInfo);
			PropertyDescriptor pd = levels[st.LevelIndex].Prop(col.MappingName);
			object item = st.Item;
			if (pd == null)
				return;
			style.S("CellValueType", pd.PropertyType);
			style.S("CellValue", item != null ? pd.GetValue(item) : DBNull.Value);
			if (pd.IsReadOnly)
				style.ReadOnly = true;
		}

		internal bool SetCellData(int r, int c, object value)
		{
			GridBoundRecordState st = GetRecordStateAtRowIndex(r);
			GridBoundColumn col = st == null ? null : ColumnAt(st.LevelIndex, c);
			PropertyDescriptor pd = col == null ? null : levels[st.LevelIndex].Prop(col.MappingName);
			if (pd == null || pd.IsReadOnly)
				return false;
			object item = st.Item;
			if (item == null)
			{
				if (!(st.Table is IBindingList bl) || !AllowAddNew)
					return false;
				item = bl.AddNew();
			}
			pending = item as IEditableObject;
			pending?.BeginEdit();
			pd.SetValue(item, ConvertValue(value, pd.PropertyType, item is DataRowView));
			return true;
		}

		static object ConvertValue(object v, Type t, bool dbNull)
		{
			object empty = dbNull ? DBNull.Value : null;
			if (v == null || v is DBNull)
				return empty;
			Type u = Nullable.GetUnderlyingType(t) ?? t;
			if (u.IsInstanceOfType(v))
				return v;
			if (u == typeof(string))
				return v.ToString();
			string s = v.ToString();
			return s.Length == 0 ? empty : TypeDescriptor.GetConverter(u).ConvertFromString(s);
		}

		internal class ChildList
		{
			public IList list;
			public CurrencyManager cm;

			public void Dispose(GridModelDataBinder b)
			{
				if (list is DataView v)
				{
					v.ListChanged -= b.OnListChanged;
					v.Dispose();
				}
			}
		}
	}

	// One level of a hierarchy: the root list or the child lists reached through one relation.
	public class GridHierarchyLevel
	{
		readonly GridModelDataBinder binder;
		internal PropertyDescriptorCollection props;

		internal GridHierarchyLevel(GridModelDataBinder binder, int index, string relationName)
		{
			this.binder = binder;
			Index = index;
			RelationName = relationName;
			GridBoundColumns = new GridBoundColumnsCollection(binder);
		}

		internal int Index { get; }
		internal string RelationName { get; }
		public GridBoundColumnsCollection GridBoundColumns { get; }
		public bool ShowHeaders { get; set; } = true;

		internal PropertyDescriptor Prop(string name) => (props = props ?? binder.PropsOf(this))?.Find(name, true);

		// Columns come from the list's properties until columns are added (or after InitializeColumns).
		internal void EnsureColumns()
		{
			if (GridBoundColumns.Count == 0 && !GridBoundColumns.cleared)
				InitColumns();
		}

		// Fills the columns from the list's properties (child lists excluded).
		internal void InitColumns()
		{
			props = props ?? binder.PropsOf(this);
			GridBoundColumns.list.Clear();
			GridBoundColumns.cleared = false;
			if (props == null)
				return;
			foreach (PropertyDescriptor pd in props)
				if (!typeof(IList).IsAssignableFrom(pd.PropertyType))
					GridBoundColumns.list.Add(new GridBoundColumn(pd));
			GridBoundColumns.auto = true;
		}

		// Shows the named columns in this order; names without a column take the list property of that name.
		public void LayoutColumns(string[] names)
		{
			EnsureColumns();
			List<GridBoundColumn> list = new List<GridBoundColumn>();
			foreach (string name in names)
			{
				GridBoundColumn col = GridBoundColumns[name];
				if (col == null && Prop(name) is PropertyDescriptor pd)
					col = new GridBoundColumn(pd);
				if (col != null && !list.Contains(col))
					list.Add(col);
			}
			GridBoundColumns.list.Clear();
			GridBoundColumns.list.AddRange(list);
			binder.Changed();
		}
	}

	public class GridBoundColumn
	{
		string headerText;

		public GridBoundColumn() { }

		public GridBoundColumn(PropertyDescriptor pd)
		{
			MappingName = pd.Name;
		}

		public string MappingName { get; set; } = "";

		public string HeaderText
		{
			get => headerText ?? MappingName;
			set => headerText = value;
		}

		public GridStyleInfo StyleInfo { get; } = new GridStyleInfo();
	}

	public class GridBoundColumnsCollection : IEnumerable
	{
		readonly GridModelDataBinder binder;
		internal readonly List<GridBoundColumn> list = new List<GridBoundColumn>();
		internal bool auto, cleared;

		internal GridBoundColumnsCollection(GridModelDataBinder binder) => this.binder = binder;

		public int Count => list.Count;
		public GridBoundColumn this[int index] => list[index];
		public GridBoundColumn this[string name] => list.Find(c => string.Equals(c.MappingName, name, StringComparison.OrdinalIgnoreCase));

		public int Add(GridBoundColumn column)
		{
			list.Add(column);
			auto = false;
			binder.Changed();
			return list.Count - 1;
		}

		public void Clear()
		{
			list.Clear();
			auto = false;
			cleared = true;
			binder.Changed();
		}

		public IEnumerator GetEnumerator() => list.ToArray().GetEnumerator();
	}

	// One shown row of a bound grid: the record at Position in its list Table, at level LevelIndex.
	public class GridBoundRecordState
	{
		readonly GridModelDataBinder binder;

		internal GridBoundRecordState(GridModelDataBinder binder, IList table, BindingManagerBase lm, int position, int level, GridBoundRecordState parent, bool hasChildList)
		{
			this.binder = binder;
			Table = table;
			ListManager = lm;
			Position = position;
			LevelIndex = level;
			Parent = parent;
			HasChildList = hasChildList;
		}

		public IList Table { get; }
		public BindingManagerBase ListManager { get; }
		public int Position { get; }
		public int LevelIndex { get; }
		public GridBoundRecordState Parent { get; }
		public bool HasChildList { get; }
		public bool Expanded { get; internal set; }
		public int ChildCount => !HasChildList ? 0 : Expanded ? binder.Child(this, null)?.list.Count ?? 0 : binder.ChildRows(this);
		internal object Item => Position >= 0 && Position < Table.Count ? Table[Position] : null;
	}
}
