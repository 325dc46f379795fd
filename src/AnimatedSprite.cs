using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays AnimationData frame animations on the sheep's sprite renderers (bodyRenderer and
/// headRenderer, set on the prefab): one animation for the whole sheep or its body and one for
/// the head layer. The frames are the sprites of the atlas whose names contain the animation's
/// name; where the atlas has none, only the timing runs.
/// </summary>
public class AnimatedSprite : MonoBehaviour
{
	/// <summary>
	/// How a hat sits on the head: kNone wears no hat; kDefault sits on top of the head; kCoverEars
	/// is drawn over the ears.
	/// </summary>
	public enum HatType
	{
		kNone,
		kDefault,
		kCoverEars
	}

	public string atlasName = "Sheep/sheep_atlas";
	public SpriteRenderer bodyRenderer;
	public SpriteRenderer headRenderer;

	protected AnimationData mCurrentAnimation;
	protected AnimationData mCurrentHeadAnimation;
	protected float mAnimationTime;
	protected float mHeadAnimationTime;

	private static Dictionary<string, Sprite[]> sFrameCache = new Dictionary<string, Sprite[]>();

	public AnimationData currentAnimation { get { return mCurrentAnimation; } }
	public AnimationData currentHeadAnimation { get { return mCurrentHeadAnimation; } }

	/// <summary>
	/// Seconds since the body animation started.
	/// </summary>
	public float animationTime { get { return mAnimationTime; } }

	/// <summary>
	/// True once a non-looping body animation has played through.
	/// </summary>
	public bool IsAnimationFinished()
	{
		return mCurrentAnimation == null || (!mCurrentAnimation.loop && mAnimationTime >= mCurrentAnimation.duration);
	}

	protected virtual void Update()
	{
		mAnimationTime += Time.deltaTime;
		mHeadAnimationTime += Time.deltaTime;

		ShowFrame(mCurrentAnimation, mAnimationTime, false);
		if (mCurrentAnimation == null || mCurrentAnimation.layer != AnimationData.Layer.kFull)
		{
			ShowFrame(mCurrentHeadAnimation, mHeadAnimationTime, true);
		}
	}

	protected void ShowFrame(AnimationData animation, float time, bool head)
	{
		SpriteRenderer target = head ? headRenderer : bodyRenderer;
		if (animation == null || target == null)
		{
			return;
		}

		Sprite[] frames = GetFrames(animation);
		if (frames != null && frames.Length > 0)
		{
			target.sprite = frames[Mathf.Min(animation.GetFrame(time), frames.Length - 1)];
		}
	}

	private Sprite[] GetFrames(AnimationData animation)
	{
		string key = atlasName + "/" + animation.name;
		Sprite[] frames;
		if (!sFrameCache.TryGetValue(key, out frames))
		{
			Dictionary<string, Sprite> loaded = SpriteAnimationManager.LoadFrames(atlasName, animation.name);
			List<string> names = new List<string>(loaded.Keys);
			names.Sort(System.StringComparer.Ordinal);
			frames = new Sprite[names.Count];
			for (int i = 0; i < names.Count; i++)
			{
				frames[i] = loaded[names[i]];
			}
			sFrameCache.Add(key, frames);
		}
		return frames;
	}
}
