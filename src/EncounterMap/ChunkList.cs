using UnityEngine;

namespace EncounterMap
{
	/// <summary>
	/// A list of chunks: those a level must hold, or a level's whole layout row by row.
	/// </summary>
	public class ChunkList : ScriptableObject
	{
		public ChunkDescriptor[] m_chunkDescriptors = new ChunkDescriptor[0];

		public ChunkDescriptor[] chunks { get { return m_chunkDescriptors; } }
	}
}
