/*
 * Fades the Image on this object from transparent up to its authored alpha. Start records that
 * alpha, sets it to zero, and after Delay seconds starts the fade through the shared TimerWheel,
 * creating and starting the wheel if none exists yet.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class FadeIn : MonoBehaviour
{
	public float Duration = 1.5f;

	public float Delay;

	private Image Img;

	private float StartAlpha;

	private void Start()
	{
		if (TimerWheel.sm_Instance == null)
		{
			TimerWheel.sm_Instance = new TimerWheel();
			TimerWheel.sm_Instance.Start();
		}
		this.Img = base.gameObject.GetComponent<Image>();
		// Without an Image, nothing fades and the alpha is left untouched.
		if (!this.Img)
		{
			return;
		}
		this.StartAlpha = this.Img.color.a;
		this.Img.color = new Color(this.Img.color.r, this.Img.color.g, this.Img.color.b, 0f);
		TimerWheel.sm_Instance.AddTimer(this.Delay, false, true, delegate(TimerWheel.Timer timer)
		{
			base.StartCoroutine(this.SmoothMove(0f, this.StartAlpha, this.Duration));
		}, null);
	}

	private IEnumerator SmoothMove(float a_startA, float a_endA, float a_time)
	{
		float t = 0f;
		// t grows by deltaTime divided by the duration, so a 1.5 second fade takes about 90 frames
		// at 60 fps. The final step can pass 1, and SmoothStep clamps it.
		while (t <= 1.0)
		{
			t += Time.deltaTime / a_time;
			this.Img.color = new Color(this.Img.color.r, this.Img.color.g, this.Img.color.b, Mathf.Lerp(a_startA, a_endA, Mathf.SmoothStep(0f, 1f, t)));
			yield return null;
		}
	}
}
