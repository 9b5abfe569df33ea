namespace CatsData
{
	/// <summary>A reward an invasion winner gets.</summary>
	public class InvasionRewardItem
	{
	}
}
