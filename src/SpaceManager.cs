/*
 * Finds the leftmost and rightmost x among the square spawn points once, in Awake. Obstacle
 * spawners read minX and maxX as the edges of their sweep.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Handles user input, and space positions.
/// </summary>
public class SpaceManager : SingletonMB<SpaceManager>
{
    public Transform m_BottomLimit = null;
    public List<Transform> m_FollowerSpawnPoints = null;
    public List<Transform> m_SquareSpawnPoints = null;

    public float minX { get; private set; }
    public float maxX { get; private set; }

    void Awake()
    {
        float min = 0f;
        float max = 0f;

        if(m_SquareSpawnPoints == null || m_SquareSpawnPoints.Count == 0)
        {
            // With no points, minX and maxX stay at 0.
            return;
        }

        min = m_SquareSpawnPoints[0].position.x;
        max = m_SquareSpawnPoints[0].position.x;

        // The result does not depend on list order: points at 1, -2 and 2 give minX -2 and maxX 2.
        for (int i = 1; i < m_SquareSpawnPoints.Count; i++)
        {
            float x = m_SquareSpawnPoints[i].position.x;

            min = Mathf.Min(x, min);
            max = Mathf.Max(x, max);
        }

        minX = min;
        maxX = max;
    }
}
