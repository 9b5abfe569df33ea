namespace EncounterMap.ObjectBehaviors
{
	/// <summary>
	/// Where the player comes onto a level; its ID is that of the exit it came through.
	/// </summary>
	public class Entry : ObjectBehavior
	{
		public int ID { get; set; }
	}
}
