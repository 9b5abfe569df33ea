/*
 * Reacts to one character's board events and shows combo feedback. On each selection change it
 * finds the matching combo rank, swaps the indicator over the character, fires character and
 * indicator animation triggers and shows a chain bonus label. As single tiles are destroyed it
 * counts them, shows boost labels and shows chain text. When the whole chain is destroyed it
 * executes boost abilities, shows random kudos text with sound and runs each matching rank's
 * results. State shared by the three handlers (active rank, previous selection length, destroyed
 * tiles, count and delay) is reset only by ClearText, which OnTilesDestroyed schedules after
 * m_chainDelayTime seconds.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Platform.Logging;
using UnityEngine.UI;

[RequireComponent(typeof(Character))]
public class ComboBehavior : MonoBehaviour
{
    /// <summary>
    /// One configurable combo tier. Its requirements decide whether the current chain qualifies,
    /// and the rest of its fields choose the animations, labels, sprites, kudos text, sounds and
    /// results. Prefabs are referenced by template ID and loaded lazily through AssetCacher on
    /// first request.
    /// </summary>
    [System.Serializable]
    public class ComboRank
    {
        /// <summary>
        /// Tested against an EventParticipant that carries this character and the tiles; every
        /// handler uses it to decide whether the rank applies.
        /// </summary>
        public RequirementList m_Requirements = new RequirementList();
        /// <summary>
        /// When true, a match ends the scan over m_Ranks. When false, later ranks are still tested,
        /// and in OnTilesSelected a later match replaces this one as the chosen rank.
        /// </summary>
        public bool m_bExclusive = true;
        /// <summary>
        /// Skips both the per-tile chain animation on selection and the chain text on single-tile
        /// destruction for this rank, even when the component enables them.
        /// </summary>
        public bool m_suppressChainComboTileAnimation = false;
        /// <summary>
        /// Read only in OnTilesDestroyed; when false, this rank's kudos and results can still run
        /// after the character has died.
        /// </summary>
        public bool m_requiresAlive = true;

        /// <summary>
        /// Zero means no indicator: GetComboIndicator then returns null, and selection treats the
        /// rank as having no chain bonus.
        /// </summary>
        [TemplateIDField(typeof(GameObject), "Combo Indicator Prefab", "Combo Indicator Prefab.")]
        public int m_ComboIndicatorTID = 0; //template object ID
        /// <summary>
        /// Loaded prefab for m_ComboIndicatorTID, filled on the first GetComboIndicator call that
        /// has a non-zero ID.
        /// </summary>
        private GameObject m_ComboIndicatorCache = null;

        /// <summary>
        /// Trigger set on the character's Skeleton animator when this rank becomes active while the
        /// selection is growing; an empty value sets no trigger.
        /// </summary>
        public string m_sCharacterAnimation = string.Empty;
        /// <summary>
        /// Trigger fired by PlayExitAnim while this rank is still the active one and the selection
        /// did not grow.
        /// </summary>
        public string m_sExitCharacterAnimation = string.Empty;
        /// <summary>
        /// Trigger set on the indicator's animator. For the hero, under the body check in
        /// OnTilesSelected, a "_female" suffix is appended, so the indicator animator needs both
        /// trigger names.
        /// </summary>
        public string m_sIndicatorAnimation = string.Empty;
        public ResultList m_Results = new ResultList();
        public Sprite m_pChainBonusSprite = null;
        /// <summary>
        /// Label written into the Text component of the chain bonus prefab when this rank becomes
        /// active.
        /// </summary>
        public LocalizationText m_sChainBonusName = new LocalizationText("ChainBonus", "ChainBonusName");
        public Sprite m_sChainBonusTimesSprite = null;
        public Sprite m_spriteChainImage =  null;
        /// <summary>
        /// Text for the floating chain label on a destroyed tile; it must be set on any rank that
        /// can show chain text, because its Text is read directly.
        /// </summary>
        public LocalizationText m_ChainText = null;
        /// <summary>
        /// Enables the kudos popup when the chain is destroyed. Start also takes the first rank
        /// with this set and a floating text prefab and creates that prefab once.
        /// </summary>
        public bool m_displayKudosText = false;

        [TemplateIDField(typeof(GameObject), "Floating Text Template", "Floating Text Template.")]
        public int m_FloatingTextTID = 0;
        private GameObject m_floatTextCache = null;
        /// <summary>
        /// Kudos lines, one picked at random. The same index selects the clip from the kudos audio
        /// arrays, so those arrays should line up entry for entry with this one.
        /// </summary>
        public LocalizationText[] m_textList = null;
        public SpecificSoundGroup[] m_tempKudosAudioClip = null;
        /// <summary>
        /// Used instead of m_tempKudosAudioClip when it has entries and the player locale is not
        /// en-US.
        /// </summary>
        public SpecificSoundGroup[] m_NonEnKudosAudioClip = null;

        /// <summary>
        /// Played when chain text appears, and only if it has a non-zero sound bank and a non-empty
        /// group.
        /// </summary>
        public SpecificSoundGroup m_ChainBonusAudioClip = null;

        /// <summary>
        /// Drops every reference held by the rank when the garbage collector finalizes it.
        /// </summary>
        ~ComboRank()
        {
            m_sCharacterAnimation = null;
            m_sExitCharacterAnimation = null;
            m_sIndicatorAnimation = null;
            m_Requirements = null;
            m_Results = null;
            m_pChainBonusSprite = null;
            m_sChainBonusName = null;
            m_sChainBonusTimesSprite = null;
            m_spriteChainImage = null;
            m_ChainText = null;
            m_textList = null;
            m_tempKudosAudioClip = null;
            m_NonEnKudosAudioClip = null;
            m_ChainBonusAudioClip = null;
            m_floatTextCache = null;
            m_ComboIndicatorCache = null;
        }

        /// <summary>
        /// Returns the cached floating text prefab and loads it through AssetCacher on first use. A
        /// zero template ID returns null and leaves the cache empty, so the check repeats on every
        /// call.
        /// </summary>
        public GameObject GetFloatingText()
        {
            if(m_floatTextCache == null)
            {
                if(m_FloatingTextTID == 0)
                {
                    return null;
                }
                m_floatTextCache = AssetCacher.Instance().CacheAsset(m_FloatingTextTID);
            }

            return m_floatTextCache;
        }

        /// <summary>
        /// Same lazy load for the indicator prefab. OnTilesSelected compares the returned reference
        /// with m_pActiveComboIndicator to decide whether the shown instance must be replaced.
        /// </summary>
        public GameObject GetComboIndicator()
        {
            if(m_ComboIndicatorCache == null)
            {
                if(m_ComboIndicatorTID == 0)
                {
                    return null;
                }
                m_ComboIndicatorCache = AssetCacher.Instance().CacheAsset(m_ComboIndicatorTID);
            }

            return m_ComboIndicatorCache; 
        }
    }

    public const int MIN_CHAIN = 7;
    /// <summary>
    /// Order matters. Every handler scans in list order; an exclusive match stops the scan, and
    /// among non-exclusive matches in OnTilesSelected the last one wins.
    /// </summary>
    public List<ComboRank> m_Ranks = new List<ComboRank>();
    public string m_attachKudosTextToCanvasName = "BattleUI/ScreenTop/ForegroundUI";

    /// <summary>
    /// Master switch for the per-tile chain animation on selection and for the floating chain text
    /// on single-tile destruction.
    /// </summary>
    public bool m_enableComboChainTileAnimations = false;
    /// <summary>
    /// Delay ClearText waits after a destroy. It is set to 1.5 when chain text is shown, reset to 0
    /// by ClearText and reported by AnimationTime.
    /// </summary>
    public float m_chainDelayTime = 0.0f;
    /// <summary>
    /// When true and the character is alive, each destroyed tile's boost ability is executed by
    /// this character in OnTilesDestroyed.
    /// </summary>
    public bool m_bExecuteBoostAbilities = false;
    /// <summary>
    /// Gates all of OnSingleTileDestroyed, so the boost labels and chain text depend on this flag
    /// as well as the counter.
    /// </summary>
    public bool m_showCounter = false;

    [TemplateIDField(typeof(GameObject), "Counter Text Prefab", "Counter Text Prefab.")]
    public int m_counterTextTID = 0; //template object ID

    [TemplateIDField(typeof(GameObject), "Chain Text Prefab", "Chain Text Prefab.")]
    public int m_chainTextTID = 0; //template object ID

    [TemplateIDField(typeof(GameObject), "Boost Feedback Prefab", "Boost Feedback Prefab.")]
    public int m_boostFeedbackTID = 0; //template object ID

    public Sprite m_yellowBurst;
    public Sprite m_pinkBurst;

    /// <summary>
    /// Per-colour switches indexed by the TileAlignment value. EnableChains writes four slots; any
    /// slot it never touches keeps its initial true.
    /// </summary>
    private bool[] m_bChainColorEnabled = new bool[] { true, true, true, true, true };

    /// <summary>
    /// Pixels a boost or chain label is moved inward when its tile lies beyond the x limits below.
    /// Boost labels also move by half their sprite width.
    /// </summary>
    public int m_edgeOfScreenOffset = 30;
    public int m_maxTileXPosition = 260;
    public int m_minTileXPosition = 30;


    private BoardBehavior m_pBoard;
    private Character m_pCharacter;
    private Animator m_pAnimator;

    private ComboRank m_pActiveCombo = null;
    private GameObject m_pActiveComboIndicator = null;
    private GameObject m_pComboIndicator = null;
    private GameObject m_pChainBonusInfo = null;

    private GameObject m_counterTextObject = null;
    private GameObject m_kudosObject = null;
    private Animator m_kudosAnimator = null;

    /// <summary>
    /// Tiles destroyed one by one in the current chain, in order, so requirements can be tested
    /// against the partial chain. It holds 30 entries and is cleared by ClearText.
    /// </summary>
    private GameObject[] m_destroyedTiles = new GameObject[30];
    /// <summary>
    /// Selection length from the previous OnTilesSelected call. A larger new length means the chain
    /// grew, and that choice decides between the rank's entry trigger and the old rank's exit
    /// trigger.
    /// </summary>
    private int m_previousNumberOfSelectedTiles = 0;
    private int m_totalDestroyedTiles = 0;

    /// <summary>
    /// Rank whose chain text was last shown, so the text appears once when a rank starts matching
    /// rather than on every destroyed tile.
    /// </summary>
    private ComboRank m_currentChainTextComboRank = null;

    private GameObject m_CounterTextCache = null;
    private GameObject m_BoostFeedbackCache = null;
    private GameObject m_ChainTextCache = null;

    /// <summary>
    /// Counter prefab loader; a zero ID yields null, and Start then creates no counter object.
    /// </summary>
    private GameObject GetCounterText()
    {
        if(m_CounterTextCache == null)
        {
            //This is okay because there might not be a counter
            if(m_counterTextTID == 0)
            {
                return null;
            }

            m_CounterTextCache = AssetCacher.Instance().CacheAsset(m_counterTextTID);
        }

        return m_CounterTextCache;
    }

    /// <summary>
    /// Boost label prefab loader; a zero ID yields null and no boost labels are shown.
    /// </summary>
    private GameObject GetBoostFeedback()
    {
        if(m_BoostFeedbackCache == null)
        {
            //This is okay because there might not be a boost feedback!
            if(m_boostFeedbackTID == 0)
            {
                return null;
            }

            m_BoostFeedbackCache = AssetCacher.Instance().CacheAsset(m_boostFeedbackTID);
        }

        return m_BoostFeedbackCache;
    }

    /// <summary>
    /// Chain text prefab loader; a zero ID yields null and no chain text is shown.
    /// </summary>
    private GameObject GetChainCache()
    {
        if(m_ChainTextCache == null)
        {
            //This is okay because there might not be a chain cache!
            if(m_chainTextTID == 0)
            {
                return null;
            }

            m_ChainTextCache = AssetCacher.Instance().CacheAsset(m_chainTextTID);
        }

        return m_ChainTextCache;
    }

    /// <summary>
    /// Board events are subscribed only when a TurnManager exists. A missing board, Character or
    /// Skeleton animator throws here instead of failing later inside the handlers.
    /// </summary>
    void Start()
    {
        if ( TurnManager.sm_Instance != null )
        {
            m_pBoard = TurnManager.sm_Instance.BoardBehaviorScript;
            if ( m_pBoard == null )
            {
                throw new System.Exception("ComboBehavior needs the board to exist.");
            }

            m_pCharacter = this.gameObject.GetComponent<Character>();
            if ( m_pCharacter == null )
            {
                throw new System.Exception("ComboBehavior needs a Character component.");
            }
            m_pAnimator = this.gameObject.GetComponentWithName<Animator>("Skeleton");
            if ( m_pAnimator == null )
            {
                throw new System.Exception("ComboBehavior needs a Animator component.");
            }

            m_pBoard.TilesSelectedEvent += new BoardBehavior.OnTilesSelected(OnTilesSelected);
            m_pBoard.TilesDestroyedEvent += new BoardBehavior.OnTilesDestroyed(OnTilesDestroyed);
            m_pBoard.SingleTileDestroyedEvent += new BoardBehavior.OnSingleTileDestroyed(OnSingleTileDestroyed);
        }

        // The counter is created once, parented under this character and hidden until the first
        // tile of a chain is destroyed.
        GameObject counterPrefab = GetCounterText();
        if (counterPrefab != null)
        {
            m_counterTextObject = Instantiate(counterPrefab) as GameObject;
            m_counterTextObject.transform.SetParent(transform,false);
            m_counterTextObject.SetActive(false);
        }

        //createe an initial text from the first kudosText found
        foreach (ComboRank rank in m_Ranks)
        {
            GameObject rankText = rank.GetFloatingText();

            if (rank.m_displayKudosText && rankText != null)
            {
                Destroy(Instantiate(rankText));
                break;
            }
        }
    }

    /// <summary>
    /// New delegates over the same instance methods compare equal, so these removals detach the
    /// handlers added in Start.
    /// </summary>
    void OnDestroy()
    {
        if(m_pBoard != null)
        {
            m_pBoard.TilesDestroyedEvent -= new BoardBehavior.OnTilesDestroyed(OnTilesDestroyed);
            m_pBoard.TilesSelectedEvent -= new BoardBehavior.OnTilesSelected(OnTilesSelected);
            m_pBoard.SingleTileDestroyedEvent -= new BoardBehavior.OnSingleTileDestroyed(OnSingleTileDestroyed);
        }
    }

    /// <summary>
    /// Called as the selection changes. A dead character only tears down the indicator and bonus
    /// label. Otherwise the method picks the matching rank. Only when that rank differs from the
    /// active one does it swap the indicator, fire animations and rebuild the bonus label. It then
    /// destroys whatever the current state no longer needs.
    /// </summary>
    void OnTilesSelected(GameObject[] a_SelectedTiles)
    {
        if (m_pCharacter.IsAlive() == false)
        {
            if (m_pComboIndicator != null)
            {
                DestroyImmediate(m_pComboIndicator);
                m_pComboIndicator = null;
                m_pActiveComboIndicator = null;
            }
            if (m_pChainBonusInfo != null)
            {
                DestroyImmediate(m_pChainBonusInfo);
                m_pChainBonusInfo = null;
            }
            // Recorded even here, so the next call compares against the current length.
            m_previousNumberOfSelectedTiles = a_SelectedTiles.Length;
            return;
        }


        int tileColor = 0;


        // Requirements read this character and the selected tiles from the event's data.
        EventParticipant pEvent = new EventParticipant();
        pEvent.AddData(new UserData(this.gameObject));
        pEvent.AddData(new ComboData(a_SelectedTiles));

        ComboRank pRank = null;

        foreach (ComboRank rank in m_Ranks)
        {
            if (rank.m_Requirements.TestRequirement(pEvent) == true)
            {
                if(rank.m_suppressChainComboTileAnimation == false && m_enableComboChainTileAnimations == true)
                {
                    if(rank.m_Requirements.GetRequirements().Count > 0)
                    {
                        foreach(var requirement in rank.m_Requirements.GetRequirements())
                        {                        
                            TileRequirement tileRequirement = requirement as TileRequirement;
                            if(tileRequirement != null)
                            {
                                // For a tile requirement, the tile at position m_MinTileCount is
                                // where the rank becomes valid. With a minimum of 4 and a
                                // selection of exactly 4, the tile at index 3 gets ChainTile(4);
                                // once the selection is longer, the condition fails and no
                                // animation plays.
                                int finalIndex = tileRequirement.m_MinTileCount;
                                if(a_SelectedTiles.Length <= finalIndex)
                                {
                                    // tileColor keeps the alignment of the last tile requirement
                                    // handled here and later gates the chain bonus label; it stays
                                    // 0 when this branch never runs.
                                    tileColor = (int)tileRequirement.m_TileAlignment;
                                    TileBehavior tileBehavior = a_SelectedTiles[finalIndex-1].GetComponent<TileBehavior>();
                                    if(tileBehavior != null && IsChainEnabled((int)tileRequirement.m_TileAlignment))
                                    {
                                        //trigger one of our custom animations for the individual tile where the combo becomes valid
                                        tileBehavior.ChainTile(finalIndex);
                                    }
                                }
                            }
                        }
                    }
                }

                // Without exclusivity the loop continues, and a later matching rank replaces this
                // one.
                pRank = rank;
                if(rank.m_bExclusive)
                {
                    break;
                }
            }
        }

        // True when the chosen rank has an indicator prefab; if it stays false, the shown
        // indicator is destroyed at the end of the method.
        bool bChainBonus = false;
        if (pRank != null && pRank.GetComboIndicator() != null)
        {
            bChainBonus = true;
        }

        bool bHasChainBonusSprite = false;
        if (pRank != null && pRank.m_pChainBonusSprite != null && IsChainEnabled(tileColor))
        {
            bHasChainBonusSprite = true;
        }

        // This block runs only when the rank changes, so a chain that grows within the same rank
        // leaves animations and labels untouched.
        if (m_pActiveCombo != pRank)
        {
            //if chain text is showing, let's keep it around, but not update
            bool isChainTextShowing = false;
            // A longer selection than before means the chain grew into the new rank: the exit
            // trigger is skipped and the new rank's character trigger fires. An equal or shorter
            // selection plays the old rank's exit trigger instead.
            if(a_SelectedTiles.Length > m_previousNumberOfSelectedTiles)
            {
                isChainTextShowing = true;
            }
            
            if(!isChainTextShowing)
            {
                PlayExitAnim();
            }

            // Assigned after PlayExitAnim, which reads the previous rank from this field.
            m_pActiveCombo = pRank;
            if (pRank != null && pRank.GetComboIndicator() != null)
            {
                bChainBonus = true;

                // The instance is rebuilt only when the prefab differs, so ranks that share a
                // prefab keep the existing indicator.
                if(m_pActiveComboIndicator != pRank.GetComboIndicator())
                {
                    if(m_pComboIndicator != null)
                    {
                       // The old instance goes back to the pool when one exists and is destroyed
                       // otherwise; the new one comes from the same source.
                       if(PoolManager.Instance != null && PoolManager.Instance.GetComboIndiccatorObjectPoolManager() != null )
                        {
                            PoolManager.Instance.GetComboIndiccatorObjectPoolManager().DeactivateObject(m_pComboIndicator);
                        }
                        else
                        {
                            DestroyImmediate(m_pComboIndicator);
                        }
                    }

                    m_pActiveComboIndicator = pRank.GetComboIndicator();
                    if(PoolManager.Instance != null && PoolManager.Instance.GetComboIndiccatorObjectPoolManager() != null )
                    {
                        m_pComboIndicator = PoolManager.Instance.GetComboIndiccatorObjectPoolManager().GetNextObject();
                    }
                    else
                    {
                        m_pComboIndicator = Instantiate(m_pActiveComboIndicator) as GameObject;
                    }
                    m_pComboIndicator.transform.SetParent(m_pCharacter.transform, false);
                    m_pComboIndicator.transform.SetAsFirstSibling();
                }
            }

            if (pRank != null && m_pAnimator != null)
            {
                if (isChainTextShowing == true && string.IsNullOrEmpty(pRank.m_sCharacterAnimation)==false)
                {
                    // Clearing the idle trigger first keeps a pending idle from firing after the
                    // rank trigger.
                    m_pAnimator.ResetTrigger("idle");
                    m_pAnimator.SetTrigger(pRank.m_sCharacterAnimation);
                }
            }
            if (pRank != null && m_pComboIndicator != null && string.IsNullOrEmpty(pRank.m_sIndicatorAnimation)==false)
            {
                string idle = pRank.m_sIndicatorAnimation;
                // For the hero object whose body template ID differs from the one compared here,
                // the trigger name gets the suffix; other characters use the plain name.
                if (this.gameObject == TurnManager.sm_Instance.HeroObject &&
                    PersistManager.Instance().GetPlayerData().m_bodyTID != 606025944)
                {
                    idle += "_female";
                }
                Animator pAnimator = m_pComboIndicator.GetComponentInChildren<Animator>();
                if (pAnimator != null)
                {
                    pAnimator.SetTrigger(idle);
                }
            }

            // Needs a global chain bonus prefab from TurnManager and an enabled colour. Any
            // previous label is destroyed before a new one is created under ScreenTop and
            // registered with TurnManager.
            if (pRank != null && pRank.m_pChainBonusSprite != null && TurnManager.sm_Instance.ChainBonusTID != 0 && IsChainEnabled(tileColor))
            {
                bHasChainBonusSprite = true;
                if (m_pChainBonusInfo != null)
                {
                    DestroyImmediate(m_pChainBonusInfo);
                }
                GameObject prefab = AssetCacher.Instance().CacheAsset(TurnManager.sm_Instance.ChainBonusTID);

                m_pChainBonusInfo = Instantiate(prefab) as GameObject;
                m_pChainBonusInfo.transform.SetParent(TurnManager.sm_Instance.ScreenTop.transform, false);
                TurnManager.sm_Instance.RegisterText(m_pChainBonusInfo, string.Empty, string.Empty);
 
            // The prefab's root must carry a Text component; otherwise this throws.
            Text name = m_pChainBonusInfo.GetComponent<Text>();
                if (name == null)
                {
                    throw new System.Exception("Ability Text must have a LocalizedText Component");
                }
                name.text = pRank.m_sChainBonusName.Text;

                Image image = m_pChainBonusInfo.GetComponentInChildren<Image>();
                if (image != null)
                {
                    image.sprite = pRank.m_pChainBonusSprite;

                    // An optional direct child named BonusText under the image receives the rank's
                    // times sprite.
                    Transform bonus = image.transform.FindChild("BonusText");
                    if (bonus != null)
                    {
                        var child = bonus.gameObject.GetComponent<Image>();
                        if( child != null)
                        {
                            child.sprite = pRank.m_sChainBonusTimesSprite;
                        }
                    }
                }
            }
        }

        // This cleanup runs whether or not the rank changed. Both flags were computed before the
        // block, so an unchanged rank keeps its indicator and label. A rank without an indicator
        // removes the indicator, and a failed bonus sprite check removes the label.
        if (bChainBonus == false && m_pComboIndicator != null)
        {
           DestroyImmediate(m_pComboIndicator);
            m_pComboIndicator = null;
            m_pActiveComboIndicator = null;
        }
        if (bHasChainBonusSprite == false && m_pChainBonusInfo != null)
        {
            DestroyImmediate(m_pChainBonusInfo);
            m_pChainBonusInfo = null;
        }
        // Recorded last, so the next call can tell growth from shrinkage.
        m_previousNumberOfSelectedTiles = a_SelectedTiles.Length;
    }

    /// <summary>
    /// Fires the active rank's exit trigger; nothing happens when there is no active rank or the
    /// trigger name is empty.
    /// </summary>
    public void PlayExitAnim()
    {
        if ( m_pAnimator != null && m_pActiveCombo != null && string.IsNullOrEmpty(m_pActiveCombo.m_sExitCharacterAnimation)==false)
        {
            m_pAnimator.ResetTrigger("idle");
            m_pAnimator.SetTrigger(m_pActiveCombo.m_sExitCharacterAnimation);
        }
    }


    /// <summary>
    /// Reset the combo anim. This is used when an enemy is hit from a status effect.
    /// Our state gets out of sync when we try to play an animation (which we don't have).
    /// We use this to clean up the state in this scenario.
    /// </summary>
    /// <returns></returns>
    public IEnumerator ResetComboAnim()
    {
        // Waits one frame before removing the indicator.
        yield return null;

        // Only the indicator is cleared; m_pActiveCombo stays as it is.
        if (m_pComboIndicator != null)
        {
            DestroyImmediate(m_pComboIndicator);
            m_pComboIndicator = null;
            m_pActiveComboIndicator = null;
        }
    }

    /// <summary>
    /// Runs for each tile during a destroy. It counts tiles for the counter, records them for
    /// partial-chain tests, shows a boost label on tiles with a boost ability, and shows chain text
    /// when a rank starts matching. It returns early for a dead character, a disabled counter or a
    /// missing counter object.
    /// </summary>
    void OnSingleTileDestroyed(GameObject a_tile, int a_remaining)
    {
        if(m_pCharacter.IsAlive() == false || m_showCounter == false || m_counterTextObject == null)
        {
            return;
        }

        // The counter becomes visible on the first tile of a chain; ClearText resets the count to
        // zero for the next chain.
        if (m_totalDestroyedTiles == 0)
        {
            m_counterTextObject.SetActive(true);
        }
        m_totalDestroyedTiles++;
        Text counterText = m_counterTextObject.GetComponentInChildren<Text>();
        if (counterText != null)
        {
            counterText.text = m_totalDestroyedTiles.ToString();
        }

        // Stored at count minus one, so the first tile goes to index 0; unfilled slots stay null
        // in the array handed to ComboData.
        m_destroyedTiles[m_totalDestroyedTiles - 1] = a_tile;

        EventParticipant pEvent = new EventParticipant();
        pEvent.AddData(new UserData(this.gameObject));
        pEvent.AddData(new ComboData(m_destroyedTiles));

        //read the boost data on the tile
        TileBehavior tileBehavior = a_tile.GetComponent<TileBehavior>();
        if (tileBehavior != null)
        {
            Ability abilityData = tileBehavior.BoostAbility;
            if (abilityData != null)
            {
                if (GetBoostFeedback() != null)
                {
                    GameObject boostFeedbackObject = Instantiate(GetBoostFeedback()) as GameObject;
                    boostFeedbackObject.transform.SetParent(a_tile.transform, false);

                    // Size comes from the sprite's rect so the label matches its artwork; with no
                    // Image both values stay zero.
                    float width = 0;
                    float height = 0;
                    Image image = boostFeedbackObject.GetComponent<Image>();
                    if (image != null)
                    {
                        width = image.sprite.rect.width;
                        height = image.sprite.rect.height;
                    }

                    RectTransform rectTransform = boostFeedbackObject.GetComponent<RectTransform>();
                    if (rectTransform != null)
                    {
                        rectTransform.sizeDelta = new Vector2(width, height);
                    }

                    // A tile right of m_maxTileXPosition moves the label left, and a tile left of
                    // m_minTileXPosition moves it right. With an offset of 30 and a sprite 100
                    // wide, a tile at x 280 moves the label 30 + 50 = 80 to the left.
                    Vector3 localPosition = a_tile.transform.localPosition;
                    if (localPosition.x > m_maxTileXPosition)
                    {
                        boostFeedbackObject.transform.localPosition = new Vector2(boostFeedbackObject.transform.localPosition.x - m_edgeOfScreenOffset - (width / 2), boostFeedbackObject.transform.localPosition.y);
                    }
                    else if (localPosition.x < m_minTileXPosition)
                    {
                        boostFeedbackObject.transform.localPosition = new Vector2(boostFeedbackObject.transform.localPosition.x + m_edgeOfScreenOffset + (width / 2), boostFeedbackObject.transform.localPosition.y);
                    }

                    Text boostName = boostFeedbackObject.GetComponentInChildren<Text>();
                    if (boostName != null)
                    {
                        boostName.text = abilityData.m_sName.Text;
                    }

                    Animator anim = boostFeedbackObject.GetComponent<Animator>();
                    if (anim != null)
                    {
                        anim.Play("ComboDisplay");
                        // Removed 0.6 seconds later; without an Animator the label stays on the
                        // tile.
                        Destroy(boostFeedbackObject, 0.6f); //envelope
                    }
                }
            }
        }

        // Every rank is tested with no exclusive break. Text shows whenever a matching rank
        // differs from the one last shown.
        foreach (ComboRank rank in m_Ranks)
        {
            if (rank.m_Requirements.TestRequirement(pEvent) == true)
            {
                if(rank.m_suppressChainComboTileAnimation == false && m_enableComboChainTileAnimations == true)
                {
                    if (m_currentChainTextComboRank != null && m_currentChainTextComboRank == rank)
                    {
                        //do nothing
                    }
                    else
                    {
                        m_currentChainTextComboRank = rank;
                        if (GetChainCache() != null && IsChainEnabled((int)tileBehavior.TileColor))
                        {
                            GameObject chainTextObject = Instantiate(GetChainCache()) as GameObject;
                            chainTextObject.transform.SetParent(a_tile.transform, false);

                            Vector3 localPosition = a_tile.transform.localPosition;
                            if (localPosition.x > m_maxTileXPosition)
                            {
                                chainTextObject.transform.localPosition = new Vector2(chainTextObject.transform.localPosition.x - m_edgeOfScreenOffset, chainTextObject.transform.localPosition.y);
                            }
                            else if (localPosition.x < m_minTileXPosition)
                            {
                                chainTextObject.transform.localPosition = new Vector2(chainTextObject.transform.localPosition.x + m_edgeOfScreenOffset, chainTextObject.transform.localPosition.y);
                            }

                            Text chainText = chainTextObject.GetComponentInChildren<Text>();
                            if (chainText != null)
                            {
                                chainText.text = rank.m_ChainText.Text;
                            }

                            Image chainImage = chainTextObject.GetComponent<Image>();
                            if (chainImage != null)
                            {
                                chainImage.sprite = rank.m_spriteChainImage;
                            }

                            if (rank.m_ChainBonusAudioClip != null && rank.m_ChainBonusAudioClip.m_soundBank != 0 && !string.IsNullOrEmpty(rank.m_ChainBonusAudioClip.m_soundGroup))
                            {
                                rank.m_ChainBonusAudioClip.Play();
                            }

                            Animator anim = chainTextObject.GetComponent<Animator>();
                            if (anim != null)
                            {
                                anim.Play("ComboDisplay");
                                Destroy(chainTextObject, 0.6f); //envelope
                            }

                            // Showing chain text raises the delay before ClearText, and
                            // AnimationTime then reports 1.5.
                            m_chainDelayTime = 1.5f;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Called once the whole chain is destroyed. It tears down the indicator and bonus label,
    /// schedules hiding the counter and executes boost abilities. Then, for each matching rank, it
    /// shows kudos and runs results, and finally it schedules ClearText.
    /// </summary>
    void OnTilesDestroyed(GameObject[] a_SelectedTiles)
    {
        if (m_pComboIndicator != null)
        {
            DestroyImmediate(m_pComboIndicator);
            m_pComboIndicator = null;
            m_pActiveComboIndicator = null;
        }
        if (m_pChainBonusInfo != null)
        {
            DestroyImmediate(m_pChainBonusInfo);
            m_pChainBonusInfo = null;
        }

        if (m_counterTextObject != null)
        {
            // The counter hides 0.3 seconds later, not at once.
            Invoke("HideMatchCounter", 0.3f);
        }

        if (m_pCharacter.IsAlive())
        {
            if (m_bExecuteBoostAbilities)
            {
                foreach (GameObject a_SelectedTile in a_SelectedTiles)
                {
                    // Every destroyed tile must carry a TileBehavior here.
                    Ability boostAbility = a_SelectedTile.GetComponent<TileBehavior>().BoostAbility;
                    if (boostAbility != null)
                    {
                        m_pCharacter.ExecuteAbility(boostAbility);
                    }
                }
            }
        }

        EventParticipant pEvent = new EventParticipant();
        pEvent.AddData(new ComboData(a_SelectedTiles));
        pEvent.AddData(new UserData(this.gameObject));

        foreach (ComboRank rank in m_Ranks)
        {
            // Ranks with m_requiresAlive off are tested even when the character is dead.
            bool alive = true;
            if (rank.m_requiresAlive)
            {
                alive = m_pCharacter.IsAlive();
            }

            if (alive && rank.m_Requirements.TestRequirement(pEvent)==true)
            {
                // The kudos colour check uses the first destroyed tile's colour, so
                // a_SelectedTiles must not be empty here.
                TileBehavior pTile = a_SelectedTiles[0].GetComponent<TileBehavior>();
                if(rank.m_displayKudosText && IsChainEnabled((int)pTile.TileColor) && rank.GetFloatingText() != null)
                {
                    // One kudos object is kept and reused for every later chain. The first
                    // matching rank's prefab decides which prefab it is, and HideKudos only
                    // deactivates it.
                    if(m_kudosObject == null)
                    {
                        m_kudosObject = Instantiate(rank.GetFloatingText()) as GameObject;
                    }
                    m_kudosObject.SetActive(true);

                    m_kudosAnimator = m_kudosObject.GetComponent<Animator>();

                    if (m_kudosAnimator != null)
                    {
                        m_kudosAnimator.Play("KudosTextIntro");
                    }

                    Text textField = m_kudosObject.GetComponentInChildren<Text>();
                    if (textField == null)
                    {
                        textField = m_kudosObject.AddComponent<Text>();
                    }

                    // textindex stays 0 when the rank has no lines, so the first sound clip can
                    // still play.
                    int textindex = 0;
                    if(rank.m_textList != null && rank.m_textList.Length > 0)
                    {
                        textindex = Random.Range(0, rank.m_textList.Length);
                        textField.text = rank.m_textList[textindex].Text;
                    }
                    else
                    {
                        Platform.Logging.Logger.LogCritical("ComboBehavior", "No Kudos text for combo set");
                    }

                    Canvas canvas = m_kudosObject.GetComponent<Canvas>();
                    if(canvas)
                    {
                        canvas.overrideSorting = true;
                    }

                    // Passing false keeps the object's local position, rotation and scale when it
                    // is parented under this character.
                    m_kudosObject.transform.SetParent(transform, false);

                    //non english kudos sound assets need to be in a different sound group
                    SpecificSoundGroup[] ranksSoundGroup = rank.m_NonEnKudosAudioClip;
                    // Non-English locales use m_NonEnKudosAudioClip when it has entries;
                    // otherwise, and always for en-US, the default clips are used.
                    if(ranksSoundGroup == null || ranksSoundGroup.Length == 0 || (PersistManager.Instance().GetPlayerData().m_locale.CompareTo("en-US") == 0))
                    {
                        ranksSoundGroup = rank.m_tempKudosAudioClip;  
                    }
                    
                    // The clip at the same index as the chosen line plays only if that slot exists
                    // and is set.
                    if (ranksSoundGroup.Length > textindex && ranksSoundGroup[textindex] != null)
                    {
                        AudioManager.Instance().Play(ranksSoundGroup[textindex].m_soundGroup, ranksSoundGroup[textindex].m_soundBank);
                    }                       
                }

                // Results run for every matching rank even when kudos is off; an exclusive rank
                // stops both results and kudos for the ranks after it.
                rank.m_Results.RunResults(pEvent);
                if (rank.m_bExclusive)
                {
                    break;
                }
            }
        }

        // The delay is 0 unless chain text was shown during this chain, which raised it to 1.5.
        Invoke("ClearText", m_chainDelayTime);
    }

    /// <summary>
    /// Ends a chain. It starts the kudos outro and hides the kudos after 0.5 seconds. It then
    /// resets the selection length, tile count, delay, shown chain-text rank and destroyed-tile
    /// array, so the next chain starts empty.
    /// </summary>
    public void ClearText()
    {
        if (m_kudosAnimator != null)
        {
            m_kudosAnimator.Play("KudosTextOutro");
            Invoke("HideKudos", 0.5f);
        }
        m_previousNumberOfSelectedTiles = 0;
        m_totalDestroyedTiles = 0;
        m_chainDelayTime = 0.0f;
        m_currentChainTextComboRank = null;

        System.Array.Clear(m_destroyedTiles,0,m_destroyedTiles.Length);
    }

    /// <summary>
    /// Invoked by name from OnTilesDestroyed, which schedules it only when the counter object
    /// exists.
    /// </summary>
    void HideMatchCounter()
    {
        m_counterTextObject.SetActive(false);
    }

    /// <summary>
    /// Invoked by name from ClearText after the outro starts; the object is deactivated and kept
    /// for reuse.
    /// </summary>
    public void HideKudos()
    {
        m_kudosObject.SetActive(false);
    }

    /// <summary>
    /// Current delay before ClearText: 1.5 during a chain that showed chain text, otherwise 0.
    /// </summary>
    public float AnimationTime()
    {
        return m_chainDelayTime;
    }

    /// <summary>
    /// Writes four colours by their TileAlignment index; any array slot not named here keeps its
    /// previous value.
    /// </summary>
    public void EnableChains(bool a_red, bool a_blue, bool a_green, bool a_purple)
    {
        m_bChainColorEnabled[(int)TileAlignment.RED] = a_red;
        m_bChainColorEnabled[(int)TileAlignment.BLUE] = a_blue;
        m_bChainColorEnabled[(int)TileAlignment.GREEN] = a_green;
        m_bChainColorEnabled[(int)TileAlignment.PURPLE] = a_purple;
    }

    /// <summary>
    /// Out-of-range indices return false, and so does every colour while a hero exists and is dead,
    /// which hides chain visuals on all characters once the hero dies. With the hero alive and red
    /// disabled, the red index returns false.
    /// </summary>
    public bool IsChainEnabled(int a_index)
    {
        if (a_index >= m_bChainColorEnabled.Length || a_index<0)
        {
            return false;
        }
        if (TurnManager.sm_Instance != null)
        {
            HeroCharacter hero = TurnManager.sm_Instance.HeroCharacterScript;
            if (hero != null && hero.IsAlive() == false)
            {
                return false;
            }
        }
        return m_bChainColorEnabled[a_index];
    }
}
