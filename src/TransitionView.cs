/*
 * Fades a full-screen black image over time and then invokes an optional callback. FadeIn goes
 * from opaque to clear and FadeOut from clear to opaque, each run as a coroutine.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class TransitionView : SingletonMB<TransitionView>
{
    public Image m_Background;

    Color m_ColorBuffer;

    private void Awake()
    {
        m_ColorBuffer = Color.black;
    }

    public void FadeIn(float _Duration, Action _Callback)
    {
        StartCoroutine(Fade(true, _Duration, _Callback));
    }

    public void FadeOut(float _Duration, Action _Callback)
    {
        StartCoroutine(Fade(false, _Duration, _Callback));
    }

    IEnumerator Fade(bool _InOrOut, float _Duration, Action _Callback)
    {
        if (_InOrOut)
        {
            m_ColorBuffer.a = 1.0f;
        }
        else
        {
            m_ColorBuffer.a = 0.0f;
        }
        float iTime = 0.0f;

        while (iTime < 1.0f)
        {
            // Example: a 0.5 s fade at 0.016 s per frame advances 0.032 per frame, about 32
            // frames; a zero duration makes the step infinite and ends the loop after one frame.
            iTime += Time.deltaTime / _Duration;

            // Lerp clamps its factor, so an overshoot past 1 still ends exactly at the target
            // alpha.
            m_ColorBuffer.a = Mathf.Lerp(_InOrOut ? 1.0f : 0.0f, _InOrOut ? 0.0f : 1.0f, iTime);

            m_Background.color = m_ColorBuffer;
            yield return null;
        }

        // Runs only after the final alpha has been set and one more frame has passed.
        if (_Callback != null)
        {
            _Callback();
        }
    }
}
