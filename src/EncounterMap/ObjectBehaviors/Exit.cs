namespace EncounterMap.ObjectBehaviors
{
	/// <summary>
	/// The way off a level: to the next level's entry of the same ID, or off the map from the last.
	/// </summary>
	public class Exit : ObjectBehavior
	{
		public int ID { get; set; }

		public override void OnInteract(ObjectBehavior a_object)
		{
			if (a_object is Player && !m_removed)
			{
				m_parentMap.OnExitReached(this);
			}
		}
	}
}
