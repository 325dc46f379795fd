/*
 * Queues and shows two kinds of message, one of each at a time: regular IMessageType messages and
 * ImportantMessage popups. The static Show methods create an inactive GameObject carrying the
 * requested component, configure it and add it to a static queue; several of them skip text that
 * is already queued or showing. Update activates the head of each queue once the previous message
 * is gone, relying on destroyed components comparing equal to null. Only the regular queue waits
 * while the pause counter is positive. Awake creates both queues, so it must run before any Show
 * call.
 */
using UnityEngine;
using System.Collections.Generic;

public class MessageSystem : MonoBehaviour
{
    public Material textMaterial;
    public Sprite defaultBackground;
    public Material defaultStretchboxMaterial;
    public float displayDuration;
    public float fadeDuration;

    public ImportantMessageGemsData iapSuccessMessageData;
    public ImportantMessageGemsData iapFailMessageData;
    public ImportantMessageGemsData iapSucceededMessageData;
    public ImportantMessageGemsData iapFailedMessageData;
    public ImportantMessageGemsData screenshotSaveSucceededMessageData;
    public ImportantMessageGemsData screenshotSaveFailedMessageData;


    private int mPauseCounter = 0; // positive: game is paused, otherwise not.  pausing works on a counter so that you don't have to pair every pause with an unpause

    //AUX VARIABLES
    static List<IMessageType> mMessageQueue;
    /// <summary>
    /// Currently shown regular message; it becomes null once the message destroys its GameObject,
    /// which lets Update start the next one.
    /// </summary>
    IMessageType mCurrentMessage;

    static List<ImportantMessage> mImportantMessageQueue;
    ImportantMessage mCurrentImportantMessage;

    #region MonoBehaviour
    void Awake()
    {
        mMessageQueue = new List<IMessageType>();
        mImportantMessageQueue = new List<ImportantMessage>();
    }

    void Update()
    {
        if ((mPauseCounter == 0) && (mMessageQueue.Count > 0))
        {
            if (mCurrentMessage == null)
            {
                mCurrentMessage = mMessageQueue [0];
                // A null or already destroyed entry is still dropped from the queue, so the next
                // frame moves on to the following one.
                if(mCurrentMessage != null)
                {
                    mCurrentMessage.gameObject.SetActive(true);
                    mCurrentMessage.Initialize();
                }

                mMessageQueue.RemoveAt(0);
            }
        }

        // Important messages ignore the pause counter and are initialized with this system passed
        // in.
        if (mImportantMessageQueue.Count > 0)
        {
            if (mCurrentImportantMessage == null)
            {
                mCurrentImportantMessage = mImportantMessageQueue [0];
                if(mCurrentImportantMessage != null)
                {
                    mCurrentImportantMessage.gameObject.SetActive(true);
                    mCurrentImportantMessage.Initialize(this);
                }

                mImportantMessageQueue.RemoveAt(0);
            }
        }
    }
    #endregion

    #region Public static interface
    public static void Clear()
    {

    }


    //basic show message
    public static T ShowMessage<T>() where T : IMessageType
    {
        System.Type ctype = typeof(T);
        GameObject go = new GameObject("Message");
        // Deactivating before AddComponent delays the component's Awake until Update activates it,
        // so the caller can set fields such as MessageText first.
        go.SetActive(false);
        T t = (T)go.AddComponent(ctype);
        t.timeActive = GlobalGameObjects.MessageSystem.displayDuration;
        mMessageQueue.Add(t);
        return t;
    }

    public static T ShowMessage<T>(string text) where T : TextOnlyMessage
    {
        // Returns null instead of a message when an entry of the same type with equal text is
        // already queued or currently shown, so callers must check the result.
        for (int i = 0; i < mMessageQueue.Count; ++i)
        {
            T m = mMessageQueue[i].GetComponent<T>();
            if ((m != null) && (m.MessageText.Equals(text)))
            {
                //something similar has been added already. no need to add it again
                return null;
            }
        }

        T messageType = GlobalGameObjects.MessageSystem.mCurrentMessage as T;
        if ((messageType != null) && messageType.MessageText.Equals(text))
        {
            //something similar has been added already. no need to add it again
            return null;
        }

        T type = ShowMessage<T>();
        type.MessageText = text;

        return type;
    }

    public static T ShowMessage<T>(List<GameObject> icons) where T : ItemMessage
    {
        T type = ShowMessage<T>();
        type.mIcons = icons;

        return type;
    }

    public static T ShowMessage<T>(Challenge challenge) where T : QuestSolvedMessage
    {
        T type = ShowMessage<T>();
        type.challenge = challenge;
        
        return type;
    }

    public static T ShowMessage<T>(string text, Sprite sprite) where T : TextWithIconMessage
    {
        for (int i = 0; i < mMessageQueue.Count; ++i)
        {
            T m = mMessageQueue[i] as T;
            // Here a duplicate needs both equal text and the same sprite; if either differs, the
            // message is queued.
            if ((m != null) && m.MessageText.Equals(text) && (m.sprite == sprite))
            {
                //something similar has been added already. no need to add it again
                return null;
            }
        }

        T messageType = GlobalGameObjects.MessageSystem.mCurrentMessage as T;
        if ((messageType != null) && messageType.MessageText.Equals(text) && (messageType.sprite == sprite))
        {
            //something similar has been added already. no need to add it again
            return null;
        }

        T type = ShowMessage<T>();
        type.MessageText = text;
        type.sprite = sprite;

        return type;
    }

    public static T ShowMessage<T>(string text, Sprite sprite, bool unUsed) where T : SelectedShopItemMessage
    {
        // Walks backwards so RemoveAt does not skip entries. Every queued message that is not a T
        // is dropped, leaving only messages of this type.
        for (int i = (mMessageQueue.Count - 1); i >= 0; --i)
        {
            T m = mMessageQueue[i] as T;
            bool remove = false;
            if(m == null)
            {
                remove = true;
            }

            if(remove)
            {
                mMessageQueue.RemoveAt(i);
            }
        }

        T messageType = GlobalGameObjects.MessageSystem.mCurrentMessage as T;
        if ((messageType != null) && messageType.MessageText.Equals(text))
        {
            //something similar has been added already. no need to add it again
            return null;
        }

        System.Type ctype = typeof(T);
        GameObject go = new GameObject("Message");
        T t = (T)go.AddComponent(ctype);
        t.timeActive = GlobalGameObjects.MessageSystem.displayDuration;
        t.MessageText = text;
        t.sprite = sprite;
        
        // Inserting at the front makes this the next message Update shows, ahead of the remaining
        // T entries.
        mMessageQueue.Insert(0, t);
        go.SetActive(false);
        return t;
    }

    public static T ShowImportantMessage<T>() where T : ImportantMessage
    {
        GameObject go = new GameObject("ImportantMessage");

        T ret = go.AddComponent(typeof(T)) as T;
        go.SetActive(false);
        mImportantMessageQueue.Add(ret);
        return ret;
    }
    
    public static T ShowImportantMessageGems<T>(bool success, int amount, string text, string title = null, ImportantMessageGemsData data = null) where T : ImportantMessageGems
    {
        T ret = ShowImportantMessage<T>();

        if (title != null)
        {
            ret.title = title;
        }
        else
        {
            // Without a title, amount 1 uses the singular key and any other amount the plural one
            // with the number filled in, e.g. 5 gives T_MESSAGE_GEMS with number = "5".
            if (amount == 1)
            {
                ret.title = galrerel.Language.Get("T_MESSAGE_GEM");
            }
            else
            {
                ret.title = galrerel.Language.GetStringWithParams("T_MESSAGE_GEMS", "number", amount.ToString());
            }
        }
        ret.text = text;

        MessageSystem ms = GlobalGameObjects.MessageSystem;
        if (data != null)
        {
            ret.data = data;
        }
        else 
        {
            // Without explicit data, success chooses between the success and failure gem presets.
            ret.data = success ? ms.iapSuccessMessageData : ms.iapFailMessageData ;
        }

        return ret;
    }

    #endregion

    public void Pause()
    {
        // Only the first of nested pauses pauses the current message: Pause, Pause, Unpause leaves
        // the counter at 1 and the message still paused.
        mPauseCounter++;
        if ((mPauseCounter == 1) && (mCurrentMessage != null))
        {
            mCurrentMessage.GetComponent<IMessageType>().PauseMessage();
        }
    }

    public void Unpause()
    {
        // The counter is clamped at 0, so an extra Unpause keeps it at 0 and unpauses the current
        // message again.
        mPauseCounter = Mathf.Max(mPauseCounter - 1, 0);
        if ((mPauseCounter == 0) && (mCurrentMessage != null))
        {
            mCurrentMessage.GetComponent<IMessageType>().UnpauseMessage();
        }
    }
}
