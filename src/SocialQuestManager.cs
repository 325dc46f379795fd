/*
 * Static hub between the social gaming backend and the game. It receives the backend's delegate
 * callbacks, keeps lists of new, accepted and failed quests, and re-raises what happened as C#
 * events. Login creates the lists and the icon-callback table, asks the backend to load quests and
 * raises Reload. Loaded quests are sorted by state, open ones are accepted, and accepted ones
 * raise NewQuest. Completion triggers a claim, and only the claim raises QuestCompleted. Game code
 * reports progress through CallEvent and requests icons through RequestQuestIcon, whose callbacks
 * fire once when the icon arrives.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using galrerel;
using miberen;
using UnityEngine;

public static class SocialQuestManager 
{
    /// <summary>
    /// Raised after each login, once the lists have been replaced and quest loading requested.
    /// </summary>
    public static event Action Reload;

    /// <summary>
    /// QuestCompleted fires when a quest has been claimed. QuestLoaded fires for each accepted or
    /// completed quest in a loaded list. NewQuest fires for each quest accepted through
    /// OnQuestAccepted.
    /// </summary>
    public static event Action<galrerel.SocialGamingManager.Quest> QuestCompleted;
    public static event Action<galrerel.SocialGamingManager.Quest> QuestLoaded;
    public static event Action<galrerel.SocialGamingManager.Quest> NewQuest;

    /// <summary>
    /// Before the first login these three properties return a fresh empty collection instead of
    /// reading the null list.
    /// </summary>
    public static ReadOnlyCollection<galrerel.SocialGamingManager.Quest> NewQuests
    {
        get
        {
            return mNewQuests == null ? new List<galrerel.SocialGamingManager.Quest>().AsReadOnly() : mNewQuests.AsReadOnly();
        }
    }

    public static ReadOnlyCollection<galrerel.SocialGamingManager.Quest> AcceptedQuests
    {
        get
        {
            return mAcceptedQuests == null ? new List<galrerel.SocialGamingManager.Quest>().AsReadOnly() : mAcceptedQuests.AsReadOnly();
        }
    }

    public static ReadOnlyCollection<galrerel.SocialGamingManager.Quest> FailedQuests
    {
        get
        {
            return mFailedQuests == null ? new List<galrerel.SocialGamingManager.Quest>().AsReadOnly() : mFailedQuests.AsReadOnly();
        }
    }

    /// <summary>
    /// Clears pending icon callbacks and removes all subscribers of all four events. The quest
    /// lists and the logged-in player are kept.
    /// </summary>
    public static void Reset()
    {
        if (mTextureCallbacks != null)
        {
            mTextureCallbacks.Clear();
        }

        Reload = null;
        QuestCompleted = null;
        QuestLoaded = null;
        NewQuest = null;
    }

    #region Search Events

    #region ISocialQuestEvent
    /// <summary>
    /// A progress report sent to the backend. Identifier selects the tracked event, and
    /// IsIncrementQuest tells CallEvent which base class to cast to.
    /// </summary>
    public interface ISocialQuestEvent
    {
        bool IsIncrementQuest { get; }

        string Identifier { get; }
    }

    /// <summary>
    /// Carries an integer amount. IsIncrementQuest is always true, and CallEvent relies on this for
    /// its cast.
    /// </summary>
    public abstract class IncrementQuestEvent : ISocialQuestEvent
    {
        public IncrementQuestEvent(int value)
        {
            Value = value;
        }

        public bool IsIncrementQuest
        {
            get
            {
                return true;
            }
        }

        public int Value { get; private set; }

        public abstract string Identifier { get; }
    }

    /// <summary>
    /// Carries a string value that is sent in place of an amount. IsIncrementQuest is always false.
    /// </summary>
    public abstract class NonIncrementQuestEvent : ISocialQuestEvent
    {
        public NonIncrementQuestEvent(string value)
        {
            Value = value;
        }

        public bool IsIncrementQuest
        {
            get
            {
                return false;
            }
        }

        public string Value { get; private set; }

        public abstract string Identifier { get; }
    }
    #endregion

    #region SolveAQuestEvent
    /// <summary>
    /// Each concrete event pairs a fixed identifier string with its amount; this one always counts
    /// 1.
    /// </summary>
    public class SolveAQuestEvent : IncrementQuestEvent
    {
        public SolveAQuestEvent() : base(1)
        {

        }

        public override string Identifier
        {
            get
            {
                return "CgkItaLKyewLEAIQGQ";
            }
        }
    }
    #endregion

    #region SpendResourcesEvent
    /// <summary>
    /// The amount is whatever the caller passes, forwarded unchanged to SendQuestEvent.
    /// </summary>
    public class SpendResourcesEvent : IncrementQuestEvent
    {
        public SpendResourcesEvent(int amount) : base(amount)
        {

        }

        public override string Identifier
        {
            get
            {
                return "CgkItaLKyewLEAIQGg";
            }
        }
    }
    #endregion

    #region CollectHappyStarsEvent
    /// <summary>
    /// Like the other Collect events, it forwards the caller's amount rather than a fixed 1.
    /// </summary>
    public class CollectHappyStarsEvent : IncrementQuestEvent
    {
        public CollectHappyStarsEvent(int amount) : base(amount)
        {

        }

        public override string Identifier
        {
            get
            {
                return "CgkItaLKyewLEAIQGw";
            }
        }
    }
    #endregion

    #region CollectWoolEvent
    public class CollectWoolEvent : IncrementQuestEvent
    {
        public CollectWoolEvent(int amount) : base(amount)
        {

        }

        public override string Identifier
        {
            get
            {
                return "CgkItaLKyewLEAIQHA";
            }
        }
    }
    #endregion

    #region CollectWoodEvent
    public class CollectWoodEvent : IncrementQuestEvent
    {
        public CollectWoodEvent(int amount) : base(amount)
        {

        }

        public override string Identifier
        {
            get
            {
                return "CgkItaLKyewLEAIQHQ";
            }
        }
    }
    #endregion

    #region CollectFlowerPetalsEvent
    public class CollectFlowerPetalsEvent : IncrementQuestEvent
    {
        public CollectFlowerPetalsEvent(int amount) : base(amount)
        {

        }

        public override string Identifier
        {
            get
            {
                return "CgkItaLKyewLEAIQHg";
            }
        }
    }
    #endregion

    #region PurchaseAItemEvent
    /// <summary>
    /// Each construction counts one unit, as do the deco item, sheep colouring, sheep purchase,
    /// seedling and easter egg events below.
    /// </summary>
    public class PurchaseAItemEvent : IncrementQuestEvent
    {
        public PurchaseAItemEvent() : base(1)
        {

        }

        public override string Identifier
        {
            get
            {
                return "CgkItaLKyewLEAIQHw";
            }
        }
    }
    #endregion

    #region PurchaseADecoItemEvent
    public class PurchaseADecoItemEvent : IncrementQuestEvent
    {
        public PurchaseADecoItemEvent() : base(1)
        {

        }

        public override string Identifier
        {
            get
            {
                return "CgkItaLKyewLEAIQIA";
            }
        }
    }
    #endregion

    #region ColorizeYourSheepEvent
    public class ColorizeYourSheepEvent : IncrementQuestEvent
    {
        public ColorizeYourSheepEvent() : base(1)
        {

        }

        public override string Identifier
        {
            get
            {
                return "CgkItaLKyewLEAIQIQ";
            }
        }
    }
    #endregion

    #region PurchaseASheepEvent
    public class PurchaseASheepEvent : IncrementQuestEvent
    {
        public PurchaseASheepEvent() : base(1)
        {

        }

        public override string Identifier
        {
            get
            {
                return "CgkItaLKyewLEAIQIg";
            }
        }
    }
    #endregion

    #region PlantASeedlingEvent
    public class PlantASeedlingEvent : IncrementQuestEvent
    {
        public PlantASeedlingEvent() : base(1)
        {

        }

        public override string Identifier
        {
            get
            {
                return "CgkItaLKyewLEAIQIw";
            }
        }
    }
    #endregion

    #region FindEasterEggsEvent
    public class FindEasterEggsEvent : IncrementQuestEvent
    {
        public FindEasterEggsEvent() : base(1)
        {
            
        }

        public override string Identifier
        {
            get
            {
                return "CgkItaLKyewLEAIQTQ";
            }
        }
    }
    #endregion
    #endregion

    /// <summary>
    /// Maps each quest to the callbacks waiting for its icon. The table is created on login, so
    /// RequestQuestIcon and the icon handler expect a login to have happened. Entries are removed
    /// once the icon has been delivered.
    /// </summary>
    private static Dictionary<SocialGamingManager.Quest, List<Action<SocialGamingManager.Quest, Texture>>> mTextureCallbacks;

    private static List<SocialGamingManager.Quest> mNewQuests;
    private static List<SocialGamingManager.Quest> mAcceptedQuests;
    private static List<SocialGamingManager.Quest> mFailedQuests;

    /// <summary>
    /// Non-null only after a login; CallEvent and RequestQuestIcon return silently while it is
    /// null.
    /// </summary>
    private static SocialGamingManager.PlayerProfile mPlayer;

    /// <summary>
    /// Dispatch relies on IsIncrementQuest matching the base class. An event returning true must
    /// derive from IncrementQuestEvent, and one returning false from NonIncrementQuestEvent, or the
    /// cast throws InvalidCastException.
    /// </summary>
    public static void CallEvent(ISocialQuestEvent e)
    {
        if (mPlayer == null)
        {
            return;
        }

        if (e.IsIncrementQuest)
        {
            AbstractManager<SocialGamingManager, miberen.SocialGamingConnector, SocialGamingManager.Delegate>.Instance.SendQuestEvent(e.Identifier, ((IncrementQuestEvent)e).Value);
        }
        else
        {
            AbstractManager<SocialGamingManager, miberen.SocialGamingConnector, SocialGamingManager.Delegate>.Instance.SendQuestEvent(e.Identifier, ((NonIncrementQuestEvent)e).Value);
        }
    }

    /// <summary>
    /// Each call appends the callback and sends a new request to the backend, so callbacks from two
    /// requests made before the icon arrives both run on the first delivery. Before login the
    /// callback is dropped and never called.
    /// </summary>
    public static void RequestQuestIcon(SocialGamingManager.Quest quest, Action<SocialGamingManager.Quest, Texture> callback)
    {
        if (mPlayer == null)
        {
            return;
        }

        if (!mTextureCallbacks.ContainsKey(quest))
        {
            mTextureCallbacks.Add(quest, new List<Action<SocialGamingManager.Quest, Texture>>());
        }

        mTextureCallbacks[quest].Add(callback);

        AbstractManager<SocialGamingManager, miberen.SocialGamingConnector, SocialGamingManager.Delegate>.Instance.RequestQuestIcon(quest);
    }

    #region SocialGamingManager.Delegate implementation
    /// <summary>
    /// Replaces all lists, so quests from an earlier login are forgotten. The callback table is
    /// created after LoadQuests is requested and before Reload is raised.
    /// </summary>
    public static void SocialGamingDelegate_OnLogin(string moduleIdentifier, SocialGamingManager.PlayerProfile player)
    {
        mPlayer = player;
        mNewQuests = new List<SocialGamingManager.Quest>();
        mAcceptedQuests = new List<SocialGamingManager.Quest>();
        mFailedQuests = new List<SocialGamingManager.Quest>();

        AbstractManager<SocialGamingManager, miberen.SocialGamingConnector, SocialGamingManager.Delegate>.Instance.LoadQuests();

        mTextureCallbacks = new Dictionary<SocialGamingManager.Quest, List<Action<SocialGamingManager.Quest, Texture>>>();

        if (Reload != null)
        {
            Reload.Invoke();
        }
    }

    /// <summary>
    /// Quests are handled one by one in list order, so QuestLoaded may fire for earlier quests
    /// before later ones are sorted.
    /// </summary>
    public static void SocialGamingDelegate_OnQuestsLoaded(string moduleIdentifier, List<SocialGamingManager.Quest> questList)
    {
        foreach (var quest in questList)
        {
            switch (quest.QuestState)
            {
                // Open quests are not stored here; they enter the lists only through
                // OnQuestAccepted.
                case SocialGamingManager.Quest.State.STATE_OPEN:
                {
                    AbstractManager<SocialGamingManager, miberen.SocialGamingConnector, SocialGamingManager.Delegate>.Instance.AcceptQuest(quest.QuestIdentifier);
                }
                break;
                // Completed quests count as accepted as well, so listeners receive QuestLoaded for
                // them too.
                case SocialGamingManager.Quest.State.STATE_ACCEPTED:
                case SocialGamingManager.Quest.State.STATE_COMPLETED:
                {
                    mAcceptedQuests.Add(quest);

                    if (QuestLoaded != null)
                    {
                        QuestLoaded.Invoke(quest);
                    }
                }
                break;
                // Failed quests are only recorded; no event is raised.
                case SocialGamingManager.Quest.State.STATE_FAILED:
                {
                    mFailedQuests.Add(quest);
                }
                break;
            }
        }
    }

    public static void SocialGamingDelegate_OnFailedToLoadQuests(string moduleIdentifier)
    {
        Debug.Log("==========\nFailed to load quests\n==========");
    }

    /// <summary>
    /// An accepted quest is recorded as both new and accepted, then NewQuest lets listeners
    /// announce it.
    /// </summary>
    public static void SocialGamingDelegate_OnQuestAccepted(string moduleIdentifier, SocialGamingManager.Quest quest)
    {
        Debug.Log("==========\nAccepted Quest\n==========");

        mNewQuests.Add(quest);
        mAcceptedQuests.Add(quest);

        if (NewQuest != null)
        {
            NewQuest.Invoke(quest);
        }
    }

    public static void SocialGamingDelegate_OnFailedToAcceptQuest(string moduleIdentifier, string questIdentifier)
    {
    }

    /// <summary>
    /// Completion alone raises no event; it only asks the backend to claim the quest.
    /// </summary>
    public static void SocialGamingDelegate_OnQuestCompleted(string moduleIdentifier, SocialGamingManager.Quest quest)
    {
        AbstractManager<SocialGamingManager, miberen.SocialGamingConnector, SocialGamingManager.Delegate>.Instance.ClaimQuest(quest.QuestIdentifier);
    }

    /// <summary>
    /// QuestCompleted is raised from the claim confirmation, not from completion.
    /// </summary>
    public static void SocialGamingDelegate_OnQuestClaimed(string moduleIdentifier, SocialGamingManager.Quest quest)
    {
        if (QuestCompleted != null)
        {
            QuestCompleted.Invoke(quest);
        }
    }

    public static void SocialGamingDelegate_OnFailedToClaimQuest(string moduleIdentifier, string questIdentifier)
    {
    }

    /// <summary>
    /// Icons nobody asked for are ignored. All waiting callbacks run in the order they were added,
    /// then the entry is removed so later requests start fresh.
    /// </summary>
    public static void SocialGamingDelegate_OnQuestIconReceived(string moduleIdentifier, SocialGamingManager.Quest quest, Texture2D icon)
    {
        if (!mTextureCallbacks.ContainsKey(quest))
        {
            return;
        }

        foreach(var callback in mTextureCallbacks[quest])
        {
            callback(quest, icon);
        }

        mTextureCallbacks.Remove(quest);
    }

    public static void SocialGamingDelegate_OnQuestBannerReceived(string moduleIdentifier, SocialGamingManager.Quest quest, Texture2D banner)
    {

    }
    #endregion
}
