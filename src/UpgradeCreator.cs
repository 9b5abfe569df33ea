using UnityEngine;
using System;
using Newtonsoft.Json;
using Platform.Logging;


/// <summary>
/// Class for creating Upgrade Objects
/// </summary>
[JsonObject]
public class UpgradeCreator : Store.Creator
{
	public enum UpgradeType
	{
		FURYBOTUPGRADE= 0, 
		COMBATXPBOOSTER,
		GEMBOOSTER,
		STARDUSTBOOSTER,
		SECONDCHANCE
	}
	
	public UpgradeType 			m_type	 = UpgradeType.FURYBOTUPGRADE;			// The type of upgrade that this creator creates	
	
	public uint					m_id	 = 0;									// The purchase index of this upgrade
		
	/// <summary>
	/// Gets a value indicating whether this instance can refund
	/// </summary>
	/// <value><c>true</c> if this instance can refund; otherwise, <c>false</c>.</value>
	[JsonIgnore]
	public override bool CanRefund
	{
		get { return false; }
	}
	
	/// <summary>
	/// Gets the ID
	/// </summary>
	/// <value>The I.</value>
	[JsonIgnore]
	public override uint ID
	{
		get { return m_id; }
	}

	///<summary>
	/// Add quantity of this product package to buyer.
	/// You must override this function!
	/// </summary>
	public override System.Object CreateProduct(Store.Creator.StoreCreateParams a_params)
	{
		
		switch (m_type) 
		{
			case UpgradeType.FURYBOTUPGRADE:
				GlobalRules.Instance().m_salvageSettings.UpgradePlayerIndex(GlobalRules.Instance().m_salvageSettings.FuryBotInfo.Id);
				return GlobalRules.Instance().m_salvageSettings.FuryBotInfo;
			
			
			case UpgradeType.COMBATXPBOOSTER:
				GlobalRules.Instance().m_salvageSettings.UpgradePlayerIndex(GlobalRules.Instance().m_salvageSettings.CombatXPInfo.Id);
				return GlobalRules.Instance().m_salvageSettings.CombatXPInfo;
			
			
			case UpgradeType.GEMBOOSTER:
				GlobalRules.Instance().m_salvageSettings.UpgradePlayerIndex(GlobalRules.Instance().m_salvageSettings.GemBoostInfo.Id);
				return GlobalRules.Instance().m_salvageSettings.GemBoostInfo;
			
			
			
			case UpgradeType.STARDUSTBOOSTER:
				GlobalRules.Instance().m_salvageSettings.UpgradePlayerIndex(GlobalRules.Instance().m_salvageSettings.StardustBoostInfo.Id);
				return GlobalRules.Instance().m_salvageSettings.StardustBoostInfo;
			
			case UpgradeType.SECONDCHANCE:
				GlobalRules.Instance().m_salvageSettings.UpgradePlayerIndex(GlobalRules.Instance().m_salvageSettings.SecondChanceInfo.Id);
				return GlobalRules.Instance().m_salvageSettings.SecondChanceInfo;
		}
		
		return null;
		
	}

	/// <summary>
	/// Validates whether this product can be purchased
	/// </summary>
	/// <returns>Whether the product should be disabled</returns>
	public override Factory.ValidateStatus Validate()
	{
		return Factory.ValidateStatus.OK;
	}		
};
