using UnityEngine;

/// <summary>
/// Plays the item effects on a sheep (brush, scissors, bottles, injection ...): one effect object
/// with an Animator whose states are named after the effects, put onto a part of the sheep at an
/// offset. Named child sprites of the effect can be tinted (e.g. the paint in the sheep's colour).
/// The effect hides itself when its animation has played.
/// </summary>
public class ItemEffectController : MonoBehaviour
{
	public GameObject effectPrefab;

	private GameObject mEffectInstance;
	private Animator mAnimator;
	private float mEffectTimer;

	public void PlayItemEffect(string effectName, Vector3 offset)
	{
		PlayItemEffect(effectName, offset, WoolSizeController.WoolPart.kPartBody, Color.white, null);
	}

	public void PlayItemEffect(string effectName, Vector3 offset, WoolSizeController.WoolPart part)
	{
		PlayItemEffect(effectName, offset, part, Color.white, null);
	}

	public void PlayItemEffect(string effectName, Vector3 offset, Color color, string[] coloredSprites)
	{
		PlayItemEffect(effectName, offset, WoolSizeController.WoolPart.kPartBody, color, coloredSprites);
	}

	public void PlayItemEffect(string effectName, Vector3 offset, WoolSizeController.WoolPart part, Color color, string[] coloredSprites)
	{
		GameObject effect = GetEffectInstance();
		effect.transform.parent = GetPartTransform(part);
		effect.transform.localPosition = offset;
		effect.transform.localScale = Vector3.one;
		effect.SetActive(true);

		if (coloredSprites != null)
		{
			SpriteRenderer[] renderers = effect.GetComponentsInChildren<SpriteRenderer>(true);
			for (int i = 0; i < renderers.Length; i++)
			{
				if (System.Array.IndexOf(coloredSprites, renderers[i].gameObject.name) >= 0)
				{
					renderers[i].color = color;
				}
			}
		}

		mAnimator.Play(effectName, 0, 0f);
		mEffectTimer = mAnimator.GetCurrentAnimatorStateInfo(0).length;
	}

	/// <summary>
	/// The effect object (made on first use, from effectPrefab where the prefab sets one).
	/// </summary>
	public GameObject GetEffectInstance()
	{
		if (mEffectInstance == null)
		{
			if (effectPrefab != null)
			{
				mEffectInstance = (GameObject)Instantiate(effectPrefab);
			}
			else
			{
				mEffectInstance = new GameObject("item_effect");
			}
			mEffectInstance.transform.parent = transform;
			mAnimator = mEffectInstance.GetComponent<Animator>();
			if (mAnimator == null)
			{
				mAnimator = mEffectInstance.AddComponent<Animator>();
			}
			mEffectInstance.SetActive(false);
		}
		return mEffectInstance;
	}

	private Transform GetPartTransform(WoolSizeController.WoolPart part)
	{
		Component partComponent = null;
		switch (part)
		{
			case WoolSizeController.WoolPart.kPartBody: partComponent = GetComponentInChildren<SheepPartBody>(true); break;
			case WoolSizeController.WoolPart.kPartHead: partComponent = GetComponentInChildren<SheepPartHead>(true); break;
			case WoolSizeController.WoolPart.kPartTail: partComponent = GetComponentInChildren<SheepPartTail>(true); break;
		}
		return (partComponent != null) ? partComponent.transform : transform;
	}

	private void Update()
	{
		if (mEffectInstance == null || !mEffectInstance.activeSelf)
		{
			return;
		}

		mEffectTimer -= Time.deltaTime * mAnimator.speed;
		if (mEffectTimer <= 0f)
		{
			mEffectInstance.SetActive(false);
		}
	}
}
