/*
 * Routes in-app purchase requests from game code to a per-module BillingConnector and turns
 * numbered native messages back into calls on every registered Delegate for that module. Each
 * public Request method looks up the connector by module identifier and forwards the call only
 * when the manager is initialized and that module exists. Otherwise it does nothing. Results
 * arrive later in OnNativeMessageReceived, which reads the integer message id as a
 * BillingConnector.CallbackMethods value and parses the string arguments by position. Product
 * names and prices are stored on the connector's PurchaseItem entries, and delegates are told once
 * the backend reports the item list as finished.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using miberen;

namespace galrerel {

	[Plugin]
	public class BillingManager : AbstractManager<BillingManager, BillingConnector, BillingManager.Delegate>, INativeMessageReceiver {

		/// <summary>
		/// Native messages carry these values as integers in declaration order, so
		/// ERROR_USER_CANCELED is 0 and ERROR_UNKNOWN is 7; reordering the members changes what a
		/// received code means.
		/// </summary>
		public enum Error {
			ERROR_USER_CANCELED,
			ERROR_NETWORK_ERROR,
			ERROR_BILLING_NOT_SUPPORTED,
			ERROR_ITEM_UNAVAILABLE,
			ERROR_DEVELOPER_ERROR,
			ERROR_ITEM_ALREADY_OWNED,
			ERROR_ITEM_NOT_OWNED,
			ERROR_UNKNOWN
		}

		/// <summary>
		/// One product entry, keyed by its identifier in a connector's AvailableItems; name and
		/// price stay empty strings until an item-information message for that identifier arrives.
		/// </summary>
		public class PurchaseItem {

			string itemIdentifier_;     // identifier of the item, make sure it matches with googles developer console
			bool isConsumeable_;        // is item a one time thing?

			string itemName_;           // name of the item
			string itemPrice_;          // price of the item

			public PurchaseItem(string itemIdentifier, bool isConsumeable) {
				itemIdentifier_ = itemIdentifier;
				isConsumeable_ = isConsumeable;
				itemName_ = string.Empty;
				itemPrice_ = string.Empty;
			}

			public string getItemIdentifier() {
				return itemIdentifier_;
			}

			public bool getIsConsumeable() {
				return isConsumeable_;
			}

			public string getItemName() {
				return itemName_;
			}


			public void setItemName(string itemName) {
				itemName_ = itemName;
			}

			public string getItemPrice() {
				return itemPrice_;
			}

			public void setItemPrice(string itemPrice) {
				itemPrice_ = itemPrice;
			}
		}

		public interface Delegate {
			/**
			 * Called when the system has finished its in-app purchase support check. Can be used to determine, whether the feature is available or not.
			 */
			void OnInAppPurchaseAvailable(string moduleIdentifier, bool inAppPurchaseAvailable);

			/**
				 * This is called when the purchase process has ended successful from the backends point of view. Note that you still need to
				 * forward the item to the user!
				 */
			void OnPurchaseSuccess(string moduleIdentifier, string itemIdentifier);

			/**
			 * Called when a purchase has been restored from the backend.
			 */
			void OnPurchaseRestored(string moduleIdentifier, string itemIdentifier);

			/**
				 * This is called when the purchase process has ended in an error from the backends point of view.
				 */
			void OnPurchaseFailure(string moduleIdentifier, string itemIdentifier, Error errorCode);

			/**
				 * Called when information about available items has been received from the backend.
*/
			void OnReceivedProductInformation(string moduleIdentifier);
		}

		/// <summary>
		/// Prefixes for numbered backend data keys such as billingmanager.consumable.item.0, then
		/// .1 and so on, which BillingConnector.Create reads in order until the first missing or
		/// empty one.
		/// </summary>
		public const string BACKEND_KEY_CONSUMABLE_ITEM = "billingmanager.consumable.item";
		public const string BACKEND_KEY_MANAGED_ITEM = "billingmanager.managed.item";

		/// <summary>
		/// Like the other Request methods, this gives no feedback when the manager is not
		/// initialized or no module matches; any answer comes only through delegate callbacks.
		/// </summary>
		public void RequestInAppPurchaseAvailable(string moduleIdentifier = null) {
			if (IsInitialized) {
				BillingConnector module;
				if ((module = GetModule(moduleIdentifier)) != null) {
					module.RequestInAppPurchaseAvailable();
				}
			}
		}

		public void RequestRestoreTransactions(string moduleIdentifier = null) {
			if (IsInitialized) {
				BillingConnector module;
				if ((module = GetModule(moduleIdentifier)) != null) {
					module.RequestRestoreTransactions();
				}
			}
		}

		public void RequestPurchase(string itemId, string moduleIdentifier = null) {
			if (IsInitialized) {
				BillingConnector module;
				if ((module = GetModule(moduleIdentifier)) != null) {
					module.RequestPurchase(itemId);
				}
			}
		}

		public void RequestItemInformation(string moduleIdentifier = null) {
			if (IsInitialized) {
				BillingConnector module;
				if ((module = GetModule(moduleIdentifier)) != null) {
					module.RequestItemInformation();
				}
			}
		}

		/// <summary>
		/// Returns the connector's own dictionary, so entries seen here gain names and prices as
		/// information arrives; without a module the caller gets a new empty dictionary on every
		/// call, and changes to it are not kept.
		/// </summary>
		public Dictionary<string, PurchaseItem> GetAvailableItems(string moduleIdentifier = null) {
			if (IsInitialized) {
				BillingConnector module;
				if ((module = GetModule(moduleIdentifier)) != null) {
					return module.AvailableItems;
				}
			}
			return new Dictionary<string, PurchaseItem>();
		}

		public static void RegisterPlugin() {
			PluginDescriptor plugin = new PluginDescriptor("BillingManager", "2.0.0", string.Empty);
			PluginRegistry.RegisterPlugin(plugin);
		}

		public override void OnNativeMessageReceived(int messageIdentifier, string moduleIdentifier, string[] messageArguments, byte[] binaryData) {
			// Ids that match no case below are ignored without any callback.
			BillingConnector.CallbackMethods methodIdentifier = (BillingConnector.CallbackMethods)messageIdentifier;
			switch (methodIdentifier) {
			case BillingConnector.CallbackMethods.CALLBACK_FIRE_ON_COMPLETE_TRANSACTION: {
					string itemIdentifier = messageArguments[0];

					BillingConnector module = GetModule(moduleIdentifier);
					List<Delegate> delegates = GetDelegates(moduleIdentifier);
					// Delegates hear of the success before the connector is asked to consume the
					// item.
					if (module != null) {
						for (int i = 0, cnt = delegates.Count; i < cnt; ++i) {
							(delegates[i]).OnPurchaseSuccess(moduleIdentifier, itemIdentifier);
						}
						module.ConsumePurchase(itemIdentifier); // ready for another purchase
					}
					else {
						//Not the best error code considering we know this is consumable..
						for (int i = 0, cnt = delegates.Count; i < cnt; ++i) {
							(delegates[i]).OnPurchaseFailure(moduleIdentifier, itemIdentifier, Error.ERROR_DEVELOPER_ERROR);
						}
					}
				}
				break;

			case BillingConnector.CallbackMethods.CALLBACK_FIRE_ON_FAILED_TRANSACTION: {
					string itemIdentifier = messageArguments[0];
					// The second argument is the Error value as a decimal integer, so "1" becomes
					// ERROR_NETWORK_ERROR; non-numeric text makes int.Parse throw.
					Error errorCode = (Error)(int.Parse(messageArguments[1]));

					List<Delegate> delegates = GetDelegates(moduleIdentifier);
					for (int i = 0, cnt = delegates.Count; i < cnt; ++i) {
						(delegates[i]).OnPurchaseFailure(moduleIdentifier, itemIdentifier, errorCode);
					}
				}
				break;

			case BillingConnector.CallbackMethods.CALLBACK_FIRE_ON_RESTORE_TRANSACTION: {
					string itemIdentifier = messageArguments[0];

					BillingConnector module = GetModule(moduleIdentifier);
					// Unlike a completed transaction, a restore for an unknown module is dropped
					// without telling any delegate.
					if (module != null) {
						List<Delegate> delegates = GetDelegates(moduleIdentifier);
						for (int i = 0, cnt = delegates.Count; i < cnt; ++i) {
							(delegates[i]).OnPurchaseRestored(moduleIdentifier, itemIdentifier);
						}
						module.ConsumePurchase(itemIdentifier); // ready for another purchase
					}
				}
				break;

			case BillingConnector.CallbackMethods.CALLBACK_FIRE_ON_INAPP_PURCHASE_SUPPORTED: {
					// "0" means not supported, and any other integer means supported.
					bool inAppPurchaseEnabled = int.Parse(messageArguments[0]) != 0;
					List<Delegate> delegates = GetDelegates(moduleIdentifier);
					for (int i = 0, cnt = delegates.Count; i < cnt; ++i) {
						(delegates[i]).OnInAppPurchaseAvailable(moduleIdentifier, inAppPurchaseEnabled);
					}
				}
				break;

			case BillingConnector.CallbackMethods.CALLBACK_FIRE_ON_RECEIVED_ITEM_INFORMATION: {
					string itemIdentifier = messageArguments[0];
					string itemName = messageArguments[1];
					string itemPrice = messageArguments[2];
					BillingConnector module = GetModule(moduleIdentifier);
					// Only updates the stored item; no delegate is called here, only later when
					// the separate finished message arrives.
					if (module != null) {
						module.fireOnAddItemInformation(itemIdentifier, itemName, itemPrice);
					}
				}
				break;

			case BillingConnector.CallbackMethods.CALLBACK_FIRE_ON_RECEIVED_ITEM_INFORMATION_FINISHED: {
					List<Delegate> delegates = GetDelegates(moduleIdentifier);
					for (int i = 0, cnt = delegates.Count; i < cnt; ++i) {
						(delegates[i]).OnReceivedProductInformation(moduleIdentifier);
					}
				}
				break;
			}
		}

		/// <summary>
		/// Supplies a BillingBackendDummy, which answers requests with fixed not-supported and
		/// failure callbacks.
		/// </summary>
		protected override BillingConnector CreateDummyConnector(string moduleIdentifier) {
			return new BillingBackendDummy(moduleIdentifier);
		}
	}
}
