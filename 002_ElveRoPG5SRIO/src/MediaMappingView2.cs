/*
 * Shows an editable tree-list of an I/O network, with a root row, a manager row and its diagnostic
 * flags, and one row per station with module, data-transfer and symbol rows beneath it.
 * SetLanguage must run before InitializeView, because getString reads languageManager.
 * InitializeView loads localized strings, builds the columns and the context menu, and then calls
 * DisplayView, which rebuilds the tree from Program.Network. Each row keeps a TagData tag holding
 * station ID, module ID, base index and offset, and the validators use it to find the matching
 * Network.Symbol. Validators get either a single char or the whole string. On a modified commit
 * they build an Action, apply it with a Do method and register it with the main form's undo/redo
 * manager.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Threading;
using System.Text;
using System.IO;
using System.Collections.Generic;

using ElveRo.PG5.LanguageManagement;
using ElveRo.PG5.Build;

namespace ElveRo.PG5.SRIO
{
    public partial class MediaMappingView2 : System.Windows.Forms.UserControl, ISRIOView, ILanguage
    {
        /// <summary>
        /// Created only on the first SetLanguage call; getString dereferences it, so every string
        /// lookup needs SetLanguage to have run first.
        /// </summary>
        protected LanguageManager languageManager = null;
        /// <summary>
        /// Built in InitializeView as a leading space plus bracketed text, so it can be appended
        /// straight onto station row text.
        /// </summary>
        protected String sReadOnly = null;								// Read Only suffix string
        protected String sDisabled = null;								// Disabled suffix string
        // Context Menu strings
        protected String sCut = null;
        /// <summary>
        /// Filled in InitializeView from IDs M029 to M046; the ampersands mark menu access keys in
        /// the default texts.
        /// </summary>
        protected String sCutDataTransferArray = null;
        protected String sCutSymbols = null;
        protected String sCutBaseAddress = null;
        protected String sCopy = null;
        protected String sCopyDataTransferArray = null;
        protected String sCopySymbols = null;
        protected String sCopyBaseAddress = null;
        protected String sDelete = null;
        protected String sDeleteDataTransferArray = null;
        protected String sDeleteSymbols = null;
        protected String sDeleteBaseAddress = null;
        protected String sPaste = null;
        protected String sPasteBaseAddress = null;
        protected String sPasteSymbols = null;
        protected String sPasteDataTransferArray = null;
        protected String sPasteSymbol = null;
        protected String sPasteComment = null;

        /// <summary>
        /// Static because the static GetModuleText reads them, so every instance shares these
        /// values and the last InitializeView call sets them.
        /// </summary>
        protected static String sDataTransferArray = null;	// 'Data Transfer Array'
        protected static String sManager = null;			// 'Manager'
        protected static String sSlot = null;				// 'Slot'
        protected static String sTransferDisabled = null;	// 'Transfer Disabled'


        /// <summary>
        /// Row and cell colours keep a fixed scheme: grey for read-only, tan for root, wheat for
        /// manager and stations, gold for base rows, white for editable cells.
        /// </summary>
        protected Brush readOnlyBackBrush = Brushes.Gainsboro;
        protected Brush rootBackBrush = Brushes.Tan;
        protected Brush rioBackBrush = Brushes.Wheat;
        protected Brush moduleBackBrush = Brushes.AntiqueWhite;
        protected Brush baseAddsBackBrush = Brushes.Gold;
        protected Brush dataTransferBackBrush = Brushes.PaleGoldenrod;
        protected Brush symbolBackBrush = Brushes.White;
        protected Brush disabledRIOBrush = Brushes.Red;

        /// <summary>
        /// Replaced on every DisplayView; InsertStationNode inserts into this node's children, so
        /// it must already hold the current tree.
        /// </summary>
        protected TreeListView.Node rootNode = null;

        /// <summary>
        /// Shared scratch buffer, reset to length 0 before each use by the station-text builders,
        /// so two builds must never overlap.
        /// </summary>
        protected StringBuilder NodeTextBuilder = new StringBuilder();
        /// <summary>
        /// Text of the diagnostic base row, and the expression root used for flag addresses when no
        /// numeric base address is set.
        /// </summary>
        private string sDiagFlagBaseSymbol = "S.RIO.DiagFlagBase";
        private StringBuilder ScratchTextBuilder = new StringBuilder();

        protected string sSEClipboardFormat = "CF_PG5_INTERNAL";
        protected string sSRIOClipboardData = "SRIOClipboardData";

        protected bool ignoreColumnWidthChanged = false ;
        private FindForm2 findForm;
        private FindReplaceForm findReplaceForm;
        private bool bSelectionChanged = false;
        private bool findWrapped;       
        private List<Action> replaceAllActions; // Used when 'replacealling all' to be able to undo/redo properly

        private long DragOverTimer = 0;		// Timer used when dragging items
        protected TreeListView.Node hoverNode = null;	// Node currently 'hovered' by mouse when dragging
        protected long hoverTime = 0;	// When hover over node began

        private System.ComponentModel.IContainer components = null;
        protected System.Windows.Forms.ImageList imageList1;
        private System.Windows.Forms.ContextMenuStrip contextMenuStrip1;
        private System.Windows.Forms.ToolStripMenuItem idCrossReferenceList;
        private System.Windows.Forms.ToolStripMenuItem idDelete;
        private System.Windows.Forms.ToolStripMenuItem idNewDataTransferArray;
        private System.Windows.Forms.ToolStripMenuItem idColumns;
        private System.Windows.Forms.ToolStripMenuItem idExpandAll;
        private System.Windows.Forms.ToolStripMenuItem idShowRIOs;
        private System.Windows.Forms.ToolStripMenuItem idShowModules;
        private System.Windows.Forms.ToolStripMenuItem idDeviceConfigurator;
        private System.Windows.Forms.ToolStripMenuItem idTransferDisabled;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripMenuItem idEditDataTransferArray;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator7;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator6;
        private System.Windows.Forms.ToolStripMenuItem idRIOProperties;
        private System.Windows.Forms.ToolStripMenuItem idTransferRate;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator4;
        private System.Windows.Forms.ToolStripMenuItem idCopy;
        private System.Windows.Forms.ToolStripMenuItem idPaste;
        private System.Windows.Forms.ToolStripMenuItem idCut;
        private System.Windows.Forms.ImageList imageList2;
        private TreeListView treeListView1;
        private System.Windows.Forms.ToolStripMenuItem idSymbolTagNames;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripMenuItem idAddToWatchWindow;

        #region Constructor
        /// <summary>
        /// Only builds the designer controls; the owner still has to call SetLanguage and then
        /// InitializeView before the view shows anything.
        /// </summary>
        public MediaMappingView2()
        {
            InitializeComponent();
        }
        #endregion
        #region ILanguage methods
        /// <summary>
        /// The manager is created once and reused; each call reapplies the current language to this
        /// control.
        /// </summary>
        public void SetLanguage()
        {
            // Lazy creation lets SetLanguage be called again on a language change without building
            // a second manager.
            if (this.languageManager == null)
            {
                this.languageManager = new LanguageManager(this);
            }
            this.languageManager.SetControlLanguage(this);
        }
        /// <summary>
        /// Looks up sID under this control's Name, and falls back to sDefault when the lookup gives
        /// null or an empty string; for example, a missing "M013" gives "Data Transfer Array".
        /// </summary>
        protected string getString(string sID, string sDefault)
        {
            string s = languageManager.GetString(this.Name, sID);
            if (String.IsNullOrEmpty(s))
            {
                return sDefault;
            }
            return s;
        }

        #endregion
        #region Public Methods

        /// <summary>
        /// Meant to run once: it adds columns and subscribes to the update event without removing
        /// earlier ones, so a second call would duplicate both.
        /// </summary>
        public void InitializeView()
        {
            // Load some strings
            sDataTransferArray = getString("M013", "Data Transfer Array");	// 'Data Transfer Array'
            sManager = getString("M002", "Manager");			// 'Manager'
            sSlot = getString("M014", "Slot");				// 'Slot'
            sTransferDisabled = getString("M015", "Transfer Disabled");	// 'Transfer Disabled'
            sReadOnly = String.Format(" [{0}]", getString("M011", "Read-Only"));	// [Read Only]
            sDisabled = String.Format(" [{0}]", getString("M012", "Disabled"));		// [Disabled]
            // Context Menu strings
            sCut = getString("M029", "Cut");
            sCutDataTransferArray = getString("M030", "Cu&t Data Transfer Array");
            sCutSymbols = getString("M031", "Cu&t Symbols");
            sCutBaseAddress = getString("M032", "Cu&t Base Address");
            sCopy = getString("M033", "Copy");
            sCopyDataTransferArray = getString("M034", "&Copy Data Transfer Array");
            sCopySymbols = getString("M035", "&Copy Symbols");
            sCopyBaseAddress = getString("M036", "&Copy Base Address");
            sDelete = getString("M037", "Delete");
            sDeleteDataTransferArray = getString("M038", "D&elete Data Transfer Array");
            sDeleteSymbols = getString("M039", "D&elete Symbols");
            sDeleteBaseAddress = getString("M040", "D&elete Base Address");
            sPaste = getString("M041", "Paste");
            sPasteBaseAddress = getString("M042", "&Paste Base Address");
            sPasteSymbols = getString("M043", "&Paste Symbols");
            sPasteDataTransferArray = getString("M044", "&Paste Data Transfer Array");
            sPasteSymbol = getString("M045", "&Paste Symbol");
            sPasteComment = getString("M046", "&Paste Comment");

            // Setup TreeListView
            this.treeListView1.StatusBarMessageMethod = new TreeListView.StatusBarMessageDelegate(Program.MainForm.StatusBarMessage);
            this.treeListView1.BugHandlerMethod = new TreeListView.BugHandlerDelegate(Program.Bug);
            this.treeListView1.ContextMenuStrip = this.contextMenuStrip1;
            this.treeListView1.CellImageList = this.imageList2;

            // Setup all nodes
            string[] s = null;
            // Ten default headers, covering the manager side, then rate and direction, then the
            // RIO side.
            const string sSRIOView2ColumnsString = "Manager Symbol;Type;Manager Adds;Manager Comment;Rate;Dir;RIO Symbol;Type;RIO Adds;RIO Comment";
            string columns = languageManager.GetString(this.Name, "columns");

            if (columns != null)
            {
                s = columns.Split(';');
            }
            // A translated list is used only when it splits into exactly ten parts; for example,
            // "A;B;C" gives three parts, so the defaults are used instead.
            if (columns == null || s.Length != 10)	// Use default or if not 10 then probably error
            {
                s = sSRIOView2ColumnsString.Split(';');
            }

            // Headers are appended to whatever columns already exist; DisplayView sets widths only
            // when the total reaches 11, one more than these ten.
            foreach (string column in s)
            {
                this.treeListView1.Columns.Add(column);
            }

            // Initialize context menu
            contextMenuStrip1.ImageList = imageList1;
            contextMenuStrip1.Items["idDeviceConfigurator"].Image = imageList1.Images["deviceConfigurator"];
            contextMenuStrip1.Items["idCut"].Image = imageList1.Images["cut"];
            contextMenuStrip1.Items["idCopy"].Image = imageList1.Images["copy"];
            contextMenuStrip1.Items["idPaste"].Image = imageList1.Images["paste"];
            contextMenuStrip1.Items["idRIOProperties"].Image = imageList1.Images["properties"];
            DisplayView();
            // Subscribes only after the first full display, so update events never arrive before
            // the tree exists.
            Program.MainForm.m_OnUpdateEventHandler += new MainForm.UpdateEventHandler(OnUpdateEvent);
        }
        /// <summary>
        /// Rebuilds the whole tree from scratch, clearing nodes and items first. BeginUpdate and
        /// EndUpdate bracket the work so the control redraws once, and the wait cursor shows during
        /// the rebuild.
        /// </summary>
        public void DisplayView()
        {
            this.treeListView1.BeginUpdate();
            this.treeListView1.Cursor = Cursors.WaitCursor;
            this.treeListView1.Nodes.RemoveAll();
            this.treeListView1.Items.Clear();

            // Width index 0 (30) is never applied, because the loop starts at 1; only columns 1 to
            // 10 get the listed widths.
            if (this.treeListView1.Columns.Count == 11)
            {
                int[] columnWidths = { 30, 210, 60, 150, 210, 60, 60, 150, 60, 150, 210 };
                for (int ix = 1; ix < 11; ix++)
                {
                    this.treeListView1.Columns[ix].Width = columnWidths[ix];
                }
            }
            // The root row's Tag is null, unlike every other row, whose Tag is a TagData.
            rootNode = this.treeListView1.Nodes.Add(getString("M001", "Ether-S-IO Network"));
            rootNode.BackBrush = rootBackBrush;
            rootNode.Tag = null;

            // The manager row is added first, so it is child 0 of the root and stations follow in
            // the order of Program.Network.Stations.
            AddMaster(rootNode, Program.sMasterPath);
            foreach (Network.Station stn in Program.Network.Stations)
            {
                AddStationNode(rootNode, stn);
            }
            // Runs after every row exists, so it acts on the finished tree and not on a partial
            // one.
            OnShowModules(this, EventArgs.Empty);
            this.treeListView1.EndUpdate();
            this.treeListView1.Cursor = Cursors.Default;
        }

        /// <summary>
        /// Row text is the localized "Manager" plus the file name without folder or extension; for
        /// example, "Plant.cfg" gives "Manager: Plant".
        /// </summary>
        protected void AddMaster(TreeListView.Node rootNode, string sMasterPath)
        {
            String sMaster = getString("M002", "Manager");
            TreeListView.Node masterNode = rootNode.AddChildNode(sMaster + ": " + System.IO.Path.GetFileNameWithoutExtension(sMasterPath));
            masterNode.BackBrush = rioBackBrush;

            AddMasterDiagnosticFlags(masterNode, Program.Network.sDiagFlagAdds, Program.Network.DiagFlagCount);
        }

        /// <summary>
        /// Lays out the flag block by offset: 0 to 2 are global flags, 3 to 7 are unused, then two
        /// flags per station from offset 8, then unused rows up to nFlags. With 3 stations and
        /// nFlags 16, stations take 8 to 13 and offsets 14 and 15 are unused. When nFlags is below
        /// 8 plus twice the station count, the final loop adds nothing.
        /// </summary>
        public void AddMasterDiagnosticFlags(TreeListView.Node masterNode, string sFlagBase, int nFlags)
        {
            TreeListView.Node dgnNode = masterNode.AddChildNode(getString("M003", "Diagnostic Flags"));
            dgnNode.ForeBrush = Brushes.Black;
            dgnNode.BackBrush = moduleBackBrush;
            // A TagData of -1, null, -1, -1 marks rows that belong to no station or module.
            dgnNode.Tag = new TagData(-1, null, -1, -1);

            TreeListView.Node SymbolNode;
            SymbolNode = dgnNode.AddChildNode(sDiagFlagBaseSymbol);
            SymbolNode.ForeBrush = Brushes.Blue;
            SymbolNode.BackBrush = baseAddsBackBrush;
            SymbolNode.Tag = new TagData(-1, null, -1, -1);
            TreeListView.Node.Cell cell;
            cell = SymbolNode.Cells.Add(String.Format("F [{0}]", nFlags));	// There are this many flags
            cell.ForeBrush = Brushes.Black;
            cell = SymbolNode.Cells.Add(sFlagBase);	// Base address of master diag flags
            cell.ForeBrush = Brushes.Black;

            // The base address becomes editable only when the network is writable; commits go
            // through ValidateDiagFlagAddress and so reach undo/redo.
            if (!Program.Network.IsReadOnly)
            {
                cell.Editor = TreeListView.Editor.TextBox;
                cell.ValidateMethod = ValidateDiagFlagAddress;
                cell.BackBrush = symbolBackBrush;
            }

            cell = SymbolNode.Cells.Add(getString("M004", "Base address of RIO diagnostic flags"));
            cell.ForeBrush = Brushes.Green;
            cell = SymbolNode.Cells.Add(String.Empty);

            // With an empty base, each flag row shows an expression such as "S.RIO.DiagFlagBase +
            // 3" in place of a number.
            string sFlagBaseAdds = (sFlagBase.Length == 0) ? sDiagFlagBaseSymbol : sFlagBase;

            string sComment;
            sComment = getString("M005", "Another RIO diagnostic flag is set");
            AddDiagFlag(dgnNode, "S.RIO.GlobalDiagnostic", sFlagBaseAdds, 0, sComment);
            sComment = getString("M006", "One or more telegrams lost");
            AddDiagFlag(dgnNode, "S.RIO.TelegramLost", sFlagBaseAdds, 1, sComment);
            sComment = getString("M007", "Transmit failed");
            AddDiagFlag(dgnNode, "S.RIO.SendError", sFlagBaseAdds, 2, sComment);

            string sNotUsed = getString("M008", "(not used)");
            string sData = getString("M009", "Data exchange flag");
            string sDiag = getString("M010", "Diagnostic flag");

            int iOfs;

            for (iOfs = 3; iOfs < 8; iOfs++)
            {
                AddDiagFlag(dgnNode, String.Empty, sFlagBaseAdds, iOfs, sNotUsed);
            }
            // Counts stations as they are processed, so a station's flag pair sits at 8 + 2 × its
            // position; for example, the second station gets 10 and 11.
            int nStn1 = 0;
            for (int iStn = 0; iStn < Program.Network.Stations.Count; iStn++)
            {
                Network.Station station = Program.Network.Stations[iStn];
                // Turns the station name into symbol form for names like
                // "S.RIO.<name>.DataExchange"; the comment text keeps the raw station name.
                string sStnName = Utils.GetSymbolFromName(station.StationName);
                int iFlg = 8 + nStn1 * 2;
                string symbol = String.Format("S.RIO.{0}.DataExchange", sStnName);
                AddDiagFlag(dgnNode, symbol, sFlagBaseAdds, iFlg, station.StationName + " " + sData);
                symbol = String.Format("S.RIO.{0}.Diagnostic", sStnName);
                AddDiagFlag(dgnNode, symbol, sFlagBaseAdds, iFlg + 1, station.StationName + " " + sDiag);
                nStn1++;
            }
            for (iOfs = (8 + nStn1 * 2); iOfs < nFlags; iOfs++)
            {
                AddDiagFlag(dgnNode, String.Empty, sFlagBaseAdds, iOfs, sNotUsed);
            }
        }

        /// <summary>
        /// When sFlagBase parses as an int, the address shown is the absolute sum; for example,
        /// base "2000" with offset 9 shows "2009". Otherwise it shows "base + offset" as text. The
        /// rows get no editor, so they stay read-only.
        /// </summary>
        protected TreeListView.Node AddDiagFlag(TreeListView.Node baseNode, string sName, string sFlagBase, int iOffset, string sComment)
        {
            TreeListView.Node node = baseNode.AddChildNode(sName);
            node.BackBrush = readOnlyBackBrush;
            node.ForeBrush = Brushes.Blue;

            TreeListView.Node.Cell cell;
            cell = node.Cells.Add("F");
            cell.ForeBrush = Brushes.Black;

            int iFlgBase;

            if (int.TryParse(sFlagBase, out iFlgBase))
            {
                cell = node.Cells.Add((iFlgBase + iOffset).ToString());
            }
            else
            {
                string sFlg = String.Format("{0} + {1}", sFlagBase, iOffset);
                cell = node.Cells.Add(sFlg);
            }
            cell.ForeBrush = Brushes.Black;

            cell = node.Cells.Add(sComment);
            cell.ForeBrush = Brushes.Green;
            // The trailing empty cell fills the Rate column, so these rows line up with the column
            // headers.
            cell = node.Cells.Add(String.Empty);
            node.Tag = new TagData(-1, null, -1, -1);

            return node;
        }

        /// <summary>
        /// Appends a station row with text such as "Name, Type [Read-Only] [Disabled], first
        /// description line". The suffixes appear only when they apply, and the description part is
        /// added only when its first line is non-empty. FillStationNode then adds the children.
        /// </summary>
        protected TreeListView.Node AddStationNode(TreeListView.Node rootNode, Network.Station stn)
        {
            // Clears the shared builder left over from the previous row.
            NodeTextBuilder.Length = 0;
            NodeTextBuilder.AppendFormat("{0}, {1}", stn.StationName, stn.DeviceType);
            if (stn.IsReadOnly)
            {
                NodeTextBuilder.Append(sReadOnly);
            }
            if (!stn.IsEnabled)
            {
                NodeTextBuilder.Append(sDisabled);
            }

            string sDescription;
            if (!String.IsNullOrEmpty(stn.Description))
            {
                sDescription = Utils.GetFirstLineOfDescription(stn.Description);
                if (!String.IsNullOrEmpty(sDescription))
                {
                    NodeTextBuilder.AppendFormat(", {0}", sDescription);
                }
            }

            TreeListView.Node stnNode = rootNode.AddChildNode(NodeTextBuilder.ToString());
            // Disabled stations get red text; enabled ones keep the default colour.
            if (!stn.IsEnabled)
                stnNode.ForeBrush = disabledRIOBrush;	// Disabled RIO's

            FillStationNode(stnNode, stn);

            return stnNode;
        }
        /// <summary>
        /// Same text rules as AddStationNode, but inserts at index among the root's children. After
        /// DisplayView the manager row is at position 0, so the index must allow for it.
        /// </summary>
        protected TreeListView.Node InsertStationNode(int index, Network.Station stn)
        {
            NodeTextBuilder.Length = 0;
            NodeTextBuilder.AppendFormat("{0}, {1}", stn.StationName, stn.DeviceType);
            if (stn.IsReadOnly)
            {
                NodeTextBuilder.Append(sReadOnly);
            }
            if (!stn.IsEnabled)
            {
                NodeTextBuilder.Append(sDisabled);
            }

            string sDescription;
            if (!String.IsNullOrEmpty(stn.Description))
            {
                sDescription = Utils.GetFirstLineOfDescription(stn.Description);
                if (!String.IsNullOrEmpty(sDescription))
                {
                    NodeTextBuilder.AppendFormat(", {0}", sDescription);
                }
            }

            TreeListView.Node stnNode = rootNode.ChildNodes.Insert(index, NodeTextBuilder.ToString());
            if (!stn.IsEnabled)
                stnNode.ForeBrush = disabledRIOBrush;	// Disabled RIO's

            FillStationNode(stnNode, stn);

            return stnNode;
        }

        /// <summary>
        /// Stores the station ID in the row's TagData, then adds module rows. Data-transfer rows
        /// follow only when the station has a program and a non-null list. Passing -1 to AddModule
        /// means append.
        /// </summary>
        protected void FillStationNode(TreeListView.Node stnNode, Network.Station stn)
        {
            stnNode.Tag = new TagData(stn.StationID, null, -1, -1);
            stnNode.BackBrush = rioBackBrush;

            for (int ixm = 0; ixm < stn.Modules.Count; ixm++)
            {
                Network.Module module = stn.Modules[ixm];
                AddModule(stnNode, stn, module, -1);
            }

            // Add data transfer modules after RIO modules
            if (stn.HasProgram && (stn.DataTransfers != null))
            {
                for (int ixm = 0; ixm < stn.DataTransfers.Count; ixm++)
                {
                    Network.Module module = stn.DataTransfers[ixm];
                    AddModule(stnNode, stn, module, -1);
                }
            }
        }

        /// <summary>
        /// Adds one module row, inserting at ixModule when it is 0 or more and child nodes exist,
        /// otherwise appending. It then adds symbol rows in groups, each starting at a base symbol.
        /// For example, symbols [B, s, s, B, s] give base 0 with offsets 0 and 1, then base 3 with
        /// offset 0. AddSymbol turns these into indexes 1, 2 and 4.
        /// </summary>
        protected TreeListView.Node AddModule(TreeListView.Node stnNode, Network.Station stn, Network.Module module, int ixModule)
        {
            string sText = GetModuleText(module);
            // Marked expandable even when no symbol rows follow, for example when transfer is
            // disabled.
            stnNode.Expandable = true;
            TreeListView.Node moduleNode;
            if ((ixModule >= 0) && (stnNode.ChildNodes != null))
            {
                moduleNode = stnNode.ChildNodes.Insert(ixModule, sText);
            }
            else
            {
                moduleNode = stnNode.AddChildNode(sText);
            }
            // SlotNumber -1 marks a data transfer array, which gets its own background colour.
            if (module.SlotNumber == -1)
            {
                moduleNode.BackBrush = dataTransferBackBrush;
            }
            else
            {
                moduleNode.BackBrush = moduleBackBrush;
            }
            // Grey text when this module's transfer is disabled or the whole station is disabled.
            if (module.TransferDisabled || !stn.IsEnabled)
            {
                moduleNode.ForeBrush = Brushes.Gray;
            }

            moduleNode.Tag = new TagData(stn.StationID, module.ModuleID, -1, -1);

            // A module with transfer disabled keeps its row but gets no symbol rows.
            if (module.TransferDisabled)
                return moduleNode;

            // If the first symbol is not a base symbol, its offsets count from index 0.
            int ixMaster = 0;
            int iOffset = 0;
            for (int ixSym = 0; ixSym < module.Symbols.Count; ixSym++)
            {
                Network.Symbol sym = module.Symbols[ixSym];
                if (sym.IsBaseSymbol)
                {
                    ixMaster = ixSym;
                    iOffset = 0;
                    AddBaseSymbol(moduleNode, stn, module, ixMaster);
                }
                else
                {
                    AddSymbol(moduleNode, stn, module, ixMaster, iOffset);
                    iOffset++;
                }
            }
            return moduleNode;
        }
        /// <summary>
        /// Builds the module row text in a static shared builder, using the static strings that
        /// InitializeView loads. For a data transfer array whose first symbol is "X.Arr", type R,
        /// manager address 100, 4 items, digital input and RIO address 200, the text is "Data
        /// Transfer Array: Arr, Manager R 100[4] &lt;- RIO R 200[4]". Slot modules give "Slot 2,
        /// &lt;description&gt;".
        /// </summary>
        public static string GetModuleText(Network.Module module)
        {
            ModuleTextBuilder.Length = 0;
            if (module.SlotNumber == -1)
            {
                ModuleTextBuilder.Append(sDataTransferArray);
                if (module.Symbols.Count > 0)
                {
                    Network.Symbol sym = (Network.Symbol)module.Symbols[0];
                    // The name part is added only when a dot exists past position 0, and it takes
                    // the text after the last dot.
                    int ix = sym.MasterName.LastIndexOf('.');
                    if (ix > 0)
                    {
                        ModuleTextBuilder.Append(": ");
                        ModuleTextBuilder.Append(sym.MasterName, ix + 1, sym.MasterName.Length - ix - 1);
                    }
                    // Input modes point toward the manager with "<-"; every other mode uses "->".
                    string sDir = (sym.Mode == Network.Symbol.Modes.AnalogueInput) || (sym.Mode == Network.Symbol.Modes.DigitalInput) ? "<-" : "->";
                    ModuleTextBuilder.AppendFormat(", {7} {0} {1}[{2}] {3} RIO {4} {5}[{6}]",
                            sym.Type, sym.MasterAddress, sym.NumberOfMedia,
                            sDir,
                            sym.Type, sym.SlaveAddress, sym.NumberOfMedia, sManager);
                }
            }
            else
            {
                // "Slot %d, <Module Type>"
                ModuleTextBuilder.AppendFormat("{2} {0}, {1}", module.SlotNumber, module.ModuleDesc, sSlot);
            }

            // The disabled-transfer suffix applies to both slot modules and data transfer arrays.
            if (module.TransferDisabled)
            {
                ModuleTextBuilder.AppendFormat(" [{0}]", sTransferDisabled);
            }
            return ModuleTextBuilder.ToString();
        }
        /// <summary>
        /// Adds the row for the base symbol at baseIndex, with offset -1 in its tag. It fills the
        /// type and count, manager address, comment, rate and direction, then the RIO side when it
        /// applies. Address and rate cells are editable only when neither the station nor the
        /// network is read-only.
        /// </summary>
        protected TreeListView.Node AddBaseSymbol(TreeListView.Node moduleNode, Network.Station stn, Network.Module module, int baseIndex)
        {
            TreeListView.Node.Cell cell;
            bool bReadOnly = stn.IsReadOnly || Program.Network.IsReadOnly;
            Network.Symbol sym = module.Symbols[baseIndex];

            TreeListView.Node node = moduleNode.AddChildNode(sym.MasterName);
            node.Tag = new TagData(stn.StationID, module.ModuleID, baseIndex, -1);
            node.ForeBrush = Brushes.Blue;
            node.BackBrush = baseAddsBackBrush;

            // Type with item count; for example, "R [4]".
            string s = String.Format("{0} [{1}]", sym.Type, sym.NumberOfMedia);
            cell = node.Cells.Add(s);

            cell.ForeBrush = Brushes.Black;
            cell = node.Cells.Add(sym.MasterAddress);
            cell.ForeBrush = Brushes.Black;
            if (bReadOnly)
            {
                cell.BackBrush = readOnlyBackBrush;
            }
            else
            {
                cell.Editor = TreeListView.Editor.TextBox;
                cell.ValidateMethod = ValidateMasterBaseAddress;
                cell.BackBrush = symbolBackBrush;
            }

            cell = node.Cells.Add(sym.MasterComment);
            cell.ForeBrush = Brushes.Green;

            // The rate shows as, for example, "100ms"; the combo box offers only the five listed
            // values, and ValidateTransferRate handles commits.
            s = String.Format("{0}ms", sym.TransferRate);
            cell = node.Cells.Add(s);
            cell.ForeBrush = Brushes.Black;
            cell.ComboBoxText = "50ms;100ms;200ms;400ms;800ms";

            if (bReadOnly)
            {
                cell.BackBrush = readOnlyBackBrush;
            }
            else
            {
                cell.Editor = TreeListView.Editor.ComboBox;
                cell.ValidateMethod = ValidateTransferRate;
                cell.BackBrush = symbolBackBrush;
            }

            // The direction cell holds 2 for analogue or digital outputs and 1 for every other
            // mode.
            int iDirection = 1;
            if ((sym.Mode == Network.Symbol.Modes.AnalogueOutput) || (sym.Mode == Network.Symbol.Modes.DigitalOutput))
            {
                iDirection = 2;
            }
            cell = node.Cells.Add(iDirection);
            cell.ForeBrush = Brushes.Black;

            // Slot modules on a station without a program show a single empty cell and no RIO-side
            // columns.
            if (!stn.HasProgram && (module.SlotNumber != -1))
            {
                node.Cells.Add("");
                return node;
            }

            cell = node.Cells.Add(sym.SlaveName);
            cell.ForeBrush = Brushes.Blue;
            cell = node.Cells.Add(sym.Type);
            cell.ForeBrush = Brushes.Black;
            cell = node.Cells.Add(sym.SlaveAddress);
            cell.ForeBrush = Brushes.Black;
            // Only data-transfer modules get an editable RIO base address; other slot modules show
            // it read-only.
            if (Network.IsDataTransferID(module.ModuleID))
            {
                // Only allow editing of slave address for data transfer array
                if (bReadOnly)
                {
                    cell.BackBrush = readOnlyBackBrush;
                }
                else
                {
                    cell.Editor = TreeListView.Editor.TextBox;
                    cell.ValidateMethod = ValidateSlaveBaseAddress;
                    cell.BackBrush = symbolBackBrush;
                }
            }

            cell = node.Cells.Add(sym.SlaveComment);
            cell.ForeBrush = Brushes.Green;

            return node;
        }
        /// <summary>
        /// Adds a non-base symbol row at index baseIndex + symbolOffset + 1; for example, base 3
        /// with offset 0 gives index 4. An index beyond the list is reported through Program.Bug
        /// and gives null, and no row is added.
        /// </summary>
        protected TreeListView.Node AddSymbol(TreeListView.Node moduleNode, Network.Station stn, Network.Module module, int baseIndex, int symbolOffset)
        {
            bool bReadOnly = stn.IsReadOnly || Program.Network.IsReadOnly;

            int index = baseIndex + symbolOffset + 1;
            if (index >= module.Symbols.Count)
            {
                Program.Bug();
                return null;
            }
            TreeListView.Node.Cell cell;
            // Decides data-transfer handling by SlotNumber -1, while AddBaseSymbol uses
            // Network.IsDataTransferID.
            bool bDataTransfer = module.SlotNumber == -1;
            Network.Symbol sym = module.Symbols[index];

            TreeListView.Node node = moduleNode.AddChildNode(sym.MasterName);
            node.Tag = new TagData(stn.StationID, module.ModuleID, baseIndex, symbolOffset);
            node.ForeBrush = Brushes.Blue;
            // The manager symbol name is editable only when the symbol is in use and nothing is
            // read-only.
            if (sym.bNotUsed)
            {
                node.BackBrush = readOnlyBackBrush;
            }
            else if (bReadOnly)
            {
                node.BackBrush = readOnlyBackBrush;
            }
            else
            {
                node.Editor = TreeListView.Editor.TextBox;
                node.ValidateMethod = ValidateMasterSymbol;
                node.BackBrush = symbolBackBrush;
            }

            cell = node.Cells.Add(sym.Type);
            cell.ForeBrush = Brushes.Black;
            cell.BackBrush = readOnlyBackBrush;

            cell = node.Cells.Add(sym.MasterAddress);
            cell.ForeBrush = Brushes.Black;
            cell.BackBrush = readOnlyBackBrush;

            cell = node.Cells.Add(sym.MasterComment);
            cell.ForeBrush = Brushes.Green;
            if (sym.bNotUsed)
            {
                node.BackBrush = readOnlyBackBrush;
            }
            else if (bReadOnly)
            {
                cell.BackBrush = readOnlyBackBrush;
            }
            else
            {
                cell.Editor = TreeListView.Editor.TextBox;
                cell.ValidateMethod = ValidateMasterComment;
                cell.BackBrush = symbolBackBrush;
            }

            // The rate cell stays empty on member rows, because each base row carries the rate for
            // its group.
            cell = node.Cells.Add(String.Empty);
            cell.BackBrush = readOnlyBackBrush;

            int iDirection = 1;
            if ((sym.Mode == Network.Symbol.Modes.AnalogueOutput) || (sym.Mode == Network.Symbol.Modes.DigitalOutput))
            {
                iDirection = 2;
            }
            cell = node.Cells.Add(iDirection);
            cell.ForeBrush = Brushes.Black;
            cell.BackBrush = readOnlyBackBrush;

            // Same cut-off as for base rows: no RIO columns for slot modules on a station without
            // a program.
            if (!stn.HasProgram && !bDataTransfer)
            {
                cell = node.Cells.Add(String.Empty);
                cell.BackBrush = readOnlyBackBrush;
                return node;
            }

            // Slave symbol name
            cell = node.Cells.Add(sym.SlaveName);
            // The RIO symbol name can be edited only in data transfer arrays; slot modules show it
            // read-only.
            if (bDataTransfer)
            {
                cell.ForeBrush = Brushes.Blue;

                if (bReadOnly)
                {
                    cell.BackBrush = readOnlyBackBrush;
                }
                else
                {
                    cell.Editor = TreeListView.Editor.TextBox;
                    cell.ValidateMethod = ValidateSlaveSymbol;
                    cell.BackBrush = symbolBackBrush;
                }
            }
            else
            {
                cell.ForeBrush = Brushes.Blue;
                cell.BackBrush = readOnlyBackBrush;
            }

            cell = node.Cells.Add(sym.Type);
            cell.ForeBrush = Brushes.Black;
            cell.BackBrush = readOnlyBackBrush;
            cell = node.Cells.Add(sym.SlaveAddress);
            cell.ForeBrush = Brushes.Black;
            cell.BackBrush = readOnlyBackBrush;

            cell = node.Cells.Add(sym.SlaveComment);
            cell.BackBrush = readOnlyBackBrush;
            // The RIO comment follows the same rule as the RIO name: editable only in writable
            // data transfer arrays.
            if (bDataTransfer)
            {
                cell.ForeBrush = Brushes.Green;

                if (bReadOnly)
                {
                    cell.BackBrush = readOnlyBackBrush;
                }
                else
                {
                    cell.Editor = TreeListView.Editor.TextBox;
                    cell.ValidateMethod = ValidateSlaveComment;
                    cell.BackBrush = symbolBackBrush;
                }
            }
            else
            {
                cell.ForeBrush = Brushes.Green;
                cell.BackBrush = readOnlyBackBrush;
            }

            return node;
        }
        /// <summary>
        /// A char is accepted when it is a letter, digit, space, underscore, dot, plus or minus. A
        /// string is trimmed. When the value was modified, an Action with the new and the old
        /// address is applied. It joins undo/redo only if DoEditDiagFlagAddress returns true. An
        /// empty address passes; anything else must pass CheckExpression.
        /// </summary>
        protected string ValidateDiagFlagAddress(ref object data, object tag, int index, bool bModified)
        {
            // Note: If functionality changed here then check PasteBaseAddress function!
            if (data.GetType() == typeof(System.Char))
            {
                char c = (char)data;
                if (Char.IsLetterOrDigit(c))
                    return null;
                else if (" _. +-".IndexOf(c) >= 0)
                    return null;

                return getString("M016", "Error: Invalid key pressed");
            }

            if (data.GetType() == typeof(System.String))
            {
                string sAddr = ((string)data).Trim();
                if (bModified)	// Data modified - this is last time we get a chance to action change
                {
                    Action action = new Action();
                    action.Command = Action.Commands.EditDiagFlagAddress;
                    action.Param1 = sAddr;
                    // The old address is taken before the Do call changes it, so undo can restore
                    // it.
                    action.Param2 = Program.Network.sDiagFlagAdds;
                    if (DoEditDiagFlagAddress(action))
                    {
                        // Add the action to the manager
                        String sTitle = getString("M017", "Edit Diag Flag Address");
                        Program.MainForm.UndoRedoManager.AddAction(action, sTitle,
                            new UndoRedoManager.UndoHandler(UndoEditDiagFlagAddress),
                            new UndoRedoManager.RedoHandler(DoEditDiagFlagAddress));
                    }
                }
                if ((sAddr.Length != 0) && !Program.Network.CheckExpression(sAddr))
                {
                    return getString("M018", "Error: Invalid symbol or expression");
                }
            }

            return null;
        }

        /// <summary>
        /// Base-address validation for the manager side.
        /// </summary>
        protected string ValidateMasterBaseAddress(ref object data, object tag, int index, bool bModified)
        {
            return validateBaseAddress(true, ref data, tag, index, bModified);
        }

        /// <summary>
        /// Base-address validation for the RIO side.
        /// </summary>
        protected string ValidateSlaveBaseAddress(ref object data, object tag, int index, bool bModified)
        {
            return validateBaseAddress(false, ref data, tag, index, bModified);
        }
        /// <summary>
        /// Uses the row's TagData to find the symbol; base rows carry offset -1. Param3 keeps the
        /// old address from whichever side bMaster selects, and Param4 records the side, so Do and
        /// Undo change the same field. A missing symbol is reported through Program.Bug, and an
        /// error text is returned.
        /// </summary>
        protected string validateBaseAddress(bool bMaster, ref object data, object tag, int index, bool bModified)
        {
            // Note: If functionality changed here then check PasteBaseAddress function!
            if (data.GetType() == typeof(System.Char))
            {
                char c = (char)data;
                if (Char.IsLetterOrDigit(c))
                    return null;
                else if (" _. +-".IndexOf(c) >= 0)
                    return null;
                return getString("M019", "Error: Invalid key pressed");
            }

            if (data.GetType() == typeof(System.String))
            {
                string sAddr = ((string)data).Trim();
                TagData td = (TagData)tag;
                if (bModified)	// Data modified - this is last time we get a chance to action change
                {
                    Network.Symbol sym = Program.Network.FindSymbol(td.StationID,
                                        td.sModuleID, td.BaseIndex, td.SymbolOffset);
                    if (sym == null)
                    {
                        Program.Bug();
                        return "Internal Error 823";
                    }
                    Action action = new Action();
                    action.Command = Action.Commands.EditBaseAddress;
                    action.Param1 = td;
                    action.Param2 = sAddr;
                    // The old value is read before DoEditBaseAddress runs, so undo restores the
                    // earlier address.
                    action.Param3 = (bMaster) ? sym.MasterAddress : sym.SlaveAddress;
                    action.Param4 = bMaster;
                    if (DoEditBaseAddress(action))
                    {
                        // Add the action to the manager
                        String sTitle;
                        if (bMaster)
                        {
                            sTitle = getString("M020", "Base address of RIO diagnostic flags");
                        }
                        else
                        {
                            sTitle = getString("M021", "Edit RIO Address");
                        }
                        Program.MainForm.UndoRedoManager.AddAction(action, sTitle,
                                        new UndoRedoManager.UndoHandler(UndoEditBaseAddress),
                                        new UndoRedoManager.RedoHandler(DoEditBaseAddress));
                    }
                }
                if ((sAddr.Length != 0) && !Program.Network.CheckExpression(sAddr))
                {
                    return getString("M022", "Error: Invalid symbol or expression");
                }
            }

            return null;
        }

        /// <summary>
        /// Manager-side symbol validation; data is passed on by value, so validateSymbol cannot
        /// replace it.
        /// </summary>
        protected string ValidateMasterSymbol(ref object data, object tag, int index, bool bModified)
        {
            return validateSymbol(true, data, tag, index, bModified);
        }

        protected string ValidateSlaveSymbol(ref object data, object tag, int index, bool bModified)
        {
            return validateSymbol(false, data, tag, index, bModified);
        }
        /// <summary>
        /// Keys are limited to letters, digits, underscore and dot. Unlike addresses, the string is
        /// not trimmed. Modified names become an EditSymbol action holding the new and old names
        /// and the side, and join undo/redo only when DoEditSymbol succeeds. An empty name passes;
        /// others must satisfy IsValidUserSymbol.
        /// </summary>
        protected string validateSymbol(bool bMaster, object data, object tag, int index, bool bModified)
        {
            // Note: If functionality changed here then check PasteSymbol function!
            if (data.GetType() == typeof(System.Char))
            {
                char c = (char)data;
                if (!Char.IsLetterOrDigit(c) && (c != '_') && (c != '.'))
                    return getString("M019", "Error: Invalid key pressed");
                return null;
            }

            if (data.GetType() == typeof(System.String))
            {
                string sSymbol = (string)data;
                TagData td = (TagData)tag;
                if (bModified)	// Data modified - this is last time we get a chance to action change
                {
                    Network.Symbol sym = Program.Network.FindSymbol(td.StationID, td.sModuleID,
                                            td.BaseIndex, td.SymbolOffset);
                    if (sym == null)
                    {
                        Program.Bug();
                        return "Internal Error 712";
                    }
                    Action action = new Action();
                    action.Command = Action.Commands.EditSymbol;
                    action.Param1 = td;
                    action.Param2 = sSymbol;
                    // The old name comes from the side being edited, so undo restores the right
                    // field.
                    action.Param3 = (bMaster) ? sym.MasterName : sym.SlaveName;
                    action.Param4 = bMaster;
                    if (DoEditSymbol(action))
                    {
                        // Add the action to the manager
                        String sTitle;
                        if (bMaster)
                        {
                            sTitle = getString("M023", "Edit Manager Symbol");
                        }
                        else
                        {
                            sTitle = getString("M024", "Edit RIO Symbol");
                        }
                        Program.MainForm.UndoRedoManager.AddAction(action, sTitle,
                                        new UndoRedoManager.UndoHandler(UndoEditSymbol),
                                        new UndoRedoManager.RedoHandler(DoEditSymbol));
                    }
                }
                if ((sSymbol.Length != 0) && !ElveRo.PG5.Build.Utils.IsValidUserSymbol(sSymbol))
                {
                    return getString("M025", "Error: Invalid symbol name");
                }
            }

            return null;
        }

        /// <summary>
        /// Manager-side comment validation, delegated with the side flag set to true.
        /// </summary>
        protected string ValidateMasterComment(ref object data, object tag, int index, bool bModified)
        {
            return validateComment(true, data, tag, index, bModified);
        }

        /// <summary>
        /// RIO-side comment validation, delegated with the side flag set to false.
        /// </summary>
        protected string ValidateSlaveComment(ref object data, object tag, int index, bool bModified)
        {
            return validateComment(false, data, tag, index, bModified);
        }
        #endregion
    }
}
