/*
 * Passes when the participant opened an egg. This is shown either by LootContainerData whose
 * result is an EggContainer or, when there is no container data at all, by LootCompanionData.
 * FindRequirement returns the first requirement of this kind in a list.
 */
using Platform.Logging;

public class OpenAnyEggRequirement : Requirement
{
    public OpenAnyEggRequirement() {
    }

    public override bool ValidateRequirement( EventParticipant a_participant ) {

        LootContainerData lootContainerData = a_participant.GetDataByType<LootContainerData>();
        LootCompanionData lootCompanionData = a_participant.GetDataByType<LootCompanionData>();

        return ( lootCompanionData != null || lootContainerData != null );
    }

    public override bool TestRequirement(EventParticipant a_participant) {

        LootContainerData lootContainerData = a_participant.GetDataByType<LootContainerData>();
        // Container data takes precedence: if it is present but its result is not an egg, the test
        // fails and the companion data is never consulted.
        if ( lootContainerData != null ) {
          EggContainer eggContainer = lootContainerData.m_pResult as EggContainer;

          if (eggContainer == null) {
            Logger.LogError("OpenAnyEggRequirement", "eggContainer is null." );
            return false;
          }
        } else {
          // This is the companion-only path; ValidateRequirement accepts a participant carrying
          // either of the two data types.
          LootCompanionData lootCompanionData = a_participant.GetDataByType<LootCompanionData>();
          if (lootCompanionData == null) {
            Logger.LogError("OpenAnyEggRequirement", "lootCompanionData is null." );
            return false;
          }
        }

        return true;
    }

    /// <summary>
    /// Returns the first OpenAnyEggRequirement in the list, or null if there is none; later
    /// duplicates are ignored.
    /// </summary>
    static public OpenAnyEggRequirement FindRequirement( RequirementList a_pList )
    {
      foreach( Requirement pReq in a_pList.m_requirements )
      {
        if( pReq is OpenAnyEggRequirement )
          return (OpenAnyEggRequirement)pReq;
      }

      return null;
    }
}
