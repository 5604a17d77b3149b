/*
 * Fills a level panel with the player's localized level name, level number, an "xp/total" label
 * and a fill bar showing progress toward the next level, using values from the save and
 * progression managers.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelView : MonoBehaviour
{
	public Text levelName;
	public Text levelCount;
	public Text xpDisplay;

	public RectTransform fillTransform;

	private float m_InitialOffset;
	private bool m_OffsetInit;

	private void Start()
	{
		SingletonMB<LocalizationManager>.Instance.UpdateTextFont(levelName);

		RectTransform rectTransform = levelName.rectTransform;
		RectTransform parent = levelCount.transform.parent as RectTransform;
		// Shifts the name right by half of the count's parent width plus its horizontal distance
		// from its anchor; for example, a width of 100 at x = -40 gives a shift of 70.
		float offset = (parent.sizeDelta.x + Mathf.Abs(parent.anchoredPosition.x)) * 0.5f;
		rectTransform.anchoredPosition += new Vector2(offset, 0.0f);
	}

	public void Init()
	{
		// The fill's right offset is captured only on the first call, so every later Init passes
		// that same starting value to SetBulletFill.
		if (fillTransform != null && !m_OffsetInit)
		{
			m_OffsetInit = true;
			m_InitialOffset = fillTransform.offsetMax.x;
		}

		ProgressionManager manager = SingletonMB<ProgressionManager>.Instance;

		int playerLevel = SingletonMB<SaveManager>.Instance.GetPlayerLevel();
		// Clamps the level to the number of names, so level 7 with five names uses the last name,
		// at index 4.
		LocalizationKey levelNameLocID = manager.levelNames[Mathf.Min(playerLevel, manager.levelNames.Length) - 1];

		levelName.text = SingletonMB<LocalizationManager>.Instance.GetLocalizedString(levelNameLocID);
		levelCount.text = playerLevel.ToString();

		if (fillTransform == null) {
			return;
		}

		int xp = manager.playerXp;

		bool isLast = manager.IsLastLevel();

		if (xpDisplay != null)
		{
			int xpPerLevel = manager.XPPerLevel;
			// The last level always reads as full, such as "120/120", whatever XP is stored.
			xpDisplay.text = string.Format("{0}/{1}", isLast ? xpPerLevel : xp, xpPerLevel);
		}

		if (isLast)
		{
			fillTransform.gameObject.SetActive(true);
			UIUtils.SetBulletFill(fillTransform, 1.0f, m_InitialOffset, 2);
			return;
		}

		// For example, 30 XP of 120 gives 0.25; zero XP hides the fill instead of drawing an empty
		// bar.
		float factor = (float)xp / manager.XPPerLevel;
		if (factor > 0.0f)
		{
			fillTransform.gameObject.SetActive(true);
			UIUtils.SetBulletFill(fillTransform, factor, m_InitialOffset, 2);
		}
		else
		{
			fillTransform.gameObject.SetActive(false);
		}
	}
}
