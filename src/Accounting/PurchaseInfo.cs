namespace Accounting
{
	/// <summary>
	/// Why and for what a balance changes; the ledger keeps it with the change.
	/// </summary>
	public class PurchaseInfo
	{
		public Ledger.Reason	reason;
		public int				quantity = 1;
		public int				templateId;
		public Ledger.ItemType	itemType;
		public string			transactionRef;
		public string			transactionType;
		public string			gameDetails;
	}
}
