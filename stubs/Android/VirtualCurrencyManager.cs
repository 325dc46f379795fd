// Stand-in of the Java side: the offerwalls of the framework. No offer is ever available, so the
// player never earns currency there and nothing is reported.
namespace AndroidSide
{
    public static class VirtualCurrencyManager
    {
        public static void configure(int receiverId) { }

        public static bool create(string moduleIdentifier, string moduleClass, HashMap data)
        {
            return true;
        }

        public static void init(string moduleIdentifier)
        {
            NativeCallbacks.Log("Offerwall", moduleIdentifier + ": no offers, no currency earned");
        }

        public static void dispose(string moduleIdentifier) { }
    }
}
