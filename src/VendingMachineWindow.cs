using System;
using UnityEngine;

/// <summary>
/// The vending machine menu.
/// </summary>
public class VendingMachineWindow : MonoBehaviour
{
	/// <summary>
	/// What one vending machine keeps between openings of the window for the session;
	/// GlobalRules.VendingData holds one per machine.
	/// </summary>
	[Serializable]
	public class VendingMachineSoftPersistData
	{
	}
}
