/*
 * Shows the current story mission: UpdateQuestDetailsUI stores the arc, finds its first unfinished
 * mission, fills its name, description and first reward, then picks IDLE or READY styling.
 * UpdatePanel is the one place the visual state switches between the three MainMissionState
 * values. The complete button raises the story-mission event, finishes the mission, shows COMPLETE
 * styling, calls QuestUI's callback, and two seconds later Reset returns to IDLE and refreshes
 * QuestUI. QuestUI is found lazily from the parents, so Start or UpdateQuestDetailsUI must run
 * before Reset or the button handler.
 */
using UnityEngine;
using UnityEngine.UI;
using Platform.MissionSystem;
using Platform.Logging;
using UI.UIAnimations;
using UI.InfoPopups;
using EncounterMap.Popups;

public class QuestDetailsUI : MonoBehaviour
{
    public Text m_MainMissionText;
    public Text m_MainMissionObjText;
    public Text m_MainMissionDescrText;
    public Image m_MainMissionRewardBonusImage;
    public Text m_MainMissionRewardBonusText;

	[SerializeField] private Animator m_animator;
	[SerializeField] private Animator m_checkmarkAnimator;
	[SerializeField] private Button m_completeButton;
	[SerializeField] private GameObject m_completeButtonDisabledObject;
	[SerializeField] private GameObject m_completedCheck;
	[SerializeField] private Sprite m_idleBkg;
	[SerializeField] private Sprite m_readyBkg;
	[SerializeField] private Sprite m_completeBkg;
	[SerializeField] private Image m_background;
	[SerializeField] private Image m_lootImageHousing;

	/// <summary>
	/// Reapplied to the complete button on every panel update.
	/// </summary>
	public Vector3 m_completeButtonScale = new Vector3(0.90f, 0.90f, 1f);

	private QuestUI m_QuestUI;
	private MissionArcProgress m_StoryMission;
	private MissionProgress m_mission;
	private InfoPopupBaseContentSetter m_popupContentSetter;
	
	
	/// <summary>
	/// Caches the parent QuestUI once it is found.
	/// </summary>
	private void GetQuestUI()
	{
		if(m_QuestUI == null)
		{
			m_QuestUI = GameObjectTools.GetComponentInParent<QuestUI>(gameObject, true);
		}
	}
	
	// Use this for initialization
	private void Start()
	{
		GetQuestUI();
    }

	public void Reset()
	{
		UpdatePanel(MainMissionState.IDLE, false);
		
		m_QuestUI.UpdateQuestUI(false);		
	}

    public void UpdateQuestDetailsUI( MissionArcProgress a_StoryMission, bool a_open )
    {
        // The popup setter is looked up once on the reward image's object.
        if(m_popupContentSetter == null)
		{
			m_popupContentSetter = GameObjectTools.GetComponentThatImplements<InfoPopupBaseContentSetter>(m_MainMissionRewardBonusImage.gameObject);
		}
		m_StoryMission = a_StoryMission;
		GetQuestUI();
		// The main title is copied from QuestUI's localized text.
		m_MainMissionText.text = m_QuestUI.m_MainMissionLocalizationText.Text;
		
		UpdateStoryMissionInfo();
		
		CheckIfStoryComplete();
    }

	private void UpdateStoryMissionInfo()
	{
		if( m_StoryMission != null )
		{
			MissionProgress[] missions = m_StoryMission.MissionProgress;
			m_mission = null;
			
			// Picks the first unfinished mission in array order; if all are finished, m_mission
			// stays null and the else branch hides the details.
			for( int i = 0; i < missions.Length; ++i )
			{
				if( !missions[i].IsFinished )
				{
					m_mission = missions[i];
					break;
				}
			}

			if( m_mission != null && m_mission.mission != null )
			{
				m_MainMissionObjText.enabled = true;
				m_MainMissionDescrText.enabled = true;
				m_MainMissionObjText.text = m_mission.mission.displayName.Text;
				m_MainMissionDescrText.text = m_mission.mission.description.Text;
				
				ResultList completionResults = m_mission.mission.CompletionResults;
				
				IRewardResult rewards = null;
				
				if( completionResults != null && completionResults.m_results != null )
				{
					// Stops at the first IRewardResult; for results [non-reward, A, B], A is shown
					// and B ignored.
					for( int i = 0; i < completionResults.m_results.Count && rewards == null; ++i )
					{
						IRewardResult reward = completionResults.m_results[i] as IRewardResult;
						
						if( reward != null )
						{
							rewards = reward;
						}
					}

					if(rewards != null)
					{
						if( m_MainMissionRewardBonusImage != null )
						{
							m_MainMissionRewardBonusImage.enabled = true;
							m_MainMissionRewardBonusImage.sprite = rewards.GetIcon();
						}
						
						if( m_MainMissionRewardBonusText != null )
						{
							int quantity = rewards.GetQuantity();
							
							m_MainMissionRewardBonusText.enabled = true;
							m_MainMissionRewardBonusText.text = "x" + quantity.ToString();
						}
						if(m_popupContentSetter != null && rewards != null)
						{
							m_popupContentSetter.enabled = true;
							// A container reward with PopupDisplayData uses that component's name
							// and description; other rewards use their own.
							if( (rewards as AddContainerResult) != null && (rewards as AddContainerResult).LootContainerObj != null )
							{
								LootContainer lootContainer = (rewards as AddContainerResult).LootContainerObj;
								EncounterMap.Popups.PopupDisplayData popupDisplayData = lootContainer.GetComponent<PopupDisplayData>();
								if(popupDisplayData != null)
								{
									m_popupContentSetter.TitleString = popupDisplayData.DisplayName.Text;
									m_popupContentSetter.ContentString = popupDisplayData.Desciption.Text;
								}
								else
								{
									m_popupContentSetter.TitleString = rewards.GetName();
									m_popupContentSetter.ContentString = rewards.GetDesc();
								}
							}
							else
							{
								m_popupContentSetter.TitleString = rewards.GetName();
								m_popupContentSetter.ContentString = rewards.GetDesc();
							}
						}
					}
				}
			}
			else
			{
				// Reached when there is no unfinished mission with a definition.
				m_MainMissionObjText.enabled = false;
				m_MainMissionDescrText.enabled = false;
				m_MainMissionRewardBonusImage.enabled = false;
				m_MainMissionRewardBonusText.enabled = false;
				m_popupContentSetter.enabled = false;
			}
		}
	}

	private void UpdatePanel( MainMissionState a_state, bool a_open )
	{
		// These are reset on every call so a state does not inherit the checkmark animation or
		// hidden loot housing from COMPLETE.
		m_completeButton.transform.localScale = m_completeButtonScale;
		m_checkmarkAnimator.enabled = false;
		m_lootImageHousing.enabled = true;

		switch( a_state )
		{
			case MainMissionState.IDLE: 
			m_completeButton.interactable = false;
			m_completeButton.gameObject.SetActive(true);
			m_animator.enabled = false;
			m_completedCheck.SetActive(false);
			m_MainMissionRewardBonusImage.enabled = true;
            m_MainMissionRewardBonusText.enabled = true;
			m_completeButtonDisabledObject.SetActive(true);
			m_background.sprite = m_idleBkg;
			break;
		case MainMissionState.READY: 
			m_completeButton.gameObject.SetActive(true);
			m_completeButton.interactable = true;
			m_animator.enabled = true;
			m_completedCheck.SetActive(false);
			m_MainMissionRewardBonusImage.enabled = true;
			m_MainMissionRewardBonusText.enabled = true;
			m_completeButtonDisabledObject.SetActive(false);
			m_background.sprite = m_readyBkg;
			break;
		case MainMissionState.COMPLETE: 
			m_completeButton.gameObject.SetActive(false);
			m_animator.enabled = false;
			m_completedCheck.SetActive(true);
			m_MainMissionRewardBonusImage.enabled = false;
			m_MainMissionRewardBonusText.enabled = false;
			m_completeButtonDisabledObject.SetActive(true);
			m_background.sprite = m_completeBkg;
			m_lootImageHousing.enabled = false;
			m_checkmarkAnimator.enabled = true;
			// The checkmark trigger fires only when a_open is false; every caller here passes
			// false.
			if(!a_open)
			{
				m_checkmarkAnimator.SetTrigger("CheckmarkComplete");
			}
			break;
		}
	}
	
	private void CheckIfStoryComplete()
	{
		// COMPLETE is never chosen here; it is reached only through the complete button.
		if(MissionManager.Instance.DoesStoryMissionHaveCompleteMissions())
		{
			UpdatePanel(MainMissionState.READY, false);
		}
		else
		{
			UpdatePanel(MainMissionState.IDLE, false);
		}
	}
	
	public void OnStoryMissionCompleteButton()
	{
		EventManager.NotifyEventAll(Events.EVENT_ON_COMPLETED_STORY_MISSION, null);
		// The event is raised before the mission is finished.
		MissionManager.Instance.FinishMission(m_StoryMission, m_mission);
		
		UpdatePanel(MainMissionState.COMPLETE, false);
		
		// COMPLETE styling stays visible for two seconds before Reset returns to IDLE.
		Invoke("Reset", 2.0f);
		
		if(m_QuestUI.m_OnStoryMissionComplete != null)
		{
			m_QuestUI.m_OnStoryMissionComplete();
		}
	}
}	
