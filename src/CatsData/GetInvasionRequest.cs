namespace CatsData
{
	/// <summary>Asks for an invasion's state.</summary>
	public class GetInvasionRequest : InvasionRequest
	{
	}
}
