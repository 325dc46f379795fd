using UnityEngine;

/// <summary>
/// The well prop. PlaceablePropInputHandler keeps it active while the well is being placed. A
/// well standing in the pasture (not the one being dragged out of the shop) starts the well lesson;
/// a tap on the well under the lesson's arrow (which makes the lesson active) finishes it.
/// </summary>
public class WellController : MonoBehaviour, IActivatableOnTap
{
	private void Start()
	{
		if (PlaceablePropInputHandler.currentlyPlaced != gameObject)
		{
			TutorialSystem.GetInstance().ShowTutorial<TutorialWell>(gameObject);
		}
		GetComponent<ActivateOnTap>().RegisterActivatable(this);
	}

	#region IActivatableOnTap implementation

	public bool OnTapBegan(Vector3 screenPosition, ActivateOnTap.ActivatedByInputMethod inputMethod)
	{
		return false;
	}

	public bool OnTapSuccess(Vector3 screenPosition, bool justCleanUp, ActivateOnTap.ActivatedByInputMethod inputMethod)
	{
		if (!justCleanUp)
		{
			TutorialSystem.GetInstance().FinishTutorial<TutorialWell>(0, false, transform.position + Checkmark.OFFSET_SHEEP, gameObject);
		}
		return false;
	}

	public int GetPriority()
	{
		return 0;
	}

	public bool ReceiveHitEvents()
	{
		return false;
	}

	#endregion
}
