// Stand-in for the Syncfusion grid cell models, renderers, cell buttons and drawing helpers, written from their callers in 003_ElveRo.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using System.Windows.Forms;

namespace Syncfusion.Windows.Forms.Grid
{
	// A cell model is registered under a cell type name (Model.CellModels) and makes one renderer per grid.
	public class GridCellModelBase
	{
		public GridCellModelBase(GridModel grid)
		{
			Model = grid;
		}

		/// <summary>
		/// Ignores the serialization data and leaves Model null, while Syncfusion's serialization
		/// constructor restores the model's settings from it.
		/// </summary>
		protected GridCellModelBase(SerializationInfo info, StreamingContext context) { }

		public GridModel Model { get; }
		public Size ButtonBarSize { get; set; } = new Size(16, 16);

		public virtual GridCellRendererBase CreateRenderer(GridControlBase control) => new GridStaticCellRenderer(control, this);

		protected virtual Size OnQueryPrefferedClientSize(Graphics g, int rowIndex, int colIndex, GridStyleInfo style, GridQueryBounds queryBounds) =>
			Size.Ceiling(g.MeasureString(GetDisplayText(style), style.GdipFont)) + new Size(style.TextMargins.Left + style.TextMargins.Right, 4);

		internal Size QueryPreferredClientSize(Graphics g, int r, int c, GridStyleInfo style) => OnQueryPrefferedClientSize(g, r, c, style, GridQueryBounds.Width);

		internal virtual string GetDisplayText(GridStyleInfo style) => style.Text;
	}

	public class GridCellHitTestInfo
	{
		internal GridCellHitTestInfo(int rowIndex, int colIndex)
		{
			RowIndex = rowIndex;
			ColIndex = colIndex;
		}

		public int RowIndex { get; }
		public int ColIndex { get; }
	}

	// A renderer draws cells of its type (layout: buttons and client area, then text/image, then buttons) and
	// edits the current cell through its Control, if it has one.
	public class GridCellRendererBase
	{
		readonly List<GridCellButton> buttons = new List<GridCellButton>();

		public GridCellRendererBase(GridControlBase grid, GridCellModelBase cellModel)
		{
			Grid = grid;
			Model = cellModel;
		}

		public GridControlBase Grid { get; }
		public GridCellModelBase Model { get; }
		public int RowIndex { get; private set; } = -1;
		public int ColIndex { get; private set; } = -1;
		public Control Control { get; protected set; }
		public GridStyleInfo StyleInfo => Grid.Model[RowIndex, ColIndex];
		internal List<GridCellButton> Buttons => buttons;
		internal bool Editing => Grid.CurrentCell.IsEditing && Grid.CurrentCell.Renderer == this;

		public void AddButton(GridCellButton button)
		{
			buttons.Add(button);
		}

		public GridCellButton GetButton(int index) => buttons[index];

		public virtual void OnPrepareViewStyleInfo(GridPrepareViewStyleInfoEventArgs e) { }

		internal bool ShowButtons(GridStyleInfo style, int r, int c) =>
			style.ShowButtons == GridShowButtons.Show || style.ShowButtons == GridShowButtons.ShowCurrentCell && Grid.CurrentCell.Is(r, c);

		// Lays out the cell: sets the buttons' Bounds and returns the client rectangle.
		internal Rectangle Layout(int r, int c, GridStyleInfo style, Rectangle bounds)
		{
			Rectangle[] bb = new Rectangle[buttons.Count];
			Rectangle client = OnLayout(r, c, style, Rectangle.FromLTRB(bounds.Left, bounds.Top, bounds.Right - 1, bounds.Bottom - 1), bb);
			for (int i = 0; i < bb.Length; i++)
				buttons[i].Bounds = bb[i];
			return client;
		}

		protected virtual Rectangle OnLayout(int rowIndex, int colIndex, GridStyleInfo style, Rectangle innerBounds, Rectangle[] buttonsBounds)
		{
			if (buttonsBounds.Length == 0 || !ShowButtons(style, rowIndex, colIndex))
				return innerBounds;
			int right = innerBounds.Right;
			for (int i = buttonsBounds.Length - 1; i >= 0; i--)
			{
				int w = Math.Min(Model.ButtonBarSize.Width, right - innerBounds.Left);
				buttonsBounds[i] = new Rectangle(right - w, innerBounds.Top, w, innerBounds.Height);
				right -= w;
			}
			return Rectangle.FromLTRB(innerBounds.Left, innerBounds.Top, right, innerBounds.Bottom);
		}

		internal void Draw(Graphics g, Rectangle bounds, int r, int c, GridStyleInfo style)
		{
			Rectangle client = Layout(r, c, style, bounds);
			if (!(Editing && Grid.CurrentCell.Is(r, c)))
				OnDraw(g, client, r, c, style);
			foreach (GridCellButton b in buttons)
				if (b.Bounds.Width > 0 && b.Bounds.Height > 0)
					OnDrawCellButton(b, g, r, c, Grid.CurrentCell.Is(r, c), style);
		}

		protected virtual void OnDraw(Graphics g, Rectangle clientRectangle, int rowIndex, int colIndex, GridStyleInfo style)
		{
			Rectangle rect = clientRectangle;
			ImageList il = style.ImageList;
			if (il != null && style.ImageIndex >= 0 && style.ImageIndex < il.Images.Count)
			{
				GridStaticCellRenderer.DrawImage(g, il, style.ImageIndex, rect, false);
				rect.X += il.ImageSize.Width + 2;
				rect.Width -= il.ImageSize.Width + 2;
			}
			DrawCellText(g, rect, rowIndex, colIndex, style, Model.GetDisplayText(style));
		}

		internal void DrawCellText(Graphics g, Rectangle rect, int r, int c, GridStyleInfo style, string text)
		{
			GridDrawCellDisplayTextEventArgs e = new GridDrawCellDisplayTextEventArgs(g, r, c, rect, style, text);
			Grid.OnDrawCellDisplayText(e);
			if (!e.Cancel)
			{
				Color color = style.TextColor.IsEmpty ? SystemColors.WindowText : style.TextColor;
				GridStaticCellRenderer.DrawText(g, e.DisplayText, style.GdipFont, rect, style, style.Enabled || !style.TextColor.IsEmpty ? color : SystemColors.GrayText, false);
			}
		}

		protected virtual void OnDrawCellButton(GridCellButton button, Graphics g, int rowIndex, int colIndex, bool bActive, GridStyleInfo style) =>
			button.Draw(g, rowIndex, colIndex, bActive, style);

		public Rectangle GetCellClientRectangle(int rowIndex, int colIndex, GridStyleInfo style, bool clipped) =>
			Layout(rowIndex, colIndex, style, Grid.CellBounds(rowIndex, colIndex));

		// Called when a cell of this type is clicked outside its buttons; true when the click was used.
		internal virtual bool OnCellClick(int r, int c, GridStyleInfo style) => false;

		// Editing: OnInitialize loads the edit control, OnSaveChanges writes it back to the cell.
		protected virtual void OnInitialize(int rowIndex, int colIndex)
		{
			RowIndex = rowIndex;
			ColIndex = colIndex;
		}

		protected virtual bool OnSaveChanges() => true;

		internal void Initialize(int r, int c) => OnInitialize(r, c);

		internal bool SaveChanges() => OnSaveChanges();

		internal virtual string EditState => Control?.Text;

		internal virtual void ShowEditor(Rectangle client, bool selectAll, string typed)
		{
			Control.Bounds = client;
			Control.Visible = true;
			Control.BringToFront();
			Control.Focus();
			if (Control is TextBoxBase tb)
			{
				if (typed != null)
					tb.Text = typed;
				if (selectAll && typed == null)
					tb.SelectAll();
				else
					tb.Select(tb.TextLength, 0);
			}
		}

		public void GetSelectedText(out string text) => text = Editing && Control is TextBoxBase tb ? tb.SelectedText : "";

		public void ReplaceSel(string text)
		{
			if (Editing && Control is TextBoxBase tb)
				tb.SelectedText = text;
		}

		public bool CanCopy() => !Editing || Control is TextBoxBase tb && tb.SelectionLength > 0;

		public bool CanCut() => !Grid.Model.ReadOnly && (!Editing || Control is TextBoxBase tb && tb.SelectionLength > 0 && !tb.ReadOnly);

		public bool CanPaste() => !Grid.Model.ReadOnly && Clipboard.ContainsText();

		public void Copy()
		{
			if (!Editing)
				Grid.Model.CutPaste.Copy();
			else if (Control is TextBoxBase tb)
				tb.Copy();
		}

		public void Cut()
		{
			if (!Editing)
				Grid.Model.CutPaste.Cut();
			else if (Control is TextBoxBase tb)
				tb.Cut();
		}

		public void Paste()
		{
			if (!Editing)
				Grid.Model.CutPaste.Paste();
			else if (Control is TextBoxBase tb)
				tb.Paste();
		}
	}

	public class GridCellButton
	{
		public GridCellButton(GridCellRendererBase control)
		{
			Renderer = control;
		}

		internal GridCellRendererBase Renderer { get; }
		public Rectangle Bounds { get; set; }
		public string Text { get; set; } = "";

		public virtual void Draw(Graphics g, int rowIndex, int colIndex, bool bActive, GridStyleInfo style)
		{
			DrawButton(g, Bounds, IsMouseDown(rowIndex, colIndex) ? ButtonState.Pushed : ButtonState.Normal, style);
			if (Text.Length > 0)
				TextRenderer.DrawText(g, Text, style.GdipFont, Bounds, SystemColors.ControlText);
		}

		public virtual void DrawButton(Graphics g, Rectangle rect, ButtonState buttonState, GridStyleInfo style)
		{
			if (rect.Width > 2 && rect.Height > 2)
				ControlPaint.DrawButton(g, rect, buttonState);
		}

		public bool IsHovering(int rowIndex, int colIndex) => Renderer.Grid.IsButtonState(this, rowIndex, colIndex, false);

		public bool IsMouseDown(int rowIndex, int colIndex) => Renderer.Grid.IsButtonState(this, rowIndex, colIndex, true);

		public virtual void MouseDown(MouseEventArgs e, GridCellHitTestInfo ht) => Renderer.Grid.PressButton(this, ht.RowIndex, ht.ColIndex);

		protected virtual void OnClicked(GridCellEventArgs e) => Renderer.Grid.OnCellButtonClicked(new GridCellButtonClickedEventArgs(e.RowIndex, e.ColIndex));

		internal void Click(int r, int c) => OnClicked(new GridCellEventArgs(r, c));
	}

	public class GridStaticCellModel : GridCellModelBase
	{
		public GridStaticCellModel(GridModel grid) : base(grid) { }
	}

	public class GridStaticCellRenderer : GridCellRendererBase
	{
		public GridStaticCellRenderer(GridControlBase grid, GridCellModelBase cellModel) : base(grid, cellModel) { }

		/// <summary>
		/// isRightToLeft is ignored here, so the image always sits at the left edge, vertically
		/// centred, where Syncfusion mirrors the placement for right-to-left cells.
		/// </summary>
		public static void DrawImage(Graphics g, ImageList imageList, int imageIndex, Rectangle bounds, bool isRightToLeft)
		{
			if (imageList == null || imageIndex < 0 || imageIndex >= imageList.Images.Count)
				return;
			Size s = imageList.ImageSize;
			g.DrawImage(imageList.Images[imageIndex], new Rectangle(bounds.X, bounds.Y + (bounds.Height - s.Height) / 2, s.Width, s.Height));
		}

		/// <summary>
		/// isRightToLeft is ignored here, so no right-to-left reading order is set on the
		/// StringFormat, which Syncfusion applies when the flag is true.
		/// </summary>
		public static void DrawText(Graphics g, string displayText, Font font, Rectangle bounds, GridStyleInfo style, Color textColor, bool isRightToLeft)
		{
			if (string.IsNullOrEmpty(displayText) || bounds.Width <= 0)
				return;
			Rectangle r = Rectangle.FromLTRB(bounds.Left + style.TextMargins.Left, bounds.Top + 1, bounds.Right - style.TextMargins.Right, bounds.Bottom);
			using (StringFormat sf = new StringFormat())
			using (SolidBrush b = new SolidBrush(textColor))
			{
				sf.Alignment = style.HorizontalAlignment == GridHorizontalAlignment.Center ? StringAlignment.Center
					: style.HorizontalAlignment == GridHorizontalAlignment.Right || style.TextAlign == GridTextAlign.Right ? StringAlignment.Far : StringAlignment.Near;
				sf.LineAlignment = style.VerticalAlignment == GridVerticalAlignment.Top ? StringAlignment.Near
					: style.VerticalAlignment == GridVerticalAlignment.Bottom ? StringAlignment.Far : StringAlignment.Center;
				sf.Trimming = style.Trimming;
				if (!style.WrapText)
					sf.FormatFlags |= StringFormatFlags.NoWrap;
				g.DrawString(displayText, font, b, r, sf);
			}
		}
	}

	public class GridTextBoxCellModel : GridCellModelBase
	{
		public GridTextBoxCellModel(GridModel grid) : base(grid) { }

		protected GridTextBoxCellModel(SerializationInfo info, StreamingContext context) : base(info, context) { }

		public override GridCellRendererBase CreateRenderer(GridControlBase control) => new GridTextBoxCellRenderer(control, this);
	}

	public class GridTextBoxCellRenderer : GridCellRendererBase
	{
		readonly GridTextBoxControl textBox;

		public GridTextBoxCellRenderer(GridControlBase grid, GridCellModelBase cellModel) : base(grid, cellModel)
		{
			Control = textBox = new GridTextBoxControl(grid);
		}

		public string ControlText
		{
			get => textBox.Text;
			set => textBox.Text = value ?? "";
		}

		protected override void OnInitialize(int rowIndex, int colIndex)
		{
			base.OnInitialize(rowIndex, colIndex);
			ControlText = Grid.Model[rowIndex, colIndex].Text;
		}

		protected override bool OnSaveChanges() => Grid.Model.SetCellValue(RowIndex, ColIndex, ControlText);
	}

	// The edit control of text cells; it hands the keys that move or end editing to the grid.
	public class GridTextBoxControl : TextBox
	{
		readonly GridControlBase grid;

		public GridTextBoxControl(GridControlBase grid)
		{
			this.grid = grid;
			AutoSize = false;
			BorderStyle = BorderStyle.None;
			Visible = false;
			grid.Controls.Add(this);
		}

		protected override bool IsInputKey(Keys keyData) => GridControlBase.IsNavigationKey(keyData) || base.IsInputKey(keyData);

		protected override void OnKeyDown(KeyEventArgs e)
		{
			if (grid.EditorKeyDown(this, e))
				e.Handled = e.SuppressKeyPress = true;
			else
				base.OnKeyDown(e);
		}

		protected override void OnKeyPress(KeyPressEventArgs e)
		{
			grid.EditorKeyPress(e);
			if (!e.Handled)
				base.OnKeyPress(e);
		}

		protected override void OnGotFocus(EventArgs e)
		{
			base.OnGotFocus(e);
			grid.OnEditorFocus(this, true);
		}

		protected override void OnLostFocus(EventArgs e)
		{
			base.OnLostFocus(e);
			grid.OnEditorFocus(this, false);
		}

		protected override void OnTextChanged(EventArgs e)
		{
			base.OnTextChanged(e);
			grid.OnEditorTextChanged(this);
		}
	}

	public class GridComboBoxCellModel : GridCellModelBase
	{
		public GridComboBoxCellModel(GridModel grid) : base(grid) { }

		public override GridCellRendererBase CreateRenderer(GridControlBase control) => new GridComboBoxCellRenderer(control, this);

		internal override string GetDisplayText(GridStyleInfo style)
		{
			List<KeyValuePair<string, object>> items = Items(style);
			object v = style.CellValue;
			foreach (KeyValuePair<string, object> kv in items)
				if (Equals(kv.Value, v) || kv.Value != null && v != null && kv.Value.ToString() == v.ToString())
					return kv.Key;
			return style.Text;
		}

		// The choices of a combo cell as (display text, value) pairs from its DataSource.
		internal static List<KeyValuePair<string, object>> Items(GridStyleInfo style)
		{
			List<KeyValuePair<string, object>> items = new List<KeyValuePair<string, object>>();
			object ds = style.DataSource;
			IList list = ds is IListSource ls ? ls.GetList() : ds as IList;
			if (list == null)
				return items;
			foreach (object o in list)
			{
				PropertyDescriptorCollection pds = TypeDescriptor.GetProperties(o);
				PropertyDescriptor dp = style.DisplayMember.Length > 0 ? pds.Find(style.DisplayMember, true) : null;
				PropertyDescriptor vp = style.ValueMember.Length > 0 ? pds.Find(style.ValueMember, true) : null;
				object d = dp != null ? dp.GetValue(o) : o;
				items.Add(new KeyValuePair<string, object>(d?.ToString() ?? "", vp != null ? vp.GetValue(o) : d));
			}
			return items;
		}
	}

	public class GridComboBoxListBoxPart
	{
		readonly ComboBox combo;

		internal GridComboBoxListBoxPart(ComboBox combo) => this.combo = combo;

		public int DropDownRows
		{
			get => combo.MaxDropDownItems;
			set => combo.MaxDropDownItems = Math.Max(1, Math.Min(100, value));
		}
	}

	public class GridComboBoxCellRenderer : GridCellRendererBase
	{
		readonly GridComboBoxControl combo;
		List<KeyValuePair<string, object>> items = new List<KeyValuePair<string, object>>();

		public GridComboBoxCellRenderer(GridControlBase grid, GridCellModelBase cellModel) : base(grid, cellModel)
		{
			Control = combo = new GridComboBoxControl(grid);
			ListBoxPart = new GridComboBoxListBoxPart(combo);
			AddButton(new GridComboDropButton(this));
		}

		public object ListBoxPart { get; }

		protected override Rectangle OnLayout(int rowIndex, int colIndex, GridStyleInfo style, Rectangle innerBounds, Rectangle[] buttonsBounds)
		{
			if (!ShowButtons(style, rowIndex, colIndex))
				return innerBounds;
			buttonsBounds[0] = Rectangle.FromLTRB(innerBounds.Right - 16, innerBounds.Top, innerBounds.Right, innerBounds.Bottom);
			return Rectangle.FromLTRB(innerBounds.Left, innerBounds.Top, innerBounds.Right - 16, innerBounds.Bottom);
		}

		protected override void OnInitialize(int rowIndex, int colIndex)
		{
			base.OnInitialize(rowIndex, colIndex);
			GridStyleInfo s = Grid.Model[rowIndex, colIndex];
			combo.DropDownStyle = s.DropDownStyle == GridDropDownStyle.Editable || s.DropDownStyle == GridDropDownStyle.AutoComplete ? ComboBoxStyle.DropDown : ComboBoxStyle.DropDownList;
			items = GridComboBoxCellModel.Items(s);
			combo.Items.Clear();
			foreach (KeyValuePair<string, object> kv in items)
				combo.Items.Add(kv.Key);
			combo.SelectedIndex = combo.Items.IndexOf(Model.GetDisplayText(s));
			if (combo.DropDownStyle == ComboBoxStyle.DropDown && combo.SelectedIndex < 0)
				combo.Text = s.Text;
		}

		internal override string EditState => combo.SelectedIndex + "|" + combo.Text;

		internal override void ShowEditor(Rectangle client, bool selectAll, string typed)
		{
			Rectangle b = Grid.CellBounds(RowIndex, ColIndex);
			base.ShowEditor(new Rectangle(b.X, b.Y, b.Width - 1, b.Height - 1), selectAll, null);
			if (typed != null && combo.DropDownStyle == ComboBoxStyle.DropDown)
			{
				combo.Text = typed;
				combo.Select(typed.Length, 0);
			}
		}

		protected override bool OnSaveChanges()
		{
			int i = combo.SelectedIndex;
			object value = i >= 0 && i < items.Count ? items[i].Value : combo.DropDownStyle == ComboBoxStyle.DropDown ? combo.Text : null;
			return value == null || Grid.Model.SetCellValue(RowIndex, ColIndex, value);
		}

		internal void DropDown()
		{
			GridCurrentCellShowingDropDownEventArgs e = new GridCurrentCellShowingDropDownEventArgs();
			Grid.OnCurrentCellShowingDropDown(e);
			if (!e.Cancel && Editing)
				combo.DroppedDown = true;
		}

		class GridComboDropButton : GridCellButton
		{
			public GridComboDropButton(GridCellRendererBase r) : base(r) { }

			public override void Draw(Graphics g, int rowIndex, int colIndex, bool bActive, GridStyleInfo style) =>
				ControlPaint.DrawComboButton(g, Bounds, IsMouseDown(rowIndex, colIndex) ? ButtonState.Pushed : ButtonState.Normal);

			protected override void OnClicked(GridCellEventArgs e)
			{
				base.OnClicked(e);
				GridComboBoxCellRenderer r = (GridComboBoxCellRenderer)Renderer;
				if (r.Grid.CurrentCell.Is(e.RowIndex, e.ColIndex) && r.Grid.CurrentCell.BeginEdit(false, null))
					r.DropDown();
			}
		}
	}

	class GridComboBoxControl : ComboBox
	{
		readonly GridControlBase grid;

		public GridComboBoxControl(GridControlBase grid)
		{
			this.grid = grid;
			Visible = false;
			FlatStyle = FlatStyle.Flat;
			grid.Controls.Add(this);
		}

		protected override bool IsInputKey(Keys keyData) => GridControlBase.IsNavigationKey(keyData) || base.IsInputKey(keyData);

		protected override void OnKeyDown(KeyEventArgs e)
		{
			if (DroppedDown || (e.KeyCode == Keys.Up || e.KeyCode == Keys.Down) && !e.Alt)
				base.OnKeyDown(e);
			else if (grid.EditorKeyDown(this, e))
				e.Handled = e.SuppressKeyPress = true;
			else
				base.OnKeyDown(e);
		}

		protected override void OnKeyPress(KeyPressEventArgs e)
		{
			grid.EditorKeyPress(e);
			if (!e.Handled)
				base.OnKeyPress(e);
		}

		protected override void OnSelectionChangeCommitted(EventArgs e)
		{
			base.OnSelectionChangeCommitted(e);
			if (Visible)
				grid.CurrentCell.ConfirmChanges();
		}

		protected override void OnGotFocus(EventArgs e)
		{
			base.OnGotFocus(e);
			grid.OnEditorFocus(this, true);
		}

		protected override void OnLostFocus(EventArgs e)
		{
			base.OnLostFocus(e);
			grid.OnEditorFocus(this, false);
		}
	}

	public class GridCheckBoxCellModel : GridCellModelBase
	{
		public GridCheckBoxCellModel(GridModel grid) : base(grid) { }

		public override GridCellRendererBase CreateRenderer(GridControlBase control) => new GridCheckBoxCellRenderer(control, this);
	}

	class GridCheckBoxCellRenderer : GridCellRendererBase
	{
		public GridCheckBoxCellRenderer(GridControlBase grid, GridCellModelBase cellModel) : base(grid, cellModel) { }

		// 1 checked, 0 unchecked, 2 indeterminate (only with TriState).
		static int State(GridStyleInfo s)
		{
			object v = s.CellValue;
			string t = v == null || v is DBNull ? "" : v.ToString();
			GridCheckBoxCellInfo o = s.CheckBoxOptions;
			if (v is bool b)
				return b ? 1 : 0;
			if (t == (o?.CheckedValue ?? "True") || t == "1")
				return 1;
			return s.TriState && (t.Length == 0 || t == o?.IntermediateValue) ? 2 : 0;
		}

		protected override void OnDraw(Graphics g, Rectangle clientRectangle, int rowIndex, int colIndex, GridStyleInfo style)
		{
			Rectangle box = GridUtil.CenterInRect(clientRectangle, new Size(13, 13));
			int st = State(style);
			ButtonState bs = (st == 1 ? ButtonState.Checked : ButtonState.Normal) | ButtonState.Flat | (style.Enabled && !style.ReadOnly ? 0 : ButtonState.Inactive);
			if (st == 2)
				ControlPaint.DrawMixedCheckBox(g, box, ButtonState.Checked | ButtonState.Flat);
			else
				ControlPaint.DrawCheckBox(g, box, bs);
		}

		internal override bool OnCellClick(int r, int c, GridStyleInfo style)
		{
			if (style.ReadOnly || !style.Enabled || Grid.Model.ReadOnly)
				return false;
			GridCheckBoxCellInfo o = style.CheckBoxOptions;
			int st = State(style);
			int next = st == 0 ? 1 : st == 1 && style.TriState ? 2 : 0;
			Grid.Model.SetCellValue(r, c, next == 1 ? o?.CheckedValue ?? "True" : next == 0 ? o?.UncheckedValue ?? "False" : null);
			return true;
		}
	}

	public class GridPushButtonCellModel : GridCellModelBase
	{
		public GridPushButtonCellModel(GridModel grid) : base(grid) { }

		public override GridCellRendererBase CreateRenderer(GridControlBase control) => new GridPushButtonCellRenderer(control, this);
	}

	class GridPushButtonCellRenderer : GridCellRendererBase
	{
		public GridPushButtonCellRenderer(GridControlBase grid, GridCellModelBase cellModel) : base(grid, cellModel) => AddButton(new GridCellButton(this));

		protected override Rectangle OnLayout(int rowIndex, int colIndex, GridStyleInfo style, Rectangle innerBounds, Rectangle[] buttonsBounds)
		{
			buttonsBounds[0] = innerBounds;
			GetButton(0).Text = style.Description.Length > 0 ? style.Description : style.Text;
			return Rectangle.Empty;
		}

		protected override void OnDraw(Graphics g, Rectangle clientRectangle, int rowIndex, int colIndex, GridStyleInfo style) { }
	}

	public class GridHeaderCellModel : GridCellModelBase
	{
		public GridHeaderCellModel(GridModel grid) : base(grid) { }

		public override GridCellRendererBase CreateRenderer(GridControlBase control) => new GridHeaderCellRenderer(control, this);
	}

	public class GridHeaderCellRenderer : GridCellRendererBase
	{
		public GridHeaderCellRenderer(GridControlBase grid, GridCellModelBase cellModel) : base(grid, cellModel) { }

		protected override void OnDraw(Graphics g, Rectangle clientRectangle, int rowIndex, int colIndex, GridStyleInfo style)
		{
			GridCurrentCell cc = Grid.CurrentCell;
			if (colIndex == 0 && rowIndex > Grid.Model.Rows.HeaderCount && rowIndex == cc.RowIndex)
			{
				int y = clientRectangle.Top + clientRectangle.Height / 2, x = clientRectangle.Left + clientRectangle.Width / 2 - 2;
				g.FillPolygon(SystemBrushes.ControlText, new[] { new Point(x, y - 4), new Point(x + 4, y), new Point(x, y + 4) });
			}
			base.OnDraw(g, clientRectangle, rowIndex, colIndex, style);
		}
	}

	// The expand/collapse column of a grid bound to related lists.
	public class GridDataBoundRowExpandCellModel : GridCellModelBase
	{
		public GridDataBoundRowExpandCellModel(GridModel grid) : base(grid) => ButtonBarSize = new Size(9, 9);

		public override GridCellRendererBase CreateRenderer(GridControlBase control) => new GridDataBoundRowExpandCellRenderer(control, this);
	}

	public class GridDataBoundRowExpandCellRenderer : GridCellRendererBase
	{
		public GridDataBoundRowExpandCellRenderer(GridControlBase grid, GridCellModelBase cellModel) : base(grid, cellModel) => AddButton(new GridExpandButton(this));

		protected override Rectangle OnLayout(int rowIndex, int colIndex, GridStyleInfo style, Rectangle innerBounds, Rectangle[] buttonsBounds)
		{
			buttonsBounds[0] = Grid.RowHasChildren(rowIndex) ? new Rectangle(innerBounds.X + 4, innerBounds.Y + (innerBounds.Height - 9) / 2, 9, 9) : Rectangle.Empty;
			return innerBounds;
		}

		protected override void OnDraw(Graphics g, Rectangle clientRectangle, int rowIndex, int colIndex, GridStyleInfo style) { }
	}

	public class GridDataBoundTreeCellModel : GridTextBoxCellModel
	{
		public GridDataBoundTreeCellModel(GridModel grid) : base(grid) => ButtonBarSize = new Size(9, 9);

		protected GridDataBoundTreeCellModel(SerializationInfo info, StreamingContext context) : base(info, context) { }

		public override GridCellRendererBase CreateRenderer(GridControlBase control) => new GridDataBoundTreeCellRenderer(control, this);
	}

	// A text cell indented by the row's level, with the expand button in front of the text.
	public class GridDataBoundTreeCellRenderer : GridTextBoxCellRenderer
	{
		public GridDataBoundTreeCellRenderer(GridControlBase grid, GridCellModelBase cellModel) : base(grid, cellModel) => AddButton(new GridExpandButton(this));

		protected override Rectangle OnLayout(int rowIndex, int colIndex, GridStyleInfo style, Rectangle innerBounds, Rectangle[] buttonsBounds)
		{
			int x = innerBounds.X + 2 + 16 * Math.Max(0, Grid.RowLevel(rowIndex));
			buttonsBounds[0] = new Rectangle(x, innerBounds.Y + (innerBounds.Height - 9) / 2, Grid.RowHasChildren(rowIndex) ? 9 : 0, 9);
			return Rectangle.FromLTRB(Math.Min(x + 20, innerBounds.Right), innerBounds.Top, innerBounds.Right, innerBounds.Bottom);
		}
	}

	class GridExpandButton : GridCellButton
	{
		public GridExpandButton(GridCellRendererBase r) : base(r) { }

		public override void Draw(Graphics g, int rowIndex, int colIndex, bool bActive, GridStyleInfo style)
		{
			Rectangle b = Bounds;
			if (b.Width <= 0)
				return;
			g.FillRectangle(SystemBrushes.Window, b);
			g.DrawRectangle(SystemPens.ControlDark, b.X, b.Y, b.Width - 1, b.Height - 1);
			int my = b.Y + b.Height / 2, mx = b.X + b.Width / 2;
			g.DrawLine(SystemPens.ControlText, b.X + 2, my, b.Right - 3, my);
			if (!Renderer.Grid.IsRowExpanded(rowIndex))
				g.DrawLine(SystemPens.ControlText, mx, b.Y + 2, mx, b.Bottom - 3);
		}

		protected override void OnClicked(GridCellEventArgs e) => Renderer.Grid.ToggleRow(e.RowIndex);
	}

	public static class GridFormulaCellRenderer
	{
		/// <summary>
		/// Only stored here and read by no cell type, while in Syncfusion the flag makes formula
		/// cells enter edit mode as soon as they become current.
		/// </summary>
		public static bool ForceEditWhenActivated { get; set; }
	}

	public static class GridOleDataSourceMouseController
	{
		public static int HitTestSelectionEdge { get; set; } = 4;
	}

	public static class GridUtil
	{
		public static Rectangle CenterInRect(Rectangle rect, Size size) =>
			new Rectangle(rect.X + (rect.Width - size.Width) / 2, rect.Y + (rect.Height - size.Height) / 2, size.Width, size.Height);
	}

	// Paints the bitmaps embedded in an assembly under the given name prefix; a missing bitmap is drawn as "...".
	public class GridIconPaint
	{
		readonly string prefix;
		readonly Assembly assembly;
		readonly Dictionary<string, Bitmap> cache = new Dictionary<string, Bitmap>();

		public GridIconPaint(string resourceNamespace, Assembly assembly)
		{
			prefix = resourceNamespace;
			this.assembly = assembly;
		}

		public void PaintIcon(Graphics g, Rectangle bounds, Point offset, string iconName, Color transparentColor)
		{
			if (!cache.TryGetValue(iconName, out Bitmap bmp))
			{
				using (Stream s = assembly.GetManifestResourceStream(prefix + iconName))
					if (s != null)
					{
						bmp = new Bitmap(s);
						bmp.MakeTransparent(transparentColor);
					}
				cache[iconName] = bmp;
			}
			bounds.Offset(offset);
			if (bmp != null)
				g.DrawImage(bmp, GridUtil.CenterInRect(bounds, bmp.Size));
			else
				TextRenderer.DrawText(g, "...", Control.DefaultFont, bounds, SystemColors.ControlText, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
		}
	}

	public class GridCellRendererCollection
	{
		readonly GridControlBase grid;
		readonly Dictionary<GridCellModelBase, GridCellRendererBase> renderers = new Dictionary<GridCellModelBase, GridCellRendererBase>();

		internal GridCellRendererCollection(GridControlBase grid) => this.grid = grid;

		public GridCellRendererBase this[string name]
		{
			get
			{
				GridCellModelBase m = grid.Model.CellModels[name];
				if (!renderers.TryGetValue(m, out GridCellRendererBase r))
					renderers[m] = r = m.CreateRenderer(grid);
				return r;
			}
		}
	}
}
