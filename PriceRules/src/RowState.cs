/*
 * Marks a row as unchanged, modified or newly added, with values 0 to 2.
 */
namespace PriceRules.Telbebex.Operations.PriceRules
{
	public enum RowState
	{
		NotChanged = 0,
		Changed = 1,
		New = 2
	}
}
