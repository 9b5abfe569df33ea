/*
 * Shows a privacy policy opt-out dialog opened from an OptionsUI. Opting out records the choice,
 * saves PlayerPrefs, asks that OptionsUI to show the privacy policy agreement, and hides the
 * dialog. Show must run first to supply that OptionsUI.
 */
using UI.Window;
using UnityEngine;

namespace UI.Confirmation
{
	public class OptOutUI : BaseWindow 
	{
		private OptionsUI m_optionsUI;
		/// <summary>
		/// Set after the first opt-out. From then on, further opt-out and close clicks do nothing.
		/// </summary>
		private bool m_optOutClicked = false;

		private void OnDestroy()
		{
		}

    	public void Show( OptionsUI a_optionsUI )
		{
			m_optionsUI = a_optionsUI;
			this.transform.SetAsLastSibling();
			
			// HudController.instance must exist here, because Show doesn't check it.
			HudController.instance.PushNavigationFlow( this, OnBackButton, OnReturned, OnCanUseBack );

			AnimateShow();
		}

        public void OnOptOutClick()
		{
            if(!m_optOutClicked)
            {
                PrivacyPolicy.OptOut();
                PlayerPrefs.Save();
                // The agreement is requested before this dialog starts hiding.
                m_optionsUI.ShowPrivacyPolicyAgreement();
                Hide();
                m_optOutClicked = true;
            }

		}

        public void OnCloseClick()
		{
            if (!m_optOutClicked)
			{
				Hide();
			}
		}
		
		public void OnReadPolicyClick()
		{
			string URL = PrivacyPolicy.GetPrivacyPolicyURL();
			Application.OpenURL(URL);
		}

        public void OnBackButton()
		{
			OnCloseClick();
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
			if ( HudController.instance != null )
			{
				HudController.instance.RemoveNavigationFlow( this );
			}
			AnimateHide();
		}
		
		public override void OnHideComplete()
		{
			Destroy( this.gameObject );
		}
	}
}
