// Stand-in for the Syncfusion grouping engine (table, groups, records, sort descriptors), written from its callers in AddressForm.cs and StatisticForm.cs.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Syncfusion.Windows.Forms.Grid.Grouping;

namespace Syncfusion.Grouping
{
	// One row of the grouped view: the column header (level 0), a group's caption or a record.
	public class Element
	{
		internal Element(Group group) => ParentGroup = group;

		public Group ParentGroup { get; }
		public int GroupLevel => ParentGroup.level;
		public virtual Record ParentRecord => null;
	}

	// A record is one item of the bound list; values are read and written through its properties.
	public class Record : Element
	{
		internal readonly object item;
		readonly PropertyDescriptorCollection props;

		internal Record(Group group, object item, PropertyDescriptorCollection props) : base(group)
		{
			this.item = item;
			this.props = props;
		}

		public override Record ParentRecord => this;

		public object GetValue(string name) => props.Find(name, true)?.GetValue(item);

		public void SetValue(string name, object value)
		{
			IEditableObject eo = item as IEditableObject;
			eo?.BeginEdit();
			props.Find(name, true).SetValue(item, value);
			eo?.EndEdit();
		}
	}

	public class Group
	{
		readonly Table table;
		internal readonly int level;
		internal readonly string key;
		internal readonly Element caption;
		internal readonly List<Record> records = new List<Record>();

		internal Group(Table table, object category, int level)
		{
			this.table = table;
			this.level = level;
			Category = category;
			key = category?.ToString() ?? "";
			caption = new Element(this);
		}

		public object Category { get; }
		public GroupsCollection Groups { get; } = new GroupsCollection();

		public bool IsExpanded
		{
			get => table.IsExpanded(this);
			set => table.SetExpanded(this, value);
		}
	}

	public class GroupsCollection
	{
		internal readonly List<Group> list = new List<Group>();

		public Group this[string name] => list.Find(g => string.Equals(g.key, name, StringComparison.OrdinalIgnoreCase));
	}

	public class GroupEventArgs : EventArgs { }

	public delegate void GroupEventHandler(object sender, GroupEventArgs e);

	public class SortColumnDescriptor
	{
		public SortColumnDescriptor(string name)
		{
			Name = name;
		}

		internal string Name { get; }
	}

	public class SortColumnDescriptorCollection
	{
		readonly Table table;
		internal readonly List<SortColumnDescriptor> list = new List<SortColumnDescriptor>();

		internal SortColumnDescriptorCollection(Table table) => this.table = table;

		public void AddRange(SortColumnDescriptor[] columns)
		{
			list.AddRange(columns);
			table.Changed();
		}
	}

	// The rows of the grouped view, rebuilt from the bound list when it or the descriptor changed: the column
	// header, the records outside groups, then per group (by category) its caption and, if expanded, its records.
	// Only the first grouped column makes groups.
	public class Table
	{
		internal readonly GridGroupingControl owner;
		readonly Dictionary<string, bool> expanded = new Dictionary<string, bool>();
		Group top;
		bool dirty = true;
		internal readonly List<Element> rows = new List<Element>();
		internal readonly List<string> fields = new List<string>();
		internal int levels;

		internal Table(GridGroupingControl owner) => this.owner = owner;

		public Group TopLevelGroup
		{
			get
			{
				Ensure();
				return top;
			}
		}

		public event GroupEventHandler GroupExpanded;

		public void ExpandAllGroups() => SetAll(true);

		public void CollapseAllGroups() => SetAll(false);

		void SetAll(bool value)
		{
			foreach (Group g in TopLevelGroup.Groups.list)
				g.IsExpanded = value;
		}

		internal bool IsExpanded(Group g) => expanded.TryGetValue(g.key, out bool e) ? e : owner.TableDescriptor.ChildGroupOptions.IsExpandedInitialValue;

		// The current cell stays on its row (or goes to the caption of its closed group); the selection is cleared.
		internal void SetExpanded(Group g, bool value)
		{
			if (IsExpanded(g) == value)
				return;
			GridTableControl tc = owner.TableControl;
			tc.CurrentCell.EndEdit();
			Element cur = Row(tc.CurrentCell.RowIndex);
			expanded[g.key] = value;
			tc.Selections.Clear();
			Changed();
			if (cur != null)
			{
				int i = IndexOf(cur);
				tc.CurrentCell.SetRow(i > 0 ? i : IndexOf(cur.ParentGroup.caption));
			}
			if (value)
				GroupExpanded?.Invoke(this, new GroupEventArgs());
		}

		internal void Changed()
		{
			dirty = true;
			owner.TableControl?.OnLayoutChanged();
		}

		// The row of an element of an earlier build: the same record item, or the caption of the same category.
		int IndexOf(Element e)
		{
			Ensure();
			return rows.FindIndex(x => e.ParentRecord != null ? x.ParentRecord?.item == e.ParentRecord.item
				: x.ParentRecord == null && x.GroupLevel == e.GroupLevel && x.ParentGroup.key == e.ParentGroup.key);
		}

		internal Element Row(int r)
		{
			Ensure();
			return r >= 0 && r < rows.Count ? rows[r] : null;
		}

		internal void Ensure()
		{
			if (!dirty)
				return;
			dirty = false;
			rows.Clear();
			fields.Clear();
			top = new Group(this, null, 0);
			rows.Add(new Element(top));
			PropertyDescriptorCollection props = owner.props;
			List<string> visible = owner.TableDescriptor.VisibleColumns.list;
			if (visible.Count == 0)
				foreach (PropertyDescriptor pd in props)
					fields.Add(pd.Name);
			foreach (string name in visible)
				if (props.Find(name, true) != null)
					fields.Add(name);
			List<SortColumnDescriptor> by = owner.TableDescriptor.GroupedColumns.list;
			PropertyDescriptor gp = by.Count > 0 ? props.Find(by[0].Name, true) : null;
			levels = gp == null ? 0 : 1;
			if (owner.list == null)
				return;
			Dictionary<string, Group> map = new Dictionary<string, Group>();
			foreach (object item in owner.list)
			{
				Group g = top;
				if (gp != null)
				{
					object cat = gp.GetValue(item);
					string k = cat?.ToString() ?? "";
					if (!map.TryGetValue(k, out g))
					{
						map[k] = g = new Group(this, cat, 1);
						top.Groups.list.Add(g);
					}
				}
				g.records.Add(new Record(g, item, props));
			}
			top.Groups.list.Sort((a, b) => string.Compare(a.key, b.key, StringComparison.CurrentCulture));
			rows.AddRange(top.records);
			foreach (Group g in top.Groups.list)
			{
				rows.Add(g.caption);
				if (IsExpanded(g))
					rows.AddRange(g.records);
			}
		}
	}
}
