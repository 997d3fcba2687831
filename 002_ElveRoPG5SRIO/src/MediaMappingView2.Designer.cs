using System;
using System.Collections.Generic;
using System.Windows.Forms;

using ElveRo.PG5.LanguageManagement;

namespace ElveRo.PG5.SRIO
{
    public partial class MediaMappingView2 : System.Windows.Forms.UserControl, ISRIOView, ILanguage
    {
        /// <summary>
        /// Static, so all instances of this view share a single builder.
        /// </summary>
        protected static System.Text.StringBuilder ModuleTextBuilder = new System.Text.StringBuilder();

        /// <summary>
        /// Marked serializable so instances can travel inside clipboard and drag data objects.
        /// </summary>
        [Serializable()]
        public class TagData
        {
            public int StationID;
            public string sModuleID;
            public int BaseIndex;
            public int SymbolOffset;

            public TagData(int stationID, string sModuleID, int baseIndex, int symbolOffset)
            {
                StationID = stationID;
                this.sModuleID = sModuleID;
                BaseIndex = baseIndex;
                SymbolOffset = symbolOffset;
            }

            /// <summary>
            /// Copies all four fields, so the new instance can be changed without touching the
            /// source.
            /// </summary>
            public TagData(TagData tagData)
            {
                StationID = tagData.StationID;
                sModuleID = tagData.sModuleID;
                BaseIndex = tagData.BaseIndex;
                SymbolOffset = tagData.SymbolOffset;
            }

            /// <summary>
            /// This overloads Equals rather than overriding it, so collections and object-typed
            /// comparisons still use reference equality, and GetHashCode is not consistent with
            /// this test. A null argument returns false.
            /// </summary>
            public bool Equals(TagData tagData)
            {
                if (tagData == null)
                {
                    return false;
                }
                return (StationID == tagData.StationID &&
                    sModuleID == tagData.sModuleID &&
                    BaseIndex == tagData.BaseIndex &&
                    SymbolOffset == tagData.SymbolOffset);
            }
        }


        /// <summary>
        /// Serializable because it is placed on the clipboard. Every field it holds must stay
        /// serializable, or storing it will fail.
        /// </summary>
        [Serializable()]
        protected class SRIOClipboardData
        {
            public enum DataType
            {
                Unknown,
                MasterSymbols,
                SlaveSymbols,
                Comments,
                DataTransferArrays,
                MasterAddress,
                SlaveAddress
            }

            public TagData TagData;
            public int Column;
            public bool bCut;

            public DataType Type;
            public int Count;
            public List<TagData> TagList;
            public List<Network.Module> ModuleList;

            /// <summary>
            /// ModuleList is not set here and stays null until assigned separately.
            /// </summary>
            public SRIOClipboardData(TagData tagData, int column, DataType type, int count, List<TagData> tagList, bool bCut)
            {
                TagData = tagData;
                Column = column;
                Type = type;
                Count = count;
                TagList = tagList;
                this.bCut = bCut;
            }
        }

        public enum ClipFormat
        {
            Names,
            Tabbed,
            PG5Internal
        }

        public enum ColNum
        {
            Button,
            MasterSymbol,
            MasterType,
            MasterAdds,
            MasterComment,
            Timing,
            Dir,
            SlaveSymbol,
            SlaveType,
            SlaveAdds,
            SlaveComment,
            /// <summary>
            /// Count must stay last so that it equals the number of real columns.
            /// </summary>
            Count
        }

        protected enum Expanded
        {
            None,
            Station,
            Module
        }

        #region Windows Form Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MediaMappingView2));
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.idDeviceConfigurator = new System.Windows.Forms.ToolStripMenuItem();
            this.idCrossReferenceList = new System.Windows.Forms.ToolStripMenuItem();
            this.idAddToWatchWindow = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator7 = new System.Windows.Forms.ToolStripSeparator();
            this.idTransferRate = new System.Windows.Forms.ToolStripMenuItem();
            this.idTransferDisabled = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
            this.idCut = new System.Windows.Forms.ToolStripMenuItem();
            this.idCopy = new System.Windows.Forms.ToolStripMenuItem();
            this.idPaste = new System.Windows.Forms.ToolStripMenuItem();
            this.idDelete = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.idNewDataTransferArray = new System.Windows.Forms.ToolStripMenuItem();
            this.idEditDataTransferArray = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.idExpandAll = new System.Windows.Forms.ToolStripMenuItem();
            this.idShowRIOs = new System.Windows.Forms.ToolStripMenuItem();
            this.idShowModules = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.idColumns = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator6 = new System.Windows.Forms.ToolStripSeparator();
            this.idSymbolTagNames = new System.Windows.Forms.ToolStripMenuItem();
            this.idRIOProperties = new System.Windows.Forms.ToolStripMenuItem();
            this.imageList2 = new System.Windows.Forms.ImageList(this.components);
            this.treeListView1 = new TreeListView();
            this.contextMenuStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // imageList1
            // 
            this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
            this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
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
            this.imageList1.Images.SetKeyName(22, "ButtonMinus.bmp");
            this.imageList1.Images.SetKeyName(23, "ButtonPlus.bmp");
            this.imageList1.Images.SetKeyName(24, "projectManager");
            this.imageList1.Images.SetKeyName(25, "Icon1.ico");
            this.imageList1.Images.SetKeyName(26, "Icon2.ico");
            this.imageList1.Images.SetKeyName(27, "Icon3.ico");
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.idDeviceConfigurator,
            this.idCrossReferenceList,
            this.idAddToWatchWindow,
            this.toolStripSeparator7,
            this.idTransferRate,
            this.idTransferDisabled,
            this.toolStripSeparator4,
            this.idCut,
            this.idCopy,
            this.idPaste,
            this.idDelete,
            this.toolStripSeparator3,
            this.idNewDataTransferArray,
            this.idEditDataTransferArray,
            this.toolStripSeparator1,
            this.idExpandAll,
            this.idShowRIOs,
            this.idShowModules,
            this.toolStripSeparator2,
            this.idColumns,
            this.toolStripSeparator6,
            this.idSymbolTagNames,
            this.idRIOProperties});
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            this.contextMenuStrip1.Size = new System.Drawing.Size(253, 436);
            this.contextMenuStrip1.Opened += new System.EventHandler(this.OnContextMenuOpened);
            // 
            // idDeviceConfigurator
            // 
            this.idDeviceConfigurator.Name = "idDeviceConfigurator";
            this.idDeviceConfigurator.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.D)));
            this.idDeviceConfigurator.Size = new System.Drawing.Size(252, 22);
            this.idDeviceConfigurator.Text = "&Device Configurator";
            this.idDeviceConfigurator.Click += new System.EventHandler(this.OnDeviceConfigurator);
            // 
            // idCrossReferenceList
            // 
            this.idCrossReferenceList.Name = "idCrossReferenceList";
            this.idCrossReferenceList.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.L)));
            this.idCrossReferenceList.Size = new System.Drawing.Size(252, 22);
            this.idCrossReferenceList.Text = "Cross-Reference &List";
            this.idCrossReferenceList.Click += new System.EventHandler(this.OnCrossReferenceList);
            // 
            // idAddToWatchWindow
            // 
            this.idAddToWatchWindow.Name = "idAddToWatchWindow";
            this.idAddToWatchWindow.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.W)));
            this.idAddToWatchWindow.Size = new System.Drawing.Size(252, 22);
            this.idAddToWatchWindow.Text = "Add To Watch Window";
            this.idAddToWatchWindow.Click += new System.EventHandler(this.OnAddToWatchWindow);
            // 
            // toolStripSeparator7
            // 
            this.toolStripSeparator7.Name = "toolStripSeparator7";
            this.toolStripSeparator7.Size = new System.Drawing.Size(249, 6);
            // 
            // idTransferRate
            // 
            this.idTransferRate.Name = "idTransferRate";
            this.idTransferRate.Size = new System.Drawing.Size(252, 22);
            this.idTransferRate.Text = "&Transfer Rate...";
            this.idTransferRate.Click += new System.EventHandler(this.OnTransferRate);
            // 
            // idTransferDisabled
            // 
            this.idTransferDisabled.Name = "idTransferDisabled";
            this.idTransferDisabled.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.B)));
            this.idTransferDisabled.Size = new System.Drawing.Size(252, 22);
            this.idTransferDisabled.Text = "Disa&ble Transfer";
            this.idTransferDisabled.Click += new System.EventHandler(this.OnTransferDisabled);
            // 
            // toolStripSeparator4
            // 
            this.toolStripSeparator4.Name = "toolStripSeparator4";
            this.toolStripSeparator4.Size = new System.Drawing.Size(249, 6);
            // 
            // idCut
            // 
            this.idCut.Name = "idCut";
            this.idCut.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.X)));
            this.idCut.Size = new System.Drawing.Size(252, 22);
            this.idCut.Text = "Cu&t";
            this.idCut.Click += new System.EventHandler(this.OnCut);
            // 
            // idCopy
            // 
            this.idCopy.Name = "idCopy";
            this.idCopy.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.C)));
            this.idCopy.Size = new System.Drawing.Size(252, 22);
            this.idCopy.Text = "&Copy";
            this.idCopy.Click += new System.EventHandler(this.OnCopy);
            // 
            // idPaste
            // 
            this.idPaste.Name = "idPaste";
            this.idPaste.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.V)));
            this.idPaste.Size = new System.Drawing.Size(252, 22);
            this.idPaste.Text = "&Paste";
            this.idPaste.Click += new System.EventHandler(this.OnPaste);
            // 
            // idDelete
            // 
            this.idDelete.Name = "idDelete";
            this.idDelete.ShortcutKeyDisplayString = "Del";
            this.idDelete.Size = new System.Drawing.Size(252, 22);
            this.idDelete.Text = "D&elete";
            this.idDelete.Click += new System.EventHandler(this.OnDelete);
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            this.toolStripSeparator3.Size = new System.Drawing.Size(249, 6);
            // 
            // idNewDataTransferArray
            // 
            this.idNewDataTransferArray.Name = "idNewDataTransferArray";
            this.idNewDataTransferArray.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.T)));
            this.idNewDataTransferArray.Size = new System.Drawing.Size(252, 22);
            this.idNewDataTransferArray.Text = "New Data Transfer Array...";
            this.idNewDataTransferArray.Click += new System.EventHandler(this.OnNewDataTransferArray);
            // 
            // idEditDataTransferArray
            // 
            this.idEditDataTransferArray.Name = "idEditDataTransferArray";
            this.idEditDataTransferArray.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.E)));
            this.idEditDataTransferArray.Size = new System.Drawing.Size(252, 22);
            this.idEditDataTransferArray.Text = "Edit Data Transfer Array...";
            this.idEditDataTransferArray.Click += new System.EventHandler(this.OnEditDataTransferArray);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(249, 6);
            // 
            // idExpandAll
            // 
            this.idExpandAll.Name = "idExpandAll";
            this.idExpandAll.ShortcutKeyDisplayString = "Ctrl +";
            this.idExpandAll.Size = new System.Drawing.Size(252, 22);
            this.idExpandAll.Text = "E&xpand All";
            this.idExpandAll.Click += new System.EventHandler(this.OnExpandAll);
            // 
            // idShowRIOs
            // 
            this.idShowRIOs.Name = "idShowRIOs";
            this.idShowRIOs.ShortcutKeyDisplayString = "Ctrl -";
            this.idShowRIOs.Size = new System.Drawing.Size(252, 22);
            this.idShowRIOs.Text = "S&how RIOs";
            this.idShowRIOs.Click += new System.EventHandler(this.OnCollapseAll);
            // 
            // idShowModules
            // 
            this.idShowModules.Name = "idShowModules";
            this.idShowModules.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.M)));
            this.idShowModules.Size = new System.Drawing.Size(252, 22);
            this.idShowModules.Text = "Show &Modules";
            this.idShowModules.Click += new System.EventHandler(this.OnShowModules);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(249, 6);
            // 
            // idColumns
            // 
            this.idColumns.Name = "idColumns";
            this.idColumns.Size = new System.Drawing.Size(252, 22);
            this.idColumns.Text = "Sho&w/Hide Columns...";
            this.idColumns.Click += new System.EventHandler(this.OnColumns);
            // 
            // toolStripSeparator6
            // 
            this.toolStripSeparator6.Name = "toolStripSeparator6";
            this.toolStripSeparator6.Size = new System.Drawing.Size(249, 6);
            // 
            // idSymbolTagNames
            // 
            this.idSymbolTagNames.Name = "idSymbolTagNames";
            this.idSymbolTagNames.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.G)));
            this.idSymbolTagNames.Size = new System.Drawing.Size(252, 22);
            this.idSymbolTagNames.Text = "Symbol Ta&g Names...";
            this.idSymbolTagNames.Click += new System.EventHandler(this.OnSymbolTagNames);
            // 
            // idRIOProperties
            // 
            this.idRIOProperties.Name = "idRIOProperties";
            this.idRIOProperties.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Alt | System.Windows.Forms.Keys.Return)));
            this.idRIOProperties.Size = new System.Drawing.Size(252, 22);
            this.idRIOProperties.Text = "&RIO Properties...";
            this.idRIOProperties.Click += new System.EventHandler(this.OnStationProperties);
            // 
            // imageList2
            // 
            this.imageList2.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList2.ImageStream")));
            this.imageList2.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList2.Images.SetKeyName(0, "Icon1.ico");
            this.imageList2.Images.SetKeyName(1, "Icon2.ico");
            this.imageList2.Images.SetKeyName(2, "Icon3.ico");
            // 
            // treeListView1
            // 
            this.treeListView1.AllowDrop = true;
            this.treeListView1.CellImageList = null;
            this.treeListView1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.treeListView1.DropHighlightBackBrush = System.Drawing.Color.PowderBlue;
            this.treeListView1.DropHighlightCell = null;
            this.treeListView1.FocusRectangleColor = System.Drawing.Color.Black;
            this.treeListView1.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.treeListView1.FullRowSelect = true;
            this.treeListView1.GridColor = System.Drawing.Color.Silver;
            this.treeListView1.ListMode = false;
            this.treeListView1.Location = new System.Drawing.Point(0, 0);
            this.treeListView1.Name = "treeListView1";
            this.treeListView1.NoButtonColumn = false;
            this.treeListView1.OwnerDraw = true;
            this.treeListView1.SelectedCellFocusedBackColor = System.Drawing.Color.White;
            this.treeListView1.SelectedCellNotFocusedBackColor = System.Drawing.Color.LightSkyBlue;
            this.treeListView1.SelectedEditableCellBackColor = System.Drawing.Color.White;
            this.treeListView1.SelectionBackColor = System.Drawing.Color.DodgerBlue;
            this.treeListView1.SelectionForeColor = System.Drawing.Color.White;
            this.treeListView1.ShowItemToolTips = true;
            this.treeListView1.Size = new System.Drawing.Size(150, 150);
            this.treeListView1.TabIndex = 1;
            this.treeListView1.TextFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.treeListView1.TreeColor = System.Drawing.Color.Black;
            this.treeListView1.UseCompatibleStateImageBehavior = false;
            this.treeListView1.View = System.Windows.Forms.View.Details;
            this.treeListView1.ItemDrag += new System.Windows.Forms.ItemDragEventHandler(this.OnItemDrag);
            this.treeListView1.ItemSelectionChanged += new System.Windows.Forms.ListViewItemSelectionChangedEventHandler(this.OnItemSelectionChanged);
            this.treeListView1.DragDrop += new System.Windows.Forms.DragEventHandler(this.OnDragDrop);
            this.treeListView1.DragEnter += new System.Windows.Forms.DragEventHandler(this.OnDragEnter);
            this.treeListView1.DragOver += new System.Windows.Forms.DragEventHandler(this.OnDragOver);
            this.treeListView1.DragLeave += new System.EventHandler(this.OnDragLeave);
            this.treeListView1.KeyDown += new System.Windows.Forms.KeyEventHandler(this.OnKeyDown);
            // 
            // MediaMappingView2
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ContextMenuStrip = this.contextMenuStrip1;
            this.Controls.Add(this.treeListView1);
            this.Name = "MediaMappingView2";
            this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.OnHelpRequested);
            this.contextMenuStrip1.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion
    }
}
