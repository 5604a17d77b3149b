/*
 * Shows the given integer score as text in the assigned Text component.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScoreView : SingletonMB<ScoreView>
{
    public RectTransform m_ScoreTextTransform;
    public Text m_ScoreText;

    public void SetScore(int _Score)
    {
        m_ScoreText.text = _Score.ToString();
    }
}
