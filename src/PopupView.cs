/*
 * Runs one popup window that is shared by all callers: ShowPopup closes any current popup, fills
 * the title, text and buttons from a Popup, then activates the window and calls the popup's hooks.
 * A button press forwards the index to the popup and closes the window, and Escape also closes it.
 * A single popup can be queued with QueuePopup and is shown when the window next closes.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class PopupView : SingletonMB<PopupView>
{
	[SerializeField] private Text m_TitleText;
	[SerializeField] private Text m_Text;
	[SerializeField] private RectTransform m_GachaSlot;
	[SerializeField] private Button[] m_Buttons;

	public GameObject[] m_GachaGaps;

    private Popup m_CurrentPopup;
	/// <summary>
	/// Single slot: a second QueuePopup call replaces the first before it is shown.
	/// </summary>
	private Popup m_QueuedPopup;

	private Text[] m_ButtonTexts;
	private RawImage m_GachaTexture;

    [SerializeField]
    private bool m_HideOnStart = true;

	/// <summary>
	/// Reused by every ShowSimplePopup call with one close button.
	/// </summary>
	private Popup m_CachedSimplePopup = new Popup();

	public RawImage textureImage { get { return m_GachaTexture; } }
	public Button[] buttons { get { return m_Buttons; } }
    public Text titleUI { get { return m_TitleText; } }
    public Text textUI { get { return m_Text; } }
    public RectTransform gachaSlotTransform { get { return m_GachaSlot; } }

	private void Awake()
	{		
		// Init text references
		m_ButtonTexts = new Text[m_Buttons.Length];
		for(int i=0; i < m_Buttons.Length; ++i)
		{
			m_ButtonTexts[i] = m_Buttons[i].GetComponentInChildren<Text>();
		}

		m_CachedSimplePopup.buttonLocIds = new[] { LocalizationKey.Popup_Close };

		m_Text.text = string.Empty;
		m_TitleText.text = string.Empty;
        DisableContents();

		// Hides or shows the window at start according to m_HideOnStart.
		SingletonMB<PopupView>.SetActive(!m_HideOnStart);
		// Searches inactive children too, because DisableContents has just hidden the slot.
		m_GachaTexture = m_GachaSlot.GetComponentInChildren<RawImage>(true);
	}

	private void Start ()
    {
		LocalizationManager localization = SingletonMB<LocalizationManager>.Instance;
        if (localization.shouldFallbackFont)
        {
            // Includes inactive texts, so fonts are also applied to elements that are currently
            // hidden.
            Text[] texts = GetComponentsInChildren<Text>(true);
            foreach (Text text in texts)
            {
                localization.UpdateTextFont(text);
            }
        }
	}

	public void ShowSimplePopup(string text)
	{
		// A null title keeps the title hidden, since DisableContents turned it off.
		m_CachedSimplePopup.title = null;
		m_CachedSimplePopup.text = text;
		ShowPopup(m_CachedSimplePopup);
    }
    /// <summary>
    /// Show the popup.
    /// </summary>
    public void ShowPopup(Popup popup)
    {
		// A popup shown over another one closes that one first.
		if (m_CurrentPopup != null)
		{
			m_CurrentPopup.OnClose(this);
			DisableContents();
		}

		// Lets the popup fill its title, text and button texts before they are read below.
		popup.OnSetTextFromLocalization();

		if (popup.title != null)
		{
			m_TitleText.text = popup.title;
			m_TitleText.gameObject.SetActive(true);
		}

		if (popup.text != null)
		{
			m_Text.text = popup.text;
			m_Text.gameObject.SetActive(true);
		}

		// Buttons past the number of texts stay hidden; only the first buttonTexts.Length buttons
		// are shown.
		string[] buttonTexts = popup.buttonTexts;
		if (buttonTexts != null)
		{
			for(int i=0; i < buttonTexts.Length; ++i)
			{
				m_Buttons[i].gameObject.SetActive(true);
				m_ButtonTexts[i].text = buttonTexts[i];
			}
		}

		m_CurrentPopup = popup;
		// Initialization runs after the popup becomes current, and OnShow runs after the window is
		// activated.
		m_CurrentPopup.OnInitialize(this);
		BeginShowPopup();
    }

    /// <summary>
    /// The validate button event.
    /// </summary>
	public void OnButtonPressed(int index)
	{
        // The popup handles the button first and the window then closes; sound plays between the
        // two.
        m_CurrentPopup.OnButtonPressed(index);

		SingletonMB<SoundManager>.Instance.PlayButtonSound();
        Close();
    }

    /// <summary>
    /// Returns if the popup is active.
    /// </summary>
    public bool IsActive()
    {
        return gameObject.activeInHierarchy;
    }

	public void QueuePopup(Popup popup)
	{
		m_QueuedPopup = popup;
	}
	#region HELPERS
	public void Close()
    {
		BeginClosePopup();
    }

    private void BeginShowPopup()
    {
        gameObject.SetActive(true);
        m_CurrentPopup.OnShow(this);
    }

    private void BeginClosePopup()
    {
        m_CurrentPopup.OnClose(this);

		// Cleared before a queued popup is shown, so ShowPopup doesn't call OnClose again on the
		// popup just closed.
		m_CurrentPopup = null;
		gameObject.SetActive(false);
		DisableContents();

		if (m_QueuedPopup != null)
		{
			var popup = m_QueuedPopup;
			m_QueuedPopup = null;
			ShowPopup(popup);
		}
	}

	private void DisableContents()
	{
		m_TitleText.gameObject.SetActive(false);
		m_Text.gameObject.SetActive(false);
		m_GachaSlot.gameObject.SetActive(false);

		// Resets every button and gacha gap to hidden, so each popup shows only what it turns back
		// on.
		for (int i = 0; i < m_Buttons.Length; ++i)
		{
			m_Buttons[i].gameObject.SetActive(false);
		}

		for(int i=0; i < m_GachaGaps.Length; ++i)
		{
			m_GachaGaps[i].SetActive(false);
		}
	}

	private void Update()
	{
		// Update runs only while the window is active, so Escape closes only a visible popup.
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			Close();
		}
	}
    #endregion
}
