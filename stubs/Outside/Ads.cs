// Stand-in for the ad and offer networks behind the game's MarketingManager: each request is
// recorded; with no network to fetch ads from, none is ever available to show.
using System.Collections.Generic;

namespace Platform.Ads
{
	public static class AdNetwork
	{
		/// <summary>The requests made, in order ("video", "offerwall", "event:name", ...).</summary>
		public static readonly List<string> Requests = new List<string>();

		public static bool Started { get; private set; }

		public static void Start()
		{
			Started = true;
		}

		/// <summary>Reports an event of the game (for targeting) to the network.</summary>
		public static void SendEvent(string a_name)
		{
			Requests.Add("event:" + a_name);
		}

		/// <summary>Asks for an ad of a_kind; true if one was shown.</summary>
		public static bool Show(string a_kind)
		{
			Requests.Add(a_kind);
			return false;
		}
	}
}
