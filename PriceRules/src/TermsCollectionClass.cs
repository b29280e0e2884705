/*
 * Wraps a one-based Visual Basic Collection of TPriceRuleTerm items and answers queries about it
 * by term name. Most lookups go through CompareTerm, which takes the text before a comparison sign
 * as the term's name and matches it case-insensitively. LocalTerms instead matches by prefix. The
 * two name arrays split known names into a local set and a global set, and DeleteTerm edits the
 * stored collection in place.
 */
using System;
using Microsoft.VisualBasic;

namespace PriceRules.Telbebex.Operations.PriceRules
{
	public class TermsCollectionClass
	{
		/// <summary>
		/// HasLocalTerms tests these names exactly; LocalTerms uses them as prefixes.
		/// </summary>
		private string[] LocalProperties = { "good", "goodgroup", "goodqttysum" };
		private string[] GlobalProperties = { "partner", "partnergroup", "object", "objectgroup", "user", "usergroup",
												"time", "date", "documentsum", "turnoversum", "paymentsum", "weekdays", "unpaiddocumentssum",
												"containsgood", "containsggroup", "operation", "monthturnoversum", "duplicatedrows",
												"insufficientqtty", "lossprice", "advancepaymentbalance", "advpaymentbalanceinobject",
												"monthturnoversumincloperation", "globalquantitysum" };
		private Microsoft.VisualBasic.Collection m_termsCollection;

		public Microsoft.VisualBasic.Collection TermsCollection
		{
			get
			{
				return m_termsCollection;
			}
			set
			{
				m_termsCollection = value;
			}
		}

		public TermsCollectionClass()
		{
			m_termsCollection = new Microsoft.VisualBasic.Collection();
		}

		/// <summary>
		/// Returns a new, unkeyed collection holding every term whose name matches sName. The
		/// stored collection is not changed.
		/// </summary>
		public Microsoft.VisualBasic.Collection FindTerms(string sName)
		{
			TPriceRuleTerm termX = default(TPriceRuleTerm);
			Microsoft.VisualBasic.Collection cTermsCollection = new Microsoft.VisualBasic.Collection();

			foreach (object item in m_termsCollection)
			{
				termX = item == null ? default(TPriceRuleTerm) : (TPriceRuleTerm)item;
				if (CompareTerm(termX, sName))
				{
					cTermsCollection.Add(termX,null, null, null);
				}

			}

			return cTermsCollection;
		}

		public bool HasTerm(string sName)
		{
			TPriceRuleTerm termX = default(TPriceRuleTerm);

			foreach (object item in m_termsCollection)
			{
				termX = item == null ? default(TPriceRuleTerm) : (TPriceRuleTerm)item;
				if (CompareTerm(termX, sName))
				{
					return true;
				}

			}

			return false;
		}

		public bool HasTerm(string sName, bool bLogic)
		{
			TPriceRuleTerm termX = default(TPriceRuleTerm);

			foreach (object item in m_termsCollection)
			{
				termX = item == null ? default(TPriceRuleTerm) : (TPriceRuleTerm)item;
				// Both conditions are evaluated here, and a term counts only if its name and its
				// Logic flag both match.
				if (CompareTerm(termX, sName) & termX.Logic == bLogic)
				{
					return true;
				}

			}

			return false;
		}

		public bool HasGlobalTerms()
		{
			TPriceRuleTerm termX = default(TPriceRuleTerm);

			foreach (object item in m_termsCollection)
			{
				termX = item == null ? default(TPriceRuleTerm) : (TPriceRuleTerm)item;

				foreach (string element in GlobalProperties)
				{
					if (CompareTerm(termX, element))
					{
						return true;
					}
				}
			}

			return false;
		}

		public bool HasLocalTerms()
		{
			TPriceRuleTerm termX = default(TPriceRuleTerm);

			foreach (object item in m_termsCollection)
			{
				termX = item == null ? default(TPriceRuleTerm) : (TPriceRuleTerm)item;

				foreach (string element in LocalProperties)
				{
					if (CompareTerm(termX, element))
					{
						return true;
					}
				}
			}

			return false;
		}

		/// <summary>
		/// The break adds each term at most once, and terms keep their original order.
		/// </summary>
		public Microsoft.VisualBasic.Collection GlobalTerms()
		{
			TPriceRuleTerm termX = default(TPriceRuleTerm);
			Microsoft.VisualBasic.Collection cTermsCollection = new Microsoft.VisualBasic.Collection();

			foreach (object item in m_termsCollection)
			{
				termX = item == null ? default(TPriceRuleTerm) : (TPriceRuleTerm)item;

				foreach (string element in GlobalProperties)
				{
					if (CompareTerm(termX, element))
					{
						cTermsCollection.Add(termX,null, null, null);
						break;
					}
				}
			}

			return cTermsCollection;
		}

		/// <summary>
		/// Splits at the first limiter found in the order &gt;, &lt;, =, not at the earliest
		/// position. So "documentsum&gt;=100" gives "documentsum", and "a=b&gt;c" gives "a=b". With
		/// no limiter, or one at position 0, the whole term text is the name. The comparison is
		/// trimmed, lower-cased and binary.
		/// </summary>
		private bool CompareTerm(TPriceRuleTerm Term, string TermName)
		{
			string sCaption = "";
			string[] Limiters = { ">", "<", "=" };

			foreach (var element in Limiters)
			{
				if (Term.Term.IndexOf(element) > -1)
				{
					sCaption = Term.Term.Substring(0, Term.Term.IndexOf(element)).Trim();
					break;
				}
			}
			if (Microsoft.VisualBasic.CompilerServices.Operators.CompareString(sCaption.ToLower().Trim(), "", false) == 0)
			{
				sCaption = Term.Term;
			}
			if (Microsoft.VisualBasic.CompilerServices.Operators.CompareString(sCaption.ToLower().Trim(), TermName.ToLower().Trim(), false) == 0)
			{
				return true;
			}

			return false;
		}

		public Microsoft.VisualBasic.Collection LocalTerms()
		{
			TPriceRuleTerm termX = default(TPriceRuleTerm);
			Microsoft.VisualBasic.Collection cTermsCollection = new Microsoft.VisualBasic.Collection();

			foreach (object item in m_termsCollection)
			{
				termX = item == null ? default(TPriceRuleTerm) : (TPriceRuleTerm)item;

				foreach (string element in LocalProperties)
				{
					// Uses a prefix test rather than CompareTerm. Under "good", "goodgroup=3" is
					// skipped by the group check and then caught under "goodgroup", while
					// "goodqttysum>2" is taken under "good". Any other text starting with "good"
					// also matches.
					if (termX.Term.ToLower().Trim().StartsWith(element)&!(termX.Term.ToLower().Trim().StartsWith(element.ToLower() + "group")))
					{
						cTermsCollection.Add(termX,null, null, null);
						break;
					}
				}
			}

			return cTermsCollection;
		}

		/// <summary>
		/// Removes every term that matches both sName and bLogic, not just the first one, and
		/// returns true if any was removed.
		/// </summary>
		public bool DeleteTerm(string sName, bool bLogic)
		{
			bool bDeleted = false;
			int k = default(int);

			if (m_termsCollection.Count > 0)
			{
				k = 1;
				do
				{
					// Collection indexes start at 1.
					object item = m_termsCollection[k];
					TPriceRuleTerm termX = item == null ? default(TPriceRuleTerm) : (TPriceRuleTerm)item;
					if (CompareTerm(termX, sName) && (termX.Logic == bLogic))
					{
						// k stays put after a removal because the next item shifts into position
						// k. The loop ends once k passes the shrinking Count.
						m_termsCollection.Remove(k);
						bDeleted = true;
					}else
					{
						k = k + 1;
					}
				} while (k <= m_termsCollection.Count);
			}

			return bDeleted;
		}



	}
}
