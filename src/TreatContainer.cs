/// <summary>
/// A treat platter: opening it counts towards the missions that wait for one.
/// </summary>
public class TreatContainer : LootContainer
{
	protected override void OnContainerOpened()
	{
		EventParticipant participant = new EventParticipant();
		participant.AddData(new UserData(m_location.GetHeroObject()));
		participant.AddData(new LootContainerData(this));
		MissionManager.Instance.RaiseMissionArcEvent(new OpenTreatPlatterEvent(), participant);
		base.OnContainerOpened();
	}
}
