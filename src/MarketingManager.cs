using System;
using Platform.Utility;
using Platform.Ads;

/// <summary>
/// The game's ads and offers: rewarded videos, the offer wall and the direct-marketing
/// interstitials through the ad network, and the mailbox scan for marketing mail.
/// </summary>
public class MarketingManager : MonoSingleton<MarketingManager>
{
	/// <summary>Raised when the interstitials shown have all been closed.</summary>
	public event Action InterstitialWatcherNotification;

	private bool m_initialized;

	public void Initialize()
	{
		AdNetwork.Start();
		m_initialized = true;
	}

	/// <summary>Whether the offers' catalog has come with Initialize.</summary>
	public bool CatalogIsLoaded()
	{
		return m_initialized;
	}

	/// <summary>Plays a rewarded video; false when none could be shown.</summary>
	public static bool ShowVideoAd()
	{
		return AdNetwork.Show("video");
	}

	/// <summary>Opens the offer wall; false when it could not be shown.</summary>
	public static bool ShowOfferWall()
	{
		return AdNetwork.Show("offerwall");
	}

	public static void StartMailboxScanning()
	{
		MonoSingleton<MailboxAutoScanner>.Instance.StartScanning();
	}

	/// <summary>Shows the interstitials the direct-marketing triggers ask for, then tells the watchers.</summary>
	public void ProcessAllDMTriggers(Action a_onComplete)
	{
		AdNetwork.Show("interstitial");
		if (InterstitialWatcherNotification != null)
		{
			InterstitialWatcherNotification();
		}
		if (a_onComplete != null)
		{
			a_onComplete();
		}
	}

	public void SendFyberStarMapLoadedEvent()
	{
		AdNetwork.SendEvent("StarMapLoaded");
	}
}
