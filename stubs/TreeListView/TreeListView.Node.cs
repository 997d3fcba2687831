// Stand-in for the TreeListView control library (nodes, cells, check boxes), written from its callers in MediaMappingView2*.cs, RenameGlobalSymbolsForm2.cs and RioPrintDocument.cs.
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

public partial class TreeListView
{
	public class NodeCollection
	{
		internal List<Node> list = new List<Node>();
		internal Node node;
		internal TreeListView tree;

		internal NodeCollection(Node node, TreeListView tree)
		{
			this.node = node;
			this.tree = tree;
		}

		public int Count { get { return list.Count; } }
		public Node this[int index] { get { return list[index]; } }

		public Node Add(string text)
		{
			return Insert(list.Count, text);
		}

		public Node Insert(int index, string text)
		{
			Node n = new Node(text);
			n.owner = this;
			list.Insert(index, n);
			TreeListView t = n.Tree;
			if (t != null && (node == null || (node.Item != null && node.expanded)))
			{
				Node prev = index > 0 ? list[index - 1] : null;
				while (prev != null && prev.expanded && prev.ChildNodes.Count > 0)
					prev = prev.ChildNodes[prev.ChildNodes.Count - 1];
				int ix = prev != null ? t.Items.IndexOf(prev.Item) + 1 : node != null ? t.Items.IndexOf(node.Item) + 1 : 0;
				t.Show(n, ref ix);
			}
			return n;
		}

		public void Remove(Node n)
		{
			TreeListView t = n.Tree;
			if (t != null) t.Hide(n, true);
			list.Remove(n);
			n.owner = null;
		}

		public void RemoveAll()
		{
			while (list.Count > 0) Remove(list[list.Count - 1]);
		}

		internal int IndexOf(Node n)
		{
			return list.IndexOf(n);
		}
	}

	public class Node
	{
		internal NodeCollection owner;
		internal bool expanded;

		public Node(string text)
		{
			ChildNodes = new NodeCollection(this, null);
			Cells = new CellCollection(this);
			Cells.Add("");
			Cells.Add(text);
		}

		public object Tag { get; set; }
		public ListViewItem Item { get; internal set; }
		public NodeCollection ChildNodes { get; private set; }
		public CellCollection Cells { get; private set; }
		public Brush ForeBrush { get; set; }
		public Brush BackBrush { get; set; }
		public bool Expandable { get; set; }
		public Node ParentNode { get { return owner == null ? null : owner.node; } }
		public Editor Editor { get { return Cells[1].Editor; } set { Cells[1].Editor = value; } }
		public ValidateDelegate ValidateMethod { get { return Cells[1].ValidateMethod; } set { Cells[1].ValidateMethod = value; } }

		internal TreeListView Tree
		{
			get { return owner == null ? null : owner.node != null ? owner.node.Tree : owner.tree; }
		}

		internal bool HasButton { get { return ChildNodes.Count > 0 || Expandable; } }

		public Node AddChildNode(string text)
		{
			return ChildNodes.Add(text);
		}

		public bool Expanded
		{
			get { return expanded; }
			set
			{
				bool was = expanded;
				expanded = value;
				TreeListView t = Tree;
				if (t == null) return;
				if (Item == null)
				{
					if (value) t.Reveal(this);
				}
				else if (value != was)
				{
					if (value)
					{
						int ix = t.Items.IndexOf(Item) + 1;
						foreach (Node c in ChildNodes.list) t.Show(c, ref ix);
					}
					else
					{
						t.Hide(this, false);
					}
				}
			}
		}

		public bool Selected
		{
			get { return Item != null && Item.Selected; }
			set
			{
				TreeListView t = Tree;
				if (value && t != null) t.Reveal(this);
				if (Item != null) Item.Selected = value;
			}
		}

		public class CellCollection
		{
			List<Cell> list = new List<Cell>();
			Node node;

			internal CellCollection(Node node)
			{
				this.node = node;
			}

			public int Count { get { return list.Count; } }
			public Cell this[int index] { get { return list[index]; } }

			public Cell Add(string text)
			{
				Cell c = new Cell(node, text);
				list.Add(c);
				return c;
			}

			public Cell Add(int image)
			{
				Cell c = Add("");
				c.image = image;
				return c;
			}

			internal int IndexOf(Cell c)
			{
				return list.IndexOf(c);
			}
		}

		public class Cell
		{
			string text;
			internal int image = -1;

			internal Cell(Node node, string text)
			{
				OwnerNode = node;
				this.text = text ?? "";
			}

			public Node OwnerNode { get; private set; }
			public int Index { get { return OwnerNode.Cells.IndexOf(this); } }
			public Brush ForeBrush { get; set; }
			public Brush BackBrush { get; set; }
			public Editor Editor { get; set; }
			public ValidateDelegate ValidateMethod { get; set; }
			public string ComboBoxText { get; set; }
			public ButtBox ButtBox { get; set; }

			public string Text
			{
				get { return text; }
				set { text = value ?? ""; Invalidate(); }
			}

			public bool Focused
			{
				get { TreeListView t = OwnerNode.Tree; return t != null && t.FocusedCell == this; }
				set { TreeListView t = OwnerNode.Tree; if (value && t != null) t.FocusCell(this); }
			}

			public void Invalidate()
			{
				TreeListView t = OwnerNode.Tree;
				if (t != null && OwnerNode.Item != null) t.Invalidate(t.CellBounds(OwnerNode, Index));
			}
		}

		public class ButtBox
		{
			public enum ButtBoxType { Checkbox }

			public ButtBoxType Type { get; set; }
			public bool Checked { get; set; }
			public bool Enabled { get; set; } = true;
			public bool Left { get; set; }
			public bool ShowAlways { get; set; }
			public PressedDelegate PressedMethod { get; set; }
		}
	}
}
