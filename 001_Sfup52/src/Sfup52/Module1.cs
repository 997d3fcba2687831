/*
 * Connects native MFC views and managers to the managed WinForms controls that show adjust values,
 * FBox update lists and messages. Managers reach their control in one of two ways: through a
 * stored view pointer (m_pCtrl for the adjust control, m_pAdjustView for the update control), or
 * by finding a pane child of a frame window. They then take the hosted Control from the view's
 * site through a GCHandle and forward the call, turning int flags into bools and wide char
 * pointers into strings. In the other direction, the Set...Manager methods subscribe lazily
 * created delegate proxies to the control's events, and the On... handlers pass the fbox and index
 * back into native manager functions. The file also holds HRESULT-throwing helpers, a
 * wide-to-multibyte conversion buffer with an inline fallback, view factories with unwind cleanup,
 * and registration of window messages.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Security;
using System.Windows.Forms;
using Microsoft.VisualC.MFC;
using msclr.delegate_map.@internal;
using ElveRo.PG5.MessageWindow;
using ElveRo.PG5.OnlineWindow;

namespace Sfup52
{
	internal partial class Module1
	{
		internal static unsafe void delete(void* A_0, void* A_1)
		{
		}

		internal static void ThrowHResult(int hr)
		{
			// One HRESULT is sent to AfxThrowMemoryException, and every other value goes to
			// AfxThrowOleException. Both MFC functions throw, so the OLE call is not reached after
			// the memory branch.
			if (hr == -2147024882)
			{
				AfxThrowMemoryException();
			}
			AfxThrowOleException(hr);
		}

		internal static void ThrowLastWin32Error()
		{
			uint lastError = GetLastError();
			// A last-error value of 0 is passed through unchanged. Any other value keeps only its
			// low 16 bits and is ORed with 2147942400U; for example, error 5 becomes 2147942405,
			// which is negative once cast to int.
			bool flag = (int)lastError <= 0;
			uint num;
			if (flag)
			{
				num = lastError;
			}
			else
			{
				num = ((lastError & 65535U) | 2147942400U);
			}
			Module1.ThrowHResult((int)num);
		}

		internal static unsafe void DestroyObject(CObject* o)
		{
		}

		internal static unsafe void DeleteObject(void* p)
		{
			global::Module1.delete(p);
		}

		internal static unsafe void* AllocateObject(uint nSize)
		{
			return (void*)global::Sfup52.Module1.@new(nSize);
		}

		internal static unsafe void RegisterExitHandler()
		{
			// Registers ben as an exit callback through _atexit_m. Calling this more than once
			// registers it more than once.
			_atexit_m((delegate*<void>)(&ben));
		}

		internal static unsafe CWinApp* AfxGetApp()
		{
			// Returns the application object recorded in the current module state, cast to
			// CWinApp.
			return (CWinApp*)AfxGetModuleState()->m_pCurrentWinApp;
		}

		internal static unsafe void RegisterMessage1()
		{
			// RegisterWindowMessageW returns the same message ID for the same string in every
			// process, or 0 on failure. The result is kept in a static field so later message
			// handling can compare against it.
			Module1.ka = RegisterWindowMessageW(Module1.od);
		}

		internal static unsafe void SetOfflineDialog(CFuplaApp* o, int bState)
		{
			// m_nOfflineDlg acts as a nesting counter. Each nonzero call adds one, and each zero
			// call removes one but never takes it below 0. For example, the sequence on, on, off,
			// off, off ends at 0, not -1.
			if (bState != 0)
			{
				o->m_nOfflineDlg++;
			}
			else
			{
				if (o->m_nOfflineDlg > 0)
				{
					o->m_nOfflineDlg--;
				}
				else
				{
					o->m_nOfflineDlg = 0;
				}
			}
		}

		internal static unsafe int ReleaseAddCount(CFB_ADJUST_VAR* o)
		{
			// A negative count is first clamped to 0, so the decrement below only acts on positive
			// values.
			if (o->m_addcount < 0)
			{
				o->m_addcount = 0;
			}
			int addcount = o->m_addcount;
			if (addcount > 0)
			{
				o->m_addcount = addcount - 1;
			}
			// Returns 1 only when the count is 0 after the step. For example, a count of 1 becomes
			// 0 and returns 1, 3 becomes 2 and returns 0, and 0 or -2 ends at 0 and returns 1.
			return (o->m_addcount != 0) ? 0 : 1;
		}

		internal static unsafe int AddConstraint(CAdjustManager* o, CFBox* p_FBox, int p_index, int p_value, char* p_sValue)
		{
			StConst stConst = default(StConst);
			// The FBox pointer value itself is used as the ID, truncated to int. The control later
			// hands this same int back through its events, and HandleValueExpression casts it back
			// to CFBox*.
			stConst.FBoxID = (int)p_FBox;
			stConst.Index = p_index;
			stConst.iValue = p_value;
			stConst.sValue = new string(p_sValue);
			return GetAdjustWnd((CAdjustView*)o->m_pCtrl).AddConstraint(stConst);
		}

		internal static unsafe void SetOnline(CAdjustManager* o, int p_bOnline)
		{
			// Does nothing when no adjust control is attached. The pointer is read as a 32-bit
			// value for this test.
			uint pCtrl = (uint)o->m_pCtrl;
			if (pCtrl > 0U)
			{
				bool flag2 = p_bOnline != 0;
				bool online;
				if (flag2)
				{
					// When switching online while read-only is set, bfy is called on the manager
					// before the control is told to go online.
					if (o->m_bReadOnly != 0)
					{
						Module1.bfy(o);
					}
					online = true;
				}
				else
				{
					online = false;
				}
				global::Sfup52.Module1.GetAdjustWnd((CAdjustView*)pCtrl).SetOnline(online);
			}
		}

		internal static unsafe void SetReadOnly(CAdjustManager* o, int p_bReadOnly)
		{
			uint pCtrl = (uint)o->m_pCtrl;
			if (pCtrl > 0U)
			{
				global::Sfup52.Module1.GetAdjustWnd((CAdjustView*)pCtrl).SetReadOnly(p_bReadOnly != 0);
			}
		}

		internal static unsafe CFB_ADJUST_VAR* GetAdjustVar(CAdjustManager* o, CFBox* p_FBox, int p_index)
		{
			// Walks the FBox's variable chain p_index steps from the first entry. It returns null
			// when the chain is empty or ends before the index is reached. For example, index 2 on
			// a two-entry chain reaches null on the second step. A negative index never matches
			// the counter, so the walk runs off the end and returns null.
			CFB_ADJUST_VAR* pFirstVar = Module1.CFBox_GetFirstVar(p_FBox);
			if (pFirstVar != null)
			{
				int num = 0;
				CFB_ADJUST_VAR* ptr = pFirstVar;
				while (p_index != num)
				{
					ptr = ptr->pNextVar;
					num++;
					if (ptr == null)
					{
						return null;
					}
				}
				return ptr;
			}
			return null;
		}

		internal static unsafe void HandleValueExpression(CAdjustManager* o, int p_fbox, int p_index)
		{
			CFB_ADJUST_VAR* ptr = Module1.GetAdjustVar(o, (CFBox*)p_fbox, p_index);
			// Acts only when min/max is not set, expression mode is on and cnx reports nonzero.
			// The variable is dereferenced directly, so the fbox and index must name an existing
			// entry.
			if (ptr->m_bMinMaxSet == 0 && ptr->bExprMode != 0 && Module1.cnx(ptr) != 0)
			{
				Module1.cnq(ptr);
			}
		}

		internal static unsafe void HandleReadExpression(CAdjustManager* o, int p_fbox, int p_index)
		{
			CFB_ADJUST_VAR* ptr = Module1.GetAdjustVar(o, (CFBox*)p_fbox, p_index);
			// Runs cnr only when m_bExprRead is set and cnx reports nonzero. Like
			// HandleValueExpression, it needs the fbox and index to resolve to an existing
			// variable.
			if (ptr->m_bExprRead != 0 && Module1.cnx(ptr) != 0)
			{
				Module1.cnr(ptr);
			}
		}

		internal static unsafe void DestroyTokenizer(CTSPGTokenizer* o)
		{
			Module1.clw((ATL.aw*)o);
		}

		/// <summary>
		/// Returns 1 when the focused window or any ancestor passes the runtime-class test with
		/// CAdjustView_GetThisClass; reaching a window with no MFC object ends the search with 0.
		/// </summary>
		internal static unsafe int HasAdjustFocus(CAdjustManager* o)
		{
			// Without an attached adjust control the answer is 0, even if an adjust view has
			// focus.
			if (o->m_pCtrl != null)
			{
				CWnd* ptr = global::Module1.CWnd_FromHandle(GetFocus());
				if (ptr != null)
				{
					for (;;)
					{
						if (global::Module1.CObject_IsKindOf((CObject*)ptr, global::Sfup52.Module1.CAdjustView_GetThisClass()) != 0)
						{
							break;
						}
						HWND__* hwnd = ptr->m_hWnd;
						// Climbs one level through GetParent per loop. The first ancestor that
						// passes the class test ends the walk with 1.
						ptr = global::Module1.CWnd_FromHandle(GetParent((HWND__*)hwnd));
						if (ptr == null)
						{
							return 0;
						}
					}
					return 1;
				}
			}
			return 0;
		}

		internal static unsafe int CanCopy(CAdjustManager* o)
		{
			// The clipboard helpers below all forward to the control reached through m_pCtrl and
			// convert bool results into 1 or 0.
			return global::Sfup52.Module1.GetAdjustWnd((CAdjustView*)o->m_pCtrl).CanCopy() ? 1 : 0;
		}

		internal static unsafe int CanPaste(CAdjustManager* o)
		{
			return global::Sfup52.Module1.GetAdjustWnd((CAdjustView*)o->m_pCtrl).CanPaste() ? 1 : 0;
		}

		internal static unsafe int CanDelete(CAdjustManager* o)
		{
			return global::Sfup52.Module1.GetAdjustWnd((CAdjustView*)o->m_pCtrl).CanDelete() ? 1 : 0;
		}

		internal static unsafe void Copy(CAdjustManager* o)
		{
			global::Sfup52.Module1.GetAdjustWnd((CAdjustView*)o->m_pCtrl).Copy();
		}

		internal static unsafe void Paste(CAdjustManager* o)
		{
			global::Sfup52.Module1.GetAdjustWnd((CAdjustView*)o->m_pCtrl).Paste();
		}

		internal static unsafe void Delete(CAdjustManager* o)
		{
			global::Sfup52.Module1.GetAdjustWnd((CAdjustView*)o->m_pCtrl).Delete();
		}

		internal static unsafe void Cut(CAdjustManager* o)
		{
			global::Sfup52.Module1.GetAdjustWnd((CAdjustView*)o->m_pCtrl).Cut();
		}

		[return: MarshalAs(UnmanagedType.U1)]
		internal static unsafe bool AttachUpdateView(CAdjustManager* o, CWnd* pWnd)
		{
			// Starts as false, so a null frame or a failed lookup leaves m_pAdjustView untouched.
			bool flag = false;
			if (pWnd != null)
			{
				// 59648 is passed as the child ID to CWnd_GetDescendantWindow on the frame window; the view is taken
				// only when it also passes the class test, otherwise the manager is left unchanged
				// and false is returned.
				CWnd* ptr = global::Module1.CWnd_GetDescendantWindow((HWND__*)pWnd->m_hWnd, 59648, 1);
				if (ptr != null && global::Module1.CObject_IsKindOf((CObject*)ptr, global::Sfup52.Module1.CUpdateView_GetThisClass()) != 0)
				{
					// Links both ways: the manager keeps the update view in m_pAdjustView, and the
					// view is given the manager through CUpdateView_SetManager.
					o->m_pAdjustView = ptr;
					global::Sfup52.Module1.CUpdateView_SetManager((CUpdateView*)ptr, (CObject*)o);
					flag = true;
				}
			}
			return flag;
		}

		/// <summary>
		/// Same ancestor walk as HasAdjustFocus, but tested against the CUpdateView class used by
		/// AttachUpdateView.
		/// </summary>
		internal static unsafe int HasUpdateFocus(CAdjustManager* o)
		{
			if (o->m_pCtrl != null)
			{
				CWnd* ptr = global::Module1.CWnd_FromHandle(GetFocus());
				if (ptr != null)
				{
					for (;;)
					{
						if (global::Module1.CObject_IsKindOf((CObject*)ptr, global::Sfup52.Module1.CUpdateView_GetThisClass()) != 0)
						{
							break;
						}
						HWND__* hwnd = ptr->m_hWnd;
						ptr = global::Module1.CWnd_FromHandle(GetParent((HWND__*)hwnd));
						if (ptr == null)
						{
							return 0;
						}
					}
					return 1;
				}
			}
			return 0;
		}

		internal static unsafe void ClearUpdateView(CAdjustManager* o)
		{
			// The update-list methods use m_pAdjustView, which AttachUpdateView sets, rather than
			// m_pCtrl. AttachUpdateView must have succeeded before they run.
			global::Sfup52.Module1.CUpdateView_GetControl((CUpdateView*)o->m_pAdjustView).InvalidateAndClear();
		}

		internal static unsafe int ShowUpdateList(CAdjustManager* o, char* p_sFile, CFuplaDoc* pDoc)
		{
			// The document is stored before the view check, so it is recorded even when no update
			// view is attached and 0 is returned.
			o->m_pDocument = pDoc;
			bool flag = o->m_pAdjustView != null;
			int result;
			if (flag)
			{
				result = (global::Sfup52.Module1.CUpdateView_GetControl((CUpdateView*)o->m_pAdjustView).ShowFBoxUpdateList(new string(p_sFile)) ? 1 : 0);
			}
			else
			{
				result = 0;
			}
			return result;
		}

		internal static unsafe void UpdateProgress(CAdjustManager* o, int iState, char* p_sText, int bError)
		{
			bool isError = bError != 0;
			// A nonzero bError becomes true; the text is copied into a managed string before the
			// call.
			global::Sfup52.Module1.CUpdateView_GetControl((CUpdateView*)o->m_pAdjustView).UpdateProgress(iState, new string(p_sText), isError);
		}

		internal static unsafe void SetError(CAdjustManager* o, int fboxid, int err)
		{
			global::Sfup52.Module1.CUpdateView_GetControl((CUpdateView*)o->m_pAdjustView).SetError(fboxid, err);
		}

		internal static unsafe void CloseUpdate(CAdjustManager* o)
		{
			global::Sfup52.Module1.CUpdateView_GetControl((CUpdateView*)o->m_pAdjustView).CloseUpdate();
		}

		internal static unsafe int IsUpdateRunning(CAdjustManager* o)
		{
			return global::Sfup52.Module1.CUpdateView_GetControl((CUpdateView*)o->m_pAdjustView).UpdateRunning() ? 1 : 0;
		}

		internal static unsafe int DeleteLogFile(CAdjustManager* o)
		{
			// The log-file delete and column-order query go to the adjust control through m_pCtrl,
			// not to the update view.
			return global::Sfup52.Module1.GetAdjustWnd((CAdjustView*)o->m_pCtrl).DeleteLogFile() ? 1 : 0;
		}

		internal static unsafe int IsColumnOrderReversed(CAdjustManager* o)
		{
			return global::Sfup52.Module1.GetAdjustWnd((CAdjustView*)o->m_pCtrl).RevColumnOrder ? 1 : 0;
		}

		internal static unsafe void FreeConversionBuffer(ATL.CW2AEX* o)
		{
			// The first field of the converter holds the active buffer, and the inline buffer
			// starts 4 bytes in. Only a buffer that differs from that inline address came from the
			// heap and is freed.
			sbyte* ptr = *(sbyte**)o;
			if ((void*)ptr != (void*)((byte*)o + 4))
			{
				global::Sfup52.Module1.free((void*)ptr);
			}
		}

		internal static unsafe void InitConversion(ATL.CW2AEX* o, char* psz, uint nConvertCodePage)
		{
			// A null source leaves a null buffer and performs no conversion.
			if (psz == null)
			{
				*(sbyte**)o = null;
			}
			else
			{
				short* ptr = (short*)psz;
				if (*(short*)psz != 0)
				{
					do
					{
						ptr += 2 / 2;
					}
					while (*(short*)ptr != 0);
				}
				// Counts the wide characters, then adds one so the terminator is converted too.
				// For "abc", the walk stops after 3 shorts and num is 4.
				int num = (int)((byte*)ptr - (byte*)psz >> 1) + 1;
				// Allows 4 output bytes per input character. For "abc" this gives 16 bytes, which
				// fits in the 128-byte inline buffer, so no heap memory is taken.
				int nLen = num << 2;
				global::Sfup52.Module1.AllocConversionBuffer((sbyte**)o, nLen, (sbyte*)((byte*)o + 4), 128);
				if (WideCharToMultiByte(nConvertCodePage, 0U, psz, num, *(sbyte**)o, nLen, null, null) == 0)
				{
					// When the first attempt fails with error 122, WideCharToMultiByte is called
					// with a null buffer and length 0, which returns the required size. The buffer
					// is then resized and the conversion is retried once.
					if (GetLastError() == 122U)
					{
						nLen = WideCharToMultiByte(nConvertCodePage, 0U, psz, num, null, 0, null, null);
						global::Sfup52.Module1.AllocConversionBuffer((sbyte**)o, nLen, (sbyte*)((byte*)o + 4), 128);
						if (WideCharToMultiByte(nConvertCodePage, 0U, psz, num, *(sbyte**)o, nLen, null, null) != 0)
						{
							return;
						}
					}
					// Reached when the first failure is not error 122 or the retry also fails. The
					// last Win32 error is thrown as an HRESULT.
					global::Sfup52.Module1.ThrowLastWin32Error();
				}
			}
		}

		internal static unsafe void AllocConversionBuffer(sbyte** ppBuff, int nLength, sbyte* pszFixedBuffer, int nFixedBufferLength)
		{
			if (ppBuff == null)
			{
				global::Sfup52.Module1.ThrowHResult(-2147024809);
			}
			if (nLength < 0)
			{
				global::Sfup52.Module1.ThrowHResult(-2147024809);
			}
			if (pszFixedBuffer == null)
			{
				global::Sfup52.Module1.ThrowHResult(-2147024809);
			}
			// The current buffer pointer is read as a 32-bit value and compared with the inline
			// buffer address to decide whether heap memory is already owned.
			uint num = (uint)(*(int*)ppBuff);
			if (num != (uint)((UIntPtr)((void*)pszFixedBuffer)))
			{
				// The buffer currently holds heap memory. A larger request resizes it with
				// _recalloc and throws if that returns null. A request that fits in the inline
				// buffer frees the heap block and switches back to the inline buffer.
				if (nLength > nFixedBufferLength)
				{
					sbyte* ptr = (sbyte*)global::Sfup52.Module1._recalloc((void*)num, (uint)nLength, 1U);
					if (ptr == null)
					{
						global::Sfup52.Module1.ThrowHResult(-2147024882);
					}
					*ppBuff = ptr;
				}
				else
				{
					global::Sfup52.Module1.free((void*)num);
					*ppBuff = pszFixedBuffer;
				}
			}
			else
			{
				// The buffer is currently the inline one. Only a request longer than
				// nFixedBufferLength allocates heap memory with calloc; anything else keeps the
				// inline buffer.
				if (nLength > nFixedBufferLength)
				{
					*ppBuff = (sbyte*)global::Sfup52.Module1.calloc((uint)nLength, 1U);
				}
				else
				{
					*ppBuff = pszFixedBuffer;
				}
			}
			// Catches a null result from calloc in the branch above, which is not checked where it
			// is assigned.
			if (*(int*)ppBuff == 0)
			{
				global::Sfup52.Module1.ThrowHResult(-2147024882);
			}
		}

		internal static unsafe void RegisterMessage2()
		{
			Module1.oz = RegisterWindowMessageW(Module1.rg);
		}

		internal static unsafe void OnDrawView(CWinFormsView* o, CDC* A_0)
		{
		}

		internal static unsafe Control GetSiteControl(CWinFormsControlSite* o)
		{
			// m_wfwrapper holds a GCHandle to the events helper, and the hosted Control is read
			// from that helper.
			nint ptr = (nint)(&o->m_wfwrapper);
			Control pControl = global::Sfup52.Module1.GetEventsHelperReadOnly((bo*)ptr).m_pControl;
			// Throws an invalid-argument exception through MFC when either the helper or its
			// control is missing, so callers never receive a null Control from here.
			bool flag = global::Sfup52.Module1.GetEventsHelper((bo*)ptr) == null || pControl == null;
			if (flag)
			{
				AfxThrowInvalidArgException();
			}
			return pControl;
		}

		internal static unsafe void DestroyWnd(Microsoft.VisualC.MFC.bb* o)
		{
			global::Sfup52.Module1.cpm((CWnd*)o);
		}

		internal static unsafe CObject* CreateAdjustView()
		{
			// Allocates 260 bytes for the native view and constructs it in place. A null
			// allocation returns null without constructing anything.
			CAdjustView* ptr = (CAdjustView*)global::Sfup52.Module1.@new(260U);
			bool flag = false;
			CAdjustView* result;
			try
			{
				if (ptr != null)
				{
					result = global::Sfup52.Module1.CAdjustView_Construct(ptr);
					flag = true;
				}
				else
				{
					result = null;
					flag = true;
				}
			}
			finally
			{
				// flag is still false only if CAdjustView_Construct threw. In that case the raw
				// memory is released through DeleteObject during unwinding, so a failed
				// construction does not leak the allocation.
				if (!flag)
				{
					global::Sfup52.Module1.___CxxCallUnwindDelDtor((delegate*<void*, void>)(&global::Sfup52.Module1.DeleteObject), (void*)ptr);
				}
			}
			return (CObject*)result;
		}

		internal static unsafe CRuntimeClass* GetAdjustViewBaseClass()
		{
			return global::Module1.WinFormsView_GetThisClass();
		}

		internal static unsafe AFX_MSGMAP* GetAdjustViewMessageMap(CAdjustView* o)
		{
			return global::Sfup52.Module1.CAdjustView_GetThisMessageMap();
		}

		internal static unsafe int PreCreateAdjustView(CAdjustView* o, tagCREATESTRUCTW* cs)
		{
			return global::Module1.CView_PreCreateWindow((CView*)o, cs);
		}

		internal static unsafe AdjustWnd GetAdjustWnd(CAdjustView* o)
		{
			// A view without a site yields null. A site whose control is not an AdjustWnd makes
			// the cast throw InvalidCastException.
			CWinFormsControlSite* ptr = (CWinFormsControlSite*)o->m_pSite;
			Control control = null;
			if (ptr != null)
			{
				control = global::Sfup52.Module1.GetSiteControl(ptr);
			}
			return (AdjustWnd)(object)control;
		}

		internal static unsafe void SetAdjustManager(CAdjustView* o, CObject* pObj)
		{
			o->m_pAdjustManager = (CAdjustManager*)pObj;
			bq* proxies;
			// Call once per view. Each call adds another subscription to every event, and all
			// subscriptions share the single proxy that GetAdjustViewProxy returns.
			AdjustWnd adjustWnd = global::Sfup52.Module1.GetAdjustWnd(o);
			proxies = (bq*)(&o->m_thisEvents);
			// GetAdjustViewProxy creates the proxy on first use and returns that same object on
			// every later call. All eight handlers therefore land on one proxy bound to this view.
			adjustWnd.ReadValueEvent += new CallbackDelegate(global::Sfup52.Module1.GetAdjustViewProxy(proxies, o).OnReadValue);
			adjustWnd.WriteValueEvent += new CallbackDelegate(global::Sfup52.Module1.GetAdjustViewProxy(proxies, o).OnWriteValue);
			adjustWnd.DownloadValueEvent += new CallbackDelegate(global::Sfup52.Module1.GetAdjustViewProxy(proxies, o).OnDownloadValue);
			adjustWnd.ButtonClickedEvent += new CallbackDelegate(global::Sfup52.Module1.GetAdjustViewProxy(proxies, o).OnButtonClicked);
			adjustWnd.HistoryEvent += new CallbackDelegate(global::Sfup52.Module1.GetAdjustViewProxy(proxies, o).OnShowHistory);
			adjustWnd.SelectFboxEvent += new CallbackDelegate(global::Sfup52.Module1.GetAdjustViewProxy(proxies, o).OnSelectFBox);
			adjustWnd.CheckAdjustValue += new CallbackDelegate(global::Sfup52.Module1.GetAdjustViewProxy(proxies, o).OnCheckAdjustValue);
			adjustWnd.StatusMessageEvent += new global::ElveRo.PG5.OnlineWindow.FBoxUpdates.StatusMessageDelegate(global::Sfup52.Module1.GetAdjustViewProxy(proxies, o).OnStatusMessage);
		}

		internal static unsafe void OnReadValue(CAdjustView* o, int p_fbox, int p_index)
		{
			global::Sfup52.Module1.CAdjustManager_ReadValue(o->m_pAdjustManager, p_fbox, p_index);
		}

		internal static unsafe void OnWriteValue(CAdjustView* o, int p_fbox, int p_index)
		{
			// The write-value event runs HandleValueExpression, and the history event below runs
			// HandleReadExpression. The remaining events go straight to the CAdjustManager_...
			// functions.
			global::Sfup52.Module1.HandleValueExpression(o->m_pAdjustManager, p_fbox, p_index);
		}

		internal static unsafe void OnDownloadValue(CAdjustView* o, int p_fbox, int p_index)
		{
			global::Sfup52.Module1.CAdjustManager_DownloadValue(o->m_pAdjustManager, p_fbox, p_index);
		}

		internal static unsafe void OnButtonClicked(CAdjustView* o, int p_fbox, int p_index)
		{
			global::Sfup52.Module1.CAdjustManager_ButtonClicked(o->m_pAdjustManager, p_fbox, p_index);
		}

		internal static unsafe void OnShowHistory(CAdjustView* o, int p_fbox, int p_index)
		{
			global::Sfup52.Module1.HandleReadExpression(o->m_pAdjustManager, p_fbox, p_index);
		}

		internal static unsafe void OnSelectFBox(CAdjustView* o, int p_fbox, int p_index)
		{
			global::Sfup52.Module1.CAdjustManager_SelectFBox(o->m_pAdjustManager, p_fbox, p_index);
		}

		internal static unsafe void OnCheckAdjustValue(CAdjustView* o, int p_fbox, int p_index)
		{
			global::Sfup52.Module1.CAdjustManager_CheckAdjustValue(o->m_pAdjustManager, p_fbox, p_index);
		}

		internal static unsafe void OnAdjustViewInitialUpdate(CAdjustView* o)
		{
			// The base WinForms view setup runs first, so the site and control exist before they
			// are read here.
			global::Module1.CWinFormsView_OnInitialUpdate((CWinFormsView*)o);
			object obj = global::Sfup52.Module1.GetAdjustWnd(o);
			if (obj != null)
			{
				// Sets the control's AutoScrollMinSize to zero.
				Size autoScrollMinSize = new Size(0, 0);
				((ScrollableControl)obj).AutoScrollMinSize = autoScrollMinSize;
			}
		}

		internal static unsafe void OnAdjustViewDraw(CAdjustView* o, CDC* pDC)
		{
		}

		internal static unsafe int OnAdjustViewPreparePrinting(CAdjustView* o, CPrintInfo* pInfo)
		{
			// Returns whatever DoPreparePrinting returns.
			return global::Module1.CView_DoPreparePrinting((CView*)o, pInfo);
		}

		internal static unsafe void OnAdjustViewBeginPrinting(CAdjustView* o, CDC* pDC, CPrintInfo* pInfo)
		{
		}

		internal static unsafe void OnAdjustViewEndPrinting(CAdjustView* o, CDC* pDC, CPrintInfo* pInfo)
		{
		}

		internal static unsafe int OnAdjustViewEraseBackground(CAdjustView* o, CDC* pDC)
		{
			// Returning nonzero from an erase-background handler reports the background as already
			// erased, so nothing is painted behind the hosted control.
			return 1;
		}

		internal static unsafe void AssertValidAdjustView(CAdjustView* o)
		{
		}

		[SecuritySafeCritical]
		internal unsafe static CWinFormsEventsHelper GetEventsHelper(bo* o)
		{
			// The slot's first 32 bits hold a GCHandle value. Casting it back gives access to the
			// managed object the handle points to.
			IntPtr target = (IntPtr)(*(int*)o);
			GCHandle gchandle = (GCHandle)target;
			return (CWinFormsEventsHelper)gchandle.Target;
		}

		[SecuritySafeCritical]
		internal unsafe static CWinFormsEventsHelper GetEventsHelperReadOnly(bo* o)
		{
			IntPtr target = (IntPtr)(*(int*)o);
			GCHandle gchandle = (GCHandle)target;
			return (CWinFormsEventsHelper)gchandle.Target;
		}

		[SecurityCritical]
		[DebuggerStepThrough]
		internal unsafe static void FreeHandle(bp* o)
		{
			IntPtr target = (IntPtr)(*(int*)o);
			GCHandle gchandle = (GCHandle)target;
			// Frees the handle and then zeroes the slot. A later call on the same slot would then
			// cast a zero handle, which GCHandle rejects.
			gchandle.Free();
			*(int*)o = 0;
		}

		[DebuggerStepThrough]
		[SecuritySafeCritical]
		internal unsafe static bc* AllocHandle(bc* o)
		{
			// Creates a handle with no target yet. GetAdjustViewProxy and GetFindViewProxy later
			// fill the target in through SetHandleTarget.
			IntPtr intPtr = (IntPtr)GCHandle.Alloc(null);
			*(void**)o = intPtr.ToPointer();
			return o;
		}

		[SecurityCritical]
		[DebuggerStepThrough]
		internal unsafe static void FreeHandle(bc* o)
		{
			IntPtr target = (IntPtr)(*(int*)o);
			GCHandle gchandle = (GCHandle)target;
			gchandle.Free();
			*(int*)o = 0;
		}

		internal unsafe static CAdjustView.delegate_proxy_type GetAdjustViewProxy(bq* o, CAdjustView* pNativeTarget)
		{
			// The proxy handle sits 4 bytes into m_thisEvents. That slot must already hold a
			// handle from AllocHandle before this runs.
			bs* ptr = (bs*)((byte*)o + 4);
			if (global::Sfup52.Module1.GetHandleTarget(ptr) == null)
			{
				// On first use the handle points at nothing, so a proxy bound to the native view
				// is created and stored. Later calls find it and reuse it.
				global::Sfup52.Module1.SetHandleTarget(ptr, new CAdjustView.delegate_proxy_type(pNativeTarget));
			}
			return global::Sfup52.Module1.GetHandleTarget(ptr);
		}

		[DebuggerStepThrough]
		[SecuritySafeCritical]
		internal unsafe static bs* AllocHandle(bs* o)
		{
			IntPtr intPtr = (IntPtr)GCHandle.Alloc(null);
			*(void**)o = intPtr.ToPointer();
			return o;
		}

		[SecurityCritical]
		[DebuggerStepThrough]
		internal unsafe static void FreeHandle(bs* o)
		{
			IntPtr target = (IntPtr)(*(int*)o);
			GCHandle gchandle = (GCHandle)target;
			gchandle.Free();
			*(int*)o = 0;
		}

		[DebuggerStepThrough]
		[SecurityCritical]
		internal unsafe static bs* SetHandleTarget(bs* o, CAdjustView.delegate_proxy_type t)
		{
			// Replaces the target of the existing handle rather than allocating a new one, so the
			// slot keeps the same handle value.
			IntPtr target = (IntPtr)(*(int*)o);
			GCHandle gchandle = (GCHandle)target;
			gchandle.Target = t;
			return o;
		}

		[SecuritySafeCritical]
		internal unsafe static CAdjustView.delegate_proxy_type GetHandleTarget(bs* o)
		{
			IntPtr target = (IntPtr)(*(int*)o);
			GCHandle gchandle = (GCHandle)target;
			return (CAdjustView.delegate_proxy_type)gchandle.Target;
		}

		[SecuritySafeCritical]
		internal unsafe static CAdjustView.delegate_proxy_type GetHandleTargetReadOnly(bs* o)
		{
			IntPtr target = (IntPtr)(*(int*)o);
			GCHandle gchandle = (GCHandle)target;
			return (CAdjustView.delegate_proxy_type)gchandle.Target;
		}

		internal static unsafe void RegisterMessage3()
		{
			// Registers another window message string; the resulting ID is kept in a static field
			// like the ones above.
			Module1.ru = RegisterWindowMessageW(Module1.sz);
		}

		internal static unsafe void RegisterMessage4()
		{
			Module1.tl = RegisterWindowMessageW(Module1.vd);
		}

		internal static unsafe CObject* CreateFindView()
		{
			CFindView* o = (CFindView*)global::Sfup52.Module1.@new(260U);
			bool flag = false;
			CFindView* result;
			try
			{
				if (o != null)
				{
					result = global::Sfup52.Module1.CFindView_Construct(o);
					flag = true;
				}
				else
				{
					result = null;
					flag = true;
				}
			}
			finally
			{
				if (!flag)
				{
					global::Sfup52.Module1.___CxxCallUnwindDelDtor((delegate*<void*, void>)(&global::Sfup52.Module1.DeleteObject), (void*)o);
				}
			}
			return (CObject*)result;
		}

		internal static unsafe CRuntimeClass* GetFindViewBaseClass()
		{
			return global::Module1.WinFormsView_GetThisClass();
		}

		internal static unsafe AFX_MSGMAP* GetFindViewMessageMap(CFindView* o)
		{
			return global::Sfup52.Module1.CFindView_GetThisMessageMap();
		}

		internal static unsafe int PreCreateFindView(CFindView* o, tagCREATESTRUCTW* cs)
		{
			return global::Module1.CView_PreCreateWindow((CView*)o, cs);
		}

		internal static unsafe MsgWnd GetFindWnd(CFindView* o)
		{
			CWinFormsControlSite* ptr = (CWinFormsControlSite*)o->m_pSite;
			Control control = null;
			if (ptr != null)
			{
				control = global::Sfup52.Module1.GetSiteControl(ptr);
			}
			return (MsgWnd)(object)control;
		}

		internal static unsafe void SetFindManager(CFindView* o, CObject* pObj)
		{
			// Only MessageManager_ReplaceMessage, through ReplaceMessage, reads m_pMessageManager
			// here. It must be set before the control raises the replace event.
			o->m_pMessageManager = pObj;
			fk* proxies;
			MsgWnd msgWnd = global::Sfup52.Module1.GetFindWnd(o);
			proxies = (fk*)(&o->m_thisEvents);
			msgWnd.MessageActivatedEvent += new MessageActivatedDelegate(global::Sfup52.Module1.GetFindViewProxy(proxies, o).OnSelectionChanged);
			msgWnd.MessagesClearedEvent += new MessagesClearedDelegate(global::Sfup52.Module1.GetFindViewProxy(proxies, o).OnMessageCleared);
			// Only the find view subscribes to MessageReplaceEvent; SetMessageManager wires just
			// the activation and cleared events.
			msgWnd.MessageReplaceEvent += new DoUpdateDelegate(global::Sfup52.Module1.GetFindViewProxy(proxies, o).OnMessageReplace);
		}

		internal static unsafe void ReplaceMessage(CFindView* o, int pData, int pData1)
		{
			// Passes the two ints unchanged to the native message manager stored by
			// SetFindManager.
			global::Sfup52.Module1.MessageManager_ReplaceMessage(o->m_pMessageManager, pData, pData1);
		}

		internal static unsafe void OnFindViewInitialUpdate(CFindView* o)
		{
			global::Module1.CWinFormsView_OnInitialUpdate((CWinFormsView*)o);
			object obj = global::Sfup52.Module1.GetFindWnd(o);
			if (obj != null)
			{
				Size autoScrollMinSize = new Size(0, 0);
				((ScrollableControl)obj).AutoScrollMinSize = autoScrollMinSize;
			}
		}

		internal static unsafe void OnFindViewDraw(CFindView* o, CDC* pDC)
		{
		}

		internal static unsafe int OnFindViewPreparePrinting(CFindView* o, CPrintInfo* pInfo)
		{
			return global::Module1.CView_DoPreparePrinting((CView*)o, pInfo);
		}

		internal static unsafe void OnFindViewBeginPrinting(CFindView* o, CDC* pDC, CPrintInfo* pInfo)
		{
		}

		internal static unsafe void OnFindViewEndPrinting(CFindView* o, CDC* pDC, CPrintInfo* pInfo)
		{
		}

		internal static unsafe int OnFindViewEraseBackground(CFindView* o, CDC* pDC)
		{
			return 1;
		}

		internal static unsafe void AssertValidFindView(CFindView* o)
		{
		}

		internal unsafe static CFindView.delegate_proxy_type GetFindViewProxy(fk* o, CFindView* pNativeTarget)
		{
			fl* ptr = (fl*)((byte*)o + 4);
			if (global::Sfup52.Module1.GetHandleTarget(ptr) == null)
			{
				global::Sfup52.Module1.SetHandleTarget(ptr, new CFindView.delegate_proxy_type(pNativeTarget));
			}
			return global::Sfup52.Module1.GetHandleTarget(ptr);
		}

		[SecuritySafeCritical]
		[DebuggerStepThrough]
		internal unsafe static fl* AllocHandle(fl* o)
		{
			IntPtr intPtr = (IntPtr)GCHandle.Alloc(null);
			*(void**)o = intPtr.ToPointer();
			return o;
		}

		[SecurityCritical]
		[DebuggerStepThrough]
		internal unsafe static void FreeHandle(fl* o)
		{
			IntPtr target = (IntPtr)(*(int*)o);
			GCHandle gchandle = (GCHandle)target;
			gchandle.Free();
			*(int*)o = 0;
		}

		[DebuggerStepThrough]
		[SecurityCritical]
		internal unsafe static fl* SetHandleTarget(fl* o, CFindView.delegate_proxy_type t)
		{
			IntPtr target = (IntPtr)(*(int*)o);
			GCHandle gchandle = (GCHandle)target;
			gchandle.Target = t;
			return o;
		}

		[SecuritySafeCritical]
		internal unsafe static CFindView.delegate_proxy_type GetHandleTarget(fl* o)
		{
			IntPtr target = (IntPtr)(*(int*)o);
			GCHandle gchandle = (GCHandle)target;
			return (CFindView.delegate_proxy_type)gchandle.Target;
		}

		[SecuritySafeCritical]
		internal unsafe static CFindView.delegate_proxy_type GetHandleTargetReadOnly(fl* o)
		{
			IntPtr target = (IntPtr)(*(int*)o);
			GCHandle gchandle = (GCHandle)target;
			return (CFindView.delegate_proxy_type)gchandle.Target;
		}

		internal static unsafe void RegisterMessage5()
		{
			Module1.vz = RegisterWindowMessageW(Module1.xg);
		}

		internal static unsafe void RegisterMessage6()
		{
			Module1.xr = RegisterWindowMessageW(Module1.yz);
		}

		[return: MarshalAs(UnmanagedType.U1)]
		internal static unsafe bool AttachMessageView(CMessageManager* o, CWnd* pWnd, int bErrorWnd)
		{
			bool flag = false;
			if (pWnd != null)
			{
				// Finds the frame's child window with ID 59648. Unlike AttachUpdateView, no class
				// test is made, so bErrorWnd alone decides whether the window is treated as a
				// CMessageView or a CFindView.
				CWnd* ptr = global::Module1.CWnd_GetDescendantWindow((HWND__*)pWnd->m_hWnd, 59648, 1);
				if (ptr != null)
				{
					// A nonzero flag sets the control up as an error window, and zero sets it up
					// as a find window. Each case wires the manager through its own setter.
					if (bErrorWnd != 0)
					{
						global::Sfup52.Module1.GetMessageWnd((CMessageView*)ptr).Init(global::ElveRo.PG5.MessageWindow.WndType.ERRORWND);
						global::Sfup52.Module1.SetMessageManager((CMessageView*)ptr, (CObject*)o);
					}
					else
					{
						global::Sfup52.Module1.GetFindWnd((CFindView*)ptr).Init(global::ElveRo.PG5.MessageWindow.WndType.FINDWND);
						global::Sfup52.Module1.SetFindManager((CFindView*)ptr, (CObject*)o);
					}
					flag = true;
				}
			}
			return flag;
		}

		internal static unsafe int AddMessage(CMessageManager* o, CWnd* pWnd, int pType, char* pMessage, int pID, char* pModule, char* pSource, int pData, char* pDataStr)
		{
			// Stays -1 when the frame is null or has no pane child. Otherwise it takes the value
			// returned by the control's AddMessage.
			int result = -1;
			if (pWnd != null)
			{
				CWnd* ptr = global::Module1.CWnd_GetDescendantWindow((HWND__*)pWnd->m_hWnd, 59648, 1);
				if (ptr != null)
				{
					StMessage stmessage = default(StMessage);
					// Maps 0 to error and 1 to warning. Every other value, such as 2 or -1,
					// becomes info.
					if (pType == 0)
					{
						stmessage.type = global::ElveRo.PG5.MessageWindow.MsgType.MT_ERROR;
					}
					else
					{
						if (pType == 1)
						{
							stmessage.type = global::ElveRo.PG5.MessageWindow.MsgType.MT_WARNING;
						}
						else
						{
							stmessage.type = global::ElveRo.PG5.MessageWindow.MsgType.MT_INFO;
						}
					}
					stmessage.ErrorID = pID;
					stmessage.Source = new string(pSource);
					stmessage.Module = new string(pModule);
					stmessage.Description = new string(pMessage);
					stmessage.CallBackValue = pData;
					stmessage.CallBackStr = new string(pDataStr);
					result = global::Sfup52.Module1.GetMessageWnd((CMessageView*)ptr).AddMessage(stmessage);
				}
			}
			return result;
		}

		internal static unsafe int RemoveMessage(CMessageManager* o, CWnd* pWnd, char* pDataStr)
		{
			// -1 means no window was found. Otherwise the result is 1 or 0, depending on whether
			// the control removed a message matching the string.
			int result = -1;
			if (pWnd != null)
			{
				CWnd* ptr = global::Module1.CWnd_GetDescendantWindow((HWND__*)pWnd->m_hWnd, 59648, 1);
				if (ptr != null)
				{
					string pDataStr2 = new string(pDataStr);
					result = (global::Sfup52.Module1.GetMessageWnd((CMessageView*)ptr).RemoveMessageFromStr(pDataStr2) ? 1 : 0);
				}
			}
			return result;
		}

		internal static unsafe void ClearMessages(CMessageManager* o, CWnd* pWnd, char* pDataStr)
		{
			// pDataStr is not used here, because the control's Clear takes no arguments.
			if (pWnd != null)
			{
				CWnd* ptr = global::Module1.CWnd_GetDescendantWindow((HWND__*)pWnd->m_hWnd, 59648, 1);
				if (ptr != null)
				{
					global::Sfup52.Module1.GetMessageWnd((CMessageView*)ptr).Clear();
				}
			}
		}

		internal static unsafe int HasFocus(CMessageManager* o, CWnd* p_pWnd)
		{
			CWnd* ptr = global::Module1.CWnd_FromHandle(GetFocus());
			if (ptr != null)
			{
				for (;;)
				{
					// Compares window objects by pointer identity with p_pWnd, not by class. Focus
					// in any descendant of p_pWnd counts.
					if (ptr == (CWnd*)p_pWnd)
					{
						break;
					}
					HWND__* hwnd = ptr->m_hWnd;
					ptr = global::Module1.CWnd_FromHandle(GetParent((HWND__*)hwnd));
					if (ptr == null)
					{
						return 0;
					}
				}
				return 1;
			}
			return 0;
		}

		internal static unsafe void SelectAllMessages(CMessageManager* o, CWnd* pWnd)
		{
			if (pWnd != null)
			{
				CWnd* ptr = global::Module1.CWnd_GetDescendantWindow((HWND__*)pWnd->m_hWnd, 59648, 1);
				if (ptr != null)
				{
					// Selects every entry in the control found under the frame; does nothing if
					// the frame or child is missing.
					global::Sfup52.Module1.GetMessageWnd((CMessageView*)ptr).SelectAll();
				}
			}
		}

		internal static unsafe void RegisterMessage7()
		{
			Module1.zn = RegisterWindowMessageW(Module1.abd);
		}

		internal static unsafe CObject* CreateMessageView()
		{
			// Same allocate-construct-unwind pattern as CreateAdjustView, also with 260 bytes.
			CMessageView* o = (CMessageView*)global::Sfup52.Module1.@new(260U);
			bool flag = false;
			CMessageView* result;
			try
			{
				if (o != null)
				{
					result = global::Sfup52.Module1.CMessageView_Construct(o);
					flag = true;
				}
				else
				{
					result = null;
					flag = true;
				}
			}
			finally
			{
				if (!flag)
				{
					global::Sfup52.Module1.___CxxCallUnwindDelDtor((delegate*<void*, void>)(&global::Sfup52.Module1.DeleteObject), (void*)o);
				}
			}
			return (CObject*)result;
		}

		internal static unsafe CRuntimeClass* GetMessageViewBaseClass()
		{
			return global::Module1.WinFormsView_GetThisClass();
		}

		internal static unsafe AFX_MSGMAP* GetMessageViewMessageMap(CMessageView* o)
		{
			return global::Sfup52.Module1.CMessageView_GetThisMessageMap();
		}

		internal static unsafe int PreCreateMessageView(CMessageView* o, tagCREATESTRUCTW* cs)
		{
			return global::Module1.CView_PreCreateWindow((CView*)o, cs);
		}

		internal static unsafe MsgWnd GetMessageWnd(CMessageView* o)
		{
			CWinFormsControlSite* ptr = (CWinFormsControlSite*)o->m_pSite;
			Control control = null;
			if (ptr != null)
			{
				control = global::Sfup52.Module1.GetSiteControl(ptr);
			}
			return (MsgWnd)(object)control;
		}

		internal static unsafe void SetMessageManager(CMessageView* o, CObject* pObj)
		{
			// Call once per view, because each call adds another pair of subscriptions. Both
			// handlers go to the proxy that GetMessageViewProxy creates once per view.
			o->m_pMessageManager = pObj;
			fq* ptr2;
			MsgWnd msgWnd = global::Sfup52.Module1.GetMessageWnd(o);
			ptr2 = (fq*)(&o->m_thisEvents);
			msgWnd.MessageActivatedEvent += new global::ElveRo.PG5.MessageWindow.MessageActivatedDelegate(global::Sfup52.Module1.GetMessageViewProxy((fq*)ptr2, o).OnSelectionChanged);
			msgWnd.MessagesClearedEvent += new global::ElveRo.PG5.MessageWindow.MessagesClearedDelegate(global::Sfup52.Module1.GetMessageViewProxy((fq*)ptr2, o).OnMessageCleared);
		}
	}
}
