using UnityEngine;
using UnityEngine.UI;

namespace EncounterMap.ObjectApperance
{
	/// <summary>
	/// A mob's look on the map: the head of its primary target, its difficulty pips and its hop
	/// between tiles.
	/// </summary>
	public class ObjectAppearance : MonoBehaviour
	{
		[SerializeField]
		private Image m_headImage = null;
		[SerializeField]
		private Transform m_shieldDropAttachPoint = null;
		[SerializeField]
		private Animator m_animator = null;
		[SerializeField]
		private GameObject[] m_difficultyPips = new GameObject[0];

		public Image HeadImage { get { return m_headImage; } }
		public Transform ShieldDropAttachPoint { get { return m_shieldDropAttachPoint; } }

		public void SetHeadImage(Sprite a_sprite, Sprite a_hiddenSprite)
		{
			m_headImage.sprite = a_sprite;
		}

		/// <summary>Shows as many pips as a_level.</summary>
		public void SetDifficultyLevel(int a_level)
		{
			for (int i = 0; i < m_difficultyPips.Length; ++i)
			{
				m_difficultyPips[i].SetActive(i < a_level);
			}
		}

		public void SetMoveAnimationPositionNormalized(float a_position)
		{
			m_animator.SetFloat("MovePosition", a_position);
		}

		public void PlayIdle()
		{
			m_animator.Play("Idle");
		}

		/// <summary>-1 turns the head to face right, 1 left.</summary>
		public void ChangeHeadXScale(float a_scale)
		{
			Vector3 scale = m_headImage.transform.localScale;
			m_headImage.transform.localScale = new Vector3(a_scale, scale.y, scale.z);
		}
	}
}
