/*
 * Places a SymbolGrid on a shown form over a small data base holding a global "Plant.Motor" and a
 * local "Speed". The tests check the row layout, selecting a symbol from an error, importing a
 * symbol file through the import dialog, and pasting declaration text. Show attaches the data set
 * only after the form is visible and pumps messages, so the grid is filled before it is read.
 */
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using ElveRo.PG5.SymbolDB;
using ElveRo.PG5.SymbolManager;
using Xunit;

namespace Tests
{
	public class SymbolGridTests
	{
		static SymbolDataBase NewDB()
		{
			SymbolDataBase db = new SymbolDataBase();
			db.Init(true);
			db.AddSymbol("Plant.Motor", "F", "100", "", "motor on", (int)Symbols.Scopes.GlobalDeclaration, -1, false);
			db.AddSymbol("Speed", "R", "5", "", "", (int)Symbols.Scopes.LocalDeclaration, -1, false);
			// The data base is marked initialized only after the symbols are added.
			db.SetInitialized();
			return db;
		}

		static SymbolGrid Show(Form f, SymbolDataBase db)
		{
			SymbolGrid sg = new SymbolGrid { Dock = DockStyle.Fill };
			f.Controls.Add(sg);
			f.Show();
			sg.SetDataSet(db);
			Application.DoEvents();
			return sg;
		}

		static DataRow Find(SymbolDataBase db, string fullName)
		{
			// Find skips rows that are marked Deleted.
			DataRow[] r = db.GetDataSet().SymbolTable.Select(string.Format("FullName = '{0}' AND Deleted = 0", fullName));
			return r.Length > 0 ? r[0] : null;
		}

		[Fact]
		public void SetDataSetShowsTheSymbolsOfTheDataBase()
		{
			using (Form f = new Form()) {
				SymbolGrid sg = Show(f, NewDB());
				DataBoundSortGrid grid = (DataBoundSortGrid)typeof(SymbolGrid).GetField("gdbSyms", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(sg);
				int name = grid.Model.NameToColIndex("Name"), expr = grid.Model.NameToColIndex("Expression");
				List<string> shown = new List<string>();
				for (int r = 1; r <= grid.Model.RowCount; r++)
					shown.Add(grid[r, name].Text + "|" + grid[r, expr].Text);
				// Six rows are expected: "File", the group "Plant", "Motor" with 100, an empty
				// row, "Speed" with 5 and another empty row.
				Assert.Equal(new[] { "File|", "Plant|", "Motor|100", "|", "Speed|5", "|" }, shown);
			}
		}

		[Fact]
		public void SelectSymbolErrorOpensTheGroupAndSelectsTheSymbol()
		{
			SymbolDataBase db = NewDB();
			using (Form f = new Form()) {
				SymbolGrid sg = Show(f, db);
				DataBoundSortGrid grid = (DataBoundSortGrid)typeof(SymbolGrid).GetField("gdbSyms", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(sg);
				typeof(SymbolGrid).GetMethod("CollapseAllHandler", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(sg, null);
				// After collapsing, only four rows are left. Selecting the error must therefore
				// reopen "Plant" to reach "Motor", and AddHandler connects the grid to the data
				// base first.
				Assert.Equal(4, grid.Model.RowCount);
				sg.AddHandler(db);
				db.SelectSymbolError((int)Find(db, "Plant.Motor")["ID"]);
				Assert.Equal("Motor", grid.GetDataRow(grid.CurrentCell.RowIndex)["Name"]);
			}
		}

		[Fact]
		public void ImportSymbolFileAddsTheSymbolsOfASymbolFile()
		{
			string file = Path.Combine(Path.GetTempPath(), "i10-import.sy5");
			SymbolDataBase src = new SymbolDataBase();
			src.Init(true);
			src.AddSymbol("Line.Pump", "F", "12", "", "pump on", (int)Symbols.Scopes.GlobalDeclaration, -1, false);
			src.SaveChangeList(file, false);
			SymbolDataBase db = NewDB();
			// ImportSymbolFile waits on the modal FrmImport, so a timer finds the open dialog and
			// closes it with OK.
			using (Form f = new Form())
			using (Timer t = new Timer { Interval = 200 }) {
				SymbolGrid sg = Show(f, db);
				t.Tick += delegate { Form o = Application.OpenForms.OfType<FrmImport>().FirstOrDefault(); if (o != null) o.DialogResult = DialogResult.OK; };
				t.Start();
				Assert.True(sg.ImportSymbolFile(file));
			}
			DataRow r = Find(db, "Line.Pump");
			Assert.Equal("F|12|pump on", r["Type"] + "|" + r["Expression"] + "|" + r["Comment"]);
			// Importing adds the new symbols and keeps the existing ones.
			Assert.NotNull(Find(db, "Speed"));
		}

		[Fact]
		public void PastedDeclarationTextAddsSymbolsWithTheirScopes()
		{
			SymbolDataBase db = NewDB();
			using (Form f = new Form()) {
				SymbolGrid sg = Show(f, db);
				// The pasted text mixes a comment, a PUBL/GLOBAL pair, EXTN and a TYPE line. A
				// symbol written after the TYPE line ("Late") is not added.
				object ok = typeof(SymbolGrid).GetMethod("AddSymbolFromText", BindingFlags.Instance | BindingFlags.NonPublic)
					.Invoke(sg, new object[] { "; pasted\nPUBL Valve\nGLOBAL Valve EQU F VOL 7 ;valve open\nEXTN Remote\nTYPE T1\nLate R 9\n" });
				Assert.Equal(true, ok);
			}
			DataRow v = Find(db, "Valve");
			// PUBL together with GLOBAL gives the EXPORT scope. The type keeps "VOL", and the text
			// after ";" becomes the Comment.
			Assert.Equal("F VOL|7|valve open|" + (int)SymbolScope.EXPORT, v["Type"] + "|" + v["Expression"] + "|" + v["Comment"] + "|" + v["ScopeID"]);
			// EXTN gives the IMPORT scope.
			Assert.Equal((int)SymbolScope.IMPORT, Find(db, "Remote")["ScopeID"]);
			Assert.Null(Find(db, "Late"));
		}
	}
}
