using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The HUD's currency counters. A balance change is held back, the counter keeping the old amount,
/// until it is released, so that a reward shows its amount before the counter takes it.
/// </summary>
public class CurrencyDisplayUI : MonoBehaviour
{
	[Serializable]
	public class Counter
	{
		public string m_currencyID;
		public Text m_amountText;
		public Button m_button;
	}

	[SerializeField]
	private List<Counter> m_counters = new List<Counter>();
	[SerializeField]
	private GameObject m_currencyButtonsParent;

	private readonly Dictionary<string, decimal> m_heldDeltas = new Dictionary<string, decimal>();

	private static CurrencyDisplayUI sm_instance;

	/// <summary>The counters of the scene's HUD, or null when there is none.</summary>
	public static CurrencyDisplayUI Instance()
	{
		return sm_instance;
	}

	private void Awake()
	{
		sm_instance = this;
		Accounting.Currency.BalanceChanged += OnBalanceChanged;
		Refresh();
	}

	private void OnDestroy()
	{
		Accounting.Currency.BalanceChanged -= OnBalanceChanged;
		if (sm_instance == this)
		{
			sm_instance = null;
		}
	}

	private void OnBalanceChanged(string a_id, decimal a_delta)
	{
		decimal held;
		m_heldDeltas.TryGetValue(a_id, out held);
		m_heldDeltas[a_id] = held + a_delta;
		Refresh();
	}

	public void ReleaseAllDeltas()
	{
		m_heldDeltas.Clear();
		Refresh();
	}

	public void ReleaseGemsDelta()
	{
		m_heldDeltas.Remove(SpaceCatsCurrency.PremiumSpaceGems);
		Refresh();
	}

	public void SetCurrencyButtonsInteractive(bool a_interactive)
	{
		foreach (Counter counter in m_counters)
		{
			if (counter.m_button != null)
			{
				counter.m_button.interactable = a_interactive;
			}
		}
	}

	public void ShowCurrencyButtons(bool a_show)
	{
		UIUtils.SetActive(m_currencyButtonsParent, a_show);
	}

	/// <summary>Each counter shows its currency's balance less the change held back.</summary>
	private void Refresh()
	{
		foreach (Counter counter in m_counters)
		{
			Accounting.Currency currency = Accounting.Exchange.GetCurrency(counter.m_currencyID);
			decimal held;
			m_heldDeltas.TryGetValue(counter.m_currencyID, out held);
			if (counter.m_amountText != null)
			{
				counter.m_amountText.text = ((currency != null ? currency.Balance : 0) - held).ToString("0");
			}
		}
	}
}
