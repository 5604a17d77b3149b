/*
 * Serializable records: achievement tier objective and reward; level milestone skin reward.
 */
using System;

[Serializable]
public class AchievementLevel
{
    public int Objective;
    public int Reward;
}

[Serializable]
public class LevelMilestone
{
    public int level;
    public string rewardSkinName;
}
