namespace Store
{
	//"a_response" is the response code (see Response.cs)
	internal interface ICatalogListener
    {
        void onCatalogList(int a_response, string a_jsonList);
    }
}
