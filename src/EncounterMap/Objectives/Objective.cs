using UnityEngine;

namespace EncounterMap.Objectives
{
	/// <summary>
	/// What the player must do to win a map; sits on the map prefab beside the Map.
	/// </summary>
	public class Objective : MonoBehaviour
	{
	}
}
