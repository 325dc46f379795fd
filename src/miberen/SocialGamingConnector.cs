using System.Collections.Generic;

using galrerel;

namespace miberen {

	public abstract class SocialGamingConnector : AbstractBackendConnector {

		/// <summary>
		/// Messages of the native side. A player is sent as its identifier and name; a request as
		/// its identifier, type, sender (identifier, name), the number of recipients and their
		/// identifiers, the number of players who consumed it and their identifiers, with the
		/// request's data as binary data; a quest as its identifier, name and state. Lists come one
		/// element per message (RECEIVED_REQUEST, SELECTED_REQUEST, RECEIVED_QUEST) and end with the
		/// matching _FINISHED message. Avatars, icons and banners come as PNG data (none: no image).
		/// </summary>
		public enum CallbackMethods {
			CALLBACK_FIRE_ON_LOGIN,
			CALLBACK_FIRE_ON_LOGIN_FAILED,
			CALLBACK_FIRE_ON_LOGOUT,
			CALLBACK_FIRE_ON_PLAYER_AVATAR_RECEIVED,
			CALLBACK_FIRE_ON_REQUEST_SENT,
			CALLBACK_FIRE_ON_FAILED_TO_SEND_REQUEST,
			CALLBACK_FIRE_ON_RECEIVED_REQUEST,
			CALLBACK_FIRE_ON_RECEIVED_REQUESTS_FINISHED,
			CALLBACK_FIRE_ON_FAILED_TO_RECEIVE_REQUESTS,
			CALLBACK_FIRE_ON_REQUEST_RECEIVED,
			CALLBACK_FIRE_ON_REQUEST_REMOVED,
			CALLBACK_FIRE_ON_SELECTED_REQUEST,
			CALLBACK_FIRE_ON_SELECTED_REQUESTS_FINISHED,
			CALLBACK_FIRE_ON_REQUEST_ACCEPTED,
			CALLBACK_FIRE_ON_FAILED_TO_ACCEPT_REQUEST,
			CALLBACK_FIRE_ON_REQUEST_DISMISSED,
			CALLBACK_FIRE_ON_FAILED_TO_DISMISS_REQUEST,
			CALLBACK_FIRE_ON_RECEIVED_QUEST,
			CALLBACK_FIRE_ON_RECEIVED_QUESTS_FINISHED,
			CALLBACK_FIRE_ON_FAILED_TO_LOAD_QUESTS,
			CALLBACK_FIRE_ON_QUEST_ACCEPTED,
			CALLBACK_FIRE_ON_FAILED_TO_ACCEPT_QUEST,
			CALLBACK_FIRE_ON_QUEST_COMPLETED,
			CALLBACK_FIRE_ON_QUEST_CLAIMED,
			CALLBACK_FIRE_ON_FAILED_TO_CLAIM_QUEST,
			CALLBACK_FIRE_ON_QUEST_ICON_RECEIVED,
			CALLBACK_FIRE_ON_QUEST_BANNER_RECEIVED
		}

		private Dictionary<string, SocialGamingManager.PlayerProfile> mPlayers = new Dictionary<string, SocialGamingManager.PlayerProfile>();
		private Dictionary<string, SocialGamingManager.Quest> mQuests = new Dictionary<string, SocialGamingManager.Quest>();
		private Dictionary<string, SocialGamingManager.Request> mRequests = new Dictionary<string, SocialGamingManager.Request>();

		public SocialGamingConnector(string moduleIdentifier, string moduleType, string moduleClass)
			: base(moduleIdentifier, moduleType, moduleClass) {
			ReceivedRequests = new List<SocialGamingManager.Request>();
			ReceivedQuests = new List<SocialGamingManager.Quest>();
		}

		/// <summary>
		/// The signed-in player, null while nobody is signed in.
		/// </summary>
		public SocialGamingManager.PlayerProfile ActivePlayer { get; set; }

		/// <summary>
		/// The requests of the list being received.
		/// </summary>
		public List<SocialGamingManager.Request> ReceivedRequests { get; private set; }

		/// <summary>
		/// The quests of the list being received.
		/// </summary>
		public List<SocialGamingManager.Quest> ReceivedQuests { get; private set; }

		/// <summary>
		/// One profile object per player, so that the same player compares equal wherever he appears.
		/// </summary>
		public SocialGamingManager.PlayerProfile GetPlayer(string playerIdentifier, string playerName) {
			SocialGamingManager.PlayerProfile player;
			if (!mPlayers.TryGetValue(playerIdentifier, out player)) {
				player = new SocialGamingManager.PlayerProfile(playerIdentifier, playerName);
				mPlayers.Add(playerIdentifier, player);
			}
			player.PlayerName = playerName;
			return player;
		}

		/// <summary>
		/// One quest object per quest identifier; a newer state or name updates it.
		/// </summary>
		public SocialGamingManager.Quest GetQuest(string questIdentifier, string questName, SocialGamingManager.Quest.State questState) {
			SocialGamingManager.Quest quest;
			if (!mQuests.TryGetValue(questIdentifier, out quest)) {
				quest = new SocialGamingManager.Quest(questIdentifier);
				mQuests.Add(questIdentifier, quest);
			}
			quest.QuestName = questName;
			quest.QuestState = questState;
			return quest;
		}

		public SocialGamingManager.Quest FindQuest(string questIdentifier) {
			SocialGamingManager.Quest quest;
			mQuests.TryGetValue(questIdentifier, out quest);
			return quest;
		}

		/// <summary>
		/// One request object per request identifier; newer details update it.
		/// </summary>
		public SocialGamingManager.Request GetRequest(string requestIdentifier) {
			SocialGamingManager.Request request;
			if (!mRequests.TryGetValue(requestIdentifier, out request)) {
				request = new SocialGamingManager.Request(requestIdentifier);
				mRequests.Add(requestIdentifier, request);
			}
			return request;
		}

		public abstract void Login();

		public abstract void ShowQuests();

		public abstract void LoadQuests();

		public abstract void AcceptQuest(string questIdentifier);

		public abstract void ClaimQuest(string questIdentifier);

		public abstract void SendQuestEvent(string eventIdentifier, int value);

		public abstract void SendQuestEvent(string eventIdentifier, string value);

		public abstract void RequestQuestIcon(string questIdentifier);

		public abstract void RequestPlayerAvatar(string playerIdentifier);

		public abstract void SendRequest(SocialGamingManager.RequestType requestType, byte[] data, byte[] icon, string message);

		public abstract void LoadRequests(bool forceReload);

		public abstract void AcceptRequest(string requestIdentifier);

		public abstract void DismissRequest(string requestIdentifier);
	}
}
