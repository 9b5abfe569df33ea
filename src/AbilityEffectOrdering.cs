using UnityEngine;

/// <summary>
/// On an effect prefab: where a spawned instance goes among its new parent's children.
/// </summary>
public class AbilityEffectOrdering : MonoBehaviour
{
	public enum Ordering
	{
		OrderDontCare,
		OrderFirst,
		OrderLast,
	}

	[SerializeField]
	private Ordering m_effectOrdering = Ordering.OrderDontCare;

	public Ordering EffectOrdering
	{
		get { return m_effectOrdering; }
	}
}
