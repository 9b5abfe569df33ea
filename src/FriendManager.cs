/*
 * Provides one place for social features built on the local player's handle: friend requests,
 * sending and collecting gifts, avatar loading, display names, user lookups and leaderboard
 * submission. Most checks read the local player's handle from UnityEngine.Social.localUser, cast
 * to KIWrapLocalUser, and return false or do nothing when there is no usable handle. Async work is
 * chained through nested callbacks, so results reach the caller only through the Action passed in.
 * Initialize must run before social gifts are collected, because it registers CreateGift as the
 * routine that turns each gift into store items. Inspector-set text and sprites feed the
 * notification windows and fallback icons.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;
using System.IO;

using Platform.Login;
using Platform.Logging;
using Platform.Preferences;
using Platform.Utility;

public class FriendManager : MonoSingleton<FriendManager>
{
    #region Private Members

    /// <summary>
    /// Inspector-tuned counts for recommended friends and activity age. This class only exposes
    /// them through read-only properties below.
    /// </summary>
    [SerializeField]
    private int m_startingRecommendedFriends = 20;
    [SerializeField]
    private int m_addingMoreRecommendedFriendsAmount = 10;
    [SerializeField]
    private int m_maxDaysLastActivity = 5;

    private Coroutine m_postFriendDataCR;

    #endregion
  
    #region Constants

    public const int DEFAULT_PROFILE_IMAGE_HEIGHT = 100;
    public const int DEFAULT_PROFILE_IMAGE_WIDTH = 100;
    public const string LEADERBOARD_ID = "Level";

    private const string SUBSYSTEM = "FriendManager";

    #endregion

    #region MonoBehavior Interface
    
	[SerializeField]
	private LocalizationText m_friendsListFull;
	[SerializeField]
	private LocalizationText m_friendInviteError;
	[SerializeField]
	private LocalizationText m_confirmDeleteFriend;
	[SerializeField]
	private LocalizationText m_confirmUnblockFriend;
	[SerializeField]
	private LocalizationText m_serverHandleQueryFailed;
	[SerializeField]
	private LocalizationText m_reachedFriendLimit;

	[SerializeField]
	private Sprite m_defaultIcon;

	[SerializeField]
	private Sprite m_noAvatarIcon;

	[SerializeField]
	private LocalizationText m_anonymousUsername;

    /// <summary>
    /// Overriden.
    /// </summary>
    protected override bool DestroyGameObjectOnQuit
    { get { return true; } }

	public LocalizationText ConfirmDeleteFriendText
	{
		get { return m_confirmDeleteFriend; }
	}

	public LocalizationText ConfirmUnblockFriendText
	{
		get { return m_confirmUnblockFriend; }
	}

	public LocalizationText ServerHandleQueryFailed
	{
		get { return m_serverHandleQueryFailed; }
	}

	public LocalizationText ReachedFriendLimit
	{
		get { return m_reachedFriendLimit; }
	}

	public Sprite DefaultIcon
	{
		get { return m_defaultIcon; }
	}

	public Sprite NoAvatarIcon
	{
		get { return m_noAvatarIcon; }
	}

	public LocalizationText AnonymousUsername
	{
		get { return m_anonymousUsername; }
	}

	public int StartingRecommendedFriends
	{
		get { return m_startingRecommendedFriends; }
	}

	public int AddingMoreRecommendedFriendsAmount
	{
		get { return m_addingMoreRecommendedFriendsAmount; }
	}

	public int MaxDaysLastActivity
	{
		get { return m_maxDaysLastActivity; }
	}
    #endregion

	#region Public Methods

	/// <summary>
	/// Null when the active local user is not a KIWrapLocalUser, so callers must null-check before
	/// using the handle.
	/// </summary>
	public LocalPlayerHandle LocalHandle
	{
		get
		{
			var localUser = (UnityEngine.Social.localUser as KIWrapLocalUser);
			return localUser != null ? localUser.playerHandle : null;
		}
	}

	/// <summary>
	/// Unlike HasLocalPlayerHandle, this also requires the handle to report itself valid.
	/// </summary>
	public bool HasUsername
	{
		get
		{
			if(LocalHandle == null) return false;
			return LocalHandle.isValidHandle;
		}
	}

    public bool HasLocalPlayerHandle
    {
        get { return !(LocalHandle == null); }
    }

    /// <summary>
    /// True only when the handle is valid, the player has at least one friend, the combined send
    /// cap is not used up, and some gift type has not yet gone to every friend.
    /// </summary>
    public bool CanSendFriendGifts
    {
        get
        {
            var localUser = (UnityEngine.Social.localUser as KIWrapLocalUser);
            if(localUser.playerHandle == null || localUser.playerHandle.isValidHandle == false)
                return false;

			if(localUser.playerHandle.CurrentFriendCount == 0)
				return false;

            // Caps are summed across all gift types. For example, two types with MaxQuantitySent 5
            // each and QuantitySent 3 and 7 give 10 of 10, so the property returns false. A total
            // of 0 means no cap is applied.
            int totalGifts = 0;
            int sentGifts = 0;
            foreach(var giftPair in localUser.playerHandle.GiftStats.Values)
            {
                totalGifts += giftPair.MaxQuantitySent;
                sentGifts += giftPair.QuantitySent;
            }

            if(totalGifts != 0 && sentGifts >= totalGifts)
                return false;

            // Any single gift type that has not been sent to all friends is enough to allow
            // sending.
            foreach(var giftType in localUser.playerHandle.GiftStats.Keys)
            {
                if(!localUser.playerHandle.SentGiftToAll(giftType))
                    return true;
            }

            return false;
        }
    }

    /// <summary>
    /// Needs pending SocialGifts, and the combined received count must stay below the combined
    /// received cap. A cap total of 0 skips this check.
    /// </summary>
    public bool CanCollectFriendGifts
    {
        get
        {
            var localUser = (UnityEngine.Social.localUser as KIWrapLocalUser);
			if(localUser == null || localUser.playerHandle == null || localUser.playerHandle.isValidHandle == false)
                return false;

            if(localUser.playerHandle.SocialGifts.IsNullOrEmpty())
                return false;

            int totalGifts = 0;
            int sentGifts = 0;
            foreach(var giftPair in localUser.playerHandle.GiftStats.Values)
            {
                totalGifts += giftPair.MaxQuantityReceived;
                sentGifts += giftPair.QuantityReceived;
            }

            if(totalGifts != 0 && sentGifts >= totalGifts)
                return false;

            return true;
        }
    }

    public Action<PlayerHandle.PlayerHandleResult> OnSendFriendRequestComplete { get; set; }
    public Action OnAllGiftsCollected;

    /// <summary>
    /// Registers CreateGift with SocialGift so each collected gift is turned into store items.
    /// </summary>
    public void Initialize()
    {
        SocialGift.SetCollector(this.CreateGift);
    }

    public void SendFriendRequest(KIWrapUser a_user)
    {
        var localUser = (UnityEngine.Social.localUser as KIWrapLocalUser);
        if(localUser.playerHandle == null)
            return;

        var handle = localUser.playerHandle;

        if(handle == null)
            return;

		// A MaximumFriendCount of 0 or less skips the limit check. Otherwise a full list shows the
		// friends-list-full window and sends nothing.
		if(handle.MaximumFriendCount > 0 && handle.OverallFriendCount >= handle.MaximumFriendCount)
		{
			UIUtils.CreateNotificationWindow(m_friendsListFull);
			return;
		}

		// If the other user already sent a request, it is accepted instead of sending a new one.
		// Both paths report through FriendRequestCompleteHandler.
		if(handle.HasFriendRequest(a_user))
			handle.AcceptFriendRequest(a_user, FriendRequestCompleteHandler);
		else
        	handle.SendFriendRequest(a_user, FriendRequestCompleteHandler);
    }

    /// <summary>
    /// Called when the friend request is done processing
    /// </summary>
    protected void FriendRequestCompleteHandler(PlayerHandle.PlayerHandleResult a_result)
    {
        // The listener is told about every result, success included, before any error window
        // appears.
        if(OnSendFriendRequestComplete != null)
            OnSendFriendRequestComplete(a_result);

        if(a_result == PlayerHandle.PlayerHandleResult.Success)
            return;

        // Only MaxFriendSlotsReached gets its own message. Every other failure shows the generic
        // invite error.
        if(a_result == PlayerHandle.PlayerHandleResult.MaxFriendSlotsReached)
            UIUtils.CreateNotificationWindow(m_friendsListFull);
        else
            UIUtils.CreateNotificationWindow(m_friendInviteError);
    }

    /// <summary>
    /// Tries sources in a fixed order, each step starting only after the previous one fails: the
    /// Facebook avatar on the player handle, then the KI avatar, then the account image (friends
    /// only), then the default icon's texture. The first two deliver playerHandle.image, the third
    /// delivers a_user.image.
    /// </summary>
    public void LoadImage(KIWrapUser a_user, int a_width = DEFAULT_PROFILE_IMAGE_WIDTH, int a_height = DEFAULT_PROFILE_IMAGE_HEIGHT, Action<Texture2D> a_onImageLoaded = null)
    {
        LoadAvatarFromPlayerHandle(a_user, PlayerHandle.AvatarType.FacebookAvatar, (a_loadedFacebook) => 
        {
            if(a_loadedFacebook)
            {
                if(a_onImageLoaded != null)
                    a_onImageLoaded(a_user.playerHandle.image);

                return;
            }

            LoadAvatarFromPlayerHandle(a_user, PlayerHandle.AvatarType.KIAvatar, (a_loadedKI) => 
            {
                if(a_loadedKI)
                {
                    if(a_onImageLoaded != null)
                        a_onImageLoaded(a_user.playerHandle.image);

                    return;
                }

                LoadAvatarForFriend(a_user, a_width, a_height, (a_loadedAccount) =>
                {
                    if(a_loadedAccount)
                    {
                        if(a_onImageLoaded != null)
                            a_onImageLoaded(a_user.image);

                        return;
                    }

                    if(a_onImageLoaded != null)
                        a_onImageLoaded(m_defaultIcon.texture);

                    return;
                });
            });
        });
    }

    protected void LoadAvatarFromPlayerHandle(KIWrapUser a_user, PlayerHandle.AvatarType a_type, Action<bool> a_onAvatarLoaded)
    {
        if(a_user == null)
        {
            if(a_onAvatarLoaded != null)
                a_onAvatarLoaded(false);
            return;
        }

        LoadAvatarFromPlayerHandle(a_user.playerHandle, a_type, a_onAvatarLoaded);
    }

    /// <summary>
    /// Fails at once, without loading, on a null handle or when a Facebook avatar is asked for but
    /// disabled. Any other type goes straight to the handle's LoadImage, with the enum passed as
    /// its int value.
    /// </summary>
    protected void LoadAvatarFromPlayerHandle(PlayerHandle a_playerHandle, PlayerHandle.AvatarType a_type, Action<bool> OnAvatarLoaded)
    {
        if(a_playerHandle == null)
        {
            if(OnAvatarLoaded != null)
                OnAvatarLoaded(false);
            return;
        }

        switch(a_type)
        {
            case PlayerHandle.AvatarType.FacebookAvatar:
            {
                if(!a_playerHandle.FacebookAvatarEnabled)
                {
                    if(OnAvatarLoaded != null)
                        OnAvatarLoaded(false);
                    return;
                }
                break;
            }
        }

        a_playerHandle.LoadImage((int)a_type, OnAvatarLoaded);
    }

    /// <summary>
    /// The account image is only tried for users flagged as friends. Anyone else reports false at
    /// once.
    /// </summary>
    protected void LoadAvatarForFriend(KIWrapUser a_user, int a_width, int a_height, Action<bool> OnAvatarLoaded)
    {
        if(a_user == null || a_user.isFriend == false)
        {
            if(OnAvatarLoaded != null)
                OnAvatarLoaded(false);
            return;
        }

        a_user.LoadImage(a_width, a_height, OnAvatarLoaded);
    }

    /// <summary>
    /// The return value only says whether a request was issued. The outcome arrives through
    /// OnRequestComplete.
    /// </summary>
    public bool SendFriendGifts(LocalPlayerHandle.RequestCallback OnRequestComplete = null)
    {
        if(!HasLocalPlayerHandle)
            return false;

		LocalHandle.SendGifts(OnRequestComplete);
        return true;
    }

    public bool CollectAllFriendGifts(LocalPlayerHandle.RequestCallback OnRequestComplete = null)
    {
        if(!HasLocalPlayerHandle)
            return false;

		// OnAllGiftsCollected is raised right after this request is issued, not from its
		// completion callback.
		LocalHandle.CollectGifts(OnRequestComplete);

        if(OnAllGiftsCollected != null)
            OnAllGiftsCollected();

        return true;
    }

    public bool CollectFriendGifts(KIWrapUser a_user, LocalPlayerHandle.RequestCallback OnRequestComplete = null)
    {
        if(!HasLocalPlayerHandle)
            return false;

		LocalHandle.CollectGifts(a_user, OnRequestComplete);
        return true;
    }

    /// <summary>
    /// Runs once per collected gift. It finds a store creator for the gift's SKU and creates
    /// Quantity items, tagged as a gift in the ledger. Null or non-positive quantity gifts are
    /// ignored, and lookup or creation failures are only logged.
    /// </summary>
    public void CreateGift(SocialGift a_gift)
    {
        if(a_gift == null || a_gift.Quantity <= 0)
            return;

		var creator = Store.Manager.ItemFactory.GetCreator<Store.Creator>(a_gift.SKU);
		if(creator != null)
		{
			var createdItem = creator.Create(new Store.Creator.StoreCreateParams(a_gift.Quantity, new object[] { string.Empty, Accounting.Ledger.Reason.Gift, "Social Gift" }));
			if(createdItem == null)
			{
                Logger.LogError(SUBSYSTEM, string.Format("CreateGift - Unable to create ItemAmount[{0}] using ItemCreator[{1}]", a_gift.Quantity, creator));
				return;
			}
		}
		else
		{
			Logger.LogError(SUBSYSTEM, string.Format("CreateGift - No ItemCreator for SKU[{0}]", a_gift.SKU));
			return;
		}

        Logger.LogStatus(SUBSYSTEM, string.Format("CreateGift - Added Gift - SKU[{0}] Quantity[{1}]", a_gift.SKU, a_gift.Quantity));
    }

    public void SubmitPlayerToLeaderboard()
    {
        //  We are only saving the players level for now.
        if (UnityEngine.Social.localUser != null)
        {
            var localUser = (UnityEngine.Social.localUser as KIWrapLocalUser);
            if (localUser != null)
            {
                if (localUser.playerHandle != null)
                {
                    if (localUser.playerHandle.isValidHandle)
                    {
						// Reports the saved player level as the score, and only when the local
						// handle is valid.
						Platform.Leaderboards.LeaderboardManager.Instance().ReportScore(PersistManager.Instance().GetPlayerData().m_nLevel, LEADERBOARD_ID);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Asks for up to a_usersToAdd recommendations filtered on the "Level" leaderboard score
    /// between 1 and 30. Returns true once the request is issued. The callback only logs the users
    /// it receives.
    /// </summary>
    public bool AddRecommendedFriends(int a_usersToAdd)
    {
        if(a_usersToAdd <= 0)
        {
            Logger.LogError(SUBSYSTEM, "AddRecommendedFriends called with invalid users to add - " + a_usersToAdd);
            return false;
        }

        var criteriaArray = new LocalPlayerHandle.RecommendCriteria[]
        {
            new LocalPlayerHandle.RecommendCriteria
            {
                MinValue = 1,
                MaxValue = 30,
                ValueType = Platform.Leaderboards.Leaderboard.RequestType.Score,
                LeaderboardType = LocalPlayerHandle.RecommendCriteria.LeaderboardNameType.ID,
                LeaderboardName = LEADERBOARD_ID,
            }
        };

        LocalPlayerHandle.FindRecommendedFriends(false, a_usersToAdd, 
        (users) =>
        {
            Logger.LogStatus(SUBSYSTEM, string.Format("Added {0} recommended friends", users.CountOrZero()));

            if(!users.IsNullOrEmpty())
            {
                foreach(var user in users)
                {
                    // Results are cast directly to KIWrapUser, and entries without a valid handle
                    // are logged and skipped.
                    var convertedUser = (KIWrapUser)user;
                    if(convertedUser.playerHandle == null || convertedUser.playerHandle.isValidHandle == false)
                    {
                        Logger.LogStatus(SUBSYSTEM, "   Received invalid recommended friend");
                        continue;
                    }

                    Logger.LogStatus(SUBSYSTEM, string.Format("   Added new recommended friend: {0}", convertedUser.playerHandle.userName));
                }
            }
        }, criteriaArray);
        
        return true;
    }

    /// <summary>
    /// Combines the two names from GetUserNames. For example, account "Alpha" and handle "Beta"
    /// give "Alpha (Beta)". If one name is missing, the other is returned on its own.
    /// </summary>
    public string GetUserName(KIWrapUser a_user)
    {
        string handleName = null;
        string accountName = null;
        GetUserNames(a_user, out handleName, out accountName);

        if(string.IsNullOrEmpty(accountName))
            return handleName;

        if(string.IsNullOrEmpty(handleName))
            return accountName;

		return string.Format("{0} ({1})", accountName, handleName);
    }

    /// <summary>
    /// Both names are filled in only for friends with a valid handle and a non-empty account name.
    /// Otherwise the handle name wins over the account name. A null user, or one with neither name,
    /// gets the anonymous username text as the handle name.
    /// </summary>
    public void GetUserNames(KIWrapUser a_user, out string a_handleName, out string a_accountName)
    {
        if(a_user != null)
        {
	        bool hasValidHandle = a_user.playerHandle != null && a_user.playerHandle.isValidHandle;
	        bool hasAccountName = string.IsNullOrEmpty(a_user.userName) == false;
            bool isFriend = a_user.isFriend;

            if(hasValidHandle && hasAccountName && isFriend)
            {
                a_handleName = a_user.playerHandle.userName;
                a_accountName = a_user.userName;
                return;
            }

            if(hasValidHandle)
            {
                a_handleName = a_user.playerHandle.userName;
                a_accountName = null;
                return;
            }

            if(hasAccountName)
            {
                a_handleName = null;
                a_accountName = a_user.userName;
                return;
            }
        }

        a_handleName = AnonymousUsername.Text;
        a_accountName = null;
    }

    public void LoadUser(string a_accountID, string a_handleID, Action<KIWrapUser> OnUserLoaded)
    {
        LoadUser(a_accountID, a_handleID, null, OnUserLoaded);
    }

    public void LoadUser(PlayerHandle a_playerHandle, Action<KIWrapUser> OnUserLoaded)
    {
        LoadUser(null, null, a_playerHandle, OnUserLoaded);
    }

    /// <summary>
    /// Each non-null id becomes a one-element array, and nulls stay null. The callback receives the
    /// first loaded user, or null when nothing loaded.
    /// </summary>
    public void LoadUser(string a_accountID, string a_handleID, PlayerHandle a_playerHandle, Action<KIWrapUser> OnUserLoaded)
    {
        var accountIDs = a_accountID != null ? new string[] { a_accountID } : null;
        var handleIDs = a_handleID != null ? new string[] { a_handleID } : null;
        var playerHandles = a_playerHandle != null ? new PlayerHandle[] { a_playerHandle } : null;
        LoadUsers(accountIDs, handleIDs, playerHandles, (a_users) => 
            {
                if(OnUserLoaded != null)
                    OnUserLoaded(!a_users.IsNullOrEmpty() ? a_users.First() : null);
            });
    }

    public void LoadUsers(string[] a_accountIDs, string[] a_handleIDs, Action<KIWrapUser[]> OnUsersLoaded)
    {
        LoadUsers(a_accountIDs, a_handleIDs, null, OnUsersLoaded);
    }

    public void LoadUsers(PlayerHandle[] a_playerHandles, Action<KIWrapUser[]> OnUsersLoaded)
    {
        LoadUsers(null, null, a_playerHandles, OnUsersLoaded);
    }

    /// <summary>
    /// Runs three lookups one after another (account ids, handle ids, player handles) and joins
    /// their results in that order. Users are not de-duplicated, so one user requested two ways can
    /// appear twice. Requires Social.Active to be a KIWrapSocial. Nothing is built when
    /// OnUsersLoaded is null.
    /// </summary>
    public void LoadUsers(string[] a_accountIDs, string[] a_handleIDs, PlayerHandle[] a_playerHandles, Action<KIWrapUser[]> OnUsersLoaded)
    {
        KIWrapSocial social = UnityEngine.Social.Active as KIWrapSocial;
        social.LoadUsersByAccountID(a_accountIDs, (a_usersByAccountID) => 
        {
            social.LoadUsersByHandleID(a_handleIDs, (a_usersByHandleID) =>
            {
                social.LoadUsersByPlayerHandle(a_playerHandles, (a_usersByPlayerHandle) =>
                {
                    if(OnUsersLoaded != null)
                    {
                        List<KIWrapUser> users = new List<KIWrapUser>();
                        if(!a_usersByAccountID.IsNullOrEmpty())
                            users.AddRange(a_usersByAccountID.Cast<KIWrapUser>());

                        if(!a_usersByHandleID.IsNullOrEmpty())
                            users.AddRange(a_usersByHandleID.Cast<KIWrapUser>());

                        if(!a_usersByPlayerHandle.IsNullOrEmpty())
                            users.AddRange(a_usersByPlayerHandle.Cast<KIWrapUser>());

                        OnUsersLoaded(users.ToArray());
                    }
                });
            });
        });
    }

	/// <summary>
	/// Shows the default icon right away, then swaps in the loaded avatar when LoadImage calls
	/// back.
	/// </summary>
	public void RefreshPortrait(KIWrapUser a_user, UnityEngine.UI.Image a_userImage)
	{
		if(a_userImage == null)
			return;

		if(a_user != null)
		{
			//  get the dimensions of the image this FriendEntry is using for the player's Facebook image
			//  we'll use this to grab the appropriate image size from the server
			int width = DEFAULT_PROFILE_IMAGE_WIDTH;
			int height = DEFAULT_PROFILE_IMAGE_HEIGHT;
			RectTransform imageRectTransform = a_userImage.GetComponent<RectTransform>();
			if (imageRectTransform)
			{
				// Rect sizes are truncated to int. For example, 128.7 by 64.2 requests a 128 by 64
				// image.
				width = (int)imageRectTransform.rect.width;
				height = (int)imageRectTransform.rect.height;
			}
			
			a_userImage.sprite = DefaultIcon;
			
			LoadImage(a_user, width, height, (a_image) => 
			{
				// A loaded player-handle image takes priority over whatever texture LoadImage
				// delivered.
				if(a_user != null && a_user.playerHandle != null && a_user.playerHandle.image != null)
					a_image = a_user.playerHandle.image;

				if(a_userImage != null)
					a_userImage.sprite = Sprite.Create(a_image, new Rect(0, 0, a_image.width, a_image.height), Vector2.zero);
			});		
		}
		else
		{
			a_userImage.sprite = DefaultIcon;
		}
    }

	#endregion
}
