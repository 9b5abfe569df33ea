namespace CatsData
{
	/// <summary>Support: completes an invasion.</summary>
	public class CSRInvasionCompleteRequest : InvasionRequest
	{
	}
}
