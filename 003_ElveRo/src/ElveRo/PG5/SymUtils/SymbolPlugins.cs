/*
 * Finds symbol file handlers and builds file-dialog filters from them; Sy5SymbolHandler is the
 * built-in one. Each call to OpenFile or SaveFileFromID first clears the handler's error list and
 * then fills it. GetErrorCount and GetErrorMessage therefore describe only the latest call.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Reflection;
using System.Text;
using ElveRo.PG5.SymbolDB;

namespace ElveRo.PG5.SymUtils
{
	public class StErrorMessage
	{
		public string Description = "", Module = "";
		public int ErrorID;
	}

	// A symbol file format: the symbol editor imports through OpenFile (into a scratch data base) and
	// exports the chosen symbols through SaveFileFromID. Errors of the last call are kept for the caller.
	public interface ISymbolDBHandler
	{
		string Description { get; }
		string Extension { get; }
		int OptionFlag { get; set; }
		void OpenFile(string file, SymbolDataBase db);
		bool SaveFileFromID(string file, SymbolDataBase db, Symbols ds, List<int> ids);
		int GetErrorCount();
		void GetErrorMessage(int index, ref StErrorMessage msg);
	}

	// Finds the symbol file formats: the handlers in this library and in the SymPlugin*.dll files
	// beside it.
	public static class SymbolPluginHelpers
	{
		public static ArrayList LoadPluginList(string p_path)
		{
			ArrayList list = new ArrayList();
			// p_path may be the folder itself or a file inside it.
			string dir = Directory.Exists(p_path) ? p_path : Path.GetDirectoryName(p_path);
			List<Assembly> asms = new List<Assembly> { typeof(SymbolPluginHelpers).Assembly };
			foreach (string f in Directory.GetFiles(dir, "SymPlugin*.dll"))
				try { asms.Add(Assembly.LoadFrom(f)); } catch (Exception) { }
			// Only concrete types with a public parameterless constructor are created, one
			// instance each, starting with this library's.
			foreach (Assembly a in asms)
				foreach (Type t in a.GetTypes())
					if (!t.IsAbstract && !t.IsInterface && typeof(ISymbolDBHandler).IsAssignableFrom(t) && t.GetConstructor(Type.EmptyTypes) != null)
						list.Add(Activator.CreateInstance(t));
			return list;
		}

		public static string CreateExtensionList(ArrayList p_plugins, bool p_bSave)
		{
			StringBuilder sb = new StringBuilder();
			// For example, the sy5 handler gives "Symbol File (*.sy5)|*.sy5", and entries are
			// joined by "|".
			foreach (ISymbolDBHandler h in p_plugins)
				sb.AppendFormat("{0}{1} (*.{2})|*.{2}", sb.Length > 0 ? "|" : "", h.Description, h.Extension);
			return sb.ToString();
		}

		public static ISymbolDBHandler GetImporterFromFile(ArrayList p_plugins, string p_file)
		{
			// The first match wins, and case is ignored, so "a.SY5" matches "sy5"; the result is
			// null when nothing matches.
			foreach (ISymbolDBHandler h in p_plugins)
				if (string.Compare(Path.GetExtension(p_file), "." + h.Extension, StringComparison.OrdinalIgnoreCase) == 0)
					return h;
			return null;
		}
	}

	// The editor's own symbol file (.sy5): the symbol data set's XML, as SymbolDataBase.OpenModule reads it.
	// An export holds the chosen symbols with their groups, tags and data block elements.
	public class Sy5SymbolHandler : ISymbolDBHandler
	{
		List<StErrorMessage> m_Errors = new List<StErrorMessage>();

		public string Description { get { return "Symbol File"; } }
		public string Extension { get { return "sy5"; } }
		public int OptionFlag { get; set; }

		public void OpenFile(string p_file, SymbolDataBase p_db)
		{
			m_Errors.Clear();
			p_db.OpenModule(p_file);
			// Every row in the data set's error table after the load becomes one message, with the
			// file as its module.
			foreach (DataRow e in p_db.GetDataSet().SymbolErrorTable.Rows)
				m_Errors.Add(new StErrorMessage { Description = e["ErrorMessage"].ToString(), ErrorID = (int)e["ErrorID"], Module = p_file });
		}

		public bool SaveFileFromID(string p_file, SymbolDataBase p_db, Symbols p_ds, List<int> p_ids)
		{
			m_Errors.Clear();
			try {
				Symbols ds = new Symbols();
				ds.m_iLoading++;
				HashSet<int> groups = new HashSet<int>(), tags = new HashSet<int>();
				foreach (int id in p_ids) {
					DataRow r = p_ds.SymbolTable.FindByID(id);
					// IDs not found in the source set are skipped.
					if (r == null)
						continue;
					ds.SymbolTable.ImportRow(r);
					// Walks up the parent chain until it reaches -1, a group already copied, or a
					// missing group, so each group is copied once. For example, group 5 under
					// group 2 under -1 copies 5 and then 2.
					for (int g = (int)r["GroupID"]; g != -1 && groups.Add(g); ) {
						DataRow gr = p_ds.GroupTable.FindByID(g);
						if (gr == null)
							break;
						ds.GroupTable.ImportRow(gr);
						g = (int)gr["GroupID"];
					}
					foreach (DataRow e in p_ds.DBElementTable.Select("SymbolID = " + id))
						ds.DBElementTable.ImportRow(e);
					foreach (DataRow t in p_ds.TagListTable.Select("SymbolID = " + id)) {
						ds.TagListTable.ImportRow(t);
						// Each tag is copied once, however many symbols use it.
						if (tags.Add((int)t["TagID"]) && p_ds.TagTable.FindByID((int)t["TagID"]) != null)
							ds.TagTable.ImportRow(p_ds.TagTable.FindByID((int)t["TagID"]));
					}
				}
				// IgnoreSchema writes only the data, without the schema.
				ds.WriteXml(p_file, XmlWriteMode.IgnoreSchema);
				return true;
			}
			catch (Exception e) {
				// Any failure gives a single message with the exception text, and the call returns
				// false.
				m_Errors.Add(new StErrorMessage { Description = e.Message, ErrorID = 6403, Module = p_file });
				return false;
			}
		}

		public int GetErrorCount()
		{
			return m_Errors.Count;
		}

		public void GetErrorMessage(int p_index, ref StErrorMessage p_msg)
		{
			// The stored object itself is handed out, not a copy. An index outside
			// 0..GetErrorCount()-1 throws.
			p_msg = m_Errors[p_index];
		}
	}
}
