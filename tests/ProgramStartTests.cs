/*
 * Starts the configurator the way Program.Main does and checks that opening the sample project
 * fills the network and media mapping views. ProgramFixture copies the sample project into a new
 * temp folder on each run, resets Program's static state before building MainForm, and reads
 * private view controls with Field.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using ElveRo.PG5.SRIO;
using Xunit;

namespace Tests
{
	// Starts the program the way Program.Main does, on a fresh copy of the sample project.
	public class ProgramFixture
	{
		public static string CopySample()
		{
			string dir = Path.Combine(Path.GetTempPath(), "srio-test-" + Guid.NewGuid().ToString("N"));
			// The sample project is located four folders above the test assembly's folder.
			string src = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(typeof(ProgramFixture).Assembly.Location), "../../../../stubs/project"));
			foreach (string f in Directory.GetFiles(src, "*", SearchOption.AllDirectories))
			{
				// The path below the source folder is kept, so the copy has the same folder
				// layout.
				string to = Path.Combine(dir, f.Substring(src.Length + 1));
				Directory.CreateDirectory(Path.GetDirectoryName(to));
				File.Copy(f, to);
			}
			return Path.Combine(dir, "Demo", "Master", "Master.lanverex5pc");
		}

		public static MainForm Start(params string[] args)
		{
			// Program holds its state in static fields, so each start clears them; otherwise a
			// form or network from an earlier test would carry over.
			Program.sMasterPath = null;
			Program.ReturnValue = 0;
			Program.MainForm = null;
			Program.Network = new Network();
			Program.MainForm = new MainForm(args);
			Program.PG5Messaging = new PG5Messaging(Program.MainForm, "Lanverex52:RioConfiguratorWnd");
			// MainForm may already be disposed after its constructor, so it is only shown and
			// pumped when it is still alive.
			if (!Program.MainForm.IsDisposed)
			{
				Program.MainForm.Show();
				Application.DoEvents();
			}
			return Program.MainForm;
		}

		public static T Field<T>(object o, string name)
		{
			// GetField does not return private fields declared on base types, so each type in the
			// chain is asked in turn.
			for (Type t = o.GetType(); t != null; t = t.BaseType)
			{
				FieldInfo fi = t.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
				if (fi != null)
					return (T)fi.GetValue(o);
			}
			throw new MissingFieldException(o.GetType().Name, name);
		}
	}

	public class ProgramStartTests
	{
		[Fact]
		public void StartReadsTheNetworkAndFillsBothViews()
		{
			// The "/device=" argument passes the path of the master file in the fresh copy.
			MainForm form = ProgramFixture.Start("/device=" + ProgramFixture.CopySample());
			try
			{
				Assert.Equal(2, Program.Network.Stations.Count);
				ListView stations = ProgramFixture.Field<ListView>(form.NetworkView, "listView1");
				Assert.Equal(new[] { "RIO_01", "RIO_02" }, new[] { stations.Items[0].SubItems[1].Text, stations.Items[1].SubItems[1].Text });
				TreeListView tree = ProgramFixture.Field<TreeListView>(form.MediaMappingView, "treeListView1");
				TreeListView.Node root = tree.Nodes[0];
				// manager, then one node per station with its two I/O modules read from the .saiadev
				Assert.Equal(3, root.ChildNodes.Count);
				Assert.Equal(2, root.ChildNodes[1].ChildNodes.Count);
				Assert.StartsWith("Slot 0, PCD3.E110", root.ChildNodes[1].ChildNodes[0].Cells[1].Text);
			}
			finally
			{
				// The form is closed in finally, so a failed assertion does not leave it open.
				form.Close();
			}
		}
	}
}
