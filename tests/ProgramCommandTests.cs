/*
 * Runs the program's commands end to end on a fresh copy of the sample device and checks the
 * in-memory network, the files written and the dialogs shown. ProgramCommandTests starts the main
 * form through ProgramFixture with "/device=" and the copy's path. It drives menu commands by
 * calling each BarItem's Click handler and sends registered window messages straight to WndProc.
 * Dialogs runs beside each job on the UI thread and answers or cancels the modal forms that the
 * job opens. Tests share static state in Program.Network and Program.ReturnValue, plus the
 * LANVEREX_SPM_PROJECT environment variable, which Dispose resets.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using ElveRo.PG5.SRIO;
using Syncfusion.Windows.Forms.Tools.XPMenus;
using Xunit;

namespace Tests
{
	// Answers the modal forms a job opens, in turn (a dialog left unanswered is cancelled), and keeps "Type: texts" of each.
	public sealed class Dialogs : IDisposable
	{
		/// <summary>
		/// Answers are taken in the order the dialogs are found, and each answer is used once.
		/// </summary>
		readonly Queue<Action<Form>> answers;
		/// <summary>
		/// Forms already handled, so a dialog that stays open over several ticks gets only one
		/// answer and one Seen entry.
		/// </summary>
		readonly HashSet<Form> seen = new HashSet<Form>();
		/// <summary>
		/// This is a Windows Forms timer, so it ticks on the UI thread and only while messages are
		/// pumped, for example inside a dialog's modal loop or Application.DoEvents.
		/// </summary>
		readonly Timer timer = new Timer { Interval = 50 };
		/// <summary>
		/// Each dialog's type name and caption, followed by the values of the string fields its own
		/// class declares, so assertions can look for the texts a form holds. The messages of
		/// failing answers are also added here.
		/// </summary>
		public readonly List<string> Seen = new List<string>();

		public Dialogs(params Action<Form>[] a)
		{
			answers = new Queue<Action<Form>>(a);
			timer.Tick += delegate
			{
				// The open forms are copied into a list first, because cancelling a dialog below
				// closes it and changes Application.OpenForms while the loop runs.
				foreach (Form f in Application.OpenForms.Cast<Form>().ToList())
					if (f.Modal && f.Visible && seen.Add(f))
					{
						// DeclaredOnly keeps only the fields of the form's most derived class, and
						// a null field joins as empty text.
						Seen.Add(f.GetType().Name + ": " + f.Text + " " + string.Join(" ", f.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
							.Where(x => x.FieldType == typeof(string)).Select(x => x.GetValue(f))));
						// Once the queue is empty, every further dialog is cancelled, so a job can
						// never hang on an unexpected dialog.
						if (answers.Count > 0)
						{
							// The answer is taken now, on the tick that finds the form, so dialogs
							// are matched to answers in the order they appear.
							Action<Form> a = answers.Dequeue();
							// after the timer's turn, so that the dialogs an answer opens are answered in turn; a failing answer cancels its dialog
							f.BeginInvoke((MethodInvoker)delegate
							{
								// An answer that throws, for example when Press finds no control
								// of that name, adds the exception message to Seen and cancels the
								// dialog.
								try { a(f); }
								catch (Exception e) { Seen.Add(e.Message); f.DialogResult = DialogResult.Cancel; }
							});
						}
						else
							f.DialogResult = DialogResult.Cancel;
					}
			};
			// Dialogs starts watching as soon as it is built, so it must be created before the
			// code that opens the dialogs, as each using block here does.
			timer.Start();
		}

		/// <summary>
		/// Setting DialogResult on a modal form closes it, and ShowDialog then returns that result.
		/// </summary>
		public static Action<Form> Answer(DialogResult r) => f => f.DialogResult = r;

		// sets the dialog's fields or controls, then presses its button
		public static Action<Form> Press(string button, Action<Form> set = null) => f =>
		{
			// Controls.Find searches nested containers too, and [0] throws when no control has
			// that name.
			set?.Invoke(f);
			((Button)f.Controls.Find(button, true)[0]).PerformClick();
		};

		public static T Get<T>(Form f, string name) where T : Control => (T)f.Controls.Find(name, true)[0];

		/// <summary>
		/// Stopping the timer leaves any answers still queued unused.
		/// </summary>
		public void Dispose() => timer.Dispose();
	}

	public class ProgramCommandTests : IDisposable
	{
		/// <summary>
		/// xUnit builds a new instance for each test, so each test gets its own copy of the sample,
		/// and Dispose deletes it again.
		/// </summary>
		readonly string master = ProgramFixture.CopySample();
		/// <summary>
		/// The main form most recently started, which Dispose closes if it is still open.
		/// </summary>
		MainForm form;

		/// <summary>
		/// Resolves a name against the parent of master's directory, the folder that holds the
		/// RIO_01 and RIO_02 folders and Demo.lanverex5pj. For example, Dir("RIO_02/RIO_02.5hw") is
		/// that folder plus RIO_02/RIO_02.5hw.
		/// </summary>
		string Dir(string name) => Path.Combine(Path.GetDirectoryName(Path.GetDirectoryName(master)), name);

		/// <summary>
		/// Extra arguments follow "/device=". Commands that finish on their own, such as /validate,
		/// leave form disposed when this returns.
		/// </summary>
		MainForm Start(params string[] args) => form = ProgramFixture.Start(new[] { "/device=" + master }.Concat(args).ToArray());

		// runs a menu command as its menu item's Click does
		void Click(string id)
		{
			// Single throws if no item has this ID or if more than one does. The private Click
			// event field is read and invoked directly with the item as sender. This throws if no
			// handler is attached.
			BarItem item = ProgramFixture.Field<MainFrameBarManager>(form, "mainFrameBarManager1").Items.Single(i => i.ID == id);
			((EventHandler)typeof(BarItem).GetField("Click", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(item))(item, EventArgs.Empty);
			// Runs anything the command posted, including the answers Dialogs queued with
			// BeginInvoke.
			Application.DoEvents();
		}

		// sends a registered message to a window as another program does, and returns the answer
		static IntPtr Send(Form to, string name, IntPtr w, IntPtr l)
		{
			// RegisterWindowMessage gives the same number for the same name to every caller, so
			// this message matches the one the program registered under "Lanverex52." plus the
			// name.
			Message m = Message.Create(to.Handle, (int)PG5Messaging.RegisterWindowMessage("Lanverex52." + name), w, l);
			object[] a = { m };
			// WndProc takes its Message by reference, and reflection writes the changed struct
			// back into a[0]. That is why the result is read from the array and not from m.
			typeof(Form).GetMethod("WndProc", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(to, a);
			Application.DoEvents();
			return ((Message)a[0]).Result;
		}

		/// <summary>
		/// A global atom for the text, passed as wParam or lParam in the way other programs pass
		/// file paths and names.
		/// </summary>
		static IntPtr Atom(string s) => (IntPtr)PG5Messaging.GlobalAddAtom(s);

		/// <summary>
		/// Reads an atom's text back. Atoms are 16-bit, so the handle is cut to ushort, and the
		/// name is read into a 260-character buffer.
		/// </summary>
		static string AtomName(IntPtr a)
		{
			StringBuilder sb = new StringBuilder(260);
			PG5Messaging.GlobalGetAtomName((ushort)a, sb, 260);
			return sb.ToString();
		}

		/// <summary>
		/// GetMethod throws if the name is overloaded and returns null if no such instance method
		/// exists.
		/// </summary>
		static object Call(object o, string method, params object[] a) => o.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Invoke(o, a);

		ListView Errors => ProgramFixture.Field<ListView>(ProgramFixture.Field<Control>(form, "messageWindow1"), "list");

		TreeListView Tree => ProgramFixture.Field<TreeListView>(form.MediaMappingView, "treeListView1");

		/// <summary>
		/// The text in cell 1 of the first selected node, which is the name column as the tests use
		/// it. It throws when nothing is selected.
		/// </summary>
		string Selected => ((TreeListView.Node)Tree.SelectedItems[0].Tag).Cells[1].Text;

		// the Project Manager (its stand-in in stubs/native/user32.c) has the sample's project open, as README's start command sets it
		void Spm() => Environment.SetEnvironmentVariable("LANVEREX_SPM_PROJECT", Dir("Demo.lanverex5pj"));

		public void Dispose()
		{
			// Cleared so that a later test which does not call Spm sees no open Project Manager
			// project.
			Environment.SetEnvironmentVariable("LANVEREX_SPM_PROJECT", null);
			// Closing may ask questions: the first dialog is answered No, the second Yes, and any
			// further one is cancelled.
			if (form != null && !form.IsDisposed)
				using (new Dialogs(Dialogs.Answer(DialogResult.No), Dialogs.Answer(DialogResult.Yes)))
					form.Close();
			// This is three levels up from master's file, one level above the folder Dir uses. It
			// also covers the "Other" project that ImportRioCopiesAnotherProjectsRioIntoThisOne
			// creates there.
			Directory.Delete(Path.GetFullPath(Path.Combine(master, "../../..")), true);
		}

		[Fact]
		public void InvalidCommandLineSaysSoAndCloses()
		{
			// An empty Dialogs cancels the one message box that is expected.
			using (Dialogs d = new Dialogs())
			{
				// /new and /deleteall together make an invalid command line.
				Start("/new", "/deleteall");
				Assert.True(form.IsDisposed);
				Assert.Contains("Invalid command line", d.Seen.Single());
			}
		}

		[Fact]
		public void ValidateIsHeadlessAndGivesTheExitCode()
		{
			// No dialog may appear in this test, because the validation output goes to stdout and
			// the result to Program.ReturnValue.
			using (Dialogs d = new Dialogs())
			{
				Start("/validate");
				Assert.True(form.IsDisposed);
				Assert.Equal(0, Program.ReturnValue);
				// Deleting RIO_01's device file makes the second run fail with exit code 1.
				File.Delete(Path.ChangeExtension(Dir("RIO_01/RIO_01.lanverex5pc"), ".saiadev"));
				TextWriter stdout = Console.Out;
				StringWriter output = new StringWriter();
				Console.SetOut(output);
				// The console is restored in finally, so a failing Start does not leave later
				// tests writing into this StringWriter.
				try { Start("/validate"); } finally { Console.SetOut(stdout); }
				Assert.Equal(1, Program.ReturnValue);
				Assert.Contains("Missing Device Configurator file", output.ToString());
				Assert.Empty(d.Seen);
			}
		}

		/// <summary>
		/// Flattens the network in station, module and symbol order. First and Last in the tests
		/// depend on this order.
		/// </summary>
		IEnumerable<Network.Symbol> Symbols(Network nt) => nt.Stations.SelectMany(s => s.Modules).SelectMany(m => m.Symbols);

		/// <summary>
		/// Reads the network file written to disk into a new Network, so assertions check what was
		/// saved and not Program.Network.
		/// </summary>
		Network ReadBack()
		{
			Network nt = new Network();
			Assert.True(nt.Read(Path.Combine(Path.GetDirectoryName(master), Network.RioFileName), true));
			return nt;
		}

		[Fact]
		public void FileSavedIsHeadlessAndGivesTheExitCode()
		{
			using (Dialogs d = new Dialogs())
			{
				Start("/filesaved=" + Dir("RIO_01/RIO_01.saiadev"));
				Assert.True(form.IsDisposed);
				Assert.Equal(0, Program.ReturnValue);
				Assert.Empty(d.Seen);
			}
		}

		[Fact]
		public void RenameSymbolsRenamesAsTheChangeFileSays()
		{
			Start();
			// The first start only finds an existing master symbol name, and the form is closed
			// before the command-line run.
			string old = Symbols(Program.Network).First(s => s.MasterName.Length > 0).MasterName;
			form.Close();
			string chg = Path.Combine(Path.GetDirectoryName(master), "_RIO Network.saiachg");
			// A change file with one section, mapping the old name to the new one.
			File.WriteAllLines(chg, new[] { "[x]", old + "=Renamed.Sym" });
			// /renamesymbols works without the window and closes it, and the rename must reach the
			// saved network file.
			Start("/renamesymbols=" + chg);
			Assert.True(form.IsDisposed);
			Assert.Contains(Symbols(ReadBack()), s => s.MasterName == "Renamed.Sym");
			Assert.DoesNotContain(Symbols(ReadBack()), s => s.MasterName == old);
		}

		[Fact]
		public void ModifiedCommandRereadsTheStationAndWritesTheNetwork()
		{
			string hw = Dir("RIO_02/RIO_02.5hw");
			// Only the RIO's address changes in its hardware file, so the reread must take the new
			// address from there.
			File.WriteAllText(hw, File.ReadAllText(hw).Replace("192.168.12.12", "192.168.12.42"));
			// the Device Configurator gave slot 0 sixteen inputs (eight named) and put one more in slot 2; the manager uses absolute addresses
			string dev = Dir("RIO_02/RIO_02.saiadev"), xml = File.ReadAllText(dev), net = Path.Combine(Path.GetDirectoryName(master), Network.RioFileName);
			// Takes the whole first pcd3e110 object block, across lines, so it can be copied into
			// an empty slot.
			string e110 = System.Text.RegularExpressions.Regex.Match(xml, "<Object name=\"pcd3.digitalio.pcd3e110\".*?</Object>", System.Text.RegularExpressions.RegexOptions.Singleline).Value;
			// The limit of 1 fills only the first empty object, with the module ID changed to
			// M-0003.
			xml = new System.Text.RegularExpressions.Regex("<Object name=\"\" />").Replace(xml, e110.Replace("M-0001", "M-0003"), 1);
			File.WriteAllText(dev, new System.Text.RegularExpressions.Regex("numbermedia0\">8").Replace(xml, "numbermedia0\">16", 1));
			File.WriteAllText(net, new System.Text.RegularExpressions.Regex("AbsoluteAddressing=0").Replace(File.ReadAllText(net), "AbsoluteAddressing=1", 1));
			Start("/modified=" + Dir("RIO_02/RIO_02.lanverex5pc"));
			// the new modules' flags follow the 8 diagnostic flags at 1000
			Assert.Equal(new[] { 17, 9, 9 }, Program.Network.Stations[1].Modules.Select(m => m.Symbols.Count));
			// The first symbol's address in each module. The second module's first symbol has
			// none.
			Assert.Equal(new[] { "1008", "", "1024" }, Program.Network.Stations[1].Modules.Select(m => m.Symbols[0].MasterAddress));
			// The saved file has all three modules, so /modified also wrote the network.
			Assert.Equal(3, ReadBack().Stations[1].Modules.Count);
			Assert.Equal("192.168.12.42", Program.Network.Stations[1].Address);
			ListView stations = ProgramFixture.Field<ListView>(form.NetworkView, "listView1");
			// The new address is also shown in the network view's station list.
			Assert.Contains(stations.Items[1].SubItems.Cast<ListViewItem.ListViewSubItem>(), s => s.Text == "192.168.12.42");
			Assert.Equal("192.168.12.42", ReadBack().Stations[1].Address);
		}

		[Fact]
		public void MessagesFromOtherProgramsAreAnswered()
		{
			Start();
			Form pgm = Program.PG5Messaging;
			string rio = Path.Combine(Path.GetDirectoryName(master), Network.RioFileName);
			// GetDevicePath answers with a global atom holding master's path.
			Assert.Equal(master, AtomName(Send(pgm, "GetDevicePath", IntPtr.Zero, IntPtr.Zero)));
			Assert.Equal(form.Handle, Send(pgm, "GetWindowHandle", IntPtr.Zero, IntPtr.Zero));
			// IsFileEdited gives 1 for the open network file before any change and 2 after one.
			Assert.Equal((IntPtr)1, Send(pgm, "IsFileEdited", IntPtr.Zero, Atom(rio)));
			Assert.Equal(IntPtr.Zero, Send(pgm, "AnyChangedFiles", IntPtr.Zero, IntPtr.Zero));
			string old = Symbols(Program.Network).First(s => s.MasterName.Length > 0).MasterName;
			// RenameSymbols takes the new name in wParam and the old name in lParam, both as
			// atoms.
			Send(pgm, "RenameSymbols", Atom("Renamed.Sym"), Atom(old));
			Assert.Contains(Symbols(Program.Network), s => s.MasterName == "Renamed.Sym");
			Assert.Equal((IntPtr)2, Send(pgm, "IsFileEdited", IntPtr.Zero, Atom(rio)));
			Assert.Equal((IntPtr)1, Send(pgm, "AnyChangedFiles", IntPtr.Zero, IntPtr.Zero));
			// SaveIfModified writes the file and clears IsModified.
			Send(pgm, "SaveIfModified", IntPtr.Zero, IntPtr.Zero);
			Assert.False(Program.Network.IsModified);
			Assert.Contains(Symbols(ReadBack()), s => s.MasterName == "Renamed.Sym");
			string sym = Symbols(Program.Network).Last(s => s.MasterName.Length > 0).MasterName;
			// The command line is passed as a global molecule, and the answer is compared with
			// 0x3030. Its /sym option selects that symbol in the tree.
			Assert.Equal((IntPtr)0x3030, Send(pgm, "CommandLine", (IntPtr)PG5Messaging.GlobalAddMolecule("/device=\"" + master + "\" /sym=" + sym), IntPtr.Zero));
			Assert.Equal(sym, Selected);
			Tree.ClearSelectedNodes();
			// After the tree selection is cleared, NotifyFileSaved for RIO_02's files selects the
			// third child of the tree's root node.
			Send(pgm, "NotifyFileSaved", (IntPtr)PG5Messaging.GlobalAddMolecule(Dir("RIO_02/RIO_02.saiadev")), Atom(Dir("RIO_02/RIO_02.lanverex5pc")));
			Assert.True(Tree.Nodes[0].ChildNodes[2].Selected);
			// Shutdown is sent to the main form, not to the messaging window, and closes the
			// program.
			Send(form, "Shutdown", IntPtr.Zero, IntPtr.Zero);
			Assert.True(form.IsDisposed);
		}

		[Fact]
		public void SaveWritesTheNetworkFile()
		{
			Start();
			// Choosing broadcast in Network Properties marks the network modified without saving
			// it.
			using (new Dialogs(Dialogs.Press("buttonOK", f => Dialogs.Get<RadioButton>(f, "radioButtonBroadcast").Checked = true)))
				Click("idNetworkProperties");
			Assert.True(Program.Network.IsModified);
			Click("idSaveMediaMapping");
			Assert.False(Program.Network.IsModified);
			// The saved file reads back with Broadcast set.
			Assert.True(ReadBack().Broadcast);
		}

		[Fact]
		public void ExitAsksToSaveAndWritesTheGlobalSymbolRenames()
		{
			Spm();
			// RIO_01 has a program and a data transfer array, saved
			string net = Path.Combine(Path.GetDirectoryName(master), Network.RioFileName);
			// Only the first "Program=0" is changed, which the comment above says belongs to
			// RIO_01.
			File.WriteAllText(net, new System.Text.RegularExpressions.Regex("Program=0").Replace(File.ReadAllText(net), "Program=1", 1));
			Start();
			// RIO_01's node is selected and focused so that the new data transfer array is created
			// under it.
			Tree.Nodes[0].ChildNodes[1].Selected = Tree.Nodes[0].ChildNodes[1].Item.Focused = true;
			using (new Dialogs(Dialogs.Press("buttonOK")))
				ProgramFixture.Field<ToolStripMenuItem>(form.MediaMappingView, "idNewDataTransferArray").PerformClick();
			// Saved and restarted, so the tree shows the saved array and the renames start from a
			// clean state.
			Click("idSaveMediaMapping");
			form.Close();
			Start();
			// slot is the first child of RIO_01's node and dta is its third child, the data
			// transfer array.
			TreeListView.Node slot = Tree.Nodes[0].ChildNodes[1].ChildNodes[0], dta = Tree.Nodes[0].ChildNodes[1].ChildNodes[2];
			// old is a master name from cell 1 and oldSlave is a slave name from cell 7. Later
			// asserts look for these.
			string old = slot.ChildNodes[1].Cells[1].Text, oldSlave = dta.ChildNodes[1].Cells[7].Text;
			foreach (string id in new[] { "idRenameMasterSymbols", "idRenameSlaveSymbols" })
			{
				TreeListView.Node parent = id == "idRenameMasterSymbols" ? slot : dta;
				Tree.ClearSelectedNodes();
				// Two children are selected, so the template's ## numbers both names.
				foreach (TreeListView.Node n in new[] { parent.ChildNodes[2], parent.ChildNodes[1] })
				{
					// Each node is scrolled into view before it is selected.
					Tree.EnsureNodeVisible(n);
					n.Selected = n.Item.Focused = true;
				}
				using (new Dialogs(Dialogs.Press("buttonOK", f => Dialogs.Get<TextBox>(f, "textBoxTemplate").Text = parent == slot ? "RIO.RIO_01.Door##" : "Pump##")))
					Click(id);
			}
			// a rename that fails leaves its dialog open: it is cancelled then
			using (Dialogs d = new Dialogs(Dialogs.Answer(DialogResult.Yes), f =>
			{
				Dialogs.Get<Button>(f, "buttonRename").PerformClick();
				if (f.DialogResult == DialogResult.None)
					f.DialogResult = DialogResult.Cancel;
			}))
			{
				Click("idExit");
				// Only two dialogs appear during exit.
				Assert.Contains("Save changes", d.Seen[0]);
				Assert.StartsWith("RenameGlobalSymbolsForm2", d.Seen[1]);
				Assert.Equal(2, d.Seen.Count);
			}
			Assert.True(form.IsDisposed);
			// The master renames are written to the Sym folder next to master.
			Assert.Contains(File.ReadAllLines(Path.Combine(Path.GetDirectoryName(master), "Sym", "_RIO Network.saiachg")), l => l.StartsWith(old + "=RIO.RIO_01.Door"));
			// the RIO symbols' renames go to the RIO's file only
			Assert.DoesNotContain(File.ReadAllLines(Path.Combine(Path.GetDirectoryName(master), "Sym", "_RIO Network.saiachg")), l => l.StartsWith(oldSlave + "="));
			Assert.Contains(File.ReadAllLines(Dir("RIO_01/Sym/_RIO Network.saiachg")), l => l.StartsWith(oldSlave + "=Pump"));
			Assert.DoesNotContain(File.ReadAllLines(Dir("RIO_01/Sym/_RIO Network.saiachg")), l => l.StartsWith(old + "="));
			// Both selected master symbols were saved with the Door prefix.
			Assert.Equal(2, Symbols(ReadBack()).Count(s => s.MasterName.StartsWith("RIO.RIO_01.Door")));
		}

		[Fact]
		public void RenumberIDsIsUndoneAndRedone()
		{
			Start();
			// The first ID is 10.
			using (new Dialogs(Dialogs.Press("buttonOK", f => Dialogs.Get<NumericUpDown>(f, "numericStation").Value = 10)))
				Click("idRenumberIDs");
			// the manager takes the first ID
			Assert.Equal(new[] { 10, 11, 12 }, new[] { Program.Network.MasterID }.Concat(Program.Network.Stations.Select(s => s.StationID)));
			Click("idUndo");
			Assert.Equal(new[] { 0, 1, 2 }, new[] { Program.Network.MasterID }.Concat(Program.Network.Stations.Select(s => s.StationID)));
			// Undoing back to the loaded state also clears IsModified.
			Assert.False(Program.Network.IsModified);
			Click("idRedo");
			Assert.Equal(new[] { 10, 11, 12 }, new[] { Program.Network.MasterID }.Concat(Program.Network.Stations.Select(s => s.StationID)));
		}

		[Fact]
		public void RenumberMasterAddressesIsUndone()
		{
			Start();
			string[] before = Symbols(Program.Network).Select(s => s.MasterAddress).ToArray();
			// Absolute addressing with a flag base of 1000 changes the master addresses.
			using (new Dialogs(Dialogs.Press("buttonOK", f => { Dialogs.Get<RadioButton>(f, "radioButtonAbsolute").Checked = true; Dialogs.Get<NumericUpDown>(f, "numericFlag").Value = 1000; })))
				Click("idRenumberMasterAddresses");
			Assert.True(Program.Network.bMasterUsesAbsAddressing);
			Assert.NotEqual(before, Symbols(Program.Network).Select(s => s.MasterAddress));
			Click("idUndo");
			// Undo restores every address in the same order.
			Assert.Equal(before, Symbols(Program.Network).Select(s => s.MasterAddress));
		}

		// A digit typed over the 0 that the dialog shows reaches the addresses (first 0 typed over the sample's 1000).
		[Fact]
		public void RenumberMasterAddressesTakesADigitTypedOverAShownZero()
		{
			Start();
			// Each pass sets both the register and flag fields to the typed text before OK. The
			// result after "5" is 5 for both bases.
			foreach (string typed in new[] { "0", "5" })
				using (new Dialogs(Dialogs.Press("buttonOK", f => { Dialogs.Get<RadioButton>(f, "radioButtonAbsolute").Checked = true; Dialogs.Get<NumericUpDown>(f, "numericRegister").Text = Dialogs.Get<NumericUpDown>(f, "numericFlag").Text = typed; })))
					Click("idRenumberMasterAddresses");
			Assert.Equal("5|5", Program.Network.MasterBaseRegisterAdds + "|" + Program.Network.MasterBaseFlagAdds);
		}

		[Fact]
		public void TransferRateOverviewChangesTheRates()
		{
			Start();
			Network.Station stn = Program.Network.Stations[0];
			Network.Module module = stn.Modules[0];
			int old = module.Symbols[0].TransferRate;
			List<TransferRatesOverviewForm.ChangedRate> rates = new List<TransferRatesOverviewForm.ChangedRate> { new TransferRatesOverviewForm.ChangedRate { StationID = stn.StationID, sModuleID = module.ModuleID, BaseIndex = 0, iOldRate = old, iNewRate = 800 } };
			// The answer fills ChangedRateList itself and closes with OK, so the command applies
			// this one change.
			using (new Dialogs(f => { ((TransferRatesOverviewForm)f).ChangedRateList = rates; f.DialogResult = DialogResult.OK; }))
				Click("idTransferRateOverview");
			Assert.Equal(800, module.Symbols[0].TransferRate);
			Click("idUndo");
			Assert.Equal(old, module.Symbols[0].TransferRate);
		}

		[Fact]
		public void ViewCommandsHideAndShowTheWindows()
		{
			Start();
			// Pairs of command ID and view field. Each command is clicked twice, hiding the view
			// and then showing it again.
			foreach (string[] v in new[] { new[] { "idNetworkWindow", "networkView1" }, new[] { "idMediaMappingWindow", "mediaMappingView2" }, new[] { "idMessagesWindow", "messageWindow1" } })
			{
				Control view = ProgramFixture.Field<Control>(form, v[1]);
				Click(v[0]);
				Assert.False(view.Visible);
				Click(v[0]);
				Assert.True(view.Visible);
			}
			Click("idToolBar");
			// One click on the toolbar command clears the Visible bit in the bar's style.
			Assert.Equal(0, (int)(ProgramFixture.Field<Bar>(form, "bar2").BarStyle & BarStyle.Visible));
		}

		[Fact]
		public void ValidateNetworkFillsTheErrorsWindowAndGoesToTheStationOrSymbol()
		{
			Start();
			using (Dialogs d = new Dialogs())
			{
				Click("idValidateNetwork");
				// A clean network shows one message saying there are no errors.
				Assert.Contains("no errors", d.Seen.Single());
			}
			// Two stations with the same address give one ER_0008 for each station.
			Program.Network.Stations[1].Address = Program.Network.Stations[0].Address;
			Click("idValidateNetwork");
			Assert.Equal(new[] { "ER_0008", "ER_0008" }, Errors.Items.Cast<ListViewItem>().Select(i => i.Text));
			Errors.Items[1].Selected = true;
			// Item activation is run as the window does it, with a null sender.
			Call(ProgramFixture.Field<Control>(form, "messageWindow1"), "OnItemActivate", null, EventArgs.Empty);
			ListView stations = ProgramFixture.Field<ListView>(form.NetworkView, "listView1");
			Assert.Equal("RIO_02", stations.SelectedItems.Cast<ListViewItem>().Single().SubItems[1].Text);
			Program.Network.Stations[1].Address = "192.168.12.12";
			Network.Symbol sym = Symbols(Program.Network).Last(s => !s.IsBaseSymbol && s.MasterName.Length > 0);
			// The tree is not refreshed by the change below, so it still shows this name.
			string row = sym.MasterName; // the view still shows the name the symbol had
			sym.MasterName = "9Bad";
			Click("idValidateNetwork");
			Errors.Items[0].Selected = true;
			Call(ProgramFixture.Field<Control>(form, "messageWindow1"), "OnItemActivate", null, EventArgs.Empty);
			// The error for the bad name selects that symbol's row in the tree.
			Assert.Equal(row, Selected);
		}

		[Theory]
		[InlineData("name", "ER_0017")]
		[InlineData("ip", "ER_0007")]
		[InlineData("master ip", "ER_0016")]
		[InlineData("id", "ER_0009")]
		[InlineData("symbol", "ER_0004")]
		[InlineData("same symbol", "ER_0005")]
		[InlineData("base address", "ER_0014")]
		[InlineData("overlap", "ER_0002")]
		public void ValidationFindsEachFault(string fault, string id)
		{
			Start();
			Network nt = Program.Network;
			// Named symbols that are not base symbols, so the first two can be renamed.
			Network.Symbol[] syms = Symbols(nt).Where(s => !s.IsBaseSymbol && s.MasterName.Length > 0).ToArray();
			switch (fault)
			{
				case "name": nt.Stations[0].StationName = "_RIO"; break;
				case "ip": nt.Stations[0].Address = "192.168.300.1"; break;
				case "master ip": nt.Stations[0].Address = "192.168.12.10"; break;
				case "id": nt.Stations[1].StationID = nt.Stations[0].StationID; break;
				case "symbol": syms[0].MasterName = "9Bad"; break;
				case "same symbol": syms[1].MasterName = syms[0].MasterName; break;
				case "base address": Symbols(nt).First(s => s.IsBaseSymbol).MasterAddress = "x+"; break;
				case "overlap":
					// The first type that has more than one base symbol. Two of its base symbols
					// get the same address so that they overlap.
					Network.Symbol[] b = Symbols(nt).Where(s => s.IsBaseSymbol).GroupBy(s => s.Type).First(g => g.Count() > 1).ToArray();
					b[0].MasterAddress = b[1].MasterAddress = "20000";
					break;
			}
			ElveRo.PG5.Messages.MessageList ml = new ElveRo.PG5.Messages.MessageList();
			Assert.False(nt.ValidateNetwork(ml));
			// Distinct().Single() fails if no message was given or if messages with different IDs
			// were given.
			Assert.Equal(id, ml.Messages.Cast<ElveRo.PG5.Messages.MessageData>().Select(m => m.MessageIDString).Distinct().Single());
		}

		[Fact]
		public void NetworkFileReadsBackTheSame()
		{
			Start();
			string a = Path.Combine(Path.GetDirectoryName(master), "a.saiario"), b = Path.ChangeExtension(a, ".b");
			Assert.True(Program.Network.Write(a));
			Network nt = new Network();
			Assert.True(nt.Read(a, false));
			Assert.True(nt.Write(b));
			// Lines starting with OSVersion are ignored, and everything else must match line by
			// line.
			Assert.Equal(File.ReadAllLines(a).Where(l => !l.StartsWith("OSVersion")), File.ReadAllLines(b).Where(l => !l.StartsWith("OSVersion")));
			// Station and symbol fields are joined into strings, so the network read back must
			// match the program's own.
			Func<Network, IEnumerable<string>> all = n => n.Stations.Select(s => s.StationName + s.Address + s.StationID + s.Description).Concat(Symbols(n).Select(s => s.MasterName + s.MasterAddress + s.SlaveName + s.SlaveAddress + s.TransferRate + s.Type));
			Assert.Equal(all(Program.Network), all(nt));
		}

		[Fact]
		public void RenumberingGivesAddressesInTurnOrBaseOffsets()
		{
			Start();
			Network nt = Program.Network;
			// Absolute numbering with a register base of 100 and a flag base of 2000.
			Assert.True(nt.RenumberMasterSymbols(true, 100, 2000));
			// the sample's RIOs have digital I/O only: flags
			int[] adds = Symbols(nt).Where(s => !s.IsBaseSymbol).Select(s => int.Parse(s.MasterAddress)).ToArray();
			// The addresses must run one after another, for example 2000, 2001, 2002.
			Assert.Equal(Enumerable.Range(adds[0], adds.Length), adds);
			Assert.InRange(adds[0], 2000, 2100);
			// Relative numbering: the first symbol has no address, and others count from a name,
			// as in "Name + 1".
			Assert.True(nt.RenumberMasterSymbols(false, 0, 0));
			Network.Symbol[] syms = Symbols(nt).ToArray();
			Assert.Equal("", syms[0].MasterAddress);
			Assert.Equal(syms[0].MasterName + " + 1", syms[2].MasterAddress);
		}

		[Fact]
		public void UndoKeepsTheLast32ActionsAndANewActionClearsRedo()
		{
			UndoRedoManager m = new UndoRedoManager();
			List<int> undone = new List<int>();
			// 33 actions, each of whose undo records its number. Only the last 32 are kept, so
			// action 0 is dropped.
			for (int i = 0; i < 33; i++)
				m.AddAction(i, "a" + i, a => { undone.Add((int)a); return true; }, a => true);
			Assert.Equal(32, m.UndoStackCount);
			while (m.Undo())
				;
			// Undoing everything runs 32 down to 1.
			Assert.Equal(Enumerable.Range(1, 32).Reverse(), undone);
			Assert.True(m.Redo());
			Assert.Equal("a1", m.GetUndoDescription());
			// A new action empties the redo stack. Its undo returns false, so Undo fails and the
			// action stays as the next to undo.
			m.AddAction(99, "b", a => false, a => true);
			Assert.False(m.CanRedo());
			Assert.False(m.Undo());
			Assert.Equal("b", m.GetUndoDescription());
		}

		[Fact]
		public void BroadcastErrorOpensNetworkProperties()
		{
			string hw = Path.ChangeExtension(master, ".5hw");
			// Changing the master's PcdType to 56 makes broadcast an error (ER_0018).
			File.WriteAllText(hw, File.ReadAllText(hw).Replace("PcdType=30", "PcdType=56"));
			Start();
			using (new Dialogs(Dialogs.Press("buttonOK", f => Dialogs.Get<RadioButton>(f, "radioButtonBroadcast").Checked = true)))
				Click("idNetworkProperties");
			Assert.Equal("ER_0018", Errors.Items[0].Text);
			Errors.Items[0].Selected = true;
			using (Dialogs d = new Dialogs())
			{
				// Activating that error opens Network Properties, which the empty Dialogs cancels.
				Call(ProgramFixture.Field<Control>(form, "messageWindow1"), "OnItemActivate", null, EventArgs.Empty);
				Assert.StartsWith("NetworkPropertiesForm", d.Seen.Single());
			}
		}

		[Fact]
		public void OptionsAreSaved()
		{
			Start();
			// The options file lives in the shared local directory and not in the copied sample,
			// so finally restores it for other runs.
			Options options = ProgramFixture.Field<Options>(form, "Options");
			string was = options.Get("UseDesktopDocking", "1");
			try
			{
				using (new Dialogs(Dialogs.Press("buttonOK", f => Dialogs.Get<CheckBox>(f, "checkBoxDesktopDocking").Checked = was != "1")))
					Click("idOptions");
				Options read = new Options();
				// A separate Options instance reads the file back, which proves Save wrote it.
				read.Load(Path.Combine(ElveRo.PG5.LanverexLib.GetLanverexPG5LocalDirectory(), "SRio52Options.ini"));
				Assert.Equal(was == "1" ? "0" : "1", read.Get("UseDesktopDocking", "?"));
			}
			finally
			{
				options.Set("UseDesktopDocking", was);
				options.Save();
			}
		}

		[Fact]
		public void PrintCommandsOpenTheirDialogsAndPrintToAFile()
		{
			Start();
			using (Dialogs d = new Dialogs())
			{
				Click("idPrintSetup");
				Click("idPrintPreview");
				Click("idPrint");
				// The first two dialogs are print setup and print preview. The third comes from
				// idPrint.
				Assert.Equal(new[] { "PrintSetupForm", "PrintPreviewForm" }, d.Seen.Take(2).Select(s => s.Split(':')[0]));
				Assert.Equal(3, d.Seen.Count);
			}
			// no printer here: the print dialog offers a file, written as PrintToFile does
			string ps = Path.Combine(Path.GetDirectoryName(master), "print.ps");
			// Printing to a file is run directly and must write PostScript.
			Call(ProgramFixture.Field<object>(form, "printManager"), "PrintToFile", ps);
			Assert.StartsWith("%!PS", File.ReadAllText(ps));
		}

		[Fact]
		public void NewRioMakesTheDeviceWithTheModulesOfItsConfiguration()
		{
			Spm();
			Start();
			// One answer drives the whole New RIO dialog. Each OK with a bad name opens a message
			// box, which is cancelled because no answers are left, so Seen[1] and Seen[2] are
			// those messages.
			using (Dialogs d = new Dialogs(f =>
			{
				Dialogs.Get<ComboBox>(f, "comboBoxBasedOn").Text = Dir("RIO_02/RIO_02.saiadev");
				foreach (string name in new[] { "", "RIO_02", "Pump" })
				{
					Dialogs.Get<TextBox>(f, "textBoxName").Text = name;
					Dialogs.Get<Button>(f, "buttonOK").PerformClick();
				}
			}))
			{
				Click("idNewStation");
				Assert.Contains("Invalid RIO name", d.Seen[1]);
				Assert.Contains("'RIO_02' is already used", d.Seen[2]);
				Assert.Equal(3, d.Seen.Count);
			}
			Network.Station stn = Program.Network.FindStationName("Pump");
			Assert.Equal(2, stn.Modules.Count);
			// The new RIO's device file holds its address.
			Assert.Contains("<Item name=\"ipaddress\">" + stn.Address + "<", File.ReadAllText(Dir("Pump/Pump.saiadev")));
			// The new RIO is added to the project file that Spm names.
			Assert.Contains("Path=Pump", File.ReadAllText(Dir("Demo.lanverex5pj")));
			Assert.Equal(4, Tree.Nodes[0].ChildNodes.Count);
			Assert.Equal(3, ReadBack().Stations.Count);
			Assert.Empty(Errors.Items);
		}

		[Fact]
		public void ImportRioCopiesAnotherProjectsRioIntoThisOne()
		{
			Spm();
			Start();
			// A RIO in a project next to this one, made by copying RIO_01's three files.
			string other = Path.GetFullPath(Path.Combine(master, "../../../Other/Pump/Pump.lanverex5pc"));
			Directory.CreateDirectory(Path.GetDirectoryName(other));
			foreach (string ext in new[] { ".lanverex5pc", ".5hw", ".saiadev" })
				File.Copy(Dir("RIO_01/RIO_01" + ext), Path.ChangeExtension(other, ext));
			// The first import picks the other RIO. The second picks master, which gives the error
			// in Seen[2].
			using (Dialogs d = new Dialogs(f => SymbolManagerJobsTests.AnswerFile(f, other), f => SymbolManagerJobsTests.AnswerFile(f, master)))
			{
				Click("idImportRIO");
				Click("idImportRIO");
				Assert.Contains("not an Ethernet Smart RIO", d.Seen[2]);
			}
			// The imported RIO is added under the name Pump00.
			Network.Station stn = Program.Network.FindStationName("Pump00");
			// Separators are normalised before the path is compared.
			Assert.Equal(Dir("Pump00/Pump00.lanverex5pc").Replace('/', '\\'), stn.FilePath.Replace('/', '\\'));
			Assert.Equal(2, stn.Modules.Count);
			Assert.Equal(3, Program.Network.Stations.Count);
		}

		[Fact]
		public void RioPropertiesChangeTheAddressInTheDeviceFiles()
		{
			Spm();
			Start();
			// The first address is invalid and its message is cancelled. The second address is
			// accepted and closes the dialog.
			using (Dialogs d = new Dialogs(f =>
			{
				Dialogs.Get<TextBox>(f, "textBoxDescription").Text = "Door";
				foreach (string ip in new[] { "192.168.12.300", "192.168.12.40" })
				{
					Dialogs.Get<TextBox>(f, "textBoxAddress").Text = ip;
					Dialogs.Get<Button>(f, "buttonOK").PerformClick();
				}
			}))
			{
				Click("idStationProperties");
				Assert.Contains("Invalid IP address", d.Seen[1]);
			}
			// The new address is written to the hardware file and the device file, and the
			// description is written to the network file.
			Assert.Contains("IPAddress=192.168.12.40", File.ReadAllText(Dir("RIO_01/RIO_01.5hw")));
			Assert.Contains(">192.168.12.40<", File.ReadAllText(Dir("RIO_01/RIO_01.saiadev")));
			Assert.Equal("Door", ReadBack().FindStationName("RIO_01").Description);
		}

		[Fact]
		public void RenumberIPAddressesGivesTheSelectedRiosAddressesInTurn()
		{
			Spm();
			Start();
			foreach (ListViewItem i in ProgramFixture.Field<ListView>(form.NetworkView, "listView1").Items)
				i.Selected = true;
			using (new Dialogs(Dialogs.Press("buttonOK", f =>
			{
				Dialogs.Get<TextBox>(f, "textBoxAddress").Text = "10.0.0.7";
				Dialogs.Get<CheckBox>(f, "checkBoxRouter").Checked = true;
				Dialogs.Get<TextBox>(f, "textBoxRouter").Text = "10.0.0.1";
			})))
				Click("idRenumberIPAddresses");
			Assert.Equal(new[] { "10.0.0.7", "10.0.0.8" }, ReadBack().Stations.Select(s => s.Address));
			Assert.Contains("IPAddress=10.0.0.8", File.ReadAllText(Dir("RIO_02/RIO_02.5hw")));
			Assert.Contains("IPDefaultRouter=10.0.0.1", File.ReadAllText(Dir("RIO_02/RIO_02.5hw")));
		}

		[Fact]
		public void CopyAndPasteOfARioMakesANewOneWithItsModules()
		{
			// a network file without station IDs, read with a device file that changed
			string net = Path.Combine(Path.GetDirectoryName(master), Network.RioFileName), dev = Dir("RIO_02/RIO_02.saiadev");
			// Removes every StationID line, so IDs must be assigned when the file is read.
			File.WriteAllLines(net, File.ReadAllLines(net).Where(l => !l.StartsWith("StationID=")));
			File.WriteAllText(dev, new System.Text.RegularExpressions.Regex("numbermedia0\">8").Replace(File.ReadAllText(dev), "numbermedia0\">16", 1));
			Spm();
			Start();
			ListView stations = ProgramFixture.Field<ListView>(form.NetworkView, "listView1");
			// Only the second RIO is selected for copying.
			stations.Items[0].Selected = false;
			stations.Items[1].Selected = true;
			using (Dialogs d = new Dialogs())
			{
				Click("idCopy");
				Click("idPaste");
				Assert.Empty(d.Seen);
			}
			Network.Station stn = Program.Network.Stations.Single(s => s.StationName == "RIO_03");
			// The pasted RIO_03 gets the next address after RIO_02's.
			Assert.Equal("192.168.12.13", stn.Address);
			Assert.Equal(2, stn.Modules.Count);
			Assert.True(File.Exists(Dir("RIO_03/RIO_03.saiadev")));
			Assert.Equal(3, stations.Items.Count);
			// each RIO's transfers have IDs no other RIO has
			int[] ids = Program.Network.Stations.SelectMany(s => s.Modules.SelectMany(m => m.Symbols).Where(y => y.IsBaseSymbol).Select(y => y.TransferID).Distinct()).ToArray();
			Assert.Equal(ids.Length, ids.Distinct().Count());
		}

		[Fact]
		public void HostProgramsTakeTheirOwnPathWhenNoneRuns()
		{
			Start();
			using (Dialogs d = new Dialogs())
			{
				Click("idProjectManager");
				Click("idHelpContents");
				Click("idDefaultConfiguration");
				Click("idImportRIO");
				Click("idNewStation");
				foreach (ListViewItem i in ProgramFixture.Field<ListView>(form.NetworkView, "listView1").Items)
					i.Selected = true;
				Click("idRenumberIPAddresses");
				Click("idStationProperties");
				Click("idDeviceConfigurator");
				Click("idAbout");
				// Project Manager and Device Configurator (not found): no message
				Assert.Equal(7, d.Seen.Count);
				Assert.Contains("Can't open help file", d.Seen[0]);
				Assert.Contains("Failed to start Device Configurator", d.Seen[1]);
				Assert.All(d.Seen.Skip(2).Take(4), s => Assert.Contains("not open in Project Manager", s));
				Assert.StartsWith("AboutForm", d.Seen[6]);
			}
		}

		[Theory]
		[InlineData("/new", 3, "NewStationForm")]
		[InlineData("/edit=RIO_01/RIO_01.lanverex5pc", 2, "NewStationForm: RIO Properties")]
		[InlineData("/delete=RIO_01/RIO_01.lanverex5pc", 1, "DeleteRIOForm")]
		[InlineData("/deleteall", 0, "DeleteRIOForm")]
		[InlineData("/copied=RIO_01/RIO_01.lanverex5pc", 3, null)]
		public void StationCommandsRunWithTheProjectManager(string arg, int stations, string dialog)
		{
			// p is the index after '=', or 0 when there is none, because IndexOf gives -1. For
			// "/delete=RIO_01/RIO_01.lanverex5pc", p is 8 and the rest is resolved with Dir.
			int p = arg.IndexOf('=') + 1;
			Spm();
			// Two OK presses are queued, but at most one dialog may appear.
			using (Dialogs d = new Dialogs(Dialogs.Press("buttonOK"), Dialogs.Press("buttonOK")))
			{
				Start(p > 0 ? arg.Substring(0, p) + Dir(arg.Substring(p)) : arg);
				Assert.Equal(dialog == null ? 0 : 1, d.Seen.Count);
				// With dialog null, Seen is empty and this check passes.
				Assert.All(d.Seen, s => Assert.StartsWith(dialog, s));
				Assert.Equal(stations, Program.Network.Stations.Count);
				// The station count must match both in memory and in the saved file.
				Assert.Equal(stations, ReadBack().Stations.Count);
			}
		}
	}
}
