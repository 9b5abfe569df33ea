namespace EncounterMap.ObjectBehaviors
{
	/// <summary>
	/// Brings mobs onto the map; the player stops beside it rather than on it.
	/// </summary>
	public class EnemyTeleporter : ObjectBehavior
	{
	}
}
