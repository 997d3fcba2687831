/*
 * Hosts a Syncfusion data-bound grid of symbols inside a WinForms user control, along with its
 * toolbar, context menus, find and replace state, and the Win32 declarations it uses to talk to
 * other windows. The Filter setter is the main switch. It saves the outgoing view's state and
 * detaches its change handler, then builds the view tables for the new filter and restores that
 * filter's saved state. A filter change event later rebuilds the display asynchronously through
 * BeginInvoke. GroupRefresh is a nesting counter that postpones RefreshGroups until the last
 * caller releases it, and CloseEditing commits a pending cell edit into the bound data.
 */
using System;
using System.Data;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;
using System.Runtime.InteropServices;
using System.Resources;
using System.Drawing;
using System.Reflection;
using System.Collections;
using System.Collections.Generic;
using Syncfusion.Windows.Forms.Grid;
using Syncfusion.Windows.Forms.Grid.Grouping;
using Syncfusion.Windows.Forms.Tools;
using Syncfusion.Windows.Forms.Edit;
using Syncfusion.Grouping;
using ElveRo.PG5.SymbolDB;
using ElveRo.PG5.SymbolManager.ClipboardView;
using ElveRo.PG5.LanguageManagement;
using ElveRo.PG5.Importer;

namespace ElveRo.PG5.SymbolManager
{
    public partial class SymbolGrid : UserControl
    {
        // External window declarations
        [DllImport("user32.dll", EntryPoint = "SendMessage")]
        [CLSCompliant(false)]
        public static extern int SendMessage(IntPtr hWnd, uint iMsg, int wParam, int lParam);
        /// <summary>
        /// GlobalAddAtom is declared twice: this overload takes a pointer to the name and the one
        /// further down takes a managed string. Both return a 16-bit atom, which GlobalDeleteAtom
        /// below releases again.
        /// </summary>
        [DllImport("kernel32.dll", EntryPoint = "GlobalAddAtom")]
        [CLSCompliant(false)]
        public static extern ushort GlobalAddAtom(IntPtr Name);
        [DllImport("kernel32.dll", EntryPoint = "GlobalDeleteAtom")]
        [CLSCompliant(false)]
        public static extern ushort GlobalDeleteAtom(ushort atom);
        /// <summary>
        /// FindWindow returns the top-level window whose class and window name match, or
        /// IntPtr.Zero when no such window exists.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "FindWindow")]
        public static extern IntPtr FindWindow(string lpClassName, string lpWindowName);
        /// <summary>
        /// WaitForInputIdle waits until the given process is idle for input or the timeout runs
        /// out. Its results are compared against WAIT_OBJECT_0, WAIT_TIMEOUT and WAIT_FAILED below.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "WaitForInputIdle", CharSet = CharSet.Auto, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        [CLSCompliant(false)]
        public static extern uint WaitForInputIdle(IntPtr hProcess, uint dwMilliseconds);
        /// <summary>
        /// Unlike SendMessage above, PostMessage only queues the message and returns without
        /// waiting for the target window to handle it.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "PostMessage")]
        public static extern IntPtr PostMessage(IntPtr hWnd, uint uiMsg, IntPtr wParam, IntPtr lParam);
        /// <summary>
        /// RegisterWindowMessage returns the same system-wide message id to every process that
        /// registers the same string, and 0 when it fails. uiGotoMessage starts at 0, so a value of
        /// 0 there means no message has been registered yet.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "RegisterWindowMessage")]
        public static extern uint RegisterWindowMessage(string sMessage);
        [DllImport("kernel32.dll", EntryPoint = "GlobalAddAtom")]
        public static extern ushort GlobalAddAtom(string lpString);

        /// <summary>
        /// Standard Win32 message id for a key being pressed.
        /// </summary>
        const UInt32 WM_KEYDOWN = 0x100;

        // message to goto the defintion of a symbol
        const string sMESSAGE_GOTODEFINITION = "Lanverex52.GotoSymbolDef";

        // class and window-name of SPM
        public const string sSPMWINDOW = "Lanverex52:SpmWClass";
        /// <summary>
        /// Standard Win32 access mask that requests full access to an event object.
        /// </summary>
        const UInt32 EVENT_ALL_ACCESS = 0x1F0003;
        /// <summary>
        /// Wait result codes as returned by WaitForInputIdle and the Win32 wait functions.
        /// </summary>
        const UInt32 WAIT_FAILED = 0xFFFFFFFF;
        const UInt32 WAIT_TIMEOUT = 0x00000102;
        const UInt32 WAIT_OBJECT_0 = 0x00000000;

        // class and window name of SWW
        public const string sSWWWINDOW = "Lanverex52:SwwWClass";

        /// <summary>
        /// Start of the range Win32 reserves for a window class's own private messages.
        /// </summary>
        const int WM_USER = 0x0400;
        /// <summary>
        /// Private message id in the WM_USER range: 0x0400 + 4101 = 1024 + 4101 = 5125.
        /// </summary>
        const uint WM_ADDSYMBOL = WM_USER + 4101;

        // constants
        private const string GridCellType = "GridTreeCell";

        // number of fields  not to include in the syreg-table, ie internal counters or flags
        const Int32 InternalFields = 12;

        // max. number of symbols in grid before normal view is shown
        const Int32 MaxSymbolNumber = 100;

        // groupcalculation flags
        const int REFRESHSTART = -2;
        /// <summary>
        /// RefreshGroups passes REFRESHSTART to RefreshGroup before the entries of m_GroupList and
        /// REFRESHEND after them. These negative values therefore act as bracketing markers around
        /// one batch of group refreshes.
        /// </summary>
        const int REFRESHEND = -3;

        #region Properties and Variables

        // public event for find results
        public event ShowFindResultsDelegate ShowFindResultsEvent;

        // public event for symbol selection
        public event SymbolSelectedDelegate SymbolSelectedEvent;

        // event for last symbol selection
        public event SymbolSelectedDelegate SelectSymbolEvent;

        // event for selection changes
        public event SymbolSelectedDelegate SelectionChanged;

        // event for warning, error messages
        public event ShowErrorMsgDelegate ShowErrorMsgEvent;

        // event for showing/hiding symbol tree
        public event ShowTree ShowTreeEvent;

        /// <summary>
        /// Tooltip control plus the two ToolTipInfo objects used for the general tooltip and the
        /// per-cell tooltip.
        /// </summary>
        private Syncfusion.Windows.Forms.Tools.SuperToolTip spToolTip;
        private Syncfusion.Windows.Forms.Tools.ToolTipInfo ttInfo;
        private Syncfusion.Windows.Forms.Tools.ToolTipInfo ttCellInfo;
        /// <summary>
        /// Created and installed at most once, by InitClipboardChecking, on this control's window
        /// handle.
        /// </summary>
        private ClipboardChangeNotifier clipChange;
        /// <summary>
        /// Created lazily by SetLanguage; SetColumnHeaderText relies on it already being set.
        /// </summary>
        public LanguageManager languageManager;

        // plugin list
        private ArrayList FPlugins;

        // corresponding symbol database
        private SymbolDataBase m_DB;

        // corresponding symbol data-container
        private Symbols m_Symbols;

        /// <summary>
        /// The symbol grid itself; every other member reaches it through GetGrid.
        /// </summary>
        private DataBoundSortGrid gdbSyms;

        public bool m_bSelectRows;
        /// <summary>
        /// Set by the Filter setter: true only when the new filter's TreeNodeName is non-empty and
        /// is not "ndModule".
        /// </summary>
        public bool m_bFilteredView;
        public bool m_bMatchCase;
        public bool m_bWholeWord;

        // counter for group refreshing mode (> 0 means disable refresh)
        int m_bGroupRefresh;

        // state of tree node
        bool m_bTreeState;

        // enable searching in the symbol view
        public bool m_bEnableFind;

        // current filter
        ViewFilter m_Filter;

        // properties-filter
        ViewProperties m_Settings;

        // read only
        bool m_ReadOnly;

        // balanced and unbalanced autocompletelist flag
        private bool m_bInited;

        // show tree icon or not
        bool m_ShowTreeIcon;

        /// <summary>
        /// drop down popup is shown
        /// </summary>
        bool m_bHideDropDown;

        // mouse hover
        int m_iHoverRow; // any row
        /// <summary>
        /// Paired with m_iHoverRow to track the cell currently under the mouse.
        /// </summary>
        int m_iHoverCol; // Name column only

        /// <summary>
        /// Tooltip visibility and a flag for clicks that are generated rather than made by the
        /// user.
        /// </summary>
        bool m_bTooltipVisible;
        bool m_bFakeClick;

        /// <summary>
        /// m_bCellEditing tracks an edit in progress, while m_bDisableEdit marks changes the
        /// control makes itself.
        /// </summary>
        bool m_bCellEditing;
        bool m_bDisableEdit; // using internal change

        // save last changing for this symbol
        private bool m_bUndoEnabled;
        private bool m_bRedoEnabled;
        /// <summary>
        /// Internal rather than private, so other types in the assembly can set it too.
        /// </summary>
        internal bool m_bDisableUpdate;
        private bool m_bEnter;
        private bool bIgnoreSpace;

        /// <summary>
        /// List box and text buffer that belong to the auto-complete feature.
        /// </summary>
        private ListBox lb;

        private string sAutoCompleteText;
        #region DragDrop

        /// <summary>
        /// Position of the last mouse press, kept as the starting point for drag detection.
        /// </summary>
        private Point m_mouseDownPt;

        // enable droag&drop right here
        bool m_bDirectDrag;

        // save last changing for this symbol
        bool m_bSaveLastChanged;
        /// <summary>
        /// Marks that the current change is being recorded as an undo step.
        /// </summary>
        bool m_bUndoStep;

        // avoid foucs changing back after drag-drop
        private bool UpdateProcess = false;

        /// <summary>
        /// m_EndEdit and m_iEditRow record the end of an edit and the row that was being edited.
        /// </summary>
        bool m_EndEdit;
        int m_iEditRow;

        // return selection to only 1st line
        bool m_bOnlyActivateFirst;

        // disable informing process about changes
        private bool m_bDisableSelectionChangeHandling = false;
        /// <summary>
        /// Target row and hover state used while dragging over the grid.
        /// </summary>
        private int m_iTargetRow;
        private int m_tOver;


        // load pcd
        PcdImporter m_pcd;
        /// <summary>
        /// Guards and flags used while child views refresh or a section is initialised.
        /// </summary>
        private bool refreshingTheChild = false;
        private bool m_bInitSection;

        /// <summary>
        /// Starts at 3.
        /// </summary>
        private int GUIEnabled = 3;
        #endregion        
        #endregion

        // flag to find out wheter a new level has to be shown
        bool m_bNewLevel;
        /// <summary>
        /// Flags and cached positions for resize handling, reordering, cell changes and moving to
        /// the next line during editing.
        /// </summary>
        bool m_bDisableResizeEvent;
        bool m_bReorder;
        int m_currentRow;
        int m_currentCol;
        bool m_bDisableToChangeCell;
        bool m_bRefreshCycle;
        int m_iGotoNextLine;
        bool m_bNewLine;
        bool m_bSelectNext;

        // last row with a move have been handled
        int m_bCurrentRow = 0;

        // last column with a move have been handled
        int m_bCurrentCol = 0;
        /// <summary>
        /// Identifier of the current selection.
        /// </summary>
        int m_SelID;

        // flag to expand all hierarchie levels
        bool m_bExpandAll;

        // flag to indicate find again search loop
        bool m_bRestart;
        /// <summary>
        /// Indexes of the selected view filter and export filter.
        /// </summary>
        int m_iFilterIndex;
        int m_iExportFilter;

        /// <summary>
        /// Dialog used for editing data.
        /// </summary>
        EditData m_EditDlg;

        /// <summary>
        /// Replace dialog and the last find and replace texts. IsFocused also asks this dialog
        /// whether it has focus.
        /// </summary>
        private ReplaceForm m_ReplaceForm;
        private string m_sFind;
        private string m_sReplace;
        private bool m_bSearchRestart;

        /// <summary>
        /// interal message
        /// </summary>
        private uint uiGotoMessage = 0;
        /// <summary>
        /// Name locking flag, a watcher for file changes, a saved copy of the tree state and a
        /// background worker for updates.
        /// </summary>
        private bool m_bLockSymbolName;
        private FileSystemWatcher m_fileWatcher;
        private bool m_bSavedTreeState;
        private BackgroundWorker bwUpdater;

        /// <summary>
        /// Container that owns the components below it.
        /// </summary>
        private IContainer components;
        /// <summary>
        /// Menu, toolbar and button fields. The members below use tbTree (TreeState, ShowTreeIcon),
        /// symBar (ShowToolBar, IsFocused), tsExpand (ListMode) and tsFind (IsFocused).
        /// </summary>
        private ContextMenuStrip mnuSymbols;
        private ToolStripMenuItem newToolStripMenuItem;
        private ToolStripSeparator sepNew;
        private ToolStripMenuItem cutToolStripMenuItem;
        private ToolStripMenuItem copyToolStripMenuItem;
        private ToolStripMenuItem pasteToolStripMenuItem;
        private ToolStripMenuItem deleteToolStripMenuItem1;
        private ToolStripMenuItem showReferencesToolStripMenuItem;
        private ToolStripMenuItem columnstsmi;
        private ToolStripSeparator sepReplace;
        private ToolStripMenuItem addressToolStripMenuItem;
        private ToolStripMenuItem commentToolStripMenuItem;
        private ToolStripMenuItem tagsToolStripMenuItem;
        private ToolStripMenuItem scopeToolStripMenuItem;
        private ToolStripMenuItem sourceToolStripMenuItem;
        private ToolStripMenuItem expandAllToolStripMenuItem;
        private ToolStripMenuItem collapseAllToolStripMenuItem;
        private ToolStripSeparator sepCollapse;
        private ToolStripMenuItem newGroupToolStripMenuItem;
        private ToolStripSeparator sepCoolumns;
        private ToolStripMenuItem addToWatchWindowToolStripMenuItem;
        private ToolStripMenuItem advancedToolStripMenuItem;
        private ToolStripMenuItem importToolStripMenuItem;
        private ToolStrip symBar;
        private ToolStripButton tbSymbolView;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripButton tbCmdMoveUp;
        private ToolStripButton tbCmdMoveDown;
        private ToolStripSeparator toolStripSeparator2;
        private ToolStripButton tbUndo;
        private ToolStripButton tbRedo;
        private ToolStripLabel toolStripLabel1;
        private ToolStripComboBox tsFind;
        private ToolStripButton tsFindNext;
        private ToolStripButton tsFindPrev;
        private ToolStripButton tsFindAll;
        private ToolStripDropDownButton tbAdvanced;
        private ToolStripMenuItem mnuFindInSymbol;
        private ToolStripMenuItem mnuFindInComment;
        private ToolStripMenuItem mnuFindInExpression;
        private ToolStripMenuItem mnuFindInAddress;
        private ToolStripMenuItem mnuFindInTag;
        private ToolStripSeparator toolStripSeparator6;
        private ToolStripMenuItem mnuselectRows;
        private ToolStripButton tbTree;
        private Panel panelGrid;
        private ToolStripSeparator toolStripMenuItem2;
        private ToolStripMenuItem helpToolStripMenuItem;
        private ToolStripMenuItem findNextToolStripMenuItem;
        private ToolStripSeparator sepSelectAll;
        private ToolStripMenuItem findPreviousToolStripMenuItem;
        private ToolStripMenuItem goToDefinitionToolStripMenuItem;
        private ToolStripSeparator sepEdit;
        private ToolStripMenuItem selectAllToolStripMenuItem;
        private ToolStripButton tsShowComment;
        private ToolStripButton tsShowScope;
        private ToolStripButton tsShowTags;
        private ToolStripSeparator toolStripSeparator3;
        private ToolStripButton tsShowAddress;
        private ToolStripButton tsExpand;
        private ToolStripSeparator toolStripSeparator4;
        private ToolStripMenuItem editDataToolStripMenuItem;
        private ToolStripSeparator sepOnline;
        private ContextMenuStrip cmnuEdit;
        private ToolStripMenuItem cmnuCopy;
        private ToolStripMenuItem cmnuPaste;
        private ToolStripMenuItem cmnuCut;
        private ToolStripMenuItem cmnuDelete;
        private ToolStripMenuItem indexingToolStripMenuItem;
        private ToolStripSeparator toolSepImport;
        private ToolStripMenuItem alignResourceToolStripMenuItem;
        private ToolStripMenuItem replacePrefixToolStripMenuItem;
        private ToolStripMenuItem undoToolStripMenuItem;
        private ToolStripMenuItem redoToolStripMenuItem;
        private ToolStripMenuItem hideToolStripMenuItem;
        private ToolStripMenuItem mnuLast;
        private ToolStripMenuItem mnuFirst;
        private ToolStripSeparator toolStripMenuItem8;
        private ToolStripMenuItem moveUpToolStripMenuItem;
        private ToolStripMenuItem moveDownToolStripMenuItem;
        private ToolStripMenuItem filterToolStripMenuItem;
        private ToolStripSeparator sepFilter;
        private ToolStripMenuItem insertPregroupToolStripMenuItem;
        private ToolStripMenuItem SymbolsToGlobalsy5mnu;
        private ToolStripMenuItem exportToolStripMenuItem1;
        private ToolStripSeparator toolStripMenuItem1;
        private ToolStripSeparator toolSepAdv;
        private ToolStripMenuItem useLocalDeclarationmnu;
        private ToolStripMenuItem createReferenceToolStripMenuItem;
        private ToolStripMenuItem deleteUnusedSymbolsToolStripMenuItem;
        private ToolStripMenuItem renumberToolStripMenuItem;
        private ToolStripMenuItem copy1ToolStripMenuItem;
        private ToolStripMenuItem paste1ToolStripMenuItem;
        private ToolStripMenuItem copy1ToolStripMenuItem1;
        private ToolStripMenuItem paste1ToolStripMenuItem1;
        private ToolStripSeparator tUndoSeparator;
        private ToolStripMenuItem lockSymbolNameToolStripMenuItem;
        private ToolStripMenuItem findToolStripMenuItem;
        private ToolStripMenuItem macrosToolStripMenuItem;
        private ToolStripMenuItem showInternalsToolStripMenuItem;
        private ToolStripSeparator toolStripMenuItem3;
        private ToolStripMenuItem optionsToolStripMenuItem;
        private ToolStripMenuItem mnuAddressEdit;
        private ToolStripMenuItem mnuAddressRange;
        private ToolStripSeparator toolStripMenuItem4;
        private ToolStripMenuItem mnuclearAddress;
        private ToolStripMenuItem mnuassignAddress;
        private ToolStripMenuItem findInToolStripMenuItem;
        private ToolStripMenuItem mnusymbolReferences;
        /// <summary>
        /// Internal so that other types in the assembly can reuse these icons.
        /// </summary>
        internal ImageList iconList;
        private ToolStripMenuItem mnuchangeScope;
        private ToolStripMenuItem mnumakePublic;
        private ToolStripMenuItem mnumakeLocal;
        private ToolStripMenuItem mnumakeExternal;
        private ToolStripSeparator toolStripMenuItem6;
        private ToolStripMenuItem mnustatistic;
        private ToolStripSeparator toolStripMenuItem5;
        private ToolStripMenuItem mnusortSymbols;
        private ToolStripMenuItem mnumatchWholeWord;
        private ToolStripMenuItem mnuListView;
        private ToolStripMenuItem mnuchangeTags;

        #region Constructor&Destructor

        /// <summary>
        /// Each call subscribes clipChange_ClipboardChanged, and that handler unsubscribes itself
        /// after it runs. So each call arms exactly one reaction to the next clipboard change.
        /// Reading Handle forces the control's window to be created if it does not exist yet.
        /// </summary>
        private void InitClipboardChecking()
        {
            // The notifier is created, bound to the handle and installed only on the first call;
            // later calls reuse it.
            if (clipChange == null)
            {
                clipChange = new ClipboardChangeNotifier();
                clipChange.AssignHandle(Handle);
                clipChange.Install();
            }

            clipChange.ClipboardChanged += clipChange_ClipboardChanged;
        }

        /// <summary>
        /// Runs on the first clipboard change after InitClipboardChecking. It drops the marks on
        /// marked symbols, repaints the grid to show that, then detaches itself.
        /// </summary>
        void clipChange_ClipboardChanged(object sender, EventArgs e)
        {
            // Processes pending window messages before the marked items are cleared.
            Application.DoEvents();
            m_Symbols.ClearMarkedItems();
            gdbSyms.Invalidate();
            clipChange.ClipboardChanged -= clipChange_ClipboardChanged;
        }

        #endregion

        /// <summary>
        /// Applies the current language to this control's texts, then refreshes the grid headers.
        /// Call this before SetColumnHeaderText, which needs languageManager to exist.
        /// </summary>
        public void SetLanguage()
        {
            if (languageManager == null)
                languageManager = new LanguageManager(this);

            languageManager.SetControlLanguage(this);
            SetColumnHeaderText();
        }
        public void SetColumnHeaderText()
        {
            GridBoundColumn ccol;
            string sMsg;

            foreach (GridBoundColumn ccol2 in GetGrid().Binder.InternalColumns)
            {
                ccol = ccol2;
                sMsg = languageManager.GetMessage("@col" + ccol.MappingName);
                ccol.HeaderText = sMsg;
            }
        }

        #region public properties
        /// <summary>
        /// can lock/unlock the got symboltable
        /// </summary>
        public bool Locked
        {
            // Only stores the flag in m_Locked. IsLocked asks m_Symbols instead, so the two are
            // independent.
            set
            {
                m_Locked = value;
            }
            get
            {
                return m_Locked;
            }
        }

        /// <summary>
        /// Returns false and leaves both arguments untouched when no symbol container is set.
        /// Otherwise the file comes from the current Filter's Name and the project from
        /// m_Symbols.FOwner.
        /// </summary>
        public bool GetOwner(ref string p_sProject, ref string p_sFile)
        {
            if (m_Symbols != null)
            {
                p_sFile = this.Filter.Name;
                p_sProject = m_Symbols.FOwner;
                return true;
            }
            return false;
        }

        #region group refreshing
        /// <summary>
        /// Nesting counter. Setting true increments it; setting false decrements it only while it
        /// is positive, and runs RefreshGroups when it reaches zero. Example: true, true gives 2;
        /// false gives 1 and nothing is refreshed; false gives 0 and the groups refresh; a further
        /// false does nothing.
        /// </summary>
        public bool GroupRefresh
        {
            get { return m_bGroupRefresh > 0; }
            set
            {
                if (value)
                    m_bGroupRefresh++;
                else
                {
                    if (m_bGroupRefresh > 0)
                    {
                        m_bGroupRefresh--;
                        if (m_bGroupRefresh == 0)
                            RefreshGroups();

                    }
                }
            }
        }

        /// <summary>
        /// Shows a wait cursor while the queued groups refresh. The editing position is restored
        /// either way.
        /// </summary>
        private void RefreshGroups()
        {
            Cursor prevCursor = this.Cursor;
            this.Cursor = Cursors.WaitCursor;

            if (m_GroupList.Count > 0)
            {
                // Each entry of m_GroupList is refreshed between the start and end markers.
                RefreshGroup(REFRESHSTART);

                foreach (int i in m_GroupList)
                    RefreshGroup(i);

                RefreshGroup(REFRESHEND);
                GetGrid().Model.Selections.Clear();
                // BeginInvoke defers RestoreEditingPosition until the current message has been
                // handled, so it runs after the grid has finished refreshing.
                BeginInvoke(new VoidFunction(RestoreEditingPosition));
                // Emptying the list lets the next batch start fresh.
                m_GroupList.Clear();
            }
            else
            {
                // ensure actual editing position appears in the grid
                BeginInvoke(new VoidFunction(RestoreEditingPosition));
            }

            this.Cursor = prevCursor;
        }

        #endregion

        /// <summary>
        /// state of the tree button
        /// </summary>
        public bool TreeState
        {
            get { return m_bTreeState; }
            // The setter keeps the toolbar button's check state in step with the field. The getter
            // returns the field, not the button state.
            set
            {
                m_bTreeState = value;
                tbTree.CheckState = (m_bTreeState) ? CheckState.Checked : CheckState.Unchecked;
            }
        }
        #endregion

        #region helper functions
        private DataBoundSortGrid GetGrid()
        {
            return gdbSyms;
        }

        #endregion

        #region events

        /// <summary>
        /// current filter, switches the view
        /// </summary>
        public ViewFilter Filter
        {
            get
            {
                return m_Filter;
            }
            // Assigning the filter that is already current does nothing. While the database is in
            // address mode, the switch is refused with a status bar message and the old filter
            // stays.
            set
            {
                if (m_Filter != value)
                {
                    if (m_DB.AddressMode)
                    {
                        m_DB.SendToStatusBar("NOFILTERALLOWED", true);
                        return;
                    }

                    // Before leaving the old filter, its view state is saved into its m_sState and
                    // its change handler is detached, so switching back can restore the state.
                    if (m_Filter != null)
                    {
                        m_Filter.m_sState = GetStateString();
                        m_Filter.FilterChangedEvent -= OnFilterChangedEvent;
                    }
                    // store old state

                    m_Filter = value;
                    if (m_Filter != null)
                    {
                        // Example: a TreeNodeName of "" or "ndModule" gives false; any other name
                        // gives true.
                        m_bFilteredView = ((m_Filter.TreeNodeName.Length > 0) && (m_Filter.TreeNodeName != "ndModule"));

                        // Painting stays frozen while the view tables are rebuilt and the state
                        // restored, and is re-enabled at the end of this block.
                        GetGrid().FreezePaint = true;
                        m_Filter.AttachView();

                        // The settings object is created on first use and is then tagged with the
                        // active filter's tree node name.
                        if (m_Settings == null)
                            m_Settings = new ViewProperties();
                        m_Settings.FilterName = m_Filter.TreeNodeName;

                        CreateViewTables();

                        // Attached on every switch to this filter and detached when switching away,
                        // so the filter holds the handler only once.
                        m_Filter.FilterChangedEvent -= OnFilterChangedEvent;
                        m_Filter.FilterChangedEvent += OnFilterChangedEvent;
                        // Only a filter that has saved state before, when it was left, has a
                        // non-empty m_sState to restore.
                        if ((m_Filter.m_sState != null) && (m_Filter.m_sState.Length > 0))
                            RestoreStateFromString(m_Filter.m_sState);

                        GridCurrentCell p_cCell = GetGrid().CurrentCell;
                        // Defaults used when there is no current cell: row 1, column 2.
                        int p_iRow = 1;
                        int p_iCol = 2;

                        if (p_cCell != null)
                        {
                            p_iRow = p_cCell.RowIndex;
                            p_iCol = p_cCell.ColIndex;
                        }

                        // Row or column 0 is skipped. Scrolling ten rows below first and then back
                        // to the cell makes the current row visible with up to ten following rows
                        // also in view.
                        if (p_iCol > 0 && p_iRow > 0)
                        {
                            GetGrid().ScrollCellInView(p_iRow + 10, p_iCol);
                            GetGrid().ScrollCellInView(p_iRow, p_iCol);
                        }

                        GetGrid().FreezePaint = false;
                    }
                }
            }
        }

        /// <summary>
        /// Ignores events from any filter other than the current one, or from a filter on a
        /// different database. The expanded state is saved right away, while SwitchDisplayMode is
        /// posted to run after the current event finishes.
        /// </summary>
        private void OnFilterChangedEvent(ViewFilter p_filter)
        {
            if ((p_filter == m_Filter) &&
                (p_filter.DB == m_DB))
            {
                SaveExpandedState(null);
                UpdateMessageHandler moveevent = new UpdateMessageHandler(this.SwitchDisplayMode);
                BeginInvoke(moveevent);
            }
        }

        /// <summary>
        /// get a filter which contains top level entries, cannot be used as a filter!
        /// </summary>
        /// <returns></returns>
        public ViewFilter GetModuleFilter()
        {
            // Builds a fresh descriptor named "File" with Block -1, a local data source, symbol
            // view and editing enabled. As the summary says, it is not meant to be assigned to
            // Filter.
            ViewFilter hCore = new ViewFilter();

            hCore.Name = "File";
            hCore.Block = -1;
            hCore.DataSource = UsedDataSource.local;
            hCore.UserView = false;
            hCore.Editable = true;
            hCore.BlockView = ViewType.symbol;

            return hCore;
        }


        /// <summary>
        /// get a filter which contains top level entries, cannot be used as a filter!
        /// </summary>
        /// <returns></returns>
        public ViewFilter GetBlockFilter()
        {
            // Like GetModuleFilter, but named "Blocks", with block view and EditOverrides set.
            // UserView is left at its default.
            ViewFilter hCore = new ViewFilter();

            hCore.Name = "Blocks";
            hCore.Block = -1;
            hCore.DataSource = UsedDataSource.local;
            hCore.BlockView = ViewType.block;
            hCore.Editable = true;
            hCore.EditOverrides = true;

            return hCore;
        }


        /// <summary>
        /// Filled the grid with configuration properites
        /// </summary>
        public ViewProperties Settings
        {
            get { return m_Settings; }

            // Stores the value even if it is null. Columns are reconfigured only when Cols is
            // non-null, and ExpandAll runs only when InitFromConfigString reports success.
            set
            {
                m_Settings = value;

                if ((m_Settings != null) && (m_Settings.Cols != null))
                {
                    if (InitFromConfigString(m_Settings.Cols))
                    {
                        ExpandAll();
                    }
                }
            }
        }

        /// <summary>
        /// dis/enable editing
        /// </summary>
        public bool ReadOnly
        {
            // The grid model's read-only flag is updated in every case except one: the database is
            // in address mode and the value is true. In that case the grid stays editable, but
            // m_ReadOnly still records true.
            set
            {
                if ((m_DB == null) || (!m_DB.AddressMode) || !value)
                    GetGrid().Model.ReadOnly = value;

                m_ReadOnly = value;
                GetGrid().Invalidate();
            }
            get { return m_ReadOnly; }
        }

        public int BlockID
        {
            // Reads and writes m_BlockID directly.
            get { return m_BlockID; }
            set { m_BlockID = value; }
        }

        /// <summary>
        /// whether or not tree icon should be shown
        /// </summary>
        public bool ShowTreeIcon
        {
            // Also shows or hides the tree toolbar button.
            set
            {
                m_ShowTreeIcon = value;
                tbTree.Visible = m_ShowTreeIcon;
            }
            get { return m_ShowTreeIcon; }
        }

        /// <summary>
        /// show or hide toolbar
        /// </summary>
        public bool ShowToolBar
        {
            get { return m_ShowToolbar; }
            // Also shows or hides the symbol toolbar.
            set
            {
                m_ShowToolbar = value;
                symBar.Visible = m_ShowToolbar;
            }

        }

        public bool ListMode
        {
            // Turning list view on disables the expand button. Before the display is rebuilt, the
            // IDs of the selected rows whose "New" column is 0 are added to m_lSelectSymbols,
            // skipping IDs already there. Those rows can then be reselected once the posted
            // RestoreEditingPosition runs.
            set
            {
                gdbSyms.m_bListView = value;
                tsExpand.Enabled = !gdbSyms.m_bListView;

                List<DataRow> l = GetSelectedDataRows(false, true);

                foreach (DataRow r in l)
                    if (((int)r["New"] == 0) && !m_lSelectSymbols.Contains((int)r["ID"]))
                        m_lSelectSymbols.Add((int)r["ID"]);

                // Any pending cell edit is committed first, so SwitchDisplayMode rebuilds the view
                // from up-to-date data.
                CloseEditing();
                SwitchDisplayMode();
                if (l.Count > 0)
                {
                    IntPtr ip = Handle;
                    BeginInvoke(new VoidFunction((RestoreEditingPosition)));
                }
            }
            get { return gdbSyms.m_bListView; }
        }

        // write back changing before focus is lost
        private void gdbSyms_Deactivated(object sender, EventArgs e)
        {
            // CloseEditing also reactivates the same cell afterwards, so the grid keeps its
            // current position.
            CloseEditing();
        }

        /// <summary>
        /// Commits the current cell in three steps: confirm the value, end the cell edit, then end
        /// the binder's edit so the change reaches the bound data. It then moves to cell 0,0 and
        /// back to the original cell, which reactivates it. For example, a current cell at row 5,
        /// column 3 ends up at row 5, column 3 again.
        /// </summary>
        public void CloseEditing()
        {
            int iRow = GetGrid().CurrentCell.RowIndex;
            int iCol = GetGrid().CurrentCell.ColIndex;

            GetGrid().CurrentCell.ConfirmChanges();
            GetGrid().CurrentCell.EndEdit();
            GetGrid().Binder.EndEdit();

            GetGrid().CurrentCell.MoveTo(0, 0);
            GetGrid().CurrentCell.MoveTo(iRow, iCol);
        }

        /// <summary>
        /// check if the current table is locked
        /// </summary>
        /// <returns></returns>
        public bool IsLocked()
        {
            // True only when a filter and a symbol container are both set and the container
            // reports the view with this filter's name as locked.
            return ((Filter != null) && (m_Symbols != null) && m_Symbols.IsViewLocked(Filter.Name));
        }

        #endregion

        /// <summary>
        /// Counts the control as focused when the grid, the toolbar, the find box, the control
        /// itself or the replace dialog has focus, or while a grid cell is being edited.
        /// </summary>
        public bool IsFocused()
        {
            return GetGrid().Focused || symBar.Focused || tsFind.Focused || Focused || (m_ReplaceForm != null && m_ReplaceForm.IsFocused()) ||
                (GetGrid().CurrentCell != null && GetGrid().CurrentCell.IsEditing); // also focused while a cell is being edited
        }

    }
}
