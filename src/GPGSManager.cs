/*
 * Wraps Google Play Games setup, sign-in and sign-out; Initialize must run first, because Activate
 * makes Play Games the platform behind Social.localUser, which Auth uses.
 */
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace Privatro.Brivinia
{
	public static class GPGSManager
	{
		public static bool IsAuthenticated => GooglePlayGames.PlayGamesPlatform.Instance != null && GooglePlayGames.PlayGamesPlatform.Instance.IsAuthenticated();

		public static void Initialize(bool debugLog)
		{
			var config = new PlayGamesClientConfiguration.Builder()
										.Build();

			PlayGamesPlatform.InitializeInstance(config);
			PlayGamesPlatform.DebugLogEnabled = debugLog;
			PlayGamesPlatform.Activate();
		}

		public static void Auth(System.Action<bool> onAuth)
		{
			// The callback receives true on a successful sign-in.
			Social.localUser.Authenticate(onAuth);
		}

		public static void SignOut()
		{
			PlayGamesPlatform.Instance.SignOut();
		}
	}
}
