/*
 * Turns symbol-table text into an ordered queue of typed items. OpenString splits the text into
 * lines and drops blank lines, ';' comment lines and PUBL lines. It turns TYPE, EXTN, GLOBAL and
 * plain declaration lines into entries of m_Items, which GetNextItem hands out in order. Parse
 * maps a declaration's type words through s_Types, and TypeString maps a DataType back to its text
 * through the same table. SymbolChecker runs the whole path on one text and reports the fields of
 * the first item only.
 */
using System;
using System.Collections.Generic;
using System.IO;
using ElveRo.PG5.Build;
using ElveRo.PG5.SymbolDB;

namespace ElveRo.PG5.SymbolManager
{
	public enum DataType { SYMT_NONE, SYMT_SIGNED, SYMT_UNSIGNED, SYMT_FLOAT, SYMT_ARRAY_INT, SYMT_ARRAY_CHAR, SYMT_INPUT, SYMT_OUTPUT, SYMT_TIMER, SYMT_COUNTER, SYMT_CONST }

	[Flags]
	public enum SymbolFlags { SYM_NONE = 0, SYM_EXTERN_IMPORT = 1, SYM_EXPORT = 2, SYM_STD_SLOW = 4, SYM_VOLATILE = 8, SYM_CONST = 16, SYM_ROM = 32 }

	// Reads symbol declarations from text, one a line: [EXTN|GLOBAL] Name [EQU] Type [Expression] [;Comment].
	// "EXTN a, b" declares imported names, "PUBL" lines (exports, read by the caller) are passed over,
	// a line starting with "TYPE" yields a TYPE item, lines starting with ';' are comments.
	public class SymReader : IDisposable
	{
		public enum ItemType { TYPE, PCD_SYMBOL, GLOBAL_SYMBOL, C_SYMBOL }

		public class SymDecl
		{
			public string sName, sComment, sExpression;
			public DataType Type;
			public SymbolFlags Flags;
		}

		// type text of the symbol table <-> declared data type and flags
		static readonly Dictionary<string, KeyValuePair<DataType, SymbolFlags>> s_Types = new Dictionary<string, KeyValuePair<DataType, SymbolFlags>>(StringComparer.OrdinalIgnoreCase) {
			{ "F", T(DataType.SYMT_SIGNED, 0) }, { "F VOL", T(DataType.SYMT_SIGNED, SymbolFlags.SYM_VOLATILE) },
			{ "R", T(DataType.SYMT_UNSIGNED, 0) }, { "R FLOAT", T(DataType.SYMT_FLOAT, SymbolFlags.SYM_ROM) },
			{ "CONST", T(DataType.SYMT_UNSIGNED, SymbolFlags.SYM_CONST) }, { "K", T(DataType.SYMT_CONST, 0) },
			{ "DB", T(DataType.SYMT_ARRAY_INT, 0) }, { "DB RAM", T(DataType.SYMT_ARRAY_INT, SymbolFlags.SYM_STD_SLOW) },
			{ "TEXT", T(DataType.SYMT_ARRAY_CHAR, 0) }, { "TEXT RAM", T(DataType.SYMT_ARRAY_CHAR, SymbolFlags.SYM_STD_SLOW) },
			{ "I", T(DataType.SYMT_INPUT, 0) }, { "O", T(DataType.SYMT_OUTPUT, 0) }, { "T", T(DataType.SYMT_TIMER, 0) }, { "C", T(DataType.SYMT_COUNTER, 0) } };

		static KeyValuePair<DataType, SymbolFlags> T(DataType t, SymbolFlags f) { return new KeyValuePair<DataType, SymbolFlags>(t, f); }

		/// <summary>
		/// A flagless entry always wins over a flagged one of the same type, whatever the
		/// enumeration order: SYMT_SIGNED gives "F", never "F VOL". A type with only a flagged
		/// entry gets that entry, so SYMT_FLOAT gives "R FLOAT". SYMT_NONE has no entry and gives
		/// "".
		/// </summary>
		public static string TypeString(DataType t)
		{
			string s = "";
			foreach (KeyValuePair<string, KeyValuePair<DataType, SymbolFlags>> p in s_Types)
				if (p.Value.Key == t && (p.Value.Value == 0 || s.Length == 0))
					s = p.Key;
			return s;
		}

		/// <summary>
		/// Entries keep the order of their lines, and m_iPos is the read cursor of GetNextItem.
		/// </summary>
		List<KeyValuePair<ItemType, SymDecl>> m_Items = new List<KeyValuePair<ItemType, SymDecl>>();
		int m_iPos;

		public bool OpenString(string p_text)
		{
			// The queue is reset before the null check, so a failed open still leaves nothing from
			// an earlier text.
			m_Items.Clear();
			m_iPos = 0;
			if (p_text == null)
				return false;
			foreach (string raw in p_text.Split('\n')) {
				string line = raw.Trim();
				if (line.Length == 0 || line[0] == ';')
					continue;
				// The line holds at most two parts here, the keyword and the rest; it is non-empty
				// after the trim, so w[0] exists.
				string[] w = line.Split(new[] { ' ', '\t' }, 2, StringSplitOptions.RemoveEmptyEntries);
				string key = w[0].ToUpperInvariant();
				if (key == "PUBL")
					continue;
				// TYPE items carry a null declaration, which is why callers test the item's type
				// before casting.
				if (key == "TYPE")
					m_Items.Add(new KeyValuePair<ItemType, SymDecl>(ItemType.TYPE, null));
				else if (key == "EXTN") {
					// "EXTN a, b" gives two PCD_SYMBOL items with Type SYMT_NONE; empty names from
					// ",," or a bare EXTN add nothing.
					foreach (string n in (w.Length > 1 ? w[1] : "").Split(','))
						if (n.Trim().Length > 0)
							m_Items.Add(new KeyValuePair<ItemType, SymDecl>(ItemType.PCD_SYMBOL, new SymDecl { sName = n.Trim(), Flags = SymbolFlags.SYM_EXTERN_IMPORT }));
				}
				else if (key == "GLOBAL")
					Add(ItemType.GLOBAL_SYMBOL, w.Length > 1 ? w[1] : "");
				else
					Add(ItemType.PCD_SYMBOL, line);
			}
			// Lines that Parse rejects are dropped, so a text made only of such lines returns
			// false.
			return m_Items.Count > 0;
		}

		void Add(ItemType p_it, string p_line)
		{
			SymDecl d = Parse(p_line);
			if (d != null)
				m_Items.Add(new KeyValuePair<ItemType, SymDecl>(p_it, d));
		}

		// Name [EQU] Type [Expression] [;Comment]; null when the type is unknown
		public static SymDecl Parse(string p_line)
		{
			SymDecl d = new SymDecl();
			// The comment starts at the first ';' and keeps it, so "X F 5 ;count" gives sComment
			// ";count".
			int c = p_line.IndexOf(';');
			if (c >= 0) {
				d.sComment = p_line.Substring(c).Trim();
				p_line = p_line.Substring(0, c);
			}
			List<string> w = new List<string>(p_line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries));
			// A name and a type are the least a declaration needs.
			if (w.Count < 2)
				return null;
			d.sName = w[0];
			int i = string.Compare(w[1], "EQU", StringComparison.OrdinalIgnoreCase) == 0 ? 2 : 1;
			KeyValuePair<DataType, SymbolFlags> t;
			// Two-word types are tried first so "DB RAM" is not read as "DB" with the expression
			// "RAM". For example, "Buf EQU DB RAM 10" gives i = 2, then matches "DB RAM", so i
			// becomes 4 and the expression is "10".
			if (i + 1 < w.Count && s_Types.TryGetValue(w[i] + " " + w[i + 1], out t))
				i += 2;
			else if (i < w.Count && s_Types.TryGetValue(w[i], out t))
				i++;
			else
				return null;
			d.Type = t.Key;
			d.Flags = t.Value;
			// The remaining words are joined with single spaces, so the original spacing is lost;
			// nothing left gives "".
			d.sExpression = string.Join(" ", w.GetRange(i, w.Count - i).ToArray());
			return d;
		}

		public bool GetNextItem(out ItemType p_type, out object p_item)
		{
			// When the queue is used up, the outputs still get defined values: TYPE and null.
			p_type = ItemType.TYPE;
			p_item = null;
			if (m_iPos >= m_Items.Count)
				return false;
			p_type = m_Items[m_iPos].Key;
			p_item = m_Items[m_iPos++].Value;
			return true;
		}

		public void Dispose()
		{
			m_Items.Clear();
		}
	}

	// Checks that text is a symbol definition the reader takes: its first declaration line has a valid
	// name and a known type. The fields found are returned.
	public class SymbolChecker
	{
		public enum SymbolFields { Name, Type, Expression, Comment }
		public enum CheckResult { ok, noDefinition, invalidName }

		public static CheckResult ValidateSymbolDefinition(string p_text, out Dictionary<SymbolFields, string> p_fields, SymbolDataBase p_db)
		{
			p_fields = new Dictionary<SymbolFields, string>();
			SymReader r = new SymReader();
			SymReader.ItemType it;
			object o;
			// A text whose first item is a TYPE line counts as having no definition, because its
			// item is null.
			if (!r.OpenString(p_text) || !r.GetNextItem(out it, out o) || !(o is SymReader.SymDecl))
				return CheckResult.noDefinition;
			SymReader.SymDecl d = (SymReader.SymDecl)o;
			// Any nonzero result of the name check counts as an invalid name.
			if (Sasm52.PcdIsSymbolValid(d.sName, true) != 0)
				return CheckResult.invalidName;
			p_fields[SymbolFields.Name] = d.sName;
			// EXTN items keep SYMT_NONE and so report no Type field.
			if (d.Type != DataType.SYMT_NONE)
				p_fields[SymbolFields.Type] = Utils.GetDataTypeString(d.Type);
			if (!string.IsNullOrEmpty(d.sExpression))
				p_fields[SymbolFields.Expression] = d.sExpression;
			if (!string.IsNullOrEmpty(d.sComment))
				p_fields[SymbolFields.Comment] = d.sComment;
			return CheckResult.ok;
		}
	}
}

namespace ElveRo.PG5.Build
{
	public static partial class Utils
	{
		public static string GetDataTypeString(ElveRo.PG5.SymbolManager.DataType p_type)
		{
			return ElveRo.PG5.SymbolManager.SymReader.TypeString(p_type);
		}
	}
}
