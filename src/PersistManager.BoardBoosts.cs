public partial class PersistManager
{
	public partial class PlayerData
	{
		/// <summary>
		/// Takes one of a_boostPrefab's kind off the boosts collected on the current map; false
		/// when there is no map or none of them.
		/// </summary>
		public bool RemoveBoardBoost(BoardBoost a_boostPrefab)
		{
			return m_pEncounterMap != null && m_pEncounterMap.m_boostsCollected.Remove(a_boostPrefab.GetComponent<TemplateID>().GetTIDWithPrefix());
		}
	}
}
