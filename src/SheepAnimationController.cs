using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Animation controller of an adult sheep: draws the hat in its three layers (front, middle, back
/// child objects set on the prefab), turned to the camera or down with the head.
/// </summary>
public class SheepAnimationController : BaseAnimationController
{
	public GameObject hatFront;
	public GameObject hatMiddle;
	public GameObject hatBack;

	private HatSpriteAnimationData mHatFront;
	private HatSpriteAnimationData mHatMiddle;
	private HatSpriteAnimationData mHatBack;

	private void Awake()
	{
		mHatFront = CreateHatLayer(hatFront);
		mHatMiddle = CreateHatLayer(hatMiddle);
		mHatBack = CreateHatLayer(hatBack);
	}

	private HatSpriteAnimationData CreateHatLayer(GameObject layerObject)
	{
		if (layerObject == null)
		{
			return null;
		}
		HatSpriteAnimationData data = new HatSpriteAnimationData();
		data.Init(layerObject, sharedMaterial);
		return data;
	}

	protected override void UpdateHatSprites()
	{
		Dictionary<HatSpriteAnimationData.HatOrientation, Sprite> front = null;
		Dictionary<HatSpriteAnimationData.HatOrientation, Sprite> middle = null;
		Dictionary<HatSpriteAnimationData.HatOrientation, Sprite> back = null;
		if (mHat != HatSpriteProvider.Hat.kHatNone)
		{
			try
			{
				HatSpriteProvider.GetHatSprites(mHat, out front, out middle, out back);
			}
			catch (KeyNotFoundException)
			{
				// No HatSpriteProvider entry for this hat: the hat is kept but not drawn.
				front = middle = back = null;
			}
			catch (System.NullReferenceException)
			{
				// The HatSpriteProvider has not filled its table yet.
				front = middle = back = null;
			}
		}

		HatSpriteAnimationData.HatOrientation orientation = IsLookingIntoCamera() ? HatSpriteAnimationData.HatOrientation.kFront : HatSpriteAnimationData.HatOrientation.kDown;
		ShowHatLayer(mHatFront, front, orientation);
		ShowHatLayer(mHatMiddle, middle, orientation);
		ShowHatLayer(mHatBack, back, orientation);
	}

	private void ShowHatLayer(HatSpriteAnimationData layer, Dictionary<HatSpriteAnimationData.HatOrientation, Sprite> sprites, HatSpriteAnimationData.HatOrientation orientation)
	{
		if (layer == null)
		{
			return;
		}
		layer.SetSprites(sprites != null ? sprites : new Dictionary<HatSpriteAnimationData.HatOrientation, Sprite>());
		layer.SetOrientation(orientation);
		layer.SetActive(sprites != null);
	}
}
