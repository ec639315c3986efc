/*
 * Shows one notice. It waits out its lifetime, then fades text and background over half a second
 * before destroying itself. The public Fade starts a half-second fade-out.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Privatro.Brivinia
{
    [RequireComponent(typeof(Image))]
    public class MessageBlock : MonoBehaviour
    {
        public Text text;
        public string message;
        public float lifetime;

        private Image m_background;

        void Start()
        {
            text.text = message;
            m_background = GetComponent<Image>();

            StartCoroutine(Fade(lifetime));
        }

        private IEnumerator Fade(float time)
        {
            // The fade starts half a second before the lifetime ends. A lifetime of 5 waits 4.5 s
            // and then fades for 0.5 s.
            float delay = time - .5f;

            yield return new WaitForSeconds(delay);

            text.CrossFadeAlpha(0f, .5f, true);
            m_background.CrossFadeAlpha(0f, .5f, true);

            yield return new WaitForSeconds(.5f);

            Destroy(gameObject);
        }

        public void Fade()
        {
            StopCoroutine("Fade");

            // With 0.5 the delay is zero, so the fade begins at once.
            StartCoroutine(Fade(.5f));
        }
    }
}
