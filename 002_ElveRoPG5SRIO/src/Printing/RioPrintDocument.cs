/*
 * Builds the body of a printed report on the station network: SetupBody resets the fonts, the
 * element list and the header fields, then appends one PrintElementTable to BodyElements for each
 * section the print settings enable. Each section reads Program.Network directly; the station and
 * module helpers add a full-width heading row for each module, followed by one row per symbol. The
 * two bold fonts and the _sb buffer are created in SetupBody, so the section methods rely on it
 * running first. When ColorOddRows is set, every other data row gets a light gray background,
 * driven by a row counter. That counter restarts for each table, except in master symbols where it
 * restarts for each module.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using ElveRo.PG5.Printing;

namespace ElveRo.PG5.SRIO.Printing {

	internal class RioPrintDocument : PrintDocument {

		/// <summary>
		/// Casts the base class's settings to the RIO-specific type, so the base must hold a
		/// RioSpecificPrintSettings or every access throws an InvalidCastException.
		/// </summary>
		protected RioSpecificPrintSettings SpecificPrintSettings { get { return ((RioSpecificPrintSettings)base.SpecificPrintSettings); } }

		#region Variables

		/// <summary>
		/// Buffer that receives the registered user name. It is created once, with a capacity of
		/// 1024, and reused on later setups.
		/// </summary>
		private System.Text.StringBuilder _sb;

		/// <summary>
		/// Bold fonts derived from the settings font: the title is 4 points larger and the subtitle
		/// 1 point larger, so a 10 pt base gives 14 pt titles and 11 pt headings.
		/// </summary>
		private System.Drawing.Font _titleFont;
		private System.Drawing.Font _subtitleFont;

		#endregion

		/// <summary>
		/// Fills the header information from the global paths. The project and CPU names drop their
		/// extension, while the network file name keeps it.
		/// </summary>
		private void GetPrintInfo() {
			PrintInformation.ProjectName = System.IO.Path.GetFileNameWithoutExtension(Program.sProjectPath);
			PrintInformation.CpuName = System.IO.Path.GetFileNameWithoutExtension(Program.sMasterPath);
			PrintInformation.FileName = System.IO.Path.GetFileName(Program.Network.FilePath);

			// The buffer's content is used only when the native call reports success; otherwise a
			// fixed label takes its place.
			PrintInformation.UserName = LanverexLib.SPGGetRegisteredUserName(_sb) ? _sb.ToString() : "UNREGISTERED VERSION";
		}

		public override void SetupBody() {
			// The fonts are rebuilt on every setup, so a change to the settings font takes effect
			// on the next print.
			_titleFont = new System.Drawing.Font(SpecificPrintSettings.Font.FontFamily.Name, SpecificPrintSettings.Font.Size + 4, FontStyle.Bold);
			_subtitleFont = new System.Drawing.Font(SpecificPrintSettings.Font.FontFamily.Name, SpecificPrintSettings.Font.Size + 1, FontStyle.Bold);

			// The buffer is only created when missing, so repeated setups reuse the same instance.
			if (_sb == null) {
				_sb = new System.Text.StringBuilder(1024);
			}

			// Clearing an existing list keeps a second setup from appending the sections again
			// after the ones from the previous run.
			if (BodyElements == null) {
				BodyElements = new List<PrintElement>();
			} else {
				BodyElements.Clear();
			}

			GetPrintInfo();

			// The order of these checks fixes the order of the tables in the printout.
			if (SpecificPrintSettings.NetworkSummary) {
				PrintNetworkSummary();
			}
			if (SpecificPrintSettings.MasterDiagnosticFlags) {
				PrintMasterDiagnosticFlags();
			}
			if (SpecificPrintSettings.MasterSymbols) {
				PrintMasterSymbols();
			}
			if (SpecificPrintSettings.DataTransferSummary) {
				PrintDataTransferRatesOverview();
			}
			if (SpecificPrintSettings.RIOSymbols) {
				// An empty or null station name prints every station. Otherwise only the named one
				// is printed. If that name is not found, Program.Bug is called and setup stops,
				// but sections added above stay in BodyElements.
				if (string.IsNullOrEmpty(SpecificPrintSettings.sRIOName)) {
					foreach (Network.Station stn in Program.Network.Stations) {
						printStation(stn);
					}
				} else {
					var stn = Program.Network.FindStationName(SpecificPrintSettings.sRIOName);
					if (stn == null) {
						Program.Bug(); return;
					}
					printStation(stn);
				}
			}
		}

		protected void PrintNetworkSummary() {
			var table = new PrintElementTable();

			table.Title = new PrintPrimitiveText("Network Summary\n", _titleFont);

			// Column widths are fractions of the row: 0.3 plus seven columns of 0.1 sum to 1.0.
			var cells = new List<PrimitiveCell>() {
				new PrimitiveCell("Name", 0.3F),
				new PrimitiveCell("IP Address", 0.1F),
				new PrimitiveCell("Type", 0.1F),
				new PrimitiveCell("Program", 0.1F, StringAlignment.Center),
				new PrimitiveCell("Enabled", 0.1F, StringAlignment.Center),
				new PrimitiveCell("RIO #", 0.1F, StringAlignment.Center),
				new PrimitiveCell("RIO ID", 0.1F, StringAlignment.Center),
				new PrimitiveCell("Diag ID", 0.1F, StringAlignment.Center)
			};

			var header = new PrimitiveRow(_subtitleFont, cells);
			header.BackgroundColor = Color.LightGray;
			header.CellBorder = new PrintElementTable.Border(Color.Black, 1);
			table.HeaderRow = header;

			int row_nb = 0;
			foreach (Network.Station stn in Program.Network.Stations) {
				// The last column is looked up from the network by station number rather than read
				// from the station itself.
				cells = new List<PrimitiveCell>() {
					new PrimitiveCell(stn.StationName, 0.3F),
					new PrimitiveCell(stn.Address, 0.1F),
					new PrimitiveCell(stn.DeviceType, 0.1F),
					new PrimitiveCell(stn.HasProgram ? "Yes" : "No", 0.1F, StringAlignment.Center),
					new PrimitiveCell(stn.IsEnabled ? "Yes" : "No", 0.1F, StringAlignment.Center),
					new PrimitiveCell(stn.StationNumber.ToString(), 0.1F, StringAlignment.Center),
					new PrimitiveCell(stn.StationID.ToString(), 0.1F, StringAlignment.Center),
					new PrimitiveCell(Program.Network.GetPeripheralID(stn.StationNumber), 0.1F, StringAlignment.Center)
				};
				var row = new PrimitiveRow(SpecificPrintSettings.Font, cells);

				// Shading is applied when the counter is even, which is the 1st, 3rd and 5th data
				// row. For example, counter 0 is shaded, 1 is plain and 2 is shaded.
				if (row_nb % 2 == 0 && SpecificPrintSettings.ColorOddRows) {
					var colConverter = new ColorConverter();
					row.BackgroundColor = (Color)colConverter.ConvertFromString("#FFEEEEEE");
				}
				if (SpecificPrintSettings.ShowCellBorders) {
					row.CellBorder = new PrintElementTable.Border(Color.Black, 1);
				}
				table.AddPrimitive(row);

				row_nb++;
			}

			BodyElements.Add(table);
		}

		protected void PrintMasterDiagnosticFlags() {
			// MarginTop of 30 separates this table from the one above it. The first section,
			// Network Summary, has no top margin.
			var table = new PrintElementTable();
			table.MarginTop = 30;
			table.Title = new PrintPrimitiveText("Manager Diagnostic Flags\n", _titleFont);

			//Add header
			var cells = new List<PrimitiveCell>() {
				new PrimitiveCell("Symbol", 0.3F),
				new PrimitiveCell("Type", 0.1F, StringAlignment.Center),
				new PrimitiveCell("Adds", 0.3F),
				new PrimitiveCell("Comment", 0.3F),
			};

			var header = new PrimitiveRow(_subtitleFont, cells);
			header.BackgroundColor = Color.LightGray;
			header.CellBorder = new PrintElementTable.Border(Color.Black, 1);
			table.HeaderRow = header;

			int row_nb = 0;

			// Reuses the media-mapping view's own tree builder to get the diagnostic flag rows,
			// attaching them under a throwaway root node.
			var node = new TreeListView.Node("");
			Program.MainForm.MediaMappingView.AddMasterDiagnosticFlags(node, Program.Network.sDiagFlagAdds, Program.Network.DiagFlagCount);
			// Requires the builder to have added at least one child under the root; the flag
			// entries are that child's children.
			node = node.ChildNodes[0];

			for (int i = 0; i < node.ChildNodes.Count; i++) {
				TreeListView.Node nChild = node.ChildNodes[i];

				// Entries with an empty symbol cell are skipped and do not advance the counter, so
				// shading keeps alternating among the printed rows.
				if (nChild.Cells[1].Text.Length != 0) {
					_sb.Length = 0;

					cells = new List<PrimitiveCell>() {
						new PrimitiveCell(nChild.Cells[1].Text, 0.3F),
						new PrimitiveCell(nChild.Cells[2].Text, 0.1F, StringAlignment.Center),
						new PrimitiveCell(nChild.Cells[3].Text, 0.3F),
						new PrimitiveCell(nChild.Cells[4].Text, 0.3F)
					};
					var row = new PrimitiveRow(SpecificPrintSettings.Font, cells);

					if (row_nb % 2 == 0 && SpecificPrintSettings.ColorOddRows) {
						var colConverter = new ColorConverter();
						row.BackgroundColor = (Color)colConverter.ConvertFromString("#FFEEEEEE");
					}
					if (SpecificPrintSettings.ShowCellBorders) {
						row.CellBorder = new PrintElementTable.Border(Color.Black, 1);
					}
					table.AddPrimitive(row);

					row_nb++;
				}
			}
			BodyElements.Add(table);
		}

		protected void PrintMasterSymbols() {
			var table = new PrintElementTable();
			table.MarginTop = 30;

			//Add header
			var cells = new List<PrimitiveCell>() {
				new PrimitiveCell("Symbol", 0.3F),
				new PrimitiveCell("Type", 0.1F, StringAlignment.Center),
				new PrimitiveCell("Adds", 0.3F),
				new PrimitiveCell("Comment", 0.3F),
			};

			var header = new PrimitiveRow(_subtitleFont, cells);
			header.BackgroundColor = Color.LightGray;
			header.CellBorder = new PrintElementTable.Border(Color.Black, 1);
			table.HeaderRow = header;

			table.Title = new PrintPrimitiveText("Manager Symbols\n", _titleFont);

			// Loop through all stations and print the symbols
			foreach (Network.Station stn in Program.Network.Stations) {
				// Each station contributes its regular modules first, then its data-transfer
				// modules, and each module is printed by printModule into the same table.
				foreach (Network.Module mod in stn.Modules) {
					printModule(table, mod);
				}
				if (stn.DataTransfers != null) {
					foreach (Network.Module mod in stn.DataTransfers) {
						printModule(table, mod);
					}
				}
			}

			BodyElements.Add(table);
		}

		/// <summary>
		/// Adds a bordered full-width heading row with the module's text, then one row per symbol
		/// showing the master-side name, address and comment.
		/// </summary>
		protected void printModule(PrintElementTable table, Network.Module mod) {
			var modName = MediaMappingView2.GetModuleText(mod);

			var row = new PrimitiveRow(_subtitleFont, new List<PrimitiveCell> { new PrimitiveCell(modName, 1, _subtitleFont) });
			row.Border = new PrintElementTable.Border(Color.Black, 1);
			table.AddPrimitive(row);

			// The counter is local, so shading restarts at the first symbol under each module
			// heading.
			int row_nb = 0;

			foreach (Network.Symbol s in mod.Symbols) {
				// Base symbols show their media count after the type: a type shown as X with 4
				// media becomes "X [4]".
				var cells = new List<PrimitiveCell>() {
					new PrimitiveCell(s.MasterName, 0.3F),
					new PrimitiveCell(s.Type + (s.IsBaseSymbol ? string.Format(" [{0}]", s.NumberOfMedia) : ""), 0.1F, StringAlignment.Center),
					new PrimitiveCell(s.MasterAddress, 0.3F),
					new PrimitiveCell(!string.IsNullOrEmpty(s.MasterComment) ? s.MasterComment : "", 0.3F)
				};
				var r = new PrimitiveRow(SpecificPrintSettings.Font, cells);

				if (row_nb % 2 == 0 && SpecificPrintSettings.ColorOddRows) {
					var colConverter = new ColorConverter();
					r.BackgroundColor = (Color)colConverter.ConvertFromString("#FFEEEEEE");
				}
				if (SpecificPrintSettings.ShowCellBorders) {
					r.CellBorder = new PrintElementTable.Border(Color.Black, 1);
				}
				table.AddPrimitive(r);

				row_nb++;
			}
		}

		protected void PrintDataTransferRatesOverview() {
			var table = new PrintElementTable();
			table.MarginTop = 30;

			//Add header
			var cells = new List<PrimitiveCell>() {
				new PrimitiveCell("RIO Name", 0.2F),
				new PrimitiveCell("Slot", 0.3F),
				new PrimitiveCell("Master Symbol", 0.3F),
				new PrimitiveCell("Rate", 0.1F),
				new PrimitiveCell("ID", 0.1F, StringAlignment.Center)
			};
			var header = new PrimitiveRow(_subtitleFont, cells);
			header.BackgroundColor = Color.LightGray;
			header.CellBorder = new PrintElementTable.Border(Color.Black, 1);
			table.HeaderRow = header;

			table.Title = new PrintPrimitiveText("Transfer Rates Overview\n", _titleFont);

			int row_nb = 0;

			foreach (var stn in Program.Network.Stations) {
				// Aggregate threads the running counter through every module and data transfer, so
				// shading continues across stations. For example, if station A yields 3 rows,
				// station B starts at 3 and its first row is plain.
				row_nb = stn.Modules.Aggregate(row_nb, (int current, Network.Module mod) => printTransferRateOverview(table, stn, mod, current));
				if (stn.DataTransfers != null) {
					row_nb = stn.DataTransfers.Aggregate(row_nb, (int current, Network.Module mod) => printTransferRateOverview(table, stn, mod, current));
				}
			}

			BodyElements.Add(table);
		}

		/// <summary>
		/// Adds one row for each base symbol in the module and returns the counter advanced by the
		/// number of rows added; other symbols produce nothing.
		/// </summary>
		protected int printTransferRateOverview(PrintElementTable table, Network.Station station, Network.Module module, int rowNb) {
			foreach (Network.Symbol sym in module.Symbols) {
				if (sym.IsBaseSymbol) {
					var slotString = "";
					// A slot of 0 or more is printed as "Slot n: description", and -1 marks a
					// data-transfer array. Any other negative value leaves the cell blank.
					if (module.SlotNumber >= 0) {
						slotString = string.Format("Slot {0}: {1}", module.SlotNumber, module.ModuleDesc);
					} else if (module.SlotNumber == -1) {
						slotString = "Data Transfer Array";
					}

					var cells = new List<PrimitiveCell>();
					cells.Add(new PrimitiveCell(station.StationName, 0.2F));
					cells.Add(new PrimitiveCell(slotString, 0.3F));
					cells.Add(new PrimitiveCell(sym.MasterName, 0.3F));
					// The rate is shown right-aligned with an "ms" suffix, so 100 prints as
					// "100ms".
					cells.Add(new PrimitiveCell(string.Format("{0}ms", sym.TransferRate), 0.1F, StringAlignment.Far));
					cells.Add(new PrimitiveCell(sym.TransferID.ToString(), 0.1F, StringAlignment.Center));

					var row = new PrimitiveRow(SpecificPrintSettings.Font, cells);
					if (rowNb % 2 == 0 && SpecificPrintSettings.ColorOddRows) {
						var colConverter = new ColorConverter();
						row.BackgroundColor = (Color)colConverter.ConvertFromString("#FFEEEEEE");
					}
					if (SpecificPrintSettings.ShowCellBorders) {
						row.CellBorder = new PrintElementTable.Border(Color.Black, 1);
					}
					table.AddPrimitive(row);

					rowNb++;
				}
			}

			return rowNb;
		}

		protected void printStation(Network.Station stn) {
			// A station without a program contributes no table at all, not even a title.
			if (!stn.HasProgram) {
				// Don't print symbols for stations that don't have a program
				return;
			}

			var table = new PrintElementTable();
			table.MarginTop = 30;

			var desc = string.Format("{0}, {1}\n", stn.StationName, stn.DeviceType);
			// A non-empty description is appended after a blank line, with trailing whitespace
			// trimmed so the title does not end in extra space.
			if (!string.IsNullOrEmpty(stn.Description))
				desc = string.Format("{0}\nDescription: {1}\n", desc, stn.Description.TrimEnd());
			table.Title = new PrintPrimitiveText(desc, _titleFont);

			// A single counter spans all modules and data transfers of the station, so shading
			// does not restart under each module heading.
			int row_nb = 0;
			foreach (Network.Module mod in stn.Modules) {
				var modName = MediaMappingView2.GetModuleText(mod);
				var row = new PrimitiveRow(_subtitleFont, new List<PrimitiveCell> { new PrimitiveCell(modName, 1, _subtitleFont) });
				row.Border = new PrintElementTable.Border(Color.Black, 1);
				table.AddPrimitive(row);

				foreach (Network.Symbol sym in mod.Symbols) {
					var cells = new List<PrimitiveCell>() {
						new PrimitiveCell(sym.SlaveName, 0.3F),
						new PrimitiveCell(sym.Type + (sym.IsBaseSymbol ? string.Format(" [{0}]", sym.NumberOfMedia) : ""), 0.1F, StringAlignment.Center),
						new PrimitiveCell(sym.SlaveAddress, 0.3F),
						new PrimitiveCell(sym.SlaveComment, 0.3F)
					};
					var r = new PrimitiveRow(SpecificPrintSettings.Font, cells);

					if (row_nb % 2 == 0 && SpecificPrintSettings.ColorOddRows) {
						var colConverter = new ColorConverter();
						r.BackgroundColor = (Color)colConverter.ConvertFromString("#FFEEEEEE");
					}
					if (SpecificPrintSettings.ShowCellBorders) {
						r.CellBorder = new PrintElementTable.Border(Color.Black, 1);
					}
					table.AddPrimitive(r);

					row_nb = row_nb + 1;
				}
			}

			if (stn.DataTransfers != null && stn.DataTransfers.Count != 0) {
				foreach (Network.Module mod in stn.DataTransfers) {
					var modName = MediaMappingView2.GetModuleText(mod);
					var row = new PrimitiveRow(_subtitleFont, new List<PrimitiveCell> { new PrimitiveCell(modName, 1, _subtitleFont) });
					row.Border = new PrintElementTable.Border(Color.Black, 1);
					table.AddPrimitive(row);

					foreach (Network.Symbol sym in mod.Symbols) {
						var cells = new List<PrimitiveCell>() {
							new PrimitiveCell(sym.SlaveName, 0.3F),
							new PrimitiveCell(sym.Type + (sym.IsBaseSymbol ? string.Format(" [{0}]", sym.NumberOfMedia) : ""), 0.1F),
							new PrimitiveCell(sym.SlaveAddress, 0.3F),
							new PrimitiveCell(sym.SlaveComment, 0.3F)
						};
						var r = new PrimitiveRow(SpecificPrintSettings.Font, cells);

						if (row_nb % 2 == 0 && SpecificPrintSettings.ColorOddRows) {
							var colConverter = new ColorConverter();
							r.BackgroundColor = (Color)colConverter.ConvertFromString("#FFEEEEEE");
						}
						if (SpecificPrintSettings.ShowCellBorders) {
							r.CellBorder = new PrintElementTable.Border(Color.Black, 1);
						}
						table.AddPrimitive(r);

						row_nb = row_nb + 1;
					}
				}
			}

			// When the station has neither modules nor data transfers, a placeholder row is added
			// so the table is not printed as a bare title.
			if (stn.Modules.Count == 0 && (stn.DataTransfers == null || stn.DataTransfers.Count == 0)) {
				var row = new PrimitiveRow(_subtitleFont, new List<PrimitiveCell> { new PrimitiveCell("<no modules defined>", 1, _subtitleFont) });
				row.Border = new PrintElementTable.Border(Color.Black, 1);
				table.AddPrimitive(row);
			}
			BodyElements.Add(table);
		}

	}
}
