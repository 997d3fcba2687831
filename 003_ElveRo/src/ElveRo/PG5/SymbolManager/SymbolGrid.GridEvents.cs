/*
 * Wires the Syncfusion grid gdbSyms, its model, the undo/redo symbol tables and the toolbar to
 * this control's handlers, then handles editing, current-cell movement, click activation, tooltips
 * and status-bar messages. Clicks and cell moves share the remembered cell m_cc, which decides
 * whether a click opens the editor at once. For column 2, activation is deferred through
 * BeginInvoke, and a synthetic mouse click then places the caret in the text box editor. Hover
 * builds tooltip text from the SymbolTable and DBElementTable rows, and TooltipTimer shows it
 * after a delay. Clicks also show the current row's entry from SymbolErrorTable in the status bar.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Text;
using System.Timers;
using System.Windows.Forms;
using Syncfusion.Drawing;
using Syncfusion.Styles;
using Syncfusion.Windows.Forms.Grid;
using Syncfusion.Windows.Forms.Grid.Grouping;
using Syncfusion.Windows.Forms.Tools;
using ComboBox = System.Windows.Forms.ComboBox;
namespace ElveRo.PG5.SymbolManager {
    /// <summary>
    /// Symbol Grid User Control.
    /// </summary>
    public partial class SymbolGrid : UserControl {
        #region Initializing, disposing...
        /// <summary>
        /// m_bInited makes the subscriptions happen once per control. A second pass would attach
        /// every handler again, and each event would then run its handler twice.
        /// </summary>
        private void ConnectToGridEvents() {
            if (!m_bInited) {
                m_bInited = true;

                // *** Events that are safe to connect to the grid itself
                gdbSyms.DrawCellDisplayText += DrawCellDisplayText;
                gdbSyms.CellDrawn += GridCellDrawn;
                gdbSyms.Deactivated += gdbSyms_Deactivated;
                gdbSyms.QueryAllowDragColumnHeader += gdbSyms_QueryAllowDragColumnHeader;
                gdbSyms.QueryCanOleDragRange += gdbSyms_QueryCanOleDragRange;
                gdbSyms.Model.QueryCellInfo += ModelQueryCellInfo;
                gdbSyms.CellButtonClicked += GridCellButtonClicked;
                gdbSyms.CellMouseHover += gdbSyms_CellMouseHover;

                // *** Events which I want to handle differently
                gdbSyms.PrepareViewStyleInfo += gdbSyms_PrepareViewStyleInfo;
                gdbSyms.Model.CellsChanged += OnModelCellsChanged;
                gdbSyms.Model.CellsChanging += Model_CellsChanging;
                gdbSyms.SortColumnHandlerEvent += gdbSyms_SortColumnHandlerEvent;
                gdbSyms.Model.QueryCoveredRange += ModelQueryCoveredRange;
                gdbSyms.RowExpanded += OnRowExpanded;
                gdbSyms.DragOver += OnDragOver;
                gdbSyms.DragDrop += OnDragDrop;
                gdbSyms.DragEnter += OnDragEnter;
                gdbSyms.DragLeave += OnDragLeave;
                gdbSyms.Model.QueryDragDropMoveClearCells += Model_QueryDragDropMoveClearCells;
                gdbSyms.Model.ClipboardCopy += OnModelClipboardCopy;
                gdbSyms.Model.ClipboardPaste += OnModelClipboardPaste;
                gdbSyms.DoubleClick += gdbSyms_DoubleClick;
                gdbSyms.CurrentCellKeyPress += gdbSyms_CurrentCellKeyPress;
                gdbSyms.CurrentCellControlKeyMessage += gdbSyms_CurrentCellControlKeyMessage;
                gdbSyms.MouseMove += gdbSyms_MouseMove;
                gdbSyms.MouseUp += gdbSyms_MouseUp;
                gdbSyms.MouseLeave += gdbSyms_MouseLeave;
                gdbSyms.Model.SelectionChanged += OnModelSelectionChanged;
                gdbSyms.Model.SelectionChanging += OnModelSelectionChanging;
                gdbSyms.RowsDeleting += gdbSyms_RowsDeleting;
                gdbSyms.RowsMoved += OnRowsMoved;
                gdbSyms.RowsAdded += OnRowsAdded;
                gdbSyms.SizeChanged += gdbSyms_SizeChanged;
                gdbSyms.Move += gdbSyms_Move;
                gdbSyms.Model.ColsMoving += Model_ColsMoving;
                gdbSyms.Model.ColsMoved += Model_ColsMoved;


                // *** Events that I want to handle in this class
                gdbSyms.KeyDown += OnKeyDown;
                gdbSyms.KeyPress += OnKeyPress;
                gdbSyms.CurrentCellKeyDown += OnCurrentCellKeyDown;
                gdbSyms.MouseDown += OnMouseDown;
                
                // Adding, deleting and clearing rows in the undo and redo tables are watched as
                // well as the grid, so handlers elsewhere can follow changes to both history
                // stacks.
                m_Symbols.UndoSymTable.TableNewRow += UndoSymTable_TableNewRow;
                m_Symbols.RedoSymTable.TableNewRow += RedoSymTable_TableNewRow;
                m_Symbols.UndoSymTable.RowDeleted += UndoSymTable_RowDeleted;
                m_Symbols.RedoSymTable.RowDeleted += RedoSymTable_RowDeleted;
                m_Symbols.UndoSymTable.TableCleared += UndoSymTable_TableCleared;
                m_Symbols.RedoSymTable.TableCleared += RedoSymTable_TableCleared;
                gdbSyms.ResizingColumns += gdbSyms_ResizingColumns;

                gdbSyms.Model.ColWidthsChanged += Model_ColWidthsChanged;
                gdbSyms.Model.ColsHidden += Model_ColsHidden;
                gdbSyms.Model.ColsHiding += Model_ColsHiding;

                Resize += SymbolGrid_Resize;

                // To prevent changes from being discarded when switching back and forth between tabs
                gdbSyms.CurrentCellControlGotFocus += gdbSyms_CurrentCellControlGotFocus;
                gdbSyms.CurrentCellStartEditing += gdbSyms_CurrentCellStartEditing;
                gdbSyms.CurrentCellEditingComplete += gdbSyms_CurrentCellEditingComplete;
                gdbSyms.CurrentCellControlLostFocus += gdbSyms_CurrentCellControlLostFocus;

                tbAdvanced.DropDownOpened += tbAdvanced_DropDownOpened;
                gdbSyms.CurrentCellActivating += gdbSyms_CurrentCellActivating;
                gdbSyms.RowCollapsing += gdbSyms_RowCollapsing;
                gdbSyms.CellClick += gdbSyms_CellClick;
                gdbSyms.CellDoubleClick += gdbSyms_CellDoubleClick;
                gdbSyms.ScrollbarsVisibleChanged += gdbSyms_ScrollbarsVisibleChanged;
                gdbSyms.CurrentCellShowingDropDown += gdbSyms_CurrentCellShowingDropDown;
                gdbSyms.CurrentCellMoved += gdbSyms_CurrentCellMoved;
                gdbSyms.CurrentCellMoveFailed += gdbSyms_CurrentCellMoveFailed;
                gdbSyms.CurrentCellMoving += gdbSyms_CurrentCellMoving;
            }
        }

        /// <summary>
        /// Commits the edit only when the grid's current cell is editing and m_bCellEditing is also
        /// set. CurrentCell.EndEdit ends the cell edit, and Binder.EndEdit then pushes the value
        /// into the bound data. BeginUpdate and EndUpdate wrap both calls so the grid repaints
        /// once, through Invalidate.
        /// </summary>
        void gdbSyms_CurrentCellControlLostFocus(object sender, ControlEventArgs e) {
            if (GetGrid().CurrentCell != null && GetGrid().CurrentCell.IsEditing == true && m_bCellEditing) {
                GetGrid().BeginUpdate();
                GetGrid().CurrentCell.EndEdit();
                GetGrid().Binder.EndEdit();
                GetGrid().EndUpdate();
                GetGrid().Invalidate();
            }
        }
        #endregion

        /// <summary>
        /// Only moves out of the Type or ScopeID column are checked, and only when the target is
        /// column 0. Their pending value is confirmed first. If ConfirmChanges throws, the move is
        /// redirected to column 2 instead of leaving a bad value behind. The check iField &gt; 0
        /// leaves field 0 out, so that field never gets this treatment.
        /// </summary>
        void gdbSyms_CurrentCellMoving(object sender, GridCurrentCellMovingEventArgs e) {
            int iField = gdbSyms.Binder.ColIndexToField(gdbSyms.CurrentCell.ColIndex);
            string fieldName = "";
            if (iField > 0 && iField < gdbSyms.GridBoundColumns.Count)
                fieldName = gdbSyms.GridBoundColumns[iField].MappingName;
            if (fieldName == "Type" || fieldName == "ScopeID") {
                if (e.ColIndex == 0) {
                    try {
                        gdbSyms.CurrentCell.ConfirmChanges();
                    } catch {
                        e.ColIndex = 2;
                    }
                }
            }
        }

        void gdbSyms_CurrentCellMoveFailed(object sender, GridCurrentCellMoveFailedEventArgs e) {
        }

        void gdbSyms_Move(object sender, EventArgs e) {
        }

        /// <summary>
        /// Records the new current cell in m_cc unless selection changes are being ignored or the
        /// move came from a cell click (m_bCellClickMoved). The click flag is reset after every
        /// move it covers, so it affects only one move.
        /// </summary>
        void gdbSyms_CurrentCellMoved(object sender, GridCurrentCellMovedEventArgs e) {
            if (!gdbSyms.m_bIgnoreSelChange) {
                if (!gdbSyms.m_bCellClickMoved) {
                    m_cc.X = gdbSyms.CurrentCell.ColIndex;
                    m_cc.Y = gdbSyms.CurrentCell.RowIndex;
                }
                gdbSyms.m_bCellClickMoved = false;
            }
        }

        void gdbSyms_CurrentCellShowingDropDown(object sender, GridCurrentCellShowingDropDownEventArgs e) {
        }


        void gdbSyms_ScrollbarsVisibleChanged(object sender, EventArgs e) {
        }

        private void gdbSyms_CellMouseHover(object sender, GridCellMouseEventArgs e) {
            ShowTooltipInfo(e.RowIndex, e.ColIndex);
        }

        /// <summary>
        /// BeginInvoke runs DisplayTooltip on the thread that owns this control. The timer is
        /// stopped so the tooltip is shown once per hover start and not again on each interval.
        /// </summary>
        void TooltipTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e) {
            BeginInvoke(new MethodInvoker(DisplayTooltip));
            TooltipTimer.Stop();
        }

        void DisplayTooltip() {
            if (spToolTip != null) {
                spToolTip.Show(ttCellInfo, Cursor.Position);
            }
        }

        /// <summary>
        /// The tooltip is rebuilt only when none is visible or the pointer has moved to another
        /// cell, so repeated hover events over one cell do no work. The body starts with the cell
        /// text when it is clipped. For non-group symbols in the Expression column whose ScopeID is
        /// not 2, a header with the type and full name is added. DB types also get their size and
        /// element lines, and TEXT types get their initial value. A non-empty body arms
        /// TooltipTimer, and an empty one hides any tooltip.
        /// </summary>
        private void ShowTooltipInfo(int eRowIndex, int eColIndex) {
            if (!m_bTooltipVisible || m_iHoverRow != eRowIndex || m_iHoverCol != eColIndex) {
                m_iHoverRow = eRowIndex;
                m_iHoverCol = eColIndex;
                TooltipTimer.Stop();

                DataRow dr = gdbSyms.GetDataRow(m_iHoverRow);
                if (dr != null) {
                    StringBuilder body = new StringBuilder();
                    Graphics g = CreateGraphics();
                    GridStyleInfo style = gdbSyms[m_iHoverRow, m_iHoverCol];
                    // Cell text is added only when it does not fit. For example, a column 100 wide
                    // with margins of 2 and 2 leaves 96, so text measuring 120 is added and text
                    // measuring 80 is not.
                    if (gdbSyms.Model.ColWidths[m_iHoverCol] - style.TextMargins.Left - style.TextMargins.Right < g.MeasureString(style.Text, style.GdipFont).Width)
                        body.Append(style.Text);
                    g.Dispose();
                    string header = string.Empty;
                    string fieldName = string.Empty;
                    int iField = gdbSyms.Binder.ColIndexToField(m_iHoverCol);
                    if (iField > -1 && gdbSyms.GridBoundColumns.Count > iField)
                        fieldName = gdbSyms.GridBoundColumns[iField].MappingName;
                    // GROUP rows get no header, no symbol details and no line limit. Only the
                    // clipped cell text and the 200-character cap apply to them.
                    if (dr["Type"].ToString() != "GROUP") {
                        DataRow drr = m_Symbols.SymbolTable.FindByID((int)dr["ID"]);
                        if (drr != null && fieldName == "Expression") {
                             
                            if ((int)dr["ScopeID"] != 2) {
                                header = string.Format("{0} {1}", dr["Type"].ToString(), drr["FullName"].ToString());
                                // The size is shown only when it is not -1. Each DBElementTable
                                // row belonging to the symbol adds one tab-separated line with its
                                // index, init value and comment.
                                if (dr["Type"].ToString() == "DB" || dr["Type"].ToString() == "DB RAM") {
                                    if (drr["Size"].ToString() != "-1") {
                                        header = string.Format("{0} {1} [{2}]", dr["Type"].ToString(), drr["FullName"].ToString(), drr["Size"].ToString());
                                        string expr = string.Format("SymbolID = {0}", drr["ID"].ToString());
                                        DataRow[] drri = m_Symbols.DBElementTable.Select(expr);
                                        if (drri.Length > 0) {
                                            if (body.Length > 0) body.AppendLine();
                                            foreach (DataRow dri in drri) {
                                                body.AppendFormat("{0}\t{1}\t{2}\n", dri["Index"].ToString(), dri["InitValue"].ToString(), dri["Comment"].ToString());
                                            }
                                        }
                                    }
                                } else if (dr["Type"].ToString() == "TEXT" || dr["Type"].ToString() == "TEXT RAM") {
                                    if (drr["Size"].ToString() != "-1" && drr["InitValue"].ToString().Length > 0) {
                                        if (body.Length > 0) body.AppendLine();
                                        body.AppendFormat("{0}\n", drr["InitValue"].ToString());
                                    }
                                }
                            }
                        }

                        string bodies = body.ToString();
                        // Keeps at most five lines when more text follows. The search starts at
                        // index+1, so the i-th pass finds the next newline. If the fifth newline
                        // is found and is not the last character, the text is cut just after it
                        // and "..." is appended. A body that ends at its fifth newline stays as it
                        // is.
                        if (bodies.Length > 1) {
                            int index = 0;
                            for (int i = 0; i < 5; i++) {
                                index = bodies.IndexOf('\n', index + 1);
                                if (index == -1 || index == bodies.Length - 1) break;
                                if (i == 4) {
                                    body.Length = index + 1;
                                    body.Append("...");
                                }
                            }
                        }
                    }
                    // The overall cap applies to every row. A body of 250 characters becomes its
                    // first 200 plus "...", so 203 characters in total.
                    if (body.Length > 200) {
                        body.Length = 200;
                        body.Append("...");
                    }
                    ttCellInfo.Header.Text = header;
                    ttCellInfo.Body.Text = body.ToString();
                    if (!String.IsNullOrEmpty(ttCellInfo.Body.Text)) {
                        if (spToolTip == null) spToolTip = new SuperToolTip();
                        spToolTip.SetToolTip(this, ttCellInfo);
                        TooltipTimer.Start();
                        m_bTooltipVisible = true;
                    } else {
                        if (spToolTip != null) {
                            spToolTip.SetToolTip(this, null);
                            spToolTip.Hide();
                        }
                        m_bTooltipVisible = false;
                    }
                }
            }
        }

        /// <summary>
        /// The SuperToolTip is hidden and dropped, and m_bTooltipVisible is cleared. Hovering back
        /// over the same cell then rebuilds the tooltip and creates a new instance.
        /// </summary>
        private void gdbSyms_MouseLeave(object sender, EventArgs e) {
            if (spToolTip != null) {
                spToolTip.Hide();
                spToolTip = null;
            }
            m_bTooltipVisible = false;
        }

        /// <summary>
        /// Supplies the drag data as plain text built from the dragged ranges by the model's text
        /// exchange. The counts are set to -1, and Handled and Result are both set so the grid uses
        /// this object as given.
        /// </summary>
        private void Model_QueryOleDataSourceData(object sender, GridQueryOleDataSourceDataEventArgs e) {
            e.ColCount = -1;
            e.RowCount = -1;
            int iStartOfClipRow;
            int iStartOfClipCol;
            string s;
            gdbSyms.Model.TextDataExchange.CopyTextToBuffer(out s, e.RangeList, out iStartOfClipRow, out iStartOfClipCol);
            e.DataObject.SetData(s);
            e.Handled = true;
            e.Result = true;
        }

        /// <summary>
        /// Left and Right arrows inside the cell editor are marked handled with a false result, and
        /// the method returns at once. Escape is marked handled only when the autocomplete list lb
        /// exists and is visible, after closing it. Otherwise Escape keeps its normal behaviour.
        /// </summary>
        private void gdbSyms_CurrentCellControlKeyMessage(object sender, GridCurrentCellControlKeyMessageEventArgs e) {
            Keys kCode = ((Keys)e.Msg.WParam.ToInt32()) & Keys.KeyCode;
            if (kCode == Keys.Left || kCode == Keys.Right) {
                e.Handled = true;
                e.Result = false;
                return;
            } else {
                if (kCode == Keys.Escape) {
                    if (lb != null) {
                        if (lb.Visible) {
                            CloseAutoCompleteBox();
                            e.Handled = true;
                        }
                    }
                }
            }

        }

        private void Model_CellsChanging(object sender, GridCellsChangingEventArgs e) {

        }

        /// <summary>
        /// A click on the cell already recorded in m_cc activates it with its text selected. A
        /// click on any other cell only makes it current, and a double-click is then needed to edit
        /// it. m_cc is updated afterwards, so the next click is compared against this one.
        /// </summary>
        private void gdbSyms_CellClick(object sender, GridCellClickEventArgs e) {
            m_bHideDropDown = true;
            if (e.ColIndex == m_cc.X && e.RowIndex == m_cc.Y)
                gdbSyms.Model.Options.ActivateCurrentCellBehavior = GridCellActivateAction.SetCurrent | GridCellActivateAction.SelectAll;
            else
                gdbSyms.Model.Options.ActivateCurrentCellBehavior = GridCellActivateAction.DblClickOnCell;
            m_cc.X = gdbSyms.CurrentCell.ColIndex;
            m_cc.Y = gdbSyms.CurrentCell.RowIndex;

            // For column 2 with a bound record, the click is cancelled and replayed later by
            // DelayedClick. lastcell keeps the row in X and the column in Y, the reverse of m_cc.
            // A repeated click on the same cell first moves to row 1, column 2 and then back, to
            // force the cell to be activated again.
            if (e.ColIndex == 2) {
                if (gdbSyms.Model.Options.ActivateCurrentCellBehavior == (GridCellActivateAction.SetCurrent | GridCellActivateAction.SelectAll) || gdbSyms.Model.Options.ActivateCurrentCellBehavior == GridCellActivateAction.SetCurrent) {
                    GridBoundRecordState rs = gdbSyms.Binder.GetRecordStateAtRowIndex(e.RowIndex);
                    if (rs != null) {
                        if (e.ColIndex == lastcell.Y && e.RowIndex == lastcell.X) {
                            gdbSyms.CurrentCell.MoveTo(1, 2);
                            gdbSyms.CurrentCell.MoveTo(e.RowIndex, e.ColIndex, GridSetCurrentCellOptions.ScrollInView);
                        } else {
                            lastcell.X = e.RowIndex;
                            lastcell.Y = e.ColIndex;
                        }

                        gdbSyms.BeginInvoke(new DelayClickInvoker(DelayedClick), e);
                        e.Cancel = true;
                    }
                }
            }

            // When errors exist, the current row is matched to SymbolErrorTable by SymbolID. Group
            // rows use GROUP_OFFSET plus GrID, so GrID 3 looks up GROUP_OFFSET + 3. A match shows
            // its message from the language manager. If the looked-up text equals the raw ErrorID,
            // only the ErrorMessage is shown. With no language manager, the status bar is left
            // unchanged. Every other path shows READY.
            if (m_Symbols.SymbolErrorTable.Rows.Count > 0) {
                DataRow dr = gdbSyms.GetDataRow(gdbSyms.CurrentCell.RowIndex);
                if (dr != null) {
                    string type = dr["Type"].ToString();
                    string ss;
                    if (type == "GROUP") {
                        ss = string.Format("SymbolID = {0}", (ElveRo.PG5.SymbolDB.Symbols.GROUP_OFFSET + (int)dr["GrID"]).ToString());
                    } else {
                        ss = string.Format("SymbolID = {0}", dr["ID"].ToString());
                    }
                    DataRow[] drr = m_Symbols.SymbolErrorTable.Select(ss);
                    if (drr != null && drr.Length > 0) {
                        DataRow arg = drr[0];
                        ElveRo.PG5.LanguageManagement.LanguageManager lm = m_Symbols.m_languageManager;
                        // When the symbols object has no language manager, the one on the data set
                        // returned by m_DB is used instead.
                        if (lm == null && m_DB.GetDataSet() != null) lm = ((ElveRo.PG5.SymbolDB.Symbols)m_DB.GetDataSet()).m_languageManager;
                        if (lm != null) {
                            string desc = lm.GetMessage($"@{arg["ErrorID"].ToString()}");
                            if (String.Compare(desc, arg["ErrorID"].ToString(), StringComparison.OrdinalIgnoreCase) == 0) desc = "{0}";
                            m_DB.SendToStatusBar(string.Format(desc, arg["ErrorMessage"].ToString()), true);
                            return; // No process update to status bar
                        }
                    } else {
                        m_DB.SendToStatusBar("READY", false);
                        return;
                    }
                } else {
                    m_DB.SendToStatusBar("READY", false);
                    return;
                }
            } else {
                m_DB.SendToStatusBar("READY", false);
            }
        }

        /// <summary>
        /// Lets the click arguments travel through BeginInvoke, so DelayedClick runs after the
        /// current click handler has returned.
        /// </summary>
        delegate void DelayClickInvoker(GridCellClickEventArgs clickEventArgs);
        /// <summary>
        /// Clears the selection and moves to the clicked cell. Application.DoEvents then lets the
        /// grid finish activating the cell's text box before the click position is mapped. The
        /// mouse location is converted from grid to screen to text-box coordinates and shifted 15
        /// pixels left, and a synthetic left click there places the caret.
        /// </summary>
        private void DelayedClick(GridCellClickEventArgs clickEventArgs) {
            gdbSyms.Selections.Clear();
            gdbSyms.CurrentCell.MoveTo(clickEventArgs.RowIndex, clickEventArgs.ColIndex, GridSetCurrentCellOptions.ScrollInView);
            Application.DoEvents();
            Point mp = gdbSyms.PointToScreen(clickEventArgs.MouseEventArgs.Location);
            GridTextBoxControl txt = gdbSyms.CellRenderers[GridCellType].Control as GridTextBoxControl;
            mp = txt.PointToClient(mp);
            mp.X -= 15;
            ActiveXSnapshot.FakeLeftMouseClick(txt, mp);

        }

        /// <summary>
        /// Outside the Type and ScopeID fields, a double-click past the first row and column is
        /// forwarded to the cell editor. The mouse point is made relative to the cell's text area:
        /// cell origin plus text margins. For example, a cell at (200,40) with margins of 3 left
        /// and 2 top, clicked at (230,50), sends (27,8). Column 2 also queues DelayedClick and sets
        /// m_bFakeClick.
        /// </summary>
        private void gdbSyms_CellDoubleClick(object sender, GridCellClickEventArgs e) {
            int iField = gdbSyms.Binder.ColIndexToField(e.ColIndex);
            string fieldName = "";
            if (iField > 0)
                fieldName = gdbSyms.GridBoundColumns[iField].MappingName;
            if (fieldName != "Type" && fieldName != "ScopeID") {
                GridCurrentCell cc = gdbSyms.CurrentCell;
                if (cc != null && cc.Renderer != null && cc.RowIndex > 1 && e.ColIndex > 1) {
                    Point laOffs = gdbSyms.ViewLayout.RowColToPoint(cc.RowIndex, cc.ColIndex, false);
                    GridStyleInfo style = gdbSyms[cc.RowIndex, cc.ColIndex];
                    laOffs.X += style.TextMargins.Left;
                    laOffs.Y += style.TextMargins.Top;
                    Point mp = new Point(e.MouseEventArgs.X - laOffs.X, e.MouseEventArgs.Y - laOffs.Y);
                    ActiveXSnapshot.FakeLeftMouseClick(cc.Renderer.Control, mp);
                    if (e.ColIndex == 2) {
                        gdbSyms.BeginInvoke(new DelayClickInvoker(DelayedClick), e);
                        m_bFakeClick = true;
                    }
                }
            }
        }

        /// <summary>
        /// Every row-deletion request raised by the grid is cancelled here, whatever rows it
        /// covers.
        /// </summary>
        private void gdbSyms_RowsDeleting(object sender, GridRowRangeEventArgs e) {
            e.Cancel = true;
        }
    }
}
