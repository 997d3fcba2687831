using System;

namespace ElveRo.PG5.Build
{
	public enum BuildError { noErrors, syntaxError, invalidSymbol }

	// Media type of an address; the order follows Scanner.TypeLetters
	public enum DataType { None, Input, Output, Flag, Register, Timer, Counter }

	// Size of one addressed element: bits for I, O, F and plain values, 32-bit words for R, T, C
	public enum DataUnits { bit, dword }

	// Evaluates "operand {+|- operand}"; an operand is a number, one typed address ("R 100")
	// or a symbol. A symbol's value is not known here: it counts as 0 and clears bResolved.
	public class ExpressionEvaluator
	{
		// wholeLine: the expression must end the text; rightSide: it ends at the first token
		// that can't continue it, which is left in the scanner for the caller
		public enum ControlFlag { wholeLine, rightSide }

		public BuildError Evaluate(Scanner scanner, object symbols, ControlFlag flag,
			out int value, out DataType type, out DataUnits units, out bool bResolved)
		{
			value = 0;
			type = DataType.None;
			units = DataUnits.bit;
			bResolved = true;
			int sign = 1;
			bool bOperand = true;
			for (;;)
			{
				ScannerToken tok = scanner.NextToken();
				if (tok == ScannerToken.plus || tok == ScannerToken.minus)
				{
					if (tok == ScannerToken.minus)
						sign = -sign;
					bOperand = true;
					continue;
				}
				if (!bOperand)
				{
					if (tok != ScannerToken.tokend && flag != ControlFlag.rightSide)
						return BuildError.syntaxError;
					scanner.Back();
					return BuildError.noErrors;
				}
				int v = 0;
				if (tok == ScannerToken.address && type == DataType.None)
				{
					type = scanner.Type;
					if (type >= DataType.Register)
						units = DataUnits.dword;
					v = scanner.Value;
				}
				else if (tok == ScannerToken.number)
					v = scanner.Value;
				else if (tok == ScannerToken.symbol)
				{
					string name = scanner.sLine.Substring(scanner.StartIndex, scanner.TokenLength);
					if (Sasm52.PcdIsSymbolValid(name, true) != 0)
						return BuildError.invalidSymbol;
					bResolved = false;
				}
				else
					return BuildError.syntaxError;
				value += sign * v;
				sign = 1;
				bOperand = false;
			}
		}
	}
}
