/*
 * Slides its own RectTransform horizontally between its starting x and zero over 0.3 unscaled
 * seconds, showing the object before sliding in and deactivating it once it has slid out.
 */
using System.Collections;
using UnityEngine;

public class MissionBullet : MonoBehaviour
{
	private RectTransform m_Transform;
	private float m_InitialX;

	private void Awake()
	{
		m_Transform = transform as RectTransform;
		// The starting x is read once in Awake and is the position Anim moves back to on hide.
		m_InitialX = m_Transform.anchoredPosition.x;
	}

	public void Show()
	{
		gameObject.SetActive(true);
		StartCoroutine(Anim());
	}

	public void Hide()
	{
		StartCoroutine(Anim(false));
	}

	private IEnumerator Anim(bool show = true)
	{
		float time = 0.0f;

		while (time < 1.0f)
		{
			time += Time.unscaledDeltaTime / 0.3f;

			Vector2 position = m_Transform.anchoredPosition;
			position.x = Mathf.Lerp(show ? m_InitialX : 0.0f, show ? 0.0f : m_InitialX, time);
			m_Transform.anchoredPosition = position;

			yield return null;
		}

		if(!show)
			gameObject.SetActive(false);
	}
}
