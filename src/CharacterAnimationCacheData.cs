using UnityEngine;

/// <summary>
/// The animator controllers that characters use in battle, on the prefab GlobalRules caches by
/// template ID.
/// </summary>
public class CharacterAnimationCacheData : MonoBehaviour
{
	public RuntimeAnimatorController m_companionBattleController;
	public RuntimeAnimatorController m_spacecatBattleController;
	public RuntimeAnimatorController m_femaleSpacecatBattleController;
	public RuntimeAnimatorController m_enemyController;
}
