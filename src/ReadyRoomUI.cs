/*
 * Registers this screen with the HUD navigation flow when it starts and removes it on destroy; the
 * back button loads the main deck level.
 */
using UnityEngine;

public class ReadyRoomUI : MonoBehaviour {

	
	void Start () 
	{
		HudController.instance.PushNavigationFlow(this, OnBackButton, OnReturned, OnCanUseBack);
	}
	
	public void OnReturned( object a_returnedFrom )
	{
		
	}
	
	public bool OnCanUseBack()
	{
		return true;
	}
	
	void OnDestroy()
	{
		HudController.instance.RemoveNavigationFlow( this, true );
	}
	
	#region OnClicks
	
	public void OnBackButton()
	{
		//exit back to map
		LevelLoader.Instance.LoadLevel(GlobalRules.MAIN_DECK, true, true);
	}
	
	#endregion
}
