/*
 * Builds the symbol editor's small dialogs in code: one shared helper adds the OK/Cancel row, and
 * each form docks its controls and passes results back through properties or events. ImportForm
 * reports the chosen conflict action, TextEditDlg writes the edited text into the symbol's
 * InitValue when closing with OK and then raises CloseEvent, ViewPropForm refreshes views after
 * OK, TagSelectDlg converts between a comma list and checked items, and ParameterDlg copies grid
 * values into the function's parameters and raises ApplyValues.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using ElveRo.PG5.SymbolDB;

namespace ElveRo.PG5.SymbolManager
{
	// The small dialogs of the symbol editor, laid out in code.
	static class DlgLayout
	{
		// OK/Cancel row at the bottom of a dialog
		public static void Buttons(Form f, DialogResult ok)
		{
			// With right-to-left flow, Cancel (added first) sits at the right edge and OK to its
			// left.
			FlowLayoutPanel p = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 34 };
			Button bc = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel }, bo = new Button { Text = "OK", DialogResult = ok };
			p.Controls.Add(bc);
			p.Controls.Add(bo);
			f.Controls.Add(p);
			// Enter triggers the OK button and Escape the Cancel button; the OK button's result
			// comes from the caller, so ImportForm gets Yes.
			f.AcceptButton = bo;
			f.CancelButton = bc;
			f.StartPosition = FormStartPosition.CenterParent;
			f.MinimizeBox = f.MaximizeBox = false;
		}
	}

	// Asks what to do with a symbol that clashes with an existing one (by name or by address):
	// overwrite/update it, create a new one (where allowed) or skip, optionally for all further clashes.
	public class ImportForm : Form
	{
		TextBox m_Existing = new TextBox { ReadOnly = true, Dock = DockStyle.Top }, m_New = new TextBox { ReadOnly = true, Dock = DockStyle.Top };
		Label m_Info = new Label { Dock = DockStyle.Top, Height = 36 };
		RadioButton m_Update = new RadioButton { Text = "Overwrite the existing symbol", Dock = DockStyle.Top, Checked = true },
			m_Create = new RadioButton { Text = "Create a new symbol", Dock = DockStyle.Top },
			m_Skip = new RadioButton { Text = "Skip", Dock = DockStyle.Top };
		CheckBox m_All = new CheckBox { Text = "Do this for all conflicts", Dock = DockStyle.Top };

		public bool DoItForAll { get { return m_All.Checked; } set { m_All.Checked = value; } }

		public ImportAction DoAction
		{
			// Skip is the fallback whenever neither Update nor Create is checked.
			get { return m_Update.Checked ? ImportAction.UpdateExisting : m_Create.Checked ? ImportAction.CreateNew : ImportAction.Skip; }
			// A value other than the three actions unchecks every button, and the getter then
			// reports Skip.
			set { m_Update.Checked = value == ImportAction.UpdateExisting; m_Create.Checked = value == ImportAction.CreateNew; m_Skip.Checked = value == ImportAction.Skip; }
		}

		public ImportForm()
		{
			Text = "Symbol Conflict";
			ClientSize = new Size(460, 250);
			// Top-docked controls added later stack above earlier ones, so this list runs bottom
			// to top: m_Info ends up at the top and m_All at the bottom.
			foreach (Control c in new Control[] { m_All, m_Skip, m_Create, m_Update, m_New, new Label { Text = "New:", Dock = DockStyle.Top, Height = 16 }, m_Existing, new Label { Text = "Existing:", Dock = DockStyle.Top, Height = 16 }, m_Info })
				Controls.Add(c);
			DlgLayout.Buttons(this, DialogResult.Yes);
		}

		public void SetSymbols(string p_existing, string p_new, bool p_bNameClash, bool p_bAllowNew, string p_sDiffers)
		{
			m_Info.Text = (p_bNameClash ? "A symbol with this name exists already." : "A symbol with this address exists already.") + (string.IsNullOrEmpty(p_sDiffers) ? "" : " Differs: " + p_sDiffers);
			m_Existing.Text = p_existing;
			m_New.Text = p_new;
			m_Create.Enabled = p_bAllowNew;
			// If Create is disabled while it is selected, the choice falls back to Update, so a
			// disabled option is never the answer.
			if (!p_bAllowNew && m_Create.Checked)
				m_Update.Checked = true;
		}
	}

	// Edits the content (InitValue) of a TEXT symbol; CloseEvent tells the grid when it closes.
	public class TextEditDlg : Form
	{
		TextBox m_Text = new TextBox { Multiline = true, Dock = DockStyle.Fill, ScrollBars = ScrollBars.Both, AcceptsReturn = true };
		Symbols m_ds;
		int m_id;

		public event CloseDlgDelegate CloseEvent;

		public TextEditDlg()
		{
			ClientSize = new Size(480, 300);
			Controls.Add(m_Text);
			DlgLayout.Buttons(this, DialogResult.OK);
			// FormClosed runs after OnFormClosing, so listeners are notified only after any write
			// to InitValue.
			FormClosed += delegate { if (CloseEvent != null) CloseEvent(m_id, this); };
		}

		public void Init(Symbols p_ds, int p_id, bool p_bReadOnly)
		{
			m_ds = p_ds;
			m_id = p_id;
			DataRow r = p_ds.SymbolTable.FindByID(p_id);
			// Converting CRLF to LF and then LF to CRLF shows both kinds of stored line ends as
			// TextBox lines; "a\nb" and "a\r\nb" both display as "a\r\nb".
			m_Text.Text = r == null ? "" : r["InitValue"].ToString().Replace("\r\n", "\n").Replace("\n", "\r\n");
			m_Text.ReadOnly = p_bReadOnly;
		}

		protected override void OnFormClosing(FormClosingEventArgs e)
		{
			// The symbol is looked up again at close; if there is no data set or the symbol is
			// gone, nothing is written.
			DataRow r = m_ds == null ? null : m_ds.SymbolTable.FindByID(m_id);
			// Text is stored with LF line ends, and the row is assigned only when that text
			// differs, so an unchanged text leaves the row untouched.
			string s = m_Text.Text.Replace("\r\n", "\n");
			if (DialogResult == DialogResult.OK && !m_Text.ReadOnly && r != null && r["InitValue"].ToString() != s)
				r["InitValue"] = s;
			base.OnFormClosing(e);
		}
	}

	// Edits a view filter in a property grid; OK refreshes the views attached to it.
	public class ViewPropForm : Form
	{
		PropertyGrid m_Grid = new PropertyGrid { Dock = DockStyle.Fill, ToolbarVisible = false };
		ViewFilter m_Filter;

		public ViewPropForm()
		{
			Text = "Filter";
			ClientSize = new Size(420, 480);
			Controls.Add(m_Grid);
			DlgLayout.Buttons(this, DialogResult.OK);
			FormClosed += delegate { if (DialogResult == DialogResult.OK && m_Filter != null) m_Filter.UpdateViews(); };
		}

		public void SetFilter(ViewFilter p_filter)
		{
			m_Filter = p_filter;
			m_Grid.SelectedObject = p_filter == null ? null : p_filter.Properties;
		}
	}

	// Picks entries of TagList; Values is the comma separated list of the checked ones.
	public class TagSelectDlg : Form
	{
		CheckedListBox m_List = new CheckedListBox { Dock = DockStyle.Fill, CheckOnClick = true };
		List<string> m_Tags = new List<string>();

		public TagSelectDlg()
		{
			ClientSize = new Size(280, 320);
			Controls.Add(m_List);
			DlgLayout.Buttons(this, DialogResult.OK);
		}

		public List<string> TagList
		{
			get { return m_Tags; }
			// Null becomes an empty list, and refilling the items drops all checks, so TagList has
			// to be set before Values.
			set { m_Tags = value ?? new List<string>(); m_List.Items.Clear(); m_List.Items.AddRange(m_Tags.ToArray()); }
		}

		public string Values
		{
			// Checked items are joined without spaces, for example "A" and "C" give "A,C".
			get { List<string> l = new List<string>(); foreach (object o in m_List.CheckedItems) l.Add(o.ToString()); return string.Join(",", l.ToArray()); }
			set {
				List<string> v = new List<string>();
				// Each entry is trimmed, so "A, C" checks A and C; names that are not items are
				// ignored.
				foreach (string s in (value ?? "").Split(',')) v.Add(s.Trim());
				for (int i = 0; i < m_List.Items.Count; i++) m_List.SetItemChecked(i, v.Contains(m_List.Items[i].ToString()));
			}
		}
	}

	// Sets the parameters of a macro function and the sets it runs on; Apply raises ApplyValues.
	public class ParameterDlg : Form
	{
		DataGridView m_Params = new DataGridView { Dock = DockStyle.Fill, AllowUserToAddRows = false, AllowUserToDeleteRows = false, RowHeadersVisible = false, AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill };
		CheckedListBox m_Groups = new CheckedListBox { Dock = DockStyle.Bottom, Height = 110, CheckOnClick = true };
		FunctionClass m_fc;

		public event ApplyValuesDelegate ApplyValues;

		public ParameterDlg()
		{
			ClientSize = new Size(440, 360);
			Controls.Add(m_Params);
			Controls.Add(m_Groups);
			// The next lines read AcceptButton to rename it Apply, so they depend on this call
			// having made OK the accept button.
			DlgLayout.Buttons(this, DialogResult.OK);
			((Button)AcceptButton).Text = "Apply";
			((Button)AcceptButton).Click += OnApply;
			m_Params.Columns.Add("Name", "Parameter");
			m_Params.Columns.Add("Value", "Value");
			m_Params.Columns.Add("Description", "Description");
			m_Params.Columns[0].ReadOnly = m_Params.Columns[2].ReadOnly = true;
		}

		public void Init(FunctionClass p_fc, List<string> p_groups)
		{
			m_fc = p_fc;
			Text = p_fc.DisplayName;
			// Init appends to the existing rows and items, so it expects a freshly built dialog.
			foreach (ParamClass p in p_fc.Params)
				m_Params.Rows.Add(p.Name, p.Value, p.Description);
			m_Groups.Items.AddRange(p_groups.ToArray());
		}

		void OnApply(object sender, EventArgs e)
		{
			// EndEdit commits a cell that is still being edited, so a value just typed is
			// included.
			m_Params.EndEdit();
			// Grid row i is matched to Params[i] by position, which holds because Init added the
			// rows in Params order; an empty cell becomes "".
			for (int i = 0; i < m_fc.Params.Count; i++)
				m_fc.Params[i].Value = Convert.ToString(m_Params.Rows[i].Cells[1].Value);
			List<string> g = new List<string>();
			foreach (object o in m_Groups.CheckedItems)
				g.Add(o.ToString());
			if (ApplyValues != null)
				ApplyValues(m_fc, g);
		}
	}
}
