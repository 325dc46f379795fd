/*
 * Simulates one sheep's needs, mood, wool, health and lifetime each frame, and drives its need
 * thought bubble and its death. Awake gathers the need values into one array and backs up their
 * inspector settings; Start copies that backup into each value's default fields, sets tutorial
 * constraints, caches sibling components and registers the sheep with the flock manager.
 * LateUpdate then ages every value, folds their mood, health and wool effects together, and
 * applies day/night heat and energy drain. The lowest need may claim one of the flock manager's
 * attention slots, which shows a thought bubble until the need recovers. Pool callbacks reset the
 * sheep for reuse.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;

[RequireComponent(typeof(SheepEventController))]
[AddComponentMenu("CloudsAndSheep/Sheep/AI/Flock/FlockSheep")]
public class FlockSheep : MonoBehaviour, IResetable, IPoolable {
	/// <summary>
	/// Fired by the gender setter after each assignment, including a repeat of the same gender.
	/// </summary>
	public delegate void GenderChanged ();
	public GenderChanged OnGenderChanged;

	public const float WOOL_MIN = -15.0f;
	public const float WOOL_MAX = 15.0f;
	public const float BABY_TIME_UNTIL_GROW_UP = 300.0f;

	public const float MOOD_BONUS_FALLING = 10.0f;
	public const float MOOD_BONUS_ROLLING = 10.0f;
	public const float MOOD_BONUS_NEEDRESOLVED = 25.0f;

	public const float HEALTH_BONUS_NEEDRESOLVED = 15.0f;

	public CriticalSheepValue food;
	public CriticalSheepValue water;
	public HeatSheepValue heat;
	public PoisonSheepValue poison;
	public HealthSheepValue health;
	public SheepValue love;
	public EnergySheepValue energy;

	public PlaySheepValue playValue;

	public float wool;
	public int reviveCount;

	public float mood;

	[System.NonSerialized]
	public SheepValue attentionValue;
	private GameObject mSheepPartHead;

	/// <summary>
	/// When false, SheepValue.Update is told not to lower the values; toggled by
	/// StopDecreasingValues and StartDecreasingValues.
	/// </summary>
	protected bool decreaseValues = true;

	protected FlockManager mFlockManager;
	protected SheepEventController mSheepEventController;
	private SheepValue[] mSheepValues;
	private SheepValue[] mDefaultSheepValues;

	private ThoughtBubble mThoughtBubble;

	/// <summary>
	/// Current per-second mood gain for falling and rolling, kept in 0..MOOD_BONUS_*; drained while
	/// the event fires and refilled each frame by the recovery rates below.
	/// </summary>
	protected float moodBonusFalling = 10.0f;
	protected float moodBonusRolling = 10.0f;

	public float moodBonusReductionFalling = 1.0f;
	public float moodBonusReductionRolling = 1.0f;
	public float moodBonusRecoveryFalling = 0.1f;
	public float moodBonusRecoveryRolling = 0.1f;

	public float heatDecreaseAtNightPerSecond = 1.5f;
	public float energyDecreaseAtNightPerSecond = 0.5f;
	public float energyDecreaseAtDayPerSecond = 0.1f;
	public float energyFactor = 1.0f;

	SheepGender _gender;

	public bool isGenderSet;

	public enum SheepGender {
		Male,
		Female,
	}

	public float animationConsumeFactor;

	public enum Needs : int {
		kEat,
		kDrink,
		kLove,
		kHeat,
		kEnergy,
		kHealth,
		kPlay,
		kPoison,
        kWool
	}
	bool mThoughtBubbleProhibited;

	/// <summary>
	/// Reused buffer for GetNeedsByImportance, so each call clears it before filling.
	/// </summary>
	private List<Helper.SortingHelper> sortingHelper  = new List<Helper.SortingHelper>();
	public bool wasKilledByFlash;
	
	const float poisonBadMoodMaximum = 0;

	/// <summary>
	/// Caps positive mood at poisonBadMoodMaximum while health is important or the sheep is
	/// poisoned; negative mood passes through unchanged, so mood 40 reads as 0 when poisoned but
	/// -20 stays -20.
	/// </summary>
	public float moodModified {
		get {
			if(mood > 0) {
				if(health.IsImportant() || poison.isPoisoned) {
					return poisonBadMoodMaximum;
				}
			}
			return mood;
		}
	}

	protected SheepNameDisplay mSheepNameDisplay;

	protected WoolSizeController mWoolSizeController;

	public SheepGender gender {
		get {
			return _gender;
		}

		// Any assignment marks the gender as chosen, which OnActivated relies on when it picks a
		// new gender for a pooled sheep.
		set {
			isGenderSet = true;
			_gender = value;

			if(OnGenderChanged != null) {
				OnGenderChanged();
			}
		}
	}

	protected ModularInputHandler mInputHandler;

	public ModularInputHandler GetInputHandler() {
		return mInputHandler;
	}

	/// <summary>
	/// Reads as an empty string when no SheepNameDisplay is cached yet; the setter fetches the
	/// component itself so a name can be set before Start runs.
	/// </summary>
	public string Name {
		get {
			if(mSheepNameDisplay != null) {
				return mSheepNameDisplay.Name;
			}
			return string.Empty;
		}

		set {
			if(mSheepNameDisplay == null) {
				mSheepNameDisplay = GetComponent<SheepNameDisplay>();
			}
			
			mSheepNameDisplay.Name = value;
		}
	}

	/// <summary>
	/// Fetches the animation controller lazily because Start calls InitSheepValues, and through it
	/// ConstrainValues and IsBaby, before it caches mAnimationController.
	/// </summary>
	public bool IsBaby() {
		if(mAnimationController == null) {
			mAnimationController = GetComponent<BaseAnimationController>();
		}

		return mAnimationController.isBaby;
	}

	public bool IsLookingIntoCamera() {
		if(mAnimationController == null) {
			mAnimationController = GetComponent<BaseAnimationController>();
		}

		return mAnimationController.IsLookingIntoCamera();
	}

	/// <summary>
	/// The order of this array matters: LateUpdate starts its search for the most important need at
	/// index 0, so food wins ties against later values.
	/// </summary>
	void Awake() {
		if(mSheepValues == null) {
			// Populate sheep-values
			mSheepValues = new SheepValue[] {
				food,
				water,
				heat,
				health,
				love,
				energy,
				poison,
				playValue
			};

			// Give it needs - I know, this is bad.
			food.need = Needs.kEat;
			water.need = Needs.kDrink;
			heat.need = Needs.kHeat;
			health.need = Needs.kHealth;
			love.need = Needs.kLove;
			energy.need = Needs.kEnergy;
			poison.need = Needs.kPoison;
			playValue.need = Needs.kPlay;
		}

		// Snapshot of the serialized settings taken before anything changes them, so Start can
		// store them as each value's defaults.
		if(mDefaultSheepValues == null) {
			// Backup default-values
			mDefaultSheepValues = new SheepValue[mSheepValues.Length];

			for(int valueIndex = 0; valueIndex < mSheepValues.Length; valueIndex++) {
				mDefaultSheepValues[valueIndex] = new SheepValue();
				mDefaultSheepValues[valueIndex].speed = mSheepValues[valueIndex].speed;
				mDefaultSheepValues[valueIndex].moodChange = mSheepValues[valueIndex].moodChange;
				mDefaultSheepValues[valueIndex].healthChange = mSheepValues[valueIndex].healthChange;
				mDefaultSheepValues[valueIndex].valueChangeOverTime = mSheepValues[valueIndex].valueChangeOverTime;
				mDefaultSheepValues[valueIndex].valueChangeOverTimeTarget = mSheepValues[valueIndex].valueChangeOverTimeTarget;
				mDefaultSheepValues[valueIndex].woolChange = mSheepValues[valueIndex].woolChange;
				mDefaultSheepValues[valueIndex].value = mSheepValues[valueIndex].value;
			}
		}
	}

	/// <summary>
	/// Runs once per component: after copying the backup into the default* fields it drops the
	/// backup, so later calls only reapply the tutorial constraints.
	/// </summary>
	void InitSheepValues() {
		if(mDefaultSheepValues != null) {
			for(int valueIndex = 0; valueIndex < mSheepValues.Length; valueIndex++) {
				mSheepValues[valueIndex].defaultSpeed = mDefaultSheepValues[valueIndex].speed;
				mSheepValues[valueIndex].defaultMoodChange = mDefaultSheepValues[valueIndex].moodChange;
				mSheepValues[valueIndex].defaultHealthChange = mDefaultSheepValues[valueIndex].healthChange;
				mSheepValues[valueIndex].defaultValueChangeOverTime = mDefaultSheepValues[valueIndex].valueChangeOverTime;
				mSheepValues[valueIndex].defaultValueChangeOverTimeTarget = mDefaultSheepValues[valueIndex].valueChangeOverTimeTarget;
				mSheepValues[valueIndex].defaultWoolChange = mDefaultSheepValues[valueIndex].woolChange;
				mSheepValues[valueIndex].defaultValue = mDefaultSheepValues[valueIndex].value;
			}

			mDefaultSheepValues = null;
		}
		ConstrainValues();
		
	}

	/// <summary>
	/// Later assignments override earlier ones: every value is first constrained until the
	/// split-clouds tutorial is done, then energy and heat follow the tree tutorial, and health and
	/// love follow the heart and flower tutorials, or stay constrained for a baby.
	/// </summary>
	public void ConstrainValues() {
		bool isTtorialLoveFinished = TutorialSystem.GetInstance().IsTutorialFinished<TutorialSplitClouds>();
		for(int valueIndex = 0; valueIndex < mSheepValues.Length; valueIndex++) {
			mSheepValues[valueIndex].constrainValue = !isTtorialLoveFinished;
		}

		bool isTtorialEnergyFinished = TutorialSystem.GetInstance().IsTutorialFinished<TutorialTree>();
		energy.constrainValue = !isTtorialEnergyFinished;
		heat.constrainValue = !isTtorialEnergyFinished;

		if(IsBaby()) {
			health.constrainValue = true;
			love.constrainValue = true;
		} else {
			health.constrainValue = !TutorialSystem.GetInstance().IsTutorialFinished<TutorialHeart>();
			love.constrainValue = !TutorialSystem.GetInstance().IsTutorialFinished<TutorialPlantFlowers>();
		}
	}

	/// <summary>
	/// InitSheepValues must run before the OnSheepRolling and OnSheepFalling handlers are hooked up
	/// and before the sheep is registered, so the values already carry their defaults and
	/// constraints.
	/// </summary>
	void Start() {
		InitSheepValues();


		mFlockManager = GlobalGameObjects.FlockManager;
		mSheepEventController = GetComponent<SheepEventController>();
		mSheepNameDisplay = GetComponent<SheepNameDisplay>();
		mWoolSizeController = GetComponent<WoolSizeController>();
		mInputHandler = GetComponent<ModularInputHandler>();
		mStateMachine = GetComponent<SheepStateMachine>();
		mAnimationController = GetComponent<BaseAnimationController>();

		mSheepEventController.OnSheepRolling += OnSheepRolling;
		mSheepEventController.OnSheepFalling += OnSheepFalling;

		mFlockManager.RegisterSheep(this);

		mSheepPartHead = GetComponentInChildren<SheepPartHead>().gameObject;
	}

	public WoolSizeController.WoolSize GetWoolSize() {
		return mWoolSizeController.GetWoolSize();
	}

	protected SheepStateMachine mStateMachine;
	protected BaseAnimationController mAnimationController;
	private float mThoughtBubbleTimer;
	private bool mThoughtBubbleAllowed;

	/// <summary>
	/// True when any critical value (food or water) is in a state other than Satisfied or Normal;
	/// rolling and falling then give no mood.
	/// </summary>
	bool IsSheepTroubled() {
		return mSheepValues.Any(x => x is CriticalSheepValue && (
			(x as CriticalSheepValue).state != SheepValue.State.Satisfied &&
			(x as CriticalSheepValue).state != SheepValue.State.Normal));
	}

	/// <summary>
	/// Called each frame while rolling; with reduction 1/s and recovery 0.1/s the bonus drops net
	/// 0.9/s, so it reaches 0 after about 11 seconds of rolling.
	/// </summary>
	void OnSheepRolling() {
		if(!IsSheepTroubled()) {
			mood += moodBonusRolling * Time.deltaTime;

			moodBonusRolling -= moodBonusReductionRolling * Time.deltaTime;
			moodBonusRolling = Mathf.Clamp(moodBonusRolling, 0, MOOD_BONUS_ROLLING);
		}
	}

	void OnSheepFalling() {
		if(!IsSheepTroubled()) {
			mood += moodBonusFalling * Time.deltaTime;

			moodBonusFalling -= moodBonusReductionFalling * Time.deltaTime;
			moodBonusFalling = Mathf.Clamp(moodBonusFalling, 0, MOOD_BONUS_FALLING);
		}
	}

	/// <summary>
	/// Frees any attention slot still held so the flock manager does not keep a slot for a
	/// destroyed sheep.
	/// </summary>
	void OnDestroy() {
		StringBuilder logger = new StringBuilder(name + " got destroyed:");

		if(mSheepValues != null && mSheepValues.Length > 0) {
			foreach (SheepValue sheepValue in mSheepValues) {
				logger.Append("\n" + sheepValue.ToString());

				if(sheepValue.hasAttentionSlot) {
					ReleaseAttentionSlot(sheepValue);
				}
			}
		}
	}

	/// <summary>
	/// Stops the pool from saving this sheep and subtracts its counted lifetime from the age
	/// statistics under its name.
	/// </summary>
	public void OnSheepDied() {
		SaveGameObjectPool sgop = gameObject.GetComponent<SaveGameObjectPool>();

		if(sgop != null) {
			sgop.save = false;
		}

		mFlockManager.SheepDied(this);
		GlobalGameObjects.StatisticsManager.UpdateSheepAge(Name, -statisticsLifeTime);
	}

	void LateUpdate() {
		// Scales tutorial drain and night cold by player level: level 4 gives 4*0.05+0.6 = 0.8,
		// and level 8 or above caps at 1.0.
		float moodFactor = Mathf.Min(1.0f, (float)GlobalGameObjects.PlayerStats.Level * 0.05f + 0.6f);

		float positiveMoodChange = 0.0f;
		float negativeMoodChange = 0.0f;

		float positiveHealthChange = 0.0f;
		float negativeHealthChange = 0.0f;

		float negativeHealthChange3 = 0.0f;

		float woolChange = 0.0f;

		SheepValue mostImportantValue = mSheepValues[0];

		float attentionValueModifier = 1.0f;

		// While this sheep has an attentionValue the other values should
		// decrease a bit slower.
		if(attentionValue != null) {
			attentionValueModifier = 0.5f;
		}

		// Loop through all values
		for (int valueIndex = 0; valueIndex < mSheepValues.Length; valueIndex++) {
			SheepValue sheepValue = mSheepValues[valueIndex];

			bool valueIncreased = sheepValue.value > sheepValue.valueInLastFrame;

			sheepValue.valueInLastFrame = sheepValue.value;

			float moodChange = sheepValue.moodChange;

			if(moodChange > 0.0f) {
				positiveMoodChange += moodChange;
			} else {
				if(!valueIncreased) {
					negativeMoodChange += moodChange;
				}
			}

			if(sheepValue.healthChange > 0) {
				positiveHealthChange += sheepValue.healthChange;
			} else if(!valueIncreased || sheepValue.valueChangeOverTime > 0) {
				if(sheepValue.healthChange < negativeHealthChange) {
					negativeHealthChange3 = negativeHealthChange;
					negativeHealthChange = sheepValue.healthChange;
				} else if(sheepValue.healthChange < negativeHealthChange3) {
					negativeHealthChange3 = sheepValue.healthChange;
				}
			}

			if(sheepValue.woolChange > 0 || !valueIncreased) {
				woolChange += sheepValue.woolChange;
			}


			float valueChangeFactor = 1.0f;
			float reduceValueLossDuringTutorial = sheepValue.ReduceValueLossDuringTutorial();
			if(reduceValueLossDuringTutorial > 0 && sheepValue.valueChangeOverTime < 0) {
				// Lowers tutorial drain toward the mood factor; reduction 0.5 with moodFactor 0.8
				// gives 1 - 0.5 + 0.4 = 0.9 of the normal loss.
				valueChangeFactor = 1.0f - reduceValueLossDuringTutorial + (reduceValueLossDuringTutorial*moodFactor);
			}

			if(sheepValue.hasAttentionSlot) {
				// I don't want the sheep to suffer to much, while it does something it likes.
				sheepValue.Update (Time.deltaTime * valueChangeFactor, decreaseValues);
			} else {
				sheepValue.Update (Time.deltaTime * valueChangeFactor * attentionValueModifier, decreaseValues);
				// While a critical need holds attention, the other values except health are held
				// within -60..100 so they cannot sink further during that time.
				if(attentionValue != null && attentionValue is CriticalSheepValue && sheepValue != health) {
					sheepValue.value = Mathf.Clamp(sheepValue.value, -60.0f, 100.0f);
				}
			}

			if(!valueIncreased) {
				// A falling value replaces the current pick if it is lower, or if it is critical,
				// below LIMIT_LOW, and the current pick is not critical, so food or water can
				// outrank a lower non-critical need.
				if (sheepValue.value < mostImportantValue.value || (sheepValue is CriticalSheepValue && !(mostImportantValue is CriticalSheepValue) && sheepValue.value < SheepValue.LIMIT_LOW)) {
					mostImportantValue = sheepValue;
				}
			} 
			
			if(sheepValue.hasAttentionSlot) {
				if (sheepValue.value >= SheepValue.LIMIT_LOW) {
					ReleaseAttentionSlot(attentionValue);
				}
			}
		}

		// See if mood ist getting less
		if(negativeMoodChange == positiveMoodChange) {
			if(mood > 0) {
				mood -= Mathf.Clamp(0.1f * Time.deltaTime, 0, mood);
			} else {
				mood += Mathf.Clamp(0.1f * Time.deltaTime, 0, -mood);
			}
		}

		// Change it
		if(negativeMoodChange < 0) {
			mood += negativeMoodChange * Time.deltaTime;
		} else if(positiveMoodChange > 0) {
			if(mood > 0) {
				positiveMoodChange *= 0.5f;
			}

			mood += positiveMoodChange * Time.deltaTime;
		}

		mood = Mathf.Clamp(mood, -100, 100);

		WoolSizeController.WoolSize ws = mWoolSizeController.GetWoolSize();
		wool += woolChange * Time.deltaTime;
		// A fully grown fleece stops wool accumulation by resetting the counter to zero each
		// frame.
		if(ws == WoolSizeController.WoolSize.kSizeMaximum) {
			wool = 0;
		}

		// Some constraints
		if(wool < WOOL_MIN) {
			wool = WOOL_MIN;
		}

		// Sheep can only get influenced by health changes, when all values are ok
		positiveHealthChange += negativeHealthChange + negativeHealthChange3;

		health.value += positiveHealthChange * Time.deltaTime;

		// Blood cure needs (only when poisoned)
		if(positiveHealthChange > 0 && poison.value < 0) {
			poison.value += positiveHealthChange * Time.deltaTime;
		}

        // Sheep slowly recovers until needs alarm is off
	    if (positiveHealthChange == 0 && health.value < SheepValue.LIMIT_LOW) {
	        health.value += 0.5f * Time.deltaTime;
	    }

		float heatChange = 0.0f;
		int woolSizeIndex = (int)ws;
		// Thicker wool adds warmth from the per-size table; the night cooling is then lerped to
		// zero as dayTimeValue goes to 1. For example 1.5 * 0.8 with a hat (0.9) gives 1.08 per
		// second at night.
		heatChange += HeatSheepValue.heatByWoolsize[woolSizeIndex];

		float hatFactor = 1.0f;
		if(mAnimationController.GetHatType() != BaseAnimationController.HatType.kNone) {
			hatFactor = 0.9f;
		}
		heatChange -= Mathf.Lerp(heatDecreaseAtNightPerSecond * moodFactor * hatFactor, 0, DayController.dayTimeValue);

		heat.value += heatChange * Time.deltaTime;

		float energyChange = 0.0f;
		energyChange -= Mathf.Lerp(energyDecreaseAtNightPerSecond, energyDecreaseAtDayPerSecond, DayController.dayTimeValue);

		if(IsBaby()) {
			energyChange *= 1.25f;
		}

		energy.value += energyFactor * energyChange * Time.deltaTime;

        // Love decays toward zero at 0.25 per second from either side, and stops once within one
        // frame's step so it does not overshoot.
        float decreaseLoveToNothing = Time.deltaTime * 0.25f;
	    if (Mathf.Abs(love.value) > decreaseLoveToNothing && decreaseLoveToNothing > 0)
	    {
	        love.value -= Mathf.Sign(love.value)*decreaseLoveToNothing;
	    }


		// Do not request another slot, if attention slot is busy or below alarm,
		// unless it is even worse than the current one
		if(!mThoughtBubbleProhibited && mostImportantValue.value < SheepValue.LIMIT_LOW && !mostImportantValue.hasAttentionSlot) {
			// A free sheep asks for a slot for its worst need below LIMIT_LOW; one already holding
			// a slot asks again only when the new need is below LIMIT_VERY_LOW.
			if(attentionValue == null || mostImportantValue.value < SheepValue.LIMIT_VERY_LOW) {
				RequestAttentionSlot(mostImportantValue);
			}
		}

		moodBonusFalling += moodBonusRecoveryFalling * Time.deltaTime;
		moodBonusFalling = Mathf.Clamp(moodBonusFalling, 0, MOOD_BONUS_FALLING);

		moodBonusRolling += moodBonusRecoveryRolling * Time.deltaTime;
		moodBonusRolling = Mathf.Clamp(moodBonusRolling, 0, MOOD_BONUS_ROLLING);

		mLifeTime += Time.deltaTime;
		// Statistics age counts only frames where the day clock advanced, while mLifeTime counts
		// every frame.
		if(DayController.dayTimeUpdated) {
			statisticsLifeTime += Time.deltaTime;
		}

		if(health.value <= SheepValue.LIMIT_LETHAL) {
			// Started every frame while health is lethal; KillSheep's about-to-die flag turns
			// repeat starts into no-ops.
			StartCoroutine(KillSheep());
		}
	}

	#region sheep death

	public SheepValue[] GetSheepValues() {
		return mSheepValues;
	}

	bool mSheepIsAboutToDie;

	public bool IsAboutToDie() {
		return mSheepIsAboutToDie;
	}

	/// <summary>
	/// Waits for the current state to allow abortion, checking every 2 seconds, and cancels the
	/// death if health has climbed back above lethal meanwhile.
	/// </summary>
	IEnumerator KillSheep() {
		if(IsAboutToDie()) { yield break; }
		mSheepIsAboutToDie = true;

		yield return new WaitForEndOfFrame(); // Wait for all Plans to complete, buddy (hack)

		SheepStateMachine stateMachine = GetComponent<SheepStateMachine>();

		while(stateMachine.GetCurrentState() != null && !stateMachine.GetCurrentState().CanBeAborted(ISheepState.AbortType.kAbortByState)) {
			yield return new WaitForSeconds(2.0f);

			if(health.value > SheepValue.LIMIT_LETHAL) {
				// Health was ok, don't kill
				mSheepIsAboutToDie = false;
				yield break;
			}
		}

		PlanController pc = GetComponent<PlanController>();
		pc.StartNewPlanWithState(typeof(StateDying), null);
	}

	#endregion

	void RequestAttentionSlot(SheepValue sheepValue) {
		// Asks for a priority slot when the need is very low or it harms health; on refusal the
		// value simply keeps no slot and is asked for again in a later frame.
		sheepValue.hasAttentionSlot = mFlockManager.RequestSlot(this, sheepValue.value < SheepValue.LIMIT_VERY_LOW || sheepValue.healthChange < 0.0f);

		if(sheepValue.hasAttentionSlot) {

			// The previous need is released first, which destroys its bubble and may grant the
			// resolved-need bonus, before the new bubble is created.
			if(attentionValue != null) {
				ReleaseAttentionSlot(attentionValue);
			}

			attentionValue = sheepValue;
			Sprite sprite = sheepValue.ThoughtBubbleSprite;
			CreateThoughtBubble(sprite);

			if(sheepValue.tutorialType != null) {
				TutorialSystem.GetInstance().ShowTutorial(sheepValue.tutorialType, this.gameObject);
			}
			// The long-press tutorial is shown for needs other than energy and love, and only once
			// the love tutorial is done.
			if(sheepValue.need != Needs.kEnergy && sheepValue.need != Needs.kLove && TutorialSystem.GetInstance().IsTutorialFinished<TutorialLove>()) { // Needs TutorialLove-Hack to prevent new sheep from triggering this tutorial
				TutorialSystem.GetInstance().ShowTutorial<TutorialLongpressSheep>(this.gameObject);
			}
		}
	}

	void ReleaseAttentionSlot(SheepValue sheepValue) {
		mFlockManager.ReleaseSlot(this);

		if(sheepValue != null) {
			sheepValue.hasAttentionSlot = false;

			// check if we really met the need
			if(sheepValue.valueInLastFrame < sheepValue.value) {
				if (health.value < SheepValue.LIMIT_VERY_LOW) {
					health.value += HEALTH_BONUS_NEEDRESOLVED;
				}

				mood += MOOD_BONUS_NEEDRESOLVED;
			}
		}

		attentionValue = null;

		if(mThoughtBubble != null) {
			Destroy(mThoughtBubble.gameObject);
		}
	}

	void CreateThoughtBubble(Sprite sprite) {
		GameObject prefab = GlobalGameObjects.PrefabPreloader.GetPrefab("Prefabs/prefab_thoughtBubble");
		
		// Tilted 12 degrees around x and parented under the scene object named "sheep"; the
		// coroutine below keeps it at the head position.
		GameObject instance = Instantiate(prefab, transform.position, Quaternion.Euler(12, 0, 0)) as GameObject;
		instance.transform.parent = GameObject.Find ("sheep").transform;

		mThoughtBubble = instance.GetComponent<ThoughtBubble>();
		mThoughtBubble.Init(sprite);

		mThoughtBubbleAllowed = true;

		ISheepState sheepState = this.GetComponent<ISheepState>();

		if(sheepState != null) {
			mThoughtBubbleAllowed = sheepState.AllowThoughtBubble();
		}

		// A visible bubble stays up for 10 seconds; a suppressed one is checked again after 2
		// seconds.
		if(mThoughtBubbleAllowed) {
			mThoughtBubble.Show();
			mThoughtBubbleTimer = 10.0f;
		} else {
			mThoughtBubbleTimer = 2.0f;
		}
		StartCoroutine(UpdateThoughtBubble());
	}

	/// <summary>
	/// Runs until the bubble is destroyed by ReleaseAttentionSlot; cycles between showing for 10
	/// seconds and hiding for 15 to 20, and keeps a bubble with alarm visible by rechecking every 2
	/// seconds.
	/// </summary>
	IEnumerator UpdateThoughtBubble() {
		bool alarm = false;

		while(mThoughtBubble != null) {

			mThoughtBubble.SetPosition(mSheepPartHead.transform.position);
			mThoughtBubble.SetFlip(transform.localScale.x < 0.0f);

			if(attentionValue != null) {
				// Alarm turns on when the attended need harms health and health is at or below
				// LIMIT_LOW, and turns off once health rises above it.
				if(attentionValue.healthChange < 0.0f && health.value <= SheepValue.LIMIT_LOW && !alarm) {
					alarm = true;
					mThoughtBubble.SetAlarm(alarm);
				} else if(alarm && health.value > SheepValue.LIMIT_LOW) {
					alarm = false;
					mThoughtBubble.SetAlarm(alarm);
				}

			}


			mThoughtBubbleTimer -= Time.deltaTime;

			if(mThoughtBubbleTimer <= 0.0f) {
				if (mThoughtBubble.IsVisible()) {
					if(alarm) {
						mThoughtBubbleTimer = 2f;
					} else {
						mThoughtBubble.Hide();

						mThoughtBubbleTimer = UnityEngine.Random.Range(15.0f, 20.0f);
					}
				} else {
					if(!mThoughtBubble.IsVisible() && mThoughtBubbleAllowed) {
						mThoughtBubble.Show();
						mThoughtBubbleTimer = 10.0f;
					} else {
						mThoughtBubbleTimer = 2.0f;
					}
				}
			}

			yield return null;
		}

		yield return null;
	}

	/// <summary>
	/// Forbidding also drops any current slot, and LateUpdate then stops requesting new ones until
	/// this is cleared.
	/// </summary>
	public void SetThoughtBubbleForbidden(bool isForbidden) {
		mThoughtBubbleProhibited = isForbidden;
		if(attentionValue != null) {
			ReleaseAttentionSlot(attentionValue);
		}
	}

	/// <summary>
	/// Hiding shortens the timer to at most 0.5 seconds so the bubble coroutine reacts almost at
	/// once.
	/// </summary>
	public void SetThoughtBubbleVisibilty(bool visible) {
		mThoughtBubbleAllowed = visible;

		if(!mThoughtBubbleAllowed) {
			mThoughtBubbleTimer = Mathf.Min(mThoughtBubbleTimer, 0.5f);
		}
	}

	/// <summary>
	/// Collects important values below the limit, keyed by twice their floored value, plus wool
	/// when the wool size index is above 2 (size 3 gives -30). Returns null rather than an empty
	/// list when nothing qualifies.
	/// </summary>
	public List<Needs> GetNeedsByImportance(float limit = 0) {
		sortingHelper.Clear();

		for(int i = 0; i < mSheepValues.Length; i++) {
			SheepValue sheepValue = mSheepValues[i];

			if(sheepValue == null) {
				continue;
			}

			if(sheepValue.IsImportant() && sheepValue.value < limit) {
				sortingHelper.Add(new Helper.SortingHelper(Mathf.FloorToInt(sheepValue.value) * 2, sheepValue.need));
			}
		}

		if(mWoolSizeController != null) {
			int woolSize = (int)mWoolSizeController.GetWoolSize();
			if(woolSize > 2) {
				int needValue =(-10 * woolSize);
                
				if(needValue < limit) {
					sortingHelper.Add(new Helper.SortingHelper(needValue, Needs.kWool));
				}
			}
		}


		if(sortingHelper.Count > 0) {
			sortingHelper.Sort();
			return sortingHelper.Select(x => (Needs)(int)x.value).ToList();

		}
		return null;
	}

	/// <summary>
	/// Lightning wins outright; otherwise the lowest of food, water, poison and heat decides, and
	/// ties keep the earlier check, with starvation as the fallback.
	/// </summary>
	public Tombstone.CauseOfDeath GetCauseOfDeath() {
		if(wasKilledByFlash) {
			return Tombstone.CauseOfDeath.kLightning;
		}

		float lowestValue = float.MaxValue;
		Tombstone.CauseOfDeath causeOfDeath = Tombstone.CauseOfDeath.kStarvation;

		if(food.value < lowestValue) {
			lowestValue = food.value;
			causeOfDeath = Tombstone.CauseOfDeath.kStarvation;
		}

		if(water.value < lowestValue) {
			lowestValue = water.value;
			causeOfDeath = Tombstone.CauseOfDeath.kDehydration;
		}

		if(poison.value < lowestValue) {
			lowestValue = poison.value;
			causeOfDeath = Tombstone.CauseOfDeath.kPoisoning;
		}

		if(heat.value < lowestValue) {
			lowestValue = heat.value;
			causeOfDeath = Tombstone.CauseOfDeath.kHypothermia;
		}

		return causeOfDeath;
	}

	/// <summary>
	/// Needs mood above 50 and every listed value at or above LIMIT_LOW; love is not part of this
	/// check.
	/// </summary>
	public bool CanSpawnHappyStar() {
		float needLimit = SheepValue.LIMIT_LOW;

		return mood > 50.0f && food.value >= needLimit && water.value >= needLimit && heat.value >= needLimit && energy.value >= needLimit && poison.value >= needLimit && health.value >= needLimit;
	}

	/// <summary>
	/// Unlike CanSpawnHappyStar, love below LIMIT_LOW also counts as a need here.
	/// </summary>
	public bool HasNeeds() {
		float needLimit = SheepValue.LIMIT_LOW;

		return food.value < needLimit || water.value < needLimit || love.value < needLimit || heat.value < needLimit || energy.value < needLimit || poison.value < needLimit || health.value < needLimit;
	}

	public void StopDecreasingValues() {
		decreaseValues = false;
	}

	public void StartDecreasingValues() {
		decreaseValues = true;
	}

	float mLifeTime = 0f;
	public float statisticsLifeTime;

	public float GetLifeTime() {
		return mLifeTime;
	}

	public void SetLifeTime(float value) {
		mLifeTime = value;
	}

	/// <summary>
	/// Resets every value and the death and lifetime state so the object can be reused; the
	/// attention slot is released only if a bubble exists.
	/// </summary>
	public void Reset() {
		// HACK This function is only relevant when spawning a stand-in-sheep at very first game-start because
		//      during that process all stats are polled (and some are trying to access data which has been reset).

		foreach(var sheepValue in mSheepValues) {
			sheepValue.Reset();
		}

		GetComponent<BaseAnimationController>().HandleEffects();

        mSheepIsAboutToDie = false;
		mLifeTime = 0;
		statisticsLifeTime = 0;

		wasKilledByFlash = false;

		if(mThoughtBubble != null) {
			ReleaseAttentionSlot(attentionValue);
		}
	}

	void OnDisable() {
		if(mThoughtBubble != null) {
			ReleaseAttentionSlot(attentionValue);
		}
	}

	/// <summary>
	/// Picks a fresh gender first because the unique name depends on it. Registration here only
	/// happens after Start has cached the flock manager; on the first activation Start does it
	/// instead.
	/// </summary>
	public void OnActivated() {
        gender = GlobalGameObjects.FlockManager.DecideGender();
        Name = GlobalGameObjects.FlockManager.GetUniqueSheepName(gender);

		wool = 0f;
		mood = 0;

		if(mFlockManager != null) {
			mFlockManager.RegisterSheep(this);
		}
	}

	/// <summary>
	/// A dying sheep is left registered here, since OnSheepDied hands it to the flock manager
	/// separately.
	/// </summary>
	public void OnDeactivated() {

		if(mFlockManager != null && !mSheepIsAboutToDie) {
			mFlockManager.UnregisterSheep(this);
		}

		if(mThoughtBubble != null) {
			Destroy(mThoughtBubble);
		}

		Reset();
	}

	/// <summary>
	/// Setting lifetime to the grow-up threshold marks the baby as old enough, and the grow-up plan
	/// is forced in case the state change did not happen.
	/// </summary>
	public void GrowUp() {
		if(IsBaby()) {
			mLifeTime = BABY_TIME_UNTIL_GROW_UP;

			// Should already be in this plan, but just in case state change did not happen
			PlanController planController = GetComponent<PlanController>();
			planController.StartNewPlanWithState(typeof(StateGrowUpBaby), null);
		}
	}
	
	#region IPoolable
	
	public void OnCreated() {
	}
	
	public int GetPoolPriority() {
		return 2;
	}
	
	#endregion
}
