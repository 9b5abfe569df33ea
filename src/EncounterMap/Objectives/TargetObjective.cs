using UnityEngine;

namespace EncounterMap.Objectives
{
	/// <summary>
	/// Win by beating the target encounter, which waits by an exit of the last level in place of
	/// the way off the map.
	/// </summary>
	public class TargetObjective : Objective
	{
		[TemplateIDField(typeof(GameObject), "Target Encounter", "Target Encounter")]
		[SerializeField]
		private int m_encounterTID = 0;

		public int EncounterTID { get { return m_encounterTID; } }
	}
}
