// Stand-in for Google Play Games (GooglePlayGames, .BasicApi) and the engine's Social API that it
// plugs into. A sign-in service: nobody is signed in unless a test's own call sets
// signedInUserName. Reported progress is kept so it can be read back; the achievements screen is a
// line in the log.
using System;
using System.Collections.Generic;
using GooglePlayGames.BasicApi;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        string userName { get; }
        void Authenticate(Action<bool> callback);
    }

    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }
        void ReportProgress(string achievementID, double progress, Action<bool> callback);
        void ShowAchievementsUI();
    }
}

namespace UnityEngine
{
    public static class Social
    {
        /// <summary>
        /// The platform Social goes through; until one is activated, one where nobody signs in.
        /// </summary>
        public static ISocialPlatform Active { get; set; } = new NoPlatform();

        public static ILocalUser localUser => Active.localUser;

        public static void ReportProgress(string achievementID, double progress, Action<bool> callback) => Active.ReportProgress(achievementID, progress, callback);

        public static void ShowAchievementsUI() => Active.ShowAchievementsUI();

        private class NoPlatform : ISocialPlatform, ILocalUser
        {
            public ILocalUser localUser => this;
            public string userName => string.Empty;
            public void Authenticate(Action<bool> callback) => callback(false);
            public void ReportProgress(string achievementID, double progress, Action<bool> callback) => callback(false);
            public void ShowAchievementsUI() => Debug.Log("Social: no platform to show achievements");
        }
    }
}

namespace GooglePlayGames.BasicApi
{
    public class PlayGamesClientConfiguration
    {
        public class Builder
        {
            public PlayGamesClientConfiguration Build() => new PlayGamesClientConfiguration();
        }
    }
}

namespace GooglePlayGames
{
    public class PlayGamesPlatform : ISocialPlatform, ILocalUser
    {
        /// <summary>
        /// Set only by a test's own call: the account that signs in; null, nobody does.
        /// </summary>
        public static string signedInUserName;

        /// <summary>
        /// The progress reported for each achievement while signed in.
        /// </summary>
        public static readonly Dictionary<string, double> reportedProgress = new Dictionary<string, double>();

        private bool m_authenticated;

        public static PlayGamesPlatform Instance { get; private set; }
        public static bool DebugLogEnabled { get; set; }

        public ILocalUser localUser => this;
        public string userName => m_authenticated ? signedInUserName : string.Empty;

        public static void InitializeInstance(PlayGamesClientConfiguration configuration) => Instance = new PlayGamesPlatform();

        public static PlayGamesPlatform Activate()
        {
            Instance ??= new PlayGamesPlatform();
            Social.Active = Instance;
            return Instance;
        }

        public void Authenticate(Action<bool> callback)
        {
            m_authenticated = signedInUserName != null;
            callback(m_authenticated);
        }

        public bool IsAuthenticated() => m_authenticated;

        public void SignOut() => m_authenticated = false;

        public void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            if (m_authenticated) reportedProgress[achievementID] = progress;
            callback(m_authenticated);
        }

        public void ShowAchievementsUI() => Debug.Log("Play Games: achievements screen");
    }
}
