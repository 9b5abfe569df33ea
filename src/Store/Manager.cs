using UnityEngine;

namespace Store
{
	/// <summary>
	/// The store: its item factory, filled from the catalog that ships under resources/.
	/// </summary>
	public static class Manager
	{
		public const string CATALOG_PATH = "rewards/StoreCatalog";

		private static Factory sm_itemFactory;

		public static Factory ItemFactory
		{
			get
			{
				if (sm_itemFactory == null)
				{
					sm_itemFactory = new Factory();
					TextAsset catalog = Resources.Load<TextAsset>(CATALOG_PATH);
					if (catalog != null)
					{
						sm_itemFactory.LoadCatalog(catalog.text);
					}
				}
				return sm_itemFactory;
			}
		}
	}
}
