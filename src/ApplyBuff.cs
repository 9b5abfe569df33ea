using UnityEngine;

/// <summary>
/// Puts the buff of a buff prefab on the living targets, or on the user, at the ability's scale,
/// with the user as its origin.
/// </summary>
[PropertyFlags(PropertyFlags.PF_SAVE)]
public class ApplyBuff : AbilityAction
{
	public bool m_bAffectTarget = true;
	[TemplateIDField(typeof(GameObject), "Buff prefab", "Buff prefab.")]
	public int m_BuffTID;

	private Buff GetBuff()
	{
		GameObject prefab = m_BuffTID != 0 ? AssetCacher.Instance().CacheAsset(m_BuffTID, 1, AssetCacher.FlushMethod.Remove) : null;
		return prefab != null ? prefab.GetComponent<Buff>() : null;
	}

	public override void CacheGameObjects()
	{
		Buff buff = GetBuff();
		if (buff != null)
		{
			buff.CacheGameObjects();
		}
	}

	public override void OnExecute(AbilityContext a_pContext)
	{
		Buff buff = GetBuff();
		if (buff == null)
		{
			Platform.Logging.Logger.LogError("ApplyBuff", "No buff prefab with TID " + m_BuffTID);
			return;
		}
		foreach (Character target in GetTargetCharacters(a_pContext, m_bAffectTarget, true))
		{
			if (target.IsAlive())
			{
				buff.AddBuff(target, a_pContext.m_pUserOfAbility, a_pContext.m_fScale);
			}
		}
	}
}
