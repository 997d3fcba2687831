// Stand-in for the TreeListView control library (in-place cell editing), written from its callers in MediaMappingView2*.cs.
using System.Drawing;
using System.Windows.Forms;

public partial class TreeListView
{
	Control editor;
	Node.Cell editCell;
	bool ending;

	public bool IsEditing()
	{
		return editCell != null;
	}

	public Control GetEditControl()
	{
		return editor;
	}

	public string GetEditText()
	{
		TextBoxBase tb = editor as TextBoxBase;
		if (tb != null && tb.SelectionLength > 0) return tb.SelectedText;
		return editor == null ? null : editor.Text;
	}

	public bool SetEditText(string text)
	{
		if (editor == null) return false;
		foreach (char ch in text)
		{
			if (CheckKey(editCell, ch) != null) return false;
		}
		editor.Text = text;
		return true;
	}

	// Each typed key is offered to the validator as a char first.
	static string CheckKey(Node.Cell c, char ch)
	{
		object data = ch;
		return c.ValidateMethod == null ? null : c.ValidateMethod(ref data, c.OwnerNode.Tag, c.Index, false);
	}

	internal void BeginEdit(Node.Cell c, string text)
	{
		if (!EndEditing(true)) return;
		FocusCell(c);
		if (c.Editor == Editor.ComboBox)
		{
			// A drop-down list: only the list's items, a typed text that is none of them keeps the cell's item.
			ComboBox cb = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
			if (c.ComboBoxText != null) cb.Items.AddRange(c.ComboBoxText.Split(';'));
			cb.Text = c.Text;
			cb.SelectionChangeCommitted += delegate { BeginInvoke((MethodInvoker)delegate { EndEditing(true); }); };
			editor = cb;
		}
		else
		{
			editor = new TextBox { BorderStyle = BorderStyle.FixedSingle, AutoSize = false };
		}
		editCell = c;
		editor.Font = TextFont ?? Font;
		editor.Text = text ?? c.Text;
		Rectangle r = CellBounds(c.OwnerNode, c.Index);
		int left = ContentLeft(c.OwnerNode, c.Index, r) - 2;
		editor.Bounds = new Rectangle(left, r.Y, r.Right - left, r.Height);
		if (editor is ComboBox && editor.Width < 80) editor.Width = 80;
		editor.KeyDown += OnEditKeyDown;
		editor.KeyPress += OnEditKeyPress;
		editor.LostFocus += delegate { if (!ending) EndEditing(true); };
		Controls.Add(editor);
		editor.BringToFront();
		editor.Focus();
		TextBox tb = editor as TextBox;
		if (tb != null && text != null) tb.SelectionStart = tb.Text.Length;
		else if (tb != null) tb.SelectAll();
		Invalidate();
	}

	void OnEditKeyDown(object sender, KeyEventArgs e)
	{
		if (e.KeyCode == Keys.Enter || e.KeyCode == Keys.Escape)
		{
			e.SuppressKeyPress = true;
			EndEditing(e.KeyCode == Keys.Enter);
		}
	}

	void OnEditKeyPress(object sender, KeyPressEventArgs e)
	{
		if (editCell != null && !char.IsControl(e.KeyChar))
		{
			string error = CheckKey(editCell, e.KeyChar);
			if (error != null)
			{
				e.Handled = true;
				ShowMessage(error);
			}
		}
	}

	// The edit ends only when the validator accepts the text (null); its error text is shown and editing goes on.
	public bool EndEditing(bool bAcceptChanges)
	{
		if (editCell == null) return true;
		if (ending) return false;
		Node.Cell c = editCell;
		if (bAcceptChanges)
		{
			object data = editor.Text;
			string error = null;
			ending = true;
			try
			{
				if (c.ValidateMethod != null) error = c.ValidateMethod(ref data, c.OwnerNode.Tag, c.Index, editor.Text != c.Text);
			}
			finally
			{
				ending = false;
			}
			if (error != null)
			{
				ShowMessage(error);
				Control ed = editor;
				BeginInvoke((MethodInvoker)delegate { if (editor == ed) ed.Focus(); });
				return false;
			}
			c.Text = data == null ? "" : data.ToString();
		}
		Control old = editor;
		bool hadFocus = old.ContainsFocus;
		editor = null;
		editCell = null;
		Controls.Remove(old);
		old.Dispose();
		if (hadFocus) Focus();
		Invalidate();
		return true;
	}
}
