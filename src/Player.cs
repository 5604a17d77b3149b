/*
 * Drives the player ball as a singleton. Each frame it climbs at a fixed upward speed while its x
 * eases toward a target set by horizontal touch drag, clamped to the game manager's x limits. Game
 * mode changes from GameManager lock or unlock input, recentre the ball and switch between the
 * onion and blood visuals. A Follower collision calls Kill, which launches the ball, switches to
 * DEAD and reports the death back after a delay. ApplySkin swaps the material, mesh and
 * attachments and builds trail ramp textures, caching them by name for ordinary skins.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


#pragma warning disable 0414
public class Player : SingletonMB<Player>
{
	/// <summary>
	/// Static, so it is shared by every instance; only Kill checks it.
	/// </summary>
	internal static bool isInvincible = false;

	/// <summary>
	/// Start only checks whether this PlayerPrefs key exists; the saved skin name itself is read
	/// through SaveManager.
	/// </summary>
	private const string c_SkinSave = "CurrentSkin";

	private const float c_BlinkDuration = 4f;

	public float m_LerpForce = 5f;
	/// <summary>
	/// Scales the world-space drag: a factor of 1.5 moves the target 1.5 units for each unit of
	/// finger travel.
	/// </summary>
	public float m_DistanceFactor = 1;
	public GameObject m_Onion;
	public GameObject m_OnionBlood;
	public Renderer m_BallRenderer;
	public TrailRenderer m_TrailRenderer;
	public ParticleSystem m_ParticleDeath;
	public AnimationCurve m_BlinkCurve;
	public AudioClip m_WastedClip;

	private float m_YSpeed = 2;
	/// <summary>
	/// Target x the ball eases toward; set by touch drag and reset to 0 on entering HIGHSCORES or
	/// SAVEME.
	/// </summary>
	private float m_DestX;
    private Transform m_Transform;
    private Camera m_MainCamera;

    private Vector3 m_PositionBuffer;
    private Rigidbody2D m_RigidBody;
    private Vector3 m_DeathDirection;
	private float m_TickTimer;
    private bool m_IsTouching;
    private Transform m_TrailTransform;
    private float m_BasePlayerX;
    /// <summary>
    /// Drag origin in screen space; while touching, Update sets its x to the previous frame's
    /// touch, so each frame adds only that frame's movement to the target.
    /// </summary>
    private Vector3 m_BaseClickedPosition;
	private Vector3 m_CurrentClickedPosition;
    private Quaternion m_Forward;
    /// <summary>
    /// When true, touch input and the per-second tick stop, but the ball keeps climbing and easing
    /// in Update.
    /// </summary>
    private bool m_Locked;
    private bool m_IsDead;



    private Material m_Material;
    private Mesh m_Mesh;
    private Rotator m_Rotator;
    private MeshFilter m_MeshFilter;

    private SkinData m_CurrentSkin;
    private Texture2D m_TrailRamp;

    /// <summary>
    /// Trail ramps keyed by skin name, used only for non-Secret skins; Secret skins build a new
    /// ramp each time they are applied.
    /// </summary>
    private Dictionary<string, Texture2D> m_SkinTextures;

    public string selectedSkin
    {
        get { return SingletonMB<SaveManager>.Instance.GetSelectedSkin(); }
        set { SingletonMB<SaveManager>.Instance.SaveSelectedSkin(value); }
    }

    private void Awake()
    {
        m_MainCamera = Camera.main;
        m_Transform = transform;

        m_YSpeed = 2;
		m_PositionBuffer = m_Transform.position;
		m_IsTouching = false;
		// With multi-touch off, GetTouch(0) is the one finger that steers.
		Input.multiTouchEnabled = false;
		m_BasePlayerX = 0;
		m_BaseClickedPosition = Vector3.zero;
        m_CurrentClickedPosition = Vector3.zero;
        m_Forward = m_Transform.rotation;
        m_Locked = true;
        m_TrailTransform = m_TrailRenderer.transform;
        m_RigidBody = GetComponent<Rigidbody2D>();
        m_SkinTextures = new Dictionary<string, Texture2D>();

        // Works on a copy of the shared material, so texture changes in ApplySkin affect only this
        // ball and not other renderers using the asset.
        m_Material = new Material(m_BallRenderer.sharedMaterial);
        m_BallRenderer.material = m_Material;
        m_MeshFilter = m_BallRenderer.GetComponent<MeshFilter>();
        // Keeps the default mesh so ApplySkin can restore it after a Secret skin replaced it.
        m_Mesh = m_MeshFilter.mesh;
        m_Rotator = m_BallRenderer.GetComponent<Rotator>();
        


        SingletonMB<GameManager>.Instance.onGameModeChanged += OnGameModeChanged;
	}

    private void Start()
    {
        if(!PlayerPrefs.HasKey(c_SkinSave))
        {
            // With no saved key the default skin is applied, and ApplySkin then saves its name as
            // the selection.
            ApplySkin(SingletonMB<SkinManager>.Instance.GetSkinData("WhiteBasic"));
        }
        else
        {
            ApplySkin(SingletonMB<SkinManager>.Instance.GetSkinData(selectedSkin));
        }
        

    }

    private void OnDestroy()
    {
        if(SingletonMB<GameManager>.Instance != null)
        {
            SingletonMB<GameManager>.Instance.onGameModeChanged -= OnGameModeChanged;
        }
    }

    public void ApplySkin(SkinData _Data)
    {
        // The name is saved before the equality check, so reapplying the current skin still stores
        // the selection.
        selectedSkin = _Data.Name;

        if(_Data == m_CurrentSkin)
        {
            return;
        }

        m_BallRenderer.transform.localEulerAngles = new Vector3(0, 90, 90);

        // GetComponentsInChildren includes the ball's own transform, hence the skip; every other
        // child is destroyed, removing any attachments from a previous Secret skin.
        var transforms = m_BallRenderer.transform.GetComponentsInChildren<Transform>();

        for(int i = 0; i < transforms.Length; i++)
        {
            if(transforms[i] != m_BallRenderer.transform)
                Destroy(transforms[i].gameObject);
        }


        // Secret skins read a LegendarySkin block; a null material or mesh falls back to the
        // ball's own material copy or default mesh.
        if(_Data.Rarity == SkinRarity.Secret)
        {
            if(_Data.LegendarySkin.Material != null)
            {
                m_BallRenderer.material = _Data.LegendarySkin.Material;
            }
            else
            {
                m_Material.mainTexture = _Data.Texture;
                m_BallRenderer.material = m_Material;
            }
            


            m_MeshFilter.mesh = _Data.LegendarySkin.Mesh == null ? m_Mesh : _Data.LegendarySkin.Mesh;
            m_Rotator.enabled = _Data.LegendarySkin.Rotate;

            if (_Data.LegendarySkin.Attach1 != null)
            {
                var attach = Instantiate(_Data.LegendarySkin.Attach1, m_BallRenderer.transform);
                attach.transform.localPosition = Vector3.zero;
            }
            if (_Data.LegendarySkin.Attach2 != null)
            {
                var attach = Instantiate(_Data.LegendarySkin.Attach2, m_BallRenderer.transform);
                attach.transform.localPosition = Vector3.zero;
            }


            m_TrailRenderer.enabled = _Data.LegendarySkin.UseTrail;

            if (_Data.LegendarySkin.UseTrail)
            {
                // Builds a 256x2 ramp by sampling the trail gradient; point filtering keeps the
                // samples from blending.
                // The ramp made for an earlier trail skin is destroyed first.
                if (m_TrailRamp != null)
                    Destroy(m_TrailRamp);
                Texture2D texture = m_TrailRamp = new Texture2D(256, 2, TextureFormat.ARGB32, false, false)
                {
                    filterMode = FilterMode.Point
                };

                // Each of the 256 columns samples the gradient at i/256, so the sample position
                // runs from 0 to 255/256 and never reaches exactly 1.
                for (int i = 0; i < 256; i++)
                {
                    Color color = _Data.TrailColor.Evaluate(i / 256f);

                    for (int j = 0; j < 2; j++)
                    {
                        texture.SetPixel(i, j, color);
                    }
                }

                texture.Apply();

                m_TrailRenderer.material.SetTexture("_Ramp", texture);
            }
        }
        else
        {
            m_BallRenderer.material = m_Material;
            m_Material.mainTexture = _Data.Texture;
            m_TrailRenderer.enabled = true;
            m_MeshFilter.mesh = m_Mesh;
            m_Rotator.enabled = true;

            // Ordinary skins build their ramp once per name and reuse it for as long as this
            // Player lives.
            if (m_SkinTextures.ContainsKey(_Data.Name))
            {
                m_TrailRenderer.material.SetTexture("_Ramp", m_SkinTextures[_Data.Name]);
            }
            else
            {

                var texture = new Texture2D(256, 2, TextureFormat.ARGB32, false, false)
                {
                    filterMode = FilterMode.Point
                };

                for (int i = 0; i < 256; i++)
                {
                    Color color = _Data.TrailColor.Evaluate(i / 256f);

                    for (int j = 0; j < 2; j++)
                    {
                        texture.SetPixel(i, j, color);
                    }
                }

                texture.Apply();

                m_TrailRenderer.material.SetTexture("_Ramp", texture);
                m_SkinTextures.Add(_Data.Name, texture);
            }
        }
        
        // For every skin, the death particles take the trail gradient; particle modules are handle
        // structs, so assigning to this copy changes the system.
        var colorOverLifetime = m_ParticleDeath.colorOverLifetime;
        colorOverLifetime.color = _Data.TrailColor;

        m_CurrentSkin = _Data;
    }

    private void OnGameModeChanged(GameMode _GameMode)
    {
        // The onion shows in every mode except HIGHSCORES, SAVEME and DEAD, so MENU and GAME show
        // it.
        bool onion = _GameMode != GameMode.HIGHSCORES && _GameMode != GameMode.SAVEME && _GameMode != GameMode.DEAD;

        // Only HIGHSCORES and SAVEME recentre the ball on x; DEAD leaves the position as it is.
        if(!onion && _GameMode != GameMode.DEAD)
        {
            m_DestX = 0;
            m_Transform.position = new Vector3(0, m_Transform.position.y, 0);
        }
        
        if(_GameMode != GameMode.DEAD)
        {
            // Clearing the flag lets Update move the ball again.
            m_IsDead = false;
        }

        m_IsTouching = false;
        m_Onion.SetActive(onion);
        m_OnionBlood.SetActive(!onion);
        m_TrailTransform.gameObject.SetActive(onion);

        // Modes not listed here, including DEAD, leave m_Locked unchanged.
        if (_GameMode == GameMode.MENU || _GameMode == GameMode.HIGHSCORES || _GameMode == GameMode.SAVEME)
        {
            m_Locked = true;
        }
        else if (_GameMode == GameMode.GAME)
        {
            m_Locked = false;
        }
    }

	void Update ()
    {
        if(m_IsDead)
            return;

		if(!m_Locked)
        {
            // Subtracting one second keeps the leftover time, and at most one tick fires per
            // frame, even after a long frame.
            m_TickTimer += Time.deltaTime;
            if (m_TickTimer >= 1)
            {
                SecondTicked();
                m_TickTimer -= 1;
            }


            if (Input.touchCount > 0)
            {
                if (m_IsTouching)
                {
                    m_BaseClickedPosition.x = m_CurrentClickedPosition.x;
                    m_BasePlayerX = m_DestX;
                    m_CurrentClickedPosition = Input.GetTouch(0).position;

                    // A negative base x is replaced by the current touch, giving a zero delta for
                    // that frame.
                    if (m_BaseClickedPosition.x < 0)
                    {
                        m_BaseClickedPosition = m_CurrentClickedPosition;
                    }

                    Vector3 cur = m_MainCamera.ScreenToWorldPoint(m_CurrentClickedPosition);
                    Vector3 bas = m_MainCamera.ScreenToWorldPoint(m_BaseClickedPosition);

                    float deltaX = cur.x - bas.x;

                    // Target 1 with the previous touch at world x 0.2, the current touch at 0.5
                    // and factor 1 gives 1.3, which is then clamped to plus or minus m_XLimits.
                    m_DestX = Mathf.Clamp(m_BasePlayerX + deltaX * m_DistanceFactor, -SingletonMB<GameManager>.Instance.m_XLimits, SingletonMB<GameManager>.Instance.m_XLimits);
                }
                else
                {
                    // The first touching frame only records the origin and the ball's x; movement
                    // starts on the next frame.
                    m_BaseClickedPosition = Input.GetTouch(0).position;
                    m_CurrentClickedPosition = Input.GetTouch(0).position;
                    m_BasePlayerX = m_Transform.position.x;
                    m_IsTouching = true;
                }
            }
            else
            {
                m_IsTouching = false;
            }
        }
        
		var curX = m_Transform.position.x;
        // A fixed 0.4 of the remaining gap is closed each frame, so the rate of approach depends
        // on frame rate.
        var lerpedX = Mathf.Lerp(curX, m_DestX, 0.4f);
        m_PositionBuffer.Set(0, m_YSpeed, 0);
		// Climbs m_YSpeed units per second, then the next lines overwrite x with the eased value.
		m_Transform.position = m_Transform.position + m_PositionBuffer * Time.deltaTime;
		m_PositionBuffer.Set(lerpedX, m_Transform.position.y, m_Transform.position.z);
		m_Transform.position = m_PositionBuffer;
        // The trail moves halfway toward the ball each frame, so it lags behind.
        m_TrailTransform.position = Vector3.Lerp(m_TrailTransform.position, m_PositionBuffer, 0.5f);

        // Stored every frame for Kill to use as the launch velocity: this frame's sideways step
        // and twice this frame's climb.
        m_DeathDirection = new Vector3(lerpedX - curX, m_YSpeed * Time.deltaTime * 2, 0);
        // Tilts by 100 degrees per unit of sideways step, then eases 10% per frame back toward the
        // rotation captured in Awake.
        m_Transform.RotateAround(m_Transform.position, -Vector3.forward, (lerpedX - curX) * 100);
        m_Transform.rotation = Quaternion.Lerp(m_Transform.rotation, m_Forward, 0.1f);
    }

    public void Kill()
    {
        // Guards against a second collision in the same run starting the death sequence again.
        // The invincibility cheat keeps the ball alive.
        if(m_IsDead || isInvincible)
            return;

        m_TickTimer = 0;

        // The sideways launch is capped at plus or minus 0.4, so an x of 0.9 becomes 0.4.
        m_DeathDirection = new Vector3(Mathf.Clamp( m_DeathDirection.x, -0.4f, 0.4f), m_DeathDirection.y, m_DeathDirection.z);
        m_RigidBody.velocity = m_DeathDirection;
        m_IsDead = true;

        SingletonMB<GameManager>.Instance.ChangeMode(GameMode.DEAD);

        // The coroutine plays the sound, takes a screenshot after 1.05 s and notifies GameManager
        // after a further 0.45 s, about 1.5 s in all.
        StartCoroutine(WaitToFinish());
    }

    private IEnumerator WaitToFinish()
    {
        SingletonMB<SoundManager>.Instance.PlaySingle(m_WastedClip, true);

        yield return new WaitForSeconds(1.05f);

        SingletonMB<ViralityManager>.Instance.TakeScreenshot();

        yield return new WaitForSeconds(0.45000002f);

        SingletonMB<GameManager>.Instance.OnPlayerKilled();
    }



    private void OnCollisionEnter2D(Collision2D collision)
	{
        if (collision.transform.CompareTag("Follower"))
        {
            Kill();
        }
    }

    private void OnTriggerEnter2D(Collider2D collider)
    {
        if(collider.CompareTag("Obstacle"))
        {
            // Expects every Obstacle-tagged collider to carry an Obstacle component; the obstacle
            // decides what touching it does.
            var obstacle = collider.GetComponent<Obstacle>();
            
            obstacle.OnPlayerTouched(this);
        }
    }

    private void SecondTicked()
    {
        // Called from Update once per unlocked second of play.
        SingletonMB<ProgressionManager>.Instance.IncrementAchievement("Run", 1);
    }

    
}
#pragma warning restore 0414
