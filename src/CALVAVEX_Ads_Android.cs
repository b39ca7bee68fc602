/*
 * Android backend for CALVAVEX_Ads that fills in the base class's L_ hooks and reports provider
 * events back through the base C_ callbacks. L_Initialise must receive exactly seven IDs. It
 * stores them, fills the inherited provider tables and sets up AdMob with the banner and
 * interstitial units. Banner show, hide and destroy all act on the bannerID that L_CreateBanner
 * stores. Interstitial caching and readiness go through AdMob. The Chartboost handlers convert
 * their location, error and completion strings into the same base callbacks.
 */
using UnityEngine;

public class CALVAVEX_Ads_Android : CALVAVEX_Ads
{
	string adMobBannerID, adMobInterstitialID, chartboostID, chartboostSignature, inMobiBannerID, inMobiInterstitialID, inMobiRewardID;

	protected override void L_Initialise(params string[] pluginIDs)
	{
		// Any count other than seven stops here with only a log message, so every ID field and
		// provider table stays unset and AdMob is not initialised.
		if (pluginIDs.Length != 7) {
			Debug.Log("CALVAVEX Ads: Android Plugins Not Initialised\nRequires 7 parameters; adMobBannerID, adMobInterstitialID, " +
			"chartboostID, chartboostSignature,inMobi banner ID, inMobi interstitial and inMobi reward ID");
			return;
		}
		adMobBannerID = pluginIDs[0];
		adMobInterstitialID = pluginIDs[1];
		chartboostID = pluginIDs[2];
		chartboostSignature = pluginIDs[3];
		inMobiBannerID = pluginIDs[4];
		inMobiInterstitialID = pluginIDs[5];
		inMobiRewardID = pluginIDs[6];

		// Each entry pairs a provider name with an integer; interstitials list AdMob then
		// Chartboost, reward videos Chartboost then InMobi.
		interstitialProviders = new System.Collections.Generic.KeyValuePair<string, int>[] { 
			new System.Collections.Generic.KeyValuePair<string, int>("admob", 3),
			new System.Collections.Generic.KeyValuePair<string, int>("chartboost", 0)
		};
		rewardVideoProviders = new System.Collections.Generic.KeyValuePair<string, int>[] { 
			new System.Collections.Generic.KeyValuePair<string, int>("chartboost", 0),
			new System.Collections.Generic.KeyValuePair<string, int>("inmobi", 3)
		};

		// AdMob
		GoogleMobileAd.Init();
		// Only the first argument of each call carries an ID; the other two are passed as empty
		// strings.
		GoogleMobileAd.SetBannersUnitID(adMobBannerID, "", "");
		GoogleMobileAd.SetInterstisialsUnitID(adMobInterstitialID, "", "");

		if (CALVAVEXWrappersCore.LogLevel >= LogLevel.ErrorsAndInitialisation) Debug.Log("CALVAVEX Ads: Initialised - Android");
	}

	protected override void L_SetUpCallbacks()
	{
		// AdMob
		GoogleMobileAd.OnInterstitialLoaded += C_InterstitialCached;
		// AdMob's load failure carries no message, so a wrapper supplies fixed text; leaving the
		// application is reported as a press.
		GoogleMobileAd.OnInterstitialFailedLoading += AdmobInterstitialCacheFailed;
		GoogleMobileAd.OnInterstitialOpened += C_InterstitialOpened;
		GoogleMobileAd.OnInterstitialClosed += C_InterstitialClosed;
		GoogleMobileAd.OnInterstitialLeftApplication += C_InterstitialPressed;
	}

	protected override void L_CreateBanner()
	{
		// Resetting first means that if banner creation throws, the field holds -1 rather than an
		// earlier banner's id.
		bannerID = -1;
		GADBannerSize bannerType = GADBannerSize.BANNER;
		if (CALVAVEXWrappersCore.LogLevel >= LogLevel.All) Debug.Log("CALVAVEX Ads: Creating banner - AdMob - " + System.Enum.GetName(typeof(GADBannerSize), bannerType));
		GoogleMobileAdBanner banner = GoogleMobileAd.CreateAdBanner(TextAnchor.LowerCenter, bannerType);
		bannerID = banner.id;
	}

	protected override void L_ShowBanner()
	{
		// The banner is looked up by the id stored in L_CreateBanner, so a banner must be created
		// before it is shown or hidden.
		GoogleMobileAd.GetBanner(bannerID).Show();
		if (CALVAVEXWrappersCore.LogLevel >= LogLevel.All) Debug.Log("CALVAVEX Ads: Showing Banner");
	}

	protected override void L_HideBanner()
	{
		GoogleMobileAd.GetBanner(bannerID).Hide();
		if (CALVAVEXWrappersCore.LogLevel >= LogLevel.All) Debug.Log("CALVAVEX Ads: Hiding Banner");
	}

	protected override void L_DestroyBanner()
	{
		GoogleMobileAd.DestroyBanner(bannerID);
		if (CALVAVEXWrappersCore.LogLevel >= LogLevel.All) Debug.Log("CALVAVEX Ads: Destroying Banner");
		// Setting -1 after destroying marks that no banner exists until L_CreateBanner runs again.
		bannerID = -1;
	}

	protected override void L_CacheInterstitial()
	{
		GoogleMobileAd.LoadInterstitialAd();
		if (CALVAVEXWrappersCore.LogLevel >= LogLevel.All) Debug.Log("CALVAVEX Ads: Caching Interstitial - AdMob");
	}

	protected override bool L_IsInterstitialCached()
	{
		// Readiness comes from AdMob alone, whatever the provider tables list.
		return GoogleMobileAd.IsInterstitialReady;
	}

	protected override void L_ShowInterstitial()
	{
		GoogleMobileAd.ShowInterstitialAd();
		if (CALVAVEXWrappersCore.LogLevel >= LogLevel.All) Debug.Log("CALVAVEX Ads: Showing Interstitial - AdMob");
	}

	protected override void L_CacheRewardVideo()
	{
	}

	/// <summary>
	/// Reward video caching and showing do nothing here, and this check always returns false.
	/// </summary>
	protected override bool L_IsRewardVideoCached()
	{
		return false;
	}

	protected override void L_ShowRewardVideo()
	{
	}

	#region Callbacks

	private void AdmobInterstitialCacheFailed()
	{
		C_InterstitialCacheFailed("Admob caching failed");
	}

	private void ChartboostInterstitialCached(string location)
	{
		C_InterstitialCached();
	}

	private void ChartboostInterstitialCacheFailed(string location, string error)
	{
		// The location is appended in parentheses, so error "timeout" at location "Main" becomes
		// "timeout (Main)".
		C_InterstitialCacheFailed(error + " (" + location + ")");
	}

	private void ChartboostInterstitialComplete(string location, string completion)
	{
		// Only the exact string "click" counts as a press; any other completion value, null
		// included, is reported as a close.
		if (completion == "click") C_InterstitialPressed();
		else C_InterstitialClosed();
	}

	private void ChartboostRewardVideoCached(string location)
	{
		C_RewardVideoCached();
	}

	private void ChartboostRewardVideoCacheFailed(string location, string error)
	{
		C_RewardVideoCacheFailed(error + " (" + location + ")");
	}

	private void ChartboostRewardVideoComplete(int value)
	{
		// The integer argument is not used; completion is reported without it.
		C_RewardVideoCompleted();
	}

	private void ChartboostRewardVideoClosed(string location, string completion)
	{
		if (completion == "click") C_RewardVideoPressed();
		else C_RewardVideoClosed();
	}
	#endregion
}
