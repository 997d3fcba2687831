/*
 * Static functions that carry out the members of native view, symbol-manager and symbol-database
 * objects. Each takes the native object pointer and reads or writes its fields at fixed byte
 * offsets. Symbol-manager commands reach the hosted SymbolGrid in one of two ways: by walking up
 * from the focused window to a CSymbolView, or by finding the pane view under the window stored at
 * +32. They then call the grid. The database functions create a CSymMan at +4 on demand, forward
 * most work to it, and keep MFC-style linked lists whose nodes hold the next pointer at 0 and the
 * data pointer at 8. The GcRoot helpers keep a managed delegate proxy alive through a GCHandle
 * whose integer form is stored in native memory.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Security;
using System.Windows.Forms;
using Microsoft.VisualC;
using Microsoft.VisualC.MFC;
using System.Runtime.CompilerServices;

internal partial class Module1
{
    /// <summary>
    /// Passes both data values to NotifyManager, with the integer stored at offset 248 of the view
    /// as the first argument.
    /// </summary>
    internal static unsafe void SendToManager(CMessageView* __unmanaged_this, int pData, int pData1)
    {
      Module1.NotifyManager(*(int*)((IntPtr)__unmanaged_this + 248), pData, pData1);
    }

    internal static unsafe void OnInitialUpdate(CMessageView* __unmanaged_this)
    {
      // The base initial-update handling runs before the scroll size is reset, so any scroll
      // settings it applies are overridden afterwards.
      Module1.CWinFormsView_OnInitialUpdate((CWinFormsView*) __unmanaged_this);
      ScrollableControl control = Module1.GetControl(__unmanaged_this);
      // GetControl can return null when no WinForms control is hosted yet, so the reset is skipped
      // in that case.
      if (control != null)
      {
        // A zero minimum size means the control imposes no fixed auto-scroll area of its own.
        Size minSize = new Size(0, 0);
        control.AutoScrollMinSize = minSize;
      }
    }

    internal static unsafe void OnDraw(CMessageView* __unmanaged_this, CDC* pDC)
    {
    }

    /// <summary>
    /// DoPreparePrinting is MFC's standard step that shows the print dialog or prepares the default
    /// printer; a zero result cancels printing.
    /// </summary>
    internal static unsafe int OnPreparePrinting(CMessageView* __unmanaged_this, CPrintInfo* pInfo) => Module1.CView_DoPreparePrinting((CView*) __unmanaged_this, pInfo);

    internal static unsafe void OnBeginPrinting(CMessageView* __unmanaged_this, CDC* pDC, CPrintInfo* pInfo)
    {
    }

    internal static unsafe void OnEndPrinting(CMessageView* __unmanaged_this, CDC* pDC, CPrintInfo* pInfo)
    {
    }

    internal static unsafe void AssertValid(CMessageView* __unmanaged_this)
    {
    }

    /// <summary>
    /// Returning nonzero tells Windows the background is already erased, so the default erase is
    /// skipped and the hosted control paints the client area itself.
    /// </summary>
    internal static unsafe int OnEraseBkgnd(CMessageView* __unmanaged_this, CDC* pDC) => 1;

    /// <summary>
    /// Creates the managed proxy for a native target the first time it is asked for, then keeps it
    /// in the factory's GC root.
    /// </summary>
    internal static unsafe CMessageView.delegate_proxy_type GetProxy(
      msclr.delegate_map.@internal.DelegateProxyFactory* __unmanaged_this,
      CMessageView* pNativeTarget)
    {
      // The GC root handle lives at offset 4 of the factory object.
      GcRootProxy* proxy = (GcRootProxy*) ((IntPtr)__unmanaged_this + 4);
      // Once a proxy exists, later calls return that same proxy even if a different pNativeTarget
      // is passed.
      if (Module1.GcRootGet(proxy) == null)
        Module1.GcRootAssign(proxy, new CMessageView.delegate_proxy_type(pNativeTarget));
      return Module1.GcRootGet(proxy);
    }

    [DebuggerStepThrough]
    [SecuritySafeCritical]
    internal static unsafe GcRootProxy* GcRootInit(GcRootProxy* root)
    {
      // Allocates a normal, strong GCHandle with no target and writes its 32-bit integer form into
      // the first word of root. Whatever is assigned later stays alive until GcRootFree runs.
      IntPtr handle = (IntPtr) GCHandle.Alloc(null);
      *(int*) root = handle.ToInt32();
      return root;
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal static unsafe void GcRootFree(GcRootProxy* root)
    {
      // Rebuilds the handle from the stored integer. Freeing it releases the managed object, and
      // the word is then zeroed.
      GCHandle handle = (GCHandle) new IntPtr(*(int*) root);
      handle.Free();
      *(int*) root = 0;
    }

    [DebuggerStepThrough]
    [SecurityCritical]
    internal static unsafe GcRootProxy* GcRootAssign(GcRootProxy* root, CMessageView.delegate_proxy_type target)
    {
      // Reuses the handle created by GcRootInit. With a zero word the conversion back to a
      // GCHandle fails, so GcRootInit must run first.
      GCHandle handle = (GCHandle) new IntPtr(*(int*) root);
      handle.Target = target;
      return root;
    }

    [SecuritySafeCritical]
    internal static unsafe CMessageView.delegate_proxy_type GcRootGet(GcRootProxy* root)
    {
      // Returns the current target, which is null until GcRootAssign has stored a proxy.
      GCHandle handle = (GCHandle) new IntPtr(*(int*) root);
      return (CMessageView.delegate_proxy_type) handle.Target;
    }

    [SecuritySafeCritical]
    internal static unsafe CMessageView.delegate_proxy_type GcRootDeref(GcRootProxy* root)
    {
      // Reads the same target as GcRootGet through the same handle.
      GCHandle handle = (GCHandle) new IntPtr(*(int*) root);
      return (CMessageView.delegate_proxy_type) handle.Target;
    }

    internal static unsafe void RegisterMessageViewMessage()
    {
      // RegisterWindowMessageW returns the same ID for the same string within the session, and
      // zero on failure. The ID is kept in a static for later use.
      Module1.s_uMessageViewMsg = Module1.RegisterWindowMessageW(Module1.s_sMessageViewMsgName);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool SetBlockID(CSymbolManager* __unmanaged_this, CDocument* p_Doc, int p_blID)
    {
      // Returns false only when the document differs from the one stored at +36 and the symbol
      // pane is also closed. For example, a different document with the pane visible still goes on
      // to set the block ID.
      if ((int) p_Doc != *(int*)((IntPtr)__unmanaged_this + 36) && Module1.IsSymbolPaneVisible(__unmanaged_this) == 0)
        return false;
      CSymbolView* view = (CSymbolView*) Module1.GetSymbolView(__unmanaged_this, (CWnd*) *(int*)((IntPtr)__unmanaged_this + 32));
      // True is returned even when no symbol view is found and no grid is updated.
      if (view != null)
        Module1.GetEditor(view).BlockID = p_blID;
      return true;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool OpenDevice(CSymbolManager* __unmanaged_this, char* p_sDevice)
    {
      bool opened = false;
      ATL.CStringW* device = (ATL.CStringW*) ((IntPtr)__unmanaged_this + 40);
      // Work is done only when no device name is stored yet or the new name differs (the
      // comparison is nonzero).
      if (Module1.CSimpleString_IsEmpty((ATL.CSimpleStringW*) device) || Module1.CString_Compare(device, p_sDevice) != 0)
      {
        // A CSymMan is created only if none exists at +8. After that, every call returns false and
        // leaves the stored name unchanged.
        if (*(int*)((IntPtr)__unmanaged_this + 8) == 0)
        {
          // The name is stored before allocation, so it is already recorded if construction
          // throws.
          Module1.CString_Assign(device, p_sDevice);
          // Raw 60-byte allocation. If the constructor throws, the finally block frees the raw
          // memory and the exception continues; null memory yields a null manager.
          CSymMan* memory = (CSymMan*) Module1.@new(60U);
          CSymMan* symMan;
          bool constructed = false;
          try
          {
            if (memory != null)
              symMan = Module1.CSymMan_Construct(memory);
            else
              symMan = null;
            constructed = true;
          }
          finally
          {
            if (!constructed)
              Module1.___CxxCallUnwindDelDtor((delegate*<void*, void>) &Module1.OperatorDelete, (void*) memory);
          }
          *(int*)((IntPtr)__unmanaged_this + 8) = (int) symMan;
          // The view may be null here; it is passed through to CSymMan_OpenDevice as is.
          CSymbolView* view = (CSymbolView*) Module1.GetSymbolView(__unmanaged_this, (CWnd*) *(int*)((IntPtr)__unmanaged_this + 32));
          Module1.CSymMan_OpenDevice((CSymMan*) *(int*)((IntPtr)__unmanaged_this + 8), p_sDevice, (CView*) view);
          opened = true;
        }
      }
      return opened;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool AttachLocal(CSymbolManager* __unmanaged_this, CSymMan* p_pLocal)
    {
      bool attached = false;
      // Attaching needs the main CSymMan at +8. Without it nothing happens and false is returned.
      if (*(int*)((IntPtr)__unmanaged_this + 8) != 0)
      {
        CSymbolView* view = (CSymbolView*) Module1.GetSymbolView(__unmanaged_this, (CWnd*) *(int*)((IntPtr)__unmanaged_this + 32));
        Module1.CSymMan_AttachLocal(p_pLocal, (CSymMan*) *(int*)((IntPtr)__unmanaged_this + 8), (CView*) view);
        attached = true;
      }
      return attached;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool ActivateLocal(CSymbolManager* __unmanaged_this, CSymMan* p_pLocal)
    {
      bool activated = false;
      // A null local manager is rejected with false; otherwise it is activated against the pane's
      // symbol view.
      if (p_pLocal != null)
      {
        CSymbolView* view = (CSymbolView*) Module1.GetSymbolView(__unmanaged_this, (CWnd*) *(int*)((IntPtr)__unmanaged_this + 32));
        Module1.CSymMan_ActivateLocal(p_pLocal, (CView*) view);
        activated = true;
      }
      return activated;
    }

    internal static unsafe CView* GetSymbolView(CSymbolManager* __unmanaged_this, CWnd* p_pWnd)
    {
      if (p_pWnd != null)
      {
        // Reads m_hWnd at offset 32 of the given CWnd and searches its descendants for ID 59648.
        // The final 1 limits the result to windows that have a permanent MFC object. The manager
        // pointer itself is not used.
        CWnd* pane = Module1.CWnd_GetDescendantWindow((HWND__*) *(int*)((IntPtr)p_pWnd + 32), 59648, 1);
        // A match of another class is rejected, so callers get either a WinForms view or null.
        if (pane != null && Module1.CObject_IsKindOf((CObject*) pane, Module1.WinFormsView_GetThisClass()) != 0)
          return (CView*) pane;
      }
      return null;
    }

    internal static unsafe int IsFocused(CSymbolManager* __unmanaged_this)
    {
      // Starts at the window that has keyboard focus and climbs the parent chain.
      CWnd* wnd = Module1.CWnd_FromHandle(Module1.GetFocus());
      // Stops at the first ancestor that is a CSymbolView. It also stops when GetParent reaches
      // the top, because FromHandle then returns null.
      while (wnd != null && Module1.CObject_IsKindOf((CObject*) wnd, Module1.SymbolView_GetThisClass()) == 0)
        wnd = Module1.CWnd_FromHandle(Module1.GetParent((HWND__*) *(int*)((IntPtr)wnd + 32)));
      if (wnd != null)
        return 1;
      // No symbol view contains the focus, so the pane's grid is asked whether it holds focus
      // itself.
      CSymbolView* view = (CSymbolView*) Module1.GetSymbolView(__unmanaged_this, (CWnd*) *(int*)((IntPtr)__unmanaged_this + 32));
      if (view != null)
        return Module1.GetEditor(view).IsFocused() ? 1 : 0;
      return 0;
    }

    internal static unsafe void SetFocus(CSymbolManager* __unmanaged_this)
    {
      // Gives focus to the pane's grid, if the pane view exists.
      CSymbolView* view = (CSymbolView*) Module1.GetSymbolView(__unmanaged_this, (CWnd*) *(int*)((IntPtr)__unmanaged_this + 32));
      if (view != null)
        Module1.GetEditor(view).SetFocus();
    }

    internal static unsafe void Copy(CSymbolManager* __unmanaged_this)
    {
      // Prefers the symbol view that contains the focused window, so the command goes to the view
      // the user is working in.
      CWnd* wnd = Module1.CWnd_FromHandle(Module1.GetFocus());
      while (wnd != null && Module1.CObject_IsKindOf((CObject*) wnd, Module1.SymbolView_GetThisClass()) == 0)
        wnd = Module1.CWnd_FromHandle(Module1.GetParent((HWND__*) *(int*)((IntPtr)wnd + 32)));
      if (wnd != null)
      {
        Module1.GetEditor((CSymbolView*) wnd).Copy();
        return;
      }
      // If focus is outside every symbol view, the command falls back to the pane's view; with
      // neither, it does nothing.
      CSymbolView* view = (CSymbolView*) Module1.GetSymbolView(__unmanaged_this, (CWnd*) *(int*)((IntPtr)__unmanaged_this + 32));
      if (view != null)
        Module1.GetEditor(view).Copy();
    }

    internal static unsafe void Cut(CSymbolManager* __unmanaged_this)
    {
      // Same lookup as Copy: focused symbol view first, then the pane's view.
      CWnd* wnd = Module1.CWnd_FromHandle(Module1.GetFocus());
      while (wnd != null && Module1.CObject_IsKindOf((CObject*) wnd, Module1.SymbolView_GetThisClass()) == 0)
        wnd = Module1.CWnd_FromHandle(Module1.GetParent((HWND__*) *(int*)((IntPtr)wnd + 32)));
      if (wnd != null)
      {
        Module1.GetEditor((CSymbolView*) wnd).Cut();
        return;
      }
      CSymbolView* view = (CSymbolView*) Module1.GetSymbolView(__unmanaged_this, (CWnd*) *(int*)((IntPtr)__unmanaged_this + 32));
      if (view != null)
        Module1.GetEditor(view).Cut();
    }

    internal static unsafe void Paste(CSymbolManager* __unmanaged_this)
    {
      // Same lookup as Copy: focused symbol view first, then the pane's view.
      CWnd* wnd = Module1.CWnd_FromHandle(Module1.GetFocus());
      while (wnd != null && Module1.CObject_IsKindOf((CObject*) wnd, Module1.SymbolView_GetThisClass()) == 0)
        wnd = Module1.CWnd_FromHandle(Module1.GetParent((HWND__*) *(int*)((IntPtr)wnd + 32)));
      if (wnd != null)
      {
        Module1.GetEditor((CSymbolView*) wnd).Paste();
        return;
      }
      CSymbolView* view = (CSymbolView*) Module1.GetSymbolView(__unmanaged_this, (CWnd*) *(int*)((IntPtr)__unmanaged_this + 32));
      if (view != null)
        Module1.GetEditor(view).Paste();
    }

    internal static unsafe void Delete(CSymbolManager* __unmanaged_this)
    {
      // Same lookup as Copy: focused symbol view first, then the pane's view.
      CWnd* wnd = Module1.CWnd_FromHandle(Module1.GetFocus());
      while (wnd != null && Module1.CObject_IsKindOf((CObject*) wnd, Module1.SymbolView_GetThisClass()) == 0)
        wnd = Module1.CWnd_FromHandle(Module1.GetParent((HWND__*) *(int*)((IntPtr)wnd + 32)));
      if (wnd != null)
      {
        Module1.GetEditor((CSymbolView*) wnd).Delete();
        return;
      }
      CSymbolView* view = (CSymbolView*) Module1.GetSymbolView(__unmanaged_this, (CWnd*) *(int*)((IntPtr)__unmanaged_this + 32));
      if (view != null)
        Module1.GetEditor(view).Delete();
    }

    internal static unsafe void SelectAll(CSymbolManager* __unmanaged_this)
    {
      // Same lookup as Copy: focused symbol view first, then the pane's view.
      CWnd* wnd = Module1.CWnd_FromHandle(Module1.GetFocus());
      while (wnd != null && Module1.CObject_IsKindOf((CObject*) wnd, Module1.SymbolView_GetThisClass()) == 0)
        wnd = Module1.CWnd_FromHandle(Module1.GetParent((HWND__*) *(int*)((IntPtr)wnd + 32)));
      if (wnd != null)
      {
        Module1.GetEditor((CSymbolView*) wnd).SelectAll();
        return;
      }
      CSymbolView* view = (CSymbolView*) Module1.GetSymbolView(__unmanaged_this, (CWnd*) *(int*)((IntPtr)__unmanaged_this + 32));
      if (view != null)
        Module1.GetEditor(view).SelectAll();
    }

    internal static unsafe void Undo(CSymbolManager* __unmanaged_this)
    {
      // There is no pane fallback here, so Undo does nothing unless focus is inside a symbol view.
      CWnd* wnd = Module1.CWnd_FromHandle(Module1.GetFocus());
      while (wnd != null && Module1.CObject_IsKindOf((CObject*) wnd, Module1.SymbolView_GetThisClass()) == 0)
        wnd = Module1.CWnd_FromHandle(Module1.GetParent((HWND__*) *(int*)((IntPtr)wnd + 32)));
      if (wnd != null)
        Module1.GetEditor((CSymbolView*) wnd).Undo();
    }

    internal static unsafe void Redo(CSymbolManager* __unmanaged_this)
    {
      // Like Undo, this acts only on a symbol view that contains the focus.
      CWnd* wnd = Module1.CWnd_FromHandle(Module1.GetFocus());
      while (wnd != null && Module1.CObject_IsKindOf((CObject*) wnd, Module1.SymbolView_GetThisClass()) == 0)
        wnd = Module1.CWnd_FromHandle(Module1.GetParent((HWND__*) *(int*)((IntPtr)wnd + 32)));
      if (wnd != null)
        Module1.GetEditor((CSymbolView*) wnd).Redo();
    }

    internal static unsafe int CanCopy(CSymbolManager* __unmanaged_this)
    {
      // The answer comes from the focused view's grid if there is one, else from the pane's grid,
      // else 0.
      CWnd* wnd = Module1.CWnd_FromHandle(Module1.GetFocus());
      while (wnd != null && Module1.CObject_IsKindOf((CObject*) wnd, Module1.SymbolView_GetThisClass()) == 0)
        wnd = Module1.CWnd_FromHandle(Module1.GetParent((HWND__*) *(int*)((IntPtr)wnd + 32)));
      if (wnd != null)
        return Module1.GetEditor((CSymbolView*) wnd).CanCopy() ? 1 : 0;
      CSymbolView* view = (CSymbolView*) Module1.GetSymbolView(__unmanaged_this, (CWnd*) *(int*)((IntPtr)__unmanaged_this + 32));
      if (view != null)
        return Module1.GetEditor(view).CanCopy() ? 1 : 0;
      return 0;
    }

    internal static unsafe void GotoDefinition(CSymbolManager* __unmanaged_this)
    {
      // This acts only on a focused symbol view; there is no pane fallback.
      CWnd* wnd = Module1.CWnd_FromHandle(Module1.GetFocus());
      while (wnd != null && Module1.CObject_IsKindOf((CObject*) wnd, Module1.SymbolView_GetThisClass()) == 0)
        wnd = Module1.CWnd_FromHandle(Module1.GetParent((HWND__*) *(int*)((IntPtr)wnd + 32)));
      if (wnd != null)
        Module1.GetEditor((CSymbolView*) wnd).GotoDefinition();
    }

    internal static unsafe void ShowReplaceDlg(CSymbolManager* __unmanaged_this)
    {
      // The replace dialog opens only for a symbol view that contains the focus.
      CWnd* wnd = Module1.CWnd_FromHandle(Module1.GetFocus());
      while (wnd != null && Module1.CObject_IsKindOf((CObject*) wnd, Module1.SymbolView_GetThisClass()) == 0)
        wnd = Module1.CWnd_FromHandle(Module1.GetParent((HWND__*) *(int*)((IntPtr)wnd + 32)));
      if (wnd != null)
        Module1.GetEditor((CSymbolView*) wnd).ShowReplaceDlg();
    }

    internal static unsafe int CanGotoDef(CSymbolManager* __unmanaged_this)
    {
      // Returns 0 whenever focus is outside every symbol view, because there is no pane fallback.
      CWnd* wnd = Module1.CWnd_FromHandle(Module1.GetFocus());
      while (wnd != null && Module1.CObject_IsKindOf((CObject*) wnd, Module1.SymbolView_GetThisClass()) == 0)
        wnd = Module1.CWnd_FromHandle(Module1.GetParent((HWND__*) *(int*)((IntPtr)wnd + 32)));
      if (wnd != null)
        return Module1.GetEditor((CSymbolView*) wnd).CanGotoDef() ? 1 : 0;
      return 0;
    }

    internal static unsafe int CanPaste(CSymbolManager* __unmanaged_this)
    {
      // Same order as CanCopy: focused view first, then the pane's view, then 0.
      CWnd* wnd = Module1.CWnd_FromHandle(Module1.GetFocus());
      while (wnd != null && Module1.CObject_IsKindOf((CObject*) wnd, Module1.SymbolView_GetThisClass()) == 0)
        wnd = Module1.CWnd_FromHandle(Module1.GetParent((HWND__*) *(int*)((IntPtr)wnd + 32)));
      if (wnd != null)
        return Module1.GetEditor((CSymbolView*) wnd).CanPaste() ? 1 : 0;
      CSymbolView* view = (CSymbolView*) Module1.GetSymbolView(__unmanaged_this, (CWnd*) *(int*)((IntPtr)__unmanaged_this + 32));
      if (view != null)
        return Module1.GetEditor(view).CanPaste() ? 1 : 0;
      return 0;
    }

    internal static unsafe int CanDelete(CSymbolManager* __unmanaged_this)
    {
      // Same order as CanCopy: focused view first, then the pane's view, then 0.
      CWnd* wnd = Module1.CWnd_FromHandle(Module1.GetFocus());
      while (wnd != null && Module1.CObject_IsKindOf((CObject*) wnd, Module1.SymbolView_GetThisClass()) == 0)
        wnd = Module1.CWnd_FromHandle(Module1.GetParent((HWND__*) *(int*)((IntPtr)wnd + 32)));
      if (wnd != null)
        return Module1.GetEditor((CSymbolView*) wnd).CanDelete() ? 1 : 0;
      CSymbolView* view = (CSymbolView*) Module1.GetSymbolView(__unmanaged_this, (CWnd*) *(int*)((IntPtr)__unmanaged_this + 32));
      if (view != null)
        return Module1.GetEditor(view).CanDelete() ? 1 : 0;
      return 0;
    }

    internal static unsafe int CanSelectAll(CSymbolManager* __unmanaged_this)
    {
      // Same order as CanCopy: focused view first, then the pane's view, then 0.
      CWnd* wnd = Module1.CWnd_FromHandle(Module1.GetFocus());
      while (wnd != null && Module1.CObject_IsKindOf((CObject*) wnd, Module1.SymbolView_GetThisClass()) == 0)
        wnd = Module1.CWnd_FromHandle(Module1.GetParent((HWND__*) *(int*)((IntPtr)wnd + 32)));
      if (wnd != null)
        return Module1.GetEditor((CSymbolView*) wnd).CanSelectAll() ? 1 : 0;
      CSymbolView* view = (CSymbolView*) Module1.GetSymbolView(__unmanaged_this, (CWnd*) *(int*)((IntPtr)__unmanaged_this + 32));
      if (view != null)
        return Module1.GetEditor(view).CanSelectAll() ? 1 : 0;
      return 0;
    }

    internal static unsafe void AttachPane(CSymbolManager* __unmanaged_this, CXTPDockingPane* pPane)
    {
      // Only the pane with ID 294 receives the window stored at +32; any other pane is left
      // untouched.
      if (Module1.CXTPDockingPane_GetID(pPane) == 294)
        Module1.CXTPDockingPane_Attach(pPane, (CWnd*) *(int*)((IntPtr)__unmanaged_this + 32));
    }

    internal static unsafe void CloseEditing(CSymbolManager* __unmanaged_this)
    {
      // Editing is closed only when both the field at +36 and the window at +32 are nonzero.
      if (*(int*)((IntPtr)__unmanaged_this + 36) != 0)
      {
        uint wnd = (uint) *(int*)((IntPtr)__unmanaged_this + 32);
        if (wnd != 0U)
        {
          CSymbolView* view = (CSymbolView*) Module1.GetSymbolView(__unmanaged_this, (CWnd*) wnd);
          if (view != null)
            Module1.GetEditor(view).CloseEditing();
        }
      }
    }

    internal static unsafe void HideSymbolPane(CSymbolManager* __unmanaged_this)
    {
      // The pane manager is embedded at offset 9728 of the object whose pointer sits at +4. It
      // uses the same pane ID, 294, as AttachPane.
      Module1.CXTPDockingPaneManager_ClosePane((CXTPDockingPaneManager*) (*(int*)((IntPtr)__unmanaged_this + 4) + 9728), 294);
    }

    internal static unsafe void ShowSymbolPane(CSymbolManager* __unmanaged_this)
    {
      Module1.CXTPDockingPaneManager_ShowPane((CXTPDockingPaneManager*) (*(int*)((IntPtr)__unmanaged_this + 4) + 9728), 294, 1);
    }

    internal static unsafe int IsSymbolPaneVisible(CSymbolManager* __unmanaged_this)
    {
      // IsPaneClosed returns nonzero for a closed pane, which this maps to 0. Any pane that is not
      // closed counts as visible.
      return Module1.CXTPDockingPaneManager_IsPaneClosed((CXTPDockingPaneManager*) (*(int*)((IntPtr)__unmanaged_this + 4) + 9728), 294) == 0 ? 1 : 0;
    }

    internal static unsafe void RegisterSymbolManagerMessage()
    {
      // Same registration pattern as the message-view message, stored in its own static.
      Module1.s_uSymbolManagerMsg = Module1.RegisterWindowMessageW(Module1.s_sSymbolManagerMsgName);
    }

    internal static unsafe CObject* SymbolView_CreateObject()
    {
      // MFC dynamic-creation factory: allocates 252 bytes and runs the constructor. It uses the
      // same cleanup-on-throw pattern as the manager allocation.
      CSymbolView* memory = (CSymbolView*) Module1.@new(252U);
      CSymbolView* view;
      bool constructed = false;
      try
      {
        if (memory != null)
          view = Module1.SymbolView_Construct(memory);
        else
          view = null;
        constructed = true;
      }
      finally
      {
        if (!constructed)
          Module1.___CxxCallUnwindDelDtor((delegate*<void*, void>) &Module1.OperatorDelete, (void*) memory);
      }
      return (CObject*) view;
    }

    internal static unsafe CRuntimeClass* SymbolView_GetBaseClass() => Module1.WinFormsView_GetThisClass();

    internal static unsafe AFX_MSGMAP* GetMessageMap(CSymbolView* __unmanaged_this) => Module1.SymbolView_GetThisMessageMap();

    internal static unsafe int PreCreateWindow(CSymbolView* __unmanaged_this, tagCREATESTRUCTW* cs) => Module1.CView_PreCreateWindow((CView*) __unmanaged_this, cs);

    internal static unsafe ElveRo.PG5.SymbolManager.SymbolGrid GetEditor(CSymbolView* __unmanaged_this)
    {
      // The control site pointer is at +236. Without a site the result is null.
      CWinFormsControlSite* site = (CWinFormsControlSite*) *(int*)((IntPtr)__unmanaged_this + 236);
      Control control = null;
      if (site != null)
        control = Module1.CWinFormsControlSite_GetControl(site);
      // A null control casts to null. A hosted control of another type makes the cast throw
      // InvalidCastException.
      return (ElveRo.PG5.SymbolManager.SymbolGrid) (object) control;
    }

    internal static unsafe void SetManager(CSymbolView* __unmanaged_this, CObject* pMan)
    {
      *(int*)((IntPtr)__unmanaged_this + 248) = (int) pMan;
      Module1.GetEditor(__unmanaged_this);
    }

    internal static unsafe void OnInitialUpdate(CSymbolView* __unmanaged_this)
    {
      Module1.CWinFormsView_OnInitialUpdate((CWinFormsView*) __unmanaged_this);
      // Same initial-update sequence as the message view, applied to the SymbolGrid.
      ScrollableControl control = Module1.GetEditor(__unmanaged_this);
      if (control != null)
      {
        Size minSize = new Size(0, 0);
        control.AutoScrollMinSize = minSize;
      }
    }

    internal static unsafe void OnDraw(CSymbolView* __unmanaged_this, CDC* pDC)
    {
    }

    internal static unsafe int OnEraseBkgnd(CSymbolView* __unmanaged_this, CDC* pDC) => 1;

    internal static unsafe int OnPreparePrinting(CSymbolView* __unmanaged_this, CPrintInfo* pInfo) => Module1.CView_DoPreparePrinting((CView*) __unmanaged_this, pInfo);

    internal static unsafe void OnBeginPrinting(CSymbolView* __unmanaged_this, CDC* pDC, CPrintInfo* pInfo)
    {
    }

    internal static unsafe void OnEndPrinting(CSymbolView* __unmanaged_this, CDC* pDC, CPrintInfo* pInfo)
    {
    }

    internal static unsafe int PreTranslateMessage(CSymbolView* __unmanaged_this, tagMSG* pMsg)
    {
      // In a MSG structure the message ID sits at offset 4 and wParam at offset 8.
      uint message = (uint) *(int*)((IntPtr)pMsg + 4);
      // Only messages 256 through 265 are examined, and inside that range only 256 and 260 have
      // their wParam checked.
      if (message >= 256U && message <= 265U)
      {
        if (message == 256U || message == 260U)
        {
          switch ((uint) *(int*)((IntPtr)pMsg + 8))
          {
            case 9U:
            case 35U:
            case 36U:
            case 106U:
            case 107U:
            case 109U:
            case 111U:
              // The listed wParam values are translated and dispatched here. Returning 1 marks the
              // message as handled, so the base PreTranslateMessage and any parent pre-translation
              // never see it.
              Module1.TranslateMessage(pMsg);
              Module1.DispatchMessageW(pMsg);
              return 1;
          }
        }
      }
      // All other messages go through the normal WinForms-view pre-translation.
      return Module1.CWinFormsView_PreTranslateMessage((CWinFormsView*) __unmanaged_this, pMsg);
    }

    internal static unsafe void RegisterSymbolViewMessage()
    {
      Module1.s_uSymbolViewMsg = Module1.RegisterWindowMessageW(Module1.s_sSymbolViewMsgName);
    }

    internal static unsafe void Ensure_SymMan(CSymDataBase* __unmanaged_this)
    {
      // The CSymMan is created once; later calls find a nonzero pointer at +4 and do nothing.
      if (*(int*)((IntPtr)__unmanaged_this + 4) == 0)
      {
        CSymMan* memory = (CSymMan*) Module1.@new(60U);
        CSymMan* symMan;
        bool constructed = false;
        try
        {
          if (memory != null)
            symMan = Module1.CSymMan_Construct(memory);
          else
            symMan = null;
          constructed = true;
        }
        finally
        {
          if (!constructed)
            Module1.___CxxCallUnwindDelDtor((delegate*<void*, void>) &Module1.OperatorDelete, (void*) memory);
        }
        *(int*)((IntPtr)__unmanaged_this + 4) = (int) symMan;
        // Global data is initialised with null arguments before the manager is handed to
        // SetSymMan, which reads it back from +4.
        Module1.CSymMan_InitGlobalData(symMan, (char*) null, (tagProjInfo*) null);
        Module1.SetSymMan(__unmanaged_this, (CSymMan*) *(int*)((IntPtr)__unmanaged_this + 4));
      }
    }

    internal static unsafe void SetDevice(CSymDataBase* __unmanaged_this, char* p_sModule)
    {
      CSymMan* symMan = (CSymMan*) *(int*)((IntPtr)__unmanaged_this + 4);
      if (symMan != null)
        Module1.CSymMan_SetDevice(symMan, p_sModule);
    }

    internal static unsafe int SetEdited(CSymDataBase* __unmanaged_this, int pbState)
    {
      // Example: if the stored state is 0 and pbState is 1, the function stores 1, calls
      // SetChanged with 0, and returns 0. Equal values make no call.
      int current = *(int*)((IntPtr)__unmanaged_this + 44);
      int previous = current;
      if (current != pbState)
      {
        *(int*)((IntPtr)__unmanaged_this + 44) = pbState;
        int unchanged = pbState == 0 ? 1 : 0;
        Module1.CSymMan_SetChanged((CSymMan*) *(int*)((IntPtr)__unmanaged_this + 4), unchanged);
      }
      return previous;
    }

    /// <summary>
    /// The symbol record holds three fixed buffers back to back: the name (81 characters from byte
    /// 0), the comment (81 from byte 162) and the value (121 from byte 324).
    /// </summary>
    internal static unsafe int AssignName(char* szName, tagSymbol* lpSymbol)
    {
      int num = 0;
      if (lpSymbol != null)
      {
        // A null or empty name clears the first character and sets the integer at offset 608 to 1.
        // A non-empty name is copied and leaves that integer unchanged.
        if (szName != null && *szName != '\0')
          Module1.wcsncpy((char*) lpSymbol, szName, 81U);
        else
        {
          *(short*) lpSymbol = (short) 0;
          *(int*)((IntPtr)lpSymbol + 608) = 1;
        }
        // Returns 1 for any non-null symbol, whatever the name was.
        num = 1;
      }
      return num;
    }

    internal static unsafe int SetComment(char* szComment, tagSymbol* lpSymbol)
    {
      int num = 0;
      if (lpSymbol != null)
      {
        // The comment starts at byte 162, which is the name's 81 characters times 2 bytes. Null
        // clears it; an empty string copies as empty.
        if (szComment == null)
          *(short*)((IntPtr)lpSymbol + 162) = (short) 0;
        else
          Module1.wcsncpy((char*)((IntPtr)lpSymbol + 162), szComment, 81U);
        num = 1;
      }
      return num;
    }

    internal static unsafe int SetValue(char* szValue, tagSymbol* lpSymbol)
    {
      int num = 0;
      if (lpSymbol != null)
      {
        // The value starts at byte 324, which is 162 + 162. Its 121 characters take 242 bytes and
        // end at 566, just before the text pointer at 568.
        if (szValue == null)
          *(short*)((IntPtr)lpSymbol + 324) = (short) 0;
        else
          Module1.wcsncpy((char*)((IntPtr)lpSymbol + 324), szValue, 121U);
        num = 1;
      }
      return num;
    }

    internal static unsafe int UserAssign(
      char* lpcText,
      int iReserveSize,
      tagSymbol* pSym)
    {
      int result = 0;
      if (pSym != null)
      {
        // The previous heap text is kept so it can be released only after the new pointer is in
        // place.
        char* oldText = (char*) *(int*)((IntPtr)pSym + 568);
        if (lpcText != null && *lpcText != '\0')
        {
          char* end = lpcText;
          while (*end != '\0')
            ++end;
          // Counts characters including the terminator, so "abc" gives a length of 4 and a size of
          // 8 bytes.
          uint length = (uint) (end - lpcText) + 1U;
          // The size is doubled for two-byte characters. Lengths above half of uint.MaxValue are
          // clamped to uint.MaxValue instead of wrapping.
          uint size = length > (uint.MaxValue >> 1) ? uint.MaxValue : length << 1;
          char* copy = (char*) Module1.OperatorNewArray(size);
          // On allocation failure the function returns 0 with the symbol untouched, including the
          // old text and the reserve size.
          if (copy == null)
            return 0;
          *(int*)((IntPtr)pSym + 568) = (int) copy;
          Module1.wmemcpy(copy, lpcText, length);
        }
        else
          *(int*)((IntPtr)pSym + 568) = 0;
        *(int*)((IntPtr)pSym + 584) = iReserveSize;
        // The old text is freed only after the record points at the new copy or at null.
        if (oldText != null)
          Module1.OperatorDeleteArray((void*) oldText);
        result = 1;
      }
      return result;
    }

    internal static unsafe void SetDatabaseVersion(CSymDataBase* __unmanaged_this, int Version)
    {
      *(int*)((IntPtr)__unmanaged_this + 48) = Version;
      // Versions 270336, 270337, 270338, 1181333 and 2490771 give 30 at +52; 2229649 gives 28;
      // 2427280 gives 26. For example, 2229649 is stored at +48 with 28 at +52.
      if (Version != 270336 && Version != 270337 && (Version != 270338 && Version != 1181333) && Version != 2490771)
      {
        if (Version != 2229649)
        {
          // Any unlisted version zeroes both +48 and +52, so an unknown version is not kept.
          if (Version != 2427280)
          {
            *(int*)((IntPtr)__unmanaged_this + 52) = 0;
            *(int*)((IntPtr)__unmanaged_this + 48) = 0;
            return;
          }
          *(int*) ((IntPtr) __unmanaged_this + 52) = 26;
          return;
        }
        *(int*)((IntPtr)__unmanaged_this + 52) = 28;
      }
      else
        *(int*)((IntPtr)__unmanaged_this + 52) = 30;
    }

    internal static unsafe int Load(
      CSymDataBase* __unmanaged_this,
      CFileMore* ResourceFileHandle,
      int p_bIgnoreErrors)
    {
      // The advanced symbol data is built only after a successful load; a 0 result skips it.
      int num = Module1.LoadInt32(__unmanaged_this, ResourceFileHandle, p_bIgnoreErrors);
      if (num != 0)
        Module1.BuildAdvSymbol(__unmanaged_this);
      return num;
    }

    internal static unsafe int LoadPCD(CSymDataBase* __unmanaged_this, int hFile, eFILE_FORMAT ff) => Module1.LoadPCDInt32(__unmanaged_this, hFile, ff);

    internal static unsafe int OnCreateDocument(CSymDataBase* __unmanaged_this, char* p_Name) => 1;

    internal static unsafe void SetLocalOnly(CSymDataBase* __unmanaged_this, int bState, uint p_PCDCONN) => Module1.CSymMan_SetLocalOnly((CSymMan*) *(int*)((IntPtr)__unmanaged_this + 4), bState, p_PCDCONN);

    internal static unsafe void SetElementFlagAllowed(CSymDataBase* __unmanaged_this, int bState) => Module1.CSymMan_SetElementFlagAllowed((CSymMan*) *(int*)((IntPtr)__unmanaged_this + 4), bState);

    /// <summary>
    /// The values go into statics, so these import settings are shared by every database instance.
    /// The instance pointer is not used.
    /// </summary>
    internal static unsafe void SetImportPara(
      CSymDataBase* __unmanaged_this,
      int p_ImportWarnReplace,
      int p_ImportAddNewElements,
      int p_bCheckCollision,
      int p_OverwriteElements,
      int p_UpdateSymbol)
    {
      Module1.s_ImportWarnReplace = p_ImportWarnReplace;
      Module1.s_ImportAddNewElements = p_ImportAddNewElements;
      Module1.s_bCheckCollision = p_bCheckCollision;
      Module1.s_OverwriteElements = p_OverwriteElements;
      Module1.s_UpdateSymbol = p_UpdateSymbol;
    }

    internal static unsafe int LoadHelpFixups(
      CSymDataBase* __unmanaged_this,
      eRMMODIFIED FlagRMModified)
    {
      int num = 0;
      // Only a query returns the real changed state. Both the modified and not-modified flags call
      // SetHelpChanged and return 0, as does any other value.
      switch (FlagRMModified)
      {
        case eRMMODIFIED.RM_QUERY_MODIFIED:
          num = Module1.HelpChanged(__unmanaged_this);
          break;
        case eRMMODIFIED.RM_MODIFIED:
          Module1.SetHelpChanged(__unmanaged_this);
          break;
        case eRMMODIFIED.RM_NOT_MODIFIED:
          Module1.SetHelpChanged(__unmanaged_this);
          break;
      }
      return num;
    }

    internal static unsafe int Compose_SR_Help(
      CSymDataBase* __unmanaged_this,
      int Enable,
      int Req)
    {
      return 0;
    }

    internal static unsafe int HelpChanged(CSymDataBase* __unmanaged_this) => Module1.CSymMan_HelpChanged((CSymMan*) *(int*)((IntPtr)__unmanaged_this + 4));

    /// <summary>
    /// Always passes 0 to the manager's help-changed setter.
    /// </summary>
    internal static unsafe void SetHelpChanged(CSymDataBase* __unmanaged_this) => Module1.CSymMan_SetHelpChanged((CSymMan*) *(int*)((IntPtr)__unmanaged_this + 4), 0);

    internal static unsafe int AllowChecksum(CSymDataBase* __unmanaged_this, int bEnable)
    {
      // Swaps in the new checksum setting and returns the previous one, so callers can restore it
      // later.
      int num = *(int*)((IntPtr)__unmanaged_this + 56);
      *(int*)((IntPtr)__unmanaged_this + 56) = bEnable;
      return num;
    }

    internal static unsafe int ResolveAlterablePage(
      CSymDataBase* __unmanaged_this,
      int iPage,
      int bDelPage)
    {
      // Uses the block handle that SetLocInfo stored at +144, so SetLocInfo must run first. A zero
      // bDelPage reserves space; anything else removes it.
      return bDelPage == 0 ? Module1.ReserveSpace(__unmanaged_this, iPage, (uint) *(int*)((IntPtr)__unmanaged_this + 144)) : Module1.RemoveSpace(__unmanaged_this, iPage, (uint) *(int*)((IntPtr)__unmanaged_this + 144));
    }

    internal static unsafe void SetLocInfo(
      CSymDataBase* __unmanaged_this,
      uint blockhandle,
      int pageindex)
    {
      *(int*)((IntPtr)__unmanaged_this + 144) = (int) blockhandle;
      *(int*)((IntPtr)__unmanaged_this + 148) = pageindex;
    }

    internal static unsafe int GetFUPLAIndex(CSymDataBase* __unmanaged_this, char* p_sName)
    {
      int fuplAindex = 0;
      // The list head is at +156, inside the list object at +152. Each node keeps its next pointer
      // at 0 and its element at 8.
      __POSITION* position = (__POSITION*) *(int*)((IntPtr)__unmanaged_this + 156);
      if (position != null)
      {
        do
        {
          __POSITION* current = position;
          position = (__POSITION*) *(int*)position;
          tagFUPLATYPES* fuplaType = (tagFUPLATYPES*) *(int*)((IntPtr)current + 8);
          // The loop does not stop at a match, so the last entry with this name wins. With no
          // match the result is 0.
          if (Module1.CString_Compare((ATL.CStringW*)((IntPtr)fuplaType + 4), p_sName) == 0)
            fuplAindex = *(int*)((IntPtr)fuplaType + 8);
        }
        while (position != null);
      }
      return fuplAindex;
    }

    internal static unsafe void destroy_FUPLAs(CSymDataBase* __unmanaged_this)
    {
      __POSITION* position = (__POSITION*) *(int*)((IntPtr)__unmanaged_this + 156);
      if (position != null)
      {
        do
        {
          __POSITION* current = position;
          position = (__POSITION*) *(int*)position;
          tagFUPLATYPES* fuplaType = (tagFUPLATYPES*) *(int*)((IntPtr)current + 8);
          // Each element's string is destroyed before the element is freed. The next pointer was
          // read beforehand, so the walk does not depend on freed data.
          if (fuplaType != null)
          {
            Module1.CString_Destroy((ATL.CStringW*)((IntPtr)fuplaType + 4));
            Module1.delete((void*) fuplaType);
          }
        }
        while (position != null);
      }
      // The nodes themselves are released only after all elements are gone.
      Module1.FuplaTypeList_RemoveAll((FuplaTypeList*)((IntPtr)__unmanaged_this + 152));
    }

    internal static unsafe int DeleteFUPLAIndex(CSymDataBase* __unmanaged_this, char* p_sName)
    {
      int num = 0;
      __POSITION* position = (__POSITION*) *(int*)((IntPtr)__unmanaged_this + 156);
      __POSITION* found = position;
      tagFUPLATYPES* fuplaType = null;
      bool matched = false;
      while (position != null)
      {
        __POSITION* current = position;
        position = (__POSITION*) *(int*)position;
        fuplaType = (tagFUPLATYPES*) *(int*)((IntPtr)current + 8);
        if (Module1.CString_Compare((ATL.CStringW*)((IntPtr)fuplaType + 4), p_sName) == 0)
        {
          matched = true;
          break;
        }
        // found moves to the next node on each miss, so when the loop breaks it holds the matching
        // node.
        found = position;
      }
      if (matched)
      {
        // The integer at +8 acts as a reference count. For example, 2 becomes 1 and the entry
        // stays, while 1 becomes 0 and the entry is unlinked and freed.
        --*(int*)((IntPtr)fuplaType + 8);
        if (*(int*)((IntPtr)fuplaType + 8) == 0)
        {
          Module1.FuplaTypeList_RemoveAt((FuplaTypeList*)((IntPtr)__unmanaged_this + 152), found);
          Module1.CString_Destroy((ATL.CStringW*)((IntPtr)fuplaType + 4));
          Module1.delete((void*) fuplaType);
        }
        // Returns 1 for any match, whether or not the entry was removed.
        num = 1;
      }
      return num;
    }

    internal static unsafe int GetSymbolByHandle(
      CSymDataBase* __unmanaged_this,
      uint hSymbol,
      char* Label)
    {
      *(short*) Label = (short) 0;
      __POSITION* position = (__POSITION*) *(int*)((IntPtr)__unmanaged_this + 184);
      int num = 0;
      while (position != null)
      {
        __POSITION* current = position;
        position = (__POSITION*) *(int*)position;
        int* entry = (int*) *(int*)((IntPtr)current + 8);
        // Each element begins with the symbol handle, followed by a string holding its label.
        if (*entry == (int) hSymbol)
        {
          ATL.CSimpleStringW* name = (ATL.CSimpleStringW*)((IntPtr)entry + 4);
          // Copies length + 1 characters so the terminator is included. The first match ends the
          // search.
          Module1.wcsncpy(Label, Module1.CSimpleString_GetString(name), (uint) (Module1.CSimpleString_GetLength(name) + 1));
          num = 1;
          break;
        }
      }
      return num;
    }

    internal static unsafe void SetErrorState(CSymDataBase* __unmanaged_this, int p_ErrorID)
    {
      CSymMan* symMan = (CSymMan*) *(int*)((IntPtr)__unmanaged_this + 4);
      // Without a manager the error state is dropped silently.
      if (symMan == null)
        return;
      Module1.CSymMan_SetErrorState(symMan, p_ErrorID);
    }

    internal static unsafe void JumpToSymbolDef(CSymDataBase* __unmanaged_this, char* pSym)
    {
      uint symbolIdByName = Module1.GetSymbolIDByName(__unmanaged_this, pSym, 0, 1, 0);
      // The ID is unsigned, so this returns only when the lookup gives 0.
      if (symbolIdByName <= 0U)
        return;
      Module1.JumpToSymbolId(__unmanaged_this, symbolIdByName, 0, 0);
    }

    internal static unsafe int Check_Token(CSymDataBase* __unmanaged_this, int pShow) => 1;

    internal static unsafe int ImportSyntax(CSymDataBase* __unmanaged_this) => 1;

    internal static unsafe int CreatePublicsFiles(
      CSymDataBase* __unmanaged_this,
      int bDeletePublics)
    {
      return Module1.CSymMan_CreatePublicsFiles((CSymMan*) *(int*)((IntPtr)__unmanaged_this + 4), bDeletePublics);
    }

    internal static unsafe void destroy_SymCheck(CSymDataBase* __unmanaged_this)
    {
      // The list head is at +120, inside the list object at +116. Each element's string at +16 is
      // destroyed before the element is freed.
      __POSITION* position = (__POSITION*) *(int*)((IntPtr)__unmanaged_this + 120);
      if (position != null)
      {
        do
        {
          __POSITION* current = position;
          position = (__POSITION*) *(int*)position;
          tagSymCheck* symCheck = (tagSymCheck*) *(int*)((IntPtr)current + 8);
          if (symCheck != null)
          {
            Module1.CString_Destroy((ATL.CStringW*)((IntPtr)symCheck + 16));
            Module1.delete((void*) symCheck);
          }
        }
        while (position != null);
      }
      // All nodes are removed after every element has been released.
      Module1.SymCheckList_RemoveAll((SymCheckList*)((IntPtr)__unmanaged_this + 116));
    }

    internal static unsafe int CreateCheckList(
      CSymDataBase* __unmanaged_this,
      uint p_hSym,
      int* p_error,
      ATL.CStringW* p_sInfo)
    {
      return 1;
    }

    internal static unsafe void OnParserMessage(
      CSymDataBase* __unmanaged_this,
      char* p_ID,
      char* p_Msg)
    {
      // The message text is shown in a message box on the main window; p_ID is not used.
      Module1.AisMessageBoxoutput((CMainFrame*) Module1.AfxGetMainWnd(), p_Msg, 0U, 0U);
    }

    internal static unsafe void OnParserChange(
      CSymDataBase* __unmanaged_this,
      [MarshalAs(UnmanagedType.U1)] bool p_bState,
      [MarshalAs(UnmanagedType.U1)] bool p_bOld)
    {
      // Only a change into the true state marks the document at +8 as modified and notifies its
      // views.
      if (!p_bState)
        return;
      Module1.CDocument_SetModifiedFlag((CDocument*) *(int*)((IntPtr)__unmanaged_this + 8), 1);
      Module1.CDocument_OnChangedViewList((CDocument*) *(int*)((IntPtr)__unmanaged_this + 8));
    }

    /// <summary>
    /// The change text is ignored; the ID alone selects what to unload.
    /// </summary>
    internal static unsafe void OnLocChange(CSymDataBase* __unmanaged_this, int p_ID, char* p_Change) => Module1.UnloadLoc(__unmanaged_this, (uint) p_ID);

    internal static unsafe void LoadLoc(CSymDataBase* __unmanaged_this)
    {
      CSymMan* symMan = (CSymMan*) *(int*)((IntPtr)__unmanaged_this + 4);
      // Loading is skipped when no manager exists yet.
      if (symMan == null)
        return;
      Module1.CSymMan_LoadLoc(symMan);
    }

    internal static unsafe void SetExportSCD(CSymDataBase* __unmanaged_this, int p_bEnable) => Module1.CSymMan_SetExportSCD((CSymMan*) *(int*)((IntPtr)__unmanaged_this + 4), p_bEnable);
}
