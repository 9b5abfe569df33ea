/*
 * Polls the login state once a second and shows either the free-gems offer or a glow on the login
 * button. Start subscribes to login events and starts a coroutine that waits for persisted data
 * before polling. The polling loop ends once the object is destroyed, because OnDestroy clears
 * m_alive.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class LoginButton : MonoBehaviour 
{
	[SerializeField]
	private AuthenProvider m_authenProvider;

	// The UI elements shown when the user is anonymous
	[SerializeField]
	private Text m_freeGemsTextObject;
	[SerializeField]
	private GameObject m_loginFreeGemsParent;
	[SerializeField]
	private LocalizationText m_loginFreeGemsText;

	// The UI elements shown when the user is logged in
	[SerializeField]
	private GameObject m_glow;

	private bool m_alive = true;

	private void Start()
	{
		LoginClient.Instance().OnLogin += OnLogin;
		StartCoroutine(Init());
	}

	private IEnumerator Init()
	{
		// Default to anonymous free gems
		if (m_loginFreeGemsParent != null)
		{
			// The offer stays hidden until the first poll decides which element to show.
			m_loginFreeGemsParent.SetActive(false);
		}


		while(!PersistManager.Instance().IsLoaded && !PersistManager.Instance().IsInitialized)
		{
			yield return null;
		}

		StartCoroutine(UpdateLoginState());
	}

	private void OnDestroy()
	{
		if (LoginClient.Instance() != null)
		{
			LoginClient.Instance().OnLogin -= OnLogin;
		}
		m_alive = false;
	}

	public IEnumerator UpdateLoginState()
	{
		// Only a Facebook login that reports LR_SUCCESS counts as logged in; any other provider or
		// state shows the free-gems offer instead of the glow.
		while (m_alive)
		{
			// This login button is only for facebook right now
			bool authProvIsFacebook = LoginClient.Instance().GetAuthenProvider() == AuthenProvider.AP_FACEBOOK;
			// This login button is only shown if we are not anonymous (and the login button exists)
			bool isLoggedIn = authProvIsFacebook && LoginClient.Instance().GetLoginState() == LoginResult.LR_SUCCESS;


			// Update the UI
			if (m_freeGemsTextObject != null)
			{
				// The label text is copied from the localized text on every pass of the loop.
				m_freeGemsTextObject.text = m_loginFreeGemsText.Text;
			}
			if (m_loginFreeGemsParent != null)
			{
				m_loginFreeGemsParent.SetActive(!isLoggedIn);
			}
			if (m_glow != null)
			{
				m_glow.SetActive(isLoggedIn);
			}

			// Wait some amount of time between checks
			yield return new WaitForSeconds(1.0f);
		}
	}

	private void OnLogin(LoginDetails Details)
	{
	}
}
