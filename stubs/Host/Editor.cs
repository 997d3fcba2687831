// Stand-in for the editor program's own native classes the glue (001) uses, and the msclr delegate proxies of its views; 32-bit field offsets.
using System.Runtime.InteropServices;

// +8 parser CStringW, +12 formatter CStringW, +20 CSymbolDB*.
[StructLayout(LayoutKind.Sequential, Size = 60)]
public struct CSymMan
{
	public struct KeyedItem1 { } public struct KeyedItem2 { } public struct KeyedItem3 { } public struct KeyedItem4 { }
	public struct KeyedItem5 { } public struct KeyedItem6 { } public struct KeyedItem7 { } public struct KeyedItem8 { }
}

// +4 owner, +12 gcroot<SymbolDataBase>, +16 delegate_proxy_factory (its proxy gcroot at +20).
[StructLayout(LayoutKind.Sequential, Size = 24)]
public unsafe struct CSymbolDB
{
	// The native CSymbolDB hands the data base's errors and its requests for a symbol's references to the editor (the host sets these).
	internal static System.Action<string, string> ErrorReceived;
	internal static System.Action<string> ErrorDeleted;
	internal static System.Action<int, string> ReferenceShown;

	public class delegate_proxy_type
	{
		public CSymbolDB* m_p;
		public delegate_proxy_type(CSymbolDB* p) { m_p = p; }
		public void OnSymbolChanged(int id, string text) { }
		public void OnShowReference(int id, string text) { ReferenceShown?.Invoke(id, text); }
		public void OnErrorReceived(string key, string message) { ErrorReceived?.Invoke(key, message); }
		public void OnStatusMsgReceived(string message, bool error) { }
		public void OnErrorDeleted(string key) { ErrorDeleted?.Invoke(key); }
		public void OnDataBaseChanged(bool modified) { }
	}
}

[StructLayout(LayoutKind.Explicit)]
public unsafe struct CMessageView
{
	[FieldOffset(236)] public CWinFormsControlSite* m_pSite;
	[FieldOffset(248)] public CObject* m_pMessageManager;
	[FieldOffset(252)] public fq m_thisEvents;

	public class delegate_proxy_type
	{
		CMessageView* m_p;
		public delegate_proxy_type(CMessageView* p) { m_p = p; }
		public void OnSelectionChanged(int value, int id) { Module1.SendToManager(m_p, value, id); }
		public void OnMessageCleared() { }
	}
}

[StructLayout(LayoutKind.Explicit)]
public unsafe struct CFindView
{
	[FieldOffset(236)] public CWinFormsControlSite* m_pSite;
	[FieldOffset(248)] public CObject* m_pMessageManager;
	[FieldOffset(252)] public fk m_thisEvents;

	public class delegate_proxy_type
	{
		CFindView* m_p;
		public delegate_proxy_type(CFindView* p) { m_p = p; }
		public void OnSelectionChanged(int value, int id) { Module1.NotifyManager((int)m_p->m_pMessageManager, value, id); }
		public void OnMessageCleared() { }
		public void OnMessageReplace(int value, int id) { Sfup52.Module1.ReplaceMessage(m_p, value, id); }
	}
}

[StructLayout(LayoutKind.Explicit)]
public unsafe struct CAdjustView
{
	[FieldOffset(236)] public CWinFormsControlSite* m_pSite;
	[FieldOffset(248)] public CAdjustManager* m_pAdjustManager;
	[FieldOffset(252)] public bq m_thisEvents;

	public class delegate_proxy_type
	{
		CAdjustView* m_p;
		public delegate_proxy_type(CAdjustView* p) { m_p = p; }
		public void OnReadValue(int fbox, int index) { Sfup52.Module1.OnReadValue(m_p, fbox, index); }
		public void OnWriteValue(int fbox, int index) { Sfup52.Module1.OnWriteValue(m_p, fbox, index); }
		public void OnDownloadValue(int fbox, int index) { Sfup52.Module1.OnDownloadValue(m_p, fbox, index); }
		public void OnButtonClicked(int fbox, int index) { Sfup52.Module1.OnButtonClicked(m_p, fbox, index); }
		public void OnShowHistory(int fbox, int index) { Sfup52.Module1.OnShowHistory(m_p, fbox, index); }
		public void OnSelectFBox(int fbox, int index) { Sfup52.Module1.OnSelectFBox(m_p, fbox, index); }
		public void OnCheckAdjustValue(int fbox, int index) { Sfup52.Module1.OnCheckAdjustValue(m_p, fbox, index); }
		public void OnStatusMessage(string message, bool error) { }
	}
}

[StructLayout(LayoutKind.Explicit)] public unsafe struct CUpdateView { [FieldOffset(236)] public CWinFormsControlSite* m_pSite; }
public struct CSymbolView { }
public struct CSymbolManager { }
public struct CSymDataBase { }
public struct CMessageManager { }
public struct CMainFrame { }
public struct CFuplaDoc { }
public struct CTSPGTokenizer { }
public struct CFileMore { }
public struct tagProjInfo { }
public struct CSearchReg { }
public struct CRegSearch { }
public struct tagSymbol { }
public struct tagFUPLATYPES { }
public struct tagSymCheck { }
// CList<...>: +4 head, +8 tail, +12 count, +16 free list, +20 blocks; a node: +0 next, +4 prev, +8 data.
public struct CIntList { }
public struct FuplaTypeList { }
public struct SymCheckList { }
public struct CListA { public struct CNode { } }
public struct CListB { public struct CNode { } }
public struct CListC { public struct CNode { } }
public struct SearchClassRoot { }
public struct PcdImporterRoot { }
public struct GlobalSymHandlerRoot { }
public struct SymbolDataBaseRoot { }
public struct DelegateProxyRoot { }
public struct GcRootProxy { }
public unsafe struct CAdjustManager { public CWnd* m_pCtrl; public int m_bReadOnly; public CWnd* m_pAdjustView; public CFuplaDoc* m_pDocument; }
public unsafe struct CFB_ADJUST_VAR { public int m_addcount; public CFB_ADJUST_VAR* pNextVar; public int m_bMinMaxSet, bExprMode, m_bExprRead; }
public unsafe struct CFBox { public CFB_ADJUST_VAR* m_pFirstVar; }
public struct CFuplaApp { public int m_nOfflineDlg; }
public enum eRMMODIFIED { RM_QUERY_MODIFIED, RM_MODIFIED, RM_NOT_MODIFIED }
public enum eFILE_FORMAT { }
