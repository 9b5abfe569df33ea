/*
 * Holds one reward entry per day, each with an icon, a description and a random result list.
 * OnCollect runs the chosen day's results quantity times against a fresh participant, and Rewards
 * exposes what they produced.
 */
using System;
using System.Collections.Generic;
using Platform.Logging;
using UnityEngine;
using Logger = Platform.Logging.Logger;

public class DailyRewardResultObject : MonoBehaviour
{
	public RewardData Rewards { get; private set; }

	[SerializeField]
	private List<DailyRewardResultObject.DailyRewardObject> m_dailyRewardObjects = new List<DailyRewardResultObject.DailyRewardObject>();

	public List<DailyRewardResultObject.DailyRewardObject> RewardObjects
	{
		get
		{
			return this.m_dailyRewardObjects;
		}
	}

	public void OnCollect(int a_nQuantity, int a_day)
	{
		// A new RewardData is made on every call, so Rewards reflects only the latest collect. It
		// is attached to the participant the results run against.
		this.Rewards = new RewardData();
		EventParticipant eventParticipant = new EventParticipant();
		eventParticipant.AddData(this.Rewards);
		// Out-of-range days are only logged, and the guard below skips granting. With 7 entries,
		// day 7 logs range 0-6 and gives nothing.
		if (a_day < 0 || a_day > this.m_dailyRewardObjects.Count - 1)
		{
			Logger.LogError("DailyRewardResultObject", "day number out of range: " + a_day + " range: 0-" + (this.m_dailyRewardObjects.Count - 1));
		}
		if (a_day >= 0 && this.m_dailyRewardObjects.Count > a_day)
		{
			// A zero or negative quantity runs nothing. A quantity of 3 runs the day's results
			// three times into the same Rewards.
			for (int i = 0; i < a_nQuantity; i++)
			{
				this.m_dailyRewardObjects[a_day].Results.RunResults(eventParticipant);
			}
		}
	}

	[Serializable]
	public class DailyRewardObject
	{
		[SerializeField]
		private Sprite m_icon;

		[SerializeField]
		private LocalizationText m_text;

		[SerializeField]
		private RandomResultList m_ResultList = new RandomResultList();

		public RandomResultList Results
		{
			get
			{
				return this.m_ResultList;
			}
		}

		public Sprite Icon
		{
			get
			{
				return this.m_icon;
			}
		}

		public LocalizationText Description
		{
			get
			{
				return this.m_text;
			}
		}
	}
}
