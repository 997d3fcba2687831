using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Serialization;
using ElveRo.PG5.LanguageManagement;
using ElveRo.PG5.SymbolManager;

namespace ElveRo.PG5.SymbolDB
{
	// The symbol database of one file (or, for the editor, of the device's global symbols): its Symbols
	// data set, saved as the data set's XML, and the events its users listen to. Changes of a symbol
	// raise SymbolChangedEvent unless IgnoreMessage is set; while CollectEvents is set or the update is
	// off (EnableUpdate, EnableCloseSymbolChanged) they are held and raised when it ends.
	public partial class SymbolDataBase
	{
		public Symbols m_DataSet;
		Symbols m_Global;
		LanguageManager m_lm;

		public SEOptions Options = new SEOptions();
		public bool IgnoreMessage, AddToGlobal, AddToModule, ImportDB, TemplateDB, DisableModifyEvent;
		public uint cPCDCONN;

		bool m_bCollect, m_bUpdate = true, m_bCloseChanged = true, m_bCreateTag = true, m_bAutoUpdated;
		HashSet<int> m_Held = new HashSet<int>();
		string m_sFormat = "{0}", m_sGridLayout;
		Regex m_Parser = new Regex(@"(?<col>\w+)\s*=\s*(?:'(?<val>(?:[^']|'')*)'|(?<val>[^,]*))");

		public event SymbolChangedDelegate SymbolChangedEvent, UpdateSymbolEvent, SymbolReferenceEvent;
		// Asks the views to select a symbol (SelectSymbolError).
		public event SymbolChangedDelegate SelectSymbolEvent;
		// Keys are the symbol's id as text; the message is the error's text with its description.
		public event ShowErrorMsgDelegate ShowErrorMsgEvent;
		public event ShowStatusMsgDelegate ShowStatusMsgEvent;
		public event DeleteErrorMsgDelegate DeleteErrorMsgEvent;
		public event ModifiedDelegate ModifiedEvent;

		public void Init(bool local)
		{
			m_lm = new LanguageManager(this);
			m_DataSet = new Symbols();
			m_DataSet.FLocal = local;
			m_DataSet.m_languageManager = m_lm;
			m_DataSet.Changed += OnChanged;
			m_DataSet.ModifiedChanged += b => { if (!DisableModifyEvent && ModifiedEvent != null) ModifiedEvent(b); };
			m_DataSet.ErrorAdded += e => ShowError(e);
			m_DataSet.ErrorsRemoved += id => { if (DeleteErrorMsgEvent != null) DeleteErrorMsgEvent(id.ToString()); };
		}

		public Symbols GetDataSet()
		{
			return m_DataSet;
		}

		public string GetOwner()
		{
			return m_DataSet.FOwner;
		}

		#region events

		void OnChanged(int id)
		{
			if (IgnoreMessage)
				return;
			if (m_bCollect || !m_bUpdate || !m_bCloseChanged)
				m_Held.Add(id);
			else
				Raise(SymbolChangedEvent, id);
		}

		void Raise(SymbolChangedDelegate ev, int id)
		{
			if (ev != null)
				ev(id, SymbolText(m_DataSet, id));
		}

		void Release()
		{
			if (m_bCollect || !m_bUpdate || !m_bCloseChanged)
				return;
			int[] ids = m_Held.ToArray();
			m_Held.Clear();
			foreach (int id in ids)
				Raise(SymbolChangedEvent, id);
		}

		// A symbol as SetSymbolToStringFormat sets it: {0} full name, {1} type, {2} expression, {3} comment.
		string SymbolText(Symbols ds, int id)
		{
			DataRow r = id < Symbols.GROUP_OFFSET ? ds.SymbolTable.FindByID(id) : ds.GroupTable.FindByID(id - Symbols.GROUP_OFFSET);
			if (r == null)
				return "";
			return id < Symbols.GROUP_OFFSET ? string.Format(m_sFormat, r["FullName"], r["Type"], r["Expression"], r["Comment"]) : r["FullName"].ToString();
		}

		public bool CollectEvents
		{
			get { return m_bCollect; }
			set { m_bCollect = value; Release(); }
		}

		public void EnableUpdate(bool enable)
		{
			m_bUpdate = enable;
			Release();
		}

		public bool EnableCloseSymbolChanged
		{
			get { return m_bCloseChanged; }
			set { m_bCloseChanged = value; Release(); }
		}

		public bool CollectSyntaxChecking
		{
			set { m_DataSet.CollectChecks = value; }
		}

		public void EnableSyntaxCheck(bool enable)
		{
			m_DataSet.AutoCheck = enable;
		}

		public bool IsModified()
		{
			return m_DataSet.Modified;
		}

		// Returns the state it had before.
		public bool SetModified(bool modified)
		{
			bool b = m_DataSet.Modified;
			m_DataSet.Modified = modified;
			if (!modified)
				m_DataSet.ClearChanges();
			if (b == modified && !DisableModifyEvent)
				HireModifiedEvent();
			return b;
		}

		public void HireModifiedEvent()
		{
			if (ModifiedEvent != null)
				ModifiedEvent(m_DataSet.Modified);
		}

		public bool SetReadOnly(bool readOnly)
		{
			m_DataSet.ReadOnly = readOnly;
			return true;
		}

		public void SetOnline(bool online, uint connection)
		{
			m_DataSet.Online = online;
			cPCDCONN = connection;
			if (online)
				EditData.Download(m_DataSet);
		}

		public void SetInitialized()
		{
			m_DataSet.Inited = true;
			m_DataSet.ClearChanges();
			Raise(SymbolChangedEvent, 0);
		}

		public void SetGlobalDataSet(Symbols global)
		{
			if (m_Global != null)
				m_Global.Changed -= OnGlobalChanged;
			m_Global = global;
			SetAutoUpdated(m_bAutoUpdated);
		}

		public Symbols GetGlobalDataSet()
		{
			return m_Global;
		}

		// Changes of the global data set raise UpdateSymbolEvent here.
		public void SetAutoUpdated(bool autoUpdated)
		{
			m_bAutoUpdated = autoUpdated;
			if (m_Global == null)
				return;
			m_Global.Changed -= OnGlobalChanged;
			if (autoUpdated)
				m_Global.Changed += OnGlobalChanged;
		}

		void OnGlobalChanged(int id)
		{
			if (UpdateSymbolEvent != null)
				UpdateSymbolEvent(id, SymbolText(m_Global, id));
		}

		public void ShowReference(int id)
		{
			Raise(SymbolReferenceEvent, id);
		}

		public bool HasReferenceHandler()
		{
			return SymbolReferenceEvent != null;
		}

		public void SelectSymbolError(int id)
		{
			Raise(SelectSymbolEvent, id);
		}

		public void SetGridLayout(string layout)
		{
			m_sGridLayout = layout;
		}

		#endregion

		#region messages and errors

		public void SendToStatusBar(string message)
		{
			SendToStatusBar(message, false);
		}

		// message: a message id (without '@') or a text.
		public void SendToStatusBar(string message, bool error)
		{
			if (ShowStatusMsgEvent != null)
				ShowStatusMsgEvent(m_lm.GetMessage("@" + message), error);
		}

		// The text of message id errorID with the description in it.
		public string GetErrorMessage(object errorID, object description)
		{
			string s = m_lm.GetMessage("@" + errorID);
			if (s == errorID.ToString())
				s = "{0}";
			try
			{
				return string.Format(s, description);
			}
			catch (FormatException)
			{
				return s + " " + description;
			}
		}

		public void SendErrorMessage(int errorID, string text, int id)
		{
			if (ShowErrorMsgEvent != null)
				ShowErrorMsgEvent(id.ToString(), GetErrorMessage(errorID, text));
		}

		public void SendErrorMessageString(int errorID, string message, bool error)
		{
			if (ShowErrorMsgEvent != null)
				ShowErrorMsgEvent("0", message);
		}

		// An error of a symbol (id 0: of the file; column then names its source).
		public void AddSymbolError(int id, string column, string message, int errorID)
		{
			m_DataSet.AddError(id, column, message, errorID);
		}

		void ShowError(DataRow e)
		{
			if (ShowErrorMsgEvent != null)
				ShowErrorMsgEvent(e["SymbolID"].ToString(), GetErrorMessage(e["ErrorID"], e["ErrorMessage"]));
		}

		public void ShowSymbolErrors()
		{
			foreach (DataRow e in m_DataSet.SymbolErrorTable.Rows)
				ShowError(e);
		}

		// Errors below 6045 are fatal, the others warnings.
		public bool SymbolHasFatalError(int id)
		{
			return m_DataSet.SymbolErrorTable.Select("ErrorID < 6045 AND SymbolID = " + id).Length > 0;
		}

		public bool HasErrors()
		{
			return m_DataSet.SymbolErrorTable.Select("ErrorID < 6045").Length > 0;
		}

		public void CheckSymbolsBySave()
		{
			foreach (DataRow r in m_DataSet.SymbolTable.Select("Deleted = 0"))
				m_DataSet.CheckSymbol((int)r["ID"], AddressMode);
		}

		// The parser takes the assignments of Update and the Add... functions apart: it must have the
		// groups col and val. The default reads "Name='Motor', Type='F', BlockID=3".
		public int SetSymbolParser(string parser)
		{
			try
			{
				Regex re = new Regex(parser);
				if (!re.GetGroupNames().Contains("col") || !re.GetGroupNames().Contains("val"))
					return -1;
				m_Parser = re;
				return 0;
			}
			catch (ArgumentException)
			{
				return -1;
			}
		}

		public bool SetSymbolToStringFormat(string format)
		{
			try
			{
				string.Format(format, "", "", "", "");
				m_sFormat = format;
				return true;
			}
			catch (FormatException)
			{
				return false;
			}
		}

		public void SetDefaultValue(string value)
		{
			m_DataSet.SymbolTable.Columns["Expression"].DefaultValue = value;
		}

		public void SetCreateTag(bool create)
		{
			m_bCreateTag = create;
		}

		#endregion

		#region symbols

		Dictionary<string, string> Assignments(string set)
		{
			Dictionary<string, string> d = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
			foreach (Match m in m_Parser.Matches(set))
				d[m.Groups["col"].Value] = m.Groups["val"].Value.Replace("''", "'").Trim();
			return d;
		}

		// Sets a column of a row from text; FullName moves a symbol or group to its group and renames it.
		public void SetRowField(Symbols ds, DataTable table, ref DataRow row, string value, string column)
		{
			if (column == "FullName")
				ds.SetFullName(row, value);
			else
				ds.SetValue(row, column, value);
		}

		int Insert(DataTable t, Dictionary<string, string> set)
		{
			DataRow r = t.NewRow();
			foreach (KeyValuePair<string, string> a in set)
				if (t.Columns.Contains(a.Key) && a.Key != "ID")
					SetRowField(m_DataSet, t, ref r, a.Value, t.Columns[a.Key].ColumnName);
			t.Rows.Add(r);
			return (int)r["ID"];
		}

		// Sets the assignments on the symbols that meet the condition (a DataTable filter); with none,
		// a symbol made of them is added. Returns the number of symbols set or added.
		public int Update(string condition, string set)
		{
			Dictionary<string, string> a = Assignments(set);
			DataRow[] rows = m_DataSet.SymbolTable.Select(condition);
			foreach (DataRow row in rows)
			{
				DataRow r = row;
				foreach (KeyValuePair<string, string> f in a)
					if (r.Table.Columns.Contains(f.Key) && f.Key != "ID")
						SetRowField(m_DataSet, r.Table, ref r, f.Value, r.Table.Columns[f.Key].ColumnName);
			}
			if (rows.Length > 0)
				return rows.Length;
			if (!a.ContainsKey("Name") && !a.ContainsKey("FullName"))
				return 0;
			Insert(m_DataSet.SymbolTable, a);
			return 1;
		}

		// Gives a symbol another id (the editor's handle); 0 when it is missing or the id is taken.
		public int UpdateID(long oldID, long newID)
		{
			DataRow r = m_DataSet.SymbolTable.FindByID((int)oldID);
			if (r == null || m_DataSet.SymbolTable.FindByID((int)newID) != null)
				return 0;
			m_DataSet.m_iLoading++;
			try
			{
				r["ID"] = (int)newID;
				foreach (DataTable t in new DataTable[] { m_DataSet.TagListTable, m_DataSet.DBElementTable, m_DataSet.SymbolErrorTable })
					foreach (DataRow d in t.Select("SymbolID = " + oldID))
						d["SymbolID"] = (int)newID;
			}
			finally
			{
				m_DataSet.m_iLoading--;
			}
			m_DataSet.ClearUndoRedo();
			return 1;
		}

		public void AddSymbol(string fullName, string type, string expression, string tags, string comment, int scope, int blockID, bool hidden)
		{
			DataRow r = m_DataSet.SymbolTable.NewRow();
			r["BlockID"] = blockID;
			m_DataSet.SetFullName(r, fullName);
			r["Type"] = type;
			r["Expression"] = expression;
			r["Tags"] = tags;
			r["Comment"] = comment;
			r["ScopeID"] = scope;
			r["Hidden"] = hidden ? 1 : 0;
			m_DataSet.SymbolTable.Rows.Add(r);
		}

		// A parameter of a block: a symbol made of the assignments (BlockID among them); returns its id.
		public int AddBlockParameter(string set)
		{
			return Insert(m_DataSet.SymbolTable, Assignments(set));
		}

		public int AddUserType(string set)
		{
			string name;
			if (!Assignments(set).TryGetValue("Name", out name) || name.Length == 0)
				return 0;
			if (!m_DataSet.UserTypes.Contains(name))
				m_DataSet.UserTypes.Add(name);
			return 1;
		}

		// Deletes (marks deleted) the symbols that meet the condition; returns how many.
		public int Delete(string condition)
		{
			return Delete(condition, false);
		}

		// Deletes them and then their groups that have become empty.
		public int DeleteSymbolWithGroup(string condition)
		{
			return Delete(condition, true);
		}

		static string Live(string condition)
		{
			return string.IsNullOrEmpty(condition) ? "Deleted = 0" : "Deleted = 0 AND (" + condition + ")";
		}

		int Delete(string condition, bool groups)
		{
			DataRow[] rows = m_DataSet.SymbolTable.Select(Live(condition));
			foreach (DataRow r in rows)
			{
				r["Deleted"] = 1;
				if (groups)
					DeleteEmptyGroup((int)r["GroupID"]);
			}
			return rows.Length;
		}

		public int DeleteGroupItem(string condition)
		{
			int n = 0;
			foreach (DataRow g in m_DataSet.GroupTable.Select(Live(condition)))
				if (m_DataSet.DeleteGroup((int)g["ID"]))
					n++;
			return n;
		}

		public bool DeleteEmptyGroup(string fullName)
		{
			DataRow[] rows = m_DataSet.GroupTable.Select(string.Format("FullName = '{0}'", fullName.Replace("'", "''")));
			return rows.Length > 0 && DeleteEmptyGroup((int)rows[0]["ID"]);
		}

		// Deletes a group without symbols and subgroups, and so its parents that become empty.
		public bool DeleteEmptyGroup(int id)
		{
			DataRow g = m_DataSet.GroupTable.FindByID(id);
			if (g == null || (int)g["Deleted"] == 1 || m_DataSet.SymbolTable.Select("Deleted = 0 AND GroupID = " + id).Length > 0
				|| m_DataSet.GroupTable.Select("Deleted = 0 AND GroupID = " + id).Length > 0)
				return false;
			g["Deleted"] = 1;
			DeleteEmptyGroup((int)g["GroupID"]);
			return true;
		}

		public int GetSymbolCount()
		{
			return m_DataSet.SymbolTable.Select("Deleted = 0").Length;
		}

		public int GetGroupOfSymbol(int id)
		{
			DataRow r = m_DataSet.SymbolTable.FindByID(id);
			return r == null ? -1 : (int)r["GroupID"];
		}

		#endregion

		#region references (counted by the editor)

		// Counts a reference to the first symbol, in the given sort order, that meets the condition;
		// returns its id (0 without one).
		public int UpdateReference(string condition, string sort)
		{
			m_DataSet.HasReferences = true;
			DataRow[] rows = m_DataSet.SymbolTable.Select(Live(condition), sort);
			if (rows.Length == 0)
				return 0;
			rows[0]["RefCount"] = (int)rows[0]["RefCount"] + 1;
			return (int)rows[0]["ID"];
		}

		// Drops a reference of the symbols that meet the condition (first: only of the first); returns
		// how many lost one.
		public int DeleteReference(string condition, bool first)
		{
			m_DataSet.HasReferences = true;
			int n = 0;
			foreach (DataRow r in m_DataSet.SymbolTable.Select("RefCount > 0 AND " + Live(condition)))
			{
				r["RefCount"] = (int)r["RefCount"] - 1;
				if (++n == 1 && first)
					break;
			}
			return n;
		}

		public int GetReferenceCount(string condition)
		{
			object o = m_DataSet.SymbolTable.Compute("SUM(RefCount)", condition);
			return o == DBNull.Value ? 0 : Convert.ToInt32(o);
		}

		List<int> Unreferenced(string filter)
		{
			if (!m_DataSet.HasReferences)
				return null;
			return m_DataSet.SymbolTable.Select("Deleted = 0 AND RefCount = 0" + filter).Select(r => (int)r["ID"]).ToList();
		}

		public List<int> GetDeleteUnusedSymbols()
		{
			return Unreferenced("");
		}

		public List<int> GetUnusedSymbolsInGroup(int group)
		{
			return Unreferenced(" AND GroupID = " + group) ?? new List<int>();
		}

		public int DeleteAllUnreferencedSymbols()
		{
			return DeleteAll(Unreferenced(""));
		}

		// Only local symbols: public and external ones may be referenced by other files.
		public int DeleteUnreferencedSymbols()
		{
			return DeleteAll(Unreferenced(" AND ScopeID = " + (int)Symbols.Scopes.LocalDeclaration));
		}

		int DeleteAll(List<int> ids)
		{
			if (ids == null)
				return 0;
			foreach (int id in ids)
				m_DataSet.SymbolTable.FindByID(id)["Deleted"] = 1;
			return ids.Count;
		}

		#endregion

		#region tags

		public int AddTag(string name, string comment, bool readOnly)
		{
			if (!m_DataSet.CheckTagName(name) || (!m_bCreateTag && m_DataSet.TagTable.Select(string.Format("Name = '{0}'", name)).Length == 0))
				return -1;
			return m_DataSet.AddTagI(name, comment, readOnly);
		}

		public bool AddSymbolToTagGroup(int id, int tag)
		{
			if (m_DataSet.SymbolTable.FindByID(id) == null || m_DataSet.TagTable.FindByID(tag) == null)
				return false;
			if (m_DataSet.TagListTable.Select(string.Format("SymbolID = {0} AND TagID = {1}", id, tag)).Length == 0)
				m_DataSet.TagListTable.Rows.Add(null, tag, id);
			return true;
		}

		public bool RemoveSymbolTags(int id)
		{
			foreach (DataRow l in m_DataSet.TagListTable.Select("SymbolID = " + id))
				m_DataSet.TagListTable.Rows.Remove(l);
			return m_DataSet.SymbolTable.FindByID(id) != null;
		}

		#endregion

		#region data block elements

		public void AddDBElement(int id, string name, int index, string comment, string initValue, string type)
		{
			m_DataSet.DBElementTable.Rows.Add(null, id, index, name, initValue, comment, type);
		}

		// An element from assignments as GetDBItemsFormatString makes them; returns its id.
		public int AddDBItem(string set)
		{
			Dictionary<string, string> a = Assignments(set);
			return a.ContainsKey("SymbolID") ? Insert(m_DataSet.DBElementTable, a) : 0;
		}

		public int AddTemplateElement(string set)
		{
			return AddDBItem(set);
		}

		public int DeleteDBItem(string condition)
		{
			DataRow[] rows = m_DataSet.DBElementTable.Select(condition);
			foreach (DataRow r in rows)
				m_DataSet.DBElementTable.Rows.Remove(r);
			return rows.Length;
		}

		// The elements that meet the condition, one per line, their fields (ID, SymbolID, Index, Name,
		// InitValue, Comment, Type) separated by tabs.
		public string GetDBItems(string condition, string sort)
		{
			StringBuilder sb = new StringBuilder();
			foreach (DataRow r in m_DataSet.DBElementTable.Select(condition, sort))
				sb.Append(string.Join("\t", r.ItemArray)).Append('\n');
			return sb.ToString();
		}

		public static string GetDBItemsFormatString()
		{
			return "SymbolID={1}, Index={2}, Name='{3}', InitValue='{4}', Comment='{5}', Type='{6}'";
		}

		// A line of GetDBItems put into the format (throws FormatException when fields are missing).
		public static string SCreateFormattedString(object format, string line)
		{
			return string.Format(format.ToString(), line.TrimEnd('\n').Split('\t').Select(s => s.Replace("'", "''")).ToArray());
		}

		// The elements of a symbol were replaced in the data set ds (other: not this database's own).
		public void UpdateDBItems(bool other, int id)
		{
			if (!other)
				m_DataSet.Modified = true;
			if (UpdateSymbolEvent != null)
				UpdateSymbolEvent(id, SymbolText(other && m_Global != null ? m_Global : m_DataSet, id));
		}

		#endregion

		#region files

		public bool OpenModule(string file)
		{
			m_DataSet.m_iLoading++;
			try
			{
				m_DataSet.Clear();
				if (File.Exists(file))
					m_DataSet.ReadXml(file, XmlReadMode.IgnoreSchema);
				m_DataSet.AcceptChanges();
				m_DataSet.FOwner = file;
				// The device the module belongs to (<folder>\<folder name>.lanverex5pc, as the project names its
				// devices) and the device's program (<device>.pcd): the cross-reference, Go To Definition, the
				// Watch Window and the controller link are given them.
				string dir = Path.GetDirectoryName(Path.GetFullPath(file)), device = Path.Combine(dir, Path.GetFileName(dir) + ".lanverex5pc");
				m_DataSet.m_sDevice = File.Exists(device) ? device : "";
				m_DataSet.m_sProject = File.Exists(device) ? Path.ChangeExtension(device, ".pcd") : "";
			}
			catch (Exception e)
			{
				AddSymbolError(0, Path.GetFileName(file), e.Message, 6403);
				return false;
			}
			finally
			{
				m_DataSet.m_iLoading--;
			}
			m_DataSet.ClearUndoRedo();
			m_DataSet.SymbolErrorTable.Clear();
			SetModified(false);
			Raise(SymbolChangedEvent, 0);
			return true;
		}

		// Saves the symbols (changesOnly: those changed since the last save, with all groups and tags)
		// as the data set's XML; returns the number of symbols written.
		public int SaveChangeList(string file, bool changesOnly)
		{
			Symbols ds = m_DataSet;
			if (changesOnly)
			{
				ds = new Symbols();
				ds.m_iLoading++;
				foreach (DataTable t in m_DataSet.Tables)
					foreach (DataRow r in t.Rows)
						if ((t != m_DataSet.SymbolTable && t != m_DataSet.DBElementTable) || m_DataSet.IsChanged((int)r[t == m_DataSet.SymbolTable ? "ID" : "SymbolID"]))
							ds.Tables[t.TableName].ImportRow(r);
			}
			ds.WriteXml(file, XmlWriteMode.IgnoreSchema);
			if (!changesOnly)
				SetModified(false);
			return ds.SymbolTable.Rows.Count;
		}

		// Takes over the symbols of a file saved by SaveChangeList: by full name, their fields and data
		// block elements; symbols that are new here are added when addNew is set.
		public bool UpdateSymbols(string file, bool addNew)
		{
			Symbols ds = new Symbols();
			ds.m_iLoading++;
			try
			{
				ds.ReadXml(file, XmlReadMode.IgnoreSchema);
			}
			catch (Exception e)
			{
				AddSymbolError(0, Path.GetFileName(file), e.Message, 6403);
				return false;
			}
			foreach (DataRow s in ds.SymbolTable.Select("Deleted = 0"))
			{
				DataRow[] rows = m_DataSet.SymbolTable.Select(string.Format("FullName = '{0}'", s["FullName"].ToString().Replace("'", "''")));
				DataRow r = rows.Length > 0 ? rows[0] : null;
				if (r == null && !addNew)
					continue;
				if (r == null)
				{
					r = m_DataSet.SymbolTable.NewRow();
					m_DataSet.SetFullName(r, s["FullName"].ToString());
				}
				foreach (string c in new string[] { "Type", "Expression", "Comment", "ScopeID", "Tags", "InitValue", "Size", "TextFormat", "Deleted" })
					if (r[c].ToString() != s[c].ToString())
						r[c] = s[c];
				if (r.RowState == DataRowState.Detached)
					m_DataSet.SymbolTable.Rows.Add(r);
				DeleteDBItem("SymbolID = " + r["ID"]);
				foreach (DataRow e in ds.DBElementTable.Select("SymbolID = " + s["ID"]))
					AddDBElement((int)r["ID"], e["Name"].ToString(), (int)e["Index"], e["Comment"].ToString(), e["InitValue"].ToString(), e["Type"].ToString());
			}
			return true;
		}

		public void ClearUndoRedoList()
		{
			m_DataSet.ClearUndoRedo();
		}

		public void LoadOptions()
		{
			if (!File.Exists(SEOptions.SEOptionFile))
				return;
			using (StreamReader r = new StreamReader(SEOptions.SEOptionFile))
				Options = (SEOptions)new XmlSerializer(typeof(SEOptions)).Deserialize(r);
			Options.Modified = false;
		}

		public void SaveOptions()
		{
			using (StreamWriter w = new StreamWriter(SEOptions.SEOptionFile))
				new XmlSerializer(typeof(SEOptions)).Serialize(w, Options);
			Options.Modified = false;
		}

		// The module of a symbol's source file; found is set when there is one.
		public string GetModuleName(string source, ref bool found)
		{
			found = !string.IsNullOrEmpty(source);
			return found ? Path.GetFileNameWithoutExtension(source) : "";
		}

		#endregion
	}
}
