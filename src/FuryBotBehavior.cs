using UnityEngine;

/// <summary>
/// The large fury bot of the battle.
/// </summary>
public class FuryBotBehavior : MonoBehaviour
{
	private int m_nTilesDestroyed;

	/// <summary>
	/// Counts the tiles destroyed, which its Animator shows as "TilesDestroyed".
	/// </summary>
	public void OnTilesDestroyed(int a_nCount)
	{
		m_nTilesDestroyed += a_nCount;
		Animator animator = GetComponentInChildren<Animator>();
		if (animator != null)
		{
			animator.SetInteger("TilesDestroyed", m_nTilesDestroyed);
		}
	}
}
