/*
 * Shows or hides its own game object according to whether the progression manager reports
 * claimable achievements or missions for the configured type; any other type hides it.
 */
using UnityEngine;

public class ClaimActivator : MonoBehaviour
{
	public NotificationType Type;

	public void Init()
	{
		switch (Type)
		{
			case NotificationType.ACHIEVEMENT:
				Display(SingletonMB<ProgressionManager>.Instance.CanClaimAchievements());
				break;
			case NotificationType.MISSION:
				Display(SingletonMB<ProgressionManager>.Instance.CanClaimChallenges());
				break;
			default:
				Display(false);
				break;
		}
	}

	private void Display(bool active)
	{
		gameObject.SetActive(active);
	}
}
