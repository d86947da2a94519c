// Stand-in for the Google Mobile Ads plug-in (plain, not the vendor's code): no network. LoadAd marks the ad loaded
// and raises OnAdLoaded at once; a banner's Show/Hide set its visible flag; an interstitial is used up by Show.
// Each call logs one line. AdFailedToLoadEventArgs is the game's own (src/GoogleMobileAds/Api).
using System;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public enum Gender { Male = 1 }

    public enum AdPosition { Top }

    public class AdSize
    {
        public static readonly AdSize Banner = new AdSize(), IABBanner = new AdSize(), Leaderboard = new AdSize();
    }

    public class AdRequest
    {
        public class Builder
        {
            public Builder AddKeyword(string keyword) { return this; }
            public Builder SetGender(Gender gender) { return this; }
            public Builder SetBirthday(DateTime birthday) { return this; }
            public Builder TagForChildDirectedTreatment(bool tag) { return this; }
            public AdRequest Build() { return new AdRequest(); }
        }
    }

    public static class MobileAds
    {
        public static void Initialize(string appId) { Debug.Log("MobileAds.Initialize " + appId); }
        public static void SetiOSAppPauseOnBackground(bool pause) { }
    }

    public class BannerView
    {
        public event EventHandler<EventArgs> OnAdLoaded, OnAdOpening, OnAdClosed, OnAdLeavingApplication;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public readonly AdPosition position;
        public bool isLoaded, isVisible;

        public BannerView(string adUnitId, AdSize size, AdPosition position)
        {
            this.position = position;
        }

        public void LoadAd(AdRequest request)
        {
            Debug.Log("BannerView.LoadAd " + position);
            isLoaded = true;
            isVisible = true;
            if (OnAdLoaded != null) OnAdLoaded(this, EventArgs.Empty);
        }

        public void Show() { Debug.Log("BannerView.Show"); isVisible = true; }
        public void Hide() { Debug.Log("BannerView.Hide"); isVisible = false; }
        public void Destroy() { Debug.Log("BannerView.Destroy"); isVisible = false; }
    }

    public class InterstitialAd
    {
        public event EventHandler<EventArgs> OnAdLoaded, OnAdOpening, OnAdClosed, OnAdLeavingApplication;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        bool loaded;
        public int shownCount;

        public InterstitialAd(string adUnitId) { }

        public void LoadAd(AdRequest request)
        {
            Debug.Log("InterstitialAd.LoadAd");
            loaded = true;
            if (OnAdLoaded != null) OnAdLoaded(this, EventArgs.Empty);
        }

        public bool IsLoaded() { return loaded; }

        public void Destroy() { Debug.Log("InterstitialAd.Destroy"); loaded = false; }

        // The ad opens and is closed at once; it is used up until the next LoadAd.
        public void Show()
        {
            if (!loaded) return;
            Debug.Log("InterstitialAd.Show");
            loaded = false;
            shownCount++;
            if (OnAdOpening != null) OnAdOpening(this, EventArgs.Empty);
            if (OnAdClosed != null) OnAdClosed(this, EventArgs.Empty);
        }
    }
}
