/*
 * Evaluates a list of text price rules against one document's parameters and goods rows: it
 * changes row prices and discounts, adds promotional rows and records one result per rule.
 * GetResult sorts the rules by priority and hands each one to ApplyRule. ApplyRule parses the
 * script into terms and an action with LoadRule, checks document-level terms with GlobalTerms,
 * then checks row-level terms with LocalTerm for each row and runs the action through
 * ExecuteRuleAction. Numeric terms and actions are computed by substituting values from a per-rule
 * dictionary of description variables into the text and passing the result to Calculator. Rows and
 * PaymentTransaction in the shared parameter object are changed in place, so later rules see what
 * earlier rules did.
 */
using System;
using System.Windows.Forms;
using System.Collections;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;

namespace PriceRules.Telbebex.Operations.PriceRules
{
	public class PRInterpretator
	{
		/// <summary>
		/// Action keywords, matched by ExpressionType as prefixes of the lower-cased action string;
		/// a match classifies the action as a command rather than an assignment.
		/// </summary>
		private string[] arrCommands;
		/// <summary>
		/// The only names allowed on the left of an assignment action; SetOperandValue writes
		/// exactly these two row fields.
		/// </summary>
		private string[] arrLeftSideOperand;
		/// <summary>
		/// Document data and goods rows that rules read and modify; rows are replaced in
		/// m_parameter.Goods as actions change them, and AddNewGoods appends to it.
		/// </summary>
		private PriceRuleParameter m_parameter;
		/// <summary>
		/// Rule list; SortByPriority sorts it in place, so the caller's list is reordered too.
		/// </summary>
		private ArrayList m_priceRulesCollection;
		/// <summary>
		/// One TResultStructure per evaluated rule, in evaluation order; cleared at the start of
		/// each GetResult run.
		/// </summary>
		private Collection m_results;
		/// <summary>
		/// Created and released inside each EvaluateExpression call; it holds nothing between
		/// calls.
		/// </summary>
		private Calculator m_calculator;
		/// <summary>
		/// Reset per rule in ApplyRule and set once any row matches; when it stays false the rule's
		/// result is forced to NotAffected.
		/// </summary>
		bool m_bAffected;
		/// <summary>
		/// Variable name to value map used for text substitution; rebuilt for every rule by
		/// InitDescriptionVariables, so values never carry over from one rule to the next.
		/// </summary>
		private System.Collections.Generic.SortedDictionary<string, double> m_dictDescriptionVariables;

		public PRInterpretator()
		{
			arrCommands = new string[] {
				"addgood",
				"addglobalgood",
				"message",
				"email",
				"stop",
				"exit",
				"payment"
			};

			arrLeftSideOperand = new string[] { "price", "discount" };

			// Starts with an empty parameter and rule list; callers are expected to assign both
			// through the properties before calling GetResult.
			m_parameter = new PriceRuleParameter();
			m_priceRulesCollection = new ArrayList();
			m_results = new Collection();
		
		}

		public PRInterpretator(PriceRuleParameter ruleParameter, System.Collections.ArrayList collectionRules)
		{
			arrCommands = new string[] {
				"addgood",
				"addglobalgood",
				"message",
				"email",
				"stop",
				"exit",
				"payment"
			};

			arrLeftSideOperand = new string[] { "price", "discount" };

			// Both references are stored as given, not copied, so the caller's parameter and list
			// are the ones mutated.
			m_parameter = ruleParameter;
			m_priceRulesCollection = collectionRules;
			m_results = new Collection();

		}

		public ArrayList PriceRulesCollection
		{
			set
			{
				m_priceRulesCollection = value;
			}
		}

		public PriceRuleParameter Parameter
		{
			set
			{
				m_parameter = value;
			}
			get
			{
				return m_parameter;
			}
		}

		public Collection Results
		{
			get
			{
				return m_results;
			}
		}

		/// <summary>
		/// PriceRuleError is the first member, so it is the value RuleResult holds in a new
		/// TResultStructure until some step sets it.
		/// </summary>
		public enum Result
		{
			PriceRuleError,
			Message,
			Email,
			StopOperation,
			ExitRules,
			Success,
			NotAffected,
			Payment
		}

		/// <summary>
		/// Classification of an action string made by ExpressionType; ExpressionError makes
		/// ExecuteRuleAction throw a syntax error.
		/// </summary>
		private enum ExpresionType
		{
			ExpressionError,
			Expression,
			Command
		}

		/// <summary>
		/// Outcome of one rule: its name, the result kind and any text carried by exit, stop,
		/// message or email actions or by a caught exception.
		/// </summary>
		public struct TResultStructure
		{
			public string RuleName;
			public Result RuleResult;
			public string Message;
		}

		#region "Table"
		//loop through all predefined rules
		//If the rule has Global terms then check parameter values (if helpfull variables used then calculate them first)
		// If the rule has Local terms then loop through all invoice rows and check terms againest current row
		//If all terms values corespond all rule command must be executed
		#endregion
		public void GetResult()
		{
			// Any exception from parsing, comparing or evaluating a rule ends the whole run here,
			// so rules after the failing one are not evaluated and their results are not recorded.
			try
			{
				SortByPriority();
				m_results.Clear();
				// PaymentTransaction accumulates payment actions across all rules and rows, so it
				// is zeroed once per run, not per rule.
				m_parameter.PaymentTransaction = 0;

				foreach (TRuleStructure ruleX in m_priceRulesCollection)
				{
					var resultX = ApplyRule(ruleX);
					m_results.Add(resultX);
					// Both StopOperation and ExitRules end evaluation; the stopping rule's own
					// result is still added first.
					if (resultX.RuleResult == Result.StopOperation | resultX.RuleResult == Result.ExitRules)
						break;
				}
			}
			catch (Exception exc)
			{
			MessageBox.Show(exc.Message + " Telbebex.Operations.PriceRule.Result()");

			}
		}

		#region "Table"
		//Rules not ordered by Priority
		//This function order all rules by Priority
		#endregion
		private void SortByPriority()
		{
			// RulePriorityComparer decides the order; rules are then applied strictly in that
			// order.
			m_priceRulesCollection.Sort(new RulePriorityComparer());
		}

		#region "Table"
		//Apply one single rule
		//At the first step single rule must be loaded from input string
		//each row must belong to Global Terms or Local terms of rule
		//if all Global terms values are valid Help variables for Global Terms must be calculated
		//all invoice rows processed sequental
		#endregion
		private TResultStructure ApplyRule(TRuleStructure ruleX)
		{
			bool bApplyPattern;
			PriceRule prX = new PriceRule();
			bApplyPattern = false;
			// Parses terms and action from the rule script; the PriceRule created on the line
			// above is replaced by this one.
			prX = LoadRule(ruleX);
			TResultStructure resultX = new TResultStructure();
			resultX.RuleName = ruleX.Name;
			resultX.Message = string.Empty;

			m_bAffected = false;
			// Must run before GlobalTerms, because the globalquantitysum term reads
			// varGlobalQuantity, which is computed here.
			InitDescriptionVariables();

			if (GlobalTerms(prX))
			{
				//depends on GlobalTerms calculate values for helpfull description variables
				CalculateGlobalDescriptionVariables(prX);
				// The loop is index-based so each modified row can be stored back at the same
				// position.
				for (int i = 0, loopTo = m_parameter.Goods.Count - 1; i <= loopTo; i++)
				{
					var rowX = (TRowData)m_parameter.Goods[i];
					// GoodID must be positive and the row must not be New, so rows added by
					// addgood or addglobalgood, in this rule or an earlier one, are never matched
					// or changed by row actions.
					if (rowX.GoodID > 0 && rowX.State != RowState.New && LocalTerm(rowX, prX))
					{
						CalculateLocalVariables(rowX);
						// A row that is already Changed keeps that state even when this action
						// reports NotChanged, so one change marks the row for the rest of the run.
						if (rowX.State == RowState.NotChanged)
							rowX.State = ExecuteRuleAction(prX.ActionString, ref rowX, ref resultX);
						else
							ExecuteRuleAction(prX.ActionString, ref rowX, ref resultX);
						// Stores the row back into the list so it holds the version modified
						// through the ref parameter.
						m_parameter.Goods[i] = rowX;
						m_bAffected = true;
						bApplyPattern = true;
					}
				}
			}

			// Global commands run once after the row loop and only if at least one row matched.
			// For addglobalgood the per-row call above matches none of the command branches, so
			// the goods are added only here, once per rule.
			if (bApplyPattern && ExecuteGlobalCommands(prX.ActionString))
			{
				resultX.RuleResult = Result.Success;
			}

			// With no matching row the result becomes NotAffected; otherwise it keeps whatever the
			// last row's action set.
			if (!m_bAffected)
			{
				resultX.RuleResult = Result.NotAffected;
			}

			return resultX;
		}

		private bool ExecuteGlobalCommands(string sScript)
		{
			//First command must be the global one to be executed
			bool bResult = false;

			try
			{
				// Only an action that starts with addglobalgood followed by a space counts;
				// everything after that space is the goods list passed to AddNewGoods.
				int iSpacePosition = sScript.IndexOf(" ");
				if (iSpacePosition >= 0)
				{
					string sCommand = sScript.Substring(0, iSpacePosition).ToLower();
					// The local variables in the dictionary still hold the values of the last
					// matched row, so quantity or price expressions in this command see that row.
					if (string.Compare(sCommand, "addglobalgood", false) == 0)
					{
						AddNewGoods(sScript.Substring(iSpacePosition + 1));
						bResult = true;
					}
				}


			}
			catch (Exception)
			{
            MessageBox.Show("Global command execute exception. Telbebex.Operations.PriceRule.PRInterpretator.ExecuteGlobalCommands()");

			}

			return bResult;
		}

		private bool GlobalTerms(PriceRule prX)
		{
			// A rule with no global terms passes at once. Otherwise the terms are checked in order
			// and the first failure returns false.
			bool bResult = true;
			if (prX.Terms.HasGlobalTerms())
			{
				if (prX.Terms.HasTerm("operation") && !CompareOperation(prX.Terms.FindTerms("operation")))
					return false;

				// Each check guarded by a nonzero, non-empty or non-MinValue test is skipped when
				// the parameter is unset, so an unset parameter satisfies that term.
				if (m_parameter.PartnerID != 0 && prX.Terms.HasTerm("partner") && !CompareParameter(m_parameter.PartnerID, prX.Terms.FindTerms("partner")))
					return false;

				if (!string.IsNullOrEmpty(m_parameter.PartnerGroupCode) && prX.Terms.HasTerm("partnergroup") && !CompareParameterGroup(m_parameter.PartnerGroupCode, prX.Terms.FindTerms("partnergroup")))
					return false;

				if (m_parameter.ObjectID != 0 && prX.Terms.HasTerm("object") && !CompareParameter(m_parameter.ObjectID, prX.Terms.FindTerms("object")))
					return false;

				if (!string.IsNullOrEmpty(m_parameter.ObjectGroupCode) && prX.Terms.HasTerm("objectgroup") && !CompareParameterGroup(m_parameter.ObjectGroupCode, prX.Terms.FindTerms("objectgroup")))
					return false;

				if (m_parameter.UserID != 0 && prX.Terms.HasTerm("user") && !CompareParameter(m_parameter.UserID, prX.Terms.FindTerms("user")))
					return false;

				if (!string.IsNullOrEmpty(m_parameter.UserGroupCode) && prX.Terms.HasTerm("usergroup") && !CompareParameterGroup(m_parameter.UserGroupCode, prX.Terms.FindTerms("usergroup")))
					return false;
				// Date-based terms are checked only when a document time is set. The date term
				// compares the date with its time cut to midnight, so an equality term matches any
				// time on that day.
				if (DateTime.Compare(m_parameter.DateTime, DateTime.MinValue) != 0)
				{
					if (prX.Terms.HasTerm("date") && !CompareParameter(new DateTime(m_parameter.DateTime.Year, m_parameter.DateTime.Month, m_parameter.DateTime.Day, 0, 0, 0), prX.Terms.FindTerms("date")))
						return false;

					if (prX.Terms.HasTerm("time") && !CompareParameter(m_parameter.DateTime, prX.Terms.FindTerms("time")))
						return false;
					if (prX.Terms.HasTerm("weekdays") && !CompareWeekDay(m_parameter.DateTime, prX.Terms.FindTerms("weekdays")))
						return false;
				}

				if (m_parameter.DocumentSum != double.MinValue && prX.Terms.HasTerm("documentsum") && !CompareParameter(m_parameter.DocumentSum, prX.Terms.FindTerms("documentsum")))
					return false;

				if (m_parameter.TurnoverSum != double.MinValue && prX.Terms.HasTerm("turnoversum") && !CompareParameter(m_parameter.TurnoverSum, prX.Terms.FindTerms("turnoversum")))
					return false;

				if (m_parameter.PaymentSum != double.MinValue && prX.Terms.HasTerm("paymentsum") && !CompareParameter(m_parameter.PaymentSum, prX.Terms.FindTerms("paymentsum")))
					return false;

				if (m_parameter.UnpaidDocumentsSum != double.MinValue && prX.Terms.HasTerm("unpaiddocumentssum") && !CompareParameter(m_parameter.UnpaidDocumentsSum, prX.Terms.FindTerms("unpaiddocumentssum")))
					return false;

				if (prX.Terms.HasTerm("containsgood") && !ContainsGood(prX.Terms.FindTerms("containsgood")))
					return false;

				if (prX.Terms.HasTerm("containsggroup") && !ContainsGoodsGroup(prX.Terms.FindTerms("containsggroup")))
					return false;

				// Unlike the document sums above, the following terms have no unset-value guard
				// and are always compared when present.
				if (prX.Terms.HasTerm("monthturnoversum") && !CompareParameter(m_parameter.MonthTurnoverSum, prX.Terms.FindTerms("monthturnoversum")))
					return false;

				if (prX.Terms.HasTerm("duplicatedrows") && !CompareBoolean(m_parameter.DuplicatedRows, prX.Terms.FindTerms("duplicatedrows")))
					return false;

				if (prX.Terms.HasTerm("insufficientqtty") && !CompareBoolean(m_parameter.InsufficientQtty, prX.Terms.FindTerms("insufficientqtty")))
					return false;

				if (prX.Terms.HasTerm("lossprice") && !CompareBoolean(m_parameter.LossPrice, prX.Terms.FindTerms("lossprice")))
					return false;

				if (prX.Terms.HasTerm("advancepaymentbalance") && !CompareParameter(m_parameter.AdvancePaymentBalance, prX.Terms.FindTerms("advancepaymentbalance")))
					return false;

				if (prX.Terms.HasTerm("advpaymentbalanceinobject") && !CompareParameter(m_parameter.AdvancePaymentBalanceInObject, prX.Terms.FindTerms("advpaymentbalanceinobject")))
					return false;

				if (prX.Terms.HasTerm("monthturnoversumincloperation") && !CompareParameter(m_parameter.MonthTurnoverSum + m_parameter.DocumentSum, prX.Terms.FindTerms("monthturnoversumincloperation")))
					return false;

				// Right-hand expressions here are evaluated before
				// CalculateGlobalDescriptionVariables runs, so varGlobalRows and the varAffected
				// variables are still 0 while global terms are checked.
				if (prX.Terms.HasTerm("globalquantitysum") && !CompareParameter(m_dictDescriptionVariables["varGlobalQuantity"], prX.Terms.FindTerms("globalquantitysum")))
					return false;
			}

			return bResult;
		}

		private bool ContainsGood(Collection ruleTerms)
		{
			int iGood;
			bool bResult = true;
			iGood = 0;
			// All terms must pass. For each term the good ID after the equals sign is looked for
			// in every row, New rows included.
			foreach (TPriceRuleTerm ruleTermX in ruleTerms)
			{
				bool bGoodResult;
				iGood = Conversions.ToInteger(ruleTermX.Term.Substring(ruleTermX.Term.IndexOf("=") + 1).Trim());
				bGoodResult = false;
				foreach (TRowData rowX in m_parameter.Goods)
				{
					if (rowX.GoodID == iGood)
					{
						bGoodResult = true;
						break;
					}
				}

				// Same as found == Logic: (containsgood=15) passes when a row with good 15 exists,
				// and (not containsgood=15) passes when none does.
				bGoodResult = !(bGoodResult ^ ruleTermX.Logic);

				bResult &= bGoodResult;
			}

			return bResult;
		}

		private bool ContainsGoodsGroup(Collection ruleTerms)
		{
			string sGoodGroup;
			bool bResult = true;
			sGoodGroup = string.Empty;
			foreach (TPriceRuleTerm ruleTermX in ruleTerms)
			{
				bool bGoodGroupResult;
				sGoodGroup = ruleTermX.Term.Substring(ruleTermX.Term.IndexOf("=") + 1).Trim();
				bGoodGroupResult = false;
				foreach (TRowData rowX in m_parameter.Goods)
				{
					// Prefix match on the lower-cased group code; the term text is already
					// lower-cased by LoadRule. Group 0102 matches containsggroup=01.
					if (rowX.GroupCode.ToLower().StartsWith(sGoodGroup))
					{
						bGoodGroupResult = true;
						break;
					}
				}

				bGoodGroupResult = !(bGoodGroupResult ^ ruleTermX.Logic);
				bResult &= bGoodGroupResult;
			}

			return bResult;
		}

		private bool LocalTerm(TRowData rowX, PriceRule prX)
		{
			bool bResult;
			// Every local term is evaluated with no early exit; any failure leaves the result
			// false. A rule without local terms matches every row.
			if (prX.Terms.HasLocalTerms())
			{
				bResult = true;
				if (rowX.GoodID != 0 && prX.Terms.HasTerm("good") && !CompareParameter(rowX.GoodID, prX.Terms.FindTerms("good")))
					bResult = false;

				if (!string.IsNullOrEmpty(rowX.GroupCode) && prX.Terms.HasTerm("goodgroup") && !CompareParameterGroup(rowX.GroupCode, prX.Terms.FindTerms("goodgroup")))
					bResult = false;


				// The goodqttysum term is checked only when the total quantity of this good across
				// all rows is nonzero.
				if (m_parameter.SumGoodQtty(rowX.GoodID) != 0)
				{
					if (prX.Terms.HasTerm("goodqttysum") && !CompareParameter(m_parameter.SumGoodQtty(rowX.GoodID), prX.Terms.FindTerms("goodqttysum")))
						bResult = false;
				}
			}
			else
			{
				bResult = true;
			}

			return bResult;
		}

		private bool CompareParameter(string Param, Collection colTerms)
		{
			// Exact, case-sensitive text match: with Logic true the value must equal the right
			// side, and with not it must differ.
			foreach (TPriceRuleTerm ruleTermX in colTerms)
			{
				string sRightString;
				sRightString = ruleTermX.Term.Substring(ruleTermX.Term.IndexOf("=") + 1).Trim();
				if (ruleTermX.Logic)
				{
					if (string.Compare(Param, sRightString, false) != 0)
						return false;
				}
				else if (string.Compare(Param, sRightString, false) == 0)
				{
					return false;
				}
			}

			return true;
		}

		private bool CompareParameter(double Param, Collection colTerms)
		{
			double dRightVar = 0d;
			foreach (TPriceRuleTerm ruleTermX in colTerms)
			{
				int iLogicPosition;
				string sSign;
				iLogicPosition = -1;
				// For two-character operators the position is moved to the equals sign, so the
				// right side always starts one character after iLogicPosition. In documentsum>=100
				// the equals sign is at 12 and the right side is 100.
				if (ruleTermX.Term.IndexOf(">=") > -1)
				{
					iLogicPosition = ruleTermX.Term.IndexOf(">=") + 1;
					sSign = ">";
				}
				else if (ruleTermX.Term.IndexOf("<=") > -1)
				{
					iLogicPosition = ruleTermX.Term.IndexOf("<=") + 1;
					sSign = "<";
				}
				else
				{
					iLogicPosition = ruleTermX.Term.IndexOf("=");
					sSign = "=";
				}

				// When no operator position greater than 0 is found, dRightVar keeps the previous
				// term's value, or 0 for the first term.
				if (iLogicPosition > 0)
				{
					string sRightString;
					sRightString = ruleTermX.Term.Substring(iLogicPosition + 1).Trim();
					// The right side may contain description variables, for example
					// turnoversum*0.5, which are replaced by their current values before
					// calculation.
					dRightVar = EvaluateExpression(ReplaceDescriptionVariables(sRightString));
				}

				if (string.Compare(sSign, "<", false) == 0)
				{
					// Relational operators bind tighter than ^, so the test is (Param <=
					// dRightVar) != Logic. With documentsum>=100 and a sum of 80, 80 >= 100 is
					// false, which differs from Logic true, so the rule fails.
					if (Param <= dRightVar ^ ruleTermX.Logic)
						return false;
				}
				else if (string.Compare(sSign, ">", false) == 0)
				{
					if (Param >= dRightVar ^ ruleTermX.Logic)
						return false;
				}
				else if (string.Compare(sSign, "=", false) == 0)
				{
					if (Param == dRightVar ^ ruleTermX.Logic)
						return false;
				}
				else
				{
					MessageBox.Show("Comparing rule parameters error. Telbebex.Operations.PriceRule.PRInterpretator.CompareParameter()");
				}
			}

			return true;
		}

		private bool CompareBoolean(bool value, Collection colTerms)
		{
			bool bResult = false;

			// An empty collection gives false. Otherwise the result is true if any term's Logic
			// equals the value, so (duplicatedrows) needs true and (not duplicatedrows) needs
			// false.
			if (colTerms.Count > 0)
			{
				foreach (TPriceRuleTerm ruleTermX in colTerms)
				{
					if (!(ruleTermX.Logic ^ value))
						bResult = true;
				}
			}

			return bResult;
		}

		private bool CompareWeekDay(DateTime Param, Collection colTerms)
		{
			bool bResult = false;
			if (colTerms.Count > 0)
			{
				string sDays;
				sDays = "0000000";
				// Only the right side of the last term is kept; earlier weekdays terms are
				// overwritten.
				foreach (TPriceRuleTerm ruleTermX in colTerms)
				{
					string sRightString;
					sRightString = ruleTermX.Term.Substring(ruleTermX.Term.IndexOf("=") + 1).Trim();
					sDays = sRightString;
				}

				// The mask must have at least seven characters, Monday first and Sunday last; a
				// shorter mask fails every day. With 1111100, Monday to Friday pass and weekends
				// fail.
				if (sDays.Length > 6)
				{
					switch (Param.DayOfWeek)
					{
						case DayOfWeek.Monday:
							{
								if (string.Compare(Conversions.ToString(sDays[0]), "1", false) == 0)
									bResult = true;
								break;
							}

						case DayOfWeek.Tuesday:
							{
								if (string.Compare(Conversions.ToString(sDays[1]), "1", false) == 0)
									bResult = true;
								break;
							}

						case DayOfWeek.Wednesday:
							{
								if (string.Compare(Conversions.ToString(sDays[2]), "1", false) == 0)
									bResult = true;
								break;
							}

						case DayOfWeek.Thursday:
							{
								if (string.Compare(Conversions.ToString(sDays[3]), "1", false) == 0)
									bResult = true;
								break;
							}

						case DayOfWeek.Friday:
							{
								if (string.Compare(Conversions.ToString(sDays[4]), "1", false) == 0)
									bResult = true;
								break;
							}

						case DayOfWeek.Saturday:
							{
								if (string.Compare(Conversions.ToString(sDays[5]), "1", false) == 0)
									bResult = true;
								break;
							}

						// DayOfWeek.Sunday is the only value left here, so it reads the seventh
						// character.
						default:
							{
								if (string.Compare(Conversions.ToString(sDays[6]), "1", false) == 0)
									bResult = true;
								break;
							}
					}
				}
			}

			return bResult;
		}

		private bool CompareOperation(Collection colTerms)
		{
			int iOperPosition;
			string[] arrTerms = new[] { "" };
			string sOperation;
			foreach (TPriceRuleTerm ruleTermX in colTerms)
			{
				bool bFound = false;
				iOperPosition = ruleTermX.Term.IndexOf("=") + 1;
				if (iOperPosition > 0)
				{
					// The right side is a comma-separated list of operation type numbers, for
					// example operation=2,14.
					arrTerms = ruleTermX.Term.Substring(iOperPosition).Split(',');
				}

				if (arrTerms.Length > 0)
				{
					foreach (string term in arrTerms)
					{
						sOperation = term;
						// The checked cast throws OverflowException for numbers outside 0 to 255,
						// and non-numeric entries also throw; both end the run through GetResult's
						// handler.
						if ((byte)m_parameter.OperType == checked((byte)Conversions.ToInteger(sOperation)))
							bFound = true;
					}
				}

				// A plain term needs the current operation in its list, and a not term needs it
				// absent.
				if (bFound != ruleTermX.Logic)
					return false;
			}

			return true;
		}

		private bool CompareParameter(DateTime Param, Collection colTerms)
		{

			DateTime dRightDatePart = default(DateTime);
			foreach (TPriceRuleTerm ruleTermX in colTerms)
			{
				DateTime dRightPart;
				int iLogicPosition;
				string sSign;
				iLogicPosition = -1;
				if (ruleTermX.Term.IndexOf(">=") > -1)
				{
					iLogicPosition = ruleTermX.Term.IndexOf(">=") + 1;
					sSign = ">";
				}
				else if (ruleTermX.Term.IndexOf("<=") > -1)
				{
					iLogicPosition = ruleTermX.Term.IndexOf("<=") + 1;
					sSign = "<";
				}
				else
				{
					iLogicPosition = ruleTermX.Term.IndexOf("=");
					sSign = "=";
				}

				// Parsed with the ru-RU culture, so dates are read day first, in the dd.MM.yyyy
				// order.
				dRightPart = DateTime.Parse(ruleTermX.Term.Substring(iLogicPosition + 1).Trim(), new System.Globalization.CultureInfo("ru-RU", true));
				if (iLogicPosition > 0)
				{
					// For time terms only the clock time is taken, and it is set on the document's
					// own date. With time>=09:30 and a document at 10:15 the comparison is 10:15
					// against 09:30 on the same day, so the term passes.
					if (ruleTermX.Term.Trim().ToLower().StartsWith("time"))
						dRightDatePart = new DateTime(Param.Year, Param.Month, Param.Day, dRightPart.Hour, dRightPart.Minute, dRightPart.Second);
					else
						dRightDatePart = dRightPart;
				}

				if (string.Compare(sSign, "<", false) == 0)
				{
					// Same XOR rule as the numeric overload: the term fails when the comparison
					// result differs from Logic.
					if (DateTime.Compare(Param, dRightDatePart) <= 0 ^ ruleTermX.Logic)
						return false;
				}
				else if (string.Compare(sSign, ">", false) == 0)
				{
					if (DateTime.Compare(Param, dRightDatePart) >= 0 ^ ruleTermX.Logic)
						return false;
				}
				else if (string.Compare(sSign, "=", false) == 0)
				{
					if (DateTime.Compare(Param, dRightDatePart) == 0 ^ ruleTermX.Logic)
						return false;
				}
				else
				{
					MessageBox.Show("Comparing rule parameters error. Telbebex.Operations.PriceRule.PRInterpretator.CompareParameter()");
				}
			}

			return true;
		}

		private bool CompareParameter(int Param, Collection colTerms)
		{
			// Integer parameters are widened to double and compared by the numeric overload.
			return CompareParameter((double)Param, colTerms);
		}

		private bool CompareParameterGroup(string Param, Collection colTerms)
		{
			string sRightPart;
			foreach (TPriceRuleTerm ruleTermX in colTerms)
			{
				sRightPart = ruleTermX.Term.Substring(ruleTermX.Term.IndexOf("=") + 1).Trim();
				// Case-insensitive prefix match: group 0102 passes (goodgroup=01) and fails (not
				// goodgroup=01).
				if (ruleTermX.Logic ^ Param.ToLower().StartsWith(sRightPart.ToLower()))
					return false;
			}

			return true;
		}

		private PriceRule LoadRule(TRuleStructure ruleX)
		{
			int iLogicEnd, iThenPosition, i, iLogicStart;
			PriceRule prX = new PriceRule();
			// The scan starts at index 2, so the first two characters of the script are never
			// searched for a term.
			i = 2;
			// then is found without regard to case. Everything before it is scanned for
			// parenthesised terms, and everything after it becomes the action.
			iThenPosition = ruleX.Script.ToLower().IndexOf("then");
			while (i < iThenPosition)
			{
				iLogicStart = ruleX.Script.IndexOf("(", i, iThenPosition - i);
				iLogicEnd = ruleX.Script.IndexOf(")", i, iThenPosition - i);
				// Each pass takes the next parenthesised text before then; text outside
				// parentheses, such as and, is ignored. Parsing stops when no complete pair
				// remains.
				if ((iLogicStart > -1) & (iLogicEnd > -1))
				{
					string sTerm;
					sTerm = ruleX.Script.Substring(iLogicStart + 1, iLogicEnd - iLogicStart - 1);
					i = iLogicEnd + 1;
					TPriceRuleTerm ruleTermX;
					// From if (partner=12) and (not goodgroup=01) then price=price*0.9 this yields
					// partner=12 with Logic true and goodgroup=01 with Logic false; term text is
					// lower-cased, and the not prefix is removed.
					if (sTerm.Trim().ToLower().StartsWith("not"))
					{
						ruleTermX.Logic = false;
						ruleTermX.Term = sTerm.Trim().ToLower().Substring(3).Trim();
					}
					else
					{
						ruleTermX.Logic = true;
						ruleTermX.Term = sTerm.Trim().ToLower();
					}

					prX.Terms.TermsCollection.Add(ruleTermX);
				}
				else
				{
					i = iThenPosition;
				}
			}

			prX.Caption = ruleX.Name;
			// The action keeps its original case; later steps lower-case it where needed.
			prX.ActionString = ruleX.Script.Substring(iThenPosition + 4).Trim();

			return prX;
		}

		public bool ShowPreview()
		{
			// True if any rule changed rows successfully or produced a payment.
			foreach (TResultStructure resultX in m_results)
			{
				if (resultX.RuleResult == Result.Success | resultX.RuleResult == Result.Payment)
					return true;
			}

			return false;
		}

		private void InitDescriptionVariables()
		{
			// Built fresh for each rule. The custom comparer sets the key order that
			// ReplaceDescriptionVariables uses when substituting.
			m_dictDescriptionVariables = new System.Collections.Generic.SortedDictionary<string, double>(new DescriptionVariablesComparer());
			m_dictDescriptionVariables.Clear();
			// Row-level variables start at 0 and are filled per row by CalculateLocalVariables;
			// document-level ones are copied from the parameter.
			m_dictDescriptionVariables.Add("Qtty", 0d);
			m_dictDescriptionVariables.Add("Price", 0d);
			m_dictDescriptionVariables.Add("PrcSum", 0d);
			m_dictDescriptionVariables.Add("Discount", 0d);
			m_dictDescriptionVariables.Add("GoodPrcIn", 0d);
			m_dictDescriptionVariables.Add("PaymentSum", m_parameter.PaymentSum);
			m_dictDescriptionVariables.Add("TurnoverSum", m_parameter.TurnoverSum);
			m_dictDescriptionVariables.Add("QuantitySum", 0d);
			m_dictDescriptionVariables.Add("LastSalePrc", 0d);
			m_dictDescriptionVariables.Add("DocumentSum", m_parameter.DocumentSum);
			m_dictDescriptionVariables.Add("varGlobalSum", 0d);
			m_dictDescriptionVariables.Add("GoodPrcOut01", 0d);
			m_dictDescriptionVariables.Add("GoodPrcOut02", 0d);
			m_dictDescriptionVariables.Add("GoodPrcOut03", 0d);
			m_dictDescriptionVariables.Add("GoodPrcOut04", 0d);
			m_dictDescriptionVariables.Add("GoodPrcOut05", 0d);
			m_dictDescriptionVariables.Add("GoodPrcOut06", 0d);
			m_dictDescriptionVariables.Add("GoodPrcOut07", 0d);
			m_dictDescriptionVariables.Add("GoodPrcOut08", 0d);
			m_dictDescriptionVariables.Add("GoodPrcOut09", 0d);
			m_dictDescriptionVariables.Add("GoodPrcOut10", 0d);
			m_dictDescriptionVariables.Add("varGlobalRows", 0d);
			m_dictDescriptionVariables.Add("varAffectedSum", 0d);
			m_dictDescriptionVariables.Add("varAffectedRows", 0d);
			m_dictDescriptionVariables.Add("MonthTurnoverSum", m_parameter.MonthTurnoverSum);
			m_dictDescriptionVariables.Add("varGlobalQuantity", 0d);
			m_dictDescriptionVariables.Add("varGlobalPriceSum", 0d);
			m_dictDescriptionVariables.Add("UnpaidDocumentsSum", m_parameter.UnpaidDocumentsSum);
			m_dictDescriptionVariables.Add("varAffectedQuantity", 0d);
			m_dictDescriptionVariables.Add("varAffectedPriceSum", 0d);
			m_dictDescriptionVariables.Add("AdvancePaymentBalance", m_parameter.AdvancePaymentBalance);
			m_dictDescriptionVariables.Add("AdvPaymentBalanceInObject", m_parameter.AdvancePaymentBalanceInObject);
			m_dictDescriptionVariables.Add("MonthTurnoverSumInclOperation", m_parameter.DocumentSum + m_parameter.MonthTurnoverSum);
			// Totals cover every row, including New rows added by earlier rules; varGlobalPriceSum
			// adds unit prices, not row sums.
			foreach (TRowData rowX in m_parameter.Goods)
			{
				m_dictDescriptionVariables["varGlobalQuantity"] = m_dictDescriptionVariables["varGlobalQuantity"] + rowX.Qtty;
				m_dictDescriptionVariables["varGlobalSum"] = m_dictDescriptionVariables["varGlobalSum"] + rowX.PriceSum;
				m_dictDescriptionVariables["varGlobalPriceSum"] = m_dictDescriptionVariables["varGlobalPriceSum"] + rowX.Price;
			}
		}

		private void CalculateGlobalDescriptionVariables(PriceRule prX)
		{
			bool bAffected = false;

			//get global variables values
			m_dictDescriptionVariables["varGlobalRows"] = m_parameter.Goods.Count;
			// Affected counters are reset to 0 and filled only if the action text mentions one of
			// them.
			m_dictDescriptionVariables["varAffectedRows"] = 0d;
			m_dictDescriptionVariables["varAffectedQuantity"] = 0d;
			m_dictDescriptionVariables["varAffectedSum"] = 0d;
			m_dictDescriptionVariables["varAffectedPriceSum"] = 0d;
			bAffected = HaveAffectedRowsVariables(prX);
			foreach (TRowData rowX in m_parameter.Goods)
			{
				// A row counts as affected when it passes the local terms and is not New. This
				// runs before any row in this rule is changed, so the totals use pre-rule values.
				if (bAffected && LocalTerm(rowX, prX) && rowX.State != RowState.New)
				{
					m_dictDescriptionVariables["varAffectedRows"] = (int)Math.Round(m_dictDescriptionVariables["varAffectedRows"]) + 1;
					m_dictDescriptionVariables["varAffectedQuantity"] = m_dictDescriptionVariables["varAffectedQuantity"] + rowX.Qtty;
					m_dictDescriptionVariables["varAffectedSum"] = m_dictDescriptionVariables["varAffectedSum"] + rowX.PriceSum;
					m_dictDescriptionVariables["varAffectedPriceSum"] = m_dictDescriptionVariables["varAffectedPriceSum"] + rowX.Price;
				}
			}
		}

		private bool HaveAffectedRowsVariables(PriceRule prX)
		{
			bool bResult = false;
			// Plain substring search on the lower-cased action, so a name anywhere in the action,
			// even inside other text, turns the counting on.
			if (!(prX.ActionString.ToLower().IndexOf("varaffectedrows") == -1) | !(prX.ActionString.ToLower().IndexOf("varaffectedquantity") == -1) | !(prX.ActionString.ToLower().IndexOf("varaffectedsum") == -1) | !(prX.ActionString.ToLower().IndexOf("varaffectedpricesum") == -1))
				bResult = true;
			return bResult;
		}

		private void CalculateLocalVariables(TRowData rowX)
		{
			//get local variables values
			m_dictDescriptionVariables["Qtty"] = rowX.Qtty;
			m_dictDescriptionVariables["Price"] = rowX.Price;
			// QuantitySum is the total quantity of this good across all rows, not just this row.
			m_dictDescriptionVariables["QuantitySum"] = m_parameter.SumGoodQtty(rowX.GoodID);
			m_dictDescriptionVariables["Discount"] = rowX.Discount;
			m_dictDescriptionVariables["PrcSum"] = rowX.PriceSum;
			m_dictDescriptionVariables["LastSalePrc"] = rowX.LastSalePrice;
			m_dictDescriptionVariables["GoodPrcIn"] = rowX.PriceIn;
			// PriceGroups must have at least ten entries; a shorter array throws and ends the run
			// through GetResult.
			m_dictDescriptionVariables["GoodPrcOut01"] = rowX.PriceGroups[0];
			m_dictDescriptionVariables["GoodPrcOut02"] = rowX.PriceGroups[1];
			m_dictDescriptionVariables["GoodPrcOut03"] = rowX.PriceGroups[2];
			m_dictDescriptionVariables["GoodPrcOut04"] = rowX.PriceGroups[3];
			m_dictDescriptionVariables["GoodPrcOut05"] = rowX.PriceGroups[4];
			m_dictDescriptionVariables["GoodPrcOut06"] = rowX.PriceGroups[5];
			m_dictDescriptionVariables["GoodPrcOut07"] = rowX.PriceGroups[6];
			m_dictDescriptionVariables["GoodPrcOut08"] = rowX.PriceGroups[7];
			m_dictDescriptionVariables["GoodPrcOut09"] = rowX.PriceGroups[8];
			m_dictDescriptionVariables["GoodPrcOut10"] = rowX.PriceGroups[9];
		}

		private double EvaluateExpression(string expression)
		{
			double ret;
			ret = 0d;
			// Substitution happens here even when the caller has already substituted, so callers
			// can pass raw rule text.
			expression = ReplaceDescriptionVariables(expression);
			m_calculator = new Calculator();
			ret = m_calculator.CalcString(expression);
			m_calculator = null;

			return ret;
		}

		private string ReplaceDescriptionVariables(string expression)
		{
			string sResult = expression;
			foreach (string sKey in m_dictDescriptionVariables.Keys)
			{
				// The whole expression is lower-cased as soon as any key is found. Some names
				// contain others, for example TurnoverSum inside MonthTurnoverSum, so the
				// comparer's key order decides which one is replaced first.
				if (sResult.ToLower().IndexOf(sKey.ToLower()) != -1)
					sResult = sResult.ToLower().Replace(sKey.ToLower(), Conversions.ToString(m_dictDescriptionVariables[sKey]));
			}

			return sResult;
		}

		private RowState ExecuteRuleAction(string sScript, ref TRowData rowX, ref TResultStructure resX)
		{
			RowState nResult = RowState.NotChanged;
			try
			{
				ExpresionType expresionType;
				// Assignments to price or discount and commands are handled; any other action
				// throws a syntax error, which is caught below and recorded as PriceRuleError.
				expresionType = ExpressionType(sScript);
				switch (expresionType)
				{
					case ExpresionType.Expression:
						{
							string sLowerScript = sScript.ToLower();
							string sRExpression = sLowerScript.Substring(sLowerScript.IndexOf("=") + 1).Trim();
							string sLOperand = sLowerScript.Substring(0, sLowerScript.IndexOf("=")).Trim();
							if (ValidateExpression(sRExpression))
							{
								double dResult;
								dResult = 0d;
								// A right side starting with rnd is rounded after evaluation:
								// price=rnd price*0.95 with a price of 41 evaluates 38.95 and
								// stores 39.
								if (sRExpression.StartsWith("rnd"))
								{
									if (sRExpression.Length > 4)
										dResult = Math.Round(EvaluateExpression(sRExpression.Substring(4).Trim()));
									else
										dResult = 0d;
								}
								else
								{
									dResult = EvaluateExpression(sRExpression);
								}

								// A NaN result leaves the row unchanged and marks the rule as
								// PriceRuleError.
								if (!double.IsNaN(dResult))
								{
									SetOperandValue(ref rowX, sLOperand, dResult);
									resX.RuleResult = Result.Success;
								}
								else
								{
									MessageBox.Show("ExecuteRuleAction() - Rule Calculation Error");
									resX.RuleResult = Result.PriceRuleError;
								}

								// Only this assignment path returns Changed; command actions
								// return NotChanged, so they never set a row's state.
								nResult = RowState.Changed;
							}
							else
							{
								MessageBox.Show("ExecuteRuleAction() - Rule Validation Error");
								resX.RuleResult = Result.PriceRuleError;
							}

							break;
						}

					case ExpresionType.Command:
						{
							int iSpace;
							iSpace = sScript.IndexOf(" ");
							// Appending a space lets the Substring calls below run for commands
							// written without an argument.
							if (iSpace == -1)
							{
								//a command without an argument, such as exit or stop
								sScript += " ";
								iSpace = sScript.Length - 1;
							}
							// A command matched by prefix in ExpressionType but not named in this
							// chain, such as addglobalgood, falls through and leaves the result as
							// it was.
							string sCommand = sScript.Substring(0, iSpace).ToLower();
							if (string.Compare(sCommand, "exit", false) == 0)
							{
								//exit the interpretator immediately
								resX.Message = sScript.Substring(iSpace + 1);
								resX.RuleResult = Result.ExitRules;
							}
							else if (string.Compare(sCommand, "stop", false) == 0)
							{
								resX.Message = sScript.Substring(iSpace + 1);
								resX.RuleResult = Result.StopOperation;
							}
							else if (string.Compare(sCommand, "message", false) == 0)
							{
								resX.Message = sScript.Substring(iSpace + 1);
								resX.RuleResult = Result.Message;
							}
							else if (string.Compare(sCommand, "email", false) == 0)
							{
								resX.Message = sScript.Substring(iSpace + 1);
								resX.RuleResult = Result.Email;
							}
							else if (string.Compare(sCommand, "addgood", false) == 0)
							{
								AddNewGoods(sScript.Substring(iSpace + 1));
								resX.RuleResult = Result.Success;
							}
							else if (string.Compare(sCommand, "payment", false) == 0)
							{
								// Evaluated and added once for every matched row, so a per-row
								// payment expression adds up across rows.
								m_parameter.PaymentTransaction += EvaluateExpression(sScript.Substring(iSpace + 1));
								resX.RuleResult = Result.Payment;
							}

							break;
						}

					default:
						throw new Exception("Syntax error");
				}
			}
			catch (Exception exc)
			{
				resX.Message = exc.Message;
				resX.RuleResult = Result.PriceRuleError;
				MessageBox.Show("ExecuteRuleAction() - Rule Calculation Error");
			}

			return nResult;
		}

		private void AddNewGoods(string sScript)
		{
			double dQtty, dPrice;
			int iGoodID = 0;
			dQtty = 1;
			dPrice = 0;

			int iPosition;
			do
			{
				// Items are separated by |, and each is goodID;quantity;price. For example
				// 105;2;0|106;qtty;priceout adds good 105 with quantity 2 at price 0, then good
				// 106 with the current row's quantity.
				iPosition = sScript.IndexOf("|");
				string sItem;
				if (iPosition > -1)
				{
					sItem = sScript.Substring(0, iPosition);
				}
				else
				{
					sItem = sScript;
				}

				int iPos = sItem.IndexOf(";");
				if (iPos > -1)
				{
					iGoodID = Conversions.ToInteger(sItem.Substring(0, iPos));
					sItem = sItem.Substring(iPos + 1);
				}
				else
				{
					// A missing separator throws, and the exception aborts the action; items added
					// before the bad one stay in the list.
					throw new Exception("Wrong ADDGOOD GoodID parameters!");
				}

				iPos = sItem.IndexOf(";");
				if (iPos > -1)
				{
					// Quantity and price are expressions and may use description variables.
					dQtty = EvaluateExpression(sItem.Substring(0, iPos));
					sItem = sItem.Substring(iPos + 1);
				}
				else
				{
					throw new Exception("Wrong ADDGOOD Qtty parameters!");
				}

				// The priceout keyword stores a price of -1 instead of evaluating an expression.
				if (string.Compare(sItem.Trim().ToLower(), "priceout", false) == 0)
				{
					dPrice = -1;
				}
				else
				{
					dPrice = EvaluateExpression(sItem);
				}

				// Items whose quantity evaluates to 0 or less are skipped silently.
				if (dQtty > 0)
					m_parameter.Goods.Add(PromotionGood(iGoodID, dQtty, dPrice));

				// When no | was found the loop ends after this item, so this substring is not used
				// again.
				sScript = sScript.Substring(iPosition + 1);
			}
			while (iPosition > -1);
		}

		private TRowData PromotionGood(int GoodID, double Qtty, double Price)
		{
			// New promotional rows get RowNumber -1 and State New, so later row loops in ApplyRule
			// skip them; PriceSum is simply quantity times price.
			TRowData rowX = new TRowData() {RowNumber = -1, GoodID = GoodID, Qtty = Qtty, Price = Price, PriceSum = Qtty * Price, State = RowState.New};
			return rowX;
		}

		private bool ValidateExpression(string sExpresion)
		{
			bool bResult = true;
			return bResult;
		}

		private double GetOperandValue(TRowData rowX, string sName)
		{
			string sOperandName = sName.ToLower();
			// Names match without regard to case; unknown names give 0. qtty returns the good's
			// total quantity across all rows, not the row's own quantity.
			if (string.Compare(sOperandName, "qtty", false) == 0)
			{
				return m_parameter.SumGoodQtty(rowX.GoodID);
			}
			else if (string.Compare(sOperandName, "price", false) == 0)
			{
				return rowX.Price;
			}
			else if (string.Compare(sOperandName, "qttysum", false) == 0)
			{
				return rowX.QttySum;
			}
			else if (string.Compare(sOperandName, "discount", false) == 0)
			{
				return rowX.Discount;
			}
			else if (string.Compare(sOperandName, "pricesum", false) == 0)
			{
				return rowX.PriceSum;
			}
			else if (string.Compare(sOperandName, "lastsaleprc", false) == 0)
			{
				return rowX.LastSalePrice;
			}
			else if (string.Compare(sOperandName, "goodprcin", false) == 0)
			{
				return rowX.PriceIn;
			}
			else if (string.Compare(sOperandName, "goodprcout01", false) == 0)
			{
				return rowX.PriceGroups[0];
			}
			else if (string.Compare(sOperandName, "goodprcout02", false) == 0)
			{
				return rowX.PriceGroups[1];
			}
			else if (string.Compare(sOperandName, "goodprcout03", false) == 0)
			{
				return rowX.PriceGroups[2];
			}
			else if (string.Compare(sOperandName, "goodprcout04", false) == 0)
			{
				return rowX.PriceGroups[3];
			}
			else if (string.Compare(sOperandName, "goodprcout05", false) == 0)
			{
				return rowX.PriceGroups[4];
			}
			else if (string.Compare(sOperandName, "goodprcout06", false) == 0)
			{
				return rowX.PriceGroups[5];
			}
			else if (string.Compare(sOperandName, "goodprcout07", false) == 0)
			{
				return rowX.PriceGroups[6];
			}
			else if (string.Compare(sOperandName, "goodprcout08", false) == 0)
			{
				return rowX.PriceGroups[7];
			}
			else if (string.Compare(sOperandName, "goodprcout09", false) == 0)
			{
				return rowX.PriceGroups[8];
			}
			else if (string.Compare(sOperandName, "goodprcout10", false) == 0)
			{
				return rowX.PriceGroups[9];
			}
			else
			{
				return 0;
			}
		}

		private bool SetOperandValue(ref TRowData rowX, string sName, double dValue)
		{
			bool bResult = true;
			string sOperandName = sName.ToLower();
			// Only Price or Discount is written, and unknown names are ignored. No other field of
			// the row, such as PriceSum, is recomputed here.
			if (string.Compare(sOperandName, "price", false) == 0)
			{
				rowX.Price = dValue;
			}
			else if (string.Compare(sOperandName, "discount", false) == 0)
			{
				rowX.Discount = dValue;
			}

			return bResult;
		}

		private ExpresionType ExpressionType(string sScript)
		{
			// Commands are checked first by prefix, so any action starting with a command keyword
			// is a command whatever follows.
			foreach (string sCommand in arrCommands)
			{
				if (sScript.ToLower().StartsWith(sCommand))
				{
					return ExpresionType.Command;
				}
			}

			if (sScript.IndexOf("=") > -1)
			{
				string sLOperator;
				// An assignment needs an equals sign and a left side that is exactly price or
				// discount after trimming, compared in lower case.
				sLOperator = sScript.Substring(0, sScript.IndexOf("=")).Trim();
				foreach (string sLOperand in arrLeftSideOperand)
				{
					if (string.Compare(sLOperator.ToLower(), sLOperand, false) == 0)
						return ExpresionType.Expression;
				}
			}

			return ExpresionType.ExpressionError;
		}
	}
}
