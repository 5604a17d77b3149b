/*
 * Keeps the camera following its target vertically at a base offset, easing between normal,
 * shop-preview and save-me offsets along m_OffsetCurve over about half a second. SaveMe and
 * ShopPreview start an ease toward a new target, and Update applies it in unscaled time. Start
 * derives the offsets from the viewport, adding extra room on screens more than twice as tall as
 * wide.
 */
using UnityEngine;

public class MainCamera : SingletonMB<MainCamera>
{
	public Transform m_Target;

	public AnimationCurve m_OffsetCurve;

	private Transform m_Transform;
	private Camera m_Camera;
	private Vector3 m_PosBuffer;
	private Vector3 m_BaseOffset;

	private bool m_IsApplyingOffset;
	private float m_OffsetTime;
	private float m_OldOffsetValue;

	private float m_NormalOffset;
	private float m_ShopPreviewOffset;
	private float m_SaveMeOffset;

	private const float m_MaxRatio = 0.75f;
	private const float m_MinRatio = 0.46f;
		
	public float m_IphoneTenOffset = -1.55f;
	private Vector3 m_iPhoneOffset;
	private float m_offsetToggle;

	private bool m_IsRunning;

	private void Awake()
	{
		m_Camera = GetComponent<Camera>();
		m_Transform = transform;
			
		// The starting position becomes the offset from the target; only its y and z are used,
		// since x is forced to 0.
		m_BaseOffset = m_Transform.position;

		m_PosBuffer = Vector3.zero;
		GameManager.Instance.onGameModeChanged += OnGameModeChanged;
	}

	void OnGameModeChanged (GameMode _GameMode)
	{
		m_IsRunning = !(_GameMode == GameMode.MAIN_MENU);
	}

	private void Start()
	{
		m_NormalOffset = 0;

		m_ShopPreviewOffset = m_Camera.ViewportToWorldPoint(Vector3.zero).y - m_Camera.ViewportToWorldPoint(new Vector3(0, 0.35f, 0)).y;

		// For example, 2436 by 1125 pixels gives about 2.17, which takes this branch.
		if ((float)Screen.height / Screen.width > 2.0f)
		{
			m_NormalOffset = 2.0f;
			m_offsetToggle = 1f;

			m_ShopPreviewOffset += 2.2f;

		}

		m_BaseOffset.y += m_NormalOffset;
		// The normal offset keeps the camera's height in the scene, so the previews ease back to it.
		m_NormalOffset = m_BaseOffset.y;

		m_SaveMeOffset = m_Camera.ViewportToWorldPoint(Vector3.zero).y - m_Camera.ViewportToWorldPoint(new Vector3(0, -0.4f, 0)).y;
	}

	private void Update()
	{
		if (m_IsApplyingOffset)
		{
			if (m_OffsetTime < 1.0f)
			{
				// Dividing by 0.5 makes m_OffsetTime reach 1 after about half a second, unaffected
				// by Time.timeScale.
				m_OffsetTime += Time.unscaledDeltaTime / 0.5f;
			}
			else
			{
				m_IsApplyingOffset = false;
			}

			m_PosBuffer.Set(0, m_Target.position.y + Mathf.Lerp(m_OldOffsetValue, m_BaseOffset.y, m_OffsetCurve.Evaluate(m_OffsetTime)) + m_iPhoneOffset.y, m_BaseOffset.z);
		}
		else
		{
			m_PosBuffer.Set(0, m_Target.position.y + m_BaseOffset.y + m_iPhoneOffset.y, m_BaseOffset.z);
		}

		m_iPhoneOffset = new Vector3(0, m_IphoneTenOffset, 0) * m_offsetToggle;

		m_Transform.position = m_PosBuffer;
	}

	public void SaveMe(bool _SaveMe)
	{
		m_IsApplyingOffset = true;
		m_OffsetTime = 0;
		// The previous target becomes the start of the ease toward the new one.
		m_OldOffsetValue = m_BaseOffset.y;

		if (_SaveMe)
		{
			m_BaseOffset.y = m_SaveMeOffset;
		}
		else
		{
			m_BaseOffset.y = m_NormalOffset;
		}
	}

	public void ShopPreview(bool _Enable)
	{
		m_IsApplyingOffset = true;
		m_OffsetTime = 0;
		m_OldOffsetValue = m_BaseOffset.y;

		if (_Enable)
		{
			m_BaseOffset.y = m_ShopPreviewOffset;
		}
		else
		{
			m_BaseOffset.y = m_NormalOffset;
		}
	}
}
