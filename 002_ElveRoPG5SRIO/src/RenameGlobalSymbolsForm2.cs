/*
 * Builds a dialog that lists public symbols whose names changed in the network and writes the ones
 * the user checks into rename files. OnLoad walks every station and adds a row for each renamed
 * station-level symbol, master symbol and data-transfer slave symbol through the AddRenamedSymbols
 * overloads and AddRenamedSymbolToList. Each row carries a TagData and a checkbox, and the number
 * of checked rows decides whether Rename is enabled. OnRename checks the count and looks for
 * duplicates, then calls RenameGlobalSymbols, which makes sure the SPM window can be found and
 * runs one writing pass for master rows and one for slave rows. Both passes go through
 * IterateCheckedSymbols and share the rename* fields. The dialog ends with Yes after renaming, No
 * for Don't Rename or an empty list, and Cancel otherwise.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Text;
using ElveRo.PG5.LanguageManagement;

namespace ElveRo.PG5.SRIO
{
	public partial class RenameGlobalSymbolsForm2 : Form, ILanguage
	{

		// Constructor.  2010/9/8
		//
		public RenameGlobalSymbolsForm2()
		{
			// SetLanguage runs after InitializeComponent so that the controls it translates
			// already exist.
			InitializeComponent();
			SetLanguage();
		}

		//
		// Set Language
		//
		public void SetLanguage()
		{
			// The manager is created only once, so calling SetLanguage again just reapplies the
			// texts.
			if (this.languageManager == null)
			{
				this.languageManager = new LanguageManager(this);
			}
			this.languageManager.SetControlLanguage(this);
		}
		
		//
		// OnLoad - initialize lists and check symbols
		//
		private void OnLoad(object sender, EventArgs e)
		{
			LanverexLib.RestoreWindowPlacement(this, Program.sAppName, this.Name, true);

			// The network name is appended to the designer title, for example "Rename Public
			// Symbol References - Net1".
			string s = this.Text + " - " + Program.Network.NetworkName;
			this.Text = s;

			string[] cols  = null;
			// Resource M001 must hold exactly three headers separated by ';'. A missing string or
			// a wrong count, such as "Old;New" giving two parts, falls back to the English
			// defaults.
			string sCols = languageManager.GetString(this.Name, "M001");
			if (sCols != null)
				cols = sCols.Split(new char[] {';'});
			if (cols == null || cols.Length != 3)
			{
				sCols = "Old Name;New Name;Device";
				cols = sCols.Split(new char[] {';'});
			}

			treeListView2.Columns.Add("", ColWidthCheckbox);
			treeListView2.Columns.Add(cols[0], 250);
			treeListView2.Columns.Add(cols[1], 250);
			treeListView2.Columns.Add(cols[2], 250);
			this.treeListView2.SetColumnProperties(1, true, ColWidthCheckbox, ColWidthCheckbox);

			// Station-level symbols count only when the station is renamable and its original name
			// differs. Modules add master rows only, and data transfers add both master and slave
			// rows.
			foreach (Network.Station station in Program.Network.Stations)
			{
				if (station.bStationRenamable)
				{
					// String.Compare is case-sensitive here, so a change in letter case alone
					// still produces rows.
					if (station.OriginalStationName != null && String.Compare(station.OriginalStationName, station.StationName) != 0)
					{
						AddRenamedSymbols(station);
					}
				}
				foreach (Network.Module nmodule in station.Modules)
				{
					AddRenamedSymbols(station, nmodule, false);
				}
				if (station.DataTransfers != null)
				{
					foreach (Network.Module nmodule in station.DataTransfers)
					{
						AddRenamedSymbols(station, nmodule, false);
						AddRenamedSymbols(station, nmodule, true);
					}
				}
			}

		// The initial order is by device, with old name and then new name as tie-breakers (see
		// ListViewItemComparer).
		SortBy(ColumnNum.DeviceName);

		// force select of first item so that we are guaranteed to receive the
		// KeyDown event
		if (treeListView2.Nodes.Count == 0)
		{
			// With nothing to rename the dialog closes with No at once. Unlike OnDontRename, this
			// path does not call GlobalSymbolRenameDone.
			this.DialogResult = DialogResult.No;
			this.Close();
			return;
		}
		treeListView2.Items[0].Selected = true;
		treeListView2.Select();

		// force resize of listboxes
		OnResizeEnd(EventArgs.Empty);

		// enable Rename button if one or more symbols are checked
		int master;
		int slave;
		// Invalid rows start unchecked, so Rename is disabled when every row is invalid.
		int nSelected = this.CountCheckedSymbols(out master, out slave);
		buttonRename.Enabled = (nSelected != 0)? true: false;

		// From here on OnResize may recompute column widths; before this point the columns are not
		// set up yet.
		bLoaded = true;
	}

	/// <summary>
	/// Derives two symbols from each station name. If GetSymbolFromName maps the old and new names
	/// to X and Y, the rows are S.RIO.X.DataExchange→S.RIO.Y.DataExchange and
	/// S.RIO.X.Diagnostic→S.RIO.Y.Diagnostic. Both are added as master rows.
	/// </summary>
	void AddRenamedSymbols(Network.Station station)
	{
		string sOldName = Utils.GetSymbolFromName(station.OriginalStationName);
		string sOldDataExchangeName = string.Format("S.RIO.{0}.DataExchange", sOldName);
		string sOldDiagName = string.Format("S.RIO.{0}.Diagnostic", sOldName);

		string sNewName = Utils.GetSymbolFromName(station.StationName);
		string sNewDataExchangeName = string.Format("S.RIO.{0}.DataExchange", sNewName);
		string sNewDiagName = string.Format("S.RIO.{0}.Diagnostic", sNewName);

		AddRenamedSymbolToList(station, sOldDataExchangeName, sNewDataExchangeName, false);
		AddRenamedSymbolToList(station, sOldDiagName, sNewDiagName, false);
	}

	/// <summary>
	/// bSlave selects which name pair is read and which renamable flag gates it. A row is added
	/// only when both names are non-empty and differ.
	/// </summary>
	void AddRenamedSymbols(Network.Station station, Network.Module module, bool bSlave)
	{
		// Modules with transfer disabled contribute no rows, on either the master or the slave
		// side.
		if (module.TransferDisabled) return;

		for (int i=0; i<module.Symbols.Count; ++i)
		{
			Network.Symbol sym = module.Symbols[i];

			string sOldName;
			string sNewName;
			if (bSlave)
			{
				if (!sym.bSlaveSymbolRenamable) continue;
				sOldName = sym.OriginalSlaveName;
				sNewName = sym.SlaveName;
			}
			else
			{
				if (!sym.bMasterSymbolRenamable) continue;
				sOldName = sym.OriginalMasterName;
				sNewName = sym.MasterName;
			}

			if (!String.IsNullOrEmpty(sOldName) && !String.IsNullOrEmpty(sNewName) && String.Compare(sOldName, sNewName) != 0)
			{
				AddRenamedSymbolToList(station, sOldName, sNewName, bSlave);
			}
		}
	}

	void AddRenamedSymbolToList(Network.Station station, string sOldName, string sNewName, bool bSlave)
	{
		// A null reason means the name passed validation, so both names must pass. The new name
		// must also not already exist in the network.
		string sReason1 = Program.Network.CheckSymbolValid(sOldName);
		string sReason2 = Program.Network.CheckSymbolValid(sNewName);

		bool bValid = (sReason1 == null && sReason2 == null)? true: false;

		if (Program.Network.IsDuplicateSymbol(sNewName)) bValid = false;

		// The TagData stored on the node is what the counting and writing callbacks later read to
		// learn the station and the side.
		TreeListView.Node node = treeListView2.Nodes.Add("");
		node.Tag = new TagData(station, bSlave, bValid);

		TreeListView.Node.ButtBox bb = new TreeListView.Node.ButtBox();
		bb.Type = TreeListView.Node.ButtBox.ButtBoxType.Checkbox;
		// An invalid row gets a checkbox that is unchecked and disabled, so no UI path in this
		// form can check it. Its pink background shows the reason.
		bb.Checked = bValid;
		bb.Enabled = bValid;
		bb.Left = true;
		bb.ShowAlways = true;
		bb.PressedMethod = OnCheckboxPressed;
		node.Cells[ColumnCheckbox].ButtBox = bb;

		TreeListView.Node.Cell cell = node.Cells.Add(sOldName);
		node.ForeBrush = System.Drawing.Brushes.Blue;
		if (!bValid) node.BackBrush = System.Drawing.Brushes.LightPink;

		cell = node.Cells.Add(sNewName);
		cell.ForeBrush = System.Drawing.Brushes.Blue;
		// Slave rows show their station as the device, and master rows show the network name.
		// HasDuplicateNames groups rows by this text.
		cell = node.Cells.Add(bSlave? station.StationName: Program.Network.NetworkName);
	}

	//
	// OnCheckboxPressed - callback for Checkbox lists. 2011/9/28
	//
	string OnCheckboxPressed(ref object Value, object Tag, int Index)
	{
		// Called after every checkbox click so that the Rename button follows the current checked
		// count.
		int master, slave;
		int nSelected = this.CountCheckedSymbols(out master, out slave);
		buttonRename.Enabled = (nSelected != 0)? true: false;

		return null;
	}

		//
		// OnHelp - button press
		//
		private void OnHelp(object sender, EventArgs e)
		{
			Program.MainForm.ShowHelp(this.Name);
		}

		//
		// OnFormClosing - window is being closed
		//
		private void OnFormClosing(object sender, FormClosingEventArgs e)
		{
			LanverexLib.SaveWindowPlacement(this, Program.sAppName, this.Name);
		}

		//
		// OnHelpRequested - F1 or Shift-F1
		//
		private void OnHelpRequested(object sender, HelpEventArgs hlpevent)
		{
			OnHelp(sender, EventArgs.Empty);
			// Marking the event handled keeps F1 from reaching any other help handler.
			hlpevent.Handled = true;
		}

		//
		// OnKeyDown, 2011/11/11
		//
		private void OnKeyDown(object sender, KeyEventArgs e)
		{
			// if space is pressed, check or uncheck checkboxes
			if (e.KeyCode == Keys.Space)
			{
				// This toggle is only the fallback for a focused row without a usable checkbox.
				// Normally all selected rows take the inverse of the focused row: a checked
				// focused row makes every selected enabled row unchecked.
				bChecked = !bChecked;
				if (treeListView2.SelectedItems.Count > 0)
				{
					// use checked state of focused item
					TreeListView.Node focused = treeListView2.FocusedNode;
					if (focused != null && focused.Cells.Count > ColumnCheckbox)
					{
						TreeListView.Node.Cell cell = focused.Cells[ColumnCheckbox];
						if (cell.ButtBox != null && cell.ButtBox.Type == TreeListView.Node.ButtBox.ButtBoxType.Checkbox &&  cell.ButtBox.Enabled)
						{
							bChecked = !cell.ButtBox.Checked;
						}
					}

					// set checked state of all selected items
					foreach (ListViewItem item in treeListView2.SelectedItems)
					{
						// Each ListViewItem carries its TreeListView.Node in Tag. Rows with
						// disabled checkboxes are left unchanged.
						TreeListView.Node node = item.Tag as TreeListView.Node;
						if (node != null && node.Cells.Count > ColumnCheckbox)
						{
							TreeListView.Node.Cell cell = node.Cells[ColumnCheckbox];
							if (cell.ButtBox != null && cell.ButtBox.Type == TreeListView.Node.ButtBox.ButtBoxType.Checkbox &&  cell.ButtBox.Enabled)
							{
								cell.ButtBox.Checked = bChecked;
								cell.Invalidate();
							}
						}
					}
				}
				// Suppressing the key press stops the list from handling the space itself.
				e.SuppressKeyPress = true;
			}
		}

		// OnResizeEnd - set column widths, 2010/9/8
		//
		private void OnResizeEnd(object sender, EventArgs e)
		{
			// The old and new name columns share the width left after the checkbox, for example
			// (688 − 22) / 3 = 222 each. Width −2 lets the device column size itself to the
			// remaining space.
			treeListView2.Columns[ColumnCheckbox].Width = ColWidthCheckbox;
			int colWidth = (treeListView2.ClientRectangle.Width - ColWidthCheckbox) / 3;
			treeListView2.Columns[ColumnOldName].Width = colWidth;
			treeListView2.Columns[ColumnNewName].Width = colWidth;
			treeListView2.Columns[ColumnDeviceName].Width = -2;
		}
		//
		// OnResize - ensure that OnResizeEnd is called after layout is complete, 2010/9/9
		//
		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			// ResizeEnd does not fire for maximize or restore, so widths are also recomputed here,
			// but only after OnLoad has built the columns.
			if (this.bLoaded) this.OnResizeEnd(this, e);
		}

		//
		// OnCancel - cancel button press
		//
		private void OnCancel(object sender, EventArgs e)
		{
			this.DialogResult = DialogResult.Cancel;
		}
		//
		// OnDontRename - don't rename button pressed, 2010/9/9
		//
		private void OnDontRename(object sender, EventArgs e)
		{
			// Don't Rename marks the rename as done without writing anything. Cancel leaves that
			// state untouched.
			Program.Network.GlobalSymbolRenameDone();
			this.DialogResult = DialogResult.No;
		}

		//
		// OnRename - rename button pressed
		//
		private void OnRename(object sender, EventArgs e)
		{
			int nMasterSymbols, nSlaveSymbols;
			// Any failed step returns with DialogResult unset, so the dialog stays open. Only a
			// full success marks the rename done and closes with Yes.
			int nChecked = CountCheckedSymbols(out nMasterSymbols, out nSlaveSymbols);
			if (nChecked == 0)
			{
				string s = languageManager.GetString(this.Name, "M002");
				if (String.IsNullOrEmpty(s)) s = "No symbols are checked for renaming.";
				MessageBox.Show(this, s, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}

			if (HasDuplicateNames()) return;

			if (!RenameGlobalSymbols()) return;

			Program.Network.GlobalSymbolRenameDone();
			this.DialogResult = DialogResult.Yes;
		}

	/// <summary>
	/// Compares every pair of checked rows on the same device, ignoring case, first by old name and
	/// then by new name. Each matching pair adds one line, so three checked rows with the same old
	/// name on one device list that name three times.
	/// </summary>
	protected bool HasDuplicateNames()
	{
		int nDups = 0;
		StringBuilder sDups = null;
		for (int i=0; i<treeListView2.Nodes.Count; ++i)
		{
			TreeListView.Node item1 = treeListView2.Nodes[i];
			if (!item1.Cells[ColumnCheckbox].ButtBox.Checked) continue;

			string sOldMaster1 = item1.Cells[ColumnOldName].Text;
			string sOldSlave1 = item1.Cells[ColumnNewName].Text;
			string sDevice1 = item1.Cells[ColumnDeviceName].Text;

			for (int j=i+1; j<treeListView2.Nodes.Count; ++j)
			{
				TreeListView.Node item2 = treeListView2.Nodes[j];
				if (!item2.Cells[ColumnCheckbox].ButtBox.Checked) continue;

				string sOldMaster2 = item2.Cells[ColumnOldName].Text;
				string sOldSlave2 = item2.Cells[ColumnNewName].Text;
				string sDevice2 = item2.Cells[ColumnDeviceName].Text;

				if (!String.Equals(sDevice1, sDevice2, StringComparison.OrdinalIgnoreCase)) continue;

				if (String.Equals(sOldMaster1, sOldMaster2, StringComparison.OrdinalIgnoreCase))
				{
					++nDups;
					if (sDups == null) sDups = new StringBuilder();
					sDups.Append(sOldMaster1);
					sDups.Append('\n');
				}
				else if (String.Equals(sOldSlave1, sOldSlave2, StringComparison.OrdinalIgnoreCase))
				{
					++nDups;
					if (sDups == null) sDups = new StringBuilder();
					sDups.Append(sOldSlave1);
					sDups.Append('\n');
				}
			}
		}

		if (nDups > 0)
		{
			string s = languageManager.GetString(this.Name, "M003");
			if (String.IsNullOrEmpty(s)) s = "The following duplicate symbols cannot be renamed. Please un-check them or cancel the rename.";

			// The message and a newline are put in front of the list of names.
			sDups.Insert(0, "\n");
			sDups.Insert(0, s);
			MessageBox.Show(this, sDups.ToString(), this.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
			return true;
		}
		return false;
	}

	/// <summary>
	/// Visits checked rows in Nodes order. The first callback that returns false stops the walk and
	/// makes the result false. Every node needs a ButtBox in the checkbox cell, as
	/// AddRenamedSymbolToList provides.
	/// </summary>
	protected bool IterateCheckedSymbols(Callback callback, object ob)
	{
		for (int i=0; i < treeListView2.Nodes.Count; ++i)
		{
			TreeListView.Node node = treeListView2.Nodes[i];
			if (!node.Cells[ColumnCheckbox].ButtBox.Checked) continue;
			if (!callback(node, ob)) return false;
		}
		return true;
	}

	protected int CountCheckedSymbols(out int nMasterSymbols, out int nSlaveSymbols)
	{
		// The callback can only receive the node and one object, so the counts travel through the
		// nMasterSym and nSlaveSym fields.
		nMasterSym = 0;
		nSlaveSym = 0;
		IterateCheckedSymbols(countCallback, null);

		nMasterSymbols = nMasterSym;
		nSlaveSymbols = nSlaveSym;
		return nMasterSym + nSlaveSym;
	}

	protected bool countCallback(TreeListView.Node node, object ob)
	{
		TagData data = node.Tag as TagData;
		if (data == null)
		{
			// A row without TagData stops the count early, leaving only the rows counted so far.
			Program.Bug();
			return false;
		}

		if (data.bSlave) ++nSlaveSym; else ++nMasterSym;
		return true;
	}

	protected bool RenameGlobalSymbols()
	{
		MainForm form = Program.MainForm;
		form.Cursor = Cursors.WaitCursor;
		string s = languageManager.GetString(this.Name, "M004");
		if (string.IsNullOrEmpty(s)) s = "Renaming symbols...";
		form.StatusBarMessage(s, false);

		// If the SPM window is not found, the project manager is opened and polled in a busy loop
		// for up to 5000 ms. Renaming then proceeds only if the main form reports SPM open.
		if (!Program.PG5Messaging.FindSPMWindow(Program.sProjectPath))
		{
			if (Utils.OpenProjectManager(Program.sProjectPath))
			{
				Stopwatch sw = new Stopwatch();
				sw.Start();
				while (!Program.PG5Messaging.FindSPMWindow(Program.sProjectPath))
				{
					if (sw.ElapsedMilliseconds >= 5000) break;
				}
			}

			if (!form.IsSPMOpen())
			{
				form.StatusBarMessage(null, false);
				form.Cursor = Cursors.Default;
				return false;
			}
		}

		int nMasterSymbols, nSlaveSymbols;
		this.CountCheckedSymbols(out nMasterSymbols, out nSlaveSymbols);

		// Reset so that notifyFileSaved shows its warning at most once per rename.
		bNotifyFailed = false;

		bool success = true;

		// if any master symbols checked, rename them in SPM
		if (nMasterSymbols > 0)
		{
			success = renameGlobalSymbols(false);
		}

		// if any slave symbols checked, rename them in device file
		if (nSlaveSymbols != 0)
		{
			// The slave pass runs even when the master pass failed, and either failure makes the
			// overall result false.
			if (!renameGlobalSymbols(true))
				success = false;
		}

		form.StatusBarMessage(null, false);
		form.Cursor = Cursors.Default;

		return success;
	}

	/// <summary>
	/// One pass writes either master or slave rows. The callback opens the writers, and this method
	/// closes the last one. Only the slave pass sends a file-saved notification here.
	/// </summary>
	protected bool renameGlobalSymbols(bool bSlave)
	{
		try
		{
			renameStation = null;
			renameStreamWriter = null;
			IterateCheckedSymbols(renameSymbolsCallback, bSlave);
			if (renameStreamWriter != null)
			{
				renameStreamWriter.Close();
				if (bSlave) notifyFileSaved(renameStation.FilePath);
			}
		}
		catch (Exception ex)
		{
			if (renameStreamWriter != null)
			{
				// On an exception, the file being written is deleted and its writer closed. Files
				// already finished for earlier stations are kept.
				Utils.DeleteFile(renameFilePath);
				try		{	renameStreamWriter.Close();	renameStreamWriter.Dispose();}	catch {}
				renameStreamWriter = null;
			}
			MessageBox.Show(this, ex.Message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
			return false;
		}
		return true;
	}

	protected bool renameSymbolsCallback(TreeListView.Node node, object ob)
	{
		TagData data = node.Tag as TagData;
		bool bSlave = (bool)ob;
		// Rows from the other side are skipped while the walk continues.
		if (data.bSlave != bSlave) return true;

		// The first row opens a file. In the slave pass, each change of station closes and
		// announces the previous file and opens a new one. A station's rows land in one file only
		// when they are adjacent in Nodes order, because reopening truncates the file.
		if (renameStation == null || (bSlave && renameStation != data.Station))
		{
			if (renameStreamWriter != null)
			{
				renameStreamWriter.Close();
				renameStreamWriter.Dispose();
				renameStreamWriter = null;
				notifyFileSaved(renameStation.FilePath);
			}

			renameStation = data.Station;
			string sDevicePath = bSlave? data.Station.FilePath: Program.Network.FilePath;
			string sDirectory = Path.GetDirectoryName(sDevicePath);
			// The file is Sym\_RIO Network.saiachg next to the station file for slaves or the
			// network file for masters. It is written with the system default encoding.
			sDevicePath = Path.Combine(sDirectory, "Sym\\_RIO Network.saiachg");
			this.renameFilePath = sDevicePath;
			renameStreamWriter = new StreamWriter(sDevicePath, false, System.Text.Encoding.Default);
			renameStreamWriter.WriteLine("[{0}]", Program.Network.FilePath);
		}

		// After a header line "[network file path]", each row adds "old=new"; cell 3 is the
		// new-name cell.
		renameStreamWriter.WriteLine("{0}={1}", node.Cells[ColumnOldName].Text, node.Cells[3].Text);
		return true;
	}

	protected bool notifyFileSaved(string sDevicePath)
	{
		// Asks PG5Messaging to notify SPM. A failure shows one warning per rename and returns
		// false.
		if (Program.PG5Messaging.SPMNotifyFileSaved(sDevicePath, Program.Network.FilePath)) return true;

		if (!bNotifyFailed)
		{
			bNotifyFailed = true;
			string sError = languageManager.GetString(this.Name, "M005");
			if (string.IsNullOrEmpty(sError)) sError = "Public symbol rename failed. See Project Manager's \'Messages\' window for details.";
			string sFatal = languageManager.GetString(this.Name, "M006");
			if (string.IsNullOrEmpty(sFatal)) sFatal = "Fatal Error";
			MessageBox.Show(sError, sFatal, MessageBoxButtons.OK, MessageBoxIcon.Warning);
		}
		return false;
	}

		//
		// OnColumnClick - header column clicked, 2010/8/5
		//
		private void OnColumnClick(object sender, ColumnClickEventArgs e)
		{
			// Column indices map directly onto ColumnNum, since Unused is 0 and Checkbox is 1.
			SortBy((ColumnNum)e.Column);
		}

		//
		// SortBy - sorts view based on clicked column.  Clicking again toggles the sort direction.
		//
		protected void SortBy(ColumnNum column)
		{
			Cursor.Current = Cursors.WaitCursor;
			treeListView2.BeginUpdate();

			sortColumn = column;

			for (int i=0; i<treeListView2.Columns.Count; ++i)
			{
				string colText = treeListView2.Columns[i].Text;
				// Removes the "^ " marker from every header before marking the new sort column.
				if (colText.Contains("^ "))
				{
					treeListView2.Columns[i].Text = colText.Replace("^ ", "");
				}
			}

			// The checkbox and unused columns never get a marker.
			if ((int)column > ColumnCheckbox)
			{
				treeListView2.Columns[(int)column].Text = treeListView2.Columns[(int)column].Text.Insert(0, "^ ");
			}

			// Assigning a new comparer makes the list re-sort by the chosen column.
			treeListView2.ListViewItemSorter = new ListViewItemComparer(column);

			if (treeListView2.FocusedItem != null) treeListView2.EnsureVisible(treeListView2.FocusedItem.Index);
			treeListView2.EndUpdate();
			Cursor.Current = Cursors.Default;
		}

		//
		// DisableSort - disables sorting - columns are no longer clickable
		//
		protected void DisableSort()
		{
			treeListView2.ListViewItemSorter = null;
		}

	//
	// OnCheckAll - sets all check boxes equal to Checked state of the CheckboxCheckAll control, 2010/9/8
	//
	private void OnCheckAll(object sender, EventArgs e)
	{
		bool bChecked = this.checkBoxCheckAll.Checked;
		for (int i=0; i < treeListView2.Nodes.Count; ++i)
		{
			TreeListView.Node node = treeListView2.Nodes[i];
			TreeListView.Node.Cell cell = node.Cells[ColumnCheckbox];
			// Only enabled checkboxes change, so invalid rows stay unchecked.
			if (cell.ButtBox != null && cell.ButtBox.Type == TreeListView.Node.ButtBox.ButtBoxType.Checkbox && cell.ButtBox.Enabled)
			{
				cell.ButtBox.Checked = bChecked;
				cell.Invalidate();
			}
		}
	}

	#region Windows Form Designer generated code

	/// <summary>
	/// Clean up any resources being used.
	/// </summary>
	protected override void Dispose(bool disposing)
	{
		if (disposing)
		{
			if(components != null)
				components.Dispose();
		}
		base.Dispose(disposing);
	}

	/// <summary>
	/// Enter and Escape both trigger Cancel, because Cancel is both AcceptButton and CancelButton.
	/// Rename and Don't Rename have no DialogResult of their own, so they close the dialog only
	/// when their handlers set one.
	/// </summary>
	private void InitializeComponent()
	{
		System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RenameGlobalSymbolsForm2));
		this.label1 = new System.Windows.Forms.Label();
		this.buttonHelp = new System.Windows.Forms.Button();
		this.buttonRename = new System.Windows.Forms.Button();
		this.buttonDontRename = new System.Windows.Forms.Button();
		this.buttonCancel = new System.Windows.Forms.Button();
		this.treeListView2 = new TreeListView();
		this.checkBoxCheckAll = new System.Windows.Forms.CheckBox();
		this.SuspendLayout();
		//
		// label1
		//
		this.label1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
		this.label1.Location = new System.Drawing.Point(14, 9);
		this.label1.Name = "label1";
		this.label1.Size = new System.Drawing.Size(636, 41);
		this.label1.TabIndex = 2;
		this.label1.Text = resources.GetString("label1.Text");
		//
		// buttonHelp
		//
		this.buttonHelp.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
		this.buttonHelp.Location = new System.Drawing.Point(13, 438);
		this.buttonHelp.Name = "buttonHelp";
		this.buttonHelp.Size = new System.Drawing.Size(75, 23);
		this.buttonHelp.TabIndex = 5;
		this.buttonHelp.Text = "Help";
		this.buttonHelp.UseVisualStyleBackColor = true;
		this.buttonHelp.Click += new System.EventHandler(this.OnHelp);
		//
		// buttonRename
		//
		this.buttonRename.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
		this.buttonRename.Location = new System.Drawing.Point(341, 438);
		this.buttonRename.Name = "buttonRename";
		this.buttonRename.Size = new System.Drawing.Size(100, 23);
		this.buttonRename.TabIndex = 6;
		this.buttonRename.Text = "Rename";
		this.buttonRename.UseVisualStyleBackColor = true;
		this.buttonRename.Click += new System.EventHandler(this.OnRename);
		//
		// buttonDontRename
		//
		this.buttonDontRename.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
		this.buttonDontRename.Location = new System.Drawing.Point(447, 438);
		this.buttonDontRename.Name = "buttonDontRename";
		this.buttonDontRename.Size = new System.Drawing.Size(100, 23);
		this.buttonDontRename.TabIndex = 0;
		this.buttonDontRename.Text = "Don\'t Rename";
		this.buttonDontRename.UseVisualStyleBackColor = true;
		this.buttonDontRename.Click += new System.EventHandler(this.OnDontRename);
		//
		// buttonCancel
		//
		this.buttonCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
		this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
		this.buttonCancel.Location = new System.Drawing.Point(576, 438);
		this.buttonCancel.Name = "buttonCancel";
		this.buttonCancel.Size = new System.Drawing.Size(75, 23);
		this.buttonCancel.TabIndex = 1;
		this.buttonCancel.Text = "Cancel";
		this.buttonCancel.UseVisualStyleBackColor = true;
		this.buttonCancel.Click += new System.EventHandler(this.OnCancel);
		//
		// treeListView2
		//
		this.treeListView2.AllowDrop = true;
		this.treeListView2.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
					| System.Windows.Forms.AnchorStyles.Left)
					| System.Windows.Forms.AnchorStyles.Right)));
		this.treeListView2.CellImageList = null;
		this.treeListView2.DropHighlightBackBrush = System.Drawing.Color.MistyRose;
		this.treeListView2.DropHighlightCell = null;
		this.treeListView2.FocusRectangleColor = System.Drawing.Color.Black;
		this.treeListView2.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
		this.treeListView2.FullRowSelect = true;
		this.treeListView2.GridColor = System.Drawing.SystemColors.ButtonShadow;
		this.treeListView2.ListMode = true;
		this.treeListView2.Location = new System.Drawing.Point(13, 56);
		this.treeListView2.Name = "treeListView2";
		this.treeListView2.NoButtonColumn = true;
		this.treeListView2.OwnerDraw = true;
		this.treeListView2.SelectAllEnabled = true;
		this.treeListView2.SelectedCellFocusedBackColor = System.Drawing.Color.White;
		this.treeListView2.SelectedCellNotFocusedBackColor = System.Drawing.Color.LightBlue;
		this.treeListView2.SelectedEditableCellBackColor = System.Drawing.Color.White;
		this.treeListView2.SelectionBackColor = System.Drawing.Color.DodgerBlue;
		this.treeListView2.SelectionForeColor = System.Drawing.Color.White;
		this.treeListView2.ShowItemToolTips = true;
		this.treeListView2.Size = new System.Drawing.Size(638, 348);
		this.treeListView2.TabExits = true;
		this.treeListView2.TabIndex = 3;
		this.treeListView2.TextFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
		this.treeListView2.TreeColor = System.Drawing.Color.Black;
		this.treeListView2.UseCompatibleStateImageBehavior = false;
		this.treeListView2.View = System.Windows.Forms.View.Details;
		this.treeListView2.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.OnColumnClick);
		this.treeListView2.KeyDown += new System.Windows.Forms.KeyEventHandler(this.OnKeyDown);
		//
		// checkBoxCheckAll
		//
		this.checkBoxCheckAll.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
		this.checkBoxCheckAll.AutoSize = true;
		this.checkBoxCheckAll.Location = new System.Drawing.Point(20, 411);
		this.checkBoxCheckAll.Name = "checkBoxCheckAll";
		this.checkBoxCheckAll.Size = new System.Drawing.Size(126, 17);
		this.checkBoxCheckAll.TabIndex = 4;
		this.checkBoxCheckAll.Text = "Check / Uncheck &All";
		this.checkBoxCheckAll.UseVisualStyleBackColor = true;
		this.checkBoxCheckAll.Click += new System.EventHandler(this.OnCheckAll);
		//
		// RenameGlobalSymbolsForm2
		//
		this.AcceptButton = this.buttonCancel;
		this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
		this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
		this.CancelButton = this.buttonCancel;
		this.ClientSize = new System.Drawing.Size(663, 471);
		this.Controls.Add(this.checkBoxCheckAll);
		this.Controls.Add(this.treeListView2);
		this.Controls.Add(this.buttonCancel);
		this.Controls.Add(this.buttonDontRename);
		this.Controls.Add(this.buttonRename);
		this.Controls.Add(this.buttonHelp);
		this.Controls.Add(this.label1);
		this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
		this.MinimizeBox = false;
		this.MinimumSize = new System.Drawing.Size(679, 509);
		this.Name = "RenameGlobalSymbolsForm2";
		this.ShowInTaskbar = false;
		this.Text = "Rename Public Symbol References";
		this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.OnFormClosing);
		this.Load += new System.EventHandler(this.OnLoad);
		this.ResizeEnd += new System.EventHandler(this.OnResizeEnd);
		this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.OnHelpRequested);
		this.ResumeLayout(false);
		this.PerformLayout();
	}

		#endregion
		/// <summary>
		/// Cell indices within a node. The checkbox cell is 1, and these values match the ColumnNum
		/// members.
		/// </summary>
		private const int ColWidthCheckbox = 22;
		private const int ColumnCheckbox = 1;
		private const int ColumnOldName = 2;
		private const int ColumnNewName = 3;
		private const int ColumnDeviceName = 4;

		/// <summary>
		/// Returning false stops IterateCheckedSymbols.
		/// </summary>
		protected delegate bool Callback(TreeListView.Node node, object ob);

		private LanguageManager languageManager;
		bool bLoaded = false;
		/// <summary>
		/// Remembers the last state applied by the space bar between presses.
		/// </summary>
		protected bool bChecked = true;
		protected int nMasterSym;
		protected int nSlaveSym;
		/// <summary>
		/// Writer state for one rename pass, shared between renameGlobalSymbols and
		/// renameSymbolsCallback and reset at the start of each pass.
		/// </summary>
		protected Network.Station renameStation = null;
		protected System.IO.StreamWriter renameStreamWriter = null;
		protected string renameFilePath;
		protected bool bNotifyFailed = false;

		protected enum ColumnNum {Unused, Checkbox, OldName, NewName, DeviceName};
		protected ColumnNum sortColumn;

		/// <summary>
		/// Per-row data: the owning station, whether the row is a slave symbol, and whether both
		/// names passed validation.
		/// </summary>
		protected class TagData
		{
			public Network.Station Station;
			public bool bSlave;
			public bool bValid;

			public TagData(Network.Station station, bool bSlave, bool bValid)
			{
				this.Station = station;
				this.bSlave = bSlave;
				this.bValid = bValid;
			}
		}

		/// <summary>
		/// Sorts rows by one column. Items whose Tag is not a node compare as equal.
		/// </summary>
		protected class ListViewItemComparer : System.Collections.IComparer
		{
			private ColumnNum	m_column;

			public ListViewItemComparer()
			{
				m_column = ColumnNum.DeviceName;
			}

			public ListViewItemComparer(ColumnNum column)
			{
				m_column = column;
			}

			public int Compare(object a, object b)
			{
				TreeListView.Node nodeA = ((ListViewItem)a).Tag as TreeListView.Node;
				TreeListView.Node nodeB = ((ListViewItem)b).Tag as TreeListView.Node;

				if (nodeA == null || nodeB == null)
				{
					return 0;
				}

				int n = 0;
				string sA = null;
				string sB = null;

				// checkbox values are compared by checked state
				if (m_column == ColumnNum.Checkbox)
				{
					// Checked rows sort first: checked A against unchecked B gives 0 − 1 = −1.
					int cA = nodeA.Cells[ColumnCheckbox].ButtBox.Checked? 1: 0;
					int cB = nodeB.Cells[ColumnCheckbox].ButtBox.Checked? 1: 0;
					n = cB - cA;
				}
				else
				{
					sA = nodeA.Cells[(int)m_column].Text;
					sB = nodeB.Cells[(int)m_column].Text;
					n = Utils.OrdinalCompare(sA, sB);
				}

				// secondary sorting
				if (n == 0)
				{
					// Ties on the device or checkbox column fall back to old name and then new
					// name. Ties on a name column fall back to the device.
					if (m_column == ColumnNum.DeviceName || m_column == ColumnNum.Checkbox)
					{
						sA = nodeA.Cells[ColumnOldName].Text;
						sB = nodeB.Cells[ColumnOldName].Text;
						n = Utils.OrdinalCompare(sA, sB);
						if (n ==0)
						{
							sA = nodeA.Cells[ColumnNewName].Text;
							sB = nodeB.Cells[ColumnNewName].Text;
							n = Utils.OrdinalCompare(sA, sB);
						}
					}
					else if (m_column != ColumnNum.DeviceName)
					{
						sA = nodeA.Cells[ColumnDeviceName].Text;
						sB = nodeB.Cells[ColumnDeviceName].Text;
						n = Utils.OrdinalCompare(sA, sB);
					}
				}

				return n;
			}

		}

	#region Private data
	private System.ComponentModel.IContainer components;
	private System.Windows.Forms.Label label1;
	private System.Windows.Forms.Button buttonHelp;
	private System.Windows.Forms.Button buttonRename;
	private System.Windows.Forms.Button buttonDontRename;
	private System.Windows.Forms.Button buttonCancel;
	private TreeListView treeListView2;
	private System.Windows.Forms.CheckBox checkBoxCheckAll;
	#endregion
	}
}
