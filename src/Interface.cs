/*
 * Singleton UI controller for the pause menu, the return to the main menu and the timed episode
 * greeting. The pause toggle swaps the pause menu with the player HUD and writes Manager's pause
 * flag and camera permission. Camera movement is restored from the current location. Returning to
 * the main menu goes through an ad message or a direct transition. GetEpisodeGreeting is a
 * coroutine that must be run with StartCoroutine, and it leaves the greeting texts empty when it
 * finishes.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Privatro.Brivinia
{
    public class Interface : MonoBehaviour
    {
        /// <summary>
        /// Set in Awake. Use returns null before any Interface has woken, and a later instance
        /// replaces an earlier one.
        /// </summary>
        private static Interface m_instance;

        [Header("Episode Greeting")]
        [SerializeField] private Image m_background;
        [SerializeField] private Text m_episodeTitle;
        [SerializeField] private Text m_episodeName;
        [Header("Other")]
        [SerializeField] private RectTransform m_playerInterface;
        [SerializeField] private RectTransform m_pauseMenu;
        [SerializeField] private Transitions m_menuFastTravel;

        public static Interface Use
        {
            get
            {
                return m_instance;
            }
        }

        private void Awake()
        {
            m_instance = this;
        }

        public void ShowPauseMenu(bool show)
        {
            if (show)
            {
                Manager.Use.pause = true;
                
                Manager.Use.gameCamera.accessToMoveCamera = false;

                m_playerInterface.gameObject.SetActive(false);
                m_pauseMenu.gameObject.SetActive(true);
            }
            else
            {
                Manager.Use.pause = false;
                
                // Camera movement comes from the location's own setting rather than always being
                // enabled, so locations that forbid it stay locked after unpausing.
                Manager.Use.gameCamera.accessToMoveCamera = Manager.Use.currentLocation.accessToMoveCameraOnLocation;

                m_playerInterface.gameObject.SetActive(true);
                m_pauseMenu.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Only hides the pause panel. Unlike ShowPauseMenu(false), it leaves pause, camera access
        /// and the HUD as they are.
        /// </summary>
        public void ClosePauseMenu()
        {
            m_pauseMenu.gameObject.SetActive(false);
        }

        public void ReturnToMainMenu()
        {
            // While ads are shown, the route goes through a monologue node instead of the direct
            // fast-travel transition.
            if (Options.Use.saveData.showAds)
            {
                DialogueManager.StartDialogue("Monologue", "Monologue_Menu_Transition_Ad_Message");
            }
            else
            {
                m_menuFastTravel.Transition();
            }
        }

        /// <summary>
        /// Three Fader.Darken calls each wait twice the time. With time 1, that is 2 s before the
        /// name, 2 s before the background hides and the dialogue starts, and 2 s before the texts
        /// clear.
        /// </summary>
        public IEnumerator GetEpisodeGreeting(string title, string name, float time, Color color, string dialogue)
        {
            m_background.gameObject.SetActive(true);
            m_background.color = color;

            title = Localization.Use.Translate("Interface", title);
            name = Localization.Use.Translate("Interface", name);

            m_episodeTitle.text = title;

            Fader.Darken(time, color);

            yield return new WaitForSeconds(time * 2f);

            // name now holds its translation, and Translate returns "Missing" for unknown keys, so
            // this skips only when the translation itself is empty.
            if (!string.IsNullOrEmpty(name))
            {
                if (Options.Use.saveData.animatedDialogues)
                {
                    // Types 30 characters per second onto whatever the label already holds. A
                    // 12-character name takes 0.4 s and then holds for 2.5 s.
                    for (int i = 0; i < name.Length; i += 1)
                    {
                        m_episodeName.text = m_episodeName.text + name[i];

                        yield return new WaitForSeconds(1f / 30);
                    }

                    yield return new WaitForSeconds(2.5f);
                }
                else
                {
                    m_episodeName.text = name;

                    yield return new WaitForSeconds(1f);
                }
            }

            Fader.Darken(time, color);
            
            yield return new WaitForSeconds(time * 2f);

            m_background.gameObject.SetActive(false);

            // Starts the given dialogue at its first entry while the screen is still covered.
            if (!string.IsNullOrEmpty(dialogue)) DialogueManager.StartDialogue(dialogue, 0);

            Fader.Darken(time, color);
            
            yield return new WaitForSeconds(time * 2f);

            m_episodeName.text = m_episodeTitle.text = string.Empty;
        }
    }
}
