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
		readonly Queue<Action<Form>> answers;
		readonly HashSet<Form> seen = new HashSet<Form>();
		readonly Timer timer = new Timer { Interval = 50 };
		public readonly List<string> Seen = new List<string>();

		public Dialogs(params Action<Form>[] a)
		{
			answers = new Queue<Action<Form>>(a);
			timer.Tick += delegate
			{
				foreach (Form f in Application.OpenForms.Cast<Form>().ToList())
					if (f.Modal && f.Visible && seen.Add(f))
					{
						Seen.Add(f.GetType().Name + ": " + f.Text + " " + string.Join(" ", f.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
							.Where(x => x.FieldType == typeof(string)).Select(x => x.GetValue(f))));
						if (answers.Count > 0)
							answers.Dequeue()(f);
						else
							f.DialogResult = DialogResult.Cancel;
					}
			};
			timer.Start();
		}

		public static Action<Form> Answer(DialogResult r) => f => f.DialogResult = r;

		// sets the dialog's fields or controls, then presses its button
		public static Action<Form> Press(string button, Action<Form> set = null) => f =>
		{
			set?.Invoke(f);
			((Button)f.Controls.Find(button, true)[0]).PerformClick();
		};

		public static T Get<T>(Form f, string name) where T : Control => (T)f.Controls.Find(name, true)[0];

		public void Dispose() => timer.Dispose();
	}

	public class ProgramCommandTests : IDisposable
	{
		readonly string master = ProgramFixture.CopySample();
		MainForm form;

		string Dir(string name) => Path.Combine(Path.GetDirectoryName(Path.GetDirectoryName(master)), name);

		MainForm Start(params string[] args) => form = ProgramFixture.Start(new[] { "/device=" + master }.Concat(args).ToArray());

		// runs a menu command as its menu item's Click does
		void Click(string id)
		{
			BarItem item = ProgramFixture.Field<BarItem>(form, id);
			((EventHandler)typeof(BarItem).GetField("Click", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(item))(item, EventArgs.Empty);
			Application.DoEvents();
		}

		// sends a registered message to a window as another program does, and returns the answer
		static IntPtr Send(Form to, string name, IntPtr w, IntPtr l)
		{
			Message m = Message.Create(to.Handle, (int)PG5Messaging.RegisterWindowMessage("Lanverex52." + name), w, l);
			object[] a = { m };
			typeof(Form).GetMethod("WndProc", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(to, a);
			Application.DoEvents();
			return ((Message)a[0]).Result;
		}

		static IntPtr Atom(string s) => (IntPtr)PG5Messaging.GlobalAddAtom(s);

		static string AtomName(IntPtr a)
		{
			StringBuilder sb = new StringBuilder(260);
			PG5Messaging.GlobalGetAtomName((ushort)a, sb, 260);
			return sb.ToString();
		}

		TreeListView Tree => ProgramFixture.Field<TreeListView>(form.MediaMappingView, "treeListView1");

		string Selected => ((TreeListView.Node)Tree.SelectedItems[0].Tag).Cells[1].Text;

		public void Dispose()
		{
			if (form != null && !form.IsDisposed)
				using (new Dialogs(Dialogs.Answer(DialogResult.No), Dialogs.Answer(DialogResult.Yes)))
					form.Close();
		}

		[Fact]
		public void InvalidCommandLineSaysSoAndCloses()
		{
			using (Dialogs d = new Dialogs())
			{
				Start("/new", "/deleteall");
				Assert.True(form.IsDisposed);
				Assert.Contains("Invalid command line", d.Seen.Single());
			}
		}

		[Fact]
		public void ValidateIsHeadlessAndGivesTheExitCode()
		{
			using (Dialogs d = new Dialogs())
			{
				Start("/validate");
				Assert.True(form.IsDisposed);
				Assert.Equal(0, Program.ReturnValue);
				File.Delete(Path.ChangeExtension(Dir("RIO_01/RIO_01.lanverex5pc"), ".saiadev"));
				TextWriter stdout = Console.Out;
				StringWriter output = new StringWriter();
				Console.SetOut(output);
				try { Start("/validate"); } finally { Console.SetOut(stdout); }
				Assert.Equal(1, Program.ReturnValue);
				Assert.Contains("Missing Device Configurator file", output.ToString());
				Assert.Empty(d.Seen);
			}
		}

		IEnumerable<Network.Symbol> Symbols(Network nt) => nt.Stations.SelectMany(s => s.Modules).SelectMany(m => m.Symbols);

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
			string old = Symbols(Program.Network).First(s => s.MasterName.Length > 0).MasterName;
			form.Close();
			string chg = Path.Combine(Path.GetDirectoryName(master), "_RIO Network.saiachg");
			File.WriteAllLines(chg, new[] { "[x]", old + "=Renamed.Sym" });
			Start("/renamesymbols=" + chg);
			Assert.True(form.IsDisposed);
			Assert.Contains(Symbols(ReadBack()), s => s.MasterName == "Renamed.Sym");
			Assert.DoesNotContain(Symbols(ReadBack()), s => s.MasterName == old);
		}

		[Fact]
		public void ModifiedCommandRereadsTheStationAndWritesTheNetwork()
		{
			string hw = Dir("RIO_02/RIO_02.5hw");
			File.WriteAllText(hw, File.ReadAllText(hw).Replace("192.168.12.12", "192.168.12.42"));
			Start("/modified=" + Dir("RIO_02/RIO_02.lanverex5pc"));
			Assert.Equal("192.168.12.42", Program.Network.Stations[1].Address);
			ListView stations = ProgramFixture.Field<ListView>(form.NetworkView, "listView1");
			Assert.Contains(stations.Items[1].SubItems.Cast<ListViewItem.ListViewSubItem>(), s => s.Text == "192.168.12.42");
			Assert.Equal("192.168.12.42", ReadBack().Stations[1].Address);
		}

		[Fact]
		public void MessagesFromOtherProgramsAreAnswered()
		{
			Start();
			Form pgm = Program.PG5Messaging;
			string rio = Path.Combine(Path.GetDirectoryName(master), Network.RioFileName);
			Assert.Equal(master, AtomName(Send(pgm, "GetDevicePath", IntPtr.Zero, IntPtr.Zero)));
			Assert.Equal(form.Handle, Send(pgm, "GetWindowHandle", IntPtr.Zero, IntPtr.Zero));
			Assert.Equal((IntPtr)1, Send(pgm, "IsFileEdited", IntPtr.Zero, Atom(rio)));
			Assert.Equal(IntPtr.Zero, Send(pgm, "AnyChangedFiles", IntPtr.Zero, IntPtr.Zero));
			string old = Symbols(Program.Network).First(s => s.MasterName.Length > 0).MasterName;
			Send(pgm, "RenameSymbols", Atom("Renamed.Sym"), Atom(old));
			Assert.Contains(Symbols(Program.Network), s => s.MasterName == "Renamed.Sym");
			Assert.Equal((IntPtr)2, Send(pgm, "IsFileEdited", IntPtr.Zero, Atom(rio)));
			Assert.Equal((IntPtr)1, Send(pgm, "AnyChangedFiles", IntPtr.Zero, IntPtr.Zero));
			Send(pgm, "SaveIfModified", IntPtr.Zero, IntPtr.Zero);
			Assert.False(Program.Network.IsModified);
			Assert.Contains(Symbols(ReadBack()), s => s.MasterName == "Renamed.Sym");
			string sym = Symbols(Program.Network).Last(s => s.MasterName.Length > 0).MasterName;
			Assert.Equal((IntPtr)0x3030, Send(pgm, "CommandLine", (IntPtr)PG5Messaging.GlobalAddMolecule("/device=\"" + master + "\" /sym=" + sym), IntPtr.Zero));
			Assert.Equal(sym, Selected);
			Tree.ClearSelectedNodes();
			Send(pgm, "NotifyFileSaved", (IntPtr)PG5Messaging.GlobalAddMolecule(Dir("RIO_02/RIO_02.saiadev")), Atom(Dir("RIO_02/RIO_02.lanverex5pc")));
			Assert.True(Tree.Nodes[0].ChildNodes[2].Selected);
			Send(form, "Shutdown", IntPtr.Zero, IntPtr.Zero);
			Assert.True(form.IsDisposed);
		}

		[Theory]
		[InlineData("/new")]
		[InlineData("/edit=RIO_01/RIO_01.lanverex5pc")]
		[InlineData("/delete=RIO_01/RIO_01.lanverex5pc")]
		[InlineData("/deleteall")]
		[InlineData("/copied=RIO_01/RIO_01.lanverex5pc")]
		public void StationCommandsStopWithoutTheProjectManager(string arg)
		{
			int p = arg.IndexOf('=') + 1;
			using (Dialogs d = new Dialogs())
			{
				Start(p > 0 ? arg.Substring(0, p) + Dir(arg.Substring(p)) : arg);
				Assert.Contains("not open in Project Manager", d.Seen.Single());
				Assert.Equal(2, Program.Network.Stations.Count);
			}
		}
	}
}
