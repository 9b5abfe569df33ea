using UnityEngine;

/// <summary>
/// A MonoBehaviour attached to a prefab to describe what happens when this item is purchased
/// in a store
/// </summary>
public class ResultObject : MonoBehaviour 
{
	[SerializeField]
	private Sprite				m_skuIcon				= null;			//The icon that will be displayed for this SKU in the Store.
	
	[SerializeField]
	private LocalizationText	m_skuDescription		= null;			//The localization tag that will be displayed for this SKU's description in the Store.
	
	public RewardData	Rewards						{ get; private set; }

	[SerializeField]
	private RandomResultList	m_ResultList			= new RandomResultList();
	public RandomResultList		ResultList				{ get { return m_ResultList; } }

	public Sprite				SKUIcon					{ get { return m_skuIcon; } }
	
	public LocalizationText		SKUDescription			{ get { return m_skuDescription; } }
	/// <summary>
	/// Called when purchased to execute the purchaser
	/// </summary>
	/// <param name="a_nQuantity">how many to purchase</param>
	/// <param name="a_transRefNum"> reference number for the purchase</param>
	public void OnPurchase(int a_nQuantity, string a_transRefNum, int a_generatingTID)
	{
		Rewards = new RewardData();

		int productId = 0;
		TemplateID templateId = GetComponent<TemplateID>();
		if (templateId != null)
		{
			productId = (int)templateId;
		}

		if(a_generatingTID==0)
			a_generatingTID=productId;
		EventParticipant handle = new EventParticipant();
		handle.AddData(Rewards);
		handle.AddData( new SpaceCatsAnalytics.AnalyticsParticipantData(a_generatingTID, a_transRefNum,Accounting.Ledger.Reason.Purchase , CatsItemType.Unknown,
			EconomyEventReason.StorePurchase, EconomyEventTransactionType.Purchase, "TID:" + productId));
		
		for (int i = 0; i  < a_nQuantity; ++i)
		{
			// Run the result
			m_ResultList.RunResults(handle);
		}

	}
}
