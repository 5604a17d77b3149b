/*
 * Requests the cross-promo only while no-ads is unbought, and handles fetching, showing and
 * removing the square promo.
 */
using UnityEngine;

public class CrossPromoManager : SingletonMB<CrossPromoManager>
{
	internal static bool showSquare;

	public bool fetchOnAwake = true;

	private void Awake()
	{
		if (AdsManager.ShouldDisplayCrossPromo())
		{
			KetchappPromo.RequestKetchappPromo();
		}

		if (fetchOnAwake)
		{
			KetchappPromo.FetchKetchappSquare();
		}
	}

	/// <summary>
	/// Calls to this method are compiled out of every build without UNITY_IOS defined.
	/// </summary>
	[System.Diagnostics.Conditional ("UNITY_IOS")]
	public void ShowSquare (Vector2 position)
	{
		KetchappPromo.ShowKetchappSquare(position.x, position.y);
	}

	public void HideSquare (bool fetch = true)
	{
		KetchappPromo.RemoveKetchappSquare();
		
		if (fetch)
		{
			KetchappPromo.FetchKetchappSquare();
		}
	}

	public void FetchSquare ()
	{
		KetchappPromo.FetchKetchappSquare();
	}
}
