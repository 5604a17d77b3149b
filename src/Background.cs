/*
 * Pushes a shader float to the materials of both background renderers whenever the GameManager
 * reports a mode change: 0.335 in HOME or GAME, 0 in any other mode.
 */
using UnityEngine;

public class Background : MonoBehaviour
{
	public MeshRenderer m_FirstPart;
	public MeshRenderer m_SecondPart;

	private void Awake () 
	{
		SingletonMB<GameManager>.Instance.onGameModeChanged += OnGameModeChanged;
	}

	private void OnDestroy () 
	{
		// The GameManager may already be gone during teardown, so the handler is only removed if
		// it still exists.
		if(SingletonMB<GameManager>.Instance != null)
		{
			SingletonMB<GameManager>.Instance.onGameModeChanged -= OnGameModeChanged;
		}
	}

	private void OnGameModeChanged(GameMode _GameMode)
	{
		if(_GameMode == GameMode.HOME || _GameMode == GameMode.GAME)
		{
			m_FirstPart.material.SetFloat("_Float1",0.335f);
			m_SecondPart.material.SetFloat("_Float1",0.335f);
		}
		else
		{
			m_FirstPart.material.SetFloat("_Float1",0.0f);
			m_SecondPart.material.SetFloat("_Float1",0.0f);
		}
	}
}
