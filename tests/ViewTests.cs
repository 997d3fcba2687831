/*
 * Drives the program's GUI on the sample project and checks that commands change the symbol
 * network and can be undone, covering cell edits, the clipboard, find, dialogs, drag and drop,
 * printing and the network view. ViewFixture starts the main form and keeps its tree and station
 * list. It reaches private fields and handlers by reflection. It also runs a 50 ms timer that
 * records each modal dialog it finds into Shown, lets OnModal fill the dialog in and press OK, and
 * otherwise cancels it. Each test builds a fixture in a using block, so Dispose closes the form,
 * answering No to any prompt, before the next test starts.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using ElveRo.PG5.SRIO;
using Xunit;
using Action = System.Action;
using Node = TreeListView.Node;

namespace Tests
{
	// The program started on the sample project, with its two views and a closer for the modal dialogs a job opens.
	public class ViewFixture : IDisposable
	{
		public MainForm Form;
		public MediaMappingView2 Mmv;
		public TreeListView Tree;
		public ListView Stations;
		/// <summary>
		/// Filled by the closer timer in the order it finds dialogs: a message box's text when the
		/// form has a private msgbox_text field, otherwise the form's type name. Tests read it by
		/// index or by count.
		/// </summary>
		public List<string> Shown = new List<string>();
		/// <summary>
		/// Gets each modal form the timer finds. Returning true means the handler dealt with the
		/// form itself; false, or no handler at all, makes the timer cancel it.
		/// </summary>
		public Func<Form, bool> OnModal;
		/// <summary>
		/// Last text the tree sent through its status-bar hook. Edit clears it first, so a
		/// refusal's message is not confused with an older one.
		/// </summary>
		public string Status;
		/// <summary>
		/// A Windows Forms timer, so its ticks run on the UI thread while a modal loop pumps
		/// messages. This lets it reach a dialog while the command that opened it is still blocked
		/// in ShowDialog.
		/// </summary>
		Timer closer = new Timer { Interval = 50 };

		/// <summary>
		/// Plain start: RIO_01 keeps the sample's settings.
		/// </summary>
		public ViewFixture(params string[] args) : this(false, args) { }

		// With rio1Program RIO_01 has a program, so data transfer arrays and RIO symbols can be set up for it.
		public ViewFixture(bool rio1Program, params string[] args)
		{
			// Project file the program opens; the network file is looked for in the same folder.
			string master = ProgramFixture.CopySample();
			string net = Path.Combine(Path.GetDirectoryName(master), "RIO Network.saiario");
			// Only the first Program=0 becomes Program=1. The file is rewritten before Start, so
			// the program loads the changed network.
			if (rio1Program)
				File.WriteAllText(net, new System.Text.RegularExpressions.Regex("Program=0").Replace(File.ReadAllText(net), "Program=1", 1));
			// The device argument goes after the caller's, e.g. /sym=... then /device=..., so
			// tests can add options without repeating the project path.
			List<string> a = new List<string>(args) { "/device=" + master };
			Form = ProgramFixture.Start(a.ToArray());
			Mmv = Form.MediaMappingView;
			// The mapping tree and the network view's station list are private fields, reached by
			// name through ProgramFixture.Field.
			Tree = ProgramFixture.Field<TreeListView>(Mmv, "treeListView1");
			Stations = ProgramFixture.Field<ListView>(Form.NetworkView, "listView1");
			// Captures validator messages instead of showing them, so Edit can return them.
			Tree.StatusBarMessageMethod = delegate(string s, bool e) { Status = s; };
			closer.Tick += delegate
			{
				// The forms are copied into a list first, because cancelling a dialog can close it
				// and change Application.OpenForms while it is being walked.
				List<Form> open = new List<Form>();
				foreach (Form f in Application.OpenForms) open.Add(f);
				foreach (Form f in open)
				{
					// The main form and other non-modal windows are left alone.
					if (!f.Modal) continue;
					FieldInfo msg = f.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic);
					Shown.Add(msg == null ? f.GetType().Name : (string)msg.GetValue(f));
					// Setting DialogResult on a modal form ends its ShowDialog with that result,
					// so the command resumes as if the user had pressed Cancel.
					if (OnModal == null || !OnModal(f)) f.DialogResult = DialogResult.Cancel;
				}
			};
			closer.Start();
		}

		/// <summary>
		/// The single top node. The sample's rows show child 0 as the diagnostic-flag folder (the s
		/// = 0 rows) and children 1 and 2 as RIO_01 and RIO_02.
		/// </summary>
		public Node Root { get { return Tree.Nodes[0]; } }
		// Station s (1-based as shown), slot m, row r (0 = base address row).
		public Node Row(int s, int m, int r) { return Root.ChildNodes[s].ChildNodes[m].ChildNodes[r]; }

		/// <summary>
		/// Replaces the selection with the given nodes, scrolling each into view so it has a list
		/// item, and focuses the first one. At least one node is needed, or nodes[0] throws.
		/// </summary>
		public void Select(params Node[] nodes)
		{
			Tree.ClearSelectedNodes();
			foreach (Node n in nodes) { Tree.EnsureNodeVisible(n); n.Selected = true; }
			nodes[0].Item.Focused = true;
		}

		/// <summary>
		/// Selects only n, then sets the tree's private selected-column field. Commands that act on
		/// the focused cell, such as copying a comment, then use column col.
		/// </summary>
		public void Focus(Node n, int col)
		{
			Select(n);
			typeof(TreeListView).GetField("selCol", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(Tree, col);
		}

		// Types text into a cell's editor and ends the edit as Enter does; returns the validator's error, null when taken.
		public string Edit(Node n, int col, string text)
		{
			Status = null;
			// Opens the in-place editor on the cell, then puts the whole text into the editor
			// control at once instead of key by key.
			Tree.BeginEdit(n.Cells[col], null);
			Tree.GetEditControl().Text = text;
			// Commits the edit; a false result means the cell's validator refused the text.
			if (Tree.EndEditing(true)) return null;
			// A refused edit is ended without committing, which closes the editor so the next Edit
			// or command starts without one open.
			Tree.EndEditing(false);
			return Status;
		}

		/// <summary>
		/// Invokes a method by name, public or not, so tests can fire private event handlers with
		/// chosen arguments.
		/// </summary>
		public object Call(object o, string m, params object[] args)
		{
			MethodInfo mi = null;
			// An overload fits when its parameter count matches and each non-null argument fits
			// its parameter, with by-ref parameters matched on their element type. A null argument
			// fits any parameter, and when several overloads fit, the last one listed wins. With
			// none found, mi stays null and Invoke throws.
			foreach (MethodInfo x in o.GetType().GetMethods(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public))
				if (x.Name == m && x.GetParameters().Length == args.Length && Array.TrueForAll(x.GetParameters(), q => args[q.Position] == null || (q.ParameterType.IsByRef ? q.ParameterType.GetElementType() : q.ParameterType).IsInstanceOfType(args[q.Position]))) mi = x;
			// The args array itself is passed, so values written by ref or out parameters come
			// back in the caller's array; the drag test reads args[0] this way.
			object r = mi.Invoke(o, args);
			// Pumps queued messages so that deferred UI updates land before the test asserts.
			Application.DoEvents();
			return r;
		}

		/// <summary>
		/// Trimmed text of the main form's private status panel, reached through statusStrip1.
		/// </summary>
		public string StatusBar { get { return ProgramFixture.Field<StatusBarPanel>(ProgramFixture.Field<object>(Form, "statusStrip1"), "panel").Text.Trim(); } }

		[DllImport("libX11")] static extern IntPtr XOpenDisplay(IntPtr name);
		[DllImport("libX11")] static extern byte XKeysymToKeycode(IntPtr display, IntPtr keysym);
		[DllImport("libX11")] static extern int XSendEvent(IntPtr display, IntPtr window, bool propagate, IntPtr mask, IntPtr[] xevent);
		[DllImport("libX11")] static extern int XCloseDisplay(IntPtr display);

		// Presses or lets go of Ctrl: an X key event (type, serial, send_event, display, window, ..., state and keycode, same_screen) to the main window.
		public void Ctrl(bool down)
		{
			// A null name opens the display named by the DISPLAY variable; the connection is
			// closed after the single send.
			IntPtr d = XOpenDisplay(IntPtr.Zero);
			// 24 pointer-sized slots, the size of an Xlib XEvent, used as a raw buffer.
			IntPtr[] e = new IntPtr[24];
			// Slot 0 holds the event type, press or release as chosen by down. Slots 3 and 4 hold
			// the display and the window that receives the event.
			e[0] = (IntPtr)(down ? 2 : 3); e[3] = d; e[4] = Form.Handle;
			// State and keycode are two 32-bit fields sharing slot 10. The keycode goes in the
			// upper half and the state, zero here, in the lower half, which matches a 64-bit
			// little-endian layout. Setting slot 11 to 1 sets same_screen.
			e[10] = (IntPtr)((long)XKeysymToKeycode(d, (IntPtr)0xffe3) << 32); e[11] = (IntPtr)1;
			// Propagation is on, and the mask covers key press and key release events.
			XSendEvent(d, Form.Handle, true, (IntPtr)3, e);
			XCloseDisplay(d);
			// The event is handled asynchronously, so this polls up to 100 times at 10 ms, about
			// one second, pumping messages until Control.ModifierKeys shows Ctrl in the wanted
			// state. After that it returns either way.
			for (int i = 0; i < 100 && ((Control.ModifierKeys & Keys.Control) != 0) != down; i++) { System.Threading.Thread.Sleep(10); Application.DoEvents(); }
		}

		/// <summary>
		/// Runs a mapping-view menu handler as its menu item would, with the view as sender.
		/// </summary>
		public void Menu(string handler) { Call(Mmv, handler, Mmv, EventArgs.Empty); }
		/// <summary>
		/// Undo and redo go through the main form's handlers, not through a view's commands.
		/// </summary>
		public void Undo() { Call(Form, "OnUndo", Form, EventArgs.Empty); }
		public void Redo() { Call(Form, "OnRedo", Form, EventArgs.Empty); }
		/// <summary>
		/// Reads the stored symbol behind a row through its TagData, so assertions made through Sym
		/// check the network model rather than the cell text.
		/// </summary>
		public Network.Symbol Sym(int s, int m, int r)
		{
			MediaMappingView2.TagData t = (MediaMappingView2.TagData)Row(s, m, r).Tag;
			return Program.Network.FindSymbol(t.StationID, t.sModuleID, t.BaseIndex, t.SymbolOffset);
		}

		public void Dispose()
		{
			closer.Stop();
			// The test's handler is replaced: from here on every modal form is answered No, for
			// instance a prompt raised while the form closes.
			OnModal = f => { f.DialogResult = DialogResult.No; return true; };
			closer.Start();
			// Close runs on this thread while the restarted timer answers any prompt it opens.
			Form.Close();
			// Stopped last, so no tick fires after the form is gone.
			closer.Stop();
		}
	}

	public class ViewTests
	{
		[Theory]
		[InlineData(1, 0, 1, 1, "Door_1")]         // master symbol
		[InlineData(0, 0, 0, 3, "F 100")]          // diagnostic-flag base address
		[InlineData(1, 0, 0, 3, "F 200")]          // master base address
		[InlineData(1, 0, 1, 4, "Front door")]     // master comment
		[InlineData(1, 0, 0, 5, "400ms")]          // transfer rate
		public void CellEditsAreUndone(int s, int m, int r, int col, string text)
		{
			using (ViewFixture v = new ViewFixture())
			{
				// Records the cell text, edits it, and checks that undo restores the old text and
				// redo brings the typed text back; e.g. RIO_01's row 1 comment becomes Front door
				// and then returns.
				string old = v.Row(s, m, r).Cells[col].Text;
				Assert.Null(v.Edit(v.Row(s, m, r), col, text));
				Assert.Equal(text, v.Row(s, m, r).Cells[col].Text);
				v.Undo();
				Assert.Equal(old, v.Row(s, m, r).Cells[col].Text);
				v.Redo();
				Assert.Equal(text, v.Row(s, m, r).Cells[col].Text);
			}
		}

		[Theory]
		[InlineData("7")]
		[InlineData("fast")]
		public void RateCellTakesOnlyTheListsRates(string text)
		{
			using (ViewFixture v = new ViewFixture())
			{
				// The edit is not refused, yet both the cell and the stored rate stay at the
				// sample's 100ms. Text outside the rate list is dropped rather than reported.
				Assert.Null(v.Edit(v.Row(1, 0, 0), 5, text));
				Assert.Equal("100ms", v.Row(1, 0, 0).Cells[5].Text);
				Assert.Equal(100, v.Sym(1, 0, 0).TransferRate);
			}
		}

		[Fact]
		public void ValidatorsRefuseBadKeysNamesAndAddresses()
		{
			using (ViewFixture v = new ViewFixture())
			{
				// A single key is checked, with the last argument false, and passed by ref, so it
				// needs an object variable. A non-null result means the key is refused, here # in
				// both the symbol column and the base-address column.
				object key = '#';
				Assert.NotNull(v.Row(1, 0, 1).Cells[1].ValidateMethod(ref key, v.Row(1, 0, 1).Tag, 1, false));
				Assert.NotNull(v.Row(1, 0, 0).Cells[3].ValidateMethod(ref key, v.Row(1, 0, 0).Tag, 3, false));
				// Whole texts: a name starting with a digit and an address ending in an operator
				// both come back with an error.
				Assert.NotNull(v.Edit(v.Row(1, 0, 1), 1, "1abc"));
				Assert.NotNull(v.Edit(v.Row(1, 0, 0), 3, "F 1 +"));
			}
		}

		[Fact]
		public void SymbolsCopyAndPasteOntoAnotherSlot()
		{
			using (ViewFixture v = new ViewFixture())
			{
				// Rows 1 and 2 of RIO_01's first slot, holding Input00 and Input01.
				v.Select(v.Row(1, 0, 1), v.Row(1, 0, 2));
				v.Mmv.DoCommand("idCopy");
				Assert.Contains("RIO.RIO_01.Input00", Clipboard.GetText());
				// The paste starts at the focused cell, row 1 of RIO_02's first slot, so the first
				// copied name lands there.
				v.Focus(v.Row(2, 0, 1), 1);
				v.Mmv.DoCommand("idPaste");
				Assert.Equal("RIO.RIO_01.Input00", v.Sym(2, 0, 1).MasterName);
				v.Undo();
				Assert.Equal("RIO.RIO_02.Input00", v.Sym(2, 0, 1).MasterName);
				// the symbol editor's own format alone, as it puts it on the clipboard
				DataObject se = new DataObject("CF_PG5_INTERNAL", Clipboard.GetData("CF_PG5_INTERNAL"));
				// Leaves only the internal format on the clipboard, dropping the plain text the
				// copy also put there.
				Clipboard.SetDataObject(se);
				// Pasting from row 4 of the second slot fills rows 4 and 5 in order, so row 5 gets
				// Input01.
				v.Focus(v.Row(2, 1, 4), 1);
				v.Mmv.DoCommand("idPaste");
				Assert.Equal("RIO.RIO_01.Input01", v.Sym(2, 1, 5).MasterName);
			}
		}

		[Fact]
		public void SymbolsCutAndDeleteAreUndone()
		{
			using (ViewFixture v = new ViewFixture())
			{
				v.Select(v.Row(1, 0, 1));
				v.Mmv.DoCommand("idCut");
				// Cut and delete leave the row in place with an empty symbol name.
				Assert.Equal("", v.Sym(1, 0, 1).MasterName);
				v.Undo();
				Assert.Equal("RIO.RIO_01.Input00", v.Sym(1, 0, 1).MasterName);
				v.Select(v.Row(1, 0, 2));
				v.Mmv.DoCommand("idDelete");
				Assert.Equal("", v.Sym(1, 0, 2).MasterName);
			}
		}

		[Fact]
		public void FindAndReplaceAllIsUndone()
		{
			using (ViewFixture v = new ViewFixture())
			{
				v.Mmv.DoCommand("idFind");
				// The find dialog is a private field of the view and is driven through its
				// controls.
				FindForm2 find = ProgramFixture.Field<FindForm2>(v.Mmv, "findForm");
				ProgramFixture.Field<TextBox>(find, "textBox1").Text = "Output03";
				ProgramFixture.Field<Button>(find, "buttonFindNext").PerformClick();
				// Find next focuses the first match in tree order, here an output of RIO_01.
				Assert.Equal("RIO.RIO_01.Output03", v.Tree.FocusedCell.Text);
				v.Mmv.DoCommand("idFindAndReplace");
				FindReplaceForm rep = ProgramFixture.Field<FindReplaceForm>(v.Mmv, "findReplaceForm");
				ProgramFixture.Field<TextBox>(rep, "textBox1").Text = "RIO_02.Input";
				ProgramFixture.Field<TextBox>(rep, "textBox2").Text = "RIO_02.In";
				// Replace all rewrites matching names, e.g. RIO.RIO_02.Input05 becomes
				// RIO.RIO_02.In05; a single undo reverts it.
				ProgramFixture.Field<Button>(rep, "buttonReplaceAll").PerformClick();
				Assert.Equal("RIO.RIO_02.In05", v.Sym(2, 0, 6).MasterName);
				v.Undo();
				Assert.Equal("RIO.RIO_02.Input05", v.Sym(2, 0, 6).MasterName);
			}
		}

		[Fact]
		public void TransferDisabledIsUndone()
		{
			using (ViewFixture v = new ViewFixture())
			{
				// RIO_01's second slot.
				Node slot = v.Root.ChildNodes[1].ChildNodes[1];
				v.Select(slot);
				v.Menu("OnTransferDisabled");
				MediaMappingView2.TagData t = (MediaMappingView2.TagData)slot.Tag;
				Assert.True(Program.Network.FindModule(t.StationID, t.sModuleID).TransferDisabled);
				// with an enabled module focused and this disabled one, undo gives each its own state back
				Node first = v.Root.ChildNodes[1].ChildNodes[0];
				MediaMappingView2.TagData t0 = (MediaMappingView2.TagData)first.Tag;
				v.Select(first, v.Root.ChildNodes[1].ChildNodes[1]);
				// A second command, this time over two modules. The two undos take back this
				// command first and then the earlier one, and each restores its own modules.
				v.Menu("OnTransferDisabled");
				Assert.True(Program.Network.FindModule(t0.StationID, t0.sModuleID).TransferDisabled);
				v.Undo();
				Assert.False(Program.Network.FindModule(t0.StationID, t0.sModuleID).TransferDisabled);
				Assert.True(Program.Network.FindModule(t.StationID, t.sModuleID).TransferDisabled);
				v.Undo();
				Assert.False(Program.Network.FindModule(t.StationID, t.sModuleID).TransferDisabled);
			}
		}

		/// <summary>
		/// Modal handler for the data-transfer dialog: it fills the named text box when text is
		/// given, clicks OK and claims the form. Any other form gets false, so the closer cancels
		/// it.
		/// </summary>
		static bool Ok(Form f, string name, string text)
		{
			if (!(f is DataTransferForm)) return false;
			if (text != null) ProgramFixture.Field<TextBox>(f, name).Text = text;
			ProgramFixture.Field<Button>(f, "buttonOK").PerformClick();
			return true;
		}

		[Fact]
		public void DataTransferArraysAreMadeEditedCopiedAndDeleted()
		{
			using (ViewFixture v = new ViewFixture(true))
			{
				// Fetched anew each time, because child counts are checked after each command.
				Func<Node> stn = () => v.Root.ChildNodes[1];
				v.Select(stn());
				v.OnModal = f => Ok(f, "textBoxName", null);
				v.Menu("OnNewDataTransferArray");
				// The new array becomes the station's third child, after its two slots, and is
				// named DataTransfer01.
				Assert.Equal(3, stn().ChildNodes.Count);
				Assert.Contains("DataTransfer01", stn().ChildNodes[2].Cells[1].Text);
				// Columns 7 and 9 hold a data-transfer row's slave name and slave address. The
				// address with a trailing + is refused.
				Assert.Null(v.Edit(v.Row(1, 2, 1), 7, "RIO_Pump"));
				Assert.Equal("RIO_Pump", v.Sym(1, 2, 1).SlaveName);
				Assert.Null(v.Edit(v.Row(1, 2, 0), 9, "1000"));
				Assert.Equal("1000", v.Sym(1, 2, 0).SlaveAddress);
				Assert.NotNull(v.Edit(v.Row(1, 2, 0), 9, "1000+"));
				v.Select(stn().ChildNodes[2]);
				v.OnModal = f => Ok(f, "textBoxName", "Pumps");
				v.Menu("OnEditDataTransferArray");
				Assert.Contains("Pumps", stn().ChildNodes[2].Cells[1].Text);
				v.Undo();
				Assert.Contains("DataTransfer01", stn().ChildNodes[2].Cells[1].Text);
				v.Redo();
				v.Select(stn().ChildNodes[2]);
				// Copy needs both a focused node and a focused cell, so both are checked first.
				Assert.NotNull(v.Tree.FocusedNode);
				Assert.NotNull(v.Tree.FocusedCell);
				v.Mmv.DoCommand("idCopy");
				v.Select(stn());
				// Pasting the copied array onto the station node adds a fourth child.
				v.Mmv.DoCommand("idPaste");
				Assert.Equal(4, stn().ChildNodes.Count);
				v.Select(stn().ChildNodes[3]);
				// The delete confirmation is answered OK.
				v.OnModal = f => { f.DialogResult = DialogResult.OK; return true; };
				v.Mmv.DoCommand("idDelete");
				Assert.Equal(3, stn().ChildNodes.Count);
				v.Undo();
				Assert.Equal(4, stn().ChildNodes.Count);
			}
		}

		/// <summary>
		/// Claims a modal form only when its type is exactly type, so subclasses do not match. set
		/// fills in the dialog, then OK is clicked.
		/// </summary>
		static bool Click(Form f, Type type, Action set)
		{
			if (f.GetType() != type) return false;
			set();
			ProgramFixture.Field<Button>(f, "buttonOK").PerformClick();
			return true;
		}

		[Fact]
		public void TagNamesTransferRateAndColumnsAreSetFromTheirDialogs()
		{
			using (ViewFixture v = new ViewFixture())
			{
				v.Focus(v.Row(1, 0, 1), 1);
				// The typed Alarm is added to the symbol's existing S_RIO tag, giving S_RIO,Alarm.
				v.OnModal = f => Click(f, typeof(TagNamesForm), () => ProgramFixture.Field<TextBox>(f, "textBox1").Text = "Alarm");
				v.Mmv.DoCommand("idSymbolTagNames");
				Assert.Equal("S_RIO,Alarm", v.Sym(1, 0, 1).MasterTagNames);
				v.Undo();
				Assert.Equal("S_RIO", v.Sym(1, 0, 1).MasterTagNames);
				v.Select(v.Root.ChildNodes[1]);
				// The fourth entry in the rate list, which the assertion shows as 400ms.
				v.OnModal = f => Click(f, typeof(TransferRateForm), () => ProgramFixture.Field<ComboBox>(f, "comboBoxRate").SelectedIndex = 3);
				v.Menu("OnTransferRate");
				Assert.Equal("400ms", v.Row(1, 1, 0).Cells[5].Text);
				v.Undo();
				Assert.Equal("100ms", v.Row(1, 1, 0).Cells[5].Text);
				v.Select(v.Row(1, 0, 1), v.Row(1, 0, 2));
				// Each selected row takes a running number in place of #, counting from 0: Door0,
				// then Door1.
				v.OnModal = f => Click(f, typeof(RenameSymbolsForm), () => ProgramFixture.Field<TextBox>(f, "textBoxTemplate").Text = "Door#");
				v.Mmv.DoCommand("idRenameMasterSymbols");
				Assert.Equal(new[] { "Door0", "Door1" }, new[] { v.Sym(1, 0, 1).MasterName, v.Sym(1, 0, 2).MasterName });
				// Unchecking list item 3 hides tree column 4, which then has width 0.
				v.OnModal = f => Click(f, typeof(ColumnsForm), () => ProgramFixture.Field<CheckedListBox>(f, "checkedListBox1").SetItemChecked(3, false));
				v.Menu("OnColumns");
				Assert.Equal(0, v.Tree.Columns[4].Width);
			}
		}

		[Fact]
		public void RenameTakesTheTypedStartIndex()
		{
			using (ViewFixture v = new ViewFixture())
			{
				v.Select(v.Row(1, 0, 1), v.Row(1, 0, 2));
				// The start index is set through Text, as a typed entry would be, not through
				// Value. The names keep their pattern and count from 5.
				v.OnModal = f => Click(f, typeof(RenameSymbolsForm), () => ProgramFixture.Field<NumericUpDown>(f, "numericIndex").Text = "5");
				v.Mmv.DoCommand("idRenameMasterSymbols");
				Assert.Equal(new[] { "RIO.RIO_01.Input05", "RIO.RIO_01.Input06" }, new[] { v.Sym(1, 0, 1).MasterName, v.Sym(1, 0, 2).MasterName });
			}
		}

		[Fact]
		public void RioSymbolsAreRenamedAndRenumbered()
		{
			using (ViewFixture v = new ViewFixture(true))
			{
				v.Select(v.Root.ChildNodes[1]);
				v.OnModal = f => Ok(f, "textBoxName", null);
				v.Menu("OnNewDataTransferArray");
				// Expanded so that rows 1 and 2 of the new array have list items to select.
				v.Row(1, 2, 0).Expanded = true;
				v.Select(v.Row(1, 2, 1), v.Row(1, 2, 2));
				// Focus selects only row 1 while setting the slave-name column, so the two rows
				// are selected again afterwards with that column kept.
				v.Focus(v.Row(1, 2, 1), 7);
				v.Select(v.Row(1, 2, 1), v.Row(1, 2, 2));
				v.OnModal = f => Click(f, typeof(RenameSymbolsForm), () => ProgramFixture.Field<TextBox>(f, "textBoxTemplate").Text = "Pump##");
				string old = v.Sym(1, 2, 2).SlaveName;
				v.Mmv.DoCommand("idRenameSlaveSymbols");
				// With the Pump## template, the second selected row's slave name is Pump101.
				Assert.Equal("Pump101", v.Sym(1, 2, 2).SlaveName);
				v.Undo();
				Assert.Equal(old, v.Sym(1, 2, 2).SlaveName);
				v.Select(v.Root.ChildNodes[1]);
				// Absolute renumbering from register 500 puts 500 in the array's base-address row.
				v.OnModal = f => Click(f, typeof(RenumAddsForm2), () => { ProgramFixture.Field<RadioButton>(f, "radioButtonAbsolute").Checked = true; ProgramFixture.Field<NumericUpDown>(f, "numericRegister").Value = 500; });
				v.Mmv.DoCommand("idRenumberSlaveAddresses");
				Assert.Equal("500", v.Row(1, 2, 0).Cells[9].Text);
				v.Undo();
				Assert.NotEqual("500", v.Row(1, 2, 0).Cells[9].Text);
			}
		}

		[Fact]
		public void TransferRatesOverviewChangesRatesUndoably()
		{
			using (ViewFixture v = new ViewFixture())
			{
				// Only the overview form is handled: it selects the second station row and picks
				// the 800ms menu item. Any other dialog is cancelled.
				v.OnModal = f => f is TransferRatesOverviewForm && Click(f, f.GetType(), () =>
				{
					ListView list = ProgramFixture.Field<ListView>(f, "listView1");
					list.Items[1].Selected = true;
					ProgramFixture.Field<ToolStripMenuItem>(f, "id800ms").PerformClick();
				});
				// Opened through the main form, not the mapping view.
				v.Call(v.Form, "OnTransferRatesOverview", v.Form, EventArgs.Empty);
				Assert.Equal("800ms", v.Row(1, 1, 0).Cells[5].Text);
				Assert.Equal(800, v.Sym(1, 1, 0).TransferRate);
				v.Undo();
				Assert.Equal("100ms", v.Row(1, 1, 0).Cells[5].Text);
			}
		}

		[Fact]
		public void PrintingPutsEverySectionOnThePages()
		{
			using (ViewFixture v = new ViewFixture(true))
			{
				object pm = ProgramFixture.Field<object>(v.Form, "printManager");
				// A unique temporary path, deleted once its text is read.
				string ps = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".ps");
				v.Call(pm, "PrintToFile", ps);
				ElveRo.PG5.Printing.PrintDocument doc = ProgramFixture.Field<ElveRo.PG5.Printing.PrintDocument>(pm, "document");
				List<string> titles = new List<string>();
				// Every body element is cast to a table, whose title names its section.
				foreach (ElveRo.PG5.Printing.PrintElement e in doc.BodyElements)
					titles.Add(((ElveRo.PG5.Printing.PrintElementTable)e).Title.Text.Trim());
				// the symbols of the one station with a program end the report
				Assert.Equal(new[] { "Network Summary", "Manager Diagnostic Flags", "Manager Symbols", "Transfer Rates Overview" }, titles.GetRange(0, 4));
				Assert.StartsWith("RIO_01", titles[4]);
				Assert.Equal(5, titles.Count);
				string text = File.ReadAllText(ps);
				File.Delete(ps);
				// Splitting on the PostScript page marker gives one more piece than there are
				// markers, so subtracting 1 counts the pages; e.g. three markers give four pieces.
				int count = text.Split(new[] { "%%Page:" }, StringSplitOptions.None).Length - 1;
				Assert.True(count > 1);
				// the preview shows the same pages
				string pages = null;
				// Returning false lets the closer cancel the preview after its page label is read.
				v.OnModal = f => { pages = ProgramFixture.Field<ToolStripLabel>(f, "label").Text; return false; };
				v.Call(v.Form, "OnPrintPreview", v.Form, EventArgs.Empty);
				Assert.Equal("Page 1 of " + count, pages);
			}
		}

		[Fact]
		public void SymbolsDraggedOntoAnotherSlotAreDropped()
		{
			using (ViewFixture v = new ViewFixture())
			{
				v.Focus(v.Row(1, 0, 1), 1);
				// GetMarkedSymbols fills this through its ref parameter, putting the data object
				// to drag in args[0].
				object[] args = { null, false };
				v.Call(v.Mmv, "GetMarkedSymbols", args);
				Node target = v.Row(2, 0, 3);
				int col = 1;
				v.Tree.EnsureNodeVisible(target);
				// the drag over scrolls the target into view, the drop comes where it is then
				Func<DragEventArgs> at = () =>
				{
					// Aims 40 pixels into the cell at half its height and converts to screen
					// coordinates, which DragEventArgs carries.
					System.Drawing.Rectangle r = v.Tree.CellBounds(target, col);
					System.Drawing.Point p = v.Tree.PointToScreen(new System.Drawing.Point(r.X + 40, r.Y + r.Height / 2));
					return new DragEventArgs((DataObject)args[0], 0, p.X, p.Y, DragDropEffects.All, DragDropEffects.Copy);
				};
				// Drag over must highlight the target cell before the drop is taken there.
				v.Call(v.Mmv, "OnDragOver", v.Tree, at());
				Assert.Same(target.Cells[1], v.Tree.DropHighlightCell);
				v.Call(v.Mmv, "OnDragDrop", v.Tree, at());
				Assert.Equal("Symbol pasted", v.StatusBar);
				Assert.Equal("RIO.RIO_01.Input00", v.Sym(2, 0, 3).MasterName);
				v.Undo();
				Assert.Equal("RIO.RIO_02.Input02", v.Sym(2, 0, 3).MasterName);
				// a comment dragged with Ctrl held moves, and undo puts it back at both ends
				v.Focus(v.Row(1, 0, 2), 4);
				v.Call(v.Mmv, "GetMarkedComments", args);
				target = v.Row(2, 0, 5);
				col = 4;
				string old = v.Sym(2, 0, 5).MasterComment;
				// Ctrl is held through both drag over and drop, so the comment is moved instead of
				// copied.
				v.Ctrl(true);
				v.Call(v.Mmv, "OnDragOver", v.Tree, at());
				v.Call(v.Mmv, "OnDragDrop", v.Tree, at());
				v.Ctrl(false);
				// After the move the source comment is empty and the target holds it.
				Assert.Equal(new[] { "", "Digital input 1" }, new[] { v.Sym(1, 0, 2).MasterComment, v.Sym(2, 0, 5).MasterComment });
				v.Undo();
				Assert.Equal(new[] { "Digital input 1", old }, new[] { v.Sym(1, 0, 2).MasterComment, v.Sym(2, 0, 5).MasterComment });
			}
		}

		[Fact]
		public void NetworkViewSortsByColumnAndKeepsColumnWidths()
		{
			using (ViewFixture v = new ViewFixture())
			{
				// Setting the first station's column 4 to Z makes an ascending sort on that column
				// put it last, leaving RIO_02 first.
				v.Stations.Items[0].SubItems[4].Text = "Z";
				v.Call(v.Form.NetworkView, "OnColumnClick", v.Stations, new ColumnClickEventArgs(4));
				Assert.Equal("RIO_02", v.Stations.Items[0].SubItems[1].Text);
				// The sorted column's header gets a ^ prefix.
				Assert.StartsWith("^ ", v.Stations.Columns[4].Text);
				v.Call(v.Form.NetworkView, "OnColumnClick", v.Stations, new ColumnClickEventArgs(0));
				Assert.Equal("RIO_01", v.Stations.Items[0].SubItems[1].Text);
				// Ctrl+End selects the last station. Shift+Tab, sent through ProcessCmdKey with an
				// empty Message, goes back to the first.
				v.Call(v.Form.NetworkView, "OnKeyDown", v.Stations, new KeyEventArgs(Keys.Control | Keys.End));
				Assert.True(v.Stations.Items[1].Selected);
				v.Call(v.Form.NetworkView, "ProcessCmdKey", new Message(), Keys.Tab | Keys.Shift);
				Assert.True(v.Stations.Items[0].Selected && !v.Stations.Items[1].Selected);
				// Set before the form closes; the next fixture reads it back, so column widths
				// outlast a restart.
				v.Stations.Columns[3].Width = 77;
			}
			using (ViewFixture v = new ViewFixture())
			{
				Assert.Equal(77, v.Stations.Columns[3].Width);
				// Stored again for the runs that follow.
				v.Stations.Columns[3].Width = 95;
			}
		}

		[Fact]
		public void HostProgramCommandsTakeTheirOwnPathWhenNoHostRuns()
		{
			using (ViewFixture v = new ViewFixture())
			{
				v.Focus(v.Row(1, 0, 1), 1);
				string text = null;
				bool enabled = false, check = false;
				// The command is enabled with a symbol focused, even though no Project Manager
				// runs.
				Assert.True(v.Mmv.OnUpdateUI("idStationProperties", ref text, ref enabled, ref check) && enabled);
				foreach (string m in new[] { "OnStationProperties", "OnCrossReferenceList", "OnAddToWatchWindow" })
					v.Menu(m);
				v.Form.NetworkView.DoCommand("idSelectAll");
				v.Stations.Items[0].Focused = true;
				foreach (string id in new[] { "idStationProperties", "idPaste", "idDelete", "idImportRIO", "idRenumberIPAddresses" })
					v.Form.NetworkView.DoCommand(id);
				v.Call(v.Form.NetworkView, "OnNewStation", v.Form.NetworkView, EventArgs.Empty);
				// no Project Manager, assembler or Watch Window runs here: each command says so and changes nothing
				Assert.Contains("not open in Project Manager", v.Shown[0]);
				Assert.StartsWith("Cross-references of RIO.RIO_01.Input00", v.Shown[1]);
				Assert.Equal("Failed to add symbols to the Watch Window", v.Shown[2]);
				// Seven messages name the missing Project Manager across the mapping-view and
				// network-view commands, and the station count stays at 2.
				Assert.Equal(7, v.Shown.FindAll(m => m.Contains("not open in Project Manager")).Count);
				Assert.Equal(2, Program.Network.Stations.Count);
			}
		}

		[Fact]
		public void CommentsBaseAddressesAndPlainTextPasteThroughTheClipboard()
		{
			using (ViewFixture v = new ViewFixture())
			{
				v.Focus(v.Row(1, 0, 2), 4);
				v.Mmv.DoCommand("idCopy");
				// Copying a comment cell puts its plain text on the clipboard.
				Assert.Equal("Digital input 1", Clipboard.GetText().Trim());
				v.Focus(v.Row(2, 0, 5), 4);
				v.Mmv.DoCommand("idPaste");
				Assert.Equal("Digital input 1", v.Sym(2, 0, 5).MasterComment);
				// The base address is set first, so there is one to copy.
				Assert.Null(v.Edit(v.Row(1, 0, 0), 3, "F 300"));
				v.Focus(v.Row(1, 0, 0), 3);
				v.Mmv.DoCommand("idCopy");
				v.Focus(v.Row(2, 1, 0), 3);
				v.Mmv.DoCommand("idPaste");
				Assert.Equal("F 300", v.Row(2, 1, 0).Cells[3].Text);
				// Delete empties the focused base-address cell, and undo restores F 300.
				v.Mmv.DoCommand("idDelete");
				Assert.Equal("", v.Row(2, 1, 0).Cells[3].Text);
				v.Undo();
				Assert.Equal("F 300", v.Row(2, 1, 0).Cells[3].Text);
				// the base address cell alone, its row not selected, is cut too
				v.Focus(v.Row(2, 1, 0), 3);
				// With the row deselected, only the focused cell is the cut's target.
				v.Row(2, 1, 0).Selected = false;
				v.Mmv.DoCommand("idCut");
				Assert.Equal("", v.Row(2, 1, 0).Cells[3].Text);
				Assert.Equal("F 300", Clipboard.GetText().Trim());
				// text from another program: one name a line onto the symbol column
				Clipboard.SetText("Lamp_1\r\nLamp_2\r\n");
				v.Focus(v.Row(2, 1, 1), 1);
				string text = null;
				bool enabled = false, check = false;
				Assert.True(v.Mmv.OnUpdateUI("idPaste", ref text, ref enabled, ref check) && enabled);
				v.Mmv.DoCommand("idPaste");
				// Names fill consecutive rows from the focused one: Lamp_1 goes to row 1 and
				// Lamp_2 to row 2.
				Assert.Equal("Lamp_2", v.Sym(2, 1, 2).MasterName);
			}
		}

		[Fact]
		public void ExpandShowAndSelectAllOfASlot()
		{
			using (ViewFixture v = new ViewFixture())
			{
				v.Menu("OnExpandAll");
				// rows in tree order: the first diagnostic flag after its folder, the last output of RIO_02 last
				Assert.Same(v.Row(0, 0, 1), v.Tree.Items[4].Tag);
				Assert.Same(v.Row(2, 1, 8), v.Tree.Items[v.Tree.Items.Count - 1].Tag);
				v.Menu("OnCollapseAll");
				// After collapsing, station nodes keep their list items while rows under slots
				// have none.
				Assert.NotNull(v.Root.ChildNodes[1].Item);
				Assert.Null(v.Row(1, 0, 0).Item);
				v.Menu("OnShowModules");
				Assert.NotNull(v.Root.ChildNodes[2].ChildNodes[1].Item);
				Assert.Null(v.Row(2, 1, 0).Item);
				v.Select(v.Root.ChildNodes[1].ChildNodes[0]);
				// Ctrl+A with a slot selected selects its 8 rows, up to and including row 8.
				v.Call(v.Mmv, "OnKeyDown", v.Tree, new KeyEventArgs(Keys.Control | Keys.A));
				Assert.Equal(8, v.Tree.SelectedItems.Count);
				Assert.True(v.Row(1, 0, 8).Selected);
			}
		}

		/// <summary>
		/// Match case rejects the lower-case text, and whole word rejects Input0 because it is only
		/// part of names such as Input00.
		/// </summary>
		[Theory]
		[InlineData("rio_01.input03", false, false, "RIO.RIO_01.Input03")]
		[InlineData("rio_01.input03", true, false, null)]     // match case
		[InlineData("Input0", false, true, null)]              // whole word
		[InlineData("Digital input 5", false, true, "Digital input 5")]
		public void FindHonoursMatchCaseAndWholeWord(string text, bool matchCase, bool word, string found)
		{
			using (ViewFixture v = new ViewFixture())
			{
				v.Mmv.DoCommand("idFind");
				FindForm2 find = ProgramFixture.Field<FindForm2>(v.Mmv, "findForm");
				ProgramFixture.Field<TextBox>(find, "textBox1").Text = text;
				ProgramFixture.Field<CheckBox>(find, "checkBoxMatchCase").Checked = matchCase;
				ProgramFixture.Field<CheckBox>(find, "checkBoxMatchWord").Checked = word;
				ProgramFixture.Field<Button>(find, "buttonFindNext").PerformClick();
				// A miss ends with the status reporting that the end of the list was reached.
				if (found == null)
					Assert.Equal("Find: Searched to end of list", v.StatusBar);
				else
					Assert.Equal(found, v.Tree.FocusedCell.Text);
			}
		}

		[Fact]
		public void FindNextAndReplaceOneMatch()
		{
			using (ViewFixture v = new ViewFixture())
			{
				v.Mmv.DoCommand("idFindAndReplace");
				FindReplaceForm rep = ProgramFixture.Field<FindReplaceForm>(v.Mmv, "findReplaceForm");
				ProgramFixture.Field<TextBox>(rep, "textBox1").Text = "Output0";
				ProgramFixture.Field<TextBox>(rep, "textBox2").Text = "Valve";
				ProgramFixture.Field<Button>(rep, "buttonFindNext").PerformClick();
				Assert.Equal("RIO.RIO_01.Output00", v.Tree.FocusedCell.Text);
				// Replace changes the current match, then moves on to the next one, Output01.
				ProgramFixture.Field<Button>(rep, "buttonReplace").PerformClick();
				Assert.Equal("RIO.RIO_01.Valve0", v.Sym(1, 1, 1).MasterName);
				Assert.Equal("RIO.RIO_01.Output01", v.Tree.FocusedCell.Text);
				v.Undo();
				Assert.Equal("RIO.RIO_01.Output00", v.Sym(1, 1, 1).MasterName);
			}
		}

		[Fact]
		public void StartSelectsTheSymbolNamedBySym()
		{
			// The /sym argument focuses that symbol's row at start-up.
			using (ViewFixture v = new ViewFixture("/sym=RIO.RIO_02.Output05"))
				Assert.Equal("RIO.RIO_02.Output05", v.Tree.FocusedNode.Cells[1].Text);
		}

		[Fact]
		public void NetworkViewCopiesStationsAndGoesToTheirMapping()
		{
			using (ViewFixture v = new ViewFixture())
			{
				v.Form.NetworkView.DoCommand("idSelectAll");
				v.Form.NetworkView.DoCommand("idCopy");
				// The station format holds a list of three paths, with RIO_02's file last.
				List<string> files = (List<string>)Clipboard.GetData("Lanverex:RIOStationClipboardFormat");
				Assert.Equal(3, files.Count);
				Assert.EndsWith("RIO_02.lanverex5pc", files[2]);
				string text = null;
				bool enabled = false, check = false;
				Assert.True(v.Form.NetworkView.OnUpdateUI("idPaste", ref text, ref enabled, ref check) && enabled);
				v.Stations.Items[1].Focused = true;
				// Focusing list item 1 and opening its mapping selects tree child 2.
				v.Call(v.Form.NetworkView, "OnMediaMapping", v.Form.NetworkView, EventArgs.Empty);
				Assert.True(v.Root.ChildNodes[2].Selected);
			}
		}
	}
}
