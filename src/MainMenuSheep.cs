using UnityEngine;

/**
 * Class creating a grazing sheep on the main menu background.
 */
public class MainMenuSheep : MonoBehaviour, IMenuBackgroundObject
{
	BaseAnimationController mAnimationController;

	#region IMenuBackgroundObject implementation

	public void CreatedBackgroundObject () {
		mAnimationController = GetComponentInChildren<BaseAnimationController> ();

		// Half of the sheep face the other way.
		if (Random.value < 0.5f) {
			Vector3 scale = transform.localScale;
			scale.x = -scale.x;
			transform.localScale = scale;
		}
	}

	public void ActivateBackgroundObject () {
		enabled = true;
		if (mAnimationController != null) {
			mAnimationController.enabled = true;
			mAnimationController.PlayAnimation (Animations.FullEating);
		}
	}

	public void DeactivateBackgroundObject () {
		enabled = false;
		if (mAnimationController != null) {
			mAnimationController.enabled = false;
		}
	}

	#endregion

}
