/*
 * Describes one obstacle-spawning phase that callers pick by score and then step once per spawn
 * turn. TryPick checks the score range and a chance out of ten, then sets a random number of
 * active turns. While active, MoveNext returns a weighted-random spawner each turn. After the last
 * active turn it returns null for cooldownTurns turns, then reports Inactive. The weight buffer is
 * sized from spawners when Unity deserializes the object, so spawners must come from serialized
 * data before Spawn runs.
 */
#define PROGRESSION

using System;
using UnityEngine;
using Random = UnityEngine.Random;

[Serializable]
public class Phase : ISerializationCallbackReceiver
{
    public enum State
    {
        Inactive,
        Active,
        CoolingDown
    }

    [Tooltip("The minimum score the player should have to be in this phase.")]
    public int minScore;
    [Tooltip("The maximum score the player should have to be in this phase. (Set to -1 if there should not be a maximum)")]
    public int maxScore;
    [Tooltip("Chance on 10 to pick this phase."), Range(1, 10)]
    public int chance;
    [Tooltip("Minimal number of spawn times this phase is active for.")]
    public int minTurns;
    [Tooltip("Maximal number of spawn times this phase is active for.")]
    public int maxTurns;
    [Tooltip("Cooldown turns before picking the next phase.")]
    public int cooldownTurns;
    [Tooltip("Possible spawner types during this phase.")]
    public ObstacleSpawner[] spawners;

    /// <summary>
    /// Scratch buffer refilled on every Spawn with one weight per spawner; it is only allocated in
    /// OnAfterDeserialize.
    /// </summary>
    private float[] m_SquareSpawnWeights;

    private int m_TurnCounter;
    private State m_State;
    
    /// <summary>
    /// Reads the turn counter, not m_State, so it is also true while cooling down with turns left.
    /// </summary>
    public bool isActive
    {
        get { return m_TurnCounter > 0; }
    }

    public void OnBeforeSerialize()
    {
    }

    public void OnAfterDeserialize()
    {
        m_SquareSpawnWeights = new float[spawners.Length];
    }

    public bool TryPick(int score)
    {
        if (score < minScore || (maxScore >= 0 && score > maxScore))
        {
            return false;
        }

        // Random.Range(0, 10) yields 0 to 9, so chance 3 accepts 0, 1 and 2, a 30% pick, and
        // chance 10 always passes.
        bool result = Random.Range(0, 10) <= (chance - 1);

        if (result)
        {
            // The integer max is exclusive, hence the +1 so maxTurns itself can be drawn; a draw of
            // 0 still spawns once.
            m_TurnCounter = Random.Range(minTurns, maxTurns + 1);
            m_State = State.Active;
        }

        return result;
    }

    public State MoveNext(int score, out ObstacleSpawner spawner)
    {
        spawner = null;

        // Inactive returns at once with a null spawner; callers use the returned state to tell
        // when the phase has ended.
        switch (m_State)
        {
            case State.Active:
                spawner = Spawn(score);
                break;
            case State.CoolingDown:
                spawner = null;
                UpdateCoolDown();
                break;
            default:
                break;
        }

        return m_State;
    }

    private void UpdateCoolDown()
    {
        m_TurnCounter--;

        if (m_TurnCounter <= 0)
        {
            m_State = State.Inactive;
        }
    }

    private ObstacleSpawner Spawn(int score)
    {
        // With cooldownTurns 0 the state becomes CoolingDown with a zero counter, and the next
        // UpdateCoolDown ends it.
        m_TurnCounter--;

        if (m_TurnCounter <= 0)
        {
            // The turn that starts the cooldown still returns a spawner. With cooldownTurns 3, the
            // next three MoveNext calls return CoolingDown, CoolingDown, then Inactive.
            m_State = State.CoolingDown;
            m_TurnCounter = cooldownTurns;
        }

        float totalWeight = 0;

        for(int i = 0; i < spawners.Length; i++)
        {
            m_SquareSpawnWeights[i] = spawners[i].GetWeightAtScore(score);
            totalWeight += m_SquareSpawnWeights[i];
        }

        // Roulette selection: weights 1 and 3 give a total of 4, and a draw of 2.5 passes the
        // running sum 1, then stops at 4, picking the second spawner.
        float randomValue = Random.Range(0, totalWeight);
        float totalWeightCounter = 0;

        for (int i = 0; i < spawners.Length; i++)
        {
            totalWeightCounter += m_SquareSpawnWeights[i];

            if (randomValue <= totalWeightCounter)
            {
                return spawners[i];
            }
        }

        // Reached when no running sum reaches the draw, for example when spawners is empty.
        Debug.LogError("Could not pick a spawn rule");

        return null;
    }
}
