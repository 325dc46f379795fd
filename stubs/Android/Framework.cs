// Stand-in of the Java side: the framework's device services. Notifications are logged and kept;
// the installation id is made once and kept in a file; the device name is this machine's; the news
// feed has no news and its page, which cannot be shown here, closes at once; links are logged and
// kept; the external storage is a folder under Application.persistentDataPath. A system dialog
// waits for its button like one on a device: a test presses it with PressDialogButton.
using System;
using System.Collections.Generic;
using System.IO;

namespace AndroidSide
{
    public static class Framework
    {
        // message ids of the framework's callbacks
        private const int CALLBACK_FIRE_ON_NEWS_ITEMS_RECEIVED = 0;
        private const int CALLBACK_FIRE_ON_NEWS_PAGE_CLOSED = 1;
        private const int CALLBACK_FIRE_ON_SYSTEM_DIALOG_BUTTON_PRESSED = 2;

        private const string MODULE = "Framework";

        private static int sReceiverId;

        /// <summary>Notifications scheduled and not removed: title, message and delay in seconds.</summary>
        public static readonly List<string> ScheduledNotifications = new List<string>();

        /// <summary>The links opened so far.</summary>
        public static readonly List<string> OpenedUrls = new List<string>();

        /// <summary>The system dialogs waiting for a button: id, title and message.</summary>
        public static readonly Dictionary<int, string> OpenDialogs = new Dictionary<int, string>();

        public static void configure(int receiverId)
        {
            sReceiverId = receiverId;
        }

        public static void requestNotificationPermission()
        {
            NativeCallbacks.Log(MODULE, "notification permission granted");
        }

        public static void removeAllNotifications()
        {
            ScheduledNotifications.Clear();
            NativeCallbacks.Log(MODULE, "notifications removed");
        }

        public static void scheduleNotification(string title, string message, string sound, string icon, bool vibrate, int delaySeconds)
        {
            string notification = title + " | " + message + " | in " + delaySeconds + " s";
            ScheduledNotifications.Add(notification);
            NativeCallbacks.Log(MODULE, "notification scheduled: " + notification);
        }

        public static string getUniqueInstallationID()
        {
            string file = Path.Combine(NativeCallbacks.DataFolder("framework"), "installation-id.txt");
            if (!System.IO.File.Exists(file))
                System.IO.File.WriteAllText(file, Guid.NewGuid().ToString("N"));
            return System.IO.File.ReadAllText(file).Trim();
        }

        public static string getDeviceName()
        {
            return Environment.MachineName;
        }

        public static string getDefaultInfoText(string infoText)
        {
            return infoText + "\n\nDevice: " + getDeviceName() + "\nInstallation: " + getUniqueInstallationID();
        }

        public static void checkNewsItems(string newsUrl, string language)
        {
            NativeCallbacks.Fire(sReceiverId, CALLBACK_FIRE_ON_NEWS_ITEMS_RECEIVED, MODULE, new string[] { "0", "0" });
        }

        public static void showNewsPage(string newsUrl, string language)
        {
            NativeCallbacks.Log(MODULE, "news page: nothing to show");
            NativeCallbacks.Fire(sReceiverId, CALLBACK_FIRE_ON_NEWS_PAGE_CLOSED, MODULE);
        }

        public static void openURL(string url)
        {
            OpenedUrls.Add(url);
            NativeCallbacks.Log(MODULE, "open " + url);
        }

        public static string getExternalStorageDirectory()
        {
            string folder = Path.Combine(UnityEngine.Application.persistentDataPath, "external");
            Directory.CreateDirectory(folder);
            return folder;
        }

        public static void displaySystemDialog(int dialogId, string title, string message, string positiveButton, string negativeButton)
        {
            OpenDialogs[dialogId] = title + " | " + message;
            NativeCallbacks.Log(MODULE, "dialog " + dialogId + ": " + title + " | " + message + " [" + positiveButton + "] [" + negativeButton + "]");
        }

        /// <summary>Stand-in only: the player presses a button of an open system dialog (0 positive, 1 negative).</summary>
        public static void PressDialogButton(int dialogId, int buttonIndex)
        {
            if (!OpenDialogs.Remove(dialogId)) return;
            NativeCallbacks.Fire(sReceiverId, CALLBACK_FIRE_ON_SYSTEM_DIALOG_BUTTON_PRESSED, MODULE, new string[] { dialogId.ToString(), buttonIndex.ToString() });
        }
    }
}
