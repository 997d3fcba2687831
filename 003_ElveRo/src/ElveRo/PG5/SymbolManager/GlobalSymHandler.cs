using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using ElveRo.PG5.SymbolDB;

namespace ElveRo.PG5.SymbolManager
{
	// Moves public symbols of a file into the device's Global.sy5: they are added there as public
	// symbols and become external declarations in their own file.
	public class GlobalSymHandler
	{
		string m_File;
		SymbolDataBase m_Source, m_Global;

		public GlobalSymHandler(string p_file)
		{
			m_File = p_file;
		}

		// the global file belongs to the device folder; a new one is created there
		public bool CheckGlobalsy5Added(object p_project)
		{
			if (!Directory.Exists(Path.GetDirectoryName(m_File)))
				return false;
			if (!File.Exists(m_File))
				new Symbols().WriteXml(m_File, XmlWriteMode.IgnoreSchema);
			return true;
		}

		public OpenResult OpenGlobalSymbolFile(SymbolDataBase p_db)
		{
			if (!File.Exists(m_File))
				return OpenResult.NotFound;
			if ((File.GetAttributes(m_File) & FileAttributes.ReadOnly) != 0)
				return OpenResult.ReadOnly;
			m_Source = p_db;
			m_Global = new SymbolDataBase();
			m_Global.Init(false);
			return m_Global.OpenModule(m_File) ? OpenResult.Success : OpenResult.NotFound;
		}

		public string GetErrorMessage(OpenResult p_res)
		{
			return string.Format(p_res == OpenResult.ReadOnly ? "{0} is read-only" : "{0} cannot be opened", m_File);
		}

		public bool MoveSelectedSymbols(List<int> p_ids, bool p_bMakeExternal)
		{
			Symbols src = m_Source.GetDataSet(), dst = m_Global.GetDataSet();
			foreach (int id in p_ids) {
				DataRow r = src.SymbolTable.FindByID(id);
				if (r == null)
					continue;
				if (dst.SymbolTable.Select(string.Format("FullName = '{0}' AND Deleted = 0", r["FullName"].ToString().Replace("'", "''"))).Length > 0) {
					m_Source.SendErrorMessage(6002, r["FullName"].ToString(), id);
					return false;
				}
				m_Global.AddSymbol(r["FullName"].ToString(), r["Type"].ToString(), r["Expression"].ToString(), r["Tags"].ToString(), r["Comment"].ToString(), (int)Symbols.Scopes.GlobalDeclaration, -1, false);
				if (p_bMakeExternal)
					r["ScopeID"] = (int)Symbols.Scopes.ExternalDeclaration;
			}
			return true;
		}

		public void CloseAndUpdateSymbolFile()
		{
			m_Global.SaveChangeList(m_File, false);
		}
	}
}

namespace ElveRo.PG5.Importer
{
	// Reads the content of a TEXT or DB symbol from its program source: the line
	// "Name TEXT|DB [addr] [size] content" where the content is a quoted text or comma separated values.
	public class PcdImporter
	{
		public bool GetTextDBData(object p_owner, Symbols p_ds, int p_id)
		{
			DataRow r = p_ds.SymbolTable.FindByID(p_id);
			string file = p_owner as string;
			if (r == null || file == null || !File.Exists(file))
				return false;
			Regex rx = new Regex(@"^\s*" + Regex.Escape(r["Name"].ToString()) + @"\s+(EQU\s+)?(?<t>TEXT|DB)(\s+RAM)?\s+(?<v>.*)$", RegexOptions.IgnoreCase);
			foreach (string line in File.ReadAllLines(file)) {
				Match m = rx.Match(line);
				if (!m.Success)
					continue;
				string v = m.Groups["v"].Value.Trim();
				if (m.Groups["t"].Value.ToUpper() == "TEXT") {
					int q = v.IndexOf('"');
					r["InitValue"] = q < 0 ? "" : v.Substring(q + 1, Math.Max(0, v.LastIndexOf('"') - q - 1));
					return true;
				}
				int b = v.IndexOf('[');
				string[] vals = (b < 0 ? "" : v.Substring(v.IndexOf(']') + 1)).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
				foreach (DataRow e in p_ds.DBElementTable.Select("SymbolID = " + p_id))
					e.Delete();
				for (int i = 0; i < vals.Length; i++) {
					DataRow e = p_ds.DBElementTable.NewRow();
					e["SymbolID"] = p_id;
					e["Index"] = i;
					e["InitValue"] = vals[i].Trim();
					p_ds.DBElementTable.Rows.Add(e);
				}
				if (b >= 0)
					r["Size"] = v.Substring(b + 1, v.IndexOf(']') - b - 1).Trim();
				return true;
			}
			return false;
		}
	}
}

namespace ElveRo.PG5.SymbolManager.ClipboardView
{
	// Raises ClipboardChanged when the clipboard's content changes (WM_CLIPBOARDUPDATE to the window
	// whose handle is assigned).
	public class ClipboardChangeNotifier : NativeWindow
	{
		const int WM_CLIPBOARDUPDATE = 0x031D;

		public event Action<object, EventArgs> ClipboardChanged;

		[System.Runtime.InteropServices.DllImport("user32.dll")]
		static extern bool AddClipboardFormatListener(IntPtr hwnd);

		public void Install()
		{
			try { AddClipboardFormatListener(Handle); }
			catch (Exception) { }
		}

		protected override void WndProc(ref Message m)
		{
			if (m.Msg == WM_CLIPBOARDUPDATE && ClipboardChanged != null)
				ClipboardChanged(this, EventArgs.Empty);
			base.WndProc(ref m);
		}
	}
}
