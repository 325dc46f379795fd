/*
 * Defines the base component every sheep behaviour state derives from, plus a generic variant that
 * attaches environment-specific extensions. The state machine calls InitializeState to cache
 * sibling components, then StartState, which runs BeginState once and then SetEnergyFactor;
 * StopState runs EndState once, and only after a start. Subclasses report outcomes through the
 * success and failure delegates and answer capability queries such as CanBeAborted or
 * CanBeFlashed. The base also picks random head animations from the sheep's needs, mood and
 * condition; a subclass calling UpdateHeadAnimation every frame counts down mHeadAnimationTime and
 * plays a new pick when it expires, using separate adult and baby selection chains.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

[AddComponentMenu("")]
public abstract class ISheepState : MonoBehaviour
{
    /// <summary>
    /// Seconds left before UpdateHeadAnimation picks another head animation; set by
    /// GetHeadAnimation or GetBabyHeadAnimation and read back through GetHeadAnimationTime.
    /// </summary>
    protected float                  mHeadAnimationTime = 0f;

    /// <summary>
    /// Sibling components cached by InitializeState; they stay null until it runs, so StartState
    /// and the head animation helpers depend on it having been called first.
    /// </summary>
    protected SheepStateMachine      mSheepStateMachine;
    protected BaseAnimationController mSheepAnimationController;
    protected SheepEventController   mSheepEventController;
    protected FlockSheep             mFlockSheep;

	/// <summary>
	/// mStarted is never cleared, so a component instance can be started only once, and mEnded
	/// keeps EndState from running twice.
	/// </summary>
	protected bool                   mStarted = false;
    protected bool                   mEnded = false;
    protected float                  mWalkSpeed = 1f;
	/// <summary>
	/// Reasons a caller can pass to CanBeAborted; overrides refuse some of them, while the base
	/// accepts every one.
	/// </summary>
	public enum AbortType
	{
		kAbortByState,
		kAbortByInput,
		kAbortForced,
		kAbortByShopItem
	};

    public delegate void OnStateSuccess();
    public delegate void OnStateFailure();
    
    /// <summary>
    /// Invoked by subclasses from EndState to report whether the state finished normally or was cut
    /// short; either may be null, so callers check before invoking.
    /// </summary>
    public OnStateSuccess OnStateSucceded;
    public OnStateFailure OnStateFailed;
    
    /// <summary>
    /// Must run before StartState; it only finds components on the same GameObject as the state.
    /// </summary>
    public virtual void InitializeState()
    {
        mSheepStateMachine = GetComponent<SheepStateMachine>();
        mSheepAnimationController = GetComponent<BaseAnimationController>();
        mSheepEventController = GetComponent<SheepEventController>();
        mFlockSheep = GetComponent<FlockSheep>();
    }
    
    protected virtual void BeginState(ISheepState previousState) { }
    protected virtual void EndState(ISheepState nextState) { }
    
    /// <summary>
    /// Repeat calls are ignored. SetEnergyFactor runs after BeginState, so an override applies its
    /// factor once the state has set itself up.
    /// </summary>
    public void StartState(ISheepState previousState)
    {
        if (mStarted)
        {
            return;
        }
        
        mStarted = true;
        mEnded = false;
        BeginState(previousState);
		SetEnergyFactor ();
    }
	
	/// <summary>
	/// The default puts the energy factor back to 1 on each start; states that need another factor
	/// override this.
	/// </summary>
	protected virtual void SetEnergyFactor()
	{
		mFlockSheep.energyFactor = 1;
	}
    
    /// <summary>
    /// Does nothing if the state never started or has already stopped, so the state machine can
    /// call it on any previous state without repeating EndState side effects such as callbacks.
    /// </summary>
    public void StopState(ISheepState nextState)
    {
        if (!mStarted || mEnded)
        {
            return;
        }
        
        mEnded = true;
        EndState(nextState);
    }
    
    public virtual float GetWalkSpeed()
    {
        return mWalkSpeed;
    }
    
    public virtual void SetWalkSpeed(float speed)
    {
        mWalkSpeed = speed;
    }

	public virtual bool CanBeAborted(AbortType abortType)
	{
		return true;
	}

    public virtual bool AllowThoughtBubble()
    {
        return true;
    }

    public virtual bool CanBeFlashed()
    {
        return true;
    }
    public virtual bool CanBeCrashed()
    {
        return true;
    }

    public virtual bool BounceOffTrampoline()
    {
        return true;
    }

    /// <summary>
    /// Searches children including inactive ones and returns null unless exactly one component of
    /// type T exists, so an ambiguous match gives null just like a missing one.
    /// </summary>
    protected GameObject GetSheepPart<T>() where T: MonoBehaviour
    {
        T[] components = GetComponentsInChildren<T>(true);
        if (components.Length != 1)
        {
            return null;
        }
        
        T component = components[0];
        return component.gameObject;
    }

    /// <summary>
    /// Returns true as soon as a passed reference compares equal to null, which in Unity also
    /// covers a destroyed object, letting callers stop when something they depend on is gone;
    /// otherwise it reports whether StopState has run. With no arguments it behaves like the
    /// parameterless overload.
    /// </summary>
    protected bool HasEnded(params MonoBehaviour[] references)
    {
        if (references.Length > 0)
        {
            foreach (MonoBehaviour reference in references)
            {
                if (reference == null)
                {
                    return true;
                }
                else if (references == null)
                {
                    return true;
                }
            }
        }

        return mEnded;
    }

    protected bool HasEnded()
    {
        return mEnded;
    }

    /// <summary>
    /// Defaults to false; states opt in by overriding.
    /// </summary>
    public virtual bool SupportsSmoothFlip()
    {
        return false;
    }

    /// <summary>
    /// Unlike GetSheepPart, any number of matches is accepted; when none are found it logs and
    /// returns null, so callers must check for null rather than an empty array.
    /// </summary>
    protected GameObject[] GetSheepParts<T>() where T : MonoBehaviour
    {
        T[] components = GetComponentsInChildren<T>(true);
        if (components == null || components.Length == 0)
        {
            Extensions.Log(this, true, "Cannot find {0}", typeof(T).Name);
            return null;
        }

        GameObject[] result = new GameObject[components.Length];
        for (int i = 0; i < result.Length; ++i)
        {
            result[i] = components[i].gameObject;
        }
        return result;
    }

    /// <summary>
    /// Tries a need-driven pick first and falls back to a random idle pick; the countdown is the
    /// clip duration times the chosen length factor, minus 0.1 s. Example: a 2 s clip with factor 3
    /// sets the countdown to 5.9 s.
    /// </summary>
    protected AnimationData GetHeadAnimation()
    {
        AnimationData animationData = null;
        float length = 1f;

        List<FlockSheep.Needs> currentNeeds = mFlockSheep.GetNeedsByImportance(-50f);
        GetHeadAnimationByNeed(currentNeeds, ref animationData, ref length);
        if (animationData == null) GetHeadAnimationDefault(ref animationData, ref length);
        
        mHeadAnimationTime = mSheepAnimationController.GetAnimationDuration(animationData) * length;
        mHeadAnimationTime -= 0.1f;
        return animationData;
    }

    /// <summary>
    /// Walks the needs in the given order and stops at the first that yields an animation. The
    /// chance threshold starts at 0.4 and drops by 0.3 divided by the need count after each need,
    /// so with three needs the thresholds are 0.4, 0.3 and 0.2, and the last need keeps a threshold
    /// above 0.1. A fresh roll is drawn after each need; the energy and heat cases draw their own
    /// instead of using my_rand.
    /// </summary>
    protected void GetHeadAnimationByNeed(List<FlockSheep.Needs> currentNeeds, ref AnimationData targetAnimation, ref float timeModifier)
    {
        if (currentNeeds == null) return;
        if (currentNeeds.Count == 0) return;

        float my_rand = UnityEngine.Random.value;
        float need_rand = 0.4f;

        for (int i = 0; i < currentNeeds.Count && targetAnimation == null; ++i)
        {
			switch (currentNeeds[i])
			{
                case FlockSheep.Needs.kEat:
                    if (my_rand < need_rand)
                    {
                        targetAnimation = Animations.HeadHungrySmack;
                    }
                    break;
                
                case FlockSheep.Needs.kDrink:
                    if (my_rand < need_rand)
                    {
                        // Water above -70 picks the saliva variant; -70 or lower picks the tongue
                        // variant.
                        if (mFlockSheep.water.value > -70f)
                        {
                            targetAnimation = Animations.HeadThirstySaliva;
                        }
                        else
                        {
                            targetAnimation = Animations.HeadThirstyTongue;
                        }
                    }
                    break;

                case FlockSheep.Needs.kEnergy:
                    if (UnityEngine.Random.value < need_rand)
                    {
                        targetAnimation = Animations.HeadTiredBlinking;
                    }
                    break;

                case FlockSheep.Needs.kHeat:
                    if (UnityEngine.Random.value < need_rand)
                    {
                        targetAnimation = Animations.HeadFreezingDefault;
                        timeModifier = 3f;
                    }
                    break;

				// Unlike the other needs, love yields an animation on every roll: below 0.2
				// blinking, below 0.35 watching, below 0.5 snout, otherwise the long in-love pose
				// with factor 3, each in the variant matching the sheep's gender.
				case FlockSheep.Needs.kLove:
					if (my_rand < 0.2f)
					{
						targetAnimation = (mFlockSheep.gender == FlockSheep.SheepGender.Female) ? Animations.HeadInLoveBlinkingFemale : Animations.HeadInLoveBlinkingMale;
					}
					else if (my_rand < 0.35f)
					{
						targetAnimation = (mFlockSheep.gender == FlockSheep.SheepGender.Female) ? Animations.HeadInLoveWatchingFemale : Animations.HeadInLoveWatchingMale;
					}
					else if (my_rand < 0.5f)
					{
						targetAnimation = (mFlockSheep.gender == FlockSheep.SheepGender.Female) ? Animations.HeadInLoveSnoutFemale : Animations.HeadInLoveSnoutMale;
					}
					else
					{
						targetAnimation = (mFlockSheep.gender == FlockSheep.SheepGender.Female) ? Animations.HeadInLoveFemale : Animations.HeadInLoveMale;
                        timeModifier = 3f;
                    }

					break;
            }

            my_rand = UnityEngine.Random.value;
            need_rand -= 0.3f / currentNeeds.Count;
        }
        
        // Physical and mental states enforce the animation because they override need bahaviour
        if (targetAnimation == null)
        {
            // Sleepiness is checked before poison, so a sleepy poisoned sheep shows the tired
            // head.
            if (mFlockSheep.energy.isSleepy)
            {
                targetAnimation = Animations.HeadTiredDefault;
                timeModifier = 15f;
            }
            else if (mFlockSheep.poison.isPoisoned)
            {
                targetAnimation = Animations.HeadPoisonedDefault;
                timeModifier = 4f;
            }
            else
            {
                // When the play need is the only need present, nothing is set here, so the caller
                // falls back to the random idle pick.
                if (currentNeeds.Count == 1 && currentNeeds.Contains(mFlockSheep.playValue.need))
                {
                    return;
                }
                
                targetAnimation = Animations.HeadNeedDefault;
                timeModifier = 15f;
            }
        }
    }

    /// <summary>
    /// Example: a roll of 0.3 gives the watching-around head and keeps the caller's factor, while
    /// any roll of 0.5 or more gives the default head held for 30 clip lengths.
    /// </summary>
    protected void GetHeadAnimationDefault(ref AnimationData targetAnimation, ref float timeModifier)
    {
		float rand = UnityEngine.Random.value;
		if (rand < 0.2f)
		{
			targetAnimation = Animations.HeadBlinking;
		}
		else if (rand < 0.35f)
		{
			targetAnimation = Animations.HeadWatchingAround;
		}
        else if (rand < 0.5f)
		{
			targetAnimation = Animations.HeadWatchingDown;
		}
        else
        {
            targetAnimation = Animations.HeadDefault;
            timeModifier = 30f;
        }
    }
	
	// Baby
    protected AnimationData GetBabyHeadAnimation()
    {
        AnimationData animationData = null;
        float length = 1f;

        List<FlockSheep.Needs> currentNeeds = mFlockSheep.GetNeedsByImportance(-50f);
        GetBabyHeadAnimationByNeed(currentNeeds, ref animationData, ref length);
        if (animationData == null) GetBabyHeadAnimationByMood(ref animationData, ref length);
        if (animationData == null) GetBabyHeadAnimationDefault(ref animationData, ref length);
        
        mHeadAnimationTime = mSheepAnimationController.GetAnimationDuration(animationData) * length;
        mHeadAnimationTime -= 0.1f;
        return animationData;
    }

    /// <summary>
    /// Same threshold scheme as the adult version with baby clips; poison counts as a need here.
    /// </summary>
    protected void GetBabyHeadAnimationByNeed(List<FlockSheep.Needs> currentNeeds, ref AnimationData targetAnimation, ref float timeModifier)
    {
        if (currentNeeds == null) return;
        if (currentNeeds.Count == 0) return;

        float my_rand = UnityEngine.Random.value;
        float need_rand = 0.4f;

        for (int i = 0; i < currentNeeds.Count && targetAnimation == null; ++i)
        {
			switch (currentNeeds[i])
			{
                case FlockSheep.Needs.kEat:
                    if (my_rand < need_rand)
                    {
                        // Food above -70 picks the plain hungry head; -70 or lower picks the
                        // smacking one.
                        if (mFlockSheep.food.value > -70f)
                        {
                            targetAnimation = Animations.BabyHeadHungryDefault;
                        }
                        else
                        {
                            targetAnimation = Animations.BabyHeadHungrySmack;
                        }
                    }
                    break;

                
                case FlockSheep.Needs.kPoison:
                    if (my_rand < need_rand)
                    {
                        targetAnimation = Animations.BabyHeadPoisonedSniff;                                            
                    }
                    break;
                
                case FlockSheep.Needs.kDrink:
                    if (my_rand < need_rand)
                    {
                        targetAnimation = Animations.BabyHeadThirstyDefault;
                    }
                    break;

                case FlockSheep.Needs.kEnergy:
                    if (UnityEngine.Random.value < need_rand)
                    {
                        targetAnimation = Animations.BabyHeadTiredYawn;
                    }
                    break;

                case FlockSheep.Needs.kHeat:
                    // Heat animation does not exist for babies
                    break;
            }

            my_rand = UnityEngine.Random.value;
            need_rand -= 0.3f / currentNeeds.Count;
        }
        
        // Physical and mental states enforce the animation because they override need bahaviour
        if (targetAnimation == null)
        {
            // One fresh roll serves two checks: above 0.9 with mood under -50 the baby cries and
            // keeps the caller's factor; if the final branch is reached, the same roll below 0.2
            // picks blinking instead of the long need head.
            my_rand = UnityEngine.Random.value;
            if (my_rand > 0.9f && mFlockSheep.mood < -50f)
            {
                targetAnimation = Animations.BabyHeadCry;
            }
            else if (mFlockSheep.energy.isSleepy)
            {
                targetAnimation = Animations.BabyHeadTiredDefault;
                timeModifier = 15f;
            }
            else if (mFlockSheep.poison.isPoisoned)
            {
                targetAnimation = Animations.BabyHeadPoisoned;
                timeModifier = 4f;
            }
            else
            {
                if (currentNeeds.Count == 1 && currentNeeds.Contains(mFlockSheep.playValue.need))
                {
                    return;
                }
                
                if (my_rand < 0.2f)
                {
                    targetAnimation = Animations.BabyHeadNeedBlinking;
                }
                else
                {
                    targetAnimation = Animations.BabyHeadNeedDefault;
                    timeModifier = 15f;
                }
            }
        }
    }

    /// <summary>
    /// With mood under -50 there is a 30 percent chance of the angry snort; otherwise the target
    /// stays null and the default pick follows.
    /// </summary>
    protected void GetBabyHeadAnimationByMood(ref AnimationData targetAnimation, ref float timeModifier)
    {
        float rand = UnityEngine.Random.value;
        if (mFlockSheep.mood < -50f && rand < 0.3f)
        {
            targetAnimation = Animations.BabyHeadAngrySnort;
        }
    }

    /// <summary>
    /// Rolls under 0.1 blink, rolls from 0.1 to under 0.175 give BabyHeadBahShort, and the rest
    /// give the default head held for 100 clip lengths.
    /// </summary>
    protected void GetBabyHeadAnimationDefault(ref AnimationData targetAnimation, ref float timeModifier)
    {
		float rand = UnityEngine.Random.value;
        if (rand < 0.1f)
		{
			targetAnimation = Animations.BabyHeadBlinking;
		}
		else if (rand < 0.175f)
		{
			targetAnimation = Animations.BabyHeadBahShort;
		}
        else
        {
            targetAnimation = Animations.BabyHeadDefault;
            timeModifier = 100f;
        } 
    }
    
    /// <summary>
    /// Meant to be called every frame by a subclass: the countdown falls by the frame time and,
    /// once it reaches zero, an adult or baby pick is made depending on the controller and played.
    /// Without an animation controller the countdown keeps falling but nothing is played.
    /// </summary>
    protected void UpdateHeadAnimation()
    {
        mHeadAnimationTime -= Time.deltaTime;

        if (mHeadAnimationTime <= 0 && mSheepAnimationController != null)
        {
            AnimationData animationData;

            if (!mSheepAnimationController.isBaby)
            {
                animationData = GetHeadAnimation();
            }
            else
            {
                animationData = GetBabyHeadAnimation();
            }

            mSheepAnimationController.PlayHeadAnimation(animationData);
        }
    }
    
    public float GetHeadAnimationTime()
    {
        return mHeadAnimationTime;
    }
}

/// <summary>
/// At BeginState, looks up StateExtensionAttribute entries on the concrete state class and creates
/// the extension registered for the current environment; T is the concrete state type handed to
/// that extension.
/// </summary>
public abstract class ISheepStateExtendable<T> : ISheepState where T: ISheepState
{
    /// <summary>
    /// The extension in use, or null when no attribute matches the current environment; once
    /// created it is never cleared.
    /// </summary>
    protected StateExtension<T> mExtension;
    
    protected override void BeginState(ISheepState previousState)
    {
        // Inherited attributes count too. Entries are checked in the order returned and the first
        // matching environment wins; its type needs a parameterless constructor for Activator and
        // must derive from StateExtension<T>, or the cast throws.
        StateExtensionAttribute[] attributes = (StateExtensionAttribute[])GetType().GetCustomAttributes(typeof(StateExtensionAttribute), true);
        if (attributes != null && attributes.Length > 0)
        {
            Environments currentEnvironment = GlobalGameObjects.EnvironmentsManager.CurrentEnvironment;
            for (int i = 0; i < attributes.Length && mExtension == null; ++i)
            {
                if (attributes[i].environment == currentEnvironment)
                {
                    mExtension = (StateExtension<T>)System.Activator.CreateInstance(attributes[i].type);
                    // Init runs before BeginState so the extension already has its owning state;
                    // `this as T` gives null if the concrete class is not T.
                    mExtension.Init(this as T);
                    mExtension.BeginState();
                }
            }
        }
    }
    
    protected override void EndState(ISheepState nextState)
    {
        if (mExtension != null)
        {
            mExtension.EndState();
        }
    }
    
    /// <summary>
    /// Lets a subclass drive the extension from its own per-frame code; returns the extension's
    /// result, or false when there is none.
    /// </summary>
    protected bool UpdateExtension()
    {
        if (mExtension != null)
        {
            return mExtension.Update();
        }
        
        return false;
    }
}
