/*
 * Passes when the participant opened a treat platter. This is shown either by LootContainerData
 * whose result is a TreatContainer or, when there is no container data, by the field-less
 * LootTreatData marker. FindRequirement returns the first requirement of this kind in a list.
 */
using Platform.Logging;

public class OpenAnyTreatPlatterRequirement : Requirement
{
    public OpenAnyTreatPlatterRequirement() {
    }

    public override bool ValidateRequirement( EventParticipant a_participant ) {

        LootContainerData lootContainerData = a_participant.GetDataByType<LootContainerData>();
        LootTreatData lootTreatData = a_participant.GetDataByType<LootTreatData>();

        return ( lootContainerData != null || lootTreatData != null);
    }

    public override bool TestRequirement(EventParticipant a_participant) {

        LootContainerData lootContainerData = a_participant.GetDataByType<LootContainerData>();
        // Container data takes precedence: a container of any other type fails the test even if
        // LootTreatData is also present.
        if (lootContainerData != null) {
          TreatContainer treatContainer = lootContainerData.m_pResult as TreatContainer;

          if (treatContainer == null) {
            Logger.LogError("OpenAnyTreatPlatterRequirement", "treatContainer is null." );
            return false;
          }
        } else {
          // Reached only without container data, where the presence of the LootTreatData marker
          // alone is enough to pass.
          LootTreatData lootTreatData = a_participant.GetDataByType<LootTreatData>();
          if (lootTreatData == null) {
            Logger.LogError("OpenAnyEggRequirement", "lootTreatData is null." );
            return false;
          }
        }

        return true;
    }

    /// <summary>
    /// Scans in list order and returns the first match, or null when the list holds none.
    /// </summary>
    static public OpenAnyTreatPlatterRequirement FindRequirement( RequirementList a_pList )
    {
      foreach( Requirement pReq in a_pList.m_requirements )
      {
        if( pReq is OpenAnyTreatPlatterRequirement )
          return (OpenAnyTreatPlatterRequirement)pReq;
      }

      return null;
    }
}
