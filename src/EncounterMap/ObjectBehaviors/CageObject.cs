namespace EncounterMap.ObjectBehaviors
{
	/// <summary>
	/// The cage of a rescue objective; mobs cannot pass it.
	/// </summary>
	public class CageObject : ObjectBehavior
	{
	}
}
