/*
 * Flies a collected resource from its spawn point toward its counter in the resource display, then
 * credits it. Init records the start point, a randomized duration, a sideways swing, the start
 * scale and the shadow size, and turns off physics. Update advances a normalized timer and
 * re-projects the target every frame from the display position through the UI camera. It lerps
 * position with a sine-shaped sideways bulge and shrinks both scale and shadow. At a timer of 1,
 * Arrive adds the resource and removes one temporary count, then destroys or pools the object;
 * SaveGameValue properties let a flight resume after loading.
 */
using UnityEngine;
using System.Collections.Generic;
using DarkTonic.MasterAudio;

public class FlyTowardsRessourceDisplay : MonoBehaviour, ISavegameSerializeable {

	[SaveGameValue]
	public float mTimer { get; set; }
	[SaveGameValue]
	public float mDuration { get; set; }
	[SaveGameValue]
	public Vector3 mStartingPosition { get; set; }
	[SaveGameValue]
	public Vector3 mTargetPosition { get; set; }
	[SaveGameValue]
	public Vector3 mStartScale { get; set; }
	[SaveGameValue]
	public Vector2 mShadowSize { get; set; }
	[SaveGameValue]
	public float mMotionOffset { get; set; }
	[SaveGameValue]
	private Resource _resourceType { get { return resourceType; } set { resourceType = value; } }
	public Resource resourceType = Resource.Gem;

	ShadowMeshGenerator mShadow;
	private Vector3 mTargetScreenPosition = Vector3.zero;
	public bool isInHud = false;

	PhysicObject mPhysicObject;
	bool mHasArrived = false;

	// Use this for initialization
	public void Init (Resource resource) {
		mTimer = 0f;
		// Flight time is 0.85 to 1.15 seconds; HUD flights are cut to 75%, so 1.0 becomes 0.75.
		mDuration = Random.Range(0.85f, 1.15f);
		if (isInHud) {
			mDuration *= 0.75f;
		}
		// This is the peak sideways swing in world units, applied perpendicular to the flight
		// line.
		mMotionOffset = Random.Range(-0.3f, 0.3f);
		resourceType = resource;
		mStartingPosition = transform.position;
		mTargetScreenPosition = GlobalGameObjects.UICamera.WorldToScreenPoint(GlobalGameObjects.ResourceDisplay.GetResourceDisplayPosition(resourceType));
		// The z is the object's depth from the main camera, so ScreenToWorldPoint lands the target
		// on the object's own depth plane.
		mTargetScreenPosition.z = transform.position.z - Camera.main.transform.position.z;
		if (isInHud) {
			mTargetPosition = GlobalGameObjects.UICamera.ScreenToWorldPoint(mTargetScreenPosition);
		} else {
			mTargetPosition = Camera.main.ScreenToWorldPoint(mTargetScreenPosition);
		}
		mStartScale = transform.localScale;

		mShadow = GetComponent<ShadowMeshGenerator>();
		if (mShadow != null) {
			mShadowSize = mShadow.shadowSize;
		}

		mPhysicObject = GetComponent<PhysicObject>();
		if (mPhysicObject != null) {
			mPhysicObject.enabled = false; // stop the physiks and prevent the object from moving
		}
	}
	
	// Update is called once per frame
	void Update () {
		// World flights freeze when timeScale is 0, while HUD flights run on real time and keep
		// moving during a pause.
		if (!isInHud && Time.timeScale <= 0) {
			return;
		}

		if (isInHud) {
			// Dividing by the duration normalizes mTimer, so it reaches 1 after mDuration seconds.
			mTimer += RealTimesystem.RealDeltaTime / mDuration;
		} else {
			mTimer += Time.deltaTime / mDuration;
		}

		GlobalGameObjects.ResourceDisplay.ShowResource(resourceType);

		mTargetScreenPosition = GlobalGameObjects.UICamera.WorldToScreenPoint(GlobalGameObjects.ResourceDisplay.GetResourceDisplayPosition(resourceType));
		mTargetScreenPosition.z = transform.position.z - Camera.main.transform.position.z;
		if (isInHud) {
			// HUD flights use a fixed depth of -5 in front of the UI camera instead of the
			// object's depth.
			mTargetScreenPosition.z = -5f;
			mTargetPosition = GlobalGameObjects.UICamera.ScreenToWorldPoint(mTargetScreenPosition);
		} else {
			mTargetPosition = Camera.main.ScreenToWorldPoint(mTargetScreenPosition);
		}
		// Adding a quarter turn gives the direction perpendicular to the start-to-target line.
		float angle = Mathf.Atan2(mTargetPosition.y - mStartingPosition.y, mTargetPosition.x - mStartingPosition.x) + Mathf.PI * 0.5f;
		// sin(πt) is zero at both ends and peaks halfway, so with an offset of 0.3 and a timer of
		// 0.5 the swing is 0.3.
		float offsetStrength = mMotionOffset * Mathf.Sin(mTimer * Mathf.PI);
		if (isInHud) {
			offsetStrength *= 0.3f;
		}
		Vector3 offset = new Vector3(
			Mathf.Cos(angle) * offsetStrength,
			Mathf.Sin(angle) * offsetStrength,
			0f
			);
		transform.position = Vector3.Lerp(mStartingPosition, mTargetPosition, mTimer) + offset;
		// HUD scale shrinks linearly in mTimer/mDuration (duration 0.8 and timer 0.4 give 0.5).
		// World scale uses the squared ratio, so it shrinks slowly at first; Lerp clamps the
		// factor to 1.
		transform.localScale = Vector3.Lerp(mStartScale, isInHud ? mStartScale * 0.05f : Vector3.one * 0.2f, isInHud ? (mTimer / mDuration) : ((mTimer * mTimer) / (mDuration * mDuration)));
		if (mShadow != null) {
			mShadow.shadowSize = Vector2.Lerp(mShadowSize, Vector2.zero, mTimer);
			mShadow.SetDirty();
		}

		if (mTimer >= 1) {
			Arrive();
		}
	}

	public void Arrive(bool tryToPool = true) {
		// The flag makes the resource be credited only once, even if Arrive is also called from
		// outside.
		if (!mHasArrived) {
			mHasArrived = true;

			MasterAudio.PlaySound("ResourceArrives");
			GlobalGameObjects.ResourceManager.AddResource(resourceType, 1, true);
			GlobalGameObjects.ResourceManager.RemoveTemporary(resourceType, 1);

			if (mPhysicObject != null) {
				mPhysicObject.enabled = true;
			}

			if (isInHud) {
				Destroy(gameObject);
			} else {
				Destroy(this); // this is to prevent the following if-statement in PooledObject::RecycleInPool() to fail: if (r.enabled)
				// With tryToPool false, the object stays in the scene without this component.
				if (tryToPool) {
					ObjectPool.GetInstance().TryToPoolObject(gameObject);
				}
			}
		}
	}

	public void OnLoad (List<System.Type> attributes) {
		// The shadow reference is not saved, so it is looked up again after loading.
		mShadow = GetComponent<ShadowMeshGenerator>();
	}
}
