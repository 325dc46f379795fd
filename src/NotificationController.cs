/*
 * Collects local notifications from registered providers when the app pauses or quits, orders them
 * by delay and schedules them through galrerel.Framework. It removes all scheduled ones at Start
 * and when the app resumes. It is also its own provider: a histogram of game-start times in
 * 10-minute slots drives CalculateBestTimeForNotification, which turns the busiest window into a
 * delay for a daily-reward reminder. The histogram is filled two seconds after each Start and
 * saved through the SaveGameValue properties. Start must have run before a pause for the
 * controller's own reminder to be included.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class NotificationController : MonoBehaviour, INotificationProvider, ISavegameSerializeable {
	/// <summary>
	/// title and message hold localization keys, not display text; OnApplicationPause passes both
	/// through galrerel.Language.Get, and time is the delay in seconds from now.
	/// </summary>
	public struct Notification
	{
		public string title;
		public string message;
		public int time;

		public Notification(string title, string message, int time)
		{
			this.title = title;
			this.message = message;
			this.time = time;
		}
	}

	private const int PRECISION_IN_MINUTES = 10;
	private const int MINUTES_EARLIER = 30;
	/// <summary>
	/// Twelve hours in seconds; CalculateBestTimeForNotification adds it to any delay shorter than
	/// this.
	/// </summary>
	private const int MINIMUM_TIME_BETWEEN_NOTIFICATIONS = 12 * 60 * 60;
	private const int NOTIFICATION_DAYS = 1;

	/// <summary>
	/// Count of game starts per 10-minute slot of the day: slot 0 covers 00:00 to 00:09 and slot
	/// 143 covers 23:50 to 23:59.
	/// </summary>
	private int[] _numberOfGameStarts;
	private List<INotificationProvider> mNotificationProviders = new List<INotificationProvider>();
	private DateTime _lastGameEnd = DateTime.Now;

	public void RegisterNotificationProvider(INotificationProvider notificationProvider)
	{
		// Null and already registered providers are ignored, so repeated registration adds no
		// duplicates.
		if (!this.mNotificationProviders.Contains(notificationProvider) && notificationProvider != null) {
			this.mNotificationProviders.Add(notificationProvider);
		}
	}

	[SaveGameValue]
	public DateTime SAVEGAME_ONLY_lastGameEnd
	{
		get
		{
			// Saving reads the current time, so the stored value is the moment of the save;
			// loading writes it into _lastGameEnd, which GetLastGameEnd returns.
			return DateTime.Now;
		}
		set
		{
			_lastGameEnd = value;
		}
	}

	[SaveGameValue]
	public int[] numberOfGameStarts
	{
		get
		{
			// Created with all 144 slots at zero only when no saved array was loaded; a loaded
			// array replaces it through the setter and is used as is.
			if (_numberOfGameStarts == null)
			{
				_numberOfGameStarts = new int[144]; // (24 * 60) / PRECISION_IN_MINUTES = 144;
				for (int i = 0; i < _numberOfGameStarts.Length; i++)
				{
					_numberOfGameStarts[i] = 0;
				}
			}
			return _numberOfGameStarts;
		}

		set
		{
			_numberOfGameStarts = value;
		}
	}

	public DateTime GetLastGameEnd()
	{
		return _lastGameEnd;
	}

	public void Start()
	{
		galrerel.Framework.RequestNotificationPermission();
		// Clears reminders left from the last session now that the player is back in the game.
		galrerel.Framework.RemoveAllNotifications();

		StartCoroutine(LogStartingTime());

		RegisterNotificationProvider(this);
	}

	private IEnumerator LogStartingTime()
	{
		// A start is counted only if this object is still running two seconds later.
		yield return new WaitForSeconds(2.0f);
		DateTime time = DateTime.Now;
		// Example: at 14:35 the minute of the day is 875, and 875 / 10 = 87.5 is floored to slot
		// 87.
		this.numberOfGameStarts[Mathf.FloorToInt((float)(time.Hour * 60 + time.Minute) / (float)PRECISION_IN_MINUTES)]++;
	}

	public void OnLoad (List<Type> attributes) {
	}

	private void OnApplicationQuit()
	{
		// Quitting is handled like going to the background, so the reminders are scheduled in both
		// cases.
		OnApplicationPause(true);
	}

	private void OnApplicationPause(bool pauseStatus)
	{
		if (pauseStatus)
		{
			if (Config.AllowNotifications)
			{
				LinkedList<Notification> notifications = new LinkedList<Notification>();
				for (int i = 0; i < mNotificationProviders.Count; i++)
				{
					List<Notification> providerNotifications = mNotificationProviders[i].CreateNotifications();
					for (int j = 0; j < providerNotifications.Count; j++)
					{
						// Insert the notification with time ordering
						Notification notification = providerNotifications[j];
						// Walks back from the latest entry and inserts after the first node with a
						// strictly smaller time, or at the front if none is smaller. The list
						// stays in ascending order, and an equal time lands before existing
						// entries with that time.
						LinkedListNode<Notification> iterator = notifications.Last;
						while (iterator != null)
						{
							if (notification.time > iterator.Value.time)
							{
								notifications.AddAfter(iterator, notification);
								break;
							}
							iterator = iterator.Previous;
						}
						if (iterator == null)
						{
							notifications.AddFirst(notification);
						}
					}
				}

				LinkedListNode<Notification> notificationIt = notifications.First;
				while (notificationIt != null)
				{
					Notification notification = notificationIt.Value;
					// Keys are translated only here, at scheduling time, in ascending delay order.
					galrerel.Framework.ScheduleNotification(galrerel.Language.Get(notification.title), galrerel.Language.Get(notification.message), "notification", "notification_icon", true, notification.time);
					notificationIt = notificationIt.Next;
				}
			}
		}
		else
		{
			// On resume every scheduled notification is cleared; the next pause rebuilds them.
			galrerel.Framework.RemoveAllNotifications();
		}
	}

	/// <summary>
	/// Scores the times of day 12 to 24 hours ahead by nearby game starts and returns seconds to
	/// the best one, 30 minutes early and never below 12 hours.
	/// </summary>
	private int CalculateBestTimeForNotification()
	{
		int MAXIMUM_SELECTED_COUNT = 2; // selected time +- value in fraction of the whole day
		int bestSelectedCount = 0;
		int bestTimeSlot = -1;
		float PEAK_VALUE = 1.0f;

		int startSlot = ((DateTime.Now.Hour * 60 + DateTime.Now.Minute) / PRECISION_IN_MINUTES);
		// endSlot is 72 slots, or 12 hours, after the current slot, wrapped back into the 144-slot
		// ring.
		int endSlot = startSlot + ((24 * 60) / PRECISION_IN_MINUTES / 2); // we want to calculate the time in 12 hours
		if (endSlot > numberOfGameStarts.Length)
			endSlot -= numberOfGameStarts.Length;

		// Scans forward around the ring from endSlot up to, but not including, startSlot. Example
		// at 14:35: startSlot 87, endSlot 159 - 144 = 15, so slots 15 to 86 (02:30 to 14:20) are
		// scored.
		for (int i = endSlot; i != startSlot; i = (i + 1) % numberOfGameStarts.Length)
		{
			if (i >= numberOfGameStarts.Length)
				i = 0;
			
			// A slot's score is its own count plus the two slots on each side, a 50-minute window
			// that wraps at both ends of the array.
			float selectedCount = numberOfGameStarts[i] * PEAK_VALUE;
			// OK this is a little bit troublesome due to the array as a ring buffer.
			for (int j = MAXIMUM_SELECTED_COUNT; j > 0; j --)
			{
				int index = j;
				if (index + i >= numberOfGameStarts.Length)
					index -= numberOfGameStarts.Length;
				selectedCount += numberOfGameStarts[index + i];

				index = j;
				if (i - index < 0)
					index -= numberOfGameStarts.Length;
				selectedCount += numberOfGameStarts[i - index];
			}

			// A strict comparison keeps the earliest slot on ties, and a score of zero never wins,
			// so an empty histogram leaves bestTimeSlot at -1.
			if (selectedCount > bestSelectedCount)
			{
				bestSelectedCount = Mathf.RoundToInt(selectedCount);
				bestTimeSlot = i;
			}
		}

		int secondsToNotification;
		if (bestTimeSlot < 0)
		{
			// No game starts!
			secondsToNotification = 24 * 60 * 60;
		}
		else
		{
			// Seconds from now to the start of the chosen slot, moved to the next day if that time
			// has passed. Example at 14:35 with slot 48 (08:00): 28800 - 52500 = -23700, plus
			// 86400 gives 62700.
			secondsToNotification = bestTimeSlot * PRECISION_IN_MINUTES * 60 - (DateTime.Now.Hour * 60 + DateTime.Now.Minute) * 60;
			if (secondsToNotification < 0)
			{
				// we want to send the notification at next day
				secondsToNotification += (24 * 60 * 60);
			}
		}

		// we want to send the notification a little bit earlier
		secondsToNotification -= MINUTES_EARLIER * 60;
		// but not too soon (minimum notification time)
		if (secondsToNotification < MINIMUM_TIME_BETWEEN_NOTIFICATIONS)
		{
			// Example at 14:35 with slot 15: 42900 - 1800 = 41100 is under 43200, so the delay
			// becomes 84300.
			secondsToNotification += MINIMUM_TIME_BETWEEN_NOTIFICATIONS;
		}

		return secondsToNotification;
	}

	public List<Notification> CreateNotifications()
	{
		List<Notification> notifications = new List<Notification>(NotificationController.NOTIFICATION_DAYS);

		// Get the best time
		int secondsToNotification = CalculateBestTimeForNotification();

		// Create notifications
		for (int i = 0; i < NOTIFICATION_DAYS; i++)
		{
			string notificationString = String.Empty;
			// Only the message keys depend on the winter environment; the title key stays
			// T_DAILY_REWARD.
			if (EnvironmentsManager.GetHighlightedEnvironment() == Environments.kWinter)
			{
				notificationString = Helper.Choose(
					"T_NOTIFICATION_DAILY_REWARD_WINTER_01",
					"T_NOTIFICATION_DAILY_REWARD_WINTER_02",
					"T_NOTIFICATION_DAILY_REWARD_WINTER_03"
				);
			}
			else
			{
				notificationString = Helper.Choose(
					"T_NOTIFICATION_DAILY_REWARD_01",
					"T_NOTIFICATION_DAILY_REWARD_02",
					"T_NOTIFICATION_DAILY_REWARD_03"
				);
			}
			// Each later day adds 86400 seconds to the same delay; with NOTIFICATION_DAYS at 1,
			// only i = 0 runs.
			notifications.Add(new Notification("T_DAILY_REWARD", notificationString, secondsToNotification + (24 * 60 * 60 * i)));
		}

		return notifications;
	}
}
