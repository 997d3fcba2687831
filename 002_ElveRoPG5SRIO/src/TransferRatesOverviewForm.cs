/*
 * Lists each transfer-enabled base symbol of every station's modules and data transfers as one
 * row, and lets the user pick a new transfer rate for the selected rows from a context menu. Each
 * row's Tag holds a ChangedRate that records the loaded rate and the chosen one. The menu handlers
 * update the chosen rate and the Rate column. OK collects the rows whose rate differs into
 * ChangedRateList and closes the dialog with DialogResult.OK. Read-only rows keep the menu from
 * opening, and a read-only network disables OK.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using ElveRo.PG5.LanguageManagement;

namespace ElveRo.PG5.SRIO
{
	public partial class TransferRatesOverviewForm : Form, ILanguage
	{
		#region fields

		/// <summary>
		/// Stays null when OK finds no changed row, so callers must test for null before reading
		/// it.
		/// </summary>
		public List<ChangedRate> ChangedRateList;
		LanguageManager languageManager;

		#endregion fields
		#region structures & classes

		/// <summary>
		/// One instance per list row, kept in ListViewItem.Tag; the symbol is identified by
		/// StationID, sModuleID and BaseIndex.
		/// </summary>
		public class ChangedRate
		{
			public string sName;
			public int StationID, iNewRate, iOldRate;
			public string sModuleID;
			public int BaseIndex;
			public bool bReadOnly;
		}

		#endregion structures & classes

		/// <summary>
		/// The constructor for the transfer rates overview window.
		/// </summary>
		public TransferRatesOverviewForm()
		{
			InitializeComponent();
			// Must run before OnLoad, because OnLoad and addModule use languageManager without a
			// null check.
			SetLanguage();
		}

		#region Implementation of ILanguage

		public void SetLanguage()
		{
			if (languageManager == null)
				languageManager = new LanguageManager(this);
			languageManager.SetControlLanguage(this);
		}

		#endregion Implementation of ILanguage

		#region event handlers

		private void OnLoad(object sender, EventArgs e)
		{
			if(!LanverexLib.RestoreWindowPlacement(this, Program.sAppName, Name, true))
				CenterToParent();

			string[] asColText = null;
			string s = languageManager.GetString(Name, "columns");
			if(s!=null)
				asColText = s.Split(';');
			// Falls back to the built-in headers when the translation is missing or does not split
			// into exactly five parts, matching the five columns indexed below.
			if(s==null || asColText.Length!=5)
				asColText = "RIO;Slot;Manager Symbol;Rate;ID".Split(';');
			for(int i=0; i < asColText.Length; i++)
			{
				listView1.Columns[i].Text = asColText[i];
			}
			int[] aiColWidth = new int[] { 70, 150, 200, 60, 60 };
			Utils.RestoreColumnWidths(listView1, Program.sAppName, Name, aiColWidth);

			// For each station, its modules are added before its data transfers; modules with
			// TransferDisabled set get no rows.
			foreach(Network.Station station in Program.Network.Stations)
			{
				foreach(Network.Module module in station.Modules)
				{
					if(!module.TransferDisabled)
						addModule(station, module);
				}
				if(station.DataTransfers!=null)
				{
					foreach(Network.Module module in station.DataTransfers)
					{
						if(!module.TransferDisabled)
							addModule(station, module);
					}
				}
			}
			// Preselects the first row so the context menu has a target straight away.
			if(listView1.Items.Count > 0)
				listView1.Items[0].Selected = true;


			if(Program.Network.IsReadOnly)
				buttonOK.Enabled = false;
		}


		private void addModule(Network.Station station, Network.Module module)
		{
			// BaseIndex is i, the raw position in module.Symbols, which also counts the non-base
			// symbols skipped here.
			for (int i=0; i < module.Symbols.Count; i++)
			{
				Network.Symbol symbol = module.Symbols[i];
				if (!symbol.IsBaseSymbol)
					continue;


				ListViewItem item = listView1.Items.Add(station.StationName);
				ChangedRate info = new ChangedRate();

                    info.sName = station.StationName;
                    info.StationID = station.StationID;
                    info.sModuleID = module.ModuleID;
                    info.BaseIndex = i;
                    info.iOldRate = symbol.TransferRate;
                    info.iNewRate = symbol.TransferRate;
                    // A row is read-only when either the whole network or its station is.
                    info.bReadOnly = Program.Network.IsReadOnly || station.IsReadOnly;
                    item.Tag = info;

                    // Slot
                    string sSlot;
                    // A SlotNumber of 0 or more is a slot module, for example slot 2 with
                    // description "DI" gives "Slot 2: DI". A value of -1 is a data transfer array,
                    // and any other value calls Program.Bug and stops adding this module's
                    // remaining symbols.
                    if (module.SlotNumber >= 0)
                    {
						sSlot = languageManager.GetString(Name, "M003");
						if(string.IsNullOrEmpty(sSlot))
							sSlot = "Slot";
						sSlot = string.Format("{0} {1}: {2}", sSlot, module.SlotNumber, module.ModuleDesc);
                        item.SubItems.Add(sSlot);
                    }
                    else if (module.SlotNumber == -1)
                    {
						sSlot = languageManager.GetString(Name, "M001");
						if(string.IsNullOrEmpty(sSlot))
							sSlot = "Data Transfer Array";

						// For a MasterName of "A.B.C", n is 3, becomes 4, and the text ends in ":
						// C". A dot at position 0 is not stripped.
						int n = symbol.MasterName.LastIndexOf('.');
						if (n > 0)
						{
							// Don't show the prefix of the data array.
							n++;
							sSlot = sSlot + ": " + symbol.MasterName.Substring(n, symbol.MasterName.Length - n);
						}

						item.SubItems.Add(sSlot);
                    }
                    else
                    {
                        Program.Bug();
                        return;
                    }

                    // Manager symbol
                    item.SubItems.Add(symbol.MasterName);

                    // Transfer rate
					sSlot = string.Format("{0}ms", symbol.TransferRate);
                    // Uses the same "{0}ms" form as the menu item texts, which
                    // OnContextMenuStripOpened compares against; SetTransferRate rewrites this
                    // subitem by index 3.
                    item.SubItems.Add(sSlot);

                    // Transfer ID
                    item.SubItems.Add(symbol.TransferID.ToString());
				}
			}


		/// <summary>
		/// Saves the window placement and column widths under the form's Name, to be restored by
		/// OnLoad.
		/// </summary>
		void OnFormClosing(object sender, FormClosingEventArgs e)
		{
			LanverexLib.SaveWindowPlacement(this, Program.sAppName, Name);
			Utils.SaveColumnWidths(listView1, Program.sAppName, Name);
		}

		/// <summary>
		/// Checks the selected rows in order. The first writable row ends the check and lets the
		/// menu open, while a read-only row met before it shows an error and cancels opening.
		/// </summary>
		private void OnContextMenuStripOpening(object sender, System.ComponentModel.CancelEventArgs e)
		{
			foreach(ListViewItem item in listView1.SelectedItems)
			{
				ChangedRate rate = item.Tag as ChangedRate;
				if(rate==null)
					continue;

				if(!rate.bReadOnly)
					return;

				string sTitle = languageManager.GetString(Name, "M002");
				if(string.IsNullOrEmpty(sTitle))
					sTitle = "RIO '{0}' is read-only, the transfer rate cannot be changed.";
				string sMessage = string.Format(sTitle, rate.sName);
				MessageBox.Show(this, sMessage, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
				e.Cancel = true;
				break;
			}
		}

		/// <summary>
		/// Occurs when the context menu has been displayed.
		/// </summary>
		private void OnContextMenuStripOpened(object sender, EventArgs e)
		{
			// The enabled and checked states come from the focused row only. For example, if its
			// iNewRate is 200, the "200ms" item is checked.
			if(listView1.FocusedItem==null)
				return;
			ChangedRate rate = listView1.FocusedItem.Tag as ChangedRate;
			if(rate==null)
			{
				Program.Bug();
				return;
			}
			string sRate = string.Format("{0}ms", rate.iNewRate);

			foreach (ToolStripItem item in contextMenuStrip1.Items)
			{
				bool bEnabled = false;
				bool bChecked = false;
				ToolStripMenuItem menuItem = item as ToolStripMenuItem;
				if (menuItem != null && listView1.SelectedItems.Count > 0)
				{
					if (!rate.bReadOnly)
						bEnabled = true;
					if(menuItem.Text==sRate)
						bChecked = true;
				}
				menuItem.Enabled = bEnabled;
				menuItem.Checked = bChecked;
			}
		}

		/// <summary>
		/// Show the context menu when the ListView is double-clicked.
		/// </summary>
		private void OnMouseDoubleClick(object sender, MouseEventArgs e)
		{
			Point pos = listView1.PointToScreen(e.Location);
			contextMenuStrip1.Show(pos);
		}

		private void OnContextMenuClick10(object sender, EventArgs e)
		{
			SetTransferRate(10);
		}

		private void OnContextMenuClick50(object sender, EventArgs e)
		{
			SetTransferRate(50);
		}

		private void OnContextMenuClick100(object sender, EventArgs e)
		{
			SetTransferRate(100);
		}

		private void OnContextMenuClick200(object sender, EventArgs e)
		{
			SetTransferRate(200);
		}

		private void OnContextMenuClick400(object sender, EventArgs e)
		{
			SetTransferRate(400);
		}

		private void ContextMenuClick800(object sender, EventArgs e)
		{
			SetTransferRate(800);
		}

		/// <summary>
		/// Applies iRate to every selected row, updating both iNewRate and the Rate column, and
		/// stops at the first row without a ChangedRate.
		/// </summary>
		private void SetTransferRate(int iRate)
		{
			string sRate = string.Format("{0}ms", iRate);
			foreach(ListViewItem item in listView1.SelectedItems)
			{
				ChangedRate rate = item.Tag as ChangedRate;
				if(rate==null)
				{
					Program.Bug();
					break;
				}
				rate.iNewRate = iRate;
				item.SubItems[3].Text = sRate;
			}
		}

		private void OnKeyDown(object sender, KeyEventArgs e)
		{
			// Ctrl+A selects every row, so one menu choice can set all rates at once.
			if(e.Control && e.KeyCode==Keys.A)
			{
				foreach(ListViewItem item in listView1.Items)
					item.Selected = true;
			}
		}

		private void OnHelp(object sender, EventArgs e)
		{
			Program.MainForm.ShowHelp( Name );
		}

		/// <summary>
		/// A row whose rate was changed and then set back to the loaded value is not collected.
		/// Setting DialogResult closes the modal dialog.
		/// </summary>
		private void OnOK(object sender, EventArgs e)
		{
			// Create a list of all rates that have changed:

			foreach(ListViewItem item in listView1.Items)
			{
				ChangedRate info = item.Tag as ChangedRate;
				if (info == null)
					continue;

				if(info.iOldRate==info.iNewRate)
					continue;

				if(ChangedRateList==null)
					ChangedRateList = new List<ChangedRate>();
				ChangedRateList.Add(info);
			}
			DialogResult = DialogResult.OK;
		}

		private void OnHelpRequested(object sender, HelpEventArgs hlpevent)
		{
			// F1 opens the same help as the Help button, and marking the event handled stops it
			// from being passed on.
			OnHelp(sender, EventArgs.Empty);
			hlpevent.Handled = true;
		}

		#endregion event handlers
	}
}
