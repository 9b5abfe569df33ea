using Platform.Logging;

/// <summary>
/// Keeps count of the cloaked beacons the player collected this session, for the beacon spawns.
/// </summary>
public class BeaconSpawnRNG : Singleton<BeaconSpawnRNG>
{
	private int m_nBeaconsCollected;

	public void BeaconCollected()
	{
		++m_nBeaconsCollected;
		Logger.LogStatus("BeaconSpawnRNG", "Beacons collected this session: " + m_nBeaconsCollected);
	}
}
