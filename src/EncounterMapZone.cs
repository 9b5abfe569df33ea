using UnityEngine;

/// <summary>
/// A zone of the star map; its planets are the EncounterMapNodes below it.
/// </summary>
public class EncounterMapZone : MonoBehaviour
{
	public int m_nZoneID;
}
