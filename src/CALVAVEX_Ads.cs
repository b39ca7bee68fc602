using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class CALVAVEX_Ads : MonoBehaviour
{
	protected static CALVAVEX_Ads Instance;
	public static bool IsInitialised { get; private set; }
	/// <summary>
	/// Set by the game before Init.
	/// </summary>
	public static bool useChartboost;
	private static bool adsEnabled = true;

	/// <summary>
	/// False before Init and once ads have been switched off with SetAdsEnabled(false).
	/// </summary>
	public static bool CanShowAds {
		get {
			return IsInitialised && adsEnabled;
		}
	}

	/// <summary>
	/// The plugin's id for the banner, -1 while there is none.
	/// </summary>
	protected int bannerID = -1;
	/// <summary>
	/// Provider name and weight pairs, filled by the platform subclass.
	/// </summary>
	protected KeyValuePair<string, int>[] interstitialProviders;
	protected KeyValuePair<string, int>[] rewardVideoProviders;

	private Action<bool> onInterstitialClosed;
	private Action onInterstitialOpened;
	private bool cacheAfterInterstitial;

	/// <param name="crossPromoDataUrl">Address of the cross-promotion data: the banner image address, the link address and the click-through address, one a line</param>
	/// <param name="crossPromotion">Whether to set up the cross-promotion panel</param>
	/// <param name="pluginIDs">Ids passed on to the platform plugins</param>
	/// <param name="onInitialised">Returns true once the ads plugin is initialised, otherwise false</param>
	/// <param name="canCrossPromoOpen">Asked before the cross-promotion panel opens</param>
	/// <param name="crossPromoPanelActive">Told when the cross-promotion panel opens and closes</param>
	public static void Init(string crossPromoDataUrl, bool crossPromotion, string[] pluginIDs, Action<bool> onInitialised = null, Func<bool> canCrossPromoOpen = null, Action<bool> crossPromoPanelActive = null)
	{
		// Creates the AdMob backed component the first time. The plugin's events are static, so they
		// are hooked only then; later calls reuse the component.
		if (Instance == null) 
		{
			Instance = CALVAVEXWrappersCore.CreateComponentInstance<CALVAVEX_Ads_Android>();
			if (Instance != null) Instance.L_SetUpCallbacks();
		}

		if (Instance == null) {
			if (CALVAVEXWrappersCore.LogLevel >= LogLevel.ErrorsAndInitialisation) Debug.Log("CALVAVEX Ads: Instantiation failed");
			IsInitialised = false;
			if (onInitialised != null) onInitialised(false);
			return;
		}

		Instance.L_Initialise(pluginIDs);
		IsInitialised = true;

		if (crossPromotion) {
			CALVAVEX_CrossPromotion.CrossPromotionPanelAllowedToOpen = canCrossPromoOpen;
			CALVAVEX_CrossPromotion.CrossPromotionPanelActive = crossPromoPanelActive;
			Instance.StartCoroutine(Instance.LoadCrossPromotionData(crossPromoDataUrl));
		}

		// The first interstitial is cached now so one is ready at the end of the first run.
		if (CanShowAds) CacheInterstitial();

		if (onInitialised != null) onInitialised(true);
	}

	/// <summary>
	/// Switching ads off also destroys the banner.
	/// </summary>
	public static void SetAdsEnabled(bool enabled)
	{
		if (CALVAVEXWrappersCore.LogLevel >= LogLevel.All) Debug.Log("CALVAVEX Ads: Ads " + (enabled ? "enabled" : "disabled"));
		adsEnabled = enabled;
		if (!enabled) HideBanner(true);
	}

	/// <summary>
	/// Creates the banner the first time.
	/// </summary>
	public static void ShowBanner()
	{
		if (!CanShowAds) 
		{
			if (CALVAVEXWrappersCore.LogLevel >= LogLevel.All) Debug.Log("CALVAVEX Ads: Show Banner - Ads disabled");
			return;
		}
		if (Instance.bannerID < 0) Instance.L_CreateBanner();
		Instance.L_ShowBanner();
	}

	/// <param name="destroy">Destroys the banner rather than hiding it; the next ShowBanner creates a new one</param>
	public static void HideBanner(bool destroy = false)
	{
		if (Instance == null || Instance.bannerID < 0) return;
		if (destroy) Instance.L_DestroyBanner();
		else Instance.L_HideBanner();
	}

	public static void CacheInterstitial()
	{
		if (!CanShowAds) 
		{
			if (CALVAVEXWrappersCore.LogLevel >= LogLevel.All) Debug.Log("CALVAVEX Ads: Cache Interstitial - Ads disabled");
			return;
		}
		Instance.L_CacheInterstitial();
	}

	/// <summary>
	/// onClosed is always called once, on a later frame than this call: with true after a shown
	/// interstitial closes, with false when none was shown.
	/// </summary>
	/// <param name="cacheNext">Caches another interstitial once this one closes, or at once when none was ready</param>
	/// <param name="distance">The finished run's distance, for the log</param>
	/// <param name="onClosed">Called when the interstitial has closed, or was not shown</param>
	/// <param name="onOpened">Called when the interstitial opens</param>
	public static void ShowInterstitial(bool cacheNext, float distance, Action<bool> onClosed, Action onOpened = null)
	{
		if (!CanShowAds || !Instance.L_IsInterstitialCached()) 
		{
			if (CALVAVEXWrappersCore.LogLevel >= LogLevel.All) Debug.Log("CALVAVEX Ads: Show Interstitial - " + (CanShowAds ? "None cached" : "Ads disabled"));
			if (CanShowAds && cacheNext) CacheInterstitial();
			if (Instance != null) Instance.StartCoroutine(NotShown(onClosed));
			else if (onClosed != null) onClosed(false);
			return;
		}
		if (CALVAVEXWrappersCore.LogLevel >= LogLevel.All) Debug.Log("CALVAVEX Ads: Show Interstitial - Distance " + distance);
		Instance.onInterstitialClosed = onClosed;
		Instance.onInterstitialOpened = onOpened;
		Instance.cacheAfterInterstitial = cacheNext;
		Instance.L_ShowInterstitial();
	}

	/// <summary>
	/// Waits a frame, so the caller has finished before it hears back.
	/// </summary>
	private static IEnumerator NotShown(Action<bool> onClosed)
	{
		yield return null;
		if (onClosed != null) onClosed(false);
	}

	private IEnumerator LoadCrossPromotionData(string url)
	{
		WWW data = new WWW(url);
		yield return data;
		string[] lines = string.IsNullOrEmpty(data.error) ? data.text.Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries) : new string[0];
		if (lines.Length < 2) 
		{
			if (CALVAVEXWrappersCore.LogLevel >= LogLevel.Warnings) Debug.Log("CALVAVEX Ads: Cross promotion data not loaded - " + url + (string.IsNullOrEmpty(data.error) ? "" : "\nError: " + data.error));
			yield break;
		}
		CALVAVEX_CrossPromotion.SetUrls(lines[0].Trim(), lines[1].Trim(), lines.Length > 2 ? lines[2].Trim() : string.Empty);
		if (CALVAVEXWrappersCore.LogLevel >= LogLevel.All) Debug.Log("CALVAVEX Ads: Cross promotion data loaded - " + url);
	}

	#region Callbacks
	protected void C_InterstitialCached()
	{
		if (CALVAVEXWrappersCore.LogLevel >= LogLevel.All) Debug.Log("CALVAVEX Ads: Interstitial Cached");
	}

	protected void C_InterstitialCacheFailed(string error)
	{
		if (CALVAVEXWrappersCore.LogLevel >= LogLevel.Warnings) Debug.Log("CALVAVEX Ads: Interstitial Cache Failed - " + error);
	}

	protected void C_InterstitialOpened()
	{
		if (CALVAVEXWrappersCore.LogLevel >= LogLevel.All) Debug.Log("CALVAVEX Ads: Interstitial Opened");
		if (onInterstitialOpened != null) onInterstitialOpened();
	}

	protected void C_InterstitialClosed()
	{
		if (CALVAVEXWrappersCore.LogLevel >= LogLevel.All) Debug.Log("CALVAVEX Ads: Interstitial Closed");
		InterstitialFinished();
	}

	/// <summary>
	/// A press on the interstitial leaves it, so it ends the interstitial like a close; a later close
	/// finds nothing left to report.
	/// </summary>
	protected void C_InterstitialPressed()
	{
		if (CALVAVEXWrappersCore.LogLevel >= LogLevel.All) Debug.Log("CALVAVEX Ads: Interstitial Pressed");
		InterstitialFinished();
	}

	private void InterstitialFinished()
	{
		Action<bool> closed = onInterstitialClosed;
		onInterstitialClosed = null;
		onInterstitialOpened = null;
		if (cacheAfterInterstitial) {
			cacheAfterInterstitial = false;
			CacheInterstitial();
		}
		if (closed != null) closed(true);
	}

	protected void C_RewardVideoCached()
	{
		if (CALVAVEXWrappersCore.LogLevel >= LogLevel.All) Debug.Log("CALVAVEX Ads: Reward Video Cached");
	}

	protected void C_RewardVideoCacheFailed(string error)
	{
		if (CALVAVEXWrappersCore.LogLevel >= LogLevel.Warnings) Debug.Log("CALVAVEX Ads: Reward Video Cache Failed - " + error);
	}

	protected void C_RewardVideoCompleted()
	{
		if (CALVAVEXWrappersCore.LogLevel >= LogLevel.All) Debug.Log("CALVAVEX Ads: Reward Video Completed");
	}

	protected void C_RewardVideoPressed()
	{
		if (CALVAVEXWrappersCore.LogLevel >= LogLevel.All) Debug.Log("CALVAVEX Ads: Reward Video Pressed");
	}

	protected void C_RewardVideoClosed()
	{
		if (CALVAVEXWrappersCore.LogLevel >= LogLevel.All) Debug.Log("CALVAVEX Ads: Reward Video Closed");
	}
	#endregion

	#region Virtual Functions
	/// <summary>
	/// These are the no-plugin defaults, which only log.
	/// </summary>
	protected virtual void L_Initialise(params string[] pluginIDs)
	{
		if (CALVAVEXWrappersCore.LogLevel >= LogLevel.All) Debug.Log("CALVAVEX Ads: Initialised - No Plugin");
	}

	protected virtual void L_SetUpCallbacks()
	{
	}

	protected virtual void L_CreateBanner()
	{
		if (CALVAVEXWrappersCore.LogLevel >= LogLevel.All) Debug.Log("CALVAVEX Ads: Create Banner - No Plugin");
	}

	protected virtual void L_ShowBanner()
	{
		if (CALVAVEXWrappersCore.LogLevel >= LogLevel.All) Debug.Log("CALVAVEX Ads: Show Banner - No Plugin");
	}

	protected virtual void L_HideBanner()
	{
		if (CALVAVEXWrappersCore.LogLevel >= LogLevel.All) Debug.Log("CALVAVEX Ads: Hide Banner - No Plugin");
	}

	protected virtual void L_DestroyBanner()
	{
		if (CALVAVEXWrappersCore.LogLevel >= LogLevel.All) Debug.Log("CALVAVEX Ads: Destroy Banner - No Plugin");
	}

	protected virtual void L_CacheInterstitial()
	{
		if (CALVAVEXWrappersCore.LogLevel >= LogLevel.All) Debug.Log("CALVAVEX Ads: Cache Interstitial - No Plugin");
	}

	protected virtual bool L_IsInterstitialCached()
	{
		return false;
	}

	protected virtual void L_ShowInterstitial()
	{
		if (CALVAVEXWrappersCore.LogLevel >= LogLevel.All) Debug.Log("CALVAVEX Ads: Show Interstitial - No Plugin");
	}

	protected virtual void L_CacheRewardVideo()
	{
		if (CALVAVEXWrappersCore.LogLevel >= LogLevel.All) Debug.Log("CALVAVEX Ads: Cache Reward Video - No Plugin");
	}

	protected virtual bool L_IsRewardVideoCached()
	{
		return false;
	}

	protected virtual void L_ShowRewardVideo()
	{
		if (CALVAVEXWrappersCore.LogLevel >= LogLevel.All) Debug.Log("CALVAVEX Ads: Show Reward Video - No Plugin");
	}
	#endregion
}
