/*
 * A shop entry keyed by m_DataName. Unlocked is read live from save data, and Refresh enables the
 * button and hides the lock sprite only for unlocked skins.
 */
using UnityEngine;
using UnityEngine.UI;

public class SkinView : MonoBehaviour
{
    public string m_DataName;
    public RawImage m_Icon;
    public GameObject m_LockSprite;
    public Image m_Background;

    public bool unlocked => SaveManager.Instance.IsSkinUnlocked(m_DataName);

    private Button m_Button;

    private void Start()
    {
        // Registers the skin name with save data once the entry starts.
        SaveManager.Instance.InitSkin(m_DataName);
    }

    public void Refresh()
    {
        if (m_Button == null)
        {
            m_Button = GetComponent<Button>();
        }

        m_Button.enabled = unlocked;
        m_LockSprite.SetActive(!unlocked);
    }
}
