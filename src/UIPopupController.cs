using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using Object = UnityEngine.Object;

[System.Serializable]
public class TileArray
{
	[SerializeField] public TileAlignment[] tiles = new TileAlignment[] { TileAlignment.RED, TileAlignment.RED, TileAlignment.RED, TileAlignment.RED, TileAlignment.RED, TileAlignment.RED};
}

[PropertyFlags(PropertyFlags.PF_SAVE)] // making this PF_SAVE prevents the Gb.Modify from altering these values in the prefabs
public class UIPopupController : MonoBehaviour
{
	public static Color WHITE_COLOR = new Color(1f,1f,1f,1f);
	public static int INVALID_ID = -1;
	public static GameObject m_activeController = null;
	
	[Tooltip("Lower number means a higher priority")]
	[SerializeField] private int m_priority = 50;
	
	public GameObject m_dialogPopupPrefab;
	public GameObject m_handPopupPrefab;
	
	// these fields are important for the tutorial chaining. If the disabled flag is used,
	// any tutorial in the queue will get ignored. Please be very careful with this!
	public int m_id;
	[SerializeField] private int m_disableIfTutorialNotCompleted = INVALID_ID;
	
	public RequirementList m_requirements = new RequirementList();
	
	[SerializeField] private SerializedList m_startConditions = new SerializedList(typeof(PopupCondition));
	public List<InstructionPopupParams> m_steps = new List<InstructionPopupParams>();
	
	private int m_currentStep = 0;
	private bool m_waitingToStart = false;
	private bool m_requirementsMet = false;
	// Set while a requirements check is pending; Start clears it once the player data has loaded.
	private bool m_checkingRequirements = true;
	private InstructionPopup m_popup;
	private InstructionPopupParams m_currentParamStep;
	private bool m_startConditionsMet = false;
	
	private int m_speakerTID = 0;
	private GameObject m_speakerObject = null;
	
	private bool m_tutorialReadyToStart = false;
	private bool m_permissionToStart = false;
	
	// Assume no more than 5 rows.
	public bool m_useStaticBoard = false;
	public TileArray[]m_boardTileColors = new TileArray[5];
	
	public int m_intendedMapTID = 0;
	
	// position for the speaker when it's not visible
	private Vector2 m_offScreenPosition = new Vector2(-10000, -10000);
	private bool m_disabled = false;
	
	public int Priority
	{
		get
		{
			return m_priority;
		}
	}
	
	public bool TutorialReadyToStart
	{
		get{return m_tutorialReadyToStart;}
	}
	
	public bool PermissionToStart
	{
		get{return m_permissionToStart;}
		set{m_permissionToStart = value;}
	}
	
	public bool Disabled
	{
		get{return m_disabled;}
		set{m_disabled = value;}
	}
	
	private IEnumerator Start()
	{
		// first, check whether all of the requirements are met to start this thing
		m_requirementsMet = (m_requirements.GetRequirements().Count <= 0);
		
		if(TurnManager.sm_Instance != null)
		{
			yield return new WaitForSeconds(0.5f);
		}
		while ((!PersistManager.Instance().IsInitialized || !PersistManager.Instance().IsLoaded))
		{
			yield return null;
		}
		ObjectsReadyForStart();
		m_checkingRequirements = false;
	}
	
	private bool IsCorrectMap()
	{
		if(TurnManager.sm_Instance != null)
		{
			PersistManager.PlayerData playerData = PersistManager.Instance().GetPlayerData();
			if(playerData.m_pEncounterMap.m_nEncounterMapID == 70234328)
			{
				return (m_intendedMapTID == 70234328);
			}
		}
		return true;
	}
	
	public bool ShouldShowTutorial()
	{
		bool isCorrectMap = IsCorrectMap();
		PersistManager.PlayerData playerData = PersistManager.Instance().GetPlayerData();
		
		bool tutorialCompleted = (m_id != 0 && playerData.TutorialSeen(m_id));
		
		bool shouldShow = (!tutorialCompleted && !playerData.m_markAllTutorialsSeen && isCorrectMap);
		
		if(m_disableIfTutorialNotCompleted != INVALID_ID)
		{
			shouldShow = shouldShow && playerData.TutorialSeen(m_disableIfTutorialNotCompleted);
		}
		
		return shouldShow;
	}
	
	/// <summary>
	/// Should only be called once when the map is loaded. Tests the requirements for this UIPopup to fire at a future time.
	/// </summary>
	public void UpdateRequirementsMet()
	{
		if (m_requirementsMet == false)
		{
			EventParticipant participant = new EventParticipant();
			
			if (TurnManager.sm_Instance != null)
			{
				participant.AddData(new UserData(TurnManager.sm_Instance.HeroObject));
			}
			
			m_requirementsMet = m_requirements.TestRequirement(participant);
		}
	}
	
	/// <summary>
	/// Waits for 10th of a second to ensure all other UI elements on this frame have been loaded.
	/// Reason being that this component could potentially be ready before the UI element that 
	/// this requirement list is dependant upon. This would cause that requirement to never pass, 
	/// which would break this tutorial.
	/// </summary>
	/// <returns>The requirements coroutine.</returns>
	private IEnumerator UpdateRequirementsCR()
	{
		yield return new WaitForSeconds(0.1f);
		ObjectsReadyForStart();		
		m_checkingRequirements = false;
	}
	
	private void ObjectsReadyForStart()
	{
		UpdateRequirementsMet();
		if(m_requirementsMet)
		{
			if(ShouldShowTutorial())
			{
				InitStartConditions();
			}
			else
			{
				enabled = false;// we're done! don't waste cpu cycles anymore.
			}
		}
	}
	
	private void Update ()
	{
		if (m_requirementsMet == false && !m_checkingRequirements)
		{
			m_checkingRequirements = true;
			StartCoroutine(UpdateRequirementsCR());
		}
		
		if (m_waitingToStart == false)
		{
			return;
		}
		
		// if the login window is open, don't start a tutorial.
		if(LoginWindowInfoUI.Instance != null)
		{
			return;
		}
		
		// let's see whether we are ready to start the tutorial
		m_startConditionsMet = true;
		if(m_startConditions.Count <= 0)
		{
			Platform.Logging.Logger.LogError("UIPopupController", "Must have at least 1 start condition!");
		}
		
		PersistManager.PlayerData playerData = PersistManager.Instance().GetPlayerData();
		if(playerData.m_markAllTutorialsSeen)
		{
			enabled = false;
			return;
		}
		
		foreach(PopupCondition startCond in m_startConditions)
		{
			if(startCond.IsSatisfied() == false)
			{
				m_startConditionsMet = false;
			}
		}
	
		if(m_startConditions.Count > 0 && m_startConditionsMet == true )
		{
			m_tutorialReadyToStart = true;
			if(TutorialActive() == false && m_permissionToStart == true)
			{
				StartTutorial();
			}
		}
		
		if(m_waitingToStart == false)
		{
			foreach(PopupCondition startCond in m_startConditions)
			{
				startCond.Cleanup();
			}
		}
	}
	
	
	/// <summary>
	/// Once all of the requirements have been met, we can finally set up the start condition objects.
	/// When they are all fulfilled, we start the tutorial. 
	/// </summary>
	public void InitStartConditions()
	{
		if(m_waitingToStart)
		{
			return;
		}
		m_waitingToStart = true;
		foreach(PopupCondition startCond in m_startConditions)
		{
			startCond.Start(this.gameObject);
		}
	}
	
	private void StartTutorial()
	{
		SetActiveTutorial(this.gameObject);
		CreateStaticBoard();
		NextStep();
		m_waitingToStart = false;
	}
	
	private void NextStep()
	{
		if(m_disabled || m_currentStep >= m_steps.Count || PersistManager.Instance().GetPlayerData().m_markAllTutorialsSeen)
		{
			DisablePopups(!m_disabled);
			return;
		}
		m_currentParamStep = m_steps[m_currentStep];
		if(m_currentParamStep.m_markTutorialAsComplete)
		{
			MarkTutorialSeen();
		}
		Invoke("OpenPopup", m_currentParamStep.m_delay);
	}
	
	private void OpenPopup()
	{
		bool previousPopupMovedTile = false;
		if(m_currentStep != 0 && m_currentStep > 0 && m_steps[m_currentStep-1].m_moveTilePath == true)
		{
			previousPopupMovedTile = true;
		}
		m_popup = InstructionPopup.Open(m_currentParamStep, this.gameObject, m_dialogPopupPrefab, m_handPopupPrefab, m_speakerObject, previousPopupMovedTile, CleanupStep, ReverseStep, OnCancel);
		if(m_popup != null)
		{
			// gah! Since it's hard to know when to attach the speaker to the popup,
			// we have to poll this until the popup is the right state.
			SetSpeakerObject();
			
			if(m_currentStep < m_steps.Count - 1 && m_steps[m_currentStep + 1].m_lockBoard == true)
			{
				m_popup.m_lockBoardNextStep = true;
			}
			
			if(m_currentStep < m_steps.Count - 1 && m_steps[m_currentStep + 1].m_centerOnObject == true)
			{
				m_popup.m_lockCameraNextStep = true;
			}
		}
	}
	
	private void SetSpeakerObject()
	{
		// if it's loading a speaker on a page where there shouldn't be one, don't reparent
		if(m_currentParamStep.m_speaker.m_speakerTID != 0 
			&& m_currentStep < m_steps.Count - 1 
			&& m_steps[m_currentStep].m_useSpeaker == true
			&& m_steps[m_currentStep + 1].m_useSpeaker == true)
		{
			m_speakerTID = m_steps[m_currentStep].m_speaker.m_speakerTID;
			
			// if next step uses the speaker, it will be the same tid we've already loaded.
			if(m_speakerTID != 0 
				&& m_steps[m_currentStep + 1].m_speaker.m_speakerTID == m_speakerTID 
				&& m_popup != null)
			{
				m_popup.m_onDestroy += SaveSpeakerInstance;
				return;
			}
		}
		m_speakerObject = null;
	}
	
	private void SaveSpeakerInstance(GameObject a_speaker)
	{
		if(a_speaker != null)
		{
			m_speakerObject = a_speaker;
			m_speakerObject.transform.SetParent(this.transform, false);
			m_speakerObject.transform.localPosition = m_offScreenPosition;
		}
		m_popup.m_onDestroy -= SaveSpeakerInstance;
	}
	
	public void CleanupStep()
	{
		m_currentStep++;
		NextStep();
	}
	
	public void ReverseStep()
	{
		m_currentStep--;
		m_currentStep = Math.Max(m_currentStep, 0);
		NextStep();	
	}
	
	public void OnCancel()
	{
		DisablePopups(true);
	}
	
	public void DisablePopups(bool a_markTutorialSeen)
	{
		if(a_markTutorialSeen)
		{
			MarkTutorialSeen();
		}
		SetActiveTutorial(null);
		enabled = false;
	}
	
	private void MarkTutorialSeen()
	{
		if (m_id != 0)
		{
			PersistManager.PlayerData playerData = PersistManager.Instance().GetPlayerData();
			playerData.MarkTutorialSeen(m_id);
			PersistManager.Instance().SavePlayerData(false);
			Platform.Logging.Logger.LogStatus("UIPopupController", "Completed tutorial: " + gameObject.name + " with id: " + m_id);
			Platform.Utility.MonoSingleton<PushNotificationManager>.Instance.CheckPlayerPreferences();
		}
	}
	
	/// <summary>
	/// Forces the tutorial to ignore the start conditions, and simply go through. 
	/// WARNING: Skips all start requirements, so there is the possibility that none of the images will load.
	/// </summary>
	public void ForceStart()
	{
		m_currentStep = 0;
		m_waitingToStart = false;
		NextStep();
	}
	
	public void ForceClose()
	{
		m_popup.CloseWindow(END_CONDITION.CLOSED);
	}
	
	public static bool TutorialActive()
	{
		return m_activeController != null;
	}
	
	public static void SetActiveTutorial(GameObject a_tutorial)
	{
		if(a_tutorial != null)
		{
			UIPopupController upc = a_tutorial.GetComponent<UIPopupController>();
			if(upc != null)
			{
				 Platform.Logging.Logger.LogStatus(typeof(UIPopupController).ToString(), "Starting tutorial: " + a_tutorial.name + " with id: " + upc.m_id);
			}
		}
		m_activeController = a_tutorial;
	}
	
	public static string GetTutorialName()
	{
		return m_activeController.name;
	}
	
	/// <summary>
	/// Sets the entire board immediately, without animation, to be the values that third tutorial controller specifies.
	/// </summary>
	private void CreateStaticBoard()
	{
		if (m_useStaticBoard == true)
		{
			BoardBehavior board = TurnManager.sm_Instance.BoardBehaviorScript;
			
			
			for (int y = m_boardTileColors.Length - 1; y >= 0; y--)
			{
				for(int x = m_boardTileColors[y].tiles.Length - 1; x>= 0; x--)
				{
					
					int prefabOffset = 0;
					
					if (m_boardTileColors[y].tiles[x] == TileAlignment.BLUE)
					{
						prefabOffset = 1;
					}
					
					if (m_boardTileColors[y].tiles[x] == TileAlignment.GREEN)
					{
						prefabOffset = -1;
					}
					
					prefabOffset += (int)m_boardTileColors[y].tiles[x] - 1;
					
					board.QueueTile(board.TilePrefabs[prefabOffset]);
				}
			}		
			
			// delete the old stuff
			if (board.BoardObjects.Length > 0)
			{
				board.DestroyAllTiles();
				
				Array.Clear(board.BoardObjects, 0, board.BoardObjects.Length);
				
				board.GenerateBoard();
			}
		}
	}
}
