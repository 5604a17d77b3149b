/// <summary>
/// Contract for objects that format a notification's text from arguments and report its type.
/// </summary>
public interface INotifiable
{
    string GetNotificationText(params object[] args);
    NotificationType GetNotificationType();
}

public enum NotificationType
{
    ACHIEVEMENT,
    MISSION,
    LEVELUP
}

public enum NotificationOptions
{
    None,
    Objective
}
