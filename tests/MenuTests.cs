/*
 * Drives the menu scene through Play and Host and checks what a player would see. It covers
 * options saved across pause, quit and scene loads, mute flags reaching audio sources,
 * translations and the language picker, panel swaps, social links, donation tiers, ads, Play Games
 * sign-in and the frame rate labels. Each test begins with Play.Start, which deletes the saved
 * prefs and resets the static fakes, so a test sees only what it set itself. Restart reloads scene
 * 0 without saving, which is how the tests tell what a given save step wrote. Assertions read live
 * objects through Saved, Play.Get and Play.log, so they come after the frame that applies a
 * change.
 */
using System;
using System.Linq;
using System.Reflection;
using GooglePlayGames;
using GoogleMobileAds.Api;
using Privatro.Brivinia.Start;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Privatro.Brivinia.Tests
{
    /// <summary>
    /// The menu's side: options, translations, the language picker, the panels, donations, ads,
    /// Play Games and the frame rate readout.
    /// </summary>
    public class MenuTests
    {
        /// <summary>
        /// The closing line every donation adds after its tier message, and the only line a repeat
        /// or a consumable purchase shows.
        /// </summary>
        private const string Thanks = "Thank you for your support!";

        /// <summary>
        /// Read through Options.Use on each access, so after a restart or a scene load it points at
        /// the new scene's options object, not the one the test began with.
        /// </summary>
        private static SaveData Saved => Options.Use.saveData;

        /// <summary>
        /// The next start, without saving anything first.
        /// </summary>
        private static void Restart()
        {
            // Reloads scene 0 directly, not the scene 1 that Play.Start registers, and runs one
            // frame so the new objects have woken and read their saved options.
            Host.LoadScene(0);
            Host.Frame();
        }

        [Fact]
        public void OptionsStartWithTheDefaultsAndAreSavedOnPauseQuitAndSceneLoadForTheNextStart()
        {
            Play.Start();
            Assert.False(PlayerPrefs.HasKey("Options"));
            Options.Use.GetSaveData();
            // The first start writes no "Options" key until GetSaveData runs, and it then holds
            // the defaults. The defaults are compared as JSON because the assertion checks every
            // serialized field at once.
            Assert.Equal(JsonUtility.ToJson(new SaveData(true, false, "", true, "Default", true, true, true, true, false)), JsonUtility.ToJson(Saved));

            Saved.vibration = false;
            // Restart saves nothing, so the false flag after it can only come from the save that
            // the pause made.
            Host.Pause(true);
            Restart();
            Assert.False(Saved.vibration);

            Saved.dialoguesAnimationSpeed = "Fast";
            Host.Quit();
            Restart();
            Assert.Equal("Fast", Saved.dialoguesAnimationSpeed);

            Saved.isSmoothing = false;
            // A scene load through the Manager saves too. The second assertion shows that the
            // earlier values saved by the pause survive this save.
            Manager.Use.LoadScene(0);
            Assert.False(Saved.isSmoothing);
            Assert.False(Saved.vibration);
        }

        [Fact]
        public void SavedMuteFlagsMuteTheNewMusicAndAmbientAndReachThePlayingOnes()
        {
            Play.Start("en");
            Saved.enableMusic = false;
            Saved.enableSFX = false;
            // Quitting saves both mute flags. The restart then builds new tracks that must pick
            // the flags up as they start.
            Host.Quit();
            Restart();
            var music = Play.Get<AudioSource>("Silence (Music Track)");
            var ambient = Play.Get<AudioSource>("Silence (Ambient Track)");
            Assert.True(music.mute);
            Assert.True(ambient.mute);

            Saved.enableMusic = true;
            Saved.enableSFX = true;
            // Saving and reading back the options pushes the flags onto the sources that are
            // already playing. The same two objects found before are now unmuted.
            Options.Use.SetSaveData();
            Options.Use.GetSaveData();
            Assert.False(music.mute);
            Assert.False(ambient.mute);
        }

        [Fact]
        public void ALanguageLoadsEveryGroupAnUnknownGroupIsMissingAndAReloadTellsTheSubscribers()
        {
            Play.Start("en");
            int updates = 0;
            Localization.UpdateLocalizationHandler count = () => updates++;
            // The subscriber is attached only around SetLanguage, so the count proves that exactly
            // one notification comes from a language change.
            Localization.Use.onUpdateLocalization += count;
            Options.Use.SetLanguage("ru");
            Localization.Use.onUpdateLocalization -= count;

            Assert.Equal(1, updates);
            Assert.Equal("Звук", Localization.Use.Translate("Options", "Sound"));
            Assert.Equal("Поделиться через", Localization.Use.Translate("Interface", "Share"));
            Assert.Equal("Реклама отключена", Localization.Use.Translate("Messages", "Remove_Ads"));
            Assert.Equal("Привет!", Localization.Use.Translate("Dialogues", "Tutorial_0_Answer"));
            Assert.Equal("Карта", Localization.Use.Translate("Quests", "Quest_Map"));
            // "Sounds" is not one of the loaded groups, so the lookup falls back to the "Missing"
            // text instead of throwing.
            Assert.Equal("Missing", Localization.Use.Translate("Sounds", "Sound"));
        }

        [Fact]
        public void TheSoundCategoryLinesFitItsTranslationAndResizeOnALanguageChangeOnlyWhileShown()
        {
            Play.Start("en");
            Play.Tap("Options");
            // Panel 600, offset 10, 7 px a character: 300 - 5 * 7 / 2 - 20.
            AssertCategory("Sound", 262.5f);
            Options.Use.SetLanguage("ru");
            // Four characters: 300 - 4 * 7 / 2 - 20 = 266, so the shorter word gives longer lines.
            AssertCategory("Звук", 266f);

            Play.Tap("Options Back");
            Options.Use.SetLanguage("en");
            // While the panel is hidden, the language change leaves the category text empty.
            // Reopening the panel fills it again and gives the lines back their 262.5 width.
            Assert.Equal("", Play.Text("Sound Category Text"));
            Play.Tap("Options");
            AssertCategory("Sound", 262.5f);
        }

        private static void AssertCategory(string text, float width)
        {
            Assert.Equal(text, Play.Text("Sound Category Text"));
            // The two lines mirror each other: the left one sits 10 px right of its anchor and the
            // right one 10 px left of its anchor, both with the same width.
            foreach (var (line, x) in new[] { ("Left Line", 10f), ("Right Line", -10f) })
            {
                var rect = Play.Get<RectTransform>(line);
                Assert.Equal(width, rect.sizeDelta.x);
                Assert.Equal(x, rect.anchoredPosition.x);
            }
        }

        [Fact]
        public void ThePickerStepsBackToTheFirstLanguageAndConfirmAppliesIt()
        {
            Play.Start("ru");
            // The window is switched on by hand, and the frame lets it set its label and buttons
            // from the saved language.
            Play.Get<GameObject>("Language Window").SetActive(true);
            Host.Frame();

            // From the saved "ru", one step back reaches English, which is the first entry.
            // Previous is disabled there, and the saved language stays "ru" until Confirm.
            Play.Tap("Previous Language");
            Assert.Equal("English", Play.Text("Language Label"));
            Assert.False(Play.Get<Button>("Previous Language").interactable);
            Assert.True(Play.Get<Button>("Next Language").interactable);
            Assert.Equal("ru", Saved.currentLanguage);

            Play.Tap("Confirm Language");
            Assert.Equal("en", Saved.currentLanguage);
            Assert.Equal("Sound", Localization.Use.Translate("Options", "Sound"));
        }

        [Fact]
        public void ASavedLanguageWithoutTranslationsIsMissingUntilThePickerOpensOnTheFirst()
        {
            // A saved language with no translation files leaves every lookup at "Missing".
            Play.Start("de");
            Assert.Equal("Missing", Localization.Use.Translate("Options", "Sound"));

            // Opening the picker on an unknown language falls back to the first entry and saves
            // "en" at once, without a confirm, and the translations load with it.
            Play.Get<GameObject>("Language Window").SetActive(true);
            Host.Frame();
            Assert.Equal("English", Play.Text("Language Label"));
            Assert.False(Play.Get<Button>("Previous Language").interactable);
            Assert.Equal("en", Saved.currentLanguage);
            Assert.Equal("Sound", Localization.Use.Translate("Options", "Sound"));
        }

        [Fact]
        public void EachMenuPanelSwapsWithTheEpisodesAndTheDeveloperOnesNeedADeveloper()
        {
            Play.Start("en");
            Assert.False(Play.Active("Developer Options"));
            // Play.Tap inside the loop asserts that each button takes the tap, so after this
            // sign-in the Developer Options button must be live.
            PlayGamesPlatform.signedInUserName = "dev_user_one";
            Manager.Use.ShowAchievementsList();
            Host.Frame();
            // Both contents are scrolled away from zero first, so the closing assertions prove
            // that opening or closing a panel puts the scroll back.
            Play.Get<RectTransform>("Options Content").anchoredPosition = new Vector2(0, 300);
            Play.Get<RectTransform>("Developer Options Content").anchoredPosition = new Vector2(0, 300);

            foreach (var (button, panel) in new[] { ("Options", "Options Panel"), ("Developer Options", "Developer Options Panel"), ("Support", "Support Panel") })
            {
                Play.Tap(button);
                Assert.True(Play.Active(panel));
                Assert.False(Play.Active("Episodes"));
                Play.Tap($"{button} Back");
                Assert.False(Play.Active(panel));
                Assert.True(Play.Active("Episodes"));
            }
            Assert.Equal(Vector2.zero, Play.Get<RectTransform>("Options Content").anchoredPosition);
            Assert.Equal(Vector2.zero, Play.Get<RectTransform>("Developer Options Content").anchoredPosition);
        }

        [Fact]
        public void TheSocialButtonsOpenTheirAddressesAndShareSendsTheTranslatedMessageWithTheStoreLink()
        {
            Play.Start("ru");
            Play.Tap("Instagram");
            Play.Tap("Discord");
            Play.Tap("Share");

            // Only the Share entry comes from the Russian translation; the two social addresses
            // are fixed. The shared text is the translated prefix, the message and the store link
            // on its own line.
            Assert.Equal(new[] { "OpenURL: https://social.example/studio/", "OpenURL: https://chat.example/invite",
                "startActivity: Поделиться через: Сыграй со мной в ковбойскую историю на ранчо!\nhttps://store.example/apps/brivinia" }, Play.log);
        }

        [Fact]
        public void ADonationBoughtBeforeTheStartTurnsAdsOffAndHidesItsButtonAndNoneTurnsThemOn()
        {
            // The saved flag says ads are off, but with nothing bought the start turns them back
            // on.
            Play.Start("en", showAds: false);
            Assert.True(Saved.showAds);

            // The purchase is completed in the extra builder, so it is already recorded when scene
            // 0 wakes.
            Play.Start("en", extra: () => PurchaseManager.CompletePurchase("support_coffee_nc", false));
            Assert.False(Saved.showAds);
            Assert.False(Play.Active("View Ad"));
            Assert.False(Play.Active("Coffee Support"));
            Assert.True(Play.Active("Pizza Support"));
        }

        [Fact]
        public void EachDonationTierThanksByItsRulesAndAConsumableOnlyThanks()
        {
            // After a return to the menu, only the new scene's Manager hears a purchase.
            Play.Start("en");
            Manager.Use.LoadScene(0);
            Host.Frame();
            // The first pizza shows three messages: its tier thanks, the notice that ads are off,
            // and the closing thanks. It also vibrates and hides its own button.
            Buy("support_pizza_nc", "Thanks for the pizza! It keeps us going.", "Ads are turned off", Thanks);
            Assert.False(Saved.showAds);
            Assert.False(Play.Active("View Ad"));
            Assert.False(Play.Active("Pizza Support"));
            Assert.Contains("Vibrate", Play.log);

            // Ads are already off here, so a first fast food adds no ads notice, only its tier
            // line and the thanks.
            Buy("support_fast_food_nc", "Thanks for the fast food! Much appreciated.", Thanks);
            // A tier bought before shows only the closing thanks.
            Buy("support_pizza_nc", Thanks);
            Buy("support_graphic_tablet_nc", "Thanks for the graphic tablet! Expect more art.", Thanks);
            Buy("support_fast_food_nc", Thanks);

            // Ids without "_nc" are passed true, which is the consumable case. It thanks the buyer
            // but leaves ads on.
            Saved.showAds = true;
            Buy("support_pizza", Thanks);
            Assert.True(Saved.showAds);
        }

        private static void Buy(string id, params string[] messages)
        {
            // Cleared first, so each call compares only the messages its own purchase raised.
            MessageArray.messages.Clear();
            // The second argument is true only for ids that do not end in "_nc".
            PurchaseManager.CompletePurchase(id, !id.EndsWith("_nc"));
            Assert.Equal(messages, Play.Messages());
        }

        [Fact]
        public void TheBannerShowsOnlyWithAdsOnAndEachAdGivesTheCameraBackEitherWay()
        {
            Play.Start("en");
            // With ads off, the loop expects an empty log, yet ShowAd still asserts that the
            // camera gets its swap access back.
            foreach (var ads in new[] { true, false })
            {
                Saved.showAds = ads;
                Play.log.Clear();
                AdsManager.Use.MenuBannerAdShow();
                ShowAd(AdsManager.Use.ShowSupportTheDevelopersAd);
                ShowAd(AdsManager.Use.ShowInterstitialAd);
                ShowAd(AdsManager.Use.ShowInterstitialAd);
                // Two interstitial requests in a row log two showings.
                Assert.Equal(ads ? new[] { "Ad: banner shown", "Ad: rewarded ad shown", "Ad: interstitial shown", "Ad: interstitial shown" } : new string[0], Play.log);
            }
        }

        [Fact]
        public void EveryWatchedRewardedAdThanksAndGivesTheCameraBack()
        {
            Play.Start("en");
            // Static fake flag that Play.Start resets. Set here so that each shown rewarded ad
            // counts as watched to the end.
            RewardedAd.watchedToEnd = true;
            // Two rounds show that the thanks comes after every watched ad, not only the first.
            for (int i = 0; i < 2; i++)
            {
                MessageArray.messages.Clear();
                ShowAd(AdsManager.Use.ShowSupportTheDevelopersAd);
                Assert.Equal(new[] { "Thanks so much for watching the ad!" }, Play.Messages());
            }
        }

        private static void ShowAd(Action show)
        {
            // Access is cleared first, so the assertion after the call proves the show call gave
            // it back and did not just find it still set.
            Manager.Use.gameCamera.accessToSwapLocations = false;
            show();
            Assert.True(Manager.Use.gameCamera.accessToSwapLocations);
        }

        [Fact]
        public void PlayGamesSignsInOnDemandReportsOnlyWhenSignedInAndSignsOutOnQuit()
        {
            Play.Start("en");
            // Only sign-in at start knows this developer.
            PlayGamesPlatform.signedInUserName = "dev_user_two";
            // This first call only signs in. It saves the sign-in flag and reports 100 for the
            // placeholder achievement, and it opens no achievements screen. The second call opens
            // the screen.
            Manager.Use.ShowAchievementsList();
            Assert.True(Saved.signInToGooglePlay);
            Assert.Equal(100d, PlayGamesPlatform.reportedProgress["YOUR_ACHIEVEMENT_ID"]);
            Assert.False(Manager.Use.isDevelopmentMode);
            Assert.DoesNotContain("Play Games: achievements screen", Play.log);
            Manager.Use.ShowAchievementsList();
            Assert.Contains("Play Games: achievements screen", Play.log);

            // No sign-in saved: the next start reports nothing until asked to sign in.
            Restart();
            // While signed out, the unlock is dropped. It only reaches the fake platform after
            // ShowAchievementsList signs in.
            Manager.Use.UnlockAchievement("Ranch", 50d);
            Assert.False(Manager.Use.isLoggedInGooglePlayGames);
            Assert.False(PlayGamesPlatform.reportedProgress.ContainsKey("Ranch"));
            Manager.Use.ShowAchievementsList();
            Manager.Use.UnlockAchievement("Ranch", 50d);
            Assert.Equal(50d, PlayGamesPlatform.reportedProgress["Ranch"]);
            Assert.True(GPGSManager.IsAuthenticated);

            // Quitting signs out and saves the flag. The restart then signs in at start with the
            // name still set, which turns on development mode and the Developer Options button.
            Host.Quit();
            Assert.False(GPGSManager.IsAuthenticated);
            Restart();
            Assert.True(Manager.Use.isLoggedInGooglePlayGames);
            Assert.True(Manager.Use.isDevelopmentMode);
            Assert.True(Play.Active("Developer Options"));
        }

        [Fact]
        public void EachFramerateModeShowsItsLabel()
        {
            var labels = new Text[3];
            Play.Start("en", extra: () =>
            {
                // The private mode field's enum type is read by reflection, so Enum.ToObject can
                // build modes 0, 1 and 2 without naming them.
                var mode = typeof(Framerate).GetField("m_mode", BindingFlags.Instance | BindingFlags.NonPublic).FieldType;
                for (int i = 0; i < labels.Length; i++)
                {
                    labels[i] = new GameObject($"Framerate {i}").AddComponent<Text>();
                    // The fields are set in the extra builder, before Awake, so each Framerate
                    // wakes with its own mode and label.
                    SceneZero.Set(labels[i].gameObject.AddComponent<Framerate>(), ("m_mode", Enum.ToObject(mode, i)), ("m_label", labels[i]));
                }
            });

            // One frame of 0.02 s gives 1 / 0.02 = 50 fps and 20.0 ms. Each mode formats these two
            // values differently.
            Host.Frame(0.02f);
            Assert.Equal(new[] { "Frame Rate: 50fps Time: 20.0ms", "Frame Rate: 50fps (20.0ms)", "50fps (20.0ms)" }, labels.Select(label => label.text));
        }
    }
}
