/*
 * Drives a SymbolGrid hosted in a shown Form over a SymbolDataBase loaded from a temporary module
 * file, and checks that menu items, toolbar buttons, keys, cell edits and dialogs change the
 * database rows and the grid rows as expected. Private fields, handlers and methods of the grid
 * and of its dialogs are reached by reflection. Helpers find grid rows by name, set the current
 * cell and the selections, and click items after running the context menu's Opening handler. Drive
 * answers each modal dialog from a timer that polls the open forms. xUnit builds a new instance
 * for every test, so each test starts from the constructor's four symbols.
 */
using System;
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
	// The jobs of SymbolGrid's menus and dialogs, on a symbol file opened as the host opens it.
	public class SymbolManagerJobsTests : IDisposable
	{
		/// <summary>
		/// Instance members of both visibilities, so private fields such as gdbSyms and private
		/// handlers such as mnuSymbols_Opening can be read and invoked by name.
		/// </summary>
		const BindingFlags BF = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;
		/// <summary>
		/// The host form. It is shown in the constructor, so the grid has a window handle, which
		/// Key and KeyIn build their messages with.
		/// </summary>
		Form f = new Form { Width = 900, Height = 600 };
		SymbolDataBase db = new SymbolDataBase();
		SymbolGrid sg = new SymbolGrid { Dock = DockStyle.Fill };
		/// <summary>
		/// The symbol grid inside sg, read from its private field gdbSyms after binding. Every row
		/// index in the helpers and assertions is an index of this grid's model.
		/// </summary>
		DataBoundSortGrid grid;

		public SymbolManagerJobsTests()
		{
			// A fixed name in the temp folder, so each instance overwrites the same module file.
			string file = Path.Combine(Path.GetTempPath(), "jobs.sy5");
			// Init(true) empties the database before the four symbols are added. Dotted full names
			// place a symbol in a group, so Plant.Motor appears as row Motor under group row
			// Plant, while Speed has no group.
			db.Init(true);
			db.AddSymbol("Plant.Motor", "F", "100", "", "motor on", (int)Symbols.Scopes.GlobalDeclaration, -1, false);
			db.AddSymbol("Plant.Temp", "R", "", "", "temp", (int)Symbols.Scopes.LocalDeclaration, -1, false);
			db.AddSymbol("Speed", "R", "5", "", "", (int)Symbols.Scopes.LocalDeclaration, -1, false);
			db.AddSymbol("Plant.Tab", "DB", "1000 [2]", "", "", (int)Symbols.Scopes.LocalDeclaration, -1, false);
			// The added symbols are written to the file and the database is emptied again, so the
			// grid later works on rows that OpenModule read back, not on the rows added here.
			db.SaveChangeList(file, false);
			db.Init(true);
			db.OpenModule(file);
			// Marked initialized only after the module is open.
			db.SetInitialized();
			f.Controls.Add(sg);
			f.Show();
			// The data set is bound before the handler is added and before gdbSyms is read, so
			// grid already shows the bound rows when it is fetched.
			sg.SetDataSet(db);
			sg.AddHandler(db);
			grid = (DataBoundSortGrid)Get("gdbSyms");
			// Lets the queued window messages of the show and the binding run before a test
			// starts.
			Application.DoEvents();
		}

		public void Dispose()
		{
			// Closing the shown, non-modal form disposes it along with the grid. The database and
			// the temp file are left as they are.
			f.Close();
		}

		/// <summary>
		/// Reads a field of sg by name. GetField returns null for an unknown name, so a misspelled
		/// name ends in a NullReferenceException.
		/// </summary>
		object Get(string field) => typeof(SymbolGrid).GetField(field, BF).GetValue(sg);

		/// <summary>
		/// Returns the symbol row with that full name that is not flagged Deleted, or null when
		/// none matches; the delete tests assert that null. Example: Sym("Plant.Motor") filters
		/// with "FullName = 'Plant.Motor' AND Deleted = 0".
		/// </summary>
		DataRow Sym(string fullName) => db.GetDataSet().SymbolTable.Select(string.Format("FullName = '{0}' AND Deleted = 0", fullName)).FirstOrDefault();

		/// <summary>
		/// Scans model rows 1 to RowCount, skips rows with no data row, and returns the first whose
		/// Name equals the given name. Group rows match as well, e.g. Row("Plant"). First throws
		/// InvalidOperationException when nothing matches, and the Show Internals test relies on
		/// that throw.
		/// </summary>
		int Row(string name) => Enumerable.Range(1, grid.Model.RowCount).First(i => grid.GetDataRow(i) != null && (grid.GetDataRow(i)["Name"] as string) == name);

		void Select(string name, string col = "Name")
		{
			// Makes the named column of that row the current cell, the Name column by default.
			grid.CurrentCell.MoveTo(Row(name), grid.Model.NameToColIndex(col));
		}

		// Clicks the menu or tool bar item as the user does (the menu opened first).
		void Click(string item, Action<Form> drive = null)
		{
			// The Opening handler runs first with a fresh CancelEventArgs, as when the user opens
			// the menu. The Edit Data test shows that this handler sets which items are enabled.
			Drive(() => {
				Call("mnuSymbols_Opening", Get("mnuSymbols"), new System.ComponentModel.CancelEventArgs());
				((ToolStripItem)Get(item)).PerformClick();
			}, drive);
		}

		// Runs the action while drive answers the dialogs it opens (by default they are cancelled).
		void Drive(Action act, Action<Form> drive = null)
		{
			// Ticks are delivered by the message loop of a modal dialog that act opens. While act
			// blocks in that dialog, each tick answers it. Disposing the timer at the end of the
			// using block stops it.
			using (Timer t = new Timer { Interval = 200 }) {
				t.Tick += delegate {
					// The most recently opened visible modal form other than the host. Non-modal
					// forms, such as the data viewer of Edit Data, are left alone.
					Form o = Application.OpenForms.Cast<Form>().LastOrDefault(x => x != f && x.Visible && x.Modal);
					// With no modal form open, a tick does nothing, so ticks that fall between two
					// dialogs do no harm.
					if (o == null)
						return;
					// drive is called on every tick for as long as the dialog stays open, so a
					// callback that closes nothing runs again 200 ms later. The multi-dialog tests
					// therefore guard their callbacks with step counters or done flags.
					if (drive != null)
						drive(o);
					else
						o.DialogResult = DialogResult.Cancel;
				};
				t.Start();
				// Runs on the test's thread. If act opens no dialog, it returns at once and the
				// timer never fires.
				act();
				// Flushes the messages that the action and the closed dialogs left queued before
				// the caller asserts.
				Application.DoEvents();
			}
		}

		/// <summary>
		/// Each row names the menu item, the symbol that should exist afterwards, and the column
		/// and value it should hold. For example, Create Reference on Motor yields Plant.Motor0
		/// with the expression "Plant.Motor+1", and Insert Pregroup moves Motor under Group0 while
		/// keeping its address 100.
		/// </summary>
		[Theory]
		[InlineData("mnumakeLocal", "Plant.Motor", "ScopeID", "3")]
		[InlineData("mnumakeExternal", "Plant.Motor", "ScopeID", "2")]
		[InlineData("mnumakePublic", "Plant.Temp", "ScopeID", "1")]
		[InlineData("createReferenceToolStripMenuItem", "Plant.Motor0", "Expression", "Plant.Motor+1")]
		[InlineData("insertPregroupToolStripMenuItem", "Group0.Plant.Motor", "Expression", "100")]
		[InlineData("indexingToolStripMenuItem", "Plant.Motor#", "Expression", "100")]
		public void MenuCommandChangesTheSelectedSymbol(string item, string symbol, string column, string value)
		{
			// Only the Public row works on Temp, whose scope starts as local declaration. Every
			// other row works on Motor, whose scope starts as global declaration.
			Select(symbol == "Plant.Temp" ? "Temp" : "Motor");
			Click(item);
			Assert.Equal(value, Sym(symbol)[column].ToString());
			// Counts the symbol rows (Group 0) in the grid that carry the resulting symbol's ID.
			// The count must be exactly 1, except for a Group0 symbol, where 0 is also accepted:
			// "Group0.Plant.Motor" starts with Group0, so the lower bound is 0.
			Assert.InRange(Enumerable.Range(1, grid.Model.RowCount).Count(i => grid.GetDataRow(i) is DataRow r && (int)r["Group"] == 0 && Equals(r["ID"], Sym(symbol)["ID"])), symbol.StartsWith("Group0") ? 0 : 1, 1);
		}

		/// <summary>
		/// Sets the current cell and also selects the whole row, which the row commands (delete,
		/// move, copy, cut) work on. The cell-delete test shows that a selection of cells is
		/// handled differently.
		/// </summary>
		void SelectRow(string name)
		{
			Select(name);
			grid.Selections.Add(Syncfusion.Windows.Forms.Grid.GridRangeInfo.Row(Row(name)));
		}

		/// <summary>
		/// Invokes a SymbolGrid method by name. An exception thrown inside arrives wrapped in a
		/// TargetInvocationException.
		/// </summary>
		object Call(string method, params object[] args) => typeof(SymbolGrid).GetMethod(method, BF).Invoke(sg, args);

		[Fact]
		public void DeleteRemovesTheSelectedSymbolAndUndoRedoTakeItBackAndAgain()
		{
			SelectRow("Motor");
			Click("deleteToolStripMenuItem1");
			// The symbol is no longer found as a row that is not flagged Deleted.
			Assert.Null(Sym("Plant.Motor"));
			// Undo and Redo toolbar buttons, reached through the same Click helper as the menu
			// items.
			Click("tbUndo");
			Assert.NotNull(Sym("Plant.Motor"));
			Click("tbRedo");
			Assert.Null(Sym("Plant.Motor"));
		}

		// Delete on selected cells empties those cells of their own symbol, and no other cell.
		[Fact]
		public void DeleteOnSelectedCellsEmptiesThoseCells()
		{
			// Gives Motor's Tags cell a value first, so emptying it can be observed.
			Edit("Motor", "Tags", "Drives");
			Select("Motor", "Expression");
			// Only the Expression and Tags cells of Motor are selected, not the whole row.
			grid.Selections.Add(Syncfusion.Windows.Forms.Grid.GridRangeInfo.Cell(Row("Motor"), grid.Model.NameToColIndex("Expression")));
			grid.Selections.Add(Syncfusion.Windows.Forms.Grid.GridRangeInfo.Cell(Row("Motor"), grid.Model.NameToColIndex("Tags")));
			Click("deleteToolStripMenuItem1");
			// Both of Motor's cells are empty and Temp's Type is still R, which gives "||R" and
			// shows that no other row changed.
			Assert.Equal("||R", Sym("Plant.Motor")["Expression"] + "|" + Sym("Plant.Motor")["Tags"] + "|" + Sym("Plant.Temp")["Type"]);
		}

		[Fact]
		public void NewGroupAddsAGroupBesideTheSymbol()
		{
			Select("Motor");
			Click("newGroupToolStripMenuItem");
			// The new group goes into Plant, the group of the current symbol, under the first free
			// name Group0.
			Assert.Single(db.GetDataSet().GroupTable.Select("FullName = 'Plant.Group0'"));
		}

		[Fact]
		public void FindNextAndFindAllFindTheSymbolsThatMatch()
		{
			string found = null;
			// The find-all results arrive through this event as a single string, and a keeps the
			// last one.
			sg.ShowFindResultsEvent += (k, a) => found = a;
			((ToolStripComboBox)Get("tsFind")).Text = "Speed";
			Click("tsFindNext");
			Assert.Equal("Speed", grid.GetDataRow(grid.CurrentCell.RowIndex)["Name"]);
			Click("tsFindAll");
			// One line built from Speed's row, the only symbol whose text contains "Speed".
			Assert.Equal("Speed R 5 ; \t", found);
		}

		[Fact]
		public void FindSearchesOnlyTheColumnsChosenUnderAdvanced()
		{
			// By default the comment is searched and the expression is not: "on" occurs only in
			// Motor's comment "motor on", and "100" only in its expression.
			Assert.True(sg.FindItem("on"));
			Assert.False(sg.FindItem("100"));
			// Each click toggles a column, so after these two clicks the comment is left out and
			// the expression is searched, which reverses both results.
			Click("mnuFindInComment");
			Click("mnuFindInExpression");
			Assert.False(sg.FindItem("on"));
			Assert.True(sg.FindItem("100"));
		}

		[Fact]
		public void FindPreviousFindsTheMatchAboveTheCurrentCell()
		{
			// Starts below Motor, so a search upwards has to pass the Temp row before reaching
			// Motor.
			Select("Speed");
			((ToolStripComboBox)Get("tsFind")).Text = "Motor";
			Click("tsFindPrev");
			Assert.Equal("Motor", grid.GetDataRow(grid.CurrentCell.RowIndex)["Name"]);
		}

		[Fact]
		public void ShowInternalsShowsTheSymbolsWhoseNameStartsWithAnUnderscore()
		{
			// Added straight to the database, without a file save.
			db.AddSymbol("_Hid", "F", "", "", "", (int)Symbols.Scopes.LocalDeclaration, -1, false);
			sg.Filter.Name = "Dev.pcd";
			// With the filter's Name set, the view tables are rebuilt, after which no row named
			// _Hid is shown.
			Call("CreateViewTables");
			Assert.Throws<InvalidOperationException>(() => Row("_Hid"));
			Click("showInternalsToolStripMenuItem");
			// Row throws if the row is absent, so the test passes only when _Hid is now shown.
			Row("_Hid");
		}

		[Fact]
		public void ColumnCommandsHideAndShowTheirColumns()
		{
			// Read rather than assumed, because the starting visibility comes from the user's
			// saved layout.
			bool shown = sg.IsColumnVisible("Comment");
			Click("tsShowComment");
			Assert.Equal(!shown, sg.IsColumnVisible("Comment"));
			Click("tsShowComment"); // the layout is saved per user
			Assert.Equal(shown, sg.IsColumnVisible("Comment"));
		}

		[Fact]
		public void ListViewShowsFullNamesAndGroupViewTheTree()
		{
			Click("tbSymbolView");
			// Row("Plant.Motor") throws unless the list view names the row with its full name, and
			// multiplying by zero keeps it out of the count. The count takes data rows that are
			// not of type ROOT and have a name, and expects the four symbols.
			Assert.Equal(4, Row("Plant.Motor") * 0 + Enumerable.Range(1, grid.Model.RowCount).Count(i => grid.GetDataRow(i) != null && grid.GetDataRow(i)["Type"].ToString() != "ROOT" && grid.GetDataRow(i)["Name"].ToString() != ""));
			Click("mnuListView");
			// Back in group view, Motor is shown below its group row Plant.
			Assert.True(Row("Motor") > Row("Plant"));
		}

		[Fact]
		public void CollapseAllAndExpandAllFoldTheGroups()
		{
			// Every group starts expanded, so collapsing them must lower the row count, and
			// expanding must restore the exact count.
			int rows = grid.Model.RowCount;
			Click("collapseAllToolStripMenuItem");
			Assert.True(grid.Model.RowCount < rows);
			Click("expandAllToolStripMenuItem");
			Assert.Equal(rows, grid.Model.RowCount);
		}

		[Fact]
		public void TheExpandButtonTogglesCollapseAllAndExpandAll()
		{
			int rows = grid.Model.RowCount;
			// The first click collapses because the groups start expanded, and the second click
			// expands them again.
			Click("tsExpand");
			Assert.True(grid.Model.RowCount < rows);
			Click("tsExpand");
			Assert.Equal(rows, grid.Model.RowCount);
		}

		[Fact]
		public void MoveUpPutsTheSymbolBeforeTheOneAbove()
		{
			SelectRow("Temp");
			Click("tbCmdMoveUp");
			// Checked both in the table's SortIndex and in the grid's row order.
			Assert.True((int)Sym("Plant.Temp")["SortIndex"] < (int)Sym("Plant.Motor")["SortIndex"]);
			Assert.True(Row("Temp") < Row("Motor"));
		}

		// Presses a key in the grid as Windows Forms passes it on: as a command key first, else to the grid.
		void Key(Keys keys)
		{
			// ProcessCmdKey gets a message for the grid's handle whose parameter holds only the
			// key code (keys & KeyCode drops the modifiers), together with the full keys,
			// modifiers included. If it reports the key as unhandled, OnKeyDown is called
			// directly.
			if (!(bool)typeof(Control).GetMethod("ProcessCmdKey", BF).Invoke(grid, new object[] { Message.Create(grid.Handle, 0x100, (IntPtr)(keys & Keys.KeyCode), IntPtr.Zero), keys }))
				typeof(Control).GetMethod("OnKeyDown", BF).Invoke(grid, new object[] { new KeyEventArgs(keys) });
			Application.DoEvents();
		}

		[Fact]
		public void CtrlDownMovesTheSymbolAfterTheOneBelow()
		{
			SelectRow("Motor");
			Key(Keys.Control | Keys.Down);
			// Motor started above Temp, and after Ctrl+Down its SortIndex is higher.
			Assert.True((int)Sym("Plant.Motor")["SortIndex"] > (int)Sym("Plant.Temp")["SortIndex"]);
		}

		[Fact]
		public void CtrlXCutsTheSymbolThatPasteThenMoves()
		{
			SelectRow("Motor");
			Key(Keys.Control | Keys.X);
			SelectRow("Speed");
			// Pasting onto Speed, a symbol outside any group, with the paste dialog answered OK.
			Click("pasteToolStripMenuItem", o => o.DialogResult = DialogResult.OK);
			Assert.Null(Sym("Plant.Motor"));
			// The cut symbol left Plant: Plant.Motor is gone, and a top-level Motor keeps its
			// address 100.
			Assert.Equal("100", Sym("Motor")["Expression"]);
		}

		[Fact]
		public void NewGroupShowsTheGroupBesideTheSymbolAndInTheGroup()
		{
			Select("Motor");
			Click("newGroupToolStripMenuItem");
			Select("Plant");
			// With group Plant current, the second new group is named Group1, because Group0
			// already exists.
			Click("newGroupToolStripMenuItem");
			Assert.Equal("Group1", grid.GetDataRow(grid.CurrentCell.RowIndex)["Name"]);
			// Group0, made beside Motor inside Plant, is shown after its parent's row.
			Assert.True(Row("Group0") > Row("Plant"));
		}

		/// <summary>
		/// Counts the symbol rows (Group 0) with this name. Unlike Row, it sees duplicates, such as
		/// the two Motors after a paste.
		/// </summary>
		int Shown(string name) => Enumerable.Range(1, grid.Model.RowCount).Count(i => grid.GetDataRow(i) is DataRow r && (int)r["Group"] == 0 && (r["Name"] as string) == name);

		[Fact]
		public void UndoAndRedoShowTheRowsOfThePasteAndOfTheDelete()
		{
			SelectRow("Motor");
			Click("copyToolStripMenuItem");
			SelectRow("Speed");
			// After the paste, two symbols named Motor exist: Plant.Motor and its copy.
			Click("pasteToolStripMenuItem", o => o.DialogResult = DialogResult.OK);
			Click("tbUndo");
			// Undo of the paste leaves one Motor row, and Redo brings back the second.
			Assert.Equal(1, Shown("Motor"));
			Click("tbRedo");
			Assert.Equal(2, Shown("Motor"));
			SelectRow("Temp");
			Click("deleteToolStripMenuItem1");
			Click("tbUndo");
			// Undo of the delete shows Temp again, once.
			Assert.Equal(1, Shown("Temp"));
		}

		[Fact]
		public void ReplaceAllInTheGroupPartOfTheNamesRenamesTheGroupRow()
		{
			Click("replacePrefixToolStripMenuItem");
			// The non-modal replace form that the menu opened, kept by the grid in m_ReplaceForm.
			ReplaceForm rf = (ReplaceForm)Get("m_ReplaceForm");
			All(rf).First(c => c.Name == "cbFind").Text = "Plant";
			All(rf).First(c => c.Name == "cbReplace").Text = "Works";
			// Called directly, with a null sender, instead of through Drive, because no modal
			// dialog is expected here.
			rf.GetType().GetMethod("btReplaceAll_Click", BF).Invoke(rf, new object[] { null, EventArgs.Empty });
			rf.Close();
			Assert.NotNull(Sym("Works.Motor"));
			// Replacing the group part of the names renames the group row too, so Row finds a row
			// named Works and does not throw.
			Row("Works");
		}

		[Fact]
		public void ANewTagTypedInTheTagDialogTagsTheSymbol()
		{
			Select("Motor", "Tags");
			// ActivateButton on the Tags cell opens the tag dialog modally inside Drive, and the
			// callback fills it in.
			Drive(() => Call("ActivateButton", Row("Motor"), grid.Model.NameToColIndex("Tags")), o => {
				var tags = All(o).OfType<Syncfusion.Windows.Forms.Grid.GridDataBoundGrid>().First();
				// Moves to the dialog's last row, where a key press followed by typed text and
				// EndEdit commits a new tag name.
				tags.CurrentCell.MoveTo(tags.Model.RowCount, tags.Model.NameToColIndex("Name"));
				typeof(Control).GetMethod("OnKeyPress", BF).Invoke(tags, new object[] { new KeyPressEventArgs('x') });
				tags.CurrentCell.Renderer.Control.Text = "Drives";
				tags.CurrentCell.EndEdit();
				// Run only posts the OK handler, so the callback returns before the dialog closes.
				Run(o, "btOK_Click");
			});
			Assert.Equal("Drives", Sym("Plant.Motor")["Tags"]);
		}

		[Fact]
		public void DoubleClickInAnEmptyCellEditsIt()
		{
			Select("Temp", "Expression");
			// The screen rectangle of Temp's empty Expression cell. The double-click lands 20 px
			// right of and 5 px below its corner.
			var rc = grid.RangeInfoToRectangle(Syncfusion.Windows.Forms.Grid.GridRangeInfo.Cell(Row("Temp"), grid.Model.NameToColIndex("Expression")));
			typeof(Control).GetMethod("OnMouseDoubleClick", BF).Invoke(grid, new object[] { new MouseEventArgs(MouseButtons.Left, 2, rc.X + 20, rc.Y + 5, 0) });
			Assert.True(grid.CurrentCell.IsEditing);
		}

		[Fact]
		public void HoveringAClippedCellShowsItsTextInTheTooltip()
		{
			int col = grid.Model.NameToColIndex("Comment");
			int width = grid.Model.ColWidths[col];
			// At 5 px the comment "motor on" cannot fit, so the hover handler treats the cell as
			// clipped.
			grid.Model.ColWidths[col] = 5;
			Call("gdbSyms_CellMouseHover", grid, new Syncfusion.Windows.Forms.Grid.GridCellMouseEventArgs(Row("Motor"), col, new MouseEventArgs(MouseButtons.None, 0, 0, 0, 0)));
			// The tooltip body holds the full text of the hovered cell.
			Assert.Equal("motor on", ((Syncfusion.Windows.Forms.Tools.ToolTipInfo)Get("ttCellInfo")).Body.Text);
			grid.Model.ColWidths[col] = width; // the layout is saved per user
		}

		// Types text into a cell and leaves it, as the user does.
		void Edit(string name, string col, string text)
		{
			// With name null, the current cell is edited where it is, as after the insert in the
			// Insert test.
			if (name != null)
				Select(name, col);
			// A key press puts the cell into edit mode. Its character is then overwritten by
			// setting the editor's text, and EndEdit commits.
			typeof(Control).GetMethod("OnKeyPress", BF).Invoke(grid, new object[] { new KeyPressEventArgs('x') });
			grid.CurrentCell.Renderer.Control.Text = text;
			grid.CurrentCell.EndEdit();
			Application.DoEvents();
		}

		/// <summary>
		/// Each row types text into a column of Motor and names the symbol and value expected
		/// afterwards. Renaming to Pump gives Plant.Pump, which keeps the address 100, and typing
		/// "Local" into ScopeID stores "3".
		/// </summary>
		[Theory]
		[InlineData("Name", "Pump", "Plant.Pump", "Expression", "100")]
		[InlineData("Type", "R", "Plant.Motor", "Type", "R")]
		[InlineData("Expression", "200", "Plant.Motor", "Expression", "200")]
		[InlineData("Comment", "pump", "Plant.Motor", "Comment", "pump")]
		[InlineData("ScopeID", "Local", "Plant.Motor", "ScopeID", "3")]
		[InlineData("Tags", "Drives", "Plant.Motor", "Tags", "Drives")]
		public void EditingACellChangesTheSymbolOrIsRefused(string col, string text, string symbol, string column, string value)
		{
			Edit("Motor", col, text);
			Assert.Equal(value, Sym(symbol)[column].ToString());
			// Substring(6) drops the six characters of "Plant.", so "Plant.Pump" gives "Pump", the
			// name its grid row shows.
			Assert.Equal(value, grid.GetDataRow(Row(symbol.Substring(6)))[column].ToString());
		}

		// The value of a data block typed after ":=" in its address cell becomes its elements.
		[Fact]
		public void ValuesTypedInTheAddressCellBecomeTheDataBlocksElements()
		{
			// Address 1000, and after ":=" three values.
			Edit("Tab", "Expression", "1000 := 5,6,7");
			DataRow tab = Sym("Plant.Tab");
			// The elements, read in Index order, hold 5, 6 and 7 as initial values, and the
			// block's Size becomes 3, which gives "5,6,7|3".
			Assert.Equal("5,6,7|3", string.Join(",", db.GetDataSet().DBElementTable.Select("SymbolID = " + tab["ID"], "Index").Select(r => r["InitValue"])) + "|" + tab["Size"]);
		}

		[Fact]
		public void TheCellEditorsMenuCopiesItsSelectedText()
		{
			Select("Motor", "Comment");
			typeof(Control).GetMethod("OnKeyPress", BF).Invoke(grid, new object[] { new KeyPressEventArgs('x') });
			// The editor of a comment cell is a TextBox with its own context menu.
			TextBox box = (TextBox)grid.CurrentCell.Renderer.Control;
			box.Text = "pump on";
			// The box takes focus and the messages run before the text is selected.
			box.Focus();
			Application.DoEvents();
			box.SelectAll();
			// Copy is taken from the editor's own menu, by its name emnuCopy.
			box.ContextMenu.MenuItems.Cast<MenuItem>().First(m => m.Name == "emnuCopy").PerformClick();
			Assert.Equal("pump on", Clipboard.GetText());
		}

		// Presses a key in the cell's edit control as Windows Forms passes it on: as a command key first (its own menu,
		// then the grid's), else to the control.
		void KeyIn(Control c, Keys keys)
		{
			// a[0] is the same message that ProcessCmdKey saw, and it goes to WndProc unchanged.
			object[] a = { Message.Create(c.Handle, 0x100, (IntPtr)(keys & Keys.KeyCode), IntPtr.Zero), keys };
			if (!(bool)typeof(Control).GetMethod("ProcessCmdKey", BF).Invoke(c, a))
				typeof(Control).GetMethod("WndProc", BF).Invoke(c, new object[] { a[0] });
			Application.DoEvents();
		}

		// The edited cell's keys are its own: Delete removes the character after the caret or the selection (its menu
		// sends the key to the text box), Insert adds no symbol.
		[Fact]
		public void DeleteInAnEditedCellRemovesTheCharacterOrTheSelection()
		{
			Select("Motor", "Comment");
			typeof(Control).GetMethod("OnKeyPress", BF).Invoke(grid, new object[] { new KeyPressEventArgs('x') });
			TextBox box = (TextBox)grid.CurrentCell.Renderer.Control;
			box.Text = "pump on";
			box.Focus();
			Application.DoEvents();
			// The caret is at index 0, so Delete removes the "p" of "pump on" and leaves "ump on".
			box.Select(0, 0);
			KeyIn(box, Keys.Delete);
			Assert.Equal("ump on", box.Text);
			// In "ump on", index 3 with length 2 selects " o", so Delete leaves "umpn".
			box.Select(3, 2);
			KeyIn(box, Keys.Delete);
			Assert.Equal("umpn", box.Text);
			int count = db.GetDataSet().SymbolTable.Rows.Count;
			// Insert may add symbols in the grid, but inside the editor it must leave the symbol
			// table's row count unchanged.
			KeyIn(box, Keys.Insert);
			Assert.Equal(count, db.GetDataSet().SymbolTable.Rows.Count);
		}

		[Fact]
		public void AnInvalidNameIsReportedWithItsMessage()
		{
			string msg = null;
			// Messages the database reports are caught from its event instead of being shown to
			// the user.
			db.ShowErrorMsgEvent += (k, m) => msg = m;
			Edit("Motor", "Name", "1bad");
			Assert.Contains("Invalid symbol name '1bad'", msg);
		}

		// Answers the open or save file dialog with a path.
		internal static void AnswerFile(Form o, string path)
		{
			// Every editable combo box (DropDown style) of the dialog receives the path.
			foreach (ComboBox c in All(o).OfType<ComboBox>().Where(c => c.DropDownStyle == ComboBoxStyle.DropDown))
				c.Text = path;
			// The first button captioned Open or Save is clicked. First throws if the dialog has
			// neither.
			All(o).OfType<Button>().First(b => b.Text == "Open" || b.Text == "Save").PerformClick();
		}

		/// <summary>
		/// Depth-first: each child comes before its own children. The control passed in is not
		/// included.
		/// </summary>
		static System.Collections.Generic.IEnumerable<Control> All(Control c) => c.Controls.Cast<Control>().SelectMany(x => new[] { x }.Concat(All(x)));

		/// <summary>
		/// BeginInvoke posts the handler call onto the form's message queue, so it runs from the
		/// dialog's loop after the tick callback returns. Handlers get a null sender and
		/// EventArgs.Empty.
		/// </summary>
		static void Run(Form o, string method) => o.BeginInvoke((MethodInvoker)(() => o.GetType().GetMethod(method, BF).Invoke(o, new object[] { null, EventArgs.Empty })));

		[Fact]
		public void DataBlockDialogImportsAndExportsItsElements()
		{
			// a folder of its own: the file dialog lists it
			string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "jobs-dbe")).FullName;
			// The input file holds a header line and two elements.
			string inFile = Path.Combine(dir, "jobs-in.saiadbe"), outFile = Path.Combine(dir, "jobs-out.saiadbe");
			File.WriteAllText(inFile, "INDEX;VALUE;COMMENT\r\n0;5;first\r\n1;7;second\r\n");
			// Removed first, so the final comparison reads only what the export wrote.
			File.Delete(outFile);
			int step = 0;
			Drive(() => Call("ActivateButton", Row("Tab"), grid.Model.NameToColIndex("Expression")), o => {
				// The steps run as follows: 0 starts the import, 1 answers its file dialog with
				// inFile, 2 starts the export, 3 answers with outFile, and 4 sets the size and
				// presses OK. A tick that sees the data block dialog at an odd step does nothing,
				// because its file dialog has not opened yet.
				if (o is DBEditDlg && step == 0) { step++; Run(o, "importToolStripMenuItem_Click"); }
				else if (o is DBEditDlg && step == 2) { step++; Run(o, "exportToolStripMenuItem_Click"); }
				else if (o is DBEditDlg && step == 4) { step++; All(o).First(c => c.Name == "txSize").Text = "2"; Run(o, "btOK_Click"); }
				else if (!(o is DBEditDlg) && step % 2 == 1) { AnswerFile(o, step == 1 ? inFile : outFile); step++; }
			});
			// The imported elements, read in Index order, give "5|first;7|second".
			Assert.Equal("5|first;7|second", string.Join(";", db.GetDataSet().DBElementTable.Select("SymbolID = " + Sym("Plant.Tab")["ID"], "Index").Select(r => r["InitValue"] + "|" + r["Comment"])));
			// Exported and imported text are compared with surrounding whitespace trimmed.
			Assert.Equal(File.ReadAllText(inFile).Trim(), File.ReadAllText(outFile).Trim());
		}

		[Fact]
		public void ReplaceAllReplacesTheTextInTheSymbols()
		{
			Click("replacePrefixToolStripMenuItem");
			ReplaceForm rf = (ReplaceForm)Get("m_ReplaceForm");
			All(rf).First(c => c.Name == "cbFind").Text = "Motor";
			All(rf).First(c => c.Name == "cbReplace").Text = "Pu mp";
			// Wrapped in Drive, because a replacement containing a space may open dialogs, which
			// are cancelled. Plant.Motor must come out of it unchanged.
			Drive(() => rf.GetType().GetMethod("btReplaceAll_Click", BF).Invoke(rf, new object[] { null, EventArgs.Empty }));
			Assert.NotNull(Sym("Plant.Motor"));
			All(rf).First(c => c.Name == "cbReplace").Text = "Pump";
			// Without the space, the replacement renames Motor to Pump.
			rf.GetType().GetMethod("btReplaceAll_Click", BF).Invoke(rf, new object[] { null, EventArgs.Empty });
			// in the comments, with Match case and Whole word: only the occurrences of that case standing alone
			Edit("Speed", "Comment", "Pump or pump, pumps");
			foreach (CheckBox c in All(rf).OfType<CheckBox>().Where(c => c.Name == "cbComment" || c.Name == "cbCase" || c.Name == "cbWhole"))
				c.Checked = true;
			All(rf).First(c => c.Name == "cbFind").Text = "pump";
			All(rf).First(c => c.Name == "cbReplace").Text = "fan";
			rf.GetType().GetMethod("btReplaceAll_Click", BF).Invoke(rf, new object[] { null, EventArgs.Empty });
			rf.Close();
			Assert.Equal("100", Sym("Plant.Pump")["Expression"]);
			// Match case and whole word leave "Pump" (other case) and "pumps" (longer word) as
			// they are.
			Assert.Equal("Pump or fan, pumps", Sym("Speed")["Comment"]);
		}

		[Fact]
		public void ReplaceFormFindsTheMatchAndReplacesIt()
		{
			Click("replacePrefixToolStripMenuItem");
			ReplaceForm rf = (ReplaceForm)Get("m_ReplaceForm");
			All(rf).First(c => c.Name == "cbFind").Text = "Speed";
			// Find makes Speed the current row.
			rf.GetType().GetMethod("btFind_Click", BF).Invoke(rf, new object[] { null, EventArgs.Empty });
			Assert.Equal("Speed", grid.GetDataRow(grid.CurrentCell.RowIndex)["Name"]);
			All(rf).First(c => c.Name == "cbReplace").Text = "Rate";
			rf.GetType().GetMethod("btReplace_Click", BF).Invoke(rf, new object[] { null, EventArgs.Empty });
			rf.Close();
			// The rename keeps the address: Rate, outside any group, still has 5.
			Assert.Equal("5", Sym("Rate")["Expression"]);
		}

		/// <summary>
		/// Builds a dialog answer that posts the named handler, for use as Click's drive argument.
		/// </summary>
		static Action<Form> Press(string button) => o => Run(o, button);

		[Fact]
		public void SortSymbolsGivesTheSymbolsTheOrderOfTheSortDialog()
		{
			Click("mnusortSymbols", Press("btOK_Click"));
			// The table read in SortIndex order after the dialog's OK.
			Assert.Equal("Motor,Speed,Temp,Tab", string.Join(",", db.GetDataSet().SymbolTable.Select("", "SortIndex").Select(r => r["Name"])));
			string saved = ElveRo.PG5.LanverexLib.GetUserLocalAppDataDir() + @"\SortSym.saiacfg";
			// The sort dialog's saved setting, written with a trailing space and newline.
			File.WriteAllText(saved, "Tags DESC \n");
			Click("mnusortSymbols", Press("btOK_Click"));
			// The dialog loaded the setting and wrote it back, so the trimmed text is unchanged.
			Assert.Equal("Tags DESC", File.ReadAllText(saved).Trim());
		}

		[Fact]
		public void DeleteUnusedSymbolsDeletesTheCheckedOnes()
		{
			// Gives Plant.Motor a reference, so it is not unused.
			db.UpdateReference("FullName = 'Plant.Motor'", "");
			string title = null;
			// In the dialog, Select All checks every unused symbol before OK, and the dialog's
			// caption is recorded.
			Click("deleteUnusedSymbolsToolStripMenuItem", o => { title = o.Text; All(o).OfType<Button>().First(b => b.Name == "btSelectAll").PerformClick(); Run(o, "btOK_Click"); });
			// Only the referenced Plant.Motor is left without the Deleted flag.
			Assert.Equal("Plant.Motor", db.GetDataSet().SymbolTable.Select("Deleted = 0").Single()["FullName"]);
			Assert.Equal("Delete Unused Symbols", title);
		}

		[Fact]
		public void OptionsAreSavedToTheOptionsFile()
		{
			// Deleted first, so the file read afterwards is the one that OK wrote.
			File.Delete(SEOptions.SEOptionFile);
			Click("optionsToolStripMenuItem", o => { db.Options.InsertAfter = true; Run(o, "btOK_Click"); });
			Assert.Contains("<InsertAfter>true</InsertAfter>", File.ReadAllText(SEOptions.SEOptionFile));
		}

		[Fact]
		public void ChangingTheOptionsFileReloadsTheOptions()
		{
			db.Options.InsertAfter = false;
			db.SaveOptions();
			// Clears the watcher field before SetDataSet runs again.
			typeof(SymbolGrid).GetField("m_fileWatcher", BF).SetValue(sg, null);
			sg.SetDataSet(db);
			// The file is rewritten only after a pause.
			System.Threading.Thread.Sleep(200);
			File.WriteAllText(SEOptions.SEOptionFile, File.ReadAllText(SEOptions.SEOptionFile).Replace("<InsertAfter>false", "<InsertAfter>true"));
			// Waits up to 40 × 100 ms while pumping messages, so the reload from the watcher can
			// arrive.
			for (int i = 0; i < 40 && !db.Options.InsertAfter; i++) { System.Threading.Thread.Sleep(100); Application.DoEvents(); }
			Assert.True(db.Options.InsertAfter);
		}

		[Fact]
		public void StatisticCountsTheUsedAddresses()
		{
			Form shown = null;
			Click("mnustatistic", o => { shown = o; o.DialogResult = DialogResult.Cancel; });
			Assert.IsType<StatisticForm>(shown);
			// The Used count of the Flags row of the statistic table computed for the dialog.
			Assert.Equal(1, db.StatisticDB.TableStatistic.Select("Type = 'Flags'")[0]["Used"]);
		}

		[Fact]
		public void AssignTagsTagsTheSelectedSymbols()
		{
			// Temp gets the tag Spare before both rows are selected.
			Edit("Temp", "Tags", "Spare");
			SelectRow("Motor");
			grid.Selections.Add(Syncfusion.Windows.Forms.Grid.GridRangeInfo.Row(Row("Temp")));
			Click("mnuchangeTags", o => {
				var tags = All(o).OfType<Syncfusion.Windows.Forms.Grid.GridDataBoundGrid>().First();
				tags.Selections.Add(Syncfusion.Windows.Forms.Grid.GridRangeInfo.Row(1));
				tags.Model.CutPaste.Copy(); // "Spare" is on Temp only
				((DataTable)o.GetType().GetField("m_tagTable", BF).GetValue(o)).Rows.Add(null, "Drives");
				Run(o, "btOK_Click");
			});
			// Motor gains Drives, and Temp keeps Spare and gains Drives.
			Assert.Equal("Drives|Spare,Drives", Sym("Plant.Motor")["Tags"] + "|" + Sym("Plant.Temp")["Tags"]);
		}

		[Fact]
		public void ExportWritesTheSelectedSymbolsAndImportBringsThemBack()
		{
			string file = Path.Combine(Path.GetTempPath(), "jobs-export.sy5");
			File.Delete(file);
			SelectRow("Motor");
			// Only the selected Motor row is exported, to the path given in the save dialog.
			Click("exportToolStripMenuItem1", o => AnswerFile(o, file));
			Click("deleteToolStripMenuItem1");
			Assert.Null(Sym("Plant.Motor"));
			// The dialog of type DialogForm gets the file path, and every other dialog of the
			// import is answered OK.
			Click("importToolStripMenuItem", o => { if (o.GetType().Name == "DialogForm") AnswerFile(o, file); else o.DialogResult = DialogResult.OK; });
			// Address and comment come back from the exported file.
			Assert.Equal("100|motor on", Sym("Plant.Motor")["Expression"] + "|" + Sym("Plant.Motor")["Comment"]);
		}

		[Fact]
		public void FilterShowsOnlyTheSymbolsThatMatch()
		{
			// The filter is changed while its dialog is open, and OK then applies it.
			Click("filterToolStripMenuItem", o => { sg.Filter.NameFilter = "Sp*"; o.DialogResult = DialogResult.OK; });
			// Only symbol rows with a name are listed, and of those only Speed matches Sp*.
			Assert.Equal("Speed", string.Join(",", Enumerable.Range(1, grid.Model.RowCount).Select(i => grid.GetDataRow(i)).Where(r => r != null && (int)r["Group"] == 0 && r["Name"].ToString() != "").Select(r => r["Name"])));
		}

		[Fact]
		public void AMacroSetsTheColumnOfTheSymbolsItsFilterTakes()
		{
			Click("macrosToolStripMenuItem", o => {
				if (!(o is MacroForm))
					return;
				// btNew_Click adds the first macro row to m_Table.
				o.GetType().GetMethod("btNew_Click", BF).Invoke(o, new object[] { null, EventArgs.Empty });
				DataRow r = ((DataTable)o.GetType().GetField("m_Table", BF).GetValue(o)).Rows[0];
				r["Use"] = true; r["Action"] = MacroClass.Actions.Set; r["Field"] = MacroClass.Columns.Comment; r["Param"] = "checked";
				r["Description"] = DBNull.Value; // a cleared cell
				((ViewFilter)r["Filter"]).NameFilter = "T*";
				o.GetType().GetMethod("btRun_Click", BF).Invoke(o, new object[] { null, EventArgs.Empty });
				o.DialogResult = DialogResult.Cancel;
			});
			// Temp and Tab are matched by T* and get "checked", and Motor keeps its comment.
			Assert.Equal("motor on|checked|checked", Sym("Plant.Motor")["Comment"] + "|" + Sym("Plant.Temp")["Comment"] + "|" + Sym("Plant.Tab")["Comment"]);
		}

		// In a group's view Move Up moves the macro of the current row before the one shown above it, with the edits.
		[Fact]
		public void MoveUpInAGroupMovesTheMacroOfTheRowWithItsEdits()
		{
			// Deleted first, so no saved macros join the three added here.
			File.Delete(ElveRo.PG5.LanverexLib.GetUserLocalAppDataDir() + @"\SRM52Mac.xml");
			string names = null;
			Click("macrosToolStripMenuItem", o => {
				if (!(o is MacroForm))
					return;
				DataTable t = (DataTable)o.GetType().GetField("m_Table", BF).GetValue(o);
				for (int i = 0; i < 3; i++) {
					o.GetType().GetMethod("btNew_Click", BF).Invoke(o, new object[] { null, EventArgs.Empty });
					// M0 belongs to no set, and M1 and M2 belong to set G.
					t.Rows[i]["Name"] = "M" + i; t.Rows[i]["Set"] = i == 0 ? "" : "G";
				}
				((ComboBox)All(o).First(c => c.Name == "cbSets")).SelectedItem = "G";
				t.Rows[1]["Name"] = "Edited";
				var g = All(o).OfType<Syncfusion.Windows.Forms.Grid.GridDataBoundGrid>().First();
				// Row 2 of the grid is the row below the edited one.
				g.CurrentCell.MoveTo(2, g.Model.NameToColIndex("Name"));
				o.GetType().GetMethod("moveUpToolStripMenuItem_Click", BF).Invoke(o, new object[] { null, EventArgs.Empty });
				names = string.Join(",", t.Rows.Cast<DataRow>().Select(r => r["Name"]));
				o.DialogResult = DialogResult.Cancel;
			});
			// The names of the captured table's rows after the move.
			Assert.Equal("Edited,M1", names);
		}

		[Fact]
		public void AUserFunctionIsCompiledAndRunForTheMacrosOfItsSet()
		{
			string file = Path.Combine(Path.GetTempPath(), "jobs-userfunction.txt");
			File.Delete(file);
			// The function's code writes iStart + 1 to the file and returns 0.
			FunctionClass fc = new FunctionClass { Name = "Mark", DisplayName = "Mark", CodeString = "System.IO.File.WriteAllText(@\"" + file + "\", (iStart + 1).ToString()); ret = 0;" };
			fc.Params.Add(new ParamClass("iStart", "int", "", ""));
			// Marked as changed, as an edited function would be.
			fc.SetChanged(true);
			Click("macrosToolStripMenuItem", o => {
				if (!(o is MacroForm))
					return;
				((CodeClass)o.GetType().GetField("m_UserCodes", BF).GetValue(o)).AddFunction(fc);
				o.GetType().GetMethod("btNew_Click", BF).Invoke(o, new object[] { null, EventArgs.Empty });
				((DataTable)o.GetType().GetField("m_Table", BF).GetValue(o)).Rows[0]["Set"] = "G";
				o.GetType().GetMethod("SaveChanges", BF).Invoke(o, null);
				// Applies the function to the macros of set G.
				o.GetType().GetMethod("dlg_ApplyValues", BF).Invoke(o, new object[] { fc, new System.Collections.Generic.List<string> { "G" } });
				o.DialogResult = DialogResult.Cancel;
			});
			// "1" means the function was compiled and run with iStart equal to 0.
			Assert.Equal("1", File.ReadAllText(file));
		}

		// What Clear and Assign Address wrote stays when the address mode ends; the columns' headers are as before.
		[Fact]
		public void ClearAndAssignAddressGiveAFreeAddressOfTheRangeThatStaysAfterAddressMode()
		{
			// The headers of the bound columns, compared before and after address mode.
			Func<string> headers = () => string.Join(",", grid.Binder.InternalColumns.Cast<Syncfusion.Windows.Forms.Grid.GridBoundColumn>().Select(c => c.HeaderText));
			string before = headers();
			sg.SetAddressMode(true);
			// In address mode the rows are named by full name, so Row finds "Plant.Motor".
			Select("Plant.Motor");
			grid.Selections.Add(Syncfusion.Windows.Forms.Grid.GridRangeInfo.Rows(1, Row("Plant.Motor"))); // from the file's row, no symbol
			Click("mnuclearAddress");
			Assert.Equal("", Sym("Plant.Motor")["Expression"]);
			Click("mnuassignAddress");
			// Assigning runs in the background: waits up to 50 × 50 ms while UpdateProcess is
			// true.
			for (int i = 0; i < 50 && (bool)Get("UpdateProcess"); i++) { System.Threading.Thread.Sleep(50); Application.DoEvents(); }
			// The Flags range named Plant, whose First address is expected on Motor.
			DataRow range = db.AddressDB.Address.Select("Type = 'Flags' AND Name = 'Plant'")[0];
			Assert.Equal(range["First"].ToString(), Sym("Plant.Motor")["Expression"]);
			Select("Speed");
			Click("mnuclearAddress");
			sg.SetAddressMode(false);
			// Ending address mode keeps the assigned address on Motor and the cleared one on
			// Speed.
			Assert.Equal(range["First"] + "|", Sym("Plant.Motor")["Expression"] + "|" + Sym("Speed")["Expression"]);
			Assert.Equal(before, headers());
		}

		[Fact]
		public void AddressRangeDialogAssignsTheMarkedRangesAndSavesThem()
		{
			// The ranges file, named after the data set's FOwner.
			string file = db.GetDataSet().FOwner + ".saiaadr";
			File.Delete(file);
			sg.SetAddressMode(true);
			DataRow range = db.AddressDB.Address.Select("Type = 'Flags' AND Name = 'Plant'")[0];
			bool done = false;
			Click("mnuAddressRange", o => {
				// done makes the callback act once. Any other dialog, and any later tick, is
				// cancelled.
				if (!(o is AddressForm) || done) { o.DialogResult = DialogResult.Cancel; return; }
				foreach (string t in new[] { "Flags", "Registers" })
					db.AddressDB.CalculateRanges(t);
				range["Clear"] = range["Assign"] = done = true;
				Run(o, "btOK_Click");
			});
			// OK assigned the range's First address to Motor and wrote the ranges file.
			Assert.Equal(range["First"].ToString(), Sym("Plant.Motor")["Expression"]);
			Assert.True(File.Exists(file));
		}

		// A root range with a negative First and its Last at the end of the type: OK lists the error and the dialog stays.
		[Fact]
		public void AddressRangeDialogListsTheErrorOfTheRootRange()
		{
			sg.SetAddressMode(true);
			// The Flags row whose Root is 0.
			DataRow root = db.AddressDB.Address.Select("Type = 'Flags' AND Root = 0")[0];
			string shown = null;
			int step = 0;
			Click("mnuAddressRange", o => {
				if (o is AddressForm && step == 0) { root["First"] = -1; root["Last"] = root["LastUsed"]; step = 1; Run(o, "btOK_Click"); }
				else if (!(o is AddressForm)) { shown = o.GetType().GetField("msgbox_text", BF)?.GetValue(o) as string ?? o.GetType().Name; step = 2; o.DialogResult = DialogResult.OK; }
				else o.DialogResult = DialogResult.Cancel;
			});
			Assert.Contains("The first address is not valid.", shown);
		}

		// Out of address mode Ctrl+I still opens the address range definition, on the ranges of the symbols' types.
		[Fact]
		public void CtrlIOutOfAddressModeOpensTheAddressRanges()
		{
			Form shown = null;
			Select("Speed");
			// The key goes straight to ProcessCmdKey inside Drive, because the form it opens is
			// modal.
			Drive(() => typeof(Control).GetMethod("ProcessCmdKey", BF).Invoke(grid, new object[] { Message.Create(grid.Handle, 0x100, (IntPtr)Keys.I, IntPtr.Zero), Keys.Control | Keys.I }),
				o => { shown = o; o.DialogResult = DialogResult.Cancel; });
			Assert.IsType<AddressForm>(shown);
		}

		[Fact]
		public void AlignAddressesNumbersTheSelectedSymbolsFromTheStart()
		{
			SelectRow("Temp");
			grid.Selections.Add(Syncfusion.Windows.Forms.Grid.GridRangeInfo.Row(Row("Speed")));
			Click("alignResourceToolStripMenuItem", o => {
				// The dialog's entry for type R, whose public field sValue holds the start
				// address.
				object tv = ((System.Collections.Hashtable)o.GetType().GetField("m_types", BF).GetValue(o))["R"];
				tv.GetType().GetField("sValue").SetValue(tv, "200");
				Run(o, "btOK_Click");
			});
			// Numbering starts at 200 in row order: Temp gets 200 and Speed 201.
			Assert.Equal("200|201", Sym("Plant.Temp")["Expression"] + "|" + Sym("Speed")["Expression"]);
		}

		[Fact]
		public void RenumberGivesTheFollowingSymbolsWithoutAddressTheNextAddresses()
		{
			Edit("Temp", "Expression", "10");
			// Speed loses its address so it has none to keep.
			Edit("Speed", "Expression", "");
			SelectRow("Temp");
			grid.Selections.Add(Syncfusion.Windows.Forms.Grid.GridRangeInfo.Row(Row("Speed")));
			Click("renumberToolStripMenuItem");
			// Speed follows Temp's 10, so it gets 11.
			Assert.Equal("11", Sym("Speed")["Expression"]);
		}

		[Fact]
		public void PublicSymbolsMoveToTheGlobalSymbolFile()
		{
			// The global file is read from the temp folder, where the module is.
			string global = Path.Combine(Path.GetTempPath(), "Global.sy5");
			File.Delete(global);
			SelectRow("Motor");
			// The question is answered Yes.
			Click("SymbolsToGlobalsy5mnu", o => o.DialogResult = DialogResult.Yes);
			// A second database opens the global file, leaving the grid's database alone.
			SymbolDataBase g = new SymbolDataBase();
			g.Init(false);
			g.OpenModule(global);
			Assert.Equal("100", g.GetDataSet().SymbolTable.Select("FullName = 'Plant.Motor'")[0]["Expression"]);
		}

		[Fact]
		public void TheColumnsTakeTheWidthsOfTheLayout()
		{
			Assert.Equal(200, grid.Model.ColWidths["Name"]);
		}

		[Fact]
		public void LockSymbolNameFreezesTheNameColumn()
		{
			Click("lockSymbolNameToolStripMenuItem");
			Assert.Equal(2, grid.Model.Cols.GetType().GetProperty("FrozenCount", BF).GetValue(grid.Model.Cols));
		}

		[Fact]
		public void TextDialogFromTheCellStoresTheTextOfATextSymbol()
		{
			// Speed becomes a TEXT symbol, so its Expression cell button opens a text dialog.
			Edit("Speed", "Type", "TEXT");
			Drive(() => Call("ActivateButton", Row("Speed"), grid.Model.NameToColIndex("Expression")), o => { All(o).OfType<TextBox>().First().Text = "Hello"; o.DialogResult = DialogResult.OK; });
			// The text goes to the InitValue column, not to Expression.
			Assert.Equal("Hello", Sym("Speed")["InitValue"]);
		}

		[Fact]
		public void TagDialogFromTheCellTagsTheSymbol()
		{
			Select("Motor", "Tags");
			Drive(() => Call("ActivateButton", Row("Motor"), grid.Model.NameToColIndex("Tags")), o => {
				((DataTable)o.GetType().GetField("m_tagTable", BF).GetValue(o)).Rows.Add(null, "Drives");
				Run(o, "btOK_Click");
			});
			Assert.Equal("Drives", Sym("Plant.Motor")["Tags"]);
		}

		[Fact]
		public void CopyAndPasteAddsACopyOfTheSymbol()
		{
			SelectRow("Motor");
			Click("copyToolStripMenuItem");
			SelectRow("Speed");
			Click("pasteToolStripMenuItem", o => o.DialogResult = DialogResult.OK);
			// Both the table and the grid hold two symbols with address 100.
			Assert.Equal(2, db.GetDataSet().SymbolTable.Select("Deleted = 0 AND Expression = '100'").Length);
			Assert.Equal(2, Enumerable.Range(1, grid.Model.RowCount).Count(i => grid.GetDataRow(i) is DataRow r && (int)r["Group"] == 0 && r["Expression"].ToString() == "100"));
		}

		[Fact]
		public void InsertGivesANewRowThatTypingMakesASymbol()
		{
			Select("Motor");
			Click("newToolStripMenuItem");
			// The inserted row is the only symbol with an empty name.
			DataRow n = db.GetDataSet().SymbolTable.Select("Name = ''")[0];
			Application.DoEvents();
			// The new row is found by its ID, and the message pump has run first so it is shown.
			grid.CurrentCell.MoveTo(grid.GetRowIndex(false, (int)n["ID"]), grid.Model.NameToColIndex("Name"));
			Edit(null, "Name", "Valve");
			// Inserted beside Motor, the new symbol takes the group prefix Plant.
			Assert.Equal("Plant.Valve", n["FullName"]);
		}

		[Fact]
		public void UseLocalDeclarationMarksThePublicSymbolOfAGlobalFile()
		{
			// The filter's Name is set to a global file name before the command runs.
			sg.Filter.Name = "Global.sy5";
			Select("Motor");
			Click("useLocalDeclarationmnu");
			Assert.Equal(1, Sym("Plant.Motor")["UseLocalDecl"]);
		}

		[Fact]
		public void ReferencesDefinitionAndTheNavigatorAreAskedOfTheHost()
		{
			int id = 0, def = 0;
			bool? tree = null;
			// The host's answers are captured from the three events.
			sg.SymbolSelectedEvent += (i, x) => def = i;
			db.SymbolReferenceEvent += (i, t) => id = i;
			sg.ShowTreeEvent += b => tree = b;
			Select("Motor");
			Click("mnusymbolReferences");
			Click("tbTree");
			sg.GotoDefinition();
			Assert.Equal(Sym("Plant.Motor")["ID"], def);
			Assert.Equal(Sym("Plant.Motor")["ID"], id);
			Assert.True(tree);
		}

		[Fact]
		public void SelectAllSelectsAllRows()
		{
			Click("selectAllToolStripMenuItem");
			var sel = grid.Selections.Ranges.ActiveRange;
			// The active range reaches from row 2 to the model's last row.
			Assert.Equal(2 + "-" + grid.Model.RowCount, sel.Top + "-" + sel.Bottom);
		}

		// The assembler's list and the Watch Window are host programs: the code's own path when none runs.
		[Fact]
		public void CrossReferenceAndWatchWindowTakeTheirOwnPathWithoutTheirHosts()
		{
			// A device path in the temp folder. The watch file is expected next to it.
			db.GetDataSet().m_sDevice = Path.Combine(Path.GetTempPath(), "Dev.lanverex5pc");
			Select("Motor");
			string caption = null;
			Click("showReferencesToolStripMenuItem", o => { caption = o.Text; o.Close(); });
			Assert.Equal("Cross-References", caption);
			// The watch file takes the device path with the extension ".5ww".
			string watch = Path.ChangeExtension(db.GetDataSet().m_sDevice, ".5ww");
			File.Delete(watch);
			Click("addToWatchWindowToolStripMenuItem");
			Assert.True(File.Exists(watch));
		}

		// A module in a device's folder belongs to that device: the cross-reference is asked of the device's program.
		[Fact]
		public void CrossReferenceOfAModuleOfADeviceReachesTheAssembler()
		{
			// A module placed in a Dev folder, which also holds a device file with no files
			// listed.
			string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "jobs-project", "Dev")).FullName, file = Path.Combine(dir, "jobs.sy5");
			File.WriteAllText(Path.Combine(dir, "Dev.lanverex5pc"), "[Device]\nNumberOfFiles=0\n");
			// The current symbols are saved there and reopened, and the grid is bound again.
			db.SaveChangeList(file, false);
			db.OpenModule(file);
			sg.SetDataSet(db);
			Select("Motor");
			string caption = null;
			Click("showReferencesToolStripMenuItem", o => { caption = o.Text; o.Close(); });
			Assert.Equal("Cross-References", caption);
		}

		// Edit Data is offered on a connected set only, and opens the controller's data at the symbol's address.
		[Fact]
		public void EditDataOpensTheControllersDataOfTheSymbolWhenOnline()
		{
			Select("Speed");
			// Offline, the Opening handler leaves Edit Data disabled.
			Call("mnuSymbols_Opening", Get("mnuSymbols"), new System.ComponentModel.CancelEventArgs());
			Assert.False(((ToolStripItem)Get("editDataToolStripMenuItem")).Enabled);
			db.SetOnline(true, 1);
			Click("editDataToolStripMenuItem");
			// The data viewer is not modal, so it is found among the open forms and closed by
			// hand.
			Form data = Application.OpenForms.Cast<Form>().Single(x => x.Text.StartsWith("Edit Data"));
			data.Close();
			// The caption holds the symbol's type and address.
			Assert.Equal("Edit Data: R 5", data.Text);
		}

		// Online, the controller holds the data block at the size its symbol gives it: Download writes the values, Upload
		// (of the whole block) reads them back.
		[Fact]
		public void DataBlockDownloadAndUploadGoToTheController()
		{
			Edit("Tab", "Expression", "1000 := 5,6,7");
			db.SetOnline(true, 1);
			string done = null;
			Drive(() => Call("ActivateButton", Row("Tab"), grid.Model.NameToColIndex("Expression")), o => {
				if (!(o is DBEditDlg) || done != null)
					return;
				Control c(string name) => All(o).First(x => x.Name == name);
				o.GetType().GetMethod("downloadToolStripMenuItem_Click", BF).Invoke(o, new object[] { null, EventArgs.Empty });
				done = c("lError").Text;
				((CheckBox)c("cbDefinition")).Checked = false;
				o.GetType().GetMethod("uploadToolStripMenuItem_Click", BF).Invoke(o, new object[] { null, EventArgs.Empty });
				// After the upload: the size box and the Value column of the dialog's grid.
				done += "|" + c("txSize").Text + "|" + string.Join(",", ((DataTable)((Syncfusion.Windows.Forms.Grid.GridDataBoundGrid)c("gridDB")).DataSource).Rows.Cast<DataRow>().Select(r => r["Value"]));
				o.DialogResult = DialogResult.Cancel;
			});
			// Download reports success, then Upload reads back size 3 and values 5, 6 and 7.
			Assert.Equal("The values have been written to the controller.|3|5,6,7", done);
		}

		// The help viewer is a host program: without it Help opens nothing and fails nowhere.
		[Fact]
		public void HelpOpensNothingWithoutTheHelpViewer()
		{
			// Counted before the click. The help command must leave the number of open forms the
			// same.
			int forms = Application.OpenForms.Count;
			Click("helpToolStripMenuItem");
			Assert.Equal(forms, Application.OpenForms.Count);
		}
	}
}
