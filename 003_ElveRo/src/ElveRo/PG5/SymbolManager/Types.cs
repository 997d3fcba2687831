/*
 * Declares the shared vocabulary of the symbol manager: delegate signatures, small enums and plain
 * data holders. It also holds a DataRow comparer, a caret-placing helper, a trace listener that
 * forwards to Debug output, a trace switch, and a settings holder with a help file name. Only
 * CompareDataset and FakeLeftMouseClick contain logic.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

namespace ElveRo.PG5.SymbolManager
{
	public delegate void SymbolSelectedDelegate(int id, int col);
	public delegate void ShowFindResultsDelegate(string key, string arg);
	public delegate void ShowTree(bool show);
	public delegate void FindDelegate();
	public delegate void StartMacroDelegate(MacroClass mac);
	public delegate int GetItemCountDelegate(MacroClass mac);
	public delegate void FilterChangedDelegate(ViewFilter f);
	public delegate void DblClick(int i);
	public delegate void ObjectPasted();
	public delegate void UpdateMessageHandler();
	public delegate void ActivateDelegate(int r, int c);
	public delegate void CellChanged(DataRow dr);
	public delegate void DoDropSymbols(DragDropEffects e, string d, string g, int id, int sid, int six);
	public delegate void ExpandGroup(int g);
	public delegate void RefreshGroupDelegate(int g);
	public delegate void UpdateTreeDelegate(bool b);
	public delegate void ApplyValuesDelegate(FunctionClass fc, List<string> g);

	public enum ViewType { symbol, block }
	public enum UsedDataSource { local, global }
	public enum SDataType { Bool, Const, Data, Block, Float, Integer }
	/// <summary>
	/// Each value is its own bit, so fields can be combined, for example Name | Comment = 5.
	/// </summary>
	[Flags] public enum Fields { Name = 1, Value = 2, Comment = 4, Tags = 8, Type = 16, Scope = 32 }
	public enum EditStatus { Unchanged = 0, New = 1 }
	public enum OpenResult { Success, NotFound, ReadOnly }
	// one action vocabulary: the paste path names them AskAction/SkipSymbol/OverwriteSymbol, the import path Prompt/Skip/Update
	public enum ImportAction { Undefined, AskAction, SkipSymbol, OverwriteSymbol, CreateNew, Prompt = AskAction, Skip = SkipSymbol, Update = OverwriteSymbol, UpdateExisting = OverwriteSymbol, Add = CreateNew }

	public struct SelSymbol { public int ID, FirstCol, LastCol; }
	public struct dbitem { public int index; public string sValue, sComment; }
	public class SMSymLine { public string sLine, sName; public ImportAction aAction; }
	public class SMMoveObject { public int m_ID, m_iLevel; public object m_object; }
	public class DataRowPair
	{
		public DataRow dr, drExisting;
		public DataRowPair(DataRow p_dr, DataRow p_drExisting) { dr = p_dr; drExisting = p_drExisting; }
	}

	public class TagManager
	{
		public enum EditingActions { EA_SetCell, EA_ClearCell, EA_SearchAndReplace, EA_IncrementCell }
	}

	/// <summary>
	/// Orders DataRows column by column, and the first column that differs decides the result.
	/// </summary>
	public class CompareDataset : IComparer
	{
		string[] m_cols; bool[] m_asc;
		public CompareDataset(string p_col, bool p_asc) : this(new[] { p_col }, new[] { p_asc }) { }
		/// <summary>
		/// m_asc is read at the same index as m_cols, so it needs an entry for each column.
		/// </summary>
		public CompareDataset(string[] p_cols, bool[] p_asc) { m_cols = p_cols; m_asc = p_asc; }
		public int Compare(object x, object y)
		{
			DataRow a = (DataRow)x, b = (DataRow)y;
			for (int i = 0; i < m_cols.Length; i++) {
				// A column that is unnamed or missing from either row is skipped, so it counts as
				// equal.
				if (string.IsNullOrEmpty(m_cols[i]) || !a.Table.Columns.Contains(m_cols[i]) || !b.Table.Columns.Contains(m_cols[i])) continue;
				object va = a[m_cols[i]], vb = b[m_cols[i]];
				// Values of the same runtime type compare natively, so int 10 sorts after int 9.
				// Mixed types fall back to case-insensitive text, so int 10 sorts before the
				// string "9".
				int r = va is IComparable && vb != null && va.GetType() == vb.GetType() ? ((IComparable)va).CompareTo(vb) : string.Compare(va.ToString(), vb.ToString(), StringComparison.OrdinalIgnoreCase);
				// A descending column negates the result.
				if (r != 0) return m_asc[i] ? r : -r;
			}
			return 0;
		}
	}

	public static class ActiveXSnapshot
	{
		// puts the caret of the cell's text box where the click would have put it
		public static void FakeLeftMouseClick(Control p_ctrl, Point p_pt)
		{
			TextBoxBase t = p_ctrl as TextBoxBase;
			if (t == null) return;
			t.Focus();
			// GetCharIndexFromPosition gives the character nearest the point; Math.Max keeps the
			// index from going negative.
			t.SelectionStart = Math.Max(0, t.GetCharIndexFromPosition(p_pt));
			t.SelectionLength = 0;
		}
	}
}

namespace ElveRo.PG5.Diagnostics
{
	public class SExTraceWinListener : System.Diagnostics.TraceListener
	{
		/// <summary>
		/// Debug.Write and Debug.WriteLine are conditional on DEBUG, so these calls are compiled
		/// out of builds without that symbol.
		/// </summary>
		public override void Write(string message) { System.Diagnostics.Debug.Write(message); }
		public override void WriteLine(string message) { System.Diagnostics.Debug.WriteLine(message); }
	}
}

namespace ElveRo.PG5.PropertyScript
{
	public static class PS_Global
	{
		/// <summary>
		/// The switch level is read from the application configuration under the name
		/// "PropertyScript"; without an entry it is Off.
		/// </summary>
		public static System.Diagnostics.TraceSwitch PS_Switch = new System.Diagnostics.TraceSwitch("PropertyScript", "property script compiler and runner");
	}
}

namespace ElveRo.PG5.SymbolManager.Properties
{
	public class Settings
	{
		/// <summary>
		/// One shared instance whose properties keep their defaults unless code sets them; nothing
		/// here loads or saves them.
		/// </summary>
		public static Settings Default { get; } = new Settings();
		public string HelpFile { get; set; } = "SymbolEditor.chm";
	}
}

namespace CellButtons
{
	public enum ButtonDialogMode { Symbols, CftGet, CftSet, ListLeft, ListRight }
}
