/*
 * Runs a dialog that edits the element list of one DB symbol. Init copies that symbol's rows from
 * the shared Symbols data set into a private DBSet table, and the grid is bound to that table.
 * Every edit, paste, import, upload or Create works only on this private copy. btOK checks the
 * copy with CheckDBItems, compares it with the stored rows and, only when something differs,
 * replaces the symbol's DBElementTable rows and calls UpdateDBItems. When the dialog is online,
 * the EditData object reads or writes single items or the whole DB at DBAddress. Init must run
 * before the form is used, because handlers rely on the data set and language manager it sets.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;
using CellButtons;
using ExcelLikeUI;
using ElveRo.PG5.HelpManagement;
using ElveRo.PG5.LanguageManagement;
using ElveRo.PG5.SymbolDB;
using ElveRo.PG5.SymbolManager.Properties;
using Syncfusion.Windows.Forms;
using Syncfusion.Windows.Forms.Grid;
using Syncfusion.Windows.Forms.Tools;

namespace ElveRo.PG5.SymbolManager
{
	public class DBEditDlg : Form
	{
		/// <summary>
		/// Raised with the symbol ID and this dialog when the dialog closes; the m_bClose guard
		/// means a single close raises it only once.
		/// </summary>
		public event CloseDlgDelegate CloseEvent;

		public Symbols SymDataSet
		{
			get
			{
				return this.m_SymDataSet;
			}
			set
			{
				this.m_SymDataSet = value;
			}
		}

		public bool IsOnline
		{
			get
			{
				return this.m_bIsOnline;
			}
			set
			{
				this.m_bIsOnline = value;
			}
		}

		/// <summary>
		/// Creates the language manager on first use and reuses it afterwards, then translates the
		/// controls and the column headers. Most handlers call languageManager, so this has to run
		/// (Init does it) before they fire.
		/// </summary>
		public void SetLanguage()
		{
			if (this.languageManager == null)
			{
				this.languageManager = new LanguageManager(this);
			}
			this.languageManager.SetControlLanguage(this);
			this.SetColumnHeaderText();
		}

		public void SetColumnHeaderText()
		{
			GridBoundColumnsCollection internalColumns = this.gridDB.Binder.InternalColumns;
			foreach (GridBoundColumn gridBoundColumn in internalColumns)
			{
				string message = this.languageManager.GetMessage("@colDB" + gridBoundColumn.MappingName);
				gridBoundColumn.HeaderText = message;
			}
		}

		/// <summary>
		/// Keeps only the first error per key; a later error for the same index is dropped, so the
		/// icon and tip show the first problem found.
		/// </summary>
		private void AddError(string p_iRowIndex, string p_sError)
		{
			if (!this.m_htErrors.ContainsKey(p_iRowIndex))
			{
				this.m_htErrors.Add(p_iRowIndex, p_sError);
			}
		}

		private void ClearErrors()
		{
			this.m_htErrors.Clear();
		}

		/// <summary>
		/// Wires the grid events, lays out the bound columns and restores the saved column widths.
		/// Only Init loads data. Column 0 is hidden, and the grid's own undo stack is turned off.
		/// </summary>
		public DBEditDlg(bool bOnline)
		{
			this.InitializeComponent();
			// Registers the "EllipsisText" cell type that the Up, Down, Get and Set columns use
			// further down.
			this.gridDB.Model.CellModels.Add("EllipsisText", new EllipsisCellModel(this.gridDB.Model));
			this.m_bIsOnline = bOnline;
			// The grid shows the private DBSet table, not the shared data set, so edits stay local
			// until btOK copies them back.
			this.gridDB.DataSource = this.m_dbs.DBTable;
			this.gridDB.Model.QueryCellInfo +=  this.Model_QueryCellInfo;
			this.gridDB.Model.CellsChanged +=  this.Model_CellsChanged;
			this.gridDB.Model.CellsChanging +=  this.Model_CellsChanging;
			this.gridDB.RowsDeleting +=  this.gridDB_RowsDeleting;
			this.gridDB.Resize +=  this.gridDB_Resize;
			base.Load +=  this.DBEditDlg_Load;
			base.FormClosing +=  this.OnFormClosing;
			this.gridDB.AllowDrop = true;
			this.gridDB.SmartSizeBox = true;
			// The column order chosen here fixes the grid column indexes that other handlers test
			// by number: 1 is Index and 2 is Value in both layouts. Comment is 3 in the short
			// layout and 9 in the online layout.
			if (this.m_DBOnlineColumns)
			{
				this.gridDB.Binder.RootHierarchyLevel.LayoutColumns(new string[]
				{
					"Index",
					"Value",
					"Up",
					"Down",
					"Online",
					"Set",
					"Get",
					"Modify",
					"Comment"
				});
			}
			else
			{
				this.gridDB.Binder.RootHierarchyLevel.LayoutColumns(new string[]
				{
					"Index",
					"Value",
					"Comment"
				});
			}
			this.gridDB.Model.Options.ResizeRowsBehavior = GridResizeCellsBehavior.None;
			this.gridDB.Model.Options.ResizeColsBehavior = GridResizeCellsBehavior.ResizeColumns;
			this.gridDB.BaseStylesMap["Column Header"].StyleInfo.HorizontalAlignment = GridHorizontalAlignment.Left;
			this.gridDB.Model.Options.DefaultGridBorderStyle = GridBorderStyle.Header;
			this.gridDB.Model.Options.EnterKeyBehavior = GridDirectionType.Down;
			this.gridDB.Model.Options.WrapCellBehavior = GridWrapCellBehavior.OptimisticCalculation;
			this.gridDB.ThemesEnabled = true;
			this.gridDB.KeyDown +=  this.gridDB_KeyDown;
			this.gridDB.CurrentCellActivating +=  this.gridDB_CurrentCellActivating;
			this.gridDB.CurrentCellKeyDown +=  this.OnCurrentCellKeyDown;

			this.gridDB.DefaultRowHeight = 19;
			ExcelMarkerMouseController excelMarkerMouseController = new ExcelMarkerMouseController(this.gridDB);
			excelMarkerMouseController.IncrementValues = false;
			this.gridDB.MouseControllerDispatcher.Add(excelMarkerMouseController);
			excelMarkerMouseController.FieldUpdateEvent +=  this.OnFieldUpdateEvent;
			excelMarkerMouseController.UpdateEvent +=  this.OnUpdateEvent;
			this.gridDB.Model.Options.ControllerOptions = GridControllerOptions.All;
			this.gridDB.Model.Options.ExcelLikeCurrentCell = true;
			this.gridDB.Model.Options.ExcelLikeSelectionFrame = true;
			this.gridDB.AutoScrolling = ScrollBars.None;
			this.gridDB.SortBehavior = GridSortBehavior.None;
			// With the command stack off, grid edits can't be undone through the grid.
			// gridDB_Resize turns it off again around each resize.
			this.gridDB.Model.CommandStack.Enabled = false;
			this.gridDB.AllowResizeToFit = false;
			this.gridDB.Model.Options.ActivateCurrentCellBehavior = GridCellActivateAction.ClickOnCell;
			this.gridDB.Model.Options.AllowDragSelectedCols = false;
			this.gridDB.ShowCurrentCellBorderBehavior = GridShowCurrentCellBorder.GrayWhenLostFocus;
			// Column 0 is the row-header column; hiding it leaves Index as the first visible
			// column.
			this.gridDB.Model.Cols.Hidden[0] = true;
			this.gridDB.Model.Options.AllowSelection = (GridSelectionFlags.AlphaBlend | GridSelectionFlags.Any);
			this.gridDB.CurrentCellControlGotFocus +=  this.gridDB_CurrentCellControlGotFocus;

			this.gridDB.Model.ClipboardPaste += this.Model_ClipboardPaste;
			this.gridDB.Model.ClipboardCopy += new GridCutPasteEventHandler(this.Model_ClipboardCopy);
			this.gridDB.CellMouseHover += new GridCellMouseEventHandler(this.gridDB_CellMouseHover);
			this.gridDB.MouseLeave += new EventHandler(this.gridDB_MouseLeave);
			this.gridDB.BaseStylesMap["Column Header"].StyleInfo.HorizontalAlignment = GridHorizontalAlignment.Left;
			this.gridDB.BaseStylesMap["Column Header"].StyleInfo.WrapText = false;
			this.gridDB.BaseStylesMap["Column Header"].StyleInfo.Trimming = StringTrimming.EllipsisCharacter;
			// Restores the widths saved under this layout name. The loop below then raises columns
			// 1 to 3 to the 60-pixel minimum, so a narrow saved width is widened, for example 40
			// becomes 60.
			ColumnHandling.LoadColumns(this.gridDB, "SRMDBCol.saialay");
			this.gridDB.Model.Options.MinResizeColSize = 60;
			for (int i = 1; i < 4; i++)
			{
				if (this.gridDB.Model.ColWidths[i] < 60)
				{
					this.gridDB.Model.ColWidths[i] = 60;
				}
			}
			// In the online layout the Up, Down, Get and Set columns become narrow button cells.
			// Their Tag holds the column index (3, 4, 6, 7), the same value Model_QueryCellInfo
			// puts back on each cell.
			if (this.m_DBOnlineColumns)
			{
				GridBoundColumnsCollection internalColumns = this.gridDB.Binder.InternalColumns;
				internalColumns["Up"].StyleInfo.CellType = "EllipsisText";
				internalColumns["Up"].StyleInfo.Trimming = StringTrimming.EllipsisCharacter;
				internalColumns["Up"].StyleInfo.WrapText = false;
				internalColumns["Up"].StyleInfo.Tag = 3;
				internalColumns["Up"].StyleInfo.ShowButtons = GridShowButtons.Show;
				internalColumns["Down"].StyleInfo.CellType = "EllipsisText";
				internalColumns["Down"].StyleInfo.Trimming = StringTrimming.EllipsisCharacter;
				internalColumns["Down"].StyleInfo.WrapText = false;
				internalColumns["Down"].StyleInfo.Tag = 4;
				internalColumns["Down"].StyleInfo.ShowButtons = GridShowButtons.Show;
				this.gridDB.Model.ColWidths["Up"] = 21;
				this.gridDB.Model.ColWidths["Down"] = 21;
				internalColumns["Get"].StyleInfo.CellType = "EllipsisText";
				internalColumns["Get"].StyleInfo.Trimming = StringTrimming.EllipsisCharacter;
				internalColumns["Get"].StyleInfo.WrapText = false;
				internalColumns["Get"].StyleInfo.Tag = 6;
				internalColumns["Get"].StyleInfo.ShowButtons = GridShowButtons.Show;
				internalColumns["Set"].StyleInfo.CellType = "EllipsisText";
				internalColumns["Set"].StyleInfo.Trimming = StringTrimming.EllipsisCharacter;
				internalColumns["Set"].StyleInfo.WrapText = false;
				internalColumns["Set"].StyleInfo.Tag = 7;
				internalColumns["Set"].StyleInfo.ShowButtons = GridShowButtons.Show;
				this.gridDB.Model.ColWidths["Get"] = 21;
				this.gridDB.Model.ColWidths["Set"] = 21;
				this.gridDB.CellButtonClicked +=  this.gridDB_CellButtonClicked;
			}
		}

		/// <summary>
		/// Called by the refresh timer every two seconds. It reads each row's item from the DB at
		/// DBAddress and overwrites only the Online column. Rows whose Index text doesn't parse as
		/// an int are skipped.
		/// </summary>
		private void RefreshDBItems()
		{
			foreach (DataRow dataRow in this.m_dbs.DBTable.Rows)
			{
				int num;
				if (int.TryParse(dataRow["Index"].ToString(), out num))
				{
					uint value;
					this.m_Online.ReadPcdDBItem(this.m_SymDataSet.m_sProject, this.DBAddress, 0U, (uint)num, out value);
					dataRow["Online"] = value.ToString();
				}
			}
		}

		/// <summary>
		/// Handles the per-row Up and Down buttons of the online layout. Columns 1 and 2 are
		/// ignored. The grid column is mapped through the binder to a bound field so the button is
		/// identified by its mapping name, not its position.
		/// </summary>
		private void gridDB_CellButtonClicked(object sender, GridCellButtonClickedEventArgs e)
		{
			if (!this.m_DBOnlineColumns || e.ColIndex <= 2)
			{
				return;
			}
			int num = this.gridDB.Binder.ColIndexToField(e.ColIndex);
			string text = "";
			if (num > -1 && this.gridDB.GridBoundColumns.Count > num)
			{
				text = this.gridDB.GridBoundColumns[num].MappingName;
			}
			DataRow dataRow = this.GetDataRow(e.RowIndex);
			if (dataRow != null)
			{
				// Down writes the row's Value to the DB item and then mirrors it into Online. An
				// empty Value is written as 0, because num3 keeps its initial 0. A Value that
				// isn't an unsigned number is neither written nor mirrored.
				if (text == "Down")
				{
					// Ending the edit first commits any text still being typed into the cell, so
					// the committed Value is what gets written.
					this.gridDB.CurrentCell.EndEdit();
					int num2 = 0;
					if (int.TryParse(dataRow["Index"].ToString(), out num2))
					{
						uint num3 = 0U;
						if (dataRow["Value"].ToString().Length == 0 || uint.TryParse(dataRow["Value"].ToString(), out num3))
						{
							this.m_Online.WritePcdDBItems(this.m_SymDataSet.m_sProject, this.DBAddress, 0U, (uint)num2, 1U, num3);
							dataRow["Online"] = dataRow["Value"];
						}
						this.gridDB.Invalidate();
					}
				}
				else if (text == "Up")
				{
					this.gridDB.CurrentCell.EndEdit();
					if (string.Compare(dataRow["Value"].ToString(), dataRow["Online"].ToString(), false) != 0)
					{
						dataRow["Value"] = dataRow["Online"];
						this.m_bModified = true;
					}
				}
			}
			GridCurrentCell currentCell = this.gridDB.CurrentCell;
			if (currentCell != null)
			{
				// Moving the current cell to row 0, column 0 takes focus off the button cell that
				// was just clicked.
				currentCell.MoveTo(0, 0);
			}
		}

		/// <summary>
		/// Hides the tooltip when the mouse leaves the grid and resets the visible flag, so the
		/// next hover measures its cell again.
		/// </summary>
		private void gridDB_MouseLeave(object sender, EventArgs e)
		{
			if (this.spToolTip != null)
			{
				this.spToolTip.Hide();
			}
			this.m_bTooltipVisible = false;
		}

		private void gridDB_CellMouseHover(object sender, GridCellMouseEventArgs e)
		{
			this.ShowTooltipInfo(e.RowIndex, e.ColIndex);
		}

		/// <summary>
		/// Shows a cell's full text in a tooltip only when the text is wider than the column minus
		/// its left and right text margins. For example, a 60-pixel column with 2-pixel margins has
		/// 56 pixels for text; text measuring 70 gets a tip. The hovered row and column are cached,
		/// so repeated hover events over the same cell with a tip showing do nothing.
		/// </summary>
		private void ShowTooltipInfo(int eRowIndex, int eColIndex)
		{
			if (this.spToolTip == null)
			{
				// Built lazily on the first hover; the 2000 ms initial delay applies to every tip
				// shown afterwards.
				this.spToolTip = new SuperToolTip(this);
				this.spToolTip.InitialDelay = 2000;
				this.ttInfo = new ToolTipInfo();
				this.ttInfo.BackColor = Color.LightYellow;
			}
			if (!this.m_bTooltipVisible || this.m_iHoverRow != eRowIndex || this.m_iHoverCol != eColIndex)
			{
				this.m_bTooltipVisible = false;
				this.m_iHoverRow = eRowIndex;
				this.m_iHoverCol = eColIndex;
				DataRow dataRow = this.GetDataRow(this.m_iHoverRow);
				if (dataRow != null)
				{
					StringBuilder stringBuilder = new StringBuilder();
					// A Graphics object is created only to measure the text with the cell's font
					// and is disposed right after.
					Graphics graphics = base.CreateGraphics();
					GridStyleInfo gridStyleInfo = this.gridDB[this.m_iHoverRow, this.m_iHoverCol];
					if (this.gridDB.Model.ColWidths[this.m_iHoverCol] - gridStyleInfo.TextMargins.Left - gridStyleInfo.TextMargins.Right < graphics.MeasureString(gridStyleInfo.Text, gridStyleInfo.GdipFont).Width)
					{
						this.ttInfo.Body.Text = gridStyleInfo.Text;
						this.spToolTip.Show(this.ttInfo, Cursor.Position);
						this.m_bTooltipVisible = true;
					}
					graphics.Dispose();
				}
				if (!this.m_bTooltipVisible && this.spToolTip != null)
				{
					this.spToolTip.Hide();
				}
			}
		}

		/// <summary>
		/// Cancelling every grid row deletion leaves cmnuDeleteItem_Click, which has the Delete
		/// shortcut, as the only way to remove rows.
		/// </summary>
		private void gridDB_RowsDeleting(object sender, GridRowRangeEventArgs e)
		{
			e.Cancel = true;
		}

		private void gridDB_CurrentCellControlGotFocus(object sender, ControlEventArgs e)
		{
		}

		/// <summary>
		/// Copies the selected cells as text: tab between cells of a row, newline between rows.
		/// Whole-row selections are skipped. The extra "CF_PG5_SOURCE" entry marks the data as
		/// coming from this grid, and Model_ClipboardPaste checks that mark.
		/// </summary>
		private void Model_ClipboardCopy(object sender, GridCutPasteEventArgs e)
		{
			if (!this.gridDB.Selections.Ranges.ActiveRange.IsEmpty)
			{
				Clipboard.Clear();
				DataObjectEx dataObjectEx = new DataObjectEx();
				StringBuilder stringBuilder = new StringBuilder();
				GridRangeInfoList ranges = this.gridDB.Selections.Ranges;
				foreach (GridRangeInfo gridRangeInfo in ranges)
				{
					if (!gridRangeInfo.IsRows)
					{
						int num = 0;
						bool flag = true;
						int top;
						int left;
						if (gridRangeInfo.GetFirstCell(out top, out left))
						{
							stringBuilder.Append(this.gridDB[top, left].Text);
							flag = false;
							num = top;
						}
						// num holds the row of the last appended cell. A row change writes a
						// newline and a new cell on the same row writes a tab, so a 2x2 range
						// comes out as "a\tb\nc\td".
						while (gridRangeInfo.GetNextCell(ref top, ref left))
						{
							if (num != top)
							{
								if (!flag)
								{
									stringBuilder.Append("\n");
								}
								num = top;
							}
							else if (!flag)
							{
								stringBuilder.Append("\t");
							}
							stringBuilder.Append(this.gridDB[top, left].Text);
							flag = false;
						}
					}
				}
				dataObjectEx.SetData("CF_PG5_SOURCE", "DBGrid");
				dataObjectEx.SetData(DataFormats.Text, stringBuilder.ToString());
				Clipboard.SetDataObject(dataObjectEx);
			}
		}

		/// <summary>
		/// Pastes newline-separated lines of tab-separated fields starting at the current cell.
		/// Rows are added to the table first when the text runs past its end. Text stamped by
		/// another grid type is not pasted and the event is left unhandled.
		/// </summary>
		private void Model_ClipboardPaste(object sender, GridCutPasteEventArgs e)
		{
			GridCurrentCell currentCell = this.gridDB.CurrentCell;
			if (currentCell == null)
			{
				return;
			}
			if (Clipboard.ContainsData(DataFormats.Text))
			{
				string data = Clipboard.GetData(DataFormats.Text).ToString();
				if (Clipboard.ContainsData("CF_PG5_SOURCE"))
				{
					string text = Clipboard.GetData("CF_PG5_SOURCE").ToString();
					if (text != "DBGrid")
					{
						return;
					}
				}
				int num = currentCell.ColIndex;
				int num2 = currentCell.RowIndex;
				string[] array = data.Split(new char[] {'\n'});
				int num3 = array.Length;
				if (array[num3 - 1].Length == 0)
				{
					num3--;
				}
				// Rows to add = pasted lines minus rows from the current row to the end. Example:
				// 10 rows, current grid row 9, 4 lines gives 4 - (10 - 8) = 2 new rows. A trailing
				// empty line after the last newline is not counted.
				int num4 = num3 - (this.m_dbs.DBTable.Rows.Count - (num2 - 1));
				for (int i = 0; i < num4; i++)
				{
					DataRow dataRow = this.m_dbs.DBTable.NewRow();
					this.m_dbs.DBTable.Rows.Add(dataRow);
				}
				foreach (string text2 in array)
				{
					if (text2.Length > 0)
					{
						int num5 = 0;
						string[] array3 = text2.Split(new char[]
						{
							'\t'
						});
						// The start column is pulled left so the fields fit in 4 - fieldCount.
						// Three fields pasted at column 3 start at column 1 instead. num is not
						// reset between lines, so a column pulled left by one line stays there for
						// the following lines.
						if (4 - array3.Length < num)
						{
							num = 4 - array3.Length;
						}
						foreach (string text3 in array3)
						{
							DataRow dataRow2 = this.GetDataRow(num2);
							if (dataRow2 != null)
							{
								// Values are written by DataTable column position num + field + 1,
								// not by grid column. Trim also removes the '\r' left on the last
								// field by splitting CRLF text on '\n' only.
								dataRow2[num + num5 + 1] = text3.Trim();
								num5++;
							}
						}
						// Empty lines are skipped without advancing the row, so blank lines in the
						// pasted text don't leave empty rows behind.
						num2++;
					}
				}
			}
			e.Handled = true;
		}

		/// <summary>
		/// Maps a grid row index to the DataRow behind it through the binder's record state and the
		/// DataView position. It returns null for header rows, for the add-new row, or whenever any
		/// step of the lookup is missing, so callers must check for null.
		/// </summary>
		public DataRow GetDataRow(int p_iRowIndex)
		{
			if (this.gridDB.Binder != null)
			{
				GridBoundRecordState recordStateAtRowIndex = this.gridDB.Binder.GetRecordStateAtRowIndex(p_iRowIndex);
				if (recordStateAtRowIndex != null)
				{
					int position = recordStateAtRowIndex.Position;
					CurrencyManager currencyManager = recordStateAtRowIndex.ListManager as CurrencyManager;
					if (currencyManager != null)
					{
						DataView dataView = currencyManager.List as DataView;
						if (dataView != null && dataView.Count > position)
						{
							DataRow row = dataView[position].Row;
							return row;
						}
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Called by the Excel-style marker controller when it fills cells; the new text is written
		/// straight into the grid cell.
		/// </summary>
		private void OnFieldUpdateEvent(int p_iRow, int p_iCol, string p_sValue, bool p_bNewSession)
		{
			this.gridDB[p_iRow, p_iCol].CellValue = p_sValue;
		}

		private void OnUpdateEvent(bool p_bEnable)
		{
		}

		/// <summary>
		/// After Enter on one of the last two rows (see gridDB_KeyDown), the next activation on a
		/// different row is sent to column 1. The flag is used once and then cleared.
		/// </summary>
		private void gridDB_CurrentCellActivating(object sender, GridCurrentCellActivatingEventArgs e)
		{
			if (this.m_bEnter && e.RowIndex != this.gridDB.CurrentCell.RowIndex)
			{
				this.m_bEnter = false;
				e.ColIndex = 1;
			}
		}

		/// <summary>
		/// Tab on the last row in column 3 moves focus to the Help button instead of wrapping
		/// inside the grid. Ctrl+A selects every data row.
		/// </summary>
		private void gridDB_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Tab)
			{
				if (this.gridDB.CurrentCell != null && this.gridDB.CurrentCell.RowIndex == this.gridDB.Model.RowCount && this.gridDB.CurrentCell.ColIndex == 3)
				{
					e.Handled = true;
					this.btHelp.Focus();
					return;
				}
			}
			else
			{
				if (e.KeyCode == Keys.A && e.Modifiers == Keys.Control)
				{
					this.gridDB.Selections.Clear();
					this.gridDB.Selections.Add(GridRangeInfo.Rows(1, this.gridDB.Model.RowCount));
					e.Handled = true;
					return;
				}
				if (e.KeyCode == Keys.Return)
				{
					if (this.gridDB.CurrentCell != null && this.gridDB.CurrentCell.RowIndex >= this.gridDB.Model.RowCount - 1)
					{
						this.m_bEnter = true;
						return;
					}
				}
				else if (e.KeyCode == Keys.Delete)
				{
					// Marking Delete as handled keeps the grid from acting on the key; the Delete
					// shortcut of cmnuDeleteItem does the deleting.
					e.Handled = true;
				}
			}
		}

		/// <summary>
		/// When the cell is not being edited, Home and End jump to column 1 and column 3 of the
		/// current row. While editing, the keys go to the text box.
		/// </summary>
		private void OnCurrentCellKeyDown(object sender, KeyEventArgs e)
		{
			GridCurrentCell currentCell = this.gridDB.CurrentCell;
			if (currentCell == null)
			{
				return;
			}
			if (e.KeyCode == Keys.Home && !e.Control)
			{
				if (!currentCell.IsEditing)
				{
					this.gridDB.CurrentCell.MoveTo(this.gridDB.CurrentCell.RowIndex, 1, GridSetCurrentCellOptions.ScrollInView);
					e.Handled = true;
					return;
				}
			}
			else if (e.KeyCode == Keys.End && !e.Control && !currentCell.IsEditing)
			{
				this.gridDB.CurrentCell.MoveTo(this.gridDB.CurrentCell.RowIndex, 3, GridSetCurrentCellOptions.ScrollInView);
				e.Handled = true;
			}
		}

		/// <summary>
		/// Runs only if no close path has run yet; Cancel and btOK set m_bClose before calling
		/// Close. On this path the column layout is saved and CloseEvent is raised.
		/// </summary>
		private void OnFormClosing(object sender, FormClosingEventArgs e)
		{
			if (!this.m_bClose)
			{
				ColumnHandling.SaveColumns(this.gridDB, "SRMDBCol.saialay");
				this.m_bClose = true;
				if (this.CloseEvent != null)
				{
					this.CloseEvent(this.m_SymbolID, this);
				}
			}
		}

		/// <summary>
		/// Restores the saved window placement, then lets SetSize stretch the Comment column to the
		/// restored grid width.
		/// </summary>
		private void DBEditDlg_Load(object sender, EventArgs e)
		{
			LanverexLib.RestoreWindowPlacement(this, "SymbolEditor", "DBEdit", true);
			this.SetSize();
		}

		/// <summary>
		/// Fills the dialog from symbol p_id. A Size of "-1" means no definition, so the box is
		/// unchecked. Element rows with a matching SymbolID are copied into the private table,
		/// Index becoming a string and InitValue becoming Value. Grid updates are suspended during
		/// the load and the wait cursor is shown.
		/// </summary>
		public void Init(SymbolDataBase p_db, Symbols p_ds, int p_id, bool p_bReadOnly, EditData online)
		{
			this.gridDB.BeginUpdate();
			this.Cursor = Cursors.WaitCursor;
			this.m_Online = online;
			this.m_bReadOnly = p_bReadOnly;
			DataRow dataRow = p_ds.SymbolTable.FindByID(p_id);
			this.m_SymDataSet = p_ds;
			this.m_DB = p_db;
			if (dataRow["Size"].ToString() == "-1")
			{
				this.cbDefinition.CheckState = CheckState.Unchecked;
			}
			else
			{
				this.cbDefinition.CheckState = CheckState.Checked;
				this.txSize.Text = dataRow["Size"].ToString();
			}
			uint value = 0U;
			if (this.m_bIsOnline)
			{
				// DBAddress is read only when online; otherwise it stays -1. If the Address text
				// doesn't parse, TryParse sets it to 0.
				int.TryParse(dataRow["Address"].ToString(), out this.DBAddress);
			}
			this.m_SymbolID = p_id;
			string expression = string.Format("SymbolID = {0}", p_id.ToString());
			DataRow[] array = p_ds.DBElementTable.Select(expression);
			foreach (DataRow dataRow2 in array)
			{
				DataRow dataRow3 = this.m_dbs.DBTable.NewRow();
				dataRow3["Name"] = dataRow2["Name"];
				// The cast requires the element table to hold Index as a boxed int; the private
				// table stores it as text.
				int num = (int)dataRow2["Index"];
				dataRow3["Index"] = num.ToString();
				dataRow3["ID"] = dataRow2["ID"];
				dataRow3["Comment"] = dataRow2["Comment"];
				dataRow3["Value"] = dataRow2["InitValue"];
				if (this.m_DBOnlineColumns)
				{
					// With no DB address, the Online cell shows "<missing>" instead of reading the
					// DB.
					if (this.DBAddress != -1)
					{
						this.m_Online.ReadPcdDBItem(this.m_SymDataSet.m_sProject, this.DBAddress, 0U, (uint)num, out value);
						dataRow3["Online"] = value.ToString();
					}
					else
					{
						dataRow3["Online"] = "<missing>";
					}
				}
				else
				{
					dataRow3["Online"] = "";
				}
				this.m_dbs.DBTable.Rows.Add(dataRow3);
			}
			// A read-only data set locks the size box, blocks new rows and disables Clear and
			// Create, whatever p_bReadOnly says.
			if (this.m_SymDataSet.ReadOnly)
			{
				this.txSize.ReadOnly = true;
				this.gridDB.Binder.EnableAddNew = false;
				this.btClearAll.Enabled = false;
				this.btCreate.Enabled = false;
			}
			this.SetLanguage();
			this.EnableControls();
			this.gridDB.EndUpdate();
			this.Cursor = Cursors.Default;
			this.gridDB.Focus();
			// The refresh timer starts only in the online layout and ticks every 2000 ms into
			// RefreshDBItems.
			if (this.m_DBOnlineColumns)
			{
				this.RefreshTimer.Interval = 2000;
				this.RefreshTimer.Start();
				this.RefreshTimer.Tick += new EventHandler(this.RefreshTimer_Tick);
			}
		}

		private void RefreshTimer_Tick(object sender, EventArgs e)
		{
			this.RefreshDBItems();
		}

		/// <summary>
		/// Keeps the Comment column filling the grid whenever the grid is resized, with grid undo
		/// kept off.
		/// </summary>
		private void gridDB_Resize(object sender, EventArgs e)
		{
			this.gridDB.Model.CommandStack.Enabled = false;
			this.SetSize();
			this.gridDB.Model.CommandStack.Enabled = false;
		}

		/// <summary>
		/// Comment gets whatever width is left after a 30-pixel allowance and the row-header, Index
		/// and Value columns. For example, 405 - 30 - 20 - 60 - 100 = 195 pixels.
		/// </summary>
		private void SetSize()
		{
			this.gridDB.Model.ColWidths["Comment"] = this.gridDB.Width - 30 - this.gridDB.Model.ColWidths["Index"] - this.gridDB.Model.ColWidths[0] - this.gridDB.Model.ColWidths["Value"];
		}

		private void Model_CellsChanged(object sender, GridCellsChangedEventArgs e)
		{
		}

		private void Model_CellsChanging(object sender, GridCellsChangingEventArgs e)
		{
			int iStart = e.Range.Left;
		}

		/// <summary>
		/// Runs for each cell as it is drawn. It adds the error icon (image 10), red text and a
		/// translated tip for rows listed in m_htErrors. It also decides per cell whether the cell
		/// is read-only and colours the Comment column green.
		/// </summary>
		private void Model_QueryCellInfo(object sender, GridQueryCellInfoEventArgs e)
		{
			e.Style.Trimming = StringTrimming.EllipsisCharacter;
			e.Style.Tag = this.iconList;
			e.Style.ImageList = this.iconList;
			e.Style.ImageIndex = -1;
			DataRow dataRow = this.GetDataRow(e.RowIndex);
			// An "@invalidvalue" error marks the Value column (2); every other error kind marks
			// the Index column (1). Errors are found by the row's Index text.
			if (e.ColIndex == 1)
			{
				if (dataRow != null && this.m_htErrors.ContainsKey(dataRow["Index"].ToString()) && string.Compare((string)this.m_htErrors[dataRow["Index"].ToString()], "@invalidvalue") != 0)
				{
					e.Style.ImageIndex = 10;
					e.Style.TextColor = Color.Red;
					e.Style.CellTipText = this.languageManager.GetMessage((string)this.m_htErrors[dataRow["Index"].ToString()]);
				}
			}
			else if (e.ColIndex == 2 && dataRow != null && this.m_htErrors.ContainsKey(dataRow["Index"].ToString()) && string.Compare((string)this.m_htErrors[dataRow["Index"].ToString()], "@invalidvalue") == 0)
			{
				e.Style.ImageIndex = 10;
				e.Style.TextColor = Color.Red;
				e.Style.CellTipText = this.languageManager.GetMessage((string)this.m_htErrors[dataRow["Index"].ToString()]);
			}
			// In the online layout only column 5 stays editable; every other column is read-only.
			if (this.m_DBOnlineColumns)
			{
				if (dataRow != null && (e.ColIndex == 3 || e.ColIndex == 4 || e.ColIndex == 6 || e.ColIndex == 7))
				{
					e.Style.Tag = e.ColIndex;
				}
				if (e.ColIndex != 5)
				{
					e.Style.ReadOnly = true;
				}
				else
				{
					e.Style.ReadOnly = false;
				}
			}
			else if ((this.m_SymDataSet != null && this.m_SymDataSet.ReadOnly && e.RowIndex > 0) || this.cbDefinition.CheckState != CheckState.Checked || this.m_bReadOnly)
			{
				if (this.m_bEditMode)
				{
					e.Style.ReadOnly = false;
					e.Style.Enabled = true;
				}
				else
				{
					e.Style.ReadOnly = true;
					e.Style.Enabled = false;
				}
			}
			if ((this.m_DBOnlineColumns && e.ColIndex == 9) || (!this.m_DBOnlineColumns && e.ColIndex == 3))
			{
				e.Style.TextColor = Color.Green;
			}
		}

		/// <summary>
		/// Rebuilds the table with one row per index from 0 to size - 1. When values or comments
		/// exist, the user chooses: Yes keeps them at their index, No drops them, Cancel aborts.
		/// Example: size 4 with Yes keeps index 2's value, but an entry at index 6 is lost.
		/// </summary>
		private void btCreate_Click(object sender, EventArgs e)
		{
			DialogResult dialogResult = DialogResult.No;
			if (this.IsValueDefined())
			{
				dialogResult = MessageBox.Show(this, this.languageManager.GetMessage("@REMOVEVALUES"), "Lanverex PG5 Symbol Editor", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
			}
			if (dialogResult != DialogResult.Cancel)
			{
				this.Cursor = Cursors.WaitCursor;
				int num;
				if (int.TryParse(this.txSize.Text, out num) && num > 0)
				{
					// Sizes above 16383 and non-positive or non-numeric sizes are shown as errors
					// next to the size box, and the table is left as it was.
					if (num > 16383)
					{
						string message = this.languageManager.GetMessage("@sizetoobig");
						this.m_ep.SetError(this.txSize, message);
					}
					else
					{
						Hashtable hashtable = new Hashtable();
						if (dialogResult == DialogResult.Yes)
						{
							foreach (DataRow dataRow in this.m_dbs.DBTable.Rows)
							{
								if ((dataRow["Value"] != DBNull.Value && dataRow["Value"].ToString().Length > 0 && dataRow["Value"].ToString() != "0") || (dataRow["Comment"] != DBNull.Value && dataRow["Comment"].ToString().Length > 0))
								{
									dbitem value = default(dbitem);
									value.sValue = ((dataRow["Value"] == DBNull.Value) ? "" : ((string)dataRow["Value"]));
									value.sComment = ((dataRow["Comment"] == DBNull.Value) ? "" : ((string)dataRow["Comment"]));
									int num2 = 0;
									if (dataRow["Index"] != DBNull.Value && int.TryParse(dataRow["Index"].ToString(), out num2))
									{
										hashtable.Add(num2, value);
									}
								}
							}
						}
						// Binding is suspended while the table is cleared and refilled, so the
						// grid redraws once when binding resumes.
						this.m_dbs.DBTable.BeginInit();
						this.gridDB.Binder.SuspendBinding();
						this.m_dbs.DBTable.Rows.Clear();
						for (int i = 0; i < num; i++)
						{
							DataRow dataRow2 = this.m_dbs.DBTable.NewRow();
							dataRow2["Index"] = i.ToString();
							if (hashtable.ContainsKey(i))
							{
								dbitem dbitem = (dbitem)hashtable[i];
								dataRow2["Value"] = dbitem.sValue;
								dataRow2["Comment"] = dbitem.sComment;
							}
							this.m_dbs.DBTable.Rows.Add(dataRow2);
						}
						hashtable.Clear();
						this.m_dbs.DBTable.EndInit();
						this.gridDB.Binder.ResumeBinding();
					}
				}
				else
				{
					string message2 = this.languageManager.GetMessage("@sizenotnumber");
					this.m_ep.SetError(this.txSize, message2);
				}
				this.Cursor = Cursors.Default;
			}
		}

		/// <summary>
		/// A row counts as defined when its Value is non-empty and not "0", or its Comment is
		/// non-empty. A table of all-zero values with no comments therefore triggers no prompts.
		/// </summary>
		private bool IsValueDefined()
		{
			foreach (DataRow dataRow in this.m_dbs.DBTable.Rows)
			{
				if ((dataRow["Value"] != DBNull.Value && dataRow["Value"].ToString().Length > 0 && dataRow["Value"].ToString() != "0") || (dataRow["Comment"] != DBNull.Value && dataRow["Comment"].ToString().Length > 0))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// The table is cleared without asking when nothing is defined; otherwise the user must
		/// confirm.
		/// </summary>
		private void btClearAll_Click(object sender, EventArgs e)
		{
			if (!this.IsValueDefined() || MessageBox.Show(this, this.languageManager.GetMessage("@CLEARVALUES"), "Lanverex PG5 Symbol Editor", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
			{
				this.m_dbs.DBTable.Rows.Clear();
			}
		}

		private void btCancel_Click(object sender, EventArgs e)
		{
			this.Cancel();
		}

		/// <summary>
		/// Leaves the shared data set untouched. It saves the window placement and sets m_bClose
		/// before closing, so OnFormClosing doesn't raise CloseEvent a second time.
		/// </summary>
		private void Cancel()
		{
			LanverexLib.SaveWindowPlacement(this, "SymbolEditor", "DBEdit");
			this.m_bClose = true;
			if (this.CloseEvent != null)
			{
				this.CloseEvent(this.m_SymbolID, this);
			}
			base.Close();
		}

		/// <summary>
		/// Commits the dialog. A read-only dialog that is unmodified just cancels. An unchecked
		/// definition clears the symbol's elements and sets Size to "-1". A checked one is
		/// validated and copied back only if it differs from what is stored.
		/// </summary>
		private void btOK_Click(object sender, EventArgs e)
		{
			ColumnHandling.SaveColumns(this.gridDB, "SRMDBCol.saialay");
			this.Cursor = Cursors.WaitCursor;
			string text = string.Empty;
			if (this.m_bReadOnly && !this.m_bModified)
			{
				this.Cancel();
			}
			else
			{
				LanverexLib.SaveWindowPlacement(this, "SymbolEditor", "DBEdit");
				this.ClearErrors();
				this.m_ep.Clear();
				DataRow dataRow = this.m_SymDataSet.SymbolTable.FindByID(this.m_SymbolID);
				if (this.cbDefinition.CheckState == CheckState.Unchecked)
				{
					string expression = string.Format("SymbolID = {0}", this.m_SymbolID.ToString());
					DataRow[] array = this.m_SymDataSet.DBElementTable.Select(expression);
					// Confirmation is asked only when elements exist, either stored or in the
					// grid; answering No keeps the dialog open.
					if (array.Length != 0 || this.m_dbs.DBTable.Rows.Count != 0)
					{
						if (MessageBox.Show(this, this.languageManager.GetMessage("@CLEARVALUES"), "Lanverex PG5 Symbol Editor", MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
						{
							this.Cursor = Cursors.Default;
							return;
						}
					}
					bool flag3 = array.Length != 0;
					if (dataRow["Size"].ToString() != "-1")
					{
						dataRow["Size"] = "-1";
						flag3 = true;
					}
					this.m_bClose = true;
					foreach (DataRow dataRow2 in array)
					{
						this.m_SymDataSet.DBElementTable.Rows.Remove(dataRow2);
					}
					if (flag3)
					{
						// The first argument tells UpdateDBItems whether the edited data set is a
						// different object from the database's own m_DataSet.
						this.m_DB.UpdateDBItems(this.m_DB.m_DataSet != this.m_SymDataSet, this.m_SymbolID);
						this.m_SymDataSet.Modified = true;
					}
					if (this.CloseEvent != null)
					{
						this.CloseEvent(this.m_SymbolID, this);
					}
					base.Close();
					this.Cursor = Cursors.Default;
					return;
				}
				else
				{
					// On failure, CheckDBItems has filled m_htErrors, so the Invalidate in the
					// else branch redraws the error icons.
					bool flag = this.CheckDBItems(out text);
					if (flag)
					{
						bool flag2 = false;
						try
						{
							if (dataRow["Size"].ToString() != this.txSize.Text)
							{
								dataRow["Size"] = this.txSize.Text;
								flag2 = true;
							}
							string expression2 = string.Format("SymbolID = {0}", this.m_SymbolID.ToString());
							DataRow[] array2 = this.m_SymDataSet.DBElementTable.Select(expression2);
							// A change in element count alone is enough to rewrite everything. The
							// per-row check below runs only when size and count match.
							if (array2.Length != this.m_dbs.DBTable.Rows.Count)
							{
								flag2 = true;
							}
							// Stored rows are indexed by their Index value. Any grid row whose
							// index is missing from the stored rows, or whose Value or Comment
							// text differs from InitValue or Comment, marks the data as changed.
							if (!flag2)
							{
								flag2 = false;
								Hashtable hashtable = new Hashtable();
								foreach (DataRow dataRow3 in array2)
								{
									if (!hashtable.Contains(dataRow3["index"]))
									{
										hashtable.Add(dataRow3["index"], dataRow3);
									}
								}
								foreach (object obj in this.m_dbs.DBTable.Rows)
								{
									DataRow dataRow4 = (DataRow)obj;
									int num = 0;
									int.TryParse((string)dataRow4["index"], out num);
									if (hashtable.Contains(num))
									{
										DataRow dataRow5 = (DataRow)hashtable[num];
										if (string.Compare(dataRow5["InitValue"].ToString(), dataRow4["Value"].ToString(), false) != 0 || string.Compare(dataRow5["Comment"].ToString(), dataRow4["Comment"].ToString(), false) != 0)
										{
											flag2 = true;
											break;
										}
									}
									else
									{
										flag2 = true;
										break;
									}
								}
							}
							// A change replaces every stored element of the symbol with the grid
							// rows, not only the ones that differ.
							if (flag2)
							{
								foreach (DataRow dataRow6 in array2)
								{
									this.m_SymDataSet.DBElementTable.Rows.Remove(dataRow6);
								}
								foreach (object obj2 in this.m_dbs.DBTable.Rows)
								{
									DataRow dataRow7 = (DataRow)obj2;
									DataRow dataRow8 = this.m_SymDataSet.DBElementTable.NewRow();
									dataRow8["Name"] = dataRow7["Name"];
									int num2 = 0;
									int.TryParse((string)dataRow7["Index"], out num2);
									dataRow8["Index"] = num2;
									dataRow8["Comment"] = dataRow7["Comment"];
									dataRow8["InitValue"] = dataRow7["Value"];
									dataRow8["SymbolID"] = this.m_SymbolID;
									this.m_SymDataSet.DBElementTable.Rows.Add(dataRow8);
								}
								this.m_DB.UpdateDBItems(this.m_DB.m_DataSet != this.m_SymDataSet, this.m_SymbolID);
							}
						}
						finally
						{
							if (flag2)
							{
								this.m_SymDataSet.Modified = true;
							}
							this.m_bClose = true;
							if (this.CloseEvent != null)
							{
								this.CloseEvent(this.m_SymbolID, this);
							}
							base.Close();
						}
					}
					else
					{
						this.lError.ForeColor = Color.Red;
						this.lError.Text = text;
						this.gridDB.Invalidate();
					}
				}
			}
			this.Cursor = Cursors.Default;
		}

		/// <summary>
		/// Checks the size box and then every row. It returns false on any problem, puts per-row
		/// errors in m_htErrors and leaves the last message found in errmsg. The size must be 1 to
		/// 16383, or, when it isn't an integer, text that CheckTypeValue accepts for type "K".
		/// </summary>
		private bool CheckDBItems(out string errmsg)
		{
			bool flag = true;
			errmsg = string.Empty;
			this.ClearErrors();
			this.m_ep.Clear();
			this.m_SymDataSet.SymbolTable.FindByID(this.m_SymbolID);
			int num = 0;
			if (this.txSize.Text.Length > 0)
			{
				if (int.TryParse(this.txSize.Text, out num))
				{
					if (num > 16383)
					{
						errmsg = this.languageManager.GetMessage("@sizetoobig");
						this.m_ep.SetError(this.txSize, errmsg);
						flag = false;
					}
					else if (num < 1)
					{
						errmsg = this.languageManager.GetMessage("@sizesmall");
						this.m_ep.SetError(this.txSize, errmsg);
						flag = false;
					}
				}
				else if (!this.m_SymDataSet.CheckTypeValue("K", this.txSize.Text, ref errmsg))
				{
					this.m_ep.SetError(this.txSize, errmsg);
					flag = false;
				}
			}
			else
			{
				errmsg = this.languageManager.GetMessage("@sizenotdefined");
				this.m_ep.SetError(this.txSize, errmsg);
				flag = false;
			}
			if (flag)
			{
				// Rows are checked in ascending Index order so that duplicates are next to each
				// other. A duplicate is then caught by comparing each index with the one before
				// it.
				DataRow[] array = this.m_dbs.DBTable.Select("", "Index ASC");
				int num2 = -1;
				int num3 = 1;
				foreach (DataRow dataRow in array)
				{
					if (dataRow["Comment"] != DBNull.Value && dataRow["Comment"].ToString().Length > 80)
					{
						errmsg = string.Format(this.languageManager.GetMessage("@LONGCOMMENT"), dataRow["Index"].ToString());
						this.AddError(dataRow["comment"].ToString(), errmsg);
						flag = false;
					}
					if (!Symbols.EvaluateDBItem(dataRow["Value"].ToString()))
					{
						errmsg = this.languageManager.GetMessage("@invalidvalue");
						this.AddError(dataRow["Index"].ToString(), "@invalidvalue");
						flag = false;
					}
					int num4 = 0;
					if (dataRow["Index"] == DBNull.Value || !int.TryParse((string)dataRow["Index"], out num4))
					{
						errmsg = this.languageManager.GetMessage("@invalidindex");
						this.AddError(dataRow["Index"].ToString(), "@invalidindex");
						flag = false;
					}
					else
					{
						// An index at or beyond the size stops the check at once. For example,
						// size 4 with index 4 reports "@smallsize" on the size box.
						if (num > 0 && num4 >= num)
						{
							errmsg = this.languageManager.GetMessage("@smallsize");
							this.m_ep.SetError(this.txSize, errmsg);
							flag = false;
							break;
						}
						// With indices 0, 1, 1, 3 the second 1 gets "@sameindex". num2 is not
						// updated for the duplicate, so the comparison chain continues from 1.
						if (num4 == num2)
						{
							errmsg = this.languageManager.GetMessage("@sameindex");
							this.AddError((string)dataRow["Index"], "@sameindex");
							flag = false;
						}
						else
						{
							num2 = num4;
						}
					}
					num3++;
				}
			}
			return flag;
		}

		private void cbDefinition_CheckStateChanged(object sender, EventArgs e)
		{
			this.EnableControls();
		}

		/// <summary>
		/// Recomputes what is enabled. The size box needs a checked definition and an editable,
		/// offline dialog. The grid is read-only when the definition is unchecked, or when the
		/// dialog is read-only or online and edit mode is off. Clear and Create follow the same
		/// rule and also need the definition checked.
		/// </summary>
		private void EnableControls()
		{
			this.txSize.Enabled = (this.cbDefinition.CheckState == CheckState.Checked && !this.m_bReadOnly && !this.m_bIsOnline);
			this.gridDB.BeginUpdate();
			this.gridDB.Model.ReadOnly = (this.cbDefinition.CheckState != CheckState.Checked || ((this.m_bReadOnly || this.m_bIsOnline) && !this.m_bEditMode));
			this.gridDB.EndUpdate();
			this.gridDB.Refresh();
			this.cbDefinition.Enabled = !this.m_bReadOnly;
			this.btClearAll.Enabled = ((this.m_bEditMode || (!this.m_bReadOnly && !this.m_bIsOnline)) && this.cbDefinition.CheckState == CheckState.Checked);
			this.btCreate.Enabled = ((this.m_bEditMode || (!this.m_bReadOnly && !this.m_bIsOnline)) && this.cbDefinition.CheckState == CheckState.Checked);
		}

		/// <summary>
		/// Points the help manager at the configured help file each time before showing the
		/// "DBEdit" topic.
		/// </summary>
		private void btHelp_Click(object sender, EventArgs e)
		{
			this.helpMan.HelpFiles = Settings.Default.HelpFile;
			this.helpMan.ShowTopic(this, "DBEdit");
		}

		/// <summary>
		/// While a cell is being edited, this acts like the Delete key in the text box: it removes
		/// the selection, or else the character after the caret. Otherwise it deletes whole rows or
		/// blanks cells, depending on the selection.
		/// </summary>
		private void cmnuDeleteItem_Click(object sender, EventArgs e)
		{
			if (this.gridDB.CurrentCell != null && this.gridDB.CurrentCell.IsEditing)
			{
				string textToReplace;
				this.gridDB.CurrentCell.Renderer.GetSelectedText(out textToReplace);
				if (textToReplace.Length > 0)
				{
					this.gridDB.CurrentCell.Renderer.ReplaceSel("");
				}
				else
				{
					int selectionStart = (this.gridDB.CurrentCell.Renderer.Control as TextBoxBase).SelectionStart;
					if (selectionStart < (this.gridDB.CurrentCell.Renderer.Control as TextBoxBase).Text.Length)
					{
						(this.gridDB.CurrentCell.Renderer.Control as TextBoxBase).SelectionLength = 1;
						this.gridDB.CurrentCell.Renderer.ReplaceSel("");
					}
				}
				return;
			}
			List<int> list = new List<int>();
			List<Point> list2 = new List<Point>();
			GridRangeInfoList ranges = this.gridDB.Selections.Ranges;
			foreach (GridRangeInfo gridRangeInfo in ranges)
			{
				// A range starting left of column 2 takes in the Index column and is treated as
				// whole rows to delete. Any other range only blanks its cells.
				if (gridRangeInfo.Left < 2)
				{
					for (int i = gridRangeInfo.Top; i <= gridRangeInfo.Bottom; i++)
					{
						list.Add(i);
					}
				}
				else
				{
					for (int j = gridRangeInfo.Top; j <= gridRangeInfo.Bottom; j++)
					{
						for (int k = gridRangeInfo.Left; k <= gridRangeInfo.Right; k++)
						{
							if (!list.Contains(j))
							{
								list2.Add(new Point(k, j));
							}
						}
					}
				}
			}
			// Mixing row deletion and cell blanking in one selection is refused with a warning,
			// and nothing is changed.
			if (list2.Count > 0 && list.Count > 0)
			{
				MessageBox.Show(this.languageManager.GetMessage("@DELETEDBINVALID"), "Symbol Editor", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				return;
			}
			if (list2.Count > 0)
			{
				if (MessageBox.Show(this.languageManager.GetMessage("@DELETEDBCELL"), "Symbol Editor", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
				{
					foreach (Point point in list2)
					{
						this.gridDB.Model[point.Y, point.X].Text = "";
					}
				}
				return;
			}
			if (list.Count > 0 && MessageBox.Show(this.languageManager.GetMessage("@DELETEDBITEM"), "Symbol Editor", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
			{
				this.gridDB.BeginUpdate();
				List<DataRow> list3 = new List<DataRow>();
				foreach (int index in list)
				{
					DataRow dataRow = this.GetDataRow(index);
					if (dataRow != null)
					{
						// Inserting at the front reverses the collected order, so rows are removed
						// from the table last-first.
						list3.Insert(0, dataRow);
					}
				}
				foreach (DataRow row in list3)
				{
					this.m_dbs.DBTable.Rows.Remove(row);
				}
				this.gridDB.EndUpdate();
			}
		}

		/// <summary>
		/// Sets menu states each time the context menu opens. Upload needs online. Download also
		/// needs a checked definition and at least one row. Import needs edit mode or an editable
		/// offline dialog. The Edit Mode item appears only online with a definition.
		/// </summary>
		private void cmnuGrid_Opening(object sender, CancelEventArgs e)
		{
			this.cmnuDeleteItem.Enabled = (this.gridDB.CurrentCell != null && ((!this.m_bReadOnly && !this.gridDB.Model.ReadOnly && !this.m_bIsOnline) || this.m_bEditMode));
			this.uploadToolStripMenuItem.Enabled = this.m_bIsOnline;
			this.downloadToolStripMenuItem.Enabled = (this.m_bIsOnline && this.cbDefinition.Checked && this.m_dbs.DBTable.Rows.Count > 0);
			this.importToolStripMenuItem.Enabled = (this.m_bEditMode || (!this.m_bIsOnline && !this.m_bReadOnly));
			this.exportToolStripMenuItem.Enabled = (this.m_dbs.DBTable.Rows.Count > 0 && this.cbDefinition.Checked);
			this.editModeToolStripMenuItem.Visible = (this.m_bIsOnline && this.cbDefinition.Checked);
			this.editModeToolStripMenuItem.Checked = this.m_bEditMode;
		}

		/// <summary>
		/// Reads a ".saiadbe" text file into the table. An optional first line equal to sHeader is
		/// skipped, as are blank lines and lines starting with ';'. Every other line must be
		/// "index;value" or "index;value;comment". The first bad line stops the import, shows an
		/// error and leaves the table unchanged.
		/// </summary>
		private void importToolStripMenuItem_Click(object sender, EventArgs e)
		{
			if (this.IsValueDefined() && MessageBox.Show(this, this.languageManager.GetMessage("@IMPORTVALUES"), "Lanverex PG5 Symbol Editor", MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
			{
				return;
			}
			OpenFileDialog openFileDialog = new OpenFileDialog();
			openFileDialog.InitialDirectory = this.m_SymDataSet.GetExportPath();
			openFileDialog.Filter = "DB Export File|*.saiadbe";
			if (openFileDialog.ShowDialog() == DialogResult.OK)
			{
				this.m_SymDataSet.SetExportPath(openFileDialog.FileName);
				if (File.Exists(openFileDialog.FileName))
				{
					this.Cursor = Cursors.WaitCursor;
					ArrayList arrayList = new ArrayList();
					try
					{
						using (TextReader textReader = new StreamReader(openFileDialog.FileName, Encoding.Default, true, 8192))
						{
							string item;
							while ((item = textReader.ReadLine()) != null)
							{
								arrayList.Add(item);
							}
						}
					}
					catch (Exception ex)
					{
						this.lError.Text = ex.Message;
						arrayList.Clear();
					}
					uint num = 0U;
					int num2 = 0;
					if (arrayList.Count > 0)
					{
						this.cbDefinition.Checked = true;
						if (arrayList[0].ToString().CompareTo(DBEditDlg.sHeader) == 0)
						{
							arrayList.RemoveAt(0);
							// num2 counts the header and each data line, not blank or ';' lines.
							// The number in an error message can therefore be lower than the
							// physical line in the file.
							num2++;
						}
						List<dbitem> list = new List<dbitem>();
						foreach (object obj in arrayList)
						{
							string text = (string)obj;
							if (text.Trim().Length > 0 && !text.StartsWith(";"))
							{
								num2++;
								string[] array = text.Split(new char[]
								{
									';'
								});
								if (array.Length > 3 || array.Length < 2)
								{
									this.lError.ForeColor = Color.Red;
									this.lError.Text = string.Format(this.languageManager.GetMessage("@INVALIDDBLINE"), num2);
									list.Clear();
									break;
								}
								uint num3;
								if (!uint.TryParse(array[0], out num3))
								{
									this.lError.ForeColor = Color.Red;
									this.lError.Text = string.Format(this.languageManager.GetMessage("@INVALIDDBINDEX"), num2);
									list.Clear();
									break;
								}
								if (array.Length > 2 && array[2].Length > 80)
								{
									this.lError.ForeColor = Color.Red;
									this.lError.Text = string.Format(this.languageManager.GetMessage("@LONGCOMMENT"), num2);
									list.Clear();
									break;
								}
								dbitem item2 = default(dbitem);
								item2.index = (int)num3;
								item2.sValue = array[1];
								item2.sComment = ((array.Length > 2) ? array[2] : "");
								list.Add(item2);
							}
						}
						if (list.Count > 0)
						{
							int num4 = 0;
							this.gridDB.BeginUpdate();
							this.m_dbs.DBTable.Rows.Clear();
							foreach (dbitem dbitem in list)
							{
								DataRow dataRow = this.m_dbs.DBTable.NewRow();
								dataRow["Name"] = "";
								DataRow dataRow2 = dataRow;
								string columnName = "Index";
								int num5 = dbitem.index;
								dataRow2[columnName] = num5.ToString();
								dataRow["ID"] = num4++;
								dataRow["Comment"] = dbitem.sComment;
								dataRow["Value"] = dbitem.sValue;
								this.m_dbs.DBTable.Rows.Add(dataRow);
								// num ends as the largest imported index. Example: indices 0 to 9
								// give num = 9.
								if ((long)dbitem.index > (long)((ulong)num))
								{
									num = (uint)dbitem.index;
								}
							}
							this.lError.ForeColor = Color.Black;
							this.lError.Text = this.languageManager.GetMessage("@IMPORTDONE");
							if (this.txSize.Text.Length > 0)
							{
								uint num6;
								if (uint.TryParse(this.txSize.Text, out num6))
								{
									// A size below the largest index is raised to that index plus
									// one, for example size 5 with largest index 9 becomes 10.
									// Otherwise a message suggests num + 1. An empty size box is
									// left alone.
									if (num6 < num)
									{
										this.txSize.Text = (num + 1U).ToString();
										this.lError.Text = "";
									}
									else
									{
										this.lError.ForeColor = Color.Blue;
										this.lError.Text = string.Format(this.languageManager.GetMessage("@CORRECTDBSIZE"), num + 1U);
									}
								}
								else
								{
									this.lError.ForeColor = Color.Blue;
									this.lError.Text = string.Format(this.languageManager.GetMessage("@CORRECTDBSIZE"), num);
								}
							}
							this.gridDB.EndUpdate();
						}
					}
					this.Cursor = Cursors.Default;
				}
			}
		}

		/// <summary>
		/// Writes one export line in the same "index;value;comment" layout that the import reads,
		/// ending in CRLF.
		/// </summary>
		private void SaveDataRow(DataRow dr, StringBuilder sb)
		{
			sb.Append(string.Format("{0};{1};{2}\r\n", dr["Index"].ToString(), dr["Value"].ToString(), dr["Comment"].ToString()));
		}

		/// <summary>
		/// Writes sHeader and then one line per table row to the chosen file, in the system default
		/// encoding. If the file is read-only, a message is shown before writing is attempted; a
		/// failing write replaces it with the exception text.
		/// </summary>
		private void exportToolStripMenuItem_Click(object sender, EventArgs e)
		{
			SaveFileDialog saveFileDialog = new SaveFileDialog();
			saveFileDialog.InitialDirectory = this.m_SymDataSet.GetExportPath();
			saveFileDialog.Filter = "DB Export File|*.saiadbe";
			if (saveFileDialog.ShowDialog() == DialogResult.OK)
			{
				this.m_SymDataSet.SetExportPath(saveFileDialog.FileName);
				if (File.Exists(saveFileDialog.FileName) && (File.GetAttributes(saveFileDialog.FileName) & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
				{
					this.lError.Text = this.languageManager.GetMessage("@FILEREADONLY");
				}
				StringBuilder stringBuilder = new StringBuilder();
				stringBuilder.Append(DBEditDlg.sHeader);
				stringBuilder.Append("\r\n");
				foreach (DataRow dr in this.m_dbs.DBTable.Rows)
				{
					this.SaveDataRow(dr, stringBuilder);
				}
				try
				{
					using (TextWriter textWriter = new StreamWriter(saveFileDialog.FileName, false, Encoding.Default, stringBuilder.ToString().Length))
					{
						textWriter.WriteLine(stringBuilder.ToString());
						textWriter.Flush();
					}
					this.lError.ForeColor = Color.Black;
					this.lError.Text = this.languageManager.GetMessage("@EXPORTDONE");
				}
				catch (Exception ex)
				{
					this.lError.Text = ex.Message;
				}
			}
		}

		/// <summary>
		/// With a definition, each row's Value is refreshed from its DB item and the dialog is
		/// marked modified if any value differs. The value is stored as a signed int, so 4294967295
		/// is stored as "-1". Without a definition, the whole DB is read and the table rebuilt with
		/// indices 0 to count - 1.
		/// </summary>
		private void uploadToolStripMenuItem_Click(object sender, EventArgs e)
		{
			if (this.cbDefinition.Checked)
			{
				foreach (DataRow dataRow in this.m_dbs.DBTable.Rows)
				{
					int num;
					if (int.TryParse(dataRow["Index"].ToString(), out num))
					{
						uint num2;
						this.m_Online.ReadPcdDBItem(this.m_SymDataSet.m_sProject, this.DBAddress, 0U, (uint)num, out num2);
						if (string.Compare(dataRow["Value"].ToString(), num2.ToString(), false) != 0)
						{
							dataRow["Value"] = ((int)num2).ToString();
							this.m_bModified = true;
						}
					}
				}
			}
			else
			{
				uint num3;
				uint[] array;
				this.m_Online.ReadPcdDB(this.m_SymDataSet.m_sProject, this.DBAddress, 0U, out num3, out array);
				this.gridDB.BeginUpdate();
				this.m_dbs.DBTable.Rows.Clear();
				int num4 = 0;
				for (int i = 0; i < num3; i++)
				{
					DataRow dataRow2 = this.m_dbs.DBTable.NewRow();
					dataRow2["Name"] = "";
					dataRow2["Index"] = i.ToString();
					dataRow2["ID"] = num4++;
					dataRow2["Comment"] = "";
					dataRow2["Value"] = array[i].ToString();
					this.m_dbs.DBTable.Rows.Add(dataRow2);
				}
				this.txSize.Text = num3.ToString();
				this.gridDB.EndUpdate();
				// A DB that reads back with zero elements leaves the definition unchecked.
				this.cbDefinition.Checked = (num3 != 0U);
			}
			this.lError.ForeColor = Color.Black;
			this.lError.Text = this.languageManager.GetMessage("@UPLOADDONE");
		}

		/// <summary>
		/// Validates the table, then writes each row to the DB one item at a time. The writes
		/// happen only if the size box equals the element count read from the DB; otherwise that
		/// count is shown. An empty value is written as 0, and a value that is not an unsigned
		/// number is skipped.
		/// </summary>
		private void downloadToolStripMenuItem_Click(object sender, EventArgs e)
		{
			string empty = string.Empty;
			bool flag = this.CheckDBItems(out empty);
			if (!flag)
			{
				this.lError.ForeColor = Color.Red;
				this.lError.Text = empty;
				return;
			}
			uint num;
			uint[] array;
			this.m_Online.ReadPcdDB(this.m_SymDataSet.m_sProject, this.DBAddress, 0U, out num, out array);
			uint num2;
			if (uint.TryParse(this.txSize.Text, out num2) && num == num2)
			{
				foreach (object obj in this.m_dbs.DBTable.Rows)
				{
					DataRow dataRow = (DataRow)obj;
					int num3;
					if (int.TryParse(dataRow["Index"].ToString(), out num3))
					{
						uint num4 = 0U;
						if (dataRow["Value"].ToString().Length == 0 || uint.TryParse(dataRow["Value"].ToString(), out num4))
						{
							this.m_Online.WritePcdDBItems(this.m_SymDataSet.m_sProject, this.DBAddress, 0U, (uint)num3, 1U, num4);
						}
					}
				}
				this.lError.ForeColor = Color.Black;
				this.lError.Text = this.languageManager.GetMessage("@DOWNLOADDONE");
				return;
			}
			this.lError.ForeColor = Color.Blue;
			this.lError.Text = string.Format(this.languageManager.GetMessage("@INCORRECTDBSIZE"), num);
		}

		/// <summary>
		/// Any cell click clears the status line left by import, export, upload or validation.
		/// </summary>
		private void gridDB_CellClick(object sender, GridCellClickEventArgs e)
		{
			this.lError.Text = "";
		}

		private void txSize_TextChanged(object sender, EventArgs e)
		{
			this.lError.Text = "";
		}

		/// <summary>
		/// Toggling edit mode recomputes the enable states; Model_QueryCellInfo also reads the flag
		/// when it locks cells.
		/// </summary>
		private void editModeToolStripMenuItem_Click(object sender, EventArgs e)
		{
			this.m_bEditMode = !this.m_bEditMode;
			this.EnableControls();
		}

		/// <summary>
		/// Disposes the designer container when called from Dispose(); the base form then disposes
		/// its controls.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && this.components != null)
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Builds the controls, the context menu and the icon list. Image 10 of the icon list is
		/// the error marker that Model_QueryCellInfo puts on cells.
		/// </summary>
		private void InitializeComponent()
		{
			ComponentResourceManager componentResourceManager = new ComponentResourceManager(typeof(DBEditDlg));
			this.gridDB = new GridDataBoundGrid();
			this.cmnuGrid = new ContextMenuStrip();
			this.cmnuDeleteItem = new ToolStripMenuItem();
			this.toolStripMenuItem2 = new ToolStripSeparator();
			this.importToolStripMenuItem = new ToolStripMenuItem();
			this.exportToolStripMenuItem = new ToolStripMenuItem();
			this.toolStripMenuItem1 = new ToolStripSeparator();
			this.editModeToolStripMenuItem = new ToolStripMenuItem();
			this.uploadToolStripMenuItem = new ToolStripMenuItem();
			this.downloadToolStripMenuItem = new ToolStripMenuItem();
			this.label2 = new Label();
			this.txSize = new TextBox();
			this.label1 = new Label();
			this.btCancel = new Button();
			this.btOK = new Button();
			this.btCreate = new Button();
			this.btClearAll = new Button();
			this.cbDefinition = new CheckBox();
			this.groupBox1 = new GroupBox();
			this.lError = new Label();
			this.btHelp = new Button();
			this.iconList = new ImageList();
			((ISupportInitialize)this.gridDB).BeginInit();
			this.cmnuGrid.SuspendLayout();
			this.groupBox1.SuspendLayout();
			base.SuspendLayout();
			this.gridDB.AccessibleDescription = "Add\\edit db elements";
			this.gridDB.AccessibleName = "DB Edit Grid";
			this.gridDB.AllowDragSelectedCols = true;
			this.gridDB.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
			this.gridDB.BorderStyle = BorderStyle.FixedSingle;
			this.gridDB.ContextMenuStrip = this.cmnuGrid;
			this.gridDB.GridLineColor = SystemColors.GrayText;
			this.gridDB.Location = new Point(19, 75);
			this.gridDB.Name = "gridDB";
			this.gridDB.OptimizeInsertRemoveCells = true;
			this.gridDB.ShowCurrentCellBorderBehavior = GridShowCurrentCellBorder.GrayWhenLostFocus;
			this.gridDB.Size = new Size(405, 145);
			this.gridDB.SmartSizeBox = false;
			this.gridDB.SortBehavior = GridSortBehavior.Standard;
			this.gridDB.TabIndex = 5;
			this.gridDB.Text = "gridDataBoundGrid1";
			this.gridDB.ThemesEnabled = true;
			this.gridDB.TransparentBackground = true;
			this.gridDB.UseListChangedEvent = true;
			this.gridDB.CellClick +=  this.gridDB_CellClick;
			this.cmnuGrid.Items.AddRange(new ToolStripItem[]
			{
				this.cmnuDeleteItem,
				this.toolStripMenuItem2,
				this.importToolStripMenuItem,
				this.exportToolStripMenuItem,
				this.toolStripMenuItem1,
				this.editModeToolStripMenuItem,
				this.uploadToolStripMenuItem,
				this.downloadToolStripMenuItem
			});
			this.cmnuGrid.Name = "cmnuGrid";
			this.cmnuGrid.Size = new Size(159, 148);
			this.cmnuGrid.Opening +=  this.cmnuGrid_Opening;
			this.cmnuDeleteItem.Name = "cmnuDeleteItem";
			this.cmnuDeleteItem.ShortcutKeys = Keys.Delete;
			this.cmnuDeleteItem.Size = new Size(158, 22);
			this.cmnuDeleteItem.Text = "Delete Item";
			this.cmnuDeleteItem.Click +=  this.cmnuDeleteItem_Click;
			this.toolStripMenuItem2.Name = "toolStripMenuItem2";
			this.toolStripMenuItem2.Size = new Size(155, 6);
			this.toolStripMenuItem2.Visible = false;
			this.importToolStripMenuItem.Name = "importToolStripMenuItem";
			this.importToolStripMenuItem.Size = new Size(158, 22);
			this.importToolStripMenuItem.Text = "Import...";
			this.importToolStripMenuItem.Click +=  this.importToolStripMenuItem_Click;
			this.exportToolStripMenuItem.Name = "exportToolStripMenuItem";
			this.exportToolStripMenuItem.Size = new Size(158, 22);
			this.exportToolStripMenuItem.Text = "Export...";
			this.exportToolStripMenuItem.Click +=  this.exportToolStripMenuItem_Click;
			this.toolStripMenuItem1.Name = "toolStripMenuItem1";
			this.toolStripMenuItem1.Size = new Size(155, 6);
			this.editModeToolStripMenuItem.Name = "editModeToolStripMenuItem";
			this.editModeToolStripMenuItem.Size = new Size(158, 22);
			this.editModeToolStripMenuItem.Text = "Edit Mode";
			this.editModeToolStripMenuItem.Click +=  this.editModeToolStripMenuItem_Click;
			this.uploadToolStripMenuItem.Name = "uploadToolStripMenuItem";
			this.uploadToolStripMenuItem.Size = new Size(158, 22);
			this.uploadToolStripMenuItem.Text = "Upload";
			this.uploadToolStripMenuItem.Click +=  this.uploadToolStripMenuItem_Click;
			this.downloadToolStripMenuItem.Name = "downloadToolStripMenuItem";
			this.downloadToolStripMenuItem.Size = new Size(158, 22);
			this.downloadToolStripMenuItem.Text = "Download";
			this.downloadToolStripMenuItem.Click +=  this.downloadToolStripMenuItem_Click;
			this.label2.AutoSize = true;
			this.label2.Location = new Point(18, 59);
			this.label2.Name = "label2";
			this.label2.Size = new Size(44, 13);
			this.label2.TabIndex = 10;
			this.label2.Text = "&Content";
			this.txSize.AccessibleDescription = "Number of DB elements";
			this.txSize.AccessibleName = "DB Size";
			this.txSize.Location = new Point(19, 36);
			this.txSize.Name = "txSize";
			this.txSize.Size = new Size(178, 20);
			this.txSize.TabIndex = 4;
			this.txSize.TextChanged +=  this.txSize_TextChanged;
			this.label1.AutoSize = true;
			this.label1.Location = new Point(18, 19);
			this.label1.Name = "label1";
			this.label1.Size = new Size(83, 13);
			this.label1.TabIndex = 9;
			this.label1.Text = "&Size in elements";
			this.btCancel.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
			this.btCancel.CausesValidation = false;
			this.btCancel.DialogResult = DialogResult.Cancel;
			this.btCancel.Location = new Point(380, 269);
			this.btCancel.Name = "btCancel";
			this.btCancel.Size = new Size(75, 23);
			this.btCancel.TabIndex = 1;
			this.btCancel.Text = "Cancel";
			this.btCancel.UseVisualStyleBackColor = true;
			this.btCancel.Click +=  this.btCancel_Click;
			this.btOK.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
			this.btOK.Location = new Point(299, 269);
			this.btOK.Name = "btOK";
			this.btOK.Size = new Size(75, 23);
			this.btOK.TabIndex = 0;
			this.btOK.Text = "OK";
			this.btOK.UseVisualStyleBackColor = true;
			this.btOK.Click +=  this.btOK_Click;
			this.btCreate.Anchor = (AnchorStyles.Bottom | AnchorStyles.Left);
			this.btCreate.Location = new Point(93, 269);
			this.btCreate.Name = "btCreate";
			this.btCreate.Size = new Size(75, 23);
			this.btCreate.TabIndex = 7;
			this.btCreate.Text = "Create";
			this.btCreate.UseVisualStyleBackColor = true;
			this.btCreate.Click +=  this.btCreate_Click;
			this.btClearAll.Anchor = (AnchorStyles.Bottom | AnchorStyles.Left);
			this.btClearAll.Location = new Point(174, 269);
			this.btClearAll.Name = "btClearAll";
			this.btClearAll.Size = new Size(75, 23);
			this.btClearAll.TabIndex = 8;
			this.btClearAll.Text = "Clear";
			this.btClearAll.UseVisualStyleBackColor = true;
			this.btClearAll.Click +=  this.btClearAll_Click;
			this.cbDefinition.AutoSize = true;
			this.cbDefinition.Location = new Point(19, 0);
			this.cbDefinition.Name = "cbDefinition";
			this.cbDefinition.Size = new Size(70, 17);
			this.cbDefinition.TabIndex = 2;
			this.cbDefinition.Text = "&Definition";
			this.cbDefinition.UseVisualStyleBackColor = true;
			this.cbDefinition.CheckStateChanged +=  this.cbDefinition_CheckStateChanged;
			this.groupBox1.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
			this.groupBox1.Controls.Add(this.lError);
			this.groupBox1.Controls.Add(this.cbDefinition);
			this.groupBox1.Controls.Add(this.gridDB);
			this.groupBox1.Controls.Add(this.label1);
			this.groupBox1.Controls.Add(this.txSize);
			this.groupBox1.Controls.Add(this.label2);
			this.groupBox1.Location = new Point(12, 12);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new Size(443, 251);
			this.groupBox1.TabIndex = 3;
			this.groupBox1.TabStop = false;
			this.lError.Anchor = (AnchorStyles.Bottom | AnchorStyles.Left);
			this.lError.AutoSize = true;
			this.lError.ForeColor = Color.Red;
			this.lError.Location = new Point(16, 228);
			this.lError.Name = "lError";
			this.lError.Size = new Size(0, 13);
			this.lError.TabIndex = 11;
			this.btHelp.Anchor = (AnchorStyles.Bottom | AnchorStyles.Left);
			this.btHelp.Location = new Point(12, 269);
			this.btHelp.Name = "btHelp";
			this.btHelp.Size = new Size(75, 23);
			this.btHelp.TabIndex = 6;
			this.btHelp.Text = "&Help";
			this.btHelp.UseVisualStyleBackColor = true;
			this.btHelp.Click +=  this.btHelp_Click;
			this.iconList.ImageStream = (ImageListStreamer)componentResourceManager.GetObject("iconList.ImageStream");
			this.iconList.TransparentColor = Color.Transparent;
			this.iconList.Images.SetKeyName(0, "");
			this.iconList.Images.SetKeyName(1, "");
			this.iconList.Images.SetKeyName(2, "");
			this.iconList.Images.SetKeyName(3, "");
			this.iconList.Images.SetKeyName(4, "");
			this.iconList.Images.SetKeyName(5, "");
			this.iconList.Images.SetKeyName(6, "");
			this.iconList.Images.SetKeyName(7, "");
			this.iconList.Images.SetKeyName(8, "");
			this.iconList.Images.SetKeyName(9, "");
			this.iconList.Images.SetKeyName(10, "");
			this.iconList.Images.SetKeyName(11, "warning.ICO");
			base.AutoScaleDimensions = new SizeF(6f, 13f);
			base.AutoScaleMode = AutoScaleMode.Font;
			base.CancelButton = this.btCancel;
			base.ClientSize = new Size(467, 304);
			base.Controls.Add(this.btHelp);
			base.Controls.Add(this.groupBox1);
			base.Controls.Add(this.btCreate);
			base.Controls.Add(this.btClearAll);
			base.Controls.Add(this.btCancel);
			base.Controls.Add(this.btOK);
			base.Icon = (Icon)componentResourceManager.GetObject("$this.Icon");
			this.MinimizeBox = false;
			this.MinimumSize = new Size(440, 300);
			base.Name = "DBEditDlg";
			this.Text = "DBEditDlg";
			((ISupportInitialize)this.gridDB).EndInit();
			this.cmnuGrid.ResumeLayout(false);
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			base.ResumeLayout(false);
		}

		/// <summary>
		/// The first line of export files; import skips a first line equal to it.
		/// </summary>
		private const string sHeader = "INDEX;VALUE;COMMENT";

		/// <summary>
		/// ID of the edited symbol in SymbolTable; it is also the SymbolID used to select and write
		/// its element rows.
		/// </summary>
		private int m_SymbolID;

		/// <summary>
		/// Set by each close path so OnFormClosing doesn't save the column layout again or raise
		/// CloseEvent a second time.
		/// </summary>
		public bool m_bClose;

		/// <summary>
		/// The private table the grid edits. It is copied into the shared data set only by btOK.
		/// </summary>
		private DBSet m_dbs = new DBSet();

		private Symbols m_SymDataSet;

		private SymbolDataBase m_DB;

		private bool m_bReadOnly;

		/// <summary>
		/// Set when Enter is pressed on one of the last two rows; gridDB_CurrentCellActivating
		/// reads it once and clears it.
		/// </summary>
		private bool m_bEnter;

		private ErrorProvider m_ep = new ErrorProvider();

		/// <summary>
		/// Selects the online grid layout: extra columns, button cells, the refresh timer and only
		/// column 5 editable.
		/// </summary>
		private bool m_DBOnlineColumns;

		private bool m_bIsOnline;

		/// <summary>
		/// Address of the DB for online reads and writes; -1 means none was read, and Init then
		/// shows "&lt;missing&gt;" in Online.
		/// </summary>
		private int DBAddress = -1;

		private System.Windows.Forms.Timer RefreshTimer = new System.Windows.Forms.Timer();

		/// <summary>
		/// Lets an online or read-only dialog edit the grid anyway; it is toggled from the context
		/// menu.
		/// </summary>
		private bool m_bEditMode;

		/// <summary>
		/// Set when Up or Upload changes a Value, so btOK saves even for a read-only dialog.
		/// </summary>
		private bool m_bModified;

		private EditData m_Online;

		public LanguageManager languageManager;

		/// <summary>
		/// Maps an Index string to the message key of its first error; it is cleared at the start
		/// of each validation.
		/// </summary>
		private Hashtable m_htErrors = new Hashtable();

		private bool m_bTooltipVisible;

		private SuperToolTip spToolTip;

		private ToolTipInfo ttInfo;

		/// <summary>
		/// Last hovered cell, -1 until the first hover; used to skip measuring the same cell again
		/// while its tip is showing.
		/// </summary>
		private int m_iHoverRow = -1;

		private int m_iHoverCol = -1;

		private HelpManager helpMan = new HelpManager();

		private IContainer components;

		private GridDataBoundGrid gridDB;

		private Label label2;

		private TextBox txSize;

		private Label label1;

		private Button btCancel;

		private Button btOK;

		private Button btCreate;

		private Button btClearAll;

		private CheckBox cbDefinition;

		private GroupBox groupBox1;

		private Button btHelp;

		private ImageList iconList;

		private ContextMenuStrip cmnuGrid;

		private ToolStripMenuItem cmnuDeleteItem;

		private ToolStripSeparator toolStripMenuItem2;

		private ToolStripMenuItem importToolStripMenuItem;

		private ToolStripMenuItem exportToolStripMenuItem;

		private ToolStripSeparator toolStripMenuItem1;

		private ToolStripMenuItem uploadToolStripMenuItem;

		private ToolStripMenuItem downloadToolStripMenuItem;

		private Label lError;

		private ToolStripMenuItem editModeToolStripMenuItem;
	}
}
