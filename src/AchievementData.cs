/*
 * Holds an achievement's localized description key and its levels, and builds notification text by
 * formatting that description with the Objective of the level whose index arrives as the first
 * argument.
 */
#define PROGRESSION

using UnityEngine;

public class AchievementData : ScriptableObject, INotifiable 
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
        // args[0] must be a boxed int; the cast throws otherwise, and an index outside Levels
        // throws on lookup.
        int index = (int)args[0];

        return string.Format(SingletonMB<LocalizationManager>.Instance.GetLocalizedString(DescriptionLocale), Levels[index].Objective);
    }

    NotificationType INotifiable.GetNotificationType()
    {
        return NotificationType.ACHIEVEMENT;
    }
}
