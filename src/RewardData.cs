/*
 * Collects the rewards granted during an event as pairs of result and quantity; for example,
 * AddAndSpawnCompanionResult adds itself with quantity 1. Small event data types for a destroyed
 * companion type, a stardust amount and a loot wheel section also sit here.
 */
using System.Collections.Generic;

public class RewardData : EventData
{
  /// <summary>
  /// The list is created once in the constructor and cannot be replaced from outside; entries are
  /// appended through AddReward.
  /// </summary>
  public List<RewardResultData> m_rewards { get; private set; }
  public List<IRewardResult> m_failedRewards = new List<IRewardResult>();

  public class RewardResultData {
    public RewardResultData(IRewardResult a_result, int a_amount) {
      m_result = a_result;
      m_quantity = a_amount;
    }
    public IRewardResult m_result { get; private set; }
    public int m_quantity { get; private set; }
  }

  public RewardData()
  {
    m_rewards = new List<RewardResultData>();
  }

  public void AddReward(IRewardResult a_result, int a_amount) {
    m_rewards.Add( new RewardResultData(a_result, a_amount) );
  }

  /// <summary>
  /// Builds a new list holding only the results and drops the quantities; a result added twice
  /// appears twice.
  /// </summary>
  public List<IRewardResult> GetRewardList() {
    List<IRewardResult> rewards = new List<IRewardResult>();
    foreach( RewardResultData val in m_rewards ) {
      rewards.Add( val.m_result );
    }
    return rewards;
  }
}

  public class CompanionDestroyedData : EventData
  {
    public CharacterType m_typeDestroyed;

    public CompanionDestroyedData(CharacterType a_type)
    {
      m_typeDestroyed = a_type;
    }
  }

  public class StardustCollectedData : EventData
  {
    public int m_amtCollected;

    public StardustCollectedData(int a_val)
    {
      m_amtCollected = a_val;
    }
  }

  /// <summary>
  /// LootWheelSectionRequirement reads this and compares m_section with its own configured section.
  /// </summary>
  public class LootWheelSectionData : EventData
  {
    public int m_section;

    public LootWheelSectionData(int a_val)
    {
      m_section = a_val;
    }
  }
