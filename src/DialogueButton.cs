/*
 * While animate is true, fades the button's image and text in from transparent to opaque over half
 * a second, then stops.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Privatro.Brivinia {
    public class DialogueButton : MonoBehaviour {
        public bool animate {
            get; set;
        }
        public Text text;
        public Button button;
        public RectTransform rectTransform;

        private Image m_image;
        private float m_currentTime;

        private void Start () {
            // The Image on the same GameObject supplies the faded background.
            m_image = GetComponent<Image>();
        }

        private void Update () {
            if (animate)
                SetColor();
        }

        private float CurrentRate () {
            // Time accumulates only while animate is true, since Update calls this only then.
            m_currentTime += Time.deltaTime;

            // Alpha rises from 0 to 1 over 0.5 s of accumulated time, so 0.25 s gives 0.5.
            float rate = m_currentTime / 0.5f;
            return rate;
        }

        private void SetColor () {
            float rate = CurrentRate();

            Color imageColor = m_image.color;
            imageColor.a = rate;
            m_image.color = imageColor;

            Color textColor = text.color;
            textColor.a = rate;
            text.color = textColor;

            if (m_image.color.a >= 1) {
                // The timer resets once the image is opaque, so the next fade starts from
                // transparent.
                m_currentTime = 0;
                animate = false;
            }
        }
    }
}
