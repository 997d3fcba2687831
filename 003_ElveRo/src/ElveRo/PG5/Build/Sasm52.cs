using System;
using System.Text;
using System.Windows.Forms;

namespace ElveRo.PG5.Build
{
	// The assembler's symbol rules and expression check, and its cross-reference dialog
	public static class Sasm52
	{
		public enum SYMVALID
		{
			SYMVALID_FieldNotSymbol = 1,	// first character not a letter
			SYMVALID_BadCharInSymbol,	// only letters, digits, '_' and single '.' between parts
			SYMVALID_ReservedWord,
			SYMVALID_SymbolTooLong,		// more than MaxSymbolLength characters
			SYMVALID_SymbolIsEmpty		// empty or one character
		}

		public struct PCDSYM2
		{
			public byte Type;
			public uint Flags;
			public uint Value;
			public string SymbolName;
			public string sExpression;
			public string Comment;
		}

		public const int MaxSymbolLength = 80;

		// Media types, block types and declaration mnemonics of the assembler
		private static readonly string[] ReservedWords = {
			"I", "O", "F", "R", "T", "C", "K", "DB", "TEXT", "COB", "XOB", "PB", "FB", "SB", "ST", "TR",
			"EQU", "LEQU", "TEQU", "PEQU", "PUBL", "EXTN" };

		// Returns 0 for a valid name, else a SYMVALID code. bGroups allows '.' between group names
		// ("RIO.Station1.Slot0.DigitalInput00").
		public static int PcdIsSymbolValid(string sName, bool bGroups)
		{
			if (string.IsNullOrEmpty(sName))
				return (int)SYMVALID.SYMVALID_SymbolIsEmpty;
			if (!Scanner.IsLetter(sName[0]))
				return (int)SYMVALID.SYMVALID_FieldNotSymbol;
			for (int i = 1; i < sName.Length; i++)
			{
				char c = sName[i];
				if (c == '.' ? !bGroups || sName[i - 1] == '.' || i == sName.Length - 1 : !Scanner.IsSymbolChar(c))
					return (int)SYMVALID.SYMVALID_BadCharInSymbol;
			}
			if (sName.Length > MaxSymbolLength)
				return (int)SYMVALID.SYMVALID_SymbolTooLong;
			if (Array.IndexOf(ReservedWords, sName.ToUpperInvariant()) >= 0)
				return (int)SYMVALID.SYMVALID_ReservedWord;
			if (sName.Length < 2)
				return (int)SYMVALID.SYMVALID_SymbolIsEmpty;
			return 0;
		}

		// Returns 0 (BuildError.noErrors) when the whole text is a valid expression
		public static int EvaluateExpression(string sExpression, out int value)
		{
			Scanner scanner = new Scanner();
			scanner.StartStringScan(sExpression);
			DataType type;
			DataUnits units;
			bool bResolved;
			return (int)new ExpressionEvaluator().Evaluate(scanner, null, ExpressionEvaluator.ControlFlag.wholeLine,
				out value, out type, out units, out bResolved);
		}

		// File or station name to symbol: path and extension dropped, other characters than
		// letters, digits and '_' become '_' ("RIO-3 Hall" gives "RIO_3_Hall")
		public static void PcdGetSymbolFromFileName(string sFileName, StringBuilder sb)
		{
			string s = sFileName.Substring(sFileName.LastIndexOfAny(new char[] { '\\', '/' }) + 1);
			int i = s.LastIndexOf('.');
			if (i > 0)
				s = s.Remove(i);
			sb.Length = 0;
			foreach (char c in s)
				sb.Append(c != '.' && Scanner.IsSymbolChar(c) ? c : '_');
		}

		// The cross-reference list is made by the assembler when it builds the program; the
		// assembler is not part of this product, so the dialog says so.
		public static void PcdCreateXrefDlg(IntPtr hWnd, string sFile, ref PCDSYM2 sym, string sSource)
		{
			string sName = string.IsNullOrEmpty(sym.SymbolName) ? sym.Value.ToString() : sym.SymbolName;
			MessageBox.Show(Control.FromHandle(hWnd), string.Format(
				"Cross-references of {0}\n\nProgram: {1}\nSource: {2}\n\nThe cross-reference list is made by the assembler while it builds the program; it is not available here.",
				sName, sFile, sSource), "Cross-References", MessageBoxButtons.OK, MessageBoxIcon.Information);
		}
	}
}
