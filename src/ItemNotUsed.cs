using UnityEngine;

/// <summary>
/// Added to a dragged shop icon that was let go where its item could not be used: each sprite of the
/// icon turns red and fades out while it grows to three times its size, and is destroyed.
/// </summary>
public class ItemNotUsed : MonoBehaviour
{
	public const float DURATION = 0.5f;

	private float mTimer = 0.0f;
	private Vector3 mOrigScale;
	private SpriteRenderer[] mSpriteRenderers;
	private Color[] mOrigColors;

	void Start()
	{
		mOrigScale = transform.localScale;
		mSpriteRenderers = GetComponentsInChildren<SpriteRenderer>();
		mOrigColors = new Color[mSpriteRenderers.Length];
		for (int i = 0; i < mSpriteRenderers.Length; i++)
		{
			mOrigColors[i] = mSpriteRenderers[i].color;
		}
	}

	void Update()
	{
		mTimer += Time.deltaTime;
		float progress = Mathf.Clamp01(mTimer / DURATION);

		Color destinationColor = Color.red;
		destinationColor.a = 0.0f;
		for (int i = 0; i < mSpriteRenderers.Length; i++)
		{
			if (mSpriteRenderers[i] != null)
			{
				mSpriteRenderers[i].color = Color.Lerp(mOrigColors[i], destinationColor, progress);
			}
		}

		transform.localScale = mOrigScale + mOrigScale * progress * 2.0f;

		if (mTimer >= DURATION)
		{
			Destroy(gameObject);
		}
	}
}
