/*
 * Turns quest events from SocialQuestManager into on-screen feedback: a balloon per accepted quest
 * and a banner for new and completed quests. Banner text is staged in mData, keyed by quest, while
 * the quest icon is requested. When the icon arrives, the entry moves into
 * NewQuestImportantMessage.QuestData, the banner is shown and a balloon is added if missing.
 * Balloons and new-quest banners are only created while the state handler is in the Game state,
 * except for the forced balloon after an icon.
 */
using UnityEngine;
using System.Collections.Generic;
using galrerel;
using System;

public class SocialQuestDisplay : MonoBehaviour 
{
    private Dictionary<SocialGamingManager.Quest, NewQuestImportantMessage.MessageData> mData;
    /// <summary>
    /// Set the first time the Game state is entered, so the list of new quests is announced only
    /// once.
    /// </summary>
    private bool mChecked;

    public GameObject balloonPrefab;

    private List<SocialQuestBalloon> mBalloons;

	protected void Awake () 
	{
        mData = new Dictionary<SocialGamingManager.Quest, NewQuestImportantMessage.MessageData>();
        mBalloons = new List<SocialQuestBalloon>();

        GlobalGameObjects.StateHandler.OnStateChanged += StateHandler_OnStateChanged;
        SocialQuestManager.QuestCompleted += SocialQuestManager_QuestCompleted;
        SocialQuestManager.QuestLoaded += SocialQuestManager_QuestLoaded;
        SocialQuestManager.NewQuest += SocialQuestManager_NewQuest;
        SocialQuestManager.Reload += SocialQuestManager_Reload;
	}

    /// <summary>
    /// Reset clears all subscribers of SocialQuestManager's events and its pending icon callbacks,
    /// not only this object's.
    /// </summary>
    protected void OnDestroy()
    {
        SocialQuestManager.Reset();
    }
	
    private void SocialQuestManager_Reload()
    {
        foreach (var balloon in mBalloons)
        {
            // Balloons destroyed elsewhere compare equal to null in Unity and are skipped.
            if (balloon == null)
            {
                continue;
            }

            balloon.DestroyBallon();
        }
        mBalloons.Clear();
    }

    private void SocialQuestManager_NewQuest(SocialGamingManager.Quest obj)
    {
        LoadNewQuest(obj);
    }

    private void SocialQuestManager_QuestLoaded(SocialGamingManager.Quest obj)
    {
        LoadQuest(obj);
    }

    private void SocialQuestManager_QuestCompleted(SocialGamingManager.Quest obj)
    {
        // Replaces any entry of the same quest that is still waiting for its icon.
        mData[obj] = new NewQuestImportantMessage.MessageData();

        mData[obj].Text = obj.QuestName;
        mData[obj].Heading = Language.Get("T_QUESTS_HEADLINE_SOLVED");

        SocialQuestManager.RequestQuestIcon(obj, MessageIconReceived);
    }

    /// <summary>
    /// Each entry into Game discards pending banners and re-adds balloons for accepted quests;
    /// LoadQuest filters out duplicates.
    /// </summary>
    private void StateHandler_OnStateChanged(StateHandler.State arg1, StateHandler.State arg2)
    {
        if (GlobalGameObjects.StateHandler.GetState() != StateHandler.State.Game)
        {
            return;
        }

        mData = new Dictionary<SocialGamingManager.Quest, NewQuestImportantMessage.MessageData>();

        foreach (var quest in SocialQuestManager.AcceptedQuests)
        {
            LoadQuest(quest, false);
        }

        if (mChecked)
        {
            return;
        }

        mChecked = true;

        foreach (var quest in SocialQuestManager.NewQuests)
        {
            LoadNewQuest(quest);
        }
    }

    private void LoadQuest(SocialGamingManager.Quest quest, bool force = false)
    {
        if (!force && GlobalGameObjects.StateHandler.GetState() != StateHandler.State.Game)
        {
            return;
        }

        // Keeps one balloon per QuestIdentifier; a quest that already has one is ignored.
        foreach (var balloon in mBalloons)
        {
            if (balloon.Quest.QuestIdentifier.Equals(quest.QuestIdentifier))
            {
                return;
            }
        }

        var go = (GameObject)Instantiate(balloonPrefab);
        go.GetComponent<SocialQuestBalloon>().Init(quest);

        mBalloons.Add(go.GetComponent<SocialQuestBalloon>());
    }

    private void LoadNewQuest(SocialGamingManager.Quest quest)
    {
        if (GlobalGameObjects.StateHandler.GetState() != StateHandler.State.Game)
        {
            return;
        }

        // Dictionary.Add throws if this quest is already waiting for its icon.
        mData.Add(quest, new NewQuestImportantMessage.MessageData());

        mData[quest].Text = quest.QuestName;
        mData[quest].Heading = Language.Get("T_QUESTS_HEADLINE_NEW");

        SocialQuestManager.RequestQuestIcon(quest, MessageIconReceived);
    }

    private void MessageIconReceived(SocialGamingManager.Quest quest, Texture icon)
    {
        // With no pending entry or a null icon the callback does nothing, and a null icon leaves
        // the entry in place.
        if (!mData.ContainsKey(quest))
        {
            return;
        }

        if (icon == null)
        {
            return;
        }

         // The sprite covers the whole texture with its pivot at the centre; the icon is cast to
         // Texture2D.
         mData[quest].Icon = Sprite.Create((Texture2D)icon, new Rect(0.0f, 0.0f, icon.width, icon.height), new Vector2(0.5f, 0.5f));

        NewQuestImportantMessage.QuestData = mData[quest];
        mData.Remove(quest);

        MessageSystem.ShowImportantMessage<NewQuestImportantMessage>();

        // force bypasses the Game state check, so the banner's quest always ends up with a
        // balloon.
        LoadQuest(quest, true);
    }
}
