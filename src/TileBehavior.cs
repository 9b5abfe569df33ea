/*
 * A Unity component for one board tile. It holds the tile's board position, its match attributes
 * and a type (normal, frozen, bomb or runestone), and it drives the tile's Animator, sounds and
 * turn-counter text from that state. ChangeState only queues a state; the next Update applies it
 * by clearing stale triggers and firing the trigger for the new state, using the bomb or runestone
 * trigger where the type calls for it. Each turn a caller runs TickTileNoCR for frozen tiles and
 * iterates the TickTileWithCR coroutine for bombs and runestones. Those paths count down, spawn
 * abilities through TurnManager, and report explosions or destruction to the board.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using SpaceCat.Sound;

public class TileBehavior : MonoBehaviour
{
	/// <summary>
	/// Bomb trigger names. Each must match a trigger parameter in the tile's Animator controller to
	/// have any effect.
	/// </summary>
	private const string CREATE_BOMB_TRIGGER_NAME 		= "CreateBomb";
	private const string BOMB_EXPLORE_TRIGGER_NAME 		= "BombExplode";
	private const string BOMB_TICK_TRIGGER_NAME 		= "BombTick";
	private const string BOMB_DISARM_TRIGGER_NAME 		= "BombDisarm";
	
	/// <summary>
	/// Runestone tiles fire only these triggers, and ResetAllTriggers clears only these for them.
	/// </summary>
	private const string RUNESTONE_TICK_TRIGGER_NAME 	= "RuneStoneActivate";
	private const string RUNESTONE_DESTROY_TRIGGER_NAME = "RuneStoneDestroy";
	private const string RUNESTONE_DISABLED_TRIGGER_NAME= "RuneStoneDisabled";
	private const string RUNESTONE_NORMAL_TRIGGER_NAME 	= "RuneStoneNormal";

	/// <summary>
	/// This is a mask of attributes that this tile hold
	/// It should be use when comparing tile alignment with other tiles or booster (as in Booster's TileDestroyMask)
	/// </summary>
	[SerializeField]
	private int m_TileMatchMask = -1; // Default is all matched.

	[SerializeField]
	private string m_sTileID;

	[SerializeField]
	private TileAlignment m_TileAlignemnt = TileAlignment.RED;

	[SerializeField]
	private bool m_bAutoDestroy = true;	// Destroy the game object on onDestroyed()
	
	[SerializeField]
	private BoxCollider2D m_touchCollider;

	[SerializeField]
	private Text m_unselectedPreviousTurnText;
	[SerializeField]
	private Text m_unselectedCurrentTurnText;
	[SerializeField]
	private Text m_selectedPreviousTurnText;
	[SerializeField]
	private Text m_selectedCurrentTurnText;

	/// <summary>
	/// Fetched from the children in Start, so it is still null before Start runs. That is why
	/// Initialize and SetAsBomb check it.
	/// </summary>
	private Animator m_pAnimator;			// To control animation state
	private BoxCollider2D m_pCollider;		// To control state
	private TileSoundBehavior m_tileSoundBehavior;

	private TileState m_eState = TileState.NONE;
	/// <summary>
	/// ChangeState only records the request here. Update applies it and sets this back to NONE, so
	/// if several requests arrive in one frame only the last one takes effect.
	/// </summary>
	private TileState m_nextTileState = TileState.NONE;

	/// <summary>
	/// An optional trigger name that replaces the default trigger of the pending state. Null or
	/// empty means the default is used.
	/// </summary>
	private string m_nextAnimOverride = string.Empty;

	/// <summary>
	/// FreezeTile adds to this count and DecrementFrozenTurnCount lowers it. The tile thaws when
	/// the count reaches zero.
	/// </summary>
	private int m_frozenTurnCount 		= 0; 	// How many turns left until it will thaw
	private FrozenTileUI m_frozenTileUI = null;

	private TileBehaviorType m_tileType = TileBehaviorType.NORMAL;

	/// <summary>
	/// Values handed to TurnManager: this one when the bomb explodes, the runestone pair on every
	/// runestone tick or on its destruction.
	/// </summary>
	private int m_bombSpawnOnDestroyAbility 	= 0;
	/// <summary>
	/// -1 means no countdown. DecrementBombTurnCount acts only while the value is above zero.
	/// </summary>
	private int m_bombAutoDestroyInTurns 		= -1;
	private int m_runestoneAbility				= 0;
	private int m_runestoneOnDestroyAbility		= 0;

	[SerializeField]
	[Tooltip("Values range from 0 to ~.5 on average")]
	private float m_velocitySoundThreshold 	= 0.3f;

	private string m_creationAnim = string.Empty;
	/// <summary>
	/// Cleared while the board holds the tile kinematic and set again 0.1 s after release.
	/// OnCollisionEnter2D checks it before playing any sound.
	/// </summary>
	private bool m_canPlaySound = true;

	/// <summary>
	/// Seconds left of the current bomb tick animation. TickTileWithCR counts it down and keeps
	/// yielding until it reaches zero.
	/// </summary>
	private float m_bombAnimationWaitTime = 0f;

	public int 					Row { get; set; }
	public int 					Col { get; set; }
	public string 				TileID 			{ get { return m_sTileID; } }
	public TileAlignment 		TileColor 		{ get { return m_TileAlignemnt; } }
	public int 				    TileMatchMask   { get { return m_TileMatchMask; } }
	public bool 				AutoDestroy 	{ get { return m_bAutoDestroy; } set { m_bAutoDestroy = value; } }
	public BoardBehavior 		Board 			{ get; private set; }
	public Ability 				BoostAbility 	{ get; set; }
	public TileState 			CurrentState 	{ get { return m_eState; } }
	public bool					IsFrozen		{ get { return m_tileType == TileBehaviorType.FROZEN; } }
	public bool					IsBomb			{ get { return m_tileType == TileBehaviorType.BOMB; } }
	public bool					IsRunestone		{ get { return m_tileType == TileBehaviorType.RUNESTONE; } }

	/// <summary>
	/// Set when a bomb explodes or a runestone reaches row 0, in the same step that reports the
	/// tile to the board.
	/// </summary>
	public bool					WillBeDestroyed	{ get; private set; }

	public void Initialize(BoardBehavior a_board, int a_row, int a_col, bool a_isRunestone, int a_runestoneAbility, int a_runestoneOnDestroyAbility)
	{
		Board = a_board;
		Row = a_row;
		Col = a_col;
		// The type is reset here, so a tile made a bomb or frozen before this call becomes normal
		// or a runestone again.
		m_tileType = TileBehaviorType.NORMAL;

		if(a_isRunestone)
		{
			m_tileType = TileBehaviorType.RUNESTONE;
		}

		m_runestoneAbility = a_runestoneAbility;
		m_runestoneOnDestroyAbility = a_runestoneOnDestroyAbility;

		// Clears the Animator's bomb flag for non-runestone tiles. This is skipped before Start,
		// while the Animator is not fetched yet.
		if(!IsRunestone && m_pAnimator != null)
		{
			m_pAnimator.SetBool("BombState", false);
		}
	}

	/// <summary>
	/// If the Animator or collider is missing, Start logs an error and returns early. The sound
	/// behaviour then stays unset and no creation animation plays.
	/// </summary>
	void Start()
	{
		//Load Prefab Components
		m_pAnimator = gameObject.GetComponentInChildren<Animator>();
		if (m_pAnimator == null)
		{
			Platform.Logging.Logger.LogError("TileBehavior", "Animator is missing from tile.");
			return;
		}

		m_pCollider = gameObject.GetComponent<BoxCollider2D>();
		if (m_pCollider == null)
		{
			Platform.Logging.Logger.LogError("TileBehavior", "BoxCollider2D is missing from tile.");
			return;
		}

		m_tileSoundBehavior = gameObject.GetComponentInChildren<TileSoundBehavior>();

		// A bomb set up before Start could not reach the Animator, so its bomb flag and creation
		// trigger are applied here. Other tiles play the clip stored by SetTileCreationAnimation,
		// if one was set.
		if(!IsBomb)
		{
			if(!string.IsNullOrEmpty(m_creationAnim))
			{
				m_pAnimator.Play(m_creationAnim);
			}
		}
		else
		{
			m_pAnimator.SetBool("BombState", true);
			m_pAnimator.SetTrigger(CREATE_BOMB_TRIGGER_NAME);
		}
	}

	/// <summary>
	/// Not a built-in Unity message, so it runs only when something invokes it by name. It destroys
	/// the whole GameObject unless AutoDestroy was turned off.
	/// </summary>
	void OnDestroyed()
	{
		if(m_bAutoDestroy)
		{
			Destroy(gameObject);
		}
	}

	/// <summary>
	/// Each sound helper does nothing when Start found no TileSoundBehavior.
	/// </summary>
	public void PlayDestroySound()
	{
		if(m_tileSoundBehavior != null)
		{
			m_tileSoundBehavior.PlayDestroySound();
		}
	}

	public void PlayDeselectionSound()
	{
		if(m_tileSoundBehavior != null)
		{
			m_tileSoundBehavior.PlayDeselectionSound();
		}
	}

	public void PlaySelectionSound(int a_count)
	{
		if(m_tileSoundBehavior != null)
		{
			m_tileSoundBehavior.PlaySelectionSound(a_count);
		}
	}

	public void PlayCollisionSound()
	{
		if(m_tileSoundBehavior != null)
		{
			m_tileSoundBehavior.PlayCollisionSound();
		}
	}

	public void ChangeState( TileState a_eState, string a_sAnimOverride )
	{
		m_nextTileState = a_eState;
		m_nextAnimOverride = a_sAnimOverride;
	}

	public void ChangeState( TileState a_eState )
	{
		ChangeState(a_eState, null);
	}

	//Called every frame
	void Update()
	{
		// A request for the state the tile is already in is ignored, so calling ChangeState again
		// with the same state does not refire its trigger.
		if ( m_nextTileState != TileState.NONE && m_eState != m_nextTileState )
		{
			m_eState = m_nextTileState;
			m_nextTileState = TileState.NONE;

			// Most cases reset every trigger first, so a trigger set earlier but not yet consumed
			// cannot fire after the new one.
			switch ( m_eState )
			{
			case TileState.NORMAL:
				ResetAllTriggers();
				if(!IsRunestone)
				{
					m_pAnimator.SetTrigger(string.IsNullOrEmpty(m_nextAnimOverride) ? "Normal" : m_nextAnimOverride);
				}
				else
				{
					m_pAnimator.SetTrigger(RUNESTONE_NORMAL_TRIGGER_NAME);
				}
				
				break;
				
			// A bomb fires its disarm trigger, and a runestone fires nothing here. Every destroyed
			// tile moves to its parent's last sibling slot, which draws it above its siblings.
			case TileState.DESTROYED:
				ResetAllTriggers();
				if (!IsBomb)
				{
					if(!IsRunestone)
					{
						m_pAnimator.SetTrigger(string.IsNullOrEmpty(m_nextAnimOverride) ? "Destroyed" : m_nextAnimOverride);
					}
					transform.SetAsLastSibling();
				}
				else
				{
					m_pAnimator.SetTrigger(BOMB_DISARM_TRIGGER_NAME);
					transform.SetAsLastSibling();
				}
				break;
				
			case TileState.SELECTED:
				ResetAllTriggers();
				m_pAnimator.SetTrigger(string.IsNullOrEmpty(m_nextAnimOverride) ? "Selected" : m_nextAnimOverride);
				break;
				
			case TileState.CHAIN1:
				ResetAllTriggers();
				m_pAnimator.SetTrigger(string.IsNullOrEmpty(m_nextAnimOverride) ? "Chain1" : m_nextAnimOverride);
			break;
			
			case TileState.DISABLED:
				ResetAllTriggers();
				if(!IsRunestone)
				{
					m_pAnimator.SetTrigger(string.IsNullOrEmpty(m_nextAnimOverride) ? "Disabled" : m_nextAnimOverride);
				}
				else
				{
					m_pAnimator.SetTrigger(RUNESTONE_DISABLED_TRIGGER_NAME);

				}
			break;
			
			case TileState.TRANSFORM:
				ResetAllTriggers();
				if(!IsRunestone)
				{
					m_pAnimator.SetTrigger(string.IsNullOrEmpty(m_nextAnimOverride) ? "Transform" : m_nextAnimOverride);
				}
				break;
				
			// This case skips ResetAllTriggers, so triggers set earlier stay pending alongside
			// this one.
			case TileState.ABILITY_TARGET:
				if(!IsRunestone)
				{
					m_pAnimator.SetTrigger(string.IsNullOrEmpty(m_nextAnimOverride) ? "BoardAbilityIdle" : m_nextAnimOverride);
				}
				break;
			}
		}
	}

	/// <summary>
	/// Clears only the trigger set that belongs to the tile's kind. Runestones use the four
	/// runestone triggers; all other tiles use the remaining names.
	/// </summary>
	private void ResetAllTriggers()
	{
		if(!IsRunestone)
		{
			m_pAnimator.ResetTrigger("Normal");
			m_pAnimator.ResetTrigger("Disabled");
			m_pAnimator.ResetTrigger("Selected");
			m_pAnimator.ResetTrigger("Destroyed");

			m_pAnimator.ResetTrigger("TransformBlue");
			m_pAnimator.ResetTrigger("TransformGreen");
			m_pAnimator.ResetTrigger("TransformRed");
			m_pAnimator.ResetTrigger("TransformYellow");

			m_pAnimator.ResetTrigger("Chain1");
			m_pAnimator.ResetTrigger("BoardAbilityIdle");
			m_pAnimator.ResetTrigger("BoardAbilityHighlight");
			m_pAnimator.ResetTrigger("ActivateBoost");
			m_pAnimator.ResetTrigger("AbilityDestroy");
			m_pAnimator.ResetTrigger(BOMB_TICK_TRIGGER_NAME);
			m_pAnimator.ResetTrigger(BOMB_EXPLORE_TRIGGER_NAME);
			m_pAnimator.ResetTrigger(BOMB_DISARM_TRIGGER_NAME);
		}
		else
		{
			m_pAnimator.ResetTrigger(RUNESTONE_TICK_TRIGGER_NAME);
			m_pAnimator.ResetTrigger(RUNESTONE_DESTROY_TRIGGER_NAME);
			m_pAnimator.ResetTrigger(RUNESTONE_DISABLED_TRIGGER_NAME);
			m_pAnimator.ResetTrigger(RUNESTONE_NORMAL_TRIGGER_NAME);
		}
	}

	/// <summary>
	/// The overlay is instantiated once under this tile and then reused. It shows
	/// m_frozenTurnCount, so call FreezeTile first if the right number should appear.
	/// </summary>
	public void CreateFrozenArt(GameObject a_freezePrefab)
	{
		if(m_frozenTileUI == null)
		{
			GameObject frozenTileUI = Instantiate(a_freezePrefab) as GameObject;
			frozenTileUI.transform.SetParent(transform, false);
			m_frozenTileUI = frozenTileUI.GetComponent<FrozenTileUI>();
		}

		if(m_frozenTileUI != null)
		{
			m_frozenTileUI.FreezeTile(m_frozenTurnCount);
		}
	}

	/// <summary>
	/// The chain position argument is not used; every chained tile gets CHAIN1.
	/// </summary>
	public void ChainTile(int a_tileInChain)
	{
		ChangeState(TileState.CHAIN1);
	}

	/// <summary>
	/// Looks for an Animator layer named "Boost", gives it full weight and fires ActivateBoost.
	/// Without such a layer, only BoostAbility is stored.
	/// </summary>
	public void BoostTile(BoardBoost a_Boost)
	{
		// Assumes Boost is the layer name for the boost for the animator 
		for(int i = 0; i < m_pAnimator.layerCount; i++)
		{
			if(m_pAnimator.GetLayerName(i) == "Boost")
			{
				m_pAnimator.SetLayerWeight(i, 1);
				m_pAnimator.SetTrigger("ActivateBoost");
				break;
			}
		}
		BoostAbility = a_Boost.BoostAbility;
	}

	/// <summary>
	/// While the board moves the tile, any pending re-enable is cancelled and sounds stay off.
	/// Release schedules the re-enable 0.1 s later.
	/// </summary>
	public void SetKinematic(bool a_kinematic)
	{
		rigidbody2D.isKinematic = a_kinematic;

		if(a_kinematic)
		{
			// While being controlled by the Board Manager we don't want any sounds being played
			CancelInvoke("OnEnableSound");
			m_canPlaySound = false;
		}
		else
		{
			// Prevent any sounds that might be triggered by the board manager being controlled
			// After the board manager gives up control
			Invoke("OnEnableSound", 0.1f);
		}
	}

	void OnEnableSound()
	{
		m_canPlaySound = true;
	}

	/// <summary>
	/// A sound plays only for a hit from below the top edge of the board, measured as half its
	/// height, so the tile must be below that point. The other object must be a non-tile or a tile
	/// in the same column.
	/// </summary>
	void OnCollisionEnter2D(Collision2D a_other)
	{
		// Don't play the collision sound, if the the other object is a tile and 
		// The other tile is not in the same column as us
		TileBehavior otherTile = a_other.gameObject.GetComponent<TileBehavior>();

		// Null check: Don't play the collision sound if the y position is above the top of the board
		// Velocity check: Don't play if we don't have a high enough velocity
		if(Board != null && m_canPlaySound && (otherTile && 
			otherTile.Col == Col || !otherTile) && transform.localPosition.y < ((Board.transform as RectTransform).sizeDelta.y / 2f))
		{
			Vector2 velocity = rigidbody2D.velocity;
			// Example with threshold 0.3: falling at -0.5 onto a tile moving at -0.1 gives a
			// difference of 0.4 and plays the sound. Falling onto a non-tile needs only a downward
			// speed above 0.3.
			if(-velocity.y > m_velocitySoundThreshold)
			{
				if(otherTile)
				{
					Vector2 otherTileVelocity = otherTile.rigidbody2D.velocity;
					if(Mathf.Abs(otherTileVelocity.y - rigidbody2D.velocity.y) > m_velocitySoundThreshold)
					{
						PlayCollisionSound();
					}
				}
				else
				{
					PlayCollisionSound();
				}
			}
		}
	}

	public void EnableTouchCollider(bool a_enable)
	{
		if(m_touchCollider != null)
		{
			m_touchCollider.enabled = a_enable;
		}
	}

	/// <summary>
	/// An empty name is ignored and the previous creation clip is kept.
	/// </summary>
	public void SetTileCreationAnimation(string a_anim)
	{
		if(!string.IsNullOrEmpty(a_anim))
		{
			m_creationAnim = a_anim;
		}
	}

	/// <summary>
	/// Decrements the frozen turn count.
	/// </summary>
	private void DecrementFrozenTurnCount()
	{
		// Does nothing at zero. Going from 2 to 1 only updates the overlay counter; going from 1
		// to 0 thaws the tile.
		if(m_frozenTurnCount > 0)
		{
			m_frozenTurnCount--;
			if(m_frozenTileUI != null)
			{
				m_frozenTileUI.UpdateTurnCounter(m_frozenTurnCount);
			}

			if(m_frozenTurnCount == 0)
			{
				ThawFreeze();
			}
		}
	}

	/// <summary>
	/// Apply to this tile a freeze that will last for a certain number of turns.
	/// </summary>
	/// <param name="a_addFrozenTurnCount"></param>
	public void FreezeTile(int a_addFrozenTurnCount = 0)
	{
		// FreezeTile(0) freezes the tile without a countdown. A count of zero is never lowered, so
		// such a tile stays frozen until BreakFreeze or ThawFreeze runs.
		m_frozenTurnCount += a_addFrozenTurnCount;
		m_tileType = TileBehaviorType.FROZEN;
	}

	/// <summary>
	/// BreakFreeze and ThawFreeze differ only in the overlay animation they play, and both do
	/// nothing unless the tile is frozen. Dropping the reference makes the next CreateFrozenArt
	/// build a new overlay.
	/// </summary>
	public void BreakFreeze(bool a_animate=true)
	{
		if(m_tileType == TileBehaviorType.FROZEN)
		{
			m_frozenTurnCount = 0;
			m_tileType = TileBehaviorType.NORMAL;
			if(m_frozenTileUI != null)
			{
				if(a_animate)
				{
					m_frozenTileUI.BreakFrozenTile();
				}
				else
				{
					m_frozenTileUI.DeleteObject();
				}
				m_frozenTileUI = null;
			}
		}
	}

	public void ThawFreeze(bool a_animate=true)
	{
		if(m_tileType == TileBehaviorType.FROZEN)
		{
			m_frozenTurnCount = 0;
			m_tileType = TileBehaviorType.NORMAL;
			if(m_frozenTileUI != null)
			{
				if(a_animate)
				{
					m_frozenTileUI.ThawFrozenTile();
				}
				else
				{
					m_frozenTileUI.DeleteObject();
				}
				m_frozenTileUI = null;
			}
		}
	}

	/// <summary>
	/// Both counter texts start at the full count. The Animator is updated here only if Start has
	/// run; otherwise Start applies the bomb state.
	/// </summary>
	public void SetAsBomb(int a_spawnOnDestroyAbility, int a_numTurns)
	{
		m_tileType = TileBehaviorType.BOMB;
		m_bombSpawnOnDestroyAbility = a_spawnOnDestroyAbility;
		m_bombAutoDestroyInTurns = a_numTurns;
		UpdateBombCurrentTurnText(m_bombAutoDestroyInTurns);
		UpdateBombPreviousTurnText(m_bombAutoDestroyInTurns);

		if(m_pAnimator != null)
		{
			m_pAnimator.SetBool("BombState", true);
			m_pAnimator.SetTrigger(CREATE_BOMB_TRIGGER_NAME);
		}
	}

	/// <summary>
	/// The current-turn text changes as soon as the count drops. The previous-turn text follows
	/// after the tick animation, so the two differ while it plays.
	/// </summary>
	public void UpdateBombCurrentTurnText(int a_val)
	{
		if(m_unselectedCurrentTurnText != null)
		{
			m_unselectedCurrentTurnText.text = a_val.ToString();
		}

		if(m_selectedCurrentTurnText != null)
		{
			m_selectedCurrentTurnText.text = a_val.ToString();
		}
	}

	public void UpdateBombPreviousTurnText(int a_val)
	{
		if(m_unselectedPreviousTurnText != null)
		{
			m_unselectedPreviousTurnText.text = a_val.ToString();
		}

		if(m_selectedPreviousTurnText != null)
		{
			m_selectedPreviousTurnText.text = a_val.ToString();
		}
	}

	private void DecrementBombTurnCount()
	{
		// Example with 3 turns: 3 to 2 ticks, 2 to 1 ticks, and 1 to 0 explodes. Resetting the
		// wait time stops an explosion from waiting on an earlier tick.
		if(m_bombAutoDestroyInTurns > 0)
		{
			m_bombAutoDestroyInTurns --;
			UpdateBombCurrentTurnText(m_bombAutoDestroyInTurns);
			m_bombAnimationWaitTime = 0f;

			if(m_bombAutoDestroyInTurns == 0)
			{
				BombExplode();
			}
			else
			{
				BombTick();
			}
		}
	}

	private void BombExplode()
	{
		// The time PlayTrigger returns is passed to the board along with the exploding tile.
		float animTime = GameObjectTools.PlayTrigger(m_pAnimator, BOMB_EXPLORE_TRIGGER_NAME, 0);
		TurnManager.sm_Instance.SpawnBombAbility(m_bombSpawnOnDestroyAbility);
		WillBeDestroyed = true;
		Board.BombExploded(this, animTime);
	}

	private void BombTick()
	{
		m_bombAnimationWaitTime = GameObjectTools.PlayTrigger(m_pAnimator, BOMB_TICK_TRIGGER_NAME, 0);
		if(m_bombAnimationWaitTime > 0)
		{
			// Waits 0.1 s less than the animation, so the previous-turn text updates just before
			// the animation ends. A time of zero or less updates it at once.
			Runnable.Run(UpdateBombTickAfterAnimationCR(m_bombAnimationWaitTime - 0.1f),
				"UpdateBombTickAfterAnimation");
		}
		else
		{
			UpdateBombTickAfterAnimation();
		}

	}

	private IEnumerator UpdateBombTickAfterAnimationCR(float a_waitTime)
	{
		yield return new WaitForSeconds(a_waitTime);
		UpdateBombTickAfterAnimation();
	}

	private void UpdateBombTickAfterAnimation()
	{
		UpdateBombPreviousTurnText(m_bombAutoDestroyInTurns);
	}

	private void TickRunestone()
	{
		// At row 0 the runestone spawns its on-destroy ability and is reported to the board. On
		// any other row it spawns its regular ability on every tick.
		if(Row == 0)
		{
			// Runestone is out of reach
			float animTime = GameObjectTools.PlayTrigger(m_pAnimator, RUNESTONE_DESTROY_TRIGGER_NAME, 0);
			TurnManager.sm_Instance.SpawnRunestoneAbility(m_runestoneOnDestroyAbility);
			Board.RunestoneDestroy(this, animTime);
			WillBeDestroyed = true;
		}
		else
		{
			// Runestone is in reach
			GameObjectTools.PlayTrigger(m_pAnimator, RUNESTONE_TICK_TRIGGER_NAME, 0);
			TurnManager.sm_Instance.SpawnRunestoneAbility(m_runestoneAbility);
		}
	}

	/// <summary>
	/// Handles only frozen tiles. Bomb and runestone countdowns run through TickTileWithCR instead.
	/// </summary>
	public void TickTileNoCR()
	{
		switch(m_tileType)
		{
			case TileBehaviorType.NORMAL:
			break;
			
			case TileBehaviorType.FROZEN:
			{
				DecrementFrozenTurnCount();
			}
			break;
		}
	}

	public IEnumerator TickTileWithCR()
	{
		switch(m_tileType)
		{
			case TileBehaviorType.BOMB:
			{
				DecrementBombTurnCount();
				// Keeps yielding one frame at a time while a bomb ability is executing or tick
				// animation time remains. For example, a 0.8 s tick at 60 fps yields about 48
				// frames.
				while((TurnManager.sm_Instance != null && TurnManager.sm_Instance.IsBombAbilityExecuting()) ||
					m_bombAnimationWaitTime > 0)
				{
					m_bombAnimationWaitTime -= Time.deltaTime;
					if(m_bombAnimationWaitTime <= 0)
					{
						m_bombAnimationWaitTime = 0;
					}
					yield return null;
				}
			}
			break;

			case TileBehaviorType.RUNESTONE:
			{
				TickRunestone();
				// Runestones wait only for their ability to finish, not for their animation.
				while(TurnManager.sm_Instance != null && TurnManager.sm_Instance.IsRunstoneAbilityExecuting())
				{
					yield return null;
				}
			}
			break;
		}
	}
}
