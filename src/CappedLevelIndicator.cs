/*
 * Opens the enhance tutorial popup when the max-level info button is clicked. The prefab is loaded
 * through the asset cache on first use and kept for later clicks.
 */
using UnityEngine;

public class CappedLevelIndicator : MonoBehaviour 
{
	private const int ENHANCE_TUTORIAL_POPUP_TID = 1428223153;
	private GameObject m_enhanceTutorialPopupPrefab = null;

	private GameObject GetEnhanceTutorialPrefab()
	{
		if(m_enhanceTutorialPopupPrefab == null)
		{
			m_enhanceTutorialPopupPrefab = AssetCacher.Instance().CacheAsset(ENHANCE_TUTORIAL_POPUP_TID, 1,AssetCacher.FlushMethod.Remove);
		}

		return m_enhanceTutorialPopupPrefab;
	}

	public void OnMaxLevelInfoButtonClicked()
	{
		GameObject enhanceTutorialPrefab = GetEnhanceTutorialPrefab();
		if (enhanceTutorialPrefab != null) 
		{
			GameObject popupInstance = Object.Instantiate (enhanceTutorialPrefab) as GameObject;
			if (popupInstance != null)
			{
				EnhanceTutorialPopup enhanceTutorialPopup = popupInstance.GetComponent<EnhanceTutorialPopup>();

				if ( enhanceTutorialPopup != null)
				{
					// The popup is shown under the ancestor five levels up, so this indicator must
					// sit at that depth in the hierarchy.
					enhanceTutorialPopup.Show(false, transform.parent.parent.parent.parent.parent,true);
				}
			} 
		} 
	}

}
