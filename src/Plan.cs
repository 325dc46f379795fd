/*
 * Base component for one sheep plan. Awake caches the PlanController and SheepStateMachine, and
 * Start calls the subclass's ExecutePlan. Because of that order, anything subscribed right after
 * AddComponent is in place before the plan starts. Subclasses report their outcome through
 * OnPlanSucceded or OnPlanFailed, and GetTargetPosition finds a free spot beside an item.
 */
using UnityEngine;

[AddComponentMenu( "" )]
public abstract class Plan : MonoBehaviour
{
	public TargetedItem<Item> targetedItem;
    protected Item target;
	protected PlanController mPlanController;
	protected SheepStateMachine mSheepStateMachine;
	protected bool mInitialized = false;
	
	public bool fromGuessIntention;

	public delegate void OnPlanSuccess();
	public delegate void OnPlanFailure();

	public OnPlanSuccess OnPlanSucceded;
	public OnPlanFailure OnPlanFailed;

	private void Awake()
	{
		Init();
	}

	private void Start()
	{
		ExecutePlan();
	}

	public SheepStateMachine GetStateMachine()
	{
		return mSheepStateMachine;
	}

	protected void Init()
	{
		// Guard so a subclass calling Init again does not repeat the lookups.
		if( mInitialized )
			return;
		mInitialized = true;
		mPlanController = GetComponent<PlanController>();
		mSheepStateMachine = GetComponent<SheepStateMachine>();
	}

	public abstract void ExecutePlan();

	/// <summary>
	/// Offsets default to 0.95 and 0.3 unless a PlanTarget supplies them. They are mirrored onto
	/// the sheep's side of the item, on z only for non-tossable items. Example: sheep at x=0 and
	/// item at x=5 give relativePos.x = -0.95 and a test point at x = 5 − 1.45 = 3.55.
	/// </summary>
	protected Vector3 GetTargetPosition( Item targetObject )
	{
		BaseAnimationController bac = GetComponent<BaseAnimationController>();
		bool testBaby = ( bac != null ) ? bac.isBaby : false;
		float xOffset = 0.95f;
		float zOffset = 0.3f;
		PlanTarget pt = targetObject.GetComponent<PlanTarget>();
		if( pt != null )
		{
			Vector2 offset = pt.GetOffset( testBaby );
			xOffset = offset.x;
			zOffset = offset.y;
		}

		Vector3 relativePos = new Vector3( xOffset, 0f, zOffset );

		if( transform.position.x < targetObject.transform.position.x )
		{
            relativePos.x *= -1;
		}

		if( transform.position.z < targetObject.transform.position.z && targetObject.GetComponent<TossableItem>() == null )        // tossable items don't get an offset
		{
			relativePos.z *= -1;
		}

		Vector3 testPos = targetObject.transform.position + new Vector3( relativePos.x + ( 0.5f * Mathf.Sign( relativePos.x ) ), relativePos.y, relativePos.z );      // Add half sheep size 
		// A downward ray from 10 units above the test point checks for CollisionObject3D geometry
		// there; if it hits, the opposite x side is tried.
		if( Physics.Raycast( testPos + Vector3.up * 10.0f, -Vector3.up, 10.0f, LayerMask.GetMask( "CollisionObject3D" ) ) )
		{
			relativePos.x *= -1;

			testPos = targetObject.transform.position + new Vector3( relativePos.x + ( 0.5f * Mathf.Sign( relativePos.x ) ), relativePos.y, relativePos.z );
			if( Physics.Raycast( testPos + Vector3.up * 10.0f, -Vector3.up, 10.0f, LayerMask.GetMask( "CollisionObject3D" ) ) )
			{
				// Both sides blocked yields Vector3.zero, so callers have to treat that value as
				// "no spot".
				return Vector3.zero;
			}
		}


		return targetObject.transform.position + relativePos;
	}

	public virtual void DestroyPlan()
	{

	}
}
