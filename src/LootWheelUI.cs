/*
 * Runs a prize-wheel screen as a per-frame state machine that goes from setup, to waiting for a
 * spin, to charging currency and picking a weighted prize, to an animated spin and slowdown, and
 * then to a loot window. Update dispatches on m_currState. Button clicks and the loot window's
 * close callback move the state from outside. The prize is chosen and granted before the wheel
 * moves. The animation then eases the wheel onto an angle taken from the chosen section, while a
 * ticker and rarity-tier highlights follow the wheel's current rotation. Init must supply the
 * callbacks before the first Update, because the UpdateUI state reads them.
 */
using UnityEngine;
using System.Collections;
using UI.Confirmation;
using Platform.Logging;

public class LootWheelUI : MonoBehaviour {
    [SerializeField] private GameObject m_UIAnchor;
    [SerializeField] private GameObject m_lootWheelAnchor;
    [SerializeField] private UnityEngine.UI.Button m_spinButton;
    [SerializeField] private UnityEngine.UI.Button m_skipButton;
    [SerializeField] private LocalizedText m_spinTextObject;
    [SerializeField] private LocalizedText m_skipTextObject;
    [SerializeField] private UnityEngine.UI.Image m_spinCurrencyImage;
    [SerializeField] private UnityEngine.UI.Text m_spinButtonCurrencyAmtText;
    [SerializeField] private GameObject m_tickerAnchor;
    [SerializeField] private GameObject m_particleEffectsAnchor;
    [SerializeField] private GameObject[] m_randomParticleAnchors;
    [SerializeField] private float m_randomParticleCycleTime = 0.5f;
    [SerializeField] private GameObject m_particleEffectAnchor;
    [SerializeField] private GameObject m_readyText;

    /// <summary>
    /// Integer weights, one per section, in the same order as m_lootWheelSections and as the array
    /// returned by GetSectionRewards.
    /// </summary>
    [SerializeField] private int[] m_sectionChances = new int[NUM_SECTIONS];
    [SerializeField] private LootWheelSection[] m_lootWheelSections = new LootWheelSection[NUM_SECTIONS];
    [SerializeField] private float m_initialWaitTime = 1.0f;
    [SerializeField] private float m_timeSpeedUp = 1.0f;
    [SerializeField] private float m_rotationalSpeedMax = 500.0f;
    [SerializeField] private float m_spinTime = 3.0f;
    [SerializeField] private float m_slowDownLerpValue = 0.05f;
    [SerializeField] private float m_particleEffectOffAfter = 1.0f;
    [SerializeField] private float m_SwitchReadyTime = 0.5f;
    [SerializeField] private float m_stopAngleCloseEnough = 0.25f;
    /// <summary>
    /// Ticker rotation in degrees at full deflection. The negative value swings it clockwise,
    /// against the wheel's positive spin.
    /// </summary>
    [SerializeField] private float m_tickerMaxAngle = -45.0f;
    /// <summary>
    /// Distance in degrees past a peg within which the ticker counts as caught on that peg. It also
    /// scales the thresholds for the final tick sound and for the rarity-tier updates during
    /// slowdown.
    /// </summary>
    [SerializeField] private float m_tickerAnglePegClose = 1.0f;
    [SerializeField] private float m_tickerAngleLerpCoeff = 0.75f;
    [SerializeField] private float m_tickerLerpOldNewMix = 0.3f;
    [SerializeField] private float m_tickerSpeedLerpCoeff = 4.0f;
    [SerializeField] private float m_tickerAngleRandom = 1.0f;
    [SerializeField] private float m_slowDownNewRotationalVelocityMix = 0.05f;

    [SerializeField] private GameObject[] m_rarityTierAnchors = new GameObject[6];
    [SerializeField] private GameObject[] m_rarityTierHighlightAnchors = new GameObject[6];

    // sounds to play:
    // spin once started
    // changing item chosen
    // item chosen
    [SerializeField] private SpecificSoundGroup m_spinSound;
    [SerializeField] private SpecificSoundGroup m_itemSelectedSound;
    [SerializeField] private SpecificSoundGroup m_lastTickSound;

    /// <summary>
    /// Prize picked in SelectPrize. It is already granted when the wheel starts moving, and it is
    /// handed to the loot window afterwards.
    /// </summary>
    private Result m_prize;
    private string m_transactionRefNum;
    private int m_rewardSection;
    private float m_rotationalVelocity;

    public const int NUM_SECTIONS = 5;
    /// <summary>
    /// 360 / 11.25 gives 32 pegs per full turn of the wheel.
    /// </summary>
    public const float ANGLE_BETWEEN_PEGS = 11.25f;

    public LootWheelState m_currState = LootWheelState.Initializing;

    private LootWheelUICallbacks m_callbacks;

    /// <summary>
    /// General-purpose timer or progress value. Each spin state resets it and reuses it for its own
    /// duration.
    /// </summary>
    private float m_lerpValue;
    /// <summary>
    /// Final wheel z angle, chosen from the winning section's EndingAngles. Slowdown targets this
    /// plus whole turns, and RewardPrize snaps the wheel to it.
    /// </summary>
    private float m_endingAngle;
    private float m_slowDownStartAngle;
    private float m_slowDownEndAngle;
    private float m_slowDownCurrentAngle;

    private bool m_isRespinning;

    private bool m_readyTextOn = true;
    private float m_readyTextLastSwitchTime;
    
    private bool m_particleEffectOn = true;
    private float m_particleEffectOnTime;

    private float m_tickerCurrentAngle;
    private float m_tickerLastLerpVal;

    private bool m_randomParticleCREnd;

    private bool m_lastTickSoundPlayed;

    public enum LootWheelState {
        None,
        Initializing,
        UpdateUI,
        InitialWait,
        SelectPrize,
        SpinWheelIncVelocity,
        SpinWheelNoVelocityChange,
        SpinWheelDecVelocity,
        RewardPrize,
        WaitingForRewardWindowClosure,
        WaitingForUser
    }

    const int LOOT_LAB_TUTORIAL_ID = 660;

    /// <summary>
    /// Hides the UI until the UpdateUI state has filled the sections. It also registers the
    /// back-button flow that Hide later removes.
    /// </summary>
    public void Start()
    {
        m_currState = LootWheelState.Initializing;
        HudController.instance.PushNavigationFlow(this, OnBackButton, OnReturned, OnCanUseBack);
        HudController.instance.ShowFuel(false);
        m_UIAnchor.SetActive(false);
    }

    /// <summary>
    /// Loops until a handler leaves the state unchanged, so several transitions can happen in one
    /// frame. For example, Initializing leads to UpdateUI, which leads to WaitingForUser, all in
    /// the first frame.
    /// </summary>
    public void Update() {
        LootWheelState oldState;
        do { 
            oldState = m_currState;
            switch (m_currState) {
                case LootWheelState.Initializing:
                    DoInitializingState();
                    break;
                case LootWheelState.UpdateUI:
                    DoUpdateUIState();
                    break;
                case LootWheelState.SelectPrize:
                    DoSelectPrizeState();
                    break;
                case LootWheelState.InitialWait:
                    DoInitialWaitState();
                    break;
                case LootWheelState.SpinWheelIncVelocity:
                    DoSpinWheelIncVelocityState();
                    break;
                case LootWheelState.SpinWheelNoVelocityChange:
                    DoSpinWheelNoVelocityChangeState();
                    break;
                case LootWheelState.SpinWheelDecVelocity:
                    DoSpinWheelDecVelocityState();
                    break;
                case LootWheelState.RewardPrize:
                    DoRewardPrizeState();
                    break;
                case LootWheelState.WaitingForRewardWindowClosure:
                    DoWaitingForRewardWindowClosureState();
                    break;
                case LootWheelState.WaitingForUser:
                    DoWaitingForUserState();
                    break;
            }
        } while (oldState != m_currState);
    }

    /// <summary>
    /// true shows the spin button. false hides it and shows the skip button only once the tutorial
    /// with LOOT_LAB_TUTORIAL_ID has been seen, or when every tutorial is flagged as seen. Skip is
    /// made interactable again on every call, because the stop step and the skip path disable it.
    /// </summary>
    void SetSpinButtonAsSpinState(bool a_val) {
        m_skipButton.interactable = true;
        if (a_val) {
            m_spinButton.gameObject.SetActive(true);
            m_skipButton.gameObject.SetActive(false);
        } else {
            bool unlockButtonTutorialSeen = PersistManager.Instance().GetPlayerData().TutorialSeen(LOOT_LAB_TUTORIAL_ID);          
            unlockButtonTutorialSeen |= PersistManager.Instance().GetPlayerData().m_markAllTutorialsSeen;
            m_spinButton.gameObject.SetActive(false);
            m_skipButton.gameObject.SetActive(unlockButtonTutorialSeen);
        }
    }

    void RandomParticlesOff() {
        m_particleEffectsAnchor.SetActive(false);
        for (int i = 0; i < m_randomParticleAnchors.Length; ++i) {
            m_randomParticleAnchors[i].SetActive(false);
        }
    }

    void StartRandomParticles() {
        m_particleEffectsAnchor.SetActive(true);
        m_randomParticleCREnd = false;
        StartCoroutine(RandomParticleCR());
    }

    /// <summary>
    /// Lights one anchor at a time, each for m_randomParticleCycleTime, cycling through the array.
    /// The end flag is only checked between cycles, so the current anchor is always switched off
    /// before the coroutine exits.
    /// </summary>
    IEnumerator RandomParticleCR() {
        int currIndex = 0;
        while (!m_randomParticleCREnd) {
            m_randomParticleAnchors[currIndex].SetActive(true);
            yield return new WaitForSeconds(m_randomParticleCycleTime);
            m_randomParticleAnchors[currIndex].SetActive(false);
            ++currIndex;
            if (currIndex >= m_randomParticleAnchors.Length) {
                currIndex = 0;
            }
        }
    }

    void DoInitializingState() {
        RandomParticlesOff();
        SetSpinButtonAsSpinState(true);
        StartCoroutine(NotifyUIOpen());
        m_currState = LootWheelState.UpdateUI;
    }

    /// <summary>
    /// Waits one frame before raising the opened event, so the event fires after the setup frame's
    /// state transitions.
    /// </summary>
    IEnumerator NotifyUIOpen() {
        yield return null;
        EventManager.NotifyEventAll(Events.EVENT_LOOT_WHEEL_UI_OPENED, null);
    }

    /// <summary>
    /// Fills each section's icon and dark rarity frame from the callback rewards, indexed by
    /// section. Null rewards are left blank. Rewards that are not IRewardResult are logged and
    /// skipped.
    /// </summary>
    void DoUpdateUIState() {
        m_spinButtonCurrencyAmtText.text = m_callbacks.GetSpinCost().ToString();
        m_spinCurrencyImage.sprite = m_callbacks.GetSpinCostSprite();
        Result[] rewards = m_callbacks.GetSectionRewards();
        for (int i = 0; i < m_lootWheelSections.Length; ++i) {
            Result reward = rewards[i];
            if (reward != null) {
                IRewardResult rewardResult = reward as IRewardResult;
                if (rewardResult == null) {
                    Platform.Logging.Logger.LogError("LootWheelUI", "Could not convert result: "+reward+" to IRewardResult!");
                    continue;
                }
                m_lootWheelSections[i].SetIcon(rewardResult.GetIcon());
                m_lootWheelSections[i].SetRarityTierDark(rewardResult.GetRarity());
            }            
        }
        m_lerpValue = 0.0f;
        m_currState = LootWheelState.WaitingForUser;
        m_UIAnchor.SetActive(true);
    }

    /// <summary>
    /// Blinks the ready text while waiting. m_isRespinning is set by OnSpinButtonClicked before
    /// every spin, so the wheel starts accelerating on the first frame in this state.
    /// </summary>
    void DoInitialWaitState() {
        m_lerpValue += Time.deltaTime;
        m_readyTextLastSwitchTime += Time.deltaTime;
        if (m_readyTextLastSwitchTime >= m_SwitchReadyTime) {
            m_readyTextOn = !m_readyTextOn;
            m_readyText.SetActive(m_readyTextOn);
            m_readyTextLastSwitchTime = 0.0f;
        }

        if (m_isRespinning || m_lerpValue >= m_initialWaitTime) {
            if (m_particleEffectAnchor != null) {
                m_particleEffectAnchor.SetActive(true);
                m_particleEffectOnTime = 0.0f;
                m_particleEffectOn = true;
            }
            m_currState = LootWheelState.SpinWheelIncVelocity;
        }
    }

    /// <summary>
    /// Weighted pick over the section weights. For example, with weights {10,20,30,20,20} the sum
    /// is 100, and Random.Range returns 0..99. A draw of 35 goes 35-10=25, 25-20=5, 5-30=-25, which
    /// is negative at index 2, so section 2 wins. The weights need a positive total for the loop to
    /// stop inside the array.
    /// </summary>
    void DoSelectPrizeState() {
        int sumOfChances = 0;
        for (int i = 0; i < m_sectionChances.Length; ++i) {
            sumOfChances += m_sectionChances[i];
        }

        int randomValue = UnityEngine.Random.Range(0, sumOfChances);
        
        m_prize = null;
        int currIndex = 0;
        Result[] currRewards = m_callbacks.GetSectionRewards();
        while (m_prize == null) {
            randomValue -= m_sectionChances[currIndex];
            if (randomValue < 0) {
                m_prize = currRewards[currIndex];
                m_endingAngle = m_lootWheelSections[currIndex].EndingAngles[UnityEngine.Random.Range(0, m_lootWheelSections[currIndex].EndingAngles.Length)];
                m_rewardSection = currIndex;
            }
            ++currIndex;

        }

        string gameDetailString = null;
        // The ledger detail is the companion or resource TID when the prize is one of those types,
        // and null otherwise.
        AddCompanionResult companionReward = m_prize as AddCompanionResult;
        AddResourceResult treatReward = m_prize as AddResourceResult;
        if (companionReward != null) {
            gameDetailString = companionReward.m_CompanionTID.ToString();
        } else if (treatReward != null) {
            gameDetailString = treatReward.m_resourceTID.ToString();
        }
        
        // If the charge fails, control returns to waiting without starting the spin. m_prize stays
        // set, but it has not been run.
        if (!m_callbacks.SubtractCurrency(ref m_transactionRefNum, gameDetailString)) {
            m_currState = LootWheelState.WaitingForUser;
            return;
        }

        if (CurrencyDisplayUI.Instance() != null) {
            CurrencyDisplayUI.Instance().ReleaseAllDeltas();
        }
        

        m_callbacks.SetUserSpun();
        SetSpinButtonAsSpinState(false);

        EventParticipant participant = MissionManager.Instance.GetEventParticipant();
        // The winning section index and the purchase analytics travel on the same participant that
        // RunResult receives, so the grant is recorded together with its transaction.
        participant.AddData(new LootWheelSectionData(m_rewardSection));
        SpaceCatsAnalytics.AnalyticsParticipantData trans = new SpaceCatsAnalytics.AnalyticsParticipantData(
            m_callbacks.GetTransactionTID(), 
            m_transactionRefNum,
            Accounting.Ledger.Reason.Purchase,
            CatsItemType.SpinWheel, 
            EconomyEventReason.OpenContainer,
            EconomyEventTransactionType.Loot,
            gameDetailString 
            );
        participant.AddData(trans);
        m_prize.RunResult(participant);

        // play spin sound
        if (m_spinSound != null) {
            // A sound is played only when its bank is non-zero and its group name is set. The same
            // guard appears before each sound.
            if (m_spinSound.m_soundBank != 0 && !string.IsNullOrEmpty(m_spinSound.m_soundGroup)) {
                m_spinSound.Play();
            }
        }

        CurrencyDisplayUI.Instance().SetCurrencyButtonsInteractive(false);
        // Resets the timer, the blinking state, the ticker smoothing and the one-shot tick-sound
        // flag, so every spin starts from the same visual state.
        m_lerpValue = 0.0f;
        m_readyText.SetActive(true);
        m_readyTextOn = true;
        m_readyTextLastSwitchTime = 0.0f;
        m_tickerLastLerpVal = 0.0f;
        m_lastTickSoundPlayed = false;
        m_currState = LootWheelState.InitialWait;
    }

    /// <summary>
    /// Ramps speed linearly from 0 to m_rotationalSpeedMax over m_timeSpeedUp seconds. For example,
    /// with m_timeSpeedUp 1 and a maximum of 500, the wheel turns at 250 deg/s after 0.5 s.
    /// </summary>
    void DoSpinWheelIncVelocityState() {
        m_lerpValue += Time.deltaTime * (1 / m_timeSpeedUp);
        m_rotationalSpeedMax = Mathf.Abs(m_rotationalSpeedMax);
        m_rotationalVelocity = Mathf.Abs(Mathf.Lerp(0.0f, m_rotationalSpeedMax, m_lerpValue));
        m_lootWheelAnchor.transform.Rotate(new Vector3(0.0f, 0.0f, Mathf.Abs(m_rotationalVelocity * Time.deltaTime)));

        m_particleEffectOnTime += Time.deltaTime;
        UpdateRarityTier();
        UpdateTickerAngle();
        if (m_particleEffectOnTime >= m_particleEffectOffAfter && m_particleEffectOn) {
            m_particleEffectAnchor.SetActive(false);
        }

        if (m_lerpValue >= 1.0f) {
            m_lerpValue = 0.0f;
            m_currState = LootWheelState.SpinWheelNoVelocityChange;
        }
    }

    /// <summary>
    /// Holds the reached speed for m_spinTime seconds, then prepares the slowdown from the wheel's
    /// current angle.
    /// </summary>
    void DoSpinWheelNoVelocityChangeState() {
        m_particleEffectOnTime += Time.deltaTime;
        if (m_particleEffectOnTime >= m_particleEffectOffAfter && m_particleEffectOn) {
            m_particleEffectAnchor.SetActive(false);
        }

        m_lerpValue += Time.deltaTime;
        m_rotationalVelocity = Mathf.Abs(m_rotationalVelocity);
        m_lootWheelAnchor.transform.Rotate(new Vector3(0.0f, 0.0f, Mathf.Abs(m_rotationalVelocity * Time.deltaTime)));
        UpdateRarityTier();
        UpdateTickerAngle();
        
        if (m_lerpValue >= m_spinTime) {
            m_lerpValue = 0.0f;
            m_currState = LootWheelState.SpinWheelDecVelocity;
            m_slowDownStartAngle = m_lootWheelAnchor.transform.rotation.eulerAngles.z;
            // Adds at least one extra turn. If the remaining arc is shorter than one second of
            // travel at maximum speed, another turn is added. For example, start 300 and ending 50
            // give 410; the gap of 110 is under 500, so the target becomes 770.
            m_slowDownEndAngle = m_endingAngle + 360.0f;
            if (Mathf.Abs(m_slowDownStartAngle - m_slowDownEndAngle) < m_rotationalSpeedMax) {
                m_slowDownEndAngle +=360.0f;
            }
            m_slowDownCurrentAngle = m_slowDownStartAngle;
        }
    }

    /// <summary>
    /// Each frame moves m_slowDownLerpValue of the remaining arc, capped at the current speed times
    /// deltaTime. For example, at 300 toward 770 with 0.05, the raw step is 23.5. At 500 deg/s and
    /// dt 0.016 it is capped to 8, giving 308. The easing never quite reaches the target, which is
    /// why a stop tolerance is used below.
    /// </summary>
    void DoSpinWheelDecVelocityState() {
        m_particleEffectOnTime += Time.deltaTime;
        if (m_particleEffectOnTime >= m_particleEffectOffAfter && m_particleEffectOn) {
            m_particleEffectAnchor.SetActive(false);
        }

        m_lerpValue += Time.deltaTime;
        float prevAngle = m_slowDownCurrentAngle;
        float targetAngle = Mathf.Lerp(m_slowDownCurrentAngle, m_slowDownEndAngle, m_slowDownLerpValue);
        float maxChangeInAngle = m_rotationalVelocity * Time.deltaTime;
        if (targetAngle - m_slowDownCurrentAngle > maxChangeInAngle) {
            targetAngle = m_slowDownCurrentAngle + maxChangeInAngle;
        }
        m_slowDownCurrentAngle = targetAngle;
        
        // Blends speed toward the rate just travelled. Because that step was capped by the speed,
        // the speed never rises here, and it falls as the eased steps shrink.
        m_rotationalVelocity = Mathf.Lerp(m_rotationalVelocity, Mathf.Abs(targetAngle - prevAngle)/Time.deltaTime, m_slowDownNewRotationalVelocityMix);
        // Sets the rotation absolutely from the unwrapped angle instead of rotating by a delta.
        // Angles above 360 still map to the right orientation.
        Vector3 newRotation = new Vector3(0.0f, 0.0f, Mathf.Abs(m_slowDownCurrentAngle));
        Quaternion quat = Quaternion.Euler(newRotation);
        m_lootWheelAnchor.transform.rotation = quat;

        bool tickerChanged = UpdateTickerAngle();

        // With m_tickerAnglePegClose at 1, the tier always updates when more than 2 degrees from
        // the stop. Between 0.75 and 2 degrees it never updates. Under 0.75 degrees it updates
        // only on frames when the ticker is not caught on a peg.
        if (Mathf.Abs(m_slowDownCurrentAngle - m_slowDownEndAngle) > m_tickerAnglePegClose * 2.0f) {
            // do not update rarity tier if within the tick peg!!!
            UpdateRarityTier();
        } else {
            if (!tickerChanged && Mathf.Abs(m_slowDownCurrentAngle - m_slowDownEndAngle) < m_tickerAnglePegClose * 0.75f) {
                UpdateRarityTier();
            }
        }

        if (!m_lastTickSoundPlayed && Mathf.Abs(m_slowDownCurrentAngle - m_slowDownEndAngle) < m_tickerAnglePegClose) {
            // play tick sound
            if (m_lastTickSound != null) {
                if (m_lastTickSound.m_soundBank != 0 && !string.IsNullOrEmpty(m_lastTickSound.m_soundGroup)) {
                    m_lastTickSound.Play();
                }
            }
            m_lastTickSoundPlayed = true;
        }

        // Stopping within m_stopAngleCloseEnough hands off to RewardPrize, which snaps the wheel
        // to the exact ending angle.
        if (Mathf.Abs(m_slowDownCurrentAngle - m_slowDownEndAngle) < m_stopAngleCloseEnough) {
            m_currState = LootWheelState.RewardPrize;
            m_skipButton.interactable = false;
        }
    }

    /// <summary>
    /// Also reached directly by skipping. It snaps the wheel to m_endingAngle and clears the
    /// ticker, so a skip shows the same final pose as a full spin.
    /// </summary>
    void DoRewardPrizeState() {
        // play selected sound
        if (m_itemSelectedSound != null) {
            if (m_itemSelectedSound.m_soundBank != 0 && !string.IsNullOrEmpty(m_itemSelectedSound.m_soundGroup)) {
                m_itemSelectedSound.Play();
            }
        }

        m_rotationalVelocity = 0.0f;
        Vector3 newRotation = new Vector3(0.0f, 0.0f, m_endingAngle);
        Quaternion quat = Quaternion.Euler(newRotation);
        m_lootWheelAnchor.transform.rotation = quat;
        UpdateRarityTier();
        m_tickerAnchor.transform.rotation = Quaternion.identity;

        // update highlight
        RarityTier tier = GetRarityTierForSelectedItem();
        // Particles are shown for every tier except COMMON and UNCOMMON.
        if (tier != RarityTier.COMMON && tier != RarityTier.UNCOMMON) {
            StartRandomParticles();
        } else {
            RandomParticlesOff();
        }
        
        // Set right after the coroutine starts, so RandomParticleCR lights its first anchor for
        // one cycle and then ends.
        m_randomParticleCREnd = true;
        
        for (int i = 0; i < m_rarityTierHighlightAnchors.Length; ++i) {
            m_rarityTierHighlightAnchors[i].SetActive(false);
        }
        // The tier's enum value indexes the highlight array, so the array must have an entry for
        // each tier value.
        m_rarityTierHighlightAnchors[(int)tier].SetActive(true);

        for (int i = 0; i < m_lootWheelSections.Length; ++i) {
            m_lootWheelSections[i].SetRarityTierUnselected(true);
        }
        m_lootWheelSections[m_rewardSection].SetRarityTierUnselected(false);
        m_lootWheelSections[m_rewardSection].SetRarityTierLight(true);

        StartCoroutine(CreateLootWindow());
        m_currState = LootWheelState.WaitingForRewardWindowClosure;
    }

    /// <summary>
    /// Waits one second so the stopped wheel stays visible before the loot window opens. The
    /// window's close callback, LootWindowClosed, is the only way out of the
    /// WaitingForRewardWindowClosure state.
    /// </summary>
    IEnumerator CreateLootWindow() {
        yield return new WaitForSeconds(1.0f);

        if (m_particleEffectAnchor != null) {
            m_particleEffectAnchor.SetActive(false);
        }
        CurrencyDisplayUI.Instance().SetCurrencyButtonsInteractive(false);
        Result resultItem = m_prize;
        IRewardResult rewardResult = resultItem as IRewardResult;
        System.Collections.Generic.List<IRewardResult> rewards = new System.Collections.Generic.List<IRewardResult>();
        rewards.Add(rewardResult);

        // Send Missions Event
        AddCompanionResult acr = resultItem as AddCompanionResult;
        AddResourceResult arr = resultItem as AddResourceResult;

        // Companion prizes raise the egg mission event, and resource prizes raise the
        // treat-platter event.
        if (acr != null) {
            SendOpenEggEvent();
        }
        if (arr != null) {
            SendOpenTreatPlatterEvent();
        }

        LootWindowUI.CreateLootWindow(LootWindowClosed, rewards, GlobalRules.Instance().m_vendingMachineTitle.Text, HudController.instance.transform.parent, false, 
            Accounting.Ledger.Reason.Purchase, m_transactionRefNum, m_callbacks.GetTransactionTID());
    }

    void SendOpenEggEvent() {
        OpenEggEvent eggEvent = new OpenEggEvent();
        EventParticipant participant = new EventParticipant();
        LootCompanionData lootCompanionData = new LootCompanionData();
        participant.AddData(lootCompanionData);
        MissionManager.Instance.RaiseMissionArcEvent(eggEvent, participant);
    }

    void SendOpenTreatPlatterEvent() {
        OpenTreatPlatterEvent eggEvent = new OpenTreatPlatterEvent();
        EventParticipant participant = new EventParticipant();
        LootTreatData lootTreatData = new LootTreatData();
        participant.AddData(lootTreatData);
        MissionManager.Instance.RaiseMissionArcEvent(eggEvent, participant);
    }

    /// <summary>
    /// Empty on purpose. The state holds until LootWindowClosed changes it.
    /// </summary>
    void DoWaitingForRewardWindowClosureState() {

    }

    /// <summary>
    /// Clears all section and tier highlights, restarts the ready-text blink and restores the spin
    /// button, so the next spin starts from the same idle state.
    /// </summary>
    void LootWindowClosed() {
        for (int i = 0; i < m_lootWheelSections.Length; ++i) {
            m_lootWheelSections[i].SetRarityTierUnselected(false);
            m_lootWheelSections[i].SetRarityTierLight(false);
        }

        for (int i = 0; i < m_rarityTierAnchors.Length; ++i) {
            m_rarityTierAnchors[i].SetActive(false);
        }
        for (int i = 0; i < m_rarityTierHighlightAnchors.Length; ++i) {
            m_rarityTierHighlightAnchors[i].SetActive(false);
        }

        m_readyTextOn = true;
        m_readyText.SetActive(m_readyTextOn);
        m_readyTextLastSwitchTime = 0.0f;

        m_lootWheelSections[m_rewardSection].SetRarityTierLight(false);
        SetSpinButtonAsSpinState(true);
        CurrencyDisplayUI.Instance().ReleaseAllDeltas();
        m_currState = LootWheelState.WaitingForUser;
    }

    /// <summary>
    /// Toggles the ready text every m_SwitchReadyTime seconds.
    /// </summary>
    void DoWaitingForUserState() {
        m_readyTextLastSwitchTime += Time.deltaTime;
        if (m_readyTextLastSwitchTime >= m_SwitchReadyTime) {
            m_readyTextOn = !m_readyTextOn;
            m_readyText.SetActive(m_readyTextOn);
            m_readyTextLastSwitchTime = 0.0f;
        }
    }

    /// <summary>
    /// In WaitingForUser this starts a spin. In any other state except RewardPrize and
    /// WaitingForRewardWindowClosure, it skips straight to RewardPrize.
    /// </summary>
    public void OnSpinButtonClicked() {
        if (m_currState == LootWheelState.WaitingForUser) {
            bool safeToSpin = true;
            
            PersistManager.PlayerData playerData = PersistManager.Instance().GetPlayerData();
            // When companion storage is full, spinning is blocked if any loot table can yield a
            // companion. The explanation dialog is shown only when a confirm prefab is configured.
            if (!playerData.HasRoomForMoreCompanions()) {
                safeToSpin = !VendingMachineWindow.HasCompanionInLootTables(m_callbacks.GetLootTableTIDs());
                if (safeToSpin == false && GlobalRules.Instance().m_ConfirmUI != null) {
                    // Produce local confirm dialog for why the player the can't spin
                    GameObject confirmUIObj = Instantiate(GlobalRules.Instance().m_ConfirmUI.gameObject) as GameObject;
                    ConfirmationUI.ConfirmOptions confirmOptions = new ConfirmationUI.ConfirmOptions();
                    confirmOptions.Prompt = confirmUIObj.GetComponent<ConfirmationUI>().CantHatchInventoryAtMax.Text;
                    confirmUIObj.GetComponent<ConfirmationUI>().Show(confirmOptions);
                }
            }

            if (safeToSpin) {
                m_isRespinning = true;
                m_currState = LootWheelState.SelectPrize;
            }
        } else if (m_currState != LootWheelState.RewardPrize && m_currState != LootWheelState.WaitingForRewardWindowClosure) {
            m_currState = LootWheelState.RewardPrize;
            m_skipButton.interactable = false;
        }
    }

    public void Init(LootWheelUICallbacks a_callbacks) {
        m_callbacks = a_callbacks;
    }

    /// <summary>
    /// Wraps an angle into [0, 360], then takes the remainder past the last peg. For example, -30
    /// becomes -30+360 = 330, and 330 - 29*11.25 = 3.75. An exact multiple, such as 22.5, gives 0.
    /// </summary>
    private float ConvertAngleToInBetweenPegAngle(float a_angle) {
        if (a_angle < 0.0f) {
            int numRotations = (int)(Mathf.Abs((a_angle / 360.0f)) + 1.0f);
            a_angle = a_angle + (360.0f * numRotations);
        }

        if (a_angle > 360.0f) {
            int numRotations = (int)Mathf.Abs((a_angle / 360.0f));
            a_angle = a_angle - (360.0f * numRotations);
        }
        if (a_angle > ANGLE_BETWEEN_PEGS) {
            int numAngles = (int)Mathf.Abs(a_angle / ANGLE_BETWEEN_PEGS);
            a_angle = a_angle - (ANGLE_BETWEEN_PEGS * numAngles);
        }

        return a_angle;
    }

    // returns true if ticker angle was "fixed" to a peg
    private bool UpdateTickerAngle() {
        bool res = false;

        float rotation = m_lootWheelAnchor.transform.rotation.eulerAngles.z;
        // Speed share scaled by the coefficient. With a coefficient of 4, a speed of 125 and a
        // maximum of 500, the value clamps to 1, so the ticker stays fully bent at a quarter of
        // full speed or more.
        float speedLerpVal = Mathf.Clamp01(m_tickerSpeedLerpCoeff * m_rotationalVelocity / m_rotationalSpeedMax);
        float dividerLerpVal = 0.0f;

        float angleBetweenPeg = ConvertAngleToInBetweenPegAngle(rotation);
        // Just past a peg, the deflection also follows how far past the peg the wheel is. For
        // example, 0.5 degrees past with m_tickerAnglePegClose 1 and a coefficient of 0.75 gives
        // 0.375. The larger of the speed and peg values wins.
        if (angleBetweenPeg < m_tickerAnglePegClose) {
            dividerLerpVal = angleBetweenPeg / m_tickerAnglePegClose * m_tickerAngleLerpCoeff;
            res = true;
        }

        float lerpVal = Mathf.Lerp(0.0f, 1.0f, Mathf.Max(speedLerpVal, dividerLerpVal));

        // Mixes 30 percent of the new value into the previous one by default, which smooths out
        // ticker jumps between frames.
        float newLerpVal = Mathf.Lerp(0.0f, 1.0f, Mathf.Lerp(m_tickerLastLerpVal, lerpVal, m_tickerLerpOldNewMix));

        m_tickerCurrentAngle = Mathf.Lerp(0.0f, m_tickerMaxAngle, newLerpVal);
        float randomAdditionAmt = UnityEngine.Random.Range(0.0f, m_tickerAngleRandom);
        // Jitter of up to m_tickerAngleRandom degrees, scaled by the speed share, so it fades out
        // as the wheel slows.
        randomAdditionAmt = Mathf.Lerp(0.0f, randomAdditionAmt, speedLerpVal);
        Vector3 newLocalAngles = new Vector3(0.0f, 0.0f, m_tickerCurrentAngle + randomAdditionAmt);
        Quaternion newQuat = Quaternion.Euler(newLocalAngles);
        m_tickerAnchor.transform.rotation = newQuat;

        m_tickerLastLerpVal = newLerpVal;

        return res;
    }

    /// <summary>
    /// Returns the rarity of the first section whose range contains the wheel's current angle.
    /// COMMON is the fallback when no section matches.
    /// </summary>
    private RarityTier GetRarityTierForSelectedItem() {
        float rotation = m_lootWheelAnchor.transform.rotation.eulerAngles.z;
        for (int i = 0; i < m_lootWheelSections.Length; ++i) {
            if (m_lootWheelSections[i].IsInSection(rotation)) {
                return m_lootWheelSections[i].CurrentRarity;
            }
        }
        return RarityTier.COMMON;
    }

    /// <summary>
    /// Leaves exactly one tier anchor active, indexed by the tier's enum value.
    /// </summary>
    void UpdateRarityTier() {
        RarityTier tier = GetRarityTierForSelectedItem();

        for (int i = 0; i < m_rarityTierAnchors.Length; ++i) {
            m_rarityTierAnchors[i].SetActive(false);
        }

        m_rarityTierAnchors[(int)tier].SetActive(true);
    }

    private void Hide () {
        HudController.instance.RemoveNavigationFlow (this);
        GameObject.Destroy (gameObject);
    }

    public void OnBackButton() {
        Hide();
    }

    public void OnReturned(object returnedFrom) {
        HudController.instance.ShowFuel(false);
    }

    /// <summary>
    /// Back navigation is only accepted while the wheel is idle and waiting for a spin.
    /// </summary>
    public bool OnCanUseBack() {
        return m_currState == LootWheelState.WaitingForUser;
    }

    /// <summary>
    /// Supplies the cost, charging, prize list and transaction ids. GetSectionRewards must return
    /// one entry per section, in section order.
    /// </summary>
    public interface LootWheelUICallbacks {
        bool SubtractCurrency(ref string a_outTransRefNum, string a_ledgerGameDetail);
        int GetSpinCost();
        Sprite GetSpinCostSprite();
        int[] GetLootTableTIDs();
        void SetUserSpun();
        int GetTransactionTID();
        Result[] GetSectionRewards();
    }
}
