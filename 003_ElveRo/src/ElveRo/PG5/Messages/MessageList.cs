/*
 * Collects messages for display: AddMessage appends MessageData records to an untyped ArrayList in
 * call order, and Count reads its size. MessageWindow.SetMessages lists them in that same order.
 */
using System.Collections;

namespace ElveRo.PG5.Messages
{
	public enum MessageContext
	{
		User,
	}

	public class MessageData
	{
		public string MessageIDString { get; set; }
		public string Item { get; set; }
		public object Tag { get; set; }
		public string Description { get; set; }
		public MessageContext Context { get; set; }
	}

	public class MessageList
	{
		/// <summary>
		/// Created once and never replaced; AddMessage and Count work on this same instance.
		/// </summary>
		public ArrayList Messages { get; } = new ArrayList();

		public int Count
		{
			get { return Messages.Count; }
		}

		public void AddMessage(string messageId, string item, object tag, string description, MessageContext context)
		{
			Messages.Add(new MessageData { MessageIDString = messageId, Item = item, Tag = tag, Description = description, Context = context });
		}
	}
}
