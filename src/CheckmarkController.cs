using UnityEngine;

/// <summary>
/// Shows the checkmark that confirms a step of a tutorial or a challenge where it happened: a
/// sprite at the given world position that pops up, stays for a moment, shrinks away and is
/// destroyed. Each call shows its own checkmark, so several can be seen at once. The tweens run
/// in real time, so a checkmark also finishes while the game is paused.
/// </summary>
public class CheckmarkController : MonoBehaviour
{
	public Sprite checkmarkSprite;

	/// <summary>
	/// World size of the checkmark at full scale.
	/// </summary>
	public float checkmarkScale = 0.5f;

	/// <summary>
	/// Distance towards the camera, so the checkmark is drawn in front of the object it marks.
	/// </summary>
	public float zOffset = -1.0f;

	public float appearDuration = 0.3f;
	public float showDuration = 0.6f;
	public float disappearDuration = 0.2f;

	public void ShowCheckmark(Vector3 position)
	{
		GameObject checkmark = new GameObject("Checkmark");
		checkmark.transform.parent = transform;
		checkmark.transform.position = new Vector3(position.x, position.y, position.z + zOffset);
		checkmark.transform.localScale = Vector3.zero;

		SpriteRenderer spriteRenderer = checkmark.AddComponent<SpriteRenderer>();
		spriteRenderer.sprite = checkmarkSprite;

		Vector3 fullScale = Vector3.one * checkmarkScale;
		TweenComponent tween = checkmark.AddComponent<TweenComponent>();
		tween.RunInternally(
			new TweenValueScale(checkmark.transform, Vector3.zero, fullScale, appearDuration, Tween.TweenType.kTweenElasticOut),
			new TweenDelay(showDuration),
			new TweenValueScale(checkmark.transform, fullScale, Vector3.zero, disappearDuration, Tween.TweenType.kTweenSineIn),
			new TweenDestroy(checkmark));
	}
}
