/*
 * Passes only when the participant's LootContainerData result is a TreasureContainer; unlike the
 * egg and treat checks, it has no alternative data source. FindRequirement returns the first
 * instance in a requirement list.
 */
using Platform.Logging;

public class OpenAnyTreasureChestRequirement : Requirement
{
  public OpenAnyTreasureChestRequirement() {
  }

  public override bool ValidateRequirement( EventParticipant a_participant ) {

    LootContainerData lootContainerData = a_participant.GetDataByType<LootContainerData>();

    return ( lootContainerData != null );
  }

  public override bool TestRequirement(EventParticipant a_participant) {

    LootContainerData lootContainerData = a_participant.GetDataByType<LootContainerData>();
    if (lootContainerData == null) {
      Logger.LogError("OpenAnyTreasureChestRequirement", "lootContainerData is null." );
      return false;
    }

    // The "as" cast yields null for any other container type, e.g. an EggContainer, so that case
    // logs an error and fails.
    TreasureContainer treasureContainer = lootContainerData.m_pResult as TreasureContainer;
    if (treasureContainer == null) {
      Logger.LogError("OpenAnyTreasureChestRequirement", "treasureContainer is null." );
      return false;
    }
    return true;
  }

  /// <summary>
  /// Scans in list order and returns the first match, or null when the list holds none.
  /// </summary>
  static public OpenAnyTreasureChestRequirement FindRequirement( RequirementList a_pList )
  {
    foreach( Requirement pReq in a_pList.m_requirements )
    {
      if( pReq is OpenAnyTreasureChestRequirement )
        return (OpenAnyTreasureChestRequirement)pReq;
    }

    return null;
  }
}
