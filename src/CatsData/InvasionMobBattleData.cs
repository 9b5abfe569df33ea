namespace CatsData
{
	/// <summary>One invasion enemy: health and shield as fractions (0..1) and who defeated it.</summary>
	public class InvasionMobBattleData
	{
		public int m_uniqueId;
		public float m_health = 1.0f;
		public float m_shield;
		public string m_killedByHandleId;
	}
}
