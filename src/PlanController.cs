/*
 * Chooses and runs plans for one sheep. While no plan runs and the current state can be aborted,
 * Update counts mTimeToNextPlan down; below zero, DecideNewPlan tries grow-up, tutorial, paused
 * plan, happy star, wool growth and needs, in that order, and otherwise a random plan. Every start
 * stops the current plan, adds the new plan as a component and subscribes to its callbacks. On
 * success or failure those callbacks destroy the plan and either resume mPausedPlan or schedule
 * the next decision. Interaction plans also start a matching plan on a nearby available sheep and
 * tie the two together with a connector. OnCreated must run first because it caches the components
 * Update uses.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[AddComponentMenu("CloudsAndSheep/Sheep/AI/PlanController")]
public class PlanController : MonoBehaviour, IItemUser, IPoolable
{
    /// <summary>
    /// Seconds a need stays blocked after a plan for it starts; also used as the wool amount that
    /// allows wool growth.
    /// </summary>
    private const float PLAN_COOLDOWN = 15f;

	public const float MIN_SEARCH_RADIUS = 3f;
	public const float MAX_SEARCH_RADIUS = 6f;
	private const float SEARCH_RADIUS_INCREASE_INTERVAL = 0.5f;
	/// <summary>
	/// Grows by 0.5 for every need plan started, capped at 6, and drops back to 3 only when the
	/// needs list is null.
	/// </summary>
	public float searchRadius { get; private set; }

	private const float DEFAULT_HAPPYSTAR_INTERVAL = 5f;
	private const float LONG_HAPPYSTAR_INTERVAL_MIN_SHEEP = 30f;
	private const float LONG_HAPPYSTAR_INTERVAL_MAX_SHEEP = 120f;
    private const int MAX_SHEEP_FOR_HAPPY_STAR_INTERVAL = 15;
	private const float SHORT_HAPPYSTAR_INTERVAL = 1f;

	private SheepStateMachine mSheepStateMachine;
	private SheepMover mSheepMover;
    private FlockSheep mSheep;
	private BaseAnimationController mAnimController;
	private InputHandler mInputHandler;

	/// <summary>
	/// Need mapped to the timeSinceLevelLoad value at which a plan for it was started.
	/// </summary>
	private Dictionary<FlockSheep.Needs, float> mCalledPlans = new Dictionary<FlockSheep.Needs, float>();
    private Plan mCurrentPlan;
	private float mTimeToNextPlan;
    /// <summary>
    /// When set, a finished or failed plan is replaced by it and resumed, and IsAvailable reports
    /// false.
    /// </summary>
    private Plan mPausedPlan;

	private float mHappyStarSpawnTimer;

	private void Update()
	{
		ISheepState currentState = mSheepStateMachine.GetCurrentState();

		if (mCurrentPlan == null)
		{
			// A null state counts as abortable, so a sheep with no state also counts down.
			if (currentState == null || (currentState != null && currentState.CanBeAborted( ISheepState.AbortType.kAbortByState )))
			{
				mTimeToNextPlan -= Time.deltaTime;
				if (mTimeToNextPlan < 0)
				{
					DecideNewPlan();
				}
			}
		}

		for( int i = mCalledPlans.Count - 1; i >= 0; --i )
		{
			KeyValuePair<FlockSheep.Needs, float> pair = mCalledPlans.ElementAt( i );
			// An entry expires PLAN_COOLDOWN seconds after its stamp, e.g. stamped at 100 s it is
			// removed once the level time reaches 115 s.
			if( pair.Value <= Time.timeSinceLevelLoad - PLAN_COOLDOWN )
				mCalledPlans.Remove( pair.Key );
		}

		// Runs even while a plan is active; CheckHappyStar acts only once it reaches zero or
		// below.
		mHappyStarSpawnTimer -= Time.deltaTime;
	}

	public void ResetTimeToNextPlan()
	{
		mTimeToNextPlan = 0;
	}

	public void ResetHappystarSpawnTimer()
	{
		mHappyStarSpawnTimer = SHORT_HAPPYSTAR_INTERVAL;
	}

	private void WaitSomeTime()
	{
		// Enough wool on a sheep not yet at maximum size makes the next decision immediate so wool
		// growth can start; otherwise a random 2–5 s wait.
		if( mSheep.wool >= PLAN_COOLDOWN && GetComponent<WoolSizeController>().GetWoolSize() != WoolSizeController.WoolSize.kSizeMaximum )
			mTimeToNextPlan = 0f;
		else mTimeToNextPlan = UnityEngine.Random.Range( 2f, 5f );
	}

	public void SetMinimumDelayUntilNextPlan( float delay )
	{
		// Can only lengthen the wait: current 1 s with delay 3 gives 3, current 4 s with delay 3
		// stays 4.
		mTimeToNextPlan = Mathf.Max( mTimeToNextPlan, delay );
	}

	public bool CheckGrowUp()
	{
		if( mAnimController.isBaby && mSheep.GetLifeTime() >= 300 )
		{
			StartNewPlanWithState( typeof( StateGrowUpBaby ) );
			return true;
		}

		return false;
	}

	public bool CheckTutorial()
	{
		// Only one tutorial is checked: if the wool tutorial is available, the happy star branch
		// is skipped even when the wool check fails.
		if( TutorialSystem.GetInstance().GetTutorialState<TutorialWool>() == Tutorial.TutorialState.kStateAvailable )
		{
			return CheckWoolGrowth();
		}
		else if( TutorialSystem.GetInstance().GetTutorialState<TutorialHappyStars>() == Tutorial.TutorialState.kStateAvailable )
		{
			return CheckHappyStar();
		}

		return false;
	}

	private bool CheckResumePausedPlan()
	{
		// Always false, so DecideNewPlan never resumes anything at this step.
		return false;
	}

	private bool CheckHappyStar()
	{
		if( mHappyStarSpawnTimer <= 0f )
		{
			Tutorial.TutorialState firstHappystarStatus = TutorialSystem.GetInstance().GetTutorialState<TutorialFirstHappyStar>();
			Tutorial.TutorialState happystarStatus = TutorialSystem.GetInstance().GetTutorialState<TutorialHappyStars>();

			// When the timer has run out but no star is spawned, the timer is reset to
			// DEFAULT_HAPPYSTAR_INTERVAL further down.
			if( mSheep.CanSpawnHappyStar() )
			{
				if( firstHappystarStatus == Tutorial.TutorialState.kStateAvailable ||
					happystarStatus == Tutorial.TutorialState.kStateAvailable ||
					happystarStatus == Tutorial.TutorialState.kStateDone )
				{
					StartNewPlanWithState( typeof( StateHappyStarGain ) );

                    // Example: 8 sheep gives 7/14 = 0.5, so Lerp(30, 120, 0.5) = 75 s, halved to
                    // 37.5 s while the happy star tutorial is not done. Lerp clamps t, so one
                    // sheep gives 30 and more than 15 stay at 120.
                    float normalizedSheepCount = (GlobalGameObjects.FlockManager.GetSheepCount()-1) / (float)(MAX_SHEEP_FOR_HAPPY_STAR_INTERVAL - 1);
					mHappyStarSpawnTimer = Mathf.Lerp( LONG_HAPPYSTAR_INTERVAL_MIN_SHEEP, LONG_HAPPYSTAR_INTERVAL_MAX_SHEEP, normalizedSheepCount );
					if( happystarStatus != Tutorial.TutorialState.kStateDone )
						mHappyStarSpawnTimer /= 2f;
					return true;
				}
			}

			mHappyStarSpawnTimer = DEFAULT_HAPPYSTAR_INTERVAL;
		}

		return false;
	}

	private bool CheckWoolGrowth()
	{
		if( !mAnimController.isBaby &&
			TutorialSystem.GetInstance().IsTutorialFinished<TutorialSplitClouds>() &&
			mSheep.wool >= PLAN_COOLDOWN &&
			GetComponent<WoolSizeController>().GetWoolSize() != WoolSizeController.WoolSize.kSizeMaximum )
		{
			StartNewPlanWithState( typeof( StateGrowWool ) );
			return true;
		}

		return false;
	}

    private bool CheckNeeds()
    {
        bool found = false;

        List<FlockSheep.Needs> orderedNeeds = mSheep.GetNeedsByImportance( 0f );      // Get all low needs, don't filter low ones due to possible check_needs cool down

		if( orderedNeeds != null )
	        if( orderedNeeds.Any( x => x == FlockSheep.Needs.kHealth ) )
			{
				for( int i = 0; i < orderedNeeds.Count && !found; ++i ) //Dying
				{
					if( orderedNeeds[i] == FlockSheep.Needs.kEat || orderedNeeds[i] == FlockSheep.Needs.kDrink || orderedNeeds[i] == FlockSheep.Needs.kHeat )
					{
						found = StartPlanForNeed( orderedNeeds[i] );
					}
				}

				if( !found )
				{
					StartNewPlanWithState( typeof( StateTumble ) );
					found = true;
				}
			}
			else
			{
				for( int i = 0; i < orderedNeeds.Count && !found; ++i )
				{
					// The loop stops at the first need whose plan starts, so list order decides
					// priority.
					found = StartPlanForNeed( orderedNeeds[i] );             // First need to handle will be handled.
				}
			}
		else 
			searchRadius = MIN_SEARCH_RADIUS;

        return found;
    }

    private bool StartPlanForNeed( FlockSheep.Needs need )
    {
		// The stamp and radius growth happen before the switch, so energy or play needs that
		// return false still go on cooldown.
		if( !mCalledPlans.ContainsKey( need ) )
		{
			mCalledPlans.Add( need, Time.timeSinceLevelLoad );
			searchRadius = Mathf.Min( searchRadius + SEARCH_RADIUS_INCREASE_INTERVAL, MAX_SEARCH_RADIUS );

			switch( need )
			{
				case FlockSheep.Needs.kEat:
					StartNewPlan<PlanEatFood>();
					return true;
				case FlockSheep.Needs.kDrink:
					StartNewPlan<PlanDrinkWater>();
					return true;
				case FlockSheep.Needs.kHeat:
					StartNewPlan<PlanFindHeat>();
					return true;
				case FlockSheep.Needs.kEnergy:
					if( mSheep.energy.value < SheepValue.LIMIT_VERY_LOW )
					{
						StartNewPlan<PlanSleep>();
						return true;
					}
					return false;
				case FlockSheep.Needs.kLove:
					StartNewInteractionPlan<PlanMakeLove, MakeLoveConnector>(
						( PlanController x ) => { return CheckLoveValue( x ) && CheckGender( x, mSheep.gender ); } );
					return true;
				case FlockSheep.Needs.kPlay:
					if( mSheep.playValue.value < SheepValue.LIMIT_LOW )
					{
						StartNewPlan<PlanPlayWithToy>();
						return true;
					}
					return false;
				default:
					return false;
			}
		}
		return false;
    }

	private void StartRandomPlan()
	{
		// Cumulative thresholds give eat 7.5 %, drink 7.5 %, talk 15 %, move 20 %, investigate 15
		// %, heat 10 % and idle 25 %.
		float random = UnityEngine.Random.value;
		if( random < .075f )
		{
			StartNewPlan<PlanEatFood>();
		}
		else if( random < .15f )
		{
			StartNewPlan<PlanDrinkWater>();
		}
		else if( random < .3f )
		{
			StartNewInteractionPlan<PlanTalkToSheep, TalkToSheepConnector>();
		}
		else if( random < .5f )
		{
			StartNewPlan<PlanMoveRandomly>();
		}
		else if( random < .65f )
		{
			StartNewPlan<PlanInvestigateObject>();
		}
		else if( random < .75f )
		{
			StartNewPlan<PlanFindHeat>();
		}
		else
		{
			// Idle is forced only over a running non-idle state; with no state at all, nothing
			// starts.
			if( mSheepStateMachine.GetCurrentState() != null && !( mSheepStateMachine.GetCurrentState() is StateIdle ) )
				mSheepStateMachine.ForceState( gameObject.AddComponent<StateIdle>() );
		}
	}

	public void DecideNewPlan()
	{
		if( mSheep.IsAboutToDie() || mSheepMover.IsTurning() )
		{
			// Returns before WaitSomeTime, so the timer stays negative and Update tries again next
			// frame.
			return;
		}
		// Sets the delay before any check, so it is already in place when a check fails or when
		// idle is chosen.
		WaitSomeTime();

		if( CheckGrowUp() )
			return;
		if( CheckTutorial() )
			return;
		if( CheckResumePausedPlan() )
			return;
		if( CheckHappyStar() )
			return;
		if( CheckWoolGrowth() )
			return;
		if( CheckNeeds() )
			return;

		StartRandomPlan();
	}

	private void OnCurrentPlanFailed()
	{
		// After DestroyImmediate, Unity's null check on the destroyed component makes mCurrentPlan
		// compare equal to null, so Update resumes counting.
		if( mCurrentPlan != null )
		{
			mCurrentPlan.DestroyPlan();
			DestroyImmediate( mCurrentPlan );
		}
        if(mPausedPlan != null)
        {
            mCurrentPlan = mPausedPlan;
            mCurrentPlan.enabled = true;
			mCurrentPlan.ExecutePlan();
            mPausedPlan = null;
        }
        else
            WaitSomeTime();
	}

	private void OnCurrentPlanSucceded()
	{
		// Talk success chains straight into random movement instead of resuming the paused plan.
		if( mCurrentPlan != null && mCurrentPlan is PlanTalkToSheep )        // leave Talk2Sheep if body language was finished
		{
			mCurrentPlan.DestroyPlan();
			Destroy( mCurrentPlan );
			StartNewPlan<PlanMoveRandomly>();
		}
		else
		{
			if( mCurrentPlan != null )
			{
				mCurrentPlan.DestroyPlan();
				DestroyImmediate( mCurrentPlan );
			}
			if( mPausedPlan != null )
			{
				mCurrentPlan = mPausedPlan;
				mCurrentPlan.enabled = true;
				mCurrentPlan.ExecutePlan();
				mPausedPlan = null;
			}
			else
				WaitSomeTime();
		}
	}

	private void StopCurrentPlan()
	{
		ISheepState currentState = mSheepStateMachine.GetCurrentState();
		if( currentState != null )
		{
			// Ends the running state before the plan is removed, so no state outlives its plan.
			mSheepStateMachine.EndState();
		}

		if( mCurrentPlan != null )
		{
		    mCurrentPlan.DestroyPlan();
			Destroy( mCurrentPlan );
			mCurrentPlan = null;
		}
	}

	public Plan GetCurrentPlan()
	{
		return mCurrentPlan;
	}

	public void StartNewPlanWithState( Type stateType, TargetedItem<Item> target = null )
	{
		StopCurrentPlan();

		// Wraps a single state type as a plan, optionally with a target.
		PlanSingleState ps = gameObject.AddComponent<PlanSingleState>();
		ps.stateType = stateType;
		ps.targetedItem = target;
		mCurrentPlan = ps;
		mCurrentPlan.OnPlanSucceded += OnCurrentPlanSucceded;
		mCurrentPlan.OnPlanFailed += OnCurrentPlanFailed;
	}

	public T StartNewPlan<T>( bool fromGuessIntention = false ) where T : Plan
	{
		return StartNewPlan(typeof(T), fromGuessIntention) as T;
	}
	
	public Plan StartNewPlan( Type planType = null, bool fromGuessIntention = false )
	{
		StopCurrentPlan();

		Plan plan = (Plan)gameObject.AddComponent(planType);
        mCurrentPlan = plan;
		mCurrentPlan.fromGuessIntention = fromGuessIntention;
		// AddComponent has already run Awake, but ExecutePlan waits for Start, so these callbacks
		// are in place before the plan can report anything.
		mCurrentPlan.OnPlanSucceded += OnCurrentPlanSucceded;
		mCurrentPlan.OnPlanFailed += OnCurrentPlanFailed;

		return plan;
	}

	public bool StartNewInteractionPlan<T, C>(PlanController other = null, bool fromGuessIntention = false) where T : PlanInteraction where C : InteractionConnector, new()
	{
		StopCurrentPlan();

		if( other == null )
		{
			// Takes the nearest available sheep within 3 units, because the result is sorted by
			// distance.
			PlanController[] availablePlanner = FindAvailableController( 3, transform.position );
			if( availablePlanner != null && availablePlanner.Length > 0 )
				other = availablePlanner[0];
		}

		if( other != null )
		{
			// Both plans exist before Init because Init sets their connector fields and reads
			// their positions; starting planB also stops the partner's current plan.
			PlanInteraction planA = (PlanInteraction)StartNewPlan<T>(fromGuessIntention);
			PlanInteraction planB = (PlanInteraction)other.StartNewPlan<T>(fromGuessIntention);
			C connector = new C();
			connector.Init( planA, planB );

			return true;
		}
		else
		{
			// With no partner, the current plan is already stopped, so the sheep is forced idle
			// and false is returned.
			mSheepStateMachine.ForceState( gameObject.AddComponent<StateIdle>() );

			return false;
		}
	}

	public bool StartNewInteractionPlan<T, C>( Func<PlanController, bool> condition, PlanController other = null, bool fromGuessIntention = false ) where T : PlanInteraction where C : InteractionConnector, new()
	{
		StopCurrentPlan();

		if( other == null )
		{
			// Same flow as the overload above, but the search covers 10 units and every candidate
			// must pass condition.
			PlanController[] availablePlanner = FindAvailableController( 10, transform.position, condition );
			if( availablePlanner != null && availablePlanner.Length > 0 )
				other = availablePlanner[0];
		}

		if( other != null )
		{
			PlanInteraction planA = (PlanInteraction)StartNewPlan<T>( fromGuessIntention );
			PlanInteraction planB = (PlanInteraction)other.StartNewPlan<T>( fromGuessIntention );
			C connector = new C();
			connector.Init( planA, planB );

			return true;
		}
		else
		{
			mSheepStateMachine.ForceState( gameObject.AddComponent<StateIdle>() );

			return false;
		}
	}

	public void StartGuessIntention( TargetedItem<Item> planTarget = null )
	{
		// A given target always wins. Otherwise happy star and wool growth are tried only when
		// attentionValue is null or not important.
		if( planTarget != null )
		{
			Plan plan = StartNewPlan<PlanGuessIntention>( true );
			plan.targetedItem = planTarget;
		}
		else if ((mSheep.attentionValue == null || !mSheep.attentionValue.IsImportant()) && CheckHappyStar())
        {
            return;
        }
		else if ((mSheep.attentionValue == null || !mSheep.attentionValue.IsImportant()) && CheckWoolGrowth())
        {
            return;
        }
        else
        {
			TargetedItem<Item> targetItem = Item.FindClosest<Item>( 3, transform.position, this );
			PlanController other = null;
			PlanController[] availablePlanner = FindAvailableController( 3, transform.position );
			if( availablePlanner != null && availablePlanner.Length > 0 )
				other = availablePlanner[0];

			// float.MaxValue marks a missing candidate. The comparison below is strict, so a tie
			// goes to the sheep: item and sheep both 2 units away starts an interaction.
			float targetDistSqr = (targetItem != null && targetItem.targetObject != null) ? ( targetItem.targetObject.transform.position - transform.position ).sqrMagnitude : float.MaxValue;
			float plannerDistSqr = ( other != null ) ? ( other.transform.position - transform.position ).sqrMagnitude : float.MaxValue;

			if( ( targetItem == null || targetItem.targetObject == null ) && ( other == null ) )
			{
				WaitSomeTime();
				mSheepStateMachine.ForceState( gameObject.AddComponent<StateIdle>() );
			}
			else if( targetDistSqr < plannerDistSqr )
			{
				Plan plan = StartNewPlan<PlanGuessIntention>( true );
				plan.targetedItem = targetItem;
			}
			else
			{
				// Love needs both sheep below LIMIT_LOW love and opposite genders; otherwise the
				// two sheep talk.
				if( CheckLoveValue( other ) && CheckLoveValue( this ) && CheckGender( other, mSheep.gender ) )
				{
					StartNewInteractionPlan<PlanMakeLove, MakeLoveConnector>( other, true );
				}
				else
				{
					StartNewInteractionPlan<PlanTalkToSheep, TalkToSheepConnector>( other, true );
				}
			}
		}
	}

	public void InterruptPlan( TargetedItem<Item> newTarget )
	{
		if( newTarget == null )
			return;
		// Keeps the current guess plan when it already heads for the same object.
		if( mCurrentPlan != null && mCurrentPlan is PlanGuessIntention && mCurrentPlan.targetedItem.targetObject != null && mCurrentPlan.targetedItem.targetObject == newTarget.targetObject )
			return;		// Do nothing if we already follow the right target

		StopCurrentPlan();

		StartGuessIntention( newTarget );
	}

    public void RemovePausedPlan()
    {
        if(mPausedPlan!=null)
        {
		    mPausedPlan.DestroyPlan();
            Destroy(mPausedPlan);
            mPausedPlan = null;
        }
    }

	public void InterruptPlan( System.Type newPlan )
	{
		if( newPlan == null )
			return;

		StopCurrentPlan();

		StartNewPlanWithState( newPlan );
	}

	public bool IsAvailable()
	{
		ISheepState currentState = mSheepStateMachine.GetCurrentState();

		// Same abort test as Update, plus no paused plan; other sheep use this to pick partners.
		if( mPausedPlan == null &&( currentState == null || ( currentState != null && currentState.CanBeAborted( ISheepState.AbortType.kAbortByState ) ) ) )
		{
			return true;
		}

		return false;
	}

	public PlanController[] FindAvailableController( float radius, Vector3 startingPoint )
	{
		return FindAvailableController( radius, startingPoint, null );
	}

	/// <summary>
	/// Builds the list with insertion sort by squared distance, excluding this controller. Equal
	/// distances keep the flock list order. An empty array, not null, means no match.
	/// </summary>
	public PlanController[] FindAvailableController( float radius, Vector3 startingPoint, Func<PlanController, bool> condition)
	{
		List<Helper.ObjectWithSqrDistance<PlanController>> list = new List<Helper.ObjectWithSqrDistance<PlanController>>();

		List<FlockSheep> mSheeps = GlobalGameObjects.FlockManager.mSheeps;
		for( int i = 0; i < mSheeps.Count; ++i )
		{
			float sqrDist = ( mSheeps[i].transform.position - startingPoint ).sqrMagnitude;
			if( sqrDist < radius * radius )
			{
				PlanController pc = mSheeps[i].GetComponent<PlanController>();
				if( pc != null && pc != this && pc.IsAvailable() )
				{
					if( condition == null || condition(pc) )
					{
						bool inserted = false;
						for( int j = 0; j < list.Count && !inserted; j++ )
						{
							if( sqrDist < list[j].distSqr )
							{
								list.Insert( j, new Helper.ObjectWithSqrDistance<PlanController>( sqrDist, pc ) );
								inserted = true;
							}
						}
						if( !inserted )
						{
							list.Add( new Helper.ObjectWithSqrDistance<PlanController>( sqrDist, pc ) );
						}
					}
				}
			}

		}

		PlanController[] arr = new PlanController[list.Count];
		for( int i = 0; i < list.Count; i++ )
		{
			arr[i] = list[i].obj;
		}
		return arr;
	}

	public bool CheckLoveValue(PlanController pc)
	{
		return pc.mSheep.love.value < SheepValue.LIMIT_LOW;
	}

	public bool CheckGender(PlanController pc, FlockSheep.SheepGender gender)
	{
		// True when the two genders differ.
		return !(pc.mSheep.gender == gender);
	}

	public void forceHappyStar()
	{
		// A zero timer lets the next CheckHappyStar pass its timer test.
		mHappyStarSpawnTimer = 0;
		if( mSheep != null )
			mSheep.mood = 100f;
	}

	//
	// IPoolable methods

    public void OnActivated() { }

	public void OnDeactivated() 
	{
		// Stops only the current plan; mPausedPlan is left as it is.
		StopCurrentPlan();
	}

	public void OnCreated() 
	{
		// Update, DecideNewPlan and the IItemUser methods depend on these cached components.
		mSheepStateMachine = GetComponent<SheepStateMachine>();
		mSheepMover = GetComponent<SheepMover>();
		mSheep = GetComponent<FlockSheep>();
		mAnimController = GetComponent<BaseAnimationController>();
        mInputHandler = GetComponent<InputHandler>();
		searchRadius = PlanController.MIN_SEARCH_RADIUS;

		WaitSomeTime();
	}

	public int GetPoolPriority()
	{
		return 1;
	}

	//
	// IItemUser methods
	public Vector3 GetPosition()
	{
		return this.transform.position;
	}
	public Vector3 GetOffset(Item item)
	{
		return item.GetOffset(mAnimController.isBaby);
	}
	public Vector3 GetSize()
	{
		return mInputHandler.colliderSize;
	}

}
