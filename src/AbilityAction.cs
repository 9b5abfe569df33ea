/*
 * Provides the abstract base for actions that run when an ability executes on a unit; subclasses
 * override the empty virtual hooks for drag, preview, cancel, execute, mad-lib totals and object
 * caching. GetTargetCharacters turns the ability context into Character components, taking them
 * from a per-action override query, from the context's target list (after GetValidTarget
 * optionally swaps a single dead target for a fresh query), or from the ability's user. AddToDict
 * and CheckEffectOrdering are small helpers for subclasses.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Class for handling Actions that result from;
/// the execution of Ability on a Unit
/// </summary>
[PropertyFlags(PropertyFlags.PF_SAVE)]
public abstract class AbilityAction
{
  public float m_fWhen = 0f;
  public bool m_overrideAbilityTarget = false;
  [SerializeField]
  protected int m_dependentOnStep = -1;
  public bool m_includeInMadLibCalculation = true;
  public TargetCriterion m_overrideTargetCriterion = new TargetCriterion();
  public RequirementList m_overrideTargetRequirements = new RequirementList();

  /// <summary>
  /// Starts as true and is read through IsSuccess.
  /// </summary>
  protected bool m_success = true;

  protected AbilityAction() { }

  public int DependentOnStep { get { return m_dependentOnStep; } }
  public bool IsSuccess { get { return m_success; } }

  ~AbilityAction()
  {
    m_overrideTargetCriterion = null;
    m_overrideTargetRequirements = null;
  }
  #region Interface
    public virtual void OnDrag( AbilityContext a_pContext ) { }
    public virtual void OnPreview( AbilityContext a_pContext ) { }
    public virtual void OnCancel( AbilityContext a_pContext ) { }
    public virtual void OnExecute( AbilityContext a_pContext ) { }
    public virtual void GetMadLibBlock( ref Dictionary<string, float> a_dict, Character a_char ) { }
    public virtual void GetMadLibBlock(ref Dictionary<string, float> a_dict, CoreAttributes a_attributes) { }
    public virtual void CacheGameObjects() { }
  #endregion

  #region Helper
  
    /// <summary>
    /// Adds to an existing entry instead of overwriting it, so calling it with ("Damage", 5) and
    /// then ("Damage", 3) leaves 8 under "Damage".
    /// </summary>
    protected static void AddToDict( Dictionary<string, float> a_dict, string a_str, float a_num )
    {
      if ( a_dict.ContainsKey( a_str ) )
        a_dict[a_str] += a_num;
      else
        a_dict.Add( a_str, a_num );
    }

    /// <summary>
    /// With a_bTarget false the result is just the ability's user, or an empty array if there is
    /// none. In both target paths, null entries and objects without a Character component are
    /// skipped, so the array can be shorter than the target list.
    /// </summary>
    public Character[] GetTargetCharacters( AbilityContext a_pContext, bool a_bTarget, bool a_recalculateTargets = true)
    {
      List<Character> list = new List<Character>();

      if (a_bTarget)
      {
        if (m_overrideAbilityTarget)
        {
          Character pUser = a_pContext.m_pUserOfAbility;
          // Queries with this action's own criterion and requirements instead of the ability's, so
          // one action can hit different units than the ability selected.
          GameObject[] pTargets = TurnManager.sm_Instance.GetAbilityTargets(pUser, m_overrideTargetCriterion, m_overrideTargetRequirements, a_pContext.m_pAbility, true);

          // Check valid targets
          if (pTargets == null || pTargets.Length == 0)
          {
            // Logs and resets the user to idle but still falls through, so an empty target array
            // yields an empty result.
            Platform.Logging.Logger.LogStatus("AbilityAction", string.Format("no valid targets found for ability: {0} for {1}, resetting animation to idle", a_pContext.m_pAbility, pUser.gameObject));
            pUser.PlayIdle();
          }

          foreach (GameObject goTarget in pTargets)
          {
            if (goTarget == null)
              continue;
            Character pTarget = goTarget.GetComponent<Character>();

            if (pTarget != null)
              list.Add(pTarget);
          }
        }
        else
        {
            // Retargeting needs both the context's permission and the caller's flag.
            // GetValidTarget may replace m_pTargets, which is why the loop below reads the context
            // again afterwards.
            if (a_pContext.m_allowRetarget)
            {
                if (a_recalculateTargets)
                {
                    // If the target is dead, retarget based on buffs
                    GetValidTarget(a_pContext);
                }
            }

            foreach (GameObject goTarget in a_pContext.m_pTargets)
            {
                if (goTarget == null)
                    continue;
                Character pTarget = goTarget.GetComponent<Character>();

                if (pTarget != null)
                    list.Add(pTarget);
            }
        }
      }
      else
      {
        Character pUser = a_pContext.m_pUserOfAbility;

        if (pUser != null)
          list.Add(pUser);
      }

      return list.ToArray();
    }

  /// <summary>
  /// Acts only when exactly one non-null target is present, that target has a Character, and that
  /// Character is not alive. Any other case leaves m_pTargets untouched.
  /// </summary>
  public static void GetValidTarget(AbilityContext a_pContext )
  {
    // This only applies if the user has targeted 1 unit.
    // Otherwise, let the ability actions handle this.
    if (a_pContext.m_pTargets.Length != 1 || a_pContext.m_pTargets[0] == null)
      return;

    Character pTarget = a_pContext.m_pTargets[0].GetComponent<Character>();

    if ( pTarget == null || pTarget.IsAlive() )
      return;

    Character pUser = a_pContext.m_pUserOfAbility;

    // Retarget, because there's no point in healing a dead unit, or damaging someone;
    // that's already extinguished their existence.
    a_pContext.m_pTargets = TurnManager.sm_Instance.GetAbilityTargets( pUser, a_pContext.m_pAbility.m_targetCriterion, a_pContext.m_pAbility.m_TargetReq, a_pContext.m_pAbility, true );

    // Check valid targets
    if ( a_pContext.m_pTargets == null || a_pContext.m_pTargets.Length == 0 )
    {
      Platform.Logging.Logger.LogStatus("AbilityAction", string.Format("no valid targets found for ability: {0} for {1}, resetting animation to idle", a_pContext.m_pAbility, pUser.gameObject));
      pUser.PlayIdle();
    }
  }

  /// <summary>
  /// Moves the effect to the first or last place among its siblings, as its AbilityEffectOrdering
  /// component asks. A null effect, a missing component or any other ordering value leaves it where
  /// it is.
  /// </summary>
  protected void CheckEffectOrdering( GameObject a_effect )
  {
    if ( a_effect == null )
      return;

    AbilityEffectOrdering ordering = a_effect.GetComponent<AbilityEffectOrdering>();

    if (ordering == null)
      return;

    switch ( ordering.EffectOrdering )
    {
      case AbilityEffectOrdering.Ordering.OrderFirst:
      {
        a_effect.transform.SetAsFirstSibling();
      }
      break;

      case AbilityEffectOrdering.Ordering.OrderLast:
      {
        a_effect.transform.SetAsLastSibling();
      }
      break;
    }
  }

  #endregion
}
