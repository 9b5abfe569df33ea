using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One tutorial step on screen: the dialog (or, for a tile move, the hand) popup with the step's
/// text and speaker. Its buttons close it on to the next step, back a step, or out of the tutorial.
/// </summary>
public class InstructionPopup : MonoBehaviour
{
	public Text m_messageText;
	public Transform m_speakerAnchor;

	/// <summary>The next step locks the board too, so closing leaves it locked.</summary>
	public bool m_lockBoardNextStep;
	public bool m_lockCameraNextStep;
	/// <summary>Called with the speaker as the popup closes, so that the next step can keep it.</summary>
	public Action<GameObject> m_onDestroy;

	private Action m_next;
	private Action m_back;
	private Action m_cancel;
	private GameObject m_speaker;
	private bool m_lockedBoard;
	private bool m_closed;

	public static InstructionPopup Open(InstructionPopupParams a_params, GameObject a_owner, GameObject a_dialogPrefab, GameObject a_handPrefab,
		GameObject a_speaker, bool a_prevMovedTile, Action a_next, Action a_back, Action a_cancel)
	{
		GameObject prefab = a_params.m_moveTilePath && a_handPrefab != null ? a_handPrefab : a_dialogPrefab;
		if (prefab == null)
		{
			Platform.Logging.Logger.LogError("InstructionPopup", "No popup prefab for a step of " + a_owner.name);
			return null;
		}
		GameObject popupObject = (GameObject)Instantiate(prefab);
		popupObject.transform.SetParent(a_owner.transform, false);
		InstructionPopup popup = popupObject.GetComponent<InstructionPopup>();
		popup.m_next = a_next;
		popup.m_back = a_back;
		popup.m_cancel = a_cancel;
		popup.Show(a_params, a_speaker);
		return popup;
	}

	private void Show(InstructionPopupParams a_params, GameObject a_speaker)
	{
		if (m_messageText != null)
		{
			m_messageText.text = a_params.m_text.Text;
		}
		if (a_params.m_useSpeaker && a_params.m_speaker.m_speakerTID != 0)
		{
			m_speaker = a_speaker != null ? a_speaker : (GameObject)Instantiate(AssetFactory.Instance().LoadAsset<GameObject>(a_params.m_speaker.m_speakerTID));
			m_speaker.transform.SetParent(m_speakerAnchor != null ? m_speakerAnchor : transform, false);
			m_speaker.transform.localPosition = Vector3.zero;
		}
		if (a_params.m_lockBoard)
		{
			m_lockedBoard = SetBoardInput(false);
		}
	}

	public void OnNextButton()
	{
		CloseWindow(END_CONDITION.NEXT);
	}

	public void OnBackButton()
	{
		CloseWindow(END_CONDITION.BACK);
	}

	public void OnCloseButton()
	{
		CloseWindow(END_CONDITION.CLOSED);
	}

	/// <summary>Destroys the popup and goes on as a_condition says; a popup closes once.</summary>
	public void CloseWindow(END_CONDITION a_condition)
	{
		if (m_closed)
		{
			return;
		}
		m_closed = true;
		if (m_onDestroy != null)
		{
			m_onDestroy(m_speaker);
		}
		if (m_lockedBoard && !m_lockBoardNextStep)
		{
			SetBoardInput(true);
		}
		Destroy(gameObject);
		Action next = a_condition == END_CONDITION.NEXT ? m_next : (a_condition == END_CONDITION.BACK ? m_back : m_cancel);
		if (next != null)
		{
			next();
		}
	}

	private static bool SetBoardInput(bool a_enabled)
	{
		if (TurnManager.sm_Instance == null || TurnManager.sm_Instance.BoardBehaviorScript == null)
		{
			return false;
		}
		TurnManager.sm_Instance.BoardBehaviorScript.InputEnabled = a_enabled;
		return true;
	}
}
