// Stand-in for the Syncfusion XPMenus bar manager, bars and bar items, written from their callers in MainForm.cs.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace Syncfusion.Windows.Forms.Tools.XPMenus
{
	[Flags]
	public enum BarStyle { None = 0, Visible = 1, DrawDragBorder = 2, UseWholeRow = 4 }

	// Builds a MenuStrip from a bar of ParentBarItems and a ToolStrip from any other bar on the form.
	// UpdateUI is raised for every item when the application is idle and for sub-items before a menu opens.
	public class MainFrameBarManager : Component, ISupportInitialize
	{
		public MainFrameBarManager(Form form)
		{
			Form = form;
		}

		public Form Form { get; set; }
		public List<Bar> Bars { get; } = new List<Bar>();
		public List<string> Categories { get; } = new List<string>();
		public List<BarItem> Items { get; } = new List<BarItem>();
		/// <summary>
		/// The customization switches, BarPositionInfo, Font and Style are only stored here, and
		/// nothing in this stub reads them, while the Syncfusion manager uses such settings for its
		/// customization dialog, its persisted bar layout and its drawing.
		/// </summary>
		public bool AllowUserRenaming { get; set; }
		public bool AutoPersistCustomization { get; set; }
		public bool EnableCustomizing { get; set; }
		public bool ResetCustomization { get; set; }
		public bool ShowItemsInCustomizationDialog { get; set; }
		public bool UpdateUIMFCStyle { get; set; }
		public bool UsePartialMenus { get; set; }
		public MemoryStream BarPositionInfo { get; set; }
		public string CurrentBaseFormType { get; set; }
		public Font Font { get; set; }
		public VisualStyle Style { get; set; }

		public void BeginInit()
		{
		}

		/// <summary>
		/// Each bar becomes a WinForms MenuStrip or ToolStrip added to the form, whereas the
		/// Syncfusion manager draws its own command bars instead of using these WinForms strips.
		/// </summary>
		public void EndInit()
		{
			// added last to first: the first bar ends up outermost
			for (int i = Bars.Count - 1; i >= 0; i--)
			{
				ToolStrip strip = Bars[i].Build();
				Form.Controls.Add(strip);
				if (strip is MenuStrip menu)
					Form.MainMenuStrip = menu;
			}
			Application.Idle += OnIdle;
			Form.Disposed += (s, e) => Application.Idle -= OnIdle;
		}

		void OnIdle(object sender, EventArgs e)
		{
			if (Form.Visible)
				foreach (BarItem item in Items)
					item.RaiseUpdateUI();
		}
	}

	public class Bar
	{
		BarStyle style;
		ToolStrip strip;

		public Bar(MainFrameBarManager manager, string name)
		{
			Manager = manager;
			BarName = name;
		}

		public MainFrameBarManager Manager { get; set; }
		public string BarName { get; set; }
		public string Caption { get; set; }
		public bool AllowCustomizing { get; set; }
		public List<BarItem> Items { get; } = new List<BarItem>();
		public List<int> SeparatorIndices { get; } = new List<int>();

		public BarStyle BarStyle
		{
			get { return style; }
			set
			{
				style = value;
				if (strip != null)
					strip.Visible = (value & BarStyle.Visible) != 0;
			}
		}

		internal ToolStrip Build()
		{
			bool menu = Items.TrueForAll(i => i is ParentBarItem);
			strip = menu ? new MenuStrip() : new ToolStrip();
			strip.Text = Caption;
			BarItem.Fill(strip.Items, Items, SeparatorIndices, !menu);
			BarStyle = style;
			return strip;
		}
	}

	public class BarItem
	{
		readonly List<ToolStripItem> views = new List<ToolStripItem>();
		string text, tooltip;
		bool enabled = true, isChecked, visible = true;

		public string ID { get; set; }
		public int CategoryIndex { get; set; }
		public Font CustomTextFont { get; set; }
		public ImageList ImageList { get; set; }
		public int ImageIndex { get; set; } = -1;
		public Shortcut Shortcut { get; set; }
		public string ShortcutText { get; set; }
		public string Text { get { return text; } set { text = value; Sync(); } }
		public string Tooltip { get { return tooltip; } set { tooltip = value; Sync(); } }
		public bool Enabled { get { return enabled; } set { enabled = value; Sync(); } }
		public bool Checked { get { return isChecked; } set { isChecked = value; Sync(); } }
		public bool Visible { get { return visible; } set { visible = value; Sync(); } }

		public event EventHandler Click;
		public event EventHandler UpdateUI;

		internal void RaiseUpdateUI() => UpdateUI?.Invoke(this, EventArgs.Empty);

		internal static void Fill(ToolStripItemCollection to, List<BarItem> items, List<int> separators, bool buttons)
		{
			for (int i = 0; i < items.Count; i++)
			{
				if (i > 0 && separators.Contains(i))
					to.Add(new ToolStripSeparator());
				to.Add(items[i].MakeItem(buttons));
			}
		}

		// a view of this item on a tool bar (button) or in a menu; the item keeps all its views up to date
		internal ToolStripItem MakeItem(bool button)
		{
			ToolStripItem v;
			if (button)
				v = new ToolStripButton();
			else
			{
				ToolStripMenuItem m = new ToolStripMenuItem();
				if (this is ParentBarItem p)
				{
					Fill(m.DropDownItems, p.Items, p.SeparatorIndices, false);
					m.DropDownOpening += (s, e) => p.Items.ForEach(i => i.RaiseUpdateUI());
				}
				else if (Shortcut != Shortcut.None)
				{
					m.ShortcutKeys = (Keys)Shortcut;
					m.ShortcutKeyDisplayString = ShortcutText;
				}
				v = m;
			}
			v.Click += (s, e) => Click?.Invoke(this, EventArgs.Empty);
			views.Add(v);
			Sync();
			return v;
		}

		void Sync()
		{
			string tip = tooltip ?? text?.Replace("&", "");
			foreach (ToolStripItem v in views)
			{
				// only changes are set: UpdateUI runs on every idle
				if (v.Text != text)
					v.Text = text;
				if (v.ToolTipText != tip)
					v.ToolTipText = tip;
				if (v.Enabled != enabled)
					v.Enabled = enabled;
				if (v.Available != visible)
					v.Available = visible;
				if (v.Image == null && ImageList != null && ImageIndex >= 0 && ImageIndex < ImageList.Images.Count)
					v.Image = ImageList.Images[ImageIndex];
				if (v is ToolStripButton b)
				{
					if (b.Checked != isChecked)
						b.Checked = isChecked;
					b.DisplayStyle = v.Image != null ? ToolStripItemDisplayStyle.Image : ToolStripItemDisplayStyle.Text;
				}
				else if (((ToolStripMenuItem)v).Checked != isChecked)
					((ToolStripMenuItem)v).Checked = isChecked;
			}
		}
	}

	public class ParentBarItem : BarItem
	{
		public List<BarItem> Items { get; } = new List<BarItem>();
		public List<int> SeparatorIndices { get; } = new List<int>();
		public bool UpdateUIMFCStyle { get; set; }
	}

	/// <summary>
	/// This stub only holds its ParentBarItem and has no way to be shown, unlike the Syncfusion
	/// PopupMenu, which can be opened with ShowPopup.
	/// </summary>
	public class PopupMenu
	{
		public PopupMenu(ParentBarItem items)
		{
			ParentBarItem = items;
		}

		public ParentBarItem ParentBarItem { get; }
	}
}
