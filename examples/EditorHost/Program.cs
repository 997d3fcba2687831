// The controller editor's part: the MFC program that hosts the glue (001) and the symbol manager (003) is not rebuilt
// here. This example makes the native objects the editor would, through the host stand-in of stubs/Host (its blocks
// come from memory mapped below 4 GB, as the glue keeps pointers and GC handles in 32-bit slots), and calls the glue's
// own entries. Start: EditorHost.exe <symbol file>
using System;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using ElveRo.PG5.MessageWindow;
using ElveRo.PG5.OnlineWindow;
using ElveRo.PG5.SymbolManager;
using Glue = Sfup52.Module1;

static unsafe class Program
{
	static CSymbolManager* s_symMgr;
	static CSymMan* s_symMan;
	static CMessageManager* s_msgMgr;
	static CAdjustManager* s_adjMgr;
	static CWnd* s_msgPane, s_findPane;
	static string s_module;

	// A native wide string (never freed, as the editor's own would live with their objects).
	static char* W(string s)
	{
		char* p = (char*)Module1.OperatorNew((uint)s.Length * 2 + 2);
		for (int i = 0; i < s.Length; i++)
			p[i] = s[i];
		return p;
	}

	// A pane of the main frame (a panel of the form) and the glue's view in it, whose control the pane shows.
	static CWnd* View(CWnd* frame, Control panel, CObject* view, Control ctl)
	{
		CWnd* pane = Module1.CWnd_Create((CWnd*)Module1.OperatorNew(40), frame, 0, panel);
		ctl.Dock = DockStyle.Fill;
		Module1.CWnd_Create((CWnd*)view, pane, 0xE900, ctl);
		return pane;
	}

	static int Message(CWnd* pane, int type, string text, int data, string key)
		=> Glue.AddMessage(s_msgMgr, pane, type, W(text), 0, W(s_module), W("Symbols"), data, W(key));

	static void Find(string text)
	{
		CSearchReg* reg = (CSearchReg*)Module1.OperatorNew(8);
		CRegSearch* search = (CRegSearch*)Module1.OperatorNew(8);
		*(int*)((byte*)reg + 4) = (int)search;
		Module1.SearchClassRoot_Init((SearchClassRoot*)((byte*)search + 4));
		Module1.CRegSearch_Init(search, W(text), W(""), 1, 0);
		Glue.ClearMessages(s_msgMgr, s_findPane, null);
		foreach (DataRow r in Module1.SymbolDataBaseRoot_Get((SymbolDataBaseRoot*)(*(int*)((byte*)s_symMan + 20) + 12)).GetDataSet().SymbolTable.Select("Deleted = 0"))
			if (Module1.CSearchReg_CheckString(reg, W(r["FullName"].ToString())) != 0)
				Message(s_findPane, 2, r["FullName"] + "  " + r["Type"] + " " + r["Expression"], (int)r["ID"], r["ID"].ToString());
	}

	[STAThread]
	static void Main(string[] args)
	{
		s_module = Path.GetFileName(args[0]);
		Form form = new Form { Text = "Editor host - " + s_module, Size = new Size(1000, 720) };
		Panel symPanel = new Panel { Dock = DockStyle.Fill };
		TabControl tabs = new TabControl { Dock = DockStyle.Bottom, Height = 240 };
		TabPage msgPage = new TabPage("Messages"), findPage = new TabPage("Find"), adjPage = new TabPage("Adjust");
		tabs.TabPages.AddRange(new TabPage[] { msgPage, findPage, adjPage });
		MenuStrip menu = new MenuStrip();
		ToolStripTextBox findBox = new ToolStripTextBox { Text = "pump" };
		form.Controls.AddRange(new Control[] { symPanel, tabs, menu });
		form.MainMenuStrip = menu;
		form.Show();

		// The main frame and its views: symbol grid, message list, find list, adjust list.
		CWnd* frame = Module1.MainWnd = Module1.CWnd_Create((CWnd*)Module1.OperatorNew(9732), null, 0, null);
		CObject* symView = Module1.SymbolView_CreateObject();
		SymbolGrid grid = new SymbolGrid();
		CWnd* symPane = View(frame, symPanel, symView, grid);
		Module1.OnInitialUpdate((CSymbolView*)symView);
		s_msgPane = View(frame, msgPage, Glue.CreateMessageView(), new MsgWnd());
		s_findPane = View(frame, findPage, Glue.CreateFindView(), new MsgWnd());
		CObject* adjView = Glue.CreateAdjustView();
		View(frame, adjPage, adjView, new AdjustWnd());
		Glue.OnAdjustViewInitialUpdate((CAdjustView*)adjView);

		// The message manager: errors of the data base go to the message list; an activated line selects its symbol.
		s_msgMgr = (CMessageManager*)Module1.OperatorNew(4);
		Glue.AttachMessageView(s_msgMgr, s_msgPane, 1);
		Glue.AttachMessageView(s_msgMgr, s_findPane, 0);
		CSymbolDB.ErrorReceived = (key, text) => Message(s_msgPane, 0, text, int.Parse(key), key);
		CSymbolDB.ErrorDeleted = key => Glue.RemoveMessage(s_msgMgr, s_msgPane, W(key));
		Module1.ManagerNotified = (data, id) => Module1.CSymMan_SelectSymbolError(s_symMan, data);

		// The symbol manager (+4 main frame, +8 its CSymMan, +32 the pane of the symbol view) and its data base.
		s_symMgr = (CSymbolManager*)Module1.OperatorNew(44);
		((int*)s_symMgr)[1] = (int)frame;
		((int*)s_symMgr)[8] = (int)symPane;
		Module1.SetManager((CSymbolView*)symView, (CObject*)s_symMgr);
		s_symMan = Module1.CSymMan_Construct((CSymMan*)Module1.OperatorNew(60));
		((int*)s_symMgr)[2] = (int)s_symMan;
		Module1.CSymMan_Create(s_symMan, null, W("{0} {1} {2} ;{3}"));
		bool opened = Module1.CSymMan_OpenModule(s_symMan, W(Path.GetFullPath(args[0])));

		// The document: its version, the FUPLA types its blocks use, and a symbol it declares, added through the CSymMan.
		CSymDataBase* doc = (CSymDataBase*)Module1.OperatorNew(200);
		((int*)doc)[1] = (int)s_symMan;
		Module1.SetDatabaseVersion(doc, 0x42002);
		foreach (string type in new[] { "Timer", "Timer", "Counter" })
			if (Module1.GetFUPLAIndex(doc, W(type)) == 0)
			{
				int* t = (int*)Module1.OperatorNew(12);
				Module1.CString_Assign((ATL.CStringW*)(t + 1), W(type));
				t[2] = type == "Timer" ? 2 : 1;
				Module1.IntList_AddTail((CIntList*)((byte*)doc + 152), (int)t);
			}
		Module1.DeleteFUPLAIndex(doc, W("Timer"));
		tagSymbol* sym = (tagSymbol*)Module1.OperatorNew(612);
		Module1.AssignName(W("Pump.Flow"), sym);
		Module1.SetComment(W("flow meter"), sym);
		Module1.SetValue(W("220"), sym);
		string name = new string((char*)sym), comment = new string((char*)sym + 81), value = new string((char*)sym + 162);
		int added = Module1.CSymMan_Update(s_symMan, W("FullName = '" + name + "'"), W("FullName='" + name + "', Type='R', Expression='" + value + "', Comment='" + comment + "'"));
		Message(s_msgPane, 2, string.Format("Document: version 0x42002 -> size code {0}; FUPLA Timer used {1}, Counter {2}; {3} added: {4}",
			((int*)doc)[13], Module1.GetFUPLAIndex(doc, W("Timer")), Module1.GetFUPLAIndex(doc, W("Counter")), name, added), 0, "doc");
		// The symbols its blocks use, each use reported to the symbol manager as a reference (so it knows the unused ones);
		// Symbol References lists a symbol's uses in the find list.
		string[][] uses = { new[] { "Block 1", "Conveyor.MotorOn" }, new[] { "Block 1", "Conveyor.Speed" }, new[] { "Block 2", "Pump.Flow" }, new[] { "Block 2", "Conveyor.MotorOn" }, new[] { "Block 3", "Delay" } };
		foreach (string[] u in uses)
			Module1.CSymMan_UpdateReference(s_symMan, W("FullName = '" + u[1] + "'"), W(""));
		CSymbolDB.ReferenceShown = (id, text) =>
		{
			Glue.ClearMessages(s_msgMgr, s_findPane, null);
			foreach (string[] u in uses.Where(u => text.StartsWith(u[1] + " ")))
				Message(s_findPane, 2, u[0] + ": " + text, id, u[0]);
			tabs.SelectedTab = findPage;
		};

		// The document's symbols shown in the symbol view, and checked.
		Module1.CSymMan_SetViewDataSet(s_symMan, (CView*)symView);
		Module1.CSymMan_AddViewHandler(s_symMan, (CView*)symView);
		Module1.CSymMan_SetInitialized(s_symMan);
		int errors = Module1.CSymMan_CheckSymbols(s_symMan);
		Message(s_msgPane, 2, string.Format("Opened: {0}, {1} symbols, errors: {2}", opened, Module1.CSymMan_GetSymbolCount(s_symMan), errors), 0, "open");
		Find(findBox.Text);

		// The adjust manager with two values of a block (its adjust variables chained from the block).
		s_adjMgr = (CAdjustManager*)Module1.OperatorNew((uint)sizeof(CAdjustManager));
		s_adjMgr->m_pCtrl = (CWnd*)adjView;
		Glue.SetAdjustManager((CAdjustView*)adjView, (CObject*)s_adjMgr);
		CFBox* fbox = (CFBox*)Module1.OperatorNew((uint)sizeof(CFBox));
		fbox->m_pFirstVar = (CFB_ADJUST_VAR*)Module1.OperatorNew((uint)sizeof(CFB_ADJUST_VAR));
		fbox->m_pFirstVar->pNextVar = (CFB_ADJUST_VAR*)Module1.OperatorNew((uint)sizeof(CFB_ADJUST_VAR));
		Glue.AddConstraint(s_adjMgr, fbox, 0, 100, W(""));
		Glue.AddConstraint(s_adjMgr, fbox, 1, 0, W("K 5"));
		Glue.SetReadOnly(s_adjMgr, 0);
		// Going online (connection 1): the adjust values and the symbol manager (Edit Data).
		void Online(int on) { Glue.SetOnline(s_adjMgr, on); Module1.CSymMan_SetOnline(s_symMan, on, 1); }
		Online(1);

		// Saving as the editor does: the symbols checked, then written to the module's file (File > Save, or when closing after asking).
		void Save()
		{
			int errors = Module1.CSymMan_CheckSymbols(s_symMan);
			Module1.CSymMan_SaveChangeList(s_symMan, W(Path.GetFullPath(args[0])));
			Message(s_msgPane, 2, string.Format("Saved: {0} symbols, errors: {1}", Module1.CSymMan_GetSymbolCount(s_symMan), errors), 0, "save");
		}
		form.FormClosing += (s, e) =>
		{
			DialogResult r = Module1.CSymMan_IsModified(s_symMan) == 0 ? DialogResult.No : MessageBox.Show(form, "Save the changes of " + s_module + "?", form.Text, MessageBoxButtons.YesNoCancel);
			if (r == DialogResult.Yes)
				Save();
			e.Cancel = r == DialogResult.Cancel;
		};

		// The editor's menus: edit commands go to the adjust list when it has the focus, else to the symbol manager.
		ToolStripMenuItem file = new ToolStripMenuItem("File"), edit = new ToolStripMenuItem("Edit"), messages = new ToolStripMenuItem("Messages"), online = new ToolStripMenuItem("Online");
		void Add(string text, Action sym, Func<int> canSym, Action adj = null, Func<int> canAdj = null)
		{
			ToolStripMenuItem item = new ToolStripMenuItem(text, null, (s, e) => { if (adj != null && Glue.HasAdjustFocus(s_adjMgr) != 0) adj(); else sym(); });
			edit.DropDownOpening += (s, e) => item.Enabled = Glue.HasAdjustFocus(s_adjMgr) != 0 ? canAdj != null && canAdj() != 0 : canSym == null || canSym() != 0;
			edit.DropDownItems.Add(item);
		}
		Add("Undo", () => Module1.Undo(s_symMgr), null);
		Add("Redo", () => Module1.Redo(s_symMgr), null);
		Add("Cut", () => Module1.Cut(s_symMgr), () => Module1.CanCopy(s_symMgr) & Module1.CanDelete(s_symMgr), () => Glue.Cut(s_adjMgr), () => Glue.CanDelete(s_adjMgr));
		Add("Copy", () => Module1.Copy(s_symMgr), () => Module1.CanCopy(s_symMgr), () => Glue.Copy(s_adjMgr), () => Glue.CanCopy(s_adjMgr));
		Add("Paste", () => Module1.Paste(s_symMgr), () => Module1.CanPaste(s_symMgr), () => Glue.Paste(s_adjMgr), () => Glue.CanPaste(s_adjMgr));
		Add("Delete", () => Module1.Delete(s_symMgr), () => Module1.CanDelete(s_symMgr), () => Glue.Delete(s_adjMgr), () => Glue.CanDelete(s_adjMgr));
		Add("Select All", () => Module1.SelectAll(s_symMgr), () => Module1.CanSelectAll(s_symMgr));
		Add("Goto Definition", () => Module1.GotoDefinition(s_symMgr), () => Module1.CanGotoDef(s_symMgr));
		Add("Replace...", () => Module1.ShowReplaceDlg(s_symMgr), null);
		// Address mode (its address range definition, clear and assign address); leaving it, the grid is made editable again.
		void AddressMode(bool on)
		{
			grid.SetAddressMode(on);
			if (!on)
			{
				grid.ReadOnly = false;
				grid.Filter.Editable = true;
			}
		}
		edit.DropDownItems.Add(new ToolStripMenuItem("Address Mode", null, (s, e) => AddressMode(((ToolStripMenuItem)s).Checked)) { CheckOnClick = true });
		file.DropDownItems.Add(new ToolStripMenuItem("Save", null, (s, e) => Save(), Keys.Control | Keys.S));
		messages.DropDownItems.Add("Select All", null, (s, e) => Glue.SelectAllMessages(s_msgMgr, s_msgPane));
		messages.DropDownItems.Add("Clear", null, (s, e) => Glue.ClearMessages(s_msgMgr, s_msgPane, null));
		online.DropDownItems.Add(new ToolStripMenuItem("Online", null, (s, e) => Online(((ToolStripMenuItem)s).Checked ? 1 : 0)) { CheckOnClick = true, Checked = true });
		online.DropDownItems.Add(new ToolStripMenuItem("Read Only", null, (s, e) => Glue.SetReadOnly(s_adjMgr, ((ToolStripMenuItem)s).Checked ? 1 : 0)) { CheckOnClick = true });
		menu.Items.AddRange(new ToolStripItem[] { file, edit, messages, online, findBox, new ToolStripMenuItem("Find", null, (s, e) => { Find(findBox.Text); tabs.SelectedTab = findPage; }) });
		form.FormClosed += (s, e) => Module1.CSymMan_RemoveViewHandler(s_symMan, (CView*)symView);
		Application.Run(form);
	}
}
