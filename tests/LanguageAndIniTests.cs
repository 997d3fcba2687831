/*
 * Covers the shared settings and language helpers: the IniFile reader, settings and window
 * placement kept in a local ini file, relative station paths and wildcard matching, the
 * LanguageManager string table, the walk that calls SetLanguage on ILanguage views, and the
 * MessageWindow list of build messages. Tests that write files delete them again, so a rerun
 * starts from the same state.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using ElveRo.PG5;
using ElveRo.PG5.LanguageManagement;
using ElveRo.PG5.MessageWindow;
using ElveRo.PG5.Messages;
using Xunit;

namespace Tests
{
	public class LanguageAndIniTests
	{
		const string App = "LanguageAndIniTests";

		[Fact]
		public void IniFileReadsLikeTheProfileApi()
		{
			string path = Path.GetTempFileName();
			// Section names match without regard to case, so the repeated "[network]" merges into
			// the earlier Network section and three sections remain. Within it the first
			// NumberOfStations ("2", not "9") is kept and Extra is added. Spaces around "=" are
			// trimmed and the ";" line is skipped.
			File.WriteAllText(path, "[General]\nFileVersion=3\n[Network]\nNumberOfStations = 2\n; comment\n[Stn0]\nPath=..\\RIO_01\\RIO_01.lanverex5pc\n[network]\nNumberOfStations=9\nExtra=1\n");
			IniFile ini = new IniFile();
			Assert.True(ini.Read(path));
			File.Delete(path);
			Assert.Equal(3, ini.GetNumSections());
			int network = ini.GetSectionIndex("NETWORK");
			Assert.Equal(1, network);
			Assert.Equal("2", ini.GetEntryValue(network, "numberofstations"));
			Assert.Equal("1", ini.GetEntryValue(network, "Extra"));
			Assert.Equal("..\\RIO_01\\RIO_01.lanverex5pc", ini.GetEntryValue("Stn0", "Path"));
			// A missing key gives "" unless a default is passed, in which case the default is
			// returned.
			Assert.Equal("", ini.GetEntryValue(network, "DiagFlagAdds"));
			Assert.Equal("?", ini.GetEntryValue(network, "DiagFlagAdds", "?"));
			Assert.True(ini.GetSectionIndex("Stn1") < 0);
			// The file has already been deleted, so reading it again fails.
			Assert.False(new IniFile().Read(path));
		}

		[Fact]
		public void SettingsAndWindowPlacementPersist()
		{
			string file = Path.Combine(LanverexLib.GetLanverexPG5LocalDirectory(), App + ".ini");
			// The file is removed first, so that the first read finds no value.
			File.Delete(file);
			Assert.Equal("", LanverexLib.ReadSettingsString(App, "Columns", "NetworkView"));
			LanverexLib.WriteSettingsString(App, "Columns", "NetworkView", "30,133,92");
			LanverexLib.WriteSettingsString(App, "Columns", "Other", "5");
			Assert.Equal("30,133,92", LanverexLib.ReadSettingsString(App, "Columns", "NetworkView"));
			using (Form form = new Form())
			{
				// Nothing has been saved yet, so restoring the placement returns false.
				Assert.False(LanverexLib.RestoreWindowPlacement(form, App, "Form", true));
				form.SetBounds(40, 50, 300, 200);
				LanverexLib.SaveWindowPlacement(form, App, "Form");
			}
			using (Form form = new Form())
			{
				Assert.True(LanverexLib.RestoreWindowPlacement(form, App, "Form", true));
				// A new form gets back exactly the bounds that were saved.
				Assert.Equal(new System.Drawing.Rectangle(40, 50, 300, 200), form.Bounds);
			}
			IniFile ini = new IniFile();
			Assert.True(ini.Read(file));
			// Writing the NetworkView key kept the other key in the same section.
			Assert.Equal("5", ini.GetEntryValue("Columns", "Other"));
			File.Delete(file);
		}

		[Fact]
		public void StationPathsAreStoredRelativeWithBackslashes()
		{
			string networkDir = Path.Combine(Path.GetTempPath(), "Project", "Master");
			string station = Path.Combine(Path.GetTempPath(), "Project", "RIO_01", "RIO_01.lanverex5pc");
			// The station path is stored relative to the network folder with backslashes, and
			// GetFullPath turns it back into the same absolute path.
			string relative = LanverexLib.GetRelativePath(networkDir, station);
			Assert.Equal("..\\RIO_01\\RIO_01.lanverex5pc", relative);
			Assert.Equal(station, LanverexLib.GetFullPath(networkDir, relative));
			// "*" matches any run of characters and "?" matches exactly one, without regard to
			// case: "RIO_01.A" matches, "RIO_01.AB" does not.
			Assert.True(LanverexLib.WildcardCompare("rio*.?", "RIO_01.A"));
			Assert.False(LanverexLib.WildcardCompare("rio*.?", "RIO_01.AB"));
		}

		[Fact]
		public void StringTableAnswersTheIdsAsked()
		{
			LanguageManager lm = new LanguageManager(this);
			// Column lists are ";"-separated with ten entries for each view.
			Assert.Equal(10, lm.GetString("networkView1", "columns").Split(';').Length);
			Assert.Equal(10, lm.GetString("MediaMappingView2", "columns").Split(';').Length);
			Assert.Equal("Network Properties", lm.GetString("NetworkPropertiesForm", "NetworkPropertiesForm"));
			// An id with no text gives null from GetString, whereas GetMessage returns "@E1234"
			// without its "@".
			Assert.Null(lm.GetString("MainForm", "M999"));
			Assert.Equal("Invalid line 7.", string.Format(lm.GetMessage("@INVALIDDBLINE"), 7));
			Assert.Equal("E1234", lm.GetMessage("@E1234"));
		}

		class View : UserControl, ILanguage
		{
			public int calls;
			public void SetLanguage() { calls++; }
		}

		class MainWindow : Form
		{
			/// <summary>
			/// held is never added to Controls, so the walk must reach it through the form's
			/// fields. docked is both a field and a nested child.
			/// </summary>
			public View docked = new View(), held = new View();
			public MainWindow()
			{
				Panel panel = new Panel();
				panel.Controls.Add(docked);
				Controls.Add(panel);
			}
		}

		[Fact]
		public void SetControlLanguageReachesEveryViewOnce()
		{
			using (MainWindow form = new MainWindow())
			{
				new LanguageManager(form).SetControlLanguage(form, null, null, null);
				Assert.Equal(1, form.docked.calls);
				// Each view is called exactly once, even docked, which can be reached by two
				// routes.
				Assert.Equal(1, form.held.calls);
			}
		}

		[Fact]
		public void ErrorsWindowListsMessagesAndReportsTheActivatedOne()
		{
			MessageList messages = new MessageList();
			object tag = new object();
			messages.AddMessage("ER_0017", "RIO_01", null, "Duplicate RIO name", MessageContext.User);
			messages.AddMessage("ER_0001", "RIO_02", tag, "Address collision", MessageContext.User);
			using (Form form = new Form())
			{
				MessageWindow window = new MessageWindow();
				form.Controls.Add(window);
				form.Show();
				window.SetMessages(messages);
				// The message list is the window's first child control.
				ListView list = (ListView)window.Controls[0];
				Assert.Equal(2, list.Items.Count);
				Assert.Equal(new[] { "ER_0001", "RIO_02", "Address collision" }, new[] { list.Items[1].Text, list.Items[1].SubItems[1].Text, list.Items[1].SubItems[2].Text });

				MessageData selected = null;
				window.MWMessageSelected += (sender, e) => selected = e.Message;
				list.Items[1].Selected = true;
				// Activating item 1 raises MWMessageSelected with the same MessageData object, tag
				// included.
				typeof(ListView).GetMethod("OnItemActivate", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(list, new object[] { EventArgs.Empty });
				Assert.Same(messages.Messages[1], selected);
				Assert.Same(tag, selected.Tag);

				window.ClearList();
				Assert.Empty(list.Items);
			}
		}
	}
}
