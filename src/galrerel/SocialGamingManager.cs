/*
 * Connects the game to native social gaming modules for sign-in, avatars, requests between players
 * and quests. The public calls forward to a SocialGamingConnector through CallModule. The native
 * side answers through OnNativeMessageReceived, which updates the connector's state, decodes
 * arguments into PlayerProfile, Request and Quest objects, and calls every registered Delegate.
 * Lists arrive as one message per item, buffered in the connector, followed by a closing message
 * that hands a copied list to the delegates and clears the buffer.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using miberen;

namespace galrerel {

	[Plugin]
	public class SocialGamingManager : AbstractManager<SocialGamingManager, SocialGamingConnector, SocialGamingManager.Delegate>, INativeMessageReceiver {

		/// <summary>
		/// Parsed from the number in a request message: 0 is GIFT and 1 is WISH.
		/// </summary>
		public enum RequestType {
			GIFT,
			WISH
		}

		public class PlayerProfile {

			public PlayerProfile(string playerIdentifier, string playerName) {
				PlayerIdentifier = playerIdentifier;
				PlayerName = playerName;
			}

			public string PlayerIdentifier { get; private set; }

			/// <summary>
			/// Only code in this assembly can change the name, so an update from the backend can
			/// rename a player without changing the identifier.
			/// </summary>
			public string PlayerName { get; internal set; }

			public override string ToString() {
				// For example, the name "Sam" with the identifier "p1" prints as "Sam (p1)".
				return PlayerName + " (" + PlayerIdentifier + ")";
			}
		}

		/// <summary>
		/// A request between players: a wish for resources or a gift. Data is the game's payload.
		/// </summary>
		public class Request {

			/// <summary>
			/// Identifiers of the players who have consumed the request. ReadRequest replaces the
			/// whole list on every full read.
			/// </summary>
			private List<string> mConsumedBy = new List<string>();

			public Request(string requestIdentifier) {
				RequestIdentifier = requestIdentifier;
				// The list object is created once and never replaced, so ReadRequest clears and
				// refills it rather than assigning a new one.
				Recipients = new List<string>();
			}

			public string RequestIdentifier { get; private set; }

			public RequestType Type { get; internal set; }

			public PlayerProfile Sender { get; internal set; }

			public List<string> Recipients { get; private set; }

			public byte[] Data { get; internal set; }

			/// <summary>
			/// Whether the player has already accepted or dismissed this request.
			/// </summary>
			public bool IsConsumed(string playerIdentifier) {
				return mConsumedBy.Contains(playerIdentifier);
			}

			internal void SetConsumedBy(IEnumerable<string> playerIdentifiers) {
				// The input is copied into a new list, so later changes to the caller's collection
				// do not affect the request.
				mConsumedBy = new List<string>(playerIdentifiers);
			}

			public override string ToString() {
				return Type + " " + RequestIdentifier;
			}
		}

		public class Quest {

			/// <summary>
			/// Parsed from the number in a quest message: 0 open, 1 accepted, 2 completed, 3
			/// failed.
			/// </summary>
			public enum State {
				STATE_OPEN,
				STATE_ACCEPTED,
				STATE_COMPLETED,
				STATE_FAILED
			}

			public Quest(string questIdentifier) {
				QuestIdentifier = questIdentifier;
			}

			public string QuestIdentifier { get; private set; }

			public string QuestName { get; internal set; }

			public State QuestState { get; internal set; }
		}

		/// <summary>
		/// Every callback is made from OnNativeMessageReceived for a known module and carries that
		/// module's identifier.
		/// </summary>
		public interface Delegate {
			void OnLogin(string moduleIdentifier, PlayerProfile player);

			void OnLoginFailed(string moduleIdentifier);

			void OnLogout(string moduleIdentifier);

			void OnPlayerAvatarReceived(string moduleIdentifier, PlayerProfile player, Texture2D texture);

			void OnRequestSent(string moduleIdentifier);

			void OnFailedToSendRequest(string moduleIdentifier, bool userCancelled);

			/**
			 * Called with the requests of the player after LoadRequests.
			 */
			void OnReceivedRequests(string moduleIdentifier, List<Request> requestList);

			void OnFailedToReceiveRequests(string moduleIdentifier);

			/**
			 * Called when a new request for the player arrives.
			 */
			void OnRequestReceived(string moduleIdentifier, Request request);

			void OnRequestRemoved(string moduleIdentifier, Request request);

			void OnRequestsSelected(string moduleIdentifier, List<Request> requestList);

			void OnRequestAccepted(string moduleIdentifier, Request request);

			void OnFailedToAcceptRequest(string moduleIdentifier, Request request);

			void OnRequestDismissed(string moduleIdentifier, Request request);

			void OnFailedToDismissRequest(string moduleIdentifier, Request request);

			void OnQuestsLoaded(string moduleIdentifier, List<Quest> questList);

			void OnFailedToLoadQuests(string moduleIdentifier);

			void OnQuestAccepted(string moduleIdentifier, Quest quest);

			void OnFailedToAcceptQuest(string moduleIdentifier, string questIdentifier);

			void OnQuestCompleted(string moduleIdentifier, Quest quest);

			void OnQuestClaimed(string moduleIdentifier, Quest quest);

			void OnFailedToClaimQuest(string moduleIdentifier, string questIdentifier);

			void OnQuestIconReceived(string moduleIdentifier, Quest quest, Texture2D icon);

			void OnQuestBannerReceived(string moduleIdentifier, Quest quest, Texture2D banner);
		}

		/// <summary>
		/// The signed-in player of the module, null while nobody is signed in.
		/// </summary>
		public PlayerProfile GetActivePlayer(string moduleIdentifier = null) {
			// An unknown module also gives null.
			SocialGamingConnector module = GetModule(moduleIdentifier);
			return module != null ? module.ActivePlayer : null;
		}

		public void Login(string moduleIdentifier = null) {
			CallModule(moduleIdentifier, module => module.Login());
		}

		public void ShowQuests(string moduleIdentifier = null) {
			CallModule(moduleIdentifier, module => module.ShowQuests());
		}

		public void LoadQuests(string moduleIdentifier = null) {
			CallModule(moduleIdentifier, module => module.LoadQuests());
		}

		public void AcceptQuest(string questIdentifier, string moduleIdentifier = null) {
			CallModule(moduleIdentifier, module => module.AcceptQuest(questIdentifier));
		}

		public void ClaimQuest(string questIdentifier, string moduleIdentifier = null) {
			CallModule(moduleIdentifier, module => module.ClaimQuest(questIdentifier));
		}

		/// <summary>
		/// Two overloads send a quest event with either a number or a text value.
		/// </summary>
		public void SendQuestEvent(string eventIdentifier, int value, string moduleIdentifier = null) {
			CallModule(moduleIdentifier, module => module.SendQuestEvent(eventIdentifier, value));
		}

		public void SendQuestEvent(string eventIdentifier, string value, string moduleIdentifier = null) {
			CallModule(moduleIdentifier, module => module.SendQuestEvent(eventIdentifier, value));
		}

		public void RequestQuestIcon(Quest quest, string moduleIdentifier = null) {
			if (quest != null) {
				// A null quest or player makes these requests do nothing.
				CallModule(moduleIdentifier, module => module.RequestQuestIcon(quest.QuestIdentifier));
			}
		}

		public void RequestPlayerAvatar(PlayerProfile player, string moduleIdentifier = null) {
			if (player != null) {
				CallModule(moduleIdentifier, module => module.RequestPlayerAvatar(player.PlayerIdentifier));
			}
		}

		/**
		 * Sends a request to the player's friends; icon is a PNG shown with it.
		 */
		public void SendRequest(RequestType requestType, byte[] data, byte[] icon, string message, string moduleIdentifier = null) {
			// The data, icon and message are passed on unchanged. The answer comes back as
			// OnRequestSent or OnFailedToSendRequest.
			CallModule(moduleIdentifier, module => module.SendRequest(requestType, data, icon, message));
		}

		public void LoadRequests(bool forceReload, string moduleIdentifier = null) {
			CallModule(moduleIdentifier, module => module.LoadRequests(forceReload));
		}

		public void AcceptRequest(string requestIdentifier, string moduleIdentifier = null) {
			CallModule(moduleIdentifier, module => module.AcceptRequest(requestIdentifier));
		}

		public void DismissRequest(string requestIdentifier, string moduleIdentifier = null) {
			CallModule(moduleIdentifier, module => module.DismissRequest(requestIdentifier));
		}

		public static void RegisterPlugin() {
			PluginDescriptor plugin = new PluginDescriptor("SocialGamingManager", "2.0.0", string.Empty);
			PluginRegistry.RegisterPlugin(plugin);
		}

		public override void OnNativeMessageReceived(int messageIdentifier, string moduleIdentifier, string[] messageArguments, byte[] binaryData) {
			SocialGamingConnector module = GetModule(moduleIdentifier);
			// Messages for an unknown module are dropped, and no delegate is called for them.
			if (module == null) {
				return;
			}
			List<Delegate> delegates = GetDelegates(moduleIdentifier);
			SocialGamingConnector.CallbackMethods methodIdentifier = (SocialGamingConnector.CallbackMethods)messageIdentifier;
			switch (methodIdentifier) {
			case SocialGamingConnector.CallbackMethods.CALLBACK_FIRE_ON_LOGIN: {
					PlayerProfile player = module.GetPlayer(messageArguments[0], messageArguments[1]);
					// ActivePlayer is set before the delegates run, so GetActivePlayer already
					// returns the new player inside OnLogin.
					module.ActivePlayer = player;
					delegates.ForEach(d => d.OnLogin(moduleIdentifier, player));
				}
				break;

			case SocialGamingConnector.CallbackMethods.CALLBACK_FIRE_ON_LOGIN_FAILED:
				// A failed sign-in and a sign-out both clear the player, and GetActivePlayer then
				// returns null.
				module.ActivePlayer = null;
				delegates.ForEach(d => d.OnLoginFailed(moduleIdentifier));
				break;

			case SocialGamingConnector.CallbackMethods.CALLBACK_FIRE_ON_LOGOUT:
				module.ActivePlayer = null;
				delegates.ForEach(d => d.OnLogout(moduleIdentifier));
				break;

			case SocialGamingConnector.CallbackMethods.CALLBACK_FIRE_ON_PLAYER_AVATAR_RECEIVED: {
					PlayerProfile player = module.GetPlayer(messageArguments[0], messageArguments[1]);
					Texture2D texture = CreateTexture(binaryData);
					delegates.ForEach(d => d.OnPlayerAvatarReceived(moduleIdentifier, player, texture));
				}
				break;

			case SocialGamingConnector.CallbackMethods.CALLBACK_FIRE_ON_REQUEST_SENT:
				delegates.ForEach(d => d.OnRequestSent(moduleIdentifier));
				break;

			case SocialGamingConnector.CallbackMethods.CALLBACK_FIRE_ON_FAILED_TO_SEND_REQUEST: {
					// "0" means not cancelled; any other number means the user cancelled.
					bool userCancelled = int.Parse(messageArguments[0]) != 0;
					delegates.ForEach(d => d.OnFailedToSendRequest(moduleIdentifier, userCancelled));
				}
				break;

			case SocialGamingConnector.CallbackMethods.CALLBACK_FIRE_ON_RECEIVED_REQUEST:
				// Buffered until RECEIVED_REQUESTS_FINISHED. Selected requests use the same
				// ReceivedRequests buffer, so the two lists must not arrive interleaved.
				module.ReceivedRequests.Add(ReadRequest(module, messageArguments, binaryData));
				break;

			case SocialGamingConnector.CallbackMethods.CALLBACK_FIRE_ON_RECEIVED_REQUESTS_FINISHED: {
					// The copy is made before clearing, so the delegates receive a list that the
					// next load does not touch.
					List<Request> requestList = new List<Request>(module.ReceivedRequests);
					module.ReceivedRequests.Clear();
					delegates.ForEach(d => d.OnReceivedRequests(moduleIdentifier, requestList));
				}
				break;

			case SocialGamingConnector.CallbackMethods.CALLBACK_FIRE_ON_FAILED_TO_RECEIVE_REQUESTS:
				// A failed load drops the requests buffered so far.
				module.ReceivedRequests.Clear();
				delegates.ForEach(d => d.OnFailedToReceiveRequests(moduleIdentifier));
				break;

			case SocialGamingConnector.CallbackMethods.CALLBACK_FIRE_ON_REQUEST_RECEIVED: {
					Request request = ReadRequest(module, messageArguments, binaryData);
					delegates.ForEach(d => d.OnRequestReceived(moduleIdentifier, request));
				}
				break;

			case SocialGamingConnector.CallbackMethods.CALLBACK_FIRE_ON_REQUEST_REMOVED: {
					Request request = ReadRequest(module, messageArguments, binaryData);
					delegates.ForEach(d => d.OnRequestRemoved(moduleIdentifier, request));
				}
				break;

			case SocialGamingConnector.CallbackMethods.CALLBACK_FIRE_ON_SELECTED_REQUEST:
				module.ReceivedRequests.Add(ReadRequest(module, messageArguments, binaryData));
				break;

			case SocialGamingConnector.CallbackMethods.CALLBACK_FIRE_ON_SELECTED_REQUESTS_FINISHED: {
					List<Request> requestList = new List<Request>(module.ReceivedRequests);
					module.ReceivedRequests.Clear();
					delegates.ForEach(d => d.OnRequestsSelected(moduleIdentifier, requestList));
				}
				break;

			case SocialGamingConnector.CallbackMethods.CALLBACK_FIRE_ON_REQUEST_ACCEPTED: {
					Request request = ReadRequest(module, messageArguments, binaryData);
					delegates.ForEach(d => d.OnRequestAccepted(moduleIdentifier, request));
				}
				break;

			case SocialGamingConnector.CallbackMethods.CALLBACK_FIRE_ON_FAILED_TO_ACCEPT_REQUEST: {
					Request request = ReadRequest(module, messageArguments, binaryData);
					delegates.ForEach(d => d.OnFailedToAcceptRequest(moduleIdentifier, request));
				}
				break;

			case SocialGamingConnector.CallbackMethods.CALLBACK_FIRE_ON_REQUEST_DISMISSED: {
					Request request = ReadRequest(module, messageArguments, binaryData);
					delegates.ForEach(d => d.OnRequestDismissed(moduleIdentifier, request));
				}
				break;

			case SocialGamingConnector.CallbackMethods.CALLBACK_FIRE_ON_FAILED_TO_DISMISS_REQUEST: {
					Request request = ReadRequest(module, messageArguments, binaryData);
					delegates.ForEach(d => d.OnFailedToDismissRequest(moduleIdentifier, request));
				}
				break;

			case SocialGamingConnector.CallbackMethods.CALLBACK_FIRE_ON_RECEIVED_QUEST:
				module.ReceivedQuests.Add(ReadQuest(module, messageArguments));
				break;

			// Quests are buffered and handed over the same way as requests.
			case SocialGamingConnector.CallbackMethods.CALLBACK_FIRE_ON_RECEIVED_QUESTS_FINISHED: {
					List<Quest> questList = new List<Quest>(module.ReceivedQuests);
					module.ReceivedQuests.Clear();
					delegates.ForEach(d => d.OnQuestsLoaded(moduleIdentifier, questList));
				}
				break;

			case SocialGamingConnector.CallbackMethods.CALLBACK_FIRE_ON_FAILED_TO_LOAD_QUESTS:
				module.ReceivedQuests.Clear();
				delegates.ForEach(d => d.OnFailedToLoadQuests(moduleIdentifier));
				break;

			case SocialGamingConnector.CallbackMethods.CALLBACK_FIRE_ON_QUEST_ACCEPTED: {
					Quest quest = ReadQuest(module, messageArguments);
					delegates.ForEach(d => d.OnQuestAccepted(moduleIdentifier, quest));
				}
				break;

			case SocialGamingConnector.CallbackMethods.CALLBACK_FIRE_ON_FAILED_TO_ACCEPT_QUEST:
				// Only the identifier is passed on, and no Quest object is built here.
				delegates.ForEach(d => d.OnFailedToAcceptQuest(moduleIdentifier, messageArguments[0]));
				break;

			case SocialGamingConnector.CallbackMethods.CALLBACK_FIRE_ON_QUEST_COMPLETED: {
					Quest quest = ReadQuest(module, messageArguments);
					delegates.ForEach(d => d.OnQuestCompleted(moduleIdentifier, quest));
				}
				break;

			case SocialGamingConnector.CallbackMethods.CALLBACK_FIRE_ON_QUEST_CLAIMED: {
					Quest quest = ReadQuest(module, messageArguments);
					delegates.ForEach(d => d.OnQuestClaimed(moduleIdentifier, quest));
				}
				break;

			case SocialGamingConnector.CallbackMethods.CALLBACK_FIRE_ON_FAILED_TO_CLAIM_QUEST:
				delegates.ForEach(d => d.OnFailedToClaimQuest(moduleIdentifier, messageArguments[0]));
				break;

			case SocialGamingConnector.CallbackMethods.CALLBACK_FIRE_ON_QUEST_ICON_RECEIVED: {
					Quest quest = ReadQuest(module, messageArguments);
					Texture2D icon = CreateTexture(binaryData);
					delegates.ForEach(d => d.OnQuestIconReceived(moduleIdentifier, quest, icon));
				}
				break;

			case SocialGamingConnector.CallbackMethods.CALLBACK_FIRE_ON_QUEST_BANNER_RECEIVED: {
					Quest quest = ReadQuest(module, messageArguments);
					Texture2D banner = CreateTexture(binaryData);
					delegates.ForEach(d => d.OnQuestBannerReceived(moduleIdentifier, quest, banner));
				}
				break;
			}
		}

		// identifier, type, sender identifier, sender name, recipient count, recipients...,
		// consumer count, consumers...; the data comes as binary data
		private static Request ReadRequest(SocialGamingConnector module, string[] messageArguments, byte[] binaryData) {
			// The arguments are read in this order: identifier, type, sender identifier and name,
			// recipient count followed by the recipients, and consumer count followed by the
			// consumers. For example, "r1","1","p2","name","2","p3","p4","1","p3" reads as a WISH
			// from p2 to p3 and p4, already consumed by p3. A message holding only the identifier
			// leaves the other fields as GetRequest returned them.
			Request request = module.GetRequest(messageArguments[0]);
			if (messageArguments.Length > 1) {
				request.Type = (RequestType)int.Parse(messageArguments[1]);
				request.Sender = module.GetPlayer(messageArguments[2], messageArguments[3]);
				int index = 4;
				// index advances past each value read, so the consumer count is found right after
				// the last recipient. In the example it reaches index 7.
				int recipientCount = int.Parse(messageArguments[index++]);
				// Clearing first keeps a repeated read of the same request from duplicating
				// recipients.
				request.Recipients.Clear();
				for (int i = 0; i < recipientCount; ++i) {
					request.Recipients.Add(messageArguments[index++]);
				}
				int consumerCount = int.Parse(messageArguments[index++]);
				List<string> consumers = new List<string>();
				for (int i = 0; i < consumerCount; ++i) {
					consumers.Add(messageArguments[index++]);
				}
				request.SetConsumedBy(consumers);
			}
			// A message without binary data keeps any Data the request already had.
			if (binaryData != null) {
				request.Data = binaryData;
			}
			return request;
		}

		// identifier, name, state
		private static Quest ReadQuest(SocialGamingConnector module, string[] messageArguments) {
			// With fewer than 3 arguments only the identifier is known. A quest the module already
			// knows is reused; otherwise a new one is made, named by its identifier and in
			// STATE_OPEN.
			if (messageArguments.Length < 3) {
				Quest known = module.FindQuest(messageArguments[0]);
				return known ?? module.GetQuest(messageArguments[0], messageArguments[0], Quest.State.STATE_OPEN);
			}
			// The state number is cast directly; for example, "2" gives STATE_COMPLETED.
			return module.GetQuest(messageArguments[0], messageArguments[1], (Quest.State)int.Parse(messageArguments[2]));
		}

		// A texture of the size the PNG header gives; null without an image.
		private static Texture2D CreateTexture(byte[] png) {
			// Fewer than 24 bytes cannot hold the width and height read below.
			if (png == null || png.Length < 24) {
				return null;
			}
			// Four bytes are combined big-endian. For example, 00 00 01 00 at bytes 16 to 19 gives
			// a width of 256, and bytes 20 to 23 give the height the same way.
			int width = (png[16] << 24) | (png[17] << 16) | (png[18] << 8) | png[19];
			int height = (png[20] << 24) | (png[21] << 16) | (png[22] << 8) | png[23];
			return new Texture2D(width, height);
		}
	}
}
