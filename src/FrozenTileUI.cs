/*
 * Drives the visuals and sounds of a frozen tile. FreezeTile plays the freeze trigger and, on its
 * first call, spawns a turn counter under the spawn parent. UpdateTurnCounter then pushes each
 * countdown value to that counter, to a plain text label, or to both. BreakFrozenTile and
 * ThawFrozenTile play the explode trigger and schedule DeleteObject. The counter instance is
 * created once and reused if the tile is frozen again.
 */
using UnityEngine;
using UnityEngine.UI;

public class FrozenTileUI : MonoBehaviour
{
    [SerializeField] private Animator m_animator;
    [SerializeField] private string m_freezeTileAnimation;
    [SerializeField] private string m_explodeTileAnimation;

    [SerializeField] private Text m_turnCounter; // This can be used instead of the regular fancy turn counter if you want a boring text ui...

    [SerializeField] private TurnCounter m_turnCounterPrefab;
    [SerializeField] private GameObject m_turnCounterSpawnParent;

    [SerializeField] private SpecificSoundGroup m_freezeSound;
    [SerializeField] private SpecificSoundGroup m_countDownSound;
    [SerializeField] private SpecificSoundGroup m_breakSound;
    [SerializeField] private SpecificSoundGroup m_thawSound;

    /// <summary>
    /// Stays null until FreezeTile runs, so UpdateTurnCounter skips the spawned counter before the
    /// first freeze.
    /// </summary>
    private TurnCounter m_turnCounterInstance;

    public void UpdateTurnCounter( int a_turnsRemaining )
    {
      if ( m_turnCounterInstance != null )
      {
        m_turnCounterInstance.SetRemainingTurns( a_turnsRemaining );
        m_turnCounterInstance.AnimateRemainingTurns( false );
        // The countdown sound plays only when a spawned counter exists, not for a text-only setup.
        m_countDownSound.Play();

        // We turn off the turn counter, since the tile will be broken at this point. 
        if ( a_turnsRemaining == 0 )
        {
          m_turnCounterInstance.gameObject.SetActive( false );
        }
      }

      if ( m_turnCounter != null )
      {
        m_turnCounter.text = a_turnsRemaining.ToString();
      }
    }

    public void FreezeTile( int a_turns )
    {
      if ( m_animator != null )
      {
        m_freezeSound.Play();
        m_animator.SetTrigger( m_freezeTileAnimation );
      }

      // Refreezing a tile that is already frozen keeps the existing counter and only resets its
      // count.
      if ( m_turnCounterInstance == null )
      { 
        GameObject instanceObj = Instantiate( m_turnCounterPrefab.gameObject ) as GameObject;
        instanceObj.gameObject.transform.SetParent( m_turnCounterSpawnParent.transform, false );
        m_turnCounterInstance = instanceObj.GetComponent<TurnCounter>();
      }

      if ( m_turnCounterInstance != null )
      {
        m_turnCounterInstance.SetRemainingTurns( a_turns );
        // Passes true here, whereas UpdateTurnCounter passes false on each tick.
        m_turnCounterInstance.AnimateRemainingTurns( true );
      }
    }

    public void BreakFrozenTile()
    {
      if ( m_animator != null )
      {
        float totalTime = GameObjectTools.PlayTrigger( m_animator, m_explodeTileAnimation, 0 );
        m_breakSound.Play();
        // The string must match the DeleteObject method name. With no animator, nothing is
        // scheduled and the object stays.
        Invoke( "DeleteObject", totalTime );
      }
    }

    public void ThawFrozenTile()
    {
      if( m_animator != null )
      {
        // Thawing reuses the explode trigger; only the sound differs from breaking.
        float totalTime = GameObjectTools.PlayTrigger( m_animator, m_explodeTileAnimation, 0 );
        m_thawSound.Play();
        Invoke( "DeleteObject", totalTime );
      }
    }

    public void DeleteObject()
    {
      // We need to delete the turn counter immediately, since it currently sticks around until it's fully faded out. 
      DestroyImmediate( m_turnCounterInstance.gameObject );
      // Destroy takes effect at the end of the frame, unlike the immediate counter removal above.
      Destroy( gameObject );
    }
}
