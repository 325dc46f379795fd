using UnityEngine;

/// <summary>
/// The bubble over a sheep's head that shows its most urgent need (prefab
/// Prefabs/prefab_thoughtBubble). FlockSheep moves it with the head, flips it with the sheep,
/// shows and hides it, and sets the alarm while the need harms the sheep's health.
/// </summary>
public class ThoughtBubble : MonoBehaviour
{
	public SpriteRenderer icon;
	public GameObject alarm;
	public Vector3 offset = new Vector3(0.45f, 0.55f, 0f);

	private bool mVisible = false;
	private bool mFlipped = false;

	public void Init(Sprite sprite)
	{
		if (icon == null)
		{
			icon = GetComponentInChildren<SpriteRenderer>(true);
		}
		if (icon != null)
		{
			icon.sprite = sprite;
		}
		SetAlarm(false);
		Hide();
	}

	public void Show()
	{
		SetVisible(true);
	}

	public void Hide()
	{
		SetVisible(false);
	}

	public bool IsVisible()
	{
		return mVisible;
	}

	/// <summary>
	/// Puts the bubble beside the given head position, on the side the sheep faces.
	/// </summary>
	public void SetPosition(Vector3 headPosition)
	{
		Vector3 side = offset;
		if (mFlipped)
		{
			side.x = -side.x;
		}
		transform.position = headPosition + side;
	}

	/// <summary>
	/// flipped is true while the sheep faces +X (negative scale).
	/// </summary>
	public void SetFlip(bool flipped)
	{
		mFlipped = flipped;
	}

	public void SetAlarm(bool alarmOn)
	{
		if (alarm != null)
		{
			alarm.SetActive(alarmOn && mVisible);
		}
	}

	private void SetVisible(bool visible)
	{
		mVisible = visible;
		Renderer[] renderers = GetComponentsInChildren<Renderer>(true);
		for (int i = 0; i < renderers.Length; i++)
		{
			renderers[i].enabled = visible;
		}
		if (alarm != null && !visible)
		{
			alarm.SetActive(false);
		}
	}
}
