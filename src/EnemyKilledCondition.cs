/*
 * Finds the configured enemy by its "(Clone)" scene name and reports whether its health is zero or
 * below, inverted by m_NOT.
 */
using System;
using UnityEngine;

[Serializable]
[PropertyFlagsAttribute(PropertyFlags.PF_SAVE)]
public class EnemyKilledCondition : PopupCondition
{
	public string m_enemy = string.Empty;

	private EnemyCharacter m_enemyChar = null;

	private static string CLONE_TEXT = "(Clone)";

	public override void Start(GameObject a_parent)
	{
		if (!m_enemy.EndsWith(CLONE_TEXT))
		{
			m_enemy = m_enemy + CLONE_TEXT;
		}
		GameObject enemy = GameObject.Find(m_enemy);
		if (enemy)
		{
			m_enemyChar = enemy.GetComponent<EnemyCharacter>();
		}
	}

	public override bool IsSatisfied()
	{
		bool isDead = false;

		// Until the enemy is found, each check searches the scene again and reports not dead. A
		// character found here is only evaluated on the next call.
		if (m_enemyChar == null)
		{
			GameObject enemy = GameObject.Find(m_enemy);
			if (enemy)
			{
				m_enemyChar = enemy.GetComponent<EnemyCharacter>();
			}

			return m_NOT ^ isDead;
		}
		else
		{
			return m_NOT ^ (m_enemyChar.CurrentHealth <= 0);	
		}
	}
}
