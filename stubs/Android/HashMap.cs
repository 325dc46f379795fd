// Stand-in of the Java side: the map in which the framework hands a module's backend data to Java.
using System.Collections.Generic;

namespace AndroidSide
{
    public class HashMap
    {
        private readonly Dictionary<string, string> mEntries = new Dictionary<string, string>();

        public string put(string key, string value)
        {
            string previous;
            mEntries.TryGetValue(key, out previous);
            mEntries[key] = value;
            return previous;
        }

        public string get(string key)
        {
            string value;
            return mEntries.TryGetValue(key, out value) ? value : null;
        }

        internal IDictionary<string, string> Entries { get { return mEntries; } }
    }
}
