/*
 * Runs one guided tutorial as a queue of TutorialElement steps bound to a target GameObject. A
 * subclass's OnStart fills mTutorialElements. ShowNextElement hides the current step and dequeues
 * and shows the next. Once the queue is empty it unlocks mTutorialItems, may open the shop with
 * them and, if mSolveOnQueueEnd is set, has TutorialSystem stop the tutorial as solved.
 * StartTutorial begins a fresh run. LoadTutorial restores a saved run through a coroutine that
 * waits for loading, looks up the target and highlight by unique id, rebuilds the queue with
 * OnStart and skips mElementProgress steps.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public abstract class Tutorial
{
    public const float HINT_DELAY = 120f;

    public enum HintType
    {
        kHintNone = 0,
        kHintSpecific,
        kHintHappystar,
        kHintPlay,
        kHintPuddle,
        kHintMergeClouds,
        kHintHungry,
        kHintThirsty,
        kHintCold,
        kHintPoisoned,
        kHintScissors,
        kHintWool,
        kHintHat,
        kHintTree,
        kHintCampfire,
        kHintPlantFlowers,
        kHintFeedFlowers,
        kHintPickFlowers,
        kHintWood,
        kHintIncreasePasture,
        kHintIncreaseStorage
    }

    public enum TutorialState
    {
        kStateLocked, // hidden
        kStateAvailable, // unlocked but not shown
        kStateHighlight, // pointing at the target
        kStateActive, // target got clicked and we're adding a tutorial UI as child to the target
        kStateDone, // tutorial was solved once or through debug
    }
    /// <summary>
    /// Steps are consumed first in, first out. OnStart only appends, so it expects the empty queue
    /// that Init or Reset leaves.
    /// </summary>
    public Queue<TutorialElement> mTutorialElements = new Queue<TutorialElement>();
    protected TutorialState mState;
    protected GameObject mTarget;
    protected TutorialElement mCurrentElement = null;
    /// <summary>
    /// Read by OnTargetRemoved: when no replacement target is passed, true re-enqueues this
    /// tutorial type with TutorialSystem, passing 3f.
    /// </summary>
    public bool enqueueOnTargetRemoved = true;
    /// <summary>
    /// When true, ShowNextElement stops the tutorial as solved after the last queued step;
    /// subclasses set it in OnStart.
    /// </summary>
    protected bool mSolveOnQueueEnd = false;
    /// <summary>
    /// Bit i is set once step i is finished. FinishStep only sets a bit whose lower neighbour is
    /// already set, so the set bits stay contiguous from bit 0.
    /// </summary>
    protected byte mSteps = 0;
    /// <summary>
    /// Number of tracked steps. 0, the value Init leaves, turns step tracking off, so FinishStep
    /// always reports completion.
    /// </summary>
    protected int mStepCount = 0;
    /// <summary>
    /// Unique id of mTarget taken from its SaveGameObject. -1 means none, and then Load falls back
    /// to FindTarget.
    /// </summary>
    protected long mTargetId = -1;
    protected long mHighlightId = -1;
    /// <summary>
    /// Index the tutorial display returned for the shown highlight, or -1 when none is shown;
    /// HideHighlight acts only when it is 0 or more.
    /// </summary>
    protected int mDisplayHighlightIndex = -1;
    /// <summary>
    /// These three are passed to the display by every SetHightlight call. InitHighlight sets them
    /// beforehand; otherwise the defaults are used.
    /// </summary>
    private string mHighlightDescription = string.Empty;
    private TutorialElementArrow.Direction mHighlightDirection;
    private float mHighlightOffset = 1f;

    public bool canBeSolvedDuringHighlight = false;
    protected GameObject mHighlightedObject = null;
    public float hintTimer = 0;
    /// <summary>
    /// Seconds counted before activeSince; the activeSeconds getter adds the time elapsed since
    /// then.
    /// </summary>
    private int _activeSeconds = 0;
    protected bool mOpenShopOnQueueEnd = true;

    public Tutorial.HintType hintType = HintType.kHintNone;

    /// <summary>
    /// Set to the current time by StartTutorial and Load, so activeSeconds counts from the start or
    /// resume of this run.
    /// </summary>
    public DateTime activeSince = DateTime.MinValue;

    public bool saveTutorialStateActive = true;
    public bool saveTutorialStateHighlight = true;

    /// <summary>
    /// Number of ShowNextElement calls, so it is 1 while the first step shows. Load dequeues this
    /// many steps to land on the same one.
    /// </summary>
    private int mElementProgress = 0;
    public string hintText = string.Empty;

    /// <summary>
    /// Unlocked when the queue runs out or on skip. ShowNextElement also opens the shop with them
    /// when mOpenShopOnQueueEnd is set.
    /// </summary>
    protected List<ItemEnum> mTutorialItems = new List<ItemEnum>();

    public int activeSeconds
    {
        get
        {
            // Stored seconds plus the seconds since activeSince, rounded by Convert.ToInt32: 30
            // stored and 12.4 s elapsed gives 42.
            return _activeSeconds + Convert.ToInt32((DateTime.Now - activeSince).TotalSeconds);
        }
        // Replaces only the stored part. Reset activeSince right after, as Load does, or the
        // elapsed time is counted on top.
        set { _activeSeconds = value; }
    }

    public Tutorial()
    {
        // The virtual call runs a subclass override, which may lock the state or add tutorial
        // items.
        Init();
    }

    public List<ItemEnum> GetTutorialItems()
    {
        return mTutorialItems;
    }

    // Returns tutorial progress during initialization
    public int GetProgress()
    {
        return mElementProgress;
    }

    // Returns the completion progress of the tutorial as value between 0f and 1f (e.g. 0.25f)
    public float GetProgressPercentage()
    {
        // Counts consecutive set bits from bit 0: mSteps 0b011 gives i = 2, while 0b101 stops at i
        // = 1 because bit 1 is clear.
        int i;
        for (i = 0; (1 << i & mSteps) > 0; i++)
            ;

        // With mStepCount 3, i = 2 yields about 0.67. With mStepCount 0 the float division yields
        // NaN or infinity instead of throwing.
        return (float)i / (float)mStepCount;
    }

    // use this when step completion is based on other conditions
    public bool FinishStep(int step, bool increment)
    {
        if (mStepCount == 0)
        {
            // if steps where never initialized then always return true
            return true;
        }

        // increment ignores step and shifts in one more set bit: 0, 1, 3, 7.
        if (increment)
        {
            mSteps = (byte)((mSteps << 1) + 1);
        }
        else if (step == 0 || (1 << (step - 1) & mSteps) > 0)
        {
            // Sets bit step only when step is 0 or step - 1 is already done, so finishing step 2
            // before step 1 is ignored.
            mSteps |= (byte)(1 << step);
        }

        // equals (uses flags): 1, 3, 7, 15, ...
        if (mSteps == (1 << mStepCount) - 1)
        {
            // Reached when exactly the lowest mStepCount bits are set, e.g. 7 for 3 steps.
            // Increments past that (7 to 15) make the check fail again.
            return true;
        }

        return false;
    }

    protected virtual void Init()
    {
        // Resets the lifecycle, queue, progress and step count, but leaves mSteps, the ids,
        // mSolveOnQueueEnd and mTutorialItems as they are.
        mState = TutorialState.kStateAvailable;
        mTutorialElements.Clear();

        mCurrentElement = null;
        mElementProgress = 0;

        mStepCount = 0;
    }

    public void Reset()
    {
        Init();
    }

    /// <summary>
    /// target must not be null, since GetComponent is called on it before OnStart checks it.
    /// </summary>
    public void StartTutorial(GameObject target)
    {
        mTarget = target;
        activeSince = DateTime.Now;

        SaveGameObject save = mTarget.GetComponent<SaveGameObject>();

        if (save != null)
        {
            // Gives the target an id from Config.uniqueId if it lacks one, so Load can find it
            // again through SaveGameObjectPool.
            if (!save.hasUniqueId)
            {
                save.uniqueId = Config.uniqueId;
            }

            mTargetId = save.uniqueId;
        }

        // If OnStart rejects the target, this tutorial type is re-enqueued with 3f and this run is
        // stopped unsolved.
        if (OnStart())
        {
            ShowNextElement();
        }
        else
        {
            TutorialSystem.GetInstance().EnqueueTutorial(GetType(), 3f);
            TutorialSystem.GetInstance().StopTutorial(this, false);
        }
    }

    public void LoadTutorial(int progress, long targetId, long highlightId, int activeSeconds)
    {
        // Returns at once; the restore runs as a coroutine on the TutorialSystem instance.
        TutorialSystem.GetInstance().StartCoroutine(Load(progress, targetId, highlightId, activeSeconds));
    }

    IEnumerator Load(int progress, long targetId, long highlightId, int activeSecondsIn)
    {
        // Restores the stored seconds and restarts the clock, so time before the save is not
        // counted twice.
        activeSeconds = activeSecondsIn;
        activeSince = DateTime.Now;

        mElementProgress = progress;
        mTargetId = targetId;
        mHighlightId = highlightId;

        // Waits one frame at a time until the save game has loaded and the game is neither in the
        // menu nor reloading a cloud save, so the id lookups below see the loaded objects.
        while (!GlobalGameObjects.SaveGameManager.FinishedLoading() || GlobalGameObjects.StateHandler.GetState() == StateHandler.State.Menu
            || GlobalGameObjects.StateHandler.GetState() == StateHandler.State.CloudSaveReload)
        {
            yield return null;
        }

        // A saved id wins. -1 means the target had no SaveGameObject, so FindTarget chooses one.
        if (mTargetId >= 0)
        {
            mTarget = SaveGameObjectPool.GetGameObjectByUniqueId(mTargetId);
        }
        else
        {
            mTarget = FindTarget();
        }

        // Rebuilds the element queue. Its result is ignored, so loading continues even without a
        // target.
        OnStart();

        if (mHighlightId >= 0)
        {
            GameObject highlightTarget = SaveGameObjectPool.GetGameObjectByUniqueId(mHighlightId);

            if (highlightTarget != null)
            {
                SetHightlight(highlightTarget);
            }
        }

        TutorialElement lastTutorial = null;
        // Dequeues mElementProgress steps without showing them. With [Arrow, Bubble, Board] and
        // progress 2, mCurrentElement ends as Bubble, lastTutorial as Arrow, and only Board stays
        // queued. With progress 4 the queue runs dry, mCurrentElement becomes null and
        // lastTutorial is Board.
        for (int i = 0; i < mElementProgress; i++)
        {
            lastTutorial = mCurrentElement;
            if (mTutorialElements.Count > 0)
            {
                mCurrentElement = mTutorialElements.Dequeue();
            }
            else
            {
                mCurrentElement = null;
            }
        }

        if (mCurrentElement != null)
        {
            mCurrentElement.Show();
        }
        else if (lastTutorial != null)
        {
            // A run whose queue was exhausted after a board step is restored as active rather than
            // left available.
            TutorialElementBoard board = lastTutorial as TutorialElementBoard;
            if (board != null)
            {
                mState = TutorialState.kStateActive;
            }
        }

        // Subclass hook, called after the state and current step are restored.
        OnLoaded();
        yield break;
    }

    public bool HasElementsLeft(bool includeArrows = true)
    {
        // && binds tighter than ||, so any queued step counts. With includeArrows false, a current
        // arrow alone returns false.
        return mTutorialElements.Count > 0 || mCurrentElement != null && (includeArrows || mCurrentElement.GetType() != typeof(TutorialElementArrow));
    }

    public void ShowNextElement()
    {
        if (mCurrentElement != null)
        {
            mCurrentElement.Hide();
            mCurrentElement = null;
        }

        // Incremented even when the queue is empty, so Load skips past all steps and lands in the
        // finished state.
        ++mElementProgress;

        if (mTutorialElements.Count > 0)
        {
            mCurrentElement = mTutorialElements.Dequeue();
            mCurrentElement.Show();
        }
        else
        {
            // Runs on every call that finds the queue empty, not only the first.
            UnlockTutorialItems();

            // if we have some items to show, show them
            if (mOpenShopOnQueueEnd && mTutorialItems.Count > 0)
            {
                GlobalGameObjects.ShopHud.OpenShopLater(mTutorialItems);
            }

            if (mSolveOnQueueEnd)
            {
                TutorialSystem.GetInstance().StopTutorial(this, true);

                // show check mark
                if (mTarget != null && GetShowCheckmark())
                {
                    // The checkmark appears at the target's world position; subclasses turn it off
                    // through GetShowCheckmark.
                    GlobalGameObjects.CheckmarkController.ShowCheckmark(mTarget.transform.position);
                }
            }
        }
    }

    void UnlockTutorialItems()
    {
        // Collects only items that ShopItemHolder knows and that unlock for the first time, then
        // shows one ItemUnlockMessage holding all their icons.
        List<IIconSupplier> lockedItems = new List<IIconSupplier>();

        for (int i = 0; i < mTutorialItems.Count; i++)
        {
            ShopItem item = ShopItemHolder.GetInstance().GetItem(mTutorialItems[i]);
            bool firstUnlock = item != null && item.Unlock();
            if (item != null && firstUnlock) // only if item was actually unlocked (hasn't been unlocked before)
            {
                lockedItems.Add(item);
            }
        }

        // if there are any items to show, show the "new item" message
        if (lockedItems.Count > 0)
        {
            List<GameObject> uiObjects = new List<GameObject>();

            for (int i = 0; i < lockedItems.Count; i++)
            {
                uiObjects.Add(lockedItems[i].SupplyIcon());
            }

            MessageSystem.ShowMessage<ItemUnlockMessage>(uiObjects);
        }
    }

    public TutorialElement GetNextElement()
    {
        // Peeks without dequeuing; null when no step is queued.
        return mTutorialElements.Count > 0 ? mTutorialElements.Peek() : null;
    }

    public bool ShouldEnd()
    {
        // True once the last step has been dequeued, even while it still shows as mCurrentElement.
        return mTutorialElements.Count == 0 && mSolveOnQueueEnd;
    }

    public bool IsAvailable()
    {
        return mState == TutorialState.kStateAvailable;
    }

    /// <summary>
    /// Picks a sheep without a tutorial, preferring adults, then babies, then sleeping sheep.
    /// Returns null when there are no sheep or all of them have tutorials. Every sheep must carry a
    /// SheepChallengeHandler, since hasTutorial is read on it.
    /// </summary>
    public virtual GameObject FindTarget()
    {
        List<FlockSheep> sheeps = GlobalGameObjects.FlockManager.mSheeps;

        if (sheeps.Count > 0)
        {
            SheepChallengeHandler closestChallengedAdult = null;
            float bestAdultPos = float.MaxValue;


            SheepChallengeHandler closestNonChallengedBaby = null;
            float bestBabyPos = float.MaxValue;

            SheepChallengeHandler closestNonChallengedSleepingSheep = null;
            float bestSleepingSheepPos = float.MaxValue;

            // iterate over all sheep that don't have tutorials yet
            for (int i = 0; i < sheeps.Count; ++i)
            {
                SheepChallengeHandler cSheep = sheeps[i].GetComponent<SheepChallengeHandler>();
                if (!cSheep.hasTutorial)
                {
                    // calculate screen space distance to screen center
                    float xPosDif = Camera.main.WorldToScreenPoint(sheeps[i].transform.position).x - Camera.main.pixelWidth / 2;

                    // store closest non-challenged sheep based on type (adult sheep, sleeping and baby sheep )
                    if (sheeps[i].IsBaby())
                    {
                        // A candidate replaces the kept one if none is kept, if the kept one has a
                        // challenge and this one has none, or if it is closer to the screen centre
                        // in horizontal pixels. On a 1000 px wide screen, a sheep at x 620 (offset
                        // 120) loses to one at x 430 (offset -70).
                        if (closestNonChallengedBaby == null || (closestNonChallengedBaby.hasChallenge && !cSheep.hasChallenge) || Mathf.Abs(xPosDif) < Mathf.Abs(bestBabyPos))
                        {
                            closestNonChallengedBaby = cSheep;
                            bestBabyPos = xPosDif;
                        }
                    }
                    else if (sheeps[i].GetComponent<StateSleeping>() != null) // sleeping check
                    {
                        // The same rule applies to sleeping sheep, recognised by a StateSleeping
                        // component. A sleeping baby is grouped as a baby because that check comes
                        // first.
                        if (closestNonChallengedSleepingSheep == null || (closestNonChallengedSleepingSheep.hasChallenge && !cSheep.hasChallenge) || Mathf.Abs(xPosDif) < Mathf.Abs(bestSleepingSheepPos))
                        {
                            closestNonChallengedSleepingSheep = cSheep;
                            bestSleepingSheepPos = xPosDif;
                        }
                    }
                    else
                    {
                        // The same rule applies to every remaining sheep.
                        if (closestChallengedAdult == null || (closestChallengedAdult.hasChallenge && !cSheep.hasChallenge) || Mathf.Abs(xPosDif) < Mathf.Abs(bestAdultPos))
                        {
                            closestChallengedAdult = cSheep;
                            bestAdultPos = xPosDif;
                        }
                    }
                }
            }

            // prioritize on adult sheep
            if (closestChallengedAdult != null)
            {
                return closestChallengedAdult.gameObject;
            }

            // baby sheep are prio second
            if (closestNonChallengedBaby != null)
            {
                return closestNonChallengedBaby.gameObject;
            }

            // sleeping sheep as last fallback
            if (closestNonChallengedSleepingSheep != null)
            {
                return closestNonChallengedSleepingSheep.gameObject;
            }
        }

        return null;
    }

    protected void InitHighlight(string description, TutorialElementArrow.Direction direction, float height)
    {
        // Stored for later SetHightlight calls. Call this before the first highlight, as
        // TutorialFeedSheep does in OnStart.
        mHighlightDescription = description;
        mHighlightDirection = direction;
        mHighlightOffset = height;
    }

    protected void SetHightlight(GameObject target)
    {
        SaveGameObject save = target.GetComponent<SaveGameObject>();

        if (save != null)
        {
            // Id and object are recorded only for targets with a SaveGameObject, so only those
            // highlights can be restored by Load. The display shows the highlight either way.
            if (!save.hasUniqueId)
            {
                save.uniqueId = Config.uniqueId;
            }

            mHighlightId = save.uniqueId;
            mHighlightedObject = target;
        }

        // HideHighlight later passes this index back to the display to remove the highlight.
        mDisplayHighlightIndex = TutorialSystem.GetInstance().GetTutorialDisplay().ShowHighlight(target, mHighlightDescription, mHighlightDirection, mHighlightOffset);
    }

    protected void HideElements()
    {
        // Hides the current step and the highlight but keeps the remaining queue; CleanUp and
        // Reset are what clear it.
        if (mCurrentElement != null)
        {
            mCurrentElement.Hide();
            mCurrentElement = null;
        }

        HideHighlight();
    }

    public void CleanUp(bool success)
    {
        // The balloon is keyed by this tutorial's type name.
        GlobalGameObjects.ChallengeController.DestroyBalloon(GetType().ToString(), success);

        HideElements();

        mTutorialElements.Clear();
    }

    public GameObject GetTarget()
    {
        return mTarget;
    }

    public long GetTargetId()
    {
        return mTargetId;
    }

    public long GetHighlightId()
    {
        return mHighlightId;
    }

    public TutorialState GetState()
    {
        return mState;
    }

    public void Unlock()
    {
        // Only Locked moves to Available; every other state is left alone.
        if (mState == TutorialState.kStateLocked)
        {
            mState = TutorialState.kStateAvailable;
        }
    }

    public void SetState(TutorialState newState)
    {
        // Done is final for this setter, though OnSolved and Init assign mState directly.
        if (mState != TutorialState.kStateDone)
        {
            mState = newState;
        }
    }

    public virtual void OnSolved()
    {
        // Sets Done directly, has every sheep constrain its values, logs the active time and
        // cleans up with success. Subclasses call this first and then queue the next tutorial.
        mState = TutorialState.kStateDone;

        List<FlockSheep> sheeps = GlobalGameObjects.FlockManager.mSheeps;
        for (int i = 0; i < sheeps.Count; i++)
        {
            sheeps[i].ConstrainValues();
        }

        GoogleAnalyticsHandler.LogEvent("TUTORIAL_SOLVED", GetType().ToString(), activeSeconds);

        CleanUp(true);
    }

    public virtual bool GetShowCheckmark()
    {
        return true;
    }

    public virtual void OnLoaded()
    {
    }

    /// <summary>
    /// Subclasses call this first and enqueue steps only when it returns true.
    /// </summary>
    protected virtual bool OnStart()
    {
        return mTarget != null;
    }

    public virtual void OnSkip()
    {
        // Grants the items and constrains the sheep like OnSolved does, but neither sets Done nor
        // cleans up.
        UnlockTutorialItems();

        List<FlockSheep> sheeps = GlobalGameObjects.FlockManager.mSheeps;

        for (int i = 0; i < sheeps.Count; i++)
        {
            sheeps[i].ConstrainValues();
        }
    }

    public virtual void OnSheepDied(float numberOfSheepLeft)
    {
        // Reacts only when no sheep are left while a sheep target is highlighted. It then clears
        // and resets the run, re-enqueues it with 3f and stops it unsolved.
        if (numberOfSheepLeft == 0 && mState == TutorialState.kStateHighlight && mTarget != null && mTarget.GetComponent<FlockSheep>() != null)
        {
            CleanUp(false);
            Reset();

            TutorialSystem.GetInstance().EnqueueTutorial(GetType(), 3f);
            TutorialSystem.GetInstance().StopTutorial(this, false);
        }
    }

    public virtual void OnTutorialObjectAdded(TutorialObject tutorialObject)
    {
    }

    public virtual void OnTargetRemoved(GameObject newTarget = null)
    {
        // Reset empties the queue, so a restart on newTarget begins from a fresh Init.
        HideElements();
        Reset();

        TutorialSystem.GetInstance().StopTutorial(this, false);

        // if there are more targets available, choose the next one (recursion!)
        if (newTarget != null)
        {
            TutorialSystem.GetInstance().ShowTutorial(GetType(), newTarget);
        }
        else if (enqueueOnTargetRemoved)
        {
            TutorialSystem.GetInstance().EnqueueTutorial(GetType(), 3f);
        }
    }

    void HideHighlight()
    {
        // Clears index, id and object only when a highlight is shown.
        if (mDisplayHighlightIndex >= 0)
        {
            TutorialSystem.GetInstance().GetTutorialDisplay().HideHighlight(mDisplayHighlightIndex);
            mDisplayHighlightIndex = -1;
            mHighlightId = -1;
            mHighlightedObject = null;
        }
    }

    public void OnHighlightedObjectRemoved(GameObject oldObject)
    {
        // Does nothing unless a highlight is shown. Otherwise it moves the highlight to the first
        // object of the same pool type in ObjectPool's pasture list, if there is one, reusing the
        // stored description, direction and offset.
        if (mDisplayHighlightIndex >= 0)
        {
            HideHighlight();

            // try to grab a new highlight target
            if (oldObject != null)
            {
                SaveGameObjectPool pool = oldObject.GetComponent<SaveGameObjectPool>();
                if (pool != null) // make sure the object is poolable
                {
                    List<GameObject> newObjects = ObjectPool.GetInstance().GetObjectsInPasture(pool.type);
                    if (newObjects != null && newObjects.Count > 0) // if there are any other objects, choose one of them
                    {
                        SetHightlight(newObjects[0]);
                    }
                }
            }
        }
    }

    public GameObject GetHighlightedObject()
    {
        return mHighlightedObject;
    }
}
