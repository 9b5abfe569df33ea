/*
 * Grants the player one companion built from a prefab template ID, saves the player data, records
 * the grant in the event's reward data and spawns the companion into battle. RunResult copies the
 * prefab's CompanionCharacter stats into a persisted companion record. It then passes that same
 * record to the spawn helper, together with the configured spawn point and starting animation
 * trigger. The IRewardResult getters read the icon, name and description from the prefab's
 * Character component so reward screens can show the grant. A template ID of 0 makes those three
 * getters return null.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[PropertyFlags (PropertyFlags.PF_SAVE)]
public class AddAndSpawnCompanionResult : Result, IRewardResult
{
	[TemplateIDField( typeof( GameObject ), "Companion", "Companion.", new System.Type[] { } )]
	public int	m_CompanionTID;
	/// <summary>
	/// The spawn point ID and the animation trigger are both passed unchanged to
	/// TurnManagerHelpers.SpawnCompanion when RunResult finishes.
	/// </summary>
	[SerializeField]
	private string m_spawnPointID = "FriendSpawn1";
	[SerializeField]
	private string m_startingAnimationTrigger = "tutorial";

	/// <summary>
	/// Returns the fixed label "companion" when no template is set; otherwise returns the template
	/// ID as text, e.g. 42 gives "42".
	/// </summary>
	public string GetAnalyticsName() {
		if( m_CompanionTID == 0 )
		{
			return "companion";
		}
		return m_CompanionTID.ToString();
	}

	public RarityTier GetRarity() {
		return RarityTier.INVALID;
	}

	/// <summary>
	/// Template ID 0 short-circuits to null, which every caller checks before touching the prefab's
	/// components.
	/// </summary>
	private GameObject GetCompanionPrefab()
	{
		if ( m_CompanionTID == 0 )
		{ return null; }

		return AssetCacher.Instance().CacheAsset( m_CompanionTID, 1, AssetCacher.FlushMethod.Remove );
	}

	public Sprite GetIcon()
	{
		GameObject pCompanionPrefab = GetCompanionPrefab();
		if( pCompanionPrefab == null )
			return null;

		return pCompanionPrefab.GetComponent<Character>().m_Icon;
	}

	public int GetQuantity()
	{
		return 1;
	}

	public string GetDesc()
	{
		GameObject pCompanionPrefab = GetCompanionPrefab();
		if( pCompanionPrefab == null )
			return null;

		return pCompanionPrefab.GetComponent<Character>().m_sDisplayDesc.Text;
	}

	public string GetName()
	{
		GameObject pCompanionPrefab = GetCompanionPrefab();
		if( pCompanionPrefab == null )
			return null;

		return pCompanionPrefab.GetComponent<Character>().m_sDisplayName.Text;
	}

	public string GetLoggingName()
	{
		return "TID:" + m_CompanionTID;
	}

	public override bool RunResult(EventParticipant a_participant)
	{
		PersistManager.PlayerData pPlayerData = PersistManager.Instance().GetPlayerData();
		if( pPlayerData == null )
		{
			Platform.Logging.Logger.LogWarning( "AddCompanionResult", "pPlayerData is null." );
			return false;
		}

		// The record is keyed by the same "TID:<id>" string that GetLoggingName builds, e.g.
		// "TID:42".
		PersistManager.Companion pCompanionData = new PersistManager.Companion( "TID:" + m_CompanionTID );

		GameObject pCompanionPrefab = GetCompanionPrefab();
		if( pCompanionPrefab == null )
		{
			Platform.Logging.Logger.LogWarning( "AddCompanionResult", "m_pCompanionPrefab is null." );
			return false;
		}

		CompanionCharacter pCompanion = pCompanionPrefab.GetComponent<CompanionCharacter>();
		if( pCompanion == null )
		{
			Platform.Logging.Logger.LogError( "AddCompanionResult", "Prefab is missing CompanionCharacter component.");
			return false;
		}

		// Rarity, evolution, type and abilities come from the prefab so the saved companion
		// matches it; PickAbilities is given 0.0f.
		pCompanionData.m_eRarity       = pCompanion.m_eRarity;
		pCompanionData.SetEvolution( pCompanion.EvolutionLevel );
		pCompanionData.m_eCharacterType = pCompanion.m_eType;
		pCompanionData.m_Abilities        = pCompanion.PickAbilities( 0.0f );
		SpaceCatsAnalytics.AnalyticsParticipantData analyticsData = a_participant.GetDataByType<SpaceCatsAnalytics.AnalyticsParticipantData>();
		// Without analytics data the defaults of Unknown reason and Loot transaction are kept, and
		// the grant still goes ahead after an error is logged.
		EconomyEventReason reason = EconomyEventReason.Unknown;
		EconomyEventTransactionType transactionType = EconomyEventTransactionType.Loot;
		if(analyticsData != null) {
			reason = analyticsData.Reason;
			transactionType = analyticsData.TransactionType;
		} else {
			Platform.Logging.Logger.LogError( "AddCompanionResult", "AddCompanionResult: failed to find AnalyticParticipantData! Analytics logging may be incorrect" );
		}
		// The companion is added and saved before the reward is recorded and before the spawn, so
		// the grant is persisted first.
		pPlayerData.AddCompanion( transactionType, reason, pCompanionData );
		PersistManager.Instance().SavePlayerData( false );

		RewardData rewardData = a_participant.GetDataByType<RewardData>();
		// Reward data is optional; when present, it receives this result with quantity 1.
		if(rewardData != null) rewardData.AddReward( this, GetQuantity() );


		// The spawn uses the same cached prefab and the freshly persisted record, so the battle
		// companion carries the saved abilities.
		TurnManagerHelpers.SpawnCompanion(GetSummonGameObject(), pCompanionData, m_spawnPointID, m_startingAnimationTrigger);
		return true;
	}

	private GameObject GetSummonGameObject() {
		if ( m_CompanionTID == 0 ) { return null; }

		return AssetCacher.Instance().CacheAsset( m_CompanionTID, 1, AssetCacher.FlushMethod.Remove );
	}

	public object GetLootData( int a_generatingTid ) {
		return null;
	}

	public LootReward.CARD_TYPE GetCardType() {
		return LootReward.CARD_TYPE.COMPANION;
	}

}
