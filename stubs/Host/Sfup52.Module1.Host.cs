// Stand-in for the CRT, Win32, MFC and editor-native functions (short obfuscated names as called) the glue's Sfup52.Module1 calls.
using System;
using System.Text;
using System.Windows.Forms;
using ElveRo.PG5.OnlineWindow;

namespace Sfup52
{
	internal partial class Module1
	{
		internal static unsafe void* @new(uint n) => global::Module1.OperatorNew(n);
		internal static unsafe void* calloc(uint n, uint size) => global::Module1.OperatorNew(n * size);
		internal static unsafe void free(void* p) { }

		/// <summary>
		/// A null p is read at p - 16 rather than handled as a new allocation as the CRT's
		/// _recalloc does, and the old block is not freed.
		/// </summary>
		internal static unsafe void* _recalloc(void* p, uint n, uint size)
		{
			void* q = global::Module1.OperatorNew(n * size);
			uint old = *(uint*)((byte*)p - 16);
			Buffer.MemoryCopy(p, q, n * size, Math.Min(old, n * size));
			return q;
		}

		internal static unsafe void ___CxxCallUnwindDelDtor(delegate*<void*, void> f, void* p) => f(p);
		/// <summary>
		/// Reports success without registering f, so f never runs at exit as it would with the CRT.
		/// </summary>
		internal static unsafe int _atexit_m(delegate*<void> f) => 0;
		internal static void ben() { }

		internal static void AfxThrowInvalidArgException() { throw new CInvalidArgException(); }
		internal static void AfxThrowMemoryException() { throw new CMemoryException(); }
		internal static void AfxThrowOleException(int sc) { throw new COleException(sc); }

		internal static uint LastError;
		internal static uint GetLastError() => LastError;

		/// <summary>
		/// Any code page but 65001 is encoded as Latin-1, the flags and default-character arguments
		/// are ignored, and n = -1 is not read as zero-terminated, while Win32 honours each of
		/// these.
		/// </summary>
		internal static unsafe int WideCharToMultiByte(uint codePage, uint flags, char* s, int n, sbyte* d, int size, sbyte* defaultChar, int* usedDefault)
		{
			byte[] b = (codePage == 65001 ? Encoding.UTF8 : Encoding.GetEncoding(28591)).GetBytes(new string(s, 0, n));
			if (size == 0)
				return b.Length;
			if (size < b.Length)
			{
				LastError = 122;
				return 0;
			}
			for (int i = 0; i < b.Length; i++)
				d[i] = (sbyte)b[i];
			return b.Length;
		}

		static unsafe AFX_MODULE_STATE* s_moduleState;
		internal static unsafe AFX_MODULE_STATE* AfxGetModuleState() => s_moduleState != null ? s_moduleState : (s_moduleState = (AFX_MODULE_STATE*)@new(8));

		internal static unsafe uint RegisterWindowMessageW(char* name) => global::Module1.RegisterWindowMessageW(name);
		internal static unsafe HWND__* GetFocus() => global::Module1.GetFocus();
		internal static unsafe HWND__* GetParent(HWND__* h) => global::Module1.GetParent(h);
		internal static unsafe void cpm(CWnd* w) => global::Module1.DestroyWindow(w);

		// The names' data is not in the source.
		internal static unsafe char* od, rg, sz, vd, xg, yz, abd;
		internal static uint ka, oz, ru, tl, vz, xr, zn;

		// Runtime classes of the views, message maps, view construction.
		static unsafe CRuntimeClass* s_rcAdjust, s_rcUpdate, s_rcFind, s_rcMessage;
		internal static unsafe CRuntimeClass* CAdjustView_GetThisClass() => global::Module1.RuntimeClass(ref s_rcAdjust, global::Module1.WinFormsView_GetThisClass());
		internal static unsafe CRuntimeClass* CUpdateView_GetThisClass() => global::Module1.RuntimeClass(ref s_rcUpdate, global::Module1.WinFormsView_GetThisClass());
		internal static unsafe AFX_MSGMAP* CAdjustView_GetThisMessageMap() => global::Module1.SymbolView_GetThisMessageMap();
		internal static unsafe AFX_MSGMAP* CFindView_GetThisMessageMap() => CAdjustView_GetThisMessageMap();
		internal static unsafe AFX_MSGMAP* CMessageView_GetThisMessageMap() => CAdjustView_GetThisMessageMap();

		internal static unsafe CAdjustView* CAdjustView_Construct(CAdjustView* v)
		{
			*(int*)v = (int)CAdjustView_GetThisClass();
			AllocHandle((bs*)((byte*)&v->m_thisEvents + 4));
			return v;
		}

		internal static unsafe CFindView* CFindView_Construct(CFindView* v)
		{
			*(int*)v = (int)global::Module1.RuntimeClass(ref s_rcFind, global::Module1.WinFormsView_GetThisClass());
			AllocHandle((fl*)((byte*)&v->m_thisEvents + 4));
			return v;
		}

		internal static unsafe CMessageView* CMessageView_Construct(CMessageView* v)
		{
			*(int*)v = (int)global::Module1.RuntimeClass(ref s_rcMessage, global::Module1.WinFormsView_GetThisClass());
			global::Module1.GcRootInit((GcRootProxy*)((byte*)&v->m_thisEvents + 4));
			return v;
		}

		internal static unsafe CMessageView.delegate_proxy_type GetMessageViewProxy(fq* f, CMessageView* v) => global::Module1.GetProxy((msclr.delegate_map.@internal.DelegateProxyFactory*)f, v);
		internal static unsafe FBoxUpdates CUpdateView_GetControl(CUpdateView* v) => (FBoxUpdates)GetSiteControl(v->m_pSite);
		internal static unsafe void CUpdateView_SetManager(CUpdateView* v, CObject* manager) { }

		// The editor's adjust manager handlers and its block's adjust variables.
		internal static unsafe void MessageManager_ReplaceMessage(CObject* manager, int data, int data1) { }
		internal static unsafe void bfy(CAdjustManager* m) { }
		internal static unsafe void CAdjustManager_ReadValue(CAdjustManager* m, int fbox, int index) { }
		internal static unsafe void CAdjustManager_ButtonClicked(CAdjustManager* m, int fbox, int index) { }
		internal static unsafe void CAdjustManager_DownloadValue(CAdjustManager* m, int fbox, int index) { }
		internal static unsafe void CAdjustManager_SelectFBox(CAdjustManager* m, int fbox, int index) { }
		internal static unsafe void CAdjustManager_CheckAdjustValue(CAdjustManager* m, int fbox, int index) { }
		internal static unsafe CFB_ADJUST_VAR* CFBox_GetFirstVar(CFBox* f) => f->m_pFirstVar;
		internal static unsafe int cnx(CFB_ADJUST_VAR* v) => 1;
		internal static unsafe void cnq(CFB_ADJUST_VAR* v) { }
		internal static unsafe void cnr(CFB_ADJUST_VAR* v) { }
		internal static unsafe void clw(ATL.aw* t) { }
	}
}
