/*
 * Chooses the pointer-down sound by the player's stealth fields: the normal sound when some
 * remain, otherwise m_noConsumables. Either one plays only when its sound bank is not kNone.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UI;

namespace UI.Battleground
{
	public class StealthButtonSounds : ButtonSoundsBehavior
	{

		/// <summary>
		/// Played instead when m_nStealthFields is 0 or less.
		/// </summary>
		[SerializeField] protected SpecificSoundGroup	m_noConsumables;

		public override void OnPointerDown(PointerEventData eventData)
		{			
			if( PersistManager.Instance( ).GetPlayerData( ).m_nStealthFields > 0 ) {
				if(m_onPointerDown.m_soundBank != PlatformAudioManager.SoundBank.kNone)
				{
					Log(m_onPointerDown, "OnPointerDown");
					m_onPointerDown.Play();
				}
			} else {
				if( m_noConsumables.m_soundBank != PlatformAudioManager.SoundBank.kNone )
				{
					Log( m_noConsumables, "OnPointerDown-NoStealth" );
					m_noConsumables.Play( );
				}
			}
		}
	}
}
