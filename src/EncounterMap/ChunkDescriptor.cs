using UnityEngine;

namespace EncounterMap
{
	/// <summary>
	/// Sits on a chunk prefab and tells the map generator how the chunk's sides join others: for
	/// each side (up, right, down, left) a mask of the open tiles along it, 0 for a closed side.
	/// Two chunks fit side by side when the masks of the touching sides are equal.
	/// </summary>
	public class ChunkDescriptor : MonoBehaviour
	{
		public int[] m_EdgeMasks = new int[4];

		public int[] edgeMasks { get { return m_EdgeMasks; } }

		public string m_linkedPrefabName { get { return name; } }

		public GameObject GetChunkGameObject()
		{
			return gameObject;
		}
	}
}
