namespace CatsData
{
	/// <summary>Spends a war cry on a teleporter for the player.</summary>
	public class ExtendInvasionRequest : InvasionRequest
	{
	}
}
