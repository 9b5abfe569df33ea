/*
 * Shows one choosable character: Awake finds this object's Animator and, when a body id is set,
 * spawns that body model under m_characterTransform and keeps the model's Animator. A click on a
 * window that is not yet selected enables the continue button and passes this window to
 * CharacterSelect.Select. The Selected setter drives both animators before it stores the flag.
 */
using UnityEngine;

using System.Collections.Generic;

using UI.Confirmation;

using System.Linq;
using Platform.Logging;
using Platform;

public class CharacterSelectWindow : MonoBehaviour {

	public Transform m_characterTransform;
	public CharacterSelect m_characterSelect;
	public UnityEngine.UI.Button m_continueButton;
	public int m_bodyTID;

	private bool m_selected;

	private Animator m_animator;

	private Animator m_bodyAnimator;

	public bool Selected
	{
		get
		{
			return m_selected;
		}

		set
		{
			if( m_animator != null )
				m_animator.SetBool( "Selected", value );

			// Selecting fires LevelUp on the body. Deselecting fires instant_idle only when layer
			// 0 is not already in hero_idle, so a body that is already idle is left as it is.
			if( m_bodyAnimator != null && value != false )
			{
				m_bodyAnimator.SetTrigger( "LevelUp" );
			}
			else if( m_bodyAnimator != null && value == false )
			{
				if( m_bodyAnimator.GetCurrentAnimatorStateInfo( 0 ).IsName( "hero_idle" ) == false )
				{
					m_bodyAnimator.SetTrigger( "instant_idle" );
				}
			}

			// The getter returns only this field and never reads the animators.
			m_selected = value;
		}
	}

	public int GetNonUIBodyTID()
	{
		switch ( m_bodyTID )
		{
		// Two specific ids map to other ids. Every other id, including 0, comes back unchanged.
		case 1705162370:
			return 606025944;
		case 831483195:
			return 935466823;
		default:
			return m_bodyTID;
		}
	}

	private void Awake()
	{
		m_animator = GetComponent<Animator>();

		InitAppearanceBodyPrefab();
	}

	private void OnClick()
	{
		// Clicking a window that is already selected does nothing.
		if( m_selected )
		{
			return;
		}

		// The button must carry a ColorStateComponent, because the code calls ClearState on it
		// without a null check.
		if( m_continueButton != null && !m_continueButton.interactable )
		{
			m_continueButton.interactable = true;
			m_continueButton.GetComponent<ColorStateComponent>().ClearState();
		}

		m_characterSelect.Select( this );
	}

	private void InitAppearanceBodyPrefab()
	{
		// An id of 0 means no body. If the cached asset is not a GameObject, nothing spawns and
		// m_bodyAnimator stays null, which the Selected setter allows for.
		if ( m_bodyTID != 0 )
		{
			GameObject bodyPrefab = AssetCacher.Instance().CacheAsset( m_bodyTID, 1, AssetCacher.FlushMethod.Remove ) as GameObject;
			if ( bodyPrefab != null )
			{
				GameObject spawnedPrefab = Instantiate( bodyPrefab ) as GameObject;
				spawnedPrefab.transform.SetParent( m_characterTransform, false );
				m_bodyAnimator = GameObjectTools.GetComponentInChildren<Animator>( spawnedPrefab );
			}
		}
	}
}
