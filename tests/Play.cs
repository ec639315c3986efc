using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using GooglePlayGames;
using GoogleMobileAds.Api;
using Privatro.Brivinia.Start;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Privatro.Brivinia.Tests
{
    /// <summary>
    /// Plays the start's scene 0 on a fresh device: no saved options, nothing bought, nobody
    /// signed in. The log is kept for the tests to read.
    /// </summary>
    public static class Play
    {
        public static readonly List<string> log = new List<string>();
        public static readonly List<string> errors = new List<string>();

        static Play()
        {
            PlayerPrefs.filePath = Path.Combine(Directory.CreateTempSubdirectory("brivinia-tests").FullName, "PlayerPrefs.json");
            Application.logMessageReceived += (message, stackTrace, type) => (type == LogType.Log ? log : errors).Add(message);
            Host.RegisterScene(0, SceneZero.Build);
        }

        /// <summary>
        /// A first start, or with a language a later one that saved it, then one frame. The extra
        /// builder adds objects to scene 0, with their fields set before Awake.
        /// </summary>
        public static void Start(string language = null, bool showAds = true, Action extra = null)
        {
            File.Delete(PlayerPrefs.filePath);
            PlayerPrefs.filePath = PlayerPrefs.filePath;
            if (language != null) PlayerPrefs.SetString("Options", JsonUtility.ToJson(new SaveData(showAds, false, language, true, "Default", true, true, true, true, false)));

            // Statics live on between scenes, as in the engine: a fade cut short by the last test ends here.
            foreach (var name in new[] { "m_currentTime", "m_isClear", "m_isColor" }) Static(typeof(Fader), name, null);
            PurchaseManager.Reset();
            PlayGamesPlatform.signedInUserName = null;
            PlayGamesPlatform.reportedProgress.Clear();
            RewardedAd.watchedToEnd = false;
            Host.SetPointer(false, Vector3.zero);

            Host.RegisterScene(1, () =>
            {
                SceneZero.Build();
                extra?.Invoke();
            });
            Host.LoadScene(1);
            Host.Frame();
            log.Clear();
            errors.Clear();
        }

        public static void Seconds(float seconds) => Host.Run(seconds);

        /// <summary>
        /// Taps the named button, which must take the tap, then runs a frame.
        /// </summary>
        public static void Tap(string name)
        {
            Assert.True(Host.Tap(Get<Button>(name)), $"{name} takes no tap");
            Host.Frame();
        }

        /// <summary>
        /// Answers the open dialogue once its line is out.
        /// </summary>
        public static void Answer()
        {
            for (int i = 0; i < 600 && !Get<Button>("Answer 1").isActiveAndEnabled; i++) Host.Frame();
            Tap("Answer 1");
        }

        public static T Get<T>(string name) where T : UnityEngine.Object => Resources.FindObjectsOfTypeAll<T>().First(x => x.name == name);

        public static string Text(string name) => Get<Text>(name).text;

        public static bool Active(string name) => Get<GameObject>(name).activeSelf;

        public static string[] Messages() => MessageArray.messages.Select(m => m.message).ToArray();

        public static T Field<T>(object target, string name) => (T)FieldInfo(target.GetType(), name).GetValue(target);

        public static void Static(Type type, string name, object value)
        {
            var field = FieldInfo(type, name);
            field.SetValue(null, value ?? Activator.CreateInstance(field.FieldType));
        }

        private static FieldInfo FieldInfo(Type type, string name)
        {
            for (; ; type = type.BaseType)
            {
                var field = type.GetField(name, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
                if (field != null) return field;
            }
        }
    }
}
