/*
 * Tokenizer for address expressions over one string. StartStringScan resets the position. Each
 * NextToken skips blanks, records where the token starts and how long it is, and leaves a number's
 * or address's value in Value and an address's media type in Type. Back rewinds to the last
 * token's start, so the token is left for the next reader.
 */
using System;

namespace ElveRo.PG5.Build
{
	public enum ScannerToken { tokend, UNKNOWN, ILLEGALCHAR, number, symbol, address, plus, minus }

	// Splits an address expression such as "R 100 + 5", "Base.Flags - 1" or "0x10" into tokens.
	// A media type letter, blanks and a number make one address token ("R 100").
	public class Scanner
	{
		public string sLine = "";
		public int StartIndex;
		public int TokenLength;
		public int Value;
		public DataType Type;
		private int m_pos;

		internal const string TypeLetters = "IOFRTC";

		public void StartStringScan(string s)
		{
			sLine = s ?? "";
			m_pos = StartIndex = TokenLength = 0;
		}

		public ScannerToken NextToken()
		{
			while (m_pos < sLine.Length && Char.IsWhiteSpace(sLine[m_pos]))
				m_pos++;
			StartIndex = m_pos;
			ScannerToken tok = Scan();
			TokenLength = m_pos - StartIndex;
			return tok;
		}

		// Gives the last token back, so the next NextToken() returns it again
		internal void Back()
		{
			m_pos = StartIndex;
		}

		internal static bool IsLetter(char c)
		{
			return (c >= 'A' && c <= 'Z') || (c >= 'a' && c <= 'z');
		}

		internal static bool IsSymbolChar(char c)
		{
			return IsLetter(c) || (c >= '0' && c <= '9') || c == '_' || c == '.';
		}

		private ScannerToken Scan()
		{
			if (m_pos >= sLine.Length)
				return ScannerToken.tokend;
			char c = sLine[m_pos];
			if (c == '+' || c == '-')
			{
				m_pos++;
				return c == '+' ? ScannerToken.plus : ScannerToken.minus;
			}
			if (Char.IsDigit(c))
				return ScanNumber() ? ScannerToken.number : ScannerToken.UNKNOWN;
			if (!IsLetter(c) && c != '_')
			{
				m_pos++;
				return ScannerToken.ILLEGALCHAR;
			}
			int end = m_pos;
			while (end < sLine.Length && IsSymbolChar(sLine[end]))
				end++;
			int type = TypeLetters.IndexOf(Char.ToUpperInvariant(c));
			// Only a single type letter followed by blanks and then a digit becomes an address. "R
			// 100" is one address token, "R100" stays a symbol because the symbol run covers the
			// digits, and in "R x" the "R" alone becomes a symbol.
			if (end == m_pos + 1 && type >= 0 && end < sLine.Length && Char.IsWhiteSpace(sLine[end]))
			{
				int num = end;
				while (num < sLine.Length && Char.IsWhiteSpace(sLine[num]))
					num++;
				if (num < sLine.Length && Char.IsDigit(sLine[num]))
				{
					m_pos = num;
					// Type is one past the letter's index because DataType starts with None: 'R'
					// is at index 3 and gives Register.
					Type = (DataType)(type + 1);
					return ScanNumber() ? ScannerToken.address : ScannerToken.UNKNOWN;
				}
			}
			m_pos = end;
			return ScannerToken.symbol;
		}

		// Decimal "100", or hex "0x64" / "64H"
		private bool ScanNumber()
		{
			int start = m_pos;
			// The run takes letters as well as digits, so a malformed "12ab" is read whole and
			// fails the decimal parse as UNKNOWN instead of splitting into a number and a symbol.
			while (m_pos < sLine.Length && Char.IsLetterOrDigit(sLine[m_pos]))
				m_pos++;
			string s = sLine.Substring(start, m_pos - start);
			System.Globalization.NumberStyles hex = System.Globalization.NumberStyles.AllowHexSpecifier;
			if (s.StartsWith("0x", StringComparison.OrdinalIgnoreCase))
				return Int32.TryParse(s.Substring(2), hex, null, out Value);
			if (s.EndsWith("H", StringComparison.OrdinalIgnoreCase))
				return Int32.TryParse(s.Remove(s.Length - 1), hex, null, out Value);
			return Int32.TryParse(s, System.Globalization.NumberStyles.None, null, out Value);
		}
	}
}
