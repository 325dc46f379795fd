using UnityEngine;

/// <summary>
/// Animation, wool colour and hat of a sheep or lamb. States play their animations through it;
/// animationChangedCallback reports every change of the body animation.
/// </summary>
public class BaseAnimationController : AnimatedSprite
{
	public bool isBaby = false;

	public delegate void AnimationChanged(AnimationData previous, AnimationData next);
	public AnimationChanged animationChangedCallback;

	protected SheepColor mWoolColorType = SheepColor.kWhite;
	protected Color mWoolColor = Color.white;
	protected HatSpriteProvider.Hat mHat = HatSpriteProvider.Hat.kHatNone;
	protected HatType mHatType = HatType.kNone;

	public Material sharedMaterial
	{
		get
		{
			SheepSprite[] sprites = GetComponentsInChildren<SheepSprite>(true);
			for (int i = 0; i < sprites.Length; i++)
			{
				if (sprites[i].spriteRenderer != null && sprites[i].spriteRenderer.sharedMaterial != null)
				{
					return sprites[i].spriteRenderer.sharedMaterial;
				}
			}
			return null;
		}
	}

	/// <summary>
	/// Starts the animation unless it is already playing.
	/// </summary>
	public void PlayAnimation(AnimationData animation)
	{
		if (animation == null || animation == mCurrentAnimation)
		{
			return;
		}
		ForcePlayAnimation(animation);
	}

	/// <summary>
	/// Starts the animation from its first frame, even if it is already playing.
	/// </summary>
	public void ForcePlayAnimation(AnimationData animation)
	{
		if (animation == null)
		{
			return;
		}

		AnimationData previous = mCurrentAnimation;
		mCurrentAnimation = animation;
		mAnimationTime = 0f;
		ShowFrame(mCurrentAnimation, 0f, false);

		if (animationChangedCallback != null)
		{
			animationChangedCallback(previous, animation);
		}
	}

	/// <summary>
	/// Plays a head animation; a whole-sheep animation that is playing hides the head layer until
	/// a body animation replaces it.
	/// </summary>
	public void PlayHeadAnimation(AnimationData animation)
	{
		if (animation == null)
		{
			return;
		}

		mCurrentHeadAnimation = animation;
		mHeadAnimationTime = 0f;
		OnHeadAnimationChanged();
	}

	public float GetAnimationDuration(AnimationData animation)
	{
		return (animation != null) ? animation.duration : 0f;
	}

	/// <summary>
	/// The head looks into the camera when the current head animation (or the whole-sheep
	/// animation) is drawn from the front.
	/// </summary>
	public bool IsLookingIntoCamera()
	{
		if (mCurrentAnimation != null && mCurrentAnimation.layer == AnimationData.Layer.kFull)
		{
			return mCurrentAnimation.lookingIntoCamera;
		}
		return mCurrentHeadAnimation != null && mCurrentHeadAnimation.lookingIntoCamera;
	}

	/// <summary>
	/// Applies the effects that depend on the current animation again (the poison effect through
	/// animationChangedCallback), e.g. after the sheep's values were reset.
	/// </summary>
	public void HandleEffects()
	{
		if (animationChangedCallback != null && mCurrentAnimation != null)
		{
			animationChangedCallback(mCurrentAnimation, mCurrentAnimation);
		}
	}

	public SheepColor GetWoolColorType()
	{
		return mWoolColorType;
	}

	public Color GetWoolColor()
	{
		return mWoolColor;
	}

	public void SetSheepColor(SheepColor color, bool updateSprites)
	{
		mWoolColorType = color;
		mWoolColor = CustomColor.GetColor(color);
		if (updateSprites)
		{
			ApplyWoolColor(mWoolColor);
		}
	}

	/// <summary>
	/// Blends the wool from one colour to another: t = 0 shows from, t = 1 shows to. The colour
	/// type stays as it is; SetSheepColor sets it.
	/// </summary>
	public void FadeSheepColor(SheepColor from, SheepColor to, float t, bool updateSprites)
	{
		mWoolColor = Color.Lerp(CustomColor.GetColor(from), CustomColor.GetColor(to), Mathf.Clamp01(t));
		if (updateSprites)
		{
			ApplyWoolColor(mWoolColor);
		}
	}

	/// <summary>
	/// Tints the wool sprites; on a ColorizableSheep the wool colour becomes their default colour,
	/// under the lights and shadows the sheep stands in.
	/// </summary>
	protected virtual void ApplyWoolColor(Color color)
	{
		ColorizableSheep colorizable = GetComponent<ColorizableSheep>();
		if (colorizable != null)
		{
			colorizable.UpdateSprites();
			return;
		}

		SheepSprite[] sprites = GetComponentsInChildren<SheepSprite>(true);
		for (int i = 0; i < sprites.Length; i++)
		{
			if (sprites[i].spriteType == SheepSprite.SheepSpriteType.kWool && sprites[i].spriteRenderer != null)
			{
				sprites[i].spriteRenderer.color = color;
			}
		}
	}

	public HatSpriteProvider.Hat GetHatSprite()
	{
		return mHat;
	}

	public HatType GetHatType()
	{
		return mHatType;
	}

	public void SetHatSprite(HatSpriteProvider.Hat hat, HatType hatType)
	{
		mHat = hat;
		mHatType = (hat == HatSpriteProvider.Hat.kHatNone) ? HatType.kNone : hatType;
		UpdateHatSprites();
	}

	protected virtual void OnHeadAnimationChanged()
	{
		UpdateHatSprites();
	}

	/// <summary>
	/// Shows the hat; the adult controller draws it, a lamb's hat is only kept.
	/// </summary>
	protected virtual void UpdateHatSprites()
	{
	}
}
