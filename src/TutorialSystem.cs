/*
 * Runs the game's tutorials as one scene component. Start builds a single instance of every
 * concrete Tutorial subclass, keyed by its type, and every other call works on those shared
 * instances. Tutorials wait in mNextTutorials, where one shared timer counts down in Update, then
 * move into mCurrentTutorials. Game code advances them there with FinishTutorial and ends them
 * with StopTutorial, FailTutorial or SkipTutorial. Update also starts the hint tutorial for a
 * running tutorial left unsolved for 120 seconds, and tutorialStates plus tutorialTimer carry the
 * whole state through the savegame.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System;
using System.Globalization;

public class TutorialSystem: MonoBehaviour, ISavegameSerializeable
{
	/// <summary>
	/// Seconds the queue waits before its head tutorial starts; also the default delay for
	/// EnqueueTutorial.
	/// </summary>
	public const float TUTORIAL_DELAY_DEFAULT = 3.0f;
	
	static TutorialSystem mInstance = null;
	private TutorialDisplay mDisplay;
	/// <summary>
	/// Count of tutorials restored as done by the tutorialStates setter; only
	/// CheckForInitialTutorial reads it.
	/// </summary>
	private int mFinishedTutorials;
	
	/// <summary>
	/// One instance per concrete Tutorial type, filled in Start; the same object is what gets
	/// queued, run and saved.
	/// </summary>
	private Dictionary<Type, Tutorial> mAvailableTutorials = new Dictionary<Type, Tutorial>();
	/// <summary>
	/// Tutorials waiting to start, in order; Update takes the head each time mTutorialTimer drops
	/// below zero.
	/// </summary>
	private Queue<Tutorial> mNextTutorials = new Queue<Tutorial>();
	/// <summary>
	/// Tutorials that have been started and not yet stopped; several can run at once.
	/// </summary>
	private List<Tutorial> mCurrentTutorials = new List<Tutorial>();
	private float mTutorialTimer = TUTORIAL_DELAY_DEFAULT;
	/// <summary>
	/// Scene objects registered under their tutorialName; a second object with the same name is
	/// ignored.
	/// </summary>
	private Dictionary<string, TutorialObject> mTutorialObjects = new Dictionary<string, TutorialObject>();
	/// <summary>
	/// Maps a tutorial animation name to its gamepad variant; filled in Start.
	/// </summary>
	private Dictionary<string, string> mAnimationsForGamepadMap = new Dictionary<string, string>();
	
	/// <summary>
	/// Serialized form is one entry per registered tutorial, sorted by CompareTutorials and ended
	/// by ';\n', with comma-separated fields: type name and state, plus the enqueued flag for
	/// available tutorials, or progress, target id, highlight id, hint timer and a seventh number
	/// for highlighted or active ones. Floats use the invariant culture so the decimal point
	/// survives any locale.
	/// </summary>
	[SaveGameValue]
	public string tutorialStates
	{
		get
		{
			List<Type> keys = new List<Type>(mAvailableTutorials.Keys);
			keys.Sort(CompareTutorials);
			
			string states = String.Empty;
			for (int i = 0; i < keys.Count; ++i)
			{
				Tutorial.TutorialState state = mAvailableTutorials[keys[i]].GetState();
				// Running tutorials that opt out of saving are written as available so they
				// restart later; && binds tighter than ||, so a highlighted one is downgraded if
				// either flag is false, an active one only when saveTutorialStateActive is false.
				if (!mAvailableTutorials[keys[i]].saveTutorialStateActive 
					&& (state == Tutorial.TutorialState.kStateHighlight || state == Tutorial.TutorialState.kStateActive) 
					|| !mAvailableTutorials[keys[i]].saveTutorialStateHighlight
					&& state == Tutorial.TutorialState.kStateHighlight)
				{
					state = Tutorial.TutorialState.kStateAvailable;
				}
				
				switch(state)
				{
				case Tutorial.TutorialState.kStateLocked:
				case Tutorial.TutorialState.kStateDone:
					states += string.Format("{0},{1};\n", keys[i], state);
					break;
				case Tutorial.TutorialState.kStateAvailable:
					// Recording whether it was waiting lets the setter put it back into the queue.
					bool enqueued = mNextTutorials.Contains(mAvailableTutorials[keys[i]]);
					states += string.Format("{0},{1},{2};\n", keys[i], state, enqueued);
					break;
				case Tutorial.TutorialState.kStateHighlight:
				case Tutorial.TutorialState.kStateActive:
				    Tutorial t = mAvailableTutorials[keys[i]];
					states += string.Format(CultureInfo.InvariantCulture, "{0},{1},{2},{3},{4},{5},{6};\n", keys[i], state, t.GetProgress(), t.GetTargetId(), t.GetHighlightId(), t.hintTimer, t.activeSeconds);
					break;
				}
			}
			return states;
		}
		set
		{
			// Empty entries are dropped, so the trailing separator after the last entry is
			// harmless.
			string[] tutorialStates = value.Split(new string[] { ";\n" }, StringSplitOptions.RemoveEmptyEntries);
			for (int i = 0; i < tutorialStates.Length; ++i)
			{
				string[] tutorialState = tutorialStates[i].Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
				// The type must already be registered by Start; a name that doesn't resolve to a
				// key makes the dictionary lookup throw.
				Type key = Type.GetType(tutorialState[0]);
				Tutorial tutorial = mAvailableTutorials[key];
				Tutorial.TutorialState state = (Tutorial.TutorialState)Enum.Parse(typeof(Tutorial.TutorialState), tutorialState[1]);
				tutorial.SetState(state);
				
				switch(state)
				{
				case Tutorial.TutorialState.kStateDone:
					// Counted so CheckForInitialTutorial sees that a saved game has progress and
					// doesn't queue the first tutorial.
					mFinishedTutorials++;
					break;
				case Tutorial.TutorialState.kStateAvailable:
					bool enqueued = false;
					Boolean.TryParse(tutorialState[2], out enqueued);
					if (enqueued)
					{
						// Goes through EnqueueTutorial, so it only queues an available tutorial
						// not already queued, and resets mTutorialTimer to the default delay.
						EnqueueTutorial(key);
					}
					break;
				case Tutorial.TutorialState.kStateHighlight:
				case Tutorial.TutorialState.kStateActive:
					int progress = 0;
					int challengeStep = 0;
					long targetId = -1;
					long highlightId = -1;
					float hintTimer = 0;
					// TryParse writes 0 to its out value when a field fails, overriding the -1
					// defaults; a bad progress field therefore sends the tutorial back to
					// available.
					Int32.TryParse(tutorialState[2], out progress);
					Int64.TryParse(tutorialState[3], out targetId);
					Int64.TryParse(tutorialState[4], out highlightId);
					Single.TryParse(tutorialState[5], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out hintTimer);
					Int32.TryParse(tutorialState[6], out challengeStep);
					// Only a tutorial that had made progress resumes running; one at progress 0
					// becomes available and re-enters the queue directly, skipping the duplicate
					// check in EnqueueTutorial, and only if enqueueOnTargetRemoved is set.
					if (progress > 0)
					{
						mCurrentTutorials.Add(tutorial);
						tutorial.LoadTutorial(progress, targetId, highlightId, challengeStep);
						tutorial.hintTimer = hintTimer;
					}
					else
					{
						tutorial.SetState(Tutorial.TutorialState.kStateAvailable);
						if (tutorial.enqueueOnTargetRemoved)
						{
							mNextTutorials.Enqueue(tutorial);
						}
					}
					break;
				}
			}
		}
	}
	
	/// <summary>
	/// Sort order for saving: first by the numeric value of each state; among equal states, queued
	/// tutorials come after unqueued ones, and of two queued ones the one nearer the head compares
	/// greater. Returns 0 when neither is queued.
	/// </summary>
	private int CompareTutorials(Type a, Type b)
	{
		int sateA = (int)mAvailableTutorials[a].GetState();
		int sateB = (int)mAvailableTutorials[b].GetState();
		
		if (sateA > sateB) 
		{
			return 1; 
		}
		else if (sateA < sateB)
		{
			return -1;
		}
		
		Tutorial tA = mAvailableTutorials[a];
		Tutorial tB = mAvailableTutorials[b];
		
		if (mNextTutorials.Contains(tA))
		{
			if (mNextTutorials.Contains(tB))
			{
				// Walks a copy so the real queue is left intact; both tutorials are in it, so the
				// loop returns before it runs out.
				Queue<Tutorial> queue = new Queue<Tutorial>(mNextTutorials);
				
				for (int i = 0; i < mNextTutorials.Count; i++)
				{
					Tutorial t = queue.Dequeue();
					if (t == tA)
					{
						return 1;
					}
					if (t == tB)
					{
						return -1;
					}		
				}
			}
			else
			{
				return 1;				
			}
		}
		else if (mNextTutorials.Contains(tB))
		{
			return -1;
		}
		
		return 0;
	}
	
	[SaveGameValue]
	public float tutorialTimer
	{
		get { return mTutorialTimer; }
		set { mTutorialTimer = value; }
	}
	
	public void AddTutorialObject(TutorialObject tutorialObject)
	{
		// Duplicate names are dropped with only a warning, so only newly registered objects reach
		// the running tutorials' OnTutorialObjectAdded.
		if (mTutorialObjects.ContainsKey(tutorialObject.tutorialName))
		{
			Debug.LogWarning("TutorialObject " + tutorialObject.tutorialName + " already registered! Will be ignored!");
		}
		else
		{
			mTutorialObjects.Add(tutorialObject.tutorialName, tutorialObject);
			for (int i = 0; i < mCurrentTutorials.Count; ++i)
			{
				mCurrentTutorials[i].OnTutorialObjectAdded(tutorialObject);
			}
		}
	}
	
	/// <summary>
	/// Unlike AddTutorialObject, removal does not notify running tutorials.
	/// </summary>
	public void RemoveTutorialObject(TutorialObject tutorialObject)
	{
		mTutorialObjects.Remove(tutorialObject.tutorialName);
	}
	
	/// <summary>
	/// Returns null for an unknown name.
	/// </summary>
	public TutorialObject GetTutorialObject(string tutorialName)
	{
		if (mTutorialObjects.ContainsKey(tutorialName))
		{
			return mTutorialObjects[tutorialName];
		}
		return null;
	}
	
	/// <summary>
	/// Lets running tutorials react when a scene object goes away, optionally replaced by
	/// newObject. It iterates backwards so the index stays valid if a callback stops a tutorial and
	/// removes it from mCurrentTutorials.
	/// </summary>
	public void OnObjectRemoved(GameObject oldObject, GameObject newObject = null)
	{
		for (int i = mCurrentTutorials.Count - 1; i >= 0; --i)
		{
			Tutorial t = mCurrentTutorials[i];
			
			// Target removal is only passed on while HasElementsLeft(true) holds.
			if (t.GetTarget() == oldObject && t.HasElementsLeft(true))
			{
				t.OnTargetRemoved(newObject);
			}
						
			if (oldObject == t.GetHighlightedObject())
			{
				t.OnHighlightedObjectRemoved(oldObject);
			}
		}
	}
	
	/// <summary>
	/// Falls back to a scene search when no instance is stored, for example before Awake has run or
	/// after OnDestroy cleared it.
	/// </summary>
	public static TutorialSystem GetInstance()
	{
		if (mInstance == null)
		{
			mInstance = FindObjectOfType<TutorialSystem>();
		}
		return mInstance;
	}
	
	private void Awake()
	{
		if(mInstance == null)
		{
			mInstance = this;
		
		}
		else if (mInstance != this)
		{
			Debug.LogWarning("TutorialSystem started, although another instance is still active.");
			// Only this component is destroyed, not its GameObject.
			GameObject.Destroy(this);
		}
	}
	
	private void OnDestroy()
	{
		mInstance = null;
	}
	
	private void Start()
	{
		mAnimationsForGamepadMap.Add("tut_feed_sheep", "tut_feed_sheep_gamepad");
		mAnimationsForGamepadMap.Add("tut_throw_sheep", "tut_throw_sheep_gamepad");
		mAnimationsForGamepadMap.Add("tut_roll_sheep", "tut_roll_sheep_gamepad");
				
		// Null if the GameObject has no TutorialDisplay; GetTutorialDisplay returns it unchanged.
		mDisplay = GetComponent<TutorialDisplay>();
		
		
		// Registers every non-abstract Tutorial subclass in Tutorial's assembly, so a new tutorial
		// class needs no registration code. Each one needs a public parameterless constructor for
		// Activator.CreateInstance.
		Type[] items = Assembly.GetAssembly(typeof(Tutorial)).GetTypes();
        Type[] classes = items.Where(x => x.IsSubclassOf(typeof(Tutorial)) && !x.IsAbstract).ToArray(); 
		
		for (int i = 0; i < classes.Length; ++i)
		{
			mAvailableTutorials.Add(classes[i], (Tutorial)Activator.CreateInstance(classes[i]));
		}
		// Started after registration so the initial check can find TutorialFeedSheep.
		StartCoroutine(CheckForInitialTutorial());
	}
	
	/// <summary>
	/// Waits half a second so that running, queued or finished tutorials restored in that time keep
	/// the first tutorial from being queued on a saved game.
	/// </summary>
	private IEnumerator CheckForInitialTutorial()
	{
		yield return new WaitForSeconds(0.5f);
		if (mCurrentTutorials.Count == 0 && mNextTutorials.Count == 0 && mFinishedTutorials == 0)
		{
			this.EnqueueTutorial<TutorialFeedSheep>();
		}
	}
	
	private void Update()
	{
		if (mNextTutorials.Count > 0 && !GlobalGameObjects.PopupManager.IsPopupOpen())
		{
			// The countdown slows with each running tutorial: with one running it falls at 1/6
			// speed, so the default 3 seconds takes 18. It pauses while a popup is open.
			mTutorialTimer -= Time.deltaTime/(1 + mCurrentTutorials.Count * 5);
			
			if (mTutorialTimer < 0.0f)
			{
				
				mTutorialTimer = TUTORIAL_DELAY_DEFAULT;
				Tutorial t = mNextTutorials.Dequeue();
				GameObject target = t.FindTarget();
				// A tutorial with no target goes to the back of the queue and is retried after
				// another full delay; one that is no longer available is dropped.
				if (target == null)
				{
					mNextTutorials.Enqueue(t);
					Debug.Log("Couldn't find target for next tutorial!");
				}
				else if (t.IsAvailable())
				{
					mCurrentTutorials.Add(t);
					t.StartTutorial(target);
				}
			}
		}
		
		for (int i = 0; i < mCurrentTutorials.Count; ++i)
		{
			Tutorial t = mCurrentTutorials[i];
			// Each running tutorial that is not in highlight state collects time; at 120 seconds
			// its timer restarts and a hint is tried.
			if (t.hintTimer < 120f && t.GetState() != Tutorial.TutorialState.kStateHighlight)
			{
				t.hintTimer += Time.deltaTime;
				if (t.hintTimer >= 120f)
				{
					t.hintTimer = 0;
					bool done = true;
					// The hint is the single registered TutorialHint instance, so only one hint
					// runs at a time. It is skipped if it is already running or if the target's
					// SheepChallengeHandler reports a tutorial of its own.
					if(t.hintType != TutorialHint.HintType.kHintNone)
					{
						Tutorial th;
						mAvailableTutorials.TryGetValue(typeof(TutorialHint), out th);
					
						TutorialHint hint = th as TutorialHint;
						if (hint != null && hint.IsAvailable() && !mCurrentTutorials.Contains(hint))
						{
							GameObject target = hint.FindTarget();
							if (target != null)
							{
								SheepChallengeHandler sheepChallengeHandler = target.GetComponent<SheepChallengeHandler>();
								if (sheepChallengeHandler == null || !sheepChallengeHandler.hasTutorial)
								{
									// The loop re-reads the count on each pass, so the hint just
									// added is also visited later in this loop.
									mCurrentTutorials.Add(hint);
									hint.targetTutorial = t;
									hint.StartTutorial(target);							
									done = false;
								}
							}
						}
					}
					if (done)
					{
						t.hintTimer = 0;
					}
				}
			}
		}
	}
	
	private void AddTutorial<T>() where T:Tutorial, new()
	{
		mAvailableTutorials.Add(typeof(T), new T());
	}
	
	/// <summary>
	/// Returns the name unchanged when no gamepad variant is mapped.
	/// </summary>
	public string GetAnimationNameForGamepad(string animationName)
	{
		if (mAnimationsForGamepadMap.ContainsKey(animationName))
		{
			return mAnimationsForGamepadMap[animationName];
		}
		return animationName;
	}
	
	public bool IsTutorialFinished<T>() where T:Tutorial
	{
		return IsTutorialFinished(typeof(T));
	}
	
	/// <summary>
	/// Unregistered types count as not finished.
	/// </summary>
	public bool IsTutorialFinished(Type tutorialType)
	{
		if (mAvailableTutorials.ContainsKey(tutorialType))
		{
			return mAvailableTutorials[tutorialType].GetState() == Tutorial.TutorialState.kStateDone;
		}
		
		return false;
	}
	
	public bool IsTutorialActive<T>() where T:Tutorial
	{
		Type tutorialType = typeof(T);
		if (mAvailableTutorials.ContainsKey(tutorialType))
		{
			return mAvailableTutorials[tutorialType].GetState() == Tutorial.TutorialState.kStateActive;
		}
		
		return false;
	}
	
	/// <summary>
	/// Unregistered types report kStateLocked.
	/// </summary>
	public Tutorial.TutorialState GetTutorialState<T>() where T:Tutorial
	{
		Type tutorialType = typeof(T);
		if (mAvailableTutorials.ContainsKey(tutorialType))
		{
			return mAvailableTutorials[tutorialType].GetState();
		}
		return Tutorial.TutorialState.kStateLocked;
	}
	
	public void UnlockTutorial<T>() where T:Tutorial
	{
		Type tutorialType = typeof(T);
		if (mAvailableTutorials.ContainsKey(tutorialType))
		{
			mAvailableTutorials[tutorialType].Unlock();
		}
	}
	
	/// <summary>
	/// Acts only on the first running tutorial of exactly this type; subclasses don't match. With
	/// enqueue it is reset and queued before being stopped unsolved, and EnqueueTutorial still
	/// requires IsAvailable after the reset.
	/// </summary>
	public void FailTutorial<T>(bool enqueue) where T:Tutorial
	{
		
		Type tutorialType = typeof(T);
		for (int i = 0; i < mCurrentTutorials.Count; ++i) 
		{
			Tutorial tutorial = mCurrentTutorials[i];
			if (tutorial.GetType() == tutorialType)
			{
				Debug.Log("fail tutorial " + tutorialType);
				if (enqueue)
				{
					tutorial.Reset();
					EnqueueTutorial(tutorialType);
				}
				StopTutorial(tutorial, false);
				return;
			}
		}
	}
	
	public void EnqueueTutorial<T>(float delay = TUTORIAL_DELAY_DEFAULT) where T:Tutorial
	{
		Type tutorialType = typeof(T);
		EnqueueTutorial(tutorialType, delay);	
	}
	
	/// <summary>
	/// Does nothing for unregistered or unavailable tutorials, or when one of the same type is
	/// already queued. Otherwise it appends the tutorial and sets the shared timer to delay, which
	/// also moves the start of whatever is at the head: with delay 0 the head starts on the next
	/// Update.
	/// </summary>
	public void EnqueueTutorial(Type tutorialType, float delay = TUTORIAL_DELAY_DEFAULT)
	{
		if (mAvailableTutorials.ContainsKey(tutorialType) && mAvailableTutorials[tutorialType].IsAvailable())
		{
			
			Tutorial[] tuts = mNextTutorials.ToArray();
			for (int i = 0; i < tuts.Length; ++i)
			{
				if (tutorialType == tuts[i].GetType())
				{
					//already enqueued
					return;
				}
			}
			
			
			mNextTutorials.Enqueue(mAvailableTutorials[tutorialType]);
			mTutorialTimer = delay;
		}
	}
	
	/// <summary>
	/// Only an available tutorial is locked; running, done or already locked ones stay as they are.
	/// </summary>
	public void LockTutorial<T>() where T:Tutorial
	{
		Type tutorialType = typeof(T);
		if (mAvailableTutorials.ContainsKey(tutorialType))
		{
			Tutorial.TutorialState state = mAvailableTutorials[tutorialType].GetState();
			if (state == Tutorial.TutorialState.kStateAvailable)
			{
				mAvailableTutorials[tutorialType].SetState(Tutorial.TutorialState.kStateLocked);
			}
		}
	}
	
	public void ShowTutorial<T>(GameObject target = null) where T:Tutorial
	{
		ShowTutorial(typeof(T), target);
	}
	
	/// <summary>
	/// Starts a tutorial at once, bypassing the queue and timer, unless it is unavailable or
	/// already running. Without a target it is queued directly, with no duplicate check; if the
	/// target's SheepChallengeHandler already has a tutorial, nothing happens.
	/// </summary>
	public void ShowTutorial(Type tutorialType, GameObject target = null)
	{
		Tutorial t = null;
		if (mAvailableTutorials.TryGetValue(tutorialType, out t))
		{
			if (t.IsAvailable() && !mCurrentTutorials.Contains(t))
			{
				if (target == null)
				{	
					target = t.FindTarget();
				}
				
				if (target == null)
				{
					Debug.Log("Couldn't find target for tutorial!");
					mNextTutorials.Enqueue(t);
				}
				else
				{
					SheepChallengeHandler sheepChallengeHandler = target.GetComponent<SheepChallengeHandler>();
					if (sheepChallengeHandler == null || !sheepChallengeHandler.hasTutorial)
					{
						mCurrentTutorials.Add(t);
						t.StartTutorial(target);
					}
				}
			}
		}
		else
		{
			Debug.Log("Tutorial " + tutorialType + " could not be found in mAvailableTutorials!");
		}
	}
	
	
	public bool FinishTutorial<T>(int step = 0, bool increment = false, Vector3? position = null, GameObject target = null) where T:Tutorial
	{
		return FinishTutorial(typeof(T), step, increment, position, target);
	}
	
	/// <summary>
	/// Finishes the running hint whose targetTutorial has the given type, so the hint ends together
	/// with the tutorial it points at.
	/// </summary>
	private void CheckHintFinished(Type tutorialType)
	{
		for (int i = 0; i < mCurrentTutorials.Count; i++)
		{
			TutorialHint hint = mCurrentTutorials[i] as TutorialHint;
			if (hint != null)
			{
				if (hint.targetTutorial.GetType() == tutorialType)
				{
					FinishTutorial<TutorialHint>();
					return;
				}
			}
		}
	}
	
	public bool IsTutorialTarget(GameObject go)
	{
		for (int i = 0; i < mCurrentTutorials.Count; ++i)
		{
			if (mCurrentTutorials[i].GetTarget() == go)
			{
				return true;
			}
		}
		return false;
	}
	
	/// <summary>
	/// Advances the first qualifying running tutorial of this type and returns true only when that
	/// step completes it. Calls are ignored outside the Game, Pause, Transition and
	/// EnvironmentChange states.
	/// </summary>
	public bool FinishTutorial(Type tutorialType, int step = 0, bool increment = false, Vector3? position = null, GameObject target = null)
	{
		
		StateHandler.State state = GlobalGameObjects.StateHandler.GetState();
		if(state != StateHandler.State.Game &&
					state !=  StateHandler.State.Pause && 
					state != StateHandler.State.Transition && 
					state != StateHandler.State.EnvironmentChange)
		{
			return false;
		}
		for (int i = 0; i < mCurrentTutorials.Count; ++i) 
		{ 
			Tutorial tutorial = mCurrentTutorials[i];
			Tutorial.TutorialState tutorialState = tutorial.GetState();
			// A highlighted tutorial flagged canBeSolvedDuringHighlight may be finished early; it
			// then gets OnSkip after being solved.
			bool skipTutorial = tutorialState == Tutorial.TutorialState.kStateHighlight && tutorial.canBeSolvedDuringHighlight;
			if (tutorial.GetType() == tutorialType)
			{
				// If this check fails the search moves on to later entries. Once it passes, the
				// call returns from this entry: false when the target doesn't match or the step
				// leaves work remaining.
				if ((tutorialState == Tutorial.TutorialState.kStateActive && !tutorial.HasElementsLeft(false)) || skipTutorial)
				{
					// The balloon is looked up by the tutorial's full type name.
					TutorialBalloon tb = GlobalGameObjects.ChallengeController.GetBalloon<TutorialBalloon>(tutorial.GetType().ToString());
					if (target == null || target == tutorial.GetTarget())
					{
						if (tutorial.FinishStep(step, increment))
						{
							if(tb != null)
							{
								tb.OnProgress(1);
							}
							StopTutorial(tutorial, true);
							if(skipTutorial)
							{
								tutorial.OnSkip();
							}
							if (position.HasValue && tutorial.GetShowCheckmark())
							{
								GlobalGameObjects.CheckmarkController.ShowCheckmark(position.Value);
							}
							CheckHintFinished(tutorialType);
							return true;
						}
						else 
						{
							if(tb != null)
							{
								// Partial completion reports the percentage to the balloon and may
								// still show a checkmark, but returns false.
								tb.OnProgress(tutorial.GetProgressPercentage());
							}
							if (position.HasValue && tutorial.GetShowCheckmark())
							{
								GlobalGameObjects.CheckmarkController.ShowCheckmark(position.Value);
							}
						}
					}
					return false;
				}
			}
		}
		return false;
	}
	
	/// <summary>
	/// Removal from mCurrentTutorials is what ends the run; only solved tutorials get OnSolved.
	/// </summary>
	public void StopTutorial(Tutorial tutorial, bool solved)
	{
		mCurrentTutorials.Remove(tutorial);
		
		if (solved)
		{
			tutorial.OnSolved();
		}
	}
	
	/// <summary>
	/// Iterates backwards so a tutorial that stops itself in its callback doesn't shift the ones
	/// still to be visited.
	/// </summary>
	public void OnSheepDied(float numberOfSheepLeft)
	{
		for (int i = mCurrentTutorials.Count - 1; i >= 0; --i)
		{
			mCurrentTutorials[i].OnSheepDied(numberOfSheepLeft);
		}
	}
	
	/// <summary>
	/// Ends all tutorials. Running ones are cleaned up, marked done and removed, then every other
	/// registered tutorial not yet done is marked done and gets OnSkip. The running ones are
	/// already done by the second loop, so they get CleanUp but not OnSkip.
	/// </summary>
	public void SkipTutorial()
	{
		for (int i = mCurrentTutorials.Count - 1; i >= 0; --i)
		{
			Tutorial t = mCurrentTutorials[i];
			
			GameObject target = t.GetTarget();
			SheepStateMachine stateMachine = target.GetComponent<SheepStateMachine>();
			if(stateMachine != null)
			{
				// Sheep targets are switched to a freshly added StateIdle component.
				StateIdle stateIdle = target.AddComponent<StateIdle>();
				stateMachine.ForceState(stateIdle);
			}
			
			t.CleanUp(false);
			t.SetState(Tutorial.TutorialState.kStateDone);
			
			mCurrentTutorials.RemoveAt(i);
		}
		
		foreach(KeyValuePair<Type, Tutorial> kvp in mAvailableTutorials)
		{
			if(kvp.Value.GetState() != Tutorial.TutorialState.kStateDone)
			{
				kvp.Value.SetState(Tutorial.TutorialState.kStateDone);
				kvp.Value.OnSkip();
			}
		}
		
		MessageSystem.Clear();
	}
	
	public TutorialDisplay GetTutorialDisplay()
	{
		return mDisplay;
	}
	
	/// <summary>
	/// Once TutorialPickFlowers is done, a still available TutorialRateMe is queued.
	/// </summary>
	public void OnLoad(List<Type> attributes)
	{
		if(IsTutorialFinished<TutorialPickFlowers>() &&
			GetTutorialState<TutorialRateMe>() == Tutorial.TutorialState.kStateAvailable)
		{
			EnqueueTutorial<TutorialRateMe>();
		}
	}
}
