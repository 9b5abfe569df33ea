namespace Store
{
	//"a_response" is the response code (see Response.cs)
	internal interface IPurchaseListener
	{
        void onPurchased(int a_response, string a_sku, string a_purchaseData, string a_signature);
	}
}
