using UnityEngine;

/// <summary>
/// The well prop. PlaceablePropInputHandler keeps it active while the well is being placed. A
/// well standing in the pasture (not the one being dragged out of the shop) starts the well lesson.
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
}
