/// <summary>
/// A buff, not a debuff, that raises the target's double-attack counter when applied immediately
/// and lowers it on revert, spawning text on apply and update when allowed.
/// </summary>
public class DoubleAttackBuff : Buff
{
	public override bool IsDebuff()
	{
		return false;
	}

	public override void ApplyBuff(Instance a_pInstance)
	{
		if (IsAppliedImmediately())
		{
			// A count rather than a flag, so overlapping sources each add and remove one.
			a_pInstance.m_pTarget.m_nEnableDoubleAttack++;
			if (ShouldSpawnText(SpawnTextType.Apply))
			{
				SpawnReoccuringText(a_pInstance, true);
			}
		}
	}

	public override void RevertBuff(Instance a_pInstance, bool a_forceOff)
	{
		a_pInstance.m_pTarget.m_nEnableDoubleAttack--;
	}

	public override void UpdateBuff(Instance a_pInstance)
	{
		if (ShouldSpawnText(SpawnTextType.Update))
		{
			SpawnReoccuringText(a_pInstance, false);
		}
	}
}
