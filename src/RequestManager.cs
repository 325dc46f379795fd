/*
 * Connects the game to the social gaming service for resource wishes and gifts. Outgoing calls
 * such as Send, GetRequests, AcceptRequest and DismissRequest go to the service instance. The
 * callbacks in the delegate region bring replies back, filter received requests and raise events
 * that listeners such as RequestHandler subscribe to. OnLogin must run before received requests
 * are filtered or IsOutgoingRequest is called, because both read the stored player.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using UnityEngine;

using miberen;
using galrerel;
using SocialGamingManager = galrerel.SocialGamingManager;

public static class RequestManager
{
	/// <summary>
	/// When false, every outgoing call and popup method returns early and does nothing.
	/// </summary>
	public static readonly bool GOOGLE_GIFTS = true;

	/// <summary>
	/// Handlers waiting for each player's avatar; a player's entry exists only while that player's
	/// avatar request is outstanding.
	/// </summary>
	private static Dictionary<SocialGamingManager.PlayerProfile, List<Action<Texture2D>>> mPendingIconRequests;
	/// <summary>
	/// For each accepted wish, the resources actually given, read back when the service confirms
	/// the accept.
	/// </summary>
	private static Dictionary<SocialGamingManager.Request, Dictionary<Resource, int>> mRealCostMappings;

	public static event Action<SocialGamingManager.PlayerProfile> LoggedIn;
	public static event Action<SocialGamingManager.Request, Request> RequestReceived;
	public static event Action<SocialGamingManager.Request, Request> GiftReceived;
	public static event Action<Dictionary<Resource, int>> SentResources;
	public static event Action<Request> GotResources;
	public static event Action<SocialGamingManager.Request> SentRequest;
	public static event Action<SocialGamingManager.Request> FailedToSendRequest;

	/// <summary>
	/// Clears every event subscription and both dictionaries; the stored player is kept.
	/// </summary>
	public static void Reset()
	{
		RequestReceived = null;
		GiftReceived = null;
		GotResources = null;
		SentResources = null;

		LoggedIn = null;
		SentRequest = null;
		FailedToSendRequest = null;

		if (mPendingIconRequests != null)
			mPendingIconRequests.Clear();

		if (mRealCostMappings != null)
			mRealCostMappings.Clear();
	}

	private static SocialGamingManager.PlayerProfile mPlayer;
	public static SocialGamingManager.PlayerProfile Player
	{
		get { return mPlayer; }
	}


	/// <summary>
	/// Collects handlers per player, so only the first call for a player asks the service for the
	/// avatar. For example, two calls for the same player before the reply give one service request
	/// and two callbacks.
	/// </summary>
	public static void RequestPlayerIcon(SocialGamingManager.PlayerProfile player, Action<Texture2D> handler)
	{
		if (!GOOGLE_GIFTS)
			return;

		if (mPendingIconRequests == null)
			mPendingIconRequests = new Dictionary<SocialGamingManager.PlayerProfile, List<Action<Texture2D>>>();


		if (mPendingIconRequests.ContainsKey(player)) {
			mPendingIconRequests[player].Add(handler);
		}
		else {
			mPendingIconRequests.Add(player, new List<Action<Texture2D>>{ handler });
			AbstractManager<SocialGamingManager, SocialGamingConnector, SocialGamingManager.Delegate>.Instance.RequestPlayerAvatar(player, null);
		}
	}


	public static bool IsOutgoingRequest(SocialGamingManager.Request request)
	{
		if (!GOOGLE_GIFTS)
			return false;

		// Compares the sender with the logged-in player, so OnLogin must have run first.
		return request.Sender.PlayerIdentifier.Equals(mPlayer.PlayerIdentifier);
	}


	public static void ShowResourcePopup(PopupQueue.PopupSocialRequestParameters param)
	{
		if (!GOOGLE_GIFTS)
			return;

		PopupQueue.CreatePopup<PopupSocialRequest>(param);
	}

	public static void ShowOverviewPopup(PopupQueue.PopupGoogleGiftOverviewParameters param)
	{
		if (!GOOGLE_GIFTS)
			return;

		PopupQueue.CreatePopup<PopupGoogleGiftOverview>(param);
	}


	public static void Send(Request request, Texture2D icon)
	{
		if (!GOOGLE_GIFTS)
			return;

		// The request's bytes are the wish payload, sent with the icon encoded as PNG and a
		// localized headline.
		AbstractManager<SocialGamingManager, SocialGamingConnector, SocialGamingManager.Delegate>.Instance.SendRequest(SocialGamingManager.RequestType.WISH, request.Bytes, icon.EncodeToPNG(), Language.Get("T_GIFTS_ASK_HEADLINE"), null);
	}

	public static void GetRequests()
	{
		if (!GOOGLE_GIFTS)
			return;

		AbstractManager<SocialGamingManager, SocialGamingConnector, SocialGamingManager.Delegate>.Instance.LoadRequests(true, null);
	}

	/// <summary>
	/// realCosts is recorded only for wishes and may be null; at most one mapping per request
	/// identifier is kept.
	/// </summary>
	public static void AcceptRequest(SocialGamingManager.Request request, Dictionary<Resource, int> realCosts = null)
	{
		if (!GOOGLE_GIFTS)
			return;

		if (request.Type == SocialGamingManager.RequestType.WISH)
		{
			if (mRealCostMappings == null)
				mRealCostMappings = new Dictionary<SocialGamingManager.Request, Dictionary<Resource, int>>();

			// Remove old mapping for that request, of it exists.
			var oldMapping = mRealCostMappings.FirstOrDefault(p => p.Key.RequestIdentifier.Equals(request.RequestIdentifier));
			// FirstOrDefault returns the default pair when nothing matches, so comparing against
			// it tells whether an old mapping was found.
			if (!oldMapping.Equals(default(KeyValuePair<SocialGamingManager.Request, Dictionary<Resource, int>>)))
				mRealCostMappings.Remove(oldMapping.Key);

			// Add mapping.
			mRealCostMappings.Add(request, realCosts);
		}

		// The mapping stored above is read back in OnRequestAccepted when the service confirms the
		// accept.
		AbstractManager<SocialGamingManager, SocialGamingConnector, SocialGamingManager.Delegate>.Instance.AcceptRequest(request.RequestIdentifier, null);
	}

	public static void DismissRequest(SocialGamingManager.Request request)
	{
		if (!GOOGLE_GIFTS)
			return;

		AbstractManager<SocialGamingManager, SocialGamingConnector, SocialGamingManager.Delegate>.Instance.DismissRequest(request.RequestIdentifier, null);
	}


	#region SocialGamingManager.Delegate

	/// <summary>
	/// LoggedIn is raised before mPlayer is set, so listeners that read Player during the event
	/// still see the previous value.
	/// </summary>
	public static void OnLogin(string moduleIdentifier, SocialGamingManager.PlayerProfile player)
	{
		if(LoggedIn != null)
			LoggedIn(player);

		mPlayer = player;
		// Requests are loaded after the player is stored, so HandleReceivedRequest can check
		// consumption against that player.
		GetRequests();
	}

	public static void OnRequestSent(string moduleIdentifier) {}

	public static void OnFailedToSendRequest(string moduleIdentifier, bool userCancelled) {}

	/// <summary>
	/// Runs when the service confirms an accept. For a wish, the recorded costs go to
	/// SentResources. For a gift, the payload is decoded and sent to GotResources. SentRequest is
	/// raised in every case.
	/// </summary>
	public static void OnRequestAccepted(string moduleIdentifier, SocialGamingManager.Request request)
	{
		// If sent request is WISH, then re-remove already given resources from resource manager.
		if (request.Type == SocialGamingManager.RequestType.WISH)
		{
			if(SentResources != null)
			{
				// If no mapping matches, the default pair holds a null value, and SentResources
				// handlers receive null.
				var mapping = mRealCostMappings.FirstOrDefault(p => p.Key.RequestIdentifier.Equals(request.RequestIdentifier));
				Dictionary<Resource, int> resources = mapping.Value;
				SentResources(resources);
			}
			
		}

		// If sent request is GIFT, then send data to received request.
		if (request.Type == SocialGamingManager.RequestType.GIFT)
		{
			if(GotResources != null)
				GotResources(new Request { Bytes = request.Data });
		}

		if(SentRequest != null)
			SentRequest(request);
	}

	/// <summary>
	/// Failures to accept and failures to dismiss both raise FailedToSendRequest.
	/// </summary>
	public static void OnFailedToAcceptRequest(string moduleIdentifier, SocialGamingManager.Request request)
	{
		if(FailedToSendRequest != null)
			FailedToSendRequest(request);
	}

	/// <summary>
	/// A confirmed dismiss raises SentRequest, the same event that a confirmed accept raises.
	/// </summary>
	public static void OnRequestDismissed(string moduleIdentifier, SocialGamingManager.Request request)
	{
		if(SentRequest != null)
			SentRequest(request);
	}

	public static void OnFailedToDismissRequest(string moduleIdentifier, SocialGamingManager.Request request)
	{
		if(FailedToSendRequest != null)
			FailedToSendRequest(request);
	}

	public static void OnReceivedRequests(string moduleIdentifier, List<SocialGamingManager.Request> requestList)
	{
		for (int i = 0; i < requestList.Count; ++i)
		{
			SocialGamingManager.Request request = requestList[i];
			RequestManager.HandleReceivedRequest(moduleIdentifier, request);
		}
	}

	public static void OnFailedToReceiveRequests(string moduleIdentifier) {}

	public static void OnRequestReceived(string moduleIdentifier, SocialGamingManager.Request request)
	{
		RequestManager.HandleReceivedRequest(moduleIdentifier, request);
	}

	public static void OnRequestRemoved(string moduleIdentifier, SocialGamingManager.Request request) {}

	public static void OnRequestsSelected(string moduleIdentifier, List<SocialGamingManager.Request> requestList) {}

	/// <summary>
	/// Decodes the payload and passes the request on only when its version is compatible, the
	/// player has not consumed it, and not every recipient has consumed it. Wishes go to
	/// RequestReceived and gifts to GiftReceived; requests that are filtered out, or have another
	/// type, raise nothing.
	/// </summary>
	private static void HandleReceivedRequest(string moduleIdentifier, SocialGamingManager.Request request)
	{
		Request dataRequest = new Request();
		dataRequest.Bytes = request.Data;

		bool versionCompatible = dataRequest.VersionCompatible;

		bool consumedByMe = request.IsConsumed(mPlayer.PlayerIdentifier);
		// The flag starts true only if there are recipients and turns false at the first recipient
		// that has not consumed the request. For example, with recipients A and B where only A has
		// consumed it, the result is false.
		bool consumedByOthers =  request.Recipients.Count > 0;
		foreach (string recipient in request.Recipients)
		{
			if (!request.IsConsumed(recipient))
			{
				consumedByOthers = false;
				break;
			}
		}

		bool isRequestAllowed = ((versionCompatible) && (!consumedByMe) && (!consumedByOthers));

		if ((isRequestAllowed) && (request.Type == SocialGamingManager.RequestType.WISH))
		{
			if(RequestReceived != null)
				RequestReceived(request, dataRequest);
		}

		if ((isRequestAllowed) && (request.Type == SocialGamingManager.RequestType.GIFT))
		{
			if(GiftReceived != null)
				GiftReceived(request, dataRequest);
		}
	}

	/// <summary>
	/// Hands the texture to every handler waiting for this player, then drops the entry, so the
	/// next RequestPlayerIcon for that player asks the service again. Avatars that no one asked for
	/// are ignored.
	/// </summary>
	public static void OnPlayerAvatarReceived(string moduleIdentifier, SocialGamingManager.PlayerProfile player, Texture2D texture)
	{
		if (!mPendingIconRequests.ContainsKey(player))
			return;

	   List<Action<Texture2D>> actions = mPendingIconRequests[player];

		// Each handler is taken from the front of the list and removed after it runs.
		while (actions.Count > 0) {
			var action = actions[0];
			action(texture);
			actions.Remove(action);
		}

		mPendingIconRequests.Remove(player);
	}

	#endregion
}
