using System;
using System.ComponentModel;
using ElveRo.PG5.Printing;

namespace ElveRo.PG5.SRIO.Printing {

	// The report sections and table looks of the network printout, edited in the print setup and saved per user.
	[Serializable]
	public class RioSpecificPrintSettings : PrintSettings {
		public bool NetworkSummary { get; set; } = true;
		public bool MasterDiagnosticFlags { get; set; } = true;
		public bool MasterSymbols { get; set; } = true;
		public bool DataTransferSummary { get; set; } = true;
		public bool RIOSymbols { get; set; } = true;
		[DisplayName("RIO name (empty: all)")]
		public string sRIOName { get; set; } = "";
		public bool ColorOddRows { get; set; } = true;
		public bool ShowCellBorders { get; set; }
	}
}
