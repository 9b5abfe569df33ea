/*
 * Sends the game's analytics events through the platform Analytics singleton. Each public method
 * flattens game objects into a positional LogEvent call under a fixed event name. The nested data
 * classes gather state over time for later reporting. A map's aggregate is stored on the persisted
 * player data and collects start time, character levels, rewards and frame-accumulated play time
 * until OnMapOver, after which MapAggregate sends it. Each combat aggregate takes its map's
 * instance ID when it is built, and static counters number the combats within that map. The
 * invasion methods read only fields they have checked, and return early without sending when a
 * check fails.
 */
using UnityEngine;

using CatsAchievement = ConstantsAndTypes.CatsAchievement.Achievement;
using CatsAchievementManager = ConstantsAndTypes.CatsAchievement.AchievementManager;
using ConstantsAndTypes.CatsQuestActionGroup;
using System.Collections.Generic;
using ConstantsAndTypes.CatsCounter;
using ConstantsAndTypes.CatsSpaceCatsData;
using ConstantsAndTypes.CatsIAP;
using System;
using ConstantsAndTypes.CatsEncounter;
using ConstantsAndTypes.CatsQuest;

using Accounting;
using Platform.Analytics;
using Heroes;
using ConstantsAndTypes.CatsHeroes;
using FlatBuffers;
using System.Text;

public class SpaceCatsAnalytics : MonoBehaviour{
    /// <summary>
    /// Tick count of the Unix epoch in UTC. Subtracting it from DateTime.UtcNow.Ticks gives the
    /// time since the epoch, which is how the combat data measures its start and end in
    /// milliseconds.
    /// </summary>
    private static readonly long BASE_DATE;

    static SpaceCatsAnalytics()
    {
        System.DateTime baseDate = new System.DateTime(1970, 1, 1, 0, 0, 0, 0, DateTimeKind.Utc);
        BASE_DATE = baseDate.Ticks;
    }

    public static SpaceCatsAnalytics Instance
    {
        get { return Singleton<SpaceCatsAnalytics>.Instance(); }
    }


    // ************************************ Analytics V 2.0 Variables ************************************

	public MapAggregateAnalyticsData MapAggregateData
	{
		// The value is stored on the player's encounter map, so it is saved and loaded with the
		// player data. The getter dereferences each link in the chain, so callers can check
		// IsMapAggregateDataNull first.
		set{ PersistManager.Instance().GetPlayerData().m_pEncounterMap.m_analyticsData = value; }
		get{ return PersistManager.Instance().GetPlayerData().m_pEncounterMap.m_analyticsData; }
	}

	public CombatAggregateAnalyticsData CombatAggregateData
	{
		// A plain auto-property on the singleton, unlike MapAggregateData, so it is not kept in
		// the player data.
		set; get;
	}

    // ----------- Methods -----------

    /// <summary>
    /// Raises the login event. Call after login and initial download of data
    /// </summary>
	public void OnLogin ()
	{
        LogStatus("Starting Analytics");
        // Passes the value from GlobalMethods.GetCID() to the platform analytics Init.
        Singleton<global::Platform.Analytics.Analytics>.Instance().Init(GlobalMethods.GetCID());
    }

    /// <summary>
    /// Log a map aggregate e.g. from the map ending in victory or defeat.   
    /// </summary>
    /// <param name="a_data"></param>
	public void MapAggregate( MapAggregateAnalyticsData a_data )
	{
        LogStatus("MapAggregate");
        // Mathf.Max(0, ...) clamps the numeric fields, so an Outcome of -1 is sent as 0. IDs,
        // times and the reward string pass through unchanged. The reward string comes from
        // GetRewardString and starts with the victory screen seed.
        Singleton<global::Platform.Analytics.Analytics>.Instance().LogEvent( 
            "MAP_AGGREGATE_V2", a_data.EncounterMapTemplateID, a_data.MapInstanceID, a_data.LocalStartTime, 
            a_data.LocalEndTime, a_data.MapDurationSeconds, Mathf.Max(0,a_data.Outcome), 
            Mathf.Max(0,a_data.LootContainersAcquiredCount), a_data.GetRewardString(), Mathf.Max(0,a_data.RemainingTimeOnMapTimer),
            Mathf.Max(0,a_data.SpaceCatsLevel), a_data.SlotOneCompanionTemplateID, Mathf.Max(0,a_data.SlotOneCompanionLevel), 
            a_data.SlotTwoCompanionTemplateID, Mathf.Max(0,a_data.SlotTwoCompanionLevel), 
            a_data.InvasionGUID);
	}

	public void CombatAggregate( CombatAggregateAnalyticsData a_data )
	{
		LogStatus( "CombatAggregate" );
		// LeaveReason is sent as its integer enum value. Duration and leave reason keep their
		// defaults unless OnEncounterOver ran first.
		Singleton<global::Platform.Analytics.Analytics>.Instance().LogEvent(
            "COMBAT_AGGREGATE_V2", a_data.MapInstanceID, a_data.LocalStartTime, a_data.CombatDurationSeconds, a_data.Rounds, 
            (int)a_data.LeaveReason, a_data.Rescues, a_data.CombatOrderingNumberForMapInstance, a_data.EncounterTemplateID);
	}
	
	public void UpgradeEvent(int a_templateID, UpgradeEventType a_eventType, int a_newLevelOfWhatever)
	{
		LogStatus("UpgradeEvent");
		// A zero template ID is only logged. The event is still sent with 0.
		if (a_templateID == 0)
		{
			Platform.Logging.Logger.LogError( "SpaceCatAnalytics", "UpgradeEvent: tid supplied is invalid");
		}

		string typeStr = "Unknown";
		// Enum values without a case are sent as "Unknown" and an error is logged, so a new
		// UpgradeEventType still produces an event.
		switch (a_eventType)
		{
			case UpgradeEventType.Level: typeStr = "Level"; break;
			case UpgradeEventType.Evolution: typeStr = "Evolution"; break;
			case UpgradeEventType.Ability: typeStr = "Ability"; break;
            default: Platform.Logging.Logger.LogError( "SpaceCatAnalytics", "UpgradeEvent: no defined conversion to string from upgrade type enum " + a_eventType.ToString() ); break;
		}		
		Singleton<global::Platform.Analytics.Analytics>.Instance().LogEvent("UPGRADE_EVENTS", a_templateID, typeStr, a_newLevelOfWhatever);
	}
	
	public void QuestCompleteEvent()
	{
		LogStatus("QuestCompleteEvent");
        Singleton<global::Platform.Analytics.Analytics>.Instance().LogEvent("QUEST_COMPLETED_EVENT");
	}
    
    // This function encapsulates the old pre non-generic accounting/spacecatsdata system 
    // argument husk to event log system.
    public void EconomyEvent( string a_currencyId, int a_deltaCurrencyAmount,  int a_newTotalCurrency,  
                              int a_itemTemplateID, EconomyEventReason a_reason, int a_deltaQuantityOfNewItem, 
                              int a_playersCurrentLevel, EconomyEventTransactionType a_transactionType, string a_gameDetail = "")
	{
		LogStatus("EconomyEvent");
		// The currency ID string is converted to an ETL currency type for the first field and also
		// sent raw near the end. The (string) casts rely on explicit conversions defined on
		// EconomyEventReason and EconomyEventTransactionType. The (uint) cast reinterprets a
		// negative template ID, so -1 goes out as 4294967295. The empty string fills the slot
		// between transaction type and currency ID.
		Singleton<global::Platform.Analytics.Analytics>.Instance().LogEvent("ECONOMY_EVENTS", 
            (int)(CatsCurrencyHelper.ToETLCurrencyType(a_currencyId)),  a_deltaCurrencyAmount,  a_newTotalCurrency,  
            (uint)a_itemTemplateID, (string)a_reason, a_deltaQuantityOfNewItem, 
            a_playersCurrentLevel, (string)a_transactionType, string.Empty, a_currencyId, a_gameDetail );
	}

    // NEW EconomyEvent overload to encorporate the new accounting and currency handling
    public void EconomyEvent(CatsCurrency a_currency, int a_deltaCurrencyAmount, int a_newTotalCurrency,
                              int a_itemTemplateID, EconomyEventReason a_reason, int a_deltaQuantityOfNewItem,
                              int a_playersCurrentLevel, EconomyEventTransactionType a_transactionType, string a_gameDetail = "")
    {
        LogStatus("EconomyEvent");
        // Sends the same ECONOMY_EVENTS layout as the string overload. The ETL type comes from the
        // CatsCurrency object, and the raw ID is taken from its AccountingCurrency.
        Singleton<global::Platform.Analytics.Analytics>.Instance().LogEvent("ECONOMY_EVENTS",
            (int)(CatsCurrencyHelper.ToETLCurrencyType(a_currency)), a_deltaCurrencyAmount, a_newTotalCurrency,
            (uint)a_itemTemplateID, (string)a_reason, a_deltaQuantityOfNewItem,
            a_playersCurrentLevel, (string)a_transactionType, string.Empty, a_currency.AccountingCurrency.ID, a_gameDetail);
    }

    // NEW CurrencyAdj event backed by new accounting and currency handling
    public void CurrencyEconomyEvent(Accounting.Currency a_currency, decimal a_change, PurchaseInfo a_purchaseInfo, 
                                        int a_playersCurrentLevel = -1, string a_gameDetail = "" )
    {
        // Runs first, so each call sends CURRENCYADJ_V2 and then ECONOMY_EVENTS with the same
        // field values.
        CurrencyAdj_V2(a_currency, a_change, a_purchaseInfo, a_playersCurrentLevel, a_gameDetail);


        LogStatus("CurrencyEconomyEvent");

        // The decimal change and balance are cast to int, which truncates toward zero: 2.7 becomes
        // 2 and -2.7 becomes -2. The ledger reason is sent as the short code from
        // AccountingReasonToString.
        Singleton<global::Platform.Analytics.Analytics>.Instance().LogEvent("ECONOMY_EVENTS",
            (int)a_currency.Type, (int)a_change, (int)a_currency.Balance, a_purchaseInfo.templateId, 
            AccountingReasonToString(a_purchaseInfo.reason), a_purchaseInfo.quantity, a_playersCurrentLevel, a_purchaseInfo.transactionType, 
            string.Empty, a_currency.ID, a_gameDetail);
    }

    // ************************************ Analytics V 2.0 Events ************************************

    // NEW CurrencyAdj event backed by new accounting and currency handling
    private void CurrencyAdj_V2(Accounting.Currency a_currency, decimal a_change, PurchaseInfo a_purchaseInfo,
                                    int a_playersCurrentLevel = -1, string a_gameDetail = "")
    {
        LogStatus("CurrencyAdjust_V2");

        // A null currency or purchase info is logged, and this event is not sent.
        if (a_currency == null || a_purchaseInfo == null)
        {
            Platform.Logging.Logger.LogError("SpaceCatsAnalytics", "Currency or PurchaseInfo is null");
            return;
        }

        Singleton<global::Platform.Analytics.Analytics>.Instance().LogEvent("CURRENCYADJ_V2",
            (int)a_currency.Type, (int)a_change, (int)a_currency.Balance, a_purchaseInfo.templateId,
            AccountingReasonToString(a_purchaseInfo.reason), a_purchaseInfo.quantity, a_playersCurrentLevel, a_purchaseInfo.transactionType,
            string.Empty, a_currency.ID, a_gameDetail);
    }

    private static string AccountingReasonToString(Accounting.Ledger.Reason a_reason)
    {
        // Maps each ledger reason to the short code sent in the reason field, for example Purchase
        // to "pur" and Consume to "cons".
        switch (a_reason)
        {
            case Accounting.Ledger.Reason.AdOffer: return "Ad";
            case Accounting.Ledger.Reason.Consume: return "cons";
            case Accounting.Ledger.Reason.CSR: return "csr";
            case Accounting.Ledger.Reason.Default: return "def";
            case Accounting.Ledger.Reason.Gift: return "gift";
            case Accounting.Ledger.Reason.Other: return "other";
            case Accounting.Ledger.Reason.Purchase: return "pur";
            case Accounting.Ledger.Reason.Refund: return "refund";
            case Accounting.Ledger.Reason.Reward: return "reward";
            case Accounting.Ledger.Reason.Convert: return "convert";
            case Accounting.Ledger.Reason.Unknown: return "unk";
            // A reason without a case is logged and sent as its enum name. An undefined numeric
            // value prints as its number.
            default: LogError("Unknown ledger reason: " + a_reason.ToString() + ", converting enum value to string");
                     return a_reason.ToString();
        }
    }

    /// <summary>
    /// Log a status message.
    /// </summary>
    private static void LogStatus( string a_msg )
	{
		// Static, so the nested data classes can log through SpaceCatsAnalytics.LogStatus. Every
		// message gets the same tag and prefix.
		Platform.Logging.Logger.LogStatus( "SpaceCatsAnalytics", "Spacecats Analytics log: " + a_msg );
	}
	
	/// <summary>
	/// Log an error message.
	/// </summary>
	private static void LogError( string a_msg )
	{
		Platform.Logging.Logger.LogError( "SpaceCatsAnalytics", "Spacecats Analytics log: " + a_msg );
	}

    public bool IsMapAggregateDataNull()
    {
        // The || chain short-circuits from the left. It stops at the first missing link and
        // returns true, and it also returns true while PersistManager is not yet initialized. A
        // false result means the MapAggregateData getter can read the value.
        return (PersistManager.Instance() == null ||
            !PersistManager.Instance().IsInitialized ||
            PersistManager.Instance().GetPlayerData() == null ||
            PersistManager.Instance().GetPlayerData().m_pEncounterMap == null ||
            PersistManager.Instance().GetPlayerData().m_pEncounterMap.m_analyticsData == null);
    }

    public void InvasionSession(InvasionInstance a_invasion, CatsData.InvasionSessionBattleData a_battleSession)
    {
        // Each guard returns silently, so an incomplete invasion, session or local user sends
        // nothing.
        if (a_invasion == null || !a_invasion.HasInstanceData)
        {
            return;
        }

        if (a_battleSession == null)
        {
            return;
        }

        KIWrapLocalUser localUser = null;
        localUser = Social.localUser as KIWrapLocalUser;

        if (localUser == null || localUser.playerHandle == null)
        {
            return;
        }

        // Ensures m_sessionPoints has at least one entry, so the Count - 1 index in the event
        // below is valid.
        if (a_invasion.MyParticipantData == null || a_invasion.MyParticipantData.m_sessionPoints == null || a_invasion.MyParticipantData.m_sessionPoints.Count == 0)
        {
            return;
        }

        TimeSpan diffTime = a_invasion.InstanceData.EventStartTime - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        // The start time is the number of milliseconds since the Unix epoch, formatted with no
        // decimals. An event starting 1.5 seconds after the epoch is sent as "1500".
        string eventStartTime = diffTime.TotalMilliseconds.ToString("F0");
        bool isComplete = false;

        using (var mobEnumerator = a_battleSession.m_sessionMobData.GetEnumerator())
        {
            // The session counts as complete if any mob fought in it is recorded in the invasion's
            // battle data as killed by the local player's handle. A mob with no battle data is
            // skipped.
            while (mobEnumerator.MoveNext())
            {
                var currentMob = mobEnumerator.Current;
                var mobData = a_invasion.GetMobBattleDataForID(currentMob.m_uniqueId);
                if (mobData != null && mobData.m_killedByHandleId == localUser.playerHandle.handleID)
                {
                    isComplete = true;
                }
            }
        }

        LogStatus("Logging INVASIONSESSION message");
        // Sends the latest session's points and the participant's running total.
        Singleton<global::Platform.Analytics.Analytics>.Instance().LogEvent("INVASIONSESSION", eventStartTime,
            a_invasion.InvasionRef.m_invasionID.ToString(),
            a_invasion.MyParticipantData.m_sessionPoints[a_invasion.MyParticipantData.m_sessionPoints.Count - 1],
            a_invasion.MyParticipantData.TotalPoints, isComplete ? 1 : 0);
    }

    public void InvasionCompleted(InvasionInstance a_invasion)
    {
        // Only the invasion owner's client sends this event, so each invasion is reported once
        // from its owner.
        if (a_invasion == null || !a_invasion.IsOwner)
        {
            LogStatus("user is not the owner of the invasion. not transmitting analytics");
            return;
        }

        if (!a_invasion.HasInstanceData || a_invasion.InvasionRef == null || a_invasion.InstanceData.m_rewardData == null || a_invasion.InstanceData.m_inviteData == null)
        {
            LogError("InvasionComplete - Fail with Invalid Data - " + a_invasion);
            return;
        }

        KIWrapLocalUser localUser = null;
        localUser = Social.localUser as KIWrapLocalUser;

        if (localUser == null || localUser.playerHandle == null)
        {
            LogStatus("LocalUser is null");
            return;
        }

        TimeSpan diffTime = a_invasion.InstanceData.EventStartTime - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        string eventStartTime = diffTime.TotalMilliseconds.ToString("F0");

        // Game stats
        int kiFriendsInvited = 0;
        int fbFriendsInvited = 0;
        int recFriendsInvited = 0;

        // participant#,participant#’s handle Number(64 bit), participant#’s KI player ID, total points, time since invasion creation
        // Info to gather: Total invited friends, unique id, handle number, player id, total points
        for (int i = 0; i < a_invasion.InstanceData.m_participants.CountOrZero(); i++)
        {
            CatsData.InvasionParticipantData p = a_invasion.InstanceData.m_participants[i];

            // Participants other than the local player are counted by how they were invited. Each
            // is counted in the first list that contains them, checked in the order KI friends,
            // Facebook friends, then recommended friends. Participants found in no list are not
            // counted.
            if (p != null && p.m_userHandleID != localUser.playerHandle.handleID)
            {
                if (a_invasion.InstanceData.m_inviteData.m_kiFriendsInvited.Contains(p.m_userHandleID))
                {
                    kiFriendsInvited++;
                }
                else if (a_invasion.InstanceData.m_inviteData.m_facebookFriendsInvited.Contains(p.m_userHandleID))
                {
                    fbFriendsInvited++;
                }
                else if (a_invasion.InstanceData.m_inviteData.m_recFriendsInvited.Contains(p.m_userHandleID))
                {
                    recFriendsInvited++;
                }
            }
        }

        // Check if everyone finished
        int completed = 1;
        int numRemaining = 0;
        foreach (var mobData in a_invasion.InstanceData.m_battleData.m_mobData)
        {
            if (String.IsNullOrEmpty(mobData.m_killedByHandleId))
            {
                numRemaining ++;
                completed = 0;
            }
        }

        // Send analytics
        LogStatus("Logging INVASIONCOMPLETE message");
        // Missing reward winners are sent as empty strings instead of null.
        string highestTotalPlayer = a_invasion.InstanceData.m_rewardData.m_handleIDHighestTotalScore.IsNullOrEmpty() ? String.Empty : a_invasion.InstanceData.m_rewardData.m_handleIDHighestTotalScore;
        string finalKillPlayer = a_invasion.InstanceData.m_rewardData.m_handleIDFinalHit.IsNullOrEmpty() ? String.Empty : a_invasion.InstanceData.m_rewardData.m_handleIDFinalHit;
        string bestSessionPlayer = a_invasion.InstanceData.m_rewardData.m_handleIDBestSingleScore.IsNullOrEmpty() ? String.Empty : a_invasion.InstanceData.m_rewardData.m_handleIDBestSingleScore;

        // Each invite list's size is sent next to how many of those invitees actually took part,
        // so the two can be compared. numRemaining fills two consecutive fields.
        Singleton<global::Platform.Analytics.Analytics>.Instance().LogEvent("INVASIONCOMPLETE",
            eventStartTime, 
            a_invasion.InvasionRef.m_ownerHandleID, 
            a_invasion.InvasionRef.m_invasionID.ToString(),
            a_invasion.InstanceData.m_battleData.m_invasionTID,
            a_invasion.InstanceData.m_inviteData.m_kiFriendsInvited.CountOrZero(),
            a_invasion.InstanceData.m_inviteData.m_facebookFriendsInvited.CountOrZero(),
            a_invasion.InstanceData.m_inviteData.m_recFriendsInvited.CountOrZero(),
            kiFriendsInvited, fbFriendsInvited, recFriendsInvited,
            completed, highestTotalPlayer, finalKillPlayer, bestSessionPlayer, numRemaining,
            numRemaining, a_invasion.InstanceData.m_warcryUsageCount);

    }

    public void InvasionInviteSent(CatsData.InvasionReferenceData a_invasion, KIWrapUser a_toUser)
    {
        // A null invasion reference stops the event. The message logged is the owner message used
        // in InvasionCompleted.
        if (a_invasion == null)
        {
            LogStatus("user is not the owner of the invasion. not transmitting analytics");
            return;
        }

        if (a_toUser == null)
        {
            LogStatus("no user passed in returning");
            return;
        }

        KIWrapLocalUser localUser = null;
        localUser = Social.localUser as KIWrapLocalUser;

        if (localUser == null || localUser.playerHandle == null)
        {
            LogStatus("LocalUser is null");
            return;
        }

        // Unlike the other invasion events, the timestamp comes from the server clock at send
        // time, not from the invasion's start. It is in epoch milliseconds with no decimals.
        TimeSpan diffTime = CGSServerTime.Instance.GetServerTime() - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        string eventStartTime = diffTime.TotalMilliseconds.ToString("F0");

        LogStatus("Logging INVASIONINVITE message");
        // Sends the sender's user name, the invasion ID, and the recipient's user name and handle
        // ID. The recipient's playerHandle is not null-checked.
        Singleton<global::Platform.Analytics.Analytics>.Instance().LogEvent("INVASIONINVITE", eventStartTime, localUser.playerHandle.userName,
            a_invasion.m_invasionID.ToString(), a_toUser.playerHandle.userName, a_toUser.playerHandle.handleID);

    }    

    // ************************************ Analytics V 2.0 Event Structures ************************************

    public class AnalyticsParticipantData : EventData
    {
        /// <summary>
        /// Groups one economy transaction's context: ledger reason, reference number, generating
        /// template ID, item type, and the economy reason and transaction type. The constructor
        /// only assigns the arguments to the matching properties.
        /// </summary>
        public AnalyticsParticipantData(int a_generatingTID, string a_transactionRefNum, Accounting.Ledger.Reason a_ledgerReason, 
                                        CatsItemType a_itemType, EconomyEventReason a_reason, 
                                        EconomyEventTransactionType a_transactionType, string a_gameDetails = "")
        { 
            Reason = a_reason; 
            TransactionType = a_transactionType; 
            GameDetail = a_gameDetails; 
            LedgerReason = a_ledgerReason;
            TransactionRefNum = a_transactionRefNum;
            GeneratingTID = a_generatingTID;
            ItemType = a_itemType;
        }

        public EconomyEventReason Reason { get; set; }
        public EconomyEventTransactionType TransactionType { get; set; }
        public string GameDetail { get; set; }
        public Accounting.Ledger.Reason LedgerReason { get; set; }
        public string TransactionRefNum { get; set; }
        public int GeneratingTID { get; set; }
        public CatsItemType ItemType { get; set; }
    }

    // ---------- Combat Aggregate Data --------------
    public class CombatAggregateAnalyticsData
    {
        /// <summary>
        /// Shared by every instance, so numbering continues across combat objects within the same
        /// map. Statics reset when the process restarts, so a resumed map numbers its combats from
        /// 0 again.
        /// </summary>
        private static int m_lastMapInstanceID = 0;
        private static int m_combatSequenceNumber = 0;
        /// <summary>
        /// Milliseconds since the epoch when the object was built. OnEncounterOver subtracts it to
        /// get the duration.
        /// </summary>
        private double m_startTimeMs;

        public int MapInstanceID { get; private set; }
        public int CombatOrderingNumberForMapInstance { get; set; }
        public int EncounterTemplateID { get; private set; }
        public System.DateTime LocalStartTime { get; private set; }		
        public int CombatDurationSeconds { get; private set; }
        public BattleLeaveReason LeaveReason { get; private set; }
        public int Rounds { get; set; }
        public int Rescues { get; set; }

        public CombatAggregateAnalyticsData( MapAggregateAnalyticsData a_parentMapData, Encounter a_encounter )
        {
            var now = System.DateTime.UtcNow;
            var span = new System.TimeSpan(now.Ticks - BASE_DATE);
            m_startTimeMs = span.TotalMilliseconds;

            LocalStartTime = now;
            // a_encounter and a_parentMapData must not be null. The parent map's instance ID links
            // this combat to its map aggregate.
            EncounterTemplateID = a_encounter.GetComponent<TemplateID>();
            MapInstanceID = a_parentMapData.MapInstanceID;
            
            // Consecutive combats on the same map are numbered 0, 1, 2, and a combat on a
            // different map resets the number to 0. For example, for map 42 after map 7 the first
            // combat gets 0 and the second gets 1. Returning to map 7 afterwards starts at 0
            // again. Because the last ID starts at 0, a map whose instance ID is 0 numbers its
            // first combat 1.
            if (m_lastMapInstanceID == MapInstanceID)
            {
                m_combatSequenceNumber++;
            }
            else
            {
                m_lastMapInstanceID = MapInstanceID;
                m_combatSequenceNumber = 0;
            }
            CombatOrderingNumberForMapInstance = m_combatSequenceNumber;
        }

        public void OnEncounterOver( BattleLeaveReason a_leaveReason )
        {
            var now = System.DateTime.UtcNow;
            var span = new System.TimeSpan(now.Ticks - BASE_DATE);
            double curTimeMs = span.TotalMilliseconds;

            // The whole-second duration truncates. A start at 1,000,000 ms and an end at 1,065,400
            // ms gives (65,400 / 1000) cast to int, which is 65.
            CombatDurationSeconds = (int)((curTimeMs - m_startTimeMs) / 1000.0);
            LeaveReason = a_leaveReason;
        }
    }
    
    // ---------- Map Aggregate Data --------------
    [PropertyFlags( PropertyFlags.PF_SAVE )]
    [System.Serializable]
    public class MapAggregateAnalyticsData
	{
		/// <summary>
		/// Marked for saving and serializable, so a map in progress keeps its instance ID, start
		/// time and counters when the player data is saved and reloaded.
		/// </summary>
		public int MapInstanceID { get;	private set; }
		public int EncounterMapTemplateID { get; private set; }
        public System.DateTime LocalStartTime { get; private set; }
		public System.DateTime LocalEndTime { get; private set; }
		public int SpaceCatsLevel { get; private set; }
		public int SlotOneCompanionTemplateID { get; private set; }
		public int SlotOneCompanionLevel { get; private set; }
		public int SlotTwoCompanionTemplateID { get; private set; }
		public int SlotTwoCompanionLevel { get; private set; }
		public int Outcome { get; private set; }
        public int MapDurationSeconds { get; private set; }
		public int RemainingTimeOnMapTimer { get; set; }
        public int VictoryScreenSeed { get; set; } 
		public int LootContainersAcquiredCount { get; set; }
        public string InvasionGUID { get; set; }
        private float m_mapTickTime = 0.0f;

        // Reward lookup table for our fancy formated analytics char name to count
        private Dictionary<string, int> m_rewardTracking = new Dictionary<string, int>();

		public void OnMapStart( EncounterMap.Map a_encounterMap ) 
		{
            // A non-zero ID means the object came from saved data, so it is kept. That way,
            // combats and the map aggregate from the same run share one ID.
            if (this.MapInstanceID == 0)
            {
                this.MapInstanceID = tid.GenerateTemplateID();
            }
            else
            {
                SpaceCatsAnalytics.LogStatus("OnMapStart: reusing previous map id of " + this.MapInstanceID + ". Likely due to reloading saved data");
            }

			var now = System.DateTime.UtcNow;
            this.LocalStartTime = now;
			// Resets the play timer and duration, but not the reward totals, companion data,
			// outcome or loot count.
			m_mapTickTime = 0f;
            this.MapDurationSeconds = 0;
			this.EncounterMapTemplateID = a_encounterMap.GetComponent<TemplateID>();
		}
		
		public void SetCharacterData(Character a_spaceCat, Character a_comp1, Character a_comp2)
		{
			// a_spaceCat must not be null. A null companion leaves that slot's previous values,
			// which are 0 on a new object.
			SpaceCatsLevel = a_spaceCat.m_pLevel.LevelVal;

			if (a_comp1 != null)
			{
                SlotOneCompanionTemplateID = a_comp1.GetComponent<TemplateID>();
				SlotOneCompanionLevel = a_comp1.m_pLevel.LevelVal;
			}

			if (a_comp2 != null)
			{
				SlotTwoCompanionTemplateID = a_comp2.GetComponent<TemplateID>();
				SlotTwoCompanionLevel = a_comp2.m_pLevel.LevelVal;
			}
		}

        // Loop through all rewards and append them to the collector 
        public void AppendRewardInfo(RewardData a_rewardData)
        {
            if (a_rewardData != null)
            {
                for (int i = 0; i < a_rewardData.m_rewards.Count; ++i)
                {
                    string rewardName = a_rewardData.m_rewards[i].m_result.GetAnalyticsName();
                    int rewardCount = a_rewardData.m_rewards[i].m_quantity;

                    // Quantities add up per analytics name. A reward of gold 5 followed by gold 3
                    // leaves gold at 8.
                    if (!m_rewardTracking.ContainsKey(rewardName))
                    {
                        m_rewardTracking.Add(rewardName, rewardCount);
                    }
                    else
                    {
                        m_rewardTracking[rewardName] += rewardCount;
                    }

                    SpaceCatsAnalytics.LogStatus("Added reward to analytic tracking: [" +
                        a_rewardData.m_rewards[i].m_result.GetAnalyticsName() + ":" +
                        a_rewardData.m_rewards[i].m_quantity + "]");
                }
            }
        }

        // Formats all the reward types in a given run to a nice string for storage / MapAggregate
        public string GetRewardString()
        {
            StringBuilder sb = new StringBuilder();
            // Produces a string like "seed:12,gold:8,gem:1". The seed always comes first, followed
            // by the entries in the dictionary's enumeration order, which is not specified. With
            // no rewards, the result is only "seed:N".
            sb.Append("seed:" + VictoryScreenSeed);
            foreach (KeyValuePair<string, int> entry in m_rewardTracking)
            {
                sb.Append("," + entry.Key + ":" + entry.Value);
            }

            return sb.ToString();
        }

		public void OnMapOver( BattleLeaveReason a_leaveReason ) 
		{
			var now = System.DateTime.UtcNow;
			this.LocalEndTime = now;
			// The duration is the frame time added up by MapTimeTick, rounded to whole seconds, so
			// 65.4 becomes 65. Time when MapTimeTick isn't called does not count, unlike the end
			// timestamp, which uses the wall clock.
			this.MapDurationSeconds = Mathf.RoundToInt(m_mapTickTime);
            // The leave reason enum is stored as an int, and MapAggregate sends it as the outcome
            // after clamping negatives to 0.
            this.Outcome = (int)a_leaveReason;
        }
		
		/// <summary>
		/// Adds the frame's delta time to the map play time.
		/// </summary>
		public void MapTimeTick()
		{
			// Must be called once per frame while the map is played. Time.deltaTime is scaled by
			// Time.timeScale, so a paused game with timeScale 0 adds nothing.
			m_mapTickTime += Time.deltaTime;
		}
	}
}
