/*
 * Runs tweens queued on a TweenComponent and checks the transform as StandIn.Run advances: a
 * linear move's midpoint and end, a zero-length tween passing straight to the next, and Skip
 * finishing every pending tween.
 */
using UnityEngine;
using Xunit;

public class TweenTests : GameTest
{
	[Fact]
	public void A_move_reaches_its_end_value_over_frames_and_then_removes_its_component()
	{
		GameObject go = new GameObject("mover");
		TweenComponent tweens = go.AddComponent<TweenComponent>();
		Vector3 end = new Vector3(4f, 2f, 0f);
		tweens.RunInternally(new TweenValueMove(go.transform, Vector3.zero, end, 1f, Tween.TweenType.kTweenLinear));

		// Halfway through a linear move from 0 to 4, x is near 2; the 1-to-3 range allows for
		// frame timing.
		StandIn.Run(0.5f);
		Assert.InRange(go.transform.localPosition.x, 1f, 3f);

		StandIn.Run(1f);
		Assert.Equal(end, go.transform.localPosition);
		Assert.True(go.GetComponent<TweenComponent>() == null);
	}

	[Fact]
	public void A_tween_of_no_duration_ends_on_its_first_frame_and_the_next_one_runs()
	{
		GameObject go = new GameObject("mover");
		TweenComponent tweens = go.AddComponent<TweenComponent>();
		tweens.RunInternally(
			new TweenValueMove(go.transform, Vector3.zero, Vector3.one, 0f, Tween.TweenType.kTweenLinear),
			new TweenValueScale(go.transform, Vector3.one, new Vector3(2f, 2f, 2f), 0.5f, Tween.TweenType.kTweenLinear));

		// One second covers the move, which ends on its first frame, plus the 0.5-second scale
		// after it.
		StandIn.Run(1f);
		Assert.Equal(Vector3.one, go.transform.localPosition);
		Assert.Equal(new Vector3(2f, 2f, 2f), go.transform.localScale);
	}

	[Fact]
	public void Skip_jumps_every_remaining_tween_to_its_end()
	{
		GameObject go = new GameObject("mover");
		TweenComponent tweens = go.AddComponent<TweenComponent>();
		tweens.RunInternally(
			new TweenValueMove(go.transform, Vector3.zero, Vector3.one, 5f, Tween.TweenType.kTweenSineInOut),
			new TweenValueScale(go.transform, Vector3.one, new Vector3(2f, 2f, 2f), 5f, Tween.TweenType.kTweenLinear));
		StandIn.Run(1f);

		// After only 1 of 5 seconds, both end values below can come only from Skip, including the
		// scale that had not started.
		tweens.Skip();
		Assert.Equal(Vector3.one, go.transform.localPosition);
		Assert.Equal(new Vector3(2f, 2f, 2f), go.transform.localScale);
	}
}
