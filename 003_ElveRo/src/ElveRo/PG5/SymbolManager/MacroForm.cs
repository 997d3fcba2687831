/*
 * Lets the user edit a list of macros in a data-bound grid, filter the list by set (group), run
 * the checked macros and store them as XML. The master list m_lMacros holds the MacroClass
 * objects. FillUpTable and AddToDB copy each visible macro into a row of m_Table, whose hidden ID
 * column keeps a reference to the macro itself. Grid edits stay in the rows until SaveChanges
 * writes them back, so it runs before every rebuild, run, export, copy, move and close. Functions
 * from m_UserCodes are offered as extra context-menu items, compiled on demand and run once for
 * each matching macro.
 */
using System.Windows.Forms;
using System.Drawing;
using System;
using System.Collections.Generic;
using Syncfusion.Windows.Forms.Grid;
using System.Data;
using System.ComponentModel;
using System.Xml;
using System.Xml.Serialization;
using System.Reflection;
using ElveRo.PG5.HelpManagement;
using ElveRo.PG5.LanguageManagement;
using System.IO;
using ElveRo.PG5.SymbolManager.Properties;

namespace ElveRo.PG5.SymbolManager
{
    public class MacroForm : Form
    {
        /// <summary>
        /// First entry of cbSets, meaning no set filter: every macro is shown and the Use column
        /// maps to the macro's stored Selected flag.
        /// </summary>
        const string ALLITEM = "<All>";

        /// <summary>
        /// Master list. Its order is the order rows are added to the table, and it is what Move Up
        /// and Move Down rearrange. Rows refer to these same objects through their ID column.
        /// </summary>
        private TypeList<MacroClass> m_lMacros = new TypeList<MacroClass>();
        /// <summary>
        /// Distinct trimmed set names gathered from all macros. They are offered by the Set dialog
        /// and the parameter dialog, and they decide whether QueryCellInfo shows the Set button.
        /// </summary>
        private List<string> m_sItems = new List<string>();
        /// <summary>
        /// Currently chosen set. AddToDB uses it to decide which macros get a row and what the Use
        /// cell means.
        /// </summary>
        private string m_sSet = ALLITEM;
        /// <summary>
        /// Shows a message next to the grid when Run or Delete finds no macro to act on.
        /// </summary>
        private ErrorProvider m_ep = new ErrorProvider();
        private HelpManager helpMan = new HelpManager();
        /// <summary>
        /// Receives the compiled user-function assembly in CreateCodeAssembly and runs functions
        /// from it.
        /// </summary>
        PropertyScritpRunner runner = new PropertyScritpRunner();
        PropertyScriptCompiler compiler = new PropertyScriptCompiler();
        /// <summary>
        /// Source of the user functions; its m_functions list drives the extra menu items and the
        /// code that gets compiled.
        /// </summary>
        private CodeClass m_UserCodes = new CodeClass();
        /// <summary>
        /// Data source of gridTags. CreateListTable builds it once, and FillUpTable clears and
        /// refills its rows.
        /// </summary>
        private DataTable m_Table;
        public LanguageManager languageManager;

        /// <summary>
        /// Raised once for each row whose Use cell is checked when Run is pressed.
        /// </summary>
        public event StartMacroDelegate StartMacroEvent;
        /// <summary>
        /// Asked for a count for each checked macro by the Calculate count menu item.
        /// </summary>
        public event GetItemCountDelegate GetItemCountEvent;

        #region Public methods

        /// <summary>
        /// Creates the language manager lazily on the first call. Init calls this, so after load
        /// languageManager is set for the GetMessage calls elsewhere.
        /// </summary>
        public void SetLanguage()
        {
            if (languageManager == null)
            {
                languageManager = new LanguageManager(this);
            }
            languageManager.SetControlLanguage(this);
            SetColumnHeaderText();
        }

        public void SetColumnHeaderText()
        {
            GridBoundColumnsCollection cs = gridTags.Binder.InternalColumns;
            string sHeaderText;

            foreach (GridBoundColumn c in cs)
            {
                // try to get language dependent columnheader
                sHeaderText = languageManager.GetMessage("@colMAC" + c.MappingName);
                c.HeaderText = sHeaderText;
            }
        }

        #endregion Public methods

        /// <summary>
        /// Grid setup waits for the Load event; only the designer controls are built here.
        /// </summary>
        public MacroForm()
        {
            InitializeComponent();
            Load += new EventHandler(MacroForm_Load);
        }

        /// <summary>
        /// The order matters. Init builds and binds the table, then the user-function menu items
        /// are added and the window placement is restored. InitColumns is queued with BeginInvoke,
        /// so the saved column layout and width calculation run after this handler returns, using
        /// the restored grid size.
        /// </summary>
        void MacroForm_Load(object sender, EventArgs e)
        {
            Init();
            this.InitMacroList();
            // Restore the window's size, if previously stored.
            LanverexLib.RestoreWindowPlacement(this, "SymbolEditor", "MacroWindow", true);
            this.BeginInvoke(new VoidFunction(InitColumns));
        }

        /// <summary>
        /// Applies the saved layout from "MacLayout.xml" first, then lets SetSize give Description
        /// whatever width remains.
        /// </summary>
        private void InitColumns()
        {
            ColumnHandling.LoadColumns(gridTags, "MacLayout.xml");
            SetSize();
        }

        /// <summary>
        /// CreateMacro has already added the macro to m_lMacros. AddToDB may show no row for it:
        /// with a specific set chosen and Show All unchecked, the new macro's empty Sets string is
        /// not part of that set.
        /// </summary>
        private void btNew_Click(object sender, EventArgs e)
        {
            MacroClass mac = CreateMacro();
            AddToDB(mac);
            EnableButtons();
        }

        /// <summary>
        /// Default macro file in the user's local application data folder; SaveDefMacros writes to
        /// the same path. FillUpTable reads m_lMacros at load, so this must run before the form
        /// loads for stored macros to appear.
        /// </summary>
        public void LoadDefMacros()
        {
            string sFile = string.Format("{0}\\SRM52Mac.xml",LanverexLib.GetUserLocalAppDataDir());
            LoadMacros(ref m_lMacros, sFile);
        }

        /// <summary>
        /// Replaces the caller's list through ref only after Deserialize succeeds. A missing file
        /// or a failed read leaves lMacros as it was, and a failure is reported in a message box.
        /// </summary>
        internal void LoadMacros(ref TypeList<MacroClass> lMacros, string sFile)
        {
            if (File.Exists(sFile))
            {
                // read macro definitions from XML file
                TextReader reader = new StreamReader(sFile);
                try
                {
                    XmlSerializer serializer = new
                        XmlSerializer(typeof(TypeList<MacroClass>));
                    XmlReaderSettings settings = new XmlReaderSettings();
                    // DTDs are refused and no resolver is set, so the XML cannot pull in external
                    // entities or documents.
                    settings.DtdProcessing = DtdProcessing.Prohibit;
                    settings.XmlResolver = null;
                    using (XmlReader xmlReader = XmlReader.Create(reader, settings))
                    {
                        lMacros = (TypeList<MacroClass>)serializer.Deserialize(xmlReader);
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                }
                reader.Close();
            }
        }

        /// <summary>
        /// Writes the whole master list, including macros hidden by the current filter. FormClosing
        /// calls it after SaveChanges.
        /// </summary>
        internal void SaveDefMacros()
        {
            string sFile = string.Format("{0}\\SRM52Mac.xml", LanverexLib.GetUserLocalAppDataDir());
            SaveMacros(m_lMacros, sFile);
        }

        /// <summary>
        /// Serializes with the list's runtime type. StreamWriter creates the file or overwrites an
        /// existing one, and serializer errors are shown in a message box.
        /// </summary>
        internal void SaveMacros(TypeList<MacroClass> lMacros, string sFile)
        {
                // write macro definitions into an XML file
                TextWriter writer = new StreamWriter(sFile);
                try
                {
                    XmlSerializer serializer = new
                        XmlSerializer(lMacros.GetType());
                    serializer.Serialize(writer, lMacros);
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                }
                writer.Close();
        }

        /// <summary>
        /// Sets the cell type of each column that exists. Widths are applied only when bSetSize is
        /// true, which Init passes and ReinitList does not, so rebuilds keep widths the user
        /// changed.
        /// </summary>
        private void SetColumnStyles(bool bSetSize)
        {
            GridBoundColumnsCollection cs = gridTags.Binder.InternalColumns;

            // The ID column holds a MacroClass reference, not displayable data.
            gridTags.Model.Cols.Hidden["ID"] = true;

            // if necessary set the style for the Use column
            if (cs["Use"] != null)
            {
                cs["Use"].StyleInfo.CellType = GridCellTypeName.CheckBox;
                cs["Use"].StyleInfo.DropDownStyle = GridDropDownStyle.Exclusive;
                cs["Use"].StyleInfo.ShowButtons = GridShowButtons.Hide;
                if (bSetSize)
                {
                    gridTags.Model.ColWidths["Use"] = 70;
                }
            }

            // if necessary set the style
            if (cs["Name"] != null)
            {
                cs["Name"].StyleInfo.CellType = GridCellTypeName.TextBox;
                if (bSetSize)
                {
                    gridTags.Model.ColWidths["Name"] = 100;
                }
            }

            // if necessary set the style
            if (cs["Description"] != null)
            {
                cs["Description"].StyleInfo.CellType = GridCellTypeName.TextBox;
                cs["Description"].StyleInfo.TextColor = System.Drawing.Color.Green;
                if (bSetSize)
                {
                    gridTags.Model.ColWidths["Description"] = 160;
                }
            }

            if (cs["Param"] != null) 
            {
                cs["Param"].StyleInfo.CellType = GridCellTypeName.TextBox;
                if (bSetSize)
                {
                    gridTags.Model.ColWidths["Param"] = 160;
                }
            }

            if (cs["Filter"] != null)
            {
                // Uses the EllipsisText cell model registered in Init. The cell is read-only, so
                // the ViewFilter object is changed only through the dialog opened by
                // ActivateButton.
                cs["Filter"].StyleInfo.CellType = "EllipsisText";
                if (bSetSize)
                {
                    gridTags.Model.ColWidths["Filter"] = 230;
                }
                cs["Filter"].StyleInfo.ReadOnly = true;
                cs["Filter"].StyleInfo.ShowButtons = GridShowButtons.Hide;
            }

            // if necessary set the style
            if (cs["Set"] != null)
            {
                // Unlike Filter, Set stays editable as plain comma-separated text as well as
                // through its dialog.
                cs["Set"].StyleInfo.CellType = "EllipsisText";
                if (bSetSize)
                {
                    gridTags.Model.ColWidths["Set"] = 130;
                }
                cs["Set"].StyleInfo.ShowButtons = GridShowButtons.Hide;
            }

            // if necessary set the style
            if (cs["Action"] != null)
            {
                // Shows the action names but stores the integer ActionID in the row;
                // ExclusiveChoiceList limits input to the listed entries.
                cs["Action"].StyleInfo.CellType = GridCellTypeName.ComboBox;
                if (bSetSize)
                {
                    gridTags.Model.ColWidths["Action"] = 120;
                }
                cs["Action"].StyleInfo.DataSource = GetActionTable();
                cs["Action"].StyleInfo.DisplayMember = "Action";
                cs["Action"].StyleInfo.ValueMember = "ActionID";
                cs["Action"].StyleInfo.ExclusiveChoiceList = true;
            }

            // if necessary set the style
            if (cs["Field"] != null)
            {
                // Same pattern as Action: the Column name is shown and the integer ColumnID is
                // stored.
                cs["Field"].StyleInfo.CellType = GridCellTypeName.ComboBox;
                if (bSetSize)
                {
                    gridTags.Model.ColWidths["Field"] = 120;
                }
                cs["Field"].StyleInfo.DataSource = GetColumnTable();
                cs["Field"].StyleInfo.DisplayMember = "Column";
                cs["Field"].StyleInfo.ValueMember = "ColumnID";
                cs["Field"].StyleInfo.ExclusiveChoiceList = true;
            }

            if (cs["Count"] != null)
            {
                // Display only; AddToDB fills it from the macro's count.
                cs["Count"].StyleInfo.CellType = GridCellTypeName.Static;
                cs["Count"].StyleInfo.ReadOnly = true;
                cs["Count"].StyleInfo.Clickable = false;
                cs["Count"].StyleInfo.BackColor = Color.LightGray;
                if (bSetSize)
                {
                    gridTags.Model.ColWidths["Count"] = 40;
                }
            }
        }

        /// <summary>
        /// Steps run in dependency order. The "EllipsisText" model is registered before
        /// SetColumnStyles refers to it, the table is built and filled before it becomes the data
        /// source, and SetLanguage runs after binding because the headers come from the bound
        /// columns.
        /// </summary>
        public void Init()
        {
            // mandatory Syncfusion Data Binding support
            gridTags.Model.CellModels.Add("EllipsisText", new CellButtons.EllipsisCellModel(gridTags.Model));

            // Init the list view
            CreateListTable();
            // Passing true also rebuilds the set combo and m_sItems from all macros.
            FillUpTable(true);
            
            gridTags.DataSource = m_Table;

            gridTags.Model.QueryCellInfo += new GridQueryCellInfoEventHandler(Model_QueryCellInfo);
            gridTags.CurrentCellStartEditing += new CancelEventHandler(gridTags_CurrentCellStartEditing);
            gridTags.Resize += new EventHandler(gridTags_Resize);
            // Sorting stays off so that row order follows m_lMacros, which Move Up and Move Down
            // rely on when they look at neighbouring rows.
            gridTags.SortBehavior = GridSortBehavior.None;
            gridTags.CellButtonClicked += new GridCellButtonClickedEventHandler(GridCellButtonClicked);

            // Rows are added only through New, Insert Copy and Import, never through a blank grid
            // line.
            gridTags.Binder.EnableAddNew = false; // no add new line
            gridTags.Model.CommandStack.Enabled = false; // do not use the commandstack but the Syncfusion binder
            gridTags.Model.Options.AllowDragSelectedCols = true;
            gridTags.Model.Options.ResizeRowsBehavior  = GridResizeCellsBehavior.None;
            gridTags.Model.Options.ResizeColsBehavior |= GridResizeCellsBehavior.ResizeDouble;
            gridTags.ThemesEnabled = true;
            gridTags.AutoScrolling = ScrollBars.Both;
            gridTags.Model.Options.WrapCellBehavior = GridWrapCellBehavior.WrapRow;
            SetColumnStyles(true);
            gridTags.BaseStylesMap["Column Header"].StyleInfo.HorizontalAlignment = GridHorizontalAlignment.Left;
            gridTags.Model.Options.DefaultGridBorderStyle = GridBorderStyle.ShadowInsetRounded;
            // Column 0 is the row header column; it gets a width and is then hidden.
            gridTags.Model.ColWidths[0] = 20;
            gridTags.Model.Options.EnterKeyBehavior = GridDirectionType.Down;
            gridTags.Model.Cols.Hidden[0] = true; 
            gridTags.Model.Options.AllowSelection = GridSelectionFlags.Any;
            gridTags.Model.Options.ShowCurrentCellBorderBehavior  = GridShowCurrentCellBorder.ShowStackedAlways;
            // Row selection comes from the grid's Selections ranges, which gridTags_KeyPress
            // walks.
            gridTags.ListBoxSelectionMode = SelectionMode.None;
            gridTags.KeyPress += new KeyPressEventHandler(gridTags_KeyPress);
            gridTags.KeyDown += new KeyEventHandler(gridTags_KeyDown);
            gridTags.CellDrawn += new GridDrawCellEventHandler(gridTags_CellDrawn);

            gridTags.CurrentCellChanged += new EventHandler(gridTags_CurrentCellChanged);
            SetLanguage();
            gridTags.Focus();
            EnableButtons();
        }

        /// <summary>
        /// Typing never opens an editor in the Filter column, because its value is a ViewFilter
        /// object edited only through the dialog.
        /// </summary>
        void gridTags_CurrentCellStartEditing(object sender, CancelEventArgs e)
        {
            GridCurrentCell cell = gridTags.CurrentCell;
            if (cell != null)
            {
                // ColIndexToField returns -1 for columns not bound to a field, such as the row
                // header.
                int iField = gridTags.Binder.ColIndexToField(cell.ColIndex);
                if (iField > -1 && gridTags.Binder.InternalColumns[iField].MappingName == "Filter")
                {
                    e.Cancel = true;
                }
            }
        }

        /// <summary>
        /// Paints the selection colour over the current cell after it is drawn, so the current cell
        /// stays visible even with list-box selection turned off.
        /// </summary>
        void gridTags_CellDrawn(object sender, GridDrawCellEventArgs e)
        {
            GridCurrentCell cell = gridTags.CurrentCell;
            if (cell != null && cell.RowIndex == e.RowIndex && cell.ColIndex == e.ColIndex)
            {
                using (SolidBrush sb = new SolidBrush(gridTags.AlphaBlendSelectionColor))
                {
                    e.Graphics.FillRectangle(sb, e.Bounds);
                }
            }
        }

        /// <summary>
        /// Return commits the current edit. In the Filter column, any key other than Tab and the
        /// four arrows opens the filter dialog, so navigation keys still move through the cell.
        /// </summary>
        void gridTags_KeyDown(object sender, KeyEventArgs e)
        {
            GridCurrentCell cell = gridTags.CurrentCell;

            if (cell != null)
            {
                int iField = gridTags.Binder.ColIndexToField(cell.ColIndex);
                if (iField > -1)
                {
                    if (e.KeyCode == Keys.Return)
                    {
                        cell.EndEdit();
                    }
                    // open the filter dialog on any other key in the filter column
                    else if (gridTags.Binder.InternalColumns[iField].MappingName == "Filter" && 
                        e.KeyCode != Keys.Tab && e.KeyCode != Keys.Up && e.KeyCode != Keys.Down && e.KeyCode != Keys.Right && e.KeyCode != Keys.Left)
                    {
                        ActivateButton(cell.RowIndex, cell.ColIndex);
                    }
                }
            }
        }

        /// <summary>
        /// Space flips Use on every row of every selected range. Grid rows with no data row, such
        /// as headers, give null and are skipped.
        /// </summary>
        void gridTags_KeyPress(object sender, KeyPressEventArgs e)
        {
            // attention: grid does not handle the space key while in edit mode

            if (e.KeyChar == ' ') // set use column
            {
                GridRangeInfoList selections = gridTags.Selections.Ranges;
                foreach (GridRangeInfo range in selections)
                {
                    for (int i = range.Top; i <= range.Bottom; i++)
                    {
                        DataRow row = GetDataRow(i);
                        if (row != null)
                        {
                            // The cast needs a bool: Use has default false and AddToDB always
                            // fills it, so it is never DBNull.
                            row["Use"] = !((bool)row["Use"]);
                        }
                    }
                }
                
                // Buttons: update cells
                if (gridTags[gridTags.CurrentCell.RowIndex, gridTags.CurrentCell.ColIndex].CellType == "EllipsisText" &&
                    !gridTags[gridTags.CurrentCell.RowIndex, gridTags.CurrentCell.ColIndex].ReadOnly)
                {
                    ActivateButton(gridTags.CurrentCell.RowIndex, gridTags.CurrentCell.ColIndex);
                }
                
                // The rows were changed directly rather than through cell editing, so the grid is
                // redrawn.
                gridTags.Invalidate();
                
            }
        }

        /// <summary>
        /// Ending the cell and binder edits first writes any pending text into the DataRow before a
        /// dialog reads it. Filter opens ViewPropForm on the row's ViewFilter object, and Set opens
        /// TagSelectDlg with the known set names.
        /// </summary>
        private void ActivateButton(int RowIndex, int ColIndex)
        {
            gridTags.CurrentCell.EndEdit();
            gridTags.Binder.EndEdit();

            int iField = gridTags.Binder.ColIndexToField(ColIndex);

            if (iField > -1)
            {
                if (gridTags.Binder.InternalColumns[iField].MappingName == "Filter")
                {
                    // Clicks on a button in a row other than the current one are ignored.
                    if (RowIndex != gridTags.CurrentCell.RowIndex)
                    {
                        return;
                    }
                    DataRow row = GetDataRow(RowIndex);

                    if (row != null)
                    {
                        ViewPropForm dlg = new ViewPropForm();
                        StringBoolPairEditor.parent = dlg;
                        // The dialog gets the same ViewFilter object the row and the macro share,
                        // so its changes apply to that object.
                        ViewFilter vp = (ViewFilter)row["Filter"];
                        dlg.SetFilter(vp);

                        if (dlg.ShowDialog() == DialogResult.OK)
                        {
                            row["Filter"] = vp;
                            // we need not to update the display structure
                            return;
                        }
                    }
                } // if Filter
                else if (gridTags.Binder.InternalColumns[iField].MappingName == "Set")
                {
                    if (RowIndex != gridTags.CurrentCell.RowIndex)
                    {
                        return;
                    }
                    DataRow row = GetDataRow(RowIndex);

                    if (row != null)
                    {
                        TagSelectDlg dlg = new TagSelectDlg();
                        dlg.TagList = m_sItems;
                        dlg.Text = "Select Sets";

                        // Set can be DBNull, for example after a cell was cleared, so an empty
                        // string is passed instead.
                        if (row["Set"] != DBNull.Value)
                        {
                            dlg.Values = (string)row["Set"];
                        }
                        else
                        {
                            dlg.Values = string.Empty;
                        }
                        if (dlg.ShowDialog(this) == DialogResult.OK)
                        {
                            // Writing Set raises m_Table_ColumnChanged, which adds any new set
                            // names to m_sItems and cbSets.
                            row["Set"] = dlg.Values;
                            // we need not to update the display structure
                        }
                    }
                } // if Set
            } // if field
        }

        private void GridCellButtonClicked(object sender, GridCellButtonClickedEventArgs e)
        {
            ActivateButton(e.RowIndex, e.ColIndex);
        }

        /// <summary>
        /// Maps a grid row index to its DataRow through the binder's record state: the record's
        /// position in the CurrencyManager's DataView. It returns null for header rows, for
        /// positions past the end of the view, and when the source is not a DataView.
        /// </summary>
        public DataRow GetDataRow(int p_iRowIndex)
        {
            if (gridTags.Binder != null)
            {
                Syncfusion.Windows.Forms.Grid.GridBoundRecordState rc = gridTags.Binder.GetRecordStateAtRowIndex(p_iRowIndex);
                if (rc != null)
                {
                    int iPos = rc.Position;
                    CurrencyManager cm = rc.ListManager as CurrencyManager;
                    if (cm != null)
                    {
                        DataView dv = cm.List as DataView;
                        if (dv != null)
                        {
                            // Guards against a stale position after rows were removed.
                            if (dv.Count > iPos)
                            {
                                DataRow dr = dv[iPos].Row;
                                return dr;
                            }
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// The column order here is the default grid order until a saved layout is applied. Each
        /// column's mapping name is also its header lookup key and style key.
        /// </summary>
        private void CreateListTable()
        {
            // we need a tagged type for tag list object. It allows to find the corresponding tag objecte
            m_Table = new System.Data.DataTable("MacroTable");

            // Holds the macro object itself, linking each row back to its MacroClass for
            // SaveChanges, export and remove.
            DataColumn c = new DataColumn("ID", typeof(MacroClass));
            m_Table.Columns.Add(c);
            c = new DataColumn("Use", typeof(bool));
            // Default false, so new rows never hold DBNull in Use.
            c.DefaultValue = false;
            m_Table.Columns.Add(c);
            c = new DataColumn("Name", typeof(string));
            m_Table.Columns.Add(c);
            // Action and Field store integers matching the ValueMember of their combo tables.
            c = new DataColumn("Action", typeof(int));
            m_Table.Columns.Add(c);
            c = new DataColumn("Field", typeof(int));
            m_Table.Columns.Add(c);
            c = new DataColumn("Param", typeof(string));
            m_Table.Columns.Add(c);
            // Stores the ViewFilter object itself rather than a copy, so the row and the macro
            // point at the same filter.
            c = new DataColumn("Filter", typeof(ViewFilter));
            m_Table.Columns.Add(c);
            c = new DataColumn("Set", typeof(string));
            m_Table.Columns.Add(c);
            // Stored as a string so that an unknown count can be shown as an empty cell.
            c = new DataColumn("Count", typeof(string));
            m_Table.Columns.Add(c);
            c = new DataColumn("Description", typeof(string));
            m_Table.Columns.Add(c);
        }

        /// <summary>
        /// The ColumnChanged handler is detached while rows are rebuilt and attached again at the
        /// end. Every macro goes through AddToDB, which applies the current set filter. ReinitList
        /// passes false because FillSetCombo would reset the combo to the first entry.
        /// </summary>
        private void FillUpTable(bool bInitCombo)
        {
            // Removal works with a new delegate instance because delegates are equal when their
            // target and method match.
            m_Table.ColumnChanged -= new DataColumnChangeEventHandler(m_Table_ColumnChanged);
            m_Table.Rows.Clear();

            for (int i = 0; i < m_lMacros.Count; i++)
            {
                MacroClass mac = m_lMacros.Get(i);
                AddToDB(mac);
            }

            if (bInitCombo)
            {
                FillSetCombo();
            }
            m_Table.ColumnChanged += new DataColumnChangeEventHandler(m_Table_ColumnChanged);
        }

        /// <summary>
        /// Adds any new set names typed or chosen in a Set cell. For "A, B,,A", "A" and "B" are
        /// each added once and the empty part is skipped. Names are never removed here.
        /// </summary>
        void m_Table_ColumnChanged(object sender, DataColumnChangeEventArgs e)
        {
            // When the set was changed we have to add a new set as item
            if (e.Column.ColumnName == "Set")
            {
                string s = e.Row["Set"] as string ?? string.Empty;
                string [] sItems = s.Split(new char[] { ','});
                foreach (string sItem in sItems)
                {
                    if (sItem.Trim().Length > 0 && !m_sItems.Contains(sItem.Trim()))
                    {
                        m_sItems.Add(sItem.Trim());
                        cbSets.Items.Add(sItem.Trim());
                    }
                }
            }
        }

        /// <summary>
        /// Adds the macro to m_lMacros itself, so callers must not add it again.
        /// </summary>
        private MacroClass CreateMacro()
        {
            MacroClass mac = new MacroClass();

            mac.Name = "UserMacro";
            mac.Description = "none";
            mac.Column = MacroClass.Columns.Expression;
            mac.Parameters = "";
            mac.Sets = "";
            mac.Action = MacroClass.Actions.Clear;
            mac.Filter = new ViewFilter();
            m_lMacros.AddItem(mac);

            return mac;
        }

        /// <summary>
        /// Matches a whole set name inside a list separated by commas or spaces, case-sensitively.
        /// sSets must not be null. For "mixbla, bla" and "bla", the hit at 3 fails because 'x'
        /// comes before it. The search then resumes at 4, finds the hit at 8 with a space before
        /// and the end after, and returns true.
        /// </summary>
        static bool IsPartOfSet(string sSets, string p_sSet)
        {
            if (!sSets.Contains(p_sSet))
            {
                return false;
            }

            // The simple check if set "bla" is in "mixbla" shall be avoided
            // So make some additional checks before and after the found pattern

            int i = sSets.IndexOf(p_sSet);

            while (i >= 0)
            {
                // check char before p_sSet
                bool bBefore = i == 0 || sSets[i - 1] == ' ' || sSets[i - 1] == ',';

                // check char behind p_Set
                int iEnd = i + p_sSet.Length;
                bool bBehind = iEnd >= sSets.Length || sSets[iEnd] == ' ' || sSets[iEnd] == ',';

                if (bBefore && bBehind)
                {
                    return true;
                }
                // Resuming one character later finds later occurrences, including ones that
                // overlap the rejected one.
                i = sSets.IndexOf(p_sSet, i + 1);
            }

            return false;
        }
        /// <summary>
        /// Compares case-insensitively with the &lt;All&gt; entry.
        /// </summary>
        private bool IsAllSelected()
        {
            return string.Compare(m_sSet, ALLITEM, StringComparison.OrdinalIgnoreCase) == 0;
        }

        /// <summary>
        /// Adds the macro to the data table
        /// </summary>
        /// <param name="mac"></param>
        private void AddToDB(MacroClass mac)
        {
            // A row is added when Show All is checked, when the macro belongs to the chosen set,
            // or when <All> is chosen. Example: set "X" chosen, Show All checked, macro Sets "Y":
            // a row is shown with Use false.
            bool bUse = IsPartOfSet(mac.Sets, m_sSet);

            if (cbShowAll.Checked || bUse || IsAllSelected())
            {
                // Add to the DataTable
                DataRow dr = m_Table.NewRow();
                dr["ID"] = mac;
                // In <All> mode Use shows the stored Selected flag; otherwise it shows set
                // membership.
                if (IsAllSelected())
                {
                    dr["Use"] = mac.Selected;
                }
                else
                {
                    dr["Use"] = bUse;
                }
                dr["Name"] = mac.Name;
                dr["Description"] = mac.Description;
                dr["Filter"] = mac.Filter;
                dr["Action"] = (int)mac.Action;
                dr["Field"] = mac.Column;
                // A count of -1 or less means no count is known, and the cell stays empty.
                dr["Count"] = (mac.GetCount() > -1) ? mac.GetCount().ToString() : "";
                dr["Set"] = mac.Sets;
                dr["Param"] = mac.Parameters;
                m_Table.Rows.Add(dr);
            }
        }

        /// <summary>
        /// SaveChanges casts the stored ActionID back to MacroClass.Actions, so these
        /// TagManager.EditingActions values must have the same integers as the matching
        /// MacroClass.Actions members. A new DataView is built on every call.
        /// </summary>
        public DataView GetActionTable()
        {
            DataTable t = new DataTable("ActionTable");

            t.Columns.Add("Action");
            t.Columns.Add("ActionID");
            t.Rows.Add(new object[] { "Set cell", (int)TagManager.EditingActions.EA_SetCell });
            t.Rows.Add(new object[] { "Clear cell", (int)TagManager.EditingActions.EA_ClearCell });
            t.Rows.Add(new object[] { "Replace text", (int)TagManager.EditingActions.EA_SearchAndReplace });
            t.Rows.Add(new object[] { "Increment value", (int)TagManager.EditingActions.EA_IncrementCell });
            return t.DefaultView;
        }

        /// <summary>
        /// Pairs column names with MacroClass.Columns values. SaveChanges casts the stored integer
        /// back to that enum.
        /// </summary>
        public DataView GetColumnTable()
        {
            DataTable t = new DataTable("ColumnTable");

            t.Columns.Add("Column");
            t.Columns.Add("ColumnID");
            t.Rows.Add(new object[] { "Expression", (int)MacroClass.Columns.Expression });
            t.Rows.Add(new object[] { "Name", (int)MacroClass.Columns.Name });
            t.Rows.Add(new object[] { "Comment", (int)MacroClass.Columns.Comment });
            t.Rows.Add(new object[] { "Tag", (int)MacroClass.Columns.Tag });
            return t.DefaultView;
        }

        /// <summary>
        /// Only data cells of the Set column are changed: the button shows while no set names are
        /// known and is hidden once some exist.
        /// </summary>
        private void Model_QueryCellInfo(object sender, GridQueryCellInfoEventArgs e)
        {
            if (e.RowIndex > 0 && e.ColIndex > 0)
            {
                int iField = gridTags.Binder.ColIndexToField(e.ColIndex);
                if (iField > -1 && gridTags.Binder.InternalColumns[iField].MappingName == "Set")
                {
                    if (m_sItems.Count == 0)
                    {
                        e.Style.ShowButtons = GridShowButtons.Show;
                    }
                    else 
                    {
                        e.Style.ShowButtons = GridShowButtons.Hide;
                    }
                }
            }
            // Let the data binding manage all other cells
        }

        /// <summary>
        /// Description takes the grid width minus a 30-pixel margin and the other columns' widths.
        /// With the default widths summing to 970 and a grid 1300 wide, Description gets 300.
        /// </summary>
        private void SetSize()
        {
            gridTags.Model.ColWidths["Description"] = gridTags.Width - 30 -
                gridTags.Model.ColWidths["Use"] -
                gridTags.Model.ColWidths["Name"] -
                gridTags.Model.ColWidths["Field"] -
                gridTags.Model.ColWidths["Action"] -
                gridTags.Model.ColWidths["Set"] -
                gridTags.Model.ColWidths["Param"] -
                gridTags.Model.ColWidths["Count"] -
                gridTags.Model.ColWidths["Filter"];
        }

        /// <summary>
        /// Recomputes the Description width on every resize. The command stack stays disabled, as
        /// Init set it.
        /// </summary>
        void gridTags_Resize(object sender, EventArgs e)
        {
            gridTags.Model.CommandStack.Enabled = false;
            SetSize();
			gridTags.Model.CommandStack.Enabled = false;
        }

        private void btHelp_Click(object sender, System.EventArgs e)
        {
            helpMan.HelpFiles = Settings.Default.HelpFile;
            helpMan.ShowTopic(this, "MacroWindow");
        }

        /// <summary>
        /// Does nothing when no handler is attached.
        /// </summary>
        private void StartMacro(MacroClass mac)
        {
            if (StartMacroEvent != null)
            {
                StartMacroEvent(mac);
            }
        }

        private void btCancel_Click(object sender, EventArgs e)
        {
            // Setting DialogResult closes the form, and FormClosing then still saves the macros,
            // layout and placement.
            DialogResult = DialogResult.Cancel;
        }

       /// <summary>
       /// Copies every table row's values back into its macro. Macros hidden by the filter have no
       /// row and are left untouched. Use becomes Selected only in &lt;All&gt; mode, because
       /// elsewhere it shows membership. Any FillUpTable rebuild without this call first loses the
       /// grid edits.
       /// </summary>
       private void SaveChanges()
        {
            MacroClass mac;

            foreach (DataRow dr in m_Table.Rows)
            {
                mac = (MacroClass)dr["ID"];

                if (m_sSet == ALLITEM)
                {
                    mac.Selected = (bool)dr["Use"];
                }

                // These casts rely on Action and Field always being filled, which AddToDB does.
                mac.Action = (MacroClass.Actions)dr["Action"];
                mac.Parameters = dr["Param"] as string ?? string.Empty;
                mac.Name = dr["Name"] as string ?? string.Empty;
                mac.Description = dr["Description"] as string ?? string.Empty;
                if (dr["Set"] == DBNull.Value)
                {
                    mac.Sets = string.Empty;
                }
                else
                {
                    mac.Sets = (string)dr["Set"];
                }

                mac.Column = (MacroClass.Columns)dr["Field"];

                mac.Filter = (ViewFilter)dr["Filter"];
                // Refreshed on every save, after the filter object may have been edited in its
                // dialog.
                mac.Filter.SetTypeString();
                mac.Filter.SetScopeString();
            }
        }

        private void btRun_Click(object sender, EventArgs e)
        {
            // Edits are saved first, so handlers receive the current values. StartMacroEvent is
            // raised in row order for each checked row.
            SaveChanges();
            m_ep.Clear();
            bool bUse = false;

            foreach (DataRow dr in m_Table.Rows)
            {
                MacroClass mac = (MacroClass)dr["ID"];
                // With a specific set chosen, Use starts as membership, so every macro of that set
                // is checked unless the user unchecks it.
                if ((bool)dr["Use"]) // Selected
                {
                    StartMacro(mac);
                    bUse = true;
                }
            }

            if (!bUse)
            {
                string sError = languageManager.GetMessage("@nomacroselected");
                m_ep.SetError(gridTags, sError);
            }
        }

        /// <summary>
        /// Saves the macros, the column layout and the window placement
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MacroForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Grid edits are written into the macros before the default file is saved; otherwise
            // they would be lost.
            SaveChanges();

            SaveDefMacros();

            ColumnHandling.SaveColumns(gridTags, "MacLayout.xml");
            // Save the window's size and location.
            LanverexLib.SaveWindowPlacement(this, "SymbolEditor", "MacroWindow");
        }

        private void btRemove_Click(object sender, EventArgs e)
        {
            // Removes the current row and its macro from the master list. A current cell on a
            // non-data row gives an error, and with no current cell only the buttons are
            // refreshed.
            GridCurrentCell cell = gridTags.CurrentCell;

            if (cell != null)
            {
                DataRow dr = GetDataRow(cell.RowIndex);
                if (dr != null)
                {
                     MacroClass mac = (MacroClass)dr["ID"];
                    m_Table.Rows.Remove(dr);
                    m_lMacros.RemoveItem(mac);
                }
                else
                {
                    string sError = languageManager.GetMessage("@nomacroselected");
                   m_ep.SetError(gridTags, sError);
                }
            }
            EnableButtons();
        }

        /// <summary>
        /// True only when the current cell lies on a data row.
        /// </summary>
        private bool HasCurrentCell()
        {
            GridCurrentCell cell = gridTags.CurrentCell;
            if (cell != null)
            {
                DataRow dr = GetDataRow(cell.RowIndex);
                return !(dr == null);
            }

            return false;
        }

        private void EnableButtons()
        {
            // Uses the master list count, so Run stays enabled even when the filter hides every
            // macro.
            btRun.Enabled = m_lMacros.Count > 0;
        }

        void gridTags_CurrentCellChanged(object sender, EventArgs e)
        {
            EnableButtons();
        }

        /// <summary>
        /// SaveChanges first, so the copy gets the latest edits. The filter is cloned, so editing
        /// the copy's filter leaves the original's alone. The copy is appended at the end of the
        /// list, its count is not copied, and AddToDB may not show it under the current filter.
        /// </summary>
        private void copyToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SaveChanges();
            GridCurrentCell cell = gridTags.CurrentCell;

            if (cell != null)
            {
                DataRow dr = GetDataRow(cell.RowIndex);
                if (dr != null)
                {
                    MacroClass mac = (MacroClass)dr["ID"];
                    MacroClass copy = new MacroClass();
                    copy.Name = mac.Name + "_Copy";
                    copy.Description = mac.Description;
                    copy.Action = mac.Action;
                    copy.Parameters = mac.Parameters;
                    copy.Selected = mac.Selected;
                    copy.Filter = (ViewFilter)mac.Filter.Clone();
                    copy.Filter.Scopes = mac.Filter.Scopes;
                    copy.Filter.Type = mac.Filter.Type;
                    copy.Sets = mac.Sets;
                    copy.Column = mac.Column;
                    m_lMacros.AddItem(copy);
                    AddToDB(copy);
                }
            }
        }

        private void contextMenuStrip1_Opening(object sender, CancelEventArgs e)
        {
            mnuNew.Enabled = true;
            mnuImport.Enabled = true;
            // Export needs at least one macro; Delete and Insert Copy need a current data row.
            mnuExport.Enabled = m_lMacros.Count > 0;
            deleteToolStripMenuItem.Enabled = copyToolStripMenuItem.Enabled = HasCurrentCell();
            // Grid row 1 is the first data row, so Move Up needs a row above 1, and Move Down
            // needs a row index below the macro count.
            moveDownToolStripMenuItem.Enabled = m_lMacros.Count > 0 && 
                HasCurrentCell() && gridTags.CurrentCell.RowIndex < m_lMacros.Count;
            moveUpToolStripMenuItem.Enabled = m_lMacros.Count > 0 &&
               HasCurrentCell() && gridTags.CurrentCell.RowIndex > 1;
        }

        /// <summary>
        /// Set while FillSetCombo changes the selection in code, so that
        /// cbSets_SelectedIndexChanged does not start a rebuild.
        /// </summary>
        private bool m_bSetIndex = false;

        private void cbSets_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (m_bSetIndex)
            {
                return;
            }
            ReinitList();
        }

        /// <summary>
        /// Edits are saved while m_sSet still names the old set, because SaveChanges uses it to
        /// decide whether Use goes into Selected. The data source is then detached, the rows are
        /// rebuilt under the new filter and rebound. Styles and headers are applied again without
        /// resetting widths.
        /// </summary>
        private void ReinitList()
        {
            SaveChanges();
            m_sSet = (string)cbSets.SelectedItem;
            gridTags.BeginUpdate();
            gridTags.Binder.SuspendBinding();

            gridTags.DataSource = null;
            FillUpTable(false);

            gridTags.DataSource = m_Table;
            gridTags.Binder.ResumeBinding();
            gridTags.EndUpdate();

            SetColumnStyles(false);
            SetColumnHeaderText();

            gridTags.Invalidate();
        }

        /// <summary>
        /// Rebuilds both name lists from all macros: &lt;All&gt; first, then distinct trimmed names
        /// in the order first seen. Sets "A,B" and "B, C" give "&lt;All&gt;", "A", "B", "C".
        /// Selecting index 0 with the guard set leaves m_sSet unchanged and starts no rebuild.
        /// </summary>
        private void FillSetCombo()
        {
            m_sItems.Clear();
            cbSets.Items.Clear();
            cbSets.Items.Add(ALLITEM);

            for (int i = 0; i < m_lMacros.Count; i++)
            {
                MacroClass mac = m_lMacros.Get(i);
                string sSets = mac.Sets;
                string[] sSetItems = sSets.Split(new char[] { ',' });
                string sValue;
                foreach (string sItem in sSetItems)
                {
                    sValue = sItem.Trim();
                    if (sValue.Length > 0)
                    {
                        if (!cbSets.Items.Contains(sValue))
                        {
                            cbSets.Items.Add(sValue);
                        }
                        if (!m_sItems.Contains(sValue))
                        {
                            m_sItems.Add(sValue);
                        }
                    }
                }
            }

            m_bSetIndex = true;
            cbSets.SelectedIndex = 0;
            m_bSetIndex = false;
        }

        /// <summary>
        /// Switching Show All changes which macros AddToDB includes, so the table is rebuilt.
        /// </summary>
        private void cbShowAll_CheckStateChanged(object sender, EventArgs e)
        {
            ReinitList();
        }

        private void mnuImport_Click(object sender, EventArgs e)
        {
            // Imported macros are appended to the end of the master list and the table without
            // checking for duplicates. If the file is missing or unreadable, lMacros stays empty
            // and nothing is added.
            OpenFileDialog dlg = new OpenFileDialog();
            dlg.Title = languageManager.GetMessage("@IMPORTMAC");
            dlg.Filter = @"Symbol Editor Macros|*.symmac";
            dlg.FilterIndex = 0;

            if (dlg.ShowDialog() == DialogResult.OK)
            {
                TypeList<MacroClass> lMacros = new TypeList<MacroClass>();
                LoadMacros(ref lMacros, dlg.FileName);

                for (int i = 0; i < lMacros.Count; i++)
                {
                    MacroClass mac = lMacros.Get(i);
                    m_lMacros.AddItem(mac);
                    AddToDB(mac);
                }
            }
        }

        private void mnuExport_Click(object sender, EventArgs e)
        {
            // Exports only macros that currently have a row, meaning those the set filter and Show
            // All leave visible, in row order, after saving edits.
            SaveFileDialog dlg = new SaveFileDialog();
            dlg.Title = languageManager.GetMessage("@EXPORTMAC");
            dlg.Filter = @"Symbol Editor Macros|*.symmac";
            dlg.FilterIndex = 0;

            if (dlg.ShowDialog() == DialogResult.OK)
            {
                SaveChanges();
                MacroClass mac;
                TypeList<MacroClass> lMacros = new TypeList<MacroClass>();
                foreach (DataRow dr in m_Table.Rows)
                {
                    mac = (MacroClass)dr["ID"];
                    lMacros.AddItem(mac);
                }

                SaveMacros(lMacros, dlg.FileName);
            }
        }

        /// <summary>
        /// Stores a count for each checked row through GetItemCountEvent. ReinitList then rebuilds
        /// the rows so the Count column shows the new values.
        /// </summary>
        private void calculateCountToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SaveChanges();
            MacroClass mac;
            foreach (DataRow dr in m_Table.Rows)
            {
                mac = (MacroClass)dr["ID"];
                if ((bool)dr["Use"] && GetItemCountEvent != null) // Selected
                {
                    int iCount = GetItemCountEvent(mac);
                    mac.SetCount(iCount);
                }
            }
            ReinitList();
        }


        /// <summary>
        /// Empty code leaves scriptAssembly unchanged and returns false. Otherwise scriptAssembly
        /// takes the compiler's result, and only a non-null result is handed to the runner and
        /// returns true.
        /// </summary>
        private bool CreateCodeAssembly(string sCode)
        {
            if (!string.IsNullOrEmpty(sCode))
            {
                scriptAssembly = compiler.Compile(sCode);
                if (scriptAssembly != null)
                {
                    runner.SetClassAssembly(scriptAssembly);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns -1 without running anything while no assembly exists; otherwise returns the
        /// runner's result.
        /// </summary>
        private int StartMacro(string sFunction, object[] args)
        {
            if (scriptAssembly != null)
            {
                return runner.RunCode(sFunction, args);
            }
            return -1;
        }

        private Assembly scriptAssembly;

        /// <summary>
        /// Adds one menu item per user function after the tsSep separator, which becomes visible
        /// only when at least one function exists. Each item's Text is the function's DisplayName,
        /// which mnu_Click later matches on.
        /// </summary>
        private void InitMacroList()
        {
            if (m_UserCodes.m_functions.Count > 0)
            {
                ToolStripMenuItem menuItem = new ToolStripMenuItem();
                tsSep.Visible = true;
                for (int i = 0; i < m_UserCodes.m_functions.Count; i++)
                {
                    FunctionClass fc = m_UserCodes.m_functions[i];
                    menuItem = new ToolStripMenuItem();
                    menuItem.Name = fc.Name;
                    menuItem.Text = fc.DisplayName;
                    menuItem.ToolTipText = fc.Description;
                    menuItem.Click += new System.EventHandler(this.mnu_Click);
                    this.cmMacros.Items.AddRange(new ToolStripItem[] {
            menuItem});
                }
            }
        }

        /// <summary>
        /// Finds the function whose DisplayName equals the clicked item's text, ignoring case. The
        /// first match wins. The parameter dialog gets the known set names, and its ApplyValues
        /// event leads to dlg_ApplyValues.
        /// </summary>
        private void mnu_Click(object sender, EventArgs e)
        {
            for (int i = 0; i < m_UserCodes.m_functions.Count; i++)
            {
                FunctionClass fc = m_UserCodes.m_functions[i];
                if (string.Compare(fc.DisplayName, ((ToolStripMenuItem)sender).Text, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    ParameterDlg dlg = new ParameterDlg();
                    dlg.Init(fc,m_sItems);
                    dlg.ApplyValues += new ApplyValuesDelegate(dlg_ApplyValues);
                    dlg.ShowDialog();
                    break;
                }
            }
        }

        /// <summary>
        /// Start the active macros
        /// </summary>
        /// <param name="p_fc"></param>
        /// <param name="p_groups"></param>
        void dlg_ApplyValues(FunctionClass p_fc, List<string> p_groups)
        {
            // The whole user code is recompiled only when this function is marked changed, and the
            // flag is cleared afterwards.
            if (p_fc.IsChanged())
            {
                // Now create the Assembly
                CreateCodeAssembly(m_UserCodes.CreateCode());
                p_fc.SetChanged(false);
            }

            // Runs the function once per chosen group for each macro in that group. A macro in
            // both "A" and "B" runs twice when both are chosen. The count and start arguments are
            // always 0.
            foreach (string sGroup in p_groups)
            {
                for (int i = 0; i < m_lMacros.Count; i++)
                {
                    MacroClass mac = m_lMacros.Get(i);
                    if (IsPartOfSet(mac.Sets, sGroup))
                    {
                        object[] args = CreateArgumentList(p_fc, 0, 0);
                        StartMacro(p_fc.Name, args);
                    }
                }
            }
        }

        /// <summary>
        /// Builds one argument per declared parameter, in order. The names "iCount" and "iStart"
        /// receive the passed numbers. Other values are parsed by TypeOf, and an empty or
        /// unparsable value gives 0 or false, since TryParse sets its output to the default on
        /// failure. For example, int "12x" gives 0. A type not listed leaves that slot null.
        /// </summary>
        private object[] CreateArgumentList(FunctionClass fc, int iCount, int iAddress)
        {
            object[] args = new object[fc.Params.Count];

            for (int i = 0; i < fc.Params.Count; i++)
            {
                ParamClass prm = fc.Params[i];

                if (prm.Name == "iCount") // very special param
                {
                    args[i] = iCount;
                }
                else if (prm.Name == "iStart") // very special param
                {
                    args[i] = iAddress;
                }
                else
                {
                    switch (prm.TypeOf)
                    {
                        case "int":
                            int iVal = 0;
                            if (prm.Value.Length > 0)
                            {
                                int.TryParse(prm.Value, out iVal);
                            }
                            args[i] = iVal;
                            break;
                        case "string":
                            args[i] = prm.Value;
                            break;
                        case "bool":
                            bool bVal = false;
                            if (prm.Value.Length > 0)
                            {
                                bool.TryParse(prm.Value, out bVal);
                            }
                            args[i] = bVal;
                            break;
                        case "double":
                            double dVal = 0;
                            if (prm.Value.Length > 0)
                            {
                                double.TryParse(prm.Value, out dVal);
                            }
                            args[i] = dVal;
                            break;
                        default:
                            break;
                    }
                }
            }
            return args;
        }

        /// <summary>
        /// The macro of the current row is reinserted in the list just before the macro shown in
        /// the row above, and the table is rebuilt.
        /// </summary>
        private void moveUpToolStripMenuItem_Click(object sender, EventArgs e)
        {
            GridCurrentCell cell = gridTags.CurrentCell;
            if (cell != null && cell.RowIndex > 1 && m_lMacros.Count > 1)
            {
                // Edits are saved because FillUpTable discards the current rows. The macro is
                // removed before IndexOfMacro runs, so the index refers to the shortened list. For
                // [A,B,C] with C current: removing C gives [A,B], B is at 1, and inserting at 1
                // gives [A,C,B].
                SaveChanges();
                DataRow dr = GetDataRow(cell.RowIndex);
                DataRow drPrev = GetDataRow(cell.RowIndex - 1);
                if (dr != null && drPrev != null)
                {
                    MacroClass mac = (MacroClass)dr["ID"];
                    m_lMacros.RemoveItem(mac);
                    m_lMacros.InsertItem(IndexOfMacro((MacroClass)drPrev["ID"]), mac);
                    FillUpTable(false);
                }
            }
        }

        private void moveDownToolStripMenuItem_Click(object sender, EventArgs e)
        {
            GridCurrentCell cell = gridTags.CurrentCell;
            // Grid rows start at 1, so the row must not be the last one counted by m_lMacros.
            if (cell != null && cell.RowIndex > 0 && cell.RowIndex < m_lMacros.Count && m_lMacros.Count > 1)
            {
                SaveChanges();
                // The macro is reinserted in the list just after the macro shown in the row
                // below.
                DataRow dr = GetDataRow(cell.RowIndex);
                DataRow drNext = GetDataRow(cell.RowIndex + 1);
                if (dr != null && drNext != null)
                {
                    MacroClass mac = (MacroClass)dr["ID"];
                    m_lMacros.RemoveItem(mac);
                    // For [A,B,C] with A current: removing A gives [B,C], B is at 0, and inserting
                    // at 1 gives [B,A,C].
                    m_lMacros.InsertItem(IndexOfMacro((MacroClass)drNext["ID"]) + 1, mac);
                    FillUpTable(false);
                }
            }
        }

        /// <summary>
        /// Compares by reference, so two macros with equal values are still told apart. Returns -1
        /// when the macro is not in the list.
        /// </summary>
        private int IndexOfMacro(MacroClass mac)
        {
            for (int i = 0; i < m_lMacros.Count; i++)
            {
                if (object.ReferenceEquals(m_lMacros.Get(i), mac))
                {
                    return i;
                }
            }
            return -1;
        }

        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Designer layout. The cmMacros items end with tsSep, and InitMacroList appends the
        /// user-function items after it. New has the Insert shortcut and Calculate count has
        /// Ctrl+T.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.btHelp = new System.Windows.Forms.Button();
            this.btCancel = new System.Windows.Forms.Button();
            this.btRun = new System.Windows.Forms.Button();
            this.gridTags = new Syncfusion.Windows.Forms.Grid.GridDataBoundGrid();
            this.cmMacros = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.mnuNew = new System.Windows.Forms.ToolStripMenuItem();
            this.copyToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.deleteToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem2 = new System.Windows.Forms.ToolStripSeparator();
            this.calculateCountToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripSeparator();
            this.mnuImport = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuExport = new System.Windows.Forms.ToolStripMenuItem();
            this.tsSep = new System.Windows.Forms.ToolStripSeparator();
            this.cbSets = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.cbShowAll = new System.Windows.Forms.CheckBox();
            this.moveUpToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.moveDownToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem3 = new System.Windows.Forms.ToolStripSeparator();
            ((System.ComponentModel.ISupportInitialize)(this.gridTags)).BeginInit();
            this.cmMacros.SuspendLayout();
            this.SuspendLayout();
            // 
            // btHelp
            // 
            this.btHelp.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btHelp.Location = new System.Drawing.Point(13, 236);
            this.btHelp.Name = "btHelp";
            this.btHelp.Size = new System.Drawing.Size(75, 23);
            this.btHelp.TabIndex = 14;
            this.btHelp.Text = "&Help";
            this.btHelp.UseVisualStyleBackColor = true;
            this.btHelp.Click += new System.EventHandler(this.btHelp_Click);
            // 
            // btCancel
            // 
            this.btCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btCancel.Location = new System.Drawing.Point(347, 236);
            this.btCancel.Name = "btCancel";
            this.btCancel.Size = new System.Drawing.Size(75, 23);
            this.btCancel.TabIndex = 13;
            this.btCancel.Text = "Close";
            this.btCancel.UseVisualStyleBackColor = true;
            this.btCancel.Click += new System.EventHandler(this.btCancel_Click);
            // 
            // btRun
            // 
            this.btRun.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btRun.Location = new System.Drawing.Point(267, 236);
            this.btRun.Name = "btRun";
            this.btRun.Size = new System.Drawing.Size(75, 23);
            this.btRun.TabIndex = 12;
            this.btRun.Text = "Run";
            this.btRun.UseVisualStyleBackColor = true;
            this.btRun.Click += new System.EventHandler(this.btRun_Click);
            // 
            // gridTags
            // 
            this.gridTags.AllowDragSelectedCols = true;
            this.gridTags.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.gridTags.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.gridTags.ContextMenuStrip = this.cmMacros;
            this.gridTags.Location = new System.Drawing.Point(10, 36);
            this.gridTags.Name = "gridTags";
            this.gridTags.OptimizeInsertRemoveCells = true;
            this.gridTags.ShowCurrentCellBorderBehavior = Syncfusion.Windows.Forms.Grid.GridShowCurrentCellBorder.ShowStackedAlways;
            this.gridTags.Size = new System.Drawing.Size(412, 188);
            this.gridTags.SmartSizeBox = false;
            this.gridTags.SortBehavior = Syncfusion.Windows.Forms.Grid.GridSortBehavior.None;
            this.gridTags.TabIndex = 17;
            this.gridTags.Text = "gridDataBoundGrid1";
            this.gridTags.ThemesEnabled = true;
            this.gridTags.TransparentBackground = true;
            this.gridTags.UseListChangedEvent = true;
            // 
            // cmMacros
            // 
            this.cmMacros.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuNew,
            this.copyToolStripMenuItem,
            this.deleteToolStripMenuItem,
            this.toolStripMenuItem2,
            this.calculateCountToolStripMenuItem,
            this.toolStripMenuItem1,
            this.mnuImport,
            this.mnuExport,
            this.toolStripMenuItem3,
            this.moveUpToolStripMenuItem,
            this.moveDownToolStripMenuItem,
            this.tsSep});
            this.cmMacros.Name = "cmMacros";
            this.cmMacros.Size = new System.Drawing.Size(199, 226);
            this.cmMacros.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuStrip1_Opening);
            // 
            // mnuNew
            // 
            this.mnuNew.Name = "mnuNew";
            this.mnuNew.ShortcutKeys = System.Windows.Forms.Keys.Insert;
            this.mnuNew.Size = new System.Drawing.Size(198, 22);
            this.mnuNew.Text = "New";
            this.mnuNew.Click += new System.EventHandler(this.btNew_Click);
            // 
            // copyToolStripMenuItem
            // 
            this.copyToolStripMenuItem.Name = "copyToolStripMenuItem";
            this.copyToolStripMenuItem.Size = new System.Drawing.Size(198, 22);
            this.copyToolStripMenuItem.Text = "Insert Copy";
            this.copyToolStripMenuItem.Click += new System.EventHandler(this.copyToolStripMenuItem_Click);
            // 
            // deleteToolStripMenuItem
            // 
            this.deleteToolStripMenuItem.Name = "deleteToolStripMenuItem";
            this.deleteToolStripMenuItem.Size = new System.Drawing.Size(198, 22);
            this.deleteToolStripMenuItem.Text = "Delete";
            this.deleteToolStripMenuItem.Click += new System.EventHandler(this.btRemove_Click);
            // 
            // toolStripMenuItem2
            // 
            this.toolStripMenuItem2.Name = "toolStripMenuItem2";
            this.toolStripMenuItem2.Size = new System.Drawing.Size(195, 6);
            // 
            // calculateCountToolStripMenuItem
            // 
            this.calculateCountToolStripMenuItem.Name = "calculateCountToolStripMenuItem";
            this.calculateCountToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.T)));
            this.calculateCountToolStripMenuItem.Size = new System.Drawing.Size(198, 22);
            this.calculateCountToolStripMenuItem.Text = "Calculate count";
            this.calculateCountToolStripMenuItem.Click += new System.EventHandler(this.calculateCountToolStripMenuItem_Click);
            // 
            // toolStripMenuItem1
            // 
            this.toolStripMenuItem1.Name = "toolStripMenuItem1";
            this.toolStripMenuItem1.Size = new System.Drawing.Size(195, 6);
            // 
            // mnuImport
            // 
            this.mnuImport.Name = "mnuImport";
            this.mnuImport.Size = new System.Drawing.Size(198, 22);
            this.mnuImport.Text = "Import...";
            this.mnuImport.Click += new System.EventHandler(this.mnuImport_Click);
            // 
            // mnuExport
            // 
            this.mnuExport.Name = "mnuExport";
            this.mnuExport.Size = new System.Drawing.Size(198, 22);
            this.mnuExport.Text = "Export...";
            this.mnuExport.Click += new System.EventHandler(this.mnuExport_Click);
            // 
            // tsSep
            // 
            this.tsSep.Name = "tsSep";
            this.tsSep.Size = new System.Drawing.Size(195, 6);
            this.tsSep.Visible = false;
            // 
            // cbSets
            // 
            this.cbSets.FormattingEnabled = true;
            this.cbSets.Location = new System.Drawing.Point(56, 10);
            this.cbSets.Name = "cbSets";
            this.cbSets.Size = new System.Drawing.Size(178, 21);
            this.cbSets.TabIndex = 18;
            this.cbSets.SelectedIndexChanged += new System.EventHandler(this.cbSets_SelectedIndexChanged);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(9, 13);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(44, 13);
            this.label1.TabIndex = 19;
            this.label1.Text = "Groups:";
            // 
            // cbShowAll
            // 
            this.cbShowAll.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.cbShowAll.AutoSize = true;
            this.cbShowAll.CheckAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.cbShowAll.Location = new System.Drawing.Point(318, 12);
            this.cbShowAll.Name = "cbShowAll";
            this.cbShowAll.Size = new System.Drawing.Size(105, 17);
            this.cbShowAll.TabIndex = 20;
            this.cbShowAll.Text = "&Show All Macros";
            this.cbShowAll.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.cbShowAll.UseVisualStyleBackColor = true;
            this.cbShowAll.CheckStateChanged += new System.EventHandler(this.cbShowAll_CheckStateChanged);
            // 
            // moveUpToolStripMenuItem
            // 
            this.moveUpToolStripMenuItem.Name = "moveUpToolStripMenuItem";
            this.moveUpToolStripMenuItem.Size = new System.Drawing.Size(198, 22);
            this.moveUpToolStripMenuItem.Text = "Move Up";
            this.moveUpToolStripMenuItem.Click += new System.EventHandler(this.moveUpToolStripMenuItem_Click);
            // 
            // moveDownToolStripMenuItem
            // 
            this.moveDownToolStripMenuItem.Name = "moveDownToolStripMenuItem";
            this.moveDownToolStripMenuItem.Size = new System.Drawing.Size(198, 22);
            this.moveDownToolStripMenuItem.Text = "Move Down";
            this.moveDownToolStripMenuItem.Click += new System.EventHandler(this.moveDownToolStripMenuItem_Click);
            // 
            // toolStripMenuItem3
            // 
            this.toolStripMenuItem3.Name = "toolStripMenuItem3";
            this.toolStripMenuItem3.Size = new System.Drawing.Size(195, 6);
            // 
            // MacroForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(435, 271);
            this.Controls.Add(this.cbShowAll);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.cbSets);
            this.Controls.Add(this.gridTags);
            this.Controls.Add(this.btHelp);
            this.Controls.Add(this.btCancel);
            this.Controls.Add(this.btRun);
            this.Name = "MacroForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Text = "Macro Window";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MacroForm_FormClosing);
            ((System.ComponentModel.ISupportInitialize)(this.gridTags)).EndInit();
            this.cmMacros.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Button btHelp;
        private System.Windows.Forms.Button btCancel;
        private System.Windows.Forms.Button btRun;
        private Syncfusion.Windows.Forms.Grid.GridDataBoundGrid gridTags;
        private System.Windows.Forms.ContextMenuStrip cmMacros;
        private System.Windows.Forms.ToolStripMenuItem copyToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem deleteToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem mnuNew;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem mnuImport;
        private System.Windows.Forms.ToolStripMenuItem mnuExport;
        private System.Windows.Forms.ComboBox cbSets;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.CheckBox cbShowAll;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem2;
        private System.Windows.Forms.ToolStripMenuItem calculateCountToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator tsSep;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem3;
        private System.Windows.Forms.ToolStripMenuItem moveUpToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem moveDownToolStripMenuItem;
    }
}
