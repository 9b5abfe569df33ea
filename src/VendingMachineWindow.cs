using System;
using UnityEngine;

/// <summary>
/// The vending machine menu (its loot wheel side is in VendingMachineWindow.LootWheel.cs).
/// </summary>
public partial class VendingMachineWindow : MonoBehaviour
{
	/// <summary>
	/// What one vending machine keeps between openings of the window for the session;
	/// GlobalRules.VendingData holds one per machine.
	/// </summary>
	[Serializable]
	public class VendingMachineSoftPersistData
	{
		/// <summary>The rewards of the wheel's sections; picked again at the next opening once spun.</summary>
		public Result[] m_sectionRewards;
		public bool m_userSpun;
	}
}
