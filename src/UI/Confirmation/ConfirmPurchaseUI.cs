/*
 * Shows a purchase confirmation dialog with two sprite-and-amount pairs and reports the player's
 * answer through the callbacks in ConfirmPurchaseOptions. Show stores the options, optionally
 * registers with HudController's navigation flow, fills the images and texts, and starts the show
 * animation. The confirm, reject, back and Escape paths all end in Hide, which unregisters
 * navigation and starts the hide animation. OnHideComplete then destroys the object, and OnDestroy
 * runs OnDestroyCallback.
 */
using System;
using UI.Window;
using UnityEngine;
using UnityEngine.UI;

namespace UI.Confirmation
{
	public class ConfirmPurchaseUI : BaseWindow          
	{
		[Serializable]
		public class ConfirmPurchaseOptions
		{
            public OnSuccessDelegate OnSuccess { get; set; }
            public OnFailDelegate OnFail { get; set; }
            public OnDestroyDelegate OnDestroyCallback { get; set; }

            public Sprite LeftSprite { get; set; }
            public Sprite RightSprite { get; set; }

            public string LeftAmt { get; set; }
            public string RightAmt { get; set; }
		}

        [SerializeField]  
        private Image m_leftImage;
        
        [SerializeField]  
        private Text m_leftText;

        [SerializeField]  
        private Image m_rightImage;
        
        [SerializeField]  
        private Text m_rightText;

        public delegate void OnDestroyDelegate();  
		public delegate void OnFailDelegate();
		public delegate void OnSuccessDelegate();
		
		private ConfirmPurchaseOptions m_options;
		private bool m_hasNavigation;
        private bool m_hideImmediately;
        /// <summary>
        /// Set only after a success or fail callback actually runs, so at most one of OnSuccess and
        /// OnFail fires per dialog. If OnSuccess is null the flag stays false, and a later reject
        /// can still fire OnFail.
        /// </summary>
        private bool m_callbackWasCalled;

        private void OnDestroy()
		{
            // Runs on any destruction of the object, including the one OnHideComplete triggers at
            // the end of a hide.
            if (this.m_options != null && this.m_options.OnDestroyCallback != null)
            {
                this.m_options.OnDestroyCallback();
            }
            this.m_leftImage = null;
            this.m_leftText = null;
            this.m_rightImage = null;
            this.m_rightText = null;
            this.m_options = null;
		}
		
		public void Show( ConfirmPurchaseOptions a_options, bool a_bAddNavigation = false, bool a_bNotifyOnly = false, bool a_hideImmediately = false )
		{
			// As the last sibling, the dialog draws on top of the other children of the same
			// parent.
			this.transform.SetAsLastSibling();
			
			m_hasNavigation = a_bAddNavigation;
			// Hide removes the navigation flow only when this stored flag is set, so it undoes
			// exactly what happens here.
			if ( HudController.instance != null && m_hasNavigation )
			{
				HudController.instance.PushNavigationFlow( this, OnBackButton, OnReturned, OnCanUseBack );
			}

            m_hideImmediately = a_hideImmediately;
            m_options = a_options;

			// a_options must not be null. A missing image or text reference is skipped instead.
			if( m_leftImage != null )
			{
				m_leftImage.sprite = a_options.LeftSprite;
			}

            if (m_leftText != null)
			{
				m_leftText.text = a_options.LeftAmt;
			}
			
			if( m_rightImage != null )
			{
				m_rightImage.sprite = a_options.RightSprite;
			}

            if (m_rightText != null)
			{
				m_rightText.text = a_options.RightAmt;
			}
			
			ForceScrollRectsToTop();
			AnimateShow();
		}

        public void OnConfirmButtonClick()
		{
            // ensure that the off is only sent once
            if(!m_callbackWasCalled)
            {
                if (m_options != null && m_options.OnSuccess != null)
                {
                    m_options.OnSuccess();
                    m_callbackWasCalled = true;
                }
            }
			Hide();
		}

        public void OnRejectButtonClick()
		{
            // ensure that the off is only sent once
            if (!m_callbackWasCalled)
            {
                if (m_options != null && m_options.OnFail != null)
                {
                    m_options.OnFail();
                    m_callbackWasCalled = true;
                }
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
            // When a_hideImmediately was passed to Show, the dialog is moved behind its siblings
            // and the flag is handed on to AnimateHide.
            if (this.m_hideImmediately)
            {
                this.transform.SetAsFirstSibling();
            }
            AnimateHide( this.m_hideImmediately );
        }
		
		public override void OnHideComplete()
		{
			Destroy( this.gameObject );
		}
		
		private void Update()
		{
			// Escape counts as a reject, but only when HudController exists and reports its back
			// button as unavailable.
			if ( Input.GetKeyDown( KeyCode.Escape ) && HudController.instance != null && HudController.instance.IsBackButtonAvailable() == false )
			{
				OnRejectButtonClick();
			}
		}
	}
}
