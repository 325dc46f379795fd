using UnityEngine;

/// <summary>
/// The wool of a sheep in steps from none to maximum; each step shows its own wool sprites
/// (SheepWoolSprite with that size) and keeps the sheep warmer (HeatSheepValue.heatByWoolsize).
/// </summary>
public class WoolSizeController : MonoBehaviour, Highlightable
{
	public enum WoolSize
	{
		kSizeNone,
		kSize1,
		kSize2,
		kSize3,
		kSize4,
		kSizeMaximum,

		// No wool to shear yet (what the shearing hint asks about).
		kUnderLimit = kSizeNone
	}

	public enum WoolPart
	{
		kPartBody,
		kPartHead,
		kPartTail
	}

	public enum WoolLayout
	{
		kLayoutBack,
		kLayoutFront
	}

	public WoolSize woolSize = WoolSize.kSizeNone;

	private void Start()
	{
		UpdateWoolSprites();
	}

	public WoolSize GetWoolSize()
	{
		return woolSize;
	}

	/// <summary>
	/// An adult or a baby sheep by its age; with wool to shear also a sheep with hair.
	/// </summary>
	public int GetHighlightMask()
	{
		int mask = GetComponent<BaseAnimationController>().isBaby ? HighlightProperties.HIGHLIGHT_SHEEP_BABY : HighlightProperties.HIGHLIGHT_SHEEP_ADULT;
		return woolSize != WoolSize.kUnderLimit ? mask | HighlightProperties.HIGHLIGHT_SHEEP_WITH_HAIR : mask;
	}

	/// <summary>
	/// Sets the wool step, clamped to none..maximum; playAnimation plays the body-size animation.
	/// </summary>
	public void SetWoolSize(WoolSize size, bool playAnimation)
	{
		if (size < WoolSize.kSizeNone)
		{
			size = WoolSize.kSizeNone;
		}
		else if (size > WoolSize.kSizeMaximum)
		{
			size = WoolSize.kSizeMaximum;
		}

		woolSize = size;
		UpdateWoolSprites();

		if (playAnimation)
		{
			BaseAnimationController animationController = GetComponent<BaseAnimationController>();
			if (animationController != null)
			{
				animationController.ForcePlayAnimation(Animations.FullBodySize);
			}
		}
	}

	/// <summary>
	/// Takes one wool step off; without isKeepingWoolStrength the wool that was growing towards the
	/// next step is lost too.
	/// </summary>
	public void DecreaseWoolsize(bool isKeepingWoolStrength)
	{
		if (woolSize == WoolSize.kSizeNone)
		{
			return;
		}

		SetWoolSize(woolSize - 1, false);

		if (!isKeepingWoolStrength)
		{
			FlockSheep sheep = GetComponent<FlockSheep>();
			if (sheep != null)
			{
				sheep.wool = 0f;
			}
		}
	}

	private void UpdateWoolSprites()
	{
		SheepWoolSprite[] sprites = GetComponentsInChildren<SheepWoolSprite>(true);
		for (int i = 0; i < sprites.Length; i++)
		{
			if (sprites[i].spriteRenderer != null)
			{
				sprites[i].spriteRenderer.enabled = (sprites[i].woolSize == woolSize);
			}
		}
	}
}
