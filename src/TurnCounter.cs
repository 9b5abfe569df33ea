/*
 * Shows an ability icon and a remaining-turn count, and drives Animator triggers when the counter
 * appears, the count changes, the ability becomes ready or it is launched. Callers store a count
 * with SetRemainingTurns and then apply it with AnimateRemainingTurns. SetVisible records the
 * wanted visibility, which AnimateRemainingTurns matches against the GameObject's active state.
 * Awake caches the Animator that every trigger call relies on.
 */
using UI.InfoPopups.InfoPopupContent;
using UnityEngine;
using UnityEngine.UI;

public class TurnCounter : MonoBehaviour
{
	[SerializeField]
	private Image m_turnCounterImage;

	[SerializeField]
	protected AbilityInfoPopupSetter m_abilityPopupSetter;

	[SerializeField]
	private Text m_currentTurnText;

	[SerializeField]
	private Text m_previousTurnText;

	[SerializeField]
	private SpecificSoundGroup m_abilityReadySound;

	private int m_remainingTurns;

	private Animator m_animator;

	private string m_showTrigger = "intro";

	private string m_updateTrigger = "update";

	private string m_readyTrigger = "ready";

	private string m_launchTrigger = "launch";

	/// <summary>
	/// Wanted visibility. It starts true so that the call from Start activates the counter.
	/// </summary>
	private bool m_visible = true;

	public SpecificSoundGroup AbilityReadySound
	{
		get
		{
			return this.m_abilityReadySound;
		}
	}

	public bool IsPointerOver { get; private set; }

	private void Awake()
	{
		this.m_animator = base.GetComponent<Animator>();
	}

	private void Start()
	{
		this.IsPointerOver = false;
		this.AnimateRemainingTurns(true);
	}

	public void ClearAbilityImage()
	{
		this.SetImage(null);
	}

	public void SetRemainingTurns(int a_remainingTurns)
	{
		this.m_remainingTurns = a_remainingTurns;
	}

	public void LaunchAbility()
	{
		if (base.gameObject.activeInHierarchy)
		{
			this.m_animator.SetTrigger(this.m_launchTrigger);
		}
	}

	public void AnimateRemainingTurns(bool a_skipAnimation = false)
	{
		// Set when this call has just shown the counter, so the old count is not animated out.
		bool justShown = false;
		if (base.gameObject.activeInHierarchy != this.m_visible)
		{
			this.SetActive(this.m_visible);
			if (this.m_visible)
			{
				if (this.m_animator.isActiveAndEnabled)
				{
					this.m_animator.SetTrigger(this.m_showTrigger);
				}
				justShown = true;
			}
		}
		if (this.m_currentTurnText != null)
		{
			if (this.m_remainingTurns > 0)
			{
				// The old text moves to the previous field for the update animation, so going from
				// 3 to 2 leaves "3" there and "2" in the current field.
				this.m_previousTurnText.text = this.m_currentTurnText.text;
				this.m_currentTurnText.text = this.m_remainingTurns.ToString();
				if (a_skipAnimation || justShown)
				{
					this.m_previousTurnText.text = string.Empty;
				}
				else
				{
					if (base.gameObject.activeInHierarchy)
					{
						this.m_animator.SetTrigger(this.m_updateTrigger);
					}
				}
				// With one turn left, the ready trigger also fires, after any update trigger.
				if (this.m_remainingTurns == 1 && base.gameObject.activeInHierarchy)
				{
					this.m_animator.SetTrigger(this.m_readyTrigger);
				}
			}
			else
			{
				// A count of zero or less blanks both texts and fires no trigger.
				this.m_previousTurnText.text = string.Empty;
				this.m_currentTurnText.text = string.Empty;
			}
		}
	}

	public void SetVisible(bool a_visible, bool a_applyImmediatly = false)
	{
		this.m_visible = a_visible;
		// Without immediate apply, only the wanted state is stored. When showing an inactive
		// counter, AnimateRemainingTurns activates it and fires the show trigger itself.
		if (a_applyImmediatly)
		{
			if (a_visible)
			{
				this.AnimateRemainingTurns(false);
			}
			this.SetActive(a_visible);
		}
	}

	public void SetAbility(Ability a_ability, Character a_characterInstance, ActionOption a_actionOption)
	{
		this.SetImage(a_ability.m_SpriteIcon);
		if (this.m_abilityPopupSetter != null)
		{
			this.m_abilityPopupSetter.CharacterInstance = a_characterInstance;
			this.m_abilityPopupSetter.AbilityPrefab = a_ability;
			this.m_abilityPopupSetter.ActionOptions = a_actionOption;
		}
	}

	private void SetImage(Sprite a_sprite)
	{
		if (this.m_turnCounterImage != null)
		{
			this.m_turnCounterImage.sprite = a_sprite;
			// A null sprite hides the Image, which is how ClearAbilityImage empties the icon.
			this.m_turnCounterImage.enabled = (a_sprite != null);
		}
	}

	private void SetActive(bool a_active)
	{
		base.gameObject.SetActive(a_active);
	}

	public void OnPointerEnter()
	{
		this.IsPointerOver = true;
	}

	public void OnPointerExit()
	{
		this.IsPointerOver = false;
	}
}
