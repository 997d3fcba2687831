using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Text.RegularExpressions;
using System.Xml.Serialization;
using ElveRo.PG5.SymbolDB;

namespace ElveRo.PG5.SymbolDB
{
	// A symbol changed (id 0: the whole data set); text is the symbol as SetSymbolToStringFormat formats it.
	public delegate void SymbolChangedDelegate(int id, string text);
	public delegate void ModifiedDelegate(bool modified);

	// The ScopeID column holds one code per scope, named differently by each caller:
	// 0 block local (lequ), 1 public (publ), 2 external (extn), 3 module local (equ), 4 function block (tequ).
	// Scopes is what UpdateSymbolFromTable assigns where SetColumnValue assigns Symbols.Scopes in the same
	// cases, so both give the same ScopeID.
	public enum Scopes { LOCAL = 1, GLOBAL = 3, PUBLIC = 4 }
	public enum GlobalScope { scrGlobal = 1, scrExternal = 2, scrLocal = 3 }
	public enum SymbolScope { EXPORT = 1, IMPORT = 2, MODULE = 3 }
	public enum SymbolScopeID { sGlobalValue = 1, sExtern = 2 }

	// Which columns of a read-only symbol may still be edited.
	public class stOverride
	{
		public bool EditName, EditType, EditAddress, EditComment, EditInit, EditScope, EditTags;
	}

	// The text of an Expression cell being edited.
	public class ExpressionObject
	{
		public string Val;

		public ExpressionObject(string val)
		{
			Val = val;
		}

		public override string ToString()
		{
			return Val;
		}
	}

	// Search and replace of a wildcard pattern ('*' any text, '?' one character), as the find of the
	// symbol editor and the editor's own search use it.
	public class SearchClass
	{
		Regex m_re;
		string m_sReplace;

		public SearchClass(string search, string replace, bool ignoreCase, bool wholeWord)
		{
			string s = Regex.Escape(search ?? "").Replace(@"\*", ".*").Replace(@"\?", ".");
			if (wholeWord)
				s = @"(?<!\w)" + s + @"(?!\w)";
			m_re = new Regex(s, ignoreCase ? RegexOptions.IgnoreCase : RegexOptions.None);
			m_sReplace = replace ?? "";
		}

		public bool CheckStr(string text)
		{
			return m_re.IsMatch(text ?? "");
		}

		public string ReplaceString(string text)
		{
			return m_re.Replace(text ?? "", m_sReplace.Replace("$", "$$"));
		}
	}

	// The rows of the DB edit dialog: one per element of a data block.
	public class DBSet : DataSet
	{
		public DataTable DBTable = new DataTable("DBTable");

		public DBSet()
		{
			foreach (string c in new string[] { "Name", "Index", "Comment", "Value", "Online" })
				DBTable.Columns.Add(c, typeof(string));
			DBTable.Columns.Add("ID", typeof(int));
			Tables.Add(DBTable);
		}
	}

	// Address usage per symbol type, as GenerateStatisticDB fills it.
	public class Statistic : DataSet
	{
		public DataTable TableStatistic = new DataTable("TableStatistic");

		public Statistic()
		{
			foreach (string c in new string[] { "Type", "Name", "Description" })
				TableStatistic.Columns.Add(c, typeof(string));
			foreach (string c in new string[] { "First", "Last", "Used", "Free" })
				TableStatistic.Columns.Add(c, typeof(int));
			Tables.Add(TableStatistic);
		}
	}

	// The rows the symbol grid shows: the symbol columns plus the grid's own GrID (group id of a group
	// row; symbol rows get ids above Symbols.GROUP_OFFSET), Group (1 on group rows) and New (1 on the
	// row for a new symbol).
	public class ViewDataSet : DataSet
	{
		public class LevelDataTableDataTable : DataTable
		{
			public LevelDataTableDataTable()
			{
				Symbols.AddSymbolColumns(this, false);
				// rows other than symbols (root, groups, new-symbol rows) get ids from GROUP_OFFSET on
				Columns["ID"].AutoIncrement = true;
				Columns["ID"].AutoIncrementSeed = Symbols.GROUP_OFFSET;
				DataColumn c = Columns.Add("GrID", typeof(int));
				c.AutoIncrement = true;
				c.AutoIncrementSeed = Symbols.GROUP_OFFSET;
				Columns.Add("Group", typeof(int)).DefaultValue = 0;
			}

			protected override DataTable CreateInstance()
			{
				return new DataTable();
			}
		}
	}

	// Address ranges per address type for the address mode: a root row (Root 0, Priority "All") with the
	// range that is handed out and the type's limits (FirstUsed..LastUsed-1), then one sub-range per top
	// group (Root = offset of its ID from the root's ID, Name = the group, "" for symbols outside groups).
	// Sub-ranges: First..Last, BlockSize (sizes are handed out in blocks, 0 = no range), the addresses used
	// by symbols with a fixed address (Used, from FirstUsed to LastUsed), the symbols still without address
	// (Dynamic) and what is left (Free); Clear and Assign ask AssignChanges to clear or assign addresses.
	public class AddressDB : DataSet
	{
		public class AddressDataTable : DataTable
		{
			public AddressDataTable()
			{
				DataColumn id = Columns.Add("ID", typeof(int));
				PrimaryKey = new DataColumn[] { id };
				foreach (string c in new string[] { "Type", "Name", "Priority" })
					Columns.Add(c, typeof(string)).DefaultValue = "";
				foreach (string c in new string[] { "Root", "First", "Last", "Used", "Dynamic", "Free", "BlockSize", "FirstUsed", "LastUsed" })
					Columns.Add(c, typeof(int)).DefaultValue = 0;
				Columns.Add("Clear", typeof(bool)).DefaultValue = false;
				Columns.Add("Assign", typeof(bool)).DefaultValue = false;
			}

			protected override DataTable CreateInstance()
			{
				return new DataTable();
			}

			public DataRow FindByID(int id)
			{
				return Rows.Find(id);
			}
		}

		public AddressDataTable Address = new AddressDataTable();

		public AddressDB()
		{
			Address.TableName = "Address";
			Tables.Add(Address);
		}

		// Lays the sub-ranges of a type one after the other from the root's First, in the order of their
		// Priority, each big enough for its used and dynamic addresses plus 2, in whole blocks.
		public void CalculateRanges(object type)
		{
			DataRow[] rows = Address.Select(string.Format("Type = '{0}'", type.ToString().Replace("'", "''")), "Root ASC");
			if (rows.Length == 0)
				return;
			DataRow root = rows[0];
			int next = (int)root["First"], used = 0;
			for (int i = 1; i < rows.Length; i++)
			{
				DataRow r = rows[i];
				int block = (int)r["BlockSize"];
				if (block <= 0)
					continue;
				int need = (int)r["Used"] + (int)r["Dynamic"];
				int size = (need + 2 + block - 1) / block * block;
				r["First"] = next;
				r["Last"] = next + size - 1;
				r["Free"] = size - need;
				next += size;
				used += need;
			}
			root["Used"] = used;
			root["Free"] = (int)root["Last"] + 1 - next;
		}
	}
}

namespace ElveRo.PG5.SymbolManager
{
	public delegate void ShowErrorMsgDelegate(string key, string message);
	public delegate void ShowStatusMsgDelegate(string message, bool error);
	public delegate void DeleteErrorMsgDelegate(string key);

	// The kind of an undo step (Symbols.SetUndoStep).
	public enum UndoStep
	{
		Complete, NewSymbol, InsertSymbol, EditSymbol, Delete, DeleteSymbol, MARK_DELETED, PASTE, MoveSymbol,
		AllSymbols, Symbol, Grid, Columns, DatabaseChanged
	}

	// Options of the symbol editor, edited in the option dialog's property grid and kept in SEOptionFile.
	public class SEOptions
	{
		bool m_bInsertAfter, m_bInsertCreateSymbol, m_bChangeExternal;
		string m_sGroupName = "Group";

		public static string SEOptionFile = Path.Combine(LanverexLib.GetUserLocalAppDataDir(), "SEOptions.saiacfg");

		[Category("Insert"), Description("A new symbol is inserted after the current one, not before it.")]
		public bool InsertAfter { get { return m_bInsertAfter; } set { m_bInsertAfter = value; Modified = true; } }

		[Category("Insert"), Description("A new symbol gets the name, type and next address of the current one.")]
		public bool InsertCreateSymbol { get { return m_bInsertCreateSymbol; } set { m_bInsertCreateSymbol = value; Modified = true; } }

		[Category("Insert"), Description("Name of a new group.")]
		public string DefaultGroupName { get { return m_sGroupName; } set { m_sGroupName = value; Modified = true; } }

		[Category("Edit"), Description("The name and type of external symbols may be changed.")]
		public bool EnableChangeExternalName { get { return m_bChangeExternal; } set { m_bChangeExternal = value; Modified = true; } }

		[XmlIgnore, Browsable(false)]
		public bool Modified { get; set; }

		[XmlIgnore, Browsable(false)]
		public SEOptions Properties { get { return this; } }

		public void SetDefaults()
		{
			InsertAfter = InsertCreateSymbol = EnableChangeExternalName = false;
			DefaultGroupName = "Group";
		}

		public bool Validate(out string error)
		{
			error = Build.Sasm52.PcdIsSymbolValid(m_sGroupName, false) == 0 ? null : "Invalid group name: " + m_sGroupName;
			return error == null;
		}
	}
}
