/*
 * Exercises the game's online layer through its own singletons: login and refusals, going offline
 * and back, cloud saves and save conflicts, friends and gifts on SocialServer accounts, the
 * mailbox, invasion calls and screens, push notes, analytics events and confirmation popups. Every
 * test runs against the fresh persistent-data folder, reachable network and HUD resource file that
 * the constructor sets up, and Dispose undoes them. Frames from SceneTest advances Unity frames
 * wherever work finishes over time. Results are read back from SocialServer accounts, Client
 * inboxes, the Wallet, the analytics event list and the prompt keys of visible ConfirmationUI
 * popups.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CatsData;
using Newtonsoft.Json.Linq;
using Platform.Mailbox;
using Platform.Utility;
using UI.Confirmation;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

using Object = UnityEngine.Object;

/// <summary>
/// xUnit builds a new instance for every Fact, so the constructor and Dispose wrap each test on its
/// own.
/// </summary>
public class OnlineTests : SceneTest
{
	// The HUD as a scene holds it.
	const string HUD = "{\"name\": \"Hud\", \"active\": false, \"components\": [{\"type\": \"HudController\", \"fields\": {\"m_BackButtonAnchor\": {\"ref\": \"Back\"}, \"m_HomeButtonAnchor\": {\"ref\": \"Home\"}, \"m_StoreButtonAnchor\": {\"ref\": \"Store\"}, \"m_LeaveMapButtonAnchor\": {\"ref\": \"Leave\"}, \"m_loginWindow\": {\"ref\": \"Login\", \"type\": \"LoginWindow\"}}}], \"children\": [{\"name\": \"Back\"}, {\"name\": \"Home\"}, {\"name\": \"Store\"}, {\"name\": \"Leave\"}, {\"name\": \"Login\", \"components\": [{\"type\": \"LoginWindow\", \"fields\": {\"m_infoPrefab\": {\"resource\": \"online/LoginWindowInfoUI\"}}}]}]}";

	/// <summary>
	/// Captured by the field initialiser, which runs before the constructor body replaces
	/// persistentDataPath, so Dispose can put the old path back.
	/// </summary>
	readonly string m_previousPath = Application.persistentDataPath;

	public OnlineTests()
	{
		// A Guid-named temp folder gives each test its own save location, so files such as
		// PlayerData.json never carry over between tests.
		Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "OnlineTests-" + Guid.NewGuid());
		Directory.CreateDirectory(Application.persistentDataPath);
		// Tests start reachable; several switch to NotReachable partway through to force the
		// offline branches.
		Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		// Written under Resources.RootPath with the name that Hud() later loads as
		// "OnlineTestsHud"; Dispose deletes it.
		File.WriteAllText(Path.Combine(Resources.RootPath, "OnlineTestsHud.json"), HUD);
		Resources.UnloadUnusedAssets();
		// The returned instance is discarded, so the call is made only for the singleton it brings
		// into being.
		GlobalRules.Instance();
		// The IsReady check keeps Initialize from running on a wallet that is already ready.
		if (!Wallet.Instance().IsReady)
		{
			Wallet.Instance().Initialize();
		}
	}

	/// <summary>
	/// Resets the statics that tests change, namely the path, reachability, FB.IsLoggedIn and
	/// HudController.instance, so a later test that skips Hud() or the Facebook login doesn't see
	/// the previous test's state.
	/// </summary>
	public override void Dispose()
	{
		base.Dispose();
		File.Delete(Path.Combine(Resources.RootPath, "OnlineTestsHud.json"));
		// Recursive, so it also removes any save files written during the test.
		Directory.Delete(Application.persistentDataPath, true);
		Application.persistentDataPath = m_previousPath;
		Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		FB.IsLoggedIn = false;
		HudController.instance = null;
	}

	/// <summary>
	/// ExecuteEvents.Execute calls only the pointer-click handlers on the target's own GameObject
	/// and doesn't bubble to parents, so the target must be the object that carries the Button or
	/// handler.
	/// </summary>
	static void Click(Component a_target)
	{
		ExecuteEvents.Execute(a_target.gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);
	}

	/// <summary>
	/// Hidden ConfirmationUI objects still exist in the scene, so the Visible filter keeps
	/// dismissed popups out of the assertions.
	/// </summary>
	static ConfirmationUI[] Popups()
	{
		return Object.FindObjectsOfType<ConfirmationUI>().Where(p => p.Visible).ToArray();
	}

	/// <summary>
	/// Each popup must have a child named "Prompt" with a Text, or Find returns null and this
	/// throws; the tests compare these texts with keys such as "UserConflict", so the text holds
	/// the localization key.
	/// </summary>
	static string[] Prompts()
	{
		return Popups().Select(p => p.transform.Find("Prompt").GetComponent<Text>().text).ToArray();
	}

	/// <summary>Starts the game's login (anonymous on a new device) and waits for it.</summary>
	static LoginManager LogIn()
	{
		// Reading Instance brings the manager into being, which starts the login; five frames are
		// allowed before HasLoggedIn must be true.
		LoginManager login = MonoSingleton<LoginManager>.Instance;
		Frames(5);
		Assert.True(login.HasLoggedIn);
		return login;
	}

	/// <summary>The local account on the social server, given a handle.</summary>
	static SocialServer.Account WithHandle()
	{
		// The Guid suffix keeps the handle unique across tests, and the callback fails the test on
		// any result other than Success.
		LocalPlayerHandle.CreateHandle("Me" + Guid.NewGuid().ToString("N"), null, a_result => Assert.Equal(PlayerHandle.PlayerHandleResult.Success, a_result));
		// The account is looked up by the local user's id, so this must follow a login that has
		// set Social.localUser.
		return SocialServer.FindByPID(Social.localUser.id);
	}

	static void Hud()
	{
		// Loads the JSON written by the constructor and registers its HudController as the static
		// instance; Dispose clears it again.
		HudController.instance = Object.Instantiate(Resources.Load<GameObject>("OnlineTestsHud")).GetComponent<HudController>();
	}

	[Fact]
	public void TheStartLogsInAnonymouslyAndEachRefusalRaisesItsPopup()
	{
		LogIn();
		Assert.Equal(AuthenProvider.AP_ANON, LoginClient.Instance().GetAuthenProvider());
		Assert.Equal(GlobalMethods.GetPID(), Social.localUser.id);
		Assert.Equal(GlobalMethods.GetCID(), Singleton<Platform.Analytics.Analytics>.Instance().CID);
		// The factory is expected to map the anonymous provider to AnonSocialCreator.
		Assert.IsType<AnonSocialCreator>(Platform.Login.AuthenProviderFactory.Instance().GetCreator(AuthenProvider.AP_ANON));

		(LoginResult, string)[] refusals =
		{
			(LoginResult.LR_BANNED, "Login_Banned"),
			(LoginResult.LR_CLIENT_OUT_OF_DATE, "ClientOutOfDate"),
			(LoginResult.LR_DATA_OUT_OF_DATE, "DataOutOfDate"),
			(LoginResult.LR_INVALID_CID, "InvalidCID"),
			(LoginResult.LR_DISABLED, "UserMultipleLogins"),
			(LoginResult.LR_UNKNOWN_ERROR, "UnknownError"),
		};
		// Each pass makes the server refuse this CID with one result and then logs in again.
		// Contains is used instead of Equal because earlier popups are never dismissed, so the
		// prompt list grows with every refusal.
		foreach ((LoginResult result, string prompt) in refusals)
		{
			LoginClient.Refuse(GlobalMethods.GetCID(), result);
			LoginClient.Instance().Login(AuthenProvider.AP_ANON, false, true);
			Frames(1);
			Assert.Contains(prompt, Prompts());
		}
		// With the network gone, the login attempt is expected to raise "NetworkUnavailable"
		// instead of a server refusal.
		Application.internetReachability = NetworkReachability.NotReachable;
		LoginClient.Instance().Login(AuthenProvider.AP_ANON, true, true);
		Frames(1);
		Assert.Contains("NetworkUnavailable", Prompts());
	}

	[Fact]
	public void LogoutAndGoingBackOnline()
	{
		LoginManager login = LogIn();
		// Both the manager's flag and the client's state must drop after Logout.
		login.Logout(false);
		Assert.False(login.HasLoggedIn);
		Assert.False(LoginClient.Instance().IsLoggedIn());

		// A Facebook session lost to the network comes back with the network.
		LoginClient.Instance().Login(AuthenProvider.AP_FACEBOOK, false, true);
		// One frame lets the Facebook login settle before the network is cut for the second
		// attempt.
		Frames(1);
		Application.internetReachability = NetworkReachability.NotReachable;
		LoginClient.Instance().Login(AuthenProvider.AP_FACEBOOK, false, true);
		Frames(1);
		Assert.False(LoginClient.Instance().IsLoggedIn());
		// The flush count is taken as a baseline: regaining reachability gives one flush after a
		// frame, and AttemptOnline gives a second one.
		int flushes = PersistClient.Instance().Flushes;
		Application.internetReachability = NetworkReachability.ReachableViaCarrierDataNetwork;
		Frames(1);
		Assert.Equal(flushes + 1, PersistClient.Instance().Flushes);

		// AttemptOnline restores the Facebook session, not an anonymous one, as the provider check
		// below shows.
		Assert.True(login.AttemptOnline());
		Assert.Equal(flushes + 2, PersistClient.Instance().Flushes);
		Assert.True(LoginClient.Instance().IsLoggedIn());
		Assert.Equal(AuthenProvider.AP_FACEBOOK, LoginClient.Instance().GetAuthenProvider());
	}

	[Fact]
	public void ASocialAccountsCloudSaveLoadsOnAFreshDevice()
	{
		// The current Facebook id is saved and a fresh one set, so the cloud account starts empty
		// and the level 21 seen later can only come from this test's save.
		string user = FB.UserId;
		FB.UserId = "fb-" + Guid.NewGuid().ToString("N");
		LoginClient.Instance().Login(AuthenProvider.AP_FACEBOOK, false, false);
		PersistManager.Instance().SetupPersistence(AuthenProvider.AP_FACEBOOK, LoginResult.LR_SUCCESS, false);
		PersistManager.Instance().GetPlayerData().m_nLevel = 21;
		PersistManager.Instance().SavePlayerData();

		// Engine.Reset, PlayerPrefs.DeleteAll and deleting PlayerData.json together remove every
		// local copy, so the second SetupPersistence has to load from the account.
		Engine.Reset();
		PlayerPrefs.DeleteAll();
		File.Delete(Path.Combine(Application.persistentDataPath, "PlayerData.json"));
		LoginClient.Instance().Login(AuthenProvider.AP_FACEBOOK, false, false);
		PersistManager.Instance().SetupPersistence(AuthenProvider.AP_FACEBOOK, LoginResult.LR_SUCCESS, false);
		// Restored before the assertion, so a failing check still leaves FB.UserId as it was.
		FB.UserId = user;
		Assert.Equal(21, PersistManager.Instance().GetPlayerData().m_nLevel);
	}

	[Fact]
	public void ASaveConflictOffersYesAndNo()
	{
		PersistManager persist = PersistManager.Instance();
		LoginClient.Instance().Login(AuthenProvider.AP_ANON, false, false);
		string anonPID = GlobalMethods.GetPID();
		// The final true on the anonymous setup differs from the false passed for Facebook; after
		// it, this device's data is owned by the anonymous PID.
		persist.SetupPersistence(AuthenProvider.AP_ANON, LoginResult.LR_SUCCESS, true);
		Assert.Equal(anonPID, PersistClient.Instance().OwnerPID);

		// Yes: this device's data goes to the Facebook account.
		LoginClient.Instance().Login(AuthenProvider.AP_FACEBOOK, false, false);
		persist.SetupPersistence(AuthenProvider.AP_FACEBOOK, LoginResult.LR_SUCCESS, false);
		// Logging into Facebook over owned anonymous data raises exactly one popup, the conflict
		// prompt.
		Assert.Equal(new[] { "UserConflict" }, Prompts());
		Click(Popups()[0].transform.Find("Yes"));
		// After Yes, GetPID reports the Facebook PID and the save belongs to it.
		Assert.Equal(GlobalMethods.GetPID(), PersistClient.Instance().OwnerPID);
		Assert.True(persist.PlayerLoaded);
		Frames(30);

		// No: back to the anonymous account.
		bool toldNo = false;
		// The hook records the No answer, which the assertions below need as proof that the
		// conflict reached the No branch.
		PersistenceLoginManager.sm_instance.AddOnUserConflictNo(() => toldNo = true);
		LoginClient.Instance().Login(AuthenProvider.AP_ANON, false, false);
		persist.SetupPersistence(AuthenProvider.AP_ANON, LoginResult.LR_SUCCESS, true);
		LoginClient.Instance().Login(AuthenProvider.AP_FACEBOOK, false, false);
		persist.SetupPersistence(AuthenProvider.AP_FACEBOOK, LoginResult.LR_SUCCESS, false);
		// Index 0 assumes the new conflict popup is the first visible ConfirmationUI at this
		// point.
		Click(Popups()[0].transform.Find("No"));
		Assert.True(toldNo);
		Assert.True(MonoSingleton<LoginManager>.Instance.OverridePersistenceOnLogin);
		// Answering No leaves the client logged in with the anonymous provider and sets
		// OverridePersistenceOnLogin.
		Assert.Equal(AuthenProvider.AP_ANON, LoginClient.Instance().GetAuthenProvider());
		Assert.True(LoginClient.Instance().IsLoggedIn());
	}

	[Fact]
	public void FriendRequestsAndGiftsGoThroughTheSocialServer()
	{
		LogIn();
		SocialServer.Account me = WithHandle();
		FriendManager friends = MonoSingleton<FriendManager>.Instance;
		friends.Initialize();
		KIWrapUser bob = null, carol = null;
		SocialServer.Account bobAccount = SocialServer.AddPlayer("Bob", "Bob" + Guid.NewGuid().ToString("N"));
		SocialServer.Account carolAccount = SocialServer.AddPlayer("Carol", "Carol" + Guid.NewGuid().ToString("N"));
		// Bob is loaded by PID and Carol by handle ID, so both lookup paths of LoadUser are
		// exercised; the callbacks fill the locals used below.
		friends.LoadUser(bobAccount.PID, null, a_user => bob = a_user);
		friends.LoadUser(null, carolAccount.HandleID, a_user => carol = a_user);
		List<PlayerHandle.PlayerHandleResult> results = new List<PlayerHandle.PlayerHandleResult>();
		// Every completed friend request appends its result here; two Success entries are
		// expected.
		friends.OnSendFriendRequestComplete = results.Add;

		friends.SendFriendRequest(bob);
		// A request to someone who hasn't asked first stays pending in their FriendRequests.
		Assert.Contains(me.PID, bobAccount.FriendRequests);
		// Carol is made to have asked first, so sending to her completes the friendship instead of
		// leaving a pending request.
		me.FriendRequests.Add(carolAccount.PID);
		friends.SendFriendRequest(carol);
		Assert.Contains(carolAccount.PID, me.Friends);
		Assert.Equal(new[] { PlayerHandle.PlayerHandleResult.Success, PlayerHandle.PlayerHandleResult.Success }, results);

		// Carol and the request to Bob fill two slots.
		KIWrapUser dave = null;
		friends.LoadUser(SocialServer.AddPlayer("Dave", "Dave" + Guid.NewGuid().ToString("N")).PID, null, a_user => dave = a_user);
		// The cap is lowered only around Dave's request and set back at once, because
		// MaximumFriends is static and other tests rely on the larger value.
		SocialServer.MaximumFriends = 2;
		friends.SendFriendRequest(dave);
		SocialServer.MaximumFriends = 50;
		Assert.Single(Popups());

		// A limit of one for this gift means a single SendFriendGifts uses it up, which turns
		// CanSendFriendGifts false.
		SocialServer.GiftLimits["spacecats.gems.100"] = 1;
		Assert.True(friends.CanSendFriendGifts);
		friends.SendFriendGifts();
		Assert.Single(carolAccount.Gifts);
		Assert.False(friends.CanSendFriendGifts);
		me.Gifts.Add(new SocialGift("spacecats.gems.100", 1, carolAccount.PID));
		Assert.True(friends.CanCollectFriendGifts);
		decimal gems = Wallet.Instance().SpaceGems.Balance;
		friends.CollectAllFriendGifts();
		Assert.Empty(me.Gifts);
		// The collected gift adds 100 gems to the wallet.
		Assert.Equal(gems + 100, Wallet.Instance().SpaceGems.Balance);
		// Cleared because GiftLimits is static and would otherwise carry over to later tests.
		SocialServer.GiftLimits.Clear();
	}

	[Fact]
	public void AMailRowOpensItsGiftIsCollectedAndHeartsGoOneAtATimeWithACooldown()
	{
		// The HUD is created before logging in for the mailbox tests.
		Hud();
		LogIn();
		LoginClient.Instance().Login(AuthenProvider.AP_FACEBOOK, false, true);
		Frames(3);
		SocialServer.Account me = SocialServer.FindByPID(Social.localUser.id);
		SocialServer.Account carol = SocialServer.AddPlayer("Carol", null);
		SocialServer.Account dave = SocialServer.AddPlayer("Dave", null);
		me.Friends.UnionWith(new[] { carol.PID, dave.PID });
		// CreateTime is the current Unix time in seconds as a string, which gives both messages a
		// fresh creation time.
		string now = ((int)Platform.TimeUtility.TimeUtils.EpochSeconds()).ToString();
		// The gift's attachment carries its amount as JSON, 25 SPACE_BUCKS, which must be credited
		// exactly once it is accepted.
		Client.Inbox(me.PID).Add(new Message { Key = "gift", Subject = "A gift", Body = "Bucks", DaysUntilExpiration = 7, CreateTime = now, Attachments = { new Attachment { Action = "SPACE_BUCKS", JSON = { new JObject(new JProperty("amount", 25)) } } } });
		Client.Inbox(me.PID).Add(new Message { Key = "hello", Subject = "Hi", Body = "Hello", Sender = carol.PID, CreateTime = now });

		MailboxUI.OpenMailbox(null);
		Frames(1);
		MailboxUI mailbox = MailboxUI.Instance;
		MailboxItem[] rows = mailbox.GetComponentsInChildren<MailboxItem>();
		// Rows appear in the order the messages were added.
		Assert.Equal(new[] { "gift", "hello" }, rows.Select(r => r.m_key).ToArray());
		Click(rows[0]);
		MailboxItemZoom zoom = Object.FindObjectOfType<MailboxItemZoom>();
		Assert.Equal("Bucks", zoom.m_messageBody.text);
		decimal bucks = Wallet.Instance().SpaceBucks.Balance;
		Click(zoom.transform.Find("Accept"));
		Frames(1);
		Assert.Equal(bucks + 25, Wallet.Instance().SpaceBucks.Balance);
		// Accepting removes the gift from the inbox as well as crediting it.
		Assert.DoesNotContain(Client.Inbox(me.PID), m => m.Key == "gift");

		mailbox.OnFriendTab();
		Frames(1);
		Assert.Equal(2, mailbox.GetComponentsInChildren<MailboxFriend>().Length);
		decimal hearts = Wallet.Instance().Social.Balance;
		Click(mailbox.transform.Find("Friends/SendAll"));
		Frames(1);
		// One frame after SendAll only one of the two friends has a heart, so hearts go out one at
		// a time.
		Assert.Equal(1, Client.Inbox(carol.PID).Count + Client.Inbox(dave.PID).Count);
		Frames(3);
		Assert.Single(Client.Inbox(carol.PID));
		Assert.Single(Client.Inbox(dave.PID));
		// The sender's own heart balance rises by m_sendSocialAmount for each friend, 2 times the
		// amount for two friends.
		Assert.Equal(hearts + 2 * mailbox.m_sendSocialAmount, Wallet.Instance().Social.Balance);
		Assert.All(mailbox.m_sendMailUI.Friends, f => Assert.False(f.m_canSend));
		// A second SendAll during the cooldown sends nothing: Carol's inbox stays at one and the
		// first friend row shows its countdown.
		Click(mailbox.transform.Find("Friends/SendAll"));
		Frames(2);
		Assert.Single(Client.Inbox(carol.PID));
		Assert.True(mailbox.GetComponentsInChildren<MailboxFriend>()[0].transform.Find("Countdown").gameObject.activeSelf);
	}

	[Fact]
	public void ClaimingHeartsTreatAndEggGiftsPaysWhatTheCatalogGives()
	{
		Hud();
		LogIn();
		string me = Social.localUser.id;
		// Each pair is an attachment action and the JSON key its amount is read from, every amount
		// being 2; the heart currency reads its key from SpaceCatsCurrency.BasicSocial instead of
		// "amount".
		foreach ((string action, string key) in new[] { ("currency", (string)SpaceCatsCurrency.BasicSocial), ("COMPANION_TREAT", "amount"), ("EGG_ITEM", "amount") })
		{
			Client.Inbox(me).Add(new Message { Key = action, Subject = action, DaysUntilExpiration = 7, Attachments = { new Attachment { Action = action, JSON = { new JObject(new JProperty(key, 2)) } } } });
		}
		decimal hearts = Wallet.Instance().Social.Balance;
		MailboxUI.OpenMailbox(null);
		Frames(1);

		// For each row: open it, accept in the zoom view, let the loot window appear, close it
		// with its first button and let a frame pass before the next row.
		foreach (MailboxItem row in MailboxUI.Instance.GetComponentsInChildren<MailboxItem>())
		{
			Click(row);
			Click(Object.FindObjectOfType<MailboxItemZoom>().transform.Find("Accept"));
			Frames(1);
			Click(LootWindowUI.Instance.GetComponentInChildren<Button>());
			Frames(1);
		}

		PersistManager.PlayerData player = PersistManager.Instance().GetPlayerData();
		Assert.Equal(hearts + 2, Wallet.Instance().Social.Balance);
		// Treat and egg gifts land in the player's snacks and eggs under their prefab IDs, 2 of
		// each.
		Assert.Equal(2, player.Snacks.Single(a_snack => a_snack.m_sPrefabID == "TID:1475127004").m_nQuantity);
		Assert.Equal(2, player.Eggs.Single(a_egg => a_egg.m_sPrefabID == "TID:1475127002").m_nQuantity);
	}

	[Fact]
	public void EachInvasionCallReachesTheServerAndItsAnswerComesBackDecoded()
	{
		LogIn();
		string me = WithHandle().HandleID;
		string bob = SocialServer.AddPlayer("Bob", "Bob" + Guid.NewGuid().ToString("N")).HandleID;
		InvasionOperationResponse answer = null;
		// Sets the caller's handle on the request, requires the call to report it was sent, and
		// returns the status from the answer. The answer is read straight after the call, so the
		// callback must have run by then; otherwise the previous response would be used.
		InvasionOperationStatus Call<T>(Func<T, Action<T, InvasionOperationResponse>, bool> a_call, T a_request, string a_user) where T : InvasionRequest
		{
			a_request.m_userHandleID = a_user;
			Assert.True(a_call(a_request, (a_sent, a_answer) => answer = a_answer));
			return answer.m_status;
		}

		CreateInvasionRequest create = new CreateInvasionRequest { m_invasionTID = 42 };
		create.m_mobData.Add(new InvasionMobBattleData { m_uniqueId = 0 });
		create.m_mobData.Add(new InvasionMobBattleData { m_uniqueId = 1 });
		Assert.Equal(InvasionOperationStatus.IOS_SUCCESS, Call(InvasionNetworkCalls.CreateInvasion, create, me));
		long id = answer.m_invasionData.m_invasionRef.m_invasionID;
		Assert.Equal(me, answer.m_invasionData.m_invasionRef.m_ownerHandleID);
		// The owner can't create a second invasion while it already owns one.
		Assert.Equal(InvasionOperationStatus.IOS_ALREADY_OWNS_INVASION, Call(InvasionNetworkCalls.CreateInvasion, create, me));
		Assert.Equal(InvasionOperationStatus.IOS_SUCCESS, Call(InvasionNetworkCalls.JoinInvasion, new JoinInvasionRequest { m_invasionID = id }, bob));
		// Bob's join brings the participant count to two, the owner plus Bob.
		Assert.Equal(2, answer.m_invasionData.m_participants.Count);
		InviteToInvasionRequest invite = new InviteToInvasionRequest { m_invasionID = id, m_toHandleID = "7", m_inviteType = InvasionInviteType.FacebookFriend };
		Assert.Equal(InvasionOperationStatus.IOS_SUCCESS, Call(InvasionNetworkCalls.InviteToInvasion, invite, me));
		Assert.Contains("7", answer.m_invasionData.m_inviteData.m_facebookFriendsInvited);
		// Inviting the same Facebook friend twice is refused.
		Assert.Equal(InvasionOperationStatus.IOS_ALREADY_INVITED, Call(InvasionNetworkCalls.InviteToInvasion, invite, me));
		Assert.Equal(InvasionOperationStatus.IOS_SUCCESS, Call(InvasionNetworkCalls.StartInvasionSession, new StartInvasionSessionRequest { m_invasionID = id }, me));
		// The session carries one entry for each of the two mobs given at creation.
		Assert.Equal(2, answer.m_sessionData.m_sessionMobData.Count);
		// While the owner's session runs, Bob can't start another one.
		Assert.Equal(InvasionOperationStatus.IOS_SESSION_IN_PROGRESS, Call(InvasionNetworkCalls.StartInvasionSession, new StartInvasionSessionRequest { m_invasionID = id }, bob));
		Assert.Equal(InvasionOperationStatus.IOS_SUCCESS, Call(InvasionNetworkCalls.ExtendInvasion, new ExtendInvasionRequest { m_invasionID = id }, me));
		// Extending leaves the first participant with 3 teleporters.
		Assert.Equal(3, answer.m_invasionData.m_participants[0].m_teleporters);
		EndInvasionSessionRequest end = new EndInvasionSessionRequest { m_invasionID = id, m_points = 50 };
		end.m_mobData.Add(new InvasionMobBattleData { m_uniqueId = 0, m_health = 0 });
		end.m_mobData.Add(new InvasionMobBattleData { m_uniqueId = 1, m_health = 0 });
		// Both mobs end at zero health, which completes the invasion and credits the owner with
		// the final hit and the 50 points.
		Assert.Equal(InvasionOperationStatus.IOS_SUCCESS, Call(InvasionNetworkCalls.EndInvasionSession, end, me));
		Assert.True(answer.m_invasionData.m_complete);
		Assert.Equal(me, answer.m_invasionData.m_rewardData.m_handleIDFinalHit);
		Assert.Equal(50, answer.m_invasionData.m_participants[0].TotalPoints);
		// A completed invasion can no longer be extended.
		Assert.Equal(InvasionOperationStatus.IOS_INVASION_HAS_COMPLETED, Call(InvasionNetworkCalls.ExtendInvasion, new ExtendInvasionRequest { m_invasionID = id }, me));
		Assert.Equal(InvasionOperationStatus.IOS_SUCCESS, Call(InvasionNetworkCalls.GetInvasionForPlayer, new GetInvasionForPlayerRequest(), bob));
		Assert.Contains(answer.m_invasions, r => r.m_invasionID == id);
		Assert.Equal(InvasionOperationStatus.IOS_SUCCESS, Call(InvasionNetworkCalls.CSRResetInvasionSession, new CSRResetInvasionSessionRequest { m_invasionID = id }, me));
		Assert.Equal(InvasionOperationStatus.IOS_SUCCESS, Call(InvasionNetworkCalls.CSRInvasionComplete, new CSRInvasionCompleteRequest { m_invasionID = id }, me));
		// An id 1000 past the one created is expected not to exist.
		Assert.Equal(InvasionOperationStatus.IOS_INVASION_DOES_NOT_EXIST, Call(InvasionNetworkCalls.GetInvasion, new GetInvasionRequest { m_invasionID = id + 1000 }, me));

		// The client's view of it.
		Assert.True(InvasionManager.Instance.RefreshInvasions(null));
		InvasionInstance invasion = InvasionManager.Instance.Invasions.Find(i => i.InvasionRef.m_invasionID == id);
		// GetInvasion fills the instance's data from the server; the checks below read that data.
		Assert.True(invasion.GetInvasion(null));
		Assert.True(invasion.IsOwner && invasion.IsFinished && invasion.HasUncollectedReward);
		Assert.Equal(2, invasion.TotalEnemiesDefeated);

		Application.internetReachability = NetworkReachability.NotReachable;
		// Offline, the call returns false, meaning it wasn't sent, and the null callback is never
		// needed.
		Assert.False(InvasionNetworkCalls.GetInvasion(new GetInvasionRequest { m_invasionID = id }, null));
	}

	[Fact]
	public void TheInvasionScreensListOpenAndInviteThroughTheSettingsPrefabs()
	{
		LogIn();
		SocialServer.Account me = WithHandle();
		SocialServer.Account bob = SocialServer.AddPlayer("Bob", "Bob" + Guid.NewGuid().ToString("N"));
		me.Friends.Add(bob.PID);
		CreateInvasionRequest create = new CreateInvasionRequest { m_userHandleID = me.HandleID };
		create.m_mobData.Add(new InvasionMobBattleData { m_uniqueId = 0 });
		// The invasion is created before the list UI opens, so the list has an entry to show.
		InvasionNetworkCalls.CreateInvasion(create, null);
		InvasionSettings settings = GlobalRules.Instance().InvasionGlobalData;
		Transform canvas = new GameObject("Canvas").transform;

		settings.CreateInvasionListUI(canvas);
		Frames(2);
		InvasionEventEntry entry = Object.FindObjectOfType<InvasionEventEntry>();
		// A request that can't be sent leaves the entry's buttons showing.
		Application.internetReachability = NetworkReachability.NotReachable;
		entry.HandleEventEntryButton();
		Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		// With the network restored, the second press opens the invasion's info view.
		Assert.True(entry.transform.Find("Buttons").gameObject.activeSelf);
		entry.HandleEventEntryButton();
		Frames(2);
		// One enemy entry, matching the single mob the invasion was created with.
		Assert.Single(Object.FindObjectsOfType<InvasionEnemyEntry>());
		Object.FindObjectOfType<InvasionInfoUI>().OnInviteButton();
		Frames(2);
		// Ticking the only invitable player, Bob, before Send puts his handle into the invite
		// data.
		Object.FindObjectOfType<InvasionInvitePlayerEntry>().SetToggleEnabled(true);
		Object.FindObjectOfType<InvasionInviteUI>().OnSendButton();
		Assert.Equal(new[] { bob.HandleID }, entry.Instance.InstanceData.m_inviteData.m_kiFriendsInvited);
		Assert.Equal("INVASIONINVITE", Singleton<Platform.Analytics.Analytics>.Instance().Events.Last().Name);
	}

	[Fact]
	public void AnInvasionsEntryShowsItsTeleporterWhoseWarCryButtonWorksOnceLoggedIn()
	{
		Hud();
		LogIn();
		CreateInvasionRequest create = new CreateInvasionRequest { m_userHandleID = WithHandle().HandleID };
		create.m_mobData.Add(new InvasionMobBattleData { m_uniqueId = 0 });
		InvasionOperationResponse created = null;
		InvasionNetworkCalls.CreateInvasion(create, (a_sent, a_answer) => created = a_answer);
		CatsCurrency warCries = Wallet.Instance().WarCry;
		// Removing the whole balance and adding one leaves exactly one war cry, whatever earlier
		// tests left in the wallet.
		warCries.Subtract((int)warCries.Balance, CatsCurrencyHelper.CreatePurchaseInfo(Accounting.Ledger.Reason.Consume));
		warCries.Add(1, CatsCurrencyHelper.CreatePurchaseInfo(Accounting.Ledger.Reason.Reward));

		// The list opens before the invasion's data has come; its entry shows the teleporter once it has.
		GlobalRules.Instance().InvasionGlobalData.CreateInvasionListUI(new GameObject("Canvas").transform);
		Frames(2);
		// The entry is matched by invasion id, because other invasions may be listed too.
		InvasionEventEntry entry = Object.FindObjectsOfType<InvasionEventEntry>().Single(e => e.Instance.InvasionRef.m_invasionID == created.m_invasionData.m_invasionRef.m_invasionID);
		// Inactive children are included, so the check below can show that the view was really
		// turned on.
		InvasionTeleporterView teleporter = entry.GetComponentInChildren<InvasionTeleporterView>(true);
		Assert.True(teleporter.gameObject.activeInHierarchy);
		Assert.True(entry.transform.Find("Progress").gameObject.activeSelf);
		int teleporters = entry.Instance.TeleporterCount;

		Button warCry = teleporter.GetComponentInChildren<Button>();
		Click(warCry);
		// Pressing war cry with one in hand asks for confirmation first.
		Assert.Equal(new[] { "ExtendPurchaseText" }, Prompts());
		Click(Popups()[0].transform.Find("Yes"));
		Frames(2);
		// Confirming spends the only war cry and adds a teleporter.
		Assert.Equal((teleporters + 1, 0m), (entry.Instance.TeleporterCount, warCries.Balance));
		Click(warCry);
		// With no war cries left, pressing again raises no popup.
		Assert.Empty(Prompts());
	}

	[Fact]
	public void ANewPlayersPushNotesAreScheduledOnPauseWithTheirShippedTextsAndCancelledOnResume()
	{
		// All tutorials are marked seen before login.
		PersistManager.Instance().GetPlayerData().m_markAllTutorialsSeen = true;
		LogIn();
		MissionManager.Instance.ValidateBonusMission(false);
		PushNotificationManager push = MonoSingleton<PushNotificationManager>.Instance;
		Assert.True(push.PushNotificationsEnabled);
		// The push token from the notification client must be handed to the login client.
		Assert.Equal(KIClientPN.Instance().Token, LoginClient.Instance().PushToken);

		// Pausing schedules local notes keyed by ID; the reminder is set for 4 × 24 × 3600 =
		// 345600 seconds, four days.
		push.OnApplicationPause(true);
		Dictionary<int, KIClientPN.LocalNotification> notes = KIClientPN.Instance().Scheduled;
		KIClientPN.LocalNotification reminder = notes[PushNotificationManager.PLAY_GAME_REMINDER_ID];
		Assert.Equal((4 * 24 * 3600, "PlayReminderTitle", "PlayReminderBody"), (reminder.Seconds, reminder.Title, reminder.Body));
		Assert.Equal(("QuestTimerTitle", "QuestTimerBody"), (notes[PushNotificationManager.QUEST_TIMER_EXPIRATION_ID].Title, notes[PushNotificationManager.QUEST_TIMER_EXPIRATION_ID].Body));
		push.OnApplicationPause(false);
		// Resuming cancels every scheduled note.
		Assert.Empty(KIClientPN.Instance().Scheduled);
	}

	[Fact]
	public void TheShippedFriendManagerShowsFriendPopupsWithTheirTexts()
	{
		LogIn();
		WithHandle();
		KIWrapUser bob = null;
		FriendManager.Instance.LoadUser(SocialServer.AddPlayer("Bob", "Bob" + Guid.NewGuid().ToString("N")).PID, null, a_user => bob = a_user);
		FriendManager.Instance.SendFriendRequest(bob);
		SocialServer.MaximumFriends = 1;
		// With a cap of one, the pending request from the first send already fills the list, so
		// the repeat is refused; the first send raised no popup, so only "FriendsListFull" shows.
		FriendManager.Instance.SendFriendRequest(bob);
		SocialServer.MaximumFriends = 50;
		Assert.Equal(new[] { "FriendsListFull" }, Prompts());
	}

	[Fact]
	public void AnalyticsEventsReachTheAnalyticsServiceWithTheirFields()
	{
		LogIn();
		string me = WithHandle().HandleID;
		// A live reference to the analytics list; first marks where this test's events begin.
		List<Platform.Analytics.Analytics.Event> events = Singleton<Platform.Analytics.Analytics>.Instance().Events;
		int first = events.Count;
		SpaceCatsAnalytics.Instance.UpgradeEvent(5, UpgradeEventType.Ability, 2);
		// The enum value is reported by its name, "Ability", between the two numbers.
		Assert.Equal(new object[] { 5, "Ability", 2 }, events.Last().Fields);
		Accounting.PurchaseInfo info = CatsCurrencyHelper.CreatePurchaseInfo(Accounting.Ledger.Reason.Gift, null);
		SpaceCatsAnalytics.Instance.CurrencyEconomyEvent(Wallet.Instance().SpaceBucks.AccountingCurrency, 3, info);
		// One currency economy call logs two events, CURRENCYADJ_V2 and ECONOMY_EVENTS, after the
		// upgrade event.
		Assert.Equal(new[] { "UPGRADE_EVENTS", "CURRENCYADJ_V2", "ECONOMY_EVENTS" }, events.Skip(first).Select(e => e.Name).ToArray());
		// The Gift ledger reason appears in field 4 as lowercase "gift".
		Assert.Equal("gift", events.Last().Fields[4]);

		// An invasion over with one enemy still standing is reported as not completed, one remaining.
		CreateInvasionRequest create = new CreateInvasionRequest { m_userHandleID = me };
		for (int i = 0; i < 3; ++i)
		{
			create.m_mobData.Add(new InvasionMobBattleData { m_uniqueId = i });
		}
		InvasionOperationResponse answer = null;
		InvasionNetworkCalls.CreateInvasion(create, (a_sent, a_answer) => answer = a_answer);
		// Built from the created reference alone; its data comes later from GetInvasion, after the
		// session has ended and the CSR completion has run.
		InvasionInstance invasion = new InvasionInstance(answer.m_invasionData.m_invasionRef);
		long id = invasion.InvasionRef.m_invasionID;
		InvasionNetworkCalls.StartInvasionSession(new StartInvasionSessionRequest { m_invasionID = id, m_userHandleID = me }, null);
		EndInvasionSessionRequest end = new EndInvasionSessionRequest { m_invasionID = id, m_userHandleID = me, m_points = 10 };
		end.m_mobData.Add(new InvasionMobBattleData { m_uniqueId = 0, m_health = 0 });
		end.m_mobData.Add(new InvasionMobBattleData { m_uniqueId = 1, m_health = 0 });
		InvasionNetworkCalls.EndInvasionSession(end, null);
		InvasionNetworkCalls.CSRInvasionComplete(new CSRInvasionCompleteRequest { m_invasionID = id }, null);
		// Must follow the server changes so that InvasionCompleted sees the finished state with
		// one of the three mobs still alive.
		invasion.GetInvasion(null);
		SpaceCatsAnalytics.Instance.InvasionCompleted(invasion);
		Assert.Equal("INVASIONCOMPLETE", events.Last().Name);
		Assert.Equal(0, events.Last().Fields[10]);
		Assert.Equal(1, events.Last().Fields[14]);
	}

	[Fact]
	public void EachConfirmationPopupCallsBackOnConfirmAndOnReject()
	{
		int yes = 0, no = 0;
		// The prompt shown is the second LocalizationText argument, "Sure".
		ConfirmationUI popup = UIUtils.CreateNotificationWindow(new LocalizationText("Test", "Sure"), () => yes++, () => no++, false, false);
		Assert.Equal(new[] { "Sure" }, Prompts());
		Click(popup.transform.Find("Yes"));
		popup = UIUtils.CreateNotificationWindow(new LocalizationText("Test", "Sure"), () => yes++, () => no++, false, false);
		Click(popup.transform.Find("No"));
		// Yes ran only the confirm callback and No only the reject one.
		Assert.Equal((1, 1), (yes, no));
		ConfirmationUI note = UIUtils.CreateNotificationWindow(new LocalizationText("Test", "Note"));
		// The single-argument form hides the No button.
		Assert.False(note.transform.Find("No").gameObject.activeSelf);
		Click(note.transform.Find("Yes"));

		ConfirmPurchaseUI purchase = new GameObject("ConfirmPurchase").AddComponent<ConfirmPurchaseUI>();
		purchase.Show(new ConfirmPurchaseUI.ConfirmPurchaseOptions { OnSuccess = () => yes++, OnFail = () => no++ });
		purchase.OnConfirmButtonClick();
		// The reject after a confirm doesn't call OnFail: the counts move from (1, 1) to (2, 1).
		purchase.OnRejectButtonClick();
		Assert.Equal((2, 1), (yes, no));

		// Each pass makes a fresh insufficient-funds window and presses one button, Ok paying into
		// yes and Reject into no.
		foreach (string button in new[] { "Ok", "Reject" })
		{
			InsufficientFundsUI funds = AssetCacher.Instance().InstantiateComponent<InsufficientFundsUI>(1208369266);
			funds.Show(new InsufficientFundsUI.InsufficientFundsOptions { OnSuccess = () => yes++, OnFail = () => no++ });
			Click(funds.transform.Find(button));
		}
		Assert.Equal((3, 2), (yes, no));
		Frames(30);
		// After 30 frames no ConfirmationUI of any kind is left in the scene.
		Assert.Empty(Object.FindObjectsOfType<ConfirmationUI>());
	}

	[Fact]
	public void TheFreeGemsButtonAsksTheAdsForAVideo()
	{
		// Counted relative to the number before, since Requests persists across tests.
		int asked = Platform.Ads.AdNetwork.Requests.Count;
		new GameObject("FreeGems").AddComponent<FreeGemsStoreItemUI>().OnButtonPressed();
		Assert.Equal(asked + 1, Platform.Ads.AdNetwork.Requests.Count);
		Assert.Equal("video", Platform.Ads.AdNetwork.Requests.Last());
	}
}
