namespace EncounterMap.ObjectBehaviors
{
	/// <summary>
	/// A key of a rescue objective, found on the map.
	/// </summary>
	public class KeyObject : ObjectBehavior
	{
	}
}
