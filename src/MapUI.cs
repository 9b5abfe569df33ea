using UnityEngine;

/// <summary>
/// The battle scene's view of the encounter map being played, and the star map zone it lies in.
/// </summary>
public class MapUI : MonoBehaviour
{
	public EncounterMap.Map Map { get; set; }

	public int ZoneID { get; set; }
}
