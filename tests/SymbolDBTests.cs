/*
 * Exercises SymbolDataBase directly on its typed Symbols data set, with no grid involved. The
 * tests cover adding symbols with their groups, renames that keep FullName and Name in step,
 * deletes that mark rows, tags kept in step with their text, undo and redo, the address-range
 * layout, search and replace, saving and reopening, error events, and updates by condition. Every
 * test starts from NewDB, so no state is shared between them.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using ElveRo.PG5.SymbolDB;
using ElveRo.PG5.SymbolManager;
using Xunit;

namespace Tests
{
	public class SymbolDBTests
	{
		static SymbolDataBase NewDB()
		{
			SymbolDataBase db = new SymbolDataBase();
			db.Init(true);
			return db;
		}

		static DataRow Find(SymbolDataBase db, string fullName)
		{
			// The name is placed inside quotes in the filter, and the names used here contain
			// none.
			DataRow[] rows = db.GetDataSet().SymbolTable.Select(string.Format("FullName = '{0}'", fullName));
			return rows.Length > 0 ? rows[0] : null;
		}

		[Fact]
		public void AddCreatesGroupsAndRaisesEvents()
		{
			SymbolDataBase db = NewDB();
			List<string> changed = new List<string>();
			bool modified = false;
			db.SymbolChangedEvent += (id, text) => changed.Add(text);
			db.ModifiedEvent += m => modified = m;
			// The dotted name creates the group "Plant.Pumps" and gives the symbol the Name
			// "Motor". The expression "100" gives Address 100.
			db.AddSymbol("Plant.Pumps.Motor", "F", "100", "", "motor on", (int)Symbols.Scopes.GlobalDeclaration, -1, false);
			DataRow r = Find(db, "Plant.Pumps.Motor");
			Assert.NotNull(r);
			Assert.Equal("Motor", r["Name"]);
			Assert.Equal(100, r["Address"]);
			Assert.Equal("Plant.Pumps", db.GetDataSet().GroupTable.FindByID((int)r["GroupID"])["FullName"]);
			Assert.Contains("Plant.Pumps.Motor", changed);
			Assert.True(modified && db.IsModified());
			Assert.Equal(1, db.GetSymbolCount());
		}

		[Fact]
		public void RenameOfSymbolAndGroupUpdatesFullNames()
		{
			SymbolDataBase db = NewDB();
			db.AddSymbol("Plant.Motor", "F", "", "", "", 3, -1, false);
			DataRow r = Find(db, "Plant.Motor");
			// Changing Name rewrites FullName. Renaming the group then changes the FullName of its
			// symbols as well.
			r["Name"] = "Valve";
			Assert.Equal("Plant.Valve", r["FullName"]);
			db.GetDataSet().GroupTable.FindByID((int)r["GroupID"])["Name"] = "Line";
			Assert.Equal("Line.Valve", r["FullName"]);
			DataRow row = r;
			// Setting a new FullName moves the symbol to the group "Other.Sub" and sets Name to
			// the last part, "Valve2".
			db.SetRowField(db.GetDataSet(), db.GetDataSet().SymbolTable, ref row, "Other.Sub.Valve2", "FullName");
			Assert.Equal("Other.Sub.Valve2", r["FullName"]);
			Assert.Equal("Valve2", r["Name"]);
		}

		[Fact]
		public void DeleteByConditionMarksDeletedAndDropsEmptyGroups()
		{
			SymbolDataBase db = NewDB();
			db.AddSymbol("A.Flag1", "F", "1", "", "", 3, -1, false);
			db.AddSymbol("A.Reg1", "R", "1", "", "", 3, -1, false);
			db.AddSymbol("B.Flag2", "F", "2", "", "", 3, -1, false);
			// Both flag symbols are deleted. Their rows stay with Deleted set to 1, and the count
			// drops to 1.
			Assert.Equal(2, db.Delete("Type = 'F'"));
			Assert.Equal(1, db.GetSymbolCount());
			Assert.Equal(1, (int)Find(db, "A.Flag1")["Deleted"]);
			// Deleting the last symbol of group A also marks A as deleted. B lost its only symbol
			// above, so DeleteEmptyGroup succeeds.
			Assert.Equal(1, db.DeleteSymbolWithGroup("Name = 'Reg1'"));
			Assert.Equal(1, (int)db.GetDataSet().GroupTable.Select("FullName = 'A'")[0]["Deleted"]);
			Assert.True(db.DeleteEmptyGroup("B"));
		}

		[Fact]
		public void TagsFollowTheTagsTextAndTheTagLinks()
		{
			SymbolDataBase db = NewDB();
			Symbols ds = db.GetDataSet();
			db.AddSymbol("Motor", "F", "", "Drive,Alarm", "", 3, -1, false);
			DataRow r = Find(db, "Motor");
			// The Tags text "Drive,Alarm" produces two TagList rows. Linking, renaming and
			// removing tags then rewrite that text.
			Assert.Equal(2, ds.TagListTable.Select("SymbolID = " + r["ID"]).Length);
			int tag = db.AddTag("Service", "Service", false);
			Assert.True(db.AddSymbolToTagGroup((int)r["ID"], tag));
			Assert.Equal("Drive,Alarm,Service", r["Tags"]);
			ds.TagTable.FindByID(tag)["Name"] = "Maintenance";
			Assert.Equal("Drive,Alarm,Maintenance", r["Tags"]);
			Assert.True(db.RemoveSymbolTags((int)r["ID"]));
			Assert.Equal("", r["Tags"]);
		}

		[Fact]
		public void UndoAndRedoRevertAndRepeatOneStep()
		{
			SymbolDataBase db = NewDB();
			Symbols ds = db.GetDataSet();
			db.AddSymbol("Motor", "F", "1", "", "", 3, -1, false);
			// The undo step starts after the first add, so undo reverts the comment edit and the
			// second add but keeps Motor.
			ds.SetUndoStep(UndoStep.EditSymbol);
			DataRow r = Find(db, "Motor");
			r["Comment"] = "changed";
			db.AddSymbol("Grp.Valve", "F", "2", "", "", 3, -1, false);
			ds.UndoRedo(true);
			Assert.Equal("", r["Comment"]);
			Assert.Null(Find(db, "Grp.Valve"));
			Assert.True(ds.HasRedo());
			// For redo, the change recorded on Motor is in the Comment column.
			Assert.Equal("Comment", ds.GetSymbolChangeColumn((int)r["ID"], false));
			ds.UndoRedo(false);
			Assert.Equal("changed", r["Comment"]);
			Assert.NotNull(Find(db, "Grp.Valve"));
			// After the one redo there is nothing left to redo.
			Assert.False(ds.HasRedo());
		}

		[Fact]
		public void AddressRangesAreLaidOutAndHandedOut()
		{
			SymbolDataBase db = NewDB();
			db.AddSymbol("Line.Used", "F", "10", "", "", 3, -1, false);
			db.AddSymbol("Line.Free", "F", "", "", "", 3, -1, false);
			Assert.False(db.InitAddressRangeDefinition());
			AddressDB adr = db.AddressDB;
			DataRow root = adr.Address.Select("Type = 'Flags' AND Root = 0")[0];
			// With the root flag range starting at 100, recalculating gives "Line" the range 100
			// to 115. This makes 100 the dynamic start for F, and it is the address given to
			// "Line.Free".
			root["First"] = 100;
			adr.CalculateRanges("Flags");
			DataRow sub = adr.Address.Select("Type = 'Flags' AND Name = 'Line'")[0];
			Assert.Equal(100, sub["First"]);
			Assert.Equal(115, sub["Last"]);
			Assert.Equal(100, db.GetDynamicRangeStart("F"));
			int a = 0;
			string s = null;
			Assert.True(db.CreateAddressDefinition(Find(db, "Line.Free"), ref a, ref s));
			Assert.Equal(100, a);
			db.CheckSymbolRanges();
			// Exactly one range error with ID 6600 is reported after the check.
			Assert.Single(db.GetDataSet().SymbolErrorTable.Select("ErrorID = 6600"));
		}

		[Fact]
		public void SearchAndReplaceWithWildcardsCaseAndWholeWords()
		{
			// The third argument makes the match ignore case and the fourth requires whole words:
			// "Motor" fails on "Motor1", while "Motor?" matches it.
			Assert.True(new SearchClass("mot*", "", true, false).CheckStr("Pump.Motor1"));
			Assert.False(new SearchClass("mot*", "", false, false).CheckStr("Pump.Motor1"));
			Assert.False(new SearchClass("Motor", "", false, true).CheckStr("Motor1"));
			Assert.True(new SearchClass("Motor?", "", false, true).CheckStr("Motor1 on"));
			// Only the matched text is replaced, so "Motor1" becomes "Valve1".
			Assert.Equal("Valve1 Valve2", new SearchClass("Motor", "Valve", false, false).ReplaceString("Motor1 Motor2"));
		}

		[Fact]
		public void SaveAndOpenRoundTrip()
		{
			string file = Path.Combine(Path.GetTempPath(), "symdb" + Guid.NewGuid().ToString("N") + ".sy5");
			SymbolDataBase db = NewDB();
			db.AddSymbol("Plant.Motor", "DB", "1000 [3]", "Drive", "three values", 1, -1, false);
			int id = (int)Find(db, "Plant.Motor")["ID"];
			db.AddDBElement(id, "", 0, "first", "7", "");
			// Saving clears the modified flag. After reopening, the data base is again unmodified
			// and the DB element returns as a tab-separated line.
			db.SaveChangeList(file, false);
			Assert.False(db.IsModified());
			SymbolDataBase db2 = NewDB();
			Assert.True(db2.OpenModule(file));
			File.Delete(file);
			DataRow r = Find(db2, "Plant.Motor");
			Assert.Equal("1000 [3]", r["Expression"]);
			Assert.Equal("Drive", r["Tags"]);
			Assert.Equal(1, r["ScopeID"]);
			Assert.Contains("\t7\tfirst\t", db2.GetDBItems("SymbolID = " + id, "Index ASC"));
			Assert.False(db2.IsModified());
			db2.AddSymbol("Valve", "F", "", "", "", 3, -1, false);
			// A symbol added after opening gets a higher ID than any loaded symbol, so IDs do not
			// clash.
			Assert.True((int)Find(db2, "Valve")["ID"] > id);
		}

		[Fact]
		public void ErrorsRaiseEventsAndGoAwayWhenFixed()
		{
			SymbolDataBase db = NewDB();
			Symbols ds = db.GetDataSet();
			List<string> shown = new List<string>(), deleted = new List<string>();
			db.ShowErrorMsgEvent += (key, text) => shown.Add(key + ":" + text);
			db.DeleteErrorMsgEvent += key => deleted.Add(key);
			// The syntax check is enabled before the adds, so the second "Motor" is flagged as a
			// fatal error keyed by its ID.
			db.EnableSyntaxCheck(true);
			db.AddSymbol("Motor", "F", "1", "", "", 3, -1, false);
			db.AddSymbol("Motor", "F", "2", "", "", 3, -1, false);
			int id = (int)ds.SymbolTable.Select("Expression = '2'")[0]["ID"];
			Assert.True(db.SymbolHasFatalError(id));
			Assert.Contains(shown, s => s.StartsWith(id + ":") && s.Contains("Motor"));
			// Renaming the duplicate clears every error, and DeleteErrorMsgEvent fires with its ID
			// as the key.
			ds.SymbolTable.FindByID(id)["Name"] = "Motor2";
			Assert.False(db.HasErrors());
			Assert.Contains(id.ToString(), deleted);
			// An error that belongs to no symbol uses the key 0.
			db.AddSymbolError(0, "file.sy5", "cannot read", 6403);
			Assert.Contains("0:cannot read", shown);
		}

		[Fact]
		public void UpdateByConditionAndDataBlockItems()
		{
			SymbolDataBase db = NewDB();
			// No row matches, so the update adds one. A doubled quote inside the quotes stands for
			// a single quote.
			Assert.Equal(1, db.Update("Name = 'Speed'", "Name='Speed', Type='R', Expression='20', Comment='it''s fast'"));
			DataRow r = Find(db, "Speed");
			Assert.Equal("it's fast", r["Comment"]);
			// Changing only the Expression also recomputes Address, from 20 to 21.
			Assert.Equal(1, db.Update("Name = 'Speed'", "Expression='21'"));
			Assert.Equal(21, r["Address"]);
			int item = db.AddDBItem(string.Format("SymbolID={0}, Index=0, InitValue='5', Comment='a'", r["ID"]));
			Assert.True(item > 0);
			string line = db.GetDBItems("SymbolID = " + r["ID"], "");
			Assert.Equal(1, db.DeleteDBItem("SymbolID = " + r["ID"]));
			// The line from GetDBItems is parsed back through the items format string and added
			// again after the delete, and the initial value survives.
			db.AddDBItem(SymbolDataBase.SCreateFormattedString(SymbolDataBase.GetDBItemsFormatString(), line));
			Assert.Equal("5", db.GetDataSet().DBElementTable.Select("SymbolID = " + r["ID"])[0]["InitValue"]);
		}
	}
}
