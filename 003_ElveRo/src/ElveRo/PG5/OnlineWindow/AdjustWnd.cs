/*
 * Edits a grid of adjustable values keyed by block and index, and reports every action to the host
 * through CallbackDelegate events that carry the row's block and index. The first two cells of
 * each row hold ints, as AddConstraint stores them; Raise, the lookup in AddConstraint and the log
 * all rely on that. m_online gates both the write on edit and the Read and Download menu items.
 * SetOnline(false) runs in the constructor, so a new window starts offline.
 */
using System;
using System.IO;
using System.Windows.Forms;

namespace ElveRo.PG5.OnlineWindow
{
	public struct StConst
	{
		public int FBoxID, Index, iValue;
		public string sValue;
	}

	public delegate void CallbackDelegate(int fbox, int index);

	// The editor's online adjust list: one row per adjustable value of a block (block, index, value).
	// Editing a value asks CheckAdjustValue, then WriteValueEvent when online (and logs it to LogFile);
	// the menu reads, downloads or shows the history of the selected rows, the row button raises ButtonClickedEvent,
	// double-clicking the block raises SelectFboxEvent.
	public class AdjustWnd : UserControl
	{
		public event CallbackDelegate ReadValueEvent, WriteValueEvent, DownloadValueEvent, ButtonClickedEvent, HistoryEvent, SelectFboxEvent, CheckAdjustValue;
		public event FBoxUpdates.StatusMessageDelegate StatusMessageEvent;

		/// <summary>
		/// Public, so the host can move the log; DeleteLogFile removes whatever file it names.
		/// </summary>
		public string LogFile = Path.Combine(Path.GetTempPath(), "adjust.log");
		readonly DataGridView grid = new DataGridView();
		/// <summary>
		/// The Read and Download items, the ones SetOnline enables and disables; History stays
		/// enabled.
		/// </summary>
		readonly ToolStripItem[] m_onlineItems;
		bool m_online, m_revColumnOrder;

		public AdjustWnd()
		{
			grid.Dock = DockStyle.Fill;
			grid.AllowUserToAddRows = false;
			grid.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
			grid.Columns.Add("Block", "Block");
			grid.Columns.Add("Index", "Index");
			grid.Columns.Add("Value", "Value");
			grid.Columns.Add(new DataGridViewButtonColumn { Name = "Adjust", HeaderText = "", Text = "...", UseColumnTextForButtonValue = true });
			grid.Columns[0].ReadOnly = grid.Columns[1].ReadOnly = true;
			// Handlers run in subscription order, so CheckAdjustValue is raised before
			// OnValueEdited writes or logs the value.
			grid.CellEndEdit += (s, e) => Raise(CheckAdjustValue, e.RowIndex);
			grid.CellEndEdit += OnValueEdited;
			// Column 3 is the "..." button column.
			grid.CellContentClick += (s, e) => { if (e.ColumnIndex == 3) Raise(ButtonClickedEvent, e.RowIndex); };
			grid.CellDoubleClick += (s, e) => { if (e.ColumnIndex == 0) Raise(SelectFboxEvent, e.RowIndex); };
			grid.ContextMenuStrip = new ContextMenuStrip();
			m_onlineItems = new ToolStripItem[] {
				grid.ContextMenuStrip.Items.Add("Read", null, (s, e) => RaiseSelected(ReadValueEvent)),
				grid.ContextMenuStrip.Items.Add("Download", null, (s, e) => RaiseSelected(DownloadValueEvent)) };
			grid.ContextMenuStrip.Items.Add("History", null, (s, e) => RaiseSelected(HistoryEvent));
			SetOnline(false);
			Controls.Add(grid);
		}

		void Raise(CallbackDelegate d, int row)
		{
			// Header cells give negative row indices, which are ignored.
			if (d != null && row >= 0)
				d((int)grid.Rows[row].Cells[0].Value, (int)grid.Rows[row].Cells[1].Value);
		}

		void RaiseSelected(CallbackDelegate d)
		{
			foreach (DataGridViewRow row in grid.SelectedRows)
				Raise(d, row.Index);
		}

		void OnValueEdited(object sender, DataGridViewCellEventArgs e)
		{
			DataGridViewRow row = grid.Rows[e.RowIndex];
			// While offline the edit stays in the grid only; nothing is written or logged.
			if (!m_online)
			{
				if (StatusMessageEvent != null)
					StatusMessageEvent("Offline: the value is not written", true);
				return;
			}
			Raise(WriteValueEvent, e.RowIndex);
			// One tab-separated line is appended per write, after WriteValueEvent returns.
			File.AppendAllText(LogFile, row.Cells[0].Value + "\t" + row.Cells[1].Value + "\t" + row.Cells[2].Value + Environment.NewLine);
		}

		// Adds the value's row, or updates the row of the same block and index; returns the row index.
		public int AddConstraint(StConst c)
		{
			// A non-empty string value wins; for example, sValue null and iValue 42 gives "42".
			string value = string.IsNullOrEmpty(c.sValue) ? c.iValue.ToString() : c.sValue;
			// Block and index together identify a row, so adding the same value again updates its
			// row and never duplicates it.
			foreach (DataGridViewRow row in grid.Rows)
				if ((int)row.Cells[0].Value == c.FBoxID && (int)row.Cells[1].Value == c.Index)
				{
					row.Cells[2].Value = value;
					return row.Index;
				}
			return grid.Rows.Add(c.FBoxID, c.Index, value);
		}

		public void SetOnline(bool online)
		{
			m_online = online;
			foreach (ToolStripItem item in m_onlineItems)
				item.Enabled = online;
		}

		public void SetReadOnly(bool readOnly)
		{
			// Clearing the grid's read-only flag also makes its columns editable, so block and
			// index are locked again afterwards.
			grid.ReadOnly = readOnly;
			if (!readOnly)
				grid.Columns[0].ReadOnly = grid.Columns[1].ReadOnly = true;
		}

		public bool CanCopy() { return grid.SelectedRows.Count > 0; }
		public bool CanDelete() { return CanCopy() && !grid.ReadOnly; }
		public bool CanPaste() { return !grid.ReadOnly && Clipboard.ContainsText(); }

		// Rows go to the clipboard as lines "block<TAB>index<TAB>value".
		public void Copy()
		{
			string text = "";
			// Each row is placed before the text built so far, so the lines come out in reverse of
			// SelectedRows order.
			foreach (DataGridViewRow row in grid.SelectedRows)
				text = row.Cells[0].Value + "\t" + row.Cells[1].Value + "\t" + row.Cells[2].Value + Environment.NewLine + text;
			if (text.Length > 0)
				Clipboard.SetText(text);
		}

		public void Paste()
		{
			// Both "\n" and "\r\n" line ends work because the '\r' is trimmed. Lines without
			// exactly three fields, or with a non-integer block or index, are skipped. For
			// example, "12\t3\t7" adds or updates block 12, index 3 with the value "7".
			foreach (string line in Clipboard.GetText().Split('\n'))
			{
				string[] f = line.TrimEnd('\r').Split('\t');
				int fbox, index;
				if (f.Length == 3 && int.TryParse(f[0], out fbox) && int.TryParse(f[1], out index))
					AddConstraint(new StConst { FBoxID = fbox, Index = index, sValue = f[2] });
			}
		}

		public void Delete()
		{
			foreach (DataGridViewRow row in grid.SelectedRows)
				grid.Rows.Remove(row);
		}

		public void Cut()
		{
			// Copy has to read the selection before Delete removes those rows.
			Copy();
			Delete();
		}

		public bool DeleteLogFile()
		{
			if (!File.Exists(LogFile))
				return false;
			File.Delete(LogFile);
			return true;
		}

		// The value column first, then index and block.
		public bool RevColumnOrder
		{
			get { return m_revColumnOrder; }
			set
			{
				m_revColumnOrder = value;
				// Only the three data columns are reordered: with the flag set, block, index and
				// value get display positions 2, 1 and 0. The button column keeps its place.
				for (int i = 0; i < 3; i++)
					grid.Columns[i].DisplayIndex = value ? 2 - i : i;
			}
		}
	}
}
