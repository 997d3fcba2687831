// Stand-in for the MFC, ATL, msclr, Codejock and Win32 types the editor glue (001) uses, written from its calls; 32-bit field offsets.
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

// +0 holds the object's CRuntimeClass* (the stand-in's vtable), read by CObject_IsKindOf.
public struct CObject { }
public struct CView { }
public struct CWinFormsView { }
public struct CDocument { public int m_bModified; }
public struct CDC { }
public struct CPrintInfo { }
public struct CWinApp { }
public struct AFX_MSGMAP { }
public struct HWND__ { }
public struct tagCREATESTRUCTW { }
public struct __POSITION { }
public struct CXTPDockingPane { public int m_nID, m_pWnd; }
public struct CXTPDockingPaneManager { }
public unsafe struct CRuntimeClass { public int m_lpszClassName, m_nObjectSize, m_wSchema, m_pfnCreateObject; public CRuntimeClass* m_pBaseClass; }
[StructLayout(LayoutKind.Explicit)] public unsafe struct CWnd { [FieldOffset(32)] public HWND__* m_hWnd; }
[StructLayout(LayoutKind.Explicit, Size = 28)] public struct tagMSG { [FieldOffset(4)] public int message; [FieldOffset(8)] public int wParam; }
// CArchive over a memory block: +0 buffer, +4 its size, +8 position, +24 mode (bit 0 = load).
[StructLayout(LayoutKind.Explicit, Size = 28)] public struct CArchive { [FieldOffset(0)] public int m_lpBuf; [FieldOffset(4)] public int m_nBufSize; [FieldOffset(8)] public int m_nPos; [FieldOffset(24)] public int m_nMode; }
public unsafe struct AFX_MODULE_STATE { public CWinApp* m_pCurrentWinApp; }
public struct CWinFormsControlSite { public bo m_wfwrapper; }
// gcroot<T> slots: one GCHandle in the first 4 bytes.
[StructLayout(LayoutKind.Sequential, Size = 4)] public struct bo { }
[StructLayout(LayoutKind.Sequential, Size = 4)] public struct bp { }
[StructLayout(LayoutKind.Sequential, Size = 4)] public struct bc { }
[StructLayout(LayoutKind.Sequential, Size = 4)] public struct bs { }
[StructLayout(LayoutKind.Sequential, Size = 4)] public struct fl { }
// msclr delegate_proxy_factory<T>: the gcroot of the proxy at +4.
[StructLayout(LayoutKind.Sequential, Size = 8)] public struct bq { }
[StructLayout(LayoutKind.Sequential, Size = 8)] public struct fk { }
[StructLayout(LayoutKind.Sequential, Size = 8)] public struct fq { }

public class CMemoryException : Exception { }
public class CInvalidArgException : Exception { }
public class CArchiveException : Exception { public int m_cause; public CArchiveException(int cause) { m_cause = cause; } }
public class COleException : Exception { public int m_sc; public COleException(int sc) { m_sc = sc; } }

namespace ATL
{
	// CStringW: a 4-byte slot with the address of a zero-terminated wide string (0 = empty).
	[StructLayout(LayoutKind.Sequential, Size = 4)] public struct CStringW { }
	[StructLayout(LayoutKind.Sequential, Size = 4)] public struct CSimpleStringW { }
	public struct aw { }
	// CW2AEX<128>: +0 char* m_psz, +4 the inline buffer.
	public unsafe struct CW2AEX { public int m_psz; public fixed byte m_szBuffer[128]; }
}

namespace msclr.delegate_map.@internal
{
	[StructLayout(LayoutKind.Sequential, Size = 8)] public struct DelegateProxyFactory { }
}

namespace Microsoft.VisualC.MFC
{
	public struct bb { }

	public class CWinFormsEventsHelper
	{
		public Control m_pControl;
	}
}
