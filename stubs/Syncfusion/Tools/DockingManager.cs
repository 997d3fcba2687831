// Stand-in for the Syncfusion DockingManager, its caption and context-menu types and the layout serializer, written from their callers in MainForm.cs.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Syncfusion.Windows.Forms.Tools.XPMenus;

namespace Syncfusion.Windows.Forms
{
	public enum VisualStyle { Office2003 }
}

namespace Syncfusion.Runtime.Serialization
{
	public enum SerializeMode { XMLFile }

	public static class AppStateSerializer
	{
		static string file;

		public static bool AppendFileExtension { get; set; }

		/// <summary>
		/// Only keeps the path, and nothing in this stub reads it. No application state is saved or
		/// loaded here, unlike Syncfusion's serializer, which stores that state in the XML file.
		/// </summary>
		public static void InitializeSingleton(SerializeMode mode, string path)
		{
			file = path;
		}
	}
}

namespace Syncfusion.Windows.Forms.Tools
{
	public enum CaptionButtonType { Close, Pin, Menu, Maximize, Restore }

	public class CaptionButton
	{
		internal readonly CaptionButtonType Type;
		internal readonly string Name;

		public CaptionButton(CaptionButtonType type, string name)
		{
			Type = type;
			Name = name;
		}
	}

	public class CaptionButtonsCollection : List<CaptionButton>
	{
		public void MergeWith(CaptionButtonsCollection other, bool replace)
		{
			foreach (CaptionButton b in other)
			{
				int i = FindIndex(x => x.Type == b.Type);
				if (i < 0)
					Add(b);
				else if (replace)
					this[i] = b;
			}
		}
	}

	public class DockContextMenuEventArgs : EventArgs
	{
		public DockContextMenuEventArgs(PopupMenu menu)
		{
			ContextMenu = menu;
		}

		public PopupMenu ContextMenu { get; }
	}

	public delegate void DockContextMenuEventHandler(object sender, DockContextMenuEventArgs arg);

	// Each docked control sits in a pane (caption bar + control) inside one panel that fills the host:
	// the first pane docks at the bottom, the others at the top, the last shown pane fills the rest.
	public class DockingManager : Component, ISupportInitialize
	{
		readonly List<Pane> panes = new List<Pane>();
		Panel area;
		Control active;
		Pane max;

		public DockingManager(IContainer container)
		{
			container?.Add(this);
		}

		public ContainerControl HostControl { get; set; }
		public Font ActiveCaptionFont { get; set; }
		public Font InActiveCaptionFont { get; set; }
		public Keys BrowsingKey { get; set; }
		public MemoryStream DockLayoutStream { get; set; }
		public bool DockToFill { get; set; }
		/// <summary>
		/// PersistState and DockLayoutStream are only stored. This stub never saves or restores a
		/// dock layout, unlike Syncfusion's DockingManager, which persists the layout when
		/// PersistState is set.
		/// </summary>
		public bool PersistState { get; set; }
		public bool ReduceFlickeringInRtl { get; set; }
		public VisualStyle VisualStyle { get; set; }
		public CaptionButtonsCollection CaptionButtons { get; } = new CaptionButtonsCollection();
		public Control ActiveControl => active;

		public event DockContextMenuEventHandler DockContextMenu;

		public void BeginInit()
		{
		}

		public void EndInit()
		{
			foreach (Pane p in panes)
			{
				p.Height = p.View.Height + p.Bar.Height;
				p.View.Dock = DockStyle.Fill;
				p.SetButtons(p.Buttons ?? CaptionButtons);
			}
			Relayout();
		}

		Pane Find(Control c) => panes.Find(p => p.View == c);

		bool On(Pane p) => p.Parent == area && p.Shown && (max == null || max == p);

		Pane Get(Control c)
		{
			Pane p = Find(c);
			if (p == null)
				panes.Add(p = new Pane(this, c));
			return p;
		}

		public void SetDockLabel(Control c, string text)
		{
			Get(c).Title.Text = text;
		}

		public void SetCustomCaptionButtons(Control c, CaptionButtonsCollection buttons)
		{
			Get(c).SetButtons(buttons);
		}

		public void SetEnableDocking(Control c, bool enable)
		{
			Pane p = Get(c);
			if (area == null)
			{
				area = new Panel { Dock = DockStyle.Fill };
				HostControl.Controls.Add(area);
				area.BringToFront();
			}
			if (!enable)
			{
				area.Controls.Remove(p);
				area.Controls.Remove(p.Split);
				return;
			}
			p.Side = area.Controls.Count == 0 ? DockStyle.Bottom : DockStyle.Top;
			area.Controls.Add(p);
			area.Controls.SetChildIndex(p, 0);
			area.Controls.Add(p.Split);
			area.Controls.SetChildIndex(p.Split, 0);
		}

		public void SetDockVisibility(Control c, bool visible)
		{
			Pane p = Find(c);
			if (p == null)
				return;
			p.Shown = visible;
			if (max != null && (max == p) != visible)
				max = null;
			Relayout();
		}

		public bool ActivateControl(Control c)
		{
			Pane p = c == null ? null : Find(c);
			if (p == null)
				return false;
			if (!On(p))
				SetDockVisibility(c, true);
			Activate(c);
			if (!c.CanFocus)
				HostControl.ActiveControl = c; // takes the focus when the form shows
			else if (!c.ContainsFocus && !c.SelectNextControl(null, true, true, true, false))
				c.Focus();
			return true;
		}

		internal void Activate(Control c)
		{
			active = c;
			foreach (Pane p in panes)
			{
				bool on = p.View == c;
				p.Bar.BackColor = on ? SystemColors.ActiveCaption : SystemColors.InactiveCaption;
				p.Title.ForeColor = on ? SystemColors.ActiveCaptionText : SystemColors.InactiveCaptionText;
				p.Title.Font = (on ? ActiveCaptionFont : InActiveCaptionFont) ?? p.Bar.Font;
			}
		}

		void Relayout()
		{
			if (area == null)
				return;
			List<Pane> shown = panes.FindAll(On);
			Pane fill = shown.Count > 0 ? shown[shown.Count - 1] : null;
			area.SuspendLayout();
			foreach (Pane p in panes)
			{
				p.Visible = shown.Contains(p);
				p.Dock = p == fill ? DockStyle.Fill : p.Side;
				p.Split.Dock = p.Side;
				p.Split.Visible = p.Visible && p != fill;
				p.UpdateButtons(max == p);
			}
			area.ResumeLayout();
			// the active pane was hidden: the one that fills takes over
			if (active != null && !shown.Contains(Find(active)) && !ActivateControl(fill?.View))
				Activate(null);
		}

		void Menu(Pane p, Control at, Point where)
		{
			ParentBarItem root = new ParentBarItem();
			// The Auto Hide item only hides the pane, the same as Hide. Syncfusion's
			// DockingManager instead collapses an auto-hidden pane to a tab on the host's edge.
			root.Items.AddRange(new BarItem[] {
				Item("Ma&ximize", max == null && panes.FindAll(On).Count > 1, () => { max = p; Relayout(); }),
				Item("&Restore", max == p, () => { max = null; Relayout(); }),
				Item("&Auto Hide", true, () => SetDockVisibility(p.View, false)),
				Item("&Hide", true, () => SetDockVisibility(p.View, false)) });
			DockContextMenu?.Invoke(this, new DockContextMenuEventArgs(new PopupMenu(root)));
			ContextMenuStrip menu = new ContextMenuStrip();
			foreach (BarItem i in root.Items)
				menu.Items.Add(i.MakeItem(false));
			menu.Closed += (s, e) => menu.BeginInvoke((MethodInvoker)menu.Dispose);
			menu.Show(at, where);
		}

		static BarItem Item(string text, bool enabled, Action a)
		{
			BarItem i = new BarItem { Text = text, Enabled = enabled };
			i.Click += (s, e) => a();
			return i;
		}

		class Pane : Panel
		{
			internal readonly Control View;
			internal readonly Panel Bar = new Panel { Dock = DockStyle.Top, Height = 20 };
			internal readonly Label Title = new Label { Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleLeft, AutoEllipsis = true };
			internal readonly Splitter Split = new Splitter();
			internal CaptionButtonsCollection Buttons;
			internal DockStyle Side;
			internal bool Shown = true;
			readonly DockingManager m;

			internal Pane(DockingManager manager, Control view)
			{
				m = manager;
				View = view;
				Bar.Controls.Add(Title);
				Controls.Add(view);
				Controls.Add(Bar);
				Title.MouseDown += (s, e) =>
				{
					m.ActivateControl(View);
					if (e.Button == MouseButtons.Right)
						m.Menu(this, Title, e.Location);
				};
				Enter += (s, e) => m.Activate(View);
			}

			internal void SetButtons(CaptionButtonsCollection buttons)
			{
				Buttons = buttons;
				for (int i = Bar.Controls.Count - 1; i > 0; i--)
					Bar.Controls[i].Dispose();
				foreach (CaptionButton b in buttons)
				{
					// Pin buttons get no glyph here, because this stub has no auto-hide state for
					// them to toggle. In Syncfusion's DockingManager the pin switches a pane into
					// and out of auto-hide.
					if (b.Type == CaptionButtonType.Pin)
						continue;
					Glyph g = new Glyph(b.Type) { Name = b.Name };
					g.Click += (s, e) =>
					{
						if (g.Type == CaptionButtonType.Close)
							m.SetDockVisibility(View, false);
						else if (g.Type == CaptionButtonType.Menu)
							m.Menu(this, g, new Point(0, g.Height));
						else
						{
							m.max = g.Type == CaptionButtonType.Maximize ? this : null;
							m.Relayout();
						}
					};
					Bar.Controls.Add(g);
				}
			}

			internal void UpdateButtons(bool maximized)
			{
				foreach (Control c in Bar.Controls)
					if (c is Glyph g && g.Type >= CaptionButtonType.Maximize)
						g.Visible = (g.Type == CaptionButtonType.Restore) == maximized;
			}
		}

		class Glyph : Control
		{
			internal readonly CaptionButtonType Type;

			internal Glyph(CaptionButtonType type)
			{
				Type = type;
				Dock = DockStyle.Right;
				Width = 18;
				TabStop = false;
				SetStyle(ControlStyles.Selectable, false);
			}

			protected override void OnPaint(PaintEventArgs e)
			{
				using (Pen pen = new Pen(Parent.Controls[0].ForeColor, 1.5f))
				{
					Rectangle r = new Rectangle(Width / 2 - 4, Height / 2 - 4, 8, 8);
					if (Type == CaptionButtonType.Close)
					{
						e.Graphics.DrawLine(pen, r.Left, r.Top, r.Right, r.Bottom);
						e.Graphics.DrawLine(pen, r.Left, r.Bottom, r.Right, r.Top);
					}
					else if (Type == CaptionButtonType.Menu)
						e.Graphics.FillPolygon(pen.Brush, new[] { new Point(r.Left, r.Top + 2), new Point(r.Right, r.Top + 2), new Point(r.Left + 4, r.Bottom - 1) });
					else if (Type == CaptionButtonType.Maximize)
						e.Graphics.DrawRectangle(pen, r);
					else
					{
						e.Graphics.DrawRectangle(pen, r.Left + 3, r.Top, 5, 5);
						e.Graphics.DrawRectangle(pen, r.Left, r.Top + 3, 5, 5);
					}
				}
			}
		}
	}
}
