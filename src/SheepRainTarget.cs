/*
 * Gives a sheep a rain cloud effect when it is drenched. The effect follows the sheep and cools it
 * while it exists, and its emission scales with the accumulated rain. Update decays the rain
 * amount each frame. Once the sheep is no longer drenched and every particle has died, Update
 * destroys the effect.
 */
using UnityEngine;

public class SheepRainTarget : RainTarget, IPoolable
{
	public GameObject rainPrefab;
	public Vector3 particleScale = Vector3.one;
	public float amountFactor = 1.0f;
	
	private FlockSheep 			mFlockSheep;
	private GameObject			mRainObject;
	private ParticleSystem		mParticleSystem;

	public override void OnMaxRainAmountReached()
	{}
	
	/// <summary>
	/// Assigning these here overrides any inspector values for the inherited maxRainAmount and
	/// rainLostPerSecond.
	/// </summary>
	void Start()
	{
		mFlockSheep = GetComponent<FlockSheep>();	
		
		// Default values
		maxRainAmount = 100.0f;
		rainLostPerSecond = 5.0f;
	}
	
	void OnDestroy()
	{
        if (mRainObject != null)
        {
            Destroy(mRainObject);
        }
	}
	
	public override void OnDrench()
	{
        GlobalGameObjects.ChallengeController.OnChallengeProgress<ChallengeDrenchSheep>(1, true, ItemEnum.PlaceHolder, transform.position + Checkmark.OFFSET_SHEEP);
		if(rainPrefab != null)
		{
			// Only one effect exists per sheep, so repeated drenches reuse the live one.
			if(mRainObject == null)
			{
				mRainObject = Instantiate(rainPrefab, transform.position + (Vector3.up / 3), Quaternion.Euler(90f, 0.0f, 0.0f)) as GameObject;
	            // The effect is parented under the scene object named "sheep" rather than this
	            // sheep, so Update moves it by hand every frame.
	            mRainObject.transform.parent = GameObject.Find("sheep").transform;
				mRainObject.transform.localScale = particleScale;
				if(mRainObject != null)
				{
					mParticleSystem = mRainObject.GetComponent<ParticleSystem>();
				}
			}
		}
		else
		{
			this.Log(true, "Rain prefab is missing!");
		}
	}
	
	void Update()
	{
		if(rainAmount > 0.0f)
		{
			ReduceRainAmount(Time.deltaTime);
		}
		
		if(mRainObject != null)
		{
			mRainObject.transform.position = transform.position + ((Vector3.up / 3));
			// Heat drops by 3 per second while the effect exists, for example by 1.5 over half a
			// second.
			mFlockSheep.heat.value -= 3f * Time.deltaTime;
		}
		
		if(mParticleSystem != null)
		{
			// Teardown waits for the particle count to reach zero, so drops already emitted finish
			// falling first.
			if(!isDrenched && mParticleSystem.particleCount == 0)
			{
				Destroy(mRainObject);
				mRainObject = null;
				mParticleSystem = null;
			}
			else
			{
                // Emission is (rainAmount - 25) * amountFactor, clamped at 0. For example,
                // rainAmount 65 with factor 1 gives 40 per second; at 25 or below no new drops
                // spawn.
                mParticleSystem.SetEmissionRate(Mathf.Max(0.0f, (rainAmount - 25.0f) * amountFactor));
                // Speed lets a drop travel 1.2 times the sheep's height in one lifetime. For
                // example, height 5 and lifetime 2 give a speed of 3.
                mParticleSystem.startSpeed = transform.position.y * 1.2f / mParticleSystem.startLifetime;
			}
		}
	}
	
	public void OnActivated()
	{
	}

	public void OnDeactivated()
	{
		if (mRainObject != null)
		{
			Destroy(mRainObject);
		}
	}

	// IPoolable
	public void OnCreated()
	{}
	
	public int GetPoolPriority()
	{
		return 1;
	}
}
