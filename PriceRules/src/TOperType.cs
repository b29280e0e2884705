/*
 * Operation type codes, stored as a byte. Every member has an explicit value: they run
 * consecutively from NonValid at 0 to AdvancePayment at 36, with Invoice set apart at 101.
 */
namespace PriceRules.Telbebex.Operations.PriceRules
{
	#region TOperType

	public enum TOperType : byte
	{
		NonValid = 0,
		Delivery = 1,
		Sale = 2,
		Waste = 3,
		Revision = 4,
		ProduceIn = 5,
		ProduceOut = 6,
		TransferIn = 7,
		TransferOut = 8,
		TradeObject = 9,
		TouchScreen = 10,      
		WriteOut = 11,
		Request = 12,
		Offer = 13,
		Proform = 14,
		ConsigGive = 15,
		ConsigAccounting = 16,
		ConsigReturn = 17,
		ConsigTake = 18,
		Order = 19,
		RecipeIn = 20,
		RecipeOut = 21,
		ComplexRecipeIn = 22,
		ComplexRecipeOut = 23,
		ComplexProduceIn = 24,
		ComplexProduceOut = 25,
		DebitNote = 26,
		CreditNote = 27,
		Guarantee = 28,
		PackingRecipeIn = 29,
		PackingRecipeOut = 30,
		PackingGive = 31,
		PackingReturn = 32,
		RestaurantOrder = 33,
		Refund = 34,
		RefundToSupplier = 35,
		AdvancePayment = 36,
		Invoice = 101
	}
	#endregion

}
