namespace PriceRules.Telbebex.Operations.PriceRules
{
	//Suotvetstvie s OMRow
	public struct TRowData
	{
		public int RowNumber;
		public int GoodID;
		public string GroupCode; 	//dobavqm string s nomera na izbranata grupa stoki
		public double Qtty; 	   //Kolichestvo
		public double Price; 	    //Tekusht Price
		public int QttySum;
		public double Discount;     //Tekushta Discount
		public double PriceSum;     //Stoimost
		public double LastSalePrice; 	//Posleden Price
		public double PriceIn;

		// Number of price columns
		public double[] PriceGroups;

		//Rule row changes state
		public RowState State;
	}
}
