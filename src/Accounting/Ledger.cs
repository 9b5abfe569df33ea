using System.Collections.Generic;
using System.Collections.ObjectModel;
using Platform.Logging;

namespace Accounting
{
	/// <summary>
	/// The record of every balance change: the currency, the amount, the balance after it and the
	/// purchase info that says why.
	/// </summary>
	public class Ledger
	{
		public enum Reason
		{
			Unknown,
			Default,
			Purchase,
			Reward,
			Gift,
			Consume,
			CSR,
			AdOffer,
			Refund,
			Convert,
			Other
		}

		/// <summary>
		/// A bookkeeping category of goods. There is one per name, so the category follows from the
		/// name alone.
		/// </summary>
		public class ItemType
		{
			private static readonly Dictionary<string, ItemType> sm_types = new Dictionary<string, ItemType>();

			public readonly string m_sName;

			private ItemType(string a_sName)
			{
				m_sName = a_sName;
			}

			public static ItemType GetItemType(string a_sName)
			{
				ItemType type;
				if (!sm_types.TryGetValue(a_sName, out type))
				{
					type = new ItemType(a_sName);
					sm_types.Add(a_sName, type);
				}
				return type;
			}
		}

		public class Entry
		{
			public string		m_sCurrencyID;
			public decimal		m_amount;
			public decimal		m_balance;
			public PurchaseInfo	m_info;
		}

		private readonly List<Entry> m_entries = new List<Entry>();

		public ReadOnlyCollection<Entry> Entries
		{
			get { return m_entries.AsReadOnly(); }
		}

		public void Record(Currency a_currency, decimal a_amount, PurchaseInfo a_info)
		{
			m_entries.Add(new Entry { m_sCurrencyID = a_currency.ID, m_amount = a_amount, m_balance = a_currency.Balance, m_info = a_info });
			Logger.LogStatus("Ledger", a_currency.ID + " " + a_amount + " (" + (a_info == null ? Reason.Unknown : a_info.reason) + "), balance " + a_currency.Balance);
		}
	}
}
