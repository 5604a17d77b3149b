/*
 * Moves an enemy that chases the player's transform and dies when it hits an obstacle. Update aims
 * it at the target and turns it toward the way it actually moved, and FixedUpdate turns that aim
 * into physics velocity. Touching an Obstacle-tagged collider hands control to that obstacle,
 * which may call Kill. Kill awards score, spawns blood and returns the object to FollowerPool.
 * Switching the game mode to DEAD also returns it to FollowerPool.
 */
using UnityEngine;

public class Follower : MonoBehaviour
{
	private const float m_CheckRadius = 0.17f;

    public AudioClip m_SprotchSound;
	
	public Color m_StartColorRange;
	public Color m_EndColorRange;

	private Transform m_Transform;
	private Transform m_Target;
	private Vector3 m_Direction;
	private Rigidbody2D m_Rigidbody2D;

	private Vector3 m_PosBuffer;
	private SpriteRenderer[] m_Renderers;

    Vector3 m_LastPosition;

    int m_LayerMask;

    /// <summary>
    /// Static, so all followers share these two values rather than each keeping its own.
    /// </summary>
    static bool s_SentDanger = false;
    /// <summary>
    /// Holds the smallest target-minus-follower height seen so far across all followers; the shown
    /// code only ever lowers it.
    /// </summary>
    static float s_MinDistance = float.MaxValue;

    int m_Iteration;

	void Awake()
	{
        m_Transform = transform;
		m_Target = GameManager.Instance.player;
		m_Rigidbody2D = GetComponent<Rigidbody2D>();

		m_PosBuffer = Vector3.zero;

        m_LastPosition = m_Transform.position;

        // Paired with the unsubscribe in OnDestroy, which checks for a null GameManager before
        // detaching.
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
        if (_GameMode == GameMode.DEAD)
        {
            SingletonMB<PoolManager>.Instance.FreeInstance("FollowerPool", gameObject);
        }
    }

	void Update()
	{
		// Only stored here; FixedUpdate reads it to set the velocity.
		m_Direction = (m_Target.position - m_Transform.position).normalized;

        // Heading comes from actual displacement since last frame, not from m_Direction, so pushes
        // from physics show in the facing; with no movement the vector is zero and the angle below
        // is 0.
        Vector3 iMoveDirection = (m_Transform.position - m_LastPosition).normalized;
        // Example: moving right (1,0,0) gives Cross(right, up) = (0,0,1), dotted with -forward =
        // -1, and Dot(right, up) = 0, so Atan2(-1, 0) = -90°, which rotates the sprite's up onto
        // the right.
        float angle = SignedAngle(iMoveDirection, Vector3.up, -Vector3.forward) * Mathf.Rad2Deg;
        Quaternion newRot = Quaternion.AngleAxis(angle, Vector3.forward);
        // Lerping 10% per frame smooths the turn instead of snapping.
        m_Transform.rotation = Quaternion.Lerp(m_Transform.rotation, newRot, .1f);
        m_LastPosition = m_Transform.position;

        float iDistance = m_Target.position.y - m_Transform.position.y;
        s_SentDanger = false;
        s_MinDistance = Mathf.Min(iDistance, s_MinDistance);
	}

	void FixedUpdate()
	{
        // Inside FixedUpdate, Time.deltaTime reports the fixed step, so speed scales with the
        // physics timestep.
        m_Rigidbody2D.velocity = m_Direction * GameManager.Instance.followerSpeed * Time.deltaTime * GameManager.Instance.m_IphoneXFollowerSpeedMultiplier;
    }

    /// <summary>
    /// Returns radians in (-π, π]: the cross product along _Normal gives the sine part and the dot
    /// product gives the cosine part.
    /// </summary>
    float SignedAngle(Vector3 _First, Vector3 _Second, Vector3 _Normal)
    {
        float iDot = Vector3.Dot(_Normal, Vector3.Cross(_First, _Second));
        float iAzimuthal = Vector3.Dot(_First, _Second);
        return Mathf.Atan2(iDot, iAzimuthal);
    }

	/// <summary>
	/// Score, sound and effect come first, then the follower goes back to its pool, and challenge
	/// progress is counted last.
	/// </summary>
	public void Kill()
	{
        GameManager.Instance.AddScore(1);

		SoundManager.Instance.PlaySingle(m_SprotchSound, false);

		GameObject iGO = SingletonMB<PoolManager>.Instance.GetInstance("BloodEffectPool");

		// The effect is placed at the follower's position, brought in front at z -0.5.
		m_PosBuffer.Set(m_Transform.position.x, m_Transform.position.y, -0.5f);

		iGO.transform.position = m_PosBuffer;

        SingletonMB<PoolManager>.Instance.FreeInstance("FollowerPool", gameObject);

        ProgressionManager.Instance.IncrementChallenge("KillEnemies", 1);
        ProgressionManager.Instance.IncrementChallenge("KillEnemiesOneRun", 1);
        ProgressionManager.Instance.IncrementAchievement("KillEnemies", 1);
    }

    void OnTriggerEnter2D(Collider2D _Collider)
    {
        // Assumes every Obstacle-tagged collider carries an Obstacle component, because
        // GetComponent's result is used without a null check.
        if (_Collider.CompareTag("Obstacle"))
        {
            Obstacle iObstacle = _Collider.GetComponent<Obstacle>();
            iObstacle.OnFollowerTouched(this);
        }
    }
}
