/*
 * Evaluates an arithmetic expression held in a string by rewriting the text, without building a
 * tree. CalcString collapses each innermost parenthesised group. givePrecedence reduces one
 * operator at a time in a fixed order. solveFor finds that operator's operands and splices the
 * result back into the text. GetNumFrom reads one operand and Eval computes one operation. Results
 * go back into the text via Conversion.Str and are read again with Conversion.Val. Errors are
 * written to CalculationError, which each CalcString call resets.
 */
using Microsoft.VisualBasic;
using System;

namespace PriceRules.Telbebex.Operations.PriceRules
{
	public class Calculator
	{
		//meximalen broi operacii v edin izraz
		private const int MAXOPERATIONS = 7;
		/// <summary>
		/// Set just before each parenthesis exception is thrown and when a factorial operand is not
		/// an integer.
		/// </summary>
		private string m_calculationError;

		/// <summary>
		/// If the syntaxys is not valid this property return the error message. If there are no errors this property will return empty string.
		/// </summary>
		public string CalculationError {
			get {
				return m_calculationError;
			}
		}

		/// <summary>
		/// Constructor of this object
		/// </summary>
		public Calculator ()
		{
			m_calculationError = string.Empty;
		}

		/// <summary>
		/// Calcutate the given expression.
		/// </summary>
		public double CalcString (string expr)
		{
			string character;
			double Result = 0;
			int i = 0, startpos = 0, endpos = 0;
			m_calculationError = string.Empty;
			expr = Strings.Trim (expr);
			if (Strings.InStr (expr, "(", CompareMethod.Binary) != 0) {
				i = 1;

				while (Strings.InStr (expr, "(", CompareMethod.Binary) != 0) {
					// A '(' is still present but the scan ran past the end, so no ')' closes it.
					if (i > Strings.Len (expr)) {
						m_calculationError = "The expression is missing a parenthesis";
						throw new Exception ();
					}
					character = Strings.Mid (expr, i, 1);
					// startpos keeps the latest '(' seen, so the first ')' found always closes an
					// innermost group.
					if (character == "(")
						startpos = i;
					else if (character == ")") {

						if (startpos == 0) {
							m_calculationError = "The expression is missing a parenthesis";
							throw new Exception ();
						}

						endpos = i;
						double tmp = Conversion.Val (givePrecedence (Strings.Mid (expr, startpos + 1, endpos - startpos - 1)));
						// Replaces the group with its value, e.g. "2*(3+4)" becomes "2* 7", since
						// Str pads non-negative values with a space. i is then reset so the scan
						// restarts at the first character.
						expr = Strings.Left (expr, startpos - 1) + Conversion.Str (tmp) + Strings.Right (expr, Strings.Len (expr) - endpos);

						startpos = 0;
						endpos = 0;
						i = 0;
					}
					i++;
				}
			}

			// An expression that is empty after trimming has no '(', so i is still 0 and 0 is
			// returned.
			if (expr != string.Empty)
				Result = Conversion.Val (givePrecedence (expr));
			else
				return i;
			return Result;
		}

		private string givePrecedence (string expr)
		{
			int i = 0;
			string prevExpr = string.Empty;
			// Each pass reduces one operator. The loop stops when no operator character remains or
			// solveFor returns empty, as for a lone signed number like " -3".
			while ((Strings.InStr (expr, "!", CompareMethod.Binary) != 0) | (Strings.InStr (expr, "*", CompareMethod.Binary) != 0) | (Strings.InStr (expr, "/", CompareMethod.Binary) != 0) | (Strings.InStr (expr, "^", CompareMethod.Binary) != 0) | (Strings.InStr (expr, "+", CompareMethod.Binary) != 0) | (Strings.InStr (expr, "-", CompareMethod.Binary) != 0) | (Strings.InStr (expr, @"\", CompareMethod.Binary) != 0) | (Strings.InStr (expr, "%", CompareMethod.Binary) != 0)) {
				i++;
				// The count is per call, so each parenthesised group has its own limit of
				// MAXOPERATIONS reductions.
				if (i > MAXOPERATIONS)
					throw new Exception ("Incorect formula or too many operations.");
				// The order is factorial, power, division, multiplication, integer division,
				// modulo, addition, subtraction.
				int location = Strings.InStr (expr, "!", CompareMethod.Binary);
				if (location != 0)
					prevExpr = solveFor ("!", expr);
				else {
					location = Strings.InStr (expr, "^", CompareMethod.Binary);
					if (location != 0)
						prevExpr = solveFor ("^", expr);
					else {
						location = Strings.InStr (expr, "/", CompareMethod.Binary);
						if (location != 0)
							prevExpr = solveFor ("/", expr);
						else {
							location = Strings.InStr (expr, "*", CompareMethod.Binary);
							if (location != 0)
								prevExpr = solveFor ("*", expr);
							else {
								location = Strings.InStr (expr, @"\", CompareMethod.Binary);
								if (location != 0)
									prevExpr = solveFor (@"\", expr);
								else {
									location = Strings.InStr (expr, "%", CompareMethod.Binary);
									if (location != 0)
										prevExpr = solveFor ("%", expr);
									else {
										location = Strings.InStr (expr, "+", CompareMethod.Binary);
										if (location != 0)
											prevExpr = solveFor ("+", expr);
										else {
											location = Strings.InStr (expr, "-", CompareMethod.Binary);
											if (location != 0)
												prevExpr = solveFor ("-", expr);
										}
									}
								}
							}
						}
					}
				}
				//INCORECT FORMULA
				if (prevExpr == string.Empty)
					break;
				expr = prevExpr;
			}
			return expr;
		}

		/// <summary>
		/// This method solve the given expr. It do not evalute it but solve it.
		/// </summary>
		/// <returns>New expression.</returns>
		private string solveFor (string sign, string expr)
		{
			//ako vurne prazen string, oznachava chemu pri izchislenieto 
			string temp, returnExpr = string.Empty;
			int I;

			int startpos = 1, endpos, location;
			location = Strings.InStr (expr, sign, CompareMethod.Binary);

			// Addition and subtraction always reduce the leftmost pair. For "5-3+1", the call for
			// "+" reads temp "5" and returnExpr "-3", switches sign to "-" and returns " 2+1".
			if ((sign != "!") & ((sign == "+") | (sign == "-"))) {
				temp = GetNumFrom (1, expr);
				// A single, possibly signed, number spans the whole text, so there is nothing to
				// reduce.
				if (Strings.Len (temp) == Strings.Len (expr))
					return string.Empty;
				returnExpr = GetNumFrom ((Strings.Len (temp) + 1), expr);

				switch (Math.Sign (Conversion.Val (returnExpr))) {
					case -1:
						sign = "-";
						break;
					case 1:
						sign = "+";
						break;
				}
				// endpos covers both operands because the right operand read by GetNumFrom
				// includes the operator.
				location = Strings.InStr (Strings.Len (temp), expr, sign, CompareMethod.Binary);
				endpos = Strings.Len (temp) + Strings.Len (returnExpr);

				returnExpr = Eval (GetNumFrom (location + 1, expr), sign, temp);

				expr = Strings.Left (expr, startpos - 1) + returnExpr + Strings.Right (expr, Strings.Len (expr) - endpos);
				return expr;
			}
		
			// Walks left from the operator to collect the left operand. It takes digits, spaces,
			// dots, 'e', and a sign only right after an 'e'. Any other character sets startpos
			// just after it and ends the walk.
			for (I = location - 1; I >= 1; I -= 1) {
				temp = Strings.Mid (expr, I, 1);
				if ((Strings.Asc (temp) >= 48 & Strings.Asc (temp) <= 58) | (temp == " ") | (temp == ".") | (Strings.LCase (temp) == "e")) {
					returnExpr = temp + returnExpr;
				} else if (((temp == "-") | (temp == "+")) & (I - 1) > 0) {
					if (Strings.Mid (expr, I - 1, 1) == "e") {
						returnExpr = temp + returnExpr;
					} else {
						startpos = I + 1;
						I = 1;
					}
				} else {
					startpos = I + 1;
					I = 1;
				}
			}
            
			if (Strings.Trim (returnExpr) != string.Empty) {
				if (sign == "!") {
					//proverka za faktorial i za koreiten faktorial pri riadko chislo
					if (Conversion.Int (Conversion.Val (returnExpr)) != Conversion.Val (returnExpr)) {
						m_calculationError = "Factorial error";
						return "*Error*";
					}

					expr = Strings.Left (expr, startpos - 1) + Conversion.Str (fact ((int)Math.Round (Conversion.Val (returnExpr)))) + Strings.Right (expr, Strings.Len (expr) - location);
					return expr;
				} else {
					// The right operand may carry its own sign, so "2*-3" becomes " -6".
					endpos = location + Strings.Len (GetNumFrom (location + 1, expr));
					returnExpr = Eval (GetNumFrom (location + 1, expr), sign, returnExpr);
					expr = Strings.Left (expr, startpos - 1) + returnExpr + Strings.Right (expr, Strings.Len (expr) - endpos);
					return expr;
				}
			}
			return string.Empty;
		}

		private string GetNumFrom (int Pos, string expr)
		{
			string temp;
			int I;
			string number = string.Empty;
			// Takes characters with codes 48 to 58, spaces and dots, and accepts a sign only
			// before any other content.
			if (Pos <= Strings.Len (expr)) {
				for (I = Pos; I <= Strings.Len (expr); I++) {
					temp = Strings.Mid (expr, I, 1);
					if ((Strings.Asc (temp) >= 48 & Strings.Asc (temp) <= 58) | (temp == " ") | (temp == ".") | (((temp == "-") | (temp == "+")) & Strings.Trim (number) == string.Empty)) {
						number = number + temp;
					} else {
						// The 'e' is stored as "E" and the signed exponent is read recursively, so
						// the returned length still matches the characters consumed.
						if (Strings.LCase (temp) == "e") {
							number = number + "E" + GetNumFrom (I + 1, expr);
							I = Strings.Len (expr);
						}
						I = Strings.Len (expr);
					}
				}
				return number;
			} else {
				return string.Empty;
			}
		}

		//prosto pressmqtane na izraza
		private string Eval (string rightOperand, string sign, string leftOperand)
		{
           
			string returnExpr = string.Empty;

			if (sign == "+") {
				returnExpr = Conversion.Str (Conversion.Val (leftOperand) + Conversion.Val (rightOperand));

			} else if (sign == "-") {
				returnExpr = Conversion.Str (Conversion.Val (leftOperand) - Conversion.Val (rightOperand));
			} else if (sign == "*") {
				returnExpr = Conversion.Str (Conversion.Val (leftOperand) * Conversion.Val (rightOperand));
			} else if (sign == "/") {
				// A zero divisor yields "0"; integer division and modulo do the same.
				if (Conversion.Val (rightOperand) == 0) {
					returnExpr = "0";   //za da izbegna division by zero;
				} else {
					returnExpr = Conversion.Str (Conversion.Val (leftOperand) / Conversion.Val (rightOperand));
				}

			} else if (sign == "^") {
				returnExpr = Conversion.Str (Math.Pow (Conversion.Val (leftOperand), Conversion.Val (rightOperand)));
			} else if (sign == @"\") {
				if (Conversion.Val (rightOperand) == 0) {
					returnExpr = "0";
				} else {
					// Both operands are rounded to long first, half to even, so 7.5\2 becomes 8/2
					// = 4.
					returnExpr = Conversion.Str ((long)System.Math.Round (Conversion.Val (leftOperand)) / (long)System.Math.Round (Conversion.Val (rightOperand)));
				}
			} else if (sign == "%") {
				if (Conversion.Val (rightOperand) == 0) {
					returnExpr = "0";
				} else {
					returnExpr = Conversion.Str (Conversion.Val (leftOperand) % Conversion.Val (rightOperand));
				}
			} else {
				returnExpr = string.Empty;
			}
			return returnExpr;
		}
        
		/// <summary>
		/// Multiplies 1..num as a double. num of 0 or less gives 1, and 171 or more gives infinity.
		/// </summary>
		private double fact (int num)
		{
			double result = 1;
			for (int i = 1; i <= num; i++) {
				result *= i;
			}
			return result;
		}
	}
}
