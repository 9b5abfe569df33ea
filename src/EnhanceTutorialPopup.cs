using UI.Window;
using UnityEngine;

/// <summary>
/// The popup that explains enhancing a crew member who is at the level cap. It is placed under a
/// parent, and closes by its button or the back button.
/// </summary>
public class EnhanceTutorialPopup : BaseWindow
{
	private bool m_hasNavigation;

	public void Show(bool a_immediately, Transform a_parent, bool a_addNavigation)
	{
		transform.SetParent(a_parent, false);
		transform.SetAsLastSibling();
		m_hasNavigation = a_addNavigation && HudController.instance != null;
		if (m_hasNavigation)
		{
			HudController.instance.PushNavigationFlow(this, Hide, OnReturned, CanUseBack);
		}
		AnimateShow(a_immediately);
	}

	public void OnReturned(object a_returnedFrom)
	{
	}

	public bool CanUseBack()
	{
		return true;
	}

	/// <summary>
	/// The close button.
	/// </summary>
	public void Hide()
	{
		if (m_hasNavigation)
		{
			HudController.instance.RemoveNavigationFlow(this);
			m_hasNavigation = false;
		}
		AnimateHide();
	}

	public override void OnHideComplete()
	{
		Destroy(gameObject);
	}
}
