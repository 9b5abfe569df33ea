/*
 * Shows a yes/no prompt, or a notify-only message with the reject button hidden, and reports the
 * answer through ConfirmOptions' OnSuccess and OnFail. Show registers navigation if asked, swaps
 * the button sounds to the named SoundTheme, sets the prompt text and starts the show animation.
 * Confirm, reject, back and Escape all call the matching callback and then Hide, which unregisters
 * navigation and starts the hide animation. OnHideComplete destroys the object. Three properties
 * expose prefab LocalizationText references.
 */
using System;
using System.Collections.Generic;
using UI.Window;
using UnityEngine;
using UnityEngine.UI;


namespace UI.Confirmation
{
	public class ConfirmationUI : BaseWindow
    {
		/// <summary>
		/// An empty name makes SetSoundTheme return early and leaves the prefab's button sounds as
		/// they are. CurrencySoundTheme only takes effect if an entry in m_soundThemes has the
		/// m_name "Currency".
		/// </summary>
		public static string DefaultSoundTheme = string.Empty;
		public static string CurrencySoundTheme = "Currency";

		[Serializable]
		public class ConfirmOptions
		{
			/// <summary>
			/// The default empty name means SetSoundTheme keeps the prefab sounds.
			/// </summary>
			public ConfirmOptions( string a_soundTheme = "" )
			{
				m_soundThemeName = a_soundTheme;
			}
			
			public OnSuccessDelegate OnSuccess { get; set; }
			public OnFailDelegate OnFail { get; set; }
			public string Prompt { get; set; }
			public string SoundThemeName 
			{
				get
				{
					return m_soundThemeName;
				}
				set
				{
					m_soundThemeName = value;
				}
			}
			
			private string m_soundThemeName = string.Empty;
		}
		
		[Serializable]
		public class SoundTheme
		{
			public string m_name;
			public SpecificSoundGroup m_onPointerDownYes;
			public SpecificSoundGroup m_onClickYes;
			
			public SpecificSoundGroup m_onPointerDownNo;
			public SpecificSoundGroup m_onClickNo;
		}
		
		[SerializeField]
		private ButtonSoundsBehavior m_yesButtonSoundBehavior;
		[SerializeField]
		private ButtonSoundsBehavior m_noButtonSoundBehavior;
    	[SerializeField]
        private Text m_promptText;
    	[SerializeField]
        private Button m_rejectButton;	
		[SerializeField]
		List<SoundTheme> m_soundThemes = new List<SoundTheme>();
		
      	[SerializeField]
        private LocalizationText m_insufficentFundsText;
		
		[SerializeField]
        private LocalizationText m_cantHatchInventoryAtMax; 
     
		[SerializeField]
        private LocalizationText m_lootEggCrewFull;

		private ConfirmOptions m_options;
		private bool m_hasNavigation;
        private bool m_hideImmediately;

        public LocalizationText InsufficentFundsText { get { return this.m_insufficentFundsText; } }

		public LocalizationText CantHatchInventoryAtMax { get { return this.m_cantHatchInventoryAtMax; } }
        public LocalizationText LootEggCrewFull { get { return this.m_lootEggCrewFull; } }

        public delegate void OnFailDelegate();
		public delegate void OnSuccessDelegate();

		private void OnDestroy()
		{
			m_yesButtonSoundBehavior = null;
			m_noButtonSoundBehavior = null;
			m_promptText = null;
			m_rejectButton = null;
			m_soundThemes = null;
			
			this.m_insufficentFundsText = null;
			this.m_cantHatchInventoryAtMax = null;
            this.m_lootEggCrewFull = null;
            this.m_options = null;
		}
		
		public void Show( ConfirmOptions a_options, bool a_bAddNavigation = false, bool a_bNotifyOnly = false, bool a_hideImmediately = false )
		{
			this.transform.SetAsLastSibling();
			
			m_hasNavigation = a_bAddNavigation;
			if ( HudController.instance != null && m_hasNavigation )
			{
				HudController.instance.PushNavigationFlow( this, OnBackButton, OnReturned, OnCanUseBack );
			}

            m_hideImmediately = a_hideImmediately;
            m_options = a_options;
			
			// a_options must not be null here, since its SoundThemeName is read directly.
			SetSoundTheme( m_options.SoundThemeName );
			if( m_promptText != null ){
				m_promptText.text = m_options.Prompt;
			}
			
            if (m_rejectButton != null || a_options == null)
            {
                // Notify-only hides the reject button, which also changes what Escape does in
                // Update.
                m_rejectButton.gameObject.SetActive(!a_bNotifyOnly);
            }

			ForceScrollRectsToTop();
			AnimateShow();
		}
		
		private void SetSoundTheme( string a_soundThemeName )
		{
			if ( a_soundThemeName == string.Empty )
			{
				return;
			}
			
			// Takes the first theme whose name matches exactly. An unknown name is logged and the
			// current sounds are kept.
			SoundTheme theme = m_soundThemes.Find( x => x.m_name == a_soundThemeName );
			if ( theme == null )
			{
				Platform.Logging.Logger.LogError( "ConfirmationUI", "SetSoundTheme: sound theme '" + a_soundThemeName + "' not defined on confirmation UI prefab." );
				return;
			}
			
			if ( m_yesButtonSoundBehavior != null )
			{
				m_yesButtonSoundBehavior.m_onPointerDown = theme.m_onPointerDownYes;
				m_yesButtonSoundBehavior.m_onClick = theme.m_onClickYes;
			}
			
			if ( m_noButtonSoundBehavior != null )
			{
                m_noButtonSoundBehavior.m_onPointerDown = theme.m_onPointerDownNo;
                m_noButtonSoundBehavior.m_onClick = theme.m_onClickNo;
			}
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
			Destroy( this.gameObject );
		}
		
		private void Update()
		{
			if ( Input.GetKeyDown( KeyCode.Escape ) && HudController.instance != null && HudController.instance.IsBackButtonAvailable() == false )
			{
				// The reject button's visibility picks the Escape result: with it shown Escape
				// rejects, and with it hidden (notify-only) Escape confirms.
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
