using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The screen shown when the party is down: retry the battle for the retry gems, or give up the map.
/// </summary>
public class FailureUI : MonoBehaviour
{
	[SerializeField]
	private Text m_retryCostText;

	private void Start()
	{
		m_retryCostText.text = TurnManager.sm_Instance.RetryGemsRequired.ToString();
	}

	public void OnRetry()
	{
		Destroy(gameObject);
		TurnManager.sm_Instance.TryAgainDungeonMap(false);
	}

	public void OnGiveUp()
	{
		Destroy(gameObject);
		TurnManager.sm_Instance.GiveUpDungeonMap();
	}
}
