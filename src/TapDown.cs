/*
 * Switches the game to GAME mode on any frame with at least one touch.
 */
using UnityEngine;

public class TapDown : MonoBehaviour
{
    private void Update()
    {
        if (Input.touchCount > 0)
        {
            GameManager.Instance.ChangeMode(GameMode.GAME);
        }
    }
}
