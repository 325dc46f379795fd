/*
 * Android billing connector that forwards every request by name to a static method on one shared
 * Java class. Each call passes the module identifier, so one Java side serves several modules. The
 * Java class is looked up once and kept in a static field. A static counter makes the Java
 * configure call, which receives BillingManager's receiver id, happen only while no other Java
 * connector is alive. Each constructor raises the counter and each Dispose lowers it.
 */
using UnityEngine;


namespace miberen {
		internal class BillingConnectorJava : BillingConnector {
		public BillingConnectorJava(string moduleIdentifier, string moduleType, string moduleClass) 
			: base(moduleIdentifier, moduleType, moduleClass)
		{
			// BillingManager.Instance must already exist, because configuration reads its receiver
			// id.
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
				sManagerClass = new AndroidJavaClass("com.hg.framework.BillingManager");
			}
			// call configure only on the first native java connector is created
			if ( sConnectorCount == 0) {
				sManagerClass.CallStatic("configure", galrerel.BillingManager.Instance.GetReceiverId() );
			}
			sConnectorCount++;
		}

		public static void DisposeStaticData()
		{
			// Once the count is back to zero, the next connector built calls configure on the Java
			// side again.
			sConnectorCount--;
		}

		//
		// BillingConnector functions 
		// -------------------------------------------------------------------
        public override bool Create() {
			// Fills AvailableItems from backend data first; the base always returns true, so the
			// result comes from the Java create call alone.
			base.Create();
            return sManagerClass.CallStatic<bool>("create", new object[] { ModuleIdentifier, ModuleClass, convertDictionary(galrerel.BillingManager.Instance.GetBackendData(ModuleIdentifier)) });
        }

        public override void Init() {
	        sManagerClass.CallStatic("init", ModuleIdentifier);
        }

		public override void Dispose()
		{
			// The Java dispose runs before the counter drops.
			sManagerClass.CallStatic("dispose", ModuleIdentifier);
			DisposeStaticData();
		}

		public override void RequestInAppPurchaseAvailable ()
		{
			sManagerClass.CallStatic("requestInAppPurchaseSupported", ModuleIdentifier);
		}
		public override void RequestItemInformation ()
		{
			sManagerClass.CallStatic("requestItemInformation", ModuleIdentifier);
		}
        public override void RequestRestoreTransactions()
        {
            sManagerClass.CallStatic("requestRestorePurchases", ModuleIdentifier);
        }
        public override void RequestPurchase (string itemIdentifier)
		{
			sManagerClass.CallStatic("requestPurchase", ModuleIdentifier, itemIdentifier);
		}

		public override void ConsumePurchase(string itemIdentifier)
		{
			sManagerClass.CallStatic("consumePurchase", ModuleIdentifier, itemIdentifier);
		}
	}
}
