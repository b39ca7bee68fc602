// Stand-in for the Google Mobile Ad (AdMob) plugin: GoogleMobileAd and GoogleMobileAdBanner. Banners keep
// their shown/hidden state and print changes. An interstitial loads at once (OnInterstitialLoaded);
// showing it prints and fires OnInterstitialOpened, and it closes on the next frame
// (OnInterstitialClosed), run by a hidden GoogleMobileAdRunner object.
using UnityEngine;
using System;
using System.Collections.Generic;

public static class GoogleMobileAd
{
	public static event Action OnInterstitialLoaded = delegate { };
	public static event Action OnInterstitialFailedLoading = delegate { };
	public static event Action OnInterstitialOpened = delegate { };
	public static event Action OnInterstitialClosed = delegate { };
	public static event Action OnInterstitialLeftApplication = delegate { };

	static readonly Dictionary<int, GoogleMobileAdBanner> banners = new Dictionary<int, GoogleMobileAdBanner>();
	static int nextBannerId = 1;
	static string bannersUnitID, interstitialsUnitID;
	static GoogleMobileAdRunner runner;

	public static bool IsInterstitialReady { get; private set; }

	public static void Init()
	{
		Debug.Log("AdMob initialised");
	}

	public static void SetBannersUnitID(string android, string ios, string wp8)
	{
		bannersUnitID = android;
	}

	public static void SetInterstisialsUnitID(string android, string ios, string wp8)
	{
		interstitialsUnitID = android;
	}

	public static GoogleMobileAdBanner CreateAdBanner(TextAnchor anchor, GADBannerSize size)
	{
		GoogleMobileAdBanner banner = new GoogleMobileAdBanner(nextBannerId++);
		banners[banner.id] = banner;
		Debug.Log("AdMob banner " + banner.id + " created (" + size + ", " + anchor + ", unit " + bannersUnitID + ")");
		return banner;
	}

	public static GoogleMobileAdBanner GetBanner(int id)
	{
		GoogleMobileAdBanner banner;
		return banners.TryGetValue(id, out banner) ? banner : null;
	}

	public static void DestroyBanner(int id)
	{
		if (banners.Remove(id)) Debug.Log("AdMob banner " + id + " destroyed");
	}

	public static void LoadInterstitialAd()
	{
		if (string.IsNullOrEmpty(interstitialsUnitID))
		{
			Debug.Log("AdMob interstitial failed to load: no unit id");
			OnInterstitialFailedLoading();
			return;
		}
		// Loading is instant and succeeds whenever a unit id is set, unlike AdMob, which requests
		// an ad over the network and can fail to fill.
		IsInterstitialReady = true;
		Debug.Log("AdMob interstitial loaded");
		OnInterstitialLoaded();
	}

	public static void ShowInterstitialAd()
	{
		if (!IsInterstitialReady)
		{
			Debug.Log("AdMob interstitial not loaded");
			return;
		}
		IsInterstitialReady = false;
		Debug.Log("AdMob interstitial shown");
		OnInterstitialOpened();
		if (runner == null)
		{
			GameObject go = new GameObject("GoogleMobileAdRunner");
			go.hideFlags = HideFlags.HideAndDontSave;
			UnityEngine.Object.DontDestroyOnLoad(go);
			runner = go.AddComponent<GoogleMobileAdRunner>();
		}
		// The ad closes by itself on the next frame, whereas AdMob keeps it on screen until the
		// player closes it.
		runner.CloseAfter(Time.frameCount);
	}

	internal static void CloseInterstitial()
	{
		Debug.Log("AdMob interstitial closed");
		OnInterstitialClosed();
	}
}

public class GoogleMobileAdBanner
{
	public readonly int id;

	public bool IsShown { get; private set; }

	public GoogleMobileAdBanner(int id)
	{
		this.id = id;
	}

	public void Show()
	{
		if (IsShown) return;
		IsShown = true;
		Debug.Log("AdMob banner " + id + " shown");
	}

	public void Hide()
	{
		if (!IsShown) return;
		IsShown = false;
		Debug.Log("AdMob banner " + id + " hidden");
	}
}

// The hidden object that closes a shown interstitial on a later frame than the one it opened in.
public class GoogleMobileAdRunner : MonoBehaviour
{
	int openedFrame = -1;

	public void CloseAfter(int frame)
	{
		openedFrame = frame;
	}

	void Update()
	{
		if (openedFrame < 0 || Time.frameCount <= openedFrame) return;
		openedFrame = -1;
		GoogleMobileAd.CloseInterstitial();
	}
}
