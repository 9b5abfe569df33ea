/*
 * Loot container for eggs that, on opening, raises an OpenEggEvent mission event carrying the hero
 * and this container. It does so only when player data is loaded and GlobalRules exists and does
 * not mark the reward as coming from the store. The base opening logic runs in every case, after
 * the event.
 */
using UnityEngine;

public class EggContainer : LootContainer
{
	// Can be used to sort backpack, serialized by order
	public enum EggColor
	{
		RED,
		GREEN,
		BLUE,
		PURPLE
	};
	[Tooltip("Used for backpack sorting")]
	public EggColor m_eggColor;

	#region Overridden loot container methods
	public override LootType GetLootType()
	{
		return LootType.EGG;
	}

	protected override void OnContainerOpened()
	{
		PersistManager.PlayerData playerData = PersistManager.Instance().GetPlayerData();
		if (playerData != null)
		{
			EventParticipant participant = new EventParticipant();
			GameObject hero = m_location.GetHeroObject();
			participant.AddData(new UserData(hero));
			participant.AddData(new LootContainerData(this));
			
			if (GlobalRules.Instance() != null && !GlobalRules.Instance().IsRewardFromStore)
			{
				MissionManager.Instance.RaiseMissionArcEvent(new OpenEggEvent(), participant);
			}
		}
		
		base.OnContainerOpened();
	}

	#endregion Overridden loot container methods


}
