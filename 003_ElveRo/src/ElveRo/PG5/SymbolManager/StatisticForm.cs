/*
 * Shows usage statistics as a read-only grid grouped by type. Init must be called before the form
 * loads: the Load handler runs InitGrid, which binds and configures the grid only when a statistic
 * object has been stored, and otherwise leaves it empty and unconfigured. InitGrid also hooks the
 * cell-style and resize handlers, so styling and the Description column's resizing apply only
 * after it has run.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using ElveRo.PG5.SymbolDB;
using Syncfusion.Windows.Forms.Grid.Grouping;
using Syncfusion.Windows.Forms.Grid;
using Syncfusion.Grouping;
using Syncfusion.Windows.Forms.Tools;


namespace ElveRo.PG5.SymbolManager
{
    public partial class StatisticForm : Form
    {
        private Statistic DB;

        public StatisticForm()
        {
            InitializeComponent();
            Load += new EventHandler(StatisticForm_Load);
        }
        
        private void StatisticForm_Load(object sender, EventArgs e)
        {
           InitGrid();
        }

        private void InitGrid()
        {
            if (DB != null)
            {
                grStatistic.BeginInit();
                grStatistic.DataSource = DB.TableStatistic;

                // Rows cannot be added, removed, sorted or resized, while columns can still be
                // dragged.
                grStatistic.TableDescriptor.AllowNew = false;
                grStatistic.TableDescriptor.AllowRemove = false;
                grStatistic.AllowDrop = true;

                grStatistic.TableOptions.AllowDragColumns = true;
                grStatistic.TableOptions.AllowDropDownCell = false;
                grStatistic.TableOptions.AllowMultiColumnSort = false;
                grStatistic.TableOptions.AllowSortColumns = false;
                grStatistic.TableModel.Options.ResizeColsBehavior = GridResizeCellsBehavior.None;
                grStatistic.TableModel.Options.ResizeRowsBehavior = GridResizeCellsBehavior.None;

                // Rows are grouped by the Type column, each group starting expanded under the
                // caption "Type: {Category}" with the top-level caption hidden; only the six
                // listed columns are shown.
                grStatistic.TableDescriptor.ChildGroupOptions.CaptionText = "Type: {Category}";
                grStatistic.TableDescriptor.ChildGroupOptions.IsExpandedInitialValue = true;
                grStatistic.TableDescriptor.VisibleColumns.Clear();
                grStatistic.TableDescriptor.VisibleColumns.Add("Name");
                grStatistic.TableDescriptor.VisibleColumns.Add("First");
                grStatistic.TableDescriptor.VisibleColumns.Add("Last");
                grStatistic.TableDescriptor.VisibleColumns.Add("Used");
                grStatistic.TableDescriptor.VisibleColumns.Add("Free");
                grStatistic.TableDescriptor.VisibleColumns.Add("Description");
                grStatistic.TableDescriptor.GroupedColumns.AddRange(new SortColumnDescriptor[] { new SortColumnDescriptor("Type") });
                grStatistic.TableDescriptor.TopLevelGroupOptions.ShowCaption = false;
                // Whole rows are selected, and several can be selected at once.
                grStatistic.TableOptions.AllowSelection = GridSelectionFlags.Row | GridSelectionFlags.AlphaBlend;
                grStatistic.TableOptions.ListBoxSelectionMode = SelectionMode.MultiExtended;
                grStatistic.QueryCellStyleInfo += new GridTableCellStyleInfoEventHandler(grStatistic_QueryCellStyleInfo);
                grStatistic.Resize += new EventHandler(grStatistic_Resize);
                grStatistic.EndInit();
                SetColumnWidth();
                // Description gets the form width less 380, where 300 is the sum of the five fixed
                // widths from SetColumnWidth; a form 760 pixels wide gives it 380 pixels.
                grStatistic.TableDescriptor.Columns["Description"].Width = this.Width - 80 - 300;
            }
        }

        private void grStatistic_Resize(object sender, EventArgs e)
        {
            // The grid is anchored to all four sides, so it resizes with the form and Description
            // is recomputed from the form's new width.
            grStatistic.TableDescriptor.Columns["Description"].Width = this.Width - 80 - 300;
        }

        /// <summary>
        /// The 100 given to Description here is overwritten right after this call by the
        /// width-based value.
        /// </summary>
        private void SetColumnWidth()
        {
            grStatistic.TableDescriptor.Columns["Name"].Width = 100;
            grStatistic.TableDescriptor.Columns["First"].Width = 50;
            grStatistic.TableDescriptor.Columns["Last"].Width = 50;
            grStatistic.TableDescriptor.Columns["Used"].Width = 50;
            grStatistic.TableDescriptor.Columns["Free"].Width = 50;
            grStatistic.TableDescriptor.Columns["Description"].Width = 100;
        }

        /// <summary>
        /// Cells whose display element belongs to a record and whose column index exceeds 1 become
        /// static, read-only, disabled and blue on white; column 2 is drawn black and column 7
        /// green.
        /// </summary>
        private void grStatistic_QueryCellStyleInfo(object sender, Syncfusion.Windows.Forms.Grid.Grouping.GridTableCellStyleInfoEventArgs e)
        {
            Syncfusion.Grouping.Record rc = e.TableCellIdentity.DisplayElement.ParentRecord;
            if (rc != null && e.TableCellIdentity.ColIndex > 1)
            {  
                e.Style.BackColor = Color.White;
                e.Style.CellType = "Static";
                e.Style.ReadOnly = true;
                e.Style.Enabled = false;
                e.Style.TextColor = Color.Blue;
                if (e.TableCellIdentity.ColIndex == 2)
                {
                    e.Style.TextColor =Color.Black;
                    e.Style.BackColor = Color.White;
                }
                else
                    if (e.TableCellIdentity.ColIndex == 7)
                    {
                        e.Style.TextColor = Color.Green;
                    }
            }
        }

        private void btClose_Click(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Only stores the statistic; the grid is built from it when the form loads.
        /// </summary>
        internal void Init(Statistic statistic)
        {
            DB = statistic;
        }
   }
}
