/*
 * A numbered block that kills the player on contact and loses one point per follower that hits it.
 * Init picks its value, randomly unless one is given, and colors it through RefreshColor. Each
 * follower hit lowers the value, kills that follower and updates text and color. At zero it spawns
 * an explosion, frees itself and counts progress. Free returns it to SquarePool and then tells the
 * spawner its index. Free also runs when it drops below the bottom limit or the game enters
 * HIGHSCORES or SAVEME mode.
 */
using UnityEngine;
using System.Collections.Generic;

public class Square : Obstacle
{
	public List<Color> m_Colors;
	public TextMesh m_CountText;
	public MeshRenderer m_Renderer;

	private Transform m_Transform;
	private BoxCollider2D m_Collider;

	private ObstacleSpawner m_Spawner;
	private Transform m_SpriteTransform;

	private int m_SquareValue;

    Material m_Material;
    int m_Index;

	//////////////////////////////////////////////////
	// Accessors
	//////////////////////////////////////////////////
	public Transform cachedTransform
	{
		get
		{
			return m_Transform ?? (m_Transform = transform);
		}
	}

	public BoxCollider2D boxCollider
	{
		get
		{
			// Caches the collider on first access.
			return m_Collider ?? (m_Collider = GetComponent<BoxCollider2D>());
		}
	}

	void Awake()
	{
		m_SpriteTransform = m_Renderer.transform;
		GameManager.Instance.onGameModeChanged += OnGameModeChanged;

        // Each square gets its own material copy, so recoloring one square leaves others that
        // share the original material unchanged.
        m_Material = new Material(m_Renderer.sharedMaterial);
        m_Renderer.material = m_Material;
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

	public void Init(ObstacleSpawner _Spawner, int _Value = -1, int _Index = -1)
	{
        m_Spawner = _Spawner;

		// -1 means "pick randomly": the ranges give 1 at 40%, 2 at 35%, 3 at 15%, and 4 and 5 at
		// 5% each.
		if (_Value == -1)
		{
			float iRatio = Random.Range(0.0f, 1.0f);
			if (iRatio < 0.4f) { m_SquareValue = 1; }
			else if (iRatio < 0.75f) { m_SquareValue = 2; }
			else if (iRatio < 0.9f) { m_SquareValue = 3; }
			else if (iRatio < 0.95f) { m_SquareValue = 4; }
			else { m_SquareValue = 5; }
		}
		else
		{
			m_SquareValue = _Value;
		}

		m_CountText.text = m_SquareValue.ToString();
        RefreshColor();

        // Stored so Free can report which slot the square occupied.
        m_Index = _Index;
	}

	// Update is called once per frame
	void Update()
	{
		// free
		if (cachedTransform.position.y < SpaceManager.Instance.m_BottomLimit.position.y)
		{
			Free();
		}
	}

	private void RefreshSquareCount()
	{
		m_CountText.text = m_SquareValue.ToString();
	}

	void RefreshColor()
	{
		// Values 1–5 use colors 0–4, 7 uses color 5, and 6 or anything above 7 uses color 6; zero
		// or below keeps the current color, so m_Colors needs seven entries.
		if (m_SquareValue <= 0)
			return;
		if (m_SquareValue <= 5)
			m_Material.color = m_Colors[m_SquareValue - 1];
		else if (m_SquareValue == 7)
			m_Material.color = m_Colors[5];
		else
			m_Material.color = m_Colors[6];
	}

	public override void OnPlayerTouched(Player _Player)
	{
		_Player.Kill();
	}

	public override void OnFollowerTouched(Follower _Follower)
	{
		// Example: a square showing 2 drops to 1 on the first hit and to 0 on the second, which
		// triggers the explosion.
		--m_SquareValue;
		_Follower.Kill();

		if (m_SquareValue == 0)
		{
            GameObject _GO = SingletonMB<PoolManager>.Instance.GetInstance("SquareExplosionPool");
            ParticleSystem _PS = _GO.GetComponent<ParticleSystem>();
            ParticleSystem.MainModule _Main = _PS.main;
            // The explosion always uses the first palette color, whatever the square's starting
            // value.
            _Main.startColor = m_Colors[0];
            _GO.transform.position = cachedTransform.position;

            Free();

            ProgressionManager.Instance.IncrementChallenge("DestroyBlock", 1);
            ProgressionManager.Instance.IncrementChallenge("DestroyBlockOneRun", 1);
            ProgressionManager.Instance.IncrementAchievement("DestroyBlocks", 1);
		}

		// Text and color still refresh after Free; at 0 the text reads "0" and RefreshColor leaves
		// the color unchanged.
		RefreshSquareCount();
		RefreshColor();
	}

	private void Free()
	{
		// Pooled first, then the spawner is notified with the stored index, and the reference is
		// cleared so a repeat Free does not notify again.
		SingletonMB<PoolManager>.Instance.FreeInstance("SquarePool", gameObject);

		if (m_Spawner != null)
		{
			m_Spawner.OnSquarePooled(this, m_Index);
		}

		m_Spawner = null;
	}
}
