/*
 * Gives a grass decoration one random sprite at creation and lifts its child renderer by 90% of
 * the sprite's half-height. Activation and deactivation do nothing.
 */
using UnityEngine;

/**
 * Class creating a groundeffect on the main menu background.
 */
public class MainMenuGrass : MonoBehaviour, IMenuBackgroundObject 
{
	public Sprite[] sprites;

	#region IMenuBackgroundObject implementation

	public void CreatedBackgroundObject () {
		SpriteRenderer renderer = GetComponentInChildren<SpriteRenderer> ();
		renderer.sprite = sprites [Random.Range (0, sprites.Length)];
		renderer.transform.localPosition = new Vector3 (0, renderer.bounds.extents.y * 0.9f, 0);
	}

	public void ActivateBackgroundObject () {
	}

	public void DeactivateBackgroundObject () {
	}

	#endregion

}
