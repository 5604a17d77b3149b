/*
 * Base for touch reactions; both hooks do nothing unless a subclass overrides them.
 */
using UnityEngine;

public class Obstacle : MonoBehaviour
{
	public virtual void OnPlayerTouched(Player _Player) { }
	public virtual void OnFollowerTouched(Follower _Follower) { }
}
