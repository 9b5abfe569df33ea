namespace CatsData
{
	/// <summary>Joins the player to an invasion.</summary>
	public class JoinInvasionRequest : InvasionRequest
	{
	}
}
