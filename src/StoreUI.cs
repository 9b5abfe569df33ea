using System.Collections;
using UnityEngine;
using UI.Window;

/// <summary>
/// The store window. Showing it opens a category (or an item or offer) and puts it on the HUD's back
/// stack; hiding it, by the back button too, calls the OnHide delegate once.
/// </summary>
public class StoreUI : BaseWindow
{
	public delegate void OnHideDelegate();

	public OnHideDelegate OnHide { get; set; }

	public bool IsBeingShown { get; private set; }

	public bool Hidden
	{
		get { return !Visible; }
	}

	/// <summary>
	/// The category, item or offer shown.
	/// </summary>
	public string CurrentSelection { get; private set; }

	public bool IsStoreOpen()
	{
		return Visible;
	}

	public IEnumerator ShowStore(string a_name, bool a_showHomeButton, bool a_isCategory)
	{
		IsBeingShown = true;
		AnimateShow();
		HudController.instance.PushNavigationFlow(this, HideStore, OnNavigationReturn, CanUseBack);
		HudController.instance.ShowHomeButton(a_showHomeButton);
		CurrentSelection = a_name;
		yield return null;
		IsBeingShown = false;
	}

	public void SelectCategoryByString(string a_category)
	{
		CurrentSelection = a_category;
	}

	public void HideStore()
	{
		HudController.instance.RemoveNavigationFlow(this);
		AnimateHide();
		OnHideDelegate onHide = OnHide;
		OnHide = null;
		if (onHide != null)
		{
			onHide();
		}
	}

	private void OnNavigationReturn(object a_returnedFrom)
	{
		AnimateShow(true);
	}

	private bool CanUseBack()
	{
		return !IsBeingShown;
	}
}
