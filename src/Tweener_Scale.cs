/*
 * Scales this object from m_From toward m_To over m_Duration seconds, once or back and forth. Play
 * restarts the clock at m_From, Update advances it and sets the scale each frame, and Stop returns
 * to m_From.
 */
using UnityEngine;

public class Tweener_Scale : MonoBehaviour
{
    // m_From is also the rest scale that Stop puts back.
    public Vector3 m_From = Vector3.one;
    public Vector3 m_To = Vector3.one * 1.1f;
    public float m_Duration = 0.5f;
    // A looping tween goes to m_To and back each period.
    public bool m_Loop;
    public bool m_PlayOnStart;

    private float m_Time;
    private bool m_Playing;

    void Start()
    {
        if (m_PlayOnStart)
        {
            Play();
        }
    }

    public void Play()
    {
        m_Time = 0f;
        m_Playing = true;
        transform.localScale = m_From;
    }

    public void Stop()
    {
        m_Playing = false;
        transform.localScale = m_From;
    }

    void Update()
    {
        if (!m_Playing)
        {
            return;
        }
        m_Time += Time.deltaTime;
        float t = m_Time / m_Duration;
        if (m_Loop)
        {
            // With m_Duration 0.5, at 0.25 s the scale reaches m_To, and at 0.5 s it is back at
            // m_From.
            t = Mathf.PingPong(2f * t, 1f);
        }
        else if (t >= 1f)
        {
            // Lerp clamps t at 1, so this last frame lands exactly on m_To.
            m_Playing = false;
        }
        transform.localScale = Vector3.Lerp(m_From, m_To, t);
    }
}
