using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Spawns obstacles when the game has started.
/// </summary>
[CreateAssetMenu(fileName = "ObstacleSpawner.asset", menuName = "Obstacle Spawner/Square Spawner")]
public class ObstacleSpawner : ScriptableObject
{
    /// <summary>
    /// Gets a value indicating if we can spawn gem with this spawner.
    /// </summary>
    public bool canSpawnGem { get { return m_SpawnGemIfAvailable; } }

    /// <summary>
    /// Spawners are assets cloned and pooled at runtime through GetInstance and PoolSpawner, and
    /// per-run state lives in each clone.
    /// </summary>
    [Tooltip("Chance of spawn (higher is better chance of appearing)")]
    [SerializeField]
    protected int m_Weight;
    [SerializeField]
    protected int m_SquareCount = 0;
    [SerializeField]
    protected bool m_SpawnGemIfAvailable = true;

    [SerializeField]
    [Tooltip("Values that will necessarily be in the block set (if superior to the block count, only the first values will be taken).")]
    protected int[] m_OverridingValues;

    protected Square[] m_Squares;
    protected Gem m_Gem;

    private int m_PooledSquareCount = 0;
    /// <summary>
    /// Per-instance buffer of free spawn point indices, kept between spawns to avoid allocating.
    /// </summary>
    private List<int> m_IndicesBuffer;

    public int prefabId { get; private set; }

    public int GetWeightAtScore(int score)
    {
        return m_Weight;
    }

    /// <summary>
    /// Each square takes a distinct spawn point, and the gem takes one of those left. m_SquareCount
    /// must not exceed the spawn point count, and must be at least one fewer when a gem spawns.
    /// </summary>
    public void Spawn()
    {
        List<Transform> spawnPoints = SpaceManager.Instance.m_SquareSpawnPoints;

        // Create the indices buffer if needed
        if (m_IndicesBuffer == null)
        {
            m_IndicesBuffer = new List<int>(spawnPoints.Count);
        }

        m_IndicesBuffer.Clear();
        m_PooledSquareCount = 0;

        // Fill the buffer with every spawn point index
        for(int i = 0; i < spawnPoints.Count; i++)
        {
            m_IndicesBuffer.Add(i);
        }

        // Create the array of squares if it is not done already
        if (m_Squares == null)
        {
            // Sized from m_SquareCount and kept until pooling sets it back to null.
            m_Squares = new Square[m_SquareCount];
        }

        // Setup squares
        for (int i = 0; i < m_SquareCount; i++)
        {
            int indexInList = Random.Range(0, m_IndicesBuffer.Count);
            int index = m_IndicesBuffer[indexInList];

            // Overriding values go to the first squares in order; the rest pass -1 so the square
            // uses its index instead.
            if (m_OverridingValues.Length > i)
            {
                m_Squares[i] = PopSquare(spawnPoints[index].position, i, m_OverridingValues[i]);
            }
            else
            {
                m_Squares[i] = PopSquare(spawnPoints[index].position, i);
            }

            // Remove the index used from the indices buffer
            m_IndicesBuffer.RemoveAt(indexInList);
        }

        // Gem spawn if available
        if (m_SpawnGemIfAvailable && GameManager.Instance.gemNeeded)
        {
            int indexInList = Random.Range(0, m_IndicesBuffer.Count);
            int index = m_IndicesBuffer[indexInList];

            m_Gem = PopGem(spawnPoints[index].position);
        }

        OnSpawned();
    }

    public bool Update()
    {
        // Keeps updating until every square is pooled and the gem is gone. Then the spawner
        // returns itself to the pool and reports false.
        if (m_PooledSquareCount < m_Squares.Length || m_Gem != null)
        {
            OnUpdate();
            return true;
        }

        PoolSpawner(this);
        return false;
    }

    /// <summary>
    /// Clears the square's slot so movement skips it. An index out of range, or a spawner whose
    /// array is already null, is ignored.
    /// </summary>
    public void OnSquarePooled(Square square, int index)
    {
        if(m_Squares != null && index < m_Squares.Length)
        {
            m_Squares[index] = null;
            m_PooledSquareCount++;
        }
    }

    public void OnGemPooled(Gem gem)
    {
        // Clears only when the pooled gem is this spawner's current one.
        if(gem == m_Gem)
        {
            m_Gem = null;
        }
    }

    /// <summary>
    /// Automatically initialize the square mesh and collider using the given value, or use the current index if value is negative.
    /// </summary>
    /// <param name="_Index">The index of the value to use.</param>
    /// <param name="_Value">If this value is positive, it will be the one used.</param>
    private Square PopSquare(Vector3 _Position, int _Index, int _Value = -1)
    {
        // The position is set before Init, so Init sees the spawn point.
        GameObject squareObject = PoolManager.Instance.GetInstance("SquarePool");
        Square square = squareObject.GetComponent<Square>();
        square.cachedTransform.position = _Position;
        square.Init(this, _Value, _Index);

        return square;
    }

    private Gem PopGem(Vector3 _Position)
    {
        GameObject gemObject = PoolManager.Instance.GetInstance("GemPool");
        Gem gem = gemObject.GetComponent<Gem>();
        gem.Init(this);

        gem.cachedTransform.position = _Position;

        return gem;
    }

    protected void SetColliderSize(Vector2 size, Vector2 offset)
    {
        // Every slot must be non-null, which holds right after spawning while all squares are
        // live.
        foreach (Square square in m_Squares)
        {
            square.boxCollider.size = size;
            square.boxCollider.offset = offset;
        }
    }

    /// <summary>
    /// Called when the spawner is spawned.
    /// </summary>
    protected virtual void OnSpawned()
    {
        // By default every square gets a centred collider at the static size.
        Vector2 colliderSize;
        colliderSize.y = colliderSize.x = GameManager.Instance.m_StaticSquareColliderSize;
        Vector2 colliderOffset = Vector2.zero;
        SetColliderSize(colliderSize, colliderOffset);
    }

    /// <summary>
    /// Called by the game manager when the obstacle can update (between start and game over).
    /// </summary>
    protected virtual void OnUpdate() { }

    /// <summary>
    /// Called when the spawner is pooled again.
    /// </summary>
    protected virtual void OnPooled() { }

    /// <summary>
    /// Keyed by the source asset's instance id, so each spawner asset has its own stack of reusable
    /// clones.
    /// </summary>
    private static Dictionary<int, Stack<ObstacleSpawner>> s_Pool = new Dictionary<int, Stack<ObstacleSpawner>>();

    public static ObstacleSpawner GetInstance(ObstacleSpawner original)
    {
        int prefabId = original.GetInstanceID();

        if (s_Pool.ContainsKey(prefabId))
        {
            int count = s_Pool[prefabId].Count;

            if (count > 0)
            {
                return s_Pool[prefabId].Pop();
            }
        }

        // The clone stores the source's id, so pooling returns it to the source's stack rather
        // than one keyed by its own id.
        ObstacleSpawner instance = Instantiate(original);
        instance.prefabId = original.GetInstanceID();
        return instance;
    }

    public static void PoolSpawner(ObstacleSpawner spawner)
    {
        int id = spawner.prefabId;
        Stack<ObstacleSpawner> poolStack;

        if (!s_Pool.ContainsKey(id))
        {
            poolStack = new Stack<ObstacleSpawner>(8);
            s_Pool.Add(id, poolStack);
        }
        else
        {
            poolStack = s_Pool[id];
        }

        poolStack.Push(spawner);

        // Cleared so the next Spawn builds a fresh array and no stale gem keeps Update running.
        spawner.m_Squares = null;
        spawner.m_Gem = null;
        spawner.OnPooled();
    }
}
