// Stand-in of the Java side: the games service of the framework (sign-in, friends' requests,
// quests). There is one local player, signed in as soon as the service starts. Requests between
// players are files in the folder "AndroidSide/requests" under Application.persistentDataPath, one
// "<id>.request" per request (type, sender, recipients, the players who consumed it, data), so that
// wishes and gifts run for real: a friend's request is a file with that friend as sender
// (SendRequestFromFriend writes one), and granting a friend's wish sends him a gift file. Quests
// are files in "AndroidSide/quests", one "<id>.quest" per quest (name, the event it counts, its
// target, progress and state): the service offers one when a test calls OfferQuest, counts the
// events the game sends for accepted quests and completes a quest at its target. A quest's icon is
// a blank picture; players have none.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace AndroidSide
{
    public static class SocialGamingManager
    {
        // message ids as the framework's SocialGamingConnector.CallbackMethods
        private const int CALLBACK_FIRE_ON_LOGIN = 0;
        private const int CALLBACK_FIRE_ON_PLAYER_AVATAR_RECEIVED = 3;
        private const int CALLBACK_FIRE_ON_REQUEST_SENT = 4;
        private const int CALLBACK_FIRE_ON_RECEIVED_REQUEST = 6;
        private const int CALLBACK_FIRE_ON_RECEIVED_REQUESTS_FINISHED = 7;
        private const int CALLBACK_FIRE_ON_REQUEST_RECEIVED = 9;
        private const int CALLBACK_FIRE_ON_REQUEST_ACCEPTED = 13;
        private const int CALLBACK_FIRE_ON_FAILED_TO_ACCEPT_REQUEST = 14;
        private const int CALLBACK_FIRE_ON_REQUEST_DISMISSED = 15;
        private const int CALLBACK_FIRE_ON_FAILED_TO_DISMISS_REQUEST = 16;
        private const int CALLBACK_FIRE_ON_RECEIVED_QUEST = 17;
        private const int CALLBACK_FIRE_ON_RECEIVED_QUESTS_FINISHED = 18;
        private const int CALLBACK_FIRE_ON_QUEST_ACCEPTED = 20;
        private const int CALLBACK_FIRE_ON_FAILED_TO_ACCEPT_QUEST = 21;
        private const int CALLBACK_FIRE_ON_QUEST_COMPLETED = 22;
        private const int CALLBACK_FIRE_ON_QUEST_CLAIMED = 23;
        private const int CALLBACK_FIRE_ON_FAILED_TO_CLAIM_QUEST = 24;
        private const int CALLBACK_FIRE_ON_QUEST_ICON_RECEIVED = 25;

        private const int TYPE_GIFT = 0;
        private const int TYPE_WISH = 1;

        // quest states as the framework's SocialGamingManager.Quest.State
        private const int STATE_OPEN = 0;
        private const int STATE_ACCEPTED = 1;
        private const int STATE_COMPLETED = 2;

        /// <summary>The identifier of the local player.</summary>
        public const string LocalPlayerId = "local-player";

        private static int sReceiverId;
        private static readonly List<string> sModules = new List<string>();

        /// <summary>Quest events sent so far: event, value.</summary>
        public static readonly List<string> QuestEvents = new List<string>();

        /// <summary>The name of the local player.</summary>
        public static string LocalPlayerName
        {
            get { return "Player"; }
        }

        private class RequestFile
        {
            public string id;
            public int type;
            public string sender;
            public string senderName;
            public List<string> recipients = new List<string>();
            public List<string> consumedBy = new List<string>();
            public string message = string.Empty;
            public byte[] data = new byte[0];
        }

        public static void configure(int receiverId)
        {
            sReceiverId = receiverId;
        }

        public static bool create(string moduleIdentifier, string moduleClass, HashMap data)
        {
            return true;
        }

        public static void init(string moduleIdentifier)
        {
            if (!sModules.Contains(moduleIdentifier)) sModules.Add(moduleIdentifier);
            login(moduleIdentifier);
        }

        public static void dispose(string moduleIdentifier)
        {
            sModules.Remove(moduleIdentifier);
        }

        public static void login(string moduleIdentifier)
        {
            NativeCallbacks.Log("Games", LocalPlayerName + " signed in");
            NativeCallbacks.Fire(sReceiverId, CALLBACK_FIRE_ON_LOGIN, moduleIdentifier, new string[] { LocalPlayerId, LocalPlayerName });
        }

        // ---- quests ----
        private class QuestFile
        {
            public string id;
            public string name;
            public string eventId;
            public int target;
            public int progress;
            public int state;
            public bool claimed;
        }

        /// <summary>Stand-in only: the service offers the player a quest that counts an event up to a target.</summary>
        public static void OfferQuest(string questId, string name, string eventId, int target)
        {
            WriteQuest(new QuestFile { id = questId, name = name, eventId = eventId, target = target, state = STATE_OPEN });
        }

        /// <summary>Stand-in only: whether the player has claimed the reward of a completed quest.</summary>
        public static bool IsQuestClaimed(string questId)
        {
            QuestFile quest = ReadQuest(questId);
            return quest != null && quest.claimed;
        }

        public static void showQuests(string moduleIdentifier)
        {
            NativeCallbacks.Log("Games", "quest list: " + string.Join(", ", ReadAllQuests().Select(q => q.name + " " + q.progress + "/" + q.target)));
        }

        public static void loadQuests(string moduleIdentifier)
        {
            foreach (QuestFile quest in ReadAllQuests())
                NativeCallbacks.Fire(sReceiverId, CALLBACK_FIRE_ON_RECEIVED_QUEST, moduleIdentifier, QuestArguments(quest));
            NativeCallbacks.Fire(sReceiverId, CALLBACK_FIRE_ON_RECEIVED_QUESTS_FINISHED, moduleIdentifier);
        }

        public static void acceptQuest(string moduleIdentifier, string questIdentifier)
        {
            QuestFile quest = ReadQuest(questIdentifier);
            if (quest == null || quest.state != STATE_OPEN)
            {
                NativeCallbacks.Fire(sReceiverId, CALLBACK_FIRE_ON_FAILED_TO_ACCEPT_QUEST, moduleIdentifier, new string[] { questIdentifier });
                return;
            }
            quest.state = STATE_ACCEPTED;
            WriteQuest(quest);
            NativeCallbacks.Fire(sReceiverId, CALLBACK_FIRE_ON_QUEST_ACCEPTED, moduleIdentifier, QuestArguments(quest));
        }

        public static void claimQuest(string moduleIdentifier, string questIdentifier)
        {
            QuestFile quest = ReadQuest(questIdentifier);
            if (quest == null || quest.state != STATE_COMPLETED || quest.claimed)
            {
                NativeCallbacks.Fire(sReceiverId, CALLBACK_FIRE_ON_FAILED_TO_CLAIM_QUEST, moduleIdentifier, new string[] { questIdentifier });
                return;
            }
            quest.claimed = true;
            WriteQuest(quest);
            NativeCallbacks.Fire(sReceiverId, CALLBACK_FIRE_ON_QUEST_CLAIMED, moduleIdentifier, QuestArguments(quest));
        }

        public static void sendQuestEvent(string moduleIdentifier, string eventIdentifier, int value)
        {
            QuestEvents.Add(eventIdentifier + " " + value);
            foreach (QuestFile quest in ReadAllQuests().Where(q => q.eventId == eventIdentifier && q.state == STATE_ACCEPTED))
            {
                quest.progress += value;
                if (quest.progress >= quest.target) quest.state = STATE_COMPLETED;
                WriteQuest(quest);
                if (quest.state == STATE_COMPLETED)
                    NativeCallbacks.Fire(sReceiverId, CALLBACK_FIRE_ON_QUEST_COMPLETED, moduleIdentifier, QuestArguments(quest));
            }
        }

        public static void sendQuestEvent(string moduleIdentifier, string eventIdentifier, string value)
        {
            QuestEvents.Add(eventIdentifier + " " + value);
        }

        public static void requestQuestIcon(string moduleIdentifier, string questIdentifier)
        {
            QuestFile quest = ReadQuest(questIdentifier);
            NativeCallbacks.Fire(sReceiverId, CALLBACK_FIRE_ON_QUEST_ICON_RECEIVED, moduleIdentifier,
                quest != null ? QuestArguments(quest) : new string[] { questIdentifier }, new UnityEngine.Texture2D(64, 64).EncodeToPNG());
        }

        // identifier, name, state
        private static string[] QuestArguments(QuestFile quest)
        {
            return new string[] { quest.id, quest.name, quest.state.ToString() };
        }

        private static string QuestPath(string questIdentifier)
        {
            return Path.Combine(NativeCallbacks.DataFolder("quests"), NativeCallbacks.SafeFileName(questIdentifier) + ".quest");
        }

        private static void WriteQuest(QuestFile quest)
        {
            System.IO.File.WriteAllLines(QuestPath(quest.id), new string[] { "id=" + quest.id, "name=" + quest.name, "event=" + quest.eventId,
                "target=" + quest.target, "progress=" + quest.progress, "state=" + quest.state, "claimed=" + quest.claimed });
        }

        private static QuestFile ReadQuest(string questIdentifier)
        {
            string path = QuestPath(questIdentifier);
            return System.IO.File.Exists(path) ? ParseQuest(path) : null;
        }

        private static List<QuestFile> ReadAllQuests()
        {
            string[] files = Directory.GetFiles(NativeCallbacks.DataFolder("quests"), "*.quest");
            Array.Sort(files, StringComparer.Ordinal);
            return files.Select(ParseQuest).ToList();
        }

        private static QuestFile ParseQuest(string path)
        {
            Dictionary<string, string> values = System.IO.File.ReadAllLines(path).Where(l => l.Contains('='))
                .ToDictionary(l => l.Substring(0, l.IndexOf('=')), l => l.Substring(l.IndexOf('=') + 1));
            return new QuestFile { id = values["id"], name = values["name"], eventId = values["event"], target = int.Parse(values["target"]),
                progress = int.Parse(values["progress"]), state = int.Parse(values["state"]), claimed = bool.Parse(values["claimed"]) };
        }

        public static void requestPlayerAvatar(string moduleIdentifier, string playerIdentifier)
        {
            string name = playerIdentifier == LocalPlayerId ? LocalPlayerName
                : ReadAll().Where(r => r.sender == playerIdentifier).Select(r => r.senderName).FirstOrDefault() ?? playerIdentifier;
            NativeCallbacks.Fire(sReceiverId, CALLBACK_FIRE_ON_PLAYER_AVATAR_RECEIVED, moduleIdentifier, new string[] { playerIdentifier, name });
        }

        // ---- requests ----
        public static void sendRequest(string moduleIdentifier, int type, byte[] data, byte[] icon, string message)
        {
            RequestFile request = new RequestFile { id = Guid.NewGuid().ToString("N"), type = type, sender = LocalPlayerId, senderName = LocalPlayerName, message = message, data = data };
            Write(request);
            NativeCallbacks.Log("Games", "request " + request.id + " sent to the friends");
            NativeCallbacks.Fire(sReceiverId, CALLBACK_FIRE_ON_REQUEST_SENT, moduleIdentifier);
        }

        public static void loadRequests(string moduleIdentifier, bool forceReload)
        {
            foreach (RequestFile request in ReadAll())
            {
                bool mine = request.sender == LocalPlayerId;
                bool forMe = request.recipients.Count == 0 || request.recipients.Contains(LocalPlayerId);
                if (mine || forMe)
                    NativeCallbacks.Fire(sReceiverId, CALLBACK_FIRE_ON_RECEIVED_REQUEST, moduleIdentifier, Arguments(request), request.data);
            }
            NativeCallbacks.Fire(sReceiverId, CALLBACK_FIRE_ON_RECEIVED_REQUESTS_FINISHED, moduleIdentifier);
        }

        public static void acceptRequest(string moduleIdentifier, string requestIdentifier)
        {
            RequestFile request = Read(requestIdentifier);
            if (request == null || request.sender == LocalPlayerId || request.consumedBy.Contains(LocalPlayerId))
            {
                NativeCallbacks.Fire(sReceiverId, CALLBACK_FIRE_ON_FAILED_TO_ACCEPT_REQUEST, moduleIdentifier, request != null ? Arguments(request) : new string[] { requestIdentifier });
                return;
            }
            request.consumedBy.Add(LocalPlayerId);
            Write(request);
            if (request.type == TYPE_WISH)
            {
                // granting a wish sends the wished resources to the friend
                RequestFile gift = new RequestFile { id = Guid.NewGuid().ToString("N"), type = TYPE_GIFT, sender = LocalPlayerId, senderName = LocalPlayerName, data = request.data };
                gift.recipients.Add(request.sender);
                Write(gift);
            }
            NativeCallbacks.Fire(sReceiverId, CALLBACK_FIRE_ON_REQUEST_ACCEPTED, moduleIdentifier, Arguments(request), request.data);
        }

        public static void dismissRequest(string moduleIdentifier, string requestIdentifier)
        {
            RequestFile request = Read(requestIdentifier);
            if (request == null || request.sender == LocalPlayerId || request.consumedBy.Contains(LocalPlayerId))
            {
                NativeCallbacks.Fire(sReceiverId, CALLBACK_FIRE_ON_FAILED_TO_DISMISS_REQUEST, moduleIdentifier, request != null ? Arguments(request) : new string[] { requestIdentifier });
                return;
            }
            request.consumedBy.Add(LocalPlayerId);
            Write(request);
            NativeCallbacks.Fire(sReceiverId, CALLBACK_FIRE_ON_REQUEST_DISMISSED, moduleIdentifier, Arguments(request), request.data);
        }

        /// <summary>
        /// Stand-in only: a friend sends the local player a request (type 0 gift, 1 wish); it arrives
        /// at once, as a notification of the service would bring it. Returns the request's id.
        /// </summary>
        public static string SendRequestFromFriend(string friendId, string friendName, int type, byte[] data)
        {
            RequestFile request = new RequestFile { id = Guid.NewGuid().ToString("N"), type = type, sender = friendId, senderName = friendName, data = data ?? new byte[0] };
            request.recipients.Add(LocalPlayerId);
            Write(request);
            foreach (string moduleIdentifier in sModules)
                NativeCallbacks.Fire(sReceiverId, CALLBACK_FIRE_ON_REQUEST_RECEIVED, moduleIdentifier, Arguments(request), request.data);
            return request.id;
        }

        // identifier, type, sender, sender name, recipients (count, ids), consumers (count, ids)
        private static string[] Arguments(RequestFile request)
        {
            List<string> args = new List<string> { request.id, request.type.ToString(), request.sender, request.senderName, request.recipients.Count.ToString() };
            args.AddRange(request.recipients);
            args.Add(request.consumedBy.Count.ToString());
            args.AddRange(request.consumedBy);
            return args.ToArray();
        }

        // ---- files ----
        private static string PathOf(string requestIdentifier)
        {
            return Path.Combine(NativeCallbacks.DataFolder("requests"), NativeCallbacks.SafeFileName(requestIdentifier) + ".request");
        }

        private static void Write(RequestFile request)
        {
            List<string> lines = new List<string> {
                "id=" + request.id, "type=" + request.type, "sender=" + request.sender, "senderName=" + request.senderName,
                "message=" + (request.message ?? string.Empty).Replace('\n', ' '), "data=" + Convert.ToBase64String(request.data ?? new byte[0]) };
            lines.AddRange(request.recipients.Select(r => "recipient=" + r));
            lines.AddRange(request.consumedBy.Select(c => "consumedBy=" + c));
            System.IO.File.WriteAllLines(PathOf(request.id), lines);
        }

        private static RequestFile Read(string requestIdentifier)
        {
            string path = PathOf(requestIdentifier);
            return System.IO.File.Exists(path) ? Parse(path) : null;
        }

        private static List<RequestFile> ReadAll()
        {
            string[] files = Directory.GetFiles(NativeCallbacks.DataFolder("requests"), "*.request");
            Array.Sort(files, StringComparer.Ordinal);
            return files.Select(Parse).Where(r => r != null).ToList();
        }

        private static RequestFile Parse(string path)
        {
            RequestFile request = new RequestFile();
            foreach (string line in System.IO.File.ReadAllLines(path))
            {
                int split = line.IndexOf('=');
                if (split < 0) continue;
                string key = line.Substring(0, split);
                string value = line.Substring(split + 1);
                switch (key)
                {
                    case "id": request.id = value; break;
                    case "type": request.type = int.Parse(value); break;
                    case "sender": request.sender = value; break;
                    case "senderName": request.senderName = value; break;
                    case "message": request.message = value; break;
                    case "data": request.data = Convert.FromBase64String(value); break;
                    case "recipient": request.recipients.Add(value); break;
                    case "consumedBy": request.consumedBy.Add(value); break;
                }
            }
            return request.id == null || request.sender == null ? null : request;
        }
    }
}
