/*
 * Sets up the menu on start, showing a language picker when no language is saved and the episode
 * list otherwise, and swaps menu windows behind a fade.
 */
using System.Collections;
using UnityEngine;

namespace Privatro.Brivinia
{
	public class Greeting : MonoBehaviour
	{
		[SerializeField]	RectTransform m_episodes;
		[SerializeField]	RectTransform m_setLanguageWindow;
		[SerializeField]	RectTransform m_greetingWindows;

		void Start()
		{
			if (string.IsNullOrEmpty(Options.Use.saveData.currentLanguage))
			{
				// Fader begins fully covered after its Awake, so this flip uncovers the screen
				// over one second.
				Fader.Darken(1f);
				m_setLanguageWindow.gameObject.SetActive(true);
				m_episodes.gameObject.SetActive(false);
			}
			else
			{
				Fader.Darken(1f);
				m_setLanguageWindow.gameObject.SetActive(false);
				m_episodes.gameObject.SetActive(true);
				AdsManager.Use.MenuBannerAdShow();
			}
		}

		public void ShowDefaultLanguageWindow(bool show)
		{
			StartCoroutine(SetDefaultLanguageWindowState(show));
		}

		public void ShowGreetingWindow(bool show)
		{
			StartCoroutine(SetGreetingWindowState(show));
		}

		IEnumerator SetGreetingWindowState(bool show)
		{
			Fader.Darken(1f);
			// Waits for the one-second cover to finish so the windows swap while hidden, then
			// uncovers.
			yield return new WaitForSeconds(1f);
			m_greetingWindows.gameObject.SetActive(show);
			m_episodes.gameObject.SetActive(!show);
			Fader.Darken(1f);
		}

		IEnumerator SetDefaultLanguageWindowState(bool show)
		{
			Fader.Darken(1f);
			yield return new WaitForSeconds(1f);
			m_setLanguageWindow.gameObject.SetActive(show);
			m_greetingWindows.gameObject.SetActive(!show);
			Fader.Darken(1f);
		}
	}
}
