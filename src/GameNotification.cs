/*
 * Holds one notice's text label, applying the localized font on start and setting the shown text
 * on Init.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameNotification : MonoBehaviour
{
	public Text m_ObjectiveText;

	private void Start()
	{
		SingletonMB<LocalizationManager>.Instance.UpdateTextFont(m_ObjectiveText);
	}

	public void Init(string text)
	{
		m_ObjectiveText.text = text;
	}
}
