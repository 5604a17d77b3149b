/*
 * Moves one or two squares sideways, each back and forth between its own x limits, and with two
 * squares keeps a gem between them. OnSpawned fills m_Limits and places the second square and the
 * gem. OnUpdate advances the shared m_Time every frame, and MoveSquare turns that time into each x
 * position. Subclasses override only OnSpawned and reuse the limits array and the update.
 */
using UnityEngine;

/// <summary>
/// Moves two squares independently.
/// </summary>
[CreateAssetMenu(fileName = "MovingSquareSpawner.asset", menuName = "Obstacle Spawner/Moving Square Spawner")]
public class MovingSquare : ObstacleSpawner
{
    [SerializeField]
    private float m_Speed = 0;

    /// <summary>
    /// Shared clock for every mover of this spawner. It is protected so subclasses can reset it on
    /// spawn.
    /// </summary>
    protected float m_Time = 0f;
    private Vector2 m_GemLimits = default(Vector2);

    /// <summary>
    /// Holds one start and end pair per square, indexed like m_Squares, so the update loop supports
    /// at most two squares.
    /// </summary>
    protected Vector2[] m_Limits = new Vector2[2];

    protected override void OnSpawned()
    {
        SpaceManager spaceManager = SpaceManager.Instance;

        Transform square = m_Squares[0].cachedTransform;
        m_Limits[0] = new Vector2(spaceManager.minX, spaceManager.maxX);

        // Hack to set the time at the good position when the square just spawned
        m_Time = (square.position.x - spaceManager.minX) / (spaceManager.maxX - spaceManager.minX);

        if (m_Squares.Length > 1)
        {
            Transform otherSquare = m_Squares[1].cachedTransform;
            float distanceBetweenPoints = spaceManager.m_SquareSpawnPoints[1].position.x - spaceManager.m_SquareSpawnPoints[0].position.x;

            Vector3 pos = otherSquare.position;

            float baseX = square.position.x;

            // The second square sits two spawn gaps from the first, on the side toward world zero.
            // Each range is shortened by those two gaps so the squares keep their spacing. Example
            // with points -2..2 one apart and the first square at 1: the second goes to -1, the
            // limits become (0, 2) and (-2, 0), and the gem starts at 0 with range (-1, 1), so it
            // stays midway as all three sweep the same length in step.
            if (baseX > 0f)
            {
                pos.x = baseX - distanceBetweenPoints * 2;

                m_Limits[0] = new Vector2(spaceManager.minX + 2 * distanceBetweenPoints, spaceManager.maxX);
                m_Limits[1] = new Vector2(spaceManager.minX, spaceManager.maxX - 2 * distanceBetweenPoints);
            }
            else
            {
                pos.x = baseX + distanceBetweenPoints * 2;

                m_Limits[0] = new Vector2(spaceManager.minX, spaceManager.maxX - 2 * distanceBetweenPoints);
                m_Limits[1] = new Vector2(spaceManager.minX + 2 * distanceBetweenPoints, spaceManager.maxX);
            }

            otherSquare.position = pos;

            if (m_SpawnGemIfAvailable && m_Gem != null)
            {
                Transform gem = m_Gem.cachedTransform;

                m_GemLimits = new Vector2(spaceManager.minX + distanceBetweenPoints, spaceManager.maxX - distanceBetweenPoints);

                pos = gem.position;
                pos.x = (square.position.x + otherSquare.position.x) * 0.5f;
                gem.position = pos;
            }
        }

        SetColliderSize(
            new Vector2(GameManager.Instance.m_StaticSquareColliderSize, GameManager.Instance.m_MovingSquareColliderSize),
            new Vector2(0, GameManager.Instance.m_MovingSquareColliderOffset)
        );
    }

    protected override void OnUpdate()
    {
        m_Time += Time.deltaTime;

        for (int i = 0; i < m_Squares.Length; i++)
        {
            if (m_Squares[i] != null)
            {
                // Squares that have already been pooled are null and are skipped.
                MoveSquare(m_Squares[i].cachedTransform, m_Limits[i]);
            }
        }

        if (m_Gem != null)
        {
            MoveSquare(m_Gem.cachedTransform, m_GemLimits);
        }
    }

    private void MoveSquare(Transform transform, Vector2 limits)
    {
        Vector3 pos = transform.position;

        float distance = Mathf.Abs(limits.x - limits.y);

        // Equal limits, including the default (0, 0), give zero distance, so the transform is left
        // where it is.
        if (distance != 0f)
        {
            // PingPong bounces m_Time * m_Speed between 0 and the range length, and the division
            // turns that into a 0 to 1 fraction. Example with limits (0, 2), speed 1 and m_Time 3:
            // PingPong(3, 2) is 1, the fraction is 0.5, and x becomes 1.
            float time = Mathf.PingPong(m_Time * m_Speed, distance) / distance;

            pos.x = Mathf.LerpUnclamped(limits.x, limits.y, time);

            transform.position = pos;
        }
    }
}
