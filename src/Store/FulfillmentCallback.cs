namespace Store
{
	//"a_response" is the response code (see Response.cs)
    internal delegate void FulfillmentCallback(int a_response);
}
