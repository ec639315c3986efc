/*
 * Wraps Google Mobile Ads banner, interstitial and rewarded ads behind a singleton reached through
 * Use. Awake starts the SDK and loads a hidden menu banner. Start loads the rewarded and
 * interstitial ads only when the saved options allow ads. The show paths release the game camera
 * by setting its accessToSwapLocations flag to true, either at once or from an ad event handler,
 * and callers that cleared that flag wait on it to continue. A rewarded ad that cannot load or
 * show falls back to an interstitial, and a closed or rewarded ad is replaced by a freshly loaded
 * one.
 */
using System;
using UnityEngine;
using GoogleMobileAds;
using GoogleMobileAds.Api;
using GoogleMobileAds.Common;

namespace Privatro.Brivinia {
    public class AdsManager : MonoBehaviour {
        /// <summary>
        /// Set in Awake, so Use returns null until this component has woken, and a later instance's
        /// Awake replaces the earlier one.
        /// </summary>
        private static AdsManager m_instance;
        public static AdsManager Use {
            get {
                return m_instance;
            }
        }

        /// <summary>
        /// Ad unit identifiers passed to the SDK; the app identifier goes to Initialize and the
        /// others to each ad object.
        /// </summary>
        private const string appID = "ca-app-pub-0000000000000000~0000000000";
        private const string menuBannerAd = "ca-app-pub-0000000000000000/0000000001";
        private const string interstitialAd = "ca-app-pub-0000000000000000/0000000002";
        private const string supportDevelopersAd = "ca-app-pub-0000000000000000/0000000003";

        private RewardedAd m_supportTheDevelopersAd;
        private InterstitialAd m_interstitialAd;
        private BannerView m_menuBanner;
        
        private void Awake () {
            m_instance = this;
            // The SDK is initialized before any ad object is created below.
            MobileAds.Initialize(appID);
            LoadBannerAd();
        }

        private void Start () {
            // With ads off, the rewarded and interstitial fields stay null; both show methods test
            // showAds first, so they never reach those fields in that case.
            if (Options.Use.saveData.showAds == false)
                return;

            LoadSupportTheDevelopersAd();

            LoadInterstitialAd();
            // These handlers release the camera when this interstitial closes or fails to load.
            m_interstitialAd.OnAdClosed += HandleIntarsitialAdClosed;
            m_interstitialAd.OnAdFailedToLoad += HandleIntarsitialAdFailedToLoad;
        }

        private void LoadBannerAd () {
            m_menuBanner = new BannerView(menuBannerAd, AdSize.Banner, AdPosition.Top);
            m_menuBanner.LoadAd(new AdRequest.Builder().Build());
            // The banner loads hidden, and the menu decides when it appears through
            // MenuBannerAdShow.
            m_menuBanner.Hide();
        }
        
        //MenuUI
        public void MenuBannerAdShow () {
            if (Options.Use.saveData.showAds == false)
                return;

            // Any exception from the banner is swallowed so the menu keeps working without it.
            try {
                m_menuBanner.Show();
            } catch {

            }
        }

        /// <summary>
        /// Hiding ignores showAds, so a banner shown earlier can still be hidden after ads are
        /// turned off.
        /// </summary>
        public void MenuBannerAdHide () {
            try {
                m_menuBanner.Hide();
            } catch {

            }
        }

        //InterstitialAd
        private void LoadInterstitialAd () {
            m_interstitialAd = new InterstitialAd(interstitialAd);
            m_interstitialAd.LoadAd(new AdRequest.Builder().Build());
        }

        private void LoadSupportTheDevelopersAd () {
            m_supportTheDevelopersAd = new RewardedAd(supportDevelopersAd);
            // Each new ad needs the handlers, or its close never gives the camera back.
            m_supportTheDevelopersAd.OnAdClosed += HandleRewardedAdClosed;
            m_supportTheDevelopersAd.OnUserEarnedReward += HandleUserEarnedReward;
            m_supportTheDevelopersAd.OnAdFailedToLoad += HandleRewardedAdFailedToLoad;
            m_supportTheDevelopersAd.OnAdFailedToShow += HandleRewardedAdFailedToShow;
            m_supportTheDevelopersAd.LoadAd(new AdRequest.Builder().Build());
        }

        //IntarstitialAd Controller
        private void HandleIntarsitialAdClosed (object sender, EventArgs args) {
            Manager.Use.gameCamera.accessToSwapLocations = true;
        }

        private void HandleIntarsitialAdFailedToLoad (object sender, EventArgs args) {
            Manager.Use.gameCamera.accessToSwapLocations = true;
        }

        //SupportTheDevelopersAd Controllers
        private void HandleRewardedAdFailedToLoad (object sender, AdErrorEventArgs args) {
            // A rewarded ad that fails to load is replaced by an interstitial, which also releases
            // the camera.
            ShowInterstitialAd();
        }

        private void HandleRewardedAdFailedToShow (object sender, AdErrorEventArgs args) {
            ShowInterstitialAd();
        }

        private void HandleRewardedAdClosed (object sender, EventArgs args) {
            // A fresh rewarded ad is loaded for the next request before the camera is released.
            LoadSupportTheDevelopersAd();
            Manager.Use.gameCamera.accessToSwapLocations = true;
        }
        
        private void HandleUserEarnedReward (object sender, Reward args) {
            LoadSupportTheDevelopersAd();
            // Posts a localized thank-you message with a value of 5, then releases the camera.
            MessageArray.messages.Add(new MessageArray.Message(Localization.Use.Translate("Messages", "Thanks_So_Much"), 5));
            Manager.Use.gameCamera.accessToSwapLocations = true;
        }

        //Ads Callers
        public void ShowSupportTheDevelopersAd () {
            if (Options.Use.saveData.showAds == false) {
                Manager.Use.gameCamera.accessToSwapLocations = true;
                return;
            }
           
            // If the rewarded ad is not ready yet, an interstitial is shown instead.
            if (m_supportTheDevelopersAd.IsLoaded()) {
                m_supportTheDevelopersAd.Show();
            } else {
                ShowInterstitialAd();
                return;
            }
        }

        public void ShowInterstitialAd () {
            if (Options.Use.saveData.showAds == false) {
                Manager.Use.gameCamera.accessToSwapLocations = true;
                return;
            }

            if (m_interstitialAd.IsLoaded()) {
                m_interstitialAd.Show();
                // The camera is released right after Show is called, not when the interstitial
                // closes.
                Manager.Use.gameCamera.accessToSwapLocations = true;
            } else {
                Manager.Use.gameCamera.accessToSwapLocations = true;
            }

            // A new interstitial is created and loaded after every call that reaches this line,
            // whether or not one was shown.
            LoadInterstitialAd();
        }
    }
}
