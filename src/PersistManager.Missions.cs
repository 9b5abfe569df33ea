using System.Collections.Generic;
using Platform.MissionSystem;

public partial class PersistManager
{
	public partial class PlayerData
	{
		/// <summary>The saved state of the player's story and daily missions.</summary>
		public SpaceCatsMissionContainer.MissionContainerData m_missionData = new SpaceCatsMissionContainer.MissionContainerData();

		[PropertyFlags(PropertyFlags.PF_NONE)]
		private SpaceCatsMissionContainer m_missionContainer;

		/// <summary>The one container over m_missionData, made on first use.</summary>
		public SpaceCatsMissionContainer MissionContainer
		{
			get
			{
				if (m_missionContainer == null)
				{
					m_missionContainer = new SpaceCatsMissionContainer(m_missionData);
				}
				return m_missionContainer;
			}
		}

		/// <summary>The daily mission arcs; null before the first were rolled.</summary>
		public List<MissionArcProgress> GetDailyMissionArcs()
		{
			return MissionContainer.GetDailyMissionArcs();
		}
	}
}
