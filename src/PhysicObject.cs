/*
 * Moves objects with hand-written physics instead of rigidbodies. Each Update applies drag, then
 * scaled gravity, then moves and clamps to the terrain height from WorldGenerator. It then
 * resolves overlaps with "CollisionObject3D" colliders, which may be ramps or blocking obstacles.
 * When grounded it applies friction, tipping toward the lowest mass point and landing bounces, and
 * it spins the rotation transforms by distance travelled. The object goes to sleep when it stops
 * moving, and AddForce, obstacle triggers or Reset wake it. Events report leaving a ramp, impacts,
 * rolling and being pushed back inside the pasture bounds.
 */
using System;
using UnityEngine;

public class PhysicObject : MonoBehaviour, IResetable
{
	public Transform[] rotationTransforms;
	public float friction = 1f;
	public float drag = 1f;
	public float gravityScale = 0.25f;
	public bool allowRotation = true;
	public bool clampInsidePastureBounds = false;
	public float bounciness = 0.33f;
	/// <summary>
	/// A landing only bounces when the downward speed is below this value. With the default gravity
	/// of -9.81 and scale 0.25, the fall speed is capped at about -2.45, so bounces happen only for
	/// landing speeds between -2 and -2.45.
	/// </summary>
	public float bounceThreshold = -2f;
	public AnimationCurve rotationOffset = new AnimationCurve(new Keyframe[]
	{
		new Keyframe(0f, 0f),
		new Keyframe(1f, 0f)
	});
	private Vector3 mVelocity = Vector3.zero;
	private bool mPerformUpdate = true;
	private Vector3 mObstacle = Vector3.zero;
	private bool mCollidesWithRamp;
	private bool mCollidedWithRampLastFrame;
	public event Action OnLeftRamp;
	public event Action<Vector3> OnImpact;
	public event Action OnRoll;
	public event Action<Vector3> OnClampedInPasture;
	/// <summary>
	/// Derived from grounding and horizontal speed, separate from the mSleeping flag that actually
	/// stops Update.
	/// </summary>
	public bool isSleeping
	{
		get
		{
			return this.isGrounded && Mathf.Abs(this.mVelocity.x) < 0.001f;
		}
	}
	public bool isGrounded
	{
		get;
		private set;
	}
	private void Start()
	{
		this.mWorldGenerator = GlobalGameObjects.WorldGenerator;
		this.mShadow = base.GetComponent<ShadowMeshGenerator>();
		this.mCollider = base.GetComponent<Collider>();
		// Default local positions are stored so that rotationOffset can raise each rotation
		// transform relative to its starting place.
		if (this.rotationTransforms != null)
		{
			this.mRotationTransformsDefaultLocalPosition = new Vector3[this.rotationTransforms.Length];
			for (int i = 0; i < this.rotationTransforms.Length; i++)
			{
				this.mRotationTransformsDefaultLocalPosition[i] = this.rotationTransforms[i].localPosition;
			}
		}
	}
	public void PerformUpdate(bool performUpdate)
	{
		this.mPerformUpdate = performUpdate;
	}
	public float collisionSphere = 0f;
	/// <summary>
	/// Gives the collider a rounded underside. relativeX is where the obstacle point lies across
	/// the collider's width, and sin(π + π·x) + 1 is 1 at the edges and 0 at the centre. The object
	/// therefore sinks by the full collisionSphere when touching at an edge and by nothing at the
	/// centre. The result never drops below the current y or below terrain hit by a 2-unit ray cast
	/// from 1 unit above.
	/// </summary>
	public float GetCollisionHeight(Vector3 obstacle)
	{
		if (Mathf.Abs(this.collisionSphere) > 0.001f)
		{
			float relativeX = Mathf.Abs((obstacle.x - this.mCollider.bounds.min.x) / this.mCollider.bounds.size.x);
			float lowering = Mathf.Lerp(0f, this.collisionSphere, Mathf.Sin(Mathf.PI + Mathf.PI * relativeX) + 1f);
			RaycastHit raycastHit;
			float y = base.transform.position.y;
			if (Physics.Raycast(base.transform.position + Vector3.up, Vector3.down, out raycastHit, 2f, LayerMask.GetMask(new string[]
			{
				"Terrain",
				"CollisionObject3D"
			})))
			{
				y = Mathf.Max(y, raycastHit.point.y);
			}
			return Mathf.Max(y, obstacle.y - lowering);
		}
		return obstacle.y;
	}
	private void CheckCollision()
	{
		this.mObstacle = Vector3.zero;
		this.mCollidesWithRamp = false;
		// The search radius equals the collider's full width. highestPoint is updated through ref,
		// and mObstacle keeps the last point the helper reported.
		Collider[] colliders = Physics.OverlapSphere(base.transform.position, this.mCollider.bounds.size.x, LayerMask.GetMask(new string[]
		{
			"CollisionObject3D"
		}));
		Vector3 position = base.transform.position;
		Vector3 highestPoint = base.transform.position;
		for (int i = 0; i < colliders.Length; i++)
		{
			if (Helper.GetHighestCollisionPoint(colliders[i], this.mCollider.bounds.center, this.mCollider.bounds.extents, ref highestPoint))
			{
				this.mObstacle = highestPoint;
			}
			if (colliders[i].CompareTag("Ramp"))
			{
				// Ramp handling applies only when the object is at or below the ramp's top. Moving
				// faster than 2.5 toward the ramp adds climbing speed of 7.5 horizontally and 75
				// vertically per second. Otherwise, below a speed of 4, the object is pushed away
				// at 10 per second.
				if (base.transform.position.y <= this.mObstacle.y + 0.001f)
				{
					this.mCollidesWithRamp = true;
					if (Mathf.Abs(this.mVelocity.x) > 2.5f && Mathf.Sign(this.mVelocity.x) == Mathf.Sign(colliders[i].transform.position.x - base.transform.position.x))
					{
						this.mVelocity.x = this.mVelocity.x + Mathf.Sign(this.mVelocity.x) * 7.5f * Time.deltaTime;
						this.mVelocity.y = this.mVelocity.y + 75f * Time.deltaTime;
					}
					else if (Mathf.Abs(this.mVelocity.x) < 4f)
					{
						float awayFromRamp = Mathf.Sign(base.transform.position.x - colliders[i].transform.position.x);
						this.mVelocity.x = this.mVelocity.x + awayFromRamp * 10f * Time.deltaTime;
					}
				}
			}
			else
			{
				Ray ray;
				if (this.mVelocity.x < 0f)
				{
					// The ray starts at the trailing side of the collider and points in the
					// direction of travel, so its first hit across the collider's width shows
					// whether the leading edge has entered the obstacle.
					ray = new Ray(this.mCollider.bounds.center + new Vector3(this.mCollider.bounds.extents.x, 0f, 0f), Vector3.left * this.mCollider.bounds.size.x * 2f);
				}
				else
				{
					ray = new Ray(this.mCollider.bounds.center - new Vector3(this.mCollider.bounds.extents.x, 0f, 0f), Vector3.right * this.mCollider.bounds.size.x * 2f);
				}
				RaycastHit raycastHit;
				if (colliders[i].Raycast(ray, out raycastHit, 2f))
				{
					if ((this.mVelocity.x < 0f && raycastHit.point.x > this.mCollider.bounds.center.x - this.mCollider.bounds.extents.x) || (this.mVelocity.x > 0f && raycastHit.point.x < this.mCollider.bounds.center.x + this.mCollider.bounds.extents.x))
					{
						// Puts the leading edge at the hit point and reflects horizontal speed by
						// twice the bounciness. With 0.33, a speed of 3 becomes -1.98. It also
						// gives a z speed of at least 0.25 away from the obstacle so the object
						// moves sideways around it.
						position.x = raycastHit.point.x + ((this.mVelocity.x < 0f) ? this.mCollider.bounds.extents.x : (-this.mCollider.bounds.extents.x));
						this.mVelocity.x = this.mVelocity.x * (-this.bounciness * 2f);
						if (Mathf.Abs(this.mVelocity.z) < 0.25f)
						{
							this.mVelocity.z = Mathf.Sign(base.transform.position.z - colliders[i].transform.position.z) * 0.25f;
						}
						// Sets the obstacle height to the current y, so a side hit is not treated
						// as a step to climb below.
						this.mObstacle.y = position.y;
					}
				}
			}
		}
		if (this.mObstacle.y > this.mGroundY)
		{
			if (base.transform.position.y < this.mObstacle.y)
			{
				this.mObstacle.y = this.GetCollisionHeight(this.mObstacle);
				position.y = this.mObstacle.y;
				this.isGrounded = false;
				if (!this.mCollidesWithRamp)
				{
					// When an obstacle lifts the object off a non-ramp, it pops up at 4 or more
					// and keeps at least 1.5 horizontal speed, using -1.5 when the speed was 0. On
					// a ramp, the fall speed is only limited to -1.
					this.mVelocity.y = Mathf.Max(this.mVelocity.y * -0.75f, 4f);
					if (Mathf.Abs(this.mVelocity.x) < 1.5f)
					{
						this.mVelocity.x = ((this.mVelocity.x <= 0f) ? -1.5f : 1.5f);
					}
				}
				else
				{
					this.mVelocity.y = Mathf.Max(this.mVelocity.y, -1f);
				}
			}
		}
		base.transform.position = position;
	}
	private void Update()
	{
		if (this.mPerformUpdate && !this.mSleeping)
		{
			this.ReduceMotion(this.drag);
			// isGrounded before this frame's move, used to tell a fresh landing from staying on
			// the ground.
			bool isGrounded = this.isGrounded;
			this.mVelocity.y = this.mVelocity.y + Physics.gravity.y * this.gravityScale * Time.deltaTime;
			// Terminal fall speed is gravity × gravityScale, about -2.45 with the defaults.
			this.mVelocity.y = Mathf.Max(this.mVelocity.y, Physics.gravity.y * this.gravityScale);
			Vector3 position = base.transform.position;
			this.MovePosition(this.mVelocity * Time.deltaTime);
			this.CheckCollision();
			if (!this.mCollidesWithRamp && this.mCollidedWithRampLastFrame && this.OnLeftRamp != null)
			{
				this.OnLeftRamp();
			}
			this.mCollidedWithRampLastFrame = this.mCollidesWithRamp;
			if (this.isGrounded)
			{
				this.UpdateMassPoints();
				this.ReduceMotion(this.friction);
				if (!isGrounded)
				{
					if (this.OnImpact != null)
					{
						this.OnImpact(this.mVelocity);
					}
					if (this.mVelocity.y < this.bounceThreshold)
					{
						this.mVelocity.y = this.mVelocity.y * -this.bounciness;
						this.isGrounded = false;
					}
					else
					{
						this.mVelocity.y = 0f;
					}
				}
				else
				{
					this.mVelocity.y = 0f;
				}
			}
			if (this.allowRotation && this.rotationTransforms != null)
			{
				float angle = 0f;
				if (this.isGrounded)
				{
					// When grounded, the rotation comes from distance travelled over the
					// circumference, halved. Moving right turns the object negatively. When
					// airborne, it spins by -vx × dt × 60 degrees.
					angle = (position.x - base.transform.position.x) / (2f * Mathf.PI * this.mCollider.bounds.extents.x) * 360f * 0.5f;
				}
				else
				{
					angle = -this.mVelocity.x * Time.deltaTime * 60f;
				}
				for (int i = 0; i < this.rotationTransforms.Length; i++)
				{
					this.rotationTransforms[i].Rotate(0f, 0f, angle);
					if (this.rotationOffset != null)
					{
						// The current z angle as a fraction of a full turn selects the vertical
						// offset from rotationOffset.
						float y = this.rotationOffset.Evaluate(this.rotationTransforms[i].eulerAngles.z / 360f);
						this.rotationTransforms[i].localPosition = this.mRotationTransformsDefaultLocalPosition[i] + new Vector3(0f, y, 0f);
					}
				}
			}
			if (this.clampInsidePastureBounds)
			{
				WorldConstraints worldConstraints = GlobalGameObjects.WorldConstraints;
				if ((base.transform.position.x < worldConstraints.worldMin.x && this.mVelocity.x < 0f) || (base.transform.position.x > worldConstraints.worldMax.x && this.mVelocity.x > 0f))
				{
					if (this.OnClampedInPasture != null)
					{
						this.OnClampedInPasture(this.mVelocity);
					}
					// Adding -vx cancels horizontal speed once the object is outside the world
					// bounds and still moving outward.
					this.AddForce(new Vector3(-this.mVelocity.x, 0f, 0f));
				}
			}
			if (this.mShadow != null)
			{
				this.mShadow.SetDirty();
			}
			if (this.isGrounded)
			{
				// Sleeps when it moved less than 0.001 × dt this frame, no obstacle trigger is
				// overlapping and no force was added this frame. The check runs before
				// mAddedForceThisTick is cleared.
				if ((base.transform.position - position).sqrMagnitude < 1E-06f * Time.deltaTime * Time.deltaTime && this.mObstacleCount == 0 && !this.mAddedForceThisTick)
				{
					this.Sleep();
				}
			}
			this.mAddedForceThisTick = false;
			// Roll distance grows only while horizontal speed is at least vertical speed and y
			// stays at or below 1. OnRoll fires once when the distance crosses rollThreshold, and
			// the count then stops until it is reset.
			if (Mathf.Abs(this.mVelocity.x) < Mathf.Abs(this.mVelocity.y) || base.transform.position.y > 1f)
			{
				this.rollDistance = 0f;
			}
			else if (this.rollDistance < this.rollThreshold)
			{
				this.rollDistance = this.rollDistance + Mathf.Abs(this.mVelocity.x) * Time.deltaTime;
				if (this.rollDistance > this.rollThreshold && this.OnRoll != null)
				{
					this.OnRoll();
				}
			}
		}
		else
		{
			this.rollDistance = 0f;
		}
	}
	private void UpdateMassPoints()
	{
		if (this.massPoints != null && this.massPoints.Length > 0)
		{
			Transform transform = this.massPoints[0];
			for (int i = 1; i < this.massPoints.Length; i++)
			{
				if (this.massPoints[i].position.y < transform.position.y)
				{
					transform = this.massPoints[i];
				}
			}
			Vector3 toLowestPoint = transform.position - this.mCollider.bounds.center;
			// Dot < 0.975 means the lowest mass point is more than about 12.8° off straight down
			// from the collider centre. A horizontal push of 20 × offset per second then tips the
			// object toward it.
			if (Vector3.Dot(Vector3.down, toLowestPoint.normalized) < 0.975f)
			{
				this.AddForce(new Vector3(toLowestPoint.x * Time.deltaTime * 20f, 0f, 0f));
			}
		}
	}
	private void ReduceMotion(float value)
	{
		Vector2 a = new Vector2(this.mVelocity.x, this.mVelocity.z);
		// Scales x and z speed by (1 − dt × value) toward zero; with drag 1 and dt 0.02, 98%
		// remains. Values under 0.001 snap to 0 so the sleep test can pass.
		a = Vector3.Lerp(a, Vector2.zero, Time.deltaTime * value);
		a.x = ((Mathf.Abs(a.x) < 0.001f) ? 0f : a.x);
		a.y = ((Mathf.Abs(a.y) < 0.001f) ? 0f : a.y);
		this.mVelocity.x = a.x;
		this.mVelocity.z = a.y;
	}
	private void MovePosition(Vector3 motion)
	{
		Vector3 position = base.transform.position + motion;
		// The grounding test below uses mObstacle from the previous CheckCollision, because this
		// frame's check runs after the move.
		this.mGroundY = this.mWorldGenerator.GetGroundHeight(position);
		position.y = Mathf.Max(position.y, this.mGroundY);
		base.transform.position = position;
		this.CheckIsGrounded(base.transform.position);
	}
	private void CheckIsGrounded(Vector3 position)
	{
		// Grounded means within 0.001 above the higher of the terrain and the last obstacle top,
		// or below it.
		this.isGrounded = (position.y - Mathf.Max(this.mGroundY, this.mObstacle.y) < 0.001f);
	}
	public void Sleep()
	{
		this.mSleeping = true;
		this.mVelocity = Vector3.zero;
	}
	public void WakeUp()
	{
		this.CheckIsGrounded(base.transform.position);
		this.mSleeping = false;
	}
	public void AddForce(Vector3 force)
	{
		// Wakes only when isSleeping holds, which is true whenever the object is grounded with
		// almost no horizontal speed.
		if (this.isSleeping)
		{
			this.WakeUp();
		}
		this.mVelocity += force;
		this.mAddedForceThisTick = true;
	}
	private void OnDrawGizmosSelected()
	{
		// Draws the same profile GetCollisionHeight uses, in 12 segments across the collider's
		// width: collisionSphere above at the edges and at the base at the centre.
		float min = base.GetComponent<Collider>().bounds.min.x;
		float max = base.GetComponent<Collider>().bounds.max.x;
		float y = base.transform.position.y;
		float topY = y + this.collisionSphere;
		int segments = 12;
		for (int i = 0; i < segments; i++)
		{
			float startX = Mathf.Lerp(min, max, (float)i / (float)segments);
			float endX = Mathf.Lerp(min, max, (float)(i + 1) / (float)segments);
			float startY = Mathf.Lerp(y, topY, Mathf.Sin(Mathf.PI + Mathf.PI * ((float)i / (float)segments)) + 1f);
			float endY = Mathf.Lerp(y, topY, Mathf.Sin(Mathf.PI + Mathf.PI * ((float)(i + 1) / (float)segments)) + 1f);
			Gizmos.DrawLine(new Vector3(startX, startY, base.transform.position.z), new Vector3(endX, endY, base.transform.position.z));
		}
	}
	private void OnTriggerEnter(Collider other)
	{
		if (other.gameObject.layer == LayerMask.NameToLayer("CollisionObject3D"))
		{
			this.mObstacleCount++;
			if (this.isSleeping)
			{
				this.WakeUp();
			}
		}
	}
	private void OnTriggerExit(Collider other)
	{
		if (other.gameObject.layer == LayerMask.NameToLayer("CollisionObject3D"))
		{
			// The count never goes below 0, so unmatched exits cannot block sleeping.
			this.mObstacleCount = Mathf.Max(this.mObstacleCount - 1, 0);
		}
	}
	private bool mSleeping;
	private WorldGenerator mWorldGenerator;
	private ShadowMeshGenerator mShadow;
	private float mGroundY;
	private int mObstacleCount;
	private bool mAddedForceThisTick;
	private Collider mCollider;
	public Transform[] massPoints;
	private Vector3[] mRotationTransformsDefaultLocalPosition;
	public Vector3 GetVelocity()
	{
		return this.mVelocity;
	}
	/// <summary>
	/// Clears velocity, re-checks grounding and turns updates back on, so a reused object starts at
	/// rest and active.
	/// </summary>
	public void Reset()
	{
		this.mVelocity = Vector3.zero;
		this.WakeUp();
		this.PerformUpdate(true);
	}
	private float rollDistance;
	[SerializeField]
	private float rollThreshold;
}
