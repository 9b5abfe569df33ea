/*
 * Shows one IRewardResult in a slot: its icon, an "x" quantity and popup title and content,
 * preferring a container's PopupDisplayData over the reward's own name and description.
 * InitQuestRewardSlotUI must run first, since UpdateRewardSlotUI uses the reward stored there
 * directly.
 */
using UnityEngine;
using UnityEngine.UI;
using Platform.Logging;
using UI.UIAnimations;
using UI.InfoPopups;
using EncounterMap.Popups;

public class QuestRewardSlotUI : MonoBehaviour 
{
	public Image m_RewardIcon;
	public Text m_RewardText;
	[SerializeField] protected InfoPopupBaseContentSetter m_popupContentSetter;
	private IRewardResult m_pReward;
	
	public void InitQuestRewardSlotUI (IRewardResult a_pReward)
	{
		if(m_popupContentSetter == null)
		{
			// Uses the serialized setter, or looks one up on this object on first init.
			m_popupContentSetter = GameObjectTools.GetComponentThatImplements<InfoPopupBaseContentSetter>(this.gameObject);
		}
        m_pReward = a_pReward;
		UpdateRewardSlotUI();
	}
	
	public void UpdateRewardSlotUI ()
	{
		if( m_RewardIcon != null)
		{
            m_RewardIcon.sprite = m_pReward.GetIcon();
		}
		
		if(m_RewardText != null)
		{
            int quantity = m_pReward.GetQuantity();
            
            // A quantity of 5 displays as "x5".
            m_RewardText.text = "x" + quantity.ToString();
		}
		if(m_popupContentSetter != null)
		{
			// Non-container rewards, and containers without a LootContainerObj, fall back to the
			// reward's own name and description.
			LootContainer reward = m_pReward is AddContainerResult ? (m_pReward as AddContainerResult).LootContainerObj : null;
			
			if( reward != null )
			{
				EncounterMap.Popups.PopupDisplayData popupDisplayData = reward.GetComponent<PopupDisplayData>();
				if(popupDisplayData != null)
				{
					m_popupContentSetter.TitleString = popupDisplayData.DisplayName.Text;
					m_popupContentSetter.ContentString = popupDisplayData.Desciption.Text;
				}
				else
				{
					m_popupContentSetter.TitleString = m_pReward.GetName();
					m_popupContentSetter.ContentString = m_pReward.GetDesc();
				}
			}
			else
			{
				m_popupContentSetter.TitleString = m_pReward.GetName();
				m_popupContentSetter.ContentString = m_pReward.GetDesc();
			}
		}
    }
}
