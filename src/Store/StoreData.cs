using Newtonsoft.Json.Linq;

namespace Store
{
	/// <summary>
	/// One item of the store catalog: its SKU, the class of its creator and that creator's fields.
	/// </summary>
	public class StoreData
	{
		public string Sku;
		public string Creator;
		public JObject Fields;
	}
}
