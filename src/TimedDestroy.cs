using UnityEngine;

/// <summary>
/// Destroys its GameObject once m_DestroyTime seconds have passed; skipping ahead raises ElapsedTime.
/// </summary>
public class TimedDestroy : MonoBehaviour
{
	public float m_DestroyTime = 1.0f;

	public float ElapsedTime { get; set; }

	public float TimeLeft
	{
		get { return Mathf.Max(0.0f, m_DestroyTime - ElapsedTime); }
	}

	private void Update()
	{
		ElapsedTime += Time.deltaTime;
		if (ElapsedTime >= m_DestroyTime)
		{
			Destroy(gameObject);
		}
	}
}
