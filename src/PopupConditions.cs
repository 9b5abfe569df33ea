/*
 * Defines the start conditions a tutorial popup waits on before it can begin. Each condition is
 * set up with Start, which is given the popup's GameObject. It is then polled through IsSatisfied,
 * and Cleanup undoes any listeners, locks or board changes and resets its flag. In
 * UIPopupController, InitStartConditions calls Start once, Update polls every condition each
 * frame, and Cleanup runs after the tutorial starts. Most conditions register for an EventManager
 * event and set a flag; others read clock, UI or turn state when polled. Every result is XORed
 * with m_NOT, so a condition can be inverted.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

[System.Serializable]
[PropertyFlags(PropertyFlags.PF_SAVE)] // making this PF_SAVE prevents the Gb.Modify from altering these values in the prefabs
public abstract class PopupCondition
{
	/// <summary>
	/// When true, IsSatisfied returns the opposite of the raw check, because each subclass XORs its
	/// result with this flag.
	/// </summary>
	[SerializeField] protected bool m_NOT;
	
	public virtual void Start(GameObject a_parent)
	{}
	
	/// <summary>
	/// The base condition is always met (before m_NOT, which it ignores), so a plain PopupCondition
	/// never holds a tutorial back.
	/// </summary>
	public virtual bool IsSatisfied()
	{
		return true;
	}

	public virtual void Cleanup()
	{}
}

/// <summary>
/// Popup condition that will count down a certain amount of time. 
/// Will be true if the time exceeds the specified time.
/// </summary>
[System.Serializable]
[PropertyFlags(PropertyFlags.PF_SAVE)]
public class TimerCondition : PopupCondition
{
	public float m_time;
	
	/// <summary>
	/// Set in Start from Time.time, so the countdown measures from when the condition was started,
	/// not from scene load.
	/// </summary>
	private float m_startTime;
	
	public override void Start (GameObject a_parent)
	{
		m_startTime = Time.time;
	}
	
	public override bool IsSatisfied ()
	{
		// The comparison is strict: with m_time 2 and a start at 10, the result is false at
		// exactly 12 and true just after.
		return (m_NOT ^ 
			(Time.time - m_startTime > m_time));
	}
}


[System.Serializable]
[PropertyFlags(PropertyFlags.PF_SAVE)]
public class ButtonPressedCondition : PopupCondition
{
	/// <summary>
	/// When set, Start disables every enabled button not named in m_buttonNames, apart from a fixed
	/// set of names, and also every enabled toggle.
	/// </summary>
	public bool m_lockOtherButtons = false;
	
	public List<string> m_buttonNames = new List<string>();
	
	private bool m_buttonHit = false;
	
	/// <summary>
	/// Only objects this condition itself changed are stored, so Cleanup restores exactly those and
	/// leaves others as it found them.
	/// </summary>
	private List<Button> m_buttons = new List<Button>();
	private List<Button> m_lockedButtons = new List<Button>();
	private List<Toggle> m_lockedToggles = new List<Toggle>();
	
	/// <summary>
	/// FindObjectsOfType sees only objects present at Start, so buttons created later are neither
	/// watched nor locked.
	/// </summary>
	public override void Start(GameObject a_parent)
	{
		// get all the buttons in the scene.
		foreach(Button button in Object.FindObjectsOfType(typeof(Button)))
		{
			// Matching is by exact GameObject name, so an instantiated copy whose name ends in
			// "(Clone)" does not match a plain entry.
			if(m_buttonNames.Contains(button.name))
			{
				AddButton(button);
			}
			else if(m_lockOtherButtons == true && button.enabled == true)
			{
				// any button but the CSR button and dialog popup buttons.
				if(button.name != "CSRButton" && 
					button.name != "UIDialogPopup(Clone)" && 
					button.name != "UIHandPopup(Clone)" && 
					button.name != "YesButton" && 
					button.name != "NoButton" &&
                    button.name != "DefeatedContinueButton")
				{
					m_lockedButtons.Add(button);
					button.enabled = false;
				}
				
				// While a StarMapUI instance exists, CloseButton is taken back out of the locked
				// list and left usable.
				if(StarMapUI.Instance != null && button.name == "CloseButton")
				{
					m_lockedButtons.Remove(button);
					button.enabled = true;
				}
			}
		}
		
		// get all toggle buttons in the scene
		foreach(Toggle togg in Object.FindObjectsOfType(typeof(Toggle)))
		{
			// Toggles are never watched, only locked, and only when they were enabled, so Cleanup
			// does not turn on toggles that started off.
			if(m_lockOtherButtons == true && togg.enabled == true)
			{
				m_lockedToggles.Add(togg);
				togg.enabled = false;
			}
		}
	}
	
	public override bool IsSatisfied ()
	{
		return (m_NOT ^ m_buttonHit);
	}
	
	public override void Cleanup ()
	{
		foreach(Button button in m_buttons)
		{
			// Unity's bool conversion is false for destroyed objects, so buttons removed since
			// Start are skipped rather than touched.
			if(!button)
			{
				continue;
			}
			button.onClick.RemoveListener(OnButtonClicked);
		}
		m_buttons.Clear();
		
		foreach(Button button in m_lockedButtons)
		{
			if(!button)
			{
				continue;
			}
			button.enabled = true;
		}
		m_lockedButtons.Clear();
		
		foreach(Toggle togg in m_lockedToggles)
		{
			if(!togg)
			{
				continue;
			}
			togg.enabled = true;
		}
		m_lockedToggles.Clear();
		
		m_buttonHit = false;
	}
	
	/// <summary>
	/// Added as an onClick listener, so any one of the named buttons being clicked satisfies the
	/// condition.
	/// </summary>
	public void OnButtonClicked()
	{
		OnButtonHit(true);
	}
	
	private void OnButtonHit(bool a_pressed)
	{
		if(a_pressed)
		{
			m_buttonHit = true;
		}
	}
	
	private void AddButton(Button a_button)
	{
		m_buttons.Add(a_button);
		if(a_button.onClick != null)
		{
			a_button.onClick.AddListener(OnButtonClicked);
		}
	}
}

[System.Serializable]
[PropertyFlags(PropertyFlags.PF_SAVE)]
public class ColliderCharacterSelectCondition : PopupCondition
{
	private EventManager m_eventManager;
	private bool m_colliderHit = false;
	public string m_colliderName = string.Empty;
	private string m_colliderNameClone = string.Empty;
	
	public override void Start (GameObject a_parent)
	{
		m_eventManager = a_parent.GetOrAddComponent<EventManager>();
		m_eventManager.RegisterForEvent(Events.EVENT_OBJECT_SELECTED, OnObjectSelected);
		// Unity appends "(Clone)" to instantiated object names, so both the prefab name and its
		// spawned copy are accepted.
		m_colliderNameClone = m_colliderName + "(Clone)";
	}
	
	private void OnObjectSelected(EventParticipant a_participant, Events a_event)
	{
		// Selections that carry no UserData, such as non-character objects, are ignored.
		UserData data = a_participant.GetDataByType<UserData>();
		if(data != null)
		{
			Character character = data.m_pUser.GetComponent<Character>();
			if(character.name == m_colliderName || character.name == m_colliderNameClone)
			{
				m_colliderHit = true;
			}
		}
	}
	
	public override bool IsSatisfied ()
	{
		return m_NOT ^
			 m_colliderHit;
	}

	public override void Cleanup()
	{
		m_eventManager.UnregisterEvent(Events.EVENT_OBJECT_SELECTED, OnObjectSelected);
		m_colliderHit = false;
	}
}

[System.Serializable]
[PropertyFlags(PropertyFlags.PF_SAVE)]
public class AbilityUsedCondition : PopupCondition
{
	public bool m_allowMatches = false;
	
	/// <summary>
	/// The ability to watch for is identified by the m_ID on this prefab's Ability component,
	/// compared in OnAbilityUsed.
	/// </summary>
	public GameObject m_AbilityPrefab;
	private Ability m_ability = null;
	private bool m_abilityUsed = false;
	private EventManager m_eventManager;
	private BoardBehavior m_board;
	
	public override void Start (GameObject a_parent)
	{
		m_eventManager = a_parent.GetOrAddComponent<EventManager>();
		m_eventManager.RegisterForEvent(Events.EVENT_ON_ABILITY_USE, OnAbilityUsed);
		m_ability = m_AbilityPrefab.GetComponent<Ability>();
		// Unless matches are allowed, the board's minimum combo size is raised to 99 until the
		// ability is used, stopping normal 3-tile combos.
		if(!m_allowMatches)
		{
			m_board = TurnManager.sm_Instance.BoardBehaviorScript;
			m_board.MinComboSize = 99;
		}
	}
	
	public override bool IsSatisfied ()
	{
		return m_NOT ^
			 m_abilityUsed;
	}
	
	public override void Cleanup ()
	{
		m_eventManager.UnregisterEvent(Events.EVENT_ON_ABILITY_USE, OnAbilityUsed);
		// The combo size goes back to 3 here only when OnAbilityUsed has not already restored it.
		if(!m_allowMatches && !m_abilityUsed)
		{
			m_board.MinComboSize = 3;
		}
		m_abilityUsed = false;
	}
	
	private void OnAbilityUsed (EventParticipant a_participant, Events a_event)
	{
		AbilityData data = a_participant.GetDataByType<AbilityData>();
		// Any use of an ability with the same m_ID counts, whoever triggered it.
		if(data.m_pAbility.m_ID == m_ability.m_ID)
		{
			m_abilityUsed = true;
			if(!m_allowMatches)
			{
				m_board.MinComboSize = 3;
			}
		}
	}
}

[System.Serializable]
[PropertyFlags(PropertyFlags.PF_SAVE)]
public class ContainerOpenedCondition : PopupCondition
{
	private bool m_containerOpened = false;
	private EventManager m_eventManager;
	
	public override void Start(GameObject a_parent)
	{
		m_eventManager = a_parent.GetOrAddComponent<EventManager>();
		m_eventManager.RegisterForEvent(Events.EVENT_ON_CONTAINER_OPENED, OnContainerOpened);	
	}
	
	public override bool IsSatisfied ()
	{
		return m_NOT ^
			 m_containerOpened;
	}
	
	public override void Cleanup ()
	{
		m_eventManager.UnregisterEvent(Events.EVENT_ON_CONTAINER_OPENED, OnContainerOpened);
		m_containerOpened = false;
	}
	
	/// <summary>
	/// Any EVENT_ON_CONTAINER_OPENED counts; the event's participant data is not read.
	/// </summary>
	private void OnContainerOpened (EventParticipant a_participant, Events a_event)
	{
		m_containerOpened = true;
	}
}

[System.Serializable]
[PropertyFlags(PropertyFlags.PF_SAVE)]
public class EncounterMapFinishedCondition : PopupCondition
{	
	private bool m_encounterMapFinished = false;
	private EventManager m_eventManager;
	
	public override void Start(GameObject a_parent)
	{
		m_eventManager = a_parent.GetOrAddComponent<EventManager>();
		m_eventManager.RegisterForEvent(Events.EVENT_ON_MAP_WON, OnMapWon);	
	}
	
	public override bool IsSatisfied ()
	{
		return m_NOT ^
			 m_encounterMapFinished;
	}
	
	public override void Cleanup ()
	{
		m_eventManager.UnregisterEvent(Events.EVENT_ON_MAP_WON, OnMapWon);
		m_encounterMapFinished = false;
	}
	
	private void OnMapWon (EventParticipant a_participant, Events a_event)
	{
		m_encounterMapFinished = true;
	}
}

[System.Serializable]
[PropertyFlags(PropertyFlags.PF_SAVE)]
public class XpScreenOpenedCondition : PopupCondition
{	
	private bool m_xpScreenOpened = false;
	private EventManager m_eventManager;
	
	public override void Start(GameObject a_parent)
	{
		m_eventManager = a_parent.GetOrAddComponent<EventManager>();
		m_eventManager.RegisterForEvent(Events.EVENT_ON_XP_SCREEN_OPENED, OnXPScreenOpened);	
	}
	
	public override bool IsSatisfied ()
	{
		return m_NOT ^ m_xpScreenOpened;
	}
	
	public override void Cleanup ()
	{
		m_eventManager.UnregisterEvent(Events.EVENT_ON_XP_SCREEN_OPENED, OnXPScreenOpened);
		m_xpScreenOpened = false;
	}
	
	private void OnXPScreenOpened (EventParticipant a_participant, Events a_event)
	{
		m_xpScreenOpened = true;
	}
}

[System.Serializable]
[PropertyFlags(PropertyFlags.PF_SAVE)]
public class InspectionPanelViewedCondition : PopupCondition
{	
	private bool m_inspectionPanelViewed = false;
	private EventManager m_eventManager;
	
	public override void Start(GameObject a_parent)
	{
		m_eventManager = a_parent.GetOrAddComponent<EventManager>();
		m_eventManager.RegisterForEvent(Events.EVENT_ON_INSPECTION_VIEWED, OnInspectionPanelViewedOpened);	
	}
	
	public override bool IsSatisfied ()
	{
		return m_NOT ^ m_inspectionPanelViewed;
	}
	
	public override void Cleanup ()
	{
		m_eventManager.UnregisterEvent(Events.EVENT_ON_INSPECTION_VIEWED, OnInspectionPanelViewedOpened);
		m_inspectionPanelViewed = false;
	}
	
	private void OnInspectionPanelViewedOpened (EventParticipant a_participant, Events a_event)
	{
		m_inspectionPanelViewed = true;
	}
}

[System.Serializable]
[PropertyFlags(PropertyFlags.PF_SAVE)]
public class WaveStartedCondition : PopupCondition
{
	public int m_encounterIndex = 0;
	public int m_waveNumber = 1;
	
	public override void Start(GameObject a_parent)
	{
		// Turns the 1-based wave number set in the prefab into the 0-based form EncounterWave is
		// compared against; with the default 1, the condition holds during wave 0.
		m_waveNumber--;
	}
	
	public override bool IsSatisfied ()
	{
		// Read on every poll, so the result follows the current wave and can go from true back to
		// false.
		PersistManager.PlayerData playerData = TurnManager.sm_Instance.GetPlayerData();
		
		bool isEncounterWave = false;
		if(playerData == null)
		{
			isEncounterWave = false;
			return (m_NOT ^ isEncounterWave);
		}

		PersistManager.EncounterMap encounterMap = playerData.m_pEncounterMap;
		if(encounterMap == null)
		{
			isEncounterWave = false;
		}
		if(TurnManager.sm_Instance.EncounterWave == m_waveNumber)
		{
			isEncounterWave = true;
		}
		return (m_NOT ^
			 isEncounterWave);
	}
	
	public override void Cleanup ()
	{
	}
}

[System.Serializable]
[PropertyFlags(PropertyFlags.PF_SAVE)]
public class ClientEventCondition : PopupCondition
{
	/// <summary>
	/// Any event can be chosen here, which lets this one condition stand in for the single-event
	/// conditions above.
	/// </summary>
	public Events m_event;
	private bool m_eventTriggered = false;
	
	private EventManager m_eventManager = null;
	
	public override void Start (GameObject a_parent)
	{
		// Reset at Start so an event seen before the tutorial began does not count.
		m_eventTriggered = false;
		m_eventManager = a_parent.GetOrAddComponent<EventManager>();
		m_eventManager.RegisterForEvent(m_event, OnEvent);
	}

	public override bool IsSatisfied ()
	{
		return m_NOT ^
			 m_eventTriggered;
	}

	public override void Cleanup ()
	{
		m_eventManager.UnregisterEvent(m_event, OnEvent);
		m_eventTriggered = false;
	}

	private void OnEvent (EventParticipant a_participant, Events a_event)
	{
		m_eventTriggered = true;
	}
}

[System.Serializable]
[PropertyFlags(PropertyFlags.PF_SAVE)]
public class StarMapWindowsClosedCondition : PopupCondition
{
	[SerializeField] private bool m_checkStoreClosed = true;
	[SerializeField] private bool m_checkMissionsClosed = true;
	[SerializeField] private bool m_checkFreeGemsClosed = true;
	[SerializeField] private bool m_checkOptionsClosed = true;
	[SerializeField] private bool m_checkLaunchUIClosed = true;
	[SerializeField] private bool m_checkInvasionUIClosed = true;
	
	private bool m_storeClosed = false;
	private bool m_missionsClosed = false;
	/// <summary>
	/// Starts true, and Start sets it true again, because a free-gems dialog is only counted as
	/// open once CheckWindowsClosed polls it.
	/// </summary>
	private bool m_freeGemsClosed = true;
	private bool m_optionsClosed = false;
	private bool m_launchUIClosed = false;
	private bool m_invasionUIClosed = false;
	
	private EventManager m_eventManager;
	
	public override void Start(GameObject a_parent)
	{
		m_freeGemsClosed = true;
		
		// Event listeners are registered only when the free-gems check is on, which is why Cleanup
		// tests m_eventManager for null.
		if(m_checkFreeGemsClosed)
		{
			m_eventManager = a_parent.GetOrAddComponent<EventManager>();
			m_eventManager.RegisterForEvent(Events.EVENT_ON_FREE_GEMS_OPENED, OnFreeGemsOpened);
			m_eventManager.RegisterForEvent(Events.EVENT_ON_FREE_GEMS_CLOSED, OnFreeGemsClosed);
		}
	}
	
	public override bool IsSatisfied ()
	{
		CheckWindowsClosed();
		// Begins true and is ANDed with each enabled check, so with every check flag off the
		// condition is met.
		bool satisfied = true;
		
		if(m_checkStoreClosed)
		{
			satisfied &= m_storeClosed;
		}
		
		if(m_checkMissionsClosed)
		{
			satisfied &= m_missionsClosed;
		}
		
		if(m_checkFreeGemsClosed)
		{
			satisfied &= m_freeGemsClosed;
		}
		
		if(m_checkOptionsClosed)
		{
			satisfied &= m_optionsClosed;
		}
		
		if(m_checkLaunchUIClosed)
		{
			satisfied &= m_launchUIClosed;
		}

		if(m_checkInvasionUIClosed)
		{
			satisfied &= m_invasionUIClosed;
		}
		
		return (m_NOT ^ satisfied);
	}
	
	private void CheckWindowsClosed()
	{
		if(m_checkStoreClosed)
		{	
			m_storeClosed = !HudController.instance.StoreUI.IsStoreOpen();
		}
		
		// Without a StarMapUI instance the missions and launch flags keep their last value,
		// initially false, so these checks fail off the star map.
		if(m_checkMissionsClosed && StarMapUI.Instance != null)
		{
			m_missionsClosed = !StarMapUI.Instance.IsQuestUIOpen;
		}
		
		if(m_checkFreeGemsClosed)
		{
			m_freeGemsClosed = !DialogChoiceUI.DialogIsOpen();
		}
		
		if(m_checkOptionsClosed)
		{
			m_optionsClosed = !OptionsUI.IsOpen();
		}
		
		if(m_checkLaunchUIClosed && StarMapUI.Instance != null)
		{
			m_launchUIClosed = StarMapUI.Instance.GetInstancedLaunchUI() == null;
		}
		
		// Assumed closed unless an object tagged "Invasions" is found that carries an
		// InvasionListUI component.
		m_invasionUIClosed = true;
		GameObject InvasionListGO = GameObject.FindGameObjectWithTag("Invasions");
		if(InvasionListGO != null)
		{
			InvasionListUI invasionListUI = InvasionListGO.GetComponent<InvasionListUI>();
			if(invasionListUI != null)
			{
				m_invasionUIClosed = false;
			}
		}
	}
	
	private void OnFreeGemsOpened(EventParticipant a_participant, Events a_event)
	{
		// no gems ui anymore
	}
	
	private void OnFreeGemsClosed(EventParticipant a_participant, Events a_event)
	{
		// no gems ui anymore
	}
	
	public override void Cleanup ()
	{
		if(m_eventManager != null)
		{
			m_eventManager.UnregisterEvent(Events.EVENT_ON_FREE_GEMS_OPENED, OnFreeGemsOpened);
			m_eventManager.UnregisterEvent(Events.EVENT_ON_FREE_GEMS_CLOSED, OnFreeGemsClosed);
		}
	}
}
