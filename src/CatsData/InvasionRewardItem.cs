namespace CatsData
{
	/// <summary>A reward an invasion winner gets: a loot table and how many rolls of it.</summary>
	public class InvasionRewardItem
	{
		public int m_lootTableTID;
		public int m_quantity;
	}
}
