/*
 * ShowFBoxUpdateList clears the view and loads one row per non-blank line of the file.
 * UpdateProgress, SetError and CloseUpdate then report on a running update. m_running becomes true
 * at the first progress report and false only in CloseUpdate; UpdateRunning returns that flag.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace ElveRo.PG5.OnlineWindow
{
	// The editor's block-update list: the blocks of an update file (lines "block id;text"), the progress of the
	// running update and the error each block got.
	public class FBoxUpdates : UserControl
	{
		public delegate void StatusMessageDelegate(string message, bool error);

		readonly ListView list = new ListView();
		readonly ProgressBar bar = new ProgressBar();
		readonly Label status = new Label();
		bool m_running;

		public FBoxUpdates()
		{
			list.Dock = DockStyle.Fill;
			list.View = View.Details;
			list.FullRowSelect = true;
			list.Columns.Add("Block", 70);
			list.Columns.Add("Description", 300);
			list.Columns.Add("Error", 70);
			bar.Dock = status.Dock = DockStyle.Bottom;
			Controls.Add(list);
			Controls.Add(status);
			Controls.Add(bar);
		}

		public void InvalidateAndClear()
		{
			list.Items.Clear();
			bar.Value = 0;
			status.Text = "";
			Invalidate();
		}

		public bool ShowFBoxUpdateList(string file)
		{
			InvalidateAndClear();
			// A missing file still leaves the view cleared.
			if (!File.Exists(file))
				return false;
			foreach (string line in File.ReadAllLines(file))
				if (line.Trim().Length > 0)
				{
					// At most two fields, so the description may itself hold ';'. For example,
					// "12; Pump;A" gives block "12" and description " Pump;A", untrimmed.
					string[] f = line.Split(new char[] { ';' }, 2);
					list.Items.Add(new ListViewItem(new string[] { f[0].Trim(), f.Length > 1 ? f[1] : "", "" }));
				}
			return true;
		}

		public void UpdateProgress(int state, string text, bool error)
		{
			m_running = true;
			// Clamped to 0..100, the bar's default range; for example, 130 shows as 100.
			bar.Value = Math.Max(0, Math.Min(100, state));
			status.Text = text;
			status.ForeColor = error ? Color.Red : SystemColors.ControlText;
		}

		public void SetError(int fboxid, int err)
		{
			// Rows are matched by their block text, and every row with that block is marked.
			foreach (ListViewItem item in list.Items)
				if (item.Text == fboxid.ToString())
				{
					item.SubItems[2].Text = err.ToString();
					item.ForeColor = Color.Red;
				}
		}

		public void CloseUpdate()
		{
			m_running = false;
		}

		public bool UpdateRunning()
		{
			return m_running;
		}
	}
}
