using UnityEngine;

namespace EncounterMap
{
	/// <summary>
	/// An encounter map, on the map prefab loaded by template ID; events carry it in MapData.
	/// </summary>
	public class Map : MonoBehaviour
	{
	}
}
