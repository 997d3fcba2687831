// Stand-in for the CRT, Win32, MFC, Codejock and editor-native functions the glue's global Module1 calls; native blocks come from memory mapped below 4 GB, since the glue keeps pointers and GC handles in 32-bit slots.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Microsoft.VisualC.MFC;

[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("EditorHost")]

internal partial class Module1
{
	[DllImport("libc")]
	static extern unsafe byte* mmap(void* addr, UIntPtr len, int prot, int flags, int fd, IntPtr off);

	static unsafe byte* s_next;

	// operator new: a zeroed block with its size 16 bytes before it; blocks are never reused.
	internal static unsafe void* OperatorNew(uint n)
	{
		if (s_next == null)
			s_next = mmap((void*)0x20000000, (UIntPtr)(256u << 20), 3, 0x22, -1, IntPtr.Zero);
		byte* p = s_next + 16;
		*(uint*)s_next = n;
		s_next = p + ((n + 23) & ~15u);
		return p;
	}

	internal static unsafe void* @new(uint n) => OperatorNew(n);
	internal static unsafe void* OperatorNewArray(uint n) => OperatorNew(n);
	/// <summary>
	/// Frees nothing, unlike the C++ runtime's operator delete, which returns the block to the
	/// heap.
	/// </summary>
	internal static unsafe void OperatorDelete(void* p) { }
	internal static unsafe void OperatorDeleteArray(void* p) { }
	internal static unsafe void delete(void* p) { }
	internal static unsafe void ___CxxCallUnwindDelDtor(delegate*<void*, void> f, void* p) => f(p);
	internal static void unalloc_proxy(int blocks) { }

	internal static unsafe void wcsncpy(char* d, char* s, uint n)
	{
		uint i = 0;
		for (; i < n && s[i] != '\0'; i++)
			d[i] = s[i];
		for (; i < n; i++)
			d[i] = '\0';
	}

	internal static unsafe void wmemcpy(char* d, char* s, uint n)
	{
		for (uint i = 0; i < n; i++)
			d[i] = s[i];
	}

	internal static void AfxThrowInvalidArgException() { throw new CInvalidArgException(); }
	/// <summary>
	/// The name argument is dropped here, while MFC's AfxThrowArchiveException keeps it in the
	/// exception's m_strFileName.
	/// </summary>
	internal static void AfxThrowArchiveException(int cause, int name) { throw new CArchiveException(cause); }

	/// <summary>
	/// No check of m_nBufSize or of the load bit; MFC's CArchive::Write throws on a loading archive
	/// and flushes a full buffer to its file.
	/// </summary>
	internal static unsafe void ArchiveWrite(CArchive* ar, void* p, uint n)
	{
		Buffer.MemoryCopy(p, (byte*)ar->m_lpBuf + ar->m_nPos, n, n);
		ar->m_nPos += (int)n;
	}

	/// <summary>
	/// Stops at the end of the memory block and returns the shorter count, where MFC's
	/// CArchive::Read refills its buffer from the file.
	/// </summary>
	internal static unsafe uint ArchiveRead(CArchive* ar, void* p, uint n)
	{
		uint k = Math.Min(n, (uint)(ar->m_nBufSize - ar->m_nPos));
		Buffer.MemoryCopy((byte*)ar->m_lpBuf + ar->m_nPos, p, k, k);
		ar->m_nPos += (int)k;
		return k;
	}

	// CStringW
	static unsafe char* s_empty;

	internal static unsafe void CString_Assign(ATL.CStringW* s, char* v)
	{
		int n = new string(v).Length + 1;
		char* b = (char*)OperatorNew((uint)n * 2);
		wmemcpy(b, v, (uint)n);
		*(int*)s = (int)b;
	}

	internal static unsafe char* CSimpleString_GetString(ATL.CSimpleStringW* s) => *(int*)s != 0 ? (char*)*(int*)s : s_empty != null ? s_empty : (s_empty = (char*)OperatorNew(2));
	internal static unsafe char* CString_GetString(ATL.CSimpleStringW* s) => CSimpleString_GetString(s);
	internal static unsafe int CSimpleString_GetLength(ATL.CSimpleStringW* s) => new string(CSimpleString_GetString(s)).Length;
	internal static unsafe bool CSimpleString_IsEmpty(ATL.CSimpleStringW* s) => CSimpleString_GetLength(s) == 0;
	internal static unsafe int CString_Compare(ATL.CStringW* s, char* v) => string.CompareOrdinal(new string(CSimpleString_GetString((ATL.CSimpleStringW*)s)), new string(v));
	/// <summary>
	/// Only clears the slot and keeps the string's memory, while ATL's CStringW destructor releases
	/// its data.
	/// </summary>
	internal static unsafe void CString_Destroy(ATL.CStringW* s) { *(int*)s = 0; }

	// CList: +4 head, +8 tail, +12 count; a node: +0 next, +4 prev, +8 data.
	internal static unsafe __POSITION* IntList_Find(CIntList* l, int v, __POSITION* after)
	{
		for (int n = after == null ? ((int*)l)[1] : *(int*)after; n != 0; n = *(int*)n)
			if (((int*)n)[2] == v)
				return (__POSITION*)n;
		return null;
	}

	internal static unsafe void IntList_AddTail(CIntList* l, int v)
	{
		int* n = (int*)OperatorNew(12);
		int* list = (int*)l;
		n[1] = list[2];
		n[2] = v;
		if (n[1] != 0)
			*(int*)n[1] = (int)n;
		else
			list[1] = (int)n;
		list[2] = (int)n;
		list[3]++;
	}

	/// <summary>
	/// Zeroes head, tail and count only; MFC's CList::RemoveAll also destroys each element and
	/// frees the nodes.
	/// </summary>
	static unsafe void ListRemoveAll(int* list) { list[1] = list[2] = list[3] = 0; }
	internal static unsafe void FuplaTypeList_RemoveAll(FuplaTypeList* l) => ListRemoveAll((int*)l);
	internal static unsafe void SymCheckList_RemoveAll(SymCheckList* l) => ListRemoveAll((int*)l);

	internal static unsafe void FuplaTypeList_RemoveAt(FuplaTypeList* l, __POSITION* pos)
	{
		int* list = (int*)l, n = (int*)pos;
		if (n[1] != 0)
			*(int*)n[1] = n[0];
		else
			list[1] = n[0];
		if (n[0] != 0)
			((int*)n[0])[1] = n[1];
		else
			list[2] = n[1];
		list[3]--;
	}

	// Windows: hwnd -> CWnd*, parent hwnd, child id, hosted control.
	class Wnd { internal int p, parent, id; internal Control ctl; }
	static readonly Dictionary<int, Wnd> s_wnds = new Dictionary<int, Wnd>();
	static int s_lastHwnd = 0x10000;
	internal static unsafe CWnd* MainWnd;

	// CWnd::Create, and for a CWinFormsView with a control, the control site at +236.
	internal static unsafe CWnd* CWnd_Create(CWnd* w, CWnd* parent, int id, Control ctl)
	{
		Wnd pw = null;
		int h = s_lastHwnd += 4;
		s_wnds[h] = new Wnd { p = (int)w, parent = parent == null ? 0 : (int)parent->m_hWnd, id = id, ctl = ctl };
		w->m_hWnd = (HWND__*)h;
		if (ctl != null)
		{
			CWinFormsControlSite* site = (CWinFormsControlSite*)OperatorNew(4);
			*(int*)&site->m_wfwrapper = (int)(IntPtr)GCHandle.Alloc(new CWinFormsEventsHelper { m_pControl = ctl });
			*(int*)((byte*)w + 236) = (int)site;
			if (parent != null && s_wnds.TryGetValue((int)parent->m_hWnd, out pw) && pw.ctl != null)
				pw.ctl.Controls.Add(ctl);
		}
		return w;
	}

	/// <summary>
	/// Drops only this window's record; Win32 DestroyWindow also destroys the window's children,
	/// which stay in the table here.
	/// </summary>
	internal static unsafe void DestroyWindow(CWnd* w)
	{
		s_wnds.Remove((int)w->m_hWnd);
	}

	internal static unsafe CWnd* CWnd_FromHandle(HWND__* h) => s_wnds.TryGetValue((int)h, out Wnd w) ? (CWnd*)w.p : null;
	internal static unsafe HWND__* GetParent(HWND__* h) => s_wnds.TryGetValue((int)h, out Wnd w) ? (HWND__*)w.parent : null;

	internal static unsafe HWND__* GetFocus()
	{
		int h = 0;
		foreach (KeyValuePair<int, Wnd> w in s_wnds)
			if (w.Value.ctl != null && w.Value.ctl.ContainsFocus)
				h = w.Key;
		return (HWND__*)h;
	}

	internal static unsafe CWnd* CWnd_GetDescendantWindow(HWND__* h, int id, int deep)
	{
		foreach (KeyValuePair<int, Wnd> w in s_wnds)
			if (w.Value.parent == (int)h && w.Value.id == id)
				return (CWnd*)w.Value.p;
		if (deep != 0)
			foreach (KeyValuePair<int, Wnd> w in s_wnds)
				if (w.Value.parent == (int)h)
				{
					CWnd* c = CWnd_GetDescendantWindow((HWND__*)w.Key, id, 1);
					if (c != null)
						return c;
				}
		return null;
	}

	internal static unsafe CWnd* AfxGetMainWnd() => MainWnd;

	static readonly Dictionary<string, uint> s_msgs = new Dictionary<string, uint>();

	internal static unsafe uint RegisterWindowMessageW(char* name)
	{
		if (name == null)
			return 0;
		string s = new string(name);
		if (!s_msgs.TryGetValue(s, out uint id))
			s_msgs[s] = id = 0xC000u + (uint)s_msgs.Count;
		return id;
	}

	// The names' data is not in the source.
	internal static unsafe char* _Msg_name_3, _Msg_name_5, s_sMessageViewMsgName, s_sSymbolManagerMsgName, s_sSymbolViewMsgName;
	internal static uint uWndFindMsgId, uWndFindMsgId2, s_uMessageViewMsg, s_uSymbolManagerMsg, s_uSymbolViewMsg;
	internal static int s_ImportWarnReplace, s_ImportAddNewElements, s_bCheckCollision, s_OverwriteElements, s_UpdateSymbol;

	// Runtime classes: +0 of an object holds its class, whose m_pBaseClass chain IsKindOf walks.
	static unsafe CRuntimeClass* s_rcWinFormsView, s_rcSymbolView;
	static unsafe AFX_MSGMAP* s_msgMap;

	internal static unsafe CRuntimeClass* RuntimeClass(ref CRuntimeClass* c, CRuntimeClass* b)
	{
		if (c == null)
		{
			c = (CRuntimeClass*)OperatorNew(24);
			c->m_pBaseClass = b;
		}
		return c;
	}

	internal static unsafe int CObject_IsKindOf(CObject* o, CRuntimeClass* c)
	{
		for (CRuntimeClass* k = (CRuntimeClass*)*(int*)o; k != null; k = k->m_pBaseClass)
			if (k == c)
				return 1;
		return 0;
	}

	internal static unsafe CRuntimeClass* WinFormsView_GetThisClass() => RuntimeClass(ref s_rcWinFormsView, null);
	internal static unsafe CRuntimeClass* SymbolView_GetThisClass() => RuntimeClass(ref s_rcSymbolView, WinFormsView_GetThisClass());
	internal static unsafe CRuntimeClass* CSymbolView_GetThisClass() => SymbolView_GetThisClass();
	internal static unsafe AFX_MSGMAP* SymbolView_GetThisMessageMap() => s_msgMap != null ? s_msgMap : (s_msgMap = (AFX_MSGMAP*)OperatorNew(8));

	internal static unsafe CSymbolView* SymbolView_Construct(CSymbolView* v)
	{
		*(int*)v = (int)SymbolView_GetThisClass();
		return v;
	}

	internal static unsafe CUpdateView* CUpdateView_Construct(CUpdateView* v)
	{
		*(int*)v = (int)Sfup52.Module1.CUpdateView_GetThisClass();
		return v;
	}

	internal static unsafe int CView_PreCreateWindow(CView* v, tagCREATESTRUCTW* cs) => 1;
	/// <summary>
	/// Returns 0 without showing a print dialog, as MFC's DoPreparePrinting does when the user
	/// cancels it.
	/// </summary>
	internal static unsafe int CView_DoPreparePrinting(CView* v, CPrintInfo* pInfo) => 0;
	internal static unsafe void CWinFormsView_OnInitialUpdate(CWinFormsView* v) { }
	internal static unsafe int CWinFormsView_PreTranslateMessage(CWinFormsView* v, tagMSG* pMsg) => 0;
	/// <summary>
	/// TranslateMessage and DispatchMessageW do nothing here; in Win32 the first posts character
	/// messages for key messages and the second passes the message to its window procedure.
	/// </summary>
	internal static unsafe int TranslateMessage(tagMSG* pMsg) => 0;
	internal static unsafe int DispatchMessageW(tagMSG* pMsg) => 0;
	internal static unsafe Control CWinFormsControlSite_GetControl(CWinFormsControlSite* site) => Sfup52.Module1.GetSiteControl(site);
	internal static unsafe ElveRo.PG5.MessageWindow.MsgWnd GetControl(CMessageView* v) => Sfup52.Module1.GetMessageWnd(v);
	internal static unsafe ElveRo.PG5.SymbolManager.SymbolGrid CSymbolView_GetControl(CSymbolView* v) => GetEditor(v);

	// Codejock docking: closed panes per manager.
	static readonly HashSet<long> s_closedPanes = new HashSet<long>();
	internal static unsafe int CXTPDockingPane_GetID(CXTPDockingPane* p) => p->m_nID;
	internal static unsafe void CXTPDockingPane_Attach(CXTPDockingPane* p, CWnd* w) { p->m_pWnd = (int)w; }
	internal static unsafe void CXTPDockingPaneManager_ClosePane(CXTPDockingPaneManager* m, int id) { s_closedPanes.Add((long)m << 16 | (uint)id); }
	internal static unsafe void CXTPDockingPaneManager_ShowPane(CXTPDockingPaneManager* m, int id, int select) { s_closedPanes.Remove((long)m << 16 | (uint)id); }
	internal static unsafe int CXTPDockingPaneManager_IsPaneClosed(CXTPDockingPaneManager* m, int id) => s_closedPanes.Contains((long)m << 16 | (uint)id) ? 1 : 0;

	internal static unsafe void CDocument_SetModifiedFlag(CDocument* d, int flag) { d->m_bModified = flag; }
	/// <summary>
	/// Empty here; MFC's OnChangedViewList closes an auto-deleting document once its last view is
	/// gone and otherwise updates the frames' titles.
	/// </summary>
	internal static unsafe void CDocument_OnChangedViewList(CDocument* d) { }
	internal static unsafe void AisMessageBoxoutput(CMainFrame* f, char* msg, uint type, uint help) { MessageBox.Show(new string(msg)); }
	// A message or find view tells its manager of the activated line (the host sets this).
	internal static Action<int, int> ManagerNotified;
	internal static void NotifyManager(int manager, int data, int data1) { ManagerNotified?.Invoke(data, data1); }

	// The editor's native symbol manager: a CSymMan owns its CSymbolDB; the view shows its data set.
	internal static unsafe CSymbolDB* CSymbolDB_Construct(CSymbolDB* p, CObject* owner)
	{
		*(int*)((byte*)p + 4) = (int)owner;
		SymbolDataBaseRoot_Init((SymbolDataBaseRoot*)((byte*)p + 12));
		DelegateProxyRoot_Init((DelegateProxyRoot*)((byte*)p + 20));
		return p;
	}

	internal static unsafe CSymMan* CSymMan_Construct(CSymMan* s) => s;
	internal static unsafe void CSymMan_CompleteCreate(CSymMan* s) { }
	internal static unsafe void CSymMan_InitGlobalData(CSymMan* s, char* project, tagProjInfo* info) { CSymMan_Create(s, null, null); }

	internal static unsafe void CSymMan_OpenDevice(CSymMan* s, char* device, CView* view)
	{
		CSymMan_Create(s, null, null);
		CSymMan_SetViewDataSet(s, view);
		CSymMan_AddViewHandler(s, view);
		CSymMan_SetInitialized(s);
	}

	internal static unsafe void CSymMan_AttachLocal(CSymMan* s, CSymMan* global, CView* view) { CSymMan_SetGlobal(s, global, view); }
	internal static unsafe void CSymMan_ActivateLocal(CSymMan* s, CView* view) { CSymMan_SetViewDataSet(s, view); }
	internal static unsafe void CSymMan_SetDevice(CSymMan* s, char* device) { }
	internal static unsafe void CSymMan_SetChanged(CSymMan* s, int state) { }
	internal static unsafe void CSymMan_SetLocalOnly(CSymMan* s, int state, uint connection) { }
	internal static unsafe void CSymMan_SetElementFlagAllowed(CSymMan* s, int state) { }
	internal static unsafe int CSymMan_HelpChanged(CSymMan* s) => 0;
	internal static unsafe void CSymMan_SetHelpChanged(CSymMan* s, int state) { }
	internal static unsafe void CSymMan_SetErrorState(CSymMan* s, int id) { }
	internal static unsafe int CSymMan_CreatePublicsFiles(CSymMan* s, int delete) => 1;
	internal static unsafe void CSymMan_LoadLoc(CSymMan* s) { }
	internal static unsafe void CSymMan_SetExportSCD(CSymMan* s, int enable) { }

	// The document's native loaders: no resource files here.
	internal static unsafe void SetSymMan(CSymDataBase* db, CSymMan* s) { }
	internal static unsafe int LoadInt32(CSymDataBase* db, CFileMore* file, int ignoreErrors) => 0;
	internal static unsafe void BuildAdvSymbol(CSymDataBase* db) { }
	internal static unsafe int LoadPCDInt32(CSymDataBase* db, int file, eFILE_FORMAT ff) => 0;
	internal static unsafe int ReserveSpace(CSymDataBase* db, int page, uint block) => 1;
	internal static unsafe int RemoveSpace(CSymDataBase* db, int page, uint block) => 1;
	internal static unsafe uint GetSymbolIDByName(CSymDataBase* db, char* name, int a, int b, int c) => 0;
	internal static unsafe void JumpToSymbolId(CSymDataBase* db, uint id, int a, int b) { }
	internal static unsafe void UnloadLoc(CSymDataBase* db, uint id) { }
}
