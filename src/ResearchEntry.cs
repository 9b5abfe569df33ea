/*
 * Shows one salvage research entry: its icon, title, the cost of its next upgrade tier, tiers
 * owned and percent bonuses. Init must run first, because every other method reads the stored
 * salvage info. A purchase click is passed to the parent ResearchUI, and PurchasedUpgrade then
 * plays floating text and redraws the amounts.
 */
using L10N;
using UnityEngine;
using UnityEngine.UI;

public class ResearchEntry : MonoBehaviour
{
	[SerializeField] private Image m_icon;
	[SerializeField] private Image m_currencyIcon;
	[SerializeField] private Text m_title;
	[SerializeField] private Text m_description;
	[SerializeField] private Text m_costAmountText;
	[SerializeField] private Text m_upgradeAmountText;
	[SerializeField] private LocalizedText m_currentAmountText;
	[SerializeField] private Button m_purchaseButton;
	[SerializeField] private Transform m_upgradeTextSpawn;
	[SerializeField] private LocalizationText m_upgradeText;

	private ResearchUI m_parent;
	private SalvageSettings.SalvageInfo m_salvageInfo;

	public SalvageSettings.SalvageInfo SalvageInfo
	{
		get { return m_salvageInfo; }
	}

	public void Init(ResearchUI a_parent, SalvageSettings.SalvageInfo a_salvageInfo)
	{
		m_salvageInfo = a_salvageInfo;
		m_parent = a_parent;

		m_icon.sprite = m_salvageInfo.Icon;
		m_title.text = m_salvageInfo.Title.Text;
		m_currencyIcon.sprite = GlobalRules.Instance().m_PawCoinsIcon;

		UpdateAmounts();
	}

	public void Refresh()
	{
		UpdateAmounts();
	}

	private void UpdateAmounts()
	{
		// The player's current tier index into UpgradeInfo; it is read fresh on each refresh so a
		// purchase shows up at once.
		int playerUpgradeIndex = GlobalRules.Instance().m_salvageSettings.GetUpgradePlayerIndex(m_salvageInfo.Id);

		//update cost but only when we're not at the last upgrade
		if (m_costAmountText != null && playerUpgradeIndex + 1 < m_salvageInfo.UpgradeInfo.Count)
		{
			m_costAmountText.text = "x" + m_salvageInfo.UpgradeInfo[playerUpgradeIndex + 1].UpgradeCost.ToString();
		}
		else
		{
			// The purchase button is hidden when no next tier exists or when the cost text is not
			// assigned.
			m_purchaseButton.gameObject.SetActive(false);
		}
		
		//update slash amount
		if (m_upgradeAmountText != null)
		{
			// Tier zero is not counted, so with four UpgradeInfo entries and index 2 this shows
			// "2/3".
			m_upgradeAmountText.text = playerUpgradeIndex.ToString() + "/" + (m_salvageInfo.UpgradeInfo.Count - 1).ToString();
		}

		if (m_description != null)
		{
			if (m_salvageInfo.ShowUpgrade)
			{
				// With four tiers at index 3, the next index 4 is out of range, so it is pulled
				// back to 3 and the previous one to 2. Modifiers of 1.2 and 1.1 then give a
				// difference of 10.
				int useUpgradeIndex = playerUpgradeIndex + 1;
				int usePreviousIndex = playerUpgradeIndex;
				if (useUpgradeIndex >= m_salvageInfo.UpgradeInfo.Count)
				{
					useUpgradeIndex = m_salvageInfo.UpgradeInfo.Count - 1;
					usePreviousIndex = useUpgradeIndex - 1;
				}
				// Get the percent difference between the two upgrade modifiers
				int percentDifference = Mathf.RoundToInt((m_salvageInfo.UpgradeInfo[useUpgradeIndex].UpgradeModifier - m_salvageInfo.UpgradeInfo[usePreviousIndex].UpgradeModifier) * 100);

				MadlibBlock madLib = new MadlibBlock();
				madLib.AddArg("AMT", percentDifference);

				m_description.text = m_salvageInfo.Description.GetStringWithFormat(madLib);
			}
			else
			{
				m_description.text = m_salvageInfo.Description.Text;
			}
		}

		if (m_currentAmountText != null)
		{
			if (m_salvageInfo.ShowUpgrade && playerUpgradeIndex > 0)
			{
				m_currentAmountText.gameObject.SetActive(true);
				// The modifier is shown as a bonus over 1.0, so 1.25 displays as 25; this text is
				// hidden at tier zero.
				int upgradePercentage = Mathf.RoundToInt((m_salvageInfo.UpgradeInfo[playerUpgradeIndex].UpgradeModifier - 1.0f) * 100);
				MadlibBlock madLib = new MadlibBlock();
				madLib.AddArg("AMT",upgradePercentage);
				m_currentAmountText.m_madLibs = madLib;
				m_currentAmountText.RefreshText();
			}
			else
			{
				m_currentAmountText.gameObject.SetActive(false);
			}
		}

		if (m_purchaseButton != null)
		{
			m_purchaseButton.interactable = playerUpgradeIndex < m_salvageInfo.UpgradeInfo.Count;
		}
	}

	public void OnPurchaseUpgrade()
	{
		int playerUpgradeIndex = GlobalRules.Instance().m_salvageSettings.GetUpgradePlayerIndex(m_salvageInfo.Id);

		// The index is read again here so the click uses the player's tier at this moment, not the
		// one from the last redraw.
		if (playerUpgradeIndex < m_salvageInfo.UpgradeInfo.Count)
		{
			m_parent.ClickedUpgrade(this);
		}
	}

	public void PurchasedUpgrade()
	{
		//floating text pop up for the upgrade
		FloatFanfareText.CreateFloatingTextFanfare(m_upgradeTextSpawn, m_upgradeText.Text);
		Refresh();
	}
}
