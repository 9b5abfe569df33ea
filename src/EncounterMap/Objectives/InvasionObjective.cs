using UnityEngine;

namespace EncounterMap.Objectives
{
	/// <summary>
	/// An invasion map's objective: beat the invasion's boss encounter.
	/// </summary>
	public class InvasionObjective : TargetObjective
	{
		public GameObject GetEncounterGameObject()
		{
			return AssetCacher.Instance().CacheAsset(EncounterTID, 1, AssetCacher.FlushMethod.Remove);
		}
	}
}
