using System.Collections.Generic;
using System.Data;
using System.Reflection;
using System.Windows.Forms;
using ElveRo.PG5.SymbolDB;
using ElveRo.PG5.SymbolManager;
using Xunit;

namespace Tests
{
	public class SymbolGridTests
	{
		[Fact]
		public void SetDataSetShowsTheSymbolsOfTheDataBase()
		{
			SymbolDataBase db = new SymbolDataBase();
			db.Init(true);
			db.AddSymbol("Plant.Motor", "F", "100", "", "motor on", (int)Symbols.Scopes.GlobalDeclaration, -1, false);
			db.AddSymbol("Speed", "R", "5", "", "", (int)Symbols.Scopes.LocalDeclaration, -1, false);
			db.SetInitialized();
			using (Form f = new Form()) {
				SymbolGrid sg = new SymbolGrid { Dock = DockStyle.Fill };
				f.Controls.Add(sg);
				f.Show();
				sg.SetDataSet(db);
				Application.DoEvents();
				DataBoundSortGrid grid = (DataBoundSortGrid)typeof(SymbolGrid).GetField("gdbSyms", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(sg);
				int name = grid.Model.NameToColIndex("Name"), expr = grid.Model.NameToColIndex("Expression");
				List<string> shown = new List<string>();
				for (int r = 1; r <= grid.Model.RowCount; r++)
					shown.Add(grid[r, name].Text + "|" + grid[r, expr].Text);
				Assert.Equal(new[] { "File|", "Plant|", "Motor|100", "|", "Speed|5", "|" }, shown);
			}
		}
	}
}
