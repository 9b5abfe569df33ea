using System;
using Platform.Serialization;

namespace Platform.MissionSystem
{
	/// <summary>
	/// A mission arc as the game's data holds it.
	/// </summary>
	[Serializable]
	public class MissionArcAsset : SerializedAsset<MissionArcTemplate>
	{
	}
}
