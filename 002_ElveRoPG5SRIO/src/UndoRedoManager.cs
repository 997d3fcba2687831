using System;

namespace ElveRo.PG5.SRIO
{
	// Stack built on a ring buffer; when full, the oldest entry is overwritten.
	public class CStack
	{
		/// <summary>
		/// ixTop is the slot the next Push writes; the top entry is at ixTop-1, wrapping to
		/// capacity-1. With capacity 3, pushing A,B,C,D leaves D,B,C with ixTop 1 and count 3. Pops
		/// then return D, C, B, and A is gone.
		/// </summary>
		private object[] list;
		private int ixTop, capacity, count;

		public int Count
		{
			get { return count; }
		}

		public CStack(int capacity)
		{
			// A zero or negative capacity falls back to 32.
			if(capacity <= 0)
				capacity = 32;

			this.capacity = capacity;
			list = new Object[capacity];
			ixTop = 0;
			count = 0;
		}

		public void Push(Object ob)
		{
			list[ixTop] = ob;
			if ((++ixTop) >= capacity)
				ixTop = 0;
			if (count < capacity)
				count++;
		}

		/// <summary>
		/// Returns null when empty, which cannot be told apart from a pushed null.
		/// </summary>
		public Object Pop()
		{
			if (count == 0)
				return null;
			count--;
			if ((--ixTop) < 0)
				ixTop = capacity-1;
			return list[ixTop];
		}

		public Object Peek()
		{
			if (count == 0)
				return null;
			int ix = ixTop-1;
			if (ix < 0)
				ix = capacity-1;
			return list[ix];
		}

		/// <summary>
		/// Only the indices are reset; the old references stay in the array until they are
		/// overwritten.
		/// </summary>
		public void Clear()
		{
			ixTop = 0;
			count = 0;
		}

	}

	/// <summary>
	/// Keeps undo and redo actions in LIFO stacks of limited capacity.
	/// </summary>
	public class UndoRedoManager
	{
		public delegate bool UndoHandler(Object action);
		public delegate bool RedoHandler(Object action);

		protected CStack m_UndoStack = new CStack(32);
		protected CStack m_RedoStack = new CStack(32);


		protected class Action
		{
			public Action(Object action, string sDescription, UndoHandler undoHandler, RedoHandler redoHandler)
			{
				m_action = action;
				m_sDescription = sDescription;
				m_undoHandler = undoHandler;
				m_redoHandler = redoHandler;
			}

			public Object m_action;
			public string m_sDescription;
			public UndoHandler m_undoHandler;
			public RedoHandler m_redoHandler;
		}

		private const int Capacity = 32;



		#region methods

		public int UndoStackCount
		{
			get { return m_UndoStack.Count; }
		}

		/// <summary>
		/// Check whether there are any undo actions.
		/// </summary>
		/// <returns>True if there is an undo action, false if not.</returns>
		public bool CanUndo()
		{
			if (m_UndoStack.Count == 0)
				return false;

			// Only the top entry is checked, so a null undo handler there blocks undo even if
			// older entries have handlers.
			Action a = (Action)m_UndoStack.Peek();
			return (a.m_undoHandler != null);
		}

		/// <summary>
		/// Check whether there are any undone actions, so it could be redone.
		/// </summary>
		/// <returns>True if there is an undone action, false if not.</returns>
		public bool CanRedo()
		{
			if (m_RedoStack.Count == 0)
				return false;

			Action a = (Action)m_RedoStack.Peek();
			return (a.m_redoHandler != null);
		}

		/// <summary>
		/// Add an action to the undo stack.
		/// </summary>
		/// <param name="action">The object that describes the action.</param>
		/// <param name="undoHandler">A pointer to the function to be called when the action has to be
		/// undone.</param>
		/// <param name="redoHandler">A pointer to the function to be called when the action has to be
		/// redone.</param>
		public void AddAction(Object action, string sDescription, UndoHandler undoHandler ,RedoHandler redoHandler)
		{
			m_UndoStack.Push(new Action(action, sDescription, undoHandler, redoHandler));
			// A new action discards all redo history.
			m_RedoStack.Clear();
		}


		/// <summary>
		/// Perform an undo action.
		/// </summary>
		/// <returns>True if the undo is performed successfully, false if unsuccessfull.
		/// </returns>
		public bool Undo()
		{
			if (!CanUndo())
				return false;

			// The entry is popped only when the handler reports success. On failure it stays on
			// top, so the next Undo tries the same action again.
			Action a = (Action) m_UndoStack.Peek();

			bool res = (a.m_undoHandler(a.m_action) );
			if (res)	// Transfer the item from the UndoStack to the RedoStack.
				m_RedoStack.Push(m_UndoStack.Pop());
			return (res);
		}

		/// <summary>
		/// Perform a redo action.
		/// </summary>
		/// <returns>True if the redo is performed successfull, false if unsuccessfull.</returns>
		public bool Redo()
		{
			if (!CanRedo())
				return false;
			Action a = (Action)m_RedoStack.Peek();
			bool res = (a.m_redoHandler(a.m_action) );
			if (res)	// Transfer the item from the RedoStack to the UndoStack.
				m_UndoStack.Push(m_RedoStack.Pop());
			return (res);
		}

		/// <summary>
		/// Gets a description of the next undo action or returns "" if there are no undo's.
		/// </summary>
		/// <returns></returns>
		public string GetUndoDescription()
		{
			if (!CanUndo())
				return "";
			Action a = (Action)m_UndoStack.Peek();
			return (a.m_sDescription);
		}

		/// <summary>
		/// Gets a description of the next redo action or returns "" if there are no redo's.
		/// </summary>
		/// <returns></returns>
		public string GetRedoDescription()
		{
			if (!CanRedo())
				return "";
			Action a = (Action)m_RedoStack.Peek();
			return (a.m_sDescription);
		}

		/// <summary>
		/// Clear the Undo and Redo stack.
		/// </summary>
		public void Clear()
		{
			m_RedoStack.Clear();
			m_UndoStack.Clear();
		}

		#endregion methods
	}
}
