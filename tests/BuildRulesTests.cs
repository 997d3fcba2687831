/*
 * Checks the build rules the configurator depends on: symbol-name validation through
 * Sasm52.PcdIsSymbolValid and Utils.IsValidUserSymbol, deriving a symbol from a station file name,
 * and evaluating address expressions. Eval runs the evaluator on a scanner and then requires the
 * scanner to be at its end, so trailing tokens count as an error. Each case pairs one input with
 * the exact code or value expected, so a changed code shows up directly.
 */
using System.Text;
using ElveRo.PG5.Build;
using Xunit;
using V = ElveRo.PG5.Build.Sasm52.SYMVALID;
using BuildUtils = ElveRo.PG5.Build.Utils;

namespace Tests
{
	public class BuildRulesTests
	{
		// Symbol names

		[Theory]
		[InlineData("Motor1")]
		[InlineData("RIO.Station01.Slot2.DigitalInput00")]
		public void ValidNamesPass(string name)
		{
			// Zero means valid. The second argument allows dotted group names, as the "RIO.Slot1"
			// case called with false shows.
			Assert.Equal(0, Sasm52.PcdIsSymbolValid(name, true));
			Assert.True(BuildUtils.IsValidUserSymbol(name));
		}

		/// <summary>
		/// Each bad name must give its own SYMVALID code, and the user-symbol check must reject it
		/// too.
		/// </summary>
		[Theory]
		[InlineData("1Motor", V.SYMVALID_FieldNotSymbol)]
		[InlineData("Motor-1", V.SYMVALID_BadCharInSymbol)]
		[InlineData("RIO..Slot", V.SYMVALID_BadCharInSymbol)]
		[InlineData("R", V.SYMVALID_ReservedWord)]
		[InlineData("", V.SYMVALID_SymbolIsEmpty)]
		[InlineData("x", V.SYMVALID_SymbolIsEmpty)]
		public void BadNamesGiveTheirCode(string name, V code)
		{
			Assert.Equal((int)code, Sasm52.PcdIsSymbolValid(name, true));
			Assert.False(BuildUtils.IsValidUserSymbol(name));
		}

		[Fact]
		public void NamesUpTo80Characters()
		{
			Assert.Equal(0, Sasm52.PcdIsSymbolValid(new string('A', 80), true));
			// 80 characters is the longest accepted name, and 81 gives SymbolTooLong.
			Assert.Equal((int)V.SYMVALID_SymbolTooLong, Sasm52.PcdIsSymbolValid(new string('A', 81), true));
		}

		[Fact]
		public void DotsOnlyWithGroups()
		{
			Assert.Equal((int)V.SYMVALID_BadCharInSymbol, Sasm52.PcdIsSymbolValid("RIO.Slot1", false));
		}

		/// <summary>
		/// The directory and extension are dropped, and the dash and space become underscores:
		/// "RIO-3 Hall" gives "RIO_3_Hall".
		/// </summary>
		[Theory]
		[InlineData(@"C:\Project\RIO-3 Hall.lanverex5pc", "RIO_3_Hall")]
		public void SymbolFromFileName(string file, string symbol)
		{
			// The builder starts as "old", so the assertion also proves that the call replaces its
			// content instead of appending to it.
			StringBuilder sb = new StringBuilder("old");
			Sasm52.PcdGetSymbolFromFileName(file, sb);
			Assert.Equal(symbol, sb.ToString());
			// The derived name must also be usable as a group inside a full I/O symbol path.
			Assert.Equal(0, Sasm52.PcdIsSymbolValid(string.Format("RIO.{0}.Slot1.DigitalInput00", sb), true));
		}

		// Address expressions, evaluated as Network.CheckExpression does

		private static BuildError Eval(string s, out int value, out DataType type, out DataUnits units, out bool resolved)
		{
			Scanner scanner = new Scanner();
			scanner.StartStringScan(s);
			BuildError err = new ExpressionEvaluator().Evaluate(scanner, null, ExpressionEvaluator.ControlFlag.rightSide,
				out value, out type, out units, out resolved);
			// A leftover token, as in "10 20", means the text was not a single expression, so it
			// is reported as a syntax error.
			if (err == BuildError.noErrors && scanner.NextToken() != ScannerToken.tokend)
				err = BuildError.syntaxError;
			return err;
		}

		/// <summary>
		/// "10H" is read as hexadecimal, giving 16. A type prefix sets the type and units: F gives
		/// Flag in bits, R gives Register in dwords, and "R 100+5" adds the offset to give 105.
		/// </summary>
		[Theory]
		[InlineData("640 + 20", 660, DataType.None, DataUnits.bit)]
		[InlineData("10H", 16, DataType.None, DataUnits.bit)]
		[InlineData("F 2000", 2000, DataType.Flag, DataUnits.bit)]
		[InlineData("R 100+5", 105, DataType.Register, DataUnits.dword)]
		public void AddressValues(string s, int value, DataType type, DataUnits units)
		{
			Assert.Equal(BuildError.noErrors, Eval(s, out int v, out DataType t, out DataUnits u, out bool resolved));
			Assert.Equal(value, v);
			Assert.Equal(type, t);
			Assert.Equal(units, u);
			Assert.True(resolved);
		}

		/// <summary>
		/// Only one type prefix may appear, so "R 1 + R 2" is a syntax error, while a prefix
		/// followed by no address ("R + 1") is an invalid symbol.
		/// </summary>
		[Theory]
		[InlineData("10 +", BuildError.syntaxError)]
		[InlineData("10 20", BuildError.syntaxError)]
		[InlineData("R 1 + R 2", BuildError.syntaxError)]
		[InlineData("R + 1", BuildError.invalidSymbol)]
		public void BadExpressionsFail(string s, BuildError error)
		{
			Assert.Equal(error, Eval(s, out _, out _, out _, out _));
		}

		[Fact]
		public void EvaluateExpressionTakesTheWholeText()
		{
			// The sum with "Base" comes out as 4. The whole text must form one expression, so "4
			// 4" gives a nonzero code.
			Assert.Equal(0, Sasm52.EvaluateExpression("Base + 4", out int v));
			Assert.Equal(4, v);
			Assert.NotEqual(0, Sasm52.EvaluateExpression("4 4", out v));
		}

		/// <summary>
		/// "0x10" is rewritten in decimal and the leading space dropped, while the array size and
		/// the initializer list are kept. "12ab" fails and comes back unchanged.
		/// </summary>
		[Theory]
		[InlineData(" 0x10 [4] := 1,2", true, "16 [4] := 1,2")]
		[InlineData("12ab", false, "12ab")]
		public void FormatAddressValue(string s, bool ok, string result)
		{
			Assert.Equal(ok, BuildUtils.FormatAddressValue(s, out string sOut));
			Assert.Equal(result, sOut);
		}
	}
}
