using UnityEngine;
using Heyzap;
using System.Collections.Generic;

public class Ads : MonoBehaviour
{
	private const int simulateFailureRate = 0;
	

	int tries = 0;
	int numInterstitialsShown = 0;
	bool interstitialRequested = false;

	float nextInterstitialTime = 0;
	float lastInterstitialRequestTime = -9999;

	bool bannerInitialized = false;
	bool showingBanner = false;

	
	public GameObject adBannerTestObject;

	/// <summary>
	/// Only the first instance is kept; any later copy destroys its own GameObject.
	/// </summary>
	static Ads instance;
	bool debugLog = BuildSettings.DEV_BUILD;

	public string heyzapPublisherId = "YOUR_HEYZAP_PUBLISHER_ID";

	public event System.Action onInterstitialShown;

	void Awake ()
	{
		if (instance != null)
		{
			Destroy(gameObject);
			return;
		}

		instance = this;
		if (!debugLog)
			debugLog = Application.isEditor;

		HeyzapAds.Start(heyzapPublisherId, HeyzapAds.FLAG_NO_OPTIONS);
		HZInterstitialAd.SetDisplayListener(InterstitialListener);
		HZVideoAd.SetDisplayListener(VideoListener);
		HZBannerAd.SetDisplayListener(BannerListener);

		RequestInterstitial();
	}


	void BannerListener (string adState, string adTag)
	{
		if (adState == "loaded")
		{
			// Hide a banner that finished loading after its placement ended
			if (!showingBanner)
				EndBannerPlacement(true);
		}
		if (adState == "click") 
		{
			// Handle the click event
			bcAnalytics.LogEvent(AnalyticEvent.BannerAdClicked);
		}
	}

	void InterstitialListener (string adState, string adTag)
	{
		if (adState == "show")
		{
			// Ad was just shown.  Pause the game and update the state here.
			OnInterstitialShown(isVideoAd: false);
		}
		if (adState == "hide")
		{
			// Resume the game and update the state.
			OnInterstitialHidden(isVideoAd: false);
		}
		if (adState == "failed")
		{
			// The ad failed to show. You should continue the game and update the app's state as if the ad was dismissed.
			OnInterstitialFailedToShow(isVideoAd: false);
		}
		if (adState ==  "available")
		{
			// An interstitial ad is now loaded and can be shown immediately.
			OnInterstitialLoaded(isVideoAd: false);
		}
		if (adState == "fetch_failed" )
		{
			// The ad failed to load.  You may want to try fetching again.
			OnInterstitialFailedToLoad(isVideoAd: false);
		}
		if (adState == "click" )
		{
			// The user clicked on the ad
			bcAnalytics.LogEventWithParameters(AnalyticEvent.InterstitialClicked, new Dictionary<string, string>{{"isHZVideo", "false"}});
		}
	}

	void VideoListener (string adState, string adTag)
	{
		if (adState == "show")
		{
			// Ad was just shown.  Pause the game and update the state here.
			OnInterstitialShown(isVideoAd: true);
		}
		if (adState == "hide")
		{
			// Resume the game and update the state.
			OnInterstitialHidden(isVideoAd: true);
		}
		if (adState == "failed")
		{
			// The ad failed to show. You should continue the game and update the app's state as if the ad was dismissed.
			OnInterstitialFailedToShow(isVideoAd: true);
		}
		if (adState ==  "available")
		{
			// An interstitial ad is now loaded and can be shown immediately.
			OnInterstitialLoaded(isVideoAd: true);
		}
		if (adState == "fetch_failed" )
		{
			// The ad failed to load.  You may want to try fetching again.
			OnInterstitialFailedToLoad(isVideoAd: true);
		}
		if (adState == "click" )
		{
			// The user clicked on the ad
			bcAnalytics.LogEventWithParameters(AnalyticEvent.InterstitialClicked, new Dictionary<string, string>{{"isHZVideo", "true"}});
		}
	}

	void OnInterstitialShown(bool isVideoAd)
	{
		numInterstitialsShown++;
		if (debugLog)
			Debug.Log("Ads: INTERSTITIAL SHOWN NOW (video=" + isVideoAd + ")");
		if (onInterstitialShown != null)
			onInterstitialShown();
		
		if (bcGame.instance != null)
			bcGame.instance.soundSys.StartMusicFade(MusicFade.DUCK_MUSIC_AD, 0.5f);

		if (Application.isEditor)
		{
			// In the editor no SDK hide event comes, so hiding is simulated 5 seconds after the
			// show.
			Garletec.Async.Wait(this, 5f, () =>
			{
				OnInterstitialHidden(isVideoAd);
			});
		}
	}

	void OnInterstitialHidden(bool isVideoAd)
	{
		interstitialRequested = false;
		// The next interstitial may not show before the server-set gap after this one closes.
		nextInterstitialTime = Time.realtimeSinceStartup + ServerConfig.instance.data.timeBetweenInterstitials;
		if (debugLog)
			Debug.Log("Ads: INTERSTITIAL HIDDEN (video=" + isVideoAd + ", nextInterstitialTime=" + nextInterstitialTime + ", time=" + Time.realtimeSinceStartup + ")");
		
		if (bcGame.instance != null)
			bcGame.instance.soundSys.StartMusicFade(MusicFade.UNDUCK_MUSIC_AD, 0.5f);
	}

	void OnInterstitialFailedToLoad(bool isVideoAd)
	{
		if (debugLog)
			Debug.Log("Ads: INTERSTITIAL FAILED TO LOAD (video=" + isVideoAd + ")");

		// When a video fails to load, a normal interstitial is fetched as a fallback.
		if (isVideoAd && !HZInterstitialAd.IsAvailable())
		{
			HZInterstitialAd.Fetch();
		}

		interstitialRequested = false;
	}

	void OnInterstitialFailedToShow(bool isVideoAd)
	{
		if (debugLog)
			Debug.Log("Ads: INTERSTITIAL FAILED TO SHOW (video=" + isVideoAd + ")");

		// When a video fails to show, a normal interstitial is shown in its place; the request
		// stays open until that one ends.
		if (isVideoAd)
		{
			HZInterstitialAd.Show();
		}
		else
		{
			interstitialRequested = false;
		}
	}
	
	void OnInterstitialLoaded(bool isVideoAd)
	{
		if (debugLog)
			Debug.Log("Ads: INTERSTITIAL LOADED (video=" + isVideoAd + ")");
	}

	void RequestInterstitial()
	{
		// Allows at most one request every 10 seconds of real time.
		if (Time.realtimeSinceStartup - lastInterstitialRequestTime < 10)
			return;

		if (debugLog)
			Debug.Log("Ads: Requesting interstitial (time=" + Time.realtimeSinceStartup + ")");
		
		lastInterstitialRequestTime = Time.realtimeSinceStartup;
		
		// Request an interstitial ad be fetched.
		HZVideoAd.Fetch();
		interstitialRequested = true;

		if (Application.isEditor)
		{
			// The editor has no SDK callbacks, so a load result is simulated after 5 to 15
			// seconds.
			Garletec.Async.Wait(this, Random.Range(5, 15), () =>
			{
				// simulate a random failure rate
				if (Random.Range(0, 100) < simulateFailureRate)
					OnInterstitialFailedToLoad(isVideoAd: true);
				else
					OnInterstitialLoaded(isVideoAd: true);
			});
		}
	}
	
	public void BeginBannerPlacement ()
	{
		if (debugLog)
			Debug.Log("Ads: Showing banner");
		
		if (Application.isEditor)
			Garletec.Async.Wait(this, Random.Range(0.0f, 3.0f), () =>
			{
				adBannerTestObject.SetActive(true);
				BannerListener("loaded", string.Empty);
			}, true);
		else
            HZBannerAd.ShowWithOptions(new HZBannerShowOptions { Position = HZBannerShowOptions.POSITION_TOP});

		// Set right away, before the editor's delayed load runs, so the listener's check sees the
		// placement as active.
		showingBanner = true;
	}

	public void EndBannerPlacement(bool force = false)
	{
		if (!showingBanner && !force)
			return;

		if (debugLog)
			Debug.Log("Ads: Hiding banner" + (force? " (Force Close)" : string.Empty));

		if (Application.isEditor)
			adBannerTestObject.SetActive(false);
		else
			HZBannerAd.Hide();
		showingBanner = false;
	}
	
	
	
	/// <summary>
	/// The first ad needs the server-set number of tries; after that only the time gap counts.
	/// Returns true when an ad will be shown after the delay.
	/// </summary>
	public bool InterstitialPlacement (bool incrementTries, bool force = false, float delay = 0)
	{
		if (incrementTries)
			tries++;

		bool willShow = false;

		if (numInterstitialsShown == 0)
		{
			if (tries >= ServerConfig.instance.data.triesBeforeFirstInterstitial)
				willShow = true;
		}
		else if (Time.realtimeSinceStartup > nextInterstitialTime) // is right time
		{
			willShow = true;	
		}
		

		// no ad is loaded, so nothing can be shown
		if (!HZVideoAd.IsAvailable() && !HZInterstitialAd.IsAvailable() && !Application.isEditor)
		{
			willShow = false;
		}

		if (willShow)
		{
			if (debugLog)
				Debug.Log("Ads: Showing interstitial (time=" + Time.realtimeSinceStartup + ", numShown=" + numInterstitialsShown + ", nextTime=" + nextInterstitialTime + ")");
			
			Garletec.Async.Wait(this, delay, () =>
			{
				// Prefers a video ad and falls back to a normal interstitial.
				if (HZVideoAd.IsAvailable())
				{
					HZVideoAd.Show();
				}
				else
				{
					HZInterstitialAd.Show();	
				}
				if (Application.isEditor)
				{
					OnInterstitialShown(isVideoAd: true);
				}
			});

			return true;
		}
		return false;
	}

	void Update()
	{
		// Starts fetching once the next allowed show time is within the server-set load time,
		// unless a request is already open.
		if (!interstitialRequested && nextInterstitialTime - Time.realtimeSinceStartup < ServerConfig.instance.data.interstitialLoadTime)
			RequestInterstitial();

		
		// User has pressed the back button so dismiss any ads
		if (Input.GetKeyUp(KeyCode.Escape) == true)
			HeyzapAds.OnBackPressed();
	}

	public static void Test()
	{
		HeyzapAds.ShowMediationTestSuite();
	}
}
