// Stand-in of the Java side: the store billing of the framework. In-app purchases are supported,
// but no purchase ever completes: the player does not pay (ERROR_USER_CANCELED). The store knows
// no product details, and nothing is owned, so restoring finds nothing. Only a test may set
// CompletePurchases, after which purchases complete and the items are owned until consumed.
using System.Collections.Generic;

namespace AndroidSide
{
    public static class BillingManager
    {
        // message ids as the framework's BillingConnector.CallbackMethods
        private const int CALLBACK_FIRE_ON_COMPLETE_TRANSACTION = 0;
        private const int CALLBACK_FIRE_ON_FAILED_TRANSACTION = 1;
        private const int CALLBACK_FIRE_ON_RESTORE_TRANSACTION = 2;
        private const int CALLBACK_FIRE_ON_INAPP_PURCHASE_SUPPORTED = 3;
        private const int CALLBACK_FIRE_ON_RECEIVED_ITEM_INFORMATION_FINISHED = 4;

        private const int ERROR_USER_CANCELED = 0;

        private static int sReceiverId;
        private static readonly List<string> sOwnedItems = new List<string>();

        /// <summary>Stand-in only, for tests: when set, purchases complete.</summary>
        public static bool CompletePurchases { get; set; }

        public static void configure(int receiverId)
        {
            sReceiverId = receiverId;
        }

        public static bool create(string moduleIdentifier, string moduleClass, HashMap data)
        {
            return true;
        }

        public static void init(string moduleIdentifier) { }

        public static void dispose(string moduleIdentifier) { }

        public static void requestInAppPurchaseSupported(string moduleIdentifier)
        {
            NativeCallbacks.Fire(sReceiverId, CALLBACK_FIRE_ON_INAPP_PURCHASE_SUPPORTED, moduleIdentifier, new string[] { "1" });
        }

        public static void requestItemInformation(string moduleIdentifier)
        {
            NativeCallbacks.Fire(sReceiverId, CALLBACK_FIRE_ON_RECEIVED_ITEM_INFORMATION_FINISHED, moduleIdentifier);
        }

        public static void requestRestorePurchases(string moduleIdentifier)
        {
            foreach (string item in sOwnedItems.ToArray())
                NativeCallbacks.Fire(sReceiverId, CALLBACK_FIRE_ON_RESTORE_TRANSACTION, moduleIdentifier, new string[] { item });
        }

        public static void requestPurchase(string moduleIdentifier, string itemIdentifier)
        {
            if (CompletePurchases)
            {
                if (!sOwnedItems.Contains(itemIdentifier)) sOwnedItems.Add(itemIdentifier);
                NativeCallbacks.Log("Billing", "purchase of " + itemIdentifier + " completed");
                NativeCallbacks.Fire(sReceiverId, CALLBACK_FIRE_ON_COMPLETE_TRANSACTION, moduleIdentifier, new string[] { itemIdentifier });
            }
            else
            {
                NativeCallbacks.Log("Billing", "purchase of " + itemIdentifier + " not paid");
                NativeCallbacks.Fire(sReceiverId, CALLBACK_FIRE_ON_FAILED_TRANSACTION, moduleIdentifier, new string[] { itemIdentifier, ERROR_USER_CANCELED.ToString() });
            }
        }

        public static void consumePurchase(string moduleIdentifier, string itemIdentifier)
        {
            sOwnedItems.Remove(itemIdentifier);
        }
    }
}
