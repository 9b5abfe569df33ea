using UnityEngine;
using UnityEngine.UI;

namespace UI.Crew
{
	/// <summary>
	/// A card that shows an ability at a level: icon, name, level, description with the character's
	/// numbers, and for a purchasable level its cost and purchase button.
	/// </summary>
	public class AbilityDisplayPrefab : MonoBehaviour
	{
		[SerializeField] private Image m_icon;
		[SerializeField] private Text m_name;
		[SerializeField] private Text m_level;
		[SerializeField] private Text m_description;
		[SerializeField] private Text m_costText;
		[SerializeField] private Button m_purchaseButton;
		[SerializeField] private Animator m_animator;
		[SerializeField] private float m_upgradeAnimationTime = 1.0f;

		/// <summary>
		/// Shows a_ability at the option's level plus a_levelOffset; a_costText null hides the cost.
		/// </summary>
		public void SetAbility(Ability a_ability, ActionOption a_option, int a_levelOffset, Character a_character, string a_costText, System.Action a_onPurchase)
		{
			if (a_ability == null)
			{
				return;
			}
			if (m_icon != null)
			{
				m_icon.sprite = a_ability.m_SpriteIcon;
			}
			if (m_name != null)
			{
				m_name.text = a_ability.m_sName.Text;
			}
			if (m_level != null)
			{
				m_level.text = (a_option.m_nAbilityLevel + 1 + a_levelOffset).ToString();
			}
			if (m_description != null)
			{
				m_description.text = a_ability.m_sDesc.GetStringWithFormat(a_ability.GetMadLib(a_character));
			}
			if (m_costText != null)
			{
				m_costText.gameObject.SetActive(a_costText != null);
				m_costText.text = a_costText;
			}
		}

		public void DisablePurchaseButton(bool a_disable)
		{
			if (m_purchaseButton != null)
			{
				m_purchaseButton.interactable = !a_disable;
			}
		}

		public void ShowPurchaseButton(bool a_show)
		{
			if (m_purchaseButton != null)
			{
				m_purchaseButton.gameObject.SetActive(a_show);
			}
		}

		/// <summary>
		/// Plays the upgrade animation and returns how long it takes.
		/// </summary>
		public float PlayUpgradeAnimation()
		{
			if (m_animator != null)
			{
				m_animator.SetTrigger("Upgrade");
			}
			return m_upgradeAnimationTime;
		}
	}
}
