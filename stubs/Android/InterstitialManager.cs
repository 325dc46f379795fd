// Stand-in of the Java side: the interstitial (full-screen video) ads of the framework. No ad is
// ever ready: every request comes back unfilled, so there is never one to show.
namespace AndroidSide
{
    public static class InterstitialManager
    {
        // message ids as the framework's InterstitialConnector.CallbackMethods
        private const int CALLBACK_FIRE_ON_FAILED_TO_RECEIVE_INTERSTITIAL = 1;

        private static int sReceiverId;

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
            requestInterstitial(moduleIdentifier);
        }

        public static void dispose(string moduleIdentifier) { }

        public static void requestInterstitial(string moduleIdentifier)
        {
            NativeCallbacks.Log("Interstitials", moduleIdentifier + ": no interstitial available");
            NativeCallbacks.Fire(sReceiverId, CALLBACK_FIRE_ON_FAILED_TO_RECEIVE_INTERSTITIAL, moduleIdentifier);
        }

        public static void showInterstitial(string moduleIdentifier)
        {
            NativeCallbacks.Log("Interstitials", moduleIdentifier + ": nothing to show");
        }

        public static void abortInterstitial(string moduleIdentifier) { }
    }
}
