public class HasEvolvedCompanionRequirement : Requirement
{
	public HasEvolvedCompanionRequirement()
	{
	}
		
	public override bool TestRequirement(EventParticipant a_participant)
	{
		// Do not allow returning an answer until we are fully loaded
		if(PersistManager.Instance() == null){
			return false;
		}
		if(!PersistManager.Instance().IsLoaded){
			return false;
		}
		PersistManager.PlayerData pPlayerData = PersistManager.Instance().GetPlayerData();
		if(pPlayerData == null){
			return false;
		}
		return pPlayerData.m_hasEvolved;
	}
}
