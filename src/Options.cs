/*
 * Keeps one component instance reachable through a static property and holds the player's
 * settings. When enabled, it loads them from PlayerPrefs as JSON under the key "Options", or
 * builds defaults if nothing is stored. It then pushes the music and sound toggles to SoundManager
 * and asks Localization to load, which it asks again on every language change. Settings are
 * written back on application pause and quit.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Privatro.Brivinia
{

    public class Options : MonoBehaviour
    {
        /// <summary>
        /// Set in OnEnable and null until an instance is enabled; a later enabled instance replaces
        /// it.
        /// </summary>
        private static Options m_instance;

        public List<Language> languages;

        #region Singleton
        public static Options Use
        {
            get
            {
                return m_instance;
            }
        }
        #endregion

        public SaveData saveData = new SaveData();

        void OnEnable()
        {
            m_instance = this;
            // Settings load before Localization.Use.Load, so the stored language code is already
            // in saveData when it runs.
            GetSaveData();
            Localization.Use.Load();
        }

        public void GetSaveData()
        {
            if (PlayerPrefs.HasKey("Options"))
            {
                saveData = JsonUtility.FromJson<SaveData>(PlayerPrefs.GetString("Options"));
            }
            else
            {
                // Defaults in constructor order: ads on, no sign-in, empty language, animated
                // dialogues at "Default" speed, smoothing, vibration, SFX and music on, tutorial
                // off.
                saveData = new SaveData(true, false,string.Empty,  true, "Default", true, true, true,true,false);
            }
            // The flags mean enabled, so they are negated into mute states.
            SoundManager.SetMuteMusic(!saveData.enableMusic);
            SoundManager.SetMuteSoundsAndAmbient(!saveData.enableSFX);
        }

        public void SetSaveData()
        {
            PlayerPrefs.SetString("Options", JsonUtility.ToJson(saveData));
        }

        public void SetLanguage(string languageCode)
        {
            // Changes memory only; it reaches PlayerPrefs on the next pause or quit.
            saveData.currentLanguage = languageCode;
            Localization.Use.Load();
        }

        private void OnApplicationPause(bool pause)
        {
            SetSaveData();
        }

        private void OnApplicationQuit()
        {
            SetSaveData();
        }

    }

    /// <summary>
    /// JsonUtility round-trips these public fields.
    /// </summary>
    [System.Serializable]
    public class SaveData
    {
        public bool showAds;
        public bool signInToGooglePlay;
        public string currentLanguage;
        public bool animatedDialogues;
        public string dialoguesAnimationSpeed;
        public bool isSmoothing;
        public bool vibration;
        public bool enableSFX;
        public bool enableMusic;
        public bool introductionTutorial;

        public SaveData(bool showAds, bool signInToGooglePlay, string currentLanguage, bool animatedDialogues,string dialoguesAnimationSpeed, bool isSmoothing,  bool vibration, bool enableSFX, bool enableMusic, bool introductionTutorial)
        {
            this.showAds = showAds;
            this.signInToGooglePlay = signInToGooglePlay;
            this.currentLanguage = currentLanguage;
            this.animatedDialogues = animatedDialogues;
            this.dialoguesAnimationSpeed = dialoguesAnimationSpeed;
            this.isSmoothing = isSmoothing;
            this.vibration = vibration;
            this.enableSFX = enableSFX;
            this.enableMusic = enableMusic;
            this.introductionTutorial = introductionTutorial;
        }

        public SaveData()
        {
        }

    }

}
