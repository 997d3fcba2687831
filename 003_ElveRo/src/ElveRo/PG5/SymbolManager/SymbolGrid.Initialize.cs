/*
 * Builds and configures the symbol grid user control. The constructor resolves a per-user local
 * directory, runs InitializeComponent and then InitializeGrid, and sets up the help files, a
 * tooltip timer and two tooltip styles. InitializeGrid creates the data-bound grid, styles it
 * through SetGridStyle, places it in panelGrid, builds a clipboard context menu and then calls
 * LoadColumns. The menu's Popup handler enables items from the current cell's selected text and
 * the clipboard, and mi_Click dispatches each item by its Name to the current cell renderer. The
 * fields hold layout, selection, grouping and find state shared with the other parts of the class.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Timers;
using ElveRo.PG5.Diagnostics;
using ElveRo.PG5.HelpManagement;
using Syncfusion.Windows.Forms;
using Syncfusion.Windows.Forms.Grid;
using Syncfusion.Windows.Forms.Tools;

namespace ElveRo.PG5.SymbolManager {

    public partial class SymbolGrid : System.Windows.Forms.UserControl {

        #region Private Variables

        /// <summary>
        /// The user local directory.
        /// </summary>
        private string m_sUserLocalDir = "";

        /// <summary>
        /// The trace listener.
        /// </summary>
        private SExTraceWinListener m_Trace = new SExTraceWinListener();

        /// <summary>
        /// The context menu.
        /// </summary>
        private System.Windows.Forms.ContextMenu m_ccm = new ContextMenu();

        /// <summary>
        /// The tables.
        /// </summary>
        private ArrayList m_Tables = new ArrayList();

        /// <summary>
        /// The levels.
        /// </summary>
        private ArrayList m_Levels = new ArrayList();
        /// <summary>
        /// Column names the find box searches in; InitializeGrid appends "Name" and "Comment" each
        /// time it runs.
        /// </summary>
        public List<string> m_FindInColumn = new List<string>();

        /// <summary>
        /// The locked.
        /// </summary>
        private bool m_Locked = true;

        /// <summary>
        /// The m_b update.
        /// </summary>
        private bool m_bUpdate = true;

        /// <summary>
        /// The group list
        /// </summary>
        private ArrayList m_GroupList = new ArrayList();
        
        /// <summary>
        /// The m_n block id.
        /// </summary>
        private int m_BlockID = -1;

        /// <summary>
        /// The m_b show toolbar.
        /// </summary>
        private bool m_ShowToolbar = true;

        /// <summary>
        /// The help manager
        /// </summary>
        private HelpManager helpMan = new HelpManager();

        /// <summary>
        /// The Tooltiptimer
        /// </summary>
        private System.Timers.Timer TooltipTimer = new System.Timers.Timer();

        /// <summary>
        /// The point a
        /// </summary>
        private Point m_cc = new Point(0, 0);

        /// <summary>
        /// The lastcell
        /// </summary>
        private Point lastcell = new Point(0, 0);
        private bool m_bUserCollapse = true;

        #endregion

        #region Constant Variables
        internal int offSet = 12, leftSide = 46, midPt = 5, indentLen = 6, centerLine = 9;
        #endregion

        #region Private Variables
        private bool m_bInitGrid = true;
        private List<int> IDList = new List<int>();
        private List<int> GroupIDList = new List<int>();
        private List<string> m_htGroupStates = new List<string>();
        private string m_sSelectedSymbol = string.Empty;
        private bool m_bIgnoreClick = true;
        private System.Text.StringBuilder m_sNewType = new System.Text.StringBuilder();
        private int m_iFirstRow = -1;
        bool SelectionUpdate = true;
        private List<int> m_lSelectSymbols = new List<int>();
        private List<Rectangle> m_lSelection = new List<Rectangle>();
        private List<SelSymbol> m_lIDSelection = new List<SelSymbol>();
        private bool m_bClearCells = true;

        Hashtable m_Dialogs = new Hashtable();
        List<int> m_saveState = new List<int>();

        Hashtable m_Groups = new Hashtable();
        int m_RootID = -1;
        List<int> m_iOpenGroup = new List<int>();
        #endregion

        string m_sLayout = "";
        /// <summary>
        /// m_Layout, m_LayWidth and m_LayHidden are parallel arrays of twelve entries matched by
        /// index. For example, index 4 is "Address" with width 100 and hidden true, while index 0
        /// is "Name" with width 200 and shown. Adding or removing a column means changing all three
        /// arrays at the same index.
        /// </summary>
        string[] m_Layout = { "Name", "Type", "Expression", "Comment", "Address" , "Source", "Tags", "ScopeID" , "BlockID", "Override", "SortID", "SortIndex"};
        int[] m_LayWidth = { 200, 100, 200 , 300, 100, 100 , 200 ,80 , 100 , 200, 100, 100};
        bool[] m_LayHidden = { false, false,false,false,true,true ,false ,false , true, true, true, true};
        /// <summary>
        /// FixLayout and MinWidth are parallel as well, so "Name" pairs with a minimum of 100,
        /// "Type" with 50 and "Expression" with 100.
        /// </summary>
        string[] FixLayout = { "Name", "Type", "Expression" };
        int[] MinWidth = { 100, 50, 100 };

        private Hashtable htNewID = new Hashtable();

        //	member variables for IFive
        private int m_iRpRowIndex = 2;
        private int m_iRpColIndex = 2;

        /// <summary>
        /// The ipSPM receiver handle.
        /// </summary>
        private IntPtr ipSPMReceiverHandle = IntPtr.Zero;

        private DateTime m_lastWriteTime = DateTime.Now;
        private ProgressForm frmUpdateSymbols = new ProgressForm();

        /// <summary>
        /// The sort order.
        /// </summary>
        public string sOrder = "ScopeID ASC, Type DESC, Name ASC";

        /// <summary>
        /// Display labels used for sorting; they differ from the m_Layout keys (for example
        /// "Address/Value" and "Scope"), so the two lists can't be matched by name.
        /// </summary>
        private string[] SortColumns = { "Name", "Type", "Address/Value", "Comment", "Tag", "Scope" };

        /// <summary>
        /// Builds the control. InitializeComponent runs first, InitializeGrid runs next, and the
        /// timer and tooltip setup comes after both.
        /// </summary>
        public SymbolGrid()
        {

                // A failure to resolve the local application data directory leaves the path empty
                // instead of stopping construction.
                try {
                    m_sUserLocalDir = LanverexLib.GetUserLocalAppDataDir();
                }
                catch {
                    m_sUserLocalDir = "";
                }
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
            InitializeGrid();
            this.helpMan.HelpFiles = ElveRo.PG5.SymbolManager.Properties.Settings.Default.HelpFile;
            // The timer is configured here but not started. System.Timers.Timer raises Elapsed on
            // a thread-pool thread unless a SynchronizingObject is assigned, so the handler runs
            // off the UI thread.
            TooltipTimer.Interval = 500;
            TooltipTimer.Elapsed += new ElapsedEventHandler(TooltipTimer_Elapsed);
            
            // ttInfo gets a Bisque background, a bold centered header and 5-pixel margins on the
            // header, body and footer. ttCellInfo below shares the header font and alignment but
            // uses LightYellow and default margins.
            spToolTip = new SuperToolTip(this);
            ttInfo = new ToolTipInfo();
            ttInfo.BackColor = Color.Bisque;
            ttInfo.Header.Font = new Font("Microsoft Sans Serif", 8.25F, (FontStyle)(FontStyle.Bold), GraphicsUnit.Point, ((byte)(0)));
            ttInfo.Header.TextAlign = ContentAlignment.MiddleCenter;
            ttInfo.Header.TextMargin = new System.Windows.Forms.Padding(5);
            ttInfo.Body.TextMargin = new System.Windows.Forms.Padding(5);
            ttInfo.Footer.TextMargin = new System.Windows.Forms.Padding(5);

            ttCellInfo = new ToolTipInfo();
            ttCellInfo.Header.Font = new Font("Microsoft Sans Serif", 8.25F, (FontStyle)(FontStyle.Bold), GraphicsUnit.Point, ((byte)(0)));
            ttCellInfo.Header.TextAlign = ContentAlignment.MiddleCenter;
            ttCellInfo.BackColor = Color.LightYellow;
        }
        /// <summary>
        /// Public, so it may be called again after construction. Each call creates a new gdbSyms,
        /// registers the cell models again, adds more menu items to m_ccm and appends to
        /// m_FindInColumn.
        /// </summary>
        public void InitializeGrid() {
            // The find box starts with FindTextString shown in gray as a placeholder.
            tsFind.ForeColor = System.Drawing.Color.Gray;
            tsFind.Text = FindTextString;
            tsFind.AllowDrop = true;
            // The two drag handlers let the find box accept text dragged in from elsewhere.
            tsFind.DragOver += new System.Windows.Forms.DragEventHandler(tsFind_DragOver);
            tsFind.DragDrop += new System.Windows.Forms.DragEventHandler(tsFind_DragDrop);
            m_FindInColumn.Add("Name");
            m_FindInColumn.Add("Comment");
            //
            // gdbSyms
            // 
            this.gdbSyms = new ElveRo.PG5.SymbolManager.DataBoundSortGrid();
            this.gdbSyms.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.gdbSyms.Location = new System.Drawing.Point(0, 0);
            this.gdbSyms.Name = "gdbSyms";
            this.gdbSyms.OptimizeInsertRemoveCells = true;
            this.gdbSyms.ShowCurrentCellBorderBehavior = GridShowCurrentCellBorder.SolidAndExcelStyleFill;
            this.gdbSyms.AllowDragSelectedCols = true;
            this.gdbSyms.Model.Options.AllowDragSelectedRows = true;
            gdbSyms.Model.Options.DragDropDropTargetFlags = 2048;
            this.gdbSyms.Size = new System.Drawing.Size(563, 424);
            this.gdbSyms.SmartSizeBox = false;
            this.gdbSyms.SortBehavior = GridSortBehavior.SingleClick;
            this.gdbSyms.Text = "gridData";
            this.gdbSyms.ThemesEnabled = true;
            this.gdbSyms.UseListChangedEvent = true;
            // In WinForms, Dock takes precedence over Anchor, so Fill sizes the grid to panelGrid
            // and the earlier Location and Size are overridden.
            this.gdbSyms.Dock = DockStyle.Fill;
            this.gdbSyms.HorizontalThumbTrack = true;
            this.gdbSyms.VerticalThumbTrack = true;
            // Styling runs before the grid is added to the panel and before its EndInit call.
            SetGridStyle();
            this.panelGrid.Controls.Add(this.gdbSyms);
            ((System.ComponentModel.ISupportInitialize)(this.gdbSyms)).EndInit();
            // ResumeLayout(false) restores layout without forcing an immediate layout pass.
            this.ResumeLayout(false);

            // Six items are added in order: Copy, Copy1, Paste, Paste1, Cut and Delete. Copy1 and
            // Paste1 are hidden and give Ctrl+Ins and Shift+Ins to the same actions as Ctrl+C and
            // Ctrl+V. Delete is hidden too. Every item shares mi_Click, which tells them apart by
            // Name, so the names must stay in step with the strings in mi_Click and m_ccm_Popup.
            MenuItem mf = new MenuItem("Copy");
            mf.Name = "emnuCopy";
            mf.Shortcut = Shortcut.CtrlC;
            mf.Click += new System.EventHandler(mi_Click);
            m_ccm.MenuItems.Add(mf);
            mf = new MenuItem("Copy1");
            mf.Name = "emnuCopy1";
            mf.Shortcut = Shortcut.CtrlIns;
            mf.Click += new System.EventHandler(mi_Click);
            m_ccm.MenuItems.Add(mf);
            mf.Visible = false;
            mf = new MenuItem("Paste");
            mf.Name = "emnuPaste";
            mf.Shortcut = Shortcut.CtrlV;
            // Paste is added to the menu before its Click handler is attached; the handler works
            // the same either way.
            m_ccm.MenuItems.Add(mf);
            mf.Click += new System.EventHandler(mi_Click);
            mf = new MenuItem("Paste1");
            mf.Name = "emnuPaste1";
            mf.Shortcut = Shortcut.ShiftIns;
            mf.Click += new System.EventHandler(mi_Click);
            m_ccm.MenuItems.Add(mf);
            mf.Visible = false;
            mf = new MenuItem("Cut");
            mf.Name = "emnuCut";
            mf.Shortcut = Shortcut.CtrlX;
            mf.Click += new System.EventHandler(mi_Click);
            m_ccm.MenuItems.Add(mf);
            mf = new MenuItem("Delete");
            mf.Name = "emnuDelete";
            mf.Shortcut = Shortcut.Del;
            mf.Click += new System.EventHandler(mi_Click);
            m_ccm.MenuItems.Add(mf);
            mf.Visible = false;
            m_ccm.Popup += new System.EventHandler(m_ccm_Popup );
            
            // The import entry is hidden when the grid is set up.
            importToolStripMenuItem.Visible = false;
            
            // Columns are loaded last, after the grid exists and is styled.
            LoadColumns();
        }

        /// <summary>
        /// Only text drops are taken. The dropped text replaces the find text, and CheckFindText
        /// then processes it like typed input.
        /// </summary>
        private void tsFind_DragDrop(object sender, DragEventArgs e) {
            if (e.Data.GetDataPresent(System.Windows.Forms.DataFormats.Text)) {
                string s = e.Data.GetData(
                    System.Windows.Forms.DataFormats.Text).ToString();
                this.tsFind.Text = s;
                CheckFindText();
            }
        }

        /// <summary>
        /// Sets the Copy effect only for text, so any other data shows the no-drop cursor and
        /// DragDrop is not raised for it.
        /// </summary>
        private void tsFind_DragOver(object sender, DragEventArgs e) {
            if (e.Data.GetDataPresent(DataFormats.Text))
                e.Effect = DragDropEffects.Copy;
            else
                e.Effect = DragDropEffects.None;
        }

        
        /// <summary>
        /// Runs before the context menu opens and enables each item from the current state.
        /// </summary>
        void m_ccm_Popup(object sender, EventArgs e) {

            string s;
            // Reads the selected text of the current cell's renderer. For example, with nothing
            // selected s is "", so Copy, Copy1 and Cut are disabled. Paste and Paste1 follow
            // Clipboard.ContainsText, Delete is always enabled, and any unrecognized item is
            // disabled.
            gdbSyms.CurrentCell.Renderer.GetSelectedText(out s);

            foreach (MenuItem m in m_ccm.MenuItems) {
                switch (m.Name) {
                    case "emnuCopy1":
                        m.Enabled = (s.Length > 0);
                        break;
                    case "emnuCopy":
                        m.Enabled = (s.Length > 0);
                        break;
                    case "emnuPaste1":
                        m.Enabled = Clipboard.ContainsText();
                        break;
                    case "emnuPaste":
                        m.Enabled = Clipboard.ContainsText();
                        break;
                    case "emnuCut":
                        m.Enabled = (s.Length > 0);
                        break;
                    case "emnuDelete":
                        m.Enabled = true;
                        break;
                    default:
                        m.Enabled = false;
                        break;
                }
            }
        }
        /// <summary>
        /// Dispatches by the sender's Name, so it works for both the visible items and their hidden
        /// shortcut twins. Each action goes to the renderer of the current cell of the grid that
        /// GetGrid returns.
        /// </summary>
        private void mi_Click (object sender, EventArgs e) {
            if ((sender as MenuItem).Name == "emnuCopy" || (sender as MenuItem).Name == "emnuCopy1") {
                ((DataBoundSortGrid)GetGrid()).CurrentCell.Renderer.Copy();
            }

            if ((sender as MenuItem).Name == "emnuPaste" || (sender as MenuItem).Name == "emnuPaste1") {
                ((DataBoundSortGrid)GetGrid()).CurrentCell.Renderer.Paste();
            }
            if ((sender as MenuItem).Name == "emnuCut") {
                ((DataBoundSortGrid)GetGrid()).CurrentCell.Renderer.Cut();
            }
            // Delete removes the selected text if there is any. If nothing is selected, it sends a
            // Delete keystroke to the cell's text box, so the character after the caret is
            // removed.
            if ((sender as MenuItem).Name == "emnuDelete") {
                string s;
                ((DataBoundSortGrid)GetGrid()).CurrentCell.Renderer.GetSelectedText(out s);
                // Combo box cells are matched by model type name and skipped entirely, so Delete
                // does nothing in them.
                if (gdbSyms.CurrentCell.Model.GetType().Name != "GridComboBoxCellModel") {
                    if (s.Length > 0) {
                        ((DataBoundSortGrid)GetGrid()).CurrentCell.Renderer.ReplaceSel("");
                    }
                    else {
                        // Only a TextBoxBase control receives the keystroke; other controls give
                        // null here.
                        TextBoxBase tb = (((DataBoundSortGrid)GetGrid()).CurrentCell.Renderer.Control) as TextBoxBase;
                        if (tb != null)
                            SendMessage(tb.Handle, WM_KEYDOWN, (int)Keys.Delete, 0);
                    }
                }

            }
        }
        
        /// <summary>
        /// Registers the custom cell models, attaches the Excel-like mouse controllers, and applies
        /// grid options, header style and context menu. It must run before the grid is used,
        /// because cells of type GridCellType or "EllipsisText" need their models registered first.
        /// </summary>
        private void SetGridStyle() {
            mnuAddressEdit.Visible = false;
            // The tree cell model is registered under GridCellType and the ellipsis button model
            // under "EllipsisText". Cell styles refer to these keys.
            this.gdbSyms.Model.CellModels.Add(GridCellType, new ElveRo.PG5.Grid.TreeCellModel(this.gdbSyms.Model));
            this.gdbSyms.Model.CellModels.Add("EllipsisText", new CellButtons.EllipsisCellModel(this.gdbSyms.Model));
            gdbSyms.Binder.RootHierarchyLevel.ShowHeaders = true;
            gdbSyms.SmartSizeBox = false;
            this.gdbSyms.Model.Options.ResizeColsBehavior |= GridResizeCellsBehavior.AlwaysResizeFromHeaderRow;
            gdbSyms.TableStyle.WrapText = false;
            gdbSyms.Binder.EnableAddNew = false;
            gdbSyms.Properties.BackgroundColor = System.Drawing.SystemColors.Window;
            ExcelLikeUI.ExcelMarkerMouseController mc = new ExcelLikeUI.ExcelMarkerMouseController(this.gdbSyms);
            // The marker controller's field-update and update events are routed to
            // OnFieldUpdateEvent and OnUpdateEvent below. The range selection controller is added
            // only to the dispatcher.
            this.gdbSyms.MouseControllerDispatcher.Add(mc);
            ExcelLikeUI.FormulaRangeSelectionController fr = new ExcelLikeUI.FormulaRangeSelectionController(this.gdbSyms);
            this.gdbSyms.MouseControllerDispatcher.Add(fr);

            mc.FieldUpdateEvent += new ExcelLikeUI.FieldUpdatedDelegate(this.OnFieldUpdateEvent);
            mc.UpdateEvent += new ExcelLikeUI.UpdateDelegate(this.OnUpdateEvent);

            // The option changes between BeginInit and EndInit are applied to the model as one
            // batch.
            this.gdbSyms.Model.BeginInit();

            // ForceEditWhenActivated is a static setting, so it affects formula cells in every
            // grid in the process, not just this one.
            GridFormulaCellRenderer.ForceEditWhenActivated = false;

            this.gdbSyms.Model.Options.ControllerOptions = GridControllerOptions.All;
            gdbSyms.ControllerOptions |= GridControllerOptions.ExcelLikeSelection;
            gdbSyms.Model.Options.ExcelLikeCurrentCell = true;
            gdbSyms.Model.Options.ExcelLikeSelectionFrame = false;
            gdbSyms.Model.Options.ActivateCurrentCellBehavior = GridCellActivateAction.ActivateOnlyEditControl;
            // With the command stack disabled, edits in this grid are not recorded for undo or
            // redo.
            gdbSyms.Model.CommandStack.Enabled = false;
            this.gdbSyms.Model.Options.AllowSelection = GridSelectionFlags.Block | GridSelectionFlags.Table | GridSelectionFlags.Any;
            gdbSyms.AllowResizeToFit = false;
            gdbSyms.Model.EndInit();

            gdbSyms.ThemesEnabled = true;
            gdbSyms.DefaultRowHeight = 17;
            gdbSyms.Model.Options.DefaultGridBorderStyle = GridBorderStyle.Solid;
            // Hook up popup menu for the data grid.
            gdbSyms.ContextMenuStrip = this.mnuSymbols;
            // Only the left mouse button selects cells, so a right click opens mnuSymbols without
            // changing the selection.
            this.gdbSyms.Model.Options.SelectCellsMouseButtonsMask = MouseButtons.Left;
            // Make the ENTER key move the cursor to the next cell to the right.
            this.gdbSyms.Model.Options.EnterKeyBehavior = GridDirectionType.Right;
            this.gdbSyms.Model.Options.MinResizeColSize = 50;
            this.gdbSyms.Model.Options.MinResizeRowSize = 20;
            this.gdbSyms.Model.Options.ResizeRowsBehavior = GridResizeCellsBehavior.None;
            // WrapRow makes moving past the last column go on to the next row.
            this.gdbSyms.Model.Options.WrapCellBehavior = GridWrapCellBehavior.WrapRow;
            this.gdbSyms.AllowDrop = true;

            // Column headers are left-aligned on one line and cut off with an ellipsis when they
            // are too narrow.
            gdbSyms.BaseStylesMap["Column Header"].StyleInfo.HorizontalAlignment = GridHorizontalAlignment.Left;
            gdbSyms.BaseStylesMap["Column Header"].StyleInfo.WrapText = false;
            gdbSyms.BaseStylesMap["Column Header"].StyleInfo.Trimming = StringTrimming.EllipsisCharacter;

            // HitTestSelectionEdge is static and set to 0 for every grid that uses this OLE mouse
            // controller.
            GridOleDataSourceMouseController.HitTestSelectionEdge = 0;
        }

        /// <summary>
        /// Refuses a header drag whose drop position is past the last column. For example, with
        /// ColCount 12 and InsertBeforeColumn 13, AllowDrag becomes false. Otherwise the dragged
        /// column is made visible, so a hidden column shows again once it is moved.
        /// </summary>
        private void gdbSyms_QueryAllowDragColumnHeader(object sender, GridQueryDragColumnHeaderEventArgs e) {
            if (e.InsertBeforeColumn > this.gdbSyms.Model.ColCount) {
                e.AllowDrag = false;
            }
            else
                gdbSyms.Model.Cols.Hidden[e.Column] = false;
            
        }
    }
}
