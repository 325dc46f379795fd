using System.Collections.Generic;

/// <summary>
/// Something that wants local notifications scheduled while the game is away. NotificationController
/// asks every registered provider for its notifications when the app is paused or quit.
/// </summary>
public interface INotificationProvider
{
	List<NotificationController.Notification> CreateNotifications();
}
