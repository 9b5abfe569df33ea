/*
 * Gives action points to the companion placed under a named spawn point on the battleground, then
 * refreshes its turn counter, cooldowns and counter animation. Nothing happens when the turn
 * manager, the spawn point, a child under it or its companion component is missing.
 */
using UnityEngine;

public class CompanionActionPointResult :  AbilityAction
{
	[SerializeField] private string m_spawnID = "FriendSpawn1";
	[SerializeField] private float m_amount = 1f;
	[SerializeField] private bool m_add = true;
	
	public CompanionActionPointResult () : base ()
	{}	
	
	public override void OnExecute(AbilityContext a_pContext)
	{
		if (TurnManager.sm_Instance != null)
		{
			Transform spawnContainer = GameObjectTools.FindChild(TurnManager.sm_Instance.BattleGround, m_spawnID);
			if (spawnContainer != null && spawnContainer.childCount > 0)
			{
				// Only the first child is used, so extra companions under the same spawn point are
				// left alone.
				Transform temp = spawnContainer.GetChild(0);
				if (temp != null && temp.gameObject != null) 
				{
					CompanionCharacter cc = temp.GetComponent<CompanionCharacter>();
					if (cc != null)
					{
						// The cast truncates toward zero, so an amount of 1.9 gives 1 point.
						if (m_add == true)
							cc.AddActionPoints((int) m_amount);
						else
							cc.SetActionPoints((int) m_amount);
						
						cc.UpdateTurnCounter(cc.GetActionOption(AbilitySlot.ACTIVE), true);
						cc.CooldownActions();

						cc.AnimateTurnCounter();
					}
				}
			}
					
				
		}
		
		
	}
	
}
