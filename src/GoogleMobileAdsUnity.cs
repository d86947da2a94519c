/*
 * Wraps the mobile ads SDK in static state. The static constructor runs on first use of the class
 * and initializes the SDK only when PersistentData.showAds is set. RequestBanner and
 * RequestInterstitial each destroy the earlier ad object, build a new one, store it in a static
 * field, attach the event handlers and start loading; the show, hide and destroy calls then act on
 * whatever object those fields hold. Every handler only writes a status message into logValue.
 */
using System;
using GoogleMobileAds.Api;

// Example script showing how to invoke the Google Mobile Ads Unity plugin.
public static class GoogleMobileAdsUnity
{

  public static BannerView bannerView;
  public static InterstitialAd interstitial;
  /// <summary>
  /// Holds only the latest event message, because each handler replaces it.
  /// </summary>
  public static string logValue = string.Empty;

  static GoogleMobileAdsUnity()
  {
    // When ads are off, the SDK is never initialized, but the request and show methods below
    // remain callable.
    if (!PersistentData.Instance.showAds)
    {
      return;
    }

    string appId = "ca-app-pub-0000000000000000~0000000000";

    MobileAds.SetiOSAppPauseOnBackground(true);

    // Initialize the Google Mobile Ads SDK.
    MobileAds.Initialize(appId);

    UnityEngine.Debug.Log("GoogleMobileAdsUnity CONSTRUCTOR");
  }

  // Returns an ad request with custom ad targeting.
  private static AdRequest createAdRequest()
  {
    return new AdRequest.Builder()
        .AddKeyword("game")
        .SetGender(Gender.Male)
        .SetBirthday(new DateTime(1990, 1, 1))
        .TagForChildDirectedTreatment(false)
        .Build();
  }

  public static void RequestBanner()
  {
    string adUnitId = "ca-app-pub-0000000000000000/0000000000";

    float screenHeight = 0;
    float screenWidth = 0;
    // If dpi is reported as 0, both sizes stay 0, screenInches becomes 0, and the plain Banner
    // size is chosen.
    if(UnityEngine.Screen.dpi != 0)
    {
      screenWidth = UnityEngine.Screen.width / UnityEngine.Screen.dpi;
      screenHeight = UnityEngine.Screen.height / UnityEngine.Screen.dpi;
    }

    // Diagonal in inches: 1080 x 1920 at 480 dpi gives 2.25 by 4 inches, about 4.6 diagonal, so
    // Banner; 1536 x 2048 at 264 dpi gives about 9.7, so IABBanner; above 10 picks Leaderboard.
    float screenInches = UnityEngine.Mathf.Sqrt(screenWidth * screenWidth + screenHeight * screenHeight);

    UnityEngine.Debug.Log("screenInches " + screenInches);

    AdSize bannerSize = AdSize.Banner;
    if(screenInches > 10 && screenInches != 0)
    {
      bannerSize = AdSize.Leaderboard;
    }
    else if(screenInches > 6 && screenInches != 0)
    {
      bannerSize = AdSize.IABBanner;
    }
    else
    {
      bannerSize = AdSize.Banner;
    }
    // An earlier banner is destroyed first, as only the newest one stays reachable.
    if (bannerView != null)
    {
      bannerView.Destroy();
    }

    // Create a banner at the top of the screen.
    bannerView = new BannerView(adUnitId, bannerSize, AdPosition.Top);

    // Register for ad events.
    bannerView.OnAdLoaded += HandleAdLoaded;
    bannerView.OnAdFailedToLoad += HandleAdFailedToLoad;
    bannerView.OnAdOpening += HandleAdOpening;
    bannerView.OnAdClosed += HandleAdClosed;
    bannerView.OnAdLeavingApplication += HandleAdLeavingApplication;

    // Load a banner ad.
    bannerView.LoadAd(createAdRequest());
  }

  /// <summary>
  /// ShowBanner, HideBanner and DestroyBanner need RequestBanner to have run first, because
  /// bannerView is null until then. Each RequestBanner call destroys the earlier banner and
  /// overwrites the field, so these methods act only on the most recent banner.
  /// </summary>
  public static void ShowBanner()
  {
    bannerView.Show();
  }

  public static void HideBanner()
  {
    bannerView.Hide();
  }

  public static void DestroyBanner()
  {
    bannerView.Destroy();
  }

  public static void RequestInterstitial()
  {
    string adUnitId = "ca-app-pub-0000000000000000/1111111111";

    // An earlier interstitial is destroyed first, as only the newest one stays reachable.
    if (interstitial != null)
    {
      interstitial.Destroy();
    }

    // Create an interstitial.
    interstitial = new InterstitialAd(adUnitId);

    // Register for ad events.
    interstitial.OnAdLoaded += HandleInterstitialLoaded;
    interstitial.OnAdFailedToLoad += HandleInterstitialFailedToLoad;
    interstitial.OnAdOpening += HandleInterstitialOpened;
    interstitial.OnAdClosed += HandleInterstitialClosed;
    interstitial.OnAdLeavingApplication += HandleInterstitialLeftApplication;
    // Load an interstitial ad.
    interstitial.LoadAd(createAdRequest());
  }

  /// <summary>
  /// RequestInterstitial must have run first so that interstitial is set. If loading has not
  /// finished, this only records a notice in logValue and returns, so the caller has to try again
  /// later.
  /// </summary>
  public static void ShowInterstitial()
  {
    if (interstitial.IsLoaded())
    {
      interstitial.Show();
    }
    else
    {
      logValue = "Interstitial is not ready yet.";
    }
  }

  #region Banner callback handlers

  public static void HandleAdLoaded(object sender, EventArgs args)
  {
    logValue = "HandleAdLoaded event received.";
  }

  public static void HandleAdFailedToLoad(object sender, AdFailedToLoadEventArgs args)
  {
    logValue = "HandleFailedToReceiveAd event received with message: " + args.Message;
  }

  public static void HandleAdOpening(object sender, EventArgs args)
  {
    logValue = "HandleAdOpening event received";
  }

  public static void HandleAdClosed(object sender, EventArgs args)
  {
    logValue = "HandleAdClosed event received";
  }

  public static void HandleAdLeavingApplication(object sender, EventArgs args)
  {
    logValue = "HandleAdLeavingApplication event received";
  }

  #endregion

  #region Interstitial callback handlers

  public static void HandleInterstitialLoaded(object sender, EventArgs args)
  {
    logValue = "HandleInterstitialLoaded event received.";
  }

  public static void HandleInterstitialFailedToLoad(object sender, AdFailedToLoadEventArgs args)
  {
    // The SDK's failure text is appended, so the reason stays in logValue until the next event
    // replaces it.
    logValue = "HandleInterstitialFailedToLoad event received with message: " + args.Message;
  }

  public static void HandleInterstitialOpened(object sender, EventArgs args)
  {
    logValue = "HandleInterstitialOpened event received";
  }

  public static void HandleInterstitialClosed(object sender, EventArgs args)
  {
    logValue = "HandleInterstitialClosed event received";
  }

  public static void HandleInterstitialLeftApplication(object sender, EventArgs args)
  {
    logValue = "HandleInterstitialLeftApplication event received";
  }

  #endregion
}
