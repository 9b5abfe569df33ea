using System;
using UnityEngine;

namespace Platform.MissionSystem
{
	/// <summary>
	/// A list of mission arcs (the story line).
	/// </summary>
	[Serializable]
	public class MissionArcList
	{
		[SerializeField] private MissionArcAsset[] m_missionArcs = new MissionArcAsset[0];

		public MissionArcAsset[] missionArcs { get { return m_missionArcs; } }
	}
}
