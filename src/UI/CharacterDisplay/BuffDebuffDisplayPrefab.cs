/*
 * Shows one buff instance with its icon and turns remaining, and passes the instance to the info
 * popup content setter.
 */
using UnityEngine;
using UnityEngine.UI;
using UI.InfoPopups.InfoPopupContent;

namespace UI.CharacterDisplay
{
	public class BuffDebuffDisplayPrefab : MonoBehaviour 
	{
		[SerializeField]
		protected Image m_buffIcon = null;
		[SerializeField]
		protected Text m_turnsRemaining = null;
		[SerializeField]
		protected BuffDebuffInfoPopupSetter m_popupContentSetter = null;

		private Buff.Instance m_buff = null;

		public void SetBuff(Buff.Instance a_buff)
		{
			m_buff = a_buff;
			// Duration is read only here, so the text stays fixed until SetBuff is called again.
			m_turnsRemaining.text = m_buff.Duration.ToString();
			m_buffIcon.sprite = m_buff.m_pBuff.m_SpriteIcon;
			m_popupContentSetter.BuffInstance = a_buff;
		}
	}
}
