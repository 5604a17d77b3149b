/*
 * Moves a RectTransform back and forth along x between m_MinMaxX.x and m_MinMaxX.y, shaped by an
 * animation curve over m_AnimDuration seconds. It uses unscaled time, so it keeps moving while the
 * time scale is zero. Each enable restarts the cycle, going from min to max.
 */
using UnityEngine;

public class HandSlider : MonoBehaviour
{
    public float m_AnimDuration;
    public AnimationCurve m_AnimCurve;
    public Vector2 m_MinMaxX;

    RectTransform m_Transform;
    float m_AnimStartTime;
    bool m_AnimDirection;
    Vector3 m_PosBuffer;

    void OnEnable()
    {
        m_Transform = m_Transform != null ? m_Transform : GetComponent<RectTransform>();
        m_AnimStartTime = Time.unscaledTime;
        m_AnimDirection = true;
        m_PosBuffer = Vector3.zero;
    }

    void Update()
    {
        // On the frame the elapsed time reaches the duration, the hand does not move; the clock
        // restarts and the direction flips. Each leg therefore ends at the curve value of its last
        // frame before the duration.
        float time = Time.unscaledTime - m_AnimStartTime;
        if (time < m_AnimDuration)
        {
            m_PosBuffer = m_Transform.anchoredPosition;
            float t = time / m_AnimDuration;
            if (m_AnimDirection)
            {
                m_PosBuffer.x = Mathf.Lerp(m_MinMaxX.x, m_MinMaxX.y, m_AnimCurve.Evaluate(t));
            }
            else
            {
                m_PosBuffer.x = Mathf.Lerp(m_MinMaxX.y, m_MinMaxX.x, m_AnimCurve.Evaluate(t));
            }
            m_Transform.anchoredPosition = m_PosBuffer;
        }
        else
        {
            m_AnimStartTime = Time.unscaledTime;
            m_AnimDirection = !m_AnimDirection;
        }
    }
}
