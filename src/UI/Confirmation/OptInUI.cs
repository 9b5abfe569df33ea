/*
 * Shows a privacy policy opt-in dialog whose body text carries the policy URL. Opting in records
 * the choice, saves PlayerPrefs and hides the dialog, while closing or pressing back quits the
 * application.
 */
using UI.Window;
using UnityEngine;

namespace UI.Confirmation
{
	public class OptInUI : BaseWindow    
	{
		[SerializeField]
		private LocalizedHyperlinkText m_bodyText;

		private void OnDestroy()
		{
		}
				
		public void Show()
		{
			this.transform.SetAsLastSibling();
			
			// HudController.instance must exist here, because Show doesn't check it.
			HudController.instance.PushNavigationFlow( this, OnBackButton, OnReturned, OnCanUseBack );

			string URL = PrivacyPolicy.GetPrivacyPolicyURL();
			// The URL goes in as the "URL" argument of the body text's madlib block, and
			// RefreshText redraws the text with it.
			L10N.MadlibBlock block = new L10N.MadlibBlock();
            block.AddArg( "URL", URL );
            m_bodyText.m_madLibs = block;
            m_bodyText.RefreshText();

			AnimateShow();
		}

        public void OnOptInClick()
		{
			PrivacyPolicy.OptIn();
			// Saves PlayerPrefs at once so the opt-in is written out before the dialog hides.
			PlayerPrefs.Save();
			Hide();
		}

        public void OnCloseClick()
		{
			GlobalMethods.QuitApplication();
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
			// Returns false, where the other dialogs here return true.
			return false;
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
