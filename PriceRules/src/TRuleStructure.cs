/*
 * Holds one price rule: name, script text, active flag and priority.
 */
namespace PriceRules.Telbebex.Operations.PriceRules
{
	public struct TRuleStructure
	{
		public string Name;
		public string Script;
		public bool Active;
		public int Priority;
	}
}
