using System.Collections.Generic;
using UI.Window;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The window after an invasion battle: the XP of the enemies fought, the share of damage dealt and
/// the heads of the enemies the player finished.
/// </summary>
public class InvasionResultsUI : BaseWindow
{
	[SerializeField]
	private Text m_xpText;
	[SerializeField]
	private Text m_damageText;
	[SerializeField]
	private Image m_headPrefab;
	[SerializeField]
	private Transform m_headParent;

	public void Show()
	{
		AnimateShow();
	}

	/// <summary>a_percentDamageDealt is a fraction: 0.25 shows "25%".</summary>
	public void Init(int a_totalEnemyXP, float a_percentDamageDealt, List<Sprite> a_killingBlowHeads)
	{
		if (m_xpText != null)
		{
			m_xpText.text = a_totalEnemyXP.ToString();
		}
		if (m_damageText != null)
		{
			m_damageText.text = (a_percentDamageDealt * 100.0f).ToString("F0") + "%";
		}
		if (a_killingBlowHeads != null && m_headPrefab != null)
		{
			foreach (Sprite head in a_killingBlowHeads)
			{
				Image image = Instantiate(m_headPrefab) as Image;
				image.transform.SetParent(m_headParent, false);
				image.sprite = head;
			}
		}
	}

	public void OnContinueButton()
	{
		AnimateHide();
	}

	public override void OnHideComplete()
	{
		Destroy(gameObject);
	}
}
