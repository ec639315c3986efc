// Stand-in for Google Mobile Ads (GoogleMobileAds.Api): an ad service with no network. Every ad
// loads at once; Show writes a line to the log and raises the ad's closed event. Nobody watches a
// rewarded ad to its end, so there is no reward, unless a test's own call sets watchedToEnd.
using System;
using GoogleMobileAds.Common;
using UnityEngine;

namespace GoogleMobileAds.Common
{
    public class AdErrorEventArgs : EventArgs
    {
    }
}

namespace GoogleMobileAds.Api
{
    public static class MobileAds
    {
        public static void Initialize(string appId)
        {
        }
    }

    public class AdSize
    {
        public static readonly AdSize Banner = new AdSize();
    }

    public enum AdPosition
    {
        Top,
        Bottom
    }

    public class AdRequest
    {
        public class Builder
        {
            public AdRequest Build() => new AdRequest();
        }
    }

    public class Reward : EventArgs
    {
    }

    public class BannerView
    {
        public BannerView(string adUnitId, AdSize adSize, AdPosition position)
        {
        }

        public void LoadAd(AdRequest request)
        {
        }

        public void Show() => Debug.Log("Ad: banner shown");
        public void Hide() => Debug.Log("Ad: banner hidden");
    }

    public class InterstitialAd
    {
        private bool m_loaded;

        public InterstitialAd(string adUnitId)
        {
        }

        public event EventHandler<EventArgs> OnAdClosed;
        public event EventHandler<AdErrorEventArgs> OnAdFailedToLoad;

        public void LoadAd(AdRequest request) => m_loaded = true;
        public bool IsLoaded() => m_loaded;

        public void Show()
        {
            m_loaded = false;
            Debug.Log("Ad: interstitial shown");
            OnAdClosed?.Invoke(this, EventArgs.Empty);
        }
    }

    public class RewardedAd
    {
        /// <summary>
        /// Set only by a test's own call: the player watches the next rewarded ad to its end.
        /// </summary>
        public static bool watchedToEnd;

        private bool m_loaded;

        public RewardedAd(string adUnitId)
        {
        }

        public event EventHandler<EventArgs> OnAdClosed;
        public event EventHandler<Reward> OnUserEarnedReward;
        public event EventHandler<AdErrorEventArgs> OnAdFailedToLoad;
        public event EventHandler<AdErrorEventArgs> OnAdFailedToShow;

        public void LoadAd(AdRequest request) => m_loaded = true;
        public bool IsLoaded() => m_loaded;

        public void Show()
        {
            m_loaded = false;
            Debug.Log("Ad: rewarded ad shown");
            if (watchedToEnd) OnUserEarnedReward?.Invoke(this, new Reward());
            OnAdClosed?.Invoke(this, EventArgs.Empty);
        }
    }
}
