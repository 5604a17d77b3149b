using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Badge image enabled when its progression category has something to claim.
/// </summary>
[RequireComponent(typeof(Image))]
public class NotificationBadge : MonoBehaviour
{
	public NotificationType Type;

	private Image m_Image;

	private void Awake()
	{
		m_Image = GetComponent<Image>();
	}

	public void Init()
	{
		switch(Type)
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
		// Init can run before Awake, for example on an inactive object, so the image is fetched
		// here if missing.
		if(m_Image == null)
		{
			m_Image = GetComponent<Image>();
		}

		m_Image.enabled = active;
	}
}
