namespace PriceRules.Telbebex.Operations.PriceRules
{
	/// <summary>
	/// Structure to hold single term
	/// </summary>
	public struct TPriceRuleTerm
	{
		public string Term;
		public bool Logic;
	}
}
