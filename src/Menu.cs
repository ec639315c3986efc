/*
 * Switches main-menu panels. Each Show method swaps the episode list for one panel, and
 * ShowOptions also resets its scroll and starts a character animation. Update keeps the developer
 * options button in step with Manager's developer mode every frame. Share opens the Android share
 * sheet with a translated message and the application link.
 */
using UnityEngine;

namespace Privatro.Brivinia
{
    public class Menu : MonoBehaviour
    {
        #region Attributes
        [Header("Share Options")]
        [SerializeField] private string m_appliucationURL;
        [SerializeField] private string m_messageTranslateKey;
        [Header("Interface")]
        [SerializeField] private RectTransform m_episodes;
        [SerializeField] private RectTransform m_options;
        [SerializeField] private RectTransform m_developersOptions;
        [SerializeField] private RectTransform m_support;
        [SerializeField] private RectTransform m_optionsContent;
        [SerializeField] private RectTransform m_developersOptionsContent;
        [SerializeField] private GameObject m_developersOptionsButton;
        [Header("Other")]
        [SerializeField] private Character m_ricardo;
        #endregion

        /// <summary>
        /// Showing a panel hides the episode list, and hiding it restores the list. The content is
        /// scrolled back to the top either way.
        /// </summary>
        public void ShowOptions(bool show)
        {
            m_episodes.gameObject.SetActive(!show);
            m_options.gameObject.SetActive(show);
            m_optionsContent.anchoredPosition = Vector2.zero;

            // The animator is set only on opening, and closing leaves it as it is.
            if (show) m_ricardo.SetAnimator("with_cigarette", value: true, "with_cigarette");
        }
        public void ShowDevelopersOptions(bool show)
        {
            m_episodes.gameObject.SetActive(!show);
            m_developersOptions.gameObject.SetActive(show);
            m_developersOptionsContent.anchoredPosition = Vector2.zero;
        }
        public void ShowSupport(bool show)
        {
            m_episodes.gameObject.SetActive(!show);
            m_support.gameObject.SetActive(show);
        }
        /// <summary>
        /// Polled every frame because developer mode can turn on later, when sign-in completes.
        /// </summary>
        private void Update()
        {
            if (Manager.Use.isDevelopmentMode)
            {
                m_developersOptionsButton.SetActive(true);
            }
            else
            {
                m_developersOptionsButton.SetActive(false);
            }
        }
        /// <summary>
        /// Works only on an Android player, where these Java classes exist. It builds an
        /// ACTION_SEND intent with plain text and opens it through a chooser.
        /// </summary>
        public void Share()
        {
            AndroidJavaClass intentClass = new AndroidJavaClass("android.content.Intent");
            AndroidJavaClass unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject intentObject = new AndroidJavaObject("android.content.Intent");

            intentObject.Call<AndroidJavaObject>("setAction", intentClass.GetStatic<string>("ACTION_SEND"));

            // The body is the translated message, a newline, then the application link.
            intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_TEXT"), Localization.Use.Translate("Interface", m_messageTranslateKey) + $"\n{m_appliucationURL}");
            intentObject.Call<AndroidJavaObject>("setType", "text/plain");

            AndroidJavaObject currentActivity = unity.GetStatic<AndroidJavaObject>("currentActivity");
            // The chooser title comes from the Share key of the Interface group.
            AndroidJavaObject jChooser = intentClass.CallStatic<AndroidJavaObject>("createChooser", intentObject, Localization.Use.Translate("Interface", "Share"));
            currentActivity.Call("startActivity", jChooser);
        }
    }
}
