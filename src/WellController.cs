using UnityEngine;

/// <summary>
/// The well prop. PlaceablePropInputHandler keeps it active while the well is being placed. A
/// well standing in the pasture (not the one being dragged out of the shop) starts the well lesson,
/// and a tap on the well under the lesson's arrow, which makes the lesson active, finishes it.
/// </summary>
public class WellController : MonoBehaviour
{
	private void Start()
	{
		if (PlaceablePropInputHandler.currentlyPlaced != gameObject)
		{
			TutorialSystem.GetInstance().ShowTutorial<TutorialWell>(gameObject);
		}
	}

	private void Update()
	{
		if (TutorialSystem.GetInstance().IsTutorialActive<TutorialWell>())
		{
			TutorialSystem.GetInstance().FinishTutorial<TutorialWell>(0, false, transform.position + Checkmark.OFFSET_SHEEP, gameObject);
		}
	}
}
