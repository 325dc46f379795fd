/*
 * Billing connector that reaches no store: each request either does nothing or at once fires the
 * same native callback a real backend would send, addressed to BillingManager through its receiver
 * id. Item lists stay as built by the base Create from backend data.
 */
using UnityEngine;

namespace miberen {
	public class BillingBackendDummy : BillingConnector {

		public BillingBackendDummy(string moduleIdentifier) : base (moduleIdentifier, "dummy", string.Empty) {
		}

		public override bool Create() {
			return true;
		}

		public override void Init() {
		}

		public override void Dispose() {
		}

		public override void RequestInAppPurchaseAvailable() {
			// Sends "0", which BillingManager reads as in-app purchase not supported.
			NativeMessageHandler.FireNativeCallback(galrerel.BillingManager.Instance.GetReceiverId(), (int)BillingConnector.CallbackMethods.CALLBACK_FIRE_ON_INAPP_PURCHASE_SUPPORTED, ModuleIdentifier, new string[]{ "0" });
		}

		public override void RequestItemInformation() {
			NativeMessageHandler.FireNativeCallback(galrerel.BillingManager.Instance.GetReceiverId(), (int)BillingConnector.CallbackMethods.CALLBACK_FIRE_ON_RECEIVED_ITEM_INFORMATION_FINISHED, ModuleIdentifier);
		}

		/// <summary>
		/// Fires nothing, so OnPurchaseRestored is never called for this module.
		/// </summary>
		public override void RequestRestoreTransactions ()
		{
		}
		public override void RequestPurchase (string itemIdentifier)
		{
			// Every purchase fails with ERROR_DEVELOPER_ERROR, sent as its ordinal, the string
			// "4".
			int errorCode = (int)galrerel.BillingManager.Error.ERROR_DEVELOPER_ERROR;
			NativeMessageHandler.FireNativeCallback(galrerel.BillingManager.Instance.GetReceiverId(), (int)CallbackMethods.CALLBACK_FIRE_ON_FAILED_TRANSACTION, ModuleIdentifier, new string[]{ itemIdentifier, errorCode.ToString() } );
		}

		public override void ConsumePurchase(string itemIdentifier) {
		}
	}
}
