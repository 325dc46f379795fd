using System;
using System.Collections.Generic;
using UnityEngine;

using miberen;

namespace galrerel {

	/// <summary>
	/// Device services of the framework's native side: notifications, device and installation
	/// identity, the news feed, web links, the external storage and system dialogs. Answers that
	/// take time (news, the news page closing, a dialog button) come back as native callbacks and
	/// reach the callback the caller passed.
	/// </summary>
	public static class Framework {

		private enum CallbackMethods {
			CALLBACK_FIRE_ON_NEWS_ITEMS_RECEIVED,
			CALLBACK_FIRE_ON_NEWS_PAGE_CLOSED,
			CALLBACK_FIRE_ON_SYSTEM_DIALOG_BUTTON_PRESSED
		}

		private class NativeReceiver : INativeMessageReceiver {
			public void OnNativeMessageReceived(int messageIdentifier, string moduleIdentifier, string[] messageArguments, byte[] binaryData) {
				switch ((CallbackMethods)messageIdentifier) {
				case CallbackMethods.CALLBACK_FIRE_ON_NEWS_ITEMS_RECEIVED:
					if (sNewsCallbacks.Count > 0) {
						Action<int, int> onNewsReceived = sNewsCallbacks.Dequeue();
						if (onNewsReceived != null) {
							onNewsReceived(int.Parse(messageArguments[0]), int.Parse(messageArguments[1]));
						}
					}
					break;

				case CallbackMethods.CALLBACK_FIRE_ON_NEWS_PAGE_CLOSED:
					if (sNewsPageCallbacks.Count > 0) {
						Action onNewsPageClosed = sNewsPageCallbacks.Dequeue();
						if (onNewsPageClosed != null) {
							onNewsPageClosed();
						}
					}
					break;

				case CallbackMethods.CALLBACK_FIRE_ON_SYSTEM_DIALOG_BUTTON_PRESSED: {
						int dialogIdentifier = int.Parse(messageArguments[0]);
						int buttonIndex = int.Parse(messageArguments[1]);
						Action[] buttons;
						if (sDialogCallbacks.TryGetValue(dialogIdentifier, out buttons)) {
							sDialogCallbacks.Remove(dialogIdentifier);
							if (buttonIndex >= 0 && buttonIndex < buttons.Length && buttons[buttonIndex] != null) {
								buttons[buttonIndex]();
							}
						}
					}
					break;
				}
			}
		}

		private static AndroidJavaClass sFrameworkClass = null;
		private static Queue<Action<int, int>> sNewsCallbacks = new Queue<Action<int, int>>();
		private static Queue<Action> sNewsPageCallbacks = new Queue<Action>();
		private static Dictionary<int, Action[]> sDialogCallbacks = new Dictionary<int, Action[]>();
		private static int sNextDialogIdentifier = 1;

		private static AndroidJavaClass FrameworkClass {
			get {
				if (sFrameworkClass == null) {
					sFrameworkClass = new AndroidJavaClass("Framework");
					sFrameworkClass.CallStatic("configure", NativeMessageHandler.RegisterReceiver(new NativeReceiver()));
				}
				return sFrameworkClass;
			}
		}

		public static void RequestNotificationPermission() {
			FrameworkClass.CallStatic("requestNotificationPermission");
		}

		public static void RemoveAllNotifications() {
			FrameworkClass.CallStatic("removeAllNotifications");
		}

		/**
		 * Schedules a local notification, delaySeconds from now.
		 */
		public static void ScheduleNotification(string title, string message, string sound, string icon, bool vibrate, int delaySeconds) {
			FrameworkClass.CallStatic("scheduleNotification", title ?? string.Empty, message ?? string.Empty, sound ?? string.Empty, icon ?? string.Empty, vibrate, delaySeconds);
		}

		/**
		 * An identifier of this installation of the app, the same for all of its runs.
		 */
		public static string GetUniqueInstallationID() {
			return FrameworkClass.CallStatic<string>("getUniqueInstallationID");
		}

		public static string GetDeviceName() {
			return FrameworkClass.CallStatic<string>("getDeviceName");
		}

		/**
		 * The info text with the framework's default information (version, installation) added.
		 */
		public static string GetDefaultInfoText(string infoText) {
			return FrameworkClass.CallStatic<string>("getDefaultInfoText", infoText ?? string.Empty);
		}

		/**
		 * Asks the news feed for the number of unread news and updates.
		 */
		public static void CheckNewsItems(Action<int, int> onNewsReceived, string newsUrl, string language) {
			sNewsCallbacks.Enqueue(onNewsReceived);
			FrameworkClass.CallStatic("checkNewsItems", newsUrl ?? string.Empty, language ?? string.Empty);
		}

		public static void ShowNewsPage(Action onNewsPageClosed, string newsUrl, string language) {
			sNewsPageCallbacks.Enqueue(onNewsPageClosed);
			FrameworkClass.CallStatic("showNewsPage", newsUrl ?? string.Empty, language ?? string.Empty);
		}

		public static void OpenURL(string url) {
			FrameworkClass.CallStatic("openURL", url ?? string.Empty);
		}

		public static string GetExternalStorageDirectory() {
			return FrameworkClass.CallStatic<string>("getExternalStorageDirectory");
		}

		/**
		 * Shows a system dialog with a positive and a negative button; the action of the button the
		 * player presses is called.
		 */
		public static void DisplaySystemDialog(string title, string message, string positiveButton, Action onPositive, string negativeButton, Action onNegative) {
			int dialogIdentifier = sNextDialogIdentifier++;
			sDialogCallbacks.Add(dialogIdentifier, new Action[] { onPositive, onNegative });
			FrameworkClass.CallStatic("displaySystemDialog", dialogIdentifier, title ?? string.Empty, message ?? string.Empty, positiveButton ?? string.Empty, negativeButton ?? string.Empty);
		}
	}
}
