/*
 * A pickup that pulses in size and gives one unit of currency when the player touches it. Init
 * binds it to its spawner and restarts the pulse. Update frees it once it falls below the bottom
 * limit and otherwise runs a two-second scale animation that changes direction at each end. Free
 * is the single exit: it notifies the spawner once, then returns the object to GemPool. Free is
 * reached from the touch handler, the bottom check, or a change to HIGHSCORES or SAVEME mode.
 */
using UnityEngine;

public class Gem : Obstacle
{
	private const float c_ScaleAnimDuration = 2.0f;

	public Transform m_SpriteTransform;
    public AudioClip m_Sound;

	private Transform m_Transform;

	private ObstacleSpawner m_Spawner;

	private int m_SquareCount;

	private float m_SizeFactor;
	private Vector2 m_BaseSize;
	private bool m_IsUpAnim;
	private float m_ScaleAnimStartTime;

	public Transform cachedTransform
	{
		get
		{
			// Caches the transform on first access.
			return m_Transform ?? (m_Transform = transform);
		}
	}

	void Awake()
	{
		GameManager.Instance.onGameModeChanged += OnGameModeChanged;
	}

    void OnDestroy()
    {
        if (GameManager.Instance != null)
        {
            GameManager.Instance.onGameModeChanged -= OnGameModeChanged;
        }
    }

    void OnGameModeChanged(GameMode _GameMode)
    {
        if (_GameMode == GameMode.HIGHSCORES || _GameMode == GameMode.SAVEME)
        {
            Free();
        }
    }

	public void Init(ObstacleSpawner spawner)
	{
		m_Spawner = spawner;
		m_IsUpAnim = true;
		m_ScaleAnimStartTime = Time.time;
		// The pulse multiplies this 0.3 base, so the scale moves between 0.24 and 0.3.
		m_BaseSize = Vector3.one * 0.3f;
		m_SizeFactor = 1.0f;
	}

	// Update is called once per frame
	void Update()
	{
		//////////////////
		// Free
		if (cachedTransform.position.y < SpaceManager.Instance.m_BottomLimit.position.y)
		{
			Free();
		}

		/////////////////
		// Scale pulse
		float iElapsed = Time.time - m_ScaleAnimStartTime;

		// Example: 1 s into an up phase gives factor 0.5, size 0.9 and scale 0.27.
		if (iElapsed < c_ScaleAnimDuration)
		{
			float iFactor = iElapsed / c_ScaleAnimDuration;

			if (m_IsUpAnim)
				m_SizeFactor = Mathf.Lerp(0.8f, 1.0f, iFactor);
			else m_SizeFactor = Mathf.Lerp(1.0f, 0.8f, iFactor);

			m_SpriteTransform.localScale = m_BaseSize * m_SizeFactor;
		}
		else
		{
			// At the end of a phase the scale is left as it was for this frame; the next frame
			// starts the opposite phase from its first value.
			m_IsUpAnim = !m_IsUpAnim;
			m_ScaleAnimStartTime = Time.time;
		}
	}

	public override void OnPlayerTouched(Player _Player)
	{
        GameObject _GO = SingletonMB<PoolManager>.Instance.GetInstance("GemEffectPool");
        _GO.transform.position = transform.position;

        GameManager.Instance.AddCurrency(1);

        Free();

        ProgressionManager.Instance.IncrementChallenge("CollectGem", 1);
        ProgressionManager.Instance.IncrementChallenge("CollectGemOneRun", 1);
        ProgressionManager.Instance.IncrementAchievement("CollectGems", 1);

        SoundManager.Instance.PlaySingle(m_Sound, true);
	}

    /// <summary>
    /// Gems ignore followers, overriding the base hook with the same empty body.
    /// </summary>
    public override void OnFollowerTouched(Follower _Follower)
    {
    }

	private void Free()
	{
		// The spawner reference is cleared after notifying, so a second Free before the next Init
		// reaches the pool but does not notify the spawner again.
		if (m_Spawner != null)
		{
			m_Spawner.OnGemPooled(this);
		}

		m_Spawner = null;

		SingletonMB<PoolManager>.Instance.FreeInstance("GemPool", gameObject);
	}
}
