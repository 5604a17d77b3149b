/*
 * Starts a game when the screen is touched while this object is the event system's selected
 * object.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class PlayButtonView : MonoBehaviour
{
	private void Update()
	{
		if (Input.touchCount > 0 && EventSystem.current.currentSelectedGameObject == this.gameObject)
		{
			SingletonMB<GameManager>.Instance.ChangeMode(GameMode.GAME);
		}
	}
}
