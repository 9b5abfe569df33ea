using Newtonsoft.Json;

namespace Store
{
	/// <summary>
	/// Makes what a store SKU stands for. The catalog names each SKU's creator class and its
	/// fields; Name is the SKU.
	/// </summary>
	public abstract class Creator
	{
		public class StoreCreateParams
		{
			public StoreCreateParams(int a_quantity, object[] a_customFields)
			{
				Quantity = a_quantity;
				CustomFields = a_customFields;
			}

			public int Quantity { get; private set; }

			/// <summary>Transaction reference, ledger reason and details, as each creator reads them.</summary>
			public object[] CustomFields { get; private set; }
		}

		[JsonIgnore]
		public string Name { get; set; }

		[JsonIgnore]
		public abstract bool CanRefund { get; }

		[JsonIgnore]
		public abstract uint ID { get; }

		public abstract Factory.ValidateStatus Validate();

		/// <summary>Makes the product; a creator overrides this or Create(int, object[]).</summary>
		public virtual object CreateProduct(StoreCreateParams a_params)
		{
			return Create(a_params.Quantity, a_params.CustomFields);
		}

		public virtual object Create(int a_quantity, params object[] a_extraParameters)
		{
			return CreateProduct(new StoreCreateParams(a_quantity, a_extraParameters));
		}

		/// <summary>Makes a_params.Quantity of the product, or nothing (null) when it may not be had.</summary>
		public object Create(StoreCreateParams a_params)
		{
			return Validate() == Factory.ValidateStatus.OK ? CreateProduct(a_params) : null;
		}
	}
}
