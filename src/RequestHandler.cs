/*
 * Turns incoming wishes and gifts from RequestManager into system dialogs, one at a time. The
 * event handlers queue what is received, and Update opens a dialog for the next item only when
 * none is open. Accepting or dismissing clears the current item, so the next one can show. Once
 * the service confirms, accepted gifts credit resources through GotResources and accepted wishes
 * deduct the given resources through SentResources.
 */
using System.Collections.Generic;
using UnityEngine;

using galrerel;

public class RequestHandler : MonoBehaviour
{
    /// <summary>
    /// Items waiting for a dialog, in arrival order. The queue is created in Start before any
    /// subscription, so the handlers never see it as null.
    /// </summary>
    private Queue<RequestHandlerQueueItem> mQueue;
    /// <summary>
    /// The item whose dialog is open; null means Update may show the next one.
    /// </summary>
    private RequestHandlerQueueItem mCurrentItem;

    private void Start()
    {
        mQueue = new Queue<RequestHandlerQueueItem>();
        RequestManager.RequestReceived += RequestManager_RequestReceived;
        RequestManager.GiftReceived += RequestManager_GiftReceived;
        RequestManager.SentResources += RequestManager_SentResources;
        RequestManager.GotResources += RequestManager_GotResources;
        // The subscriptions above are made before loading, so requests reported by the load reach
        // the queue.
        RequestManager.GetRequests();
    }

    private void OnDestroy()
    {
        RequestManager.RequestReceived -= RequestManager_RequestReceived;
        RequestManager.GiftReceived -= RequestManager_GiftReceived;
        RequestManager.SentResources -= RequestManager_SentResources;
        RequestManager.GotResources -= RequestManager_GotResources;
    }

    /// <summary>
    /// Credits every resource from the gift's decoded data, including zero amounts; the true flag
    /// is passed through to the resource manager.
    /// </summary>
    private void RequestManager_GotResources(Request obj)
    {
        GlobalGameObjects.ResourceManager.AddResource(Resource.HappyStars, obj.HappyStarAmount, true);
        GlobalGameObjects.ResourceManager.AddResource(Resource.Wool, obj.WoolAmount, true);
        GlobalGameObjects.ResourceManager.AddResource(Resource.Wood, obj.WoodAmount, true);
        GlobalGameObjects.ResourceManager.AddResource(Resource.Petal, obj.PetalAmount, true);
    }

    /// <summary>
    /// Deducts the resources recorded for an accepted wish. A null map does nothing, and happy
    /// stars are skipped even when present.
    /// </summary>
    private void RequestManager_SentResources(Dictionary<Resource, int> res)
    {
        if (res == null)
            return;

        foreach (Resource resource in res.Keys)
        {
            if (resource == Resource.HappyStars)
                continue;
            
            GlobalGameObjects.ResourceManager.UseResource(resource, res[resource], true);
        }
    }

    /// <summary>
    /// Gifts and wishes share one queue; the dialog wording is chosen later from the request type.
    /// </summary>
    private void RequestManager_GiftReceived(galrerel.SocialGamingManager.Request socialRequest, Request dataRequest) {
        mQueue.Enqueue(new RequestHandlerQueueItem(socialRequest, dataRequest));
    }

    private void RequestManager_RequestReceived(galrerel.SocialGamingManager.Request socialRequest, Request dataRequest)
    {
        mQueue.Enqueue(new RequestHandlerQueueItem(socialRequest, dataRequest));
    }

    private void Update()
    {
        // While an item is current, queued items wait, so only one dialog is open at a time.
        if (mCurrentItem != null || mQueue.Count == 0)
            return;

        mCurrentItem = mQueue.Dequeue();
        string title;
        string description;
        string acceptText;
        string dismissText;
        CreateStrings(out title, out description, out acceptText, out dismissText);
        // Both buttons call back into this handler, which clears mCurrentItem so the next frame
        // can show the next item.
        Framework.DisplaySystemDialog(title, description, acceptText, ReceivedRequestPanel_Accept, dismissText, ReceivedRequestPanel_Dismiss);
    }

    /// <summary>
    /// Fills all four strings for the current item, or sets them to null if there is none. GIFT
    /// requests get gift wording and every other type gets request wording.
    /// </summary>
    private void CreateStrings(out string title, out string description, out string acceptText, out string dismissText)
    {
        if (mCurrentItem == null)
        {
            title = null;
            description = null;
            acceptText = null;
            dismissText = null;
            return;
        }

        if (mCurrentItem.socialRequest.Type == SocialGamingManager.RequestType.GIFT)
            CreateGiftStrings(out title, out description, out acceptText, out dismissText);
        else
            CreateRequestStrings(out title, out description, out acceptText, out dismissText);
    }

    private void CreateRequestStrings(out string title, out string description, out string acceptText, out string dismissText)
    {
        title = mCurrentItem.socialRequest.Sender.PlayerName + " needs help";
        description = mCurrentItem.socialRequest.Sender.PlayerName + " needs:\n" + CreateResourceString();
        acceptText = "Send gift";
        dismissText = "Reject request";
    }

    private void CreateGiftStrings(out string title, out string description, out string acceptText, out string dismissText)
    {
        title = mCurrentItem.socialRequest.Sender.PlayerName + " sent you a gift";
        description = mCurrentItem.socialRequest.Sender.PlayerName + " sent:\n" + CreateResourceString();
        acceptText = "Accept gift";
        dismissText = "Dismiss gift";
    }

    /// <summary>
    /// Lists each non-zero amount on its own line. For example, 3 wool and 2 petals gives "3 balls
    /// of wool\n2 petals" with no trailing newline.
    /// </summary>
    private string CreateResourceString()
    {
        if (mCurrentItem == null)
            return null;

        List<string> strings = new List<string>();

        if (mCurrentItem.dataRequest.HappyStarAmount != 0)
            strings.Add(mCurrentItem.dataRequest.HappyStarAmount + " happy stars");
        if (mCurrentItem.dataRequest.WoolAmount != 0)
            strings.Add(mCurrentItem.dataRequest.WoolAmount + " balls of wool");
        if (mCurrentItem.dataRequest.WoodAmount != 0)
            strings.Add(mCurrentItem.dataRequest.WoodAmount + " wood");
        if (mCurrentItem.dataRequest.PetalAmount != 0)
            strings.Add(mCurrentItem.dataRequest.PetalAmount + " petals");

        // A request whose amounts are all zero still gets a line of text.
        if (strings.Count == 0)
            return "Nothing?!?";

        string description = string.Empty;

        for (int i = 0; i < strings.Count; ++i)
        {
            description += strings[i];
            if (i < strings.Count - 1)
                description += '\n';
        }

        return description;
    }


    /// <summary>
    /// No real costs are passed, so the mapping stored for a wish holds null; SentResources later
    /// receives null, which RequestManager_SentResources ignores.
    /// </summary>
    protected void ReceivedRequestPanel_Accept()
    {
        RequestManager.AcceptRequest(mCurrentItem.socialRequest);

        // The item is cleared right after the call, so the next queued item can show without
        // waiting for the service to confirm.
        mCurrentItem = null;
    }

    protected void ReceivedRequestPanel_Dismiss()
    {
        RequestManager.DismissRequest(mCurrentItem.socialRequest);

        mCurrentItem = null;
    }

	/// <summary>
	/// Drops the current item without accepting or dismissing it; it is not queued again unless it
	/// is received again.
	/// </summary>
	protected void ReceivedRequestPanel_Later ()
	{
		mCurrentItem = null;
	}
}

/// <summary>
/// Pairs the social request, used for the sender name, type and accept or dismiss calls, with the
/// Request decoded from its data, used for the amounts.
/// </summary>
public class RequestHandlerQueueItem
{
    public RequestHandlerQueueItem(galrerel.SocialGamingManager.Request socialRequest, Request dataRequest)
    {
        this.socialRequest = socialRequest;
        this.dataRequest = dataRequest;
    }

    public galrerel.SocialGamingManager.Request socialRequest { get; private set; }
    public Request dataRequest { get; private set; }
}
