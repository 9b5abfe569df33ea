using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using UI.Confirmation;
using UI.Selection;

namespace UI.Crew
{
	/// <summary>
	/// Upgrade skill ui.
	/// </summary>
	public class UpgradeSkillUI : UI.Window.BaseWindow 
	{
		/// <summary>
		/// Delegate for when the ability has been upgraded.
		/// </summary>
		public delegate void OnUpgradeSuccessDelegate();

        private const int INSUFFICIENT_FUNDS_DIALOG_TID = 1208369266;


		//UI component
		/// <summary>
		/// The text for the skill upgrades cost.
		/// </summary>
		[SerializeField]
		protected LocalizedText m_upgradeText;

		/// <summary>
		/// The text for the current ability level
		/// </summary>
		[SerializeField]
        protected LocalizedText m_curAbilityLevel;

		/// <summary>
		/// The text for the next level for the ability. Only shows if the ability is upgradeable
		/// </summary>
		[SerializeField]
        protected LocalizedText m_nextAbilityLevel;

		/// <summary>
		/// GameObject with the level number for the current ability
		/// </summary>
		[SerializeField]
        protected AbilityDisplayPrefab m_curAbilityDisplay;

		/// <summary>
		/// GameObject with the level number for the next ability
		/// </summary>
		[SerializeField]
        protected AbilityDisplayPrefab m_nextAbilityDisplay;

		/// <summary>
		/// The confirmation UIprefab to be shown on upgrade.
		/// </summary>
		[SerializeField]
		protected ConfirmationUI m_confirmationUIPrefab;

        [SerializeField]
        protected LocalizationText m_confirmUpgradePrompt;

		/// <summary>
		/// The ability manager.
		/// </summary>
		[SerializeField]
        protected AbilityUpgradeManager m_abilityManager;

        /// <summary>
        /// The ability upgrade button.
        /// </summary>
        [SerializeField]
        protected Button m_upgradeSkillButton;

        /// <summary>
        /// The arrow between level displays
        /// </summary>
		[SerializeField]
		protected GameObject m_arrowObject;
        /// <summary>
        /// upgrade button's disabled state.
        /// </summary>
        protected GameObject m_upgradeSkillButtonDisabledState;



        /// <summary>
        /// The character you are upgrading an ability for.
        /// </summary>
        private CharacterGridItem m_charGridItem;

        /// <summary>
        /// The character you are upgrading an ability for.
        /// </summary>
        private Character m_char;

		/// <summary>
		/// The current ability you are tying to upgrade.
		/// </summary>
		private Ability m_ability;

		/// <summary>
		/// The action option for the ability you are upgrading.
		/// </summary>
		private ActionOption m_actionOption;

		private bool m_MidUpgrade = false;

        /// <summary>
        /// The ui controller who's UpgradeSkillUI this is a prefab of
        /// </summary>
        private CrewUIController m_uiController = null;
		#region Init/Shutdown

        public OnUpgradeSuccessDelegate OnUpgradeSuccess { get; set; }

        public void Init(CrewUIController a_uiController)
        {
            m_uiController = a_uiController;
        }

		protected override void Awake()
		{
			base.Awake();
			FindButtonDisabledState();
		}

		private Character GetCharacter()
        {
            if (m_charGridItem != null)
            {
                return m_charGridItem.CharacterInstance;
            }
            return m_char;
        }

        /// <summary>
        /// Shows the UI with the specified a_item and a_ability.
        /// </summary>
        /// <param name='a_item'>
        /// CharacterGridItem to be upgraded. This param is used instead of Character because we use that info to feed back into the UI upon successfully upgrading the skill.
        /// </param>
        /// <param name='a_ability'>
        /// Ability to be upgraded.
        /// </param>
        /// <param name='a_actionOption'>
        /// The Actionoption for the ability stored in the characters player progress
        /// </param>
		/// <param name="a_upgradeSuccess">
		/// A delegate for listening to when the ability has been upgraded
		/// </param>
        public void Show( CharacterGridItem a_item, Ability a_ability, ActionOption a_actionOption, OnUpgradeSuccessDelegate a_upgradeSuccess)
        {
			OnUpgradeSuccess = a_upgradeSuccess;
            HudController.instance.PushNavigationFlow(this, OnBackButton, OnReturn, CanUseBack);
			m_ability = a_ability;
            m_actionOption = a_actionOption;
            m_charGridItem = a_item;
            m_uiController.EnableCatalogBanner(false);
            RefreshView();
			ForceScrollRectsToTop();
            AnimateShow();
        }

        public void Show(Character a_item, Ability a_ability, ActionOption a_actionOption, OnUpgradeSuccessDelegate a_upgradeSuccess)
        {
            OnUpgradeSuccess = a_upgradeSuccess;
            HudController.instance.PushNavigationFlow(this, OnBackButton, OnReturn, CanUseBack);
            m_ability = a_ability;
            m_actionOption = a_actionOption;
            m_char = a_item;
            m_uiController.EnableCatalogBanner(false);
            RefreshView();
            AnimateShow();
        }

        public void OnDestroy()
        {
			m_ability = null;
            m_actionOption = null;
            m_charGridItem = null;   
            m_char = null;
			OnUpgradeSuccess = null;
        }
        
        public void OnBackButton()
        {
            Hide();
        }
        
        public bool CanUseBack()
        {
            return !m_MidUpgrade;
        }

        public void Hide()
        {
            HudController.instance.RemoveNavigationFlow(this);
            AnimateHide();
        }

        public override void OnHideComplete()
        {
            Destroy(gameObject);
        }
        #endregion

        /// <summary>
        /// Refreshes the view using the current ability.
        /// </summary>
        public void RefreshView()
        {
			m_curAbilityDisplay.SetAbility(m_ability, m_actionOption, 0, GetCharacter(), null, null);
            int cost = (int)m_ability.m_upgradeCost.m_Data;
            bool buttonEnable = true;
            var character = GetCharacter();
            if (m_upgradeSkillButton != null)
            {
                if (character != null && character.m_pLevel != null)
                {
                    buttonEnable &= CanUpgradeAbility(character);
                }
                m_upgradeSkillButton.interactable = buttonEnable;
                m_nextAbilityDisplay.DisablePurchaseButton(!buttonEnable);
                FindButtonDisabledState();
                if (m_upgradeSkillButtonDisabledState != null)
                {
                    m_upgradeSkillButtonDisabledState.SetActive(!buttonEnable);
                }
            }
            
            if (m_upgradeText != null)
            {
                L10N.MadlibBlock upgradeTextMadLibs = new L10N.MadlibBlock();
                upgradeTextMadLibs.AddArg<int>("COST", cost);
                m_upgradeText.m_madLibs = upgradeTextMadLibs;
                m_upgradeText.RefreshText();
            }
            
            // next id
            if (m_ability.m_upgradeTID != 0)
            {
				GameObject abilityObject = AssetCacher.Instance().CacheAsset(m_ability.m_upgradeTID, 1, AssetCacher.FlushMethod.Remove);
				if (abilityObject != null)
				{
					Ability ability = abilityObject.GetComponent<Ability>();

					m_nextAbilityDisplay.SetAbility(ability, m_actionOption, 1, GetCharacter(), m_ability.m_upgradeCost.ToString(), null);
				}
            }
            else
            {
                Platform.Logging.Logger.LogError("UpgradeSkillsUI", "Ability '" + m_ability.m_sName.Text + "' already at max level " + m_actionOption.m_nAbilityLevel);
            }

			if( m_curAbilityLevel != null )
			{
				//max is index 0
				int max_level = m_actionOption.m_nAbilityLevel+m_ability.GetLevelsUntilCap();
				L10N.MadlibBlock curAbilityLevelMadLibs = new L10N.MadlibBlock();
				curAbilityLevelMadLibs.AddArg<int>("CUR_LEVEL", m_actionOption.m_nAbilityLevel+1);
				curAbilityLevelMadLibs.AddArg<int>("MAX_LEVEL", max_level+1);
				m_curAbilityLevel.m_madLibs = curAbilityLevelMadLibs;
				m_curAbilityLevel.RefreshText();
			}

			if( m_nextAbilityLevel != null )
			{
				//max is index 0
				int max_level = m_actionOption.m_nAbilityLevel+m_ability.GetLevelsUntilCap();
				L10N.MadlibBlock nextAbilityLevelMadLibs = new L10N.MadlibBlock();
				nextAbilityLevelMadLibs.AddArg<int>("CUR_LEVEL", m_actionOption.m_nAbilityLevel+2);
				nextAbilityLevelMadLibs.AddArg<int>("MAX_LEVEL", max_level+1);
				m_nextAbilityLevel.m_madLibs = nextAbilityLevelMadLibs;
				m_nextAbilityLevel.RefreshText();
			}

			SetUpgradeAbilityActive(!IsAbilityMaxLevel(character));
        }


        /// <summary>
        /// Raises the upgrade button clicked event.
        /// </summary>
        public void OnUpgradeButtonClicked()
        {
			int cost = (int)m_ability.m_upgradeCost.m_Data;
			
			// Check to make sure we can afford it first.
			if (cost > Wallet.Instance().SpaceGems.Balance)
			{
				ShowInsufficientMoneyDialog();
				return;
			}

			if(false == m_MidUpgrade)
			{
				m_MidUpgrade = true;
				StartCoroutine( DoUpgrade());
			}
        }


        private void ShowInsufficientMoneyDialog()
        {
            GameObject popupObj = AssetCacher.Instance().CacheAsset(INSUFFICIENT_FUNDS_DIALOG_TID, 1, AssetCacher.FlushMethod.Remove);
            if (popupObj != null)
            {
                GameObject newPopup = Instantiate(popupObj) as GameObject;
                if (newPopup != null)
                {
                    InsufficientFundsUI confirmationUI = newPopup.GetComponent<InsufficientFundsUI>();
                    if (confirmationUI != null)
                    {
                        InsufficientFundsUI.InsufficientFundsOptions opts = new InsufficientFundsUI.InsufficientFundsOptions();
                        confirmationUI.transform.SetParent(transform, false);
                        opts.OnSuccess = LaunchStore;
                        opts.ShowBuyMoreText = true;
                        opts.ShowSocialCurrencyText = false;
                        opts.ShowXButton = true;
                        opts.ShowSocialOKButton = false;
                        opts.ShowCheckButton = true;
                        confirmationUI.Show(opts, true, false, false);
                    }
                }
            }
        }

        public void LaunchStore()
        {
            HudController.instance.OnStoreButton("Gems");
        }

		/// <summary>
		/// Executed when Catalog UI is destroyed.
		/// </summary>
		public void OnReturn(object a_Object)
		{
            RefreshView();
		}

		/// <summary>
		/// Does business logic related to upgrading
		/// </summary>
		public IEnumerator DoUpgrade()
		{
		
			int cost = (int)m_ability.m_upgradeCost.m_Data;

			// Check to make sure we can afford it first.
			if (cost > Wallet.Instance().SpaceGems.Balance)
			{
				yield break;
			}
			
			//update the balance
			Accounting.PurchaseInfo info = CatsCurrencyHelper.CreatePurchaseInfo(Accounting.Ledger.Reason.Purchase, CatsItemType.UpgradeSkill, 1);
            info.gameDetails = "Upgrade Skill";
            Wallet.Instance().SpaceGems.Subtract(cost,info);

            if (CurrencyDisplayUI.Instance() != null)
            {
                CurrencyDisplayUI.Instance().ReleaseGemsDelta();
            }

			m_nextAbilityDisplay.ShowPurchaseButton(false);
			float animationTime = m_nextAbilityDisplay.PlayUpgradeAnimation();

			yield return new WaitForSeconds( animationTime );
			
			Character charScript = GetCharacter();
            if (charScript != null)
            {
            HeroCharacter m_hero = charScript.GetComponent<HeroCharacter>();
            CompanionCharacter m_comp = charScript.GetComponent<CompanionCharacter>();
            
			FindButtonDisabledState();
			if (m_upgradeSkillButtonDisabledState != null)
			{
				m_upgradeSkillButtonDisabledState.SetActive(false);
			}
			bool   ok = false;
			
			if( m_hero && m_hero.UpgradeAbility(m_actionOption.m_nOptionID, ref m_actionOption) )
			{
				ok = true;
			}
			if( m_comp && m_comp.UpgradeAbility(m_actionOption.m_eAbilitySlot, ref m_actionOption) )
			{
				ok = true;
			}
			
			if( ok )
			{
				GameObject abilityObject = AssetCacher.Instance().CacheAsset(m_ability.m_upgradeTID, 1, AssetCacher.FlushMethod.Remove);
				if (abilityObject != null)
				{
					m_ability = abilityObject.GetComponent<Ability>();
				}

                PersistManager.Instance().SavePlayerData();

				TemplateID abilityTid = m_ability.GetComponent<TemplateID>();
				SpaceCatsAnalytics.Instance.UpgradeEvent(abilityTid, UpgradeEventType.Ability, m_actionOption.m_nAbilityLevel);

                RefreshView();
				if(OnUpgradeSuccess != null)
				{
					OnUpgradeSuccess();
				}
			}
			else
			{
				Wallet.Instance().SpaceGems.Add(cost, info);
				Platform.Logging.Logger.LogError("UpgradeSkillsUI", "Failed to upgrade ability " +m_ability.m_sName.Text);
			}

            if(m_abilityManager != null)
            {
                m_abilityManager.MoveCurrentToNext();
                SetUpgradeAbilityActive(false);
            }

            animationTime = m_abilityManager.AnimateCurrentAbility();

            yield return new WaitForSeconds( animationTime );

            m_nextAbilityDisplay.ShowPurchaseButton(true);
            RefreshView();
            }
			m_MidUpgrade = false;
		}

        private bool CanUpgradeAbility(Character a_character)
		{
			return  m_actionOption.m_nAbilityLevel+1 < a_character.m_pLevel.LevelVal;
		}
		
        private bool IsAbilityMaxLevel(Character a_character)
		{
			return m_actionOption.m_nAbilityLevel+1 >= GlobalRules.Instance().m_nMaxAbilityUpgrade;
        }

        private void SetUpgradeAbilityActive(bool a_active)
        {
            m_abilityManager.EnableNext(a_active);
            m_arrowObject.SetActive(a_active);
        }
        private void FindButtonDisabledState()
        {
            if (m_upgradeSkillButtonDisabledState == null)
            {
                if (m_upgradeSkillButton != null)
                {
                    Transform tr = m_upgradeSkillButton.transform.Find("DisabledState");
                    if (tr)
                    {
                        m_upgradeSkillButtonDisabledState = tr.gameObject;
                    }
                }
            }
        }
    }
}
