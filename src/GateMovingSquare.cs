/*
 * Pins the first square to the third spawn point and the second to the fourth. The inherited
 * update then sweeps them apart toward the outermost spawn points and back. Both squares get the
 * moving collider shape. This needs at least four spawn points and two squares.
 */
using UnityEngine;

/// <summary>
/// Moves two squares independently.
/// </summary>
[CreateAssetMenu(fileName = "GateMovingSquareSpawner.asset", menuName = "Obstacle Spawner/Gate Moving Square Spawner")]
public class GateMovingSquare : MovingSquare
{
    protected override void OnSpawned()
    {
        SpaceManager spaceManager = SpaceManager.Instance;
        
        Transform square = m_Squares[0].cachedTransform;
        float x = spaceManager.m_SquareSpawnPoints[2].position.x;

        // Limits run from the spawn x toward minX. Start may be greater than end because
        // MoveSquare measures the range with an absolute value.
        m_Limits[0] = new Vector2(x, spaceManager.minX);

        Vector3 pos = square.position;
        pos.x = x;
        square.position = pos;

        square = m_Squares[1].cachedTransform;
        x = spaceManager.m_SquareSpawnPoints[3].position.x;

        m_Limits[1] = new Vector2(x, spaceManager.maxX);

        pos = square.position;
        pos.x = x;
        square.position = pos;
        
        SetColliderSize(
            new Vector2(GameManager.Instance.m_StaticSquareColliderSize, GameManager.Instance.m_MovingSquareColliderSize),
            new Vector2(0, GameManager.Instance.m_MovingSquareColliderOffset)
        );
    }
}
