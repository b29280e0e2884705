/*
 * Holds a pricing rule as a list of bracketed conditions plus an action string, and converts it to
 * and from a TRuleStructure whose Script reads "IF (term) AND (NOT term) THEN action". The
 * constructor that takes a TRuleStructure parses the script into TPriceRuleTerm entries.
 * RuleScript, GetRule and GetRuleStructure rebuild the script from those entries.
 * ActiveinOperation reads the operation terms to decide whether the rule applies to an operation
 * type.
 */
using System;
using Microsoft.VisualBasic;

namespace PriceRules.Telbebex.Operations.PriceRules
{
	public class PriceRule
	{
		#region myTypes
		/// <summary>
		/// Values are numbered in declared order, from 0 for Partner through 7 for GoodGroup.
		/// </summary>
		public enum TermType : int
		{
			Partner = 0,
			PartnerGroup,
			Object,
			ObjectGroup,
			User,
			UserGroup,
			Good,
			GoodGroup
		}
		#endregion
		private TermsCollectionClass m_terms;
		private string m_actionString;
		private string m_caption;
		private bool m_enabled;
		private int m_priority;

		#region myProps
		public TermsCollectionClass Terms
		{
			get
			{
				return m_terms;
			}
			set
			{
				m_terms = value;
			}
		}

		public string ActionString
		{
			get
			{
				return m_actionString;
			}
			set
			{
				m_actionString = value;
			}
		}

		public string Caption
		{
			get
			{
				return m_caption;
			}
			set
			{
				m_caption = value;
			}
		}

		public bool Enabled
		{
			get
			{
				return m_enabled;
			}
			set
			{
				m_enabled = value;
			}
		}

		public int Priority
		{
			get
			{
				return m_priority;
			}
			set
			{
				m_priority = value;
			}
		}
		#endregion

		/// <summary>
		/// Starts with no terms and an empty action; Caption stays null, Enabled false and Priority
		/// 0 until they are set.
		/// </summary>
		public PriceRule()
		{
			// By default empty rule
			m_terms = new TermsCollectionClass();
			m_actionString = "";
		}

		public PriceRule(TRuleStructure ruleX):this()
		{
			int iStartOpBracket = default(int);
			int iEndOpBracket = default(int);
			// Starts at 2 to step past the leading "IF". Each term that is found moves the counter
			// past its closing bracket.
			int iCounter = 2;
			string sTerm = "";
			// Matched without regard to case. Brackets are searched only before this point, and
			// the action is whatever follows the four letters of "then".
			int iMidPoint = ruleX.Script.ToLower().IndexOf("then");

			while (iCounter < iMidPoint)
			{
                iStartOpBracket = ruleX.Script.IndexOf("(", iCounter, iMidPoint - iCounter);
                iEndOpBracket = ruleX.Script.IndexOf(")", iCounter, iMidPoint - iCounter);

				// A missing bracket, or a ")" that comes before the next "(", ends the scan. For
				// example, "IF (operation=1,2) AND (NOT good=5) THEN x" yields "operation=1,2"
				// with Logic true and "good=5" with Logic false.
				if (iStartOpBracket > -1 && iEndOpBracket > -1 && iEndOpBracket > iStartOpBracket)
				{
                    sTerm = ruleX.Script.Substring(iStartOpBracket + 1, iEndOpBracket - iStartOpBracket - 1);
					iCounter = iEndOpBracket + 1;
                    TPriceRuleTerm termX;
					if (sTerm.Trim().ToLower().StartsWith("not"))
					{
						termX.Logic = false;
						termX.Term = sTerm.Trim().ToLower().Substring(3).Trim();
					}
					else
					{
						termX.Logic = true;
						termX.Term = sTerm.Trim().ToLower();
					}
					Terms.TermsCollection.Add(termX, null, null, null);
				}
				else
				{
					iCounter = iMidPoint;
				}
			}

			Enabled = ruleX.Active;
			Caption = ruleX.Name;
			Priority = ruleX.Priority;
			ActionString = ruleX.Script.Substring(iMidPoint + 4).Trim();
		}

		public string RuleScript()
		{
			string script = "IF ";
			TPriceRuleTerm termX = default(TPriceRuleTerm);

			foreach (object item in m_terms.TermsCollection)
			{
				termX = item == null ? default(TPriceRuleTerm) : (TPriceRuleTerm)item;
				// "IF " is only 3 characters long, so " AND " goes before every term except the
				// first. With no terms the result is "IF  THEN " followed by the action.
				if (script.Length > 4)
				{
					script += " AND ";
				}
				if (termX.Logic)
				{
					script += "(" + termX.Term + ")";
				}
				else
				{
					script += "(NOT " + termX.Term + ")";
				}
			}
			script += " THEN " + m_actionString;

			return script;
		}

		public bool EvaluateScript(string sScript)
		{
			bool bSucc = true;
			return bSucc;
		}

		public TRuleStructure GetRule()
		{
			TRuleStructure result;

			result.Script = RuleScript();
			result.Name = m_caption;
			result.Active = m_enabled;
			result.Priority = m_priority;

			return result;
		}

		public TRuleStructure GetRuleStructure()
		{
			TRuleStructure result = new TRuleStructure();

			result.Name = this.Caption;
			result.Active = this.Enabled;
			result.Priority = this.Priority;
			result.Script = this.RuleScript();

			return result;
		}

		/// <returns>True if the rule can be active in the specified operation</returns>
		/// <remarks>This function returns True also if the rule has no Operation term as well</remarks>
		public bool ActiveinOperation(TOperType operType)
		{
			bool result = true;
			string[] s = default(string[]);

			if (this.m_terms.HasTerm("operation"))
			{
				Microsoft.VisualBasic.Collection c;
				TPriceRuleTerm tx;
				bool res = false;

				s = new string[]{""};
				res = true;
				c = this.m_terms.FindTerms("operation");
				// Terms shaped like "operation=a,b" list operation codes, and terms without "="
				// are skipped. A plain term needs operType to be among the codes, a NOT term needs
				// it to be absent, and every term must hold. So "operation=1,3" passes for 3 and
				// fails for 2.
				foreach (object item in c)
				{
					tx = item == null ? default(TPriceRuleTerm) : (TPriceRuleTerm)item;
					if (tx.Term.IndexOf("=") != -1)
					{
						bool found = false;
						s = tx.Term.Substring(tx.Term.IndexOf("=") + 1).Split(',');

						foreach (string y in s)
						{
							// The conversion to byte is checked, so a code that is not a number,
							// or one outside 0 to 255, throws.
							if (checked((byte)Microsoft.VisualBasic.CompilerServices.Conversions.ToInteger(y)) == (byte)operType)
							{
								found = true;
								break;
							}
						}
						res &= (found == tx.Logic);
					}
				}
				result = res;
			}
			return result;
		}
	}
}
