/// <summary>
/// A treasure chest: opening it counts towards the missions that wait for one.
/// </summary>
public class TreasureContainer : LootContainer
{
	protected override void OnContainerOpened()
	{
		EventParticipant participant = new EventParticipant();
		participant.AddData(new UserData(m_location.GetHeroObject()));
		participant.AddData(new LootContainerData(this));
		MissionManager.Instance.RaiseMissionArcEvent(new OpenTreasureChestEvent(), participant);
		base.OnContainerOpened();
	}
}
