namespace Store
{
	//"a_response" is the response code (see Response.cs)
	internal interface IFulfillmentListener
	{
		void onOrderFilled(int a_response);
	}
}
