/*
 * Wraps the Heyzap ad SDK and the no-ads purchase for the rest of the game. Awake starts the SDK
 * and routes its rewarded, interstitial and banner display events to private handlers, which mute
 * game sound while an ad plays and re-raise rewarded and banner events to subscribers. Buying or
 * restoring the no-ads product goes through IapManager, and a success is recorded as a PlayerPrefs
 * key; interstitials and banners are skipped once that key exists. Start looks for an existing
 * receipt, waiting for the store to initialise when its product list is not yet available.
 */
using UnityEngine;
using UnityEngine.Purchasing;

using System;

using Heyzap;

public class AdsManager : SingletonMB<AdsManager>
{
	/// <summary>
	/// Only the presence of this PlayerPrefs key matters; its stored value is never read.
	/// </summary>
	private const string DISABLE_ADS_KEY = "purchased_noads";

	[SerializeField]
	private BannerPosition m_BannerPosition;

	[SerializeField]
	private string m_NoAdsProductId;
	private Product m_NoAdsProduct;
	private Action<bool> m_PurchaseCallback;

	/// <summary>
	/// Holds the reward from the latest ShowRewardedVideo call and is never cleared, so readers see
	/// it until the next show.
	/// </summary>
	private int m_PendingReward;

	private bool m_IsStoreInitialized;



	/// <summary>
	/// Reused across ShowBanner calls, which change only its Position.
	/// </summary>
	private HZBannerShowOptions m_ShowOptions = new HZBannerShowOptions();

	public bool isRewardedVideoAvailable
	{
		get { return HZIncentivizedAd.IsAvailable(); }
	}

	public int pendingReward
	{
		get { return m_PendingReward; }
	}

	public bool hasBoughtNoAds
	{
		get { return IsAdsDisabled(); }
	}

	public event HZIncentivizedAd.AdDisplayListener rewardedVideoCallbacks;
	public event HZBannerAd.AdDisplayListener bannerCallbacks;

	private void Awake()
	{
		HeyzapAds.Start("YOUR_HEYZAP_PUBLISHER_ID", 0);

		HZIncentivizedAd.SetDisplayListener(RewardedVideoCallbacks);
		HZInterstitialAd.SetDisplayListener(InterstitialCallbacks);
		HZBannerAd.SetDisplayListener(BannerCallbacks);
	}

	private void Start()
	{
		CheckNoAdsPurchase();
	}

	public void ShowMediationTestSuite()
	{
		HeyzapAds.ShowMediationTestSuite();
	}

	#region NoAds

	public bool IsNoAdsProductId(string id)
	{
		return IapManager.CompareProductId(id, m_NoAdsProductId);
	}

	public void RestorePurchase()
	{
		IapManager.Instance.onProductRestored += RestorePurchaseCallback;

		IapManager.Instance.RestorePurchases();
	}


	public void BuyNoAds(Action<bool> purchaseCallback)
	{
		// Only one callback is held, so a second BuyNoAds before the first completes replaces it
		// and the first caller is never told.
		m_PurchaseCallback = purchaseCallback;

		IapManager.Instance.Buy(m_NoAdsProductId, PurchaseCompleteCallback);
	}

	private void RestorePurchaseCallback (bool result, string id,string error)
	{
		// Restore reports can name other products; those are ignored and the handler stays
		// subscribed until the no-ads id arrives.
		if (!IapManager.CompareProductId(id, m_NoAdsProductId))
		{
			return;
		}

		IapManager.Instance.onProductRestored -= RestorePurchaseCallback;

		// A restored no-ads product goes through the same path as a fresh purchase.
		PurchaseCompleteCallback (result, id, error);		
	}

	private void PurchaseCompleteCallback(bool result, string id, string error)
	{
		if (result)
		{
			// The banner is torn down at once and the key is saved immediately rather than waiting
			// for a normal quit.
			DestroyBanner();
			PlayerPrefs.SetInt(DISABLE_ADS_KEY, 1);
			PlayerPrefs.Save();
		}
		else
		{
			Debug.LogError(error);
		}

		if (m_PurchaseCallback != null)
		{
			m_PurchaseCallback(result);
		}
		// Cleared after use so the callback fires at most once per purchase.
		m_PurchaseCallback = null;
	}


	private void CheckNoAdsPurchase()
	{
		IapManager iapManager = IapManager.Instance;
		ProductCollection products = iapManager.products;
		// A null product list means the store is not ready yet, so the check runs again from
		// onStoreInitialized.
		if (products == null)
		{
			iapManager.onStoreInitialized += CheckNoAdsPurchase;
			return;
		}
		m_IsStoreInitialized = true;
		CheckNoAdsPurchase(products);
	}

	private void CheckNoAdsPurchase(ProductCollection products)
	{
		// m_IsStoreInitialized is set only on the direct path from the parameterless overload, so
		// a call made while it is still false first unsubscribes from onStoreInitialized.
		if (!m_IsStoreInitialized)
		{
			IapManager.Instance.onStoreInitialized -= CheckNoAdsPurchase;
		}
		m_NoAdsProduct = products.WithID(m_NoAdsProductId);
		// Copies an existing store receipt into the key, writing only when the key is missing.
		if (m_NoAdsProduct != null && m_NoAdsProduct.hasReceipt && !PlayerPrefs.HasKey(DISABLE_ADS_KEY))
		{
			PlayerPrefs.SetInt(DISABLE_ADS_KEY, 1);
			PlayerPrefs.Save();
		}
		if (IsAdsDisabled())
		{
			DestroyBanner();
		}
	}

	private bool IsAdsDisabled()
	{
		return PlayerPrefs.HasKey(DISABLE_ADS_KEY);
	}

	/// <summary>
	/// Static so it can be asked without an AdsManager instance, as CrossPromoManager.Awake does.
	/// </summary>
	public static bool ShouldDisplayCrossPromo()
	{
		return !PlayerPrefs.HasKey(DISABLE_ADS_KEY);
	}

	#endregion NoAds

	#region Interstitial

	public void ShowInterstitial()
	{
		if (IsAdsDisabled())
		{
			return;
		}

		HZInterstitialAd.Show();		
	}

	private void InterstitialCallbacks(string state, string tag)
	{
		// Game audio is muted while the interstitial plays its own audio and set back to full
		// volume afterwards.
		if (state.Equals("audio_starting"))
		{
			SoundManager.Instance.SetGlobalVolume(0);
		}
		else if (state.Equals("audio_finished"))
		{
			SoundManager.Instance.SetGlobalVolume(1);
		}
	}

	#endregion Interstitial

	#region RewardedVideo

	public void FetchRewardedVideo()
	{
		if (isRewardedVideoAvailable)
		{
			return;
		}

		HZIncentivizedAd.Fetch();
	}

	public bool ShowRewardedVideo(int _Reward = 0)
	{
		if (isRewardedVideoAvailable)
		{
			// The reward is stored before showing so rewardedVideoCallbacks subscribers can read
			// pendingReward when the result arrives.
			m_PendingReward = _Reward;

			SoundManager.Instance.SetGlobalVolume(0);

			HZIncentivizedAd.Show();
			return true;
		}

		return false;
	}

	private void RewardedVideoCallbacks(string adState, string adTag)
	{
		// Sound comes back and the next video is fetched whether or not the viewer watched to the
		// end.
		if (adState.Equals("incentivized_result_complete") || adState.Equals("incentivized_result_incomplete"))
		{
			SoundManager.Instance.SetGlobalVolume(1);
			FetchRewardedVideo();
		}
		// A video that fails to show, or is closed without a result, gives the sound back as well.
		else if (adState.Equals("failed") || adState.Equals("hide"))
		{
			SoundManager.Instance.SetGlobalVolume(1);
		}

		if (rewardedVideoCallbacks != null)
		{
			rewardedVideoCallbacks(adState, adTag);
		}
	}

	#endregion RewardedVideo

	#region Banner

	public void ShowBanner()
	{
		if (IsAdsDisabled())
		{
			return;
		}
		// Default and Bottom both map to bottom; any other value leaves the previous Position in
		// m_ShowOptions.
		switch (m_BannerPosition)
		{
			case BannerPosition.Default:
			case BannerPosition.Bottom:
				m_ShowOptions.Position = "bottom";
				break;
			case BannerPosition.Top:
				m_ShowOptions.Position = "top";
				break;
		}
		HZBannerAd.ShowWithOptions(m_ShowOptions);
	}

	public void HideBanner()
	{
		HZBannerAd.Hide();
	}

	public void DestroyBanner()
	{
		HZBannerAd.Destroy();
	}

	private void BannerCallbacks(string state, string tag)
	{
		if (bannerCallbacks != null)
		{
			bannerCallbacks(state, tag);
		}
	}

	#endregion Banner
}
