/*
 * Shows a MessageList as a three-column list (ID, item, description) and hands the chosen
 * MessageData back to subscribers. SetMessages keeps each MessageData in its line's Tag.
 * OnItemActivate reads that Tag to build the event arguments.
 */
using System;
using System.Windows.Forms;
using ElveRo.PG5.Messages;

namespace ElveRo.PG5.MessageWindow
{
	public class MessageSelectionEventArgs : EventArgs
	{
		public MessageSelectionEventArgs(MessageData message)
		{
			Message = message;
		}

		public MessageData Message { get; private set; }
	}

	// The Errors window: one line per message; double-clicking a line raises MWMessageSelected.
	public class MessageWindow : UserControl
	{
		public delegate void DelegateMessageSelected(object sender, MessageSelectionEventArgs e);

		public event DelegateMessageSelected MWMessageSelected;

		readonly ListView list = new ListView();

		public MessageWindow()
		{
			list.Dock = DockStyle.Fill;
			list.View = View.Details;
			list.FullRowSelect = true;
			list.HideSelection = false;
			list.MultiSelect = false;
			list.Columns.Add("ID", 70);
			list.Columns.Add("Item", 200);
			list.Columns.Add("Description", 500);
			list.ItemActivate += OnItemActivate;
			Controls.Add(list);
		}

		public void ClearList()
		{
			list.Items.Clear();
		}

		public void SetMessages(MessageList messages)
		{
			// Redraw is held off while the lines are rebuilt. The previous lines are dropped
			// first, so an empty list leaves the window empty.
			list.BeginUpdate();
			list.Items.Clear();
			foreach (MessageData message in messages.Messages)
			{
				ListViewItem item = new ListViewItem(new string[] { message.MessageIDString, message.Item, message.Description });
				item.Tag = message;
				list.Items.Add(item);
			}
			list.EndUpdate();
		}

		void OnItemActivate(object sender, EventArgs e)
		{
			// With MultiSelect off, at most one line is selected. With no subscriber, nothing
			// happens.
			if (list.SelectedItems.Count > 0 && MWMessageSelected != null)
				MWMessageSelected(this, new MessageSelectionEventArgs((MessageData)list.SelectedItems[0].Tag));
		}
	}
}
