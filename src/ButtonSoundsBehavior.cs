/*
 * Plays configured sound groups for pointer down, up, click, enter and exit on a UI element. A
 * separate group is used when the element is clicked while its Selectable is not interactable. On
 * Start a named coroutine preloads the six groups one frame apart, and OnDestroy stops it by that
 * name before dropping the references.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ButtonSoundsBehavior : MonoBehaviour, IPointerDownHandler, IPointerClickHandler, IPointerUpHandler, IPointerExitHandler, IEventSystemHandler, IPointerEnterHandler
{
	public SpecificSoundGroup m_onPointerDown;
	public SpecificSoundGroup m_onPointerUp;
	public SpecificSoundGroup m_onClick;
	public SpecificSoundGroup m_onClickWhileDisabled;
	public SpecificSoundGroup m_onPointerEnter;
	public SpecificSoundGroup m_onPointerExit;

	private const string RUNNABLE_PRELOAD_NAME_BASE = "ButtonSoundBehaviorPreload";
	/// <summary>
	/// Built from the object name so that OnDestroy can stop the same runnable that Start began.
	/// </summary>
	private string m_runnablePreloadName;

	protected Selectable m_selectable;

	public void Start()
	{
		m_selectable = GetComponent<Selectable>();

		m_runnablePreloadName = RUNNABLE_PRELOAD_NAME_BASE + gameObject.name;
		
		Runnable.Run(PreloadCR(), m_runnablePreloadName);
	}

	/// <summary>
	/// Yielding between the groups spreads the preloads over several frames instead of doing them
	/// all at once.
	/// </summary>
	private IEnumerator PreloadCR()
	{
		yield return null;
		DoPreload(m_onPointerDown);
		yield return null;
		DoPreload(m_onPointerUp);
		yield return null;
		DoPreload(m_onClick);
		yield return null;
		DoPreload(m_onClickWhileDisabled);
		yield return null;
		DoPreload(m_onPointerEnter);
		yield return null;
		DoPreload(m_onPointerExit);
		yield return null;
	}

	void OnDestroy()
	{
		Runnable.Stop(m_runnablePreloadName);

		m_onPointerDown = null;
		m_onPointerUp = null;
		m_onClick = null;
		m_onClickWhileDisabled = null;
		m_onPointerEnter = null;
		m_onPointerExit = null;

		m_selectable = null;
	}

	/// <summary>
	/// A group is skipped when it is null, has an empty group name or has bank 0, so unset slots
	/// cost nothing.
	/// </summary>
	private void DoPreload(SpecificSoundGroup a_group)
	{
		if(a_group != null && a_group.m_soundGroup != string.Empty && a_group.m_soundBank != 0)
		{
			a_group.Preload();
		}
	}

	/// <summary>
	/// The `this != null` check uses Unity's destroyed-object comparison, so the name is read only
	/// while the component is still alive.
	/// </summary>
	protected void Log(SpecificSoundGroup a_group, string a_eventName)
	{
		if(string.IsNullOrEmpty(a_eventName))
		{
			a_eventName = string.Empty;
		}

		string l_objName = string.Empty;
		if(this != null)
		{
			l_objName = name;
		}

		if(a_group == null)
		{
			Platform.Logging.Logger.LogStatus("ButtonSoundBehavior", "Playing sound bank and group: NULL GROUP for event: " + a_eventName + " from object:" + l_objName);
		}
		else
		{
			Platform.Logging.Logger.LogStatus("ButtonSoundBehavior", "Playing sound bank and group: " + a_group.m_soundBank + " / " + a_group.m_soundGroup + " for event: " + a_eventName + " from object:" + l_objName);
		}
	}

	/// <summary>
	/// When a Selectable is present but disabled, only the disabled sound can play, and the normal
	/// click sound is never used. Bank 0 counts as no sound.
	/// </summary>
	public virtual void OnPointerClick (PointerEventData eventData)
	{
		// play the disabled sound if the linked selectable is also disabled
		if(m_selectable && !m_selectable.interactable)
		{
			if(m_onClickWhileDisabled != null && m_onClickWhileDisabled.m_soundBank != 0)
			{
				m_onClickWhileDisabled.Play();
			}
		}
		// otherwise play the default click sound
		else if(m_onClick != null && m_onClick.m_soundBank != 0)
		{
			m_onClick.Play();
		}
	}

	public virtual void OnPointerDown (PointerEventData eventData)
	{
		if(m_onPointerDown.m_soundBank != 0)
		{
			m_onPointerDown.Play();
		}
	}

	public void OnPointerUp (PointerEventData eventData)
	{
		if(m_onPointerUp.m_soundBank != 0)
		{
			m_onPointerUp.Play();
		}
	}

	public void OnPointerEnter (PointerEventData eventData)
	{
		if(m_onPointerEnter.m_soundBank != 0)
		{
			m_onPointerEnter.Play();
		}
	}

	public void OnPointerExit (PointerEventData eventData)
	{
		if(m_onPointerExit.m_soundBank != 0)
		{
			m_onPointerExit.Play();
		}
	}
}
