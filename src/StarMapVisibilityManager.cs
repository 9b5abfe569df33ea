using UnityEngine;

/// <summary>
/// Reveals the star map's planets as the player reaches them: showing a node shows it and the
/// zone it lies in.
/// </summary>
public class StarMapVisibilityManager : MonoBehaviour
{
	public static StarMapVisibilityManager Instance { get; private set; }

	private void Awake()
	{
		Instance = this;
	}

	private void OnDestroy()
	{
		if (Instance == this)
		{
			Instance = null;
		}
	}

	public void Show(EncounterMapNode a_node)
	{
		a_node.gameObject.SetActive(true);
		EncounterMapZone zone = a_node.GetComponentInParent<EncounterMapZone>();
		if (zone != null)
		{
			zone.gameObject.SetActive(true);
		}
	}
}
