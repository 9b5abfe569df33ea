/*
 * Backs one row of the mailbox list. The setters copy a platform message's fields into read-only
 * properties and draw the row's title, days-left count and icon. OnClick opens a zoomed copy that
 * gets this item and the shared MailboxUI, and CollectItems grants any attached gift to the store,
 * wallet or player data and then saves. Initialize must run before SetTitle, the icon setters and
 * OnClick, because they all use m_mailboxUI. SetMessage(string) must run before SetCategory, and
 * AttachGift before the icon setters, since each later call reads what the earlier one stored.
 */
using Platform;
using Platform.Mailbox;
using Platform.Logging;
using Platform.TimeUtility;
using System;
using System.Globalization;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Logger = Platform.Logging.Logger;


/// <summary>
/// This class manages the display of an email from the player's mailbox.
/// The <see cref="Platform.Mailbox.Message"/> data is attached to it.
/// </summary>
public class MailboxItem : MonoBehaviour
{
    /**
    * Seconds per day.
    */
    public const int SECONDS_PER_DAY = 24 * 60 * 60;

  
    /// <summary>
    /// Fixed id passed as the last argument of every cloaked-beacon grant in CollectItems.
    /// </summary>
    private const int BEACON_PREFAB_TID = 1970972328;
    /// <summary>
    /// Category value that IsPromoCodeTest matches, ignoring case.
    /// </summary>
    public const string PROMO_CODE = "promoCode";

    /**
     * Zoom.
     */
    public MailboxItemZoom m_mailboxItemZoomPrefab;

    /**
     * Message title.
     */
    public Text m_messageTitle;

    /** Text showing how many days the message is kept. */
    public Text m_timeRemaining;

    ///<summary>
    ///Text translation of "days".
    ///</summary>
    public LocalizedText m_daysText;

    /// <summary>
    /// Hidden by CalculateAndSetDaysLeft when m_time is zero or negative. It is never re-shown
    /// here.
    /// </summary>
    [SerializeField]
    private GameObject m_ExpiredTimeAnchor;

    /**
     * Key.
     */
    public string m_key
    {
        get;
        private set;
    }


    /**
     * Title.
     */
    public string m_title
    {
        get;
        private set;
    }

    /**
     * How long to keep message.
     */
    public int m_time
    {
        // Counted in days. CalculateAndSetDaysLeft turns it into seconds with SECONDS_PER_DAY.
        get;
        private set;
    }

    /**
     * Message.
     */
    public string m_message
    {
        get;
        private set;
    }

    /**
     * Thumbnail icon URL.
     */
    public string m_icon
    {
        get;
        private set;
    }

    /**
     * Message category.
     */
    public string m_category
    {
        get;
        private set;
    }

    /**
    * Whether it is a promo code message.
    */
    public bool m_isPromoCode
    {
        get;
        private set;
    }

  
    /// Time when the message is created.
    public double m_startTime
    {
        // In seconds, on the same scale as TimeUtils.EpochSeconds, which it is compared against.
        get;
        private set;
    }

    /**
    * High priority message will always be shown in bold font.
    */
    public bool m_highPriority
    {
        get;
        private set;
    }

    /**
    * The player who sends this message, can be null.
    */
    public string m_sender
    {
        get;
        private set;
    }

    /**
    * Is this email unread.
    */
    [HideInInspector]
    public bool m_unread = false;

    /// If there's an attachment, this field will be set.
    public MailboxGiftData m_mailboxGift = null;
    /// <summary>
    /// Gets its sprite from the private SetIcon(string, Sprite), falling back to MailboxUI's
    /// default sprite.
    /// </summary>
    public Image m_iconImage;
    /// <summary>
    /// Display image for attached gift.
    /// </summary>
    public Sprite m_giftIcon = null;

    /// <summary>
    /// True only while a zoom instance exists and that instance reports its reward window as open.
    /// </summary>
    public bool RewardWindowOpen
    {
        get
        {
            return m_InstanceZoom != null && m_InstanceZoom.RewardWindowOpen;
        }
    }

    /// <summary>
    /// Reference to the Platform message object.
    /// </summary>
    public Message m_messageObject;

    /**
     * If true this message has been already read by the user.
     */
    private bool m_read = false;

    /**
     * User info for sender if applicable
     */
    private KIWrapUser m_senderUser = null;

    /**
     * Instance of zoomed version.
     */
    private MailboxItemZoom m_InstanceZoom = null;

    
    /**
     * Url content in the message.
     */
    public URLData m_urlData = new URLData();

    /**
     * Mailbox UI.
     */
    private MailboxUI m_mailboxUI = null;

    /// <summary>
    /// Stores only the platform object. The title, time and other properties must be filled in
    /// through their own setters.
    /// </summary>
    public void SetMessage(Message a_message)
    {
        m_messageObject = a_message;
    }

    /**
     * Initialize.
     */
    public void Initialize(MailboxUI a_mailboxUI)
    {
        // Must be called before OnClick, SetTitle, OnLocaleChanged or any icon setter, since they
        // all dereference this reference.
        m_mailboxUI = a_mailboxUI;
    }

    /**
     * On click.
     */
    public void OnClick()
    {
        // Each click makes a new zoom object, and m_InstanceZoom holds only the most recent one.
        m_InstanceZoom = Instantiate(m_mailboxItemZoomPrefab) as MailboxItemZoom;
        m_InstanceZoom.Initialize(this, m_mailboxUI);
        m_mailboxUI.MailOpen = true;
    }

    /**
     * Collect item(s)
     */
    public void CollectItems()
    {
        // An item with no gift data grants nothing and skips the save below.
        if (m_mailboxGift != null)
        {
            // A non-empty SKU list wins, and m_giftType is then ignored.
            if (m_mailboxGift.m_skus.Count > 0)
            {
                foreach (ItemData item in m_mailboxGift.m_skus)
                {
                    float gemModifier = 1f;

                    if (CatsCurrencyHelper.IsIDGems(item.m_sku))
                    {
                        gemModifier = GlobalRules.Instance().m_salvageSettings.GetPlayerGemBoostUpgrade().UpgradeModifier;
                    }

                    // Rounds up after the boost. For example, quantity 10 with modifier 1.25 gives
                    // 12.5, which becomes 13.
                    int amount =  Mathf.CeilToInt(item.m_quanity * gemModifier);

                    CreateStoreItem(item.m_sku, amount);
                }
            }
            else
            {
                // With no SKUs, the gift type picks either a store SKU or a wallet or player-data
                // grant of m_amount.
                switch (m_mailboxGift.m_giftType)
                {
                    case Gift.COMPANION_TREAT:
                        CreateStoreItem("KI-CATS-COMMON-SNACK", m_mailboxGift.m_amount);
                        break;
                    case Gift.RARE_COMPANION_TREAT:
                        CreateStoreItem("KI-CATS-RARE-SNACK", m_mailboxGift.m_amount);
                        break;
                    case Gift.UNCOMMON_COMPANION_TREAT:
                        CreateStoreItem("KI-CATS-UNCOMMON-SNACK", m_mailboxGift.m_amount);
                        break;
                    case Gift.EPIC_COMPANION_TREAT:
                        CreateStoreItem("KI-CATS-EPIC-SNACK", m_mailboxGift.m_amount);
                        break;
                    case Gift.LEGENDARY_COMPANION_TREAT:
                        CreateStoreItem("KI-CATS-LEGENDARY-SNACK", m_mailboxGift.m_amount);
                        break;
                    case Gift.EGG_ITEM:
                        CreateStoreItem("KI-CATS-COMMON-EGG", m_mailboxGift.m_amount);
                        break;
                    case Gift.RARE_EGG_ITEM:
                        CreateStoreItem("KI-CATS-RARE-EGG", m_mailboxGift.m_amount);
                        break;

                    // Wallet grants are logged with the Gift ledger reason and a fixed details
                    // string.
                    case Gift.SPACE_BUCKS:
                        {
                            Accounting.PurchaseInfo purchaseInfo = CatsCurrencyHelper.CreatePurchaseInfo(Accounting.Ledger.Reason.Gift, null);
                            purchaseInfo.gameDetails = "Mailbox gift";
                            Wallet.Instance().SpaceBucks.Add(m_mailboxGift.m_amount, purchaseInfo);
                        }
                        break;
                    case Gift.SPACE_CRYSTALS:
                        {
                            Accounting.PurchaseInfo purchaseInfo = CatsCurrencyHelper.CreatePurchaseInfo(Accounting.Ledger.Reason.Gift, null);
                            purchaseInfo.gameDetails = "Mailbox gift";

                            // Gems get the same upgrade boost and round-up as the SKU path above.
                            int amount = Mathf.CeilToInt(m_mailboxGift.m_amount * GlobalRules.Instance().m_salvageSettings.GetPlayerGemBoostUpgrade().UpgradeModifier);
                            Wallet.Instance().SpaceGems.Add(amount, purchaseInfo);
                        }
                        break;
                    case Gift.PAW_COINS:
                        {
                            Accounting.PurchaseInfo purchaseInfo = CatsCurrencyHelper.CreatePurchaseInfo(Accounting.Ledger.Reason.Gift, null);
                            purchaseInfo.gameDetails = "Mailbox gift";
                            Wallet.Instance().PawCoins.Add(m_mailboxGift.m_amount, purchaseInfo);
                        }
                        break;
                    case Gift.SOCIAL_CURRENCY:
                        {
                            Accounting.PurchaseInfo purchaseInfo = CatsCurrencyHelper.CreatePurchaseInfo(Accounting.Ledger.Reason.Gift, null);
                            purchaseInfo.gameDetails = "Mailbox gift";
                            Wallet.Instance().Social.Add(m_mailboxGift.m_amount, purchaseInfo);
                        }
                        break;
                    // Beacons go through player data rather than the wallet.
                    case Gift.CLOAKED_BEACON:
                        {
                            PersistManager manager = PersistManager.Instance();
                            manager.GetPlayerData().AddCloakedBeacon(
                                EconomyEventTransactionType.Purchase,
                                EconomyEventReason.Gift,
                                m_mailboxGift.m_amount, 
                                BEACON_PREFAB_TID
                            );
                            
                        }
                        break;
                    case Gift.FUEL:
                        {
                            Accounting.PurchaseInfo purchaseInfo = CatsCurrencyHelper.CreatePurchaseInfo(Accounting.Ledger.Reason.Gift, null);
                            purchaseInfo.gameDetails = "Mailbox gift";
                            Wallet.Instance().Fuel.Add(m_mailboxGift.m_amount, purchaseInfo);
                        }
                        break;
                    case Gift.HEALTH_VIALS:
                        {
                            Accounting.PurchaseInfo purchaseInfo = CatsCurrencyHelper.CreatePurchaseInfo(Accounting.Ledger.Reason.Gift, null);
                            purchaseInfo.gameDetails = "Mailbox gift";
                            Wallet.Instance().HealthVials.Add(m_mailboxGift.m_amount, purchaseInfo);
                        }
                        break;
                    case Gift.ROCKET_BOOTS:
                        {
                            Accounting.PurchaseInfo purchaseInfo = CatsCurrencyHelper.CreatePurchaseInfo(Accounting.Ledger.Reason.Gift, null);
                            purchaseInfo.gameDetails = "Mailbox gift";
                            Wallet.Instance().RocketBoots.Add(m_mailboxGift.m_amount, purchaseInfo);
                        }
                        break;
                    // Gift.NONE and unmatched types grant nothing, but the save, log and reset
                    // below still run.
                    default:
                        break;
                }
            }

            // Flushes pending currency changes into the display, when one exists.
            if (CurrencyDisplayUI.Instance() != null)
            {
                CurrencyDisplayUI.Instance().ReleaseAllDeltas();
            }

            // Saves once, after all grants, so the whole batch is persisted together.
            PersistManager.Instance().SavePlayerData();

            // Logged before the reset so the granted amount still shows. On the SKU path this
            // amount is not what was granted.
            Logger.LogStatus("MailboxItem", string.Format("adding {0} {1} from the mail item", m_mailboxGift.m_amount, m_mailboxGift.m_giftType));
            // Only m_amount is reset. m_skus and m_giftType keep their values.
            m_mailboxGift.m_amount = 0;
        }
    }

    /// <summary>
    /// Looks up a store creator for the SKU and creates a_amt of it. An SKU with no creator is
    /// skipped with no log. The extra arguments are an empty string, the CSR ledger reason and the
    /// mailbox-gift details text.
    /// </summary>
    private void CreateStoreItem(string a_sku, int a_amt)
    {
        Store.Creator creator = Store.Manager.ItemFactory.GetCreator<Store.Creator>(a_sku);
        if (creator != null)
        {
            creator.Create(new Store.Creator.StoreCreateParams(a_amt, new object[]
                {
                    string.Empty,
                    Accounting.Ledger.Reason.CSR, "Mailbox gift"
                }));
        }
    }

    /// <summary>
    /// Creates the gift data on first use, then overwrites its type, amount and SKU list on every
    /// call.
    /// </summary>
    public void AttachGift(Gift a_giftType, int a_amount, List<ItemData> a_skus)
    {
        if(m_mailboxGift == null)
        {
            m_mailboxGift = new MailboxGiftData();
        }

        m_mailboxGift.m_giftType = a_giftType;
        m_mailboxGift.m_amount = a_amount;

        m_mailboxGift.SetSku(a_skus);
    }

    /**
     * Set key.
     */
    public void SetKey(string a_key)
    {
        // A null key is logged but still stored.
        if (a_key == null)
        {
            Logger.LogError( "MailboxItem", "Trying to set key to null!" );
        }

        m_key = a_key;
    }

    /**
     * Set title.
     */
    public void SetTitle(string a_title)
    {
        // Null becomes empty, so the StartsWith check below cannot throw.
        if (a_title == null)
        {
            a_title = string.Empty;
        }

        m_title = a_title;


        string title = m_title;

        // For a title of the keyword followed by "abc", senderName is "abc" and the shown title
        // becomes "abc " plus the localized suffix.
        if (title.StartsWith( m_mailboxUI.m_sendHeartsTitleKeyword ))
        {
            // Message title contains the keyword that indicates it is about social gifting
            // Part the title begins with the keyword and the rest of the title is the sender's name
            string senderName = title.Substring(m_mailboxUI.m_sendHeartsTitleKeyword.Length, title.Length - m_mailboxUI.m_sendHeartsTitleKeyword.Length);

            // The title of the Mail should say "Received Cat Heart from [the sender]"
            title = senderName + " " + m_mailboxUI.SocialGiftFriendTitleText.Text;
        }

        // The label can differ from m_title, which keeps the raw text.
        m_messageTitle.text = title;
    }

    /// <summary>
    /// Rebuilds the label from the stored raw title for the new locale, then passes the change on
    /// to the open zoom view, if there is one.
    /// </summary>
    public void OnLocaleChanged(CultureInfo a_cultureInfo, string a_isoCode)
    {
        // The localized mail title could change the message when it displays in the list
        if (m_messageTitle != null)
        {
            // Starts again from the raw m_title, so a previously built title is not prefixed
            // twice.
            string title = m_title;

            if (title.StartsWith(m_mailboxUI.m_sendHeartsTitleKeyword))
            {
                // Message title contains the keyword that indicates it is about social gifting
                // Part the title begins with the keyword and the rest of the title is the sender's name
                string senderName = title.Substring(m_mailboxUI.m_sendHeartsTitleKeyword.Length, title.Length - m_mailboxUI.m_sendHeartsTitleKeyword.Length);

                // Regenerates the localized suffix before it is read, so the new locale's text is
                // used.
                m_mailboxUI.SocialGiftFriendTitleText.GenerateText();
                Logger.LogStatus("MailboxItem", "Generating new SocialGiftFriendTitleText: " + m_mailboxUI.SocialGiftFriendTitleText.Text);

                // The title of the Mail should say "Received Cat Heart from [the sender]"
                title = senderName + " " + m_mailboxUI.SocialGiftFriendTitleText.Text;
            }

            m_messageTitle.text = title;
        }

        // The instance of its zoom-in version also should be re-localized
        if (m_InstanceZoom != null)
        {
            m_InstanceZoom.OnLocaleChanged(a_cultureInfo, a_isoCode);
        }
    }

    /**
     * Set how long to keep message.
     */
    public void SetTime(int a_time)
    {
        m_time = a_time;
    }

    /**
     * Set start time.
     */
    public void SetStartTime(double a_startTime)
    {
        m_startTime = a_startTime;
    }

    /**
     * Caculate days left.
     */
    public int CalculateAndSetDaysLeft()
    {
        // Days are counted up to and including the current partial day. With m_startTime 0, m_time
        // 3 and now at 100000, the end is 259200 and 159200 seconds remain. 159200 / 86400 is
        // 1.84, which floors to 1, plus 1 gives 2. Exactly at the end, the result is 1. After the
        // end, it is clamped to 0.
        int actualDays = 0;

        if (m_time > 0)
        {
            m_timeRemaining.text = string.Empty;

            double endTimeInUTC = m_startTime + (m_time * SECONDS_PER_DAY);
            double timeLeft = endTimeInUTC - TimeUtils.EpochSeconds();
            actualDays = (int)(Math.Floor((timeLeft / (60 * 60 * 24))) + 1);
            actualDays = Math.Max(0, actualDays);

            m_timeRemaining.text = actualDays.ToString();
        }
        else
        {
            // A zero or negative time hides the expiry anchor and returns m_time unchanged, which
            // may be negative. m_timeRemaining is left as it was.
            m_ExpiredTimeAnchor.SetActive(false);
            actualDays = m_time;
        }

        return actualDays;
    }

    /**
     * Set message.
     */
    public void SetMessage(string a_msg)
    {
        m_message = a_msg;
    }

    /* 
    * Set high priority.
    */
    public void SetHighPriority(bool a_high)
    {
        m_highPriority = a_high;
    }

    /// <summary>
    /// Checks the currency kinds in a fixed order and returns the matching global icon. Any other
    /// SKU falls back to the icon of its template asset, which may be null.
    /// </summary>
    private Sprite FindGiftIcon(string a_sku)
    {
        Sprite result = null;

        if (CatsCurrencyHelper.IsIDSpaceBucks(a_sku))
        {
            result = GlobalRules.Instance().m_SoftCurrencyIcon;
        }
        else if (CatsCurrencyHelper.IsIDGems(a_sku))
        {
            result = GlobalRules.Instance().m_HardCurrencyIcon;
        }
        else if (CatsCurrencyHelper.IsIDPawCoins(a_sku))
        {
            result = GlobalRules.Instance().m_PawCoinsIcon;
        }
        else if (CatsCurrencyHelper.IsIDWarCry(a_sku))
        {
            result = GlobalRules.Instance().m_WarCryIcon;
        }
        else if (CatsCurrencyHelper.IsIDFuel(a_sku))
        {
            result = GlobalRules.Instance().m_FuelCurrencyIcon;
        }
        else if (CatsCurrencyHelper.IsIDRocketBoots(a_sku))
        {
            result = GlobalRules.Instance().m_RocketBootsCurrencyIcon;
        }
        else if (CatsCurrencyHelper.IsIDHealthVial(a_sku))
        {
            result = GlobalRules.Instance().m_HealthVialCurrencyIcon;
        }
        else if (CatsCurrencyHelper.IsIDSocial(a_sku))
        {
            result = GlobalRules.Instance().m_SocialCurrencyIcon;
        }
        else
        {
            result = FindIcon(GameObjectTools.GetTemplateIDFromSKU(a_sku));
        }

        return result;
    }

    /// <summary>
    /// Picks the attachment icon for the row. With no gift data, or no sprite found, the image
    /// shows the default sprite, and the prefixed string is only kept in m_icon.
    /// </summary>
    public void SetIcon(string a_icon)
    {
        // All images that are passed in are assumed to need the ThreadedImage format.
        if (!string.IsNullOrEmpty(a_icon) && !a_icon.StartsWith("TID:"))
        {
            a_icon = "TID:" + a_icon;
        }

        Sprite giftIcon = null;

        // If there's an attachment, show it, otherwise show the thumbnail
        if (m_mailboxGift != null)
        {
            // Also caches the SKU icon in m_giftIcon. Gift-type icons are not cached there.
            if (m_mailboxGift.m_skus.Count > 0)
            {
                m_giftIcon = GetIconFromSKUs();

                giftIcon = m_giftIcon;
            }
            else
            {
                giftIcon = MailboxGift.GetIcon(m_mailboxGift.m_giftType);
            }
        }

        SetIcon(a_icon, giftIcon);
    }

    /**
     * Set icon.
     */
    public void SetIcon(string a_icon, KIWrapUser a_user)
    {
        // The sender's 100x100 image is used as soon as it is loaded. Otherwise a_icon is stored
        // without the "TID:" prefix, and OnImageLoaded finishes the job later. With a null user,
        // the row image is left unchanged.
        if (a_user != null)
        {
            m_senderUser = a_user;

            if (a_user.IsImageLoaded(100, 100))
            {
                SetIcon(a_icon, m_senderUser.image);
            }
            else
            {
                m_icon = a_icon;
                m_senderUser.LoadImage(100, 100, OnImageLoaded);
            }
        }

        // Refreshes m_giftIcon but does not put it on the row image.
        if (m_mailboxGift != null && m_mailboxGift.m_skus.Count > 0)
        {
            m_giftIcon = GetIconFromSKUs();
        }
    }

    /// <summary>
    /// One SKU gets its own icon, and more than one get MailboxUI's shared multiple-gift icon.
    /// Callers only reach this with at least one SKU.
    /// </summary>
    private Sprite GetIconFromSKUs()
    {
        Sprite sprite = null;

        if (m_mailboxGift.m_skus.Count == 1)
        {
            sprite = FindGiftIcon(m_mailboxGift.m_skus[0].m_sku);
        }
        else
        {
            sprite = m_mailboxUI.m_multipleGiftIcon;
        }

        return sprite;
    }

    /// <summary>
    /// Wraps the whole texture in a sprite pivoted at its bottom-left corner. A null texture leads
    /// to the default sprite.
    /// </summary>
    private void SetIcon(string a_icon, Texture2D a_texture)
    {
        Sprite sprite = null;

        if (a_texture != null)
        {
            sprite = Sprite.Create(a_texture, new Rect(0, 0, a_texture.width, a_texture.height), new Vector2(0, 0));
        }

        SetIcon(a_icon, sprite);
    }

    private void SetIcon(string a_icon, Sprite a_sprite)
    {
        m_icon = a_icon;

        if (a_sprite != null)
        {
            m_iconImage.sprite = a_sprite;
        }
        else
        {
            m_iconImage.sprite = m_mailboxUI.m_defaultSprite;
        }
    }

    /// <summary>
    /// Loads the template's asset through the cacher and reads the SKUIcon of its ResultObject. It
    /// returns null if the asset or that component is missing.
    /// </summary>
    private Sprite FindIcon(uint a_id)
    {
        Sprite sprite = null;

        GameObject result = AssetCacher.Instance().CacheAsset((int)a_id, 1, AssetCacher.FlushMethod.Remove);

        if (result != null)
        {
            ResultObject icon = result.GetComponent<ResultObject>();

            if (icon != null)
            {
                sprite = icon.SKUIcon;
            }
        }

        return sprite;
    }

    /// <summary>
    /// On failure, goes back through the string setter, which shows the attachment icon or the
    /// default sprite.
    /// </summary>
    private void OnImageLoaded(bool a_success)
    {
        if (a_success)
        {
            SetIcon(m_icon, m_senderUser.image);
        }
        else
        {
            SetIcon(m_icon);
        }
    }

    /**
     * Set sender.
     */
    public void SetSender(string a_sender)
    {
        m_sender = a_sender;
    }

    /**
     * Set category.
     */
    public void SetCategory(string a_category)
    {
        // Null becomes empty, so the promo check works on a value and m_category is never null.
        if (a_category == null)
        {
            a_category = string.Empty;
        }

        m_category = a_category;
        m_isPromoCode = IsPromoCodeTest(m_category);
        if (m_isPromoCode)
        {
            // Parses the body set earlier by SetMessage(string). m_message must already be
            // non-null here, because ParseURL calls StartsWith on it.
            ParseURL(m_message);
        }
    }

    /// <summary>
    /// check a_category is a promo code test or not
    /// </summary>
    public static bool IsPromoCodeTest(string a_category)
    {
        // Ordinal case-insensitive compare, so "PromoCode" matches. Null gives false.
        return PROMO_CODE.Equals(a_category, StringComparison.OrdinalIgnoreCase);
    }

    /**
     * Mark as read.
     */
    public void MarkRead()
    {
        // Sets the private m_read flag only. The public m_unread field is not touched.
        m_read = true;
    }

    /**
     * mark as unread
     */
    public void MarkUnread()
    {
        m_read = false;
    }

    /**
     * Whether is read.
     */
    public bool IsRead()
    {
        return m_read;
    }

    /**
     * Returns if item has attachment.
     */
    public bool HasAttachment()
    {
        if ( m_mailboxGift == null )
        {
            return false;
        }

        // Counts as an attachment if there are SKUs or a non-NONE type, whatever m_amount is. So a
        // collected gift still counts.
        return m_mailboxGift.m_skus.Count>0 || m_mailboxGift.m_giftType != Gift.NONE;

    }

    /// <summary>
    /// Parse a_url to extract the link and its message
    /// </summary>
    public void ParseURL(string a_url)
    {
        // Expects the form "[url=L]T[/url]", which gives m_link "L" and m_message "T". The input
        // must contain a ']' and a "[/url]", or IndexOf returns -1 and Substring throws. Other
        // input is only logged, and m_urlData is left unchanged.
        if(a_url.StartsWith("[url="))
        {
            a_url = a_url.Substring(5, a_url.Length - 5);

            // The first ']' ends the link, so a link that contains ']' gets cut short there.
            int index=a_url.IndexOf(']', 0);

            m_urlData.m_link=a_url.Substring(0, index);

            a_url = a_url.Substring(index + 1, a_url.Length - (index + 1));

            // This index is counted within the text after the ']'.
            int endIndex=a_url.IndexOf("[/url]");

            m_urlData.m_message = a_url.Substring(0, endIndex);
        }
        else
        {
            Logger.LogError("MailboxItem","URL does not start with [url=");
        }
    }

    /**
     * Url data.
     */
    public struct URLData
    {
        /// <summary>
        /// Both fields stay null until ParseURL succeeds.
        /// </summary>
        public string m_link;
        public string m_message;
    }
}
