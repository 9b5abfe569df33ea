using System;
using Platform.Utility;

/// <summary>
/// Helpers of the game's screens.
/// </summary>
public static class GameUtils
{
	/// <summary>
	/// Pings the game server and calls a_callback with whether it answered; with a_showError a
	/// failed ping also tells the player that there is no connection.
	/// </summary>
	public static void PingServer(Action<bool> a_callback, bool a_showError, string a_fromMarker = "GameUtils")
	{
		MonoSingleton<LoginManager>.Instance.PingServer((PingService a_ping, ReachabilityStatus a_status) =>
		{
			if (!a_ping.Succeeded && a_showError)
			{
				UIUtils.CreateNotificationWindow(GlobalRules.Instance().m_messageNoConnection);
			}
			a_callback(a_ping.Succeeded);
		}, a_fromMarker);
	}
}
