/*
 * Shows an insufficient-funds dialog whose currency icon, texts and buttons are chosen by
 * InsufficientFundsOptions, and reports the player's choice through its OnSuccess and OnFail
 * callbacks. Show registers navigation if asked, applies the sprite and the visibility flags, and
 * starts the show animation. Confirm, reject, back and Escape each call a callback and then Hide.
 * When the hide animation completes, OnHideComplete runs OnDestroyCallback and destroys the
 * object.
 */
using System;
using UI.Window;
using UnityEngine;
using UnityEngine.UI;

namespace UI.Confirmation
{
	public class InsufficientFundsUI : BaseWindow    
	{
		[Serializable]
		public class InsufficientFundsOptions
		{
            public OnSuccessDelegate OnSuccess { get; set; }
            public OnFailDelegate OnFail { get; set; }
            public OnDestroyDelegate OnDestroyCallback { get; set; }

            public Sprite CurrencySprite { get; set; }

            /// <summary>
            /// By default the buy-more text, the X (reject) button and the check (OK) button are
            /// shown, and the social-currency text and social OK button are hidden.
            /// </summary>
            public bool ShowBuyMoreText = true;
            public bool ShowXButton = true;
            public bool ShowCheckButton = true;

            public bool ShowSocialCurrencyText = false;
            public bool ShowSocialOKButton = false;
        }
		
        public delegate void OnDestroyDelegate();
        public delegate void OnFailDelegate();
		public delegate void OnSuccessDelegate();

    	[SerializeField]
        private Button m_rejectButton;
    	[SerializeField]
        private Button m_okButton;
        [SerializeField]
        private Button m_socialOkButton;
		
		[SerializeField]
        private Image m_currencyImage;

		[SerializeField]
        private LocalizedText m_buyMoreText;
        [SerializeField]
        private LocalizedText m_getMoreSocialCurrency;

		private InsufficientFundsOptions m_options;
		private bool m_hasNavigation;
        private bool m_hideImmediately;

		private void OnDestroy()
		{
            this.m_rejectButton = null;
            this.m_okButton = null;
            this.m_socialOkButton = null;

            this.m_currencyImage = null;

            this.m_buyMoreText = null;
            this.m_getMoreSocialCurrency = null;

            this.m_options = null;
		}
		
		public void Show( InsufficientFundsOptions a_options, bool a_bAddNavigation = false, bool a_bNotifyOnly = false, bool a_hideImmediately = false )
		{
			this.transform.SetAsLastSibling();
			
			m_hasNavigation = a_bAddNavigation;
			if ( HudController.instance != null && m_hasNavigation )
			{
				HudController.instance.PushNavigationFlow( this, OnBackButton, OnReturned, OnCanUseBack );
			}

            m_hideImmediately = a_hideImmediately;
            m_options = a_options;
			
			// A null CurrencySprite keeps the prefab's sprite. a_options itself must not be null
			// here.
			if ( m_currencyImage != null && a_options.CurrencySprite != null)
			{
				m_currencyImage.sprite = a_options.CurrencySprite;
			}
			
            // This notify-only setting is overwritten below by ShowXButton whenever options are
            // given, so the option flag decides the reject button's final state.
            if (m_rejectButton != null || a_options == null)
            {
                m_rejectButton.gameObject.SetActive(!a_bNotifyOnly);
            }

		    if (this.m_options != null)
		    {
                this.m_buyMoreText.gameObject.SetActive(this.m_options.ShowBuyMoreText);
                this.m_rejectButton.gameObject.SetActive(this.m_options.ShowXButton);
                this.m_okButton.gameObject.SetActive(this.m_options.ShowCheckButton);

                this.m_getMoreSocialCurrency.gameObject.SetActive(this.m_options.ShowSocialCurrencyText);
                this.m_socialOkButton.gameObject.SetActive(this.m_options.ShowSocialOKButton);
            }
			
			ForceScrollRectsToTop();
			AnimateShow();
		}

        public void OnConfirmButtonClick()
		{
			if ( m_options != null && m_options.OnSuccess != null )
			{
				m_options.OnSuccess();
			}
			Hide();
		}

        public void OnRejectButtonClick()
		{
			if ( m_options != null && m_options.OnFail != null )
			{
				m_options.OnFail();
			}
			Hide();
		}

        public void OnBackButton()
		{
			OnRejectButtonClick();
		}
		
		public void OnReturned( object a_returnedFrom )
		{
		}
		
		public bool OnCanUseBack()
		{
			return true;
		}

        public void Hide()
        {
            if (HudController.instance != null && m_hasNavigation)
            {
                HudController.instance.RemoveNavigationFlow(this);
            }
            if (this.m_hideImmediately)
            {
                this.transform.SetAsFirstSibling();
            }
            AnimateHide( this.m_hideImmediately );
        }
		
		public override void OnHideComplete()
		{
			// OnDestroyCallback runs only on this hide-complete path, because OnDestroy doesn't
			// call it. m_options is cleared so the callback can't run a second time.
			if ( m_options != null && m_options.OnDestroyCallback != null )
			{
				m_options.OnDestroyCallback();
			}
			m_options = null;
			
			Destroy( this.gameObject );
		}
		
		private void Update()
		{
			if ( Input.GetKeyDown( KeyCode.Escape ) && HudController.instance != null && HudController.instance.IsBackButtonAvailable() == false )
			{
				// With the X button hidden by ShowXButton = false, Escape confirms instead of
				// rejecting.
				if ( m_rejectButton.gameObject.activeInHierarchy )
				{
					OnRejectButtonClick();
				}
				else
				{
					OnConfirmButtonClick();
				}
			}
		}
	}
}
