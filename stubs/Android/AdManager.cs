// Stand-in of the Java side: the banner ads of the framework. No ad is ever ready: each module's
// banner request comes back unfilled.
namespace AndroidSide
{
    public static class AdManager
    {
        // message ids as the framework's AdConnector.CallbackMethods
        private const int CALLBACK_FIRE_ON_FAILED_TO_RECEIVE_AD = 1;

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
            NativeCallbacks.Log("Ads", moduleIdentifier + ": no banner available");
            NativeCallbacks.Fire(sReceiverId, CALLBACK_FIRE_ON_FAILED_TO_RECEIVE_AD, moduleIdentifier);
        }

        public static void dispose(string moduleIdentifier) { }
    }
}
