namespace CatsData
{
	/// <summary>Support: ends an invasion's stuck battle session.</summary>
	public class CSRResetInvasionSessionRequest : InvasionRequest
	{
	}
}
