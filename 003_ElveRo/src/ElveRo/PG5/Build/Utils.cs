using System;

namespace ElveRo.PG5.Build
{
	public static partial class Utils
	{
		public static bool IsValidUserSymbol(string sName)
		{
			return Sasm52.PcdIsSymbolValid(sName, true) == 0;
		}

		// Tidies an address text: trimmed, a leading number written in decimal ("0x10 [4]" gives
		// "16 [4]"). False for an empty text or a malformed leading number ("12ab").
		public static bool FormatAddressValue(string sValue, out string sOut)
		{
			sOut = sValue.Trim();
			Scanner scanner = new Scanner();
			scanner.StartStringScan(sOut);
			switch (scanner.NextToken())
			{
				case ScannerToken.number:
					sOut = scanner.Value + sOut.Substring(scanner.TokenLength);
					return true;
				case ScannerToken.tokend:
				case ScannerToken.UNKNOWN:
					return false;
			}
			return true;
		}
	}
}
