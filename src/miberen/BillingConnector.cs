/*
 * Base for billing backends. It fixes the callback ids shared with BillingManager's message
 * handler, keeps the module's products in AvailableItems, and fills that list from numbered
 * backend data keys during Create. Subclasses carry out the store requests and report results as
 * native messages, and item details come back through fireOnAddItemInformation.
 */
using System.Collections.Generic;
using UnityEngine;

namespace miberen {
    
    public abstract class BillingConnector : AbstractBackendConnector {
		/// <summary>
		/// Values travel as integers in declaration order, so ITEM_INFORMATION_FINISHED is 4 and
		/// ITEM_INFORMATION is 5; the sender and BillingManager must use the same numbering.
		/// </summary>
		public enum CallbackMethods {
			CALLBACK_FIRE_ON_COMPLETE_TRANSACTION,
			CALLBACK_FIRE_ON_FAILED_TRANSACTION,
			CALLBACK_FIRE_ON_RESTORE_TRANSACTION,
			CALLBACK_FIRE_ON_INAPP_PURCHASE_SUPPORTED,
			CALLBACK_FIRE_ON_RECEIVED_ITEM_INFORMATION_FINISHED,
			CALLBACK_FIRE_ON_RECEIVED_ITEM_INFORMATION
		}

		public Dictionary<string, galrerel.BillingManager.PurchaseItem> AvailableItems { get; private set; }

		public abstract void RequestInAppPurchaseAvailable();

		public abstract void RequestItemInformation();

		public abstract void RequestRestoreTransactions();

		public abstract void RequestPurchase(string itemIdentifier);

		public abstract void ConsumePurchase(string itemIdentifier);

		public BillingConnector(string moduleIdentifier, string moduleType, string moduleClass)
			: base(moduleIdentifier, moduleType, moduleClass) {
				AvailableItems = new Dictionary<string, galrerel.BillingManager.PurchaseItem>();
		}

        public override bool Create() {
			// With ids at consumable.item.0 and .1 and nothing at .2, two consumables are added;
			// an empty value at .1 stops the scan, so .2 and later are never read.
			int itemIndex = 0;
			while (true) {
				string metaKey = galrerel.BillingManager.BACKEND_KEY_CONSUMABLE_ITEM + "." + itemIndex;
				string productIdentifier = galrerel.Utility.GetStringProperty(metaKey, galrerel.BillingManager.Instance.GetBackendData(ModuleIdentifier), null);
				if (string.IsNullOrEmpty(productIdentifier)) {
					break;
				}
				else {
					galrerel.BillingManager.PurchaseItem item = new galrerel.BillingManager.PurchaseItem(productIdentifier, true);
					// Dictionary.Add throws if an identifier appears twice, including once in each
					// list.
					AvailableItems.Add(productIdentifier, item);
				}
				itemIndex++;
			}

			itemIndex = 0;
			while (true) {
				string metaKey = galrerel.BillingManager.BACKEND_KEY_MANAGED_ITEM + "." + itemIndex;
				string productIdentifier = galrerel.Utility.GetStringProperty(metaKey, galrerel.BillingManager.Instance.GetBackendData(ModuleIdentifier), null);
				if (string.IsNullOrEmpty(productIdentifier)) {
					break;
				}
				else {
					// Managed items are created with isConsumeable false.
					galrerel.BillingManager.PurchaseItem item = new galrerel.BillingManager.PurchaseItem(productIdentifier, false);
					AvailableItems.Add(productIdentifier, item);
				}
				itemIndex++;
			}

			return true;
        }

		public void fireOnAddItemInformation(string itemIdentifier, string itemName, string itemPrice) {
			galrerel.BillingManager.PurchaseItem item = null;
			// Identifiers that Create did not load are ignored.
			if (AvailableItems.TryGetValue(itemIdentifier, out item)) {
				item.setItemName(itemName);
				item.setItemPrice(itemPrice);
			}
		}
    }
}
