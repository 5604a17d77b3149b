/*
 * Returns its object to the pool named by m_PoolName once more than one second has passed since it
 * was last enabled.
 */
using UnityEngine;

public class Effect : MonoBehaviour
{
	public string m_PoolName;

	private float m_StartTime;

	void OnEnable()
	{
		m_StartTime = Time.time;
	}

	// Update is called once per frame
	void Update () 
	{
		if (Time.time - m_StartTime > 1.0f)
		{
			SingletonMB<PoolManager>.Instance.FreeInstance(m_PoolName, gameObject);	
		}
	}
}
