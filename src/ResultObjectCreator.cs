using UnityEngine;
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Platform.Logging;

/// <summary>
/// Class for creating Result Objects
/// </summary>
[JsonObject]
public class ResultObjectCreator : Store.Creator
{
	///cached prefab with RandomResultList on it
	[JsonIgnore]
	public GameObject			m_item;

	/// Result ID 	
	[JsonProperty]
	private int					m_resultId			= 0;
		
	/// <summary>
	/// Gets a value indicating whether this instance can refund
	/// </summary>
	/// <value><c>true</c> if this instance can refund; otherwise, <c>false</c>.</value>
	[JsonIgnore]
	public override bool CanRefund
	{
		get { return false; }
	}
	
	/// <summary>
	/// Gets the ID
	/// </summary>
	/// <value>The I.</value>
	[JsonIgnore]
	public override uint ID
	{
		get { return (uint)m_resultId; }
	}
	
	/// <summary>
	/// Gets the type.
	/// </summary>
	[JsonIgnore]
	public string Type { get { return Name; } }

	public static event Action<ResultObject> sm_OnResultObject;

	// Implemented Public Methods

	/// <summary>
	/// Validates whether this product can be purchased
	/// </summary>
	/// <returns>Whether the product should be disabled</returns>
	public override Factory.ValidateStatus Validate()
	{
		return Factory.ValidateStatus.OK;
	}

	/// <summary>
	/// Creates the product.
	/// </summary>
	/// <returns>The product.</returns>
	/// <param name="a_params">A parameterseter.</param>
	public override System.Object CreateProduct(Store.Creator.StoreCreateParams a_params)
	{
		return Create(a_params.Quantity, a_params.CustomFields);		
	}
	
	/// <summary>
	/// Creates the specified object.
	/// </summary>
	/// <param name="a_quantity">How many times to call OnPurchase</param>
	/// <param name="a_extraParameters">string of reference numbers and program id </param>
	public System.Object Create(int a_quantity, params System.Object[] a_extraParameters)
	{
		
		GameObject itemObj = AssetCacher.Instance().CacheAsset(m_resultId, 1, AssetCacher.FlushMethod.Remove);		
		
		if (itemObj != null)
		{
			ResultObject resultObject = itemObj.GetComponent<ResultObject>();
			if (resultObject != null)
			{
				Platform.Logging.Logger.LogStatus("ResultObjectCreator", string.Format("Calling OnPurchase(), name = {0}, quantity = {1}", Name, a_quantity));
				string transRefNum = (a_extraParameters == null || a_extraParameters.Length == 0) ? null : ((string)a_extraParameters[0]);
				int generatingTID = m_resultId;

				resultObject.OnPurchase(a_quantity, transRefNum, generatingTID);
				if(sm_OnResultObject!=null)
				{
					sm_OnResultObject(resultObject);
				}
				return resultObject;
			}
		}
		
		return null;
	}	
};
