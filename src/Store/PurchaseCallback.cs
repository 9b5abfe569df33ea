namespace Store
{
	//"a_response" is the response code (see Response.cs) 
	//"a_receipt" contains information about the purchase
	internal delegate void PurchaseCallback(int a_response, IReceipt a_receipt);
}
