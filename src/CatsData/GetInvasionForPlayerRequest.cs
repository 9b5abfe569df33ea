namespace CatsData
{
	/// <summary>Asks for the invasions the player owns, joined or was invited to.</summary>
	public class GetInvasionForPlayerRequest : InvasionRequest
	{
	}
}
