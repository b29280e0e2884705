/*
 * Provides two sort orders: rule structures by ascending Priority, and strings by descending
 * length with ties broken by binary string comparison.
 */
using System.Collections;
using System.Collections.Generic;

namespace PriceRules.Telbebex.Operations.PriceRules
{
	public class RulePriorityComparer : IComparer
	{
		public RulePriorityComparer()
		{
		}

		public int Compare(object x, object y)
		{
			// A null object stands in as a default TRuleStructure. Equal priorities give 0.
			int iXPriority = (x == null ? default(TRuleStructure) : (TRuleStructure)x).Priority;
			int iYPriority = (y == null ? default(TRuleStructure) : (TRuleStructure)y).Priority;

			if (iXPriority > iYPriority)
			{
				return 1;
			}
			else if (iXPriority < iYPriority)
			{
				return -1;
			}

			return 0;
		}
	}

	public class DescriptionVariablesComparer : IComparer<string>
	{
		public DescriptionVariablesComparer() 
		{

		}

		/// <summary>
		/// Longer strings sort first, so "abc" comes before "ab". Equal lengths use case-sensitive
		/// binary order, so "B" comes before "a".
		/// </summary>
		public int Compare(string x, string y)
		{

			if (x.Length < y.Length)
			{
				return 1;
			}
			else if (x.Length > y.Length)
			{
				return -1;
			}
			else
			{
				if (Microsoft.VisualBasic.CompilerServices.Operators.CompareString(x, y, false) > 0)
				{
					return 1;
				}
				else if (Microsoft.VisualBasic.CompilerServices.Operators.CompareString(x, y, false) < 0)
				{
					return -1;
				}
			}

			return 0;
		}
	}
}
