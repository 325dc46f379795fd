using UnityEngine;

namespace miberen {
	internal class SocialGamingConnectorJava : SocialGamingConnector {
		public SocialGamingConnectorJava(string moduleIdentifier, string moduleType, string moduleClass)
			: base(moduleIdentifier, moduleType, moduleClass)
		{
			ConfigureStaticData();
		}

		//
		// settings managment
		// -------------------------------------------------------------------
		static AndroidJavaClass sManagerClass = null;
		static int sConnectorCount = 0;

		public static void ConfigureStaticData()
		{
			if (sManagerClass == null) {
				sManagerClass = new AndroidJavaClass("SocialGamingManager");
			}
			// call configure only on the first native java connector is created
			if (sConnectorCount == 0) {
				sManagerClass.CallStatic("configure", galrerel.SocialGamingManager.Instance.GetReceiverId());
			}
			sConnectorCount++;
		}

		public static void DisposeStaticData()
		{
			sConnectorCount--;
		}

		//
		// SocialGamingConnector functions
		// -------------------------------------------------------------------
		public override bool Create() {
			return sManagerClass.CallStatic<bool>("create", new object[] { ModuleIdentifier, ModuleClass, convertDictionary(galrerel.SocialGamingManager.Instance.GetBackendData(ModuleIdentifier)) });
		}

		public override void Init() {
			sManagerClass.CallStatic("init", ModuleIdentifier);
		}

		public override void Dispose()
		{
			sManagerClass.CallStatic("dispose", ModuleIdentifier);
			DisposeStaticData();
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
