using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The ability runner: a use of an ability that meets its requirements is announced as
/// EVENT_ON_ABILITY_USE and becomes an AbilityContext whose actions run in their order, each at its
/// m_fWhen seconds after the start and only if the action it depends on ran and succeeded; then the
/// ability's results run. A character runs one ability at a time and queues the uses that come
/// meanwhile.
/// </summary>
public partial class Character
{
	private class AbilityUse
	{
		public AbilityContext m_pContext;
		public bool m_bCounterAttack;
		public bool m_bForceAttack;
		public System.Action m_onDone;
	}

	private Queue<AbilityUse> m_QueuedAbilities = new Queue<AbilityUse>();
	private bool m_bExecutingAbility;

	/// <summary>
	/// Whether an ability runs or waits to run.
	/// </summary>
	public bool IsExecutingAbility
	{
		get { return m_bExecutingAbility || m_QueuedAbilities.Count > 0; }
	}

	/// <summary>
	/// Uses a_pAbility, by default as a board boost, on a_pTargets or, when null, on the targets of
	/// its criterion.
	/// </summary>
	public void ExecuteAbility(Ability a_pAbility, bool a_isBoosted = true, float a_fScale = 1.0f, GameObject[] a_pTargets = null,
	                           System.Action a_onDone = null)
	{
		AbilityContext context = CreateAbilityContext(a_pAbility, a_fScale, a_pTargets, true);
		context.m_isBoosted = a_isBoosted;
		QueueAbilityUse(context, false, false, a_onDone);
	}

	/// <summary>
	/// Uses the ability of a_pOption at its level; a_bUseActionPoints spends the ability's action
	/// points, and the option cools down for the ability's cooldown. A counter or forced attack runs
	/// with IsCounterAttacking or IsForceAttacking set. a_onDone is called once the ability has run.
	/// False when the option has no ability.
	/// </summary>
	public bool ExecuteAction(ActionOption a_pOption, bool a_bUseActionPoints, float a_fScale, GameObject[] a_pTargets,
	                          System.Action a_onDone, bool a_bCounterAttack, bool a_bForceAttack, bool a_allowRetarget)
	{
		Ability ability = a_pOption != null ? Ability.GetAbility(a_pOption) : null;
		if (ability == null)
		{
			return false;
		}
		if (a_bUseActionPoints)
		{
			AddActionPoints(-(int)(float)ability.m_fActionPoints);
		}
		a_pOption.m_nCooldown = (int)(float)ability.m_nCooldown;
		QueueAbilityUse(CreateAbilityContext(ability, a_fScale, a_pTargets, a_allowRetarget), a_bCounterAttack, a_bForceAttack, a_onDone);
		return true;
	}

	/// <summary>
	/// Uses the ability in a_eSlot at a_fScale once the abilities before it have run.
	/// </summary>
	public void QueueUseAbility(AbilitySlot a_eSlot, float a_fScale)
	{
		ExecuteAction(GetActionOption(a_eSlot), false, a_fScale, null, null, false, false, true);
	}

	/// <summary>
	/// Attacks a_targets with the basic ability as a forced attack; one that its own ability forces
	/// attacks as itself.
	/// </summary>
	public void ForceDefaultAttack(GameObject[] a_targets, bool a_addedByAbility, bool a_retargetOnKill)
	{
		ExecuteAction(GetActionOption(AbilitySlot.BASIC), false, 1.0f, a_targets, null, false, !a_addedByAbility, a_retargetOnKill);
	}

	/// <summary>
	/// The targets the basic ability's criterion picks now.
	/// </summary>
	public GameObject[] GetTargetsFromBasicAction()
	{
		ActionOption option = GetActionOption(AbilitySlot.BASIC);
		Ability ability = option != null ? Ability.GetAbility(option) : null;
		if (ability == null)
		{
			return new GameObject[0];
		}
		return TurnManager.sm_Instance.GetAbilityTargets(this, ability.m_targetCriterion, ability.m_TargetReq, ability, true) ?? new GameObject[0];
	}

	private AbilityContext CreateAbilityContext(Ability a_pAbility, float a_fScale, GameObject[] a_pTargets, bool a_allowRetarget)
	{
		AbilityContext context = new AbilityContext();
		context.m_pUserOfAbility = this;
		context.m_pAbility = a_pAbility;
		context.m_fScale = a_fScale;
		context.m_allowRetarget = a_allowRetarget;
		context.m_pTargets = a_pTargets ?? TurnManager.sm_Instance.GetAbilityTargets(this, a_pAbility.m_targetCriterion, a_pAbility.m_TargetReq, a_pAbility, true) ??
		                      new GameObject[0];
		return context;
	}

	private void QueueAbilityUse(AbilityContext a_pContext, bool a_bCounterAttack, bool a_bForceAttack, System.Action a_onDone)
	{
		AbilityUse use = new AbilityUse();
		use.m_pContext = a_pContext;
		use.m_bCounterAttack = a_bCounterAttack;
		use.m_bForceAttack = a_bForceAttack;
		use.m_onDone = a_onDone;
		m_QueuedAbilities.Enqueue(use);
		if (!m_bExecutingAbility)
		{
			StartCoroutine(RunQueuedAbilitiesCR());
		}
	}

	private IEnumerator RunQueuedAbilitiesCR()
	{
		m_bExecutingAbility = true;
		while (m_QueuedAbilities.Count > 0)
		{
			AbilityUse use = m_QueuedAbilities.Dequeue();
			IsCounterAttacking = use.m_bCounterAttack;
			IsForceAttacking = use.m_bForceAttack;
			yield return RunAbilityCR(use.m_pContext);
			IsCounterAttacking = false;
			IsForceAttacking = false;
			if (use.m_onDone != null)
			{
				use.m_onDone();
			}
		}
		m_bExecutingAbility = false;
	}

	private IEnumerator RunAbilityCR(AbilityContext a_pContext)
	{
		Ability ability = a_pContext.m_pAbility;
		EventParticipant participant = new EventParticipant();
		participant.AddData(new UserData(gameObject));
		participant.AddData(new AbilityData(ability));
		participant.AddData(new TargetData(a_pContext.m_pTargets));
		if (!ability.m_Requirements.TestRequirement(participant))
		{
			yield break;
		}
		EventManager.NotifyEventAll(Events.EVENT_ON_ABILITY_USE, participant);

		List<AbilityAction> actions = new List<AbilityAction>();
		foreach (AbilityAction action in ability.m_Actions)
		{
			actions.Add(action);
		}
		a_pContext.m_PendingActions.AddRange(actions);
		bool[] ran = new bool[actions.Count];
		float startTime = Time.time;
		for (int i = 0; i < actions.Count; ++i)
		{
			AbilityAction action = actions[i];
			float wait = startTime + action.m_fWhen - Time.time;
			if (wait > 0.0f)
			{
				yield return new WaitForSeconds(wait);
			}
			int step = action.DependentOnStep;
			if (step < 0 || step >= i || (ran[step] && actions[step].IsSuccess))
			{
				action.OnExecute(a_pContext);
				ran[i] = true;
			}
			a_pContext.m_PendingActions.Remove(action);
		}
		ability.m_pResultList.RunResults(participant);
	}
}
