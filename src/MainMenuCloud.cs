/*
 * Moves a background cloud horizontally with the menu wind and wraps it to the opposite bound at
 * the screen edges. Each wrap picks a new random size, sprite and shadow. CreatedBackgroundObject
 * must run before ActivateBackgroundObject, because it fetches the renderer, the shadow and the
 * depth-based bounds that the later steps use.
 */
using UnityEngine;

/**
 * Class creating a cloud on the main menu background.
 */
public class MainMenuCloud : MonoBehaviour, IMenuBackgroundObject 
{
	SpriteRenderer mRenderer;
	CloudShadowMeshGenerator mShadow;
  
	float mWindForce;
    float mLeftBound;
    float mRightBound;

    // Values bewteen 1 for big clouds, and 1.5 for small clouds
    // to make small clouds move slightly faster
	float mSpeedFactor = 1;

	void SetRandomCloudSize()
    {
        Cloud.SizeCategory size = Cloud.SizeCategory.kNone;

        float rand = UnityEngine.Random.value;
		// Small, medium and big each take 27.5% of the range, and large takes the remaining 17.5%.
		if (rand < 0.275f)
        {
			size = Cloud.SizeCategory.kSmall;
			mSpeedFactor = 1.5f;
		}
		else if (rand < 0.55f)
        {
			size = Cloud.SizeCategory.kMedium;
			mSpeedFactor = 1.25f;
		}
		else if (rand < 0.825f)
        {
			size = Cloud.SizeCategory.kBig;
			mSpeedFactor = 1.15f;
		}
		else
        {
			size = Cloud.SizeCategory.kLarge;
			mSpeedFactor = 1.0f;
		}

		// The jitter spreads each category's factor, so small lands between 1.4 and 1.6.
		mSpeedFactor += UnityEngine.Random.Range (-0.1f, 0.1f);

        float logicalMax = 8f;

		float logicalCloudSize = Mathf.Min((int)size, logicalMax);
		// Maps the size onto a quarter sine wave. An enum value of 4 gives sin(π/4) ≈ 0.707, a
		// shadow of about (2.48, 1.26) and an opacity of about 0.82.
		float factor = Mathf.Sin(logicalCloudSize / logicalMax * Mathf.PI/2);

		if (mShadow != null) {
			mShadow.SetSize (new Vector2 (0.5f, 0.2f) + new Vector2 (2.8f, 1.5f) * factor);
			mShadow.SetDefaultOpacity(Mathf.Lerp(0.4f, 1f, factor));
		    mShadow.DeactivateShadowZone();
		}

		Sprite[] sprites = GlobalGameObjects.CloudSpriteProvider.GetSpritesForCloud(size, Cloud.CloudSpriteProvider.FrameType.kNormal);
		mRenderer.sprite = sprites[UnityEngine.Random.Range (0, sprites.Length)];
       
	}

	void Update()
    {
		// With a wind of -2, a factor of 1.25 and a frame of 0.016 s, the cloud moves 0.04 units
		// left.
		transform.position += new Vector3(mWindForce * mSpeedFactor * RealTimesystem.RealDeltaTime, 0, 0);
		mShadow.SetDirty ();

        if (mWindForce < 0 && transform.position.x < mLeftBound)
        {
            transform.position = new Vector3(mRightBound, transform.position.y, transform.position.z);
            SetRandomCloudSize();
        }

        
        if (mWindForce > 0 && transform.position.x > mRightBound)
        {
            transform.position = new Vector3(mLeftBound, transform.position.y, transform.position.z);
            SetRandomCloudSize();
        }
	}

	#region IMenuBackgroundObject implementation

	public void CreatedBackgroundObject () {
		mRenderer = GetComponentInChildren<SpriteRenderer> ();
		mShadow = GetComponent<CloudShadowMeshGenerator> ();

        GlobalGameObjects.CloudMaster.UpdateBounds();
        // The bounds depend on depth, so they are read once here at the cloud's own z after
        // refreshing the master's bounds.
        mLeftBound = GlobalGameObjects.CloudMaster.GetLeftBoundForDepth(transform.position.z);
        mRightBound = GlobalGameObjects.CloudMaster.GetRightBoundForDepth(transform.position.z);
	}

	public void ActivateBackgroundObject () {
		enabled = true;

		SetRandomCloudSize ();

        // Every cloud shares the master's maximum speed, and the wind only sets the direction.
        // Mathf.Sign of zero is 1, so calm wind moves clouds right.
        mWindForce = GlobalGameObjects.CloudMaster.GetCloudMaxSpeed() *
            Mathf.Sign(GlobalGameObjects.CloudMaster.windForce);
	}

	public void DeactivateBackgroundObject () {
		enabled = false;
	}

	#endregion

}
