using System;
using System.Collections.Generic;
using UnityEngine;

using SocialGamingManager = galrerel.SocialGamingManager;

/// <summary>
/// The gift button's list of open friends' requests: the wishes and gifts received, and the
/// player's own requests still waiting for an answer. A tap on the button opens the gift overview
/// with this queue. RequestCountChanged reports the count after each change.
/// </summary>
public class RequestDisplay : MonoBehaviour
{
	public static RequestDisplay instance { get; private set; }

	/// <summary>
	/// Count of all open requests, of those the player sent and of those sent to the player.
	/// </summary>
	public event Action<int, int, int> RequestCountChanged;

	private Queue<RequestHandlerQueueItem> mQueue = new Queue<RequestHandlerQueueItem>();

	public Queue<RequestHandlerQueueItem> Queue
	{
		get { return mQueue; }
	}

	private void Awake()
	{
		instance = this;
	}

	private void Start()
	{
		RequestManager.RequestReceived += RequestManager_RequestReceived;
		RequestManager.GiftReceived += RequestManager_RequestReceived;
		// Fired once a request is accepted or dismissed: it is no longer open.
		RequestManager.SentRequest += RequestManager_RequestAnswered;

		ButtonInputHandler button = GetComponent<ButtonInputHandler>();
		if (button != null)
		{
			button.OnInputEnd += ShowOverview;
		}
		NotifyCountChanged();
	}

	private void OnDestroy()
	{
		RequestManager.RequestReceived -= RequestManager_RequestReceived;
		RequestManager.GiftReceived -= RequestManager_RequestReceived;
		RequestManager.SentRequest -= RequestManager_RequestAnswered;
		if (instance == this)
		{
			instance = null;
		}
	}

	private void ShowOverview()
	{
		RequestManager.ShowOverviewPopup(new PopupQueue.PopupGoogleGiftOverviewParameters { Queue = mQueue });
	}

	private void RequestManager_RequestReceived(SocialGamingManager.Request socialRequest, Request dataRequest)
	{
		// A request loaded again (a new LoadRequests) is kept once.
		foreach (RequestHandlerQueueItem item in mQueue)
		{
			if (item.socialRequest.RequestIdentifier == socialRequest.RequestIdentifier)
			{
				return;
			}
		}
		mQueue.Enqueue(new RequestHandlerQueueItem(socialRequest, dataRequest));
		NotifyCountChanged();
	}

	private void RequestManager_RequestAnswered(SocialGamingManager.Request socialRequest)
	{
		int before = mQueue.Count;
		Queue<RequestHandlerQueueItem> rest = new Queue<RequestHandlerQueueItem>();
		foreach (RequestHandlerQueueItem item in mQueue)
		{
			if (item.socialRequest.RequestIdentifier != socialRequest.RequestIdentifier)
			{
				rest.Enqueue(item);
			}
		}
		if (rest.Count != before)
		{
			mQueue.Clear();
			foreach (RequestHandlerQueueItem item in rest)
			{
				mQueue.Enqueue(item);
			}
			NotifyCountChanged();
		}
	}

	private void NotifyCountChanged()
	{
		int outgoing = 0;
		foreach (RequestHandlerQueueItem item in mQueue)
		{
			if (RequestManager.Player != null && item.socialRequest.Sender != null
				&& item.socialRequest.Sender.PlayerIdentifier == RequestManager.Player.PlayerIdentifier)
			{
				outgoing++;
			}
		}
		if (RequestCountChanged != null)
		{
			RequestCountChanged(mQueue.Count, outgoing, mQueue.Count - outgoing);
		}
	}
}
