/*
 * Dialog that lists a list view's columns as checkable items and, on OK, hides each unchecked
 * column by setting its width to 0 and restores each checked column that is hidden. Columns must
 * be set before the form loads. Hidden widths go into a static map shared by every instance, so a
 * width is still known the next time the dialog opens.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using ElveRo.PG5.LanguageManagement;

namespace ElveRo.PG5.SRIO
{
	/// <summary>
	/// Shows or hides the named columns of a list: a hidden column has width 0, and showing it
	/// again gives back the width it had when it was hidden.
	/// </summary>
	public class ColumnsForm : Form, ILanguage
	{
		public ListView.ColumnHeaderCollection Columns;
		/// <summary>
		/// Keyed by the ColumnHeader object, so a width is found only for that same header
		/// instance; this code never removes an entry.
		/// </summary>
		private static Dictionary<ColumnHeader, int> hiddenWidths = new Dictionary<ColumnHeader, int>();
		private LanguageManager languageManager;
		private Label label1;
		private CheckedListBox checkedListBox1;
		private Button buttonOK;
		private Button buttonCancel;

		public ColumnsForm()
		{
			InitializeComponent();
			SetLanguage();
		}

		public void SetLanguage()
		{
			if (languageManager == null)
				languageManager = new LanguageManager(this);
			languageManager.SetControlLanguage(this);
		}

		private void OnLoad(object sender, EventArgs e)
		{
			// Columns without a header text (the tree's button column) are not offered.
			foreach (ColumnHeader col in Columns)
			{
				if (string.IsNullOrEmpty(col.Text))
					continue;
				// The check mirrors current visibility: a column of width 0 starts unchecked.
				checkedListBox1.Items.Add(col, col.Width > 0);
			}
		}

		private void OnOK(object sender, EventArgs e)
		{
			for (int i = 0; i < checkedListBox1.Items.Count; i++)
			{
				ColumnHeader col = (ColumnHeader)checkedListBox1.Items[i];
				int width;
				// Example: a column hidden here at width 80 comes back at 80; one that was already
				// 0 before this dialog saw it comes back at 100.
				if (checkedListBox1.GetItemChecked(i) && col.Width == 0)
					col.Width = hiddenWidths.TryGetValue(col, out width) ? width : 100;
				else if (!checkedListBox1.GetItemChecked(i) && col.Width != 0)
				{
					hiddenWidths[col] = col.Width;
					col.Width = 0;
				}
			}
			DialogResult = DialogResult.OK;
		}

		private void InitializeComponent()
		{
			this.label1 = new Label { AutoSize = true, Location = new Point(12, 12), Name = "label1", TabIndex = 0, Text = "&Visible columns:" };
			this.checkedListBox1 = new CheckedListBox { CheckOnClick = true, DisplayMember = "Text", IntegralHeight = false, Location = new Point(12, 30), Name = "checkedListBox1", Size = new Size(200, 180), TabIndex = 0 };
			this.buttonOK = new Button { Location = new Point(225, 30), Name = "buttonOK", Size = new Size(75, 23), TabIndex = 1, Text = "OK" };
			this.buttonCancel = new Button { DialogResult = DialogResult.Cancel, Location = new Point(225, 60), Name = "buttonCancel", Size = new Size(75, 23), TabIndex = 2, Text = "Cancel" };
			this.buttonOK.Click += new EventHandler(this.OnOK);
			this.AcceptButton = this.buttonOK;
			this.CancelButton = this.buttonCancel;
			this.AutoScaleDimensions = new SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.ClientSize = new Size(312, 222);
			this.Controls.AddRange(new Control[] { this.label1, this.checkedListBox1, this.buttonOK, this.buttonCancel });
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ColumnsForm";
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "Show/Hide Columns";
			this.Load += new EventHandler(this.OnLoad);
		}
	}
}
