/*
 * Shows one selectable avatar icon for a key and URL set through SetAvatarInfo. Each refresh turns
 * on the loading indicator, hides the avatar anchor, and starts a coroutine. The coroutine
 * downloads the URL, or uses the local user's image when there is no URL and the key matches the
 * active provider's web name, or otherwise falls back to the no-avatar icon. SetImage ends every
 * path and switches the indicator and anchor back. Clicks are passed to OnIconSelected.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

using Platform.Logging;
using Platform.Networking.KIWW;
using Platform.Utility;

public class PlayerHandleIconUI : MonoBehaviour
{
    public delegate void OnIconSelectedDelegate(PlayerHandleIconUI a_objectSelected);

    public const int DEFAULT_PROFILE_IMAGE_HEIGHT = 100;
    public const int DEFAULT_PROFILE_IMAGE_WIDTH = 100;

    [SerializeField]
    [Tooltip("UI element containing the icon.")]
    private Image m_iconImage = null;

    [SerializeField]
    private GameObject m_avatarAnchor;
    
    [SerializeField]
    private GameObject m_loadingIndicator;

    public string AvatarKey { get; private set; }
    public string AvatarURL { get; private set; }

    public OnIconSelectedDelegate OnIconSelected { get; set; }

    /// <summary>
    /// Stores both values before Refresh, because ReloadImage reads them when it runs.
    /// </summary>
    public void SetAvatarInfo(string a_key, string a_url)
    {
        AvatarKey = a_key;
        AvatarURL = a_url;
        Refresh();
    }

    private void OnDestroy()
    {
        // Drops the listener so nothing is called back after the object is destroyed.
        OnIconSelected = null;
    }

	/// <summary>
	/// Refreshes the player handle avatar
	/// </summary>
	private void Refresh()
    {
        if(m_loadingIndicator != null)
            m_loadingIndicator.SetActive(true);
        
        if(m_avatarAnchor != null)
            m_avatarAnchor.SetActive(false);

        StartCoroutine(ReloadImage());
    }

    /// <summary>
    /// A null texture shows FriendManager's no-avatar icon. The loading state ends either way.
    /// </summary>
    private void SetImage(Texture2D a_texture)
    {
        if(m_iconImage == null)
            return;

        if(a_texture != null)
            m_iconImage.sprite = Sprite.Create(a_texture, new Rect(0, 0, a_texture.width, a_texture.height), new Vector2(0.5f, 0.5f));
        else
            m_iconImage.sprite = FriendManager.Instance.NoAvatarIcon;

        if(m_loadingIndicator != null)
            m_loadingIndicator.SetActive(false);

        if(m_avatarAnchor != null)
            m_avatarAnchor.SetActive(true);
    }

    private IEnumerator ReloadImage()
    {
        // With no URL, only the provider's own key resolves to an image, which is the local
        // user's. Any other key gets the no-avatar icon.
        if(string.IsNullOrEmpty(AvatarURL))
        {
            //  Check if this is the default avatar
            var social = (UnityEngine.Social.Active as KIWrapSocial);
            if(AvatarKey == social.ProviderID.GetWebName())
            {
                var user = (UnityEngine.Social.localUser as KIWrapLocalUser);
                // Loads the local user's image only when it is not cached yet. Otherwise
                // OnImageLoaded is called at once with success.
                if(user.image == null)
                {
                    user.LoadImage(DEFAULT_PROFILE_IMAGE_WIDTH, DEFAULT_PROFILE_IMAGE_HEIGHT, OnImageLoaded);
                    yield break;
                }

                OnImageLoaded(true);
                yield break;
            }

            SetImage(null);
            yield break;
        }

        var request = KIWWW.RequestContents(AvatarURL);
        // Polls once per frame until the download finishes.
        while(request.isDone == false)
            yield return null;           

        if(request.Status != KIWWW.Status.Success)
        {
            Logger.LogError("PlayerHandleIconUI", string.Format("Failed to download avatar image with status ({0}) {1}", request.Status, request.error));
            SetImage(null);
            yield break;
        }

        var image = request.texture;
        SetImage(image);
    }

    private void OnImageLoaded(bool a_success)
    {
        Logger.LogStatus("PlayerHandleIconUI", "OnImageLoaded");
        
        if(!a_success)
        {
            Logger.LogError("PlayerHandleIconUI", string.Format("Failed to download avatar image from {0}", AvatarKey));
            SetImage(null);
            return;
        }

        // On success the local user's image is shown, and a missing image falls back to the
        // no-avatar icon inside SetImage.
        Texture2D image = null;
        var localUser = (UnityEngine.Social.localUser as KIWrapLocalUser);
        if(localUser != null && localUser.image != null)
            image = localUser.image;

        SetImage(image);
    }

    public void OnButtonPushed()
    {
        if(OnIconSelected != null)
            OnIconSelected(this);
    }
}
