/*
 * Scene-wide singleton, reached through Use once Awake has run. It holds game flags and the
 * current location, signs in to the achievements service and reacts to in-app purchases. Purchase
 * handlers are attached in Start and removed in OnDestroy. Owned support products switch ads off
 * and hide their buttons. Each purchase queues notices through MessageArray. Developer mode turns
 * on only after a successful sign-in whose user name is on a fixed list.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Privatro.Brivinia
{
    public class Manager : MonoBehaviour
    {
        #region Attributes
        private static Manager m_instance;

        [Header("Ads")]
        [SerializeField] private GameObject m_viewAdButton;
        [SerializeField] private GameObject m_NCCoffeeSupportButton;
        [SerializeField] private GameObject m_NCPizzaSupportButton;
        [SerializeField] private GameObject m_NCFastFoodSupportButton;
        [SerializeField] private GameObject m_NCGraphicTabletSupportButton;
        public CameraController gameCamera;
        [Header("Locations")]
        public Location menu;
        public Location daltonRanch;
        public Location lounge;
        public Location bedroom;
        public Location basement;
        public Location barn;
        public Location introductionTutorial;
        public Location introductionTutorialBarn;
        [Header("Interface")]
        public RectTransform mainMenu;
        public RectTransform playerInterface;
        public RectTransform interfaceExitButton;
        public RectTransform pauseMenu;
        public Transitions interfaceTrainsitionParameters;

        /// <summary>
        /// Replaced by an empty list in Start, so anything set in the inspector is dropped.
        /// </summary>
        public List<LocationTrigger> locationTriggers;

        public static Manager Use
        {
            get
            {
                return m_instance;
            }
        }

        public bool pause
        {
            get;
            set;
        }

        public bool isLoggedInGooglePlayGames
        {
            get;
            private set;
        }

        public bool isDevelopmentMode
        {
            get;
            private set;
        }

        public Location currentLocation
        {
            get;
            set;
        }
        #endregion

        private void Awake()
        {
            m_instance = this;

            // Sign-in at startup runs only when the saved option asks for it. The callback sets
            // the login flag and may enable developer mode.
            if (Options.Use.saveData.signInToGooglePlay)
            {
                GPGSManager.Initialize(debugLog: false);
                GPGSManager.Auth(success =>
                {
                    isLoggedInGooglePlayGames = success;

                    if (success)
                    {
                        // Reports full progress (100) on this achievement after each successful
                        // sign-in.
                        UnlockAchievement("YOUR_ACHIEVEMENT_ID", 100d);

                        var username = Social.localUser.userName;

                        // Only these four user names turn on developer mode. A failed sign-in
                        // leaves the flag false.
                        if (username == "dev_user_one" || username == "dev_user_two" || username == "dev_user_three" || username == "dev_user_four")
                        {
                            isDevelopmentMode = true;
                        }
                    }
                });
            }
        }

        public void LoadScene(int sceneIndex)
        {
            // Saves first so the settings survive the scene change.
            Options.Use.SetSaveData();

            SceneManager.LoadScene(sceneIndex);
        }

        public bool IsDeveloperInEditor()
        {
            // True only with developer mode on and animated dialogues turned off.
            if (isDevelopmentMode && !Options.Use.saveData.animatedDialogues) return true;

            return false;
        }

        private void Start()
        {
            // Unity applies targetFrameRate only when vSyncCount is 0, so both settings are needed
            // for the 60 fps cap.
            Application.targetFrameRate = 60;
            QualitySettings.vSyncCount = 0;

            #region Location Triggers
            locationTriggers = new List<LocationTrigger>();
            #endregion

            // OnDestroy detaches these handlers so a destroyed Manager is no longer called on
            // purchases.
            PurchaseManager.OnPurchaseConsumable += PurchaseManager_OnPurchaseConsumable;
            PurchaseManager.OnPurchaseNonConsumable += PurchaseManager_OnPurchaseNonConsumable;

            CheckPurchasingNonConsumableProducts();
        }

        private void OnDestroy()
        {
            PurchaseManager.OnPurchaseConsumable -= PurchaseManager_OnPurchaseConsumable;
            PurchaseManager.OnPurchaseNonConsumable -= PurchaseManager_OnPurchaseNonConsumable;
        }

        private void CheckPurchasingNonConsumableProducts()
        {
            try
            {
                // Any one owned non-consumable is enough to turn ads off. Each button is then
                // hidden only for its own product.
                if (PurchaseManager.CheckBuyState("support_coffee_nc") ||
                PurchaseManager.CheckBuyState("support_pizza_nc") ||
                PurchaseManager.CheckBuyState("support_fast_food_nc") ||
                PurchaseManager.CheckBuyState("support_graphic_tablet_nc"))
                {
                    Options.Use.saveData.showAds = false;
                    m_viewAdButton.SetActive(false);

                    if (PurchaseManager.CheckBuyState("support_coffee_nc")) { m_NCCoffeeSupportButton.SetActive(false); }
                    if (PurchaseManager.CheckBuyState("support_pizza_nc")) { m_NCPizzaSupportButton.SetActive(false); }
                    if (PurchaseManager.CheckBuyState("support_fast_food_nc")) { m_NCFastFoodSupportButton.SetActive(false); }
                    if (PurchaseManager.CheckBuyState("support_graphic_tablet_nc")) { m_NCGraphicTabletSupportButton.SetActive(false); }
                }
                else
                {
                    // No support product is owned, so ads are switched on.
                    Options.Use.saveData.showAds = true;
                }
            }
            catch
            {
                // A throwing query schedules this method again after 0.1 s. This repeats until one
                // check completes.
                Invoke("CheckPurchasingNonConsumableProducts", 0.1f);
            }
        }

        /// <summary>
        /// Each product queues its tier message only if no higher tier is owned, then the shared
        /// donation notices, then hides its own button. Coffee has no tier message. Buying pizza
        /// while already owning fast food shows no pizza message.
        /// </summary>
        private void PurchaseManager_OnPurchaseNonConsumable(PurchaseEventArgs args)
        {
            switch (args.purchasedProduct.definition.id)
            {
                case "support_coffee_nc":
                    OnPurchaceNonConsumableDonate();
                    m_NCCoffeeSupportButton.SetActive(false);
                    break;

                case "support_pizza_nc":
                    if (!PurchaseManager.CheckBuyState("support_fast_food_nc") && !PurchaseManager.CheckBuyState("support_graphic_tablet_nc")) MessageArray.messages.Add(new MessageArray.Message(Localization.Use.Translate("Messages", "Purchase_Pizza_Support"), 5f));
                    OnPurchaceNonConsumableDonate();
                    m_NCPizzaSupportButton.SetActive(false);
                    break;

                case "support_fast_food_nc":
                    if (!PurchaseManager.CheckBuyState("support_graphic_tablet_nc")) MessageArray.messages.Add(new MessageArray.Message(Localization.Use.Translate("Messages", "Purchase_Fast_Food_Support"), 5f));
                    OnPurchaceNonConsumableDonate();
                    m_NCFastFoodSupportButton.SetActive(false);
                    break;

                case "support_graphic_tablet_nc":
                    MessageArray.messages.Add(new MessageArray.Message(Localization.Use.Translate("Messages", "Purchase_Graphic_Tablet_Support"), 5f));
                    OnPurchaceNonConsumableDonate();
                    m_NCGraphicTabletSupportButton.SetActive(false);
                    break;
            }
        }

        private void OnPurchaceNonConsumableDonate()
        {
            Vibrate();

            // The ad-removal notice appears only when ads were still on, so it shows once.
            if (Options.Use.saveData.showAds) MessageArray.messages.Add(new MessageArray.Message(Localization.Use.Translate("Messages", "Remove_Ads"), 5f));

            MessageArray.messages.Add(new MessageArray.Message(Localization.Use.Translate("Messages", "Donation_Purchased"), 5f));

            Options.Use.saveData.showAds = false;
            m_viewAdButton.SetActive(false);
        }

        /// <summary>
        /// All four consumable products get the same response, and any other id is ignored.
        /// </summary>
        private void PurchaseManager_OnPurchaseConsumable(PurchaseEventArgs args)
        {
            switch (args.purchasedProduct.definition.id)
            {
                case "support_coffee":
                    OnPurchaceConsumableDonate();
                    break;

                case "support_pizza":
                    OnPurchaceConsumableDonate();
                    break;

                case "support_fast_food":
                    OnPurchaceConsumableDonate();
                    break;

                case "support_graphic_tablet":
                    OnPurchaceConsumableDonate();
                    break;
            }
        }

        private void OnPurchaceConsumableDonate()
        {
            Vibrate();

            MessageArray.messages.Add(new MessageArray.Message(Localization.Use.Translate("Messages", "Donation_Purchased"), 5f));
        }

        /// <summary>
        /// Copies exit settings from the current location into the shared transition object, so
        /// currentLocation must be set first.
        /// </summary>
        public void UpdateInterfaceExitOnCurrentLocation()
        {
            this.interfaceTrainsitionParameters.unlocked = this.currentLocation.unlocked;
            this.interfaceTrainsitionParameters.toLocation = this.currentLocation.toLocation;
            this.interfaceTrainsitionParameters.transitionSound = this.currentLocation.transitionSound;
            this.interfaceTrainsitionParameters.lockedSound = this.currentLocation.lockedSound;
            Manager.Use.interfaceTrainsitionParameters.lockedMessageID = this.currentLocation.lockedMessageID;
            Manager.Use.interfaceTrainsitionParameters.effectColor = this.currentLocation.effectColor;
        }

        public void Vibrate()
        {
            // Vibrates only when the saved option allows it.
            if (Options.Use.saveData.vibration) Handheld.Vibrate();
        }

        /// <summary>
        /// This and DiscordOpen each open a fixed external page through the system URL handler.
        /// </summary>
        public void IntagramOpen()
        {
            Application.OpenURL("https://social.example/studio/");
        }

        public void DiscordOpen()
        {
            Application.OpenURL("https://chat.example/invite");
        }

        public void ShowAchievementsList()
        {
            AdsManager.Use.MenuBannerAdHide();

            // When already signed in, this shows the achievements list. Otherwise the tap saves
            // the sign-in option and starts sign-in, and the list is not opened afterwards.
            if (isLoggedInGooglePlayGames)
            {
                Social.ShowAchievementsUI();
            }
            else
            {
                Options.Use.saveData.signInToGooglePlay = true;
                GPGSManager.Initialize(debugLog: false);
                GPGSManager.Auth(success =>
                {
                    isLoggedInGooglePlayGames = success;

                    if (success)
                    {
                        UnlockAchievement("YOUR_ACHIEVEMENT_ID", 100d);

                        var username = Social.localUser.userName;

                        // This path enables developer mode for only two of the four names checked
                        // in Awake.
                        if (username == "dev_user_one" || username == "dev_user_three")
                        {
                            isDevelopmentMode = true;
                        }
                    }
                });
            }
        }
        public void UnlockAchievement(string id, double progress)
        {
            if (isLoggedInGooglePlayGames)
            {
                // Progress is sent only while signed in, and the result callback does nothing.
                Social.ReportProgress(id, progress, (bool success) => { });
            }
        }
        /// <summary>
        /// Deactivating and reactivating the location runs OnDisable and OnEnable on its enabled
        /// components, which restarts, for example, LightSource's flicker.
        /// </summary>
        public void ReloadCurrentLocation()
        {
            currentLocation.gameObject.SetActive(false);
            currentLocation.gameObject.SetActive(true);
        }

        void OnApplicationQuit()
        {
            // Signs out on quit only if the saved option asked for sign-in.
            if (Options.Use.saveData.signInToGooglePlay) GPGSManager.SignOut();
        }
    }
}
