using UnityEngine;

/// <summary>
/// The status bar of health and shield and the buff icons over a character in battle, made from
/// their prefabs when the character starts with its battle UI items.
/// </summary>
public partial class Character
{
	private StatusBarUI m_statusBar;
	private StatusEffectUI m_statusEffects;

	private void LoadBattleUIItems()
	{
		m_statusBar = AssetCacher.Instance().InstantiateComponent<StatusBarUI>(GlobalRules.STATUS_BAR_PREFAB_ID);
		if (m_statusBar != null)
		{
			m_statusBar.transform.SetParent(transform, false);
			m_statusBar.SetAndInitCharacter(this, string.Empty, true, false);
		}
		m_statusEffects = AssetCacher.Instance().InstantiateComponent<StatusEffectUI>(GlobalRules.STATUS_EFFECT_PREFAB_ID);
		if (m_statusEffects != null)
		{
			m_statusEffects.transform.SetParent(transform, false);
		}
	}

	/// <summary>
	/// The status bar animates to the current health and shield.
	/// </summary>
	private void UpdateStatusBar()
	{
		if (m_statusBar != null)
		{
			m_statusBar.UpdateBar();
		}
	}

	private void UpdateStatusEffects()
	{
		if (m_statusEffects != null && m_statusEffects.isActiveAndEnabled)
		{
			m_statusEffects.UpdateStatusEffects();
		}
	}
}
