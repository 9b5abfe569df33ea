/*
 * Spins the object every frame by the x, y and z rates in degrees per second, scaled by frame
 * time.
 */
using UnityEngine;

/// <summary>
/// Rotation velocity - causes an object to constantly transform like a wheel
/// </summary>
public class RotationVelocity : MonoBehaviour 
{
	public	float	m_fX;
	public	float	m_fY;
	public	float	m_fZ;
	
	/// <summary>
	/// Update this instance.
	/// </summary>
	void Update()
	{
		transform.Rotate(m_fX * Time.deltaTime, m_fY * Time.deltaTime, m_fZ * Time.deltaTime);
	}
}
