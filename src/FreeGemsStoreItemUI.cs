/*
 * Shows a video ad through the marketing manager when the button is pressed, then logs the
 * attempt.
 */
using UnityEngine;
using UnityEngine.UI;
using Platform.Logging;

public class FreeGemsStoreItemUI : MonoBehaviour
{
    public void OnButtonPressed()
    {
        // attempt to play a video.
        MarketingManager.ShowVideoAd();
        Logger.LogStatus("FreeGemsStoreItemUI", "ShowVideoAd");
    }
}
