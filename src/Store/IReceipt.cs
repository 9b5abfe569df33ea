using UnityEngine;

namespace Store
{
	//Receipts are data structures that represent the result of a purchase.
    //They provide a uniform interface to deal with various store API's.
    public interface IReceipt
    {
		//The store SKU associated with this purchase.
        string Sku { get; }

		//Price of this item. May not be an actual price until payment is specified.
        decimal Price { get; set;}

		//This is a 3 digit ISO 4217 currency code (i.e. USD, JPY, etc.). This
		//may not be an actual code until payment is confirmed.
		string CurrencyCode { get; set; }

		//Must be called before sending the receipt to the party responsible
		//for fulfilling the order or subscription.
		void PopulateFormData(WWWForm a_form);

		//The token that proves this purchase authentic. 
        string ReceiptToken { get; }

		//If this is true, it means that the purchase should not be
		//fulfilled or sent to a third party (i.e. Kontagent or TapJoy).
        bool IsCanceled { get; }

		//Prompts the user to confirm a pending purchase.
		//Wait for Response.SUCCESS to fulfill a pending purchase.
		bool PromptToAcceptPending();
	}
}
