/*
 * Moves the object's local x and y to a random point on an ellipse each frame until a countdown
 * set by AddShake runs out. The ellipse's radii are the two magnitudes. The offset replaces the
 * local x and y rather than adding to them, so the shake is centred on local 0,0. Update works
 * only while the countdown is positive. When it reaches zero the object snaps back to 0,0 and
 * ShakeEnd fires. Calling AddShake during a running shake replaces the magnitudes and restarts the
 * countdown without raising ShakeStart again.
 */
using UnityEngine;

public class ObjectXYShake : MonoBehaviour {
	public	delegate	void	OnShakeStart(GameObject a_shakingGameObject);
	public	delegate	void	OnShakeEnd(GameObject a_shakingGameObject);

	public	event		OnShakeStart				ShakeStart;
	public	event		OnShakeEnd					ShakeEnd;


	[SerializeField]	private	float					m_fDuration;

	[SerializeField]	private	float					m_fXMagititude	= 10;
	[SerializeField]	private	float					m_fYMagititude	= 10;


	/// <summary>
	/// Start this instance.
	/// </summary>
	public void Start()
	{
		this.m_fDuration = 0;
	}

	/// <summary>
	/// Update this instance.
	/// </summary>
	public void Update()
	{
		if (this.m_fDuration > 0)
		{
			this.m_fDuration -= Time.deltaTime;
			if (this.m_fDuration < 0)
			{
				this.m_fDuration = 0;
			}

			float	randomCircleAngle	= Random.Range((float)-System.Math.PI, (float)System.Math.PI);

			float	fXOffset	= Mathf.Cos(randomCircleAngle) * this.m_fXMagititude;
			float	fYOffset	= Mathf.Sin(randomCircleAngle) * this.m_fYMagititude;

			Vector3	localPos	= transform.localPosition;
			if (this.m_fDuration > 0)
			{
				localPos.x	= fXOffset;
				localPos.y	= fYOffset;
			}
			else
			{
				localPos.x	= 0;
				localPos.y	= 0;
			}
			transform.localPosition		= localPos;

			// This fires only on the frame the countdown hits zero. After that Update skips the
			// whole block because the duration is no longer positive.
			if (this.m_fDuration <= 0 && this.ShakeEnd != null)
			{
				this.ShakeEnd(gameObject);
			}
		}
	}

	/// <summary>
	/// Adds the shake.
	/// </summary>
	/// <param name="a_xMagitude">A x magitude.</param>
	/// <param name="a_yMagitude">A y magitude.</param>
	/// <param name="a_duration">A duration.</param>
	public void AddShake(float a_xMagitude, float a_yMagitude, float a_duration)
	{
		this.m_fXMagititude	= a_xMagitude;
		this.m_fYMagititude	= a_yMagitude;

		bool	invokeShake	= true;
		if (this.m_fDuration > 0)
		{
			invokeShake	= false;
		}

		this.m_fDuration = a_duration;

		if (invokeShake && this.ShakeStart != null)
		{
			this.ShakeStart(gameObject);
		}
	}

	/// <summary>
	/// Cancels all shake.
	/// </summary>
	public void CancelAllShake()
	{
		if (this.m_fDuration > 0)
		{
			Vector3	localPos	= transform.localPosition;
			localPos.x	= 0;
			localPos.y	= 0;
			transform.localPosition		= localPos;
		}

		this.m_fDuration = 0;

		if (this.ShakeEnd != null)
		{
			this.ShakeEnd(gameObject);
		}
	}
}
