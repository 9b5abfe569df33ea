using UnityEngine;

/// <summary>
/// The battle's UI bar, with the widgets of the map objective.
/// </summary>
public class UIManager : MonoBehaviour
{
	[SerializeField]
	private RescueObjectiveUI m_rescueObjectiveUI;

	public RescueObjectiveUI GetRescueObjectiveUI()
	{
		return m_rescueObjectiveUI;
	}
}
