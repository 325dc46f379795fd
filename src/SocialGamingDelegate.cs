/*
 * Receives every callback of the social gaming backend and passes it on unchanged to the game's
 * own handlers. Sign-in state goes to the cloud save manager, requests and avatars go to
 * RequestManager, and quests go to SocialQuestManager. The module identifier is passed along in
 * every call. Nothing is filtered or converted here. Lists and textures reach the receivers
 * exactly as SocialGamingManager built them.
 */
using System.Collections.Generic;
using UnityEngine;
using galrerel;

/// <summary>
/// Hands the answers of the social gaming backend to the game: sign-in to the cloud saves, the
/// friends' requests to RequestManager and the quests to SocialQuestManager.
/// </summary>
public class SocialGamingDelegate : SocialGamingManager.Delegate {

	/// <summary>
	/// The order is cloud saves first, then requests, then quests.
	/// </summary>
	public void OnLogin(string moduleIdentifier, SocialGamingManager.PlayerProfile player) {
		// The cloud save manager lives in the game scene; before it exists it reads the signed-in
		// player itself when it starts.
		if (GlobalGameObjects.CloudStorageManager != null) {
			GlobalGameObjects.CloudStorageManager.OnLogin();
		}
		// RequestManager and SocialQuestManager are called even when the cloud save manager does
		// not exist yet.
		RequestManager.OnLogin(moduleIdentifier, player);
		SocialQuestManager.SocialGamingDelegate_OnLogin(moduleIdentifier, player);
	}

	/// <summary>
	/// A failed sign-in and a sign-out reach only the cloud save manager. RequestManager and
	/// SocialQuestManager hear only of successful sign-ins.
	/// </summary>
	public void OnLoginFailed(string moduleIdentifier) {
		if (GlobalGameObjects.CloudStorageManager != null) {
			GlobalGameObjects.CloudStorageManager.OnLoginFailed();
		}
	}

	public void OnLogout(string moduleIdentifier) {
		if (GlobalGameObjects.CloudStorageManager != null) {
			GlobalGameObjects.CloudStorageManager.OnLogout();
		}
	}

	/// <summary>
	/// texture is null when the backend sent no image data or fewer than 24 bytes, because
	/// CreateTexture returns null in that case.
	/// </summary>
	public void OnPlayerAvatarReceived(string moduleIdentifier, SocialGamingManager.PlayerProfile player, Texture2D texture) {
		RequestManager.OnPlayerAvatarReceived(moduleIdentifier, player, texture);
	}

	public void OnRequestSent(string moduleIdentifier) {
		RequestManager.OnRequestSent(moduleIdentifier);
	}

	/// <summary>
	/// userCancelled is true when the backend's flag argument was any non-zero number.
	/// </summary>
	public void OnFailedToSendRequest(string moduleIdentifier, bool userCancelled) {
		RequestManager.OnFailedToSendRequest(moduleIdentifier, userCancelled);
	}

	/// <summary>
	/// requestList is a new list copied from the module's buffer before that buffer is cleared, so
	/// RequestManager can keep it.
	/// </summary>
	public void OnReceivedRequests(string moduleIdentifier, List<SocialGamingManager.Request> requestList) {
		RequestManager.OnReceivedRequests(moduleIdentifier, requestList);
	}

	public void OnFailedToReceiveRequests(string moduleIdentifier) {
		RequestManager.OnFailedToReceiveRequests(moduleIdentifier);
	}

	public void OnRequestReceived(string moduleIdentifier, SocialGamingManager.Request request) {
		RequestManager.OnRequestReceived(moduleIdentifier, request);
	}

	public void OnRequestRemoved(string moduleIdentifier, SocialGamingManager.Request request) {
		RequestManager.OnRequestRemoved(moduleIdentifier, request);
	}

	/// <summary>
	/// This uses the same buffered path as received requests, but for the requests the player
	/// picked.
	/// </summary>
	public void OnRequestsSelected(string moduleIdentifier, List<SocialGamingManager.Request> requestList) {
		RequestManager.OnRequestsSelected(moduleIdentifier, requestList);
	}

	public void OnRequestAccepted(string moduleIdentifier, SocialGamingManager.Request request) {
		RequestManager.OnRequestAccepted(moduleIdentifier, request);
	}

	public void OnFailedToAcceptRequest(string moduleIdentifier, SocialGamingManager.Request request) {
		RequestManager.OnFailedToAcceptRequest(moduleIdentifier, request);
	}

	public void OnRequestDismissed(string moduleIdentifier, SocialGamingManager.Request request) {
		RequestManager.OnRequestDismissed(moduleIdentifier, request);
	}

	public void OnFailedToDismissRequest(string moduleIdentifier, SocialGamingManager.Request request) {
		RequestManager.OnFailedToDismissRequest(moduleIdentifier, request);
	}

	public void OnQuestsLoaded(string moduleIdentifier, List<SocialGamingManager.Quest> questList) {
		SocialQuestManager.SocialGamingDelegate_OnQuestsLoaded(moduleIdentifier, questList);
	}

	public void OnFailedToLoadQuests(string moduleIdentifier) {
		SocialQuestManager.SocialGamingDelegate_OnFailedToLoadQuests(moduleIdentifier);
	}

	public void OnQuestAccepted(string moduleIdentifier, SocialGamingManager.Quest quest) {
		SocialQuestManager.SocialGamingDelegate_OnQuestAccepted(moduleIdentifier, quest);
	}

	/// <summary>
	/// The failure callbacks for quests carry only the quest identifier string, not a Quest object.
	/// </summary>
	public void OnFailedToAcceptQuest(string moduleIdentifier, string questIdentifier) {
		SocialQuestManager.SocialGamingDelegate_OnFailedToAcceptQuest(moduleIdentifier, questIdentifier);
	}

	public void OnQuestCompleted(string moduleIdentifier, SocialGamingManager.Quest quest) {
		SocialQuestManager.SocialGamingDelegate_OnQuestCompleted(moduleIdentifier, quest);
	}

	public void OnQuestClaimed(string moduleIdentifier, SocialGamingManager.Quest quest) {
		SocialQuestManager.SocialGamingDelegate_OnQuestClaimed(moduleIdentifier, quest);
	}

	public void OnFailedToClaimQuest(string moduleIdentifier, string questIdentifier) {
		SocialQuestManager.SocialGamingDelegate_OnFailedToClaimQuest(moduleIdentifier, questIdentifier);
	}

	/// <summary>
	/// icon is null under the same rule as the avatar texture. The same holds for the banner below.
	/// </summary>
	public void OnQuestIconReceived(string moduleIdentifier, SocialGamingManager.Quest quest, Texture2D icon) {
		SocialQuestManager.SocialGamingDelegate_OnQuestIconReceived(moduleIdentifier, quest, icon);
	}

	public void OnQuestBannerReceived(string moduleIdentifier, SocialGamingManager.Quest quest, Texture2D banner) {
		SocialQuestManager.SocialGamingDelegate_OnQuestBannerReceived(moduleIdentifier, quest, banner);
	}
}
