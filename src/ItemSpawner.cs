/*
 * Runs a harvestable resource spawner: while not glittering it counts timeUntilAvailable down each
 * frame, and at zero it becomes harvestable, starts a looping glitter coroutine and raises its
 * input handler's priority. Mouse, touch and gamepad input all end in OnTapped, which counts
 * qualifying taps and calls StartSpawningItems once tapsPerEmission is reached. EmitItem takes
 * itemsPerCharge objects from the object pool and uses up one charge. After initialAmount charges,
 * OnResourceHarvested stops the glitter and sets a new random wait. The timer and the charge count
 * are the saved state, so a reload resumes both.
 */
using System.Collections;
using DarkTonic.MasterAudio;
using System;
using UnityEngine;
using System.Collections.Generic;

public class ItemSpawner : IInputModule, IPoolable, ISavegameSerializeable
{
	public bool paused;
	public delegate void ItemSpawnedCallback();
	
	private InputHandler _inputHandler;
	/// <summary>
	/// Walks up from this transform through its parents until an InputHandler is found, and caches
	/// the first one it finds. It keeps searching on later reads only while nothing has been found.
	/// </summary>
	private InputHandler mInputHandler
	{
		get
		{
			Transform transform = base.transform;
			while (this._inputHandler == null && transform != null)
			{
				this._inputHandler = transform.GetComponent<InputHandler>();
				transform = transform.parent;
			}
			return this._inputHandler;
		}
	}
	
	public bool canBeHarvested { get; protected set; }
	
	public ObjectPool.ObjectType itemType;
	public GameObject particleSystemGameObject;
	public GameObject dustParticleSystem;
	public int itemsPerCharge;
	public int tapsPerEmission = 1;
	public int initialAmount = 3;
	public Mesh particleMesh;
	public float minHarvestInterval;
	public float maxHarvestInterval;
	public bool destroyOnHarvest;
	
	/// <summary>
	/// Backing store for timeUntilAvailable. The 1-second start value is used unless OnActivated or
	/// SetTimer replaces it first.
	/// </summary>
	private float _timeToGlitter = 1.0f;
	
	[SaveGameValue]
	public float timeUntilAvailable
	{
		get { return this._timeToGlitter; }
		set { this._timeToGlitter = value; }
	}
	
	/// <summary>
	/// Taps counted toward the next emission. EmitItem zeroes it, and so does a 5-second pause
	/// between taps while glittering.
	/// </summary>
	private int mTapped;
	private float mTimeToResetTaps;
	private bool mIsGlittering;
	private ParticleEmitter mParticleInstance;
	
	/// <summary>
	/// Screen position of the latest press or synthesized tap. OnTapped converts it to the world
	/// point where dust and items appear.
	/// </summary>
	private Vector3 mInputLocation = Vector3.zero;
	/// <summary>
	/// Time.time of the latest press. OnTapped sets it back to 0, so a second OnTapped for the same
	/// press compares against 0 and fails the TapDuration check once the game has run longer than
	/// that duration.
	/// </summary>
	private float mTimeInputBegan = 0f;
	
	private int _usedCharges = 0;
	
	[SaveGameValue]
	public int usedCharges
	{
		get { return this._usedCharges; }
		set { this._usedCharges = value; }
	}
	
	public override bool WantsToClaim()
	{
		return true;
	}
	
	/// <summary>
	/// Uniform random value in [min, max]. For example, min 60, max 120 and Random.value 0.25 give
	/// 60 + 60 × 0.25 = 75 seconds.
	/// </summary>
	private float GetDurationToGlitter()
	{
		return this.minHarvestInterval + (this.maxHarvestInterval - this.minHarvestInterval) * UnityEngine.Random.value;
	}
	
	public void SetTimer(float time)
	{
		this.timeUntilAvailable = time;
	}
	
	private void CheckGlitterTimer()
	{
		// With the base AllowResourceHarvest, glitter is already on here. The 3-second retry
		// applies only when an override leaves glitter off.
		if (this.timeUntilAvailable <= 0f)
		{
			this.AllowResourceHarvest();
			if (!this.mIsGlittering)
			{
				this.timeUntilAvailable = 3f;
			}
		}
	}
	
	private void Update()
	{
		if (this.paused)
		{
			return;
		}
		if (!this.mIsGlittering)
		{
			this.timeUntilAvailable -= Time.deltaTime;
			this.CheckGlitterTimer();
		}
		else if (this.mTimeToResetTaps > 0f && this.mTapped < this.tapsPerEmission)
		{
			this.mTimeToResetTaps -= Time.deltaTime;
			if (this.mTimeToResetTaps <= 0f)
			{
				this.mTapped = 0;
				this.mTimeToResetTaps = 0f;
			}
		}
	}
	
	public virtual void AllowResourceHarvest()
	{
		this.AddGlitterEffect();
		this.canBeHarvested = true;
	}
	
	public void AddGlitterEffect()
	{
		if (!this.mIsGlittering)
		{
			this.mIsGlittering = true;
			base.StartCoroutine("HandleGlitterEffect");
			// Priority 1000 while glittering and 100 otherwise (see RemoveGlitterEffect), so a
			// harvestable spawner outranks its normal priority.
			this.mInputHandler.SetPriority(1000f);
		}
	}
	
	public void RemoveGlitterEffect()
	{
		this.mIsGlittering = false;
		if (this.mParticleInstance != null)
		{
			this.mParticleInstance.maxEmission = 0f;
			this.mParticleInstance.minEmission = 0f;
		}
		base.StopCoroutine("HandleGlitterEffect");
		this.mInputHandler.SetPriority(100f);
	}
	
	/// <summary>
	/// Runs until RemoveGlitterEffect stops it. The emission rate scales with the area of the
	/// mesh's bounds and eases from 20 to 3.5 per unit over 10 seconds. For a 2 × 1 mesh, that is
	/// 40 (min 32) at the start and 7 (min 5.6) from 10 seconds on. A BounceOnTap found on this
	/// object or a parent is triggered every 5 seconds, with different parameters for the petal
	/// item type.
	/// </summary>
	private IEnumerator HandleGlitterEffect()
	{
		float maxParticlesPerUnit = 20f;
		float minParticlesPerUnit = 3.5f;
		
		BounceOnTap bounceOnTap = null;
		Transform tr = transform;
		while (bounceOnTap == null && tr != null)
		{
			bounceOnTap = tr.GetComponent<BounceOnTap>();
			tr = tr.parent;
		}
		
		float timer = 0.0f;
		float timeToMinParticles = 10.0f;
		float timeBetweenBounces = 5.0f;
		float timeToNextBounce = timeBetweenBounces;
		
		while (true)
		{
			timer += Time.deltaTime;
			
			float ratio = Mathf.Clamp01(timer / timeToMinParticles);
			
			if (this.mParticleInstance != null && this.particleMesh != null)
			{
				this.mParticleInstance.maxEmission = (this.particleMesh.bounds.size.x * this.particleMesh.bounds.size.y) * Mathf.Lerp(maxParticlesPerUnit, minParticlesPerUnit, ratio);
				this.mParticleInstance.minEmission = this.mParticleInstance.maxEmission * 0.8f;
			}
			
			if (timer > timeToNextBounce)
			{
				timeToNextBounce += timeBetweenBounces;
				if (bounceOnTap != null)
				{
					if (this.itemType != ObjectPool.ObjectType.kDefaultResourcePetal)
					{
						bounceOnTap.TriggerBounce(false, 0.5f, 1.05f);
					}
					else
					{
						bounceOnTap.TriggerBounce(false, 0.25f, 1.1f);
					}
				}
			}
			
			yield return new WaitForEndOfFrame();
		}
	}
	
	private void OnTapped()
	{
		// A tap counts only while harvestable and only when the press lasted less than
		// Config.TapDuration.
		if (this.canBeHarvested && Time.time - this.mTimeInputBegan < Config.TapDuration)
		{
			// The z argument is the camera-to-object depth, so the screen point lands on the
			// object's own plane.
			Vector3 position = Camera.main.ScreenToWorldPoint(new Vector3(this.mInputLocation.x, this.mInputLocation.y, this.transform.position.z - Camera.main.transform.position.z));
			this.SpawnDust(position);
			this.mTapped++;
			// Each counted tap restarts the 5-second window that Update uses to drop unfinished
			// tap counts.
			this.mTimeToResetTaps = 5f;
			if (this.mTapped >= this.tapsPerEmission)
			{
				this.StartSpawningItems(position);
			}
		}
		this.mTimeInputBegan = 0f;
	}
	
		
	/// <summary>
	/// Virtual hook for subclasses. The base version emits a single charge at once, with a 0.1
	/// auto-collect timer on each item.
	/// </summary>
	protected virtual void StartSpawningItems(Vector3 position)
	{
		this.EmitItem(position, 0.1f);
	}
	
	protected virtual void OnResourceHarvested()
	{
		this.timeUntilAvailable = this.GetDurationToGlitter();
		this.RemoveGlitterEffect();
		this.canBeHarvested = false;
		if (this.destroyOnHarvest)
		{
			gameObject.AddComponent<Die>();
		}
	}
	
	/// <summary>
	/// Re-randomizes the wait and removes glitter only when the spawner is currently harvestable.
	/// The charge count is cleared in every case.
	/// </summary>
	public void Reset()
	{
		if (this.canBeHarvested)
		{
			this.timeUntilAvailable = this.GetDurationToGlitter();
			this.RemoveGlitterEffect();
			this.canBeHarvested = false;
		}
		this.usedCharges = 0;
	}
	
	
	
	public ItemSpawnedCallback OnItemSpawned;
	
	public void EmitItem(Vector3 position, float collectTimer)
	{
		for (int i = this.itemsPerCharge; i > 0; i--)
		{
			// Returned pooled objects can still carry a JumpOutOfEmitter. The deltas and
			// OnActivated call below are applied only when the component is newly added.
			GameObject @object = ObjectPool.GetInstance().GetObject(this.itemType, 0, false, true, new Vector3?(position), null);
			JumpOutOfEmitter jumpOutOfEmitter = @object.GetComponent<JumpOutOfEmitter>();
			if (jumpOutOfEmitter == null)
			{
				jumpOutOfEmitter = @object.AddComponent<JumpOutOfEmitter>();
				jumpOutOfEmitter.SetDeltas(new Vector3(-1.5f, 1f, 1f), new Vector3(1.5f, 1.5f, 1f));
				jumpOutOfEmitter.OnActivated();
			}
			ResourceInputHandler componentInChildren =@object.GetComponent<ResourceInputHandler>();
			if (componentInChildren != null)
			{
				componentInChildren.autoCollectTimer = collectTimer;
			}
		}
		if (OnItemSpawned != null)
		{
			OnItemSpawned();
		}
		MasterAudio.PlaySound3DAtVector3AndForget("ResourceSpawned", base.transform.position, 1f, null, 0f, null);
		this.mTapped = 0;
		// Each emission uses one charge. With initialAmount 3, the third emission reaches 3,
		// resets the count to 0 and ends the harvest.
		this.usedCharges++;
		if (this.usedCharges >= this.initialAmount)
		{
			this.usedCharges = 0;
			this.OnResourceHarvested();
		}
	}
	
	private void SpawnDust(Vector3 position)
	{
		UnityEngine.Object.Instantiate(this.dustParticleSystem, position, Quaternion.identity);
	}
	
	public override bool MouseBegin(int mouseBtn)
	{
		this.mInputLocation = Input.mousePosition;
		this.mTimeInputBegan = Time.time;
		return false;
	}
	
	public override bool TouchBegin(int fingerId)
	{
		Touch touch;
		if (Helper.GetTouchByFingerId(fingerId, out touch))
		{
			this.mInputLocation = touch.position;
			this.mTimeInputBegan = Time.time;
		}
		return false;
	}
	
	public override bool GamePadUpdate(GamePad gamePad, Vector3 movement)
	{
		base.GamePadUpdate(gamePad, movement);
		if (gamePad.GetButtonDown(GamePadButton.kButtonA))
		{
			this.mTimeInputBegan = Time.time;
		}
		if (gamePad.GetButtonUp(GamePadButton.kButtonA))
		{
			// On button release, a tap is synthesized at a random point on the collider. It spans
			// the full width centred on the object and runs from the object's position up to the
			// collider's height. The point is then converted to screen space so OnTapped treats it
			// like a pointer tap.
			Collider itemCollider = transform.GetComponent<Collider>();
			if (itemCollider == null)
			{
				itemCollider = transform.GetComponentInChildren<Collider>();
			}
			Vector3 tapOffset = new Vector3(itemCollider.bounds.size.x * UnityEngine.Random.value - itemCollider.bounds.size.x * 0.5f, itemCollider.bounds.size.y * UnityEngine.Random.value, 0f);
			this.mInputLocation = GlobalGameObjects.CameraController.GetComponent<Camera>().WorldToScreenPoint(this.transform.position + tapOffset);
			this.OnTapped();
		}
		return false;
	}
	
	public override bool MouseEnded(int mouseBtn, bool justCleanUp)
	{
		Vector3 v = Helper.ProjectScreenToWorldPositionWithFixedZ(this.mInputLocation, base.transform.position.z);
		Vector3 v2 = Helper.ProjectScreenToWorldPositionWithFixedZ(Input.mousePosition, base.transform.position.z);
		// Both the press and release points are projected onto the object's depth plane. A squared
		// distance under 0.04 means the pointer moved less than 0.2 world units, so the release
		// counts as a tap and not a drag.
		if ((v2 - v).sqrMagnitude < 0.040000003f)
		{
			this.mInputLocation = Input.mousePosition;
			this.OnTapped();
		}
		return false;
	}
	
	public override bool TouchEnded(int fingerId, Touch t, bool justCleanUp)
	{
		Vector3 v = Helper.ProjectScreenToWorldPositionWithFixedZ(this.mInputLocation, base.transform.position.z);
		Vector3 v2 = Helper.ProjectScreenToWorldPositionWithFixedZ(t.position, base.transform.position.z);
		if ((v2 - v).sqrMagnitude < 0.040000003f)
		{
			this.mInputLocation = t.position;
			this.OnTapped();
		}
		return false;
	}
	
	public override void HitControllerInput(int number)
	{
		base.HitControllerInput(number);
		this.mInputLocation = GamePadController.GetGamePad(number).GetCursorScreenPosition(false);
		this.OnTapped();
	}
	
	public override void HitTouch(int fingerId)
	{
		base.HitTouch(fingerId);
		Touch tap;
		Helper.GetTouchByFingerId(fingerId, out tap);
		this.mInputLocation = tap.position;
		this.OnTapped();
	}
	
	public override void HitMouseInput(int buttonNumber)
	{
		base.HitMouseInput(buttonNumber);
		this.mInputLocation = Input.mousePosition;
		this.OnTapped();
	}
	
	public void OnLoad(List<Type> attributes)
	{
	}
	
	/// <summary>
	/// A freshly activated pooled spawner starts with a random wait before it can be harvested.
	/// </summary>
	public void OnActivated()
	{
		this.timeUntilAvailable = this.GetDurationToGlitter();
	}
	
	public void OnDeactivated()
	{
		this.RemoveGlitterEffect();
	}
	
	/// <summary>
	/// Builds the glitter child from the prefab using particleMesh, with emission at zero so
	/// nothing shows until HandleGlitterEffect drives it.
	/// </summary>
	public void OnCreated()
	{
		if (this.particleSystemGameObject != null)
		{
			GameObject glitter = UnityEngine.Object.Instantiate<GameObject>(this.particleSystemGameObject);
			glitter.name = "GlitterParticle";
			glitter.AddComponent<MeshFilter>().mesh = this.particleMesh;
			glitter.transform.parent = base.gameObject.transform;
			glitter.transform.localPosition = Vector3.zero;
			this.mParticleInstance = glitter.GetComponent<ParticleEmitter>();
			this.mParticleInstance.minEmission = 0f;
			this.mParticleInstance.maxEmission = 0f;
		}
	}
	
	public int GetPoolPriority()
	{
		return 1;
	}
}
