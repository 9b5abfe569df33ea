/*
 * Animates a character's health and shield fill images toward the character's current ratios,
 * using a state machine stepped from Update. SetAndInitCharacter must run first: it stores the
 * Character, snaps both fills and may resize the bar, and until then Update does nothing. Callers
 * request a refresh with UpdateBar. The machine then evaluates targets and scales up the changed
 * bars through animator triggers. It eases the shield fill and then the health fill, scaling each
 * back down, and finally raises m_OnDoneEvent. A request that arrives mid-animation is queued in
 * m_reevalBeforeComplete, which doubles animator speed and reruns the evaluation before the event
 * fires.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class StatusBarUI : MonoBehaviour 
{
	/// <summary>
	/// Nonzero ratios below this are raised to it so a nearly empty bar still shows a sliver; for
	/// example 3 of 100 health gives 0.03, shown as 0.1, while exactly 0 stays 0.
	/// </summary>
	private const float BAR_SLIVER_CLAMP = 0.1f;
	/// <summary>
	/// Collider widths are divided by these to get the bar's x scale, the larger one when a damage
	/// type indicator sits beside the bar.
	/// </summary>
	private const float BAR_SCALE_1_WIDTH_NO_DMG_TYPE_INDICATOR = 90f;
	private const float BAR_SCALE_1_WIDTH_WITH_DMG_TYPE_INDICATOR = 95f;
	/// <summary>
	/// Raised with this bar once an update finishes, both after the animated sequence and when an
	/// inactive bar is snapped at once.
	/// </summary>
	public delegate void OnDone(StatusBarUI _Bar);
	public event OnDone m_OnDoneEvent;

	[Tooltip("How long in seconds should it take for a bar to go from 1 to 0.")]
	public float m_fFillTime = .5f;
	[Tooltip("How long in seconds should it take for the bar to fill if the character is killed.")]
	public float m_fKilledFillTime = .1f;
	public Image m_HealthFill;
	public Image m_ShieldFill;
	public Animator m_pShieldAnimator;
	public Animator m_pHealthAnimator;
	public string m_ShieldScaleUpTrigger = "ShieldScaleUp";
	public string m_ShieldScaleDownTrigger = "ShieldScaleDown";
	public string m_HealthScaleUpTrigger = "HealthScaleUp";
	public string m_HealthScaleDownTrigger = "HealthScaleDown";


	/// <summary>
	/// Target ratios the fills ease toward; they are stored unclamped, and only the writes to
	/// fillAmount are clamped to 0..1.
	/// </summary>
	private float m_fTargetHealthFill = 1f;
	private float m_fTargetShieldFill = 1f;
	private Character m_pCharacter = null;
	/// <summary>
	/// True only when both fills differ from their targets, so DoStateEnlargingBars scales both
	/// bars and waits for the longer animation.
	/// </summary>
	private bool m_updatingBothBars = false;
	/// <summary>
	/// Seconds left before a waiting state advances; loaded from the value PlayTrigger returns and
	/// counted down by Time.deltaTime.
	/// </summary>
	private float m_waitForTime = 0.0f;
	/// <summary>
	/// Per-bar easing state (elapsed time, duration, start fill and signed change), captured by the
	/// Start state and consumed by the filling state.
	/// </summary>
	private float m_TimeFillShieldBar = 0.0f;
	private float m_DurationFillShield = 0.0f;
	private float m_StartPosShieldRefill = 0.0f;
	private float m_DeltaPosShieldRefill = 0.0f;
	private float m_TimeFillHealthBar = 0.0f;
	private float m_DurationFillHealth = 0.0f;
	private float m_StartPosHealthRefill = 0.0f;
	private float m_DeltaPosHealthRefill = 0.0f;

	/// <summary>
	/// Set when UpdateBar is called during an animation; later scale animations then run at double
	/// speed with halved waits, and the complete state reruns the evaluation instead of raising the
	/// event.
	/// </summary>
	private bool m_reevalBeforeComplete = false;

	/// <summary>
	/// States advance in declaration order, except that shield states are skipped when the shield
	/// fill already matches its target, and health states likewise after the shield step.
	/// </summary>
	private enum StatusBarAnimationState
	{
		None,
		EvaluatingUpdate,
		//Shield Bar Animation
		EnlargingBars,
		WaitingForEnlargedBars,
		StartUpdateShieldBarFill,
		UpdateShieldFillingBar,
		EndUpdateShieldBarFill,
		WaitForNormalShieldBar,
		//Health Bar Animation
		StartUpdateHealthBarFill,
		UpdateHealthFillingBar,
		EndUpdateHealthBarFill,
		WaitForNormalHealthBar,
		CallingCompleteCallback
	}

	private StatusBarUI.StatusBarAnimationState m_currAnimationState;

	public Character CharacterComponent
	{
		get{ return m_pCharacter; }
	}

	/// <summary>
	/// Appends a_additionalName to the GameObject name, then initializes; Init throws if
	/// a_character is null.
	/// </summary>
	public void SetAndInitCharacter(Character a_character, string a_additionalName, bool a_resizeToCharacter, bool a_hasDamageIndicator)
	{
		name += a_additionalName;
		m_pCharacter = a_character;
		Init( a_resizeToCharacter, a_hasDamageIndicator );
    }

	private void Init(bool a_resizeToCharacter, bool a_hasDamageIndicator)
	{
		if( m_pCharacter == null ) {
            throw new System.Exception("Character component not found in parent.");
		}

		if( m_pCharacter is EnemyCharacter == true ) {
			//reverse the fill direction for enemies.
			m_HealthFill.fillOrigin = (int)Image.OriginHorizontal.Right;
			m_ShieldFill.fillOrigin = (int)Image.OriginHorizontal.Right;
		}

		// Initialize values
		float maxShields =  m_pCharacter.GetAttribute(AttributeType.SHIELD, true);
		// A character with no max shields gets an empty shield bar instead of a division by zero.
		m_fTargetShieldFill = maxShields > 0 ? m_pCharacter.CurrentShield / maxShields : 0f;
		m_ShieldFill.fillAmount = Mathf.Clamp(m_fTargetShieldFill, 0f, 1f);
		
		float maxHealth = m_pCharacter.GetAttribute( AttributeType.HEALTH, true);
		m_fTargetHealthFill = m_pCharacter.CurrentHealth / maxHealth;
		m_HealthFill.fillAmount = Mathf.Clamp(m_fTargetHealthFill, 0f, 1f);

        EnemyCharacter enemyChar = m_pCharacter.GetComponent<EnemyCharacter>();
		if( enemyChar != null) {
            // Scale x becomes collider width over the divisor: a 45-unit collider with no damage
            // indicator gives 45 / 90 = 0.5. Without a BoxCollider2D the x scale is set to 1.
            if (a_resizeToCharacter) {
                //Resize the bar based on the collider width.
                float fNewWidth = 1f;
                BoxCollider2D collider = m_pCharacter.GetComponent<BoxCollider2D>();
                if (collider != null)
                {
                    float barScale = GetScaleDivisor(a_hasDamageIndicator);
                    fNewWidth = (collider.size.x / barScale);
                }

                Vector3 scale = transform.localScale;
                scale.x = fNewWidth;
                transform.localScale = scale;
            }
        }
	}

	private float GetScaleDivisor(bool a_hasDamageIndicator)
	{
		if (!a_hasDamageIndicator) {
			return BAR_SCALE_1_WIDTH_NO_DMG_TYPE_INDICATOR;
		} else {
			return BAR_SCALE_1_WIDTH_WITH_DMG_TYPE_INDICATOR;
		}
	}


	/// <summary>
	/// Runs states repeatedly within one frame until one leaves the state unchanged. Instant states
	/// (evaluate, start fill, end fill, complete) therefore chain without a frame delay, while
	/// waiting and filling states end the loop until their time runs out.
	/// </summary>
	void Update () 
	{
		if( m_pCharacter == null )
		{
			return;
		}

		StatusBarAnimationState lastState;
		do{
			lastState = m_currAnimationState;
			switch( m_currAnimationState )
			{
				case StatusBarAnimationState.None: DoStateNone();break;
				case StatusBarAnimationState.EvaluatingUpdate: DoStateEvaluatingUpdate();break;
				case StatusBarAnimationState.EnlargingBars: DoStateEnlargingBars();break;
				case StatusBarAnimationState.WaitingForEnlargedBars: DoStateWaitingForEnlargedBars();break;

				case StatusBarAnimationState.StartUpdateShieldBarFill: DoStateStartUpdateShieldBarFill();break;
				case StatusBarAnimationState.UpdateShieldFillingBar: DoStateUpdateShieldFillingBar();break;
				case StatusBarAnimationState.EndUpdateShieldBarFill: DoStateEndUpdateShieldBarFill();break;
				case StatusBarAnimationState.WaitForNormalShieldBar: DoStateWaitForNormalShieldBar();break;

				case StatusBarAnimationState.StartUpdateHealthBarFill: DoStateStartUpdateHealthBarFill();break;
				case StatusBarAnimationState.UpdateHealthFillingBar: DoStateUpdateHealthFillingBar();break;
				case StatusBarAnimationState.EndUpdateHealthBarFill: DoStateEndUpdateHealthBarFill();break;
				case StatusBarAnimationState.WaitForNormalHealthBar: DoStateWaitForNormalHealthBar();break;

				case StatusBarAnimationState.CallingCompleteCallback: DoStateCallingCompleteCallback();break;
			}
		}while( lastState != m_currAnimationState );
	}

	/// <summary>
	/// Snaps both fills and targets to the character's current ratios, with no animation, no sliver
	/// clamping and no change to the animation state.
	/// </summary>
	public void ForceUpdateCurrentFillPercentage()
	{
		if( m_pCharacter == null )
		{
			return;
		}
		float maxShields =  m_pCharacter.GetAttribute(AttributeType.SHIELD, true);
		m_fTargetShieldFill = maxShields > 0 ? m_pCharacter.CurrentShield / maxShields : 0f;
		m_ShieldFill.fillAmount = Mathf.Clamp(m_fTargetShieldFill, 0f, 1f);
		
		float maxHealth = m_pCharacter.GetAttribute( AttributeType.HEALTH, true);
		m_fTargetHealthFill = m_pCharacter.CurrentHealth / maxHealth;
		m_HealthFill.fillAmount = Mathf.Clamp(m_fTargetHealthFill, 0f, 1f);
	}

	/// <summary>
	/// Unity does not run Update on an inactive object, so the evaluation is done here at once; it
	/// snaps the fills, raises m_OnDoneEvent and resets the state to None.
	/// </summary>
	public void UpdateBar()
	{
		if(  gameObject.activeInHierarchy == false )
		{
			//Eval the target values and then call the complete callback.
			DoStateEvaluatingUpdate();
			return;
		}
		if(  m_currAnimationState == StatusBarAnimationState.None ) 
		{
			//Free so lets update the bars.
			m_currAnimationState = StatusBarAnimationState.EvaluatingUpdate;
		}
		else
		{
			//Animation is inprogress. So, finilize current animation and then evaluate the bars again.
			m_reevalBeforeComplete = true;
		}
	}

	/// <summary>
	/// Idle state, run every frame while idle: if either animator is still in its scale-up state,
	/// plays the scale-down trigger so the bar returns to normal size.
	/// </summary>
	private void DoStateNone()
	{
		//Make sure the animation is in their original states
		if( m_pHealthAnimator != null ) {
			AnimatorStateInfo info = m_pHealthAnimator.GetCurrentAnimatorStateInfo( 0 );
			if( info.IsName( m_HealthScaleUpTrigger ) == true ) {
				GameObjectTools.PlayTrigger( m_pHealthAnimator, m_HealthScaleDownTrigger, 0 );
			}
		}
		if( m_pShieldAnimator != null ) {
			AnimatorStateInfo info = m_pShieldAnimator.GetCurrentAnimatorStateInfo( 0 );
			if( info.IsName( m_ShieldScaleUpTrigger ) == true ) {
				GameObjectTools.PlayTrigger( m_pShieldAnimator, m_ShieldScaleDownTrigger, 0 );
			}
		}
	}
	
	/// <summary>
	/// Computes new sliver-clamped ratios and picks the next state: CallingCompleteCallback when
	/// both fills already equal them exactly, otherwise EnlargingBars, setting m_updatingBothBars
	/// when both differ.
	/// </summary>
	private void DoStateEvaluatingUpdate()
	{
		float maxHealth = m_pCharacter.GetAttribute( AttributeType.HEALTH, true);
		float newHealth = m_pCharacter.CurrentHealth / maxHealth;
		if( newHealth < BAR_SLIVER_CLAMP && newHealth != 0 ) {
			newHealth = BAR_SLIVER_CLAMP;
		}

		float maxShields =  m_pCharacter.GetAttribute(AttributeType.SHIELD, true);
		float newShields = maxShields > 0 ? m_pCharacter.CurrentShield / maxShields : 0f;
		if( newShields < BAR_SLIVER_CLAMP && newShields != 0 ) {
			newShields = BAR_SLIVER_CLAMP;
		}

		// Inactive, so apply the targets instantly and finish here, since no frames will drive the
		// animation.
		if( gameObject.activeInHierarchy == false )
		{
			if( m_ShieldFill != null ) {
				m_ShieldFill.fillAmount = Mathf.Clamp( newShields, 0, 1 ); 
			}
			if( m_HealthFill != null ) {
				m_HealthFill.fillAmount = Mathf.Clamp( newHealth, 0, 1 );
			}
			m_fTargetShieldFill = newShields;
			m_fTargetHealthFill = newHealth;
			if( m_OnDoneEvent != null )
			{
				m_OnDoneEvent( this );
			}
			m_currAnimationState = StatusBarAnimationState.None;
			return;
		}
	
		m_fTargetShieldFill = newShields;
		m_fTargetHealthFill = newHealth;

		m_updatingBothBars = false;
		if( newHealth == m_HealthFill.fillAmount && newShields == m_ShieldFill.fillAmount )
		{
			m_currAnimationState = StatusBarAnimationState.CallingCompleteCallback;
		}
		else
		{
			if( newHealth != m_HealthFill.fillAmount && newShields != m_ShieldFill.fillAmount )
			{
				m_updatingBothBars = true;
			}
			m_currAnimationState = StatusBarAnimationState.EnlargingBars;
		}
	}
	
	/// <summary>
	/// Plays the scale-up trigger on each bar that must change and stores how long to wait. With a
	/// queued re-evaluation the animator runs at speed 2 and the wait is halved, so 0.4 s becomes
	/// 0.2 s.
	/// </summary>
	private void DoStateEnlargingBars()
	{
		if( m_updatingBothBars == true )
		{
			m_pHealthAnimator.speed = 1f;
			m_waitForTime = GameObjectTools.PlayTrigger(m_pHealthAnimator, m_HealthScaleUpTrigger, 0);

			if( m_reevalBeforeComplete == true )
			{
				m_pHealthAnimator.speed = 2f;
				m_waitForTime = m_waitForTime / 2f;
			}
			
			m_pShieldAnimator.speed = 1f;
			float newWaitForTime = GameObjectTools.PlayTrigger(m_pShieldAnimator, m_ShieldScaleUpTrigger, 0);


			if( m_reevalBeforeComplete == true )
			{
				m_pShieldAnimator.speed = 2f;
				newWaitForTime = newWaitForTime / 2f;
			}

			if( newWaitForTime > m_waitForTime )
			{
				m_waitForTime = newWaitForTime;
			}

		}
		else if( m_fTargetHealthFill != m_HealthFill.fillAmount )
		{
			//Scale just the health bar...
			m_pHealthAnimator.speed = 1f;
			m_waitForTime = GameObjectTools.PlayTrigger(m_pHealthAnimator, m_HealthScaleUpTrigger, 0);

			if( m_reevalBeforeComplete == true )
			{
				m_pHealthAnimator.speed = 2f;
				m_waitForTime = m_waitForTime / 2f;
			}
		}
		else
		{
			//Shield
			m_pShieldAnimator.speed = 1f;
			m_waitForTime = GameObjectTools.PlayTrigger(m_pShieldAnimator, m_ShieldScaleUpTrigger, 0);

			if( m_reevalBeforeComplete == true )
			{
				m_pShieldAnimator.speed = 2f;
				m_waitForTime = m_waitForTime / 2f;
			}
		}

		m_currAnimationState = StatusBarAnimationState.WaitingForEnlargedBars;
	}
	
	/// <summary>
	/// After the scale-up wait, the shield fills first if it differs from its target; otherwise the
	/// machine goes straight to the health bar.
	/// </summary>
	private void DoStateWaitingForEnlargedBars()
	{
		m_waitForTime -= Time.deltaTime;
		if( m_waitForTime <= 0 )
		{
			if( m_fTargetShieldFill != m_ShieldFill.fillAmount )
			{
				m_currAnimationState = StatusBarAnimationState.StartUpdateShieldBarFill;
			}
			else
			{
				m_currAnimationState = StatusBarAnimationState.StartUpdateHealthBarFill;
			}
		}
	}
	/// <summary>
	/// Duration scales with the distance to travel: a shield going from 1.0 to 0.4 takes 0.6 × 0.5
	/// = 0.3 s. When the health target is 0, the shorter killed fill time applies to the shield
	/// too, giving 0.6 × 0.1 = 0.06 s.
	/// </summary>
	private void DoStateStartUpdateShieldBarFill()
	{
		m_StartPosShieldRefill = m_ShieldFill.fillAmount;
		m_DeltaPosShieldRefill = m_fTargetShieldFill - m_StartPosShieldRefill;
		float absDist = Mathf.Abs(m_DeltaPosShieldRefill);
		float fillTime = (m_fTargetHealthFill > 0 ? m_fFillTime : m_fKilledFillTime);
		m_DurationFillShield = absDist * fillTime;
		m_TimeFillShieldBar = 0f;
		m_currAnimationState = StatusBarAnimationState.UpdateShieldFillingBar;
	}
	/// <summary>
	/// Samples the easing before advancing the time; the end state then writes the exact target, so
	/// the bar lands on it whatever the last sample was.
	/// </summary>
	private void DoStateUpdateShieldFillingBar()
	{
		m_ShieldFill.fillAmount = Mathf.Clamp(MathUtility.EaseInOutCubic(m_TimeFillShieldBar, m_StartPosShieldRefill, m_DeltaPosShieldRefill, m_DurationFillShield), 0f, 1f);

		m_TimeFillShieldBar += Time.deltaTime;
		if( m_TimeFillShieldBar >= m_DurationFillShield )
		{
			m_currAnimationState = StatusBarAnimationState.EndUpdateShieldBarFill;
		}
	}
	/// <summary>
	/// Snaps to the target, then scales the shield bar back down and waits for that animation.
	/// </summary>
	private void DoStateEndUpdateShieldBarFill()
	{
		m_ShieldFill.fillAmount = Mathf.Clamp(m_fTargetShieldFill, 0f, 1f);
		m_pShieldAnimator.speed = 1f;
		m_waitForTime = GameObjectTools.PlayTrigger(m_pShieldAnimator, m_ShieldScaleDownTrigger, 0);

		if( m_reevalBeforeComplete == true )
		{
			m_pShieldAnimator.speed = 2f;
			m_waitForTime = m_waitForTime / 2f;
		}
		m_currAnimationState = StatusBarAnimationState.WaitForNormalShieldBar;
	}
	/// <summary>
	/// Moves on to the health bar only when its fill still differs from its target.
	/// </summary>
	private void DoStateWaitForNormalShieldBar()
	{
		m_waitForTime -= Time.deltaTime;
		if( m_waitForTime <= 0 )
		{
			if( m_fTargetHealthFill != m_HealthFill.fillAmount )
			{
				m_currAnimationState = StatusBarAnimationState.StartUpdateHealthBarFill;
			}
			else
			{
				m_currAnimationState = StatusBarAnimationState.CallingCompleteCallback;
			}
		}
	}
	/// <summary>
	/// Same duration rule as the shield: distance × m_fFillTime, or × m_fKilledFillTime when the
	/// health target is 0.
	/// </summary>
	private void DoStateStartUpdateHealthBarFill()
	{
		m_StartPosHealthRefill = m_HealthFill.fillAmount;
		m_DeltaPosHealthRefill = m_fTargetHealthFill - m_StartPosHealthRefill;
		float absDist = Mathf.Abs(m_DeltaPosHealthRefill);
		float fillTime = (m_fTargetHealthFill > 0 ? m_fFillTime : m_fKilledFillTime);
		m_DurationFillHealth = absDist * fillTime;
		m_TimeFillHealthBar = 0f;
		m_currAnimationState = StatusBarAnimationState.UpdateHealthFillingBar;
	}
	private void DoStateUpdateHealthFillingBar()
	{
		m_HealthFill.fillAmount = Mathf.Clamp(MathUtility.EaseInOutCubic(m_TimeFillHealthBar, m_StartPosHealthRefill, m_DeltaPosHealthRefill, m_DurationFillHealth), 0f, 1f);
		m_TimeFillHealthBar += Time.deltaTime;
		if( m_TimeFillHealthBar >= m_DurationFillHealth )
		{
			m_currAnimationState = StatusBarAnimationState.EndUpdateHealthBarFill;
		}
	}
	private void DoStateEndUpdateHealthBarFill()
	{
		m_HealthFill.fillAmount = Mathf.Clamp(m_fTargetHealthFill, 0f, 1f);
		m_pHealthAnimator.speed = 1f;
		m_waitForTime = GameObjectTools.PlayTrigger(m_pHealthAnimator, m_HealthScaleDownTrigger, 0);

		if( m_reevalBeforeComplete == true )
		{
			m_pHealthAnimator.speed = 2f;
			m_waitForTime = m_waitForTime / 2f;
		}
		m_currAnimationState = StatusBarAnimationState.WaitForNormalHealthBar;
	}
	private void DoStateWaitForNormalHealthBar()
	{
		m_waitForTime -= Time.deltaTime;
		if( m_waitForTime <= 0 )
		{
			m_currAnimationState = StatusBarAnimationState.CallingCompleteCallback;
		}
	}
	/// <summary>
	/// A queued request loops back to EvaluatingUpdate with fresh targets; only when none is
	/// pending does the event fire and the machine go idle.
	/// </summary>
	private void DoStateCallingCompleteCallback()
	{
		if( m_reevalBeforeComplete == true )
		{
			m_reevalBeforeComplete = false;
			m_currAnimationState = StatusBarAnimationState.EvaluatingUpdate;
		}
		else
		{
			if( m_OnDoneEvent != null )
			{
				m_OnDoneEvent( this );
			}
			m_currAnimationState = StatusBarAnimationState.None;
		}
	}
	/// <summary>
	/// Uses activeSelf, so a bar that is itself active under an inactive parent still reports its
	/// state.
	/// </summary>
	public bool IsUpdatingBars()
	{
		return (gameObject.activeSelf && (m_currAnimationState != StatusBarAnimationState.None));
	}
}
