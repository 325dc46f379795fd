// Stand-in of the Java side: the timed dialogs of the framework (the rate-me dialog). A module gets
// its timeouts in seconds as backend data "rateme.timeout.0", "rateme.timeout.1", ...: the dialog is
// due timeout 0 after the first check, and after each time the player put it off (button other
// than 0) the next timeout counts from then; once the player took it up (button 0), or all
// timeouts are used, it never comes again. The state of each module is kept in a file in
// "AndroidSide/dialogs" under Application.persistentDataPath.
using System;
using System.Collections.Generic;
using System.IO;

namespace AndroidSide
{
    public static class DialogManager
    {
        private const string TIMEOUT_KEY = "rateme.timeout.";

        private static readonly Dictionary<string, List<long>> sTimeouts = new Dictionary<string, List<long>>();

        private class State
        {
            public int shown;     // times the dialog was due and shown
            public long last;     // ticks of the first check, then of the last showing or putting off
            public bool done;     // the player took it up
        }

        public static void configure(int receiverId) { }

        public static bool create(string moduleIdentifier, string moduleClass, HashMap data)
        {
            List<long> timeouts = new List<long>();
            string value;
            while ((value = data != null ? data.get(TIMEOUT_KEY + timeouts.Count) : null) != null)
                timeouts.Add(long.Parse(value));
            sTimeouts[moduleIdentifier] = timeouts;
            return true;
        }

        public static void init(string moduleIdentifier) { }

        public static void dispose(string moduleIdentifier) { }

        public static bool checkShowDialog(string moduleIdentifier, int requestType)
        {
            List<long> timeouts;
            if (!sTimeouts.TryGetValue(moduleIdentifier, out timeouts)) return false;
            State state = Load(moduleIdentifier);
            if (state.done || state.shown >= timeouts.Count) return false;
            long now = DateTime.Now.Ticks;
            if (now - state.last < timeouts[state.shown] * TimeSpan.TicksPerSecond) return false;
            state.shown++;
            state.last = now;
            Save(moduleIdentifier, state);
            return true;
        }

        public static void sendDialogButtonPressed(string moduleIdentifier, int buttonIndex)
        {
            State state = Load(moduleIdentifier);
            if (buttonIndex == 0) state.done = true;
            else state.last = DateTime.Now.Ticks;
            Save(moduleIdentifier, state);
        }

        private static string PathOf(string moduleIdentifier)
        {
            return Path.Combine(NativeCallbacks.DataFolder("dialogs"), NativeCallbacks.SafeFileName(moduleIdentifier) + ".state");
        }

        private static State Load(string moduleIdentifier)
        {
            string path = PathOf(moduleIdentifier);
            if (!System.IO.File.Exists(path))
            {
                State first = new State { last = DateTime.Now.Ticks };
                Save(moduleIdentifier, first);
                return first;
            }
            string[] lines = System.IO.File.ReadAllLines(path);
            return new State { shown = int.Parse(lines[0]), last = long.Parse(lines[1]), done = lines[2] == "1" };
        }

        private static void Save(string moduleIdentifier, State state)
        {
            System.IO.File.WriteAllLines(PathOf(moduleIdentifier), new string[] { state.shown.ToString(), state.last.ToString(), state.done ? "1" : "0" });
        }
    }
}
