using System;
using Platform.Logging;

namespace Accounting
{
	/// <summary>
	/// One currency's balance on the exchange. Every change goes into the exchange's ledger and is
	/// announced through BalanceChanged; a debit larger than the balance is refused.
	/// </summary>
	public class Currency
	{
		/// <summary>Raised after each change with the currency's ID and the signed amount.</summary>
		public static event Action<string, decimal> BalanceChanged;

		private decimal m_balance;

		public Currency(string a_id, int a_type)
		{
			ID = a_id;
			Type = a_type;
		}

		public string ID { get; private set; }

		/// <summary>The currency's kind as analytics counts it.</summary>
		public int Type { get; private set; }

		public decimal Balance
		{
			get { return m_balance; }
		}

		public void Credit(decimal a_amount, PurchaseInfo a_info)
		{
			Change(a_amount, a_info);
		}

		/// <summary>Takes a_amount off the balance; returns false, changing nothing, when it is short.</summary>
		public bool Debit(decimal a_amount, PurchaseInfo a_info)
		{
			if (a_amount > m_balance)
			{
				Logger.LogWarning("Accounting", "Refused to debit " + a_amount + " " + ID + ": the balance is " + m_balance);
				return false;
			}
			Change(-a_amount, a_info);
			return true;
		}

		private void Change(decimal a_delta, PurchaseInfo a_info)
		{
			m_balance += a_delta;
			Exchange.Ledger.Record(this, a_delta, a_info);
			if (BalanceChanged != null)
			{
				BalanceChanged(ID, a_delta);
			}
		}
	}
}
