using UnityEngine;
using System.Collections;
using System;
using System.Globalization;

/// <summary>
/// Full-screen cross-promotion panel loaded from the CrossPromotionPanel resource. While open it
/// sets timeScale to 0, so all timing here uses unscaled time.
/// </summary>
public class CALVAVEX_CrossPromotion : MonoBehaviour
{
	public static CALVAVEX_CrossPromotion Instance;

	[HideInInspector]
	public static bool IsBannerOpen = false;
	public static float hoursBetweenCrossPromoBanners = 24f;
	string bannerURL = string.Empty;
	string linkURL = string.Empty;
	string trackingURL = string.Empty;
	Texture2D bannerTexture;
	float bannerWidth;
	float bannerHeight;
	DateTime AppLostFocusTime = new DateTime();
	private static float hoursSinceLastView;
	public static  Action<bool> CrossPromotionPanelActive;//Useful to know when its open or closed so you can pause your games update loops etc 
	public static Func<bool> CrossPromotionPanelAllowedToOpen; //Callback before opening to check if its appropriate to open your specific game. e.g if the game is over.
	private Camera cam;
	private GameObject Container;
	private Transform displayQuad;
	private Transform tickButton;
	private Transform crossButton;
	private Transform overlayBox;
	private Material displayMaterial;
	private Material[] materials;
	private Color fadeColor = new Color(1f, 1f, 1f, 0f);
	private bool fading = false;
	private bool fadeIn = false;

	void Awake()
	{
		// The prefab's child order is part of the contract: the panel root, then the quad, tick,
		// cross and overlay in that order.
		Container = transform.GetChild(0).gameObject;
		displayQuad = Container.transform.GetChild(0);
		tickButton = Container.transform.GetChild(1);
		crossButton = Container.transform.GetChild(2);
		overlayBox = Container.transform.GetChild(3);
		cam = GetComponent<Camera>();
		displayMaterial = displayQuad.gameObject.GetComponent<MeshRenderer>().material;
		// Includes inactive children so every renderer starts transparent and fades together.
		Renderer[] renderers = Container.GetComponentsInChildren<Renderer>(true);
		materials = new Material[renderers.Length];
		for (int i = 0; i < materials.Length; i++) {
			materials[i] = renderers[i].material;
			materials[i].color = fadeColor;
		}
		Container.SetActive(false);
	}

	/// <summary>
	/// hoursSinceView holds the hours elapsed since the last view. It returns true when no readable
	/// view time has been stored.
	/// </summary>
	static bool IsPastCooldown(out float hoursSinceView)
	{
		string dateString = PlayerPrefs.GetString("CrossPromoTime", string.Empty);
		// Parses the culture-independent text that StoreWasViewed writes.
		DateTime prevTime;
		if (dateString == string.Empty || !DateTime.TryParse(dateString, CultureInfo.InvariantCulture, DateTimeStyles.None, out prevTime)) {
			hoursSinceView = hoursBetweenCrossPromoBanners;
			return true;
		}
		hoursSinceView = (float)(DateTime.UtcNow - prevTime).TotalHours;
		return hoursSinceView > hoursBetweenCrossPromoBanners;
	}

	static void StoreWasViewed()
	{
		PlayerPrefs.SetString("CrossPromoTime", DateTime.UtcNow.ToString(CultureInfo.InvariantCulture));
	}

	void Update()
	{
		// Fade
		if (fading) {
			if (fadeIn) {
				// A rate of 3 per second completes the fade in about a third of a second. It uses
				// unscaled time because timeScale is 0 while the panel shows.
				fadeColor.a += Time.unscaledDeltaTime * 3f;
				if (fadeColor.a >= 1f) {
					fadeColor.a = 1f;
					fading = false;
				}
			}
			else {
				fadeColor.a -= Time.unscaledDeltaTime * 3f;
				if (fadeColor.a <= 0f) {
					fadeColor.a = 0f;
					fading = false;
					// The panel is only torn down once the fade-out ends, and that restores
					// timeScale.
					DestroyBanner();
				}
			}
			for (int i = 0; i < materials.Length; i++) {
				materials[i].color = fadeColor;
			}
			return;
		}

		// Pressed
		if (!IsBannerOpen) return;
		if (Input.GetMouseButtonUp(0)) {
			// First rejects taps outside the banner, measured in pixels around the screen centre.
			if (Mathf.Abs(Input.mousePosition.x - Screen.width * 0.5f) < bannerWidth * 0.5f) {
				if (Mathf.Abs(Input.mousePosition.y - Screen.height * 0.5f) < bannerHeight * 0.5f) {
					Vector3 tapWorldPosition = cam.ScreenToWorldPoint(Input.mousePosition);
					// The cross hit test uses world units with a 0.1 tolerance. Any other tap on
					// the banner counts as a click-through.
					if (Mathf.Abs(tapWorldPosition.x - crossButton.position.x) < 0.1f) {
						if (Mathf.Abs(tapWorldPosition.y - crossButton.position.y) < 0.1f) {
							if (CALVAVEXWrappersCore.LogLevel >= LogLevel.All) Debug.Log("CALVAVEX Cross Promotion: Closed without openning link.");
							CloseBanner();
							return;
						}
					}

					if (CALVAVEXWrappersCore.LogLevel >= LogLevel.All) Debug.Log("CALVAVEX Cross Promotion: Opened link to cross promotion\n" + linkURL);
					GoToLink();
					CloseBanner();
				}
			}
		}
		else if (Input.GetKeyDown(KeyCode.Escape)) {
			CloseBanner();
		}
	}

	/// <summary>
	/// Safe to call repeatedly; the panel is instantiated only once and survives scene loads.
	/// </summary>
	public static void Initialize()
	{
		if (Instance == null) {
			Instance = (Instantiate(Resources.Load("CrossPromotionPanel")) as GameObject).GetComponent<CALVAVEX_CrossPromotion>();
			DontDestroyOnLoad(Instance.gameObject);
			Instance.cam.enabled = false;
			Instance.gameObject.hideFlags = HideFlags.HideAndDontSave;
			Instance.Container.hideFlags = HideFlags.HideAndDontSave;
			Instance.displayQuad.hideFlags = HideFlags.HideAndDontSave;
			Instance.tickButton.hideFlags = HideFlags.HideAndDontSave;
			Instance.crossButton.hideFlags = HideFlags.HideAndDontSave;
			Instance.overlayBox.hideFlags = HideFlags.HideAndDontSave;
		}
	}

	/// <param name="bannerURL">URL for image, can be https:// or http:// .Can start with www</param>
	/// <param name="linkURL">URL for linking to on clicking the banner</param>
	/// <param name="clickThroughURL">Analytics URL to record a click-through</param>
	public static void SetUrls(string bannerURL, string linkURL, string clickThroughURL)
	{
		Initialize();
		Instance.bannerURL = FormatURL(bannerURL);
		Instance.linkURL = FormatURL(linkURL);
		Instance.trackingURL = FormatURL(clickThroughURL);
	}

	public static string  FormatURL(string url)
	{
		if (string.IsNullOrEmpty(url)) {
			return url;
		}
		// Check for standard prefix
		if (url.StartsWith("https://")) {
			return url;
		}
		if (url.StartsWith("http://")) {
			return url.Insert(4, "s");
		}
		return "https://" + url;
	}

	public static void CreateCrossPromotion()
	{
		Debug.Log("CALVAVEX Cross Promotion: Create");
		Initialize();

		// First time opening the game shouldn't be immediately show the cross promo
		if (PlayerPrefs.GetInt("CrossPromoTimeFirst", 0) == 0) {
			PlayerPrefs.SetInt("CrossPromoTimeFirst", 1);
			if (CALVAVEXWrappersCore.LogLevel >= LogLevel.All) Debug.Log("CALVAVEX Cross Promotion: Aborted early - First time app started (We won't bother players until second attempt)");
			return;
		}
		if (!IsPastCooldown(out hoursSinceLastView)) {
			if (CALVAVEXWrappersCore.LogLevel >= LogLevel.All) Debug.Log("CALVAVEX Cross Promotion: Aborted early - Cooldown remaining: " + hoursSinceLastView);
			// Only a banner that is open is closed; the stored view time stays, so the cooldown runs on.
			Abort();
			return;
		}

		if (string.IsNullOrEmpty(Instance.bannerURL) || string.IsNullOrEmpty(Instance.linkURL)) {
			if (CALVAVEXWrappersCore.LogLevel >= LogLevel.All) Debug.Log("CALVAVEX Cross Promotion: Aborted early - Image URL or link URL empty");
			return;
		}

		Instance.StartCoroutine(Instance.PullCrossPromoData());
	}

	IEnumerator PullCrossPromoData()
	{
		// An already visible panel is never reloaded.
		if (Container.activeSelf) yield break;

		Debug.Log("Checking for cross promotions: " + bannerURL);

		// Get image
		WWW imageWWW = new WWW(bannerURL);
		yield return imageWWW;
		if (!string.IsNullOrEmpty(imageWWW.error)) {
			if (CALVAVEXWrappersCore.LogLevel >= LogLevel.ErrorsAndInitialisation) Debug.Log("CALVAVEX Cross Promotion: Closed - Could not get cross promo image\n" + bannerURL + "\nError: " + imageWWW.error);
			// A failed load still records the view time, so the cooldown restarts as if the
			// banner had been seen; the banner never opened, so nothing is closed.
			StoreWasViewed();
			yield break;
		}
		// Each read of texture makes a new texture, so it is read once.
		bannerTexture = imageWWW.texture;
		if (bannerTexture == null) {
			if (CALVAVEXWrappersCore.LogLevel >= LogLevel.ErrorsAndInitialisation) Debug.Log("CALVAVEX Cross Promotion: Closed - Cross promo image corrupted or misssing\n" + bannerURL);
			StoreWasViewed();
			yield break;
		}
		bannerTexture.wrapMode = TextureWrapMode.Clamp;
		displayMaterial.mainTexture = bannerTexture;
		// Scale image
		float ratio = (float)bannerTexture.width / (float)bannerTexture.height;
		bannerHeight = Screen.height * 0.95f;
		bannerWidth = bannerHeight * ratio;
		if (bannerWidth > Screen.width * 0.95f) {
			ratio = (Screen.width * 0.95f) / bannerWidth;
			bannerWidth *= ratio;
			bannerHeight *= ratio;
		}
		// The quad scale is in units of screen height, which matches the camera's view height, so
		// 1824/1080 gives a width of about 1.69.
		displayQuad.localScale = new Vector3(bannerWidth / Screen.height, bannerHeight / Screen.height, 1f);
		// Both buttons sit 0.05 in from the bottom corners and in front of the quad.
		tickButton.localPosition = new Vector3(displayQuad.localScale.x * 0.5f - 0.05f, -displayQuad.localScale.y * 0.5f + 0.05f, -1f);
		crossButton.localPosition = new Vector3(-displayQuad.localScale.x * 0.5f + 0.05f, -displayQuad.localScale.y * 0.5f + 0.05f, -1f);

		Instance.OpenBanner();
	}

	private void OpenBanner()
	{
		if (Container.activeSelf) return;

		Time.timeScale = 0;
		cam.enabled = true;
		Container.SetActive(true);
		if ((CrossPromotionPanelActive) !=null) CrossPromotionPanelActive(true);
		IsBannerOpen = true;
		fading = true;
		fadeIn = true;
	}

	public void CloseBanner()
	{
		// Every close, including Escape and Abort, records the view time.
		StoreWasViewed();
		IsBannerOpen = false;
		fading = true;
		fadeIn = false;
	}

	private static void DestroyBanner()
	{
		IsBannerOpen = false;
		Time.timeScale = 1;
		if (Instance != null) {
			if (Instance.bannerTexture != null) Destroy(Instance.bannerTexture);
			Instance.Container.gameObject.SetActive(false);
			Instance.cam.enabled = false;
			if ((CrossPromotionPanelActive) !=null) CrossPromotionPanelActive(false);
		}
	}

	public static void Abort()
	{
		if (Instance == null) return;
		// A banner still loading is stopped before it opens.
		Instance.StopAllCoroutines();
		if (!IsBannerOpen)  return;
		if (CALVAVEXWrappersCore.LogLevel >= LogLevel.All) Debug.Log("CALVAVEX Cross Promotion: Cross promotion aborted");
		Instance.CloseBanner();
	}

	public void GoToLink()
	{
		if (!string.IsNullOrEmpty(trackingURL)) {
			WWW trackWWW = new WWW(trackingURL);
		}
		Application.OpenURL(linkURL);
	}

	private void OnApplicationFocus(bool focussed)
	{
		if (!focussed) {
			AppLostFocusTime = DateTime.UtcNow; //record the time that the app was paused
		}
		else if ((DateTime.UtcNow - AppLostFocusTime).TotalMinutes > 0.5f //see if app was put down for more than 30 seconds
		         && IsPastCooldown(out hoursSinceLastView) //have we passed the cooldown time before we want to show cross promotion
		         && CrossPromotionPanelAllowedToOpen != null
		         && CrossPromotionPanelAllowedToOpen()) {
			CALVAVEX_CrossPromotion.CreateCrossPromotion();
		}
	}
}
