// Stand-in for the Syncfusion SuperToolTip and ToolTipInfo, written from their callers in DBEditDlg.cs and SymbolGrid.cs/.Initialize/.GridEvents/.DragDrop.cs.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Syncfusion.Windows.Forms.Tools
{
	public class ToolTipInfoText
	{
		public string Text { get; set; } = "";
		public Font Font { get; set; }
		public ContentAlignment TextAlign { get; set; } = ContentAlignment.MiddleLeft;
		public Padding TextMargin { get; set; } = new Padding(2);
	}

	public class ToolTipInfo
	{
		public Color BackColor { get; set; } = SystemColors.Info;
		public ToolTipInfoText Header { get; } = new ToolTipInfoText { Font = new Font(Control.DefaultFont, FontStyle.Bold) };
		public ToolTipInfoText Body { get; } = new ToolTipInfoText();
		public ToolTipInfoText Footer { get; } = new ToolTipInfoText();
	}

	// Shows a ToolTipInfo (header, body, footer; empty parts left out) near a screen point, after InitialDelay and,
	// if given, for a limited time. It is drawn as a child of the owner's form, so it never takes the focus.
	// SetToolTip shows an info when the mouse rests on its control.
	public class SuperToolTip
	{
		readonly Dictionary<Control, ToolTipInfo> infos = new Dictionary<Control, ToolTipInfo>();
		readonly Timer delay = new Timer(), life = new Timer();
		Control owner;
		TipWindow window;
		ToolTipInfo next;
		Point at;

		public SuperToolTip()
		{
			delay.Tick += (s, e) =>
			{
				delay.Stop();
				Open();
			};
			life.Tick += (s, e) => Hide();
		}

		public SuperToolTip(Control owner) : this()
		{
			this.owner = owner;
		}

		public int InitialDelay { get; set; }

		public void SetToolTip(Control control, ToolTipInfo info)
		{
			owner = owner ?? control;
			if (!infos.ContainsKey(control))
				control.MouseHover += (s, e) =>
				{
					if (infos.TryGetValue(control, out ToolTipInfo i) && i != null)
						Show(i, Cursor.Position);
				};
			infos[control] = info;
		}

		public void Show(ToolTipInfo info, Point location) => Show(info, location, 0);

		public void Show(ToolTipInfo info, Point location, int duration)
		{
			Hide();
			next = info;
			at = location;
			if (duration > 0)
				life.Interval = duration;
			if (InitialDelay > 0)
			{
				delay.Interval = InitialDelay;
				delay.Start();
			}
			else
				Open();
			if (duration > 0)
				life.Start();
		}

		public void Hide()
		{
			delay.Stop();
			life.Stop();
			window?.Dispose();
			window = null;
		}

		void Open()
		{
			Form host = (owner as Form) ?? owner?.FindForm() ?? Form.ActiveForm;
			if (next == null || host == null || host.IsDisposed)
				return;
			window = new TipWindow(next);
			Point p = host.PointToClient(at);
			Size c = host.ClientSize;
			// The tip is placed 12 pixels right of and 18 below the point, then clamped into the
			// form's client area. It cannot reach past the form, as Syncfusion's own tooltip
			// window can.
			window.Location = new Point(Math.Max(0, Math.Min(p.X + 12, c.Width - window.Width)), Math.Max(0, Math.Min(p.Y + 18, c.Height - window.Height)));
			host.Controls.Add(window);
			window.BringToFront();
		}

		class TipWindow : Control
		{
			readonly List<KeyValuePair<ToolTipInfoText, Rectangle>> parts = new List<KeyValuePair<ToolTipInfoText, Rectangle>>();
			const TextFormatFlags Flags = TextFormatFlags.ExpandTabs | TextFormatFlags.NoPrefix;

			public TipWindow(ToolTipInfo info)
			{
				SetStyle(ControlStyles.Selectable, false);
				SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint, true);
				BackColor = info.BackColor;
				int w = 0, y = 1;
				foreach (ToolTipInfoText t in new[] { info.Header, info.Body, info.Footer })
				{
					if (string.IsNullOrEmpty(t.Text))
						continue;
					Size s = TextRenderer.MeasureText(t.Text, t.Font ?? Font, Size.Empty, Flags);
					Padding m = t.TextMargin;
					parts.Add(new KeyValuePair<ToolTipInfoText, Rectangle>(t, new Rectangle(m.Left + 1, y + m.Top, s.Width, s.Height)));
					w = Math.Max(w, s.Width + m.Horizontal + 2);
					y += s.Height + m.Vertical;
				}
				Size = new Size(Math.Max(w, 20), y + 1);
			}

			protected override void OnPaint(PaintEventArgs e)
			{
				for (int i = 0; i < parts.Count; i++)
				{
					ToolTipInfoText t = parts[i].Key;
					Rectangle r = parts[i].Value;
					r.Width = Width - r.X - t.TextMargin.Right - 1;
					TextFormatFlags align = t.TextAlign == ContentAlignment.MiddleCenter || t.TextAlign == ContentAlignment.TopCenter || t.TextAlign == ContentAlignment.BottomCenter
						? TextFormatFlags.HorizontalCenter : TextFormatFlags.Left;
					TextRenderer.DrawText(e.Graphics, t.Text, t.Font ?? Font, r, SystemColors.InfoText, Flags | align);
					if (i > 0)
						e.Graphics.DrawLine(SystemPens.ControlDark, 4, r.Top - t.TextMargin.Top, Width - 5, r.Top - t.TextMargin.Top);
				}
				e.Graphics.DrawRectangle(SystemPens.ControlDarkDark, 0, 0, Width - 1, Height - 1);
			}
		}
	}
}
