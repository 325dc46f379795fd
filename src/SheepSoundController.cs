/*
 * Plays a sheep's sounds through MasterAudio. The group name is picked from the sound type, the
 * sheep's mood and needs, its age, a randomly chosen voice and the current environment. PlaySound
 * throttles requests two ways: a per-type cooldown in a static table shared by every sheep, and a
 * block on repeating the last category while that sound is still playing. Sounds play on a carrier
 * transform that is not a child of the sheep, so a coroutine copies the sheep's position onto it
 * until the latest sound ends. OnCreated must run before any play call, because it fills the
 * table, finds sibling components and builds the carriers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DarkTonic.MasterAudio;
using UnityEngine;

public class SheepSoundController : MonoBehaviour, IPoolable 
{	
	/// <summary>
	/// GetNameForType maps each value to a MasterAudio group name. Vocal types get the per-sheep
	/// voice prefix and suffix.
	/// </summary>
	public enum SheepSoundType
	{
		// sounds
		kTypeVocalShort = 0,
		kTypeVocalLong,
		kLanded,
		kFlying,
		kJump,
		kSelected,
		kEating,
		kEatingFlower,
		kDrinking,
		kStartSleeping,
		kStopSleeping,
		kYawning,
		kSleeping,
		kGrow,
		kGrowBetween,
		kRollImpact,
		kRolling,
		kPullTailDefault,
		kPullTailShorten,
		kPullTailExtend,
		kSnapBackTail,
		kFlashed,
		kDying,
		kHurt,
		kLove,
		kWhistling,
		kCrying,
        kEatingItem,
        kDrinkingWater,
        kHappyStarGain,
        kSniff,
        kSneeze,
        kInjection,
        kSnort
	};

	/// <summary>
	/// Most types fall into kOthers. PlaySound refuses a sound whose category matches the last one
	/// played while that sound is still running.
	/// </summary>
	private enum SheepSoundCategory
	{
		kVocal = 0,
		kInputReaction,
		kIdleSounds,
		kOthers
	};


	private FlockSheep						mFlockSheep;

	private BaseAnimationController			mAnimController;

	// 3D sounds will need a parent to use MasterAudio
	private Transform 						mStoppableSound;
	private Transform 						mUnstoppableSound;

	/// <summary>
	/// At most one delayed sound is pending at a time; a new delayed request or any immediate
	/// PlaySound cancels it.
	/// </summary>
	private IEnumerator						mSoundDelayed;

	/// <summary>
	/// Both stay empty until SelectVoice runs, so vocal names built before then lack a voice prefix
	/// and number.
	/// </summary>
	private string mPrefix = string.Empty;
	private string mSuffix = string.Empty;

	public void PlaySoundDelayed(SheepSoundType type, float delay, string variation = "")
	{
		if (mSoundDelayed != null)
		{
			StopCoroutine(mSoundDelayed);
		}

		// Any earlier pending sound was cancelled above, so only the latest delayed request plays.
		mSoundDelayed = WaitAndPlaySound(type, delay, variation);
		StartCoroutine(mSoundDelayed);
	}

	private IEnumerator WaitAndPlaySound(SheepSoundType type, float delay, string variation)
	{
		yield return new WaitForSeconds(delay);

		PlaySound(type, variation);
		mSoundDelayed = null;
	}

    /// <summary>
    /// kSelected sits in kVocal but gets the longer 5 second gap, while other vocal types get 1
    /// second and idle sounds 5 seconds. Input reactions and kOthers fall to
    /// MIN_DELAY_BETWEEN_SOUNDS.
    /// </summary>
    private float GetSoundIntervalForSoundType(SheepSoundType s)
    {
        SheepSoundCategory category = GetCategoryForSoundType(s);

        switch (category)
        {
            case SheepSoundCategory.kVocal:
                if (s == SheepSoundType.kSelected)
                {
                    return MIN_DELAY_BETWEEN_VOCALS_SELECT;
                }
                else
                {
                    return MIN_DELAY_BETWEEN_VOCALS;
                }
            case SheepSoundCategory.kIdleSounds:
                return MIN_DELAY_BETWEEN_LESS_IMPORTANT_VOCALS;
            default:
                return MIN_DELAY_BETWEEN_SOUNDS;
        }
    }

	/// <summary>
	/// Never assigned, so it keeps the default 0. That leaves kInputReaction and kOthers types,
	/// kTypeVocalLong among them, with no per-type cooldown.
	/// </summary>
	private static float MIN_DELAY_BETWEEN_SOUNDS;

	// min interval between two vocal sounds
	private static float MIN_DELAY_BETWEEN_VOCALS = 1.0f;

	// min interval to hear the sheep betwen two consecutive press
	private static float MIN_DELAY_BETWEEN_VOCALS_SELECT = 5.0f;

	// min interval between sheep growls
	private static float MIN_DELAY_BETWEEN_LESS_IMPORTANT_VOCALS = 5.0f;

	/// <summary>
	/// Static, so the cooldown is shared across sheep: one sheep playing a type holds back every
	/// other sheep's sound of that type for the interval.
	/// </summary>
	private static Dictionary<SheepSoundType, float> sLastPlayTime;

	public void PlaySound(SheepSoundType type, string variation = "")
	{
		if (mSoundDelayed != null)
		{
			StopCoroutine(mSoundDelayed);
		}

		// Once OnCreated has filled the table every type is present, so the cooldown check below
		// applies to all types.
		bool playSound = sLastPlayTime.ContainsKey(type);

        SheepSoundCategory category = GetCategoryForSoundType(type);
        // Only the same category is blocked while mSoundStop lies ahead; sounds of other
        // categories may overlap the running one.
        if (mSoundStop > Time.time && mLastPlayedCategory == category)
		{
			return;
		}

		if (playSound)
		{
			// For example, kSelected last played at 10.0 and requested at 13.0 gives 3 < 5, so it
			// is skipped. At 15.5 it passes and the stored time becomes 15.5. A rejected request
			// leaves the stored time unchanged.
			if (Time.time - sLastPlayTime[type] < GetSoundIntervalForSoundType(type)) 
			{
				return;
			}
	
			sLastPlayTime[type] = Time.time;
		}

        // The category is recorded before playing, so the next request is compared against it.
        mLastPlayedCategory = category;
		PlaySoundAtTransform(GetNameForType(type), variation, mStoppableSound);
	}

	/// <summary>
	/// Vocal types pick angry when moodModified is below -50, else sad when the sheep has needs,
	/// else happy. For example, prefix "MaleVocals_", suffix "_02" and mood -60 give
	/// "MaleVocals_angry_short_02". Every declared enum value has a case, so the empty result is
	/// reached only for a value outside the enum.
	/// </summary>
	private string GetNameForType(SheepSoundType type)
	{
		switch(type)
		{
		case SheepSoundType.kTypeVocalShort:
			if (mFlockSheep.moodModified < -50f)
			{
				return mPrefix + "angry_short" + mSuffix;
			}
			else if (mFlockSheep.HasNeeds())
			{
				return mPrefix + "sad_short" + mSuffix;
			}
			return mPrefix + "happy_short" + mSuffix;
		case SheepSoundType.kTypeVocalLong:
			if (mFlockSheep.moodModified < -50f)
			{
				return mPrefix + "angry_long" + mSuffix;
			}
			else if (mFlockSheep.HasNeeds())
			{
				return mPrefix + "sad_long" + mSuffix;
			}
			return mPrefix + "happy_long" + mSuffix;
		case SheepSoundType.kFlying:
			return mPrefix + "flying" + mSuffix;
		case SheepSoundType.kLanded:
			// In the winter environment landing and rolling swap to snow variants.
			if(GlobalGameObjects.EnvironmentsManager.CurrentEnvironment == Environments.kWinter)
			{
				return "SnowLanding";
			}
			return "HitGround";
		case SheepSoundType.kJump:
			return mPrefix + "jumpShort" + mSuffix;
		case SheepSoundType.kSelected:
			return mPrefix + "selected" + mSuffix;
		case SheepSoundType.kDying:
			// kDying, kSleeping and the adult kInjection use the prefix without the suffix, so
			// they do not vary with the chosen voice number.
			return mPrefix + "death";
		case SheepSoundType.kHurt:
			return mPrefix + "hurt" + mSuffix;
            case SheepSoundType.kInjection:
                if( mAnimController.isBaby )
                {
                    return mPrefix + "hurt" + mSuffix;
                }
                else
                {
                    return mPrefix + "injection_scream";
                }
	    case SheepSoundType.kLove:
			return mPrefix + "love" + mSuffix;
		case SheepSoundType.kWhistling:
			return "SheepWhistling";
		case SheepSoundType.kCrying:
			return mPrefix + "crying" + mSuffix;
		case SheepSoundType.kYawning:
			if (mAnimController.isBaby)
			{
				return mPrefix + "yawning" + mSuffix;
			}
			return "AdultVocals_yawn";
		case SheepSoundType.kEating:
			if (mAnimController.isBaby)
			{
				return "BabyEating_Grass";
			}
			return "SheepEating_Grass";
		case SheepSoundType.kEatingFlower:
			return "SheepEating_Flower";
        case SheepSoundType.kEatingItem:
            return "ShopItemApple";
		case SheepSoundType.kDrinking:
			if (mAnimController.isBaby)
			{
				return "BabyDrinking";
			}
			else
			{
				return "SheepDrinking";
			}
        case SheepSoundType.kDrinkingWater:
            if (mAnimController.isBaby)
            {
                return "ShopItemWaterBucketBaby";
            }
            else
            {
                return "ShopItemWaterBucket";
            }
		case SheepSoundType.kStartSleeping:
			return "SheepStartSleeping";
		case SheepSoundType.kStopSleeping:
			return "SheepStopSleeping";
		case SheepSoundType.kSleeping:
			return mPrefix + "sleeping";
		case SheepSoundType.kGrow:
			return "SheepGrowing";
		case SheepSoundType.kGrowBetween:
			return "SheepGrowing_Between";
		case SheepSoundType.kRollImpact:
			return "SheepRollingImpact";
		case SheepSoundType.kRolling:

			if(GlobalGameObjects.EnvironmentsManager.CurrentEnvironment == Environments.kWinter)
			{
				return "RollingSnow";
			}
			return "SheepRolling";
		
		case SheepSoundType.kPullTailDefault:
			return "SheepPullTailDefault";
		case SheepSoundType.kPullTailShorten:
			return "SheepPullTailShorten";
		case SheepSoundType.kPullTailExtend:
			return "SheepPullTailExtend";
		case SheepSoundType.kSnapBackTail:
			return "SheepTailSnapBack";

		case SheepSoundType.kFlashed:
			return "SheepShocked";
		case SheepSoundType.kHappyStarGain:
			return "SheepHappyStarJump";
        case SheepSoundType.kSniff:
            return "SheepSniff";
        case SheepSoundType.kSneeze:
            return "SheepSneeze";
        case SheepSoundType.kSnort:
            return "SheepSnort";
		}

		return string.Empty;
	}

	// BASE
	void OnDestroy()
	{
		// The carriers live under the sound root rather than under the sheep, so they must be
		// destroyed explicitly or they outlive it.
		if (mStoppableSound != null)
		{
			Destroy(mStoppableSound.gameObject);
		}
		if (mUnstoppableSound != null)
		{
			Destroy(mUnstoppableSound.gameObject);
		}
	}

	/// <summary>
	/// Level time at which the latest-ending sound finishes. It only grows through Mathf.Max,
	/// except that StopSound resets it to now.
	/// </summary>
	private float mSoundStop;

	private void PlaySoundAtTransform(string soundGroup, string variation, Transform trans)
	{
        if (string.IsNullOrEmpty(variation))
        {
            // With no variation given, MasterAudio picks one, and its length is read from the
            // variation that actually played. A null result leaves mSoundStop unchanged.
            PlaySoundResult s1 = MasterAudio.PlaySound3DFollowTransform(soundGroup, trans, 1f, null, 0f, null);
            if (s1 != null)
            {
                // For example, at time 20.0 with a 1.5 second variation and mSoundStop at 21.0,
                // the value becomes max(21.5, 21.0) = 21.5.
                mSoundStop = Mathf.Max(Time.timeSinceLevelLoad + MasterAudio.GetVariationLength(soundGroup, s1.ActingVariation.name), mSoundStop);
            }
		}
		else
		{
			string v = variation;
			MasterAudio.PlaySound3DFollowTransform(soundGroup, trans, 1f, null, 0f, v);
			// With a named variation, its length extends mSoundStop without checking whether the
			// play call succeeded.
			mSoundStop = Mathf.Max(Time.timeSinceLevelLoad + MasterAudio.GetVariationLength(soundGroup, variation), mSoundStop);
		}

		// Only one follow coroutine runs at a time. A running one reads mTransformUpdateTime on
		// every loop, so extending it here keeps the existing coroutine alive longer.
		mTransformUpdateTime = Mathf.Max(mTransformUpdateTime, mSoundStop);
		if (mTransformUpdateAction == null)
		{
			mTransformUpdateAction = UpdateTransforms();
			StartCoroutine(mTransformUpdateAction);
		}
	}

	private IEnumerator mTransformUpdateAction;
	private float mTransformUpdateTime = 0f;
	/// <summary>
	/// Being a do-while, it moves both carriers at least once, then keeps copying the sheep's
	/// position each frame until mTransformUpdateTime passes.
	/// </summary>
	private IEnumerator UpdateTransforms()
	{
		do 
		{
			mStoppableSound.position = transform.position;
			mUnstoppableSound.position = transform.position;
			yield return null;
		} while (Time.timeSinceLevelLoad < mTransformUpdateTime);

		mTransformUpdateAction = null;
	}

	public void StopSound()
	{
		// Resetting mSoundStop to now makes IsPlayingSound false and lifts the category block.
		// mTransformUpdateTime is left as is, so the carriers keep following until the old end
		// time.
		MasterAudio.StopAllSoundsOfTransform(mStoppableSound.transform);
		mSoundStop = Time.timeSinceLevelLoad;
	}

	public void StopSound(SheepSoundType soundType)
	{
		// This stops only the group the type resolves to at call time. A vocal started under a
		// different mood or needs state resolves to another name and keeps playing.
		MasterAudio.StopSoundGroupOfTransform(mStoppableSound.transform, GetNameForType(soundType));
	}

	public bool IsPlayingSound()
	{
		return mSoundStop > Time.timeSinceLevelLoad;
	}

	private SheepSoundCategory mLastPlayedCategory;
	/// <summary>
	/// kTypeVocalLong is not listed here, so it falls into kOthers even though it is a vocal.
	/// </summary>
	private SheepSoundCategory GetCategoryForSoundType(SheepSoundType s)
	{
		switch (s)
		{
		case SheepSoundType.kTypeVocalShort:
		case SheepSoundType.kFlying:
		case SheepSoundType.kSelected:
			return SheepSoundCategory.kVocal;
		case SheepSoundType.kRollImpact:
		case SheepSoundType.kPullTailDefault:
		case SheepSoundType.kSnapBackTail:
			return SheepSoundCategory.kInputReaction;
		case SheepSoundType.kHurt:
		case SheepSoundType.kWhistling:
		case SheepSoundType.kCrying:
		case SheepSoundType.kYawning:
			return SheepSoundCategory.kIdleSounds;
		}

		return SheepSoundCategory.kOthers;
	}

	// IActivatable
	public void OnActivated()
	{
		SelectVoice();
	}

	/// <summary>
	/// The baby check comes before gender. Random.Range with ints excludes the upper bound, so
	/// babies get "_01" or "_02" and adults "_01" to "_03". A gender that is neither value leaves
	/// the prefix and suffix unchanged.
	/// </summary>
	public void SelectVoice()
	{
		if (mAnimController.isBaby)
		{
			mPrefix = "BabyVocals_";
			mSuffix = "_0" + UnityEngine.Random.Range(1, 3).ToString();
		}
		else if (mFlockSheep.gender == FlockSheep.SheepGender.Male)
		{
			mPrefix = "MaleVocals_";
			mSuffix = "_0" + UnityEngine.Random.Range(1, 4).ToString();
		}
		else if (mFlockSheep.gender == FlockSheep.SheepGender.Female)
		{
			mPrefix = "FemaleVocals_";
			mSuffix = "_0" + UnityEngine.Random.Range(1, 4).ToString();
		}
	}

	public void OnDeactivated()
	{
		// mTransformUpdateTime is kept, so the next PlaySoundAtTransform starts a fresh follow
		// coroutine.
		if(mTransformUpdateAction != null)
		{
			StopCoroutine(mTransformUpdateAction);
			mTransformUpdateAction = null;
		}
	}

	// IPoolable
	public void OnCreated()
	{
		// setup static stuff
		if (sLastPlayTime == null)
		{
			// The table is built once for all sheep, with every type at 0. Early in play a type
			// can still be held back: at Time.time 0.5, a 1 second vocal interval gives 0.5 < 1,
			// so the sound is skipped.
			sLastPlayTime = new Dictionary<SheepSoundType, float>();
			foreach(SheepSoundType type in Enum.GetValues(typeof(SheepSoundType)))
			{
				sLastPlayTime.Add(type, 0.0f);
			}
		}

		mFlockSheep = GetComponent<FlockSheep>();
		mAnimController = GetComponent<BaseAnimationController>();

		// The voice is re-rolled whenever the sheep's gender changes.
		mFlockSheep.OnGenderChanged += SelectVoice;

		// create immovable sound carriers
		GameObject stoppableSound = new GameObject(name + "_StoppableSound");
		// Both carriers are named after the sheep and parented under the shared sound root instead
		// of the sheep. UpdateTransforms and OnDestroy therefore handle their position and
		// lifetime.
		mStoppableSound = stoppableSound.transform;
		mStoppableSound.parent = Helper.GetSoundRoot();

		// oh well we wont need this but we need the correct name for the grouping stuff in the mixer..
		GameObject unstoppableSound = new GameObject(name + "_UnstoppableSound");
		mUnstoppableSound = unstoppableSound.transform;
		mUnstoppableSound.parent = Helper.GetSoundRoot();
	}

	public int GetPoolPriority()
	{
		return 1;
	}
}
