using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using ElveRo.PG5.Build;
using ElveRo.PG5.LanguageManagement;
using ElveRo.PG5.SymbolManager;

namespace ElveRo.PG5.SymbolDB
{
	// The symbols of one file: symbols, groups (FullName is the dotted path, GroupID -1 the root), tags and
	// their links, data block elements; besides, not saved: the symbol errors, the blocks and the undo and
	// redo lists. Deleting sets Deleted = 1, so undo and a later paste can revive the row.
	public partial class Symbols : DataSet
	{
		public enum Scopes { sLocal = 0, sGlobal = 1, GlobalDeclaration = 1, IMPORTED = 2, ExternalDeclaration = 2, sModule = 3, LocalDeclaration = 3, sFunction = 4 }

		// Group ids in the error list and the grid are GROUP_OFFSET + group id.
		public const int GROUP_OFFSET = 10000000;

		public class KeyTable : DataTable
		{
			public KeyTable() { }

			public KeyTable(string name) : base(name)
			{
				DataColumn c = Columns.Add("ID", typeof(int));
				c.AutoIncrement = true;
				c.AutoIncrementSeed = 1;
				PrimaryKey = new DataColumn[] { c };
			}

			protected override DataTable CreateInstance()
			{
				return new KeyTable();
			}

			public DataRow FindByID(int id)
			{
				return Rows.Find(id);
			}
		}

		public class SymbolTableDataTable : KeyTable
		{
			public SymbolTableDataTable() { }

			internal SymbolTableDataTable(string name) : base(name) { }

			protected override DataTable CreateInstance()
			{
				return new SymbolTableDataTable();
			}

			protected override Type GetRowType()
			{
				return typeof(SymbolTableRow);
			}

			protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
			{
				return new SymbolTableRow(builder);
			}

			public new SymbolTableRow FindByID(int id)
			{
				return (SymbolTableRow)Rows.Find(id);
			}
		}

		public class SymbolTableRow : DataRow
		{
			internal SymbolTableRow(DataRowBuilder builder) : base(builder) { }

			public string FullName { get { return (string)this["FullName"]; } set { this["FullName"] = value; } }
			public string Type { get { return (string)this["Type"]; } set { this["Type"] = value; } }
			public string Expression { get { return (string)this["Expression"]; } set { this["Expression"] = value; } }
		}

		static readonly string[] s_Types = { "", "R", "R FLOAT", "F", "F VOL", "I", "O", "T", "C", "K", "CONST", "DB", "DB RAM", "TEXT", "TEXT RAM", "X" };
		static readonly string[] s_BlockTypes = { "COB", "XOB", "PB", "FB", "SB", "ST", "TR" };
		static readonly string[] s_AllTypes = s_Types.Concat(s_BlockTypes).ToArray();

		public SymbolTableDataTable SymbolTable = new SymbolTableDataTable("SymbolTable");
		public KeyTable GroupTable = new KeyTable("GroupTable");
		public KeyTable TagTable = new KeyTable("TagTable");
		public KeyTable TagListTable = new KeyTable("TagListTable");
		public KeyTable DBElementTable = new KeyTable("DBElementTable");
		public KeyTable SymbolErrorTable = new KeyTable("SymbolErrorTable");
		public DataTable UndoSymTable = NewUndoTable("UndoSymTable"), RedoSymTable = NewUndoTable("RedoSymTable");
		DataTable m_Blocks;

		public string FOwner = "", m_sProject = "", m_sDevice = "";
		public bool ReadOnly, Online, FLocal, FUserSymbol, Inited, DisableUndo, EnClearMarked = true, m_bUseOverride;
		public stOverride m_st = new stOverride();
		public Hashtable FOverride = new Hashtable();
		public Hashtable FMediaTypes = new Hashtable();
		public List<string> FBlockTypes = new List<string>(s_BlockTypes);
		public LanguageManager m_languageManager;

		// Raised for every changed symbol (its id) or group (GROUP_OFFSET + id), for an added error row
		// and for the removed errors of a symbol; SymbolDataBase passes them on.
		internal event Action<int> Changed;
		internal event Action<DataRow> ErrorAdded;
		internal event Action<int> ErrorsRemoved;
		internal event Action<bool> ModifiedChanged;
		internal bool AutoCheck, HasReferences;
		internal List<string> UserTypes = new List<string>();

		bool m_bModified, m_bSyntaxCheck, m_bCollectChecks, m_bInsertion, m_bTagString = true, m_bEvents = true, m_bUpdate = true;
		int m_iDerived, m_iUndoing, m_iStep;
		internal int m_iLoading;
		UndoStep m_Step = UndoStep.Complete;
		object m_oOld;
		int m_iDeletedID = -1;
		string m_sExportPath = "";
		HashSet<int> m_Marked = new HashSet<int>(), m_GroupMarked = new HashSet<int>(), m_Pending = new HashSet<int>(), m_New = new HashSet<int>();
		Dictionary<int, string> m_Edited = new Dictionary<int, string>();
		Dictionary<string, object> m_Base = new Dictionary<string, object>();

		public Symbols()
		{
			DataSetName = "Symbols";
			AddSymbolColumns(SymbolTable, true);
			foreach (string c in new string[] { "Name", "FullName", "Comment", "Source" })
				GroupTable.Columns.Add(c, typeof(string)).DefaultValue = "";
			foreach (string c in new string[] { "GroupID", "BlockID" })
				GroupTable.Columns.Add(c, typeof(int)).DefaultValue = -1;
			foreach (string c in new string[] { "Deleted", "Hidden", "ReadOnly", "SortID", "SortIndex" })
				GroupTable.Columns.Add(c, typeof(int)).DefaultValue = 0;
			TagTable.Columns.Add("Name", typeof(string)).DefaultValue = "";
			TagTable.Columns.Add("Comment", typeof(string)).DefaultValue = "";
			TagTable.Columns.Add("ReadOnly", typeof(bool)).DefaultValue = false;
			TagListTable.Columns.Add("TagID", typeof(int));
			TagListTable.Columns.Add("SymbolID", typeof(int));
			DBElementTable.Columns.Add("SymbolID", typeof(int));
			DBElementTable.Columns.Add("Index", typeof(int)).DefaultValue = 0;
			foreach (string c in new string[] { "Name", "InitValue", "Comment", "Type" })
				DBElementTable.Columns.Add(c, typeof(string)).DefaultValue = "";
			SymbolErrorTable.Columns.Add("SymbolID", typeof(int));
			SymbolErrorTable.Columns.Add("ErrorID", typeof(int));
			SymbolErrorTable.Columns.Add("ErrorMessage", typeof(string));
			SymbolErrorTable.Columns.Add("ColName", typeof(string));
			Tables.AddRange(new DataTable[] { SymbolTable, GroupTable, TagTable, TagListTable, DBElementTable });
			foreach (string t in s_AllTypes)
				FMediaTypes[t.ToUpper()] = t;

			foreach (DataTable t in new DataTable[] { SymbolTable, GroupTable, DBElementTable })
			{
				t.ColumnChanging += (s, e) => m_oOld = e.Row[e.Column];
				t.RowDeleting += OnRowDeleting;
			}
			SymbolTable.ColumnChanged += OnSymbolChanged;
			SymbolTable.RowChanged += OnRowAdded;
			SymbolTable.RowDeleted += (s, e) => { RemoveTagLinks("SymbolID", m_iDeletedID); Notify(m_iDeletedID); };
			GroupTable.ColumnChanged += OnGroupChanged;
			GroupTable.RowChanged += OnRowAdded;
			GroupTable.RowDeleted += (s, e) => Notify(GROUP_OFFSET + m_iDeletedID);
			DBElementTable.ColumnChanged += (s, e) => { if (Attached(e.Row)) { Record(0, e.Row, e.Column.ColumnName, m_oOld, e.ProposedValue); Modified = true; } };
			DBElementTable.RowChanged += OnRowAdded;
			TagListTable.RowChanged += (s, e) => { if (e.Action == DataRowAction.Add) UpdateTagString((int)e.Row["SymbolID"]); };
			TagListTable.RowDeleting += (s, e) => m_iDeletedID = (int)e.Row["SymbolID"];
			TagListTable.RowDeleted += (s, e) => UpdateTagString(m_iDeletedID);
			TagTable.ColumnChanged += (s, e) => UpdateTagStrings((int)e.Row["ID"]);
			TagTable.RowDeleting += (s, e) => { if (m_iLoading == 0) RemoveTagLinks("TagID", (int)e.Row["ID"]); };
			foreach (DataTable t in new DataTable[] { TagTable, TagListTable })
			{
				t.RowChanged += (s, e) => { if (m_iLoading == 0) Modified = true; };
				t.RowDeleted += (s, e) => { if (m_iLoading == 0) Modified = true; };
			}
		}

		// The columns of a symbol; the grid's view tables have them too.
		internal static void AddSymbolColumns(DataTable t, bool key)
		{
			if (!key)
				t.Columns.Add("ID", typeof(int));
			foreach (string c in new string[] { "Name", "FullName", "Type", "Expression", "Comment", "Tags", "InitValue", "Source", "Override" })
				t.Columns.Add(c, typeof(string)).DefaultValue = "";
			t.Columns.Add("Size", typeof(string)).DefaultValue = "-1";
			t.Columns.Add("PreviousName", typeof(string));
			t.Columns.Add("OriginalName", typeof(string));
			t.Columns.Add("ScopeID", typeof(int)).DefaultValue = (int)Scopes.LocalDeclaration;
			t.Columns.Add("GroupID", typeof(int)).DefaultValue = -1;
			t.Columns.Add("BlockID", typeof(int)).DefaultValue = -1;
			foreach (string c in new string[] { "Deleted", "Hidden", "ReadOnly", "New", "TextFormat", "SortID", "SortIndex", "LastAddress", "UseLocalDecl", "IsBlock", "UID", "RefCount" })
				t.Columns.Add(c, typeof(int)).DefaultValue = 0;
			t.Columns.Add("Address", typeof(int));
		}

		static DataTable NewUndoTable(string name)
		{
			DataTable t = new DataTable(name);
			foreach (string c in new string[] { "Step", "Kind", "Action", "RowID" })
				t.Columns.Add(c, typeof(int));
			t.Columns.Add("Table", typeof(string));
			t.Columns.Add("Column", typeof(string));
			t.Columns.Add("OldValue", typeof(object));
			t.Columns.Add("NewValue", typeof(object));
			return t;
		}

		public bool Modified
		{
			get { return m_bModified; }
			set
			{
				bool b = m_bModified != value;
				m_bModified = value;
				if (b && ModifiedChanged != null)
					ModifiedChanged(value);
			}
		}

		// While set (by a batch of changes), changed symbols are checked only when it is cleared.
		public bool SyntaxCheck
		{
			get { return m_bSyntaxCheck; }
			set { m_bSyntaxCheck = value; if (!value) CheckPending(); }
		}

		internal bool CollectChecks
		{
			set { m_bCollectChecks = value; if (!value) CheckPending(); }
		}

		public DataTable BlockTable
		{
			get
			{
				if (m_Blocks == null)
				{
					m_Blocks = new DataTable("BlockTable");
					m_Blocks.Columns.Add("BlockID", typeof(int));
					m_Blocks.Columns.Add("FullName", typeof(string));
				}
				m_Blocks.Rows.Clear();
				m_Blocks.Rows.Add(-1, "");
				foreach (DataRow r in SymbolTable.Select("IsBlock = 1 AND Deleted = 0", "FullName ASC"))
					m_Blocks.Rows.Add(r["ID"], r["FullName"]);
				return m_Blocks;
			}
		}

		#region change tracking

		bool Attached(DataRow r)
		{
			return r.RowState != DataRowState.Detached && m_iLoading == 0;
		}

		void OnSymbolChanged(object sender, DataColumnChangeEventArgs e)
		{
			DataRow r = e.Row;
			string c = e.Column.ColumnName;
			if (!Attached(r))
				return;
			if (m_iDerived > 0)
			{
				Notify((int)r["ID"], false);
				return;
			}
			if (c == "FullName")
			{
				SetFullName(r, r["FullName"].ToString());
				return;
			}
			Record(0, r, c, m_oOld, r[c]);
			m_iDerived++;
			try
			{
				if (c == "Name" || c == "GroupID")
					r["FullName"] = FullNameOf(r);
				else if (c == "Type")
					r["IsBlock"] = FBlockTypes.Contains(r["Type"].ToString().ToUpper()) ? 1 : 0;
				else if (c == "Expression")
					r["Address"] = AddressOf(r["Expression"].ToString());
				else if (c == "Tags")
					UpdateTagList(r);
			}
			finally
			{
				m_iDerived--;
			}
			Notify((int)r["ID"]);
			if (c == "Name" || c == "GroupID" || c == "Type" || c == "Expression" || c == "Deleted")
				Check((int)r["ID"]);
		}

		void OnGroupChanged(object sender, DataColumnChangeEventArgs e)
		{
			DataRow r = e.Row;
			string c = e.Column.ColumnName;
			if (!Attached(r) || m_iDerived > 0)
				return;
			if (c == "FullName")
			{
				SetFullName(r, r["FullName"].ToString());
				return;
			}
			Record(0, r, c, m_oOld, r[c]);
			if (c == "Name" || c == "GroupID")
				UpdateFullNames(r);
			Notify(GROUP_OFFSET + (int)r["ID"]);
		}

		void OnRowAdded(object sender, DataRowChangeEventArgs e)
		{
			DataRow r = e.Row;
			if (e.Action != DataRowAction.Add || m_iLoading > 0)
				return;
			Record(1, r, null, null, r.ItemArray);
			if (r.Table == DBElementTable)
			{
				Modified = true;
				return;
			}
			int id = (int)r["ID"];
			m_New.Add(r.Table == GroupTable ? GROUP_OFFSET + id : id);
			m_iDerived++;
			try
			{
				if (r.Table == GroupTable)
					UpdateFullNames(r);
				else
				{
					r["FullName"] = FullNameOf(r);
					r["IsBlock"] = FBlockTypes.Contains(r["Type"].ToString().ToUpper()) ? 1 : 0;
					r["Address"] = AddressOf(r["Expression"].ToString());
					if (!m_bInsertion && (int)r["SortIndex"] == 0)
						r["SortIndex"] = id;
					UpdateTagList(r);
				}
			}
			finally
			{
				m_iDerived--;
				m_bInsertion = false;
			}
			Notify(r.Table == GroupTable ? GROUP_OFFSET + id : id);
			if (r.Table == SymbolTable)
				Check(id);
		}

		void OnRowDeleting(object sender, DataRowChangeEventArgs e)
		{
			m_iDeletedID = (int)e.Row["ID"];
			if (m_iLoading == 0)
				Record(2, e.Row, null, e.Row.ItemArray, null);
		}

		// modify: the change is one of the data (not only of a column derived from others).
		void Notify(int id, bool modify = true)
		{
			if (m_iLoading > 0)
				return;
			if (modify)
				Modified = true;
			if (Changed != null && m_bEvents && m_bUpdate)
				Changed(id);
		}

		// Symbols with ids above 0 whose Tags, Name, Type or Expression changed are checked at once
		// when AutoCheck is on, later when a batch collects them.
		void Check(int id)
		{
			if (!AutoCheck && !m_bSyntaxCheck && !m_bCollectChecks)
				return;
			if (m_bSyntaxCheck || m_bCollectChecks)
				m_Pending.Add(id);
			else
				CheckSymbol(id, false);
		}

		void CheckPending()
		{
			if (m_bSyntaxCheck || m_bCollectChecks)
				return;
			int[] ids = m_Pending.ToArray();
			m_Pending.Clear();
			foreach (int id in ids)
				CheckSymbol(id, false);
		}

		// The full name of a symbol or group from its parent group's full name and its own name.
		string FullNameOf(DataRow r)
		{
			DataRow g = GroupTable.FindByID((int)r["GroupID"]);
			return g == null ? r["Name"].ToString() : g["FullName"] + "." + r["Name"];
		}

		void UpdateFullNames(DataRow g)
		{
			m_iDerived++;
			try
			{
				g["FullName"] = FullNameOf(g);
				foreach (DataRow r in SymbolTable.Select("GroupID = " + g["ID"]))
					r["FullName"] = FullNameOf(r);
				foreach (DataRow r in GroupTable.Select("GroupID = " + g["ID"]))
					UpdateFullNames(r);
			}
			finally
			{
				m_iDerived--;
			}
		}

		internal static object AddressOf(string expression)
		{
			int a = 0;
			string size = null, dyn = null, mem = null;
			return GetAddressSizeValue(expression, ref a, ref size, ref dyn, ref mem) ? (object)a : DBNull.Value;
		}

		// A full name sets the row's group (created when missing) and name; the groups take the row's block.
		internal void SetFullName(DataRow r, string full)
		{
			int i = full.LastIndexOf('.');
			int parent = i > 0 ? AddGroupI(full.Substring(0, i), "", (int)r["BlockID"], false, false, false, true) : -1;
			string name = full.Substring(i + 1);
			if ((int)r["GroupID"] != parent)
				r["GroupID"] = parent;
			if (r["Name"].ToString() != name)
				r["Name"] = name;
			if (r["FullName"].ToString() != FullNameOf(r))
			{
				m_iDerived++;
				try { r["FullName"] = FullNameOf(r); } finally { m_iDerived--; }
			}
		}

		#endregion

		#region undo and redo

		// action 0: column changed, 1: row added (NewValue the row), 2: row removed (OldValue the row).
		void Record(int action, DataRow r, string column, object oldValue, object newValue)
		{
			if (m_iUndoing > 0 || m_iDerived > 0 || DisableUndo || m_iLoading > 0 || (action == 0 && Equals(oldValue, newValue)))
				return;
			int id = (int)r["ID"];
			if (action == 0 && r.Table != DBElementTable)
			{
				string key = (r.Table == GroupTable ? GROUP_OFFSET + id : id) + column;
				if (!m_Base.ContainsKey(key))
					m_Base[key] = oldValue;
			}
			if (RedoSymTable.Rows.Count > 0)
				RedoSymTable.Clear();
			AddUndoEntry(UndoSymTable, new object[] { m_iStep, (int)m_Step, action, id, r.Table.TableName, column, oldValue, newValue });
		}

		// NewRow raises TableNewRow, which the grid watches.
		static void AddUndoEntry(DataTable t, object[] values)
		{
			DataRow u = t.NewRow();
			u.ItemArray = values;
			t.Rows.Add(u);
		}

		public void SetUndoStep(UndoStep step)
		{
			m_iStep++;
			m_Step = step;
		}

		public void SetNewSession()
		{
			SetUndoStep(UndoStep.Complete);
		}

		public void AddUndoRow(DataRow row, string column, object oldValue, object newValue)
		{
			Record(0, row, column, oldValue, newValue);
		}

		public bool HasUndo()
		{
			return UndoSymTable.Rows.Count > 0;
		}

		public bool HasRedo()
		{
			return RedoSymTable.Rows.Count > 0;
		}

		internal void ClearUndoRedo()
		{
			UndoSymTable.Clear();
			RedoSymTable.Clear();
		}

		// Reverts (undo) or repeats (redo) the last step and moves it to the other list.
		public void UndoRedo(bool undo)
		{
			DataTable from = undo ? UndoSymTable : RedoSymTable, to = undo ? RedoSymTable : UndoSymTable;
			if (from.Rows.Count == 0)
				return;
			int step = (int)from.Rows[from.Rows.Count - 1]["Step"];
			List<DataRow> rows = new List<DataRow>();
			for (int i = from.Rows.Count - 1; i >= 0 && (int)from.Rows[i]["Step"] == step; i--)
				rows.Add(from.Rows[i]);
			m_iUndoing++;
			try
			{
				foreach (DataRow u in rows)
				{
					DataTable t = Tables[(string)u["Table"]];
					DataRow r = ((KeyTable)t).FindByID((int)u["RowID"]);
					int action = (int)u["Action"];
					if (action == 0)
					{
						if (r != null)
							r[(string)u["Column"]] = undo ? u["OldValue"] : u["NewValue"];
					}
					else if ((action == 1) == undo)
					{
						if (r != null)
							t.Rows.Remove(r);
					}
					else if (r == null)
						t.Rows.Add((object[])u[action == 1 ? "NewValue" : "OldValue"]);
				}
				rows.Reverse();
				foreach (DataRow u in rows)
				{
					AddUndoEntry(to, u.ItemArray);
					from.Rows.Remove(u);
				}
			}
			finally
			{
				m_iUndoing--;
			}
		}

		// The column the last undone (redo false) or redone step changed on a symbol ("Name" when it
		// added or removed the symbol), or null.
		public string GetSymbolChangeColumn(int id, bool redo)
		{
			DataTable t = redo ? UndoSymTable : RedoSymTable;
			if (t.Rows.Count == 0)
				return null;
			int step = (int)t.Rows[t.Rows.Count - 1]["Step"];
			foreach (DataRow u in t.Select(string.Format("Step = {0} AND Table = 'SymbolTable' AND RowID = {1}", step, id)))
				return (int)u["Action"] == 0 ? (string)u["Column"] : "Name";
			return null;
		}

		public bool IsSymbolChanged(int id, string column, bool importDB)
		{
			return IsChanged(SymbolTable.FindByID(id), id, column);
		}

		public bool IsGroupChanged(int id, string column, bool importDB)
		{
			return IsChanged(GroupTable.FindByID(id), GROUP_OFFSET + id, column);
		}

		// Changed since loading or saving: a new row, or a value other than the one it had then.
		bool IsChanged(DataRow r, int key, string column)
		{
			object o;
			if (r == null || !r.Table.Columns.Contains(column))
				return false;
			return m_New.Contains(key) || (m_Base.TryGetValue(key + column, out o) && o.ToString() != r[column].ToString());
		}

		// A symbol added or changed since loading or saving.
		internal bool IsChanged(int id)
		{
			string s = id.ToString();
			return m_New.Contains(id) || m_Base.Keys.Any(k => k.StartsWith(s) && char.IsLetter(k[s.Length]));
		}

		internal void SetDerived(DataRow r, string column, object value)
		{
			m_iDerived++;
			try { r[column] = value; } finally { m_iDerived--; }
		}

		internal void ClearChanges()
		{
			m_Base.Clear();
			m_New.Clear();
		}

		#endregion

		#region groups and symbols

		// The group of a dotted full name, created with its parents when missing; a deleted group is
		// revived when revive is set. fullName "" gives -1 (the root).
		public int AddGroupI(string fullName, string comment, int blockID, bool readOnly, bool hidden, bool newGroup, bool revive)
		{
			int parent = -1;
			string path = "";
			foreach (string part in fullName.Split(new char[] { '.' }, StringSplitOptions.RemoveEmptyEntries))
			{
				path = path.Length == 0 ? part : path + "." + part;
				DataRow[] rows = GroupTable.Select(string.Format("FullName = '{0}'", path.Replace("'", "''")));
				DataRow g;
				if (rows.Length == 0)
				{
					g = GroupTable.NewRow();
					g["Name"] = part;
					g["GroupID"] = parent;
					g["BlockID"] = blockID;
					g["ReadOnly"] = readOnly ? 1 : 0;
					g["Hidden"] = hidden ? 1 : 0;
					if (path == fullName)
						g["Comment"] = comment;
					GroupTable.Rows.Add(g);
				}
				else
				{
					g = rows[0];
					if (revive && (int)g["Deleted"] == 1)
						g["Deleted"] = 0;
				}
				parent = (int)g["ID"];
			}
			return parent;
		}

		// A group below the group parent: created (create) or only looked up (then parent when missing).
		public int AddGroupTo(string name, int parent, bool create)
		{
			DataRow p = GroupTable.FindByID(parent);
			string full = p == null ? name : p["FullName"] + "." + name;
			if (create)
				return AddGroupI(full, "", p == null ? -1 : (int)p["BlockID"], false, false, false, true);
			DataRow[] rows = GroupTable.Select(string.Format("FullName = '{0}'", full.Replace("'", "''")));
			return rows.Length > 0 ? (int)rows[0]["ID"] : parent;
		}

		// Group names are looked up in GroupTable each time: no list of them is kept to clear.
		public void ClearGroupNameList()
		{
		}

		public void ResetGroupDeleted(int id)
		{
			for (DataRow g = GroupTable.FindByID(id); g != null; g = GroupTable.FindByID((int)g["GroupID"]))
				if ((int)g["Deleted"] == 1)
					g["Deleted"] = 0;
		}

		public string GetGroupComment(int id)
		{
			DataRow g = GroupTable.FindByID(id);
			return g == null ? "" : g["Comment"].ToString();
		}

		public bool DeleteSymbol(int id)
		{
			DataRow r = SymbolTable.FindByID(id);
			if (r == null || SymbolIsReadOnly(id, false, true))
				return false;
			r["Deleted"] = 1;
			m_Marked.Remove(id);
			return true;
		}

		// Deletes the group with its subgroups and symbols.
		public bool DeleteGroup(int id)
		{
			DataRow g = GroupTable.FindByID(id);
			if (g == null || ReadOnly || GroupIsReadOnly(id))
				return false;
			foreach (DataRow r in SymbolTable.Select("Deleted = 0 AND GroupID = " + id))
				r["Deleted"] = 1;
			foreach (DataRow r in GroupTable.Select("Deleted = 0 AND GroupID = " + id))
				DeleteGroup((int)r["ID"]);
			g["Deleted"] = 1;
			m_GroupMarked.Remove(id);
			return true;
		}

		// Moves the symbols of a group that sort after index by offset.
		public void OffsetSortIndex(int index, int offset, int group)
		{
			foreach (DataRow r in SymbolTable.Select(string.Format("GroupID = {0} AND SortIndex > {1}", group, index)))
				r["SortIndex"] = (int)r["SortIndex"] + offset;
		}

		// The highest SortIndex of a group's symbols (group -2: of all symbols).
		public int GetLastSortIndex(int group)
		{
			object o = SymbolTable.Compute("MAX(SortIndex)", group == -2 ? "" : "GroupID = " + group);
			return o == DBNull.Value ? 0 : (int)o;
		}

		// The next symbol added keeps the SortIndex it was given (else an unset one becomes its id).
		public void SetIsInsertion(bool insertion)
		{
			m_bInsertion = insertion;
		}

		public void SetValue(DataRow row, string column, string value)
		{
			DataColumn c = row.Table.Columns[column];
			object o = value;
			int i;
			if (c.DataType == typeof(int))
				o = int.TryParse(value, out i) ? (object)i : c.AllowDBNull ? DBNull.Value : c.DefaultValue;
			else if (c.DataType == typeof(bool))
				o = string.Compare(value, "true", true) == 0 || value == "1";
			if (row[c].ToString() != o.ToString())
				row[c] = o;
		}

		// A name turned into a comment line (";...") has no type, value or tags.
		public void UpdateCommentSymbol(DataRow row)
		{
			if (row["Name"].ToString().StartsWith(";"))
				foreach (string c in new string[] { "Type", "Expression", "Tags" })
					if (row[c].ToString().Length > 0)
						row[c] = "";
		}

		// For an element of an array ("Name+n"), the array symbol, else -1.
		public int GetArraySymbol(int id)
		{
			DataRow r = SymbolTable.FindByID(id);
			int i = r == null ? -1 : r["Expression"].ToString().LastIndexOf('+');
			if (i < 1)
				return -1;
			DataRow[] rows = SymbolTable.Select(string.Format("Deleted = 0 AND FullName = '{0}'", r["Expression"].ToString().Substring(0, i).Trim().Replace("'", "''")));
			return rows.Length > 0 ? (int)rows[0]["ID"] : -1;
		}

		public bool IsNotUsed(int id)
		{
			DataRow r = SymbolTable.FindByID(id);
			return HasReferences && r != null && (int)r["RefCount"] == 0;
		}

		public void EnableEvents(bool enable)
		{
			m_bEvents = enable;
		}

		public void SetUpdate(bool enable)
		{
			m_bUpdate = enable;
		}

		#endregion

		#region marks, locks and read-only

		// Marked (cut) symbols and groups stay until the paste deletes or moves them.
		public bool SetMarked(int id, bool mark)
		{
			if (mark && SymbolIsReadOnly(id, false, true))
				return false;
			if (mark)
				m_Marked.Add(id);
			else
				m_Marked.Remove(id);
			return true;
		}

		public bool IsMarked(int id)
		{
			return m_Marked.Contains(id);
		}

		public void SetGroupMarked(int id, bool mark)
		{
			if (mark)
				m_GroupMarked.Add(id);
			else
				m_GroupMarked.Remove(id);
		}

		public bool IsGroupMarked(int id)
		{
			return m_GroupMarked.Contains(id);
		}

		public void DeleteMarkedItems()
		{
			foreach (int id in m_Marked.ToArray())
				DeleteSymbol(id);
			foreach (int id in m_GroupMarked.ToArray())
				DeleteGroup(id);
			m_Marked.Clear();
			m_GroupMarked.Clear();
		}

		public void ClearMarkedItems()
		{
			if (!EnClearMarked)
				return;
			m_Marked.Clear();
			m_GroupMarked.Clear();
		}

		// A symbol open in an edit dialog of a view.
		public void SetEdited(int id, string view, bool edited)
		{
			if (edited)
				m_Edited[id] = view;
			else
				m_Edited.Remove(id);
		}

		public bool IsEdited(int id)
		{
			return m_Edited.ContainsKey(id);
		}

		public bool IsViewLocked(string view)
		{
			return m_Edited.ContainsValue(view);
		}

		// A group that holds a symbol open in an edit dialog, directly or in a subgroup.
		public bool GroupIsLocked(int id)
		{
			foreach (int s in m_Edited.Keys)
			{
				DataRow r = SymbolTable.FindByID(s);
				for (int g = r == null ? -1 : (int)r["GroupID"]; g != -1; g = (int)GroupTable.FindByID(g)["GroupID"])
					if (g == id)
						return true;
			}
			return false;
		}

		public bool GroupIsReadOnly(int id)
		{
			for (DataRow g = GroupTable.FindByID(id); g != null; g = GroupTable.FindByID((int)g["GroupID"]))
				if ((int)g["ReadOnly"] == 1)
					return true;
			return false;
		}

		// Read-only by its own flag, its group or (withSet) the whole set; an override entry (useOverride)
		// makes it editable.
		public bool SymbolIsReadOnly(int id, bool useOverride, bool withSet)
		{
			DataRow r = SymbolTable.FindByID(id);
			if (r == null || (useOverride && FOverride.ContainsKey(id)))
				return false;
			return (int)r["ReadOnly"] == 1 || GroupIsReadOnly((int)r["GroupID"]) || (withSet && ReadOnly);
		}

		public object GetOverrideInfo(int id)
		{
			return FOverride[id];
		}

		#endregion

		#region tags

		// A tag name: a letter or '_', then letters, digits or '_'.
		public bool CheckTagName(string name)
		{
			return Regex.IsMatch(name, @"^[A-Za-z_]\w*$");
		}

		// The id of the tag of that name (any case), added when missing.
		public int AddTagI(string name, string comment, bool readOnly)
		{
			DataRow[] rows = TagTable.Select(string.Format("Name = '{0}'", name.Replace("'", "''")));
			if (rows.Length > 0)
				return (int)rows[0]["ID"];
			DataRow t = TagTable.NewRow();
			t["Name"] = name;
			t["Comment"] = comment;
			t["ReadOnly"] = readOnly;
			TagTable.Rows.Add(t);
			return (int)t["ID"];
		}

		public void EnabledUpdateTagString(bool enable)
		{
			m_bTagString = enable;
		}

		// The Tags text of a symbol made the links of its tags, adding tags that are missing.
		void UpdateTagList(DataRow r)
		{
			if (!m_bTagString)
				return;
			int id = (int)r["ID"];
			List<int> tags = new List<int>();
			foreach (string s in r["Tags"].ToString().Split(','))
				if (s.Trim().Length > 0)
					tags.Add(AddTagI(s.Trim(), "", false));
			foreach (DataRow l in TagListTable.Select("SymbolID = " + id))
				if (!tags.Remove((int)l["TagID"]))
					TagListTable.Rows.Remove(l);
			foreach (int t in tags)
				TagListTable.Rows.Add(null, t, id);
		}

		// The links of a symbol's tags made its Tags text.
		void UpdateTagString(int id)
		{
			DataRow r = SymbolTable.FindByID(id);
			if (r == null || m_iDerived > 0 || m_iLoading > 0 || !m_bTagString)
				return;
			List<string> names = new List<string>();
			foreach (DataRow l in TagListTable.Select("SymbolID = " + id))
			{
				DataRow t = TagTable.FindByID((int)l["TagID"]);
				if (t != null)
					names.Add(t["Name"].ToString());
			}
			string s = string.Join(",", names);
			if (r["Tags"].ToString() != s)
			{
				m_iDerived++;
				try { r["Tags"] = s; } finally { m_iDerived--; }
			}
		}

		void UpdateTagStrings(int tag)
		{
			if (m_iLoading == 0)
				foreach (DataRow l in TagListTable.Select("TagID = " + tag))
					UpdateTagString((int)l["SymbolID"]);
		}

		void RemoveTagLinks(string column, int id)
		{
			foreach (DataRow l in TagListTable.Select(column + " = " + id))
				TagListTable.Rows.Remove(l);
		}

		#endregion

		#region checks

		// Checks a symbol again: its name, that its full name is not taken, its type and, in the address
		// mode, that no other symbol of its type has its address. Errors go to SymbolErrorTable.
		public void CheckSymbol(int id, bool addressMode)
		{
			RemoveErrors(id);
			DataRow r = SymbolTable.FindByID(id);
			if (r == null || (int)r["Deleted"] == 1 || r["Name"].ToString().StartsWith(";"))
				return;
			string name = r["Name"].ToString(), type = r["Type"].ToString();
			if (name.Length > 0 && Sasm52.PcdIsSymbolValid(name, false) != 0)
				AddError(id, "Name", string.Format("Invalid symbol name '{0}'", name), 6005);
			else if (name.Length > 0 && SymbolTable.Select(string.Format("Deleted = 0 AND ID <> {0} AND FullName = '{1}'", id, r["FullName"].ToString().Replace("'", "''"))).Length > 0)
				AddError(id, "Name", string.Format("Symbol '{0}' already exists", r["FullName"]), 6002);
			if (GetDataType(type) == -1 && !UserTypes.Contains(type))
				AddError(id, "Type", string.Format("Unknown type '{0}'", type), 6006);
			if (addressMode && r["Address"] != DBNull.Value
				&& SymbolTable.Select(string.Format("Deleted = 0 AND ID <> {0} AND Type = '{1}' AND Address = {2}", id, type.Replace("'", "''"), r["Address"])).Length > 0)
				AddError(id, "Expression", string.Format("Address {0} of '{1}' is used by another symbol", r["Address"], r["FullName"]), 6602);
		}

		// Checks the symbols that have errors and those a batch has collected.
		public void RecheckSymbols()
		{
			foreach (DataRow e in SymbolErrorTable.Select("SymbolID > 0 AND SymbolID < " + GROUP_OFFSET))
				m_Pending.Add((int)e["SymbolID"]);
			CheckPending();
		}

		internal void AddError(int id, string column, string message, int errorID)
		{
			DataRow e = SymbolErrorTable.Rows.Add(null, id, errorID, message, column);
			if (ErrorAdded != null)
				ErrorAdded(e);
		}

		void RemoveErrors(int id)
		{
			DataRow[] rows = SymbolErrorTable.Select("SymbolID = " + id);
			foreach (DataRow e in rows)
				SymbolErrorTable.Rows.Remove(e);
			if (rows.Length > 0 && ErrorsRemoved != null)
				ErrorsRemoved(id);
		}

		public bool CheckTypeValue(string type, string value, ref string error)
		{
			int i;
			if (int.TryParse(value, out i) || Sasm52.PcdIsSymbolValid(value, true) == 0 || Sasm52.EvaluateExpression(value, out i) == 0)
				return true;
			error = string.Format("Invalid value '{0}' for type {1}", value, type);
			return false;
		}

		// A value of a data block element: a number, a symbol or an assembler expression.
		public static bool EvaluateDBItem(string item)
		{
			int i;
			return Sasm52.PcdIsSymbolValid(item, true) == 0 || Sasm52.EvaluateExpression(item, out i) == 0;
		}

		// An expression of the resource dialog with its braces removed and "$" (the element index) made n.
		public static string EvaluateField(string value, int n)
		{
			return value.Trim().TrimStart('{').TrimEnd('}').Replace("$", n.ToString());
		}

		// Index of a known type (any case), -1 for others.
		public static int GetDataType(string type)
		{
			return Array.FindIndex(s_AllTypes, t => string.Compare(t, type, true) == 0);
		}

		// "address [size] rest": address, size and rest (e.g. RAM) taken apart; an address that is not a
		// number (a symbol, "{expression}") goes to dynamic and the result is false.
		public static bool GetAddressSizeValue(string expression, ref int address, ref string size, ref string dynamic, ref string memory)
		{
			string s = (expression ?? "").Trim();
			size = dynamic = memory = "";
			int i = s.StartsWith("{") ? s.IndexOf('}') + 1 : s.IndexOfAny(new char[] { ' ', '[' });
			string a = i < 0 || (i == 0 && s.StartsWith("{")) ? s : s.Substring(0, i);
			s = s.Substring(a.Length).Trim();
			if (s.StartsWith("[") && s.IndexOf(']') > 0)
			{
				size = s.Substring(1, s.IndexOf(']') - 1).Trim();
				s = s.Substring(s.IndexOf(']') + 1).Trim();
			}
			memory = s;
			if (int.TryParse(a, out i))
			{
				address = i;
				return true;
			}
			dynamic = a;
			return false;
		}

		#endregion

		#region lists for the grid's combo boxes and dialogs

		public DataTable GetTypeTable(bool block)
		{
			DataTable t = new DataTable("TypeTable");
			t.Columns.Add("Name", typeof(string));
			foreach (string s in s_Types.Concat(block ? new string[0] : s_BlockTypes).Concat(UserTypes))
				t.Rows.Add(s);
			return t;
		}

		// Public, External, Local; all (block or read-only views) adds the block and function scopes.
		public DataTable GetScopeTable(bool all)
		{
			DataTable t = new DataTable("ScopeTable");
			t.Columns.Add("ScopeID", typeof(int));
			t.Columns.Add("Scope", typeof(string));
			t.Rows.Add(1, "Public");
			t.Rows.Add(2, "External");
			t.Rows.Add(3, "Local");
			if (all)
			{
				t.Rows.Add(0, "Block");
				t.Rows.Add(4, "Function");
			}
			return t;
		}

		public string GetExportPath()
		{
			return m_sExportPath;
		}

		public void SetExportPath(string file)
		{
			m_sExportPath = System.IO.Path.GetDirectoryName(file);
		}

		#endregion
	}
}
