/*
 * Forwards sign-in, quest, avatar and request calls to same-named static methods of the Java
 * "SocialGamingManager" class through one JavaManagerClass shared by all instances, always with
 * ModuleIdentifier first. The constructor binds that class with SocialGamingManager's receiver id
 * and GetBackendData delegate. All calls are void, so no result returns from them directly.
 */
namespace miberen {
	internal class SocialGamingConnectorJava : SocialGamingConnector {
		static JavaManagerClass sManagerClass = new JavaManagerClass("SocialGamingManager");

		public SocialGamingConnectorJava(string moduleIdentifier, string moduleType, string moduleClass)
			: base(moduleIdentifier, moduleType, moduleClass)
		{
			UseJavaClass(sManagerClass, galrerel.SocialGamingManager.Instance.GetReceiverId(), galrerel.SocialGamingManager.Instance.GetBackendData);
		}

		public override void Login()
		{
			sManagerClass.CallStatic("login", ModuleIdentifier);
		}

		public override void ShowQuests()
		{
			sManagerClass.CallStatic("showQuests", ModuleIdentifier);
		}

		public override void LoadQuests()
		{
			sManagerClass.CallStatic("loadQuests", ModuleIdentifier);
		}

		public override void AcceptQuest(string questIdentifier)
		{
			// Identifiers such as questIdentifier are passed as given; only the string event
			// value, the message and the byte arrays get null substitution.
			sManagerClass.CallStatic("acceptQuest", ModuleIdentifier, questIdentifier);
		}

		public override void ClaimQuest(string questIdentifier)
		{
			sManagerClass.CallStatic("claimQuest", ModuleIdentifier, questIdentifier);
		}

		public override void SendQuestEvent(string eventIdentifier, int value)
		{
			sManagerClass.CallStatic("sendQuestEvent", ModuleIdentifier, eventIdentifier, value);
		}

		/// <summary>
		/// Both SendQuestEvent overloads call the same Java method name and differ only in the type
		/// of the third argument; a null string value is sent as empty.
		/// </summary>
		public override void SendQuestEvent(string eventIdentifier, string value)
		{
			sManagerClass.CallStatic("sendQuestEvent", ModuleIdentifier, eventIdentifier, value ?? string.Empty);
		}

		public override void RequestQuestIcon(string questIdentifier)
		{
			sManagerClass.CallStatic("requestQuestIcon", ModuleIdentifier, questIdentifier);
		}

		public override void RequestPlayerAvatar(string playerIdentifier)
		{
			sManagerClass.CallStatic("requestPlayerAvatar", ModuleIdentifier, playerIdentifier);
		}

		public override void SendRequest(galrerel.SocialGamingManager.RequestType requestType, byte[] data, byte[] icon, string message)
		{
			// The request type is passed as its int value; null data or icon becomes an empty
			// array, and a null message becomes an empty string.
			sManagerClass.CallStatic("sendRequest", ModuleIdentifier, (int)requestType, data ?? new byte[0], icon ?? new byte[0], message ?? string.Empty);
		}

		public override void LoadRequests(bool forceReload)
		{
			sManagerClass.CallStatic("loadRequests", ModuleIdentifier, forceReload);
		}

		public override void AcceptRequest(string requestIdentifier)
		{
			sManagerClass.CallStatic("acceptRequest", ModuleIdentifier, requestIdentifier);
		}

		public override void DismissRequest(string requestIdentifier)
		{
			sManagerClass.CallStatic("dismissRequest", ModuleIdentifier, requestIdentifier);
		}
	}
}
