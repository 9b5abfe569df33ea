using UnityEngine;

/// <summary>
/// The animator controllers that characters use in menus, on the prefab GlobalRules caches by
/// template ID.
/// </summary>
public class CharacterAnimationUICacheData : MonoBehaviour
{
	public RuntimeAnimatorController m_companionUIController;
	public RuntimeAnimatorController m_spacecatUIController;
	public RuntimeAnimatorController m_femaleSpacecatUIController;
}
