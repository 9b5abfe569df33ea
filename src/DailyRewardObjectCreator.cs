/*
 * Store creator for a daily reward, serialized to JSON with only the result id kept. Create caches
 * the asset with that id, reads the day index from the extra parameters, and hands quantity and
 * day to the DailyRewardResultObject on that asset, returning that component.
 */
using System;
using Newtonsoft.Json;
using Platform.Logging;
using UnityEngine;
using Logger = Platform.Logging.Logger;

[JsonObject]
public class DailyRewardObjectCreator : Store.Creator
{
	/// <summary>
	/// Index in Create's extra parameters that holds the day. It is a mutable static shared by all
	/// instances.
	/// </summary>
	[JsonIgnore]
	public static int DAY_INDEX_PARAMETER = 3;

	[JsonProperty]
	private int m_resultId;

	public override Factory.ValidateStatus Validate()
	{
		return Factory.ValidateStatus.OK;
	}

	[JsonIgnore]
	public override bool CanRefund
	{
		get
		{
			return false;
		}
	}

	[JsonIgnore]
	public override uint ID
	{
		get
		{
			return (uint)this.m_resultId;
		}
	}

	[JsonIgnore]
	public string Type
	{
		get
		{
			return base.Name;
		}
	}

	public override object Create(int a_quantity, params object[] a_extraParameters)
	{
		GameObject gameObject = AssetCacher.Instance().CacheAsset(this.m_resultId, 1, AssetCacher.FlushMethod.Remove);
		if (gameObject != null)
		{
			int dayIndex = -1;
			// With three or fewer extra parameters the day stays -1, which OnCollect logs as out
			// of range and grants nothing for.
			if (a_extraParameters.Length > DailyRewardObjectCreator.DAY_INDEX_PARAMETER)
			{
				// The value must be a boxed int, or the unboxing cast throws.
				dayIndex = (int)a_extraParameters[DailyRewardObjectCreator.DAY_INDEX_PARAMETER];
			}
			DailyRewardResultObject component = gameObject.GetComponent<DailyRewardResultObject>();
			if (component != null)
			{
				Logger.LogStatus("DailyRewardResultObjectCreator", string.Format("Calling OnCollect(), name = {0}, quantity = {1}", base.Name, a_quantity));
				component.OnCollect(a_quantity, dayIndex);
				return component;
			}
		}
		// Returns null when the asset isn't cached or has no DailyRewardResultObject.
		return null;
	}
}
