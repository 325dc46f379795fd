/*
 * Runs the game's quests. At setup it finds every Challenge subclass by reflection and attaches
 * one instance of each as a component: gem-quest types go to mGemQuests and all others to
 * mAllChallenges. Update counts down, then marks a sheep with an exclamation mark.
 * ActivateChallengeForSheep picks a gem quest or a weighted random regular challenge, shows a
 * start popup and, on confirmation, spawns a progress balloon. Progress reported through
 * OnChallengeProgress updates that balloon, and solved challenges are removed. Gem quests also run
 * on a schedule of wall-clock start/end slots, which HandleGemQuestTimings keeps in order, and the
 * SaveGameValue properties turn this state into strings and back.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using DarkTonic.MasterAudio;
using galrerel;

public class
    ChallengeController : MonoBehaviour, ISavegameSerializeable, INotificationProvider
{
    #region Constants

    /// <summary>
    /// Length of a gem quest window in hours, counted from its start. GetDifficulty also uses it as
    /// the cap on player level.
    /// </summary>
    private const int HOURS_FOR_GEM_QUEST = 10;
    /// <summary>
    /// Number of days between the start of one scheduled gem quest slot and the next, counted from
    /// slot 0.
    /// </summary>
    private const int DAYS_BETWEEN_GEM_CHALLENGES = 2;
    /// <summary>
    /// Scheduled slots after slot 0 start at this hour of the local day, on the full hour.
    /// </summary>
    private const int HOUR_OF_DAY_FOR_GEM_QUESTS = 9;
    /// <summary>
    /// Number of slots in the start/end time arrays. Slot 0 always holds the current or next gem
    /// quest window.
    /// </summary>
    private const int GEM_QUESTS_IN_ADVANCE = 2;

    #endregion

    #region Variables

    #region Properties

    /// <summary>
    /// Seconds left until Update tries to put an exclamation mark on a sheep. The backing field
    /// starts at float.MaxValue, so nothing fires until ResetTimeToNextChallenge or SkipWaitTime
    /// sets a real value.
    /// </summary>
    [SaveGameValue]
    public float timeToNextChallenge {
        get {
            return mTimeToNextChallenge;
        }
        set {
            mTimeToNextChallenge = value;
        }
    }

    /// <summary>
    /// Seconds of play with no popup open since the last regular challenge start popup.
    /// ResetTimeToNextChallenge subtracts it from the default wait when no challenge is running.
    /// </summary>
    [SaveGameValue]
    public float timeSinceLastChallengeStart { get; set; }

    /// <summary>
    /// Persists the recency order of challenge types, newest first, as a "; "-joined string of type
    /// names.
    /// </summary>
    [SaveGameValue]
    public string saveSortedChallenges {
        get {
            // Initialize returns at once after its first run. Here it makes sure the challenge
            // templates exist before the list is read.
            Initialize();
            // Type.Name leaves out any namespace, and the setter resolves each entry with
            // Type.GetType. A type is therefore found again by that bare name.
            return string.Join("; ",
                sortedChallenges.Select(y => y.Name).ToArray());
        }
        set {
            // RemoveEmptyEntries makes an empty save string give an empty order list instead of
            // one blank name.
            string[] sortedChallengesArray = value.Split(new[] { "; " },
                StringSplitOptions.RemoveEmptyEntries);
            List<Type> sortedList = new List<Type>();
            for (int i = 0; i < sortedChallengesArray.Length; i++) {
                // Names that do not resolve are logged and dropped, so the loaded order can be
                // shorter than the saved one.
                Type elementType = Type.GetType(sortedChallengesArray[i]);
                if (elementType != null) {
                    sortedList.Add(Type.GetType(sortedChallengesArray[i]));
                } else {
                    Debug.Log("Challenge with name " + sortedChallengesArray[i]
                        + " does not exist!");
                }
            }
            if (sortedChallenges == null) {
                Initialize();
            }
            // The loaded list replaces the whole order. ChooseNextChallenge later appends any
            // template type the list lacks.
            sortedChallenges = sortedList;
        }
    }

    /// <summary>
    /// Saves each running regular challenge together with its balloon position, each followed by
    /// "||". A challenge whose balloon can't be found is left out of the save and a warning is
    /// logged.
    /// </summary>
    [SaveGameValue]
    public string saveCurrentChallenges {
        get {
            if (mCurrentChallenges == null || mCurrentChallenges.Count == 0) {
                return string.Empty;
            }
            string currentChallengesString = string.Empty;
            foreach (KeyValuePair<Type, Challenge> item in mCurrentChallenges) {
                // Balloons are keyed by the challenge type's full name, the same key
                // OnChallengeInitiated uses to create them.
                ChallengeBalloon balloon = GetBalloon<ChallengeBalloon>(item.Key.ToString());
                if (balloon != null) {
                    Vector3 position = balloon.transform.position;
                    currentChallengesString = currentChallengesString
                        + item.Value.SaveToString(position) + "||";
                } else {
                    Debug.LogWarning("Balloon for challenge " + item.Value.ToString()
                        + " could not be found!");
                }
            }
            return currentChallengesString;
        }
        set {
            if (!string.IsNullOrEmpty(value)) {
                string[] challengesAsString = value.Split(
                    new[] { "||" }, StringSplitOptions.RemoveEmptyEntries);
                for (int i = 0; i < challengesAsString.Length; i++) {
                    Challenge challenge = Challenge.CreateChallengeFromSaveString(
                        challengesAsString[i]);
                    // Dictionary.Add throws if the type is already a key, so loading expects
                    // mCurrentChallenges to hold no challenge of the same type.
                    mCurrentChallenges.Add(challenge.GetType(), challenge);
                }
            }
        }
    }

    /// <summary>
    /// Reading normalizes the slots through HandleGemQuestTimings before returning them, so saves
    /// hold cleaned-up times. Writing assigns the array as given.
    /// </summary>
    [SaveGameValue]
    public DateTime[] gemQuestStartTimes {
        get {
            HandleGemQuestTimings();
            return _gemQuestStartTimes;
        }
        set {
            _gemQuestStartTimes = value;
        }
    }

    [SaveGameValue]
    public DateTime[] gemQuestEndTimes {
        get {
            HandleGemQuestTimings();
            return _gemQuestEndTimes;
        }
        set {
            _gemQuestEndTimes = value;
        }
    }

    /// <summary>
    /// Saves the running gem quest with its balloon position, or with Vector3.zero if no balloon is
    /// registered for it.
    /// </summary>
    [SaveGameValue]
    public string saveCurrentGemQuest {
        get {
            if (currentGemQuest == null) {
                return string.Empty;
            }
            ChallengeBalloon gemBalloon
                = GetBalloon<ChallengeBalloon>(currentGemQuest.GetType().ToString());
            Vector3 position = Vector3.zero;
            if (gemBalloon != null) {
                position = gemBalloon.transform.position;
            }
            return currentGemQuest.SaveToString(position);
        }
        set {
            if (!string.IsNullOrEmpty(value)) {
                currentGemQuest = Challenge.CreateChallengeFromSaveString(value);
                // Restarts the one-second watcher, so a loaded gem quest is removed once its
                // window has passed.
                StartCoroutine(CheckTimedQuest());
            }
        }
    }

    /// <summary>
    /// Master switch for gem quest scheduling. Initialize sets it to false, and AllowGemQuests,
    /// StartGemQuest and StartChallenge with a gem type set it to true.
    /// </summary>
    [SaveGameValue]
    public bool allowGemQuests {
        get {
            return _allowGemQuests;
        }
        set {
            _allowGemQuests = value;
        }
    }

    #endregion

    #region Inspector variables

    /// <summary>
    /// Wait times are in seconds, because Update subtracts Time.deltaTime from the countdown. MIN
    /// is the floor used when no challenge is running.
    /// </summary>
    [Header("Configuration:")]
    [SerializeField]
    private float MIN_TIME_BETWEEN_CHALLENGES;

    [SerializeField]
    private float DEFAULT_TIME_BETWEEN_CHALLENGES;

    [SerializeField]
    private float MAX_TIME_BETWEEN_CHALLENGES;

    /// <summary>
    /// Cap on how many regular challenges run at once, compared against integer counts.
    /// ChooseNextChallenge also uses it as the number of most recent types whose priority is forced
    /// down.
    /// </summary>
    [SerializeField]
    private float MAX_NUMBER_OF_CHALLENGES = 3;

    /// <summary>
    /// When assigned, ChooseNextChallenge starts the type named by this asset instead of the one it
    /// rolled.
    /// </summary>
    public TextAsset testChallenge = null;

    [Header("Balloons:")]
    public GameObject tutorialBalloonPrefab;

    public GameObject challengeBalloonPrefab;
    public GameObject gemChallengeBalloon;

    #endregion

    #region Private variables

    private bool mRegisteredToSavegameCallback;

    /// <summary>
    /// One template instance per non-gem Challenge type. Templates are asked for availability and
    /// priority; running challenges are separate components added later.
    /// </summary>
    private List<Challenge> mAllChallenges;
    /// <summary>
    /// Running regular challenges, at most one per type.
    /// </summary>
    private Dictionary<Type, Challenge> mCurrentChallenges = new Dictionary<Type, Challenge>();

    [HideInInspector]
    public ChallengeIcon[] ChallengeIcons;

    [HideInInspector]
    public ChallengeRewardType[] Rewards;

    /// <summary>
    /// Built on first use by GetRewardType from the Rewards table.
    /// </summary>
    [HideInInspector]
    public Dictionary<Type, Resource> RewardMap;

    /// <summary>
    /// Recency order of regular challenge types; index 0 is the one chosen most recently.
    /// </summary>
    List<Type> sortedChallenges = new List<Type>();

    /// <summary>
    /// True while some sheep carries the exclamation mark. It stops the countdown in Update.
    /// </summary>
    private bool mExistingExclamationMark;
    private float mTimeToNextChallenge = float.MaxValue;
    private List<SheepChallengeHandler> mSheepChallengeHandlers;
    private bool mInitialized;
    /// <summary>
    /// Live balloons keyed by identifier, usually a challenge type's full name.
    /// </summary>
    private Dictionary<string, GameObject> mBalloons = new Dictionary<string, GameObject>();

    private SheepChallengeHandler mHandlerWithExclamationMark;
    /// <summary>
    /// Set while a start popup is shown. OnChallengeProgress ignores all progress until a popup
    /// callback clears it.
    /// </summary>
    private bool mStartPopupIsOpen;

    /// <summary>
    /// Template instances of the gem-quest types, from which ChooseNextGemQuest picks.
    /// </summary>
    private List<Challenge> mGemQuests;
    private Challenge currentGemQuest;

    /// <summary>
    /// Parallel arrays, one entry per slot. DateTime.MinValue marks an empty slot.
    /// </summary>
    private DateTime[] _gemQuestStartTimes = new DateTime[GEM_QUESTS_IN_ADVANCE];
    private DateTime[] _gemQuestEndTimes = new DateTime[GEM_QUESTS_IN_ADVANCE];
    private bool _allowGemQuests;

    #endregion

    #endregion

    #region Public methods

    void Awake()
    {
        Initialize();
    }

    /// <summary>
    /// Generic shorthand that forwards typeof(T) to the Type-based overload.
    /// </summary>
    public void OnChallengeProgress<T>(int numberOfSolves = 1,
        bool increment = true, ItemEnum item = ItemEnum.PlaceHolder,
        Vector3? position = null) where T : Challenge
    {
        OnChallengeProgress(typeof(T), numberOfSolves, increment, item, position);
    }

    /// <summary>
    /// Waits for save loading to finish so challenges react to the restored flock. The flag makes
    /// sure the loading callback is registered only once.
    /// </summary>
    public void OnFlockSizeChange()
    {
        if (GlobalGameObjects.SaveGameManager == null
            || GlobalGameObjects.SaveGameManager.FinishedLoading()) {
            UpdateOnFlockSizeChange();
        } else if (!mRegisteredToSavegameCallback) {
            mRegisteredToSavegameCallback = true;
            GlobalGameObjects.SaveGameManager.OnFinishedLoading += UpdateOnFlockSizeChange;
        }
    }

    /// <summary>
    /// When reached through the loading event, unsubscribes first so the handler runs once.
    /// </summary>
    private void UpdateOnFlockSizeChange()
    {
        if (mRegisteredToSavegameCallback) {
            mRegisteredToSavegameCallback = false;
            GlobalGameObjects.SaveGameManager.OnFinishedLoading -= UpdateOnFlockSizeChange;
        }

        // Avoid collection modifed errors, should the flock size change an active challenge.
        Challenge[] currentChallenges = mCurrentChallenges.Values.ToArray();
        for (int i = 0; i < currentChallenges.Length; i++) {
            currentChallenges[i].OnFlockSizeChange();
        }
    }

    /// <summary>
    /// Sends progress to the running regular challenge of this type, or else to the gem quest if
    /// its type matches. Any other type, or any call while a start popup is open, is ignored.
    /// </summary>
    public void OnChallengeProgress(
        Type type,
        int numberOfSolves = 1,
        bool increment = true,
        ItemEnum item = ItemEnum.PlaceHolder,
        Vector3? position = null)
    {
        if (!mStartPopupIsOpen) {
            Challenge challenge = null;

            if (mCurrentChallenges.ContainsKey(type)) {
                challenge = mCurrentChallenges[type];
            } else if (currentGemQuest != null && currentGemQuest.GetType() == type) {
                challenge = currentGemQuest;
            }

            if (challenge == null) {
                return;
            }

            float oldProgress = challenge.GetProgress();
            // Balloon and checkmark are updated only when OnProgress reports that the challenge
            // handled the event.
            if (challenge.OnProgress(numberOfSolves, increment, item)) {
                ChallengeBalloon balloon = GetBalloon<ChallengeBalloon>(type.ToString());

                if (balloon != null) {
                    balloon.OnProgress(challenge.GetProgress());
                }

                // The checkmark appears only when progress actually rose, so a call that lowers or
                // keeps progress shows none.
                if (challenge.GetProgress() > oldProgress) {
                    if (position != null) {
                        GlobalGameObjects.CheckmarkController.ShowCheckmark((Vector3)position);
                    } else if (balloon != null) { // no position specified, falling back to balloon position.
                        // Without a given position, the checkmark is placed 0.45 units to the
                        // right of the balloon.
                        Vector3 offset = new Vector3(0.45f, 0, 0);
                        GlobalGameObjects.CheckmarkController.ShowCheckmark(
                            balloon.transform.position + offset);
                    }
                }

                if (challenge.IsSolved()) {
                    if (challenge.GetChallengeType() == Challenge.ChallengeType.GemQuest) {
                        GoogleAnalyticsHandler.LogEvent("SPECIAL_CHALLENGE_SOLVED", challenge.GetTypeOfChallenge().ToString(), challenge.rewardAmount);
                        // A gem quest solved within the last hour of slot 0's window adds progress
                        // to an achievement. Other solved challenges add to a different one.
                        if (DateTime.Now > _gemQuestEndTimes[0].AddHours(-1)) {
                            GlobalGameObjects.AchievementManager.AddProgress("grp.com.hg.cloudsandsheep2.notamomenttoosoon", 1);
                        }
                    } else {
                        GlobalGameObjects.AchievementManager.AddProgress("grp.com.hg.cloudsandsheep2.thegoodshepherd", 1);
                    }
                    // Removal with success shows the solved message and destroys the challenge
                    // component.
                    RemoveCurrentChallenge(type, true);
                    SocialQuestManager.CallEvent(new SocialQuestManager.SolveAQuestEvent());
                }
            }
        }
    }

    /// <summary>
    /// Scans the assembly that declares Challenge and adds one component per subclass. Each is
    /// sorted by its reported ChallengeType into the gem list or the regular list. Both lists are
    /// cleared before refilling.
    /// </summary>
    private void SetupAllChallenges()
    {
        var challengeTypes = Assembly.GetAssembly(typeof(Challenge)).GetTypes();
        challengeTypes = challengeTypes.Where(x => x.IsSubclassOf(typeof(Challenge))).ToArray();

        if (mAllChallenges == null) {
            mAllChallenges = new List<Challenge>();
        }

        if (mGemQuests == null) {
            mGemQuests = new List<Challenge>();
        }

        mAllChallenges.Clear();
        mGemQuests.Clear();

        for (int i = 0; i < challengeTypes.Length; i++) {
            Type currentType = challengeTypes[i];
            Challenge currentChallenge
                = gameObject.AddComponent(currentType) as Challenge;

            if (currentChallenge.GetChallengeType() == Challenge.ChallengeType.GemQuest) {
                mGemQuests.Add(currentChallenge);
            } else {
                mAllChallenges.Add(currentChallenge);
            }
        }
    }

    /// <summary>
    /// Opens slot 0 starting one minute in the past. IsGemQuestCurrentlyActive uses a strict start
    /// &lt; now test, so the window counts as active at once.
    /// </summary>
    public void AllowGemQuests()
    {
        allowGemQuests = true;
        _gemQuestStartTimes[0] = DateTime.Now.AddMinutes(-1);
        _gemQuestEndTimes[0] = DateTime.Now.AddHours(HOURS_FOR_GEM_QUEST);
        HandleGemQuestTimings();
    }

    /// <summary>
    /// This method starts a gem quest immediately.
    /// </summary>
    public void StartGemQuest()
    {
        // Works like AllowGemQuests, then calls HandleNewGemQuest. With slot 0 active and no
        // current gem quest, that call picks a quest and shows its popup.
        allowGemQuests = true;
        _gemQuestStartTimes[0] = DateTime.Now.AddMinutes(-1);
        _gemQuestEndTimes[0] = DateTime.Now.AddHours(HOURS_FOR_GEM_QUEST);
        HandleGemQuestTimings();
        HandleNewGemQuest();
    }

    public float GetDifficulty()
    {
        // Player level capped at 10. For example, level 4 gives 4 and level 25 gives 10.
        return Mathf.Min(GlobalGameObjects.PlayerStats.Level, HOURS_FOR_GEM_QUEST);
    }

    /// <summary>
    /// Ends a gem quest or regular challenge of the given type, as solved or as failed. On failure
    /// its balloon is destroyed; regular challenges also log the skip and reset the countdown.
    /// </summary>
    private void RemoveCurrentChallenge(Type type, bool success)
    {
        if (currentGemQuest != null && type == currentGemQuest.GetType()) {
            if (success) {
                MessageSystem.ShowMessage<QuestSolvedMessage>(currentGemQuest);
                currentGemQuest.Solved();
                // Marking slot 0 empty lets HandleGemQuestTimings move the next scheduled slot
                // into slot 0.
                _gemQuestStartTimes[0] = DateTime.MinValue;
                _gemQuestEndTimes[0] = DateTime.MinValue;
                HandleGemQuestTimings();
            } else {
                DestroyBalloon(type.ToString(), false);
            }
            // Unity's Destroy removes the component at the end of the frame. The reference is
            // cleared right away so CheckTimedQuest's loop ends.
            Destroy(currentGemQuest);
            currentGemQuest = null;
        }

        if (mCurrentChallenges.ContainsKey(type)) {
            if (success) {
                MessageSystem.ShowMessage<QuestSolvedMessage>(mCurrentChallenges[type]);
                mCurrentChallenges[type].Solved();
            } else {
                GoogleAnalyticsHandler.LogEvent("CHALLENGE_SKIPPED", type.ToString(), mCurrentChallenges[type].activeSeconds);
                DestroyBalloon(type.ToString(), false);
            }
            Destroy(mCurrentChallenges[type]);
            mCurrentChallenges.Remove(type);
            // The countdown is recomputed after removal, so the wait reflects the new number of
            // running challenges.
            ResetTimeToNextChallenge();
        }
    }

    /// <summary>
    /// True when the current time lies strictly inside any slot's start and end.
    /// </summary>
    private bool IsGemQuestCurrentlyActive()
    {
        for (int i = 0; i < _gemQuestEndTimes.Length; i++) {
            if (_gemQuestEndTimes[i] > DateTime.Now
                && _gemQuestStartTimes[i] < DateTime.Now) {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Acts only when forced, or when no gem quest is running and a window is open. Without an
    /// explicit type it picks uniformly among available gem types, and returns null if none is
    /// available.
    /// </summary>
    private Challenge ChooseNextGemQuest(
        bool forced = false, Type challengeType = null)
    {
        if (forced
            || (currentGemQuest == null && IsGemQuestCurrentlyActive())) {

            Type type = challengeType;

            if (challengeType == null) {
                List<Type> availableTypes = new List<Type>(mGemQuests.Count);
                for (int i = 0; i < mGemQuests.Count; i++) {
                    if (mGemQuests[i].IsAvailable()) {
                        availableTypes.Add(mGemQuests[i].GetType());
                    }
                }

                if (availableTypes.Count > 0) {
                    type = availableTypes[UnityEngine.Random.Range(
                        0, availableTypes.Count)];
                }
            }

            if (type != null) {
                Challenge gemChallenge = gameObject.AddComponent(type) as Challenge;
                currentGemQuest = gemChallenge;
                // Starts the watcher that removes this quest once no gem window is active.
                StartCoroutine(CheckTimedQuest());
                return gemChallenge;
            }
        }

        return null;
    }

    /// <summary>
    /// Picks a regular challenge by position-weighted random. Available, non-running types are
    /// sorted by ascending priority, and the entry at list position i weighs i*i*max(priority,1).
    /// For example, priorities 1, 2 and 3 weigh 0, 2 and 12, out of 14 in total: a roll of 1–2
    /// picks the second and 3–14 the third. The first entry never wins, and with zero or one
    /// candidate the total is 0, so a warning is logged and null returned.
    /// </summary>
    private Challenge ChooseNextChallenge()
    {
        List<KeyValuePair<Type, int>> allChallenges = new List<KeyValuePair<Type, int>>();

        for (int i = 0; i < mAllChallenges.Count; i++) {
            Type currentType = mAllChallenges[i].GetType();
            // Appends template types the saved order lacks, so every template gets a recency
            // position.
            if (!sortedChallenges.Contains(currentType)) {
                sortedChallenges.Add(currentType);
            }
        }

        for (int i = 0; i < sortedChallenges.Count; i++) {
            Type challengeType = sortedChallenges[i];
            for (int j = 0; j < mAllChallenges.Count; j++) {
                Challenge challenge = mAllChallenges[j];
                if (challengeType == challenge.GetType()) {
                    if (challenge.IsAvailable() && !mCurrentChallenges.ContainsKey(challengeType)) {
                        int priority = challenge.GetPriority();

                        // Types among the first MAX_NUMBER_OF_CHALLENGES positions of the recency
                        // list are forced to Challenge.PRIORITY_LOW, whatever their own priority.
                        if (i < MAX_NUMBER_OF_CHALLENGES) {
                            priority = Challenge.PRIORITY_LOW;
                        }

                        bool inserted = false;
                        // Inserting before the first strictly greater priority keeps the list
                        // ascending. Types with equal priority stay in recency order.
                        for (int k = 0; k < allChallenges.Count; k++) {
                            if (allChallenges[k].Value > priority) {
                                allChallenges.Insert(k, new KeyValuePair<Type, int>(challengeType, priority));
                                inserted = true;
                                break;
                            }
                        }

                        if (!inserted) {
                            allChallenges.Add(new KeyValuePair<Type, int>(challengeType, priority));
                        }
                    }
                    // Each type matches exactly one template, so the search stops at the first
                    // match.
                    break;
                }
            }
        }

        int maxPossibleValue = 0;
        for (int i = 0, maxIterations = allChallenges.Count; i < maxIterations; i++) {
            var priority = allChallenges[i].Value;
            // Priorities of zero or below are treated as 1 so they still carry weight.
            if (priority < 1) {
                priority = 1;
            }
            maxPossibleValue = maxPossibleValue + i * i * priority;
        }

        // Unity's integer Random.Range excludes the upper bound, so the roll runs from 1 to
        // maxPossibleValue.
        int value = UnityEngine.Random.Range(1, 1 + maxPossibleValue);
        int tested = 0;
        for (int i = 0, maxIterations = allChallenges.Count; i < maxIterations; i++) {
            var priority = allChallenges[i].Value;
            if (priority < 1) {
                priority = 1;
            }
            tested = tested + (i * i) * priority;
            if (tested >= value) {
                Type challengeType = allChallenges[i].Key;

                if (testChallenge != null) {
                    challengeType = Type.GetType(testChallenge.name);
                }

                // A new component is created; the template in mAllChallenges stays unchanged.
                Challenge challenge = gameObject.AddComponent(challengeType) as Challenge;
                mCurrentChallenges.Add(challenge.GetType(), challenge);

                // The chosen type moves to the front of the recency order.
                sortedChallenges.Remove(challengeType);
                sortedChallenges.Insert(0, challengeType);

                return challenge;
            }
        }

        Debug.LogWarning("Couldn't find challenge!");
        return null;
    }

    public void SkipWaitTime()
    {
        // With the countdown at zero, the next Update that passes its checks calls
        // ActivateSheepChallengeHandler.
        mTimeToNextChallenge = 0;
    }

    #endregion

    #region Private methods

    /// <summary>
    /// Called from Awake and lazily from several entry points. The flag makes later calls return at
    /// once.
    /// </summary>
    private void Initialize()
    {
        if (mInitialized) {
            return;
        }

        mInitialized = true;
        allowGemQuests = false;

        mSheepChallengeHandlers = new List<SheepChallengeHandler>();

        SetupAllChallenges();

        // The watcher exits at once when no gem quest exists yet.
        StartCoroutine(CheckTimedQuest());

        // When a camera shot ends in the game rather than the menu, a due gem quest may start.
        GlobalGameObjects.MainMenuController.onCamerashotEnded += OnCameraShotEnded;

        GlobalGameObjects.NotificationController.RegisterNotificationProvider(this);
    }

    /// <summary>
    /// Checks once per second whether the gem window has ended and, if so, removes the quest as
    /// failed.
    /// </summary>
    private IEnumerator CheckTimedQuest()
    {
        while (currentGemQuest != null) {
            if (!IsGemQuestCurrentlyActive()) {
                GoogleAnalyticsHandler.LogEvent("SPECIAL_CHALLENGE_MISSED", "special " + currentGemQuest.GetType().ToString(), 1);
                // Removal sets currentGemQuest to null, which ends the loop.
                RemoveCurrentChallenge(currentGemQuest.GetType(), false);
            }

            yield return new WaitForSeconds(1);
        }
    }

    /// <summary>
    /// Until the campfire tutorial is finished, the countdown is float.MaxValue. While challenges
    /// run, the wait lerps from DEFAULT to MAX based on their count. For example, DEFAULT 60, MAX
    /// 180 and a cap of 3 give 60–120 s with one running and 120–180 s with two.
    /// </summary>
    private void ResetTimeToNextChallenge()
    {
        if (!TutorialSystem.GetInstance().IsTutorialFinished<TutorialCampfire>()) {
            mTimeToNextChallenge = float.MaxValue;
        } else if (mCurrentChallenges.Count > 0 && MAX_NUMBER_OF_CHALLENGES > 1) {
            /*We want this formula to return a random value
             between DEFAULT_TIME_BETWEEN_CHALLENGES and MAX_TIME_BETWEEN_CHALLENGES.
             There are MAX_NUMBER_OF_CHALLENGES-1 possible outcomes.

             We need (mCurrentChallenges.Count+random.Value-1)/(MAX_NUMBER_OF_CHALLENGES-1)
             to fall within the range (0,1), as it needs to be equal to a percentage
             that we pass to the Mathf.Lerp method like so:
             Mathf.Lerp(DEFAULT_TIME_BETWEEN_CHALLENGES,
                MAX_TIME_BETWEEN_CHALLENGES,
                (mCurrentChallenges.Count+random-1)/(MAX_NUMBER_OF_CHALLENGES-1)).

             Out of the three variables in the dividend as shown above,
             mCurrentChallenges.Count remains the same while the random.Value
             can only fall within the range (0,1)*
             and the MAX_NUMBER_OF_CHALLENGES is enough to give us
             the percentage desired. Thus, in Mathf.Lerp, the percentage
             will percent will fall within the range (0,1)*.

             All of this can be achieved by the following formula*/
            mTimeToNextChallenge = DEFAULT_TIME_BETWEEN_CHALLENGES + (MAX_TIME_BETWEEN_CHALLENGES - DEFAULT_TIME_BETWEEN_CHALLENGES) * (UnityEngine.Random.value + mCurrentChallenges.Count - 1) / (MAX_NUMBER_OF_CHALLENGES - 1);
        } else {
            // With nothing running, or a cap of 1 or less, the wait is DEFAULT minus the time
            // since the last start, but not below MIN. For example, 60 − 45 with MIN 10 gives 15.
            mTimeToNextChallenge = Mathf.Max(
                MIN_TIME_BETWEEN_CHALLENGES,
                DEFAULT_TIME_BETWEEN_CHALLENGES - timeSinceLastChallengeStart);
        }
    }

    public void AddSheepChallengeHandler(SheepChallengeHandler instance)
    {
        // Initialize creates the handler list, so it must run before the list is used. Duplicate
        // registrations are ignored.
        Initialize();

        if (!mSheepChallengeHandlers.Contains(instance)) {
            mSheepChallengeHandlers.Add(instance);
        }
    }

    public void RemoveExclamationMarkFromSheep(SheepChallengeHandler instance)
    {
        // if the SheepChallengeHandler is the one standing in the flock, with the exclamation mark.
        if (instance == mHandlerWithExclamationMark) {
            mHandlerWithExclamationMark = null;
            mExistingExclamationMark = false;
            // Only the current carrier clears the mark state, and the countdown then starts again.
            ResetTimeToNextChallenge();
        }
    }

    public void RemoveSheepChallengeHandler(SheepChallengeHandler instance)
    {
        Initialize();

        // List.Remove returns true only if the handler was registered, so unknown handlers leave
        // the mark state alone.
        if (mSheepChallengeHandlers.Remove(instance)) {
            RemoveExclamationMarkFromSheep(instance);
        }
    }

    /// <summary>
    /// Gem quests always reward gems. Other types look themselves up in the Rewards table and fall
    /// back to HappyStars if they have no entry.
    /// </summary>
    public Resource GetRewardType(Challenge challenge)
    {
        Resource type = Resource.HappyStars;

        if (challenge.GetChallengeType() == Challenge.ChallengeType.GemQuest) {
            return Resource.Gem;
        }

        if (RewardMap == null) {
            RewardMap = new Dictionary<Type, Resource>();

            for (int i = 0; i < Rewards.Length; i++) {
                // The table is built once. Each typeName is resolved with Type.GetType and becomes
                // a dictionary key.
                RewardMap.Add(Type.GetType(Rewards[i].typeName), Rewards[i].resource);
            }
        }

        Resource mapped;
        if (challenge != null && RewardMap.TryGetValue(challenge.GetType(), out mapped)) {
            type = mapped;
        }

        return type;
    }

    /// <summary>
    /// Called for the sheep that was tapped. The mark state is cleared first, and a due gem quest
    /// takes precedence over a regular challenge.
    /// </summary>
    public void ActivateChallengeForSheep(GameObject sheep)
    {
        mHandlerWithExclamationMark = null;
        mExistingExclamationMark = false;

        Challenge challenge = ChooseNextGemQuest();

        if (challenge == null) {
            challenge = ChooseNextChallenge();
        }

        if (challenge != null) {
            // The countdown is reset before the popup, so it already counts the new challenge
            // added by ChooseNextChallenge.
            ResetTimeToNextChallenge();
            challenge.StartChallenge();
            if (challenge.GetChallengeType() == Challenge.ChallengeType.GemQuest) {
                ShowGemPopup(sheep);
            } else if (challenge.GetChallengeType() == Challenge.ChallengeType.Challenge) {
                // Regular challenges get a start popup whose confirm callback spawns the balloon
                // and whose remove callback drops the challenge again.
                PopupQueue.CreatePopup<PopupChallenge>(new PopupQueue.PopupChallengeParameters
                    {
                        Description = challenge.GetChallengeDescription(),
                        TargetIcon = challenge.GetChallengeIcon().Icon,
                        OverlayIcon = challenge.GetChallengeIcon().OverlayIcon,
                        OverlayColor = challenge.GetChallengeIcon().OverlayColor,
                        TargetAmount = challenge.targetAmount,
                        SolvedExpAmount = challenge.experience,
                        SolvedResourceAmount = challenge.rewardAmount,
                        ResourceType = GetRewardType(challenge),
                        CallbackConfirm = GetChallengeAcceptedCallback
                            (challenge, sheep, true),
                        CallbackRemove = GetChallengeRefusedCallback(challenge, sheep),
                        ShopVisibility = PopupQueue.Visibility.kHide,
                        ResourceDisplayVisibility = PopupQueue.Visibility.kHide,
                        AddBackgroundPlane = true,
                        secondsLeft = challenge.GetSecondsLeft(),
                        secondsTotal = challenge.GetDuration()
                    });
                // Restarts the elapsed-time count and blocks progress until the popup is answered.
                timeSinceLastChallengeStart = 0;
                mStartPopupIsOpen = true;
            }
        }
    }

    /// <summary>
    /// Starts a given type directly, for example from a tutorial element. It refuses non-Challenge
    /// types and regular types that are already running.
    /// </summary>
    public Challenge StartChallenge(Type challengeType,
        GameObject target,
        TutorialElementChallenge tutorialElement = null)
    {
        if (!challengeType.IsSubclassOf(typeof(Challenge))) {
            Debug.LogError("Tried to start a challenge, that is " +
                "not a Subclass of the \"Challenge\" class.");
            return null;
        }
        if (mCurrentChallenges.ContainsKey(challengeType)) {
            Debug.LogWarning("Tried to start a challenge, that is already started.");
            return null;
        }

        Challenge challenge = gameObject.AddComponent(challengeType) as Challenge;

        if (challenge != null) {
            challenge.tutorialElement = tutorialElement;
            challenge.StartChallenge();
            if (challenge.GetChallengeType() == Challenge.ChallengeType.GemQuest) {
                // AllowGemQuests opens slot 0 now, before the watcher starts. Otherwise
                // CheckTimedQuest could find no active window and drop the quest at once.
                AllowGemQuests();
                currentGemQuest = challenge;
                StartCoroutine(CheckTimedQuest());
                ShowGemPopup(target);
            } else {
                mCurrentChallenges.Add(challenge.GetType(), challenge);
                PopupQueue.CreatePopup<PopupChallenge>(new PopupQueue.PopupChallengeParameters
                {
                    Description = challenge.GetChallengeDescription(),
                    TargetIcon = challenge.GetChallengeIcon().Icon,
                    OverlayIcon = challenge.GetChallengeIcon().OverlayIcon,
                    OverlayColor = challenge.GetChallengeIcon().OverlayColor,
                    TargetAmount = challenge.targetAmount,
                    SolvedExpAmount = challenge.experience,
                    SolvedResourceAmount = challenge.rewardAmount,
                    ResourceType = GetRewardType(challenge),
                    CallbackConfirm = GetChallengeAcceptedCallback(challenge, target, true),
                    CallbackRemove = GetChallengeRefusedCallback(challenge, target),
                    ShopVisibility = PopupQueue.Visibility.kHide,
                    ResourceDisplayVisibility = PopupQueue.Visibility.kHide,
                    AddBackgroundPlane = true,
                    secondsLeft = challenge.GetSecondsLeft(),
                    secondsTotal = challenge.GetDuration()
                }
                );
            }

            // Set in both branches, because both show a popup.
            mStartPopupIsOpen = true;
            return challenge;
        }
        return null;
    }

    /// <summary>
    /// Challenges tied to a tutorial get no remove callback. Others get one that ends the challenge
    /// as failed, frees the sheep and closes the popup state.
    /// </summary>
    public Action GetChallengeRefusedCallback(Challenge challenge, GameObject sheep)
    {

        if (challenge.tutorialType != null ||
            challenge.tutorialElement != null) {
            return null;
        }
        return
            new Action(() => {
                RemoveCurrentChallenge(challenge.GetType(), false);

                if (sheep != null) {
                    // Ends the sheep's current state after a short delay.
                    StartCoroutine(ResetSheepState(sheep));
                }

                mStartPopupIsOpen = false;
            });
    }

    /// <summary>
    /// Popups pass newChallenge true, which activates the challenge and spawns its balloon.
    /// Balloons pass false, so confirming on a balloon neither re-activates the challenge nor
    /// spawns another balloon.
    /// </summary>
    public Action GetChallengeAcceptedCallback(Challenge challenge,
        GameObject sheep,
        bool newChallenge)
    {
        return new Action(
            () => {
                mStartPopupIsOpen = false;

                if (newChallenge) {
                    challenge.ActivateChallenge();
                }

                if (challenge.tutorialElement != null) {
                    challenge.tutorialElement.OnConfirm();
                }

                // The balloon is created unless the challenge's tutorial type has already been
                // finished.
                if (challenge.tutorialType == null ||
                    (!TutorialSystem.GetInstance()
                        .IsTutorialFinished(challenge.tutorialType))) {

                    if (newChallenge) {
                        OnChallengeInitiated(sheep, challenge, true);
                    }
                }

                if (sheep != null) {
                    StartCoroutine(ResetSheepState(sheep));
                }
            }
        );
    }

    private void OnChallengeInitiated(GameObject sheep, Challenge challenge, bool playSound = true)
    {
        // The balloon goes 2 units above the sheep, or at height 3 above the origin when there is
        // no sheep.
        Vector3 balloonPosition = sheep != null
            ? sheep.transform.position + Vector3.up * 2f
            : Vector3.up * 3f;

        OnChallengeInitiated(balloonPosition, challenge, playSound);
    }

    /// <summary>
    /// The balloon's identifier is the challenge type's full name. Its own confirm and refuse
    /// callbacks carry no sheep.
    /// </summary>
    private void OnChallengeInitiated(Vector3 position, Challenge challenge, bool playSound = true)
    {
        CreateChallengeBalloon(challenge.GetType().ToString(),
            position,
            challenge.GetChallengeDescription(),
            challenge.GetChallengeIcon().Icon,
            challenge.GetChallengeIcon().OverlayIcon,
            challenge.GetChallengeIcon().OverlayColor,
            GetRewardType(challenge),
            challenge.rewardAmount,
            challenge.targetAmount,
            challenge.experience,
            GetChallengeAcceptedCallback(challenge, null, false),
            GetChallengeRefusedCallback(challenge, null),
            challenge.GetChallengeType() == Challenge.ChallengeType.GemQuest,
            playSound
        );

        challenge.OnChallengeStarted();

        ChallengeBalloon balloon
            = GetBalloon<ChallengeBalloon>(challenge.ToString());
        if (balloon != null) {
            balloon.OnProgress(challenge.GetProgress());
        }
    }

    /// <summary>
    /// The countdown runs only while no popup is open, no sheep is marked, and fewer than the
    /// maximum number of challenges run. Timed challenges whose time is up are removed as failed.
    /// </summary>
    private void Update()
    {
        if (!GlobalGameObjects.PopupManager.IsPopupOpen()) {
            timeSinceLastChallengeStart += Time.deltaTime;
            if (!mExistingExclamationMark
                && mCurrentChallenges.Count < MAX_NUMBER_OF_CHALLENGES) {

                if (mTimeToNextChallenge > 0) {
                    mTimeToNextChallenge -= Time.deltaTime;
                } else {
                    ActivateSheepChallengeHandler();
                }
            }
        }

        if (mCurrentChallenges.Count > 0) {
            // Iterates a copy, because removal changes the dictionary.
            List<Challenge> challengesToCheck = mCurrentChallenges.Values.ToList();
            for (int i = 0; i < challengesToCheck.Count; i++) {
                if (challengesToCheck[i].IsTimedChallenge() &&
                    challengesToCheck[i].GetSecondsLeft() <= 0) {
                    RemoveCurrentChallenge(
                        challengesToCheck[i].GetType(),
                        false
                    );
                }
            }
        }
    }

    public void OnSheepLoadedWithExclamationMark(SheepChallengeHandler s)
    {
        // Restores the mark state for a sheep loaded from a save that already shows the mark.
        mHandlerWithExclamationMark = s;
        mExistingExclamationMark = true;
    }

    /// <summary>
    /// Scans handlers from a random start index, wrapping around. The first free handler that is
    /// neither IsBaby nor sleeping wins. Otherwise a random sleeping sheep is chosen, then a random
    /// entry from nonBabies, which holds the IsBaby ones.
    /// </summary>
    private void ActivateSheepChallengeHandler()
    {
        if (!mExistingExclamationMark) {
            var nonBabies = new List<SheepChallengeHandler>();
            var sleepingSheep = new List<SheepChallengeHandler>();

            // pick a random sheepChallengeHandler instance
            if (mSheepChallengeHandlers.Count > 0) {
                int startIndex
                    = UnityEngine.Random.Range(0, mSheepChallengeHandlers.Count);

                for (int i = 0;
                    i < mSheepChallengeHandlers.Count && !mExistingExclamationMark;
                    i++) {

                    // Wraps the index around; with 5 handlers and start 3 the order is 3, 4, 0, 1,
                    // 2.
                    int idx = startIndex + i < mSheepChallengeHandlers.Count
                        ? startIndex + i
                        : startIndex + i - mSheepChallengeHandlers.Count;

                    SheepChallengeHandler handler = mSheepChallengeHandlers[idx];

                    // Handlers already busy with a tutorial or challenge are skipped entirely.
                    if (!handler.hasTutorial && !handler.hasChallenge) {
                        var sheep = handler.GetComponent<FlockSheep>();

                        if (sheep != null && sheep.IsBaby()) {
                            nonBabies.Add(handler);
                        } else {
                            if (handler.GetComponent<StateSleeping>() != null) {
                                sleepingSheep.Add(handler);
                            } else {
                                mHandlerWithExclamationMark = handler;
                                break;
                            }
                        }
                    }
                }
            }

            if (mHandlerWithExclamationMark == null && sleepingSheep.Count > 0) {
                // there isn't any "normal" sheep available, but adult sleeping ones
                mHandlerWithExclamationMark
                    = sleepingSheep[UnityEngine.Random.Range(0, sleepingSheep.Count)];
            }

            if (mHandlerWithExclamationMark == null && nonBabies.Count > 0) {
                // there isn't any sleeping sheep available, but non-busy babies
                mHandlerWithExclamationMark
                    = nonBabies[UnityEngine.Random.Range(0, nonBabies.Count)];
            }

            if (mHandlerWithExclamationMark != null) {
                var childAdded = mHandlerWithExclamationMark.AddExclamationMark();
                // The flag is set only when the mark was actually attached. Otherwise the
                // countdown stays at or below zero and the next Update tries again.
                if (childAdded) {
                    mExistingExclamationMark = true;
                }
            }
        }
    }

    private IEnumerator ResetSheepState(GameObject sheep)
    {
        // Waits 0.05 s, then ends whatever state the sheep's state machine is in.
        yield return new WaitForSeconds(0.05f);
        var stateMachine = sheep.GetComponent<SheepStateMachine>();
        if (stateMachine != null) {
            stateMachine.EndState();
        }
    }

    private List<T> Shuffle<T>(List<T> list)
    {
        // Moves a random element to the end three times per element, working in place. The same
        // list is returned, and an empty list is left as it is.
        for (int i = list.Count() * 3; i > 0; i--) {
            T item = list[UnityEngine.Random.Range(0, list.Count)];
            list.Remove(item);
            list.Add(item);
        }
        return list;
    }

    public void CreateTutorialBalloon(
        string identifier,
        Vector3 position,
        string description,
        string animation,
        int xp,
        bool playSound = true)
    {
        // Does nothing if a balloon already uses this identifier. Otherwise it takes a pooled
        // tutorial balloon and registers it.
        if (!mBalloons.ContainsKey(identifier)) {
            var pool = ObjectPool.GetInstance();
            GameObject balloon = pool.GetObject(ObjectPool.ObjectType.kBalloonTutorial, position: position);
            var balloonModule = balloon.GetComponent<TutorialBalloon>();

            balloonModule.InitData(identifier, description, animation, xp);
            if (playSound) {
                MasterAudio.PlaySound3DAtVector3AndForget("BalloonSpawn", position);
            }

            mBalloons.Add(identifier, balloon);
        }
    }

    public void CreateChallengeBalloon(string identifier,
        Vector3 position,
        string description,
        Sprite icon,
        Sprite overlayIcon,
        Color overlayColor,
        Resource resourceType,
        int resourceAmount,
        int targetAmount,
        int expAmount,
        Action callbackConfirm,
        Action callbackRemove,
        bool isGemChallenge,
        bool playSound = true)
    {
        // An identifier that already has a balloon is ignored, so the existing balloon keeps its
        // data and callbacks.
        if (!mBalloons.ContainsKey(identifier)) {
            var pool = ObjectPool.GetInstance();
            // Gem challenges use a separate pool type and the ChallengeGemBalloon module. Both
            // modules take the same data.
            GameObject balloon = pool.GetObject(
                isGemChallenge ? ObjectPool.ObjectType.kBalloonChallengeGem
                    : ObjectPool.ObjectType.kBalloonChallenge,
                position: position);

            if (isGemChallenge) {
                ChallengeGemBalloon gemBalloonModule
                    = balloon.GetComponent<ChallengeGemBalloon>();
                gemBalloonModule.InitData(identifier,
                    description,
                    icon,
                    overlayIcon,
                    overlayColor,
                    resourceType,
                    targetAmount,
                    resourceAmount,
                    expAmount,
                    callbackConfirm,
                    callbackRemove);
            } else {
                ChallengeBalloon balloonModule
                    = balloon.GetComponent<ChallengeBalloon>();
                balloonModule.InitData(identifier,
                    description,
                    icon,
                    overlayIcon,
                    overlayColor,
                    resourceType,
                    targetAmount,
                    resourceAmount,
                    expAmount,
                    callbackConfirm,
                    callbackRemove);
            }

            if (playSound) {
                MasterAudio.PlaySound3DAtVector3AndForget("BalloonSpawn", position);
            }

            mBalloons.Add(identifier, balloon);
        }
    }

    public int GetGemChallengeDuration()
    {
        // Total shown in the gem popup, 36000 s. It is a separate literal from
        // HOURS_FOR_GEM_QUEST, so both have to change together.
        return 10 * 3600; // 10 hours
    }

    public int GetRemainingDurationGemChallenge()
    {
        // Returns 0 with no gem quest. Otherwise it returns the whole seconds until slot 0 ends,
        // which is negative once that time has passed.
        if (currentGemQuest == null) {
            return 0;
        }
        var difference = _gemQuestEndTimes[0] - DateTime.Now;
        return (int)difference.TotalSeconds;
    }

    /// <summary>
    /// Asks the balloon module to play its removal. The identifier is forgotten even when the
    /// GameObject is already gone.
    /// </summary>
    public void DestroyBalloon(string identifier, bool success)
    {
        if (mBalloons.ContainsKey(identifier)) {
            GameObject balloon = mBalloons[identifier];
            if (balloon != null) {
                BalloonModule balloonModule = balloon.GetComponent<BalloonModule>();
                if (balloonModule != null) {
                    balloonModule.DestroyBallon(success);
                }
            }

            mBalloons.Remove(identifier);
        }
    }

    public T GetBalloon<T>(string identifier) where T : BalloonModule
    {
        GameObject balloon = null;
        // Entries whose GameObject Unity reports as destroyed are removed as they are found.
        if (mBalloons.TryGetValue(identifier, out balloon)) {
            if (balloon != null) {
                return balloon.GetComponent<T>();
            } else {
                mBalloons.Remove(identifier);
            }
        }
        return null;
    }

    /// <summary>
    /// Registers a balloon made elsewhere. Objects without a BalloonModule are refused, and an
    /// existing identifier is overwritten with a warning.
    /// </summary>
    public void AddBalloon(string identifier, GameObject balloon)
    {
        if (balloon == null || string.IsNullOrEmpty(identifier)) {
            return;
        }

        if (balloon.GetComponent<BalloonModule>() != null) {
            if (!mBalloons.ContainsKey(identifier)) {
                mBalloons.Add(identifier, balloon);
            } else {
                Debug.LogWarning("GameObject with identifier " + identifier
                    + " was already registered, replaced with "
                    + balloon.name);

                mBalloons[identifier] = balloon;
            }
        } else {
            Debug.LogError("Trying to add a GameObject, that has no "
                + "BalloonModule Component. (" + balloon.name + ")");
        }
    }

    public Challenge GetChallenge(Type challengeType)
    {
        // The gem quest is checked before the regular challenges.
        if (currentGemQuest != null && currentGemQuest.GetType() == challengeType) {
            return currentGemQuest;
        }

        if (mCurrentChallenges.ContainsKey(challengeType)) {
            return mCurrentChallenges[challengeType];
        }

        return null;
    }

    public void OnLoad(List<Type> attributes)
    {
        // After a load, a gem quest whose slot 0 window has ended is removed as failed, then the
        // slots are normalized.
        if (currentGemQuest != null && _gemQuestEndTimes[0] < DateTime.Now) {
            RemoveCurrentChallenge(currentGemQuest.GetType(), false);
        }
        HandleGemQuestTimings();
    }

    public void OnCameraShotEnded(bool intoMenu)
    {
        // Only shots that return to the game may start a due gem quest.
        if (!intoMenu) {
            HandleNewGemQuest();
        }
    }

    #endregion

    #region INotificationProvider implementation

    /// <summary>
    /// For each slot, schedules a notification at its start if that is still ahead, and one hour
    /// before its end if more than an hour remains. For example, an end 5 h away gives a
    /// notification in 14400 s.
    /// </summary>
    public List<NotificationController.Notification> CreateNotifications()
    {
        List<NotificationController.Notification> notifications
            = new List<NotificationController.Notification>(_gemQuestEndTimes.Length * 2);

        for (int i = 0; i < _gemQuestEndTimes.Length; i++) {
            // Convert.ToInt32 rounds the seconds to the nearest whole number.
            double timeToStart = (_gemQuestStartTimes[i] - DateTime.Now).TotalSeconds;
            if (timeToStart > 0) {
                string startText = Language.GetStringWithParams(
                    "T_NOTIFICATION_BONUS_QUEST_START_DESC",
                    "time",
                    _gemQuestStartTimes[i].ToString("H:mm"));
                notifications.Add(new NotificationController.Notification(
                    Language.Get("T_NOTIFICATION_BONUS_QUEST_START_TITLE"),
                    startText, Convert.ToInt32(timeToStart)));
            }

            double timeToSoonExpire = (_gemQuestEndTimes[i] - DateTime.Now).TotalSeconds - 3600;
            if (timeToSoonExpire > 0) {
                string endText = Language.GetStringWithParams(
                    "T_NOTIFICATION_BONUS_QUEST_END_DESC",
                    "time",
                    _gemQuestEndTimes[i].ToString("H:mm"));
                notifications.Add(new NotificationController.Notification(
                    Language.Get("T_NOTIFICATION_BONUS_QUEST_END_TITLE"),
                    endText, Convert.ToInt32(timeToSoonExpire)));
            }

        }

        return notifications;
    }

    #endregion

    #region MonoBehaviour implementation

    private void OnApplicationPause(bool pauseStatus)
    {
        // Acts only on resume. Outside the Game state the check waits for a state-change event.
        if (!pauseStatus) {
            if (allowGemQuests) {
                if (GlobalGameObjects.StateHandler.GetState() == StateHandler.State.Game) {
                    HandleNewGemQuest();
                    HandleGemQuestTimings();
                } else {
                    GlobalGameObjects.StateHandler.OnStateChanged += OnGameStateChanged;
                }
            }
       }
    }

    void OnGameStateChanged(StateHandler.State previous, StateHandler.State current)
    {
        // Runs once the Game state is reached, then unsubscribes.
        if (allowGemQuests && current == StateHandler.State.Game) {
            HandleNewGemQuest();
            HandleGemQuestTimings();
            GlobalGameObjects.StateHandler.OnStateChanged -= OnGameStateChanged;
        }
    }

    /// <summary>
    /// Starts a gem quest if none is running and either a window is open or no slot ends in the
    /// future. With no future window, slot 0 is first opened for 10 hours starting a minute ago.
    /// Nothing happens unless gem quests are allowed.
    /// </summary>
    private void HandleNewGemQuest()
    {
        bool needToStartNewQuest = true;

        for (int i = 0; i < _gemQuestEndTimes.Length; i++) {
            // Empty slots (MinValue) and past windows don't count as scheduled.
            if (_gemQuestEndTimes[i] != DateTime.MinValue && _gemQuestEndTimes[i] > DateTime.Now) {
                needToStartNewQuest = false;
            }
        }

        if (currentGemQuest == null) {
            if (IsGemQuestCurrentlyActive() || needToStartNewQuest) {
                if(allowGemQuests) {
                    if (needToStartNewQuest) {
                        _gemQuestStartTimes[0] = DateTime.Now.AddMinutes(-1);
                        _gemQuestEndTimes[0] = DateTime.Now.AddHours(HOURS_FOR_GEM_QUEST);
                    }
                    ChooseNextGemQuest();
                    // ChooseNextGemQuest can leave it null when no gem type is available.
                    if (currentGemQuest != null) {
                        currentGemQuest.StartChallenge();
                        ShowGemPopup(null);
                    }
                }
            }
        }
    }

    private void ShowGemPopup(GameObject sheep)
    {
        // Reads currentGemQuest directly, so callers must have set it. No remove callback is
        // passed.
        PopupQueue.CreatePopup<PopupGemChallenge>(new PopupQueue.PopupGemChallengeParameters
        {
            Description = currentGemQuest.GetChallengeDescription(),
            TargetIcon = currentGemQuest.GetChallengeIcon().Icon,
            OverlayIcon = currentGemQuest.GetChallengeIcon().OverlayIcon,
            OverlayColor = currentGemQuest.GetChallengeIcon().OverlayColor,
            TargetAmount = currentGemQuest.targetAmount,
            SolvedExpAmount = currentGemQuest.experience,
            SolvedResourceAmount = currentGemQuest.rewardAmount,
            ResourceType = Resource.Gem,
            CallbackConfirm = GetChallengeAcceptedCallback
                (currentGemQuest, sheep, true),
            ShopVisibility = PopupQueue.Visibility.kHide,
            ResourceDisplayVisibility = PopupQueue.Visibility.kHide,
            secondsLeft = GetRemainingDurationGemChallenge(),
            secondsTotal = GetGemChallengeDuration()
            , AddBackgroundPlane = true
            , Headline = "T_GEM_POPUP_HEADLINE"
        }
        );
        mStartPopupIsOpen = true;
    }

    // Sanitizes the timings of gem quests loaded from savegames and cleans up expired quests.
    private void HandleGemQuestTimings()
    {
        // Before gem quests are allowed, the slots are left exactly as they are.
        if (!allowGemQuests) {
            return;
        }

        int expiredGemQuestCount = 0;

        for (int i = 0; i < _gemQuestEndTimes.Length; i++) {
            // Slots whose end has passed are emptied. Only those that held a real time are counted
            // as missed.
            if (_gemQuestEndTimes[i] < DateTime.Now) {
                if (_gemQuestEndTimes[i] != DateTime.MinValue) {
                    expiredGemQuestCount++;
                }
                _gemQuestEndTimes[i] = DateTime.MinValue;
                _gemQuestStartTimes[i] = DateTime.MinValue;
            }
        }

        if (expiredGemQuestCount > 0) {
            GoogleAnalyticsHandler.LogEvent("SPECIAL_CHALLENGE_MISSED", "ignored challenges", expiredGemQuestCount);
        }

        // shift quests to the left
        for (int i = 0; i < _gemQuestEndTimes.Length; i++) {
            // One left-to-right pass. With two slots, an empty slot 0 takes slot 1's times and
            // slot 1 becomes empty.
            if (_gemQuestEndTimes[i] == DateTime.MinValue && i < _gemQuestEndTimes.Length - 1) {
                _gemQuestEndTimes[i] = _gemQuestEndTimes[i + 1];
                _gemQuestStartTimes[i] = _gemQuestStartTimes[i + 1];
                _gemQuestEndTimes[i + 1] = DateTime.MinValue;
                _gemQuestStartTimes[i + 1] = DateTime.MinValue;
            }
        }

        // set up the first quest
        if (_gemQuestStartTimes[0] == DateTime.MinValue) {
            // If slot 0 is still empty, a window opens now and lasts HOURS_FOR_GEM_QUEST hours.
            _gemQuestStartTimes[0] = DateTime.Now;
            _gemQuestEndTimes[0] = DateTime.Now.AddHours(HOURS_FOR_GEM_QUEST);
        }

        // fill in the rest
        for (int i = 0; i < _gemQuestEndTimes.Length; i++) {
            if (_gemQuestStartTimes[i] == DateTime.MinValue) {
                // Each empty slot is derived from slot 0's start at the set hour, plus two days
                // per index. For example, slot 0 starting 14:37:12 gives 9:37:12, then 9:00:12,
                // then 9:00:00; slot 1 then runs 9:00–19:00 two days later.
                _gemQuestStartTimes[i] = _gemQuestStartTimes[0].AddHours(HOUR_OF_DAY_FOR_GEM_QUESTS - _gemQuestStartTimes[0].Hour);
                _gemQuestStartTimes[i] = _gemQuestStartTimes[i].AddMinutes(-_gemQuestStartTimes[i].Minute);
                _gemQuestStartTimes[i] = _gemQuestStartTimes[i].AddSeconds(-_gemQuestStartTimes[i].Second);
                _gemQuestStartTimes[i] = _gemQuestStartTimes[i].AddDays(DAYS_BETWEEN_GEM_CHALLENGES * i);
                _gemQuestEndTimes[i] = _gemQuestStartTimes[i].AddHours(HOURS_FOR_GEM_QUEST);
            }
        }
    }

    #endregion

    /// <summary>
    /// Inspector-editable icon set, with a type name, main sprite, overlay sprite and overlay tint.
    /// ChallengeIcons holds an array of them.
    /// </summary>
    [Serializable]
    public class ChallengeIcon
    {
        public string TypeName;
        public Sprite Icon;
        public Sprite OverlayIcon;
        public Color OverlayColor;
    }

    /// <summary>
    /// One entry of the Rewards table. GetRewardType resolves typeName with Type.GetType and maps
    /// it to the resource.
    /// </summary>
    [Serializable]
    public class ChallengeRewardType
    {
        public string typeName;
        public Resource resource;
    }
}
