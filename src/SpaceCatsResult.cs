using System;

/// <summary>
/// A result of this game that grants a reward a loot window can show as a card.
/// </summary>
[Serializable]
[PropertyFlags(PropertyFlags.PF_SAVE)]
public abstract class SpaceCatsResult : Result
{
	/// <summary>Whether the reward is known before it is opened; a container's isn't.</summary>
	public virtual bool IsKnownLootReward()
	{
		return true;
	}
}
