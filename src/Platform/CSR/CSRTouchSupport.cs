namespace Platform.CSR
{
    /// <summary>
    /// Manages touching for displaying the CSR
    /// </summary>
    public class CSRTouchSupport : UnityEngine.MonoBehaviour
    {
        #region Private and Serialized Fields

        /// <summary>
        /// How long (in seconds) the player must hold to show the CSR menu
        /// </summary>
        [UnityEngine.TooltipAttribute("How long (in seconds) the player must hold to show the CSR menu.")]
        [UnityEngine.SerializeField]
        private float m_holdTimeSec = 3f;

        /// <summary>
        /// Whether or not the player is currently double touching the screen
        /// </summary>
        private bool m_isDoubleTouching = false;

        /// <summary>
        /// Whether or not it's a long tap
        /// </summary>
        private bool m_longTap = false;

        /// <summary>
        /// Whether the position was shifted significantly when touching 
        /// </summary>
        private bool m_posShifted = false;

        /// <summary>
        /// The time that the player started tapping
        /// </summary>
        private float m_tapStartTime = 0f;
        
        /// <summary>
        /// The starting position of the player's touch
        /// </summary>
        private UnityEngine.Vector3 m_startPos = UnityEngine.Vector3.zero;

        #endregion // Private and Serialized Fields



        #region Unity Lifecycle

        /// <summary>
        /// Checks for two-finger touch
        /// </summary>
        private void Update()
        {
            // Exactly two touches are required; a third finger or lifting one ends the hold and
            // restarts the timer.
            if (UnityEngine.Input.touchCount == 2)
            {
                // Only the first frame of a two-finger hold records the start time and position
                // and clears the flags.
                if (!m_isDoubleTouching)
                {
                    m_isDoubleTouching = true;
                    m_tapStartTime = UnityEngine.Time.time;

                    m_longTap = false;
                    m_posShifted = false;
                    m_startPos = UnityEngine.Input.mousePosition;
                }
                else
                {
                    // Uses the mouse position, which on touch devices follows touch input, and
                    // compares it in 2D, dropping z. Moving more than 20 pixels cancels the hold
                    // until both fingers lift.
                    if (UnityEngine.Vector2.Distance(UnityEngine.Input.mousePosition, m_startPos) > 20f)
                    {
                        m_posShifted = true;
                    }

                    // Shows the menu once per hold: with the default 3 seconds, a still hold
                    // starting at 10.0s triggers on the first frame after 13.0s.
                    if (!m_longTap && !m_posShifted && (UnityEngine.Time.time - m_tapStartTime > m_holdTimeSec))
                    {
                        m_longTap = true;

                        // show csr menu!
                        CSRManager csr = CSRManager.Instance();
                        // The manager may not exist yet, so the gesture does nothing then.
                        if (csr != null)
                        {
                            csr.ShowCSRMenu();
                        }
                    }
                }
            }
            else
            {
                m_isDoubleTouching = false;
            }
        }

        #endregion // Unity Lifecycle
    }
}
