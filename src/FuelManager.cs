using Accounting;
using UnityEngine;

/// <summary>
/// Refills the fuel: below the soft cap, every GlobalRules.m_fuelTimerSeconds the wallet gains
/// m_fuelAmountToAdd fuel. Instance() starts it; it lives on across scenes.
/// </summary>
public class FuelManager : MonoBehaviour
{
	/// <summary>Below 0 while the fuel is at the cap.</summary>
	private float m_secondsToNextFuel = -1f;

	public static bool HasInstance
	{
		get { return Singleton<FuelManager>.HasInstance; }
	}

	public static FuelManager Instance()
	{
		return Singleton<FuelManager>.Instance();
	}

	/// <summary>Seconds until the next fuel comes; 0 at the cap.</summary>
	public double GetRemainingTime()
	{
		return IsRefilling() ? SecondsToNextFuel : 0.0;
	}

	/// <summary>Seconds until the fuel reaches the cap.</summary>
	public double GetRemainingTimeUntilFilled()
	{
		if (!IsRefilling())
		{
			return 0.0;
		}
		GlobalRules rules = GlobalRules.Instance();
		int refills = Mathf.CeilToInt((float)(rules.m_fuelRechargeSoftCap - Wallet.Instance().Fuel.Balance) / rules.m_fuelAmountToAdd);
		return SecondsToNextFuel + (refills - 1) * rules.m_fuelTimerSeconds;
	}

	private float SecondsToNextFuel
	{
		get { return m_secondsToNextFuel < 0f ? GlobalRules.Instance().m_fuelTimerSeconds : m_secondsToNextFuel; }
	}

	private bool IsRefilling()
	{
		return Wallet.Instance().IsReady && Wallet.Instance().Fuel.Balance < GlobalRules.Instance().m_fuelRechargeSoftCap;
	}

	private void Update()
	{
		if (!IsRefilling())
		{
			m_secondsToNextFuel = -1f;
			return;
		}
		GlobalRules rules = GlobalRules.Instance();
		m_secondsToNextFuel = SecondsToNextFuel - Time.deltaTime;
		if (m_secondsToNextFuel <= 0f)
		{
			Wallet.Instance().Fuel.Add(rules.m_fuelAmountToAdd, CatsCurrencyHelper.CreatePurchaseInfo(Ledger.Reason.Reward));
			m_secondsToNextFuel = rules.m_fuelTimerSeconds;
		}
	}
}
