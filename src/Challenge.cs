/*
 * Base component for a quest: a subclass defines reward, target and priority, and this class
 * tracks progress, timing, saving and payout. StartChallenge asks the shared controller for a
 * difficulty and derives reward, target, experience and starting amount from it, then calls
 * Initialize. Progress arrives through OnProgress until IsSolved holds, after which Solved logs
 * analytics, updates statistics and pays the reward. SaveToString writes the state as ";
 * "-separated fields with the type name first. CreateChallengeFromSaveString adds a component of
 * that type to the controller's object, and LoadFromSaveString reads the remaining fields back by
 * position.
 */
using UnityEngine;

using System;
using System.Collections.Generic;


public abstract class Challenge : MonoBehaviour
{
    /// <summary>
    /// Field separator for save strings; a saved value that contains it would split into extra
    /// fields.
    /// </summary>
    public static string VALUE_SEPERATING_SEQUENCE = "; ";
    public static int PRIORITY_SHEEP_NEEDS_CRITICAL = 10;
    public static int PRIORITY_SHEEP_NEEDS = 5;
    public static int PRIORITY_SEASONAL = 3;
    public static int PRIORITY_RESOURCE_HIGH = 2;
    public static int PRIORITY_RESOURCE_LOW = 1;
    public static int PRIORITY_LOW = -1;
    /// <summary>
    /// Never assigned, so it is 0.
    /// </summary>
    public static int PRIORITY_DEFAULT;

    /// <summary>
    /// Shared by all challenges and filled lazily by StartChallenge, GetChallengeIcon and
    /// CreateChallengeFromSaveString.
    /// </summary>
    protected static ChallengeController mChallengeController;

    public System.Type tutorialType;
    public TutorialElementChallenge tutorialElement;
    public int currentAmount = 0;
    /// <summary>
    /// Seconds accumulated before activeSince; the activeSeconds getter adds the time elapsed since
    /// then.
    /// </summary>
    private int _activeSeconds = 0;
    public virtual void OnFlockSizeChange() { }
    protected abstract int GetRewardAmount(float difficulty);

    public int rewardAmount { get; protected set; }

    public int targetAmount { get; protected set; }

    public float difficulty { get; protected set; }

    public int experience { get; protected set; }

    public Vector3 balloonPosition { get; protected set; }
    
    /// <summary>
    /// For example, _activeSeconds 40 with activeSince 20 seconds ago gives 60. Loading resets
    /// activeSince to now, so time from earlier sessions comes only from the stored value.
    /// </summary>
    public int activeSeconds { get { return _activeSeconds + Convert.ToInt32((DateTime.Now - activeSince).TotalSeconds); } set { _activeSeconds = value; } }

    /// <summary>
    /// PlaceHolder means progress from any item counts; a specific item restricts OnProgress to
    /// that item.
    /// </summary>
    protected ItemEnum mItem = ItemEnum.PlaceHolder;
    private DateTime activeSince = DateTime.MinValue;
    /// <summary>
    /// MaxValue marks a challenge whose timer has not started; GetSecondsLeft then reports the full
    /// duration.
    /// </summary>
    private DateTime timeActivated = DateTime.MaxValue;
    /// <summary>
    /// Adds to or overwrites the current amount and reports whether it changed. For example, with
    /// currentAmount 2, OnProgress(3) gives 5 and returns true, while OnProgress(2, false) returns
    /// false.
    /// </summary>
    public virtual bool OnProgress(int fulfilled, bool increment = true, ItemEnum item = ItemEnum.PlaceHolder)
    {
        if (mItem == ItemEnum.PlaceHolder || mItem == item)
        {
            int oldAmount = currentAmount;
            if (increment)
            {
                currentAmount += fulfilled;
            }
            else
            {
                currentAmount = fulfilled;
            }
            return oldAmount != currentAmount;
        }
        return false;
    }

    /// <summary>
    /// The default target is the difficulty truncated, so 3.7 gives 3.
    /// </summary>
    protected virtual int GetAmountOfRepititions(float difficulty)
    {
        return (int)difficulty;
    }

    /// <summary>
    /// Difficulty is read first because reward, target and experience are all derived from it;
    /// Initialize runs last so that subclasses see the final values.
    /// </summary>
    public void StartChallenge()
    {
        if (mChallengeController == null)
        {
            mChallengeController = GlobalGameObjects.ChallengeController;
        }
        difficulty = mChallengeController.GetDifficulty();
        rewardAmount = GetRewardAmount(difficulty);
        targetAmount = GetAmountOfRepititions(difficulty);
        experience = GetExperienceAmount(difficulty);
        currentAmount = GetInitialAmount();
        activeSince = DateTime.Now;
        // Starting a challenge does not start its timer; ActivateChallenge does that.
        timeActivated = DateTime.MaxValue;
        Initialize();
    }

    protected virtual void Initialize() { }

    public virtual void Reset()
    {
        activeSeconds = 0;
        currentAmount = 0;
    }

    public virtual Type GetTypeOfChallenge()
    {
        return GetType();
    }

    public virtual bool IsAvailable()
    {
        return true;
    }

    /// <summary>
    /// Priority for challenges that produce a resource. Stock at or below tolerance gives
    /// PRIORITY_RESOURCE_LOW, and stock within tolerance of the maximum gives PRIORITY_LOW. For
    /// example, with max 50 and tolerance 3, stock 2 gives 1, stock 48 gives -1 and stock 20 gives
    /// 0. The low check comes first, so it wins when the two ranges overlap.
    /// </summary>
    protected int GetPriorityToCreateResource(Resource resource, int tolerance = 3)
    {
        int current = GlobalGameObjects.ResourceManager.ResourceAmounts[resource];
        int max = GlobalGameObjects.ResourceManager.ResourceMax[resource];
        if (current <= tolerance)
        {
            return PRIORITY_RESOURCE_LOW;
        }
        else if (current >= max - tolerance)
        {
            return PRIORITY_LOW;
        }
        return PRIORITY_DEFAULT;
    }

    /// <summary>
    /// Mirrors GetPriorityToCreateResource for challenges that consume a resource: scarce stock
    /// gives PRIORITY_LOW, and stock near the maximum gives PRIORITY_RESOURCE_HIGH.
    /// </summary>
    protected int GetPriorityToSpendResource(Resource resource, int tolerance = 3)
    {
        int current = GlobalGameObjects.ResourceManager.ResourceAmounts[resource];
        int max = GlobalGameObjects.ResourceManager.ResourceMax[resource];
        if (current <= tolerance)
        {
            return PRIORITY_LOW;
        }
        else if (current >= max - tolerance)
        {
            return PRIORITY_RESOURCE_HIGH;
        }
        return PRIORITY_DEFAULT;
    }

    /// <summary>
    /// Averages the spend priority of each currency in the item's price, weighted by amount. For
    /// example, 30 of a resource near its maximum (priority 2) and 10 of a scarce one (priority -1)
    /// give (60 − 10) / 40 = 1.25, rounded to 1. An unknown item, or a price list whose amounts sum
    /// to 0, gives 0.
    /// </summary>
    protected int GetPriorityToSpendResourceForItem(ItemEnum itemType)
    {
        float priority = 0;
        ShopItem item = ShopItemHolder.GetInstance().GetItem(itemType);
        if (item != null)
        {
            int weight = 0;
            List<ShopItem.CurrencyPrices> prices = item.itemPrice;
            for (int i = 0; i < prices.Count; ++i)
            {
                weight += prices[i].amount;
                priority += GetPriorityToSpendResource(prices[i].resource) * prices[i].amount;
            }
            if (weight > 0)
            {
                priority /= weight;
            }
        }
        return Mathf.RoundToInt(priority);
    }

    public virtual int GetPriority()
    {
        return PRIORITY_DEFAULT;
    }

    protected virtual int GetInitialAmount()
    {
        return 0;
    }

    public virtual void OnChallengeStarted() { }

    /// <summary>
    /// Matches icons by the runtime class name, not by GetTypeOfChallenge, and returns null when
    /// none matches.
    /// </summary>
    public virtual ChallengeController.ChallengeIcon GetChallengeIcon()
    {
        if (mChallengeController == null)
        {
            mChallengeController = GlobalGameObjects.ChallengeController;
        }
        foreach (ChallengeController.ChallengeIcon icon in mChallengeController.ChallengeIcons)
        {
            if (icon.TypeName.Equals(GetType().Name))
            {
                return icon;
            }
        }
        return null;
    }

    public virtual string GetChallengeDescription()
    {
        return string.Empty;
    }

    /// <summary>
    /// The field order here must match the positions LoadFromSaveString reads: type, current
    /// amount, difficulty, target, reward, experience, tutorial type, balloon position, item,
    /// active seconds and activation time. A missing tutorial type is written as "null", which
    /// Type.GetType turns back into null on load.
    /// </summary>
    public virtual string SaveToString(Vector3 balloonPosition)
    {
        string tutorialTypeName = "null";
        if (tutorialType != null)
        {
            tutorialTypeName = tutorialType.ToString();
        }
        string saveString = string.Empty
            + GetTypeOfChallenge().Name + VALUE_SEPERATING_SEQUENCE
            + currentAmount + VALUE_SEPERATING_SEQUENCE
            + difficulty + VALUE_SEPERATING_SEQUENCE
            + targetAmount + VALUE_SEPERATING_SEQUENCE
            + rewardAmount + VALUE_SEPERATING_SEQUENCE
            + experience + VALUE_SEPERATING_SEQUENCE
            + tutorialTypeName + VALUE_SEPERATING_SEQUENCE
            + SaveGameValueSerializer.ToSaveGameValue(balloonPosition) + VALUE_SEPERATING_SEQUENCE
            + mItem.ToString() + VALUE_SEPERATING_SEQUENCE
            + activeSeconds + VALUE_SEPERATING_SEQUENCE
            + SaveGameValueSerializer.ToSaveGameValue(timeActivated)
            ;
        return saveString;
    }

    /// <summary>
    /// Index 0 names the concrete class, which Type.GetType must resolve; the new component is
    /// attached to the controller's game object before its fields are loaded.
    /// </summary>
    public static Challenge CreateChallengeFromSaveString(string s)
    {
        if (mChallengeController == null)
        {
            mChallengeController = GlobalGameObjects.ChallengeController;
        }
        string[] saveValues = s.Split(new string[] { VALUE_SEPERATING_SEQUENCE }, StringSplitOptions.RemoveEmptyEntries);
        Challenge challenge = mChallengeController.gameObject.AddComponent(Type.GetType(saveValues[0])) as Challenge;
        challenge.LoadFromSaveString(s);
        return challenge;
    }

    /// <summary>
    /// Defaults are set before parsing, so a string with fewer fields keeps them, and the timer
    /// counts as activated now. Each pass resets count and runs the ten checks, so the k-th check
    /// matches index k; index 0, the type name, matches none of them.
    /// </summary>
    protected virtual void LoadFromSaveString(string s)
    {
        balloonPosition = Vector3.up * 3.0f;
        activeSince = DateTime.Now;
        timeActivated = DateTime.Now;
        string[] saveValues = s.Split(new string[] { VALUE_SEPERATING_SEQUENCE }, StringSplitOptions.RemoveEmptyEntries);
        int index = 0;
        int count = 0;
        while (index < saveValues.Length)
        {
            if (++count == index)
            {
                currentAmount = int.Parse(saveValues[index]);
            }
            if (++count == index)
            {
                difficulty = float.Parse(saveValues[index]);
            }
            if (++count == index)
            {
                targetAmount = int.Parse(saveValues[index]);
            }
            if (++count == index)
            {
                rewardAmount = int.Parse(saveValues[index]);
            }
            if (++count == index)
            {
                experience = int.Parse(saveValues[index]);
            }
            if (++count == index)
            {
                tutorialType = Type.GetType(saveValues[index]);
            }
            if (++count == index)
            {
                balloonPosition = (Vector3)SaveGameValueSerializer.FromSaveGameValue(saveValues[index], typeof(Vector3));
            }
            if (++count == index)
            {
                mItem = (ItemEnum)Enum.Parse(typeof(ItemEnum), saveValues[index]);
            }
            if (++count == index)
            {
                activeSeconds = int.Parse(saveValues[index]);
            }
            if (++count == index)
            {
                timeActivated = (DateTime)SaveGameValueSerializer.FromSaveGameValue(saveValues[index], typeof(DateTime));
            }
            ++index;
            count = 0;
        }
    }

    /// <summary>
    /// Ratio of current amount to target; for example, 3 of 4 gives 0.75. Values above 1 are
    /// possible because OnProgress does not cap the amount.
    /// </summary>
    public virtual float GetProgress()
    {
        return (float)currentAmount / (float)targetAmount;
    }

    /// <summary>
    /// Experience defaults to three times the reward, so a reward of 5 gives 15.
    /// </summary>
    protected virtual int GetExperienceAmount(float difficulty)
    {
        return 3 * GetRewardAmount(difficulty);
    }

    public override string ToString()
    {
        return GetType().ToString();
    }

    /// <summary>
    /// Tutorial challenges finish their tutorial and log under a different event, and bonus quests
    /// update a different statistic.
    /// </summary>
    public virtual void Solved()
    {
        if (tutorialType != null)
        {
            GoogleAnalyticsHandler.LogEvent("TUTORIAL_SOLVED", GetType().ToString(), activeSeconds);
            TutorialSystem.GetInstance().FinishTutorial(tutorialType);
        }
        else
        {
            GoogleAnalyticsHandler.LogEvent("CHALLENGE_SOLVED", GetType().ToString(), activeSeconds);
        }
        
        if (this.GetChallengeType() == ChallengeType.GemQuest)
        {
            GlobalGameObjects.StatisticsManager.UpdateStatisticsToken(StatisticsManager.StatisticsTokenIdentifier.SolvedBonusQuests, 1.0f);
        }
        else
        {
            GlobalGameObjects.StatisticsManager.UpdateStatisticsToken(StatisticsManager.StatisticsTokenIdentifier.SolvedQuests);
        }   

        // The reward shown in the challenge popup is paid here, once: the resource at once, the
        // experience as bubbles from the challenge's balloon, which then goes.
        ChallengeController controller = GlobalGameObjects.ChallengeController;
        // The balloon is looked up by the full type name; if it is gone, the saved balloonPosition
        // is used as the origin of the bubbles.
        ChallengeBalloon balloon = controller.GetBalloon<ChallengeBalloon>(GetType().ToString());
        GlobalGameObjects.ResourceManager.AddResource(controller.GetRewardType(this), rewardAmount, true);
        ExpBubbles.Spawn(experience, balloon != null ? balloon.transform.position : balloonPosition);
        controller.DestroyBalloon(GetType().ToString(), true);
    }

    /// <summary>
    /// A target of 0 or less counts as solved at once.
    /// </summary>
    public bool IsSolved()
    {
        return currentAmount >= targetAmount;
    }

    public void ActivateChallenge()
    {
        timeActivated = DateTime.Now;
    }

    public virtual int GetDuration()
    {
        return 0;
    }

    /// <summary>
    /// Subclasses opt into a time limit by returning a positive duration.
    /// </summary>
    public bool IsTimedChallenge()
    {
        return GetDuration() > 0;
    }

    /// <summary>
    /// Counts down from activation: a duration of 300 activated 120 seconds ago gives 180, and the
    /// result goes below zero once time is up.
    /// </summary>
    public int GetSecondsLeft()
    {
        if (timeActivated == DateTime.MaxValue)
        {
            return GetDuration();
        }
        return GetDuration() - (int)(DateTime.Now - timeActivated).TotalSeconds;
    }
    public enum ChallengeType
    {
        Challenge = 0,
        GemQuest = 1
    }

    /// <summary>
    /// Subclasses override this to be treated as bonus quests in Solved.
    /// </summary>
    public virtual ChallengeType GetChallengeType()
    {
        return ChallengeType.Challenge;
    }
}
