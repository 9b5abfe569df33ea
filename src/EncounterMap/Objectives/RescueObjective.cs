namespace EncounterMap.Objectives
{
	/// <summary>
	/// Win by collecting the keys that free the captive; counts the keys collected.
	/// </summary>
	public class RescueObjective : Objective
	{
		public int KeyCount { get; private set; }

		public void IncrementKeyCount()
		{
			++KeyCount;
		}
	}
}
