/*
 * Shows the stations of the open network as an owner-drawn, sortable grid and connects that grid
 * to the main form's commands. InitializeView fills one row per station, with the Station object
 * stored in each row's Tag, and later OnUpdateEvent keeps the rows in step with add, rename,
 * modify, select and delete events. Menu state comes from OnUpdateUI, and commands pass through
 * DoCommand or the menu handlers to Program.MainForm. Copy puts the project path followed by the
 * selected station file paths on the clipboard, and paste hands that list to DoPasteStations.
 * Column widths are stored in the settings, and the hovered cell is tracked so it can be painted.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Text;
using System.Windows.Forms;
using Utility;

namespace ElveRo.PG5.SRIO
{
    //***********************************************

    // When adding a column, make sure to update:
    // 1) Constructor
    // 2) OnListContextMenu
    // 3) OnUpdateUI
    // 4) UpdateStation

    //***********************************************

    public class NetworkView : UserControl, ISRIOView, LanguageManagement.ILanguage
    {
        /// <summary>
        /// Column indices, which are also the sub-item indices of every row. Count is the total of
        /// 11 columns, and the leading button column is included in it.
        /// </summary>
        public enum ColNum
        {
            Button = 0,
            Name = 1,
            Adds = 2,
            Type = 3,
            Desc = 4,
            Program = 5,
            Enable = 6,
            StationNumber = 7,
            StationID = 8,
            PeripheralID = 9,
            Path = 10,
            Count = 11,
        }

        /// <summary>
        /// The button column is held at this width by OnColumWidthChanging, and it is also the
        /// first entry of the default widths.
        /// </summary>
        protected const int buttonColumnWidth = 30;

        /// <summary>
        /// Orders rows by the text of one column. SortBy assigns it and then clears it, so the
        /// ordering is applied once and is not kept up as rows change.
        /// </summary>
        protected class ListViewItemComparer : IComparer
        {
            private int m_column;
            public ListViewItemComparer()
            {
                // The parameterless form sorts by station name.
                m_column = (int)ColNum.Name;
            }
            public ListViewItemComparer(int column)
            {
                m_column = column;
            }
            /// <summary>
            /// Returns a negative value, zero or a positive value, as IComparer expects, based on
            /// the sub-item text of the chosen column.
            /// </summary>
            public int Compare(object a, object b)
            {
                string str1 = ((ListViewItem)a).SubItems[m_column].Text;
                string str2 = ((ListViewItem)b).SubItems[m_column].Text;

                // In the Program column only the first character matters. Text starting with 'N'
                // (for example the default "No") ranks 1 and any other text ranks 0, so "Yes" rows
                // come before "No" rows.
                if (m_column == (int)ColNum.Program)
                {
                    int i1 = str1[0] == 'N' ? 1 : 0;
                    int i2 = str2[0] == 'N' ? 1 : 0;

                    return i1 - i2;
                }
       
                // In every other column an empty cell sorts after a non-empty one. For example, ""
                // against "A" returns 1.
                if (str1.Length == 0 && str2.Length != 0)
                {
                    // Always sort blank values last
                    return 1;
                }
                if (str1.Length != 0 && str2.Length == 0)
                {
                    // Always sort blank values last
                    return -1;
                }
                
                // Pairs where both values are filled, or both are empty, go to
                // Utils.OrdinalCompare.
                return Utils.OrdinalCompare(str1, str2);
            }
        }

        /// <summary>
        /// The directory of the network file. The Path column shows each station file relative to
        /// it.
        /// </summary>
        protected string sDeviceDir;
        /// <summary>
        /// Stays -1 until the first SortBy. Sort() reuses it, so Sort() has to come after
        /// InitializeView.
        /// </summary>
        protected int sortColumn = -1;
        /// <summary>
        /// Set at the end of InitializeView. Until then, the width and resize handlers leave the
        /// Path column alone.
        /// </summary>
        protected bool bInitialized = false;

        /// <summary>
        /// Created on the first SetLanguage. getString and InitializeView call through it, so
        /// SetLanguage has to run before them.
        /// </summary>
        protected LanguageManagement.LanguageManager languageManager;
        /// <summary>
        /// Localized text for the Program and Enabled cells. The Program sort looks at their first
        /// character.
        /// </summary>
        protected string sYes, sNo;
        /// <summary>
        /// Custom clipboard format name. OnCopy writes it, OnPaste reads it, and OnUpdateUI checks
        /// for it.
        /// </summary>
        protected string sClipboardFormat = "Lanverex:RIOStationClipboardFormat";
        protected Brush m_SelectedRowBackColor = SystemBrushes.Highlight;
        protected Brush m_NormalBackColor = SystemBrushes.Window;
        protected Brush m_GridColor = Brushes.LightGray;
        protected Brush m_SelectedCellBackColor = Brushes.LightBlue;
        protected Brush m_SelectedNotFocusedBackColor = Brushes.LightSkyBlue;
        /// <summary>
        /// The cell currently under the mouse, or null. DrawListViewItem uses it to highlight the
        /// button cell.
        /// </summary>
        private ListViewItem.ListViewSubItem m_selectedSubItem = null;

        /// <summary>
        /// True while OnPaste is running DoPasteStations. A second paste request during that time
        /// is refused with a status bar message.
        /// </summary>
        protected bool bPasting = false;
        /// <summary>
        /// Guards OnColumnWidthChanged against its own width change, which raises the event again.
        /// </summary>
        protected bool bIgnoreColumnWidthChanged = false;

        protected Pen m_GridPen;
        protected Font m_Font;
        protected Font m_BoldFont;
        protected StringFormat m_stringFormat;

        public NetworkView()
        {
            // The designer controls are built before the fonts, pen and string format. Both steps
            // finish before the list can paint.
            InitializeComponent();
            InitializeDrawing();
        }

        // ILanguage
        public void SetLanguage()
        {
            // Only one manager is created. Later calls reapply the current language to the same
            // control.
            if (languageManager == null)
            {
                languageManager = new LanguageManagement.LanguageManager(this);
            }
            // Applies the current language to this control.
            languageManager.SetControlLanguage(this);
        }

        /// <summary>
        /// Looks the text up under this control's Name. A null or empty result falls back to
        /// sDefault.
        /// </summary>
        protected string getString(string sID, string sDefault)
        {
            string sText = languageManager.GetString(Name, sID);
            if (string.IsNullOrEmpty(sText))
            {
                return sDefault;
            }
            return sText;
        }

        // ISRIOView
        public void InitializeView()
        {
            // The button column comes first and has no header. It is added before the localized
            // headings so that headings line up with ColNum.
            listView1.Columns.Add("");
            
            string[] sCols = null;
            // The localized headings come as one ';'-separated string. It has to split into
            // exactly Count - 1 = 10 parts, otherwise the built-in headings are used.
            string sIn = languageManager.GetString(Name, "columns");
            if (sIn != null)
            {
                sCols = sIn.Split(new char[] {';'});
            }
            if (sIn == null || sCols.Length != (int)ColNum.Count - 1)
            {
                const string sDefaultColHeadings = "RIO Name;IP Address;RIO Type;Description;Program;Enabled;RIO #;RIO ID;Diag ID;Device File Path";
                sCols = sDefaultColHeadings.Split(new char[] { ';' });
            }

            foreach (string s in sCols)
            {
                listView1.Columns.Add(s);
            }

            // The menu images are looked up by the key names given in InitializeComponent.
            contextMenuStrip1.ImageList = imageList1;
            contextMenuStrip1.Items["idDeviceConfigurator"].Image = imageList1.Images["deviceConfigurator"];
            contextMenuStrip1.Items["idNewRIOStation"].Image = imageList1.Images["new"];
            contextMenuStrip1.Items["idCloneRIOStation"].Image = imageList1.Images["copy"];
            contextMenuStrip1.Items["idCopy"].Image = imageList1.Images["copy"];
            contextMenuStrip1.Items["idPaste"].Image = imageList1.Images["paste"];
            contextMenuStrip1.Items["idRIOProperties"].Image = imageList1.Images["properties"];

            // Runs after all 11 columns exist, because the restore sets a width for every column
            // index.
            RestoreColumnWidths();
            // A width of 0 is left alone, so a Path column the user has collapsed stays hidden.
            if (listView1.Columns[(int)ColNum.Path].Width != 0)
            {
                listView1.Columns[(int)ColNum.Path].Width = -2;   // -1 = depends on the size of the item's content, -2 = depends on the size of the column header text.
            }

            // Relative paths in the Path column are computed from this directory.
            sDeviceDir = Path.GetDirectoryName(Program.Network.FilePath);
            listView1.BeginUpdate();
            listView1.Items.Clear();

            // These have to be set before the loop below writes the Program and Enabled cells.
            sYes = getString("yes", "Yes");
            sNo = getString("no", "No");

            ListViewItem item;
            int i;
            string sPath;
            foreach (Network.Station station in Program.Network.Stations)
            {
                //Populate the list
                item = listView1.Items.Add("");
                // Sub-items are added in ColNum order after the empty button cell, so the comments
                // give the index of each one.
                item.SubItems.Add(station.StationName);                         // 1
                item.SubItems.Add(station.Address);                             // 2
                item.SubItems.Add(station.DeviceType);                          // 3
                
                // Only the first line of the description is shown. For example, "Pump A\nSpare"
                // becomes "Pump A".
                i = station.Description.IndexOf('\n');
                string s = (i >= 0) ? station.Description.Substring(0, i) : station.Description;
                item.SubItems.Add(s);                                           // 4
                
                item.SubItems.Add(station.HasProgram ? sYes : sNo);             // 5
                item.SubItems.Add(station.IsEnabled ? sYes : sNo);              // 6
                item.SubItems.Add(station.StationNumber.ToString());            // 7
                item.SubItems.Add(station.StationID.ToString());                // 8
                item.SubItems.Add(Program.Network.GetPeripheralID(station.StationNumber));  // 9
                
                sPath = LanverexLib.GetRelativePath(sDeviceDir, station.FilePath);
                item.SubItems.Add(sPath);                                       // 10
                // Other handlers read the station back from Tag to act on a row.
                item.Tag = station;
            }
            
            // When there are stations, the first row is focused and selected, so commands that
            // need a focused row are available right away.
            if (Program.Network.Stations.Count > 0)
            {
                listView1.Focus();
                listView1.Items[0].Selected = true;
                listView1.Items[0].Focused = true;
            }
            // Sorting happens after the rows are filled. It also puts the "^ " marker on the name
            // header.
            SortBy((int)ColNum.Name);
          
            listView1.EndUpdate();
            // From here on, changes to the network reach this view through OnUpdateEvent.
            Program.MainForm.m_OnUpdateEventHandler += new MainForm.UpdateEventHandler(OnUpdateEvent);
            bInitialized = true;
        }

        /// <summary>
        /// Writes the width of every column, the button column included, as one comma-joined
        /// string. With default widths it starts with "30,133,92,...". RestoreColumnWidths reads
        /// this format back.
        /// </summary>
        public void SaveColumnWidths()
        {
            StringBuilder sb = new StringBuilder(32);
            
            int i = 0;
            while (i < listView1.Columns.Count)
            {
                ColumnHeader column = listView1.Columns[i];
                sb.Append(column.Width.ToString());
                // The comma goes between entries only, so 11 columns produce 10 commas.
                if (++i < listView1.Columns.Count)
                {
                    sb.Append(',');
                }
            }

            LanverexLib.WriteSettingsString(Program.sAppName, "Columns", "NetworkView", sb.ToString());
        }

        /// <summary>
        /// Returns the widths of columns 1 to 10 as floats, in column index order, leaving out the
        /// button column. Entry 0 is the Name column.
        /// </summary>
        public float[] GetColumnWidths()
        {
            int columnCount = listView1.Columns.Count - 1;
            float[] width = new float[columnCount];
            for (int i = 0; i < columnCount; ++i)
            {
                ColumnHeader column = listView1.Columns[i + 1];
                width[i] = column.Width;
            }
            return width;
        }

        protected void RestoreColumnWidths()
        {
            // One default per column, in ColNum order. It has the same length as Count, so it can
            // fill every column.
            int[] iDefaultWidths = { buttonColumnWidth, 133, 92, 95, 150, 60, 70, 60, 60, 60, 500 };

            string s = LanverexLib.ReadSettingsString(Program.sAppName, "Columns", "NetworkView");
            string[] sa = s.Split(new char[] { ',' });
            // If the stored list has a different number of entries, it is ignored and all defaults
            // are used. For example, an empty setting splits into one entry, and 1 is not 11.
            if (sa.Length != listView1.Columns.Count)
            {
                for (int i = 0; i < iDefaultWidths.Length; ++i)
                {
                    listView1.Columns[i].Width = iDefaultWidths[i];
                }
            }
            else
            {
                for (int i = 0; i < sa.Length; ++i)
                {
                    int width;
                    // A single entry that cannot be parsed, or that lies outside 0..3000, falls
                    // back to that column's default. The other stored widths are still used.
                    if (!int.TryParse(sa[i], out width) || width < 0 || width > 3000)
                    {
                        width = iDefaultWidths[i];
                    }
                    listView1.Columns[i].Width = width;
                }
            }
        }

        /// <summary>
        /// Re-applies the current sort column, for example after rows have changed.
        /// </summary>
        public void Sort()
        {
            SortBy(sortColumn);
        }

        protected void OnColumnClick(object sender, ColumnClickEventArgs e)
        {
            // The button column has no sortable text, so clicking its header sorts by name.
            if (e.Column == (int)ColNum.Button)
            {
                SortBy((int)ColNum.Name);
            }
            else
            {
                SortBy(e.Column);
            }
        }

        /// <summary>
        /// Moves the "^ " marker to the chosen header and reorders the rows once. Calling it again
        /// for the same column leaves the headers unchanged but sorts again.
        /// </summary>
        protected void SortBy(int column)
        {
            Cursor.Current = Cursors.WaitCursor;
            listView1.BeginUpdate();

            if (column != sortColumn)
            {
                string s;

                // Remove the old sort indicator.
                for (int i = 0; i < listView1.Columns.Count; ++i)
                {
                    // Any header that carries the marker loses it, so only one column shows it at
                    // a time.
                    s = listView1.Columns[i].Text;
                    if (s.Contains("^ "))
                    {
                        listView1.Columns[i].Text = s.Replace("^ ", "");
                    }
                }
                //Display the new sort order.
                s = listView1.Columns[column].Text;
                listView1.Columns[column].Text = s.Insert(0, "^ ");
            }

            // Sort it.
            sortColumn = column;
            // Assigning a sorter makes the list view sort right away. Clearing it afterwards means
            // rows added later, for example by OnUpdateEvent, are appended rather than placed in
            // order.
            listView1.ListViewItemSorter = new ListViewItemComparer(column);
            listView1.ListViewItemSorter = null;
            // Sorting can move the focused row out of view, so it is scrolled back in.
            if (listView1.FocusedItem != null)
            {
                listView1.EnsureVisible(listView1.FocusedItem.Index);
            }

            listView1.EndUpdate();
            Cursor.Current = Cursors.Default;
        }

        /// <summary>
        /// Tab and Shift+Tab move the focused row down or up by one and select only that row,
        /// instead of moving focus to another control.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            if (listView1.FocusedItem != null && (keyData == Keys.Tab || keyData == (Keys.Tab | Keys.Shift)))
            {
                int i = listView1.FocusedItem.Index;
                if (keyData == Keys.Tab)
                {
                    // At the last row Tab stays where it is. At row 0 Shift+Tab stays at 0.
                    // Neither one wraps around.
                    if (i < listView1.Items.Count - 1)
                    {
                        ++i;
                    }
                }
                else
                {
                    if (i > 0)
                    {
                        --i;
                    }
                }
                listView1.SelectedItems.Clear();
                listView1.FocusedItem = listView1.Items[i];
                listView1.EnsureVisible(i);
                listView1.FocusedItem.Selected = true;
                // Returning true stops the base class from handling the Tab key itself.
                return true;    // signal that we've processed this key
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }

        protected void OnKeyDown(object sender, KeyEventArgs e)
        {
            // Any key press clears the status bar message.
            Program.MainForm.StatusBarMessage(null, false);
            if (e.Control)
            {
                switch (e.KeyCode)
                {
                    // Ctrl+Left and Ctrl+Right go on to the Alt+Enter check below and are not
                    // marked handled here.
                    case Keys.Left:
                        break;

                    case Keys.Right:
                        break;
                    
                    case Keys.Separator:
                        // Disable the awful Ctrl+Num* + column resize  behaviour for intuitive sorting
                        break;

                    case Keys.Up:
                    case Keys.Down:
                        // Suppress extended selection of consecutive items which usually occurs when the Ctrl key is pressed at the same time
                        OnKeyDown(sender, new KeyEventArgs(e.KeyCode & ~Keys.Control));
                        // Marking the event handled keeps the list view from acting on Ctrl+Up or
                        // Ctrl+Down itself.
                        e.Handled = true;
                        return;

                    case Keys.Home:
                        if (listView1.Items.Count > 0)
                        {
                            listView1.BeginUpdate();
                            // Ctrl+Home selects only the first row. Ctrl+Shift+Home adds it to the
                            // current selection.
                            if (!e.Shift)
                            {
                                listView1.SelectedItems.Clear();
                            }
                            ListViewItem li1 = listView1.Items[0];
                            li1.Selected = true;
                            li1.Focused = true;
                            listView1.EnsureVisible(li1.Index);
                            listView1.EndUpdate();
                        }
                        e.Handled = true;
                        return;

                    case Keys.End:
                        if (listView1.Items.Count > 0)
                        {
                            listView1.BeginUpdate();
                            // Ctrl+End works the same way for the last row.
                            if (!e.Shift)
                            {
                                listView1.SelectedItems.Clear();
                            }
                            ListViewItem li2 = listView1.Items[listView1.Items.Count - 1];
                            li2.Selected = true;
                            li2.Focused = true;
                            listView1.EnsureVisible(li2.Index);
                            listView1.EndUpdate();
                        }
                        e.Handled = true;
                        return;

                    // Ctrl+Add and Ctrl+Subtract are swallowed, so the list view's own handling of
                    // these keys never runs.
                    case Keys.Add:  // eat this character
                    case Keys.Subtract:
                        e.Handled = true;
                        return;


                    // Ctrl+A selects every row.
                    case Keys.A:
                        OnSelectAll(sender, e);
                        e.Handled = true;
                        return;
                }
            }

            // Alt+Enter opens the properties of the focused station.
            if (e.Alt && e.KeyCode == Keys.Return)
            {
                OnStationProperties(sender, e);
                e.Handled = true;
            }
        }

        private void OnMouseDown(object sender, MouseEventArgs e)
        {
            // A mouse click clears the status bar message, the same way a key press does.
            Program.MainForm.StatusBarMessage(null, false);
        }

        private void OnMouseUp(object sender, MouseEventArgs e)
        {
            // A click that hits no item or sub-item would leave nothing selected. Selecting the
            // focused row again keeps one row selected.
            ListViewHitTestInfo info = listView1.HitTest(e.Location);

            if (info == null || info.Item == null || info.SubItem == null)
            {
                if (listView1.FocusedItem != null)
                {
                    listView1.FocusedItem.Selected = true;
                }
            }
        }

        private void OnMouseMove(object sender, MouseEventArgs e)
        {
            // Track the mouse so we can highlight a sub-item
            ListViewHitTestInfo info = listView1.HitTest(e.Location);
            // When the mouse moves from one cell to another, both the old and the new cell are
            // invalidated, so the old highlight is erased and the new one is drawn.
            if (info != null && info.SubItem != null)
            {
                if (m_selectedSubItem != null)
                {
                    listView1.Invalidate(m_selectedSubItem.Bounds);
                }
                m_selectedSubItem = info.SubItem;
                listView1.Invalidate(m_selectedSubItem.Bounds);
            }
            else
            {
                // Mouse no longer is hovering over any item or subitem
                if (m_selectedSubItem != null)
                {
                    // Once the pointer is off every cell, the old cell is repainted without its
                    // highlight and tracking stops.
                    listView1.Invalidate(m_selectedSubItem.Bounds);
                }
                m_selectedSubItem = null;
            }
        }

        private void OnMouseLeave(object sender, EventArgs e)
        {
            // Leaving the list clears the highlight the same way.
            if (m_selectedSubItem != null)
            {
                listView1.Invalidate(m_selectedSubItem.Bounds);
            }
            m_selectedSubItem = null;
        }

        private void OnItemMouseHover(object sender, ListViewItemMouseHoverEventArgs e)
        {
            // The screen position is converted to this control's coordinates. The list fills this
            // control starting at (0,0), so the point also matches the list's coordinates.
            Point p = Control.MousePosition;
            p = PointToClient(p);
            ListViewHitTestInfo info = listView1.HitTest(p);
            if (info != null && info.SubItem != null)
            {
                if (m_selectedSubItem != null)
                {
                    listView1.Invalidate(m_selectedSubItem.Bounds);
                }
                m_selectedSubItem = info.SubItem;
                listView1.Invalidate(m_selectedSubItem.Bounds);
            }
            else
            {
                // Mouse no longer is hovering over any item or subitem
                if (m_selectedSubItem != null)
                {
                    listView1.Invalidate(m_selectedSubItem.Bounds);
                }
                m_selectedSubItem = null;
            }
        }

        /// <summary>
        /// A double-click opens the device configurator for the focused station.
        /// </summary>
        protected void OnDoubleClick(object sender, EventArgs e)
        {
            OnDeviceConfigurator(sender, e);
        }

        // UIEventHandler / OnUpdateUI
        public bool OnUpdateUI(string sID, ref string sText, ref bool bEnabled, ref bool bChecked)
        {           
            // Returns true when sID belongs to this view, and then sets the text and enabled
            // state. Both flags start as false, so a handled ID that is not set below ends up
            // disabled.
            bEnabled = false;
            bChecked = false;
            // While the build check reports a build in progress, every ID is reported as handled
            // and disabled, and the text is left unchanged.
            if (PG5Messaging.SPMIsBuilding())
            {
                return true;
            }

            bool bProjectReadWrite = !Program.Network.IsReadOnly;
            // Project writability only counts as writable if the focused station is also writable.
            // Delete uses this combined value.
            bool bReadWrite = bProjectReadWrite;
            
            if (listView1.FocusedItem != null)
            {
                // Is this a read-only RIO?
                Network.Station station = (Network.Station)listView1.FocusedItem.Tag;
                if (station.IsReadOnly)
                {
                    bReadWrite = false;
                }
            }

            bool bSelected = (listView1.SelectedItems.Count > 0);

            switch (sID)
            {
                case "idCut":
                    // Cut only gets its text here. bEnabled stays false.
                    sText = getString("idCut1", "Cu&t");
                    break;

                case "idCopy":
                    sText = getString("idCopy1", "&Copy RIO");
                    bEnabled = bSelected;
                    break;

                case "idPaste":
                    sText = getString("idPaste1", "&Paste RIO");
                    // Paste needs this view's clipboard format and a writable project. It does not
                    // depend on the selection.
                    bEnabled = Clipboard.ContainsData(sClipboardFormat) ? bProjectReadWrite : false;
                    break;

                case "idDelete":
                    sText = getString("idDelete1", "D&elete RIO...");
                    // Only the focused row's station is checked here. OnDeleteStations checks
                    // every selected station before it deletes anything.
                    bEnabled = bSelected && bReadWrite;
                    break;

                case "idCloneStation":
                    // Cloning needs exactly one selected row.
                    bEnabled = (listView1.SelectedItems.Count == 1 && bProjectReadWrite);
                    break;

                case "idRIOProperties":
                case "idStationProperties":
                case "idDeviceConfigurator":
                case "idMediaMapping":
                    // These commands act on the focused row, so they only need a focused item.
                    bEnabled = (listView1.FocusedItem != null);
                    break;

                case "idSelectAll":
                    bEnabled = listView1.Items.Count > 0;
                    break;

                case "idRenumberIPAddresses":
                    // Renumbering is enabled for any non-empty list. OnRenumberIPAddresses itself
                    // asks for two or more selected rows.
                    bEnabled = listView1.Items.Count > 0 && bProjectReadWrite;
                    break;

                case "idImportRIO":
                    bEnabled = bProjectReadWrite;
                    break;

                default:
                    // Separators are reported as handled and enabled, so the menu code does not
                    // fall back for them.
                    if (sID.StartsWith("toolStripSeparator"))
                    {
                        bEnabled = true;
                        break;
                    }
                    // Unknown IDs return false, and the caller leaves those items as they are.
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Runs the handler for a command ID and returns true. IDs not listed here, such as idCut
        /// or idMediaMapping, return false and do nothing.
        /// </summary>
        public bool DoCommand(string sID)
        {
            switch (sID)
            {
                case "idPaste":
                    OnPaste(this, EventArgs.Empty);
                    break;

                case "idCopy":
                    OnCopy(this, EventArgs.Empty);
                    break;

                case "idDelete":
                    OnDeleteStations(this, EventArgs.Empty);
                    break;

                case "idCloneStation":
                    OnCloneStation(this, EventArgs.Empty);
                    break;

                case "idRenumberIPAddresses":
                    OnRenumberIPAddresses(this, EventArgs.Empty);
                    break;

                case "idDeviceConfigurator":
                    OnDeviceConfigurator(this, EventArgs.Empty);
                    break;

                case "idStationProperties":
                    OnStationProperties(this, EventArgs.Empty);
                    break;

                case "idSelectAll":
                    OnSelectAll(this, EventArgs.Empty);
                    break;

                case "idImportRIO":
                    OnImportRIO(this, EventArgs.Empty);
                    break;

                default:
                    return false;
            }
            return true;
        }

        //***********************************************

        protected void OnSelectAll(object sender, EventArgs e)
        {
            // Selects each row one at a time.
            foreach (ListViewItem li in listView1.Items)
            {
                li.Selected = true;
            }
        }

        protected void OnStationProperties(object sender, EventArgs e)
        {
            // Properties act on the focused row, not on the selection. With no focused row nothing
            // happens.
            if (listView1.FocusedItem == null)
            {
                return;
            }

            // Passes the station stored in the focused row's Tag to the main form.
            Network.Station station = (Network.Station)listView1.FocusedItem.Tag;
            Program.MainForm.StationProperties(station);
        }

        protected void OnDeviceConfigurator(object sender, EventArgs e)
        {
            if (listView1.FocusedItem == null)
            {
                return;
            }
            // As with properties, the focused row decides which station is opened.
            Network.Station station = (Network.Station)listView1.FocusedItem.Tag;
            Program.MainForm.DeviceConfigurator(station);
        }

        protected void OnNewStation(object sender, EventArgs e)
        {
            // Creating a station is handed to the main form. The new row arrives later through an
            // AddStation update event.
            Program.MainForm.NewStation();
        }

        /// <summary>
        /// Handles the clone menu item.
        /// </summary>
        protected void OnCloneStation(object sender, EventArgs e)
        {
            // Not yet implemented
            Program.MainForm.Error("Cloning is not implemented.");
        }

        protected void OnDeleteStations(object sender, EventArgs e)
        {
            // Runs in two passes. First every selected station is checked, and only when all of
            // them pass are their IDs collected and sent to the main form in one call.
            if (listView1.SelectedItems.Count < 1)
            {
                return;
            }

            string msg;
            
            // A read-only project stops the delete before any station is checked.
            if (Program.Network.IsReadOnly)
            {
                msg = getString("M001", "Cannot delete RIO, project is Read Only");
                Program.MainForm.Error(msg);
                return;
            }

            // Make sure we can delete all selected stations
            foreach (ListViewItem li in listView1.SelectedItems)
            {
                // A row without a station reports a bug and stops the whole delete.
                Network.Station station = li.Tag as Network.Station;
                if (station == null)
                {
                    Program.Bug();
                    return;
                }
                // The first read-only station stops the delete. Its row is scrolled into view and
                // its name is shown, and nothing is deleted.
                if (station.IsReadOnly)
                {
                    li.EnsureVisible();
                    msg = getString("M002", "Cannot delete read only RIO");
                    string s1 = string.Format("{0}:\n{1}", msg, station.StationName);
                    msg = getString("M003", "Delete RIO");
                    MessageBox.Show(Program.MainForm, s1, msg, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
            }
            
            // The list is sized for the selection, and the IDs are added in the order the rows are
            // selected.
            List<int> stationIDs = new List<int>(listView1.SelectedItems.Count);
            foreach (ListViewItem li in listView1.SelectedItems)
            {
                Network.Station station = li.Tag as Network.Station;
                stationIDs.Add(station.StationID);
            }

            // This view removes rows when OnUpdateEvent receives DeleteStation events, not in this
            // method.
            Program.MainForm.DeleteStations(stationIDs, false);
        }

        public void OnRenumberIPAddresses(object sender, EventArgs e)
        {
            // Renumbering needs at least two selected rows. With one or none, only the explanation
            // below is shown.
            bool bError = (listView1.SelectedItems.Count <= 1);
            if (!Visible)
            {
                // If this view is hidden, the main form is asked to show the network window. The
                // message is still shown, because the selection in a hidden view may not be what
                // the user meant.
                Program.MainForm.OnViewNetworkWindow(sender, e);
                bError = true;
            }

            string msg, caption;
            if (bError)
            {
                // Must select multiple RIO's
                msg = getString("M004", "Please select two or more RIOs for renumbering in the Network view.\nTo change the IP address of a single RIO use 'RIO Properties' or the Device Configurator.\n\nTip: Ctrl+A selects them all, or use Shift+arrow or Shift+click to select a range, or Ctrl+click to select individual RIOs.");
                // After the message, focus returns to this view so the user can select rows.
                caption = getString("M005", "Renumber IP Addresses");
                MessageBox.Show(Program.MainForm, msg, caption, MessageBoxButtons.OK, MessageBoxIcon.Information);
                Focus();
                return;
            }

            // Renumber only the selected IPAddresses
            List<int> stationIDs = new List<int>(listView1.SelectedItems.Count);
            // Every selected row has to hold a station. The first row that does not reports a bug
            // and cancels the renumbering.
            foreach (ListViewItem li in listView1.SelectedItems)
            {
                Network.Station station = li.Tag as Network.Station;
                if (station == null)
                {
                    Program.Bug();
                    return;
                }
                stationIDs.Add(station.StationID);
            }

            // Only the IDs of the selected stations are passed, so the other stations keep their
            // addresses.
            Program.MainForm.RenumberIPAddresses(stationIDs);
        }

        private void OnImportRIO(object sender, EventArgs e)
        {
            // Import is handed straight to the main form.
            Program.MainForm.OnImportRIO(sender, e);
        }

        protected void OnCopy(object sender, EventArgs e)
        {
            // With no selection the clipboard is left unchanged.
            List<string> FilePath = GetSelectedStationPaths();
            if (FilePath == null)
            {
                return;
            }
            // The clipboard is emptied first, so it then holds only this view's format.
            Clipboard.Clear();
            Clipboard.SetData(sClipboardFormat, FilePath);
        }

        /// <summary>
        /// Builds the clipboard payload. Entry 0 is the network file path, followed by one file
        /// path per selected station, so two selected stations give three entries. Returns null for
        /// an empty selection or for a row without a station.
        /// </summary>
        protected List<string> GetSelectedStationPaths()
        {
            if (listView1.SelectedItems.Count == 0)
            {
                return null;
            }

            List<string> dataArgs = new List<string>();
            dataArgs.Add(Program.Network.FilePath);

            foreach (ListViewItem li in listView1.SelectedItems)
            {
                Network.Station station = (Network.Station)li.Tag;
                if (station == null)
                {
                    Program.Bug();
                    return null;
                }
                dataArgs.Add(station.FilePath);
            }

            return dataArgs;
        }

        protected void OnPaste(object sender, EventArgs e)
        {
            // On paste, update the SRIO
            if (!Program.MainForm.IsSPMOpen() || Program.MainForm.IsDeviceConfiguratorOpen())
            {
                // Paste only runs while IsSPMOpen is true and the device configurator is closed.
                // Otherwise it quietly does nothing.
                return;
            }

            // The cast gives null if the clipboard has no list in this format, and that is
            // reported as a bug.
            List<string> dataArgs = Clipboard.GetData(sClipboardFormat) as List<string>;
            if (dataArgs == null)
            {
                Program.Bug();
                return;
            }

            // Make sure there are no more than the maximum number of RIOs by the time we're done
            int iStations = Program.Network.Stations.Count + dataArgs.Count - 1;
            if (iStations > Network.MaxStations)
            {
                string s1 = getString("M006", "Cannot paste {0} RIOs. The maximum number of RIOs is {1}.");
                // The message shows only the number of stations, again without the path entry.
                string msg = string.Format(s1, dataArgs.Count - 1, Network.MaxStations);
                Program.MainForm.Error(msg);
                return;
            }

            // Disable multiple paste sequences
            if (bPasting)
            {
                // A second paste while one is running is reported on the status bar and ignored.
                string sError = getString("M007", "Error: Paste already in progress");
                Program.MainForm.StatusBarMessage(sError, true);
                return;
            }

            // The flag covers the whole copy, which runs synchronously inside DoPasteStations.
            bPasting = true;
            Action action = new Action();
            action.Command = SRIO.Action.Commands.PasteStation;
            action.Param1 = dataArgs;
            DoPasteStations(action);
            bPasting = false;
        }

        public bool DoPasteStations(object a)
        {
            // Paste a list of stations, first list element is outer folder path
            Action action = (Action)a;
            List<string> dataPaths = action.Param1 as List<string>;
            if (dataPaths == null || dataPaths.Count < 1)
            {
                return false;
            }

            // Get the name of the project we are copying. It's the first entry in the list.
            string sourceProjectPath = dataPaths[0];

            // The path entry is removed from the caller's list in place, so afterwards Param1
            // holds only station paths.
            dataPaths.RemoveAt(0);

            // Do Paste with Progress
            ProgressForm progress = null;
            // A progress window with a cancel option is shown for three or more stations. For one
            // or two, only the wait cursor is shown.
            if (dataPaths.Count > 2)
            {
                progress = new ProgressForm(Program.MainForm);
                string sTitle = getString("M008", "Copying RIOs");
                progress.Title = sTitle;
                progress.Maximum = dataPaths.Count;
            }
            else
            {
                Program.MainForm.Cursor = Cursors.WaitCursor;
            }
            // The main form is disabled during the copy and enabled again below, on every path
            // that reaches the end.
            Program.MainForm.Enabled = false;

            bool bUserCancelled = false;
            bool bDeviceErrors = false;
            int i;
            for (i = 0; i < dataPaths.Count; ++i)
            {
                string sNewProjectPath = dataPaths[i];

                if (progress != null)
                {
                    progress.Text2 = Path.GetFileNameWithoutExtension(sNewProjectPath);
                    // DoProgress returning false means the user cancelled. The loop stops before
                    // copying station i.
                    bUserCancelled = !progress.DoProgress(i);
                    if (bUserCancelled)
                    {
                        break;
                    }
                }

                // The first failed copy stops the loop. The stations already copied stay in the
                // network.
                bDeviceErrors = !Program.MainForm.CopyStation(sourceProjectPath, sNewProjectPath);
                if (bDeviceErrors)
                {
                    break;
                }
            }
            if (bDeviceErrors || bUserCancelled)
            {
                // After a cancel or failure, entries from index i onward are removed. The list
                // then holds only the stations copied before the stop. For example, with 5 paths
                // and a failure at i = 2, two entries remain.
                if (i < dataPaths.Count)
                {
                    dataPaths.RemoveRange(i, dataPaths.Count - i);
                }
            }
            
            // The network is validated even after a cancel or a failure, because some stations may
            // already have been copied.
            Program.MainForm.ValidateNetwork();
            
            // On full success the progress window shows a success message for Wait(1500) before it
            // closes.
            if (progress != null && !bUserCancelled && !bDeviceErrors)
            {
                progress.Text2 = getString("M009", "Copy Successful");
                progress.Wait(1500);
            }
            
            Program.MainForm.Enabled = true;
            if (progress != null)
            {
                progress.Close();
            }
            else
            {
                Program.MainForm.Cursor = Cursors.Default;
            }
            // Returns true whenever the list was valid, even if the copy was cancelled or failed
            // partway.
            return true;
        }

        protected bool UndoPasteStations(object a)
        {
            return false;
        }
        
        protected void OnContextMenuOpened(object sender, EventArgs e)
        {
            // Update the text and enabled state of all menu items
            for (int i = 0; i < contextMenuStrip1.Items.Count; ++i)
            {
                // Each item's name is used as the command ID for OnUpdateUI. Items it does not
                // recognize, such as idNewRIOStation and idCloneRIOStation, keep the text and
                // state the designer gave them.
                ToolStripItem menuItem = contextMenuStrip1.Items[i];
                string sText = null;
                bool bEnabled = false;
                bool bChecked = false;

                if (OnUpdateUI(menuItem.Name, ref sText, ref bEnabled, ref bChecked))
                {
                    // OnUpdateUI handles the ID and sets the text and enabled state as appropriate
                    if (sText != null)
                    {
                        // A null text means OnUpdateUI did not supply one, so the current text is
                        // kept.
                        menuItem.Text = sText;
                    }
                    menuItem.Enabled = bEnabled;
                }
            }
        }

        protected void OnUpdateEvent(object sender, UpdateEventArgs e)
        {
            // Keeps rows in step with changes made elsewhere. Only AddStation and SelectStation
            // move the focus and selection to the affected row.
            ListViewItem li = null;

            listView1.BeginUpdate();
            switch (e.Type)
            {
                case UpdateEventArgs.EventType.ModifyStation:
                case UpdateEventArgs.EventType.RenameStation:
                    // Station numbers, IDs and peripheral IDs can change across all stations, so
                    // every row is refreshed, not just the one that was edited.
                    li = FindStationItem(e.StationID);
                    if (li != null)
                    {
                        UpdateStation(li, e.StationID);
                        UpdateStationNumbersAndIDs();
                    }
                    break;

                case UpdateEventArgs.EventType.AddStation:
                    // The new row is appended at the end without sorting, because SortBy leaves no
                    // sorter assigned.
                    listView1.SelectedItems.Clear();
                    li = UpdateStation(null, e.StationID);
                    UpdateStationNumbersAndIDs();
                    break;

                case UpdateEventArgs.EventType.SelectStation:
                    // Selecting a station does not change any rows. It only moves the focus
                    // further down.
                    listView1.SelectedItems.Clear();
                    li = FindStationItem(e.StationID);
                    break;

                case UpdateEventArgs.EventType.DeleteStation:
                    // After the row is removed, the numbers in the remaining rows are rewritten,
                    // and the row that now has focus is selected.
                    listView1.SelectedItems.Clear();
                    li = FindStationItem(e.StationID);
                    if (li != null)
                    {
                        listView1.Items.Remove(li);
                        UpdateStationNumbersAndIDs();
                        if (listView1.FocusedItem != null)
                        {
                            listView1.FocusedItem.Selected = true;
                        }
                    }
                    break;

                case UpdateEventArgs.EventType.DeviceConfigChanged:
                    // The row is refreshed only while the station still exists in the network. A
                    // station that is gone is skipped quietly.
                    Network.Station station = Program.Network.FindStationID(e.StationID);
                    if (station != null)
                    {
                        li = FindStationItem(e.StationID);
                        if (li != null)
                        {
                            UpdateStation(li, e.StationID);
                        }
                    }
                    break;
            }
            // Focus and selection move only for add and select events, and only when the row was
            // found.
            if (li != null && (e.Type == UpdateEventArgs.EventType.AddStation || e.Type == UpdateEventArgs.EventType.SelectStation))
            {
                li.Selected = true;
                li.Focused = true;
                listView1.EnsureVisible(li.Index);
            }
            listView1.EndUpdate();
        }

        /// <summary>
        /// Writes every column of the row from the station currently in the network. With item
        /// null, a new row is appended. A station that cannot be found reports a bug and returns
        /// null.
        /// </summary>
        protected ListViewItem UpdateStation(ListViewItem item, int stationID)
        {
            Network.Station station = Program.Network.FindStationID(stationID);
            if (station == null)
            {
                // The station has been deleted
                Program.Bug();
                return null;
            }

            int i;
            if (item == null)
            {
                // A new row gets the button cell plus Count - 1 empty cells, 11 in total, so each
                // ColNum index exists before it is written.
                item = listView1.Items.Add("");         // 0
                for (i = 1; i < (int)ColNum.Count; ++i)
                {
                    item.SubItems.Add("");
                }
            }

            item.SubItems[(int)ColNum.Name].Text = station.StationName;
            item.SubItems[(int)ColNum.Adds].Text = station.Address;
            item.SubItems[(int)ColNum.Type].Text = station.DeviceType;
            
            string sa = "";
            // A null or empty description leaves the cell blank. Otherwise only the first line is
            // kept, as in InitializeView.
            if (!string.IsNullOrEmpty(station.Description))
            {
                i = station.Description.IndexOf('\n');
                sa = (i >= 0) ? station.Description.Substring(0, i) : station.Description;
            }
            item.SubItems[(int)ColNum.Desc].Text = sa;

            item.SubItems[(int)ColNum.Program].Text = station.HasProgram ? sYes : sNo;
            item.SubItems[(int)ColNum.Enable].Text = station.IsEnabled ? sYes : sNo;
            item.SubItems[(int)ColNum.StationNumber].Text = station.StationNumber.ToString();
            item.SubItems[(int)ColNum.StationID].Text = station.StationID.ToString();
            item.SubItems[(int)ColNum.PeripheralID].Text = Program.Network.GetPeripheralID(station.StationNumber);

            string sPath = LanverexLib.GetRelativePath(sDeviceDir, station.FilePath);
            item.SubItems[(int)ColNum.Path].Text = sPath;
            // Tag is set again so the row refers to the station object the network returned.
            item.Tag = station;
            
            // Redraw it
            listView1.Invalidate(item.Bounds);

            // The row's area is invalidated so that any change shows up in the owner-drawn row.
            return item;
        }
        
        /// <summary>
        /// Rewrites the number, ID and peripheral ID cells of every row from the station held in
        /// its Tag. Every row is expected to hold a station.
        /// </summary>
        public void UpdateStationNumbersAndIDs()
        {
            listView1.BeginUpdate();
            foreach (ListViewItem li in listView1.Items)
            {
                Network.Station station = (Network.Station)li.Tag;
                li.SubItems[(int)ColNum.StationNumber].Text = station.StationNumber.ToString();
                li.SubItems[(int)ColNum.StationID].Text = station.StationID.ToString();
                li.SubItems[(int)ColNum.PeripheralID].Text = Program.Network.GetPeripheralID(station.StationNumber);
            }
            listView1.EndUpdate();
        }        

        private void OnColumWidthChanging(object sender, ColumnWidthChangingEventArgs e)
        {
            // Disallow changing the width of the button column
            if (e.ColumnIndex == (int)ColNum.Button)
            {
                // The button column cannot be resized. Its width is pinned at buttonColumnWidth
                // and the resize cursor is reset.
                Cursor = Cursors.Default;
                e.NewWidth = buttonColumnWidth;
                e.Cancel = true;
            }
        }

        private void OnColumnReordered(object sender, ColumnReorderedEventArgs e)
        {
            // Disallow changing the column order of the button column
            if (e.OldDisplayIndex == 0 || e.NewDisplayIndex == 0)
            {
                // A move is refused if it starts or ends at display position 0, so the button
                // column always stays first.
                e.Cancel = true;
            }
        }

        protected void OnColumnWidthChanged(object sender, ColumnWidthChangedEventArgs e)
        {
            // Adjust the size of path column based on other column widths
            if (!bInitialized || bIgnoreColumnWidthChanged)
            {
                // Ignored before initialization and while this handler is setting the Path width
                // itself.
                return;
            }

            // Runs only once all 11 columns exist, so the Path index is valid.
            if (listView1.Columns.Count == (int)ColNum.Count)
            {
                bIgnoreColumnWidthChanged = true;
                ColumnHeader column = listView1.Columns[(int)ColNum.Path];
                // A collapsed Path column (width 0) stays collapsed. Any other width is reset to
                // -2, so the last column adjusts when others are resized.
                if (column.Width > 0)
                {
                    column.Width = -2;
                }
                bIgnoreColumnWidthChanged = false;
            }
        }

        protected void OnSizeChanged(object sender, EventArgs e)
        {
            // Adjust the size of path column based on other column widths
            if (bInitialized && listView1.Columns.Count == (int)ColNum.Count)
            {
                // On resize the Path column is reset the same way, so it follows the new control
                // width.
                ColumnHeader column = listView1.Columns[(int)ColNum.Path];
                if (column.Width != 0)
                {
                    // This check uses != 0, while the width handler uses > 0.
                    column.Width = -2;   // -1 = depends on the size of the item's content, -2 = depends on the size of the column header text.
                }
            }
        }

        /// <summary>
        /// Builds the drawing resources that DrawListViewItem reuses on every paint. It has to run
        /// before the first paint.
        /// </summary>
        protected void InitializeDrawing()
        {
            m_Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            m_BoldFont = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
  
            m_stringFormat = new StringFormat();
            // Cell text stays on one line and is cut off with an ellipsis when it is too wide.
            m_stringFormat.FormatFlags = StringFormatFlags.NoWrap;
            m_stringFormat.Trimming = StringTrimming.EllipsisCharacter;
            m_stringFormat.Alignment = StringAlignment.Near;

            // The grid pen uses the grid colour brush.
            m_GridPen = new Pen(m_GridColor);
        }

        protected void DrawColumnHeader(object sender, DrawListViewColumnHeaderEventArgs e)
        {
            // Headers use the default drawing, so only the rows are custom painted.
            e.DrawDefault = true;
        }

        protected void DrawListViewItem(object sender, DrawListViewItemEventArgs e)
        {
            // First sub item is different, otherwise adjacent sub items look identical
            ListViewItem item = e.Item;
            // Every row's Tag is expected to hold a station, because the read-only shading depends
            // on it.
            Network.Station station = (Network.Station)item.Tag;
            // Rows are shaded as read-only when either the station or the whole project is
            // read-only.
            bool bReadOnly = station.IsReadOnly || Program.Network.IsReadOnly;

            // The whole row rectangle is used below for the grid lines around the button cell.
            Rectangle bounds = item.Bounds;
            
            for (int n = 0; n < item.SubItems.Count; ++n)
            {
                ListViewItem.ListViewSubItem sub = item.SubItems[n];
                bool bSubItemIsSelected = (m_selectedSubItem != null && object.Equals(sub, m_selectedSubItem));

                // In WinForms the bounds of the first sub-item span the full row. The button
                // cell's width is therefore taken from its column width, not from sub.Bounds.
                if (n == (int)ColNum.Button)
                {

                    int x = listView1.Columns[(int)ColNum.Button].Width;
                    // The hovered button cell is filled plain light blue and not with the
                    // gradient.
                    if (bSubItemIsSelected)
                    {
                        Rectangle r = sub.Bounds;
                        Rectangle areaRect = new Rectangle(r.X, sub.Bounds.Y, x, sub.Bounds.Height - 1);

                        e.Graphics.FillRectangle(m_SelectedCellBackColor, areaRect);
                    }
                    else
                    {
                        Rectangle r = sub.Bounds;
                        Rectangle areaRect = new Rectangle(r.X, sub.Bounds.Y + 1, x, sub.Bounds.Height - 2);

                        // Draw the button area
                        Brush brush;
                        // The gradient is made for this exact rectangle on every paint, so it is
                        // disposed right after use.
                        if (item.Selected)
                        {
                            brush = new LinearGradientBrush(areaRect, Color.White, Color.DodgerBlue, LinearGradientMode.Vertical);
                        }
                        else
                        {
                            brush = new LinearGradientBrush(areaRect, Color.White, Color.LightGray, LinearGradientMode.Vertical);
                        }

                        e.Graphics.FillRectangle(brush, areaRect);
                        brush.Dispose();
                    }
                    
                    // We might forget which RIO is selected
                    if (item.Focused)
                    {
                        // The focused row gets image 25 of the list in its button cell, as a
                        // marker that stays visible even when the selection changes.
                        imageList1.Draw(e.Graphics, sub.Bounds.X + 4, sub.Bounds.Y + 1, 25);
                    }
                    // Grid lines around the button cell: the bottom line spans the whole row, and
                    // the left and right lines bound the button column.
                    e.Graphics.DrawLine(m_GridPen, bounds.X, bounds.Y + bounds.Height - 1, bounds.X + bounds.Width, bounds.Y + bounds.Height - 1);
                    e.Graphics.DrawLine(m_GridPen, bounds.X, bounds.Y, bounds.X, bounds.Y + bounds.Height - 1);     // left
                    e.Graphics.DrawLine(m_GridPen, bounds.X + x, bounds.Y, bounds.X + x, bounds.Y + bounds.Height - 1);     // right
                }
                else
                {
                    // The cell is filled one pixel in from its left edge, so the vertical grid
                    // lines drawn below are not painted over.
                    int x = sub.Bounds.Width;
                    Rectangle areaRect = new Rectangle(sub.Bounds.X + 1, sub.Bounds.Y, x - 1, sub.Bounds.Height - 1);

                    // Draw column entry background
                    if (item.Selected)
                    {
                        // When the list has lost focus, selected rows use a lighter blue so they
                        // can be told apart from the focused state.
                        e.Graphics.FillRectangle(listView1.Focused ? m_SelectedRowBackColor : m_SelectedNotFocusedBackColor, areaRect);
                    }
                    else
                    {
                        e.Graphics.FillRectangle(bReadOnly ? Brushes.Gainsboro : m_NormalBackColor, areaRect);
                    }

                    // Draw column entry text
                    Brush textColour = Brushes.Black;
                    // Make the text colour significant for reading
                    switch ((ColNum)n)
                    {
                        // Each column has a fixed text colour, and columns not listed stay black.
                        case ColNum.Name:
                            textColour = Brushes.Blue;
                            break;

                        case ColNum.Adds:
                            textColour = Brushes.DarkBlue;
                            break;

                        case ColNum.Type:
                            textColour = Brushes.Brown;
                            break;

                        case ColNum.Desc:
                            textColour = Brushes.Green;
                            break;

                        case ColNum.Path:
                            textColour = Brushes.Blue;
                            break;
                    }
                    // White text is used only on the highlight colour shown while the list has
                    // focus.
                    if (item.Selected && listView1.Focused)
                    {
                        textColour = Brushes.White;
                    }

                    // The text is inset 3 pixels from the left and 2 from the top of the filled
                    // area.
                    Rectangle r = new Rectangle(areaRect.X + 3, areaRect.Y + 2, areaRect.Width - 3, areaRect.Height);
                    e.Graphics.DrawString(sub.Text, m_Font, textColour, r, m_stringFormat);
                    r = sub.Bounds;
                    
                    // Vertical grid lines on both edges of every data cell.
                    e.Graphics.DrawLine(m_GridPen, r.X, r.Y, r.X, r.Y + r.Height - 1);
                    e.Graphics.DrawLine(m_GridPen, r.X + r.Width, r.Y, r.X + r.Width, r.Y + r.Height - 1);
                }
            }
        }

        //***********************************************

        protected ListViewItem FindStationItem(int stationID)
        {
            // Finds a row by scanning for the station ID and returns null if there is none. Every
            // row's Tag is expected to hold a station.
            foreach (ListViewItem li in listView1.Items)
            {
                Network.Station station = li.Tag as Network.Station;
                if (station.StationID == stationID)
                {
                    return li;
                }
            }
            return null;
        }

        public Network.Station SelectStationFromPath(string sPath)
        {
            // Find this station
            Network.Station station = Program.Network.FindStationPath(sPath);
            // The station is found by file path in the network, and then its row is selected
            // alone, focused and scrolled into view. Returns the station held in that row, or null
            // if there is no such station or row.
            if (station != null)
            {
                foreach (ListViewItem li in listView1.Items)
                {
                    Network.Station item = li.Tag as Network.Station;
                    if (station.StationID == item.StationID)
                    {
                        listView1.SelectedItems.Clear();
                        li.Selected = true;
                        li.Focused = true;
                        listView1.EnsureVisible(li.Index);
                        return item;
                    }
                }
            }
            return null;
        }

        private void OnMediaMapping(object sender, EventArgs e)
        {
            if (listView1.FocusedItem == null)
            {
                return;
            }

            // If the focused row holds no station, nothing happens.
            Network.Station station = listView1.FocusedItem.Tag as Network.Station;
            if (station == null)
            {
                return;
            }

            Program.MainForm.OnGotoMediaMapping(station);
        }

        private void OnHelpRequested(object sender, HelpEventArgs hlpevent)
        {
            Program.MainForm.ShowHelp("NetworkView");
            // Marking the request handled stops it from reaching parent controls once this view's
            // help topic is shown.
            hlpevent.Handled = true;
        }

        //***********************************************

        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// Designer fields. The menu item names double as the command IDs in OnUpdateUI, DoCommand
        /// and InitializeView.
        /// </summary>
        private ContextMenuStrip contextMenuStrip1;
        private ToolStripMenuItem idRIOProperties;
        private ToolStripMenuItem idDeviceConfigurator;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripMenuItem idNewRIOStation;
        private ToolStripMenuItem idCloneRIOStation;
        private ToolStripMenuItem idCopy;
        private ToolStripMenuItem idPaste;
        private ToolStripMenuItem idDelete;
        private ToolStripSeparator toolStripSeparator3;
        protected ImageList imageList1;
        private ListViewDoubleBuffered listView1;
        private ToolStripSeparator toolStripSeparator4;
        private ToolStripMenuItem idMediaMapping;
        private ToolStripMenuItem idImportRIO;

        protected override void Dispose(bool disposing)
        {
            // The context menu and image list were created with the components container, so
            // disposing the container disposes them too.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the context menu, image list and list view. OwnerDraw routes row painting to
        /// DrawListViewItem. The list's events are connected to the handlers above, and the image
        /// key names set here are the ones InitializeView looks up.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(NetworkView));
            this.contextMenuStrip1 = new ContextMenuStrip(this.components);
            this.idDeviceConfigurator = new ToolStripMenuItem();
            this.idMediaMapping = new ToolStripMenuItem();
            this.toolStripSeparator4 = new ToolStripSeparator();
            this.idNewRIOStation = new ToolStripMenuItem();
            this.idCloneRIOStation = new ToolStripMenuItem();
            this.idImportRIO = new ToolStripMenuItem();
            this.toolStripSeparator3 = new ToolStripSeparator();
            this.idCopy = new ToolStripMenuItem();
            this.idPaste = new ToolStripMenuItem();
            this.idDelete = new ToolStripMenuItem();
            this.toolStripSeparator1 = new ToolStripSeparator();
            this.idRIOProperties = new ToolStripMenuItem();
            this.imageList1 = new ImageList(this.components);
            this.listView1 = new ListViewDoubleBuffered();
            this.contextMenuStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.Items.AddRange(new ToolStripItem[] {
                this.idDeviceConfigurator,
                this.idMediaMapping,
                this.toolStripSeparator4,
                this.idNewRIOStation,
                this.idCloneRIOStation,
                this.idImportRIO,
                this.toolStripSeparator3,
                this.idCopy,
                this.idPaste,
                this.idDelete,
                this.toolStripSeparator1,
                this.idRIOProperties});
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            this.contextMenuStrip1.Size = new Size(230, 242);
            this.contextMenuStrip1.Opened += new EventHandler(this.OnContextMenuOpened);
            // 
            // idDeviceConfigurator
            // 
            this.idDeviceConfigurator.Name = "idDeviceConfigurator";
            this.idDeviceConfigurator.ShortcutKeys = Keys.Control | Keys.D;
            this.idDeviceConfigurator.Size = new Size(229, 22);
            this.idDeviceConfigurator.Text = "&Device Configurator";
            this.idDeviceConfigurator.Click += new EventHandler(this.OnDeviceConfigurator);
            // 
            // idMediaMapping
            // 
            this.idMediaMapping.Name = "idMediaMapping";
            this.idMediaMapping.ShortcutKeys = Keys.Control | Keys.G;
            this.idMediaMapping.Size = new Size(229, 22);
            this.idMediaMapping.Text = "&Goto Media Mapping";
            this.idMediaMapping.Click += new EventHandler(this.OnMediaMapping);
            // 
            // toolStripSeparator4
            // 
            this.toolStripSeparator4.Name = "toolStripSeparator4";
            this.toolStripSeparator4.Size = new Size(226, 6);
            // 
            // idNewRIOStation
            // 
            this.idNewRIOStation.Name = "idNewRIOStation";
            this.idNewRIOStation.ShortcutKeys = Keys.Control | Keys.N;
            this.idNewRIOStation.Size = new Size(229, 22);
            this.idNewRIOStation.Text = "&New RIO...";
            this.idNewRIOStation.Click += new EventHandler(this.OnNewStation);
            // 
            // idCloneRIOStation
            // 
            this.idCloneRIOStation.Name = "idCloneRIOStation";
            this.idCloneRIOStation.ShortcutKeys = Keys.Control | Keys.O;
            this.idCloneRIOStation.Size = new Size(229, 22);
            this.idCloneRIOStation.Text = "Cl&one RIO...";
            this.idCloneRIOStation.Visible = false;
            this.idCloneRIOStation.Click += new EventHandler(this.OnCloneStation);
            // 
            // idImportRIO
            // 
            this.idImportRIO.Name = "idImportRIO";
            this.idImportRIO.ShortcutKeys = Keys.Control | Keys.I;
            this.idImportRIO.Size = new Size(229, 22);
            this.idImportRIO.Text = "&Import RIO...";
            this.idImportRIO.Click += new EventHandler(this.OnImportRIO);
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            this.toolStripSeparator3.Size = new Size(226, 6);
            // 
            // idCopy
            // 
            this.idCopy.Name = "idCopy";
            this.idCopy.ShortcutKeys = Keys.Control | Keys.C;
            this.idCopy.Size = new Size(229, 22);
            this.idCopy.Text = "&Copy RIOs";
            this.idCopy.Click += new EventHandler(this.OnCopy);
            // 
            // idPaste
            // 
            this.idPaste.Name = "idPaste";
            this.idPaste.ShortcutKeys = Keys.Control | Keys.V;
            this.idPaste.Size = new Size(229, 22);
            this.idPaste.Text = "&Paste RIOs";
            this.idPaste.Click += new EventHandler(this.OnPaste);
            // 
            // idDelete
            // 
            this.idDelete.Name = "idDelete";
            this.idDelete.ShortcutKeys = Keys.Delete;
            this.idDelete.Size = new Size(229, 22);
            this.idDelete.Text = "D&elete RIOs...";
            this.idDelete.Click += new EventHandler(this.OnDeleteStations);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new Size(226, 6);
            // 
            // idRIOProperties
            // 
            this.idRIOProperties.Name = "idRIOProperties";
            this.idRIOProperties.ShortcutKeys = Keys.Alt | Keys.Return;
            this.idRIOProperties.Size = new Size(229, 22);
            this.idRIOProperties.Text = "&RIO Properties...";
            this.idRIOProperties.TextAlign = ContentAlignment.TopLeft;
            this.idRIOProperties.Click += new EventHandler(this.OnStationProperties);
            // 
            // imageList1
            // 
            this.imageList1.ImageStream = ((ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
            this.imageList1.TransparentColor = Color.Transparent;
            this.imageList1.Images.SetKeyName(0, "new");
            this.imageList1.Images.SetKeyName(1, "open");
            this.imageList1.Images.SetKeyName(2, "save");
            this.imageList1.Images.SetKeyName(3, "saveAll");
            this.imageList1.Images.SetKeyName(4, "cut");
            this.imageList1.Images.SetKeyName(5, "copy");
            this.imageList1.Images.SetKeyName(6, "paste");
            this.imageList1.Images.SetKeyName(7, "");
            this.imageList1.Images.SetKeyName(8, "");
            this.imageList1.Images.SetKeyName(9, "");
            this.imageList1.Images.SetKeyName(10, "");
            this.imageList1.Images.SetKeyName(11, "undo");
            this.imageList1.Images.SetKeyName(12, "redo");
            this.imageList1.Images.SetKeyName(13, "");
            this.imageList1.Images.SetKeyName(14, "exclamation");
            this.imageList1.Images.SetKeyName(15, "");
            this.imageList1.Images.SetKeyName(16, "");
            this.imageList1.Images.SetKeyName(17, "");
            this.imageList1.Images.SetKeyName(18, "");
            this.imageList1.Images.SetKeyName(19, "deviceConfigurator");
            this.imageList1.Images.SetKeyName(20, "properties");
            this.imageList1.Images.SetKeyName(21, "messages");
            this.imageList1.Images.SetKeyName(22, "ChangeType.ico");
            this.imageList1.Images.SetKeyName(23, "ChangeDeviceType.ico");
            this.imageList1.Images.SetKeyName(24, "projectManager");
            this.imageList1.Images.SetKeyName(25, "Icon1.ico");
            // 
            // listView1
            // 
            this.listView1.AllowColumnReorder = true;
            this.listView1.ContextMenuStrip = this.contextMenuStrip1;
            this.listView1.Dock = DockStyle.Fill;
            this.listView1.Font = new Font("Microsoft Sans Serif", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.listView1.FullRowSelect = true;
            this.listView1.Location = new Point(0, 0);
            this.listView1.Name = "listView1";
            this.listView1.OwnerDraw = true;
            this.listView1.ShowItemToolTips = true;
            this.listView1.Size = new Size(150, 150);
            this.listView1.TabIndex = 1;
            this.listView1.UseCompatibleStateImageBehavior = false;
            this.listView1.View = View.Details;
            this.listView1.DrawColumnHeader += new DrawListViewColumnHeaderEventHandler(this.DrawColumnHeader);
            this.listView1.DrawItem += new DrawListViewItemEventHandler(this.DrawListViewItem);
            this.listView1.ColumnWidthChanged += new ColumnWidthChangedEventHandler(this.OnColumnWidthChanged);
            this.listView1.ItemMouseHover += new ListViewItemMouseHoverEventHandler(this.OnItemMouseHover);
            this.listView1.SizeChanged += new EventHandler(this.OnSizeChanged);
            this.listView1.DoubleClick += new EventHandler(this.OnDoubleClick);
            this.listView1.MouseUp += new MouseEventHandler(this.OnMouseUp);
            this.listView1.ColumnClick += new ColumnClickEventHandler(this.OnColumnClick);
            this.listView1.MouseMove += new MouseEventHandler(this.OnMouseMove);
            this.listView1.MouseDown += new MouseEventHandler(this.OnMouseDown);
            this.listView1.ColumnReordered += new ColumnReorderedEventHandler(this.OnColumnReordered);
            this.listView1.ColumnWidthChanging += new ColumnWidthChangingEventHandler(this.OnColumWidthChanging);
            this.listView1.KeyDown += new KeyEventHandler(this.OnKeyDown);
            this.listView1.HelpRequested += new HelpEventHandler(this.OnHelpRequested);
            this.listView1.MouseLeave += new EventHandler(this.OnMouseLeave);
            // 
            // NetworkView
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.listView1);
            this.Name = "NetworkView";
            this.contextMenuStrip1.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
