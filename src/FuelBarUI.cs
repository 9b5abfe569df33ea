/*
 * Shows the player's fuel balance against the recharge soft cap as text and as an animated fill
 * image, plus a countdown to the next refill while below the cap. Update polls the wallet every
 * frame once a non-title level is loaded and the wallet is ready. Its first pass sets the fill
 * directly, and later visible passes ease the fill toward the new level. Start subscribes
 * OnFuelChanged to currency balance changes and OnDestroy removes it; that handler triggers a glow
 * and shows or hides the store button by comparing the balance with the cap.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class FuelBarUI : MonoBehaviour {

	[SerializeField] private Text m_FuelTankText;
	[SerializeField] private Text m_FuelRefillText;	
	[SerializeField] private Animator m_fuelGlowAnimator;

    [SerializeField] private UnityEngine.UI.Button m_fuelBarButton;
	
    
    [SerializeField] private Image m_fillImage;
    /// <summary>
    /// Start and target of the current fill animation; the fill eases from the value shown when the
    /// target last changed.
    /// </summary>
    private float m_movingFromFillValue;
    private float m_movingToFillValue;
    /// <summary>
    /// Lerp progress, advanced by Time.deltaTime, so a full transition takes about one second;
    /// starting at 1 means no animation is running.
    /// </summary>
    private float m_movingFromLerpValue = 1;

    /// <summary>
    /// Makes the first Update after Start set the fill directly instead of animating it up from its
    /// initial value.
    /// </summary>
    private bool m_firstUpdate = true;
    

	// Use this for initialization
	public void Start ()
	{
        FuelManager fMan = FuelManager.Instance(); //starts the fuel manager

        // Paired with the unsubscribe in OnDestroy, so a destroyed bar is no longer called on
        // balance changes.
        Accounting.Currency.BalanceChanged += OnFuelChanged;
        m_firstUpdate = true;
	}

    public void OnDestroy()
    {
        Accounting.Currency.BalanceChanged -= OnFuelChanged;
    }
	
	// Update is called once per frame
	public void Update () {
        if (string.IsNullOrEmpty(Application.loadedLevelName) || Application.loadedLevelName.CompareTo(GlobalRules.TITLE) == 0)
        { //are we loaded into a level?
            return;
        }

        GlobalRules grInstance = GlobalRules.Instance();
        if (grInstance == null)
        { //are we loaded into a level?
            return;
        }

        Wallet wallet = Wallet.Instance();
        if (!wallet.IsReady)
        {//check wallet
            return;
        }
        
        SetFuelTankText(((int)wallet.Fuel.Balance).ToString() + "/" + grInstance.m_fuelRechargeSoftCap.ToString()); //Update Fuel UI Text

        // For example, a balance of 7 with a cap of 10 gives 0.7, while a balance of 12 gives 1.2
        // and is clamped to 1.
        float normalizedFuelLevel = (float)wallet.Fuel.Balance / grInstance.m_fuelRechargeSoftCap;
        if (normalizedFuelLevel > 1.0f)
        {
            normalizedFuelLevel = 1.0f;
        }
        else if (normalizedFuelLevel < 0.0f)
        {
            normalizedFuelLevel = 0.0f;
        }

        // A hidden bar sets its values directly and returns before the refill text is updated, so
        // the countdown only refreshes while visible or on the first pass.
        if (!gameObject.activeInHierarchy || m_firstUpdate) //the map is not visible and/or this is our first pass.  Sets the fuel fill values directly
        {
            if( m_fillImage != null) m_fillImage.fillAmount = normalizedFuelLevel;
            m_movingFromFillValue = normalizedFuelLevel;
            m_movingToFillValue = normalizedFuelLevel;
            m_movingFromLerpValue = 1;



            if (m_firstUpdate)
            {
                m_firstUpdate = false; //we've updated, and we now will continue to lerp
            }
            else
            {
                return;
            }
        }
        else //not first pass of update and we have a visible UI.   we'll lerp the refill
        {
            UpdateFuelFillImage(normalizedFuelLevel);
        }


        // Below the cap a time remaining is shown; at or above it the text is cleared.
        if (normalizedFuelLevel < 1)
        {
            FuelManager fManager = FuelManager.Instance();
            double remTime = fManager.GetRemainingTime();

            SetFuelRefillText(SCTimeUtilities.FormatRemainingTime(remTime));
        }
        else
        {
            SetFuelRefillText(string.Empty);
        }

        
	}

    private void SetFuelTankText(string a_text)
    {
        if (m_FuelTankText != null)
        {
            m_FuelTankText.text = a_text;
        }
    }

    private void SetFuelRefillText(string a_text)
    {
        if (m_FuelRefillText != null)
        {         
            m_FuelRefillText.text = a_text;
        }
    }

    private void UpdateFuelFillImage(float a_amt)
    {
        if(m_fillImage == null)
        {
            return;
        }

        // A new target restarts the animation from the fill currently displayed, so a change in
        // mid-animation carries on smoothly instead of jumping.
        if(Mathf.Abs(a_amt - m_movingToFillValue) > float.Epsilon)
        {
            m_movingFromFillValue = m_fillImage.fillAmount;
            m_movingToFillValue = a_amt;
            m_movingFromLerpValue = 0;
        }

        // Mathf.Lerp clamps its factor to 0..1. For example, from 0.4 to 0.7 after half a second
        // it shows 0.55. Once the factor passes 1, the fill stays at the target.
        if (m_movingFromLerpValue <= 1)
        {
            m_movingFromLerpValue += Time.deltaTime;

            m_fillImage.fillAmount = Mathf.Lerp(m_movingFromFillValue, m_movingToFillValue, m_movingFromLerpValue);
        }
    }

    private void OnFuelChanged(string a_id, decimal a_amount)
    {
        GlobalRules grInstance = GlobalRules.Instance();
        if (grInstance == null)
        {
            return;
        }

        Wallet wallet = Wallet.Instance();
        if (!wallet.IsReady)
        {//check wallet
            return;
        }

        if (CatsCurrencyHelper.IsIDFuel(a_id))
        {
            // Only a negative amount triggers the glow animation.
            if(a_amount < 0)
            {
                FuelGlow();
            }

            // The store button stays visible only while fuel is below the soft cap.
            if (wallet.Fuel.Balance >= grInstance.m_fuelRechargeSoftCap)
            {
                m_fuelBarButton.gameObject.SetActive(false);
            }
            else
            {
                m_fuelBarButton.gameObject.SetActive(true);
            }

        }
    }

    private void FuelGlow()
    {
        if (m_fuelGlowAnimator != null)
        {
            m_fuelGlowAnimator.SetTrigger("Glow");
        }
    }

    public void OnOpenStoreButton()
    {
        Wallet wallet = Wallet.Instance();

        // If the wallet isn't ready, the amount stays 0, so the store opens whenever the cap is
        // positive.
        decimal fuelAmt = 0;
        int fuelCap = GlobalRules.Instance().m_fuelRechargeSoftCap;

        if (wallet.IsReady)
        {
            fuelAmt = wallet.Fuel.Balance;
        }

        if (fuelAmt < fuelCap)
        {
            StartCoroutine(ShowStore());
        }
    }

    /// <summary>
    /// Hides the options panel and waits two frames before opening the store. If the store is
    /// already open, it only switches to the Items category.
    /// </summary>
    private IEnumerator ShowStore()
    {
        if (OptionsUI.Instance != null)
        {
            OptionsUI.Instance.Hide(true, false);
        }


        yield return null; //delay for options?
        yield return null; 

        // When a turn manager exists, the store is opened through it; otherwise it is opened
        // directly through the HUD controller.
        if (TurnManager.sm_Instance != null)
        {
            if (HudController.instance.StoreUI == null || !HudController.instance.StoreUI.IsStoreOpen())
            {
                TurnManager.sm_Instance.OnBuyUI("Items");
            }
            else
            {
                HudController.instance.StoreUI.SelectCategoryByString("Items");
            }
        }
        else
        {
            if (HudController.instance.StoreUI == null || !HudController.instance.StoreUI.IsStoreOpen())
            {
                HudController.instance.ShowStore("Items", true, null, true);
            }
            else
            {
                HudController.instance.StoreUI.SelectCategoryByString("Items");
            }
        }
    }

    /// <summary>
    /// Hides the currency buttons and shows the encounter map banner for the turn manager's map.
    /// </summary>
    private void BattleOnHideCB()
    {
        CurrencyDisplayUI.Instance().ShowCurrencyButtons(false);
        HudController.instance.ShowEncounterMapBanner(true, TurnManager.sm_Instance.MapUI.Map); //shows map banner over wheelbar
    }
}
