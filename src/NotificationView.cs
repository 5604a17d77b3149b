/*
 * Shows progression notices (mission, achievement, level up) one at a time as panels that slide in
 * from the left, stay five seconds and slide back out. DisplayNotification queues each notice, and
 * LaunchNextNotification starts the ShowNotification coroutine only when no notice is current and
 * the next notice's panel isn't still leaving. That coroutine clears the current notice before
 * sliding out and calls LaunchNextNotification both then and after the panel is hidden, so a
 * waiting notice starts as soon as it is allowed.
 */
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using UnityEngine;

/// <summary>
/// Queued notice: the source object, the level passed to its text lookup, and display options.
/// </summary>
public struct Notification
{
    public INotifiable Data;
    public int Level;
    public NotificationOptions Options;

    public Notification(INotifiable data, int level, NotificationOptions options)
    {
        Data = data;
        Level = level;
        Options = options;
    }
}

public class NotificationView : SingletonMB<NotificationView> {

    public GameNotification m_MissionNotification;
    public GameNotification m_AchievementNotification;
    public GameNotification m_LevelUpNotification;

    private RectTransform m_MissionNotificationTransform;
    private RectTransform m_AchievementNotificationTransform;
    private RectTransform m_LevelUpNotificationTransform;

    private Queue<Notification> m_Notifications;
    /// <summary>
    /// Null while no notice is sliding in or on hold; set when one is dequeued.
    /// </summary>
    private Notification? m_CurrentNotification;
    /// <summary>
    /// Panel that is sliding out, or null; a queued notice for this same panel waits until it is
    /// null again.
    /// </summary>
    private RectTransform m_LeavingTransform;

    /// <summary>
    /// Each builder holds its localized heading and a line break, and the matching length below
    /// marks where that prefix ends, so later text can be cut back to it.
    /// </summary>
    private StringBuilder m_MissionText;
	private StringBuilder m_AchievementText;
	private StringBuilder m_LevelUpText;

	private int m_MissionTextLength;
	private int m_AchievementTextLength;
	private int m_LevelUpTextLength;

    /// <summary>
    /// On-screen x taken from the mission panel in AwakeInternal and shared by all three panels.
    /// </summary>
    private float m_TargetX;
    private const float m_HiddenX = -5f;

    void Awake()
    {
        AwakeInternal();
    }

    /// <summary>
    /// Caches the panels and headings, and parks every panel at the hidden x with the mission
    /// panel's y.
    /// </summary>
    [Conditional("PROGRESSION")]
    private void AwakeInternal()
    {
        m_MissionNotificationTransform = m_MissionNotification.GetComponent<RectTransform>();
        m_AchievementNotificationTransform = m_AchievementNotification.GetComponent<RectTransform>();
        m_LevelUpNotificationTransform = m_LevelUpNotification.GetComponent<RectTransform>();

        m_Notifications = new Queue<Notification>();

        LocalizationManager localization = SingletonMB<LocalizationManager>.Instance;

        m_MissionText = new StringBuilder();
        m_MissionText.AppendLine(localization.GetLocalizedString(LocalizationKey.BallzRushChallenges_NotificationComplete));
		m_MissionTextLength = m_MissionText.Length;

        m_AchievementText = new StringBuilder();
        m_AchievementText.AppendLine(localization.GetLocalizedString(LocalizationKey.BallzRushAchievements_NotificationEarned));
		m_AchievementTextLength = m_AchievementText.Length;

		m_LevelUpText = new StringBuilder();
		m_LevelUpText.AppendLine(localization.GetLocalizedString(LocalizationKey.BallzRushGame_LevelUpNotif));
		m_LevelUpTextLength = m_LevelUpText.Length;

        Vector2 position = m_MissionNotificationTransform.anchoredPosition;
        m_TargetX = position.x;

        position.x = m_HiddenX;

        // All three panels get the mission panel's position, so they share one y.
        m_MissionNotificationTransform.anchoredPosition =
        m_AchievementNotificationTransform.anchoredPosition =
        m_LevelUpNotificationTransform.anchoredPosition = position;
    }

    /// <summary>
    /// Conditional removes the call without PROGRESSION, so then no notice is ever queued or shown.
    /// </summary>
    [Conditional("PROGRESSION")]
    public void DisplayNotification<T>(T data, int level, NotificationOptions options = NotificationOptions.None)
        where T : INotifiable
    {
        ShowNotification(data, level, options);
    }

    private void ShowNotification(INotifiable notif, int level, NotificationOptions options)
    {
        m_Notifications.Enqueue(new Notification(notif, level, options));
        LaunchNextNotification();
    }

    private void LaunchNextNotification()
    {
        if (m_Notifications.Count == 0)
            return;

        // Only one notice is on screen at a time; the rest wait in the queue, and a notice whose
        // panel is still sliding out waits for it.
        if (m_CurrentNotification != null || GetNotificationTransform(m_Notifications.Peek().Data) == m_LeavingTransform)
            return;

        m_CurrentNotification = m_Notifications.Dequeue();

        StartCoroutine(ShowNotification(m_CurrentNotification.Value));
    }

    private RectTransform GetNotificationTransform(INotifiable notification)
    {
        // Types other than these three map to no panel.
        switch(notification.GetNotificationType())
        {
            case NotificationType.ACHIEVEMENT:
                return m_AchievementNotificationTransform;
            case NotificationType.MISSION:
                return m_MissionNotificationTransform;
            case NotificationType.LEVELUP:
                return m_LevelUpNotificationTransform;
            default:
                return null;
        }
    }

    void InitNotification(Notification notification)
    {
        switch(notification.Data.GetNotificationType())
        {
            case NotificationType.ACHIEVEMENT:
				// Cuts the builder back to its heading and then appends this notice's text, so one
				// builder is reused without earlier text piling up.
				m_AchievementText.Length = m_AchievementTextLength;
				m_AchievementText.Append(notification.Data.GetNotificationText(notification.Level));
                m_AchievementNotification.Init(m_AchievementText.ToString());
                break;
            case NotificationType.MISSION:
                {
                    // Objective notices show their text alone, without the "complete" heading.
                    if(notification.Options == NotificationOptions.Objective)
					{
						m_MissionNotification.Init(notification.Data.GetNotificationText(notification.Level));
                    }
                    else
                    {
						m_MissionText.Length = m_MissionTextLength;
						m_MissionText.Append(notification.Data.GetNotificationText(notification.Level));

						m_MissionNotification.Init(m_MissionText.ToString());
					}
                    break;
                }
			case NotificationType.LEVELUP:
				m_LevelUpText.Length = m_LevelUpTextLength;
				m_LevelUpText.Append(notification.Data.GetNotificationText(notification.Level));
				m_LevelUpNotification.Init(m_LevelUpText.ToString());
				break;
            default:
                break;
        }
    }

    private IEnumerator ShowNotification(Notification notification)
    {
        // Slide animation.
        const float duration = 0.6f;
        const float invDuration = 1.0f / duration;

        float t = 0.0f;

        InitNotification(notification);

        RectTransform rectTransform = GetNotificationTransform(notification.Data);
        // Only x is animated; y stays where the panel was.
        float initialY = rectTransform.anchoredPosition.y;

        while (t < 1.0f)
        {
            Vector2 position;
            position.x = Mathf.Lerp(m_HiddenX, m_TargetX, t);
            position.y = initialY;

            rectTransform.anchoredPosition = position;
            // Scaled time drives the slide and the five-second hold, so both pause when
            // Time.timeScale is zero.
            t += Time.deltaTime * invDuration;
            yield return null;
        }

        // Snaps to the exact target, because the last step may pass 1.
        rectTransform.anchoredPosition = new Vector2(m_TargetX, initialY);

        // The loop may leave t above 1, so it is reset to start the slide-out from fully shown.
        t = 1.0f;

        yield return new WaitForSeconds(5);

        // The next notice is launched before this one slides out, so a different type can slide in
        // while this one leaves; one of the same type waits until its panel is out.
        m_CurrentNotification = null;
        m_LeavingTransform = rectTransform;
        LaunchNextNotification();

        while(t > 0.0f)
        {
            Vector2 position;
            position.x = Mathf.Lerp(m_HiddenX, m_TargetX, t);
            position.y = initialY;

            rectTransform.anchoredPosition = position;
            t -= Time.deltaTime * invDuration;
            yield return null;
        }

        // Once the panel is hidden, clearing the leaving panel lets a same-type notice that was
        // waiting start.
        rectTransform.anchoredPosition = new Vector2(m_HiddenX, initialY);
        m_LeavingTransform = null;
        LaunchNextNotification();
    }
}
