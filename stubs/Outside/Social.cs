// Stand-in for the platform's social server (player handles, friends, friend requests, friend gifts)
// and its leaderboards. The server's accounts live in memory in SocialServer; PlayerHandle and
// LocalPlayerHandle are the client's views of them. Avatars are blank placeholders.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SocialPlatforms;

/// <summary>The social server's records.</summary>
public static class SocialServer
{
	public class Account
	{
		public readonly string PID;
		public string Name;
		public bool Online;
		public string HandleID;
		public string HandleName;
		public string AvatarKey;
		public bool FacebookAvatar;
		public readonly HashSet<string> Friends = new HashSet<string>();
		/// <summary>The PIDs that asked to be this player's friend.</summary>
		public readonly HashSet<string> FriendRequests = new HashSet<string>();
		/// <summary>Gifts sent to this player and not collected yet.</summary>
		public readonly List<SocialGift> Gifts = new List<SocialGift>();
		/// <summary>Per gift SKU, the PIDs this player sent one to.</summary>
		public readonly Dictionary<string, HashSet<string>> GiftsSentTo = new Dictionary<string, HashSet<string>>();
		/// <summary>Per gift SKU, how many this player collected.</summary>
		public readonly Dictionary<string, int> GiftsReceived = new Dictionary<string, int>();
		public readonly Dictionary<string, int> Scores = new Dictionary<string, int>();
		internal PlayerHandle m_handle;
		internal LocalPlayerHandle m_localHandle;

		public Account(string a_pid, string a_name)
		{
			PID = a_pid;
			Name = a_name;
		}
	}

	private static readonly Dictionary<string, Account> s_accounts = new Dictionary<string, Account>();
	private static int s_lastHandleID;

	internal static IEnumerable<Account> Accounts
	{
		get { return s_accounts.Values; }
	}

	/// <summary>How many friends (and sent requests) a player may have.</summary>
	public static int MaximumFriends = 50;

	/// <summary>The gift SKUs players send each other, with how many one may send and collect.</summary>
	public static readonly Dictionary<string, int> GiftLimits = new Dictionary<string, int>();

	public static Account FindByPID(string a_pid)
	{
		Account account;
		return a_pid != null && s_accounts.TryGetValue(a_pid, out account) ? account : null;
	}

	public static Account FindByHandleID(string a_handleID)
	{
		return s_accounts.Values.FirstOrDefault(a => a.HandleID != null && a.HandleID == a_handleID);
	}

	public static Account GetAccount(string a_pid, string a_name)
	{
		Account account = FindByPID(a_pid);
		if (account == null)
		{
			account = new Account(a_pid, a_name);
			s_accounts[a_pid] = account;
		}
		return account;
	}

	/// <summary>Gives a_account a player handle named a_handleName (or renames it); false when the name is taken.</summary>
	public static bool CreateHandle(Account a_account, string a_handleName, string a_avatarKey)
	{
		if (string.IsNullOrEmpty(a_handleName) || s_accounts.Values.Any(a => a != a_account && a.HandleName == a_handleName))
		{
			return false;
		}
		if (a_account.HandleID == null)
		{
			a_account.HandleID = (++s_lastHandleID).ToString();
		}
		a_account.HandleName = a_handleName;
		a_account.AvatarKey = a_avatarKey;
		return true;
	}

	/// <summary>Another player on the server, with a handle.</summary>
	public static Account AddPlayer(string a_name, string a_handleName)
	{
		Account account = GetAccount(Guid.NewGuid().ToString("N"), a_name);
		CreateHandle(account, a_handleName, null);
		return account;
	}
}

/// <summary>A player's in-game social handle.</summary>
public class PlayerHandle
{
	public enum PlayerHandleResult
	{
		Success,
		MaxFriendSlotsReached,
		AlreadyFriends,
		InvalidHandle
	}

	public enum AvatarType
	{
		FacebookAvatar,
		KIAvatar
	}

	internal readonly SocialServer.Account m_account;

	internal PlayerHandle(SocialServer.Account a_account)
	{
		m_account = a_account;
	}

	public bool isValidHandle
	{
		get { return m_account.HandleID != null; }
	}

	public string userName
	{
		get { return m_account.HandleName; }
	}

	public string handleID
	{
		get { return m_account.HandleID; }
	}

	public Texture2D image { get; private set; }

	public bool FacebookAvatarEnabled
	{
		get { return m_account.FacebookAvatar; }
	}

	public UserState state
	{
		get { return m_account.Online ? UserState.Online : UserState.Offline; }
	}

	/// <summary>Loads the avatar of the type given (an AvatarType); false when the player has none.</summary>
	public void LoadImage(int a_avatarType, Action<bool> a_callback)
	{
		bool has = (AvatarType)a_avatarType == AvatarType.FacebookAvatar ? m_account.FacebookAvatar : !string.IsNullOrEmpty(m_account.AvatarKey);
		if (has)
		{
			image = new Texture2D(100, 100);
		}
		if (a_callback != null)
		{
			a_callback(has);
		}
	}
}

/// <summary>The local player's handle: friends, friend requests and gifts.</summary>
public class LocalPlayerHandle : PlayerHandle
{
	public delegate void RequestCallback(bool a_success);

	public class GiftStat
	{
		public int MaxQuantitySent;
		public int QuantitySent;
		public int MaxQuantityReceived;
		public int QuantityReceived;
	}

	public class RecommendCriteria
	{
		public enum LeaderboardNameType
		{
			ID
		}

		public int MinValue;
		public int MaxValue;
		public Platform.Leaderboards.Leaderboard.RequestType ValueType;
		public LeaderboardNameType LeaderboardType;
		public string LeaderboardName;
	}

	internal LocalPlayerHandle(SocialServer.Account a_account) : base(a_account)
	{
	}

	/// <summary>Gives the signed-in player a handle named a_name, or renames it; fails when taken.</summary>
	public static void CreateHandle(string a_name, string a_avatarKey, Action<PlayerHandleResult> a_callback)
	{
		KIWrapLocalUser local = Social.localUser as KIWrapLocalUser;
		bool created = local != null && local.authenticated && SocialServer.CreateHandle(local.Account, a_name, a_avatarKey);
		a_callback(created ? PlayerHandleResult.Success : PlayerHandleResult.InvalidHandle);
	}

	public int CurrentFriendCount
	{
		get { return m_account.Friends.Count; }
	}

	public int MaximumFriendCount
	{
		get { return SocialServer.MaximumFriends; }
	}

	/// <summary>Friends and the requests this player sent that wait for an answer.</summary>
	public int OverallFriendCount
	{
		get { return m_account.Friends.Count + SocialServer.Accounts.Count(a => a.FriendRequests.Contains(m_account.PID)); }
	}

	public Dictionary<string, GiftStat> GiftStats
	{
		get
		{
			Dictionary<string, GiftStat> stats = new Dictionary<string, GiftStat>();
			foreach (KeyValuePair<string, int> limit in SocialServer.GiftLimits)
			{
				GiftStat stat = new GiftStat();
				stat.MaxQuantitySent = limit.Value;
				stat.MaxQuantityReceived = limit.Value;
				stat.QuantitySent = SentTo(limit.Key).Count;
				int received;
				m_account.GiftsReceived.TryGetValue(limit.Key, out received);
				stat.QuantityReceived = received;
				stats[limit.Key] = stat;
			}
			return stats;
		}
	}

	public List<SocialGift> SocialGifts
	{
		get { return m_account.Gifts; }
	}

	public bool SentGiftToAll(string a_sku)
	{
		return m_account.Friends.All(SentTo(a_sku).Contains);
	}

	public bool HasFriendRequest(KIWrapUser a_user)
	{
		return a_user != null && m_account.FriendRequests.Contains(a_user.id);
	}

	public void AcceptFriendRequest(KIWrapUser a_user, Action<PlayerHandleResult> a_callback)
	{
		PlayerHandleResult result = PlayerHandleResult.Success;
		if (!HasFriendRequest(a_user))
		{
			result = PlayerHandleResult.InvalidHandle;
		}
		else if (CurrentFriendCount >= MaximumFriendCount)
		{
			result = PlayerHandleResult.MaxFriendSlotsReached;
		}
		else
		{
			m_account.FriendRequests.Remove(a_user.id);
			m_account.Friends.Add(a_user.id);
			SocialServer.FindByPID(a_user.id).Friends.Add(m_account.PID);
		}
		a_callback(result);
	}

	public void SendFriendRequest(KIWrapUser a_user, Action<PlayerHandleResult> a_callback)
	{
		SocialServer.Account other = a_user == null ? null : SocialServer.FindByPID(a_user.id);
		PlayerHandleResult result = PlayerHandleResult.Success;
		if (other == null || other.HandleID == null || other == m_account)
		{
			result = PlayerHandleResult.InvalidHandle;
		}
		else if (m_account.Friends.Contains(other.PID))
		{
			result = PlayerHandleResult.AlreadyFriends;
		}
		else if (OverallFriendCount >= MaximumFriendCount)
		{
			result = PlayerHandleResult.MaxFriendSlotsReached;
		}
		else
		{
			other.FriendRequests.Add(m_account.PID);
		}
		a_callback(result);
	}

	/// <summary>Sends each gift to every friend not sent one yet, within the sending limit.</summary>
	public void SendGifts(RequestCallback a_callback)
	{
		foreach (KeyValuePair<string, int> limit in SocialServer.GiftLimits)
		{
			HashSet<string> sentTo = SentTo(limit.Key);
			foreach (string friend in m_account.Friends.Where(f => !sentTo.Contains(f)).ToList())
			{
				if (sentTo.Count >= limit.Value)
				{
					break;
				}
				sentTo.Add(friend);
				SocialServer.FindByPID(friend).Gifts.Add(new SocialGift(limit.Key, 1, m_account.PID));
			}
		}
		if (a_callback != null)
		{
			a_callback(true);
		}
	}

	public void CollectGifts(RequestCallback a_callback)
	{
		CollectGifts((KIWrapUser)null, a_callback);
	}

	/// <summary>Collects the gifts from a_user (all gifts when null), within the receiving limit.</summary>
	public void CollectGifts(KIWrapUser a_user, RequestCallback a_callback)
	{
		foreach (SocialGift gift in m_account.Gifts.Where(g => a_user == null || g.FromPID == a_user.id).ToList())
		{
			int received;
			m_account.GiftsReceived.TryGetValue(gift.SKU, out received);
			int limit;
			if (SocialServer.GiftLimits.TryGetValue(gift.SKU, out limit) && received + gift.Quantity > limit)
			{
				continue;
			}
			m_account.GiftsReceived[gift.SKU] = received + gift.Quantity;
			m_account.Gifts.Remove(gift);
			SocialGift.Collect(gift);
		}
		if (a_callback != null)
		{
			a_callback(true);
		}
	}

	/// <summary>
	/// Finds up to a_count players with a handle, not yet friends unless a_includeFriends, whose
	/// scores meet every criterion.
	/// </summary>
	public static void FindRecommendedFriends(bool a_includeFriends, int a_count, Action<IUserProfile[]> a_callback, params RecommendCriteria[] a_criteria)
	{
		KIWrapLocalUser local = Social.localUser as KIWrapLocalUser;
		SocialServer.Account me = local == null ? null : SocialServer.FindByPID(local.id);
		List<IUserProfile> found = new List<IUserProfile>();
		foreach (SocialServer.Account account in SocialServer.Accounts)
		{
			if (found.Count >= a_count || account == me || account.HandleID == null || (!a_includeFriends && me != null && me.Friends.Contains(account.PID)))
			{
				continue;
			}
			if (a_criteria.All(c => { int score; return account.Scores.TryGetValue(c.LeaderboardName, out score) && score >= c.MinValue && score <= c.MaxValue; }))
			{
				found.Add(new KIWrapUser(account, false));
			}
		}
		a_callback(found.ToArray());
	}

	private HashSet<string> SentTo(string a_sku)
	{
		HashSet<string> sentTo;
		if (!m_account.GiftsSentTo.TryGetValue(a_sku, out sentTo))
		{
			sentTo = new HashSet<string>();
			m_account.GiftsSentTo[a_sku] = sentTo;
		}
		return sentTo;
	}
}

/// <summary>A gift a friend sent; collecting it hands it to the game's collector.</summary>
public class SocialGift
{
	private static Action<SocialGift> s_collector;

	public SocialGift(string a_sku, int a_quantity, string a_fromPID)
	{
		SKU = a_sku;
		Quantity = a_quantity;
		FromPID = a_fromPID;
	}

	public string SKU { get; private set; }
	public int Quantity { get; private set; }
	public string FromPID { get; private set; }

	public static void SetCollector(Action<SocialGift> a_collector)
	{
		s_collector = a_collector;
	}

	internal static void Collect(SocialGift a_gift)
	{
		if (s_collector != null)
		{
			s_collector(a_gift);
		}
	}
}

namespace Platform.Leaderboards
{
	public class Leaderboard
	{
		public enum RequestType
		{
			Score
		}
	}

	/// <summary>Reports the local player's scores to the social server.</summary>
	public class LeaderboardManager
	{
		private static readonly LeaderboardManager s_instance = new LeaderboardManager();

		public static LeaderboardManager Instance()
		{
			return s_instance;
		}

		public void ReportScore(int a_score, string a_leaderboardID)
		{
			KIWrapLocalUser local = UnityEngine.Social.localUser as KIWrapLocalUser;
			SocialServer.Account account = local == null ? null : SocialServer.FindByPID(local.id);
			if (account != null)
			{
				account.Scores[a_leaderboardID] = a_score;
			}
		}
	}
}
