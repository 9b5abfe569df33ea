namespace CatsData
{
	/// <summary>Starts the player's battle session, for one teleporter.</summary>
	public class StartInvasionSessionRequest : InvasionRequest
	{
	}
}
