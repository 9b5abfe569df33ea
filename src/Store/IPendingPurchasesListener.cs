namespace Store
{
	//"a_response" is the response code (see Response.cs) indicating
	//whether the request for pending purchases was successful or not
	internal interface IPendingPurchasesListener
	{
		void onPurchased(int a_response, string a_sku, string a_purchaseData, string a_signature);
        void onFinished();
	}
}
