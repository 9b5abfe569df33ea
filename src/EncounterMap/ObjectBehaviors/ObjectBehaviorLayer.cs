namespace EncounterMap.ObjectBehaviors
{
	/// <summary>
	/// Where an object is drawn among the others on its tile, the later above.
	/// </summary>
	public enum ObjectBehaviorLayer
	{
		Default,
		Enemy,
		PoisonGas
	}
}
