namespace CatsData
{
	/// <summary>How an invited player was found.</summary>
	public enum InvasionInviteType
	{
		KIFriend,
		FacebookFriend,
		RecommendedFriend
	}
}
