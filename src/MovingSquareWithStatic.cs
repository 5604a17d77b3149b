/*
 * Puts a fixed square on an outermost spawn point, on a randomly chosen side, and a moving square
 * one spawn gap inward that sweeps to the opposite edge. m_Squares[0] moves and m_Squares[1] stays
 * still because its limits are equal in the inherited MoveSquare. Collider shapes are set per
 * square instead of through SetColliderSize.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Moves two squares simultaneously, one will stop in one side of the screen, and the other will move to the opposite side.
/// </summary>
[CreateAssetMenu(fileName = "MovingSquareWithStaticSpawner.asset", menuName = "Obstacle Spawner/Moving Square Controller With Static Spawner")]
public class MovingSquareWithStatic : MovingSquare
{
    protected override void OnSpawned()
    {
        SpaceManager spaceManager = SpaceManager.Instance;
        // The spawner is reused from its pool, so the moving square starts its lane again.
        m_Time = 0f;

        Transform square = m_Squares[0].cachedTransform;
        Transform staticSquare = m_Squares[1].cachedTransform;

        float distanceBetweenPoints = spaceManager.m_SquareSpawnPoints[1].position.x - spaceManager.m_SquareSpawnPoints[0].position.x;
        List<Transform> squareSpawnPoints = SpaceManager.Instance.m_SquareSpawnPoints;

        // Integer Random.Range excludes its upper bound, so this is an even pick between the left
        // and right side.
        bool inverted = Random.Range(0, 2) != 0;

        if (!inverted)
        {
            float x = squareSpawnPoints[0].position.x;

            m_Limits[0] = new Vector2(x + distanceBetweenPoints, spaceManager.maxX);
            // Equal start and end give zero distance, so the inherited update never moves this
            // square.
            m_Limits[1] = new Vector2(x, x);

            // Both positions take y and z from the moving square; only x differs.
            Vector3 pos = square.position;
            pos.x = x;
            staticSquare.position = pos;

            pos.x += distanceBetweenPoints;
            square.position = pos;
        }
        else
        {
            float x = squareSpawnPoints[squareSpawnPoints.Count - 1].position.x;

            m_Limits[0] = new Vector2(x - distanceBetweenPoints, spaceManager.minX);
            m_Limits[1] = new Vector2(x, x);

            Vector3 pos = square.position;
            pos.x = x;
            staticSquare.position = pos;

            pos.x -= distanceBetweenPoints;
            square.position = pos;
        }

        Vector2 size = default(Vector2);
        // The static square gets a square collider at the static size. The moving one keeps that
        // width but takes the moving height and a vertical offset.
        size.x = size.y = GameManager.Instance.m_StaticSquareColliderSize;
        m_Squares[1].boxCollider.size = size;

        size.y = GameManager.Instance.m_MovingSquareColliderSize;
        m_Squares[0].boxCollider.size = size;

        Vector2 offset = default(Vector2);
        offset.x = 0f;
        offset.y = GameManager.Instance.m_MovingSquareColliderOffset;
        m_Squares[0].boxCollider.offset = offset;
    }
}
