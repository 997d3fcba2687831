/*
 * Drives the editor glue through its exported entry points in Module1 and Sfup52.Module1, checking
 * that symbol manager, search, message, adjust, document and archive calls reach the managed views
 * and data. Helpers build the window chain first: Pane places a view in a frame panel, SymMan
 * creates a symbol manager holding one register symbol, and ShowSymbols attaches the manager's
 * data set to a symbol view before marking it initialized. Several native objects are plain
 * OperatorNew blocks whose fields the tests set by int or byte offset, so the tests depend on the
 * layouts the glue reads. Private grid members are reached by reflection.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using ElveRo.PG5.MessageWindow;
using ElveRo.PG5.OnlineWindow;
using ElveRo.PG5.SymbolManager;
using Xunit;

namespace Tests
{
	// The editor glue (001) through its own entries, on native blocks of the host stand-in.
	public unsafe class GlueTests
	{
		// A pane of the editor's frame (a panel of the form) with the glue's view in it, the view showing ctl.
		static CWnd* Pane(Form f, CObject* view, Control ctl)
		{
			Panel p = new Panel { Dock = DockStyle.Fill };
			f.Controls.Add(p);
			// The frame pane is created over the panel with id 1, and the view then becomes its
			// child with id 0xE900 and shows ctl.
			CWnd* pane = Module1.CWnd_Create((CWnd*)Module1.OperatorNew(40), null, 1, p);
			Module1.CWnd_Create((CWnd*)view, pane, 0xE900, ctl);
			return pane;
		}

		static CSymMan* SymMan(string name)
		{
			CSymMan* s = Module1.CSymMan_Construct((CSymMan*)Module1.OperatorNew(60));
			Module1.CSymMan_Create(s, null, null);
			// The new manager holds no row that matches the condition, so the returned count of 1
			// is the row that the update adds.
			fixed (char* cond = "FullName = '" + name + "'", set = "FullName='" + name + "', Type='R', Expression='220'")
				Assert.Equal(1, Module1.CSymMan_Update(s, cond, set));
			return s;
		}

		static CObject* ShowSymbols(Form f, CSymMan* s, SymbolGrid sg, CWnd** pane)
		{
			CObject* view = Module1.SymbolView_CreateObject();
			*pane = Pane(f, view, sg);
			f.Show();
			// The data set is attached before SetInitialized. DoEvents then lets the grid fill
			// before any test reads it.
			Assert.Equal(1, Module1.CSymMan_SetViewDataSet(s, (CView*)view));
			Module1.CSymMan_SetInitialized(s);
			Application.DoEvents();
			return view;
		}

		static List<string> GridNames(SymbolGrid sg)
		{
			// gdbSyms is private, so reflection is used to read it.
			DataBoundSortGrid g = (DataBoundSortGrid)typeof(SymbolGrid).GetField("gdbSyms", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(sg);
			int c = g.Model.NameToColIndex("Name");
			// Model rows are numbered from 1, and RowCount is the last row.
			return Enumerable.Range(1, g.Model.RowCount).Select(r => g[r, c].Text).ToList();
		}

		[Fact]
		public void SymbolsOfTheSymManReachTheGridOfTheSymbolView()
		{
			string file = Path.Combine(Path.GetTempPath(), "i12-glue.sy5");
			CSymMan* b = SymMan("Other");
			fixed (char* path = file)
			{
				// A second manager saves "Pump.Flow" to a file, and manager b, which only holds
				// "Other", opens that file as a module.
				Module1.CSymMan_SaveChangeList(SymMan("Pump.Flow"), path);
				Assert.True(Module1.CSymMan_OpenModule(b, path));
			}
			using (Form f = new Form())
			{
				SymbolGrid sg = new SymbolGrid();
				CWnd* pane;
				ShowSymbols(f, b, sg, &pane);
				// The first grid row is skipped. The group "Pump" and its symbol "Flow" then
				// follow as separate rows.
				Assert.Equal(new[] { "Pump", "Flow" }, GridNames(sg).Skip(1).Take(2));
			}
		}

		[Fact]
		public void EditorCommandsOfTheSymbolManagerReachTheGrid()
		{
			CSymMan* s = SymMan("Pump");
			using (Form f = new Form())
			{
				SymbolGrid sg = new SymbolGrid();
				// The pane pointer is written into this block at int index 8, and the same block
				// is then passed as the manager, so the commands find their view through that
				// slot.
				int* m = (int*)Module1.OperatorNew(44);
				ShowSymbols(f, s, sg, (CWnd**)(m + 8));
				CSymbolManager* mgr = (CSymbolManager*)m;
				Module1.SelectAll(mgr);
				// The bitwise and is 1 only when both CanCopy and CanDelete answer 1 after
				// SelectAll.
				Assert.Equal(1, Module1.CanCopy(mgr) & Module1.CanDelete(mgr));
				Module1.Delete(mgr);
				// DoEvents lets the delete reach the symbol data before the count is read.
				Application.DoEvents();
				Assert.Equal(0, Module1.CSymMan_GetSymbolCount(s));
				sg.SetFocus();
				// Undo, issued with the grid focused, brings the count back from 0 to 1.
				Module1.Undo(mgr);
				Assert.Equal(1, Module1.CSymMan_GetSymbolCount(s));
			}
		}

		// Symbol References of the grid is a request to the host (the editor lists the symbol's uses).
		[Fact]
		public void SymbolReferencesOfTheGridReachTheHost()
		{
			CSymMan* s = SymMan("Pump.Flow");
			using (Form f = new Form())
			{
				SymbolGrid sg = new SymbolGrid();
				CWnd* pane;
				ShowSymbols(f, s, sg, &pane);
				DataBoundSortGrid g = (DataBoundSortGrid)typeof(SymbolGrid).GetField("gdbSyms", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(sg);
				// The grid row is the list index plus one, because GridNames starts at model row
				// 1.
				int row = GridNames(sg).IndexOf("Flow") + 1, shown = 0;
				g.CurrentCell.MoveTo(row, g.Model.NameToColIndex("Name"));
				// ReferenceShown captures the id that the host is asked to show. It is cleared
				// after the click so that later tests do not write into this closure.
				CSymbolDB.ReferenceShown = (id, text) => shown = id;
				((ToolStripItem)typeof(SymbolGrid).GetField("mnusymbolReferences", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(sg)).PerformClick();
				CSymbolDB.ReferenceShown = null;
				// The id sent to the host equals the ID column of the row that was selected.
				Assert.Equal(g.GetDataRow(row)["ID"], shown);
			}
		}

		[Fact]
		public void UnusedSymbolsOfTheGroupJoinTheListOnce()
		{
			CSymMan* s = SymMan("Pump.A");
			// This block serves as the CIntList. Afterwards list[3] is read as the element count
			// and list[1] as the first node, whose third int holds the value.
			int* list = (int*)Module1.OperatorNew(24);
			fixed (char* cond = "FullName = 'Pump.B'", set = "FullName='Pump.B', Type='R'", used = "FullName = 'Pump.A'", none = "")
			{
				Module1.CSymMan_Update(s, cond, set);
				// "Pump.A" is marked as referenced, and the value returned is what
				// GetUnusedSymbols takes next.
				int a = Module1.CSymMan_UpdateReference(s, used, none);
				Module1.CSymMan_GetUnusedSymbols(s, a, (CIntList*)list);
				// The same list is filled twice. The single entry shows that a symbol already in
				// the list is not added again.
				Module1.CSymMan_GetUnusedSymbols(s, a, (CIntList*)list);
			}
			Assert.Equal(1, list[3]);
			// The value 2 identifies "Pump.B", the symbol that was never referenced.
			Assert.Equal(2, ((int*)list[1])[2]);
		}

		static int Check(int* reg, string text)
		{
			fixed (char* t = text)
				return Module1.CSearchReg_CheckString((CSearchReg*)reg, t);
		}

		[Fact]
		public void SearchGlueMatchesWithItsOptions()
		{
			int* reg = (int*)Module1.OperatorNew(8);
			// While the second int of reg is still empty, CheckString reports no match.
			Assert.Equal(0, Check(reg, "Motor"));
			CRegSearch* search = (CRegSearch*)Module1.OperatorNew(8);
			// The search object is stored in the second int of reg, which is where CheckString
			// reaches it.
			reg[1] = (int)search;
			Module1.SearchClassRoot_Init((SearchClassRoot*)((byte*)search + 4));
			fixed (char* text = "motor", none = "")
			{
				// With both flags set to 1, "motor" matches "Conveyor.Motor" but not
				// "Conveyor.Motors", which fits a case-insensitive whole-word match. With both
				// flags at 0, it misses "Motor" but matches "motors", which fits a case-sensitive
				// partial match.
				Module1.CRegSearch_Init(search, text, none, 1, 1);
				Assert.Equal("10", "" + Check(reg, "Conveyor.Motor") + Check(reg, "Conveyor.Motors"));
				Module1.CRegSearch_Init(search, text, none, 0, 0);
				Assert.Equal("01", "" + Check(reg, "Conveyor.Motor") + Check(reg, "Conveyor.motors"));
			}
		}
		[Fact]
		public void LastWin32ErrorBecomesHResultException()
		{
			Sfup52.Module1.LastError = 5;
			// Win32 error 5 becomes a COleException whose HRESULT wraps it as 0x80070005. Error 14
			// (out of memory) becomes a CMemoryException instead.
			Assert.Equal(unchecked((int)0x80070005), Assert.Throws<COleException>(() => Sfup52.Module1.ThrowLastWin32Error()).m_sc);
			Sfup52.Module1.LastError = 14;
			Assert.Throws<CMemoryException>(() => Sfup52.Module1.ThrowLastWin32Error());
		}

		[Theory]
		[InlineData(0x42001, 30)]
		[InlineData(0x220591, 28)]
		[InlineData(0x250990, 26)]
		[InlineData(0x42003, 0)]
		public void DatabaseVersionGivesSizeCode(int version, int size)
		{
			int* db = stackalloc int[16];
			// Presetting db[13] to 99 shows whether SetDatabaseVersion overwrote it. An unknown
			// version writes 0 there and also stores 0 as the version in db[12].
			db[13] = 99;
			Module1.SetDatabaseVersion((CSymDataBase*)db, version);
			Assert.Equal(size, db[13]);
			Assert.Equal(size == 0 ? 0 : version, db[12]);
		}

		[Fact]
		public void MessagesReachTheListThroughTheManager()
		{
			MsgWnd wnd = new MsgWnd();
			// Here the frame pane has no control, and the message view is created as its child.
			CWnd* pane = Module1.CWnd_Create((CWnd*)Module1.OperatorNew(40), null, 1, null);
			Module1.CWnd_Create((CWnd*)Sfup52.Module1.CreateMessageView(), pane, 0xE900, wnd);
			CMessageManager* m = (CMessageManager*)Module1.OperatorNew(4);
			Assert.True(Sfup52.Module1.AttachMessageView(m, pane, 1));
			fixed (char* text = "bad value", key = "k1", none = "")
			{
				// The second add reuses the key "k1". Removing by that key succeeds once and then
				// returns 0, and the list ends up empty.
				Assert.Equal(0, Sfup52.Module1.AddMessage(m, pane, 0, text, 7, none, none, 0, key));
				Assert.Equal(1, Sfup52.Module1.AddMessage(m, pane, 1, text, 8, none, none, 0, key));
				Assert.Equal(1, Sfup52.Module1.RemoveMessage(m, pane, key));
				Assert.Equal(0, Sfup52.Module1.RemoveMessage(m, pane, key));
			}
			Assert.Equal(0, ((ListView)wnd.Controls[0]).Items.Count);
		}
		[Fact]
		public void FindViewListsMatchesAndActivatedLinesReachTheManager()
		{
			MsgWnd wnd = new MsgWnd();
			using Form f = new Form();
			CWnd* pane = Pane(f, Sfup52.Module1.CreateFindView(), wnd);
			f.Show();
			CMessageManager* m = (CMessageManager*)Module1.OperatorNew(4);
			Assert.True(Sfup52.Module1.AttachMessageView(m, pane, 0));
			int data = 0;
			// ManagerNotified records the data value passed with an activated line, and 42 is the
			// value given to AddMessage.
			Module1.ManagerNotified = (d, id) => data = d;
			fixed (char* text = "Pump.Flow", none = "")
				Assert.Equal(0, Sfup52.Module1.AddMessage(m, pane, 2, text, 0, none, none, 42, none));
			ListView list = (ListView)wnd.Controls[0];
			Assert.Equal(3, list.Columns.Count);
			list.Items[0].Selected = true;
			// OnItemActivate is protected, so reflection raises the activation that a double-click
			// would.
			typeof(ListView).GetMethod("OnItemActivate", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(list, new object[] { EventArgs.Empty });
			Module1.ManagerNotified = null;
			Assert.Equal(42, data);
		}

		[Fact]
		public void AdjustValuesAndEditCommandsReachTheAdjustList()
		{
			using (Form f = new Form())
			{
				AdjustWnd wnd = new AdjustWnd();
				CObject* view = Sfup52.Module1.CreateAdjustView();
				Pane(f, view, wnd);
				f.Show();
				CAdjustManager* m = (CAdjustManager*)Module1.OperatorNew((uint)sizeof(CAdjustManager));
				// The manager points at the view, and the view is given the manager, so both
				// directions are wired before any constraint is added.
				m->m_pCtrl = (CWnd*)view;
				Sfup52.Module1.SetAdjustManager((CAdjustView*)view, (CObject*)m);
				CFBox* box = (CFBox*)Module1.OperatorNew(8);
				fixed (char* none = "", k = "K 5")
				{
					Assert.Equal(0, Sfup52.Module1.AddConstraint(m, box, 0, 100, none));
					Assert.Equal(1, Sfup52.Module1.AddConstraint(m, box, 1, 0, k));
					Assert.Equal(1, Sfup52.Module1.AddConstraint(m, box, 1, 7, none));
				}
				DataGridView g = (DataGridView)wnd.Controls[0];
				// After the two adds with index 1, grid row 1 shows "7", the value from the later
				// call.
				Assert.Equal("7", g.Rows[1].Cells[2].Value);
				Sfup52.Module1.SetOnline(m, 1);
				// Going online enables the first item of the grid's context menu.
				Assert.True(g.ContextMenuStrip.Items[0].Enabled);
				g.ClearSelection();
				g.Rows[0].Selected = true;
				Sfup52.Module1.SetReadOnly(m, 1);
				// While the list is read-only, CanDelete answers 0. Delete is only issued after
				// read-only is cleared again.
				Assert.Equal(0, Sfup52.Module1.CanDelete(m));
				Sfup52.Module1.SetReadOnly(m, 0);
				Sfup52.Module1.Delete(m);
				Assert.Equal(1, g.Rows.Count);
			}
		}

		[Fact]
		public void SymbolFieldsAndFuplaTypeCountsOfTheDocument()
		{
			char* sym = (char*)Module1.OperatorNew(612);
			fixed (char* n = "Pump.Flow", c = "flow", v = "220")
			{
				Module1.AssignName(n, (tagSymbol*)sym);
				Module1.SetComment(c, (tagSymbol*)sym);
				Module1.SetValue(v, (tagSymbol*)sym);
			}
			// The symbol record is a char block with fields 81 chars apart: the name at 0, the
			// comment at 81 and the value at 162.
			Assert.Equal("Pump.Flow|flow|220", new string(sym) + "|" + new string(sym + 81) + "|" + new string(sym + 162));
			CSymDataBase* doc = (CSymDataBase*)Module1.OperatorNew(200);
			foreach (string name in new[] { "Timer", "Counter" })
			{
				// Each FUPLA type entry holds a CString name at int 1 and a count of 2 at int 2.
				// It is appended to the int list at byte 152 of the document.
				int* t = (int*)Module1.OperatorNew(12);
				fixed (char* n = name)
					Module1.CString_Assign((ATL.CStringW*)(t + 1), n);
				t[2] = 2;
				Module1.IntList_AddTail((CIntList*)((byte*)doc + 152), (int)t);
			}
			fixed (char* timer = "Timer", counter = "Counter")
			{
				// Counter starts at 2. One delete leaves 1, a second leaves 0 while Timer keeps 2,
				// and a further delete at 0 returns 0.
				Assert.Equal(1, Module1.DeleteFUPLAIndex(doc, counter));
				Assert.Equal(1, Module1.GetFUPLAIndex(doc, counter));
				Module1.DeleteFUPLAIndex(doc, counter);
				Assert.Equal("02", "" + Module1.GetFUPLAIndex(doc, counter) + Module1.GetFUPLAIndex(doc, timer));
				Assert.Equal(0, Module1.DeleteFUPLAIndex(doc, counter));
			}
		}

		[Fact]
		public void IntArraysGoThroughTheArchiveAndAShortReadThrows()
		{
			int* data = (int*)Module1.OperatorNew(24);
			data[0] = 7;
			data[2] = 9;
			CArchive* ar = (CArchive*)Module1.OperatorNew(28);
			ar->m_lpBuf = (int)Module1.OperatorNew(12);
			ar->m_nBufSize = 12;
			Module1.SerializeElements_Int(ar, data, 3);
			// The three ints were written into the 12-byte buffer. The position is reset and mode
			// 1 (load) reads them back into data+3.
			ar->m_nPos = 0;
			ar->m_nMode = 1;
			Module1.SerializeElements_Int(ar, data + 3, 3);
			Assert.Equal(9, data[5]);
			// The buffer is used up, so reading one more int throws a CArchiveException with cause
			// 3, which is endOfFile in MFC.
			Assert.Equal(3, Assert.Throws<CArchiveException>(() => Module1.SerializeElements_Int(ar, data, 1)).m_cause);
		}

		[Theory]
		[InlineData(9, 1)]
		[InlineData(65, 0)]
		public void KeysTheFrameMustNotTakeGoStraightToTheSymbolView(int key, int taken)
		{
			int* msg = (int*)Module1.OperatorNew(28);
			// 0x100 is WM_KEYDOWN. Tab (9) is taken by the view and returns 1, while 'A' (65)
			// returns 0.
			msg[1] = 0x100;
			msg[2] = key;
			Assert.Equal(taken, Module1.PreTranslateMessage((CSymbolView*)Module1.SymbolView_CreateObject(), (tagMSG*)msg));
		}
	}
}
