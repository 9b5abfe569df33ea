using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A dialog on which the player picks a choice; DialogIsOpen tells whether one is on screen.
/// </summary>
public class DialogChoiceUI : MonoBehaviour
{
	private static readonly List<DialogChoiceUI> sm_dialogs = new List<DialogChoiceUI>();

	private void Awake()
	{
		sm_dialogs.Add(this);
	}

	private void OnDestroy()
	{
		sm_dialogs.Remove(this);
	}

	public static bool DialogIsOpen()
	{
		return sm_dialogs.Exists(a_dialog => a_dialog != null && a_dialog.isActiveAndEnabled);
	}
}
