using EncounterMap.Objectives;

namespace EncounterMap.ObjectBehaviors
{
	/// <summary>
	/// A key of a rescue objective, found on the map. When the player steps on it, it leaves the map
	/// and its KeyContainer flies it to the HUD's key counter, counts it for the objective and
	/// destroys it.
	/// </summary>
	public class KeyObject : ObjectBehavior
	{
		public override void OnInteract(ObjectBehavior a_object)
		{
			if (!(a_object is Player) || m_removed)
			{
				return;
			}
			GetComponent<KeyContainer>().OnKeyCollected(gameObject, transform.position, m_parentMap.Objective as RescueObjective);
			m_parentMap.QueueObjectForRemoval(this, false, false, false);
		}
	}
}
