/*
 * Shifts the object by Offset at Start, then after Delay seconds eases it back to its original
 * local position over Duration seconds, using a shared TimerWheel to schedule the delayed
 * coroutine.
 */
using UnityEngine;
using System.Collections;

public class SlideIn : MonoBehaviour {

	public Vector3 Offset;
	public float Delay;
	public float Duration = 1.5f;

	private Vector3 StartPos;
	private Vector3 OffsetPos;

	void Start () {
		if (TimerWheel.sm_Instance == null) {
			TimerWheel.sm_Instance = new TimerWheel();
			TimerWheel.sm_Instance.Start();
		}
		StartPos = transform.localPosition;
		OffsetPos = StartPos + Offset;
		transform.localPosition = OffsetPos;
		TimerWheel.sm_Instance.AddTimer( Delay,false,true, delegate(TimerWheel.Timer timer) {
			StartCoroutine(SmoothMove(OffsetPos, StartPos, Duration));
		},null);
	}

	private IEnumerator SmoothMove(Vector3 a_startpos, Vector3 a_endpos, float a_time) {
		var t = 0f;
		while(t <= 1.0) {
			// With a_time 1.5 and a 0.015 s frame, t gains 0.01 per frame.
			t += Time.deltaTime/a_time;
			transform.localPosition = Vector3.Lerp(a_startpos, a_endpos, Mathf.SmoothStep(0f, 1f, t));
			yield return null;
		}
	}
}
