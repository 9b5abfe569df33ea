/*
 * Tests for small utilities and per-frame motion components: template ID generation,
 * remaining-time formatting, and RotationVelocity, ObjectXYShake and SlideIn. Each component test
 * is driven by running engine frames on a fresh scene.
 */
using UnityEngine;
using Xunit;

public class FoundationTests : SceneTest
{
	[Fact]
	public void GeneratedTemplateIDsArePositiveAndDistinct()
	{
		int first = tid.GenerateTemplateID();
		int second = tid.GenerateTemplateID();
		Assert.True(first > 0 && second > 0);
		Assert.NotEqual(first, second);
		Assert.False(tid.IsNull(first));
	}

	[Fact]
	public void RemainingTimeShowsHoursOnlyWhenAnHourRemains()
	{
		// 3725 s is 1 h 2 min 5 s, shown with hours; 3599.9 s is under an hour, so only minutes
		// and seconds are shown and the fraction is dropped.
		Assert.Equal("01:02:05", SCTimeUtilities.FormatRemainingTime(3725));
		Assert.Equal("59:59", SCTimeUtilities.FormatRemainingTime(3599.9));
	}

	[Fact]
	public void RotationVelocitySpinsTheObjectEachFrame()
	{
		RotationVelocity spinner = new GameObject("Wheel").AddComponent<RotationVelocity>();
		spinner.m_fZ = 90;
		Frames(30);
		// 90 degrees per second over 30 frames ending at 45 degrees means each frame advances time
		// by 1/60 s.
		Assert.Equal(45f, spinner.transform.localEulerAngles.z, 2);
	}

	[Fact]
	public void ObjectXYShakeOffsetsUntilTheCountdownEndsThenSnapsBack()
	{
		ObjectXYShake shake = new GameObject("Panel").AddComponent<ObjectXYShake>();
		int ends = 0;
		shake.ShakeEnd += a_go => ++ends;
		Frames(1);
		shake.AddShake(10, 5, 0.5f);
		Frames(1);
		Vector3 offset = shake.transform.localPosition;
		// The offset lies on the ellipse with half-axes 10 and 5, that is x²/100 + y²/25 = 1.
		Assert.True(Mathf.Approximately(offset.x * offset.x / 100 + offset.y * offset.y / 25, 1));
		// 40 frames, about 0.67 s at 1/60 s each, outlast the 0.5 s countdown, after which the
		// panel snaps back to zero and ShakeEnd fires once.
		Frames(40);
		Assert.Equal(Vector3.zero, shake.transform.localPosition);
		Assert.Equal(1, ends);
	}

	[Fact]
	public void SlideInWaitsItsDelayThenEasesBackToItsPlace()
	{
		GameObject panel = new GameObject("Panel");
		panel.transform.localPosition = new Vector3(5, 0, 0);
		SlideIn slide = panel.AddComponent<SlideIn>();
		slide.Offset = new Vector3(0, 100, 0);
		slide.Delay = 0.5f;
		slide.Duration = 1.0f;
		Frames(1);
		// On its first frame the panel jumps to its own place plus Offset.
		Assert.Equal(new Vector3(5, 100, 0), panel.transform.localPosition);
		Frames(20);
		// After 21 frames (0.35 s) the 0.5 s delay is still running, so the panel has not moved.
		Assert.Equal(new Vector3(5, 100, 0), panel.transform.localPosition);
		Frames(100);
		// By 121 frames (about 2 s) both the delay and the 1 s ease have ended, and the panel is
		// back at its own place.
		Assert.Equal(new Vector3(5, 0, 0), panel.transform.localPosition);
	}
}
