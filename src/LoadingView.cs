/*
 * Declares an empty singleton component whose only behavior comes from SingletonMB.
 */
using UnityEngine;

public class LoadingView : SingletonMB<LoadingView>
{
}
