/*
 * Returns the localized name for the level in args[0]. The level is clamped to the levelNames
 * count and read 1-based, so level 1 uses the first name.
 */
using UnityEngine;

public class LevelUpData : INotifiable {
    public LevelUpData() { }

    public string GetNotificationText(params object[] args) {
        int level = (int)args[0];
        var levelKey = SingletonMB<ProgressionManager>.Instance.levelNames[Mathf.Min(level, SingletonMB<ProgressionManager>.Instance.levelNames.Length) - 1];
        return SingletonMB<LocalizationManager>.Instance.GetLocalizedString(levelKey);
    }

    public NotificationType GetNotificationType() {
        return NotificationType.LEVELUP;
    }
}
