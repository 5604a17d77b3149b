/*
 * Holds the same data as an achievement asset but reports itself as a mission notification,
 * formatting the localized description with the Objective of the level at index args[0].
 */
#define PROGRESSION

using UnityEngine;

public class ChallengeData : ScriptableObject, INotifiable
{
    public LocalizationKey DescriptionLocale;
    public AchievementLevel[] Levels;
    public bool ResetOnLaunch;

    public AchievementLevel this[int i]
    {
        get { return Levels[i]; }
    }

    string INotifiable.GetNotificationText(params object[] args)
    {
        int index = (int)args[0];

        return string.Format(SingletonMB<LocalizationManager>.Instance.GetLocalizedString(DescriptionLocale), Levels[index].Objective);
    }

    NotificationType INotifiable.GetNotificationType()
    {
        return NotificationType.MISSION;
    }
}
