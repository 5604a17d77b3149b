/*
 * Drives the main menu by sliding the top panel, bottom panel and mission bullet in when the game
 * manager switches to MAIN_MENU and out when it switches to GAME or a button opens another screen.
 * Mode changes and button handlers both start OpenUI, which refreshes badges and the level view,
 * animates, and then runs a callback that enables input, hides the panels or changes mode. The
 * raycaster stays off until the slide-in finishes, so menu buttons can't be pressed mid-animation.
 * Update also quits on a second Escape press within one second.
 */
using System.Collections;
using System.Diagnostics;
using UnityEngine;
using UnityEngine.UI;

public class MainMenuView : MonoBehaviour
{
	/// <summary>
	/// Seconds for a full slide; OpenUI divides each frame's unscaled delta by it to advance
	/// progress from 0 to 1.
	/// </summary>
	private const float c_AnimDuration = 0.5f;

	public RectTransform m_TopPanel;
	public RectTransform m_BottomPanel;
	public RectTransform m_MissionBullet;
	public GameObject m_PlayButton;
	public Text m_BestScoreText;
	public Image m_SoundImage;
	public Sprite m_SoundOnSprite;
	public Sprite m_SoundOffSprite;
	public GraphicRaycaster m_Raycaster;
	public LevelView m_LevelView;

	private int m_CurrencyCount;

	/// <summary>
	/// Resting offsets read in Awake; OpenUI slides each panel between this offset and zero, so
	/// they must be taken before any animation moves the panels.
	/// </summary>
	private float m_TopPanelY;
	private float m_BottomPanelY;
	private float m_MissionBtnX;

	private Vector3 m_PosBuffer;
	private GameMode m_CurrentMode;

	/// <summary>
	/// Counts down after a first Escape press; a second press while it is above zero quits.
	/// </summary>
	private float m_SecondPressTimer;
	private readonly float c_SecondPressLimit = 1.0f;


	private void Awake()
	{
		// Subscribes to mode changes; OnDestroy removes the handler so the game manager holds no
		// reference to a destroyed view.
		SingletonMB<GameManager>.Instance.onGameModeChanged += OnGameModeChanged;

		m_CurrencyCount = PlayerPrefs.GetInt("CurrencyCount");
		m_PosBuffer = Vector3.zero;
		m_TopPanelY = m_TopPanel.anchoredPosition.y;
		m_BottomPanelY = m_BottomPanel.anchoredPosition.y;
		m_MissionBtnX = m_MissionBullet.anchoredPosition.x;

		RefreshBest();

		// Input starts disabled and is enabled by OnUIOpened once the panels have slid in.
		m_Raycaster = GetComponent<GraphicRaycaster>();
		m_Raycaster.enabled = false;

		m_CurrentMode = GameMode.MAIN_MENU;
	}

	private void AddCurrency(int _Value)
	{
		// Clamps the stored count at zero, so a count of 5 with a value of -8 becomes 0 rather
		// than -3.
		if (m_CurrencyCount + _Value < 0) m_CurrencyCount = 0;
		else m_CurrencyCount += _Value;
		PlayerPrefs.SetInt("CurrencyCount", m_CurrencyCount);
		SingletonMB<CurrencyView>.Instance.SetCurrencyCount(m_CurrencyCount, false);
	}

	private void RefreshBest()
	{
		int best = 0;

		if (PlayerPrefs.HasKey("HighScore"))
		{
			best = PlayerPrefs.GetInt("HighScore");
		}

		string bestText = SingletonMB<LocalizationManager>.Instance.GetLocalizedString(LocalizationKey.BallzRushGame_BestScore);
		// Falls back to a fixed English label when the localized format string is missing or
		// empty.
		if (string.IsNullOrEmpty(bestText))
		{
			m_BestScoreText.text = "Best: " + best;
		}
		else
		{
			m_BestScoreText.text = string.Format(bestText, best);
		}
	}

	private void OnDestroy()
	{
		// The game manager may already be gone during shutdown, so the handler is only removed
		// when it still exists.
		if (SingletonMB<GameManager>.Instance != null)
		{
			SingletonMB<GameManager>.Instance.onGameModeChanged -= OnGameModeChanged;
		}
	}

	private void OnGameModeChanged(GameMode _GameMode)
	{
		m_CurrentMode = _GameMode;

		switch (_GameMode)
		{
			case GameMode.MAIN_MENU:
				m_Raycaster.enabled = false;
				m_PlayButton.SetActive(true);
				m_TopPanel.gameObject.SetActive(true);
				m_MissionBullet.gameObject.SetActive(true);
				m_BottomPanel.gameObject.SetActive(true);
				RefreshBest();
				// Stops any slide still running, so two OpenUI loops don't write to the same
				// panels in opposite directions.
				StopAllCoroutines();
				StartCoroutine(OpenUI(true, OnUIOpened));
				break;
			case GameMode.GAME:
				m_PlayButton.SetActive(false);
				StopAllCoroutines();
				StartCoroutine(OpenUI(false, OnUIClosed));
				break;
		}
	}

	private void OnUIOpened()
	{
		m_PlayButton.SetActive(true);
		m_Raycaster.enabled = true;
	}

	private void OnUIClosed()
	{
		m_MissionBullet.gameObject.SetActive(false);
		m_TopPanel.gameObject.SetActive(false);
		m_BottomPanel.gameObject.SetActive(false);
	}

	/// <summary>
	/// With _InOrOut true, each panel moves from its stored offset to zero; with it false, each
	/// moves from zero back to the offset. Progress uses unscaled time, so Time.timeScale doesn't
	/// affect the slide, and Mathf.Lerp clamps the progress when the last step passes 1.
	/// </summary>
	private IEnumerator OpenUI(bool _InOrOut, System.Action _Callback)
	{
		float time = 0.0f;
		UpdateNotificationBadges();
		m_LevelView.Init();

		while (time < 1.0f)
		{
			time += Time.unscaledDeltaTime / c_AnimDuration;

			// Mission
			m_PosBuffer = m_MissionBullet.anchoredPosition;
			m_PosBuffer.x = Mathf.Lerp(_InOrOut ? m_MissionBtnX : 0.0f, _InOrOut ? 0.0f : m_MissionBtnX, time);
			m_MissionBullet.anchoredPosition = m_PosBuffer;

			// Top
			m_PosBuffer = m_TopPanel.anchoredPosition;
			m_PosBuffer.y = Mathf.Lerp(_InOrOut ? m_TopPanelY : 0.0f, _InOrOut ? 0.0f : m_TopPanelY, time);
			m_TopPanel.anchoredPosition = m_PosBuffer;

			// Bottom
			m_PosBuffer = m_BottomPanel.anchoredPosition;
			m_PosBuffer.y = Mathf.Lerp(_InOrOut ? m_BottomPanelY : 0.0f, _InOrOut ? 0.0f : m_BottomPanelY, time);
			m_BottomPanel.anchoredPosition = m_PosBuffer;

			yield return null;
		}

		// The callback runs once, after the final frame of the slide.
		if (_Callback != null) _Callback();
	}

	#region BUTTON EVENTS
	/// <summary>
	/// Open the leaderboard.
	/// </summary>
	public void OpenLeaderboard()
	{
		SingletonMB<SocialManager>.Instance.OpenLeaderboard();
		SingletonMB<SoundManager>.Instance.PlayButtonSound();
	}

	/// <summary>
	/// Go to game mode.
	/// </summary>
	public void PlayGame()
	{
		SingletonMB<GameManager>.Instance.ChangeMode(GameMode.GAME);
		SingletonMB<SoundManager>.Instance.PlayButtonSound();
	}

	/// <summary>
	/// Go to shop menu.
	/// </summary>
	public void GoToShopMenu()
	{
		// The mode changes only after the panels have slid out, in the callback; the play button
		// is hidden at once so it can't start a game during the slide.
		m_PlayButton.SetActive(false);
		SingletonMB<SoundManager>.Instance.PlayButtonSound();
		StartCoroutine(OpenUI(false, () =>
		{
			SingletonMB<GameManager>.Instance.ChangeMode(GameMode.SHOP);
		}));
	}

	/// <summary>
	/// Go to missions menu.
	/// </summary>
	public void GoToProgressionMenu()
	{
		m_PlayButton.SetActive(false);
		SingletonMB<SoundManager>.Instance.PlayButtonSound();
		StartCoroutine(OpenUI(false, () =>
		{
			SingletonMB<GameManager>.Instance.ChangeMode(GameMode.MISSIONS);
		}));
	}

	/// <summary>
	/// Go to achievement menu.
	/// </summary>
	public void GoToAchievementMenu()
	{
		m_PlayButton.SetActive(false);
		SingletonMB<SoundManager>.Instance.PlayButtonSound();
		StartCoroutine(OpenUI(false, () =>
		{
			SingletonMB<GameManager>.Instance.ChangeMode(GameMode.ACHIEVEMENT);
		}));
	}

	/// <summary>
	/// Rate button event.
	/// </summary>
	public void OnRateButton()
	{
		SingletonMB<SoundManager>.Instance.PlayButtonSound();
		SingletonMB<ViralityManager>.Instance.Rate();
	}

	/// <summary>
	/// Sound button event.
	/// </summary>
	public void OnSoundButton()
	{
		SingletonMB<SoundManager>.Instance.ToggleSound();
		// The icon is picked from the state after toggling, so it shows the new setting.
		m_SoundImage.sprite = SingletonMB<SoundManager>.Instance.muted ? m_SoundOffSprite : m_SoundOnSprite;
		SingletonMB<SoundManager>.Instance.PlayButtonSound();
	}

	/// <summary>
	/// Settings button event.
	/// </summary>
	public void OnSettingsButton()
	{
		m_PlayButton.SetActive(false);
		SingletonMB<SoundManager>.Instance.PlayButtonSound();
		StartCoroutine(OpenUI(false, () =>
		{
			SingletonMB<GameManager>.Instance.ChangeMode(GameMode.SETTINGS);
		}));
	}

	private void OnEnable()
	{
		// Waits one frame before refreshing badges whenever the menu becomes active.
		StartCoroutine(DelayedBadgeUpdate());
	}

	private IEnumerator DelayedBadgeUpdate()
	{
		yield return null;
		UpdateNotificationBadges();
	}

	/// <summary>
	/// Because of Conditional, every call to this method is removed from builds without the
	/// PROGRESSION symbol, so badges are then never refreshed from here.
	/// </summary>
	[Conditional("PROGRESSION")]
	private void UpdateNotificationBadges()
	{
		var badges = GetComponentsInChildren<NotificationBadge>();
		for (int i = 0; i < badges.Length; ++i)
		{
			badges[i].Init();
		}
	}
	#endregion

	private void Update()
	{
		// The timer is decremented with scaled time, unlike the slide animation.
		if (m_SecondPressTimer > 0.0f)
		{
			m_SecondPressTimer -= Time.deltaTime;
		}
		
		if (Input.GetKeyDown(KeyCode.Escape) && m_CurrentMode == GameMode.MAIN_MENU 
			&& !SingletonMB<PopupView>.Instance.IsActive())
		{
			// The first press arms a one-second window; a second press inside that window quits.
			// Escape is ignored outside the main menu or while a popup is open.
			if (m_SecondPressTimer <= 0.0f)
			{
				m_SecondPressTimer = c_SecondPressLimit;
			}
			else
			{
				Application.Quit();
			}
		}
	}
}
