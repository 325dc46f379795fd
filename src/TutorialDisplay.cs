using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// On the TutorialSystem's object: shows the highlights of the running tutorials, a marker that
/// follows its target object with a direction, an offset and an optional text, and hides them by
/// the index ShowHighlight returned.
/// </summary>
public class TutorialDisplay : MonoBehaviour
{
	public class Highlight
	{
		public GameObject target;
		public string description;
		public TutorialElementArrow.Direction direction;
		public float offset;
		public GameObject marker;
	}

	private List<Highlight> mHighlights = new List<Highlight>();

	/// <summary>
	/// Shows a marker at target; returns its index for HideHighlight, or -1 without a target.
	/// </summary>
	public int ShowHighlight(GameObject target, string description, TutorialElementArrow.Direction direction, float offset)
	{
		if (target == null)
		{
			return -1;
		}

		Highlight highlight = new Highlight();
		highlight.target = target;
		highlight.description = description;
		highlight.direction = direction;
		highlight.offset = offset;
		highlight.marker = new GameObject("TutorialHighlight");
		highlight.marker.transform.SetParent(transform, false);
		if (!string.IsNullOrEmpty(description))
		{
			highlight.marker.name = "TutorialHighlight " + description;
		}
		PlaceMarker(highlight);

		// A free slot is reused, so indices stay small and valid until hidden.
		for (int i = 0; i < mHighlights.Count; i++)
		{
			if (mHighlights[i] == null)
			{
				mHighlights[i] = highlight;
				return i;
			}
		}
		mHighlights.Add(highlight);
		return mHighlights.Count - 1;
	}

	public void HideHighlight(int index)
	{
		if (index < 0 || index >= mHighlights.Count || mHighlights[index] == null)
		{
			return;
		}
		if (mHighlights[index].marker != null)
		{
			Destroy(mHighlights[index].marker);
		}
		mHighlights[index] = null;
	}

	public bool IsHighlightShown(int index)
	{
		return index >= 0 && index < mHighlights.Count && mHighlights[index] != null;
	}

	public Highlight GetHighlight(int index)
	{
		return IsHighlightShown(index) ? mHighlights[index] : null;
	}

	private void LateUpdate()
	{
		for (int i = 0; i < mHighlights.Count; i++)
		{
			if (mHighlights[i] != null)
			{
				PlaceMarker(mHighlights[i]);
			}
		}
	}

	/// <summary>
	/// The marker sits offset units from the target, on the side the arrow points from: an arrow
	/// pointing down stands above its target.
	/// </summary>
	private static void PlaceMarker(Highlight highlight)
	{
		if (highlight.target == null || highlight.marker == null)
		{
			return;
		}
		highlight.marker.transform.position = highlight.target.transform.position - GetDirectionVector(highlight.direction) * highlight.offset;
	}

	public static Vector3 GetDirectionVector(TutorialElementArrow.Direction direction)
	{
		switch (direction)
		{
		case TutorialElementArrow.Direction.kUp:
			return Vector3.up;
		case TutorialElementArrow.Direction.kDownLeft:
			return new Vector3(-1f, -1f, 0f).normalized;
		case TutorialElementArrow.Direction.kRight:
			return Vector3.right;
		case TutorialElementArrow.Direction.kUpRight:
			return new Vector3(1f, 1f, 0f).normalized;
		case TutorialElementArrow.Direction.kUpLeft:
			return new Vector3(-1f, 1f, 0f).normalized;
		default:
			return Vector3.down;
		}
	}
}
