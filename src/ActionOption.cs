using System;
using UnityEngine;

/// <summary>
/// One ability a character can use: the ability prefab, the slot it fills, its upgrade level and
/// the animation trigger that announces it. Companions enable one option per slot.
/// </summary>
[Serializable]
public class ActionOption
{
	public int m_nOptionID;
	public bool m_bEnabled = true;
	public AbilitySlot m_eAbilitySlot;
	[TemplateIDField(typeof(GameObject), "Ability", "Ability prefab.")]
	public int m_nAbilityTID;
	public int m_nAbilityLevel;
	public string m_sAnimTriggerID;
	[Tooltip("A rare option is only picked by the rare ability chance.")]
	public bool m_bRare;

	/// <summary>
	/// Turns left before the option can be picked again; Character.CooldownActions counts it down.
	/// </summary>
	[NonSerialized]
	public int m_nCooldown;

	public GameObject GetUseAbility()
	{
		if (m_nAbilityTID == 0)
		{
			return null;
		}
		return AssetCacher.Instance().CacheAsset(m_nAbilityTID, 1, AssetCacher.FlushMethod.Remove);
	}
}
