/*
 * Runs the missions screen: Awake creates one ChallengeView per daily challenge and caches
 * two-digit strings, Init and Claim fill the views from the progression manager, and Update
 * refreshes a countdown to midnight once per second. Claim compares the currency count and player
 * level before and after claiming, and passes the differences to the reward handling. Escape
 * returns to the main menu unless a popup is open.
 */
using System;
using System.Diagnostics;
using UnityEngine;
using UnityEngine.UI;

public class MissionsView : SingletonMB<MissionsView>
{
	public GameObject ChallengeHolder;
	public GameObject ChallengeItemPrefab;
	public Button m_ClaimBtn;

	public LevelView LevelView;

	public Color ClaimAvailable;
	public Color ClaimUnvailable;

	private ChallengeView[] m_ChallengeItems;
	private GlobalMissionView m_GlobalMission;
	/// <summary>
	/// One reward popup instance is created with the view and reused for every claim.
	/// </summary>
	private GemRewardPopup m_GemRewardPopup = new GemRewardPopup();

	private string[] _hoursStrings;
	private string[] _minutesStrings;

	private float _updateCounter;
	private TimeSpan _referenceTime;
	private TimeSpan _updateTime;
	private bool _shouldDisplayTimer;

	private void Awake()
	{
		AwakeInternal();
	}

	/// <summary>
	/// Without the PROGRESSION symbol, this call is removed, so the challenge items stay null and
	/// UpdateTime skips drawing the timer.
	/// </summary>
	[Conditional("PROGRESSION")]
	private void AwakeInternal()
	{
		m_ChallengeItems = new ChallengeView[ProgressionManager.CHALLENGE_COUNT];
		for (int i = 0; i < ProgressionManager.CHALLENGE_COUNT; i++) {
			m_ChallengeItems[i] = Instantiate(ChallengeItemPrefab, ChallengeHolder.transform).GetComponent<ChallengeView>();
		}
		m_GlobalMission = GetComponentInChildren<GlobalMissionView>();

		// Precomputed "00" to "59" strings, so the per-second timer update indexes an array
		// instead of formatting numbers.
		_hoursStrings = new string[24];
		_minutesStrings = new string[60];
		for (int i = 0; i < _hoursStrings.Length; ++i)
		{
			_hoursStrings[i] = i.ToString("00");
		}
		for (int i = 0; i < _minutesStrings.Length; ++i)
		{
			_minutesStrings[i] = i.ToString("00");
		}
		// 24 h 60 m equals 25:00:00, so the result is one hour over; the hour index below removes
		// the hour.
		_referenceTime = new TimeSpan(24, 60, 0);
	}

	[Conditional("PROGRESSION")]
	public void Init(bool isUpdate = false)
	{
		// Views are filled by position, so the returned array needs at least CHALLENGE_COUNT
		// entries.
		ChallengeData[] todayChallenges = SingletonMB<ProgressionManager>.Instance.GetTodayChallenges(SingletonMB<ProgressionManager>.Instance.GetTodayChallengeID());
		SingletonMB<ProgressionManager>.Instance.ApplyChallengeScore();

		for (int i = 0; i < ProgressionManager.CHALLENGE_COUNT; i++) {
			m_ChallengeItems[i].Init(todayChallenges[i], false);
		}

		m_GlobalMission.Init();
		m_ClaimBtn.interactable = SingletonMB<ProgressionManager>.Instance.CanClaimChallenges();
		// Whether a countdown should show is stored here and checked by every later UpdateTime
		// call.
		_shouldDisplayTimer = SingletonMB<ProgressionManager>.Instance.ShouldDisplayTimer();

		LevelView.Init();

		UpdateTime();
	}

	/// <summary>
	/// If ClaimChallenges returns false, the global mission is claimed instead, and then every view
	/// is refreshed. For example, going from 100 to 150 gems and from level 3 to 4 passes 50 and 4
	/// to HandleProgressionRewards; with no level change it passes 0.
	/// </summary>
	public void Claim()
	{
		var gameManager = SingletonMB<GameManager>.Instance;
		int oldGemCount = gameManager.currencyCount;

		int oldLevel = SingletonMB<SaveManager>.Instance.GetPlayerLevel();

		var manager = SingletonMB<ProgressionManager>.Instance;
		if(!manager.ClaimChallenges())
		{
			manager.ClaimChallengeGlobal();
		}

		ChallengeData[] todayChallenges = manager.GetTodayChallenges(manager.GetTodayChallengeID());

		for (int i = 0; i < ProgressionManager.CHALLENGE_COUNT; i++)
		{
			// Each challenge's own index is looked up and passed to CheckClaim, which is told to
			// update (true).
			int index = manager.GetChallengeIndex(todayChallenges[i]);
			m_ChallengeItems[i].CheckClaim(todayChallenges[i], index, true);
		}

		m_GlobalMission.Init();
		m_ClaimBtn.interactable = manager.CanClaimChallenges();
		_shouldDisplayTimer = manager.ShouldDisplayTimer();

		LevelView.Init();
		UpdateTime();

		int gemsAdded = gameManager.currencyCount - oldGemCount;
		int newLevel = SingletonMB<SaveManager>.Instance.GetPlayerLevel();
		manager.HandleProgressionRewards(m_GemRewardPopup, gemsAdded, newLevel > oldLevel ? newLevel : 0);
	}

	public void UpdateChallengeView()
	{
		Init(true);
	}

	public void ReturnToMainMenu()
	{
		SingletonMB<GameManager>.Instance.ChangeMode(GameMode.MAIN_MENU);
		gameObject.SetActive(false);
		SingletonMB<SoundManager>.Instance.PlayButtonSound();
	}

	private void Update()
	{
		// Accumulates frame time and redraws the timer once more than a second has built up, then
		// resets the count.
		_updateCounter += Time.deltaTime;
		if (_updateCounter > 1.0f)
		{
			UpdateTime();
			_updateCounter = 0.0f;
		}

		if (Input.GetKeyDown(KeyCode.Escape) && !SingletonMB<PopupView>.Instance.IsActive())
		{
			ReturnToMainMenu();
		}
	}

	private void UpdateTime()
	{
		if (!_shouldDisplayTimer)
		{
			return;
		}

		DateTime now = DateTime.Now;
		// Subtracts the time of day from 25:00:00; for example, at 13:20:30 this gives 11:39:30,
		// which the hour index below turns into 10:39:30 until midnight.
		TimeSpan deltaTime = _referenceTime - new TimeSpan(now.Hour, now.Minute, now.Second);

		if (m_ChallengeItems != null)
		{
			// Adding 23 mod 24 removes the extra hour and keeps the index in 0..23; at 23:59:59
			// the difference is 01:00:01, shown as 00:00:01.
			string hourString = _hoursStrings[(deltaTime.Hours + 23) % 24];
			// Minutes and seconds are both 0 to 59, so both index the same table.
			string minutesString = _minutesStrings[deltaTime.Minutes];
			string secondsString = _minutesStrings[deltaTime.Seconds];

			foreach (var item in m_ChallengeItems)
			{
				if (item != null)
				{
					item.UpdateTimerDisplay(hourString, minutesString, secondsString);
				}
			}
		}
	}
}
