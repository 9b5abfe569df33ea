/*
 * Animates a collected key from its pickup spot to the rescue objective's key counter in the HUD,
 * then credits it. OnKeyCollected builds a temporary UI image, starts move and scale helpers
 * lasting m_MoveTime seconds, and schedules Collect after the same delay. Collect plays the sound,
 * updates the HUD counter, increments the stored RescueObjective and destroys this component's
 * GameObject.
 */
using UnityEngine;
using UnityEngine.UI;
using EncounterMap.Objectives;

/// <summary>
/// The container of a Key, a RescueObjective-counted collectible.
/// </summary>
public class KeyContainer : MonoBehaviour
{
	[SerializeField] Sprite m_imageIcon;
	RescueObjective m_RescueObjective;
	
	/// <summary>
	/// Seconds to travel to key counter from spawn.
	/// </summary>
	public float m_MoveTime = 1f;
	public SpecificSoundGroup m_CollectSound = new SpecificSoundGroup();	// Play this sound when we finish moving the key.
	public Vector3 m_CollectEndScale = new Vector3(0.5f, 0.5f, 1.0f);	// When we've arrived, change the scale to this.
	
	private void OnDestroy()
	{
		m_CollectSound = null;
		m_imageIcon = null;
		m_RescueObjective = null;
	}
	
	#region public functions
	public void OnKeyCollected(GameObject a_keyObject, Vector3 a_startPosition, RescueObjective a_rescueObjective)
	{
		m_RescueObjective = a_rescueObjective;
		GameObject keyInUI = new GameObject("KeyIcon");
		Image image = keyInUI.AddComponent<Image>();
		image.sprite = m_imageIcon;
		keyInUI.GetComponent<RectTransform>().sizeDelta = a_keyObject.GetComponent<RectTransform>().sizeDelta;
		// The icon is reparented three levels above the key object, keeping its world position,
		// and made the last sibling so it draws above the other children of that parent.
		keyInUI.transform.SetParent(a_keyObject.transform.parent.parent.parent, true);
		keyInUI.transform.SetAsLastSibling();
		keyInUI.transform.position = a_startPosition;
		keyInUI.transform.localScale = Vector2.one;
		
		RescueObjectiveUI rescueObjectiveUI = HudController.instance.GetRescueObjectiveUI();
		Image horseShoeHUD = rescueObjectiveUI.GetKeysImage();
		
		MoveHelper moveHelper = keyInUI.GetOrAddComponent<MoveHelper>();
		moveHelper.Move(keyInUI.transform.position, horseShoeHUD.transform.position, m_MoveTime, 0f);
		
		ScaleHelper scaleHelper = keyInUI.GetOrAddComponent<ScaleHelper>();
		scaleHelper.Scale(keyInUI.transform.localScale, m_CollectEndScale, m_MoveTime);
		
        TurnManager.sm_Instance.GetBackpackUI().LootCollected();
		// The icon is destroyed and Collect runs after the same m_MoveTime, so with the default 1
		// second both happen just as the move finishes.
		Destroy(keyInUI, m_MoveTime);
		Invoke("Collect", m_MoveTime);
	}
	#endregion public functions
	
	#region private functions
	void Collect()
	{
		// The sound plays only when a bank other than kNone and a non-empty group name are both
		// set.
		if (m_CollectSound != null && m_CollectSound.m_soundBank != PlatformAudioManager.SoundBank.kNone
		    && !string.IsNullOrEmpty(m_CollectSound.m_soundGroup))
		{
			m_CollectSound.Play();
		}
		
		RescueObjectiveUI rescueObjectiveUI = HudController.instance.GetRescueObjectiveUI();
		rescueObjectiveUI.KeyCollected();
		if (m_RescueObjective != null)
		{
			m_RescueObjective.IncrementKeyCount();
		}
		
		Destroy(gameObject);
	}
	#endregion private functions
}
