using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;

namespace ElveRo.PG5.SymbolDB
{
	// The address mode: symbols of the address types get their addresses from the ranges of AddressDB,
	// kept beside the symbol file (<file>.saiaadr); and the address statistic.
	public partial class SymbolDataBase
	{
		static readonly string[][] s_Categories = { new[] { "Flags", "F", "F VOL" }, new[] { "Registers", "R", "R FLOAT" }, new[] { "Timers", "T" }, new[] { "Counters", "C" } };
		static readonly int[] s_Limits = { 16384, 16384, 1600, 1600 };
		const int BLOCKSIZE = 16;

		public bool AddressMode;
		public AddressDB AddressDB = new AddressDB();
		public Statistic StatisticDB;
		Dictionary<int, string> m_Saved = new Dictionary<int, string>();

		static int Category(string type)
		{
			return Array.FindIndex(s_Categories, c => c.Skip(1).Contains(type.ToUpper()));
		}

		static int SizeOf(string expression)
		{
			int a = 0, n;
			string size = null, dyn = null, mem = null;
			Symbols.GetAddressSizeValue(expression, ref a, ref size, ref dyn, ref mem);
			return int.TryParse(size, out n) && n > 0 ? n : 1;
		}

		static string TopGroup(DataRow r)
		{
			string s = r["FullName"].ToString();
			return (int)r["GroupID"] == -1 ? "" : s.Substring(0, s.IndexOf('.') < 0 ? s.Length : s.IndexOf('.'));
		}

		string AddressFile
		{
			get { return m_DataSet.FOwner.Length > 0 ? m_DataSet.FOwner + ".saiaadr" : null; }
		}

		IEnumerable<DataRow> SymbolsOf(int category)
		{
			return m_DataSet.SymbolTable.Select("Deleted = 0").Where(r => Category(r["Type"].ToString()) == category);
		}

		DataRow Root(int category)
		{
			return AddressDB.Address.Select(string.Format("Root = 0 AND Type = '{0}'", s_Categories[category][0])).FirstOrDefault();
		}

		// The sub-range of a symbol, when it has one with a block size.
		DataRow SubRange(DataRow r)
		{
			int c = Category(r["Type"].ToString());
			return c < 0 ? null : AddressDB.Address.Select(string.Format("Root > 0 AND BlockSize > 0 AND Type = '{0}' AND Name = '{1}'",
				s_Categories[c][0], TopGroup(r).Replace("'", "''"))).FirstOrDefault();
		}

		public void SetOverride(stOverride ov, bool all)
		{
			m_DataSet.m_st = ov;
			m_DataSet.m_bUseOverride = true;
			if (all)
				foreach (DataRow r in m_DataSet.SymbolTable.Rows)
					m_DataSet.FOverride[r["ID"]] = ov;
		}

		// Loads the ranges of the file (false when it has none: then they are made anew) and keeps the
		// expressions so that RestoreExpression can put them back.
		public bool InitAddressRangeDefinition()
		{
			m_Saved = m_DataSet.SymbolTable.Rows.Cast<DataRow>().ToDictionary(r => (int)r["ID"], r => r["Expression"].ToString());
			AddressDB = new AddressDB();
			bool found = AddressFile != null && File.Exists(AddressFile);
			if (found)
				AddressDB.ReadXml(AddressFile, XmlReadMode.IgnoreSchema);
			UpdateAddressUsageFields();
			return found;
		}

		public void SaveAddressDB()
		{
			if (AddressFile != null)
				AddressDB.WriteXml(AddressFile, XmlWriteMode.IgnoreSchema);
		}

		// Used, Dynamic, FirstUsed, LastUsed and Free of all ranges from the symbols; a type without its
		// root range and a top group without a sub-range get one.
		public void UpdateAddressUsageFields()
		{
			for (int c = 0; c < s_Categories.Length; c++)
			{
				DataRow root = Root(c) ?? AddressDB.Address.Rows.Add(c * 10000 + 1, s_Categories[c][0], "", "All", 0, 1, s_Limits[c] - 1, 0, 0, 0, 0, 1, s_Limits[c], false, false);
				List<DataRow> syms = SymbolsOf(c).ToList();
				foreach (string g in syms.Select(TopGroup).Distinct())
				{
					if (AddressDB.Address.Select(string.Format("Root > 0 AND Type = '{0}' AND Name = '{1}'", root["Type"], g.Replace("'", "''"))).Length > 0)
						continue;
					int n = AddressDB.Address.Select(string.Format("Type = '{0}'", root["Type"])).Length;
					AddressDB.Address.Rows.Add((int)root["ID"] + n, root["Type"], g, n.ToString(), n, 0, 0, 0, 0, 0, BLOCKSIZE, -1, -1, false, false);
				}
				int given = 0, used = 0, dynamic = 0;
				foreach (DataRow sub in AddressDB.Address.Select(string.Format("Root > 0 AND Type = '{0}'", root["Type"])))
				{
					List<DataRow> mine = syms.Where(r => TopGroup(r) == sub["Name"].ToString()).ToList();
					List<DataRow> fixd = mine.Where(r => r["Address"] != DBNull.Value).ToList();
					sub["Used"] = fixd.Sum(r => SizeOf(r["Expression"].ToString()));
					sub["Dynamic"] = mine.Where(r => r["Address"] == DBNull.Value).Sum(r => SizeOf(r["Expression"].ToString()));
					sub["FirstUsed"] = fixd.Count == 0 ? -1 : fixd.Min(r => (int)r["Address"]);
					sub["LastUsed"] = fixd.Count == 0 ? -1 : fixd.Max(r => (int)r["Address"] + SizeOf(r["Expression"].ToString()) - 1);
					int size = (int)sub["BlockSize"] > 0 ? (int)sub["Last"] - (int)sub["First"] + 1 : 0;
					sub["Free"] = size - (int)sub["Used"] - (int)sub["Dynamic"];
					given += size;
					used += (int)sub["Used"];
					dynamic += (int)sub["Dynamic"];
				}
				root["Used"] = used;
				root["Dynamic"] = dynamic;
				root["Free"] = (int)root["Last"] - (int)root["First"] + 1 - given;
			}
		}

		// UID sorts the symbols by sub-range and address.
		public void CreateUIDValues()
		{
			foreach (DataRow r in m_DataSet.SymbolTable.Select("Deleted = 0"))
			{
				DataRow sub = SubRange(r);
				m_DataSet.SetDerived(r, "UID", sub == null ? 0 : (int)sub["ID"] * 100000 + (r["Address"] == DBNull.Value ? 99999 : (int)r["Address"]));
			}
		}

		public void DisplayRanges()
		{
			UpdateSymbolAddress();
		}

		// The Address column (actual value) of all symbols from their expressions.
		public void UpdateSymbolAddress()
		{
			foreach (DataRow r in m_DataSet.SymbolTable.Rows)
			{
				object a = Symbols.AddressOf(r["Expression"].ToString());
				if (!Equals(a, r["Address"]))
				{
					m_DataSet.SetDerived(r, "Address", a);
					Raise(UpdateSymbolEvent, (int)r["ID"]);
				}
			}
		}

		// Checks the symbols again, and that an address lies in the symbol's sub-range (error 6600).
		public void CheckSymbolRanges()
		{
			foreach (DataRow r in m_DataSet.SymbolTable.Select("Deleted = 0"))
			{
				m_DataSet.CheckSymbol((int)r["ID"], true);
				DataRow sub = SubRange(r);
				if (sub != null && r["Address"] != DBNull.Value && ((int)r["Address"] < (int)sub["First"] || (int)r["Address"] > (int)sub["Last"]))
					AddSymbolError((int)r["ID"], "Expression", string.Format("Address {0} of '{1}' lies outside {2}..{3}", r["Address"], r["FullName"], sub["First"], sub["Last"]), 6600);
			}
		}

		public int GetDynamicRangeStart(string type)
		{
			int c = Category(type);
			DataRow root = c < 0 ? null : Root(c);
			return root == null ? 0 : (int)root["First"];
		}

		// The expression without its address: "100 [4] RAM" gives "[4] RAM". Clear Address writes it into the
		// symbol, so it stays when the address mode ends.
		public string RemoveAddressDefinition(DataRow r)
		{
			return m_Saved[(int)r["ID"]] = WithoutAddress(r);
		}

		string WithoutAddress(DataRow r)
		{
			int a = 0;
			string size = null, dyn = null, mem = null;
			Symbols.GetAddressSizeValue(r["Expression"].ToString(), ref a, ref size, ref dyn, ref mem);
			return ((size.Length > 0 ? "[" + size + "] " : "") + mem).Trim();
		}

		// The first free address of the symbol's sub-range (else of its type's root range) that its size
		// fits in, and the expression with it, which Assign Address writes and which stays when the address mode ends.
		public bool CreateAddressDefinition(DataRow r, ref int address, ref string expression)
		{
			int c = Category(r["Type"].ToString());
			DataRow range = SubRange(r) ?? (c < 0 ? null : Root(c));
			if (range == null)
				return false;
			bool[] used = new bool[s_Limits[c]];
			foreach (DataRow s in SymbolsOf(c))
				if (s["Address"] != DBNull.Value && s != r)
					for (int i = (int)s["Address"], n = SizeOf(s["Expression"].ToString()); n > 0 && i < used.Length; i++, n--)
						used[Math.Max(i, 0)] = true;
			int size = SizeOf(r["Expression"].ToString()), last = Math.Min((int)range["Last"], used.Length - 1);
			for (int a = (int)range["First"]; a + size - 1 <= last; a++)
			{
				if (Enumerable.Range(a, size).Any(i => used[i]))
					continue;
				string rest = WithoutAddress(r);
				address = a;
				m_Saved[(int)r["ID"]] = expression = (a + " " + rest).Trim();
				return true;
			}
			return false;
		}

		// Clears and assigns the addresses of the sub-ranges so marked in the range dialog; what is then
		// in the expressions stays when the address mode ends.
		public void AssignChanges()
		{
			m_DataSet.SetUndoStep(SymbolManager.UndoStep.AllSymbols);
			foreach (DataRow sub in AddressDB.Address.Select("Root > 0 AND (Clear = true OR Assign = true)"))
			{
				int c = Array.FindIndex(s_Categories, x => x[0] == sub["Type"].ToString());
				foreach (DataRow r in SymbolsOf(c).Where(x => TopGroup(x) == sub["Name"].ToString()).ToList())
				{
					if ((bool)sub["Clear"])
						r["Expression"] = RemoveAddressDefinition(r);
					int a = 0;
					string s = null;
					if ((bool)sub["Assign"] && r["Address"] == DBNull.Value && CreateAddressDefinition(r, ref a, ref s))
					{
						r["Expression"] = s;
						r["LastAddress"] = a;
					}
				}
				sub["Clear"] = sub["Assign"] = false;
			}
			UpdateAddressUsageFields();
			m_Saved = m_DataSet.SymbolTable.Rows.Cast<DataRow>().ToDictionary(r => (int)r["ID"], r => r["Expression"].ToString());
		}

		// Puts back the expressions kept by InitAddressRangeDefinition or the last AssignChanges.
		public void RestoreExpression()
		{
			foreach (KeyValuePair<int, string> e in m_Saved)
			{
				DataRow r = m_DataSet.SymbolTable.FindByID(e.Key);
				if (r != null && r["Expression"].ToString() != e.Value)
					r["Expression"] = e.Value;
			}
		}

		// Per symbol type with addresses: the lowest and highest address, the addresses used and the
		// free ones between them.
		public void GenerateStatisticDB()
		{
			StatisticDB = new Statistic();
			foreach (IGrouping<string, DataRow> g in m_DataSet.SymbolTable.Select("Deleted = 0 AND Address IS NOT NULL").GroupBy(r => r["Type"].ToString().ToUpper()))
			{
				int first = g.Min(r => (int)r["Address"]), last = g.Max(r => (int)r["Address"] + SizeOf(r["Expression"].ToString()) - 1);
				int used = g.SelectMany(r => Enumerable.Range((int)r["Address"], SizeOf(r["Expression"].ToString()))).Distinct().Count();
				int c = Category(g.Key);
				StatisticDB.TableStatistic.Rows.Add(c < 0 ? "Other" : s_Categories[c][0], g.Key, string.Format("{0} symbols", g.Count()), first, last, used, last - first + 1 - used);
			}
		}
	}
}
