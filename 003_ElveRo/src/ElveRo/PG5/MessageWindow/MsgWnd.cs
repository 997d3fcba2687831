/*
 * Lists StMessage records in a ListView whose columns depend on the mode chosen by Init. Each line
 * keeps its StMessage in Tag, so activation, Replace and RemoveMessageFromStr read the callback
 * value, error ID and callback string back from it. AddMessage must build its texts in the same
 * column order that Init set up, which is why both test m_type.
 */
using System;
using System.Windows.Forms;

namespace ElveRo.PG5.MessageWindow
{
	public enum WndType { ERRORWND, FINDWND }
	public enum MsgType { MT_ERROR, MT_WARNING, MT_INFO }

	public struct StMessage
	{
		public MsgType type;
		public int ErrorID;
		public string Source, Module, Description;
		public int CallBackValue;
		public string CallBackStr;
	}

	public delegate void MessageActivatedDelegate(int callBackValue, int errorID);
	public delegate void MessagesClearedDelegate();
	public delegate void DoUpdateDelegate(int callBackValue, int errorID);

	// The editor's message list (ERRORWND) or find list (FINDWND): one line per message; activating a line
	// raises MessageActivatedEvent, Replace in the find list's menu raises MessageReplaceEvent for the selected lines.
	public class MsgWnd : UserControl
	{
		public event MessageActivatedDelegate MessageActivatedEvent;
		public event MessagesClearedDelegate MessagesClearedEvent;
		public event DoUpdateDelegate MessageReplaceEvent;

		readonly ListView list = new ListView();
		/// <summary>
		/// Set by Init; it decides the column layout and the texts AddMessage writes.
		/// </summary>
		WndType m_type;

		public MsgWnd()
		{
			list.Dock = DockStyle.Fill;
			list.View = View.Details;
			list.FullRowSelect = true;
			list.HideSelection = false;
			// Only the first selected line is reported, as its callback value and error ID.
			list.ItemActivate += delegate
			{
				if (list.SelectedItems.Count > 0 && MessageActivatedEvent != null)
				{
					StMessage m = (StMessage)list.SelectedItems[0].Tag;
					MessageActivatedEvent(m.CallBackValue, m.ErrorID);
				}
			};
			Controls.Add(list);
			Init(WndType.ERRORWND);
		}

		public void Init(WndType type)
		{
			m_type = type;
			// Columns and menu are rebuilt from scratch, so Init can switch a window between
			// modes. Only the find mode gets the Replace menu.
			list.Columns.Clear();
			list.ContextMenuStrip = null;
			if (type == WndType.ERRORWND)
			{
				list.Columns.Add("Type", 70);
				list.Columns.Add("ID", 60);
			}
			else
			{
				list.ContextMenuStrip = new ContextMenuStrip();
				list.ContextMenuStrip.Items.Add("Replace", null, delegate
				{
					// Raised once per selected line, in SelectedItems order.
					foreach (ListViewItem item in list.SelectedItems)
						if (MessageReplaceEvent != null)
							MessageReplaceEvent(((StMessage)item.Tag).CallBackValue, ((StMessage)item.Tag).ErrorID);
				});
			}
			list.Columns.Add("Module", 120);
			list.Columns.Add("Source", 160);
			list.Columns.Add("Description", 500);
		}

		public int AddMessage(StMessage msg)
		{
			string[] texts = { msg.Module, msg.Source, msg.Description };
			// Error mode puts the type word and the ID in front; MT_INFO, or any type that is
			// neither error nor warning, shows "Info". For example, a warning with ID 17 gives
			// "Warning", "17", module, source, description.
			if (m_type == WndType.ERRORWND)
				texts = new string[] { msg.type == MsgType.MT_ERROR ? "Error" : msg.type == MsgType.MT_WARNING ? "Warning" : "Info", msg.ErrorID.ToString(), msg.Module, msg.Source, msg.Description };
			ListViewItem item = new ListViewItem(texts);
			item.Tag = msg;
			return list.Items.Add(item).Index;
		}

		// Removes every message whose CallBackStr is the given string; false when none was found.
		public bool RemoveMessageFromStr(string callBackStr)
		{
			bool found = false;
			// Walking backwards keeps the indices of the lines not yet checked valid after
			// RemoveAt.
			for (int i = list.Items.Count - 1; i >= 0; i--)
				if (((StMessage)list.Items[i].Tag).CallBackStr == callBackStr)
				{
					list.Items.RemoveAt(i);
					found = true;
				}
			return found;
		}

		public void Clear()
		{
			list.Items.Clear();
			// Subscribers hear of the clear only after the lines are gone.
			if (MessagesClearedEvent != null)
				MessagesClearedEvent();
		}

		public void SelectAll()
		{
			foreach (ListViewItem item in list.Items)
				item.Selected = true;
		}
	}
}
