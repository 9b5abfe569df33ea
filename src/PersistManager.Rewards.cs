using System.Collections.Generic;
using System.Collections.ObjectModel;

public partial class PersistManager
{
	public partial class PlayerData
	{
		/// <summary>The most companions a crew holds.</summary>
		public const int MAX_COMPANIONS = 50;

		/// <summary>The upgrade index the player owns of each salvage research, by research ID.</summary>
		private Dictionary<int, int> m_salvageUpgrades = new Dictionary<int, int>();

		public ReadOnlyCollection<Resource> Snacks
		{
			get { return m_snacks.AsReadOnly(); }
		}

		public ReadOnlyCollection<Egg> Eggs
		{
			get { return m_eggs.AsReadOnly(); }
		}

		public bool HasRoomForMoreCompanions()
		{
			return m_companions.Count < MAX_COMPANIONS;
		}

		public int GetSalvageUpgradeIndex(int a_id)
		{
			int index;
			return m_salvageUpgrades.TryGetValue(a_id, out index) ? index : 0;
		}

		public void SetSalvageUpgradeIndex(int a_id, int a_index)
		{
			m_salvageUpgrades[a_id] = a_index;
		}
	}
}
