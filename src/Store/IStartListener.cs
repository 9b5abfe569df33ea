namespace Store
{
	//"a_response" is the response code (see Response.cs)
	internal interface IStartListener
    {
        void onStartFinished(int a_response);
    }
}
