using System;
using Platform.Serialization;

namespace Platform.MissionSystem
{
	/// <summary>
	/// A list of mission arcs as the game's data holds it.
	/// </summary>
	[Serializable]
	public class MissionArcListAsset : SerializedAsset<MissionArcList>
	{
	}
}
