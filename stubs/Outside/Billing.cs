// Stand-in for the app store's billing records (Platform.Utility.MonetizationData): whether an
// account ever paid. No purchase can be made here, so every account answers unpaid.
namespace Platform.Utility
{
	public class MonetizationData
	{
		private MonetizationData()
		{
		}

		public bool PaidUser { get; private set; }

		/// <summary>The billing record of device a_cid; null for no device.</summary>
		public static MonetizationData GetFromCID(string a_cid)
		{
			return string.IsNullOrEmpty(a_cid) ? null : new MonetizationData();
		}
	}
}
